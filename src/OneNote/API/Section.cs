/*
 * Models one section read from a one:Section fragment: the constructor takes its name, ID and
 * current-view flag and builds a Page for each one:Page child, handing each the same application
 * object. DeletePage and AddImageOnNewPage act on OneNote through that object, so both need the
 * two-argument constructor.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;
using Microsoft.Office.Interop.OneNote;

namespace OneNote.API
{
	internal sealed class Section
	{
		readonly Application _oneNoteApp;
		public List<Page> Pages { get; }
		public string Id { get; }
		public string Xml { get; }
		public bool Selected { get; }
		public string Name { get; }
		public Section() { }
		public Section(string xml, Application oneNoteApp)
		{
			Pages = new List<Page>();
			_oneNoteApp = oneNoteApp;
			Xml = xml;

			var xmlDoc = XmlUtils.SafeLoadDocument(xml);
			var nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
			nsmgr.AddNamespace("one", OneNoteNamespace.NameSpace);

			XmlNode section = xmlDoc.SelectSingleNode("/one:Section", nsmgr);
			Selected = false;
			foreach (XmlAttribute attr in section.Attributes)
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
			foreach (XmlNode node in xmlDoc.SelectNodes("/one:Section/one:Page", nsmgr))
			{
				if (node.LocalName == "Page")
				{
					Pages.Add(new Page(node.OuterXml, _oneNoteApp));
				}
			}
		}
		/// <summary>
		/// List.Remove compares by reference, since Page does not override Equals, so only a Page
		/// taken from Pages is deleted in OneNote; the ref argument is never reassigned.
		/// </summary>
		public bool DeletePage(ref Page page)
		{
			if (Pages.Remove(page))
			{
				_oneNoteApp.DeleteHierarchy(page.Id, new DateTime(599264352000000000L), false);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the first page built with isCurrentlyViewed; on false, page is left as passed
		/// in.
		/// </summary>
		public bool GetSelectedPage(ref Page page)
		{
			foreach (Page p in Pages)
			{
				if (p.Selected)
				{
					page = p;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Creates a page, sets its title text, writes it, appends an image and writes the whole
		/// page again, then navigates to the first image. Any exception, such as a title with no
		/// text node, returns false.
		/// </summary>
		public bool AddImageOnNewPage(string pageName, string fileLocation)
		{
			try
			{
				_oneNoteApp.CreateNewPage(Id, out string pageId);
				_oneNoteApp.GetPageContent(pageId, out string strPageXML, PageInfo.piAll);
				var spageDoc = XmlUtils.SafeLoadDocument(strPageXML);
				var nsmgr = new XmlNamespaceManager(spageDoc.NameTable);
				nsmgr.AddNamespace("one", OneNoteNamespace.NameSpace);
				spageDoc.SelectSingleNode("//one:Page/one:Title/one:OE/one:T", nsmgr).SelectSingleNode("text()").Value = pageName;

				_oneNoteApp.UpdatePageContent(spageDoc.OuterXml, DateTime.MinValue, XMLSchema.xs2013);

				XmlNode page = spageDoc.SelectSingleNode("//one:Page", nsmgr);
				string imageHTML = "<one:Image><one:File path=\"" + SecurityElement.Escape(fileLocation) + "\" /></one:Image>";
				page.InnerXml += imageHTML;
				_oneNoteApp.UpdatePageContent(spageDoc.OuterXml, DateTime.MinValue, XMLSchema.xs2013);

				//Get the updated page content
				_oneNoteApp.GetPageContent(pageId, out strPageXML, PageInfo.piAll);
				//load the updated page content and move to the location of the images
				spageDoc = XmlUtils.SafeLoadDocument(strPageXML);
				XmlElement img = (XmlElement)spageDoc.SelectSingleNode("//one:Image", nsmgr);

				_oneNoteApp.NavigateTo(pageId, img.GetAttribute("objectID"));
			}
			catch
			{
				return false;
			}
			return true;
		}
	}
}
