using System;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.Gdi
{
	/// <summary>
	/// gdi32 functions.
	/// </summary>
	public class API
	{
		[DllImport("gdi32")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

		[DllImport("gdi32")]
		public static extern bool DeleteObject(IntPtr hObject);
	}
}
