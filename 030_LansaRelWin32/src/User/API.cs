using System;
using System.Runtime.InteropServices;
using System.Text;
using LansaRel.Win32.Winbase;

namespace LansaRel.Win32.User
{
	/// <summary>
	/// user32 functions.
	/// </summary>
	public class API
	{
		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

		[DllImport("user32")]
		public static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);

		[DllImport("user32")]
		public static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int DrawText(IntPtr hdc, string lpString, int nCount, ref RECT lpRect, DT uFormat);

		[DllImport("user32")]
		public static extern int GetScrollPos(IntPtr hWnd, int nBar);

		[DllImport("user32")]
		public static extern int SetWindowLongA(int hWnd, int nIndex, int dwNewLong);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32")]
		public static extern bool DestroyIcon(IntPtr hIcon);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern IntPtr LoadBitmap(IntPtr hInstance, IntPtr lpBitmapName);

		[DllImport("user32")]
		public static extern int GetSysColor(int nIndex);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern UInt32 RegisterClipboardFormat(string lpszFormat);

		[DllImport("user32")]
		public static extern short GetKeyState(int nVirtKey);
	}

	/// <summary>
	/// DrawText format flags.
	/// </summary>
	[Flags]
	public enum DT : uint
	{
		SINGLELINE = 0x00000020,
		CALCRECT = 0x00000400
	}

	/// <summary>
	/// A header control item.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct HDITEM
	{
		public int mask;
		public int cxy;
		public IntPtr pszText;
		public IntPtr hbm;
		public int cchTextMax;
		public int fmt;
		public IntPtr lParam;
		public int iImage;
		public int iOrder;
		public int type;
		public IntPtr pvFilter;
	}
}
