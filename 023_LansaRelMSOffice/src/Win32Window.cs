/*
 * Wraps a raw window handle as an IWin32Window so that it can serve as the owner of WinForms
 * dialogs.
 */
namespace LansaRel.MSOffice
{
	using System;
	using System.Windows.Forms;

	internal class Win32Window : System.Windows.Forms.IWin32Window 
	{
		IntPtr hwnd = IntPtr.Zero;

		public Win32Window(IntPtr hwnd) 
		{
			this.hwnd = hwnd;
		}

		#region IWin32Window Members

		public IntPtr Handle
		{
			get
			{
				return hwnd;
			}
		}

		#endregion
	}
}
