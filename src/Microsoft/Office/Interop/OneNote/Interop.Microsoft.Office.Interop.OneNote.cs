/*
 * Declares the COM types a managed caller uses to work with OneNote: an interface whose methods
 * the runtime forwards to the COM object behind it, and the enums passed to those methods.
 * IApplication methods exchange page and hierarchy XML as strings. Enum arguments choose the
 * scope, page style, export detail, schema and special folder, and the later parameters are
 * optional. Two small attribute classes in other namespaces complete the file.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.OneNote;

namespace Microsoft.Office.Interop.OneNote
{
	/// <summary>
	/// TypeIdentifier with this scope and name lets the runtime treat this enum as equivalent to
	/// any type carrying the same identifier, so its members keep their order: hsSelf is 0 through
	/// hsPages at 4.
	/// </summary>
	[Guid("552E0E02-B287-4EC6-9CC0-4BA019EE5EA1")]
	[TypeIdentifier("0ea692ee-bb50-4e3c-aef0-356d91732725", "Microsoft.Office.Interop.OneNote.HierarchyScope")]
	public enum HierarchyScope
	{
		hsSelf,
		hsChildren,
		hsNotebooks,
		hsSections,
		hsPages
	}
	[Guid("452AC71A-B655-4967-A208-A4CC39DD7949")]
	[ComImport]
	[TypeIdentifier]
	public interface IApplication
	{
		/// <summary>
		/// InternalCall with MethodCodeType.Runtime gives these methods no managed body; calls go
		/// through COM, so declaration order and signatures must line up with the COM interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(1610743808)]
		void GetHierarchy([In][MarshalAs(UnmanagedType.BStr)] string bstrStartNodeID, [In] HierarchyScope hsScope, [MarshalAs(UnmanagedType.BStr)] out string pbstrHierarchyXmlOut, [In] XMLSchema xsSchema = XMLSchema.xs2013);

		/// <summary>
		/// The date parameter's default comes only from its DateTimeConstant, so C# callers that
		/// omit it get that constant; deletePermanently defaults to false.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(1610743811)]
		void DeleteHierarchy([MarshalAs(UnmanagedType.BStr), In] string bstrObjectID, [Optional, DateTimeConstant(599264352000000000L), In] DateTime dateExpectedLastModified, [In] bool deletePermanently = false);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(1610743812)]
		void CreateNewPage([In][MarshalAs(UnmanagedType.BStr)] string bstrSectionID, [MarshalAs(UnmanagedType.BStr)] out string pbstrPageID, [In] NewPageStyle npsNewPageStyle = NewPageStyle.npsDefault);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(1610743815)]
		void GetPageContent([In][MarshalAs(UnmanagedType.BStr)] string bstrPageID, [MarshalAs(UnmanagedType.BStr)] out string pbstrPageXmlOut, [In] PageInfo pageInfoToExport = PageInfo.piBasic, [In] XMLSchema xsSchema = XMLSchema.xs2013);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(1610743816)]
		void UpdatePageContent([MarshalAs(UnmanagedType.BStr), In] string bstrPageChangesXmlIn, [Optional, DateTimeConstant(599264352000000000L), In] DateTime dateExpectedLastModified, [In] XMLSchema xsSchema = XMLSchema.xs2013, [In] bool force = false);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(1610743819)]
		void NavigateTo([In][MarshalAs(UnmanagedType.BStr)] string bstrHierarchyObjectID, [In][MarshalAs(UnmanagedType.BStr)] string bstrObjectID = "", [In] bool fNewWindow = false);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(1610743826)]
		void GetSpecialLocation([In] SpecialLocation slToGet, [MarshalAs(UnmanagedType.BStr)] out string pbstrSpecialLocationPath);
	}
	[TypeIdentifier("0ea692ee-bb50-4e3c-aef0-356d91732725", "Microsoft.Office.Interop.OneNote.SpecialLocation")]
	public enum SpecialLocation
	{
		slBackUpFolder,
		slUnfiledNotesSection,
		slDefaultNotebookFolder
	}
	[Guid("226CC8E6-1ED0-4770-A7F1-A80BB4DDF07B")]
	[TypeIdentifier("0ea692ee-bb50-4e3c-aef0-356d91732725", "Microsoft.Office.Interop.OneNote.NewPageStyle")]
	public enum NewPageStyle
	{
		npsDefault,
		npsBlankPageWithTitle,
		npsBlankPageNoTitle
	}
	[Guid("D6E78E55-7EE7-4A31-BF3E-B01E819599BA")]
	[TypeIdentifier("0ea692ee-bb50-4e3c-aef0-356d91732725", "Microsoft.Office.Interop.OneNote.PageInfo")]
	public enum PageInfo
	{
		/// <summary>
		/// Values act as bit flags: piBinaryData 1, piSelection 2, piFileType 4; combined members
		/// are ORs, e.g. piBinaryDataFileType 5 = 1 | 4 and piAll 7 = 1 | 2 | 4.
		/// </summary>
		piBasic = 0,
		piBinaryData = 1,
		piSelection = 2,
		piFileType = 4,
		piBinaryDataSelection = 3,
		piBinaryDataFileType = 5,
		piSelectionFileType = 6,
		piAll = 7
	}
	[Guid("68555133-B62F-4490-9D66-9E9BFC68F6C6")]
	[TypeIdentifier("0ea692ee-bb50-4e3c-aef0-356d91732725", "Microsoft.Office.Interop.OneNote.XMLSchema")]
	public enum XMLSchema
	{
		xs2007,
		xs2010,
		xs2013,
		xs2026,
		/// <summary>
		/// xsCurrent is set to 2, sharing its value with xs2013; xsPreRelease then continues at 3,
		/// the same value as xs2026.
		/// </summary>
		xsCurrent = 2,
		xsPreRelease
	}
}
namespace Microsoft.CodeAnalysis
{
	internal sealed class EmbeddedAttribute : Attribute
	{
		public EmbeddedAttribute()
		{
		}
	}
}
namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
	internal sealed class RefSafetyRulesAttribute : Attribute
	{
		/// <summary>
		/// Holds the number given to the constructor; AttributeUsage allows this attribute once per
		/// module only.
		/// </summary>
		public readonly int Version;

		public RefSafetyRulesAttribute([In] int Version)
		{
			this.Version = Version;
		}

	}
}
