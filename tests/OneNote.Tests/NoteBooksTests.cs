using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml;
using OneNote.OneNoteAPI;
using Xunit;

// The tests share ONENOTE_STORE and the settings' static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OneNote.Tests
{
    /// <summary>
    /// Runs the notebook jobs over a fresh copy of stubs/onenote.xml and reads their results there.
    /// </summary>
    public class NoteBooksTests : IDisposable
    {
        private const string FirstYearId = "{A1D6C2F0-1B2C-4D3E-8F40-000000000014}{1}{B0}";
        private const string AgendaId = "{A1D6C2F0-1B2C-4D3E-8F40-000000000003}{1}{E1}";

        private readonly string _store = Path.GetTempFileName();
        private readonly string _picture = Path.GetTempFileName();

        public NoteBooksTests()
        {
            File.Copy("onenote.xml", _store, true);
            Environment.SetEnvironmentVariable("ONENOTE_STORE", _store);
            using (Bitmap bitmap = new Bitmap(100, 50))
            {
                bitmap.Save(_picture, ImageFormat.Png);
            }
        }

        public void Dispose()
        {
            File.Delete(_store);
            File.Delete(_picture);
        }

        /// <summary>
        /// Reads the store, after making and saving the given change to it.
        /// </summary>
        private XmlNode[] Select(string xpath, Action<XmlDocument, XmlNamespaceManager> change = null)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(_store);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2013/onenote");
            if (change != null)
            {
                change(doc, nsmgr);
                doc.Save(_store);
            }
            return doc.SelectNodes(xpath, nsmgr).Cast<XmlNode>().ToArray();
        }

        [Fact]
        public void ReadsTheOpenNotebooks()
        {
            NoteBooks books = new API().Notebooks;
            Assert.Equal(new[] { "Work", "Personal" }, books.Notebooks.Select(book => book.Name));
            NoteBook notebook = new NoteBook();
            Assert.True(books.GetSelectedNotebook(ref notebook));
            Assert.Equal("Work", notebook.Name);
            Assert.Equal("Older", notebook.SectionGroups[0].SectionGroups[0].Name);
            Section section = new Section();
            Assert.True(notebook.GetSelectedSection(ref section));
            Assert.Equal(new[] { "Agenda", "Notes" }, section.Pages.Select(page => page.Name));
            Page selected = new Page();
            Assert.True(section.GetSelectedPage(ref selected));
            Assert.Equal("Notes", selected.Name);
            Assert.Equal("Snag1", books.UnfiledNotes.Pages.Single().Name);
            Assert.True(books.GetSection(ref section, FirstYearId));
            Assert.Equal("First year", section.Name);
        }
    }
}
