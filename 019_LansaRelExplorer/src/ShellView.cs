/*
 * Implements the shell view that Explorer hosts for a ShellFolder, together with the
 * IPersistIDList calls for that folder. CreateViewWindow stores the browser, builds a ViewWindow,
 * parents it into the browser window and sets up the toolbar. UIActivate and OnActivate merge the
 * menu and fill the status bar. DestroyViewWindow reverses that setup. There are two modes: with a
 * normal shell browser, the raw browser pointer drives menus, the status bar and the toolbar;
 * inside a common dialog, only the dialog browser's toolbar buttons are toggled. The lazily loaded
 * FolderInfo decides which toolbar buttons are enabled or pressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using LansaRel.Controls.Utility;
using static LansaRel.Core.Schema;
using LansaRel.Explorer.Win32Wrapper;
using LansaRel.Win32;
using LansaRel.Win32.Kernel;
using LansaRel.Win32.Shell;
using LansaRel.Win32.User;
using LansaRel.Win32.Winbase;

using API = LansaRel.Explorer.Win32Wrapper.API;
using ShellAPI = LansaRel.Win32.Shell.API;
using User32 = LansaRel.Win32.User.API;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Custom IShellView component that does the real work
	/// </summary>
	public class ShellView : IShellView, IPersistIDList
	{
		#region Constants
		/// <summary>
		/// Also the value `state` holds whenever the view is not UI-active, so OnDeactivate and the
		/// early-return checks compare against it.
		/// </summary>
		private const uint SVUIA_DEACTIVATE = 0;
		/// <summary>
		/// Values of the uItem argument to GetItemObject: the selected items or every item in the
		/// view.
		/// </summary>
		private const uint SVGIO_SELECTION = 1;
		private const uint SVGIO_CONTENTS = 2;

		/// <summary>
		/// Status bar and toolbar window messages; they are not sent directly but routed through
		/// the browser's SendControlMsg to the control named by FCW_STATUS or FCW_TOOLBAR.
		/// </summary>
		private const uint SB_SETPARTS = 1028;
		private const uint SB_SETTEXT = 1035;
		private const uint SB_SETICON = 1039;

		private const uint TB_ENABLEBUTTON = 1025;
		private const uint TB_PRESSBUTTON = 1027;
		private const uint TB_ADDBITMAP = 1043;
		private const uint TB_SETIMAGELIST = 1072;
		private const uint TB_ADDSTRING = 1101;

		/// <summary>
		/// TBBUTTON style bytes used when building the toolbar array in MergeToolbar.
		/// </summary>
		private const byte BTNS_BUTTON = 0;
		private const byte BTNS_SEP = 1;
		private const byte BTNS_DROPDOWN = 8;
		private const byte BTNS_WHOLEDROPDOWN = 0x80;
		#endregion

		#region Fields
		/// <summary>
		/// Created in CreateViewWindow and disposed in DestroyViewWindow; most IShellView members
		/// dereference it, so they assume the window exists.
		/// </summary>
		public ViewWindow viewWindow = null;
		public FOLDERSETTINGS foldersetting = new FOLDERSETTINGS();
		/// <summary>
		/// Folder this view displays; its pidlFQ keys the FolderInfo lookup and the id list
		/// returned by GetIDList.
		/// </summary>
		public ShellFolder sfFolder = null;

		// Various members that hold references to structures
		// passed to IShellView during activation/deactivation.
		// The hIcon member is also used as an indicator that
		// the viewer is active.
		private uint state = 0;
		/// <summary>
		/// Shared menu built by InitializeMenu; OnDeactivate removes it from the browser and
		/// destroys it, and resets it to zero so it is not destroyed twice.
		/// </summary>
		private IntPtr hMenu = IntPtr.Zero;
		/// <summary>
		/// Small icon loaded once on the first activation and reused on later activations;
		/// destroyed in DestroyViewWindow.
		/// </summary>
		private IntPtr hIcon = IntPtr.Zero;
		/// <summary>
		/// Raw browser pointer AddRef'd in CreateViewWindow and released in DestroyViewWindow;
		/// stays zero when the view runs inside a common dialog.
		/// </summary>
		internal nint shellBrowser = IntPtr.Zero;

		/// <summary>
		/// Set only in common dialog mode, where it replaces shellBrowser for toolbar updates.
		/// </summary>
		internal IFSCommDlgBrowser iFSCommDlgBrowser = null;//可能的自定义对话框

		/// <summary>
		/// Decided once in CreateViewWindow from the folder settings flags; while true, OnActivate
		/// skips menu and status bar work.
		/// </summary>
		private bool inCommonDialog = false;

		private FolderInfo _finfo = null;

		internal FolderInfo fInfo
		{
			get
			{
				// Looked up on first access and cached; if the lookup returns null, nothing is
				// cached and every later access repeats it.
				if (_finfo == null)
				{
					_finfo = LansaRel.Explorer.FoldersInfo.GetFolderInfo(sfFolder.pidlFQ);
				}

				return _finfo;
			}
		}
		#endregion


		#region Constructor/Destructor
		/// <summary>
		/// Initialize a new instance of the ShellView class.
		/// </summary>
		public ShellView(ShellFolder folder)
		{
			// state starts as the deactivated value, so the first UIActivate with a non-zero state
			// always runs OnActivate.
			sfFolder = folder;
			state = 0;
			hMenu = IntPtr.Zero;
		}

		~ShellView()
		{

		}
		#endregion

		#region IPersistIDList 成员
		public void GetClassID(out Guid pClassID)
		{
			pClassID = new Guid();
		}

		public void GetIDList(out IntPtr ppidl)
		{
			ppidl = IntPtr.Zero;
			// Hands back a copy, so the caller owns the returned pidl and the folder's own pidl
			// stays with the folder; with no folder pidl the caller gets IntPtr.Zero.
			if (sfFolder.pidlFQ != IntPtr.Zero)
			{
				ppidl = PIDLManager.Copy(sfFolder.pidlFQ);
			}
		}

		public void SetIDList(IntPtr pidl)
		{
		}
		#endregion

		#region IShellView 成员
		uint IShellView.GetWindow(out IntPtr phwnd)
		{
			// Reading Handle can throw when the window has not been created; the caller then gets
			// a zero handle, still with S_OK.
			try
			{
				phwnd = viewWindow.Handle;
			}
			catch
			{
				phwnd = IntPtr.Zero;
			}

			return (uint)HRESULT.S_OK;
		}

		uint IShellView.ContextSensitiveHelp([In] bool fEnterMode)
		{
			return (uint)HRESULT.E_NOTIMPL;
		}

		uint IShellView.TranslateAccelerator(ref MSG lpmsg)
		{
			// Keyboard accelerators are handled entirely by the view window, which supplies the
			// HRESULT.
			return viewWindow.TranslateAccelerator(ref lpmsg);
		}

		uint IShellView.EnableModeless([In] bool b)
		{
			return (uint)HRESULT.E_NOTIMPL;
		}

		uint IShellView.UIActivate(uint uState)
		{
			// This repeats OnActivate's own check, so a repeated state is a no-op either way.
			if (state == uState)	return (uint)HRESULT.S_OK;
			OnActivate(uState);
			return (uint)HRESULT.S_OK;
		}

		uint IShellView.Refresh()
		{
			// Reloads the folder data through the folder layer; the UI is redrawn by the internal
			// Refresh overload.
			ShellFolder.UPDATE_DIR(sfFolder.pidlFQ, fInfo, true);
			return (uint)HRESULT.S_OK;
		}

		internal void Refresh()
		{
			// Status bar text and toolbar button states are updated before FillList repopulates
			// the list, and the view-by bar is updated last.
			UpdateStatusBar_ViewbyPart();
			viewWindow.UpdateShowGhostFoldersButton();
			viewWindow.UpdateShowFilesButton();
			viewWindow.FillList();
			viewWindow.UpdateViewbyBar();
		}

		private void UpdateStatusBar_ViewbyPart()
		{
			// Builds one label per configured view-by level, each followed by a backslash. For
			// example, levels labelled "Type" and "Year" give "Type\Year\". Levels with an index
			// of -1 are skipped.
			string sViewByPath = "";
			try
			{
				nint sbResult;
				if (fInfo != null)
				{
					EPeer peer = EPeers.GetPeer(fInfo.PeerIdx);
					ArrayList vbis = FoldersInfo.GetViewByInfo(fInfo);

					foreach (ViewByItem vbii in vbis)
					{
						if (vbii.SchemaIdx != -1 && vbii.PropIdx != -1)
						{
							try
							{
								// An index that does not resolve in the peer's schema list drops
								// only that level; the remaining levels are still appended.
								sViewByPath += ((PropSpec)((ESchema)peer.Schemas[vbii.SchemaIdx]).Properties[vbii.PropIdx]).Label;
								sViewByPath += "\\";
							}
							catch
							{
							}
						}
					}
				}

				// The text is passed as a BSTR and freed right after the send returns; the status
				// bar is expected to copy it during the call.
				nint lpText = Marshal.StringToBSTR(sViewByPath);

				// Part 1 is the second status bar section laid out by SetStatusPart. Any failure
				// in this method leaves the status bar unchanged and is swallowed.
				API.SendControlMsg(shellBrowser, (uint)SBCmdID.FCW_STATUS, SB_SETTEXT, (nint)1, lpText, out sbResult);

				Marshal.FreeBSTR(lpText);
			}
			catch
			{
			}
		}

		public uint OnActivate(uint uState)
		{
			if (state == uState)	return (uint)HRESULT.S_OK;
			// Any previously merged menu is removed first, so switching between two active states
			// rebuilds the menu rather than stacking a second one.
			OnDeactivate();
			// In common dialog mode shellBrowser is zero, so all menu and status bar work is
			// skipped; only state is updated.
			if (uState != SVUIA_DEACTIVATE && !inCommonDialog)
			{
				// Merge the menu
				InitializeMenu();

				// The parts must exist before text and icons are sent to parts 2 and 3.
				SetStatusPart();

				nint sbResult;
				// Part 2 is cleared of text and icon before the view window fills the status bar
				// with its own content.
				API.SendControlMsg(shellBrowser, (uint)SBCmdID.FCW_STATUS, SB_SETTEXT, (nint)2, IntPtr.Zero, out sbResult);
				API.SendControlMsg(shellBrowser, (uint)SBCmdID.FCW_STATUS, SB_SETICON, (nint)2, IntPtr.Zero, out sbResult);
				viewWindow.UpdateStatusBar();
				UpdateStatusBar_ViewbyPart();

				if (fInfo != null)
				{
					// Tabs in the folder name are replaced with spaces before the name is shown in
					// part 3.
					nint lpText = Marshal.StringToBSTR(fInfo.Name.Replace('\t', ' '));
					API.SendControlMsg(shellBrowser, (uint)SBCmdID.FCW_STATUS, SB_SETTEXT, (nint)3, lpText, out sbResult);
					Marshal.FreeBSTR(lpText);

					// The icon is fetched only once; later activations reuse the cached handle,
					// which is freed only in DestroyViewWindow.
					if (hIcon == IntPtr.Zero)
					{
						SHFILEINFO fi = new SHFILEINFO();

						// SHGFI_USEFILEATTRIBUTES makes the shell derive the icon from the
						// folder-type extension string alone, without a real file on disk.
						ShellAPI.SHGetFileInfo(
							Global.FolderExt[fInfo.Flag],
							(int)FILE_ATTRIBUTE_FLAGS.FILE_ATTRIBUTE_NORMAL,
							ref fi,
							Marshal.SizeOf(fi),
							(uint)(SHGFI_FLAGS.SHGFI_ICON
							| SHGFI_FLAGS.SHGFI_SMALLICON
							| SHGFI_FLAGS.SHGFI_USEFILEATTRIBUTES)
							);

						hIcon = fi.hIcon;
					}

					API.SendControlMsg(shellBrowser, (uint)SBCmdID.FCW_STATUS, SB_SETICON, (nint)3, hIcon, out sbResult);
				}
			}
			// Recorded even when nothing was merged, so a repeat call with the same state returns
			// early.
			state = uState;

			return (uint)HRESULT.S_OK;
		}

		private void SetStatusPart()
		{
			// Splits the status bar by its pixel width into 30%, 40%, 10% and the rest. For a
			// width of 1000, the right edges are {300, 700, 800, -1}; the -1 tells SB_SETPARTS to
			// stretch the last part to the window edge.
			RECT psb = new RECT();
			IntPtr hStatus;
			API.GetControlWindow(shellBrowser, (uint)SBCmdID.FCW_STATUS, out hStatus);
			User32.GetWindowRect(hStatus.ToInt32(), ref psb);
			int nParts = psb.right - psb.left;
			int[] nWidths = new int[4]{nParts * 30 / 100, 0, 0, -1};
			nWidths[1] = nWidths[0] + nParts * 40 / 100;
			nWidths[2] = nWidths[1] + nParts * 10 / 100;

			nint sbResult;

			int numOfParts = nWidths.Length;
			int sizeOfInt = Marshal.SizeOf(nWidths[0]);

			// SB_SETPARTS needs the right edges as a native int array, so they are copied into
			// unmanaged memory for the call and freed afterwards.
			nint bstr = Marshal.AllocCoTaskMem(numOfParts * sizeOfInt);
			Marshal.Copy(nWidths, 0, bstr, numOfParts);

			API.SendControlMsg(shellBrowser, (uint)SBCmdID.FCW_STATUS, SB_SETPARTS, (nint)numOfParts, bstr, out sbResult);

			Marshal.FreeCoTaskMem(bstr);
		}

		public void OnDeactivate()
		{
			// Only acts when the view is currently active; repeated calls do nothing.
			if (state != SVUIA_DEACTIVATE)
			{
				if (hMenu != IntPtr.Zero)
				{
					// The browser's menu is cleared before our popups are removed and the menu
					// destroyed, so the browser never holds a destroyed handle.
					API.SetMenuSB(shellBrowser, IntPtr.Zero, 0, IntPtr.Zero);
					API.RemoveMenusSB(shellBrowser, hMenu);
					User32.DestroyMenu(hMenu);
					hMenu = IntPtr.Zero;
				}
				state = SVUIA_DEACTIVATE;
			}
		}

		uint IShellView.CreateViewWindow([In] IShellView psvPrevious, [In] ref FOLDERSETTINGS pfs,
			IntPtr psb, [In] ref RECT prcView, out IntPtr phWnd)
		{
			// If the previous view is one of ours and its open record cannot be closed, the
			// exception aborts creation of this view, so navigation does not discard unsaved
			// edits.
			if (psvPrevious != null && psvPrevious as ShellView != null && !(psvPrevious as ShellView).viewWindow.CloseRecord(true))
			{
				throw new Exception();	//如果无法关闭编辑窗口，则异常
			}

			// Registered here and removed in DestroyViewWindow.
			Global.ViewList.Add(this);

			foldersetting = pfs;
			// Bit 0x80000 of the folder flags switches the view into common dialog mode; this
			// choice decides which browser field is filled below.
			inCommonDialog = (pfs.fFlags & 0x80000u) != 0;

			if (inCommonDialog)
			{
				iFSCommDlgBrowser = (IFSCommDlgBrowser)Marshal.GetObjectForIUnknown(psb);
			}
			else
			{
				shellBrowser = psb;
				// The raw pointer is kept beyond this call, so a reference is added here and
				// released in DestroyViewWindow.
				Marshal.AddRef(psb);
			}

			if (sfFolder.Flag == FolderFlag.Root)
			{
				// The root folder initializes the local peer before the ViewWindow is built and
				// filled, since the list contents depend on peers.
				EPeers.InitLocalPeer();
			}

			IntPtr pWnd;
			IOleWindow oleWindow = (IOleWindow)Marshal.GetObjectForIUnknown(psb);
			// The browser's own window becomes the parent of the view window.
			oleWindow.GetWindow(out pWnd);

			viewWindow = new ViewWindow(sfFolder, Control.FromHandle(pWnd));

			viewWindow.FillList();
			// Opening a new view resets the global search text.
			Global.SearchString = "";

			int style = User32.GetWindowLongA(viewWindow.Handle.ToInt32(), (int)GetWindowLongEnum.GWL_STYLE);
			// WS_CHILD is added before SetParent so the form behaves as a child of the browser
			// window instead of a top-level window.
			style = style | (int)(WindowStyles.WS_CHILD | WindowStyles.WS_CLIPSIBLINGS);
			User32.SetWindowLongA(viewWindow.Handle.ToInt32(), (int)GetWindowLongEnum.GWL_STYLE, style);

			System.Drawing.Point pt = new System.Drawing.Point(prcView.left, prcView.top);

			viewWindow.Location = pt;

			User32.SetParent(viewWindow.Handle, pWnd);

			// Size is the width and height of prcView in client coordinates; the location was set
			// from its top-left corner above.
			Size windowSize = new Size(prcView.right - prcView.left, prcView.bottom - prcView.top);
			viewWindow.WindowSize = windowSize;

			phWnd = viewWindow.Handle;
			viewWindow.Visible = true;

			// Toolbar failures are swallowed, so the view is still returned with S_OK and only the
			// toolbar may be incomplete.
			try
			{
				if (!inCommonDialog)
				{
					// Show the toolbar buttons
					MergeToolbar();
				}
				else
				{
					UpdateCommonDialogToolbar();

					// Common dialog mode uses the same root-flag tests as MergeToolbar to close
					// panes, but it does not read the saved history setting.
					if (FolderFlag.IsHistoryAble(sfFolder.RootFlag))
					{
						viewWindow.CloseSubListView();
					}
					if (FolderFlag.IsAddAbleRoot(sfFolder.RootFlag))
					{
						viewWindow.CloseRecordView();
					}
					if (FolderFlag.IsViewByAbleRoot(sfFolder.RootFlag) && (int)Global.GetViewSettings("ViewbyBar", 1) == 0)
					{
						viewWindow.CloseViewbyBar();
					}
				}
			}
			catch
			{
			}

			return (uint)HRESULT.S_OK;
		}

		uint IShellView.DestroyViewWindow()
		{
			//Make sure the DocView is UI_DEACTIVATEd
			((IShellView)this).UIActivate(SVUIA_DEACTIVATE);

			// Clean up the OLE objects we've stored
			if (hMenu != IntPtr.Zero)
			{
				User32.DestroyMenu(hMenu);
			}
			if (hIcon != IntPtr.Zero)
			{
				User32.DestroyIcon(hIcon);
			}
			if (shellBrowser != IntPtr.Zero)
			{
				// Balances the AddRef in CreateViewWindow; in common dialog mode shellBrowser is
				// zero and nothing is released.
				Marshal.Release(shellBrowser);
			}

			Global.ViewList.Remove(this);

			//Make sure we destroy the viewWindow
			viewWindow.Dispose();

			return (uint)HRESULT.S_OK;
		}

		uint IShellView.GetCurrentInfo(out FOLDERSETTINGS lpfs)
		{
			// Returns the settings saved by CreateViewWindow; they are not updated afterwards.
			lpfs = foldersetting;
			return (uint)HRESULT.S_OK;
		}

		uint IShellView.AddPropertySheetPages(uint dwReserved, IntPtr lpfn, IntPtr lparam)
		{
			return (uint)HRESULT.E_NOTIMPL;
		}

		uint IShellView.SaveViewState()
		{
			viewWindow.SaveViewState();
			return (uint)HRESULT.S_OK;
		}

		uint IShellView.SelectItem(IntPtr pidlItem, uint uFlags)
		{
			// Selection requests from the browser are accepted but do not change the view.
			return (uint)HRESULT.S_OK;
		}

		uint IShellView.GetItemObject(uint uItem, ref Guid riid, out IntPtr[] ppv)
		{
			ppv = null;
			// Only IDataObject requests are answered, and ppv receives an array of item pidls
			// built from the list; any other interface gets E_NOTIMPL.
			if (riid.ToString().ToLower() == IID.IDataObject.ToString("D"))
			{
				IntPtr[] pidls = null;
				switch (uItem)
				{
					case SVGIO_SELECTION:
						int n = viewWindow.FilelistView.SelectedItemsCount;
						if (n > 0)
						{
							pidls = new IntPtr[n];
							int i = 0;
							ArrayList al = new ArrayList();

							// The focused item is moved to the front, so it comes first. For
							// example, selected indices 2, 5 and 7 with focus on 5 give the order
							// 5, 2, 7.
							int FirstIndex = viewWindow.FilelistView.FocusedItemIndex;
							int Index = -1;
							while ((Index = viewWindow.FilelistView.GetNextItem(Index, (int)ListViewItemStateFlags.LVIS_SELECTED)) != -1)
							{
								if (Index == FirstIndex)
								{
									al.Insert(0, Index);
								}
								else
								{
									al.Add(Index);
								}
							}

							foreach (int Index2 in al)
							{
								pidls[i++] = viewWindow.CreatePidlFromIndex(true, Index2);
							}
						}

						break;

					case SVGIO_CONTENTS:
						// When the list shows files, every list row is converted; otherwise the
						// folder's children are enumerated through IShellFolder instead.
						if (viewWindow.ShowFiles)
						{
							n = viewWindow.FilelistView.ItemsCount;
							pidls = new IntPtr[n];

							if (pidls != null)
							{
								for (int i = 0; i < viewWindow.FilelistView.ItemsCount; i++)
								{
									pidls[i] = viewWindow.CreatePidlFromIndex(true, i);
								}
							}
						}
						else
						{
							if (((IShellFolder)sfFolder).EnumObjects(IntPtr.Zero, (uint)(SHCONTF.FOLDERS | SHCONTF.NONFOLDERS), out IEnumIDList enumIDList) == (uint)HRESULT.S_OK)
							{
								int nFetched;
								nint[] arrayPidl = new nint[1];

								enumIDList.Reset();
								ArrayList al = new ArrayList();

								// Items are fetched one at a time until Next stops returning S_OK
								// or returns none; each fetched pidl goes straight into the
								// result.
								while (enumIDList.Next(1, arrayPidl, out nFetched) == (uint)HRESULT.S_OK && nFetched != 0)
								{
									al.Add(arrayPidl[0]);
								}

								pidls = new nint[al.Count];

								for (int i = 0; i < al.Count; i++)
								{
									pidls[i] = (IntPtr)al[i];
								}
							}
						}
						break;

					default:
						// An unknown uItem still returns S_OK, with ppv left null.
						pidls = null;
						break;
				}

				ppv = pidls;
				return (uint)HRESULT.S_OK;
			}
			else
			{
				return (uint)HRESULT.E_NOTIMPL;
			}
		}
		#endregion

		#region Helper Functions

		internal unsafe void MergeToolbar()
		{
			//Clear ToolbarItems
			API.SetToolbarItems(shellBrowser, IntPtr.Zero, 0, (uint)HSB_Flags.FSB_REGULAR_MODE);

			//Add some items to the toolbar
			IntPtr ptr = IntPtr.Zero;

			string[] btns = new string[9] {
				RC.ContextMenu.Views,
				RC.ContextMenu.History,
				RC.MainLayout.Search,
				RC.ContextMenu.ViewbyBar,
				RC.ContextMenu.NewFolder,
				sfFolder.RootFlag == FolderFlag.Templates ? RC.ContextMenu.AddTemplates : RC.ContextMenu.AddDocuments,
				RC.ContextMenu.ShowGhostFolders,
				RC.ContextMenu.ShowFiles,
				RC.ContextMenu.ViewBy
			};

			// TB_ADDSTRING takes NUL-separated strings ending in an extra NUL. For labels "A" and
			// "BC", the length is 1 + 2 + 3 = 6, giving A\0BC\0\0. Ampersands are stripped first
			// so no mnemonic marker appears in the labels.
			int nStringLen = 1;
			for (int i = 0; i < btns.Length; i++)
			{
				btns[i] = btns[i].Replace("&", "");
				nStringLen += btns[i].Length + 1;
			}

			char[] buttons = new char[nStringLen];
			IntPtr pButtons = Marshal.AllocCoTaskMem(nStringLen * sizeof(char));

			int n = 0;
			for (int i = 0; i < btns.Length; i++)
			{
				Array.Copy(btns[i].ToCharArray(), 0, buttons, n, btns[i].Length);
				n += btns[i].Length;
				buttons[n++] = '\u0000';
			}
			buttons[n] = '\u0000';
			Marshal.Copy(buttons, 0, pButtons, n+1);

			// ptr receives the index of the first added string; button k points at string ptr + k,
			// so the order of btns must match the buttons built below.
			API.SendControlMsg(shellBrowser, (uint)SBCmdID.FCW_TOOLBAR, TB_ADDSTRING, (IntPtr)0, pButtons, out ptr);

			Marshal.FreeCoTaskMem(pButtons);
			IntPtr hWnd;
			byte flagsHistory = (byte)(TBSTATE.TBSTATE_PRESSED);
			// The history pane starts open, with its button pressed, unless a saved setting of 0
			// for this folder type closes it.
			if (FolderFlag.IsHistoryAble(fInfo.RootFlag) && (int)Global.GetViewSettings(Global.FolderExt[fInfo.RootFlag], 1) == 0)
			{
				flagsHistory = 0;
				viewWindow.CloseSubListView();
			}
			byte flagsViewBarBarButton = (byte)(TBSTATE.TBSTATE_PRESSED);
			if (FolderFlag.IsViewByAbleRoot(fInfo.RootFlag) && (int)Global.GetViewSettings("ViewbyBar", 1) == 0)
			{
				flagsViewBarBarButton = 0;
				viewWindow.CloseViewbyBar();
			}

			if (FolderFlag.IsAddAbleRoot(fInfo.RootFlag) || fInfo.Flag == FolderFlag.Workspace)
			{
				viewWindow.CloseRecordView();
			}

			// A GhostFolderState of -1 falls back to the view window's current setting; otherwise
			// only 1 means ghost folders are shown.
			bool ghost = fInfo.GhostFolderState == -1 ? viewWindow.ShowGhostFolders : fInfo.GhostFolderState == 1;

			byte flagsGhostButton;

			if (ghost)
			{
				flagsGhostButton = (byte)TBSTATE.TBSTATE_PRESSED;
			}
			else
			{
				flagsGhostButton = 0;
			}

			byte flagsShowFilesButton;

			if (viewWindow.ShowFiles)
			{
				flagsShowFilesButton = (byte)TBSTATE.TBSTATE_PRESSED;
			}
			else
			{
				flagsShowFilesButton = 0;
			}

			byte flagsGhostToolbarButton;
			if (fInfo.IsGhostAble)
			{
				flagsGhostToolbarButton = (byte)((byte)TBSTATE.TBSTATE_ENABLED | flagsGhostButton);
			}
			else
				if (fInfo.Flag == FolderFlag.VirtualFolder)
				{
					flagsGhostToolbarButton = flagsShowFilesButton;
				}
				else
				{
					flagsGhostToolbarButton = 0; //Not ABLE
				}

			byte flagsShowHideToolbarButton;
			if (fInfo.IsShowHideAble)
			{
				flagsShowHideToolbarButton = (byte)((byte)TBSTATE.TBSTATE_ENABLED | flagsShowFilesButton);
			}
			else
				if (fInfo.Flag == FolderFlag.VirtualFolder)
				{
					flagsShowHideToolbarButton = flagsShowFilesButton;
				}
				else
				{
					flagsShowHideToolbarButton = 0; //Not ABLE
				}

			byte flagsSearchButton;
			// Search roots show the search button both enabled and pressed; other folders enable
			// it only when searching is allowed.
			if (fInfo.RootFlag == FolderFlag.Search)
				flagsSearchButton = (byte)(TBSTATE.TBSTATE_ENABLED | TBSTATE.TBSTATE_PRESSED);
			else
				if (!fInfo.IsSearchAble)
					flagsSearchButton = 0;
				else
					flagsSearchButton = (byte)TBSTATE.TBSTATE_ENABLED;
			byte flagsViewByToolbarButton;
			if (!fInfo.IsViewByAble)
				flagsViewByToolbarButton = 0; //Not ABLE
			else
				flagsViewByToolbarButton = (byte)TBSTATE.TBSTATE_ENABLED;

			byte flagsViewByBarButton;
			if (sfFolder.RootFlag == FolderFlag.Shredder || !fInfo.IsViewByAble)
				flagsViewByBarButton = 0; //Not ABLE
			else
				flagsViewByBarButton = (byte)TBSTATE.TBSTATE_ENABLED;

			byte flagsAppendToolbarButton;
			if (!fInfo.IsAddAble)
				flagsAppendToolbarButton = 0;
			else
				flagsAppendToolbarButton = (byte)TBSTATE.TBSTATE_ENABLED;

			byte flagsHistoryToolbarButton;
			if (!FolderFlag.IsHistoryAble(fInfo.RootFlag))
				flagsHistoryToolbarButton = 0;
			else
				flagsHistoryToolbarButton = (byte)((byte)TBSTATE.TBSTATE_ENABLED | flagsHistory);

			byte flagsViewbyBarToolbarButton;
			if (!fInfo.IsViewByBarAble)
				flagsViewbyBarToolbarButton = 0;
			else
				flagsViewbyBarToolbarButton = (byte)((byte)TBSTATE.TBSTATE_ENABLED | flagsViewBarBarButton);

			API.GetControlWindow(shellBrowser, (uint)SBCmdID.FCW_TOOLBAR, out hWnd);

			// The toolbar image list becomes list 1, which is why the buttons below use
			// MAKELONG(index, 1) to pick image index from that list.
			User32.SendMessage(hWnd, (int)TB_SETIMAGELIST, 1, Global.ToolbarImageList.Handle.ToInt32());

			// The bitmap id depends on the small-icons setting; hWnd is reused to receive the
			// index of the first added image.
			TBADDBITMAP addBitmap = new TBADDBITMAP(
				-1,
					Global.ShellSetting.smallIcons	? (IntPtr)4 : (IntPtr)5
				);
			IntPtr pAddBitmap = Marshal.AllocCoTaskMem(Marshal.SizeOf(addBitmap));
			Marshal.StructureToPtr(addBitmap, pAddBitmap, true);
			API.SendControlMsg(shellBrowser, (uint)SBCmdID.FCW_TOOLBAR, TB_ADDBITMAP, (IntPtr)1, pAddBitmap, out hWnd);
			Marshal.FreeCoTaskMem(pAddBitmap);

			TBBUTTON[] TbButtons = new TBBUTTON[10];
			TbButtons[0] = new TBBUTTON(
				(int)hWnd	+ (SystemEnvironment.OSIsXPOrLater && Global.ShellSetting.smallIcons ? 1 : 2),
				1,
				(byte)TBSTATE.TBSTATE_ENABLED,
				BTNS_WHOLEDROPDOWN,
				ptr); //COMMAND

			TbButtons[1] = new TBBUTTON(0, 0, 0, BTNS_SEP, IntPtr.Zero);

			// Command ids 44, 24, 45, 40, 5, 52, 53 and 42 are also used by
			// UpdateCommonDialogToolbar, which toggles the same buttons in common dialog mode.
			TbButtons[2] = new TBBUTTON(User32.MAKELONG(0, 1), 44, flagsHistoryToolbarButton, BTNS_BUTTON, (IntPtr)(ptr.ToInt32() + 1));
			TbButtons[3] = new TBBUTTON(User32.MAKELONG(1, 1), 24, flagsSearchButton, BTNS_BUTTON, (IntPtr)(ptr.ToInt32() + 2));
			TbButtons[4] = new TBBUTTON(User32.MAKELONG(2, 1), 45, flagsViewbyBarToolbarButton, BTNS_BUTTON, (IntPtr)(ptr.ToInt32() + 3));
			TbButtons[5] = new TBBUTTON(User32.MAKELONG(3, 1), 40, flagsViewByBarButton, BTNS_DROPDOWN, (IntPtr)(ptr.ToInt32() + 4));
			TbButtons[6] = new TBBUTTON(User32.MAKELONG(4, 1), 5, flagsAppendToolbarButton, BTNS_BUTTON, (IntPtr)(ptr.ToInt32() + 5));
			TbButtons[7] = new TBBUTTON(User32.MAKELONG(5, 1), 52, flagsGhostToolbarButton, BTNS_BUTTON, (IntPtr)(ptr.ToInt32() + 6));
			TbButtons[8] = new TBBUTTON(User32.MAKELONG(6, 1), 53, flagsShowHideToolbarButton, BTNS_BUTTON, (IntPtr)(ptr.ToInt32() + 7));
			TbButtons[9] = new TBBUTTON(User32.MAKELONG(7, 1), 42, flagsViewByToolbarButton, BTNS_DROPDOWN, (IntPtr)(ptr.ToInt32() + 8));

			int nSize = TbButtons.Length;
			int nItemSize = Marshal.SizeOf(TbButtons[0]);
			byte[] data = new byte[nSize * nItemSize];

			// Each TBBUTTON is marshalled through a temporary buffer into one byte array, so the
			// browser receives a single contiguous native array.
			for (int i = 0; i < nSize; i++)
			{
				IntPtr pButton = Marshal.AllocCoTaskMem(nItemSize);
				Marshal.StructureToPtr(TbButtons[i], pButton, true);
				Marshal.Copy(pButton, data, i * nItemSize, nItemSize);
				Marshal.FreeCoTaskMem(pButton);
			}

			IntPtr pToolBarItem = (IntPtr)0;

			pToolBarItem = Marshal.AllocCoTaskMem(nSize * nItemSize);
			Marshal.Copy(data, 0, pToolBarItem, nSize * nItemSize);

			API.SetToolbarItems(shellBrowser, pToolBarItem, (uint)nSize, (uint)HSB_Flags.FSB_REGULAR_MODE);

			Marshal.FreeCoTaskMem(pToolBarItem);
		}

		private void UpdateCommonDialogToolbar()
		{
			IntPtr pRes;

			// In common dialog mode the buttons already exist, so only their enabled and pressed
			// states are changed, by command id.
			int flagHist = fInfo.IsViewByAble ? 1 : 0;
			int flagAppend = (sfFolder.RootFlag == FolderFlag.Shredder || !fInfo.IsViewByAble) ? 0 : 1;
			int flagShowHide = fInfo.IsShowHideAble ? 1 : 0;
			int flagGhost = fInfo.IsGhostAble ? 1 : 0;
			// Uses the same ghost-folder rule as MergeToolbar: -1 defers to the view window's
			// setting.
			bool ghostIndi = fInfo.GhostFolderState == -1 ? viewWindow.ShowGhostFolders : fInfo.GhostFolderState == 1;

			((IShellBrowser)iFSCommDlgBrowser).SendControlMsg((uint)SBCmdID.FCW_TOOLBAR, TB_ENABLEBUTTON, (IntPtr)52, (IntPtr)flagGhost, out pRes);
			((IShellBrowser)iFSCommDlgBrowser).SendControlMsg((uint)SBCmdID.FCW_TOOLBAR, TB_PRESSBUTTON, (IntPtr)52, (IntPtr)((flagGhost == 1 && ghostIndi) ? 1 : 0), out pRes);

			((IShellBrowser)iFSCommDlgBrowser).SendControlMsg((uint)SBCmdID.FCW_TOOLBAR, TB_ENABLEBUTTON, (IntPtr)53, (IntPtr)flagShowHide, out pRes);
			((IShellBrowser)iFSCommDlgBrowser).SendControlMsg((uint)SBCmdID.FCW_TOOLBAR, TB_PRESSBUTTON, (IntPtr)53, (IntPtr)((flagShowHide == 1 && viewWindow.ShowFiles) ? 1 : 0), out pRes);

			((IShellBrowser)iFSCommDlgBrowser).SendControlMsg((uint)SBCmdID.FCW_TOOLBAR, TB_ENABLEBUTTON, (IntPtr)42, (IntPtr)flagHist, out pRes);
			((IShellBrowser)iFSCommDlgBrowser).SendControlMsg((uint)SBCmdID.FCW_TOOLBAR, TB_ENABLEBUTTON, (IntPtr)40, (IntPtr)flagAppend, out pRes);
			((IShellBrowser)iFSCommDlgBrowser).SendControlMsg((uint)SBCmdID.FCW_TOOLBAR, TB_ENABLEBUTTON, (IntPtr)45, (IntPtr)(fInfo.IsViewByBarAble ? 1 : 0), out pRes);
			((IShellBrowser)iFSCommDlgBrowser).SendControlMsg((uint)SBCmdID.FCW_TOOLBAR, TB_PRESSBUTTON, (IntPtr)45, (IntPtr)(fInfo.IsViewByBarAble && viewWindow.HasViewbyBar ? 1 : 0), out pRes);
		}

		private void InitializeMenu()
		{
			//Create HMenu to merge
			ContextMenu cm = new ContextMenu();
			// The browser fills this empty menu with its standard popups; our items are then added
			// to those popups.
			hMenu = User32.CreateMenu();

			//Merge into the OLE Menu
			OLEMENUGROUPWIDTHS omgw;
			API.InsertMenusSB(shellBrowser, hMenu, out omgw);

			//Fill the HMenu itself
			MENUITEMINFO lpmii = new MENUITEMINFO();
			lpmii.cbSize = (uint)Marshal.SizeOf(lpmii);
			lpmii.fMask = (uint)MenuItemInfoMask.MIIM_SUBMENU;
			// The same MENUITEMINFO is reused for each lookup; only hSubMenu is read back,
			// selected by MIIM_SUBMENU.
			User32.GetMenuItemInfo(hMenu, (uint)FCIDM.MENU_FILE, false, ref lpmii);
			nint hMenuFile = (nint)lpmii.hSubMenu;
			User32.GetMenuItemInfo(hMenu, (uint)FCIDM.MENU_EDIT, false, ref lpmii);
			nint hMenuEdit = (nint)lpmii.hSubMenu;
			User32.GetMenuItemInfo(hMenu, (uint)FCIDM.MENU_VIEW, false, ref lpmii);
			nint hMenuView = (nint)lpmii.hSubMenu;
			User32.GetMenuItemInfo(hMenu, (uint)FCIDM.MENU_HELP, false, ref lpmii);
			nint hMenuHelp = (nint)lpmii.hSubMenu;

			viewWindow.DoContextMenu(false, -1, hMenuFile, (uint)FCS.FCS_FILE);
			viewWindow.DoContextMenu(false, -1, hMenuEdit, (uint)FCS.FCS_EDIT);
			viewWindow.DoContextMenu(false, -1, hMenuView, (uint)FCS.FCS_HELP);
			viewWindow.DoContextMenu(false, -1, hMenuHelp, (uint)FCS.FCS_TOOLS);

			//Assign the menu
			API.SetMenuSB(shellBrowser, hMenu, 0, viewWindow.Handle);
		}
		#endregion
	}
}
