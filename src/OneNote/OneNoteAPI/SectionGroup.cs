/*
 * Turns a OneNote hierarchy XML fragment rooted at a one:SectionGroup element into a tree of
 * Section and nested SectionGroup objects, with the constructor recursing into each child element.
 * The same application object is handed to every child so deletes can call DeleteHierarchy by ID.
 * Lookups check this group's own sections before descending into child groups, and report success
 * as a bool with the match written to the ref parameter.
 */
using System.Collections.Generic;
using System.Xml;

namespace OneNote.OneNoteAPI
{
    public class SectionGroup
    {
        public List<Section> Sections { get; set; }
        public List<SectionGroup> SectionGroups { get; set; }

        public string Id { get; set; }
        public string Xml { get; set; }
        public bool Selected { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Passed unchanged to every child built below, so the whole tree shares one application
        /// instance.
        /// </summary>
        private readonly Microsoft.Office.Interop.OneNote.Application _oneNoteXmlApi;

        public SectionGroup(string xml, Microsoft.Office.Interop.OneNote.Application oneNoteApi)
        {
            Sections = new List<Section>();
            SectionGroups = new List<SectionGroup>();
            _oneNoteXmlApi = oneNoteApi;

            Xml = xml;
            var sectionsData = new XmlDocument();
            sectionsData.LoadXml(Xml);
            var nsmgr = new XmlNamespaceManager(sectionsData.NameTable);
            nsmgr.AddNamespace("one", "http://schemas.microsoft.com/office/onenote/2013/onenote");
            // The fragment's root must be a SectionGroup element in the 2013 namespace registered
            // above, or rootNode is null.
            XmlNode rootNode = sectionsData.SelectSingleNode("/one:SectionGroup", nsmgr);
            Selected = false;
            foreach (XmlAttribute att in rootNode.Attributes)
            {
                switch (att.Name)
                {
                    case "name":
                        Name = att.Value;
                        break;
                    case "ID":
                        Id = att.Value;
                        break;
                    // Only the attribute's presence is checked; its value is never read.
                    case "isCurrentlyViewed":
                        Selected = true;
                        break;
                }
            }
            // Only direct child elements are examined, and names other than these two are skipped;
            // deeper levels are parsed by the recursive constructors.
            foreach (XmlNode sectionOrGroup in rootNode.ChildNodes)
            {
                if (sectionOrGroup.LocalName == "Section")
                {
                    Sections.Add(new Section(sectionOrGroup.OuterXml, _oneNoteXmlApi));
                }
                else if (sectionOrGroup.LocalName == "SectionGroup")
                {
                    SectionGroups.Add(new SectionGroup(sectionOrGroup.OuterXml, _oneNoteXmlApi));
                }
            }
        }

        public bool DeleteSection(ref Section sect)
        {
            // Only this group's direct list is searched, so a section inside a nested group
            // returns false and nothing is deleted.
            if (Sections.Remove(sect))
            {
                _oneNoteXmlApi.DeleteHierarchy(sect.Id);
                return true;
            }
            return false;
        }
        public bool DeleteSectionGroup(ref SectionGroup sectGroup)
        {
            if (SectionGroups.Remove(sectGroup))
            {
                _oneNoteXmlApi.DeleteHierarchy(sectGroup.Id);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Depth-first: direct sections first, then each child group in list order; the first
        /// selected one wins, and sect is left unchanged when none is found.
        /// </summary>
        public bool GetSelectedSection(ref Section sect)
        {
            foreach (Section s in Sections)
            {
                if (s.Selected)
                {
                    sect = s;
                    return true;
                }
            }
            foreach (SectionGroup sg in SectionGroups)
            {
                if (sg.GetSelectedSection(ref sect))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same search order as GetSelectedSection, matching Id by exact string equality.
        /// </summary>
        public bool GetSection(ref Section sect, string id)
        {
            foreach (Section s in Sections)
            {
                if (s.Id == id)
                {
                    sect = s;
                    return true;
                }
            }
            foreach (SectionGroup sg in SectionGroups)
            {
                if (sg.GetSection(ref sect, id))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
