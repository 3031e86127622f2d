using System;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.ComCtl
{
	/// <summary>
	/// comctl32, comdlg32 and HTML Help functions.
	/// </summary>
	public class API
	{
		public const uint ILD_TRANSPARENT = (uint)ILD.TRANSPARENT;

		/// <summary>
		/// The overlay mask of an image list draw for the one-based overlay index i.
		/// </summary>
		public static int INDEXTOOVERLAYMASK(int i)
		{
			return i << 8;
		}

		[DllImport("comctl32")]
		public static extern int DllGetVersion(ref DllVersionInfo pdvi);

		[DllImport("comctl32")]
		public static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, uint flags);

		[DllImport("comctl32")]
		public static extern bool ImageList_Draw(IntPtr himl, int i, IntPtr hdcDst, int x, int y, int fStyle);

		[DllImport("comctl32")]
		public static extern bool ImageList_SetOverlayImage(IntPtr himl, int iImage, int iOverlay);

		[DllImport("comctl32", CharSet = CharSet.Auto)]
		public static extern IntPtr CreatePropertySheetPage(ref PROPSHEETPAGE lppsp);

		[DllImport("comdlg32", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern bool GetOpenFileName(ref OpenFileName lpofn);

		[DllImport("comdlg32")]
		public static extern int CommDlgExtendedError();

		[DllImport("hhctrl.ocx", CharSet = CharSet.Auto)]
		public static extern IntPtr HtmlHelp(IntPtr hwndCaller, string pszFile, int uCommand, int dwData);

		[DllImport("hhctrl.ocx", CharSet = CharSet.Auto)]
		public static extern IntPtr HtmlHelp(IntPtr hwndCaller, string pszFile, CommandType uCommand, int dwData);
	}

	/// <summary>
	/// HTML Help commands.
	/// </summary>
	public enum CommandType
	{
		DisplayTopicId = 0x0000
	}

	/// <summary>
	/// Version of a DLL, as returned by DllGetVersion; cbSize must be set before the call.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DllVersionInfo
	{
		public int cbSize;
		public int dwMajorVersion;
		public int dwMinorVersion;
		public int dwBuildNumber;
		public int dwPlatformID;
	}

	/// <summary>
	/// Image list drawing flags.
	/// </summary>
	[Flags]
	public enum ILD : uint
	{
		NORMAL = 0x00000000,
		TRANSPARENT = 0x00000001,
		SELECTED = 0x00000004
	}

	/// <summary>
	/// The open file dialog's settings and result; flags holds OFN values.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public struct OpenFileName
	{
		public const int OFN_ALLOWMULTISELECT = (int)OFN.ALLOWMULTISELECT;
		public const int OFN_EXPLORER = (int)OFN.EXPLORER;

		public int structSize;
		public IntPtr dlgOwner;
		public IntPtr instance;
		public string filter;
		public string customFilter;
		public int maxCustFilter;
		public int filterIndex;
		public IntPtr file;
		public int maxFile;
		public string fileTitle;
		public int maxFileTitle;
		public string initialDir;
		public string title;
		public int flags;
		public short fileOffset;
		public short fileExtension;
		public string defExt;
		public IntPtr custData;
		public IntPtr hook;
		public string templateName;
		public IntPtr reservedPtr;
		public int reservedInt;
		public int flagsEx;
	}
}
