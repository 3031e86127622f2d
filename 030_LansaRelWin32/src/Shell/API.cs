using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LansaRel.Win32.Shell
{
	/// <summary>
	/// shell32 and shlwapi functions.
	/// </summary>
	public class API
	{
		[DllImport("shell32", CharSet = CharSet.Auto)]
		public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, uint uFlags);

		[DllImport("shlwapi", CharSet = CharSet.Auto)]
		public static extern IntPtr StrFormatKBSize(long qdw, StringBuilder pszBuf, int cchBuf);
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
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string szDisplayName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
		public string szTypeName;
	}

	/// <summary>
	/// SHGetFileInfo flags.
	/// </summary>
	[Flags]
	public enum SHGFI : uint
	{
		LARGEICON = 0x000000000,
		SMALLICON = 0x000000001,
		USEFILEATTRIBUTES = 0x000000010,
		ICON = 0x000000100,
		DISPLAYNAME = 0x000000200,
		TYPENAME = 0x000000400,
		SYSICONINDEX = 0x000004000
	}

	/// <summary>
	/// File attributes.
	/// </summary>
	[Flags]
	public enum FILE_ATTRIBUTE : uint
	{
		DIRECTORY = 0x00000010,
		NORMAL = 0x00000080
	}

	public enum FILE_ATTR : uint
	{
		NORMAL = FILE_ATTRIBUTE.NORMAL
	}
}
