using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using LansaRel.Win32.Winbase;

namespace LansaRel.Win32.Shell
{
	/// <summary>
	/// A window taking part in in-place activation.
	/// </summary>
	[ComImport]
	[Guid("00000114-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleWindow
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetWindow(out IntPtr phwnd);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint ContextSensitiveHelp(bool fEnterMode);
	}

	/// <summary>
	/// The browser window that hosts a shell view. Its IOleWindow methods come from IOleWindow.
	/// </summary>
	[ComImport]
	[Guid("000214E2-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IShellBrowser
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint InsertMenusSB(IntPtr hmenuShared, out OLEMENUGROUPWIDTHS lpMenuWidths);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetMenuSB(IntPtr hmenuShared, IntPtr holemenuReserved, IntPtr hwndActiveObject);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint RemoveMenusSB(IntPtr hmenuShared);

		/// <summary>
		/// Points to a wide-character string.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetStatusTextSB(IntPtr lpszStatusText);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint EnableModelessSB(bool fEnable);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint TranslateAcceleratorSB(IntPtr lpmsg, uint wID);

		/// <summary>
		/// wFlags takes SBSP values such as FolderOption.SBSP_SAMEBROWSER.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint BrowseObject(IntPtr pidl, uint wFlags);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetViewStateStream(uint grfMode, out IntPtr ppStrm);

		/// <summary>
		/// id takes a control window ID, such as those SBCmdID lists.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetControlWindow(uint id, out IntPtr lphwnd);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SendControlMsg(uint id, uint uMsg, IntPtr wParam, IntPtr lParam, out IntPtr pret);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint QueryActiveShellView(out IntPtr ppshv);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint OnViewWindowActive(IntPtr ppshv);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetToolbarItems(IntPtr lpButtons, uint nButtons, uint uFlags);
	}

	/// <summary>
	/// The view of a folder's contents, in the browser's window.
	/// </summary>
	[ComImport]
	[Guid("000214E3-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IShellView
	{
		/// <summary>
		/// GetWindow and ContextSensitiveHelp are declared again because a COM interop interface
		/// gets no inherited vtable slots. All methods must keep the native order.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetWindow(out IntPtr phwnd);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint ContextSensitiveHelp(bool fEnterMode);

		/// <summary>
		/// S_OK means the view handled the message, so the caller skips TranslateMessage and
		/// DispatchMessage for it.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint TranslateAccelerator(ref MSG lpmsg);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint EnableModeless(bool fEnable);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint UIActivate(uint uState);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Refresh();

		/// <summary>
		/// psb is the host's IShellBrowser pointer. The view's window handle comes back in phWnd.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint CreateViewWindow(IShellView psvPrevious, ref FOLDERSETTINGS pfs, IntPtr psb, ref RECT prcView, out IntPtr phWnd);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint DestroyViewWindow();

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetCurrentInfo(out FOLDERSETTINGS lpfs);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint AddPropertySheetPages(uint dwReserved, IntPtr lpfn, IntPtr lparam);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SaveViewState();

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SelectItem(IntPtr pidlItem, uint uFlags);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetItemObject(uint uItem, ref Guid riid, out IntPtr[] ppv);
	}

	/// <summary>
	/// Widths of the menu groups of a shared menu.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct OLEMENUGROUPWIDTHS
	{
		/// <summary>
		/// Six group widths, alternating container and object groups. SizeConst must stay 6 to
		/// match the native array.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public int[] width;
	}
}
