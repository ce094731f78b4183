using System;
using System.IO;
using OneNote.OneNoteAPI;

namespace InsertImage
{
    /// <summary>
    /// Does the capture program's part: puts a picture at the cursor of the current page, at its
    /// end, or on a new page in Unfiled Notes, and tells where it went.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string mode = args.Length > 1 ? args[1] : "cursor";
            if (args.Length == 0 || Array.IndexOf(new[] { "cursor", "end", "unfiled" }, mode) < 0)
            {
                Console.WriteLine("usage: InsertImage <picture> [cursor|end|unfiled]");
                return 1;
            }
            string picture = Path.GetFullPath(args[0]);
            API api = new API();
            if (mode == "cursor")
            {
                bool inserted = api.InsertImageAtCursor(picture, out bool pageSelected);
                Console.WriteLine("Page selected: " + pageSelected + "; inserted at the cursor: " + inserted);
            }
            else if (mode == "end")
            {
                api.InsertImageAtEnd(picture);
            }
            else
            {
                api.AddImageInUnfNotes(picture);
            }
            Console.WriteLine("PageInsertedOn: " + api.PageInsertedOn);
            Console.WriteLine("PageId: " + api.PageId);
            return 0;
        }
    }
}
