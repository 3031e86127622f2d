using System;
using System.Windows.Forms;

namespace LansaRel.Explorer
{
	/// <summary>
	/// A native window handle as the owner of a Windows Forms dialog.
	/// </summary>
	public class WinWrapper : IWin32Window
	{
		private IntPtr handle;

		public WinWrapper(IntPtr handle)
		{
			this.handle = handle;
		}

		public IntPtr Handle
		{
			get { return handle; }
		}
	}
}
