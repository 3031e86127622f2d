using System;
using System.Runtime.InteropServices;
using LansaRel.Win32.Winbase;

namespace LansaRel.Win32.User
{
	/// <summary>
	/// A menu item, as read and written by GetMenuItemInfo and InsertMenuItem.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public struct MENUITEMINFO
	{
		public uint cbSize;
		public uint fMask;
		public uint fType;
		public uint fState;
		public uint wID;
		public IntPtr hSubMenu;
		public IntPtr hbmpChecked;
		public IntPtr hbmpUnchecked;
		public IntPtr dwItemData;
		public string dwTypeData;
		public uint cch;
		public IntPtr hbmpItem;
	}

	/// <summary>
	/// What an owner-drawn control or menu item is to draw.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class DRAWITEMSTRUCT
	{
		public uint ctlType;
		public uint ctlID;
		public uint itemID;
		public uint itemAction;
		public uint itemState;
		public IntPtr hwndItem;
		public IntPtr hDC;
		public RECT rcItem;
		public IntPtr itemData;
	}

	/// <summary>
	/// MENUITEMINFO.fMask values, under the MIIM_ names.
	/// </summary>
	[Flags]
	public enum MenuMask : uint
	{
		MIIM_STATE = MIIM.STATE,
		MIIM_ID = MIIM.ID,
		MIIM_SUBMENU = MIIM.SUBMENU,
		MIIM_STRING = MIIM.STRING,
		MIIM_FTYPE = MIIM.FTYPE
	}

	public enum MenuType : uint
	{
		MFT_STRING = 0x00000000,
		MFT_SEPARATOR = MF.SEPARATOR
	}

	public enum MenuItemFlags : uint
	{
		MF_BYPOSITION = MF.BYPOSITION
	}

	public enum DrawItemType : uint
	{
		ODT_MENU = ODT.Menu
	}

	/// <summary>
	/// DRAWITEMSTRUCT.itemAction (ODA_) and itemState (ODS_) bits.
	/// </summary>
	[Flags]
	public enum DrawingStates : uint
	{
		ODA_DRAWENTIRE = ODA.DRAWENTIRE,
		ODA_SELECT = ODA.SELECT,
		ODS_SELECTED = ODS.SELECTED,
		ODS_GRAYED = ODS.GRAYED
	}

	/// <summary>
	/// DrawText format flags, under the DT_ names.
	/// </summary>
	[Flags]
	public enum TextFlags : uint
	{
		DT_LEFT = 0x00000000,
		DT_EXPANDTABS = 0x00000040
	}

	public enum GetWindowLongEnum
	{
		GWL_STYLE = API.GWL_STYLE
	}

	/// <summary>
	/// Progress bar messages.
	/// </summary>
	public class PBM
	{
		public const int SETMARQUEE = 0x0400 + 10;
	}

	/// <summary>
	/// Other names under which callers use window messages and image list kinds.
	/// </summary>
	public class Msg
	{
		public const int LVM_GETHEADER = (int)LVM.GETHEADER;
		public const int WM_SETFONT = (int)WM.WM_SETFONT;
	}

	public class Declarations
	{
		public class Message
		{
			public const int LVM_SETIMAGELIST = (int)LVM.SETIMAGELIST;
		}
	}

	public class NativeMessages
	{
		public const int LVM_SETIMAGELIST = (int)LVM.SETIMAGELIST;
	}

	public class ListImage
	{
		public const int LVSIL_SMALL = (int)LVSIL.SMALL;
	}

	public class WMWrapper
	{
		public const uint EM_POSFROMCHAR = 0x00D6;
	}

	/// <summary>
	/// List view messages, under the names one dialog uses.
	/// </summary>
	public class Constants
	{
		public const int LVM_GETHEADER = (int)LVM.GETHEADER;
		public const int WM_SETFONT = (int)WM.WM_SETFONT;
	}

	/// <summary>
	/// Offsets of a dialog's window data (SetWindowLong).
	/// </summary>
	public class WindowLongs
	{
		public const int DWL_MSGRESULT = 0;
	}
}
