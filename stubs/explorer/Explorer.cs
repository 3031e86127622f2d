// Stand-in for the Windows shell (explorer.exe) hosting 019's namespace extension
// (LansaRel.Explorer): `explorer.exe /e,::{12345678-1A4B-43AC-92C8-571410996B40}[\path]` opens a
// window that creates the extension's root ShellFolder for that CLSID and its IShellView the way
// the shell does, and is the view's IShellBrowser: it gives the view its window, takes the
// toolbar buttons and status texts the view sends, and browses to the folders the view asks for.
// The folder tree on the left lists the folders of the namespace. Native shell menus are not
// merged (the view's own context menus are Windows Forms menus). The shell's own "properties"
// verb on the namespace (ShellExecuteEx, which the Win32 stand-in hands to this process's shell
// host) opens the property sheet of the namespace's registered sheet handler (PSHandler): its
// pages are the sheet pages the handler creates, shown as tabs; OK and Apply send PSN_APPLY.
// The common file dialog (GetOpenFileName, which the Win32 stand-in hands to this process's file
// chooser) is a Windows Forms OpenFileDialog.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using LansaRel.Explorer;
using LansaRel.Win32.ComCtl;
using LansaRel.Win32.Shell;
using LansaRel.Win32.User;
using LansaRel.Win32.Winbase;

