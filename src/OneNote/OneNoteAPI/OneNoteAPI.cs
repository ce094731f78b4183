/*
 * Wraps the OneNote COM interop Application to find the page being viewed and place an image file
 * on it. NoteBooks fetches the open hierarchy down to pages once, at construction. It builds
 * NoteBook, SectionGroup, Section and Page objects from XML fragments, and all of them share one
 * Application and record the isCurrentlyViewed attribute as Selected. API walks that tree to the
 * selected page and inserts at the cursor or at the end. On a failed cursor insert it falls back
 * to a new numbered page in the Unfiled Notes section. Page edits read the page XML, append or
 * rewrite markup, send it back with UpdatePageContent, and then navigate to the image. The tree is
 * a snapshot, so the selection it reports is the one at load time.
 */
using Microsoft.Office.Interop.OneNote;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Xml;

namespace OneNote.OneNoteAPI
{
    public class API
    {
        public NoteBooks Notebooks { get; set; }
        public string PageInsertedOn { get; set; }
        /// <summary>
        /// After an at-cursor or at-end insert this holds the page Id. After AddImageInUnfNotes it
        /// holds the Unfiled Notes section Id instead, so openPage then navigates to that section.
        /// </summary>
        public string PageId { get; set; }

        /// <summary>
        /// Building NoteBooks queries OneNote immediately. Constructing API therefore needs OneNote
        /// reachable, and it fixes the selection that later calls will see.
        /// </summary>
        public API()
        {
            Notebooks = new NoteBooks();
        }

        /// <summary>
        /// Three outcomes. With no selected page it returns false and pageSelected is false. If a
        /// page is found but the cursor insert fails, the image goes onto a new Unfiled Notes page,
        /// the method still returns false, and PageInsertedOn and PageId are overwritten by that
        /// fallback. Otherwise it returns true.
        /// </summary>
        public bool InsertImageAtCursor(string fileLocation, out bool pageSelected)
        {

            Page selected = new Page();
            if (GetSelectedPage(ref selected))
            {
                pageSelected = true;

                PageInsertedOn = selected.Name;
                PageId = selected.Id;

                // A page that is no longer current after navigation, or no cursor or one in an
                // unsupported spot, makes this false.
                if (!selected.AddPictureAtCursor(fileLocation))
                {
                    AddImageInUnfNotes(fileLocation);
                    return false;
                }
            }
            else
            {
                pageSelected = false;
                return false;
            }


            return true;

        }



        /// <summary>
        /// Does nothing when no page is selected. The result of AddPictureAtEnd is not checked, so
        /// PageInsertedOn and PageId are set even when the add reported failure.
        /// </summary>
        public void InsertImageAtEnd(string fileLocation)
        {


            Page selected = new Page();
            if (GetSelectedPage(ref selected))
            {
                PageInsertedOn = selected.Name;
                selected.AddPictureAtEnd(fileLocation);
                PageId = selected.Id;
            }


        }

        /// <summary>
        /// Picks the lowest n from 1 upward with no page named "Snag" followed by n. With Snag1 and
        /// Snag2 present it uses Snag3; with Snag1 and Snag3 it uses Snag2. The names checked come
        /// from the Pages list loaded when NoteBooks was built.
        /// </summary>
        public bool AddImageInUnfNotes(string fileLocation)
        {

            int pagenum = 1;

            while (true)
            {
                bool exists = false;

                foreach (Page pag in Notebooks.UnfiledNotes.Pages)
                {
                    if (pag.Name == "Snag" + pagenum)
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                {
                    break;
                }
                pagenum++;
            }
            bool didSomething = Notebooks.UnfiledNotes.AddImageOnNewPage("Snag" + pagenum, fileLocation);
            PageInsertedOn = "Snag" + pagenum;
            PageId = Notebooks.UnfiledNotes.Id;
            return didSomething;
        }

        /// <summary>
        /// Descends from the selected notebook to its selected section, searching section groups
        /// too, and then to that section's selected page. Unfiled Notes is consulted only when no
        /// notebook is marked selected. A selected notebook without a selected section yields false
        /// without looking at Unfiled Notes.
        /// </summary>
        private bool GetSelectedPage(ref Page page)
        {
            NoteBook selectedNoteBook = new NoteBook();

            if (Notebooks.GetSelectedNotebook(ref selectedNoteBook))
            {
                Section selectedSec = new Section();

                if (selectedNoteBook.GetSelectedSection(ref selectedSec))
                {
                    return selectedSec.GetSelectedPage(ref page);
                }
            }
            else if (Notebooks.UnfiledNotes.Selected)
            {
                return Notebooks.UnfiledNotes.GetSelectedPage(ref page);
            }
            return false;
        }
        /// <summary>
        /// Creates a fresh Application for each call. The false argument keeps navigation in the
        /// existing window rather than opening a new one.
        /// </summary>
        public void openPage(string ID)
        {
            Application oneNoteXmlApi = new Application();
            oneNoteXmlApi.NavigateTo(ID, string.Empty, false);
        }
    }

