using System;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.Gdi
{
	/// <summary>
	/// gdi32 functions.
	/// </summary>
	public class API
	{
		/// <summary>
		/// Returns the object that was selected before. Select it back before the DC or the new
		/// object is deleted.
		/// </summary>
		[DllImport("gdi32")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

		[DllImport("gdi32")]
		public static extern bool DeleteObject(IntPtr hObject);

		[DllImport("gdi32")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport("gdi32")]
		public static extern bool DeleteDC(IntPtr hdc);

		[DllImport("gdi32")]
		public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

		/// <summary>
		/// Pass Marshal.SizeOf of DIBSECTION to get the whole structure for a DIB section. For
		/// other bitmaps, only dsBm is filled.
		/// </summary>
		[DllImport("gdi32", CharSet = CharSet.Auto)]
		public static extern int GetObject(IntPtr hgdiobj, int cbBuffer, ref DIBSECTION lpvObject);

		/// <summary>
		/// ppvBits points at pixel memory that belongs to the bitmap and is released by
		/// DeleteObject on it.
		/// </summary>
		[DllImport("gdi32")]
		public static extern IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFO pbmi, uint iUsage, out IntPtr ppvBits, IntPtr hSection, uint dwOffset);

		[DllImport("gdi32")]
		public static extern int SetDIBits(IntPtr hdc, IntPtr hbmp, uint uStartScan, int cScanLines, IntPtr lpvBits, ref BITMAPINFO lpbmi, uint fuColorUse);

		/// <summary>
		/// Colours are COLORREF values laid out as 0x00BBGGRR.
		/// </summary>
		[DllImport("gdi32")]
		public static extern uint SetTextColor(IntPtr hdc, uint crColor);

		[DllImport("gdi32")]
		public static extern int SetBkMode(IntPtr hdc, int iBkMode);

		[DllImport("gdi32")]
		public static extern IntPtr CreateSolidBrush(uint crColor);
	}

	/// <summary>
	/// Values taken by SetBkMode.
	/// </summary>
	public enum BkMode
	{
		TRANSPARENT = 1,
		OPAQUE = 2
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct BITMAP
	{
		public int bmType;
		public int bmWidth;
		public int bmHeight;
		public int bmWidthBytes;
		public ushort bmPlanes;
		public ushort bmBitsPixel;
		public IntPtr bmBits;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct BITMAPINFOHEADER
	{
		/// <summary>
		/// Set to Marshal.SizeOf of this struct: nine 4-byte fields plus two 2-byte fields, 40
		/// bytes. A positive biHeight means bottom-up rows, a negative one top-down.
		/// </summary>
		public uint biSize;
		public int biWidth;
		public int biHeight;
		public ushort biPlanes;
		public ushort biBitCount;
		public uint biCompression;
		public uint biSizeImage;
		public int biXPelsPerMeter;
		public int biYPelsPerMeter;
		public uint biClrUsed;
		public uint biClrImportant;
	}

	/// <summary>
	/// A DIB's header and first colour-table entry.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct BITMAPINFO
	{
		public BITMAPINFOHEADER bmiHeader;
		public uint bmiColors;
	}

	/// <summary>
	/// A DIB section, as GetObject returns it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DIBSECTION
	{
		public BITMAP dsBm;
		public BITMAPINFOHEADER dsBmih;
		/// <summary>
		/// Holds the three colour masks. Marshalling expects exactly three elements.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public uint[] dsBitfields;
		public IntPtr dshSection;
		public uint dsOffset;
	}
}
