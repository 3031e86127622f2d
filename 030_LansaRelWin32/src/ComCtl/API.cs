using System;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.ComCtl
{
	/// <summary>
	/// comctl32 functions.
	/// </summary>
	public class API
	{
		[DllImport("comctl32")]
		public static extern int DllGetVersion(ref DllVersionInfo pdvi);

		[DllImport("comctl32")]
		public static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, uint flags);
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
}