    /// <summary>
    /// Width and Height are strings because they are pasted straight into one:Size attributes, and
    /// Valid decides whether a Size element is written at all. The default constructor gives "0"
    /// and "0" with Valid false. A non-positive dimension such as (800, 0) also gives Valid false,
    /// but leaves Width and Height null.
    /// </summary>
    public class ImageSize
    {
        public bool Valid { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }


        public ImageSize()
        {
            Width = "0";
            Height = "0";
            Valid = false;
        }

        public ImageSize(int width, int height)
        {
            if (width > 0 && height > 0)
            {
                Width = width.ToString();
                Height = height.ToString();
                Valid = true;
            }
            else
            {
                Valid = false;
            }
        }

    }

    public class NoteBook
    {
        readonly Application _oneNoteXmlApi;

        public List<Section> Sections { get; set; }
        public List<SectionGroup> SectionGroups { get; set; }
        public string Xml { get; set; }
        public string Id { get; set; }
        public bool Selected { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string NickName { get; set; }

        public NoteBook()
        {
        }
        /// <summary>
        /// Parses one one:Notebook element from its outer XML. Only direct Section and SectionGroup
        /// children are kept, each rebuilt by its own constructor from its outer XML. Selected
        /// becomes true whenever isCurrentlyViewed is present, whatever its value.
        /// </summary>
        public NoteBook(string xml, Application oneNoteApi)
        {
            Sections = new List<Section>();
            SectionGroups = new List<SectionGroup>();

            _oneNoteXmlApi = oneNoteApi;
            Xml = xml;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Xml);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // The 2013 namespace matches the xs2013 schema requested in every GetHierarchy and
            // GetPageContent call, so the prefixed XPath queries resolve.
            nsmgr.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2013/onenote");

            XmlNode node = doc.SelectSingleNode("/one:Notebook", nsmgr);
            Selected = false;
            foreach (XmlAttribute xat in node.Attributes)
            {
                switch (xat.Name)
                {
                    case "name":
                        Name = xat.Value;
                        break;
                    case "nickname":
                        NickName = xat.Value;
                        break;
                    case "ID":
                        Id = xat.Value;
                        break;
                    case "path":
                        Path = xat.Value;
                        break;
                    case "isCurrentlyViewed":
                        Selected = true;
                        break;
                }
            }

            foreach (XmlNode xn in node.ChildNodes)
            {
                if (xn.LocalName == "Section")
                {
                    Sections.Add(new Section(xn.OuterXml, oneNoteApi));
                }
                else if (xn.LocalName == "SectionGroup")
                {
                    SectionGroups.Add(new SectionGroup(xn.OuterXml, oneNoteApi));
                }

            }

        }

        /// <summary>
        /// The object is removed from the local list first, and DeleteHierarchy runs only if that
        /// removal succeeded. These classes do not override Equals, so only the same instance taken
        /// from this list matches; an equal-looking copy returns false and OneNote is not touched.
        /// </summary>
        public bool DeleteSection(ref Section sect)
        {
            if (Sections.Remove(sect))
            {
                _oneNoteXmlApi.DeleteHierarchy(sect.Id, DateTime.MinValue, false);
                return true;
            }
            else
            {
                return false;
            }

        }