namespace LansaRel.Stubs.Explorer
{
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(new BrowserForm(string.Join(" ", args)));
		}
	}

	/// <summary>
	/// IShellBrowser in the Windows vtable order (IOleWindow's two methods first), the order in
	/// which the Win32Wrapper stand-in calls the browser the view was given.
	/// </summary>
	[ComImport]
	[Guid("000214E2-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface INativeShellBrowser
	{
		[PreserveSig] uint GetWindow(out IntPtr phwnd);
		[PreserveSig] uint ContextSensitiveHelp(bool fEnterMode);
		[PreserveSig] uint InsertMenusSB(IntPtr hmenuShared, out OLEMENUGROUPWIDTHS lpMenuWidths);
		[PreserveSig] uint SetMenuSB(IntPtr hmenuShared, IntPtr holemenuReserved, IntPtr hwndActiveObject);
		[PreserveSig] uint RemoveMenusSB(IntPtr hmenuShared);
		[PreserveSig] uint SetStatusTextSB(IntPtr lpszStatusText);
		[PreserveSig] uint EnableModelessSB(bool fEnable);
		[PreserveSig] uint TranslateAcceleratorSB(IntPtr lpmsg, uint wID);
		[PreserveSig] uint BrowseObject(IntPtr pidl, uint wFlags);
		[PreserveSig] uint GetViewStateStream(uint grfMode, out IntPtr ppStrm);
		[PreserveSig] uint GetControlWindow(uint id, out IntPtr lphwnd);
		[PreserveSig] uint SendControlMsg(uint id, uint uMsg, IntPtr wParam, IntPtr lParam, out IntPtr pret);
		[PreserveSig] uint QueryActiveShellView(out IntPtr ppshv);
		[PreserveSig] uint OnViewWindowActive(IntPtr ppshv);
		[PreserveSig] uint SetToolbarItems(IntPtr lpButtons, uint nButtons, uint uFlags);
	}

	public class BrowserForm : Form, IShellBrowser, IOleWindow, INativeShellBrowser
	{
		private const uint S_OK = 0, S_FALSE = 1, E_NOTIMPL = 0x80004001, E_FAIL = 0x80004005;
		private const uint FCW_STATUS = 1, FCW_TOOLBAR = 2, FCW_TREE = 3;
		private const uint SB_SETTEXT = 1035, SB_SETPARTS = 1028, SB_SETICON = 1039;
		private const uint TB_ENABLEBUTTON = 1025, TB_PRESSBUTTON = 1027, TB_ADDSTRING = 1101;
		private const uint SBSP_RELATIVE = 0x1000, SBSP_PARENT = 0x2000;
		private const int WM_COMMAND = 0x0111;

		private TreeView tree = new TreeView();
		private Panel viewPanel = new Panel();
		private ToolStrip toolbar = new ToolStrip();
		private StatusStrip status = new StatusStrip();
		private ToolStripStatusLabel[] statusParts = new ToolStripStatusLabel[4];
		private ArrayList toolbarStrings = new ArrayList();

		private ShellFolder folder;
		private ShellView view;
		private Control viewWindow;
		private IntPtr browserPtr;

		/// <summary>
		/// The folder shown (the one whose view the window holds).
		/// </summary>
		public ShellFolder Folder { get { return folder; } }

		public BrowserForm(string commandLine)
		{
			Text = "LansaRel";
			Size = new Size(900, 600);

			tree.Dock = DockStyle.Left;
			tree.Width = 220;
			tree.HideSelection = false;
			tree.BeforeExpand += OnBeforeExpand;
			tree.AfterSelect += delegate(object sender, TreeViewEventArgs e)
			{
				if (e.Action != TreeViewAction.Unknown)
					Browse(PIDLManager.Copy((IntPtr)e.Node.Tag));
			};
			viewPanel.Dock = DockStyle.Fill;
			for (int i = 0; i < statusParts.Length; i++)
			{
				statusParts[i] = new ToolStripStatusLabel();
				statusParts[i].Spring = i == 0;
				status.Items.Add(statusParts[i]);
			}
			ToolStripButton up = new ToolStripButton("Up");
			up.Click += delegate { BrowseObject(IntPtr.Zero, SBSP_PARENT); };
			toolbar.Items.Add(up);

			Controls.Add(viewPanel);
			Controls.Add(new Splitter { Dock = DockStyle.Left });
			Controls.Add(tree);
			Controls.Add(toolbar);
			Controls.Add(status);

			browserPtr = Marshal.GetComInterfaceForObject(this, typeof(INativeShellBrowser));
			shellHost = new ShellHostProc(RunShellVerb);
			SetShellHost(shellHost);
			openFileHost = new OpenFileHostProc(OpenFiles);
			SetOpenFileHost(openFileHost);

			TreeNode root = new TreeNode(RC.MainLayout.LansaRel);
			root.Tag = PIDLManager.Copy(ShellFolder.RootPIDL);
			root.Nodes.Add(new TreeNode());
			tree.Nodes.Add(root);

			IntPtr start = PIDLManager.Copy(ShellFolder.RootPIDL);
			string path = PathOf(commandLine);
			if (path.Length != 0)
			{
				// The local space is connected as the root's first listing connects it.
				EPeers.InitLocalPeer();
				IntPtr pidl = ShellFolder.GetPidlFromFolderInfo(FoldersInfo.GetFolderInfo(path));
				if (pidl != IntPtr.Zero)
				{
					PIDLManager.Delete(start);
					start = pidl;
				}
			}
			Shown += delegate { Browse(start); root.Expand(); };
		}

		/// <summary>
		/// The folder path after "::{CLSID}\" in "/e,::{CLSID}\path".
		/// </summary>
		private static string PathOf(string commandLine)
		{
			int at = commandLine.IndexOf(ShellFolder.guid, StringComparison.OrdinalIgnoreCase);
			if (at == -1)
				return "";
			return commandLine.Substring(at + ShellFolder.guid.Length).TrimStart('\\').Trim();
		}

		private void OnBeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node.Nodes.Count != 1 || e.Node.Nodes[0].Tag != null)
				return;
			e.Node.Nodes.Clear();
			IntPtr pidlFQ = (IntPtr)e.Node.Tag;
			ShellFolder parent = new ShellFolder(pidlFQ, PIDLManager.GetLastItem(pidlFQ));
			IEnumIDList items;
			try
			{
				if (parent.EnumObjects(Handle, (uint)SHCONTF.FOLDERS, out items) != S_OK || items == null)
					return;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			IntPtr[] item = new IntPtr[1];
			int fetched;
			while (items.Next(1, item, out fetched) == S_OK && fetched == 1)
			{
				PIDLDATA data = PIDLManager.GetPIDLData(item[0]);
				TreeNode node = new TreeNode(data.Name.TrimEnd('\r'));
				node.Tag = PIDLManager.Concatinate(pidlFQ, item[0]);
				if (FolderFlag.IsExpandAble(data.FolderFlag))
					node.Nodes.Add(new TreeNode());
				e.Node.Nodes.Add(node);
			}
		}

		/// <summary>
		/// Shows the folder of this fully qualified id list (the browser owns it from now on).
		/// </summary>
		private void Browse(IntPtr pidlFQ)
		{
			ShellFolder newFolder = new ShellFolder(pidlFQ, PIDLManager.GetLastItem(pidlFQ));
			PIDLManager.Delete(pidlFQ);
			IntPtr ppv;
			Guid iid = typeof(IShellView).GUID;
			if (newFolder.CreateViewObject(Handle, ref iid, out ppv) != S_OK)
				return;
			ShellView newView = newFolder.ShlView;

			// The next view starts in the mode of the one shown, as the shell keeps it.
			FOLDERSETTINGS fs = new FOLDERSETTINGS();
			if (view != null)
				((IShellView)view).GetCurrentInfo(out fs);
			RECT rect = new RECT();
			rect.right = viewPanel.ClientSize.Width;
			rect.bottom = viewPanel.ClientSize.Height;
			IntPtr hwnd;
			Cursor = Cursors.WaitCursor;
			try
			{
				((IShellView)newView).CreateViewWindow(view, ref fs, browserPtr, ref rect, out hwnd);
			}
			catch (Exception ex)
			{
				Cursor = Cursors.Default;
				Console.Error.WriteLine(ex);
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			Cursor = Cursors.Default;

			if (view != null)
				((IShellView)view).DestroyViewWindow();
			folder = newFolder;
			view = newView;
			viewWindow = Control.FromHandle(hwnd);
			if (viewWindow != null)
			{
				viewWindow.Parent = viewPanel;
				viewWindow.Dock = DockStyle.Fill;
				viewWindow.Show();
			}
			((IShellView)view).UIActivate(1);
			Text = PIDLManager.GetFullPath(folder.pidlFQ) + " - " + RC.MainLayout.LansaRel;
		}

		#region Shell verbs
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int ShellHostProc(IntPtr info);

		[DllImport("libwin32stub.so")]
		private static extern void SetShellHost(ShellHostProc host);

		private ShellHostProc shellHost;

		/// <summary>
		/// ShellExecuteEx of the shell's own verb "properties" on the namespace ("::{CLSID}"):
		/// the sheet opens after the call returns, as the shell's does; other verbs are not the
		/// shell host's (0).
		/// </summary>
		private int RunShellVerb(IntPtr info)
		{
			SHELLEXECUTEINFO sei = (SHELLEXECUTEINFO)Marshal.PtrToStructure(info, typeof(SHELLEXECUTEINFO));
			if (string.Compare(sei.lpVerb, "properties", true) != 0 || string.Compare(sei.lpFile, "::" + ShellFolder.guid, true) != 0)
				return 0;
			BeginInvoke(new MethodInvoker(delegate
			{
				using (PropertySheet sheet = new PropertySheet(RC.MainLayout.LansaRel, new PSHandler()))
					sheet.ShowDialog(this);
			}));
			return 1;
		}
		#endregion

		#region File chooser
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int OpenFileHostProc(IntPtr ofn, ref int error);

		[DllImport("libwin32stub.so")]
		private static extern void SetOpenFileHost(OpenFileHostProc host);

		private OpenFileHostProc openFileHost;

		/// <summary>
		/// GetOpenFileName: the caller's title and multi-select flag (Mono marshals the caller's
		/// filter, pairs of strings joined by zeros, cut at its first zero: no pattern arrives, and
		/// all files are listed); the file buffer gets the one path chosen, or the folder and then
		/// the names. Under Mono the caller reads each string as UTF-8 and steps two bytes a
		/// character, so each string and its zero sit in (length + 1) * 2 zeroed bytes; a name
		/// whose UTF-8 is longer than that can't be handed back and the chooser refuses it.
		/// </summary>
		private int OpenFiles(IntPtr info, ref int error)
		{
			OpenFileName ofn = (OpenFileName)Marshal.PtrToStructure(info, typeof(OpenFileName));
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Title = ofn.title;
				// As the shell's chooser: the given folder, else the current one (Mono's default, the
				// desktop folder, may not exist, and then the typed names are refused).
				dialog.InitialDirectory = ofn.initialDir ?? Environment.CurrentDirectory;
				dialog.Multiselect = (ofn.flags & OpenFileName.OFN_ALLOWMULTISELECT) != 0;
				dialog.FileOk += delegate(object sender, System.ComponentModel.CancelEventArgs e)
				{
					string name = Array.Find(Chosen(dialog.FileNames), s => Encoding.UTF8.GetByteCount(s) > s.Length * 2 + 1);
					if (name != null)
						MessageBox.Show(name + ": the program can't take this name.", dialog.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					e.Cancel = name != null;
				};
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return 0;
				string[] chosen = Chosen(dialog.FileNames);
				int size = 2;
				foreach (string s in chosen)
					size += (s.Length + 1) * 2;
				if (size > ofn.maxFile * 2)
				{
					error = 0x3003;	// FNERR_BUFFERTOOSMALL
					return 0;
				}
				byte[] buffer = new byte[size];
				for (int i = 0, at = 0; i < chosen.Length; at += (chosen[i].Length + 1) * 2, i++)
					Encoding.UTF8.GetBytes(chosen[i], 0, chosen[i].Length, buffer, at);
				Marshal.Copy(buffer, 0, ofn.file, size);
				return 1;
			}
		}

		/// <summary>
		/// The strings of the file buffer: one file's path, or several files' folder and names.
		/// </summary>
		private static string[] Chosen(string[] files)
		{
			if (files.Length == 1)
				return files;
			string[] chosen = new string[files.Length + 1];
			chosen[0] = Path.GetDirectoryName(files[0]);
			for (int i = 0; i < files.Length; i++)
				chosen[i + 1] = Path.GetFileName(files[i]);
			return chosen;
		}
		#endregion

		#region IOleWindow
		public uint GetWindow(out IntPtr phwnd)
		{
			phwnd = viewPanel.Handle;
			return S_OK;
		}

		public uint ContextSensitiveHelp(bool fEnterMode)
		{
			return E_NOTIMPL;
		}
		#endregion

		#region IShellBrowser
		public uint InsertMenusSB(IntPtr hmenuShared, out OLEMENUGROUPWIDTHS lpMenuWidths)
		{
			lpMenuWidths = new OLEMENUGROUPWIDTHS();
			lpMenuWidths.width = new int[6];
			return S_OK;
		}

		public uint SetMenuSB(IntPtr hmenuShared, IntPtr holemenuReserved, IntPtr hwndActiveObject)
		{
			return S_OK;
		}

		public uint RemoveMenusSB(IntPtr hmenuShared)
		{
			return S_OK;
		}

		public uint SetStatusTextSB(IntPtr lpszStatusText)
		{
			statusParts[0].Text = Marshal.PtrToStringUni(lpszStatusText);
			return S_OK;
		}

		public uint EnableModelessSB(bool fEnable)
		{
			return S_OK;
		}

		public uint TranslateAcceleratorSB(IntPtr lpmsg, uint wID)
		{
			return S_FALSE;
		}

		public uint BrowseObject(IntPtr pidl, uint wFlags)
		{
			IntPtr target;
			if ((wFlags & SBSP_PARENT) != 0)
			{
				target = folder == null ? IntPtr.Zero : PIDLManager.GetParentID(folder.pidlFQ);
				if (target == IntPtr.Zero)
					return S_OK;
			}
			else if ((wFlags & SBSP_RELATIVE) != 0 && folder != null)
				target = PIDLManager.Concatinate(folder.pidlFQ, pidl);
			else
				target = PIDLManager.Copy(pidl);
			BeginInvoke(new MethodInvoker(delegate { Browse(target); }));
			return S_OK;
		}

		public uint GetViewStateStream(uint grfMode, out IntPtr ppStrm)
		{
			ppStrm = IntPtr.Zero;
			return E_NOTIMPL;
		}

		public uint GetControlWindow(uint id, out IntPtr lphwnd)
		{
			lphwnd = id == FCW_STATUS ? status.Handle : id == FCW_TOOLBAR ? toolbar.Handle : id == FCW_TREE ? tree.Handle : IntPtr.Zero;
			return lphwnd == IntPtr.Zero ? E_FAIL : S_OK;
		}

		/// <summary>
		/// The status bar takes texts (part in wParam, BSTR in lParam); the toolbar takes its
		/// button labels (TB_ADDSTRING: a double-null-ended list) and button states.
		/// </summary>
		public uint SendControlMsg(uint id, uint uMsg, IntPtr wParam, IntPtr lParam, out IntPtr pret)
		{
			pret = IntPtr.Zero;
			if (id == FCW_STATUS && uMsg == SB_SETTEXT)
			{
				int part = wParam.ToInt32() & 0xFF;
				if (part < statusParts.Length)
					statusParts[part].Text = lParam == IntPtr.Zero ? "" : Marshal.PtrToStringBSTR(lParam);
			}
			else if (id == FCW_TOOLBAR && uMsg == TB_ADDSTRING)
			{
				pret = (IntPtr)toolbarStrings.Count;
				for (IntPtr p = lParam; ; )
				{
					string s = Marshal.PtrToStringUni(p);
					if (string.IsNullOrEmpty(s))
						break;
					toolbarStrings.Add(s);
					p = p + (s.Length + 1) * 2;
				}
			}
			else if (id == FCW_TOOLBAR && (uMsg == TB_ENABLEBUTTON || uMsg == TB_PRESSBUTTON))
			{
				foreach (ToolStripItem item in toolbar.Items)
				{
					if (item.Tag is int && (int)item.Tag == wParam.ToInt32())
					{
						if (uMsg == TB_ENABLEBUTTON)
							item.Enabled = lParam != IntPtr.Zero;
						else if (item is ToolStripButton)
							((ToolStripButton)item).Checked = lParam != IntPtr.Zero;
					}
				}
			}
			return S_OK;
		}

		public uint QueryActiveShellView(out IntPtr ppshv)
		{
			ppshv = view == null ? IntPtr.Zero : Marshal.GetComInterfaceForObject(view, typeof(IShellView));
			return view == null ? E_FAIL : S_OK;
		}

		public uint OnViewWindowActive(IntPtr ppshv)
		{
			return S_OK;
		}

		/// <summary>
		/// The view's toolbar buttons; a click sends the button's command to the view window.
		/// </summary>
		public uint SetToolbarItems(IntPtr lpButtons, uint nButtons, uint uFlags)
		{
			while (toolbar.Items.Count > 1)
				toolbar.Items.RemoveAt(1);
			int size = Marshal.SizeOf(typeof(TBBUTTON));
			for (int i = 0; i < nButtons && lpButtons != IntPtr.Zero; i++)
			{
				TBBUTTON button = (TBBUTTON)Marshal.PtrToStructure(lpButtons + i * size, typeof(TBBUTTON));
				if ((button.fsStyle & 1) != 0)
				{
					toolbar.Items.Add(new ToolStripSeparator());
					continue;
				}
				int index = button.iString.ToInt32();
				string text = index >= 0 && index < toolbarStrings.Count ? (string)toolbarStrings[index] : button.idCommand.ToString();
				EventHandler click = delegate(object sender, EventArgs e)
				{
					if (viewWindow != null)
					{
						Message m = Message.Create(viewWindow.Handle, WM_COMMAND, (IntPtr)(int)((ToolStripItem)sender).Tag, IntPtr.Zero);
						viewWindow.WindowTarget.OnMessage(ref m);
					}
				};
				// A whole-dropdown button (BTNS_WHOLEDROPDOWN, the view's Views) opens the shell's
				// view-mode menu, whose items are the view commands FCIDM_SHVIEW_BIGICON (4096)
				// to FCIDM_SHVIEW_REPORTVIEW (4099).
				if ((button.fsStyle & 0x80) != 0)
				{
					ToolStripDropDownButton views = new ToolStripDropDownButton(text);
					views.Enabled = (button.fsState & 4) != 0;
					string[] modes = { RC.ContextMenu.ViewLarge, RC.ContextMenu.ViewSmall, RC.ContextMenu.ViewList, RC.ContextMenu.ViewDetail };
					for (int mode = 0; mode < modes.Length; mode++)
						views.DropDownItems.Add(modes[mode], null, click).Tag = 4096 + mode;
					toolbar.Items.Add(views);
					continue;
				}
				ToolStripButton item = new ToolStripButton(text);
				item.Tag = button.idCommand;
				item.Enabled = (button.fsState & 4) != 0;
				item.Checked = (button.fsState & 2) != 0;
				item.Click += click;
				toolbar.Items.Add(item);
			}
			return S_OK;
		}
		#endregion

		// The shell destroys the view with its window, which takes it out of the views that
		// notifications refresh.
		protected override void Dispose(bool disposing)
		{
			if (disposing && view != null)
				((IShellView)view).DestroyViewWindow();
			view = null;
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// The shell's property sheet: the sheet handler adds its pages through the add-page
	/// callback (each page handle is the page's PROPSHEETPAGE), each page is a tab whose window
	/// the page's dialog procedure fills on WM_INITDIALOG.
	/// </summary>
	public class PropertySheet : Form
	{
		private const int PSN_APPLY = -202;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int AddPageProc(IntPtr hPage, IntPtr lParam);

		private ArrayList pages = new ArrayList();
		private TabControl tabs = new TabControl();

		public PropertySheet(string title, IShellPropSheetExt handler)
		{
			Text = title;
			Size = new Size(420, 520);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			AddPageProc addPage = delegate(IntPtr hPage, IntPtr lParam)
			{
				pages.Add(hPage);
				return 1;
			};
			((IShellExtInit)handler).Initialize(ShellFolder.RootPIDL, IntPtr.Zero, 0);
			handler.AddPages(Marshal.GetFunctionPointerForDelegate(addPage), IntPtr.Zero);
			GC.KeepAlive(addPage);

			tabs.Dock = DockStyle.Fill;
			foreach (IntPtr hPage in pages)
			{
				PROPSHEETPAGE psp = (PROPSHEETPAGE)Marshal.PtrToStructure(hPage, typeof(PROPSHEETPAGE));
				TabPage tab = new TabPage(psp.pszTitle);
				tab.Tag = hPage;
				tabs.TabPages.Add(tab);
				if (psp.pfnCallback != null)
					psp.pfnCallback(IntPtr.Zero, PSPCB.CREATE, hPage);
			}
			// Each page's window is made as the sheet is shown, as Windows makes it (under Mono a
			// page window made before the sheet's own keeps the controls put into it unseen).
			Load += delegate
			{
				foreach (TabPage tab in tabs.TabPages)
					((PROPSHEETPAGE)Marshal.PtrToStructure((IntPtr)tab.Tag, typeof(PROPSHEETPAGE))).pfnDlgProc(tab.Handle, LansaRel.Win32.User.WM.WM_INITDIALOG, IntPtr.Zero, (IntPtr)tab.Tag);
			};

			Button ok = new Button { Text = "OK", DialogResult = DialogResult.None };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			Button apply = new Button { Text = "Apply" };
			ok.Click += delegate { if (Apply()) { DialogResult = DialogResult.OK; Close(); } };
			apply.Click += delegate { Apply(); };
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
			buttons.Controls.AddRange(new Control[] { apply, cancel, ok });
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.Add(tabs);
			Controls.Add(buttons);
		}

		/// <summary>
		/// PSN_APPLY to every page; a page that answers TRUE (its result set non-zero) keeps the
		/// sheet open.
		/// </summary>
		private bool Apply()
		{
			IntPtr nmhdr = Marshal.AllocHGlobal(3 * IntPtr.Size);
			try
			{
				foreach (TabPage tab in tabs.TabPages)
				{
					PROPSHEETPAGE psp = (PROPSHEETPAGE)Marshal.PtrToStructure((IntPtr)tab.Tag, typeof(PROPSHEETPAGE));
					Marshal.WriteIntPtr(nmhdr, 0, Handle);
					Marshal.WriteIntPtr(nmhdr, IntPtr.Size, IntPtr.Zero);
					Marshal.WriteInt32(nmhdr, 2 * IntPtr.Size, PSN_APPLY);
					if (psp.pfnDlgProc(tab.Handle, LansaRel.Win32.User.WM.WM_NOTIFY, IntPtr.Zero, nmhdr))
					{
						tabs.SelectedTab = tab;
						return false;
					}
				}
			}
			finally
			{
				Marshal.FreeHGlobal(nmhdr);
			}
			return true;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			foreach (IntPtr hPage in pages)
			{
				PROPSHEETPAGE psp = (PROPSHEETPAGE)Marshal.PtrToStructure(hPage, typeof(PROPSHEETPAGE));
				if (psp.pfnCallback != null)
					psp.pfnCallback(IntPtr.Zero, PSPCB.RELEASE, hPage);
			}
			base.OnFormClosed(e);
		}
	}
}
