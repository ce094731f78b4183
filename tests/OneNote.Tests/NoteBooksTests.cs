/*
 * Checks the library's notebook jobs against the XML store that the OneNote Application reads. The
 * constructor copies onenote.xml to a temporary file, points ONENOTE_STORE at it, switches to the
 * de-DE culture and writes a 100×50 PNG. Each test then calls the library and reads the store back
 * through Select with XPath in the one namespace. Dispose restores the culture and deletes both
 * files. The variable must be set before any API is made, because the Application reads it on
 * every call.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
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
    /// Runs the notebook jobs over a fresh copy of stubs/onenote.xml, with an ampersand in the
    /// picture's name and a culture that writes decimals with a comma, and reads their results there.
    /// </summary>
    public class NoteBooksTests : IDisposable
    {
        private const string FirstYearId = "{A1D6C2F0-1B2C-4D3E-8F40-000000000014}{1}{B0}";
        private const string AgendaId = "{A1D6C2F0-1B2C-4D3E-8F40-000000000003}{1}{E1}";

        /// <summary>
        /// GetTempFileName creates an empty file, and the copy in the constructor overwrites it.
        /// </summary>
        private readonly string _store = Path.GetTempFileName();
        /// <summary>
        /// A literal ampersand in the path gives a store that is still valid XML only if the path
        /// was escaped when written. PictureAt reads the unescaped attribute value, so it equals
        /// this path only when the path was written and read back correctly.
        /// </summary>
        private readonly string _picture = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + " & copy.png");
        /// <summary>
        /// Captured before the constructor switches cultures, so Dispose can put the original back.
        /// </summary>
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;

        public NoteBooksTests()
        {
            // The relative name resolves against the test's working folder.
            File.Copy("onenote.xml", _store, true);
            // Every Application call loads the file named here, so each API made afterwards works
            // on this copy.
            Environment.SetEnvironmentVariable("ONENOTE_STORE", _store);
            // de-DE writes 200.5 as "200,5". PlacesAPictureAtAGivenSpot expects x='200.5', so
            // coordinates must reach the store formatted independently of the culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            using (Bitmap bitmap = new Bitmap(100, 50))
            {
                bitmap.Save(_picture, ImageFormat.Png);
            }
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = _culture;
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
            // When a change is given it is saved before the query runs, so later API calls see it.
            // Callers that only want the change pass "/".
            if (change != null)
            {
                change(doc, nsmgr);
                doc.Save(_store);
            }
            return doc.SelectNodes(xpath, nsmgr).Cast<XmlNode>().ToArray();
        }

        private string PictureAt(string xpath)
        {
            // Single throws when no image, or more than one, carries a File path under the given
            // node.
            return Select(xpath + "/one:File/@path").Single().Value;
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
            // The expected names come from the copied store file.
            Assert.Equal(new[] { "Agenda", "Notes" }, section.Pages.Select(page => page.Name));
            Page selected = new Page();
            Assert.True(section.GetSelectedPage(ref selected));
            Assert.Equal("Notes", selected.Name);
            Assert.Equal("Snag1", books.UnfiledNotes.Pages.Single().Name);
            Assert.True(books.GetSection(ref section, FirstYearId));
            Assert.Equal("First year", section.Name);
        }

        [Fact]
        public void InsertsAfterTheCursorParagraph()
        {
            API api = new API();
            Assert.True(api.InsertImageAtCursor(_picture, out bool pageSelected));
            Assert.True(pageSelected);
            Assert.Equal("Notes", api.PageInsertedOn);
            // Passes only if the picture sits in the paragraph directly after the one whose text
            // is "Second point".
            Assert.Equal(_picture, PictureAt("//one:OE[one:T='Second point']/following-sibling::one:OE[1]/one:Image"));
        }

        [Fact]
        public void InsertsAtTheEndWithOrWithoutSize()
        {
            API api = new API();
            api.InsertImageAtEnd(_picture);
            Page notes = api.Notebooks.Notebooks[0].Sections[0].Pages[1];
            Assert.True(notes.AddPictureAtEnd(_picture, new ImageSize(120, 60)));
            // Both pictures must be direct children of the Notes page. The first, from
            // InsertImageAtEnd, has no Size; the second carries the 120-wide size that was passed
            // in.
            XmlNode[] images = Select("//one:Page[@name='Notes']/one:Image");
            Assert.Equal(2, images.Length);
            Assert.Null(images[0]["one:Size"]);
            Assert.Equal("120", images[1]["one:Size"].GetAttribute("width"));
            Assert.Equal(_picture, PictureAt("//one:Page[@name='Notes']/*[last()]"));
        }

        [Fact]
        public void AddsANewUnfiledPageWithTheFirstFreeName()
        {
            API api = new API();
            Assert.True(api.AddImageInUnfNotes(_picture));
            // Unfiled Notes already holds Snag1, so the new page must take Snag2.
            Assert.Equal("Snag2", api.PageInsertedOn);
            Assert.Equal(_picture, PictureAt("//one:UnfiledNotes/one:Section/one:Page[@name='Snag2']/one:Image"));
        }

        [Fact]
        public void PlacesAPictureAtAGivenSpot()
        {
            Page agenda = new API().Notebooks.Notebooks[0].Sections[0].Pages[0];
            Assert.True(agenda.AddPictureAtLocation(_picture, 200.5f, 300));
            // The x of 200.5 is matched as written with a dot, despite the comma culture.
            Assert.Equal(_picture, PictureAt("//one:Page[@name='Agenda']/one:Image[one:Position/@x='200.5' and one:Position/@y='300']"));
        }

        [Fact]
        public void DeletesOnlyWhatIsInItsList()
        {
            NoteBooks books = new NoteBooks();
            NoteBook work = books.Notebooks[0];
            NoteBook personal = books.Notebooks[1];
            Section meetings = work.Sections[0];
            SectionGroup archive = work.SectionGroups[0];
            Section lastYear = archive.Sections[0];
            SectionGroup older = archive.SectionGroups[0];
            Section ideas = personal.Sections[0];
            Page garden = ideas.Pages[0];
            int objects = Select("//*[@ID]").Length;

            Assert.False(meetings.DeletePage(ref garden));
            Assert.False(work.DeleteSection(ref ideas));
            Assert.False(work.DeleteSectionGroup(ref older));
            Assert.False(archive.DeleteSection(ref meetings));
            Assert.False(archive.DeleteSectionGroup(ref archive));
            // A second NoteBooks read yields a Personal with the same content, but books did not
            // list that instance, so it is refused.
            NoteBook twin = new NoteBooks().Notebooks[1];
            Assert.False(books.DeleteNoteBook(ref twin));
            Assert.Equal(objects, Select("//*[@ID]").Length);

            // Children go before their holders. The stub's DeleteHierarchy dereferences the found
            // element without a check, so deleting an object that is already gone would throw.
            Assert.True(ideas.DeletePage(ref garden));
            Assert.True(archive.DeleteSectionGroup(ref older));
            Assert.True(archive.DeleteSection(ref lastYear));
            Assert.True(work.DeleteSection(ref meetings));
            Assert.True(work.DeleteSectionGroup(ref archive));
            Assert.True(books.DeleteNoteBook(ref personal));
            // Only the Work notebook's own name remains; every element with an ID beneath it has
            // been deleted.
            Assert.Equal(new[] { "Work" }, Select("/one:Notebooks/one:Notebook/descendant-or-self::*[@ID]/@name").Select(name => name.Value));
        }

        [Fact]
        public void OpensAPage()
        {
            new API().openPage(AgendaId);
            // NavigateTo marks the target and each ancestor with an ID, stopping at the ID-less
            // root. Select returns the names in document order.
            Assert.Equal(new[] { "Work", "Meetings", "Agenda" }, Select("//*[@isCurrentlyViewed]/@name").Select(name => name.Value));
        }

        /// <summary>
        /// Moves the cursor (selected="all") to another spot of the current page or off it, or takes
        /// away the current page when cursor is null.
        /// </summary>
        [Theory]
        [InlineData("//one:Page[@name='Notes']/one:Title/one:OE/one:T", true, true, "//one:Page[@name='Notes']/*[last()]")]
        [InlineData("//one:Outline", true, true, "//one:Page[@name='Notes']/one:Image[one:Position/@x='36' and one:Position/@y='86.4']")]
        [InlineData("//one:OE[one:T='First point']", true, true, "//one:OEChildren/one:OE[last()]/one:Image")]
        [InlineData("//one:Page[@name='Notes']/one:Title/one:OE", false, true, "//one:UnfiledNotes//one:Page[@name='Snag2']/one:Image")]
        [InlineData("//one:Page[@name='Agenda']", false, true, "//one:UnfiledNotes//one:Page[@name='Snag2']/one:Image")]
        [InlineData(null, false, false, null)]
        public void InsertsAtTheCursorSpot(string cursor, bool inserted, bool pageSelected, string picture)
        {
            // The theory's rows map cursor spots to outcomes. Text in the page title sends the
            // picture to the page's end. The Outline gives a positioned image at 36, 86.4. The
            // "First point" paragraph appends a last child paragraph. The title paragraph or
            // another page leads to no cursor insert and a new Snag2 page instead. Clearing every
            // isCurrentlyViewed leaves no page selected and nothing inserted.
            Select("/", (doc, nsmgr) =>
            {
                ((XmlElement)doc.SelectSingleNode("//*[@selected='all']", nsmgr)).RemoveAttribute("selected");
                // The cast would throw if the store held no selected='all' element.
                if (cursor != null)
                {
                    ((XmlElement)doc.SelectSingleNode(cursor, nsmgr)).SetAttribute("selected", "all");
                }
                else
                {
                    foreach (XmlElement viewed in doc.SelectNodes("//*[@isCurrentlyViewed]", nsmgr).Cast<XmlElement>().ToList())
                    {
                        viewed.RemoveAttribute("isCurrentlyViewed");
                    }
                }
            });
            Assert.Equal(inserted, new API().InsertImageAtCursor(_picture, out bool selected));
            Assert.Equal(pageSelected, selected);
            // The copied store has no images, so the count is 0 or 1.
            Assert.Equal(picture == null ? 0 : 1, Select("//one:Image").Length);
            if (picture != null)
            {
                Assert.Equal(_picture, PictureAt(picture));
            }
        }
    }
}
