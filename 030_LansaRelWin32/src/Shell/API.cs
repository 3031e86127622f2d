using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace LansaRel.Win32.Shell
{
	/// <summary>
	/// shell32 and shlwapi functions.
	/// </summary>
	public class API
	{
		/// <summary>
		/// These aliases are defined from SHGFI and FILE_ATTRIBUTE so every name keeps the same
		/// value. The same holds for the alias classes and enums below.
		/// </summary>
		public const uint FILE_ATTRIBUTE_NORMAL = FILE_ATTRIBUTE.NORMAL;
		public const uint SHGFI_ICON = (uint)SHGFI.ICON;
		public const uint SHGFI_SMALLICON = (uint)SHGFI.SMALLICON;
		public const uint SHGFI_SYSICONINDEX = (uint)SHGFI.SYSICONINDEX;
		public const uint SHGFI_TYPENAME = (uint)SHGFI.TYPENAME;
		public const uint SHGFI_USEFILEATTRIBUTES = (uint)SHGFI.USEFILEATTRIBUTES;

		/// <summary>
		/// The text pointer that makes a list or console ask for an item's text when it draws it.
		/// </summary>
		public static readonly IntPtr LPSTR_TEXTCALLBACK = new IntPtr(-1);

		/// <summary>
		/// Other names of the file attributes.
		/// </summary>
		public class FileAttributes
		{
			public const uint FILE_ATTRIBUTE_NORMAL = FILE_ATTRIBUTE.NORMAL;
		}

		/// <summary>
		/// Other names of the SHGetFileInfo flags.
		/// </summary>
		public class SHGetFileInfoFlags
		{
			public const uint SHGFI_TYPENAME = (uint)SHGFI.TYPENAME;
			public const uint SHGFI_USEFILEATTRIBUTES = (uint)SHGFI.USEFILEATTRIBUTES;
		}

		/// <summary>
		/// SHAutoComplete flags.
		/// </summary>
		[Flags]
		public enum SHACF
		{
			FILESYSTEM = 0x00000001,
			FILESYSDIRS = 0x00000020
		}

		/// <summary>
		/// Both overloads marshal uFlags as the same 32-bit value. Pass
		/// Marshal.SizeOf(typeof(SHFILEINFO)) as cbFileInfo. Depending on the flags, the result is
		/// an image list handle or a nonzero success value.
		/// </summary>
		[DllImport("shell32", CharSet = CharSet.Auto)]
		public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, uint uFlags);

		[DllImport("shell32", CharSet = CharSet.Auto)]
		public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, SHGFI uFlags);

		/// <summary>
		/// The enum overload takes the same event and flag bits as the numeric one.
		/// </summary>
		[DllImport("shell32")]
		public static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

		[DllImport("shell32")]
		public static extern void SHChangeNotify(SHCNE wEventId, SHCNF uFlags, IntPtr dwItem1, IntPtr dwItem2);

		[DllImport("shell32", CharSet = CharSet.Auto)]
		public static extern uint DragQueryFile(IntPtr hDrop, uint iFile, StringBuilder lpszFile, uint cch);

		[DllImport("shell32", CharSet = CharSet.Auto)]
		public static extern IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, int nIconIndex);

		[DllImport("shell32", CharSet = CharSet.Auto)]
		public static extern uint ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons);

		/// <summary>
		/// The result is a code typed as a handle. Values above 32 mean success.
		/// </summary>
		[DllImport("shell32", CharSet = CharSet.Auto)]
		public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

		/// <summary>
		/// SHELLEXECUTEINFO.cbSize must be set before the call. On failure the last error is kept
		/// for Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("shell32", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

		[DllImport("shell32", CharSet = CharSet.Auto)]
		public static extern IntPtr FindExecutable(string lpFile, string lpDirectory, StringBuilder lpResult);

		[DllImport("shell32")]
		public static extern void SHGetSettings(out uint lpsfs, uint dwMask);

		/// <summary>
		/// Unicode only. rgflnOut is in/out: the attribute mask asked for goes in and the
		/// attributes come back. The caller frees the returned ppidl.
		/// </summary>
		[DllImport("shell32", CharSet = CharSet.Unicode)]
		public static extern uint SHILCreateFromPath(string pszPath, out IntPtr ppidl, ref int rgflnOut);

		[DllImport("shlwapi", CharSet = CharSet.Auto)]
		public static extern IntPtr StrFormatKBSize(long qdw, StringBuilder pszBuf, int cchBuf);

		/// <summary>
		/// Entry point and CharSet are both ANSI, so the StringBuilder is marshalled as the narrow
		/// characters the function writes.
		/// </summary>
		[DllImport("shlwapi", EntryPoint = "StrFormatByteSize64A", CharSet = CharSet.Ansi)]
		public static extern IntPtr StrFormatByteSize64(long qdw, StringBuilder pszBuf, uint cchBuf);

		[DllImport("shlwapi", CharSet = CharSet.Auto)]
		public static extern int StrFromTimeInterval(string pszOut, int cchMax, int dwTimeMS, int digits);

		[DllImport("shlwapi", CharSet = CharSet.Auto)]
		public static extern bool PathIsUNC(string pszPath);

		[DllImport("shlwapi", CharSet = CharSet.Auto)]
		public static extern bool PathIsNetworkPath(string pszPath);

		[DllImport("shlwapi", CharSet = CharSet.Auto)]
		public static extern bool PathIsRelative(string pszPath);

		/// <summary>
		/// dwFlags takes SHACF values. The result is an HRESULT, 0 on success.
		/// </summary>
		[DllImport("shlwapi", CharSet = CharSet.Auto)]
		public static extern int SHAutoComplete(IntPtr hwndEdit, int dwFlags);

		/// <summary>
		/// pcchOut is in/out: the StringBuilder capacity in characters goes in and the length
		/// needed comes back. flags takes ASSOCF values and str takes ASSOCSTR values.
		/// </summary>
		[DllImport("shlwapi", CharSet = CharSet.Auto)]
		public static extern uint AssocQueryString(uint flags, uint str, string pszAssoc, string pszExtra, StringBuilder pszOut, ref uint pcchOut);
	}

	/// <summary>
	/// File information returned by SHGetFileInfo.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public struct SHFILEINFO
	{
		public IntPtr hIcon;
		public int iIcon;
		public uint dwAttributes;
		/// <summary>
		/// 260 and 80 characters match the native inline arrays. CharSet.Auto on both this struct
		/// and SHGetFileInfo gives them the same character width, so the sizes line up.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string szDisplayName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
		public string szTypeName;
	}

	/// <summary>
	/// SHGetFileInfo flags; callers name them with and without the SHGFI_ prefix.
	/// </summary>
	[Flags]
	public enum SHGFI : uint
	{
		/// <summary>
		/// LARGEICON is zero, so it cannot be tested with &amp;. It is what the flags select when
		/// SMALLICON is clear.
		/// </summary>
		LARGEICON = 0x000000000,
		SMALLICON = 0x000000001,
		SHELLICONSIZE = 0x000000004,
		USEFILEATTRIBUTES = 0x000000010,
		ICON = 0x000000100,
		DISPLAYNAME = 0x000000200,
		TYPENAME = 0x000000400,
		SYSICONINDEX = 0x000004000,
		/// <summary>
		/// The prefixed names hold the same values as the bare ones.
		/// </summary>
		SHGFI_SMALLICON = SMALLICON,
		SHGFI_USEFILEATTRIBUTES = USEFILEATTRIBUTES,
		SHGFI_DISPLAYNAME = DISPLAYNAME,
		SHGFI_TYPENAME = TYPENAME,
		SHGFI_SYSICONINDEX = SYSICONINDEX
	}

	/// <summary>
	/// File attributes.
	/// </summary>
	public class FILE_ATTRIBUTE
	{
		public const uint DIRECTORY = 0x00000010;
		public const uint NORMAL = 0x00000080;
	}

	/// <summary>
	/// Other names under which callers use the file attributes and SHGetFileInfo flags.
	/// </summary>
	public enum FILE_ATTR : uint
	{
		NORMAL = FILE_ATTRIBUTE.NORMAL
	}

	public class SH_FILE_ATTRIBUTE
	{
		public const uint NORMAL = FILE_ATTRIBUTE.NORMAL;
	}

	public class FILE_FLAGS
	{
		public const uint FILE_ATTRIBUTE_NORMAL = FILE_ATTRIBUTE.NORMAL;
	}

	public class eFileAttribute
	{
		public const uint FILE_ATTRIBUTE_NORMAL = FILE_ATTRIBUTE.NORMAL;
	}

	public class eFileInfoFlags
	{
		public const uint SHGFI_SMALLICON = (uint)SHGFI.SMALLICON;
		public const uint SHGFI_SYSICONINDEX = (uint)SHGFI.SYSICONINDEX;
		public const uint SHGFI_TYPENAME = (uint)SHGFI.TYPENAME;
		public const uint SHGFI_USEFILEATTRIBUTES = (uint)SHGFI.USEFILEATTRIBUTES;
	}

	public class SHGetFileInfoConstants
	{
		public const uint DISPLAYNAME = (uint)SHGFI.DISPLAYNAME;
		public const uint USEFILEATTRIBUTES = (uint)SHGFI.USEFILEATTRIBUTES;
	}

	public class Declarations
	{
		public class FileAttribute
		{
			public const uint FILE_ATTRIBUTE_NORMAL = FILE_ATTRIBUTE.NORMAL;
		}

		public class SHGFI
		{
			public const uint SHGFI_SYSICONINDEX = (uint)Shell.SHGFI.SYSICONINDEX;
			public const uint SHGFI_USEFILEATTRIBUTES = (uint)Shell.SHGFI.USEFILEATTRIBUTES;
		}
	}

	/// <summary>
	/// Flags of several shell and menu calls, under the names one caller uses.
	/// </summary>
	public class Flags
	{
		public const uint SHGFI_LARGEICON = (uint)SHGFI.LARGEICON;
		public const uint SHGFI_SMALLICON = (uint)SHGFI.SMALLICON;
		public const uint SHGFI_SYSICONINDEX = (uint)SHGFI.SYSICONINDEX;
		public const uint SHGFI_TYPENAME = (uint)SHGFI.TYPENAME;
		public const uint SHGFI_USEFILEATTRIBUTES = (uint)SHGFI.USEFILEATTRIBUTES;
		/// <summary>
		/// A mask bit for SHGetSettings. The same bit of the returned value tells whether
		/// extensions are shown.
		/// </summary>
		public const uint SHELLSTATE_SHOWEXTENSIONS = 0x00000002;
		public const uint MF_BYPOSITION = (uint)User.MF.BYPOSITION;
		public const int DI_NORMAL = 0x0003;
	}

	/// <summary>
	/// Shell change events of SHChangeNotify.
	/// </summary>
	[Flags]
	public enum SHCNE : uint
	{
		RENAMEITEM = 0x00000001,
		CREATE = 0x00000002,
		DELETE = 0x00000004,
		MKDIR = 0x00000008,
		RMDIR = 0x00000010,
		NETSHARE = 0x00000200,
		UPDATEDIR = 0x00001000,
		UPDATEITEM = 0x00002000,
		RENAMEFOLDER = 0x00020000,
		EXTENDED_EVENT = 0x04000000,
		ASSOCCHANGED = 0x08000000,
		/// <summary>
		/// Every event bit except the top one.
		/// </summary>
		ALLEVENTS = 0x7FFFFFFF,
		SHCNE_CREATE = CREATE,
		SHCNE_DELETE = DELETE,
		SHCNE_RMDIR = RMDIR,
		SHCNE_UPDATEDIR = UPDATEDIR,
		SHCNE_UPDATEITEM = UPDATEITEM,
		SHCNE_ALLEVENTS = ALLEVENTS
	}

	/// <summary>
	/// SHChangeNotify flags.
	/// </summary>
	[Flags]
	public enum SHCNF : uint
	{
		/// <summary>
		/// Zero means the item parameters are item ID lists.
		/// </summary>
		IDLIST = 0x0000,
		FLUSH = 0x1000,
		SHCNF_FLUSH = FLUSH
	}

	[Flags]
	public enum SEE_MASK : uint
	{
		SEE_MASK_CLASSNAME = 0x00000001,
		SEE_MASK_IDLIST = 0x00000004
	}

	/// <summary>
	/// What ShellExecuteEx runs.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public struct SHELLEXECUTEINFO
	{
		/// <summary>
		/// Must hold Marshal.SizeOf(typeof(SHELLEXECUTEINFO)). The fields must keep the native
		/// order, since the struct is marshalled by position.
		/// </summary>
		public int cbSize;
		public SEE_MASK fMask;
		public IntPtr hwnd;
		public string lpVerb;
		public string lpFile;
		public string lpParameters;
		public string lpDirectory;
		public int nShow;
		public IntPtr hInstApp;
		/// <summary>
		/// lpIDList is read only with SEE_MASK_IDLIST, and lpClass only with SEE_MASK_CLASSNAME.
		/// </summary>
		public IntPtr lpIDList;
		public string lpClass;
		public IntPtr hkeyClass;
		public uint dwHotKey;
		public IntPtr hIcon;
		public IntPtr hProcess;
	}

	public enum ASSOCF : uint
	{
		NONE = 0x00000000
	}

	public enum ASSOCSTR : uint
	{
		EXECUTABLE = 2,
		FRIENDLYAPPNAME = 4
	}

	/// <summary>
	/// IShellBrowser.BrowseObject flags.
	/// </summary>
	public class FolderOption
	{
		/// <summary>
		/// The value passed as wFlags to IShellBrowser.BrowseObject.
		/// </summary>
		public const uint SBSP_SAMEBROWSER = 0x0001;
	}

	/// <summary>
	/// The browser's control windows, as FCW names them.
	/// </summary>
	public enum SBCmdID : uint
	{
		FCW_STATUS = FCW.STATUS,
		FCW_TOOLBAR = FCW.TOOLBAR
	}

	public enum HSB_Flags : uint
	{
		FSB_REGULAR_MODE = 0x0000
	}

	/// <summary>
	/// Saves and restores the item ID list of an object.
	/// </summary>
	[ComImport]
	[Guid("1079ACFC-29BD-11D3-8E0D-00C04F6837D5")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPersistIDList
	{
		/// <summary>
		/// Without PreserveSig, a failing HRESULT surfaces as an exception.
		/// </summary>
		void GetClassID(out Guid pClassID);
		void SetIDList(IntPtr pidl);
		void GetIDList(out IntPtr ppidl);
	}

	/// <summary>
	/// Initialises a shell folder with its place in the namespace.
	/// </summary>
	[ComImport]
	[Guid("000214EA-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPersistFolder
	{
		/// <summary>
		/// PreserveSig returns the HRESULT as a uint instead of throwing. Compare it with
		/// ResultCode.S_OK.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Initialize(IntPtr pidl);
	}

	public enum SHGFI_FLAGS : uint
	{
		SHGFI_SMALLICON = SHGFI.SMALLICON,
		SHGFI_USEFILEATTRIBUTES = SHGFI.USEFILEATTRIBUTES,
		SHGFI_ICON = SHGFI.ICON
	}

	public class FILE_ATTRIBUTE_FLAGS
	{
		public const uint FILE_ATTRIBUTE_NORMAL = FILE_ATTRIBUTE.NORMAL;
	}

	public enum SBSP : uint
	{
		SBSP_SAMEBROWSER = FolderOption.SBSP_SAMEBROWSER
	}

	/// <summary>
	/// IContextMenu.QueryContextMenu flags.
	/// </summary>
	[Flags]
	public enum CMF : uint
	{
		CMF_DEFAULTONLY = 0x00000001
	}

	public class ResultCode
	{
		public const uint S_OK = (uint)HRESULT.S_OK;
		/// <summary>
		/// E_FAIL is unsigned so it compares directly with the uint HRESULTs of the PreserveSig
		/// methods.
		/// </summary>
		public const uint E_FAIL = 0x80004005;
	}
}
