/*
 * Builds a tree of sections and nested section groups from a one:SectionGroup fragment, each
 * nested group parsed by a recursive call on its own XML. Both lookups search this group's
 * sections first, then each nested group in order, depth-first, returning at the first match.
 */
using System.Collections.Generic;
using System.Xml;
using Microsoft.Office.Interop.OneNote;

namespace OneNote.API
{
	internal sealed class SectionGroup
	{
		public List<Section> Sections { get; }
		public List<SectionGroup> SectionGroups { get; }
		public string Id { get; }
		public string Xml { get; }
		public bool Selected { get; }
		public string Name { get; }
		public SectionGroup(string xml, Application oneNoteApp)
		{
			Sections = new List<Section>();
			SectionGroups = new List<SectionGroup>();
			Xml = xml;

			var xmlDoc = XmlUtils.SafeLoadDocument(xml);
			var nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
			nsmgr.AddNamespace("one", OneNoteNamespace.NameSpace);

			XmlNode sectionGroup = xmlDoc.SelectSingleNode("/one:SectionGroup", nsmgr);
			Selected = false;
			foreach (XmlAttribute attr in sectionGroup.Attributes)
			{
				switch (attr.Name)
				{
					case "name":
						Name = attr.Value;
						break;
					case "ID":
						Id = attr.Value;
						break;
					case "isCurrentlyViewed":
						Selected = true;
						break;
				}
			}
			// Only direct children are read; deeper levels are handled by the nested SectionGroup
			// constructors.
			foreach (XmlNode node in sectionGroup.ChildNodes)
			{
				if (node.LocalName == "Section")
				{
					Sections.Add(new Section(node.OuterXml, oneNoteApp));
				}
				else if (node.LocalName == "SectionGroup")
				{
					SectionGroups.Add(new SectionGroup(node.OuterXml, oneNoteApp));
				}
			}
		}
		/// <summary>
		/// Selected comes from isCurrentlyViewed at construction, so this finds the section that
		/// was current when the tree was built.
		/// </summary>
		public bool GetSelectedSection(ref Section sect)
		{
			foreach (Section section in Sections)
			{
				if (section.Selected)
				{
					sect = section;
					return true;
				}
			}
			foreach (SectionGroup group in SectionGroups)
			{
				if (group.GetSelectedSection(ref sect))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Ids are compared with ordinal string equality; sect is left unchanged when no section
		/// matches.
		/// </summary>
		public bool GetSection(ref Section sect, string id)
		{
			foreach (Section section in Sections)
			{
				if (section.Id == id)
				{
					sect = section;
					return true;
				}
			}
			foreach (SectionGroup group in SectionGroups)
			{
				if (group.GetSection(ref sect, id))
				{
					return true;
				}
			}
			return false;
		}
	}
}
