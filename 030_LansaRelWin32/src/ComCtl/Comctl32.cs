using System;
using LansaRel.Win32.Shell;
using LansaRel.Win32.User;
using LansaRel.Win32.Winbase;

namespace LansaRel.Win32.ComCtl
{
	/// <summary>
	/// Describes the processing information contained in the NMCUSTOMDRAW structure.
	/// </summary>
	public enum CDDS
	{
		/// <summary>
		/// PREPAINT through POSTERASE are stage numbers, not bits. PREERASE (3) equals PREPAINT |
		/// POSTPAINT, so compare stages for equality rather than testing bits.
		/// </summary>
		PREPAINT = 0x00000001,
		POSTPAINT = 0x00000002,
		PREERASE = 0x00000003,
		POSTERASE = 0x00000004,
		/// <summary>
		/// Combined with a stage for per-item notifications, for example ITEMPREPAINT = 0x00010001.
		/// </summary>
		ITEM = 0x00010000,
		ITEMPREPAINT = (ITEM | PREPAINT),
		ITEMPOSTPAINT = (ITEM | POSTPAINT),
		ITEMPREERASE = (ITEM | PREERASE),
		ITEMPOSTERASE = (ITEM | POSTERASE),
		/// <summary>
		/// Added on top of an item stage for list-view subitems, for example SUBITEM | ITEMPREPAINT
		/// = 0x00030001.
		/// </summary>
		SUBITEM = 0x00020000
	}

	/// <summary>
	/// Represents the item state contained in the uItemState member of the NMCUSTOMDRAW structure.
	/// </summary>
	public enum CDIS
	{
		/// <summary>
		/// Independent bits that an item can carry several of at once, so test them with a bitwise
		/// AND.
		/// </summary>
		SELECTED = 0x0001,
		GRAYED = 0x0002,
		DISABLED = 0x0004,
		CHECKED = 0x0008,
		FOCUS = 0x0010,
		DEFAULT = 0x0020,
		HOT = 0x0040,
		MARKED = 0x0080,
		INDETERMINATE = 0x0100,
		SHOWKEYBOARDCUES = 0x0200
	}

	/// <summary>
	/// Return value from the CustomDraw class.
	/// </summary>
	public enum CDRF
	{
		DODEFAULT = 0x00000000,
		NEWFONT = 0x00000002,
		SKIPDEFAULT = 0x00000004,
		NOTIFYPOSTPAINT = 0x00000010,
		NOTIFYITEMDRAW = 0x00000020,
		/// <summary>
		/// Same value as NOTIFYITEMDRAW, so asking for item notifications also asks for subitem
		/// notifications.
		/// </summary>
		NOTIFYSUBITEMDRAW = 0x00000020,
		NOTIFYPOSTERASE = 0x00000040,
		/// <summary>
		/// The TB_ values apply only when the sender is a toolbar.
		/// </summary>
		TB_NOEDGES = 0x00010000,
		TB_HILITEHOTTRACK = 0x00020000,
		TB_NOOFFSET = 0x00040000,
		TB_NOMARK = 0x00080000,
		TB_NOETCHEDEFFECT = 0x00100000,
		TB_BLENDICON = 0x00200000,
		TB_NOBACKGROUND = 0x00400000
	}

	/// <summary>
	/// Identifies the notification message sent to a property sheet page callback function.
	/// </summary>
	public enum PSPCB : uint
	{
		ADDREF = 0x00000000,
		RELEASE = 0x00000001,
		CREATE = 0x00000002,
		PSPCB_RELEASE = RELEASE,
		PSPCB_CREATE = CREATE
	}

	/// <summary>
	/// Property sheet notifications, in NMHDR.code.
	/// </summary>
	public class PSN
	{
		public const int PSN_APPLY = -200 - 2;
	}

	/// <summary>
	/// Specifies the format of the item in the ListView control.
	/// </summary>
	public enum LVIR
	{
		BOUNDS = 0x00000000,
		ICON = 0x00000001,
		LABEL = 0x00000002,
		SELECTBOUNDS = 0x00000003
	}

	/// <summary>
	/// Field order and IntPtr widths must match the native header so the structure reads correctly
	/// from a notification's lParam in both 32- and 64-bit processes. dwDrawStage holds a CDDS
	/// value and uItemState holds CDIS bits.
	/// </summary>
	public struct NMCUSTOMDRAW
	{
		public NMHDR hdr;
		public uint dwDrawStage;
		public IntPtr hdc;
		public RECT rc;
		public IntPtr dwItemSpec;
		public uint uItemState;
		public IntPtr lItemlParam;
	}

	public struct NMLVCUSTOMDRAW
	{
		public NMCUSTOMDRAW nmcd;
		/// <summary>
		/// Colours are COLORREF values in 0x00BBGGRR order, not ARGB.
		/// </summary>
		public int clrText;
		public int clrTextBk;
		public int iSubItem;
	}

	public struct NMTBCUSTOMDRAW
	{
		public NMCUSTOMDRAW nmcd;
		public IntPtr hbrMonoDither;
		public IntPtr hbrLines;
		public IntPtr hpenLines;
		public int clrText;
		public int clrMark;
		public int clrTextHighlight;
		public int clrBtnFace;
		public int clrBtnHighlight;
		public int clrHighlightHotTrack;
		public RECT rcText;
		public int nStringBkMode;
		public int nHLStringBkMode;
		public int iListGap;
	}

	// Notification delegate for page
	public delegate uint Callback(IntPtr hwnd, PSPCB uMsg, IntPtr lParam);

	// Dialog delegate
	public delegate Boolean DialogProc(IntPtr hwndDlg, WM uMsg, IntPtr wParam, IntPtr lParam);

