/*
 * Declares entry points into the native Win32Wrapper.dll for managed code. The grouped calls each
 * take a pSB pointer first and pass a browser operation through it: control messages, modeless
 * state, menu insertion and removal, browsing, toolbar items and control windows. The other three
 * cover property sheet pages, the clipboard's preferred drop effect and building a data object.
 */
using System;
using System.Runtime.InteropServices;

namespace LansaRel.Explorer.Win32Wrapper
{
	public class API
	{
		#region It Can't be extended due to unmanaged SB deos not support class
		/// <summary>
		/// ExactSpelling=false lets the runtime also try a character-set suffixed form of the
		/// export name. The int is a status, and the message result arrives separately in pret.
		/// </summary>
		[DllImport("Win32Wrapper.dll", ExactSpelling=false)]
		public static extern int SendControlMsg( IntPtr pSB,
												 uint id,
												 uint uMsg,
												 IntPtr wParam,
												 IntPtr lParam,
												 out IntPtr pret);

		[DllImport("Win32Wrapper.dll", ExactSpelling=false)]
		public static extern int EnableModelessSB( IntPtr  pSB,
													bool fEnable);

		/// <summary>
		/// lpMenuWidths is out only, so the native side fills the struct and no input value is
		/// sent.
		/// </summary>
		[DllImport("Win32Wrapper.dll", ExactSpelling=false)]
		public static extern long InsertMenusSB(
										IntPtr pSB,
										IntPtr hmenuShared, 
										out LansaRel.Win32.Shell.OLEMENUGROUPWIDTHS lpMenuWidths);

		[DllImport("Win32Wrapper.dll", ExactSpelling=false)]
		public static extern long OnViewWindowActive(IntPtr pSB, IntPtr  ppshv);

		[DllImport("Win32Wrapper.dll", ExactSpelling=false)]
		public static extern long SetMenuSB( IntPtr pSB,
											 IntPtr   hmenuShared,
											 int     holemenuReserved,
											 IntPtr   hwndActiveObject);

		[DllImport("Win32Wrapper.dll", ExactSpelling=false)]
		public static extern long RemoveMenusSB(IntPtr pSB, IntPtr hmenuShared);

		[DllImport("Win32Wrapper.dll", ExactSpelling=false)]
		public static extern long BrowseObject(IntPtr pSB, IntPtr pidl, uint  uFlags);

		[DllImport("Win32Wrapper.dll", ExactSpelling=false)]
		public static extern int SetToolbarItems(  IntPtr pSB,
													IntPtr lpButtons,
													uint  nButtons,
													uint uFlags);

		[DllImport("Win32Wrapper.dll", ExactSpelling=false)]
		public static extern long GetControlWindow(IntPtr pSB,
													uint  id,
													out IntPtr lphwnd);
		#endregion

		[DllImport("Win32Wrapper.dll", ExactSpelling=false)]
		public static extern int AddPropertySheetPage( IntPtr lpfnAddPage, IntPtr hProp, IntPtr lParam);

		[DllImport("Win32Wrapper.dll", ExactSpelling=false)]
		public static extern int GetClipboardPreferredDropEffect();

		/// <summary>
		/// Both strings are marshalled as null-terminated UTF-16; the result is a raw native
		/// pointer, not a managed object.
		/// </summary>
		[DllImport("Win32Wrapper.dll", ExactSpelling=false)]
		public static extern IntPtr GetDataObject(
			[MarshalAs(UnmanagedType.LPWStr)] string lpDocumentDrop, 
			[MarshalAs(UnmanagedType.LPWStr)] string lpShellIDList);
	}
}
