/*
 * Connects a CommonDialog to the shell view's browser callbacks: the view calls this object
 * through IShellBrowser, ICommDlgBrowser and IFSCommDlgBrowser. Item filtering, navigation,
 * default commands and state changes are passed on to the dialog. Toolbar control messages become
 * enable or press calls on the dialog's buttons. Most other callbacks return E.NOTIMPL or 0
 * without acting, and the only state is the dialog reference.
 */
using LansaRel.Explorer.Win32Wrapper;
using LansaRel.Win32.Shell;
using System;

namespace LansaRel.ComDlg32 {
	class CommDlgBrowser : IFSCommDlgBrowser,ICommDlgBrowser  {

		/// <summary>
		/// Every forwarded call goes to this dialog. It is set once by the constructor and never
		/// checked for null, so a null dialog fails on the first forwarded call.
		/// </summary>
		private CommonDialog commDlg;

		public CommDlgBrowser(CommonDialog commDlg) {
			this.commDlg = commDlg;
		}

		#region IFSCommDlgBrowser Members

		uint IFSCommDlgBrowser.IncludeListViewStyle(int style) {
			return commDlg.IncludeListViewStyle(style);
		}

		uint IFSCommDlgBrowser.IncludeMenuItem(int meuItemID) {
			return commDlg.IncludeMenuItem(meuItemID);
		}

		#endregion

		#region IShellBrowser Members

		uint IShellBrowser.BrowseObject(IntPtr pidl, uint wFlags) {
			return commDlg.BrowseObject(pidl, wFlags);
		}

		uint IShellBrowser.EnableModelessSB(bool fEnable) {
			return E.NOTIMPL;
		}

		/// <summary>
		/// Reports success but hands back a zero handle for any control id.
		/// </summary>
		uint IShellBrowser.GetControlWindow(uint id, out IntPtr lphwnd) {
			lphwnd = IntPtr.Zero;
			return 0;
		}

		uint IShellBrowser.GetViewStateStream(uint grfMode, out IntPtr ppStrm) {
			ppStrm = IntPtr.Zero;
			return E.NOTIMPL;
		}

		uint IShellBrowser.InsertMenusSB(IntPtr hmenuShared, out OLEMENUGROUPWIDTHS lpMenuWidths) {
			lpMenuWidths = new OLEMENUGROUPWIDTHS();
			return E.NOTIMPL;
		}

		uint IShellBrowser.OnViewWindowActive(IntPtr ppshv) {
			return E.NOTIMPL;
		}

		uint IShellBrowser.QueryActiveShellView(out IntPtr ppshv) {
			ppshv = IntPtr.Zero;
			return E.NOTIMPL;
		}

		uint IShellBrowser.RemoveMenusSB(IntPtr hmenuShared) {
			return E.NOTIMPL;
		}

		/// <summary>
		/// Only FCW.TOOLBAR is handled; other ids fall through and still return 0. wParam picks the
		/// dialog button and a nonzero lParam means enabled or pressed. For example, wParam 53 with
		/// uMsg 1027 and lParam 1 presses ButtonShowFilesIndex down.
		/// </summary>
		uint IShellBrowser.SendControlMsg(uint id, uint uMsg, IntPtr wParam, IntPtr lParam, out IntPtr pret) {
			pret = IntPtr.Zero;
			switch (id) {
				case FCW.TOOLBAR:
					if (wParam.ToInt32() == 42) {
						// For these two commands uMsg is not checked, so any message for them sets
						// the button's enabled state.
						commDlg.EnableToolbarButton(CommonDialog.ButtonViewbyIndex, lParam != IntPtr.Zero);
					} else if (wParam.ToInt32() == 40) {
						commDlg.EnableToolbarButton(CommonDialog.ButtonNewFolderIndex, lParam != IntPtr.Zero);
                    } else if (wParam.ToInt32() == 52) {
                        // 1025 is TB_ENABLEBUTTON and 1027 is TB_PRESSBUTTON; any other message
                        // for this command is ignored.
                        if (uMsg == 1025U) {
                            commDlg.EnableToolbarButton(CommonDialog.ButtonShowGhostFolderIndex, lParam != IntPtr.Zero);
                        } else if (uMsg == 1027U) {
					        commDlg.PressToolbarButton(CommonDialog.ButtonShowGhostFolderIndex, lParam != IntPtr.Zero);
						}
					} else if (wParam.ToInt32() == 53) {
						if (uMsg == 1025U) {
							commDlg.EnableToolbarButton(CommonDialog.ButtonShowFilesIndex, lParam != IntPtr.Zero);
						} else if (uMsg == 1027U) {
							commDlg.PressToolbarButton(CommonDialog.ButtonShowFilesIndex, lParam != IntPtr.Zero);
						}
					} else if (wParam.ToInt32() == 45) {
						if (uMsg == 1025U) {
							commDlg.EnableToolbarButton(CommonDialog.ButtonRetrievalIndex, lParam != IntPtr.Zero);
						} else if (uMsg == 1027U) {
							commDlg.PressToolbarButton(CommonDialog.ButtonRetrievalIndex, lParam != IntPtr.Zero);
						}
					}


					break;

			}
			return 0;
		}

		uint IShellBrowser.SetMenuSB(IntPtr hmenuShared, IntPtr holemenuReserved, IntPtr hwndActiveObject) {
			return E.NOTIMPL;
		}

		/// <summary>
		/// Returns success without adding buttons; the dialog's toolbar changes only through
		/// SendControlMsg.
		/// </summary>
		uint IShellBrowser.SetToolbarItems(IntPtr lpButtons, uint nButtons, uint uFlags) {
			return 0;
		}

		uint IShellBrowser.TranslateAcceleratorSB(IntPtr lpmsg, uint wID) {
			return E.NOTIMPL;
		}

		uint IShellBrowser.SetStatusTextSB(IntPtr lpszStatusText) {
			return E.NOTIMPL;
		}
		#endregion

		#region IOleWindow Members

		uint IOleWindow.GetWindow(out System.IntPtr phwnd) {
			// The view uses this handle as the dialog's window.
			phwnd = commDlg.Handle;
			return 0;
		}

		uint IOleWindow.ContextSensitiveHelp(bool fEnterMode) {
			return E.NOTIMPL;
		}

		#endregion

		#region ICommDlgBrowser Members

		uint ICommDlgBrowser.IncludeObject(ref IntPtr ppshv, IntPtr pidl) {
			return commDlg.IncludeObject(ref ppshv, pidl);
		}

		uint ICommDlgBrowser.OnDefaultCommand(ref IntPtr ppshv) {
			// Runs the dialog's open action with true and always reports success, whatever OnOpen
			// does.
			commDlg.OnOpen(true);
			return 0; 
		}

		uint ICommDlgBrowser.OnStateChange(ref IntPtr ppshv, uint uChange) {
			return commDlg.OnStateChange(ref ppshv, uChange);
		}

		#endregion
	}
}