	/// <summary>
	/// Contains common information about the type of common property sheet page to be created.
	/// </summary>
	public struct PROPSHEETPAGE
	{
		/// <summary>
		/// Must hold the marshalled size of this structure before the page is created, because the
		/// property sheet uses it to decide which trailing fields exist.
		/// </summary>
		public int dwSize;
		public PSP dwFlags;
		public IntPtr hInstance;
		/// <summary>
		/// Read as a dialog template pointer only when dwFlags includes DLGINDIRECT.
		/// </summary>
		public IntPtr pResource;
		public IntPtr hIcon;
		public String pszTitle;
		/// <summary>
		/// The marshalled function pointer does not keep the delegate alive. Hold a reference for
		/// the life of the page, or the callback may reach a collected delegate.
		/// </summary>
		public DialogProc pfnDlgProc;
		public IntPtr lParam;
		public Callback pfnCallback;
		public int pcRefParent;
		/// <summary>
		/// Read only when dwFlags includes USEHEADERTITLE, and the next field only with
		/// USEHEADERSUBTITLE.
		/// </summary>
		public String pszHeaderTitle;
		public String pszHeaderSubTitle;
	}

	/// <summary>
	/// Flags that indicate the fields of a PROPSHEETPAGE structure that are valid.
	/// </summary>
	public enum PSP : uint
	{
		/// <summary>
		/// Bits that name which PROPSHEETPAGE fields are valid, for example USETITLE | USECALLBACK
		/// = 0x88.
		/// </summary>
		DEFAULT = 0x00000000,
		DLGINDIRECT = 0x00000001,
		USEHICON = 0x00000002,
		USEICONID = 0x00000004,
		USETITLE = 0x00000008,
		RTLREADING = 0x00000010,
		HASHELP = 0x00000020,
		USEREFPARENT = 0x00000040,
		USECALLBACK = 0x00000080,
		/// <summary>
		/// Creates the page when the sheet is created rather than when the page is first selected.
		/// </summary>
		PREMATURE = 0x00000400,
		HIDEHEADER = 0x00000800,
		USEHEADERTITLE = 0x00001000,
		USEHEADERSUBTITLE = 0x00002000,
		PSP_DLGINDIRECT = DLGINDIRECT,
		PSP_USEHICON = USEHICON,
		PSP_USETITLE = USETITLE,
		PSP_USEREFPARENT = USEREFPARENT
	}

	/// <summary>
	/// Flags for the OPENFILENAME flags field, combined with OR, for example OVERWRITEPROMPT |
	/// PATHMUSTEXIST = 0x802.
	/// </summary>
	public enum OFN
	{
		/// <summary>
		/// Causes the Read Only check box to be initially checked when the dialog box is created. 
		/// This flag indicates the state of the Read Only check box when the dialog box is closed.
		/// </summary>
		READONLY = 0x00000001,

		/// <summary>
		/// Causes the Save As dialog box to generate a message box if the selected file already exists. 
		/// The user must confirm whether to overwrite the file.
		/// </summary>
		OVERWRITEPROMPT = 0x00000002,

		/// <summary>
		/// Hides the Read Only check box.
		/// </summary>
		HIDEREADONLY = 0x00000004,

		/// <summary>
		/// Restores the current directory to its original value if the user changed the directory 
		/// while searching for files.
		/// </summary>
		/// <remarks>
		/// This flag is ineffective for GetOpenFileName.
		/// </remarks>
		NOCHANGEDIR = 0x00000008,

		/// <summary>
		/// Causes the dialog box to display the Help button. The hwndOwner member must be NULL.
		/// </summary>
		SHOWHELP = 0x00000010,

		/// <summary>
		/// Enables the hook function specified in the lpfnHook member.
		/// </summary>
		ENABLEHOOK = 0x00000020,

		/// <summary>
		/// Enables the template specified in the lpTemplateName member.
		/// </summary>
		ENABLETEMPLATE = 0x00000040,

		/// <summary>
		/// The hInstance member identifies a data block that contains a preloaded dialog box template. 
		/// The system ignores lpTemplateName if this flag is specified.
		/// </summary>
		ENABLETEMPLATEHANDLE = 0x00000080,

		/// <summary>
		/// Specifies that the common dialog boxes allow invalid characters in the returned file name.
		/// </summary>
		NOVALIDATE = 0x00000100,

		/// <summary>
		/// Causes the Open dialog box to allow multiple file selections.
		/// </summary>
		ALLOWMULTISELECT = 0x00000200,

		/// <summary>
		/// Extension is not the default extension
		/// </summary>
		EXTENSIONDIFFERENT = 0x00000400,

		/// <summary>
		/// Paths must exist
		/// </summary>
		PATHMUSTEXIST = 0x00000800,

		/// <summary>
		/// Files must exist
		/// </summary>
		FILEMUSTEXIST = 0x00001000,

		CREATEPROMPT = 0x00002000,

		SHAREAWARE = 0x00004000,
		
		NOREADONLYRETURN = 0x00008000,

		NOTESTFILECREATE = 0x00010000,

		NONETWORKBUTTON = 0x00020000,

		NOLONGNAMES = 0x00040000,

		EXPLORER = 0x00080000,

		NODEREFERENCELINKS = 0x00100000,

		LONGNAMES = 0x00200000,

		ENABLEINCLUDENOTIFY = 0x00400000,

		ENABLESIZING = 0x00800000,

		DONTADDTORECENT = 0x02000000,

		FORCESHOWHIDDEN = 0x10000000
	}

	/// <summary>
	/// Keep a reference to this delegate while the dialog is open, as with the other callback
	/// delegates.
	/// </summary>
	public delegate IntPtr OFNHookProc(IntPtr hWnd, ushort msg, int wParam, int lParam);
}
