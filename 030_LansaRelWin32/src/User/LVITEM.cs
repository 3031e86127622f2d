using System;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.User
{
	/// <summary>
	/// List-view item, as carried by NMLVDISPINFO.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public struct LVITEM
	{
		public uint mask;
		public int iItem;
		public int iSubItem;
		public uint state;
		public uint stateMask;
		public IntPtr pszText;
		public int cchTextMax;
		public int iImage;
		public IntPtr lParam;
		public int iIndent;
	}

	/// <summary>
	/// Search information for an owner-data list view, as carried by NMLVFINDITEM.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public struct LVFINDINFO
	{
		public uint flags;
		public IntPtr psz;
		public IntPtr lParam;
		public Winbase.POINT pt;
		public uint vkDirection;
	}
}
