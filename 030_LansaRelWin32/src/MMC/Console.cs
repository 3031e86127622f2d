using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.MMC
{
	/// <summary>
	/// The console, as a snap-in's component sees it.
	/// </summary>
	[ComImport, Guid("103D842A-AA63-11D1-A7E1-00C04FD8D565"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IConsole2
	{
		void QueryResultImageList(out IImageList ppImageList);
		void QueryConsoleVerb(out IConsoleVerb ppConsoleVerb);
		void SelectScopeItem(int hScopeItem);
		void SetStatusText([MarshalAs(UnmanagedType.LPWStr)] string pszStatusText);
	}

	/// <summary>
	/// The items of the result pane.
	/// </summary>
	[ComImport, Guid("31DA5FA0-E0EB-11CF-9F21-00AA003CA9F6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IResultData
	{
		void InsertItem(ref RESULTDATAITEM item);
		void DeleteItem(uint itemID, int nCol);
		void DeleteAllRsltItems();
		void SetItem(ref RESULTDATAITEM item);
		void GetNextItem(ref RESULTDATAITEM item);
		void ModifyItemState(int nIndex, uint itemID, uint uAdd, uint uRemove);
		void ModifyViewStyle(int add, int remove);
		void UpdateItem(uint itemID);
		void Sort(int nColumn, uint dwSortOptions, int lUserParam);
	}

	/// <summary>
	/// The column headers of the result pane.
	/// </summary>
	[ComImport, Guid("9757ABB8-1B32-11D1-A7CE-00C04FD8D565"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IHeaderCtrl2
	{
		void InsertColumn(int nCol, [MarshalAs(UnmanagedType.LPWStr)] string title, int nFormat, int nWidth);
		void GetColumnText(int nCol, out IntPtr pText);
	}

	/// <summary>
	/// The standard verbs (delete, refresh, properties ...) of the selected item.
	/// </summary>
	[ComImport, Guid("E49F7A60-74AF-11D0-A286-00C04FD8FE93"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IConsoleVerb
	{
		void SetVerbState(uint eCmdID, uint nState, int bState);
	}

	/// <summary>
	/// What the console shows about a snap-in in its About box and snap-in list.
	/// </summary>
	[ComImport, Guid("1245208C-A151-11D0-A7D7-00C04FD909DD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISnapinAbout
	{
		void GetSnapinDescription(out IntPtr lpDescription);
		void GetProvider(out IntPtr pName);
		void GetSnapinVersion(out IntPtr lpVersion);
		void GetSnapinImage(out IntPtr hAppIcon);
		void GetStaticFolderImage(out IntPtr hSmallImage, out IntPtr hSmallImageOpen, out IntPtr hLargeImage, out uint cMask);
	}

	/// <summary>
	/// The standard verbs.
	/// </summary>
	public enum MMC_VERB : uint
	{
		OPEN = 0x8000,
		COPY = 0x8001,
		PASTE = 0x8002,
		DELETE = 0x8003,
		PROPERTIES = 0x8004,
		RENAME = 0x8005,
		REFRESH = 0x8006,
		PRINT = 0x8007,
		MMC_VERB_DELETE = DELETE,
		MMC_VERB_RENAME = RENAME,
		MMC_VERB_REFRESH = REFRESH
	}

	/// <summary>
	/// States of a verb or toolbar button.
	/// </summary>
	public enum MMC_BUTTON_STATE : uint
	{
		ENABLED = 0x01,
		CHECKED = 0x02,
		HIDDEN = 0x04,
		INDETERMINATE = 0x08,
		BUTTONPRESSED = 0x10
	}

	/// <summary>
	/// Other names under which callers use the verbs and their states.
	/// </summary>
	public class MMC_CONSOLE
	{
		public const uint MMC_VERB_REFRESH = (uint)MMC_VERB.REFRESH;
	}

	public class MMC_CONSOLE_VERB
	{
		public const uint DELETE = (uint)MMC_VERB.DELETE;
		public const uint PRINT = (uint)MMC_VERB.PRINT;
	}

	public class MMCConsoleVerb
	{
		public const uint MMC_VERB_PROPERTIES = (uint)MMC_VERB.PROPERTIES;
		public const uint MMC_VERB_RENAME = (uint)MMC_VERB.RENAME;
	}

	public class MMCMenuCmd
	{
		public const uint MMC_VERB_DELETE = (uint)MMC_VERB.DELETE;
		public const uint MMC_VERB_REFRESH = (uint)MMC_VERB.REFRESH;
	}

	public class MMCConsoleVerbEnum
	{
		public const uint MMC_VERB_ENABLED_TRUE = (uint)MMC_BUTTON_STATE.ENABLED;
		public const int TRUE = 1;
	}

	public class ConstsMMC
	{
		public const uint ENABLED = (uint)MMC_BUTTON_STATE.ENABLED;
	}

	public class HIDE_FLAG
	{
		public const uint HIDE_FLAG_ENABLED = (uint)MMC_BUTTON_STATE.ENABLED;
	}

	public class MMCC
	{
		public const uint VERB_PROPERTIES = (uint)MMC_VERB.PROPERTIES;
		public const uint ENABLED = (uint)MMC_BUTTON_STATE.ENABLED;
		public const int STR_CALLBACK = RDI.LPSTR_TEXTCALLBACK;
	}

	/// <summary>
	/// RESULTDATAITEM.mask bits, and the text that the console asks for through GetDisplayInfo.
	/// </summary>
	public class RDI
	{
		public const uint STR = 0x0002;
		public const uint IMAGE = 0x0004;
		public const uint STATE = 0x0008;
		public const uint PARAM = 0x0010;
		public const uint INDEX = 0x0020;
		public const uint TEXT = STR;
		public const uint RDI_STR = STR;
		public const uint RDI_PARAM = PARAM;
		public const int LPSTR_TEXTCALLBACK = -1;
	}

	public class RESULT_MASK
	{
		public const uint RDI_STR = RDI.STR;
		public const uint RDI_PARAM = RDI.PARAM;
	}

	public class MMCResultDataMask
	{
		public const uint RDI_STR = RDI.STR;
		public const uint RDI_PARAM = RDI.PARAM;
	}

	public class RESULTDATAITEM_FLAGS
	{
		public const uint RDI_STR = RDI.STR;
		public const uint RDI_IMAGE = RDI.IMAGE;
		public const uint RDI_PARAM = RDI.PARAM;
		public const uint RDI_INDEX = RDI.INDEX;
		public const int LPSTR_TEXTCALLBACK = RDI.LPSTR_TEXTCALLBACK;
	}

	public class MMCConstants
	{
		public const int MMC_TEXTCALLBACK = RDI.LPSTR_TEXTCALLBACK;
	}

	public class MMCCALLBACK
	{
		public const int LPSTR_TEXTCALLBACK = RDI.LPSTR_TEXTCALLBACK;
	}

	public class MMCLIB
	{
		public const int LPSTR_TEXTCALLBACK = RDI.LPSTR_TEXTCALLBACK;
	}

	public class MMCResultDataCallback
	{
		public const int MMCCALLBACK = RDI.LPSTR_TEXTCALLBACK;
	}

	/// <summary>
	/// SCOPEDATAITEM.mask bits.
	/// </summary>
	[Flags]
	public enum SCOPEDATAITEM_MASK : uint
	{
		DISPLAYNAME = 0x0002,
		IMAGE = 0x0004,
		OPENIMAGE = 0x0008,
		STATE = 0x0010,
		PARAM = 0x0020,
		CHILDREN = 0x0040
	}

	/// <summary>
	/// Where a context menu item goes and how it looks (CONTEXTMENUITEM).
	/// </summary>
	[Flags]
	public enum CCM_INSERTIONALLOWED
	{
		TOP = (int)CCM.INSERTIONALLOWED_TOP,
		NEW = (int)CCM.INSERTIONALLOWED_NEW,
		TASK = (int)CCM.INSERTIONALLOWED_TASK,
		VIEW = (int)CCM.INSERTIONALLOWED_VIEW
	}

	public class CONTEXTMENU_INSERTION_ALLOWED
	{
		public const int TASK = (int)CCM.INSERTIONALLOWED_TASK;
	}

	public class MMCContextMenu
	{
		public const int CCM_INSERTIONALLOWED_TOP = (int)CCM.INSERTIONALLOWED_TOP;
	}

	public enum CCM_INSERTIONPOINTID : uint
	{
		PRIMARY_TOP = CCM.INSERTIONPOINTID_PRIMARY_TOP
	}

	[Flags]
	public enum CCM_SPECIAL : uint
	{
		SEPARATOR = 0x0001,
		SUBMENU = 0x0002,
		DEFAULT_ITEM = 0x0004
	}

	/// <summary>
	/// CONTEXTMENUITEM.Flags (the menu item flags of the same value).
	/// </summary>
	public class CONTEXT_MENU_FLAG
	{
		public const int CCM_FLAG_ENABLED = 0x0000;
		public const int CCM_FLAG_GRAYED = 0x0001;
	}

	/// <summary>
	/// View options a component returns from GetResultViewType.
	/// </summary>
	public class MMC_VIEW_OPTIONS
	{
		public const int PT_MULTISELECT = 0x0002;
	}

	/// <summary>
	/// Result pane styles of IResultData.ModifyViewStyle, item states, and the header messages
	/// one dialog sends.
	/// </summary>
	public class Constants
	{
		public class RDI_FLAGS
		{
			public const uint RDI_STATE = RDI.STATE;
			public const uint RDI_INDEX = RDI.INDEX;
		}

		public class RDI_STATE
		{
			public const uint RDIS_FOCUSED = 0x0001;
			public const uint RDIS_SELECTED = 0x0002;
		}

		public class MMC_RESULT_VIEW_STYLE
		{
			public const int MMC_ENSUREFOCUSVISIBLE = 0x0008;
		}
	}
}