        public bool DeleteSectionGroup(ref SectionGroup sectGroup)
        {
            if (SectionGroups.Remove(sectGroup))
            {
                _oneNoteXmlApi.DeleteHierarchy(sectGroup.Id, DateTime.MinValue, false);
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Direct sections are checked before any section group, and the first selected one found
        /// is returned.
        /// </summary>
        public bool GetSelectedSection(ref Section retSect)
        {
            foreach (Section sect in Sections)
            {
                if (sect.Selected)
                {
                    retSect = sect;
                    return true;
                }
            }

            foreach (SectionGroup sectGroup in SectionGroups)
            {

                if (sectGroup.GetSelectedSection(ref retSect))
                {
                    return true;
                }

            }
            return false;
        }

    }

    public class NoteBooks
    {
        readonly Application _oneNoteXmlApi;

        public List<NoteBook> Notebooks { get; set; }
        public Section UnfiledNotes { get; set; }

        public NoteBooks()
        {

            Notebooks = new List<NoteBook>();
            _oneNoteXmlApi = new Application();
            string oneNoteOpenHierarchy;
            // A null start node with hsPages returns every open notebook with its sections and
            // pages in one XML document.
            _oneNoteXmlApi.GetHierarchy(null, HierarchyScope.hsPages, out oneNoteOpenHierarchy, XMLSchema.xs2013);
            XmlDocument hierarchyXdoc = new XmlDocument();
            hierarchyXdoc.LoadXml(oneNoteOpenHierarchy);
            // LastChild is taken as the root element, the one that follows any XML declaration.
            // Only its Notebook children are turned into NoteBook objects.
            foreach (XmlNode hierarchyXn in hierarchyXdoc.LastChild)
            {
                if (hierarchyXn.LocalName == "Notebook")
                {
                    Notebooks.Add(new NoteBook(hierarchyXn.OuterXml, _oneNoteXmlApi));
                }
            }
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(hierarchyXdoc.NameTable);
            nsmgr.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2013/onenote");

            string unfilednotespath;
            _oneNoteXmlApi.GetSpecialLocation(SpecialLocation.slUnfiledNotesSection, out unfilednotespath);

            // Matches the Section anywhere in the hierarchy whose path attribute equals the path
            // OneNote reports for the Unfiled Notes location.
            XmlNode hierarchyNode = hierarchyXdoc.SelectSingleNode("//one:Section[@path=\"" + unfilednotespath + "\"]", nsmgr);
            UnfiledNotes = new Section(hierarchyNode.OuterXml, _oneNoteXmlApi);


        }

        public bool DeleteNoteBook(ref NoteBook book)
        {
            if (Notebooks.Remove(book))
            {
                _oneNoteXmlApi.DeleteHierarchy(book.Id, DateTime.MinValue, false);
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns the first notebook marked Selected, in hierarchy order.
        /// </summary>
        public bool GetSelectedNotebook(ref NoteBook notebook)
        {
            foreach (NoteBook nb in Notebooks)
            {
                if (nb.Selected)
                {
                    notebook = nb;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches notebooks in order: direct sections first, then their section groups. The
        /// UnfiledNotes property is not consulted here.
        /// </summary>
        public bool GetSection(ref Section section, string id)
        {
            foreach (NoteBook nb in Notebooks)
            {
                foreach (Section sec in nb.Sections)
                {
                    if (sec.Id == id)
                    {
                        section = sec;
                        return true;
                    }
                }
                foreach (SectionGroup sectionGroup in nb.SectionGroups)
                {
                    if (sectionGroup.GetSection(ref section, id))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

    }

    public class Page
    {
        readonly Application _oneNoteXmlApi;

        public string Id { get; set; }
        public string Xml { get; set; }
        public string Name { get; set; }
        public bool Selected { get; set; }

        public Page()
        {
        }

        /// <summary>
        /// Only name, ID and isCurrentlyViewed are read. Page content is not kept, and each insert
        /// fetches the page XML fresh.
        /// </summary>
        public Page(string xml, Application oneNoteApi)
        {
            _oneNoteXmlApi = oneNoteApi;

            Xml = xml;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Xml);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2013/onenote");

            XmlNode node = doc.SelectSingleNode("/one:Page", nsmgr);
            Selected = false;
            foreach (XmlAttribute xat in node.Attributes)
            {
                switch (xat.Name)
                {
                    case "name":
                        Name = xat.Value;
                        break;
                    case "ID":
                        Id = xat.Value;
                        break;
                    case "isCurrentlyViewed":
                        Selected = true;
                        break;
                }
            }


        }


        public bool AddPictureAtEnd(string fileLocation)
        {
            return AddPictureAtEnd(fileLocation, new ImageSize());
        }


        /// <summary>
        /// Appends an Image with no Position as the last child of one:Page, so OneNote decides
        /// where it goes, then writes the page back. It re-reads the page and navigates to the last
        /// one:Image in document order, taking that to be the one just added.
        /// </summary>
        public bool AddPictureAtEnd(string fileLocation, ImageSize size)
        {

            try
            {
                string xml;
                _oneNoteXmlApi.GetPageContent(Id, out xml, PageInfo.piAll, XMLSchema.xs2013);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2013/onenote");

                XmlNode node = doc.SelectSingleNode("/one:Page", nsmgr);

                // SecurityElement.Escape turns quotes, ampersands and angle brackets in the path
                // into entities so it can sit inside the attribute quotes.
                string image = "<one:Image><one:File path=\"" + SecurityElement.Escape(fileLocation) + "\" />";
                if (size.Valid)
                {
                    image += "<one:Size width=\"" + size.Width + "\" height=\"" + size.Height + "\" />";
                }

                image += "</one:Image>";

                // Setting InnerXml re-parses the page's content together with the new markup. The
                // one prefix resolves because the namespace is in scope on the page element.
                node.InnerXml += image;

                _oneNoteXmlApi.UpdatePageContent(node.OuterXml, DateTime.MinValue, XMLSchema.xs2013, false);

                string updatedXml;
                _oneNoteXmlApi.GetPageContent(Id, out updatedXml, PageInfo.piAll, XMLSchema.xs2013);
                doc.LoadXml(updatedXml);
                XmlNodeList nodes = doc.SelectNodes("//one:Image", nsmgr);
                _oneNoteXmlApi.NavigateTo(Id, ((XmlElement)nodes[nodes.Count - 1]).GetAttribute("objectID"));

            }
            catch (Exception error)
            {
                // Compares only the last eight characters of the exception message. The value
                // 80042014 leads to navigating to the page and reporting success; any other
                // failure returns false.
                string errorcode = error.Message.Substring(error.Message.Length - 8);
                if (errorcode.ToLower() == "80042014")
                {
                    _oneNoteXmlApi.NavigateTo(Id);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return true;

        }


        /// <summary>
        /// Navigates to the page and then checks the Selected flag read when the hierarchy was
        /// loaded. It branches on the first selected="all" node. Inside a Title, found through its
        /// grandparent, it appends at the end. A non-T node with a Position child places the image
        /// at those coordinates. A T text run gets the image in a new OE after its own. Anything
        /// else gets a new OE appended to an OEChildren parent, or returns false.
        /// </summary>
        public bool AddPictureAtCursor(string fileLocation)
        {
            _oneNoteXmlApi.NavigateTo(Id);
            if (!Selected)
            {
                return false;
            }
            else
            {
                string xml;
                _oneNoteXmlApi.GetPageContent(Id, out xml, PageInfo.piAll, XMLSchema.xs2013);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2013/onenote");
                // The node with selected="all" marks the cursor; a page without one has no spot
                // to insert at.
                XmlNodeList selectedNodes = doc.SelectNodes("//*[@selected=\"all\"]", nsmgr);
                if (selectedNodes.Count == 0)
                {
                    return false;
                }
                if (selectedNodes[0].ParentNode.ParentNode.LocalName == "Title")
                {
                    return AddPictureAtEnd(fileLocation);
                }
                else if (selectedNodes[0].LocalName != "T")
                {
                    foreach (XmlNode tempNode in selectedNodes[0].ChildNodes)
                    {
                        if (tempNode.LocalName == "Position")
                        {
                            // Coordinates are parsed with the invariant culture because OneNote
                            // writes them with a period as the decimal separator.
                            return AddPictureAtLocation(fileLocation, float.Parse(tempNode.Attributes["x"].Value, CultureInfo.InvariantCulture), float.Parse(tempNode.Attributes["y"].Value, CultureInfo.InvariantCulture));
                        }
                    }
                }
                else if (selectedNodes[0].LocalName == "T")
                {
                    // The bitmap is loaded only for its pixel size. imageRatio lets the width
                    // follow when the height is shrunk later.
                    System.Drawing.Bitmap img = new System.Drawing.Bitmap(fileLocation);


                    int nearX = 0;
                    int nearY = 0;
                    int sizeX = 0;
                    int sizeY = 0;
                    int imageWidth = img.Width;
                    int imageHeight = img.Height;
                    double imageRatio = (double)imageWidth / imageHeight;

                    img.Dispose(); // No memory leaks

                    //collect all the known objects
                    XmlNodeList positions = doc.SelectNodes("//one:Position", nsmgr);
                    XmlNodeList sizes = doc.SelectNodes("//one:Size", nsmgr);
                    // The last partially selected Outline is taken as the one holding the cursor.
                    // Its Position and Size set nearX/nearY and sizeX/sizeY, and these stay 0 when
                    // that child is missing.
                    XmlNodeList items = doc.SelectNodes("//one:Outline[@selected=\"partial\"]", nsmgr);
                    foreach (XmlNode tempNode in items[items.Count - 1].ChildNodes)
                    {
                        if (tempNode.LocalName == "Position")
                        {
                            nearX = (int)Convert.ToDouble(((XmlElement)tempNode).GetAttribute("x"), CultureInfo.InvariantCulture);
                            nearY = (int)Convert.ToDouble(((XmlElement)tempNode).GetAttribute("y"), CultureInfo.InvariantCulture);
                        }
                        if (tempNode.LocalName == "Size")
                        {
                            sizeX = (int)Convert.ToDouble(((XmlElement)tempNode).GetAttribute("width"), CultureInfo.InvariantCulture);
                            sizeY = (int)Convert.ToDouble(((XmlElement)tempNode).GetAttribute("height"), CultureInfo.InvariantCulture);
                        }
                    }

                    // Limits the right edge to 640. With nearX 500 and an image 300 wide, 800
                    // exceeds 640, so the width becomes 140.
                    if (nearX + imageWidth > 640)
                    {
                        imageWidth = (640 - nearX);
                    }
                    // positions[index] is paired with sizes[index] by order. Each object that
                    // overlaps below and to the right shrinks the image along whichever overlap is
                    // smaller. Take the cursor at (0,0) with a 200x100 image. An object at
                    // (150,40) overlaps by 50 across and 60 down, so the width becomes 150. An
                    // object at (50,80) overlaps by 150 across and 20 down, so the height becomes
                    // 80 and the width becomes 160 through the ratio of 2.
                    for (int index = 0; index < positions.Count; index++)
                    {
                        int posX = (int)Convert.ToDouble(((XmlElement)positions[index]).GetAttribute("x"), CultureInfo.InvariantCulture);
                        int posY = (int)Convert.ToDouble(((XmlElement)positions[index]).GetAttribute("y"), CultureInfo.InvariantCulture);
                        int height = (int)Convert.ToDouble(((XmlElement)sizes[index]).GetAttribute("height"), CultureInfo.InvariantCulture);
                        int width = (int)Convert.ToDouble(((XmlElement)sizes[index]).GetAttribute("width"), CultureInfo.InvariantCulture);

                        if (nearX + imageWidth > posX && nearY + imageHeight > posY)
                        {
                            if ((nearX < posX || nearY < posY) && (posX != nearX && posX + width > nearX && nearY < posY + height))
                            {
                                if (nearX + imageWidth - posX < nearY + imageHeight - posY)
                                {
                                    imageWidth = posX - nearX;
                                }
                                else
                                {
                                    imageHeight = posY - nearY;
                                    imageWidth = (int)(imageHeight * imageRatio);
                                }
                            }
                        }
                    }
                    // A shrink can reach zero or below, for example when an object starts on the
                    // same row as the cursor. Both sides are therefore raised to at least 1.
                    if (imageHeight < 1)
                    {
                        imageHeight = 1;
                    }
                    if (imageWidth < 1)
                    {
                        imageWidth = 1;
                    }
                    // This also runs when the outline had no Size child, because sizeX and sizeY
                    // are then 0. In that case the loop finds no Size element to change.
                    if (sizeX <= 75 && sizeY <= 15) //Replace existing "bad" image areas with a new image area 
                    {
                        foreach (XmlNode tempNode in items[items.Count - 1].ChildNodes)
                        {
                            if (tempNode.LocalName == "Size")
                            {
                                tempNode.Attributes["width"].Value = imageWidth.ToString();
                                tempNode.Attributes["height"].Value = imageHeight.ToString();
                            }
                        }
                    }

                    //Create new image area below existing text area 
                    string textAfter = "</one:OE>";
                    textAfter += "<one:OE><one:Image><one:File path=\"" + SecurityElement.Escape(fileLocation) + "\" /></one:Image>";
                    textAfter += "</one:OE><one:OE>";

                    // The splice closes the cursor's OE, inserts an OE holding the image, and
                    // opens an empty OE that the original closing tag then ends. The image lands
                    // directly below the text.
                    String oldOutline = selectedNodes[0].ParentNode.ParentNode.InnerXml;
                    String oldNode = selectedNodes[0].ParentNode.InnerXml;
                    // Stripping the declaration lets oldNode match the same markup as it appears
                    // nested in oldOutline. If Replace finds no match, the outline is written back
                    // unchanged.
                    oldNode = oldNode.Replace(" xmlns:one=\"http://schemas.microsoft.com/office/onenote/2013/onenote\"", "");
                    String newNode = oldNode + textAfter;
                    oldOutline = oldOutline.Replace(oldNode, newNode);
                    selectedNodes[0].ParentNode.ParentNode.InnerXml = oldOutline;

                    _oneNoteXmlApi.UpdatePageContent(doc.OuterXml, DateTime.MinValue, XMLSchema.xs2013, false);

                    return true;

                }

                // Fallback: a new OE with the image becomes the last sibling, but only when the
                // selected node sits directly in an OEChildren.
                string image = "<one:OE><one:Image><one:File path=\"" + SecurityElement.Escape(fileLocation) + "\" /></one:Image>";
                image += "</one:OE>";

                XmlNode parent = selectedNodes[0].ParentNode;

                if (parent.LocalName == "OEChildren")
                {
                    parent.InnerXml += image;
                    _oneNoteXmlApi.UpdatePageContent(doc.OuterXml);
                    return true;
                }



                return false;

            }
        }

        public bool AddPictureAtLocation(string fileLocation, float x, float y)
        {
            return AddPictureAtLocation(fileLocation, x, y, new ImageSize());
        }

        /// <summary>
        /// Places the image at absolute page coordinates formatted with the invariant culture.
        /// There is no catch here, so any interop or XML exception goes to the caller; otherwise it
        /// returns true.
        /// </summary>
        public bool AddPictureAtLocation(string fileLocation, float x, float y, ImageSize size)
        {

            string xml;
            _oneNoteXmlApi.GetPageContent(Id, out xml, PageInfo.piAll, XMLSchema.xs2013);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2013/onenote");

            XmlNode node = doc.SelectSingleNode("/one:Page", nsmgr);

            string image = "<one:Image><one:Position x=\"" + x.ToString(CultureInfo.InvariantCulture) + "\" y=\"" + y.ToString(CultureInfo.InvariantCulture) + "\" />";
            image += "<one:File path=\"" + SecurityElement.Escape(fileLocation) + "\" />";
            if (size.Valid)
            {
                image += "<one:Size width=\"" + size.Width + "\" height=\"" + size.Height + "\" />";
            }
            image += "</one:Image>";

            node.InnerXml += image;

            _oneNoteXmlApi.UpdatePageContent(node.OuterXml, DateTime.MinValue, XMLSchema.xs2013, false);


            _oneNoteXmlApi.GetPageContent(Id, out xml, PageInfo.piAll, XMLSchema.xs2013);
            doc.LoadXml(xml);
            XmlNodeList nodes = doc.SelectNodes("//one:Image", nsmgr);
            _oneNoteXmlApi.NavigateTo(Id, ((XmlElement)nodes[nodes.Count - 1]).GetAttribute("objectID"));



            return true;
        }

    }
    public class Section
    {
        readonly Application _oneNoteXmlApi;

        public List<Page> Pages { get; set; }
        public string Id { get; set; }
        public string Xml { get; set; }
        public bool Selected { get; set; }
        public string Name { get; set; }

        public Section()
        {
        }
        /// <summary>
        /// Only direct one:Page children of the section become Page objects.
        /// </summary>
        public Section(string xml, Application oneNoteApi)
        {
            Pages = new List<Page>();
            _oneNoteXmlApi = oneNoteApi;
            Xml = xml;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Xml);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2013/onenote");

            XmlNode node = doc.SelectSingleNode("/one:Section", nsmgr);
            Selected = false;
            foreach (XmlAttribute xat in node.Attributes)
            {
                switch (xat.Name)
                {
                    case "name":
                        Name = xat.Value;
                        break;
                    case "ID":
                        Id = xat.Value;
                        break;
                    case "isCurrentlyViewed":
                        Selected = true;
                        break;
                }
            }

            foreach (XmlNode xn in doc.SelectNodes("/one:Section/one:Page", nsmgr))
            {
                if (xn.LocalName == "Page")
                {
                    Pages.Add(new Page(xn.OuterXml, _oneNoteXmlApi));
                }
            }

        }

        public bool DeletePage(ref Page page)
        {
            if (Pages.Remove(page))
            {
                _oneNoteXmlApi.DeleteHierarchy(page.Id, DateTime.MinValue, false);
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns the first page marked Selected, in section order.
        /// </summary>
        public bool GetSelectedPage(ref Page page)
        {
            foreach (Page pg in Pages)
            {
                if (pg.Selected)
                {
                    page = pg;
                    return true;
                }
            }
            return false;
        }




        /// <summary>
        /// Creates a default-style page in this section, sets the title's text node to pageName and
        /// saves. It then appends an Image under one:Page and saves again. Finally it navigates to
        /// the first one:Image on the re-read page, which on a new page is the one just added. Any
        /// exception returns false, and a page created before the failure stays in place.
        /// </summary>
        public bool AddImageOnNewPage(string pageName, string fileLocation)
        {

            try
            {
                string pageId;
                _oneNoteXmlApi.CreateNewPage(Id, out pageId, NewPageStyle.npsDefault);

                string xml;
                XmlDocument doc = new XmlDocument();
                _oneNoteXmlApi.GetPageContent(pageId, out xml, PageInfo.piAll, XMLSchema.xs2013);
                doc.LoadXml(xml);

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2013/onenote");
                XmlNode textNode = doc.SelectSingleNode("//one:Page/one:Title/one:OE/one:T", nsmgr).SelectSingleNode("text()");
                textNode.Value = pageName;

                _oneNoteXmlApi.UpdatePageContent(doc.OuterXml, DateTime.MinValue, XMLSchema.xs2013, false);

                XmlNode node = doc.SelectSingleNode("//one:Page", nsmgr);

                string image = "<one:Image><one:File path=\"" + SecurityElement.Escape(fileLocation) + "\" /></one:Image>";

                node.InnerXml += image;

                // The second update resends the whole document, title change included, so the two
                // saves stay consistent.
                _oneNoteXmlApi.UpdatePageContent(doc.OuterXml, DateTime.MinValue, XMLSchema.xs2013, false);

                _oneNoteXmlApi.GetPageContent(pageId, out xml, PageInfo.piAll, XMLSchema.xs2013);
                doc.LoadXml(xml);
                XmlElement newImage = (XmlElement)doc.SelectSingleNode("//one:Image", nsmgr);
                _oneNoteXmlApi.NavigateTo(pageId, newImage.GetAttribute("objectID"), false);

            }
            catch (Exception)
            {
                return false;
            }

            return true;

        }
    }
}
