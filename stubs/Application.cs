// Stands in for OneNote, the desktop program that the library reaches over COM. It keeps the
// notebooks in one XML file, named by the environment variable ONENOTE_STORE (else onenote.xml in
// the current folder): a one:Notebooks root holding the hierarchy, a one:UnfiledNotes element
// holding the Unfiled Notes section, and each page's content inside its Page element. Every call
// loads the file and every change saves it, so all instances see the same notebooks.
using System;
using System.Linq;
using System.Xml;

namespace Microsoft.Office.Interop.OneNote
{
    public class Application : IApplication
    {
        private const string OneNamespace = "http://schemas.microsoft.com/office/onenote/2013/onenote";

        private static string StorePath
        {
            get { return Environment.GetEnvironmentVariable("ONENOTE_STORE") ?? "onenote.xml"; }
        }

        private static XmlDocument Load()
        {
            XmlDocument store = new XmlDocument();
            store.Load(StorePath);
            return store;
        }

        private static XmlElement Find(XmlDocument store, string id)
        {
            return (XmlElement)store.SelectSingleNode("//*[@ID=\"" + id + "\"]");
        }

        private static string NewId()
        {
            return "{" + Guid.NewGuid().ToString().ToUpper() + "}{1}{B0}";
        }

        private static void RemoveChildren(XmlNode node)
        {
            while (node.HasChildNodes)
            {
                node.RemoveChild(node.FirstChild);
            }
        }

        /// <summary>
        /// The whole hierarchy down to pages; the pages come without their content.
        /// </summary>
        public void GetHierarchy(string bstrStartNodeID, HierarchyScope hsScope, out string pbstrHierarchyXmlOut, XMLSchema xsSchema = XMLSchema.xs2013)
        {
            XmlDocument store = Load();
            foreach (XmlElement page in store.GetElementsByTagName("Page", OneNamespace).Cast<XmlElement>().ToList())
            {
                RemoveChildren(page);
            }
            pbstrHierarchyXmlOut = store.OuterXml;
        }

        public void DeleteHierarchy(string bstrObjectID, DateTime dateExpectedLastModified = default(DateTime), bool deletePermanently = false)
        {
            XmlDocument store = Load();
            XmlElement removed = Find(store, bstrObjectID);
            removed.ParentNode.RemoveChild(removed);
            store.Save(StorePath);
        }

        /// <summary>
        /// Adds a page at the end of the section, its title holding one empty text node.
        /// </summary>
        public void CreateNewPage(string bstrSectionID, out string pbstrPageID, NewPageStyle npsNewPageStyle = NewPageStyle.npsDefault)
        {
            XmlDocument store = Load();
            pbstrPageID = NewId();
            XmlElement page = store.CreateElement("one", "Page", OneNamespace);
            page.SetAttribute("ID", pbstrPageID);
            page.SetAttribute("name", "");
            Find(store, bstrSectionID).AppendChild(page);
            page.InnerXml = "<one:Title><one:OE><one:T><![CDATA[]]></one:T></one:OE></one:Title>";
            store.Save(StorePath);
        }

        public void GetPageContent(string bstrPageID, out string pbstrPageXmlOut, PageInfo pageInfoToExport = PageInfo.piBasic, XMLSchema xsSchema = XMLSchema.xs2013)
        {
            pbstrPageXmlOut = Find(Load(), bstrPageID).OuterXml;
        }

        /// <summary>
        /// The page named by the root's ID takes the given content and its title's text as name;
        /// each new image gets an objectID.
        /// </summary>
        public void UpdatePageContent(string bstrPageChangesXmlIn, DateTime dateExpectedLastModified = default(DateTime), XMLSchema xsSchema = XMLSchema.xs2013, bool force = false)
        {
            XmlDocument changes = new XmlDocument();
            changes.LoadXml(bstrPageChangesXmlIn);
            XmlDocument store = Load();
            XmlElement page = Find(store, changes.DocumentElement.GetAttribute("ID"));
            RemoveChildren(page);
            foreach (XmlNode child in changes.DocumentElement.ChildNodes)
            {
                page.AppendChild(store.ImportNode(child, true));
            }
            if (page["Title", OneNamespace] != null)
            {
                page.SetAttribute("name", page["Title", OneNamespace].InnerText);
            }
            foreach (XmlElement image in page.GetElementsByTagName("Image", OneNamespace).Cast<XmlElement>().ToList())
            {
                if (!image.HasAttribute("objectID"))
                {
                    image.SetAttribute("objectID", NewId());
                }
            }
            store.Save(StorePath);
        }

        /// <summary>
        /// Makes the page or section the one currently viewed, along with everything that holds it.
        /// </summary>
        public void NavigateTo(string bstrHierarchyObjectID, string bstrObjectID = "", bool fNewWindow = false)
        {
            XmlDocument store = Load();
            XmlElement target = Find(store, bstrHierarchyObjectID);
            foreach (XmlElement element in store.GetElementsByTagName("*").Cast<XmlElement>().ToList())
            {
                element.RemoveAttribute("isCurrentlyViewed");
            }
            for (XmlElement holder = target; holder.HasAttribute("ID"); holder = (XmlElement)holder.ParentNode)
            {
                holder.SetAttribute("isCurrentlyViewed", "true");
            }
            store.Save(StorePath);
        }

        public void GetSpecialLocation(SpecialLocation slToGet, out string pbstrSpecialLocationPath)
        {
            if (slToGet != SpecialLocation.slUnfiledNotesSection)
            {
                throw new NotSupportedException(slToGet.ToString());
            }
            pbstrSpecialLocationPath = Load().DocumentElement["UnfiledNotes", OneNamespace]["Section", OneNamespace].GetAttribute("path");
        }
    }
}
