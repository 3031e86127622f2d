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
		public int wID;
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
	/// The size an owner-drawn menu item asks for (WM_MEASUREITEM).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class MEASUREITEMSTRUCT
	{
		public uint CtlType;
		public uint CtlID;
		public uint itemID;
		public uint itemWidth;
		public uint itemHeight;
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

	/// <summary>
	/// Menu item masks, types and states under the names callers use (MIIM_, MFT_, MFS_).
	/// </summary>
	public enum MF_Mask : uint
	{
		MIIM_STATE = MIIM.STATE,
		MIIM_ID = MIIM.ID,
		MIIM_SUBMENU = MIIM.SUBMENU,
		MIIM_TYPE = MIIM.TYPE
	}

	public enum MenuItemInfoIndex : uint
	{
		MIIM_STATE = MIIM.STATE,
		MIIM_ID = MIIM.ID,
		MIIM_TYPE = MIIM.TYPE
	}

	public enum MenuItemInfoMask : uint
	{
		MIIM_SUBMENU = MIIM.SUBMENU
	}

	public class MFT_Type
	{
		public const uint MFT_STRING = (uint)MenuType.MFT_STRING;
		public const uint MFT_SEPARATOR = (uint)MenuType.MFT_SEPARATOR;
	}

	/// <summary>
	/// Menu item states.
	/// </summary>
	public class MFS
	{
		public const uint ENABLED = 0x00000000;
		public const uint DISABLED = 0x00000003;
		public const uint CHECKED = 0x00000008;
		public const uint DEFAULT = 0x00001000;
	}

	public enum MenuState : uint
	{
		MFS_DISABLED = MFS.DISABLED,
		MFS_CHECKED = MFS.CHECKED,
		MFS_DEFAULT = MFS.DEFAULT
	}

	/// <summary>
	/// Window styles and long indexes under the names callers use.
	/// </summary>
	[Flags]
	public enum WindowStyles
	{
		WS_CLIPSIBLINGS = 0x04000000,
		WS_CHILD = 0x40000000
	}

	public enum GWL
	{
		GWL_EXSTYLE = API.GWL_EXSTYLE
	}

	public class WS
	{
		public const int GWL_STYLE = API.GWL_STYLE;
		public const int PBS_MARQUEE = API.PBS_MARQUEE;
	}

	public enum ListViewItemStateFlags
	{
		LVIS_SELECTED = 0x0002
	}

	/// <summary>
	/// Toolbar button states.
	/// </summary>
	[Flags]
	public enum TBSTATE : byte
	{
		TBSTATE_PRESSED = 0x02,
		TBSTATE_ENABLED = 0x04
	}

	/// <summary>
	/// A toolbar button (TB_ADDBUTTONS); natural alignment puts the padding before dwData that the
	/// native structure has on 32 and 64 bits.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TBBUTTON
	{
		public int iBitmap;
		public int idCommand;
		public byte fsState;
		public byte fsStyle;
		public IntPtr dwData;
		public IntPtr iString;

		public TBBUTTON(int iBitmap, int idCommand, byte fsState, byte fsStyle, IntPtr iString)
		{
			this.iBitmap = iBitmap;
			this.idCommand = idCommand;
			this.fsState = fsState;
			this.fsStyle = fsStyle;
			this.dwData = IntPtr.Zero;
			this.iString = iString;
		}
	}

	/// <summary>
	/// The bitmap of toolbar buttons (TB_ADDBITMAP); hInst -1 is HINST_COMMCTRL.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TBADDBITMAP
	{
		public IntPtr hInst;
		public IntPtr nID;

		public TBADDBITMAP(int hInst, IntPtr nID)
		{
			this.hInst = new IntPtr(hInst);
			this.nID = nID;
		}
	}
}
