/*
 * Declares a disposable contract for HTTP GET calls by endpoint that return either a string or the
 * full response message, plus a token setter and client access.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace OutputUtils
{
    public interface IRequestHelper : IDisposable
    {
        void AuthenticateRequests(string accessToken);

        Task<string> SendGetRequestAsync(string endpoint);

        HttpClient GetHttpClient();

        Task<HttpResponseMessage> SendGetRequestResponseMessageAsync(string endpoint);
    }
}
