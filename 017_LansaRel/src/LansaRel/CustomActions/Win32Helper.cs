/*
 * Wraps a raw window handle as an IWin32Window for Windows Forms calls that expect an owner
 * window.
 */
using System;

namespace LansaRel.CustomActions 
{
	class Win32Helper : System.Windows.Forms.IWin32Window
	{
		private IntPtr handle;

		public Win32Helper(IntPtr ihandle)
		{
			this.handle = ihandle;
		}

		#region IWin32Window Members

		public IntPtr Handle
		{
			get
			{
				return this.handle;
			}
		}

		#endregion
	}
}
