using System;
using System.Runtime.InteropServices;
using LansaRel.Win32.Winbase;

namespace LansaRel.Win32.UxTheme
{
	/// <summary>
	/// uxtheme functions.
	/// </summary>
	public class API
	{
		[DllImport("uxtheme", CharSet = CharSet.Unicode)]
		public static extern IntPtr OpenThemeData(IntPtr hwnd, string pszClassList);

		[DllImport("uxtheme")]
		public static extern int CloseThemeData(IntPtr hTheme);

		[DllImport("uxtheme")]
		public static extern int DrawThemeBackground(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, ref RECT pRect, ref RECT pClipRect);

		[DllImport("uxtheme")]
		public static extern int GetThemeSysColor(IntPtr hTheme, int iColorId);
	}
}
