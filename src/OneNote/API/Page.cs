/*
 * Wraps one OneNote page and inserts images into it. The constructor reads name, ID and
 * current-view flag from a one:Page fragment. Each insert method fetches the live page XML with
 * GetPageContent, appends one:Image markup as a string and writes it back with UpdatePageContent.
 * The end and location inserts then read the page again to navigate to the last image.
 * AddPictureAtCursor hands title and positioned selections to those two methods, and all of them
 * need the two-argument constructor for Id and the application object.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Security;
using System.Xml;
using Microsoft.Office.Interop.OneNote;

namespace OneNote.API
{
	internal sealed class Page
	{
		private readonly Application _oneNoteXmlApi;
		public string Id { get; set; }
		public string Xml { get; set; }
		public string Name { get; set; }
		public bool Selected { get; set; }
		public Page() { }
		/// <summary>
		/// The XML must have one:Page as its root, or the attribute loop has no node to read; Name
		/// and Id stay null when their attributes are missing.
		/// </summary>
		public Page(string xml, Application oneNoteApi)
		{
			_oneNoteXmlApi = oneNoteApi;
			Xml = xml;

			var spageDoc = XmlUtils.SafeLoadDocument(xml);
			var nsmgr = new XmlNamespaceManager(spageDoc.NameTable);
			nsmgr.AddNamespace("one", OneNoteNamespace.NameSpace);

			XmlNode page = spageDoc.SelectSingleNode("/one:Page", nsmgr);
			Selected = false;
			foreach (XmlAttribute attr in page.Attributes)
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
		}
		public bool AddPictureAtEnd(string fileLocation) {
			return AddPictureAtEnd(fileLocation, new ImageSize());
		}
		/// <summary>
		/// Returns true once the image is added and shown; on any exception it returns true only
		/// when the message ends in 80042014, after navigating to the page alone, and false
		/// otherwise.
		/// </summary>
		public bool AddPictureAtEnd(string fileLocation, ImageSize size)
		{
			try
			{
				_oneNoteXmlApi.GetPageContent(Id, out string strPageXML, PageInfo.piAll);
				var spageDoc = XmlUtils.SafeLoadDocument(strPageXML);
				var nsmgr = new XmlNamespaceManager(spageDoc.NameTable);
				nsmgr.AddNamespace("one", OneNoteNamespace.NameSpace);
				XmlNode page = spageDoc.SelectSingleNode("/one:Page", nsmgr);
				//Add images to end of page.
				string imageHTML = "<one:Image><one:File path=\"" + SecurityElement.Escape(fileLocation) + "\" />";
				if (size.Valid)
				{
					imageHTML += "<one:Size width=\"" + size.Width + "\" height=\"" + size.Height + "\" />";
				}
				imageHTML += "</one:Image>";
				// Setting InnerXml reparses the page body with the new element as the last child
				// of one:Page, which is why the last one:Image found below is taken as the new
				// one.
				page.InnerXml += imageHTML;
				_oneNoteXmlApi.UpdatePageContent(page.OuterXml, DateTime.MinValue, XMLSchema.xs2013);

				//Get the updated page content
				_oneNoteXmlApi.GetPageContent(Id, out strPageXML, PageInfo.piAll);
				//load the updated page content and move to the location of the images
				var spageDoc2 = XmlUtils.SafeLoadDocument(strPageXML);
				XmlNodeList images = spageDoc2.SelectNodes("//one:Image", nsmgr);
				_oneNoteXmlApi.NavigateTo(Id, ((XmlElement)images[images.Count - 1]).GetAttribute("objectID"));
			}
			catch (Exception ex)
			{
				string resultCodeString = ex.Message.Substring(ex.Message.Length - 8).ToLower(CultureInfo.InvariantCulture);
				if (String.Equals(resultCodeString, "80042014", StringComparison.OrdinalIgnoreCase))
				{
					_oneNoteXmlApi.NavigateTo(Id);
					return true;
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// NavigateTo does not refresh Selected, so the check uses the state captured when this
		/// Page was built. The first node marked selected="all" then picks the path: title text, a
		/// positioned non-text node, a text run, or a node under one:OEChildren; anything else
		/// returns false.
		/// </summary>
		public bool AddPictureAtCursor(string fileLocation)
		{
			_oneNoteXmlApi.NavigateTo(Id);

			if (!Selected)
			{
				return false;
			}
			//Find the insertion point
			_oneNoteXmlApi.GetPageContent(Id, out string strPageXML, PageInfo.piAll);
			var spageDoc = XmlUtils.SafeLoadDocument(strPageXML);
			var nsmgr = new XmlNamespaceManager(spageDoc.NameTable);
			nsmgr.AddNamespace("one", OneNoteNamespace.NameSpace);
			XmlNodeList selectedNodes = spageDoc.SelectNodes("//*[@selected=\"all\"]", nsmgr);
			// A page without a selected="all" node has no cursor to insert at.
			if (selectedNodes.Count == 0)
			{
				return false;
			}

			//ignore title object
			if (selectedNodes[0].ParentNode.ParentNode.LocalName == "Title")
			{
				return AddPictureAtEnd(fileLocation);
			}

			string imageHTML;
			if (selectedNodes[0].LocalName != "T")
			{
				//if it's a ink selection and has a location node, then we are inserting into the page and not a textbox.
				foreach (XmlNode n in selectedNodes[0].ChildNodes)
				{
					if (n.LocalName == "Position")
					{
						return AddPictureAtLocation(fileLocation, float.Parse(n.Attributes["x"].Value, CultureInfo.InvariantCulture), float.Parse(n.Attributes["y"].Value, CultureInfo.InvariantCulture));
					}
				}
			}
			else if (selectedNodes[0].LocalName == "T")
			{
				// The bitmap is opened only for its pixel size and disposed at once; 800 by 400
				// gives an aspect ratio of 2.0. A file that is not an image throws here, uncaught.
				Bitmap bitmap = new Bitmap(fileLocation);
				int outlineX = 0;
				int outlineY = 0;
				int outlineWidth = 0;
				int outlineHeight = 0;
				int imageWidth = bitmap.Width;
				int imageHeight = bitmap.Height;
				double aspectRatio = (double)imageWidth / imageHeight;
				bitmap.Dispose();

				// Positions and sizes are paired by index below, so the i-th Position is read with
				// the i-th Size on the page.
				XmlNodeList positions = spageDoc.SelectNodes("//one:Position", nsmgr);
				XmlNodeList sizes = spageDoc.SelectNodes("//one:Size", nsmgr);
				XmlNodeList outlines = spageDoc.SelectNodes("//one:Outline[@selected=\"partial\"]", nsmgr);

				foreach (XmlNode n in outlines[outlines.Count - 1].ChildNodes)
				{
					if (n.LocalName == "Position")
					{
						outlineX = ConvertStringToInt(((XmlElement)n).GetAttribute("x"));
						outlineY = ConvertStringToInt(((XmlElement)n).GetAttribute("y"));
					}
					if (n.LocalName == "Size")
					{
						outlineWidth = ConvertStringToInt(((XmlElement)n).GetAttribute("width"));
						outlineHeight = ConvertStringToInt(((XmlElement)n).GetAttribute("height"));
					}
				}

				//images can only span to the end of the column.
				if (outlineX + imageWidth > 640)
				{
					imageWidth = 640 - outlineX;
				}

				//shrink the image so it does not overlap other containers on the page
				for (int i = 0; i < positions.Count; i++)
				{
					int otherX = ConvertStringToInt(((XmlElement)positions[i]).GetAttribute("x"));
					int otherY = ConvertStringToInt(((XmlElement)positions[i]).GetAttribute("y"));
					int otherHeight = ConvertStringToInt(((XmlElement)sizes[i]).GetAttribute("height"));
					int otherWidth = ConvertStringToInt(((XmlElement)sizes[i]).GetAttribute("width"));
					if (outlineX + imageWidth > otherX && outlineY + imageHeight > otherY)
					{
						if (outlineX < otherX || outlineY < otherY)
						{
							if (otherX != outlineX && otherX + otherWidth > outlineX && outlineY < otherY + otherHeight)
							{
								// Shrinks along the smaller overlap; cutting width alone changes
								// the shape, while cutting height rescales width by the aspect
								// ratio.
								if (outlineX + imageWidth - otherX < outlineY + imageHeight - otherY)
								{
									imageWidth = otherX - outlineX;
								}
								else
								{
									imageHeight = otherY - outlineY;
									imageWidth = (int)(imageHeight * aspectRatio);
								}
							}
						}
					}
				}

				if (imageHeight < 1)
				{
					imageHeight = 1;
				}
				if (imageWidth < 1)
				{
					imageWidth = 1;
				}

				//grow a small outline to fit the image
				if (outlineWidth <= 75 && outlineHeight <= 15)
				{
					foreach (XmlNode n in outlines[outlines.Count - 1].ChildNodes)
					{
						if (n.LocalName == "Size")
						{
							n.Attributes["width"].Value = imageWidth.ToString(CultureInfo.InvariantCulture);
							n.Attributes["height"].Value = imageHeight.ToString(CultureInfo.InvariantCulture);
						}
					}
				}

				//split the selected text entry and insert the image after it
				imageHTML = "</one:OE>";
				imageHTML += "<one:OE><one:Image><one:File path=\"" + SecurityElement.Escape(fileLocation) + "\" /></one:Image>";
				imageHTML += "</one:OE><one:OE>";
				string containerXml = selectedNodes[0].ParentNode.ParentNode.InnerXml;
				string textXml = selectedNodes[0].ParentNode.InnerXml;
				// The OE's InnerXml repeats the namespace declaration on each child, while the
				// container string has it only on the OE, so it is removed to make textXml a
				// substring of containerXml.
				textXml = textXml.Replace(" xmlns:one=\"" + OneNoteNamespace.NameSpace + "\"", "");
				string textWithImage = textXml + imageHTML;
				containerXml = containerXml.Replace(textXml, textWithImage);
				selectedNodes[0].ParentNode.ParentNode.InnerXml = containerXml;
				_oneNoteXmlApi.UpdatePageContent(spageDoc.OuterXml, DateTime.MinValue, XMLSchema.xs2013);
				return true;
			}

			// Reached by a non-text selection with no Position: a new OE with the image is
			// appended only when the parent is one:OEChildren.
			imageHTML = "<one:OE><one:Image><one:File path=\"" + SecurityElement.Escape(fileLocation) + "\" /></one:Image>";
			imageHTML += "</one:OE>";
			XmlNode changedParentOE = selectedNodes[0].ParentNode;
			if (changedParentOE.LocalName == "OEChildren")
			{
				changedParentOE.InnerXml += imageHTML;
				_oneNoteXmlApi.UpdatePageContent(spageDoc.OuterXml, DateTime.MinValue, XMLSchema.xs2013);
				return true;
			}

			return false;
		}
		public bool AddPictureAtLocation(string fileLocation, float x, float y)
		{
			return AddPictureAtLocation(fileLocation, x, y, new ImageSize());
		}
		/// <summary>
		/// Works like AddPictureAtEnd but adds a Position at the given coordinates, written in
		/// invariant culture, and has no catch, so COM or XML errors reach the caller.
		/// </summary>
		public bool AddPictureAtLocation(string fileLocation, float x, float y, ImageSize size)
		{
			_oneNoteXmlApi.GetPageContent(Id, out string strPageXML, PageInfo.piAll, XMLSchema.xs2013);
			var spageDoc = XmlUtils.SafeLoadDocument(strPageXML);
			var nsmgr = new XmlNamespaceManager(spageDoc.NameTable);
			nsmgr.AddNamespace("one", OneNoteNamespace.NameSpace);
			XmlNode page = spageDoc.SelectSingleNode("/one:Page", nsmgr);
			//Add an image entry at the given position
			string imageHTML = "<one:Image><one:Position x=\"" + x.ToString(CultureInfo.InvariantCulture) + "\" y=\"" + y.ToString(CultureInfo.InvariantCulture) + "\" />";
			imageHTML += "<one:File path=\"" + SecurityElement.Escape(fileLocation) + "\" />";
			if (size.Valid)
			{
				imageHTML += "<one:Size width=\"" + size.Width + "\" height=\"" + size.Height + "\" />";
			}
			imageHTML += "</one:Image>";
			page.InnerXml += imageHTML;
			_oneNoteXmlApi.UpdatePageContent(page.OuterXml, DateTime.MinValue, XMLSchema.xs2013);
			
			//Get the updated page content
			_oneNoteXmlApi.GetPageContent(Id, out strPageXML, PageInfo.piAll, XMLSchema.xs2013);
			//load the updated page content and find the images
			var spageDoc2 = XmlUtils.SafeLoadDocument(strPageXML);
			XmlNodeList images = spageDoc2.SelectNodes("//one:Image", nsmgr);
			//select the last entry
			_oneNoteXmlApi.NavigateTo(Id, ((XmlElement)images[images.Count - 1]).GetAttribute("objectID"));

			return true;
		}
		private static int ConvertStringToInt(string value)
		{
			return (int)Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}
	}

}
