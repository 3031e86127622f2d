using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.MMC
{
	/// <summary>
	/// An item of the console's scope pane.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SCOPEDATAITEM
	{
		public uint mask;
		public IntPtr displayname;
		public int nImage;
		public int nOpenImage;
		public uint nState;
		public int cChildren;
		public int lParam;
		public int relativeID;
		public int ID;
	}

	/// <summary>
	/// An item of the console's result pane.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RESULTDATAITEM
	{
		public uint mask;
		public int bScopeItem;
		public int itemID;
		public int nIndex;
		public int nCol;
		public IntPtr str;
		public int nImage;
		public uint nState;
		public int lParam;
		public int iIndent;

		/// <summary>
		/// The str value that makes the console ask for the text through GetDisplayInfo.
		/// </summary>
		public int COLBACK_CALLBACK { get { return RDI.LPSTR_TEXTCALLBACK; } }
	}

	/// <summary>
	/// A context menu item that a snap-in adds through IContextMenuCallback.AddItem.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct CONTEXTMENUITEM
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Name;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string StatusBarText;
		public int CommandID;
		public uint InsertionPointID;
		public int Flags;
		public int SpecialFlags;

		/// <summary>
		/// An enabled item at the top of the menu.
		/// </summary>
		public CONTEXTMENUITEM(string name, string statusBarText, int commandID)
		{
			Name = name;
			StatusBarText = statusBarText;
			CommandID = commandID;
			InsertionPointID = (uint)CCM.INSERTIONPOINTID_PRIMARY_TOP;
			Flags = 0;
			SpecialFlags = 0;
		}
	}

	/// <summary>
	/// Lets a snap-in add pages to a property sheet.
	/// </summary>
	[ComImport, Guid("85DE64DD-EF21-11cf-A285-00C04FD8DBE6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPropertySheetCallback
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int AddPage(IntPtr hPage);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int RemovePage(IntPtr hPage);
	}
}
