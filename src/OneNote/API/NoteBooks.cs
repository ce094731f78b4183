/*
 * Loads the notebook list once, at construction, from the OneNote hierarchy XML down to page
 * scope, and then answers lookups from that snapshot. Later changes in OneNote are not seen. Each
 * lookup returns whether it found a match and hands the match back through its ref argument, which
 * is left unchanged on a miss.
 */
using Microsoft.Office.Interop.OneNote;
using System.Collections.Generic;
using System.Xml;

namespace OneNote.API
{
    internal sealed class NoteBooks
    {
        private readonly Application _oneNoteXmlApi;
        public List<NoteBook> Notebooks { get; set; }

        public NoteBooks(Application oneNoteApp)
        {
            Notebooks = new List<NoteBook>();
            _oneNoteXmlApi = oneNoteApp;

            string hierarchyXml;

            // A null start node asks for the whole hierarchy, from every notebook down to its
            // pages.
            _oneNoteXmlApi.GetHierarchy(null, HierarchyScope.hsPages, out hierarchyXml, XMLSchema.xs2013);
            var document = XmlUtils.SafeLoadDocument(hierarchyXml);
            // LastChild is taken as the root element, which skips any leading XML declaration.
            foreach (XmlNode child in document.LastChild.ChildNodes)
            {
                if (child.LocalName == "Notebook")
                {
                    Notebooks.Add(new NoteBook(child.OuterXml, _oneNoteXmlApi));
                }
            }
        }

        /// <summary>
        /// If more than one notebook is flagged Selected, the first one in list order wins.
        /// </summary>
        public bool GetSelectedNotebook(ref NoteBook notebook)
        {
            foreach (var nb in Notebooks)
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
        /// Each notebook's direct sections are checked before its section groups, so the first id
        /// match found in that order is returned.
        /// </summary>
        public bool GetSection(ref Section section, string id)
        {
            foreach (var nb in Notebooks)
            {
                foreach (var sec in nb.Sections)
                {
                    if (sec.Id == id )
                    {
                        section = sec;
                        return true;
                    }
                }

                foreach ( var secGrp in nb.SectionGroups )
                {
                    if ( secGrp.GetSection( ref section, id ))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
