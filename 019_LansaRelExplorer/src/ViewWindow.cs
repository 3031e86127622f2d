using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using LansaRel.Core;
using LansaRel.Rdf;
using LansaRel.Win32.Shell;
using LansaRel.Win32.Winbase;

using API = LansaRel.Explorer.Win32Wrapper.API;

namespace LansaRel.Explorer
{
	/// <summary>
	/// The item list of a folder that ShellView.CreateViewWindow puts into the browser's window:
	/// the view-by bar or the search control on top, the file list, the history list of the
	/// selected document below it and the record view (metadata of the selected document) on the
	/// right. The items' relative id lists are kept in the list items' Tag.
	/// </summary>
	public class ViewWindow : Form
	{
		private const uint SB_SETTEXT = 1035;
		private const uint TB_ENABLEBUTTON = 1025;
		private const uint TB_PRESSBUTTON = 1027;
		private const uint FCW_STATUS = 1;
		private const uint FCW_TOOLBAR = 2;
		private const uint SBSP_SAMEBROWSER = 0x0001;
		private const uint SBSP_RELATIVE = 0x1000;
		private const uint S_OK = 0;
		private const uint S_FALSE = 1;

		/// <summary>
		/// The file list, with the item helpers IShellView.GetItemObject asks for.
		/// </summary>
		public class FileListView : ListView
		{
			public int ItemsCount
			{
				get { return Items.Count; }
			}

			public int SelectedItemsCount
			{
				get { return SelectedIndices.Count; }
			}

			public int FocusedItemIndex
			{
				// Gives -1 when no item has the focus.
				get { return FocusedItem == null ? -1 : FocusedItem.Index; }
			}

			/// <summary>
			/// The next item after start (-1 for the first) that has the state; only
			/// LVIS_SELECTED (2) and LVIS_FOCUSED (1) are kept by a managed list.
			/// </summary>
			public int GetNextItem(int start, int state)
			{
				for (int i = start + 1; i < Items.Count; i++)
				{
					if ((state & 2) != 0 && Items[i].Selected || (state & 1) != 0 && Items[i].Focused)
						return i;
				}
				return -1;
			}
		}

		internal ShellFolder sfFolder;
		public FileListView FilelistView;
		private ListView subListView;
		private ListView recordView;
		private Splitter subSplitter;
		private Splitter recordSplitter;
		private ViewbyControl viewbyBar;
		private SearchControl searchControl;
		private PublishControl publishControl;
		private ImageList smallImages = new ImageList();
		private ImageList largeImages = new ImageList();
		private Hashtable imageIndexes = new Hashtable();
		private bool searchDone = false;
		private bool clearing, fillAgain;
		/// <summary>
		/// The list's look for each FOLDERSETTINGS.ViewMode, FVM_ICON (1) to FVM_DETAILS (4); the
		/// view commands ViewLarge to ViewDetail (FCIDM_SHVIEW_BIGICON...) follow the same order.
		/// </summary>
		private static readonly View[] viewModes = { View.Details, View.LargeIcon, View.SmallIcon, View.List, View.Details };

		public ViewWindow(ShellFolder folder, Control browser)
		{
			sfFolder = folder;

			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			TopLevel = false;
			Font = new Font("Tahoma", 8);
			smallImages.ColorDepth = largeImages.ColorDepth = ColorDepth.Depth32Bit;
			smallImages.ImageSize = new Size(16, 16);
			largeImages.ImageSize = new Size(32, 32);

			FilelistView = new FileListView();
			FilelistView.Dock = DockStyle.Fill;
			// ViewMode indexes viewModes. Mode 0, and any mode of 5 or more, gives Details.
			FilelistView.View = svView != null && svView.foldersetting.ViewMode < viewModes.Length ? viewModes[svView.foldersetting.ViewMode] : View.Details;
			FilelistView.FullRowSelect = true;
			FilelistView.HideSelection = false;
			FilelistView.LabelEdit = true;
			FilelistView.MultiSelect = svView == null || svView.iFSCommDlgBrowser == null || svView.iFSCommDlgBrowser.IncludeListViewStyle(0) == 0;
			FilelistView.SmallImageList = smallImages;
			FilelistView.LargeImageList = largeImages;
			FilelistView.DoubleClick += new EventHandler(OnItemActivate);
			FilelistView.KeyDown += new KeyEventHandler(OnListKeyDown);
			FilelistView.MouseUp += new MouseEventHandler(OnListMouseUp);
			FilelistView.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);
			FilelistView.AfterLabelEdit += new LabelEditEventHandler(OnAfterLabelEdit);
			FilelistView.ColumnClick += new ColumnClickEventHandler(OnColumnClick);

			subListView = new ListView();
			subListView.Dock = DockStyle.Bottom;
			subListView.Height = 120;
			subListView.View = View.Details;
			subListView.FullRowSelect = true;
			subListView.Columns.Add(RC.PropertiesDialog.VersionsVersion, 200, HorizontalAlignment.Left);
			subListView.Columns.Add(RC.PropertiesDialog.VersionsComment, 300, HorizontalAlignment.Left);
			subSplitter = new Splitter();
			subSplitter.Dock = DockStyle.Bottom;

			recordView = new ListView();
			recordView.Dock = DockStyle.Right;
			recordView.Width = 220;
			recordView.View = View.Details;
			recordView.FullRowSelect = true;
			recordView.Columns.Add(RC.PropertiesDialog.PropertyName, 100, HorizontalAlignment.Left);
			recordView.Columns.Add(RC.PropertiesDialog.PropertyValue, 120, HorizontalAlignment.Left);
			recordSplitter = new Splitter();
			recordSplitter.Dock = DockStyle.Right;

			// Docking is laid out from the last-added control back to the first. The history list
			// therefore takes the full bottom width, the record view the right side above it, and
			// the file list, added first, fills what is left.
			Controls.Add(FilelistView);
			Controls.Add(recordSplitter);
			Controls.Add(recordView);
			Controls.Add(subSplitter);
			Controls.Add(subListView);

			FolderInfo fInfo = this.fInfo;
			if (fInfo != null && fInfo.RootFlag == FolderFlag.Search)
			{
				searchControl = new SearchControl(this);
				searchControl.Dock = DockStyle.Top;
				// This is added after the panes, so it docks first and spans the full width above
				// them. The same holds for the view-by bar.
				Controls.Add(searchControl);
			}
			else if (fInfo != null && fInfo.Flag == FolderFlag.PublisherFolder)
			{
				publishControl = new PublishControl(fInfo);
				publishControl.Dock = DockStyle.Fill;
				Controls.Add(publishControl);
				FilelistView.Visible = false;
			}
			else if (fInfo != null && fInfo.IsViewByBarAble)
			{
				viewbyBar = new ViewbyControl(sfFolder, fInfo);
				viewbyBar.Dock = DockStyle.Top;
				Controls.Add(viewbyBar);
			}

			// The browser's window, when it is a control of this process (null for the shell's),
			// takes the form before the form's window is made: under Mono a form given a parent
			// later gets all its windows made anew, which loses the keyboard focus and leaves the
			// children's first windows inside the new ones.
			Parent = browser;
			CreateHandle();
		}

		#region Properties
		internal FolderInfo fInfo
		{
			// Without a view, the info is looked up again by the folder's full pidl on every read.
			get { return svView != null ? svView.fInfo : FoldersInfo.GetFolderInfo(sfFolder.pidlFQ); }
		}

		public ShellView svView
		{
			get { return sfFolder.ShlView; }
		}

		internal Win32Wrapper.IFSCommDlgBrowser iFSCommDlgBrowser
		{
			get { return svView == null ? null : svView.iFSCommDlgBrowser; }
		}

		public Size WindowSize
		{
			set { Size = value; }
		}

		private FolderViewSettings Settings
		{
			get
			{
				FolderInfo fInfo = this.fInfo;
				if (fInfo == null)
					return null;
				// The settings are made once and kept on the folder info, so every later read sees
				// the same object.
				if (fInfo.Settings == null)
					fInfo.Settings = new FolderViewSettings(fInfo);
				return fInfo.Settings;
			}
		}

		public bool ShowFiles
		{
			get
			{
				FolderViewSettings settings = Settings;
				// With no settings, files are shown and ghost folders are hidden.
				return settings == null || settings.ShowFiles;
			}
		}

		public bool ShowGhostFolders
		{
			get
			{
				FolderViewSettings settings = Settings;
				return settings != null && settings.ShowGhostFolders;
			}
		}

		public bool HasViewbyBar
		{
			get { return viewbyBar != null && viewbyBar.Visible; }
		}

		public bool SearchDone
		{
			get { return searchDone; }
		}

		public ListView ActiveListView
		{
			// The history list counts as active only while it has the focus.
			get { return subListView.Focused ? subListView : (ListView)FilelistView; }
		}
		#endregion

		#region Filling
		/// <summary>
		/// Lists the folder's items again, through the folder's own enumerator.
		/// </summary>
		public void FillList()
		{
			// Under Mono, clearing the list while a name is edited ends the edit and runs the posted
			// messages, this refresh among them: it runs once the clear is done.
			if (clearing)
			{
				// ClearItems sees this flag and posts one refill after the clear.
				fillAgain = true;
				return;
			}
			if (searchControl != null && !searchDone)
			{
				SetSearchListViewText(eSearchListViewText.EnterCriteria);
				return;
			}
			if (publishControl != null)
			{
				publishControl.Fill();
				UpdateStatusBar();
				return;
			}

			// Folders are always listed. Files are listed only when ShowFiles is set.
			uint flags = (uint)SHCONTF.FOLDERS;
			if (ShowFiles)
				flags |= (uint)SHCONTF.NONFOLDERS;

			ArrayList pidls = new ArrayList();
			IEnumIDList enumIDList;
			if (sfFolder.EnumObjects(Handle, flags, out enumIDList) == S_OK && enumIDList != null)
			{
				IntPtr[] pidl = new IntPtr[1];
				int fetched;
				while (enumIDList.Next(1, pidl, out fetched) == S_OK && fetched == 1)
					pidls.Add(PIDLManager.Copy(pidl[0]));
			}
			SetItems(pidls);
		}

		private void SetItems(ArrayList pidls)
		{
			FilelistView.BeginUpdate();
			// The old items are cleared first, because SetColumns rebuilds the columns that
			// CreateItem fills.
			ClearItems();
			SetColumns();
			foreach (IntPtr pidl in pidls)
				FilelistView.Items.Add(CreateItem(pidl));
			FilelistView.EndUpdate();
			UpdateStatusBar();
		}

		private void ClearItems()
		{
			ArrayList pidls = new ArrayList();
			// The tags are gathered before Clear because the items are gone afterwards. The pidls
			// are freed only after Clear, so no listed item holds a freed pidl while the clear
			// runs.
			foreach (ListViewItem item in FilelistView.Items)
				pidls.Add(item.Tag);
			clearing = true;
			FilelistView.Items.Clear();
			clearing = false;
			foreach (IntPtr pidl in pidls)
				PIDLManager.Delete(pidl);
			if (fillAgain)
			{
				fillAgain = false;
				// The refill is posted, not called, so it runs after this clear and its caller
				// have finished.
				BeginInvoke(new MethodInvoker(FillList));
			}
		}

		private void SetColumns()
		{
			FilelistView.Columns.Clear();
			FolderViewSettings settings = Settings;
			if (settings == null || settings.Columns == null || settings.Columns.Count == 0)
			{
				FilelistView.Columns.Add(RC.Labels.Name, 250, HorizontalAlignment.Left);
				// The Size header gets no Tag, and CreateItem reads an untagged column as the size
				// column.
				FilelistView.Columns.Add(RC.PublishWizard.Size, 80, HorizontalAlignment.Right);
				return;
			}
			foreach (FolderViewSettings.Column column in settings.Columns)
			{
				if (column.Visible)
				{
					ColumnHeader header = FilelistView.Columns.Add(column.Name, column.Width, HorizontalAlignment.Left);
					// The Tag links the header to its settings column, for CreateItem and
					// SaveViewState.
					header.Tag = column;
				}
			}
		}

		private ListViewItem CreateItem(IntPtr pidl)
		{
			PIDLDATA data = PIDLManager.GetPIDLData(pidl);
			ListViewItem item = new ListViewItem(data.Name.TrimEnd('\r'));
			item.Tag = pidl;
			item.ImageIndex = GetImageIndex(data);

			// Column 0 is the item's own text, so subitems start at 1. Folders get empty cells,
			// and a failed property read leaves its cell empty.
			for (int i = 1; i < FilelistView.Columns.Count; i++)
			{
				string text = "";
				if (!data.IsFolder)
				{
					if (FilelistView.Columns[i].Tag == null)
						text = Utility.String.ToSizeBytesFormat(data.DocSize);
					else
					{
						FolderViewSettings.Column column = (FolderViewSettings.Column)FilelistView.Columns[i].Tag;
						try
						{
							text = EPeers.GetPeer(data.PeerIdx).Peer.Documents.Get(data.DocId).GetPropertyValue(column.SchemaID, column.PropID);
						}
						catch
						{
						}
					}
				}
				item.SubItems.Add(text == null ? "" : text);
			}
			return item;
		}

		/// <summary>
		/// Icons come from the shell by the item's extension (folders by the folder kind's
		/// extension); an item without one shows no icon.
		/// </summary>
		private int GetImageIndex(PIDLDATA data)
		{
			// A folder kind beyond the FolderExt table gets no extension.
			string ext = data.IsFolder ?
				(data.FolderFlag < Global.FolderExt.Length ? Global.FolderExt[data.FolderFlag] : "") :
				System.IO.Path.GetExtension(data.Name);
			if (ext == null)
				return -1;
			if (imageIndexes.Contains(ext))
				return (int)imageIndexes[ext];

			int index = -1;
			try
			{
				SHFILEINFO small = new SHFILEINFO();
				SHFILEINFO large = new SHFILEINFO();
				LansaRel.Win32.Shell.API.SHGetFileInfo(ext, LansaRel.Win32.Shell.API.FILE_ATTRIBUTE_NORMAL, ref small, Marshal.SizeOf(small), LansaRel.Win32.Shell.API.SHGFI_ICON | LansaRel.Win32.Shell.API.SHGFI_USEFILEATTRIBUTES | LansaRel.Win32.Shell.API.SHGFI_SMALLICON);
				LansaRel.Win32.Shell.API.SHGetFileInfo(ext, LansaRel.Win32.Shell.API.FILE_ATTRIBUTE_NORMAL, ref large, Marshal.SizeOf(large), LansaRel.Win32.Shell.API.SHGFI_ICON | LansaRel.Win32.Shell.API.SHGFI_USEFILEATTRIBUTES);
				// Only the two icons together are added, so that both image lists keep the same
				// index for every extension.
				if (small.hIcon != IntPtr.Zero && large.hIcon != IntPtr.Zero)
				{
					smallImages.Images.Add(Icon.FromHandle(small.hIcon));
					largeImages.Images.Add(Icon.FromHandle(large.hIcon));
					index = smallImages.Images.Count - 1;
				}
			}
			catch
			{
			}
			// Failures are cached as -1 too, so the shell is asked at most once per extension.
			imageIndexes[ext] = index;
			return index;
		}

		/// <summary>
		/// Shows the document change of a notification: the list is read again.
		/// </summary>
		public void UpdateViewItems(SHCNE updateType, PIDLDATA data, Document doc, IntPtr pidlFolder)
		{
			// Notifications may come on another thread, so the list is refilled on the window's
			// thread. The arguments are not used: the whole list is read again.
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(FillList));
			else
				FillList();
		}

		public IntPtr CreatePidlFromIndex(bool copy, int index)
		{
			IntPtr pidl = (IntPtr)FilelistView.Items[index].Tag;
			// Without copy, the returned pidl is the item's own and lives only until the next
			// clear. With copy, the caller owns the result.
			return copy ? PIDLManager.Copy(pidl) : pidl;
		}

		private IntPtr[] SelectedPidls()
		{
			IntPtr[] pidls = new IntPtr[FilelistView.SelectedItems.Count];
			for (int i = 0; i < pidls.Length; i++)
				pidls[i] = (IntPtr)FilelistView.SelectedItems[i].Tag;
			return pidls;
		}
		#endregion

		#region Search
		/// <summary>
		/// Lists the documents that the search control's criteria find.
		/// </summary>
		public void DoSearch()
		{
			SearchData searchData = searchControl.SearchData;
			RDQL rdql = searchData.RDQL;
			RDF rdf = null;
			// The search folder lists what the criteria find (they hold the location's path) on the
			// searched peer; a space's folder would list only its own level (EDMS#Path IsNull).
			fInfo.PeerIdx = searchData.PeerIdx;
			// GetFolder fills rdf by ref. When it stays null, the result is empty and "no item
			// found" is shown.
			FoldersInfo.GetFolder(fInfo, rdql, searchData.Contain, ref rdf);

			ArrayList pidls = new ArrayList();
			if (rdf != null)
			{
				int nameIndex = rdf.GetPredicateIdx("http://www.lansarel.com/schemas/File#Name");
				int sizeIndex = rdf.GetPredicateIdx("http://www.lansarel.com/schemas/File#Size");
				int statusIndex = rdf.GetPredicateIdx("http://www.lansarel.com/schemas/EDMS#Status");
				int versionIndex = rdf.GetPredicateIdx("http://www.lansarel.com/schemas/EDMS#VersionCount");
				foreach (DataRow row in rdf.DataTable.Rows)
				{
					// Column 0 holds the document id. Rows with id 0, or named "~~~", are not
					// listed.
					int did = Convert.ToInt32(row[0]);
					string name = row[nameIndex].ToString();
					if (did != 0 && name != "~~~")
						pidls.Add(PIDLManager.CreateItemPidl(name, did, Convert.ToInt64(row[sizeIndex]),
							Convert.ToInt32(row[statusIndex]), Convert.ToInt32(row[versionIndex]), searchData.PeerIdx));
				}
			}

			// Once this is set, FillList enumerates the folder instead of showing the criteria
			// prompt.
			searchDone = true;
			SetItems(pidls);
			SetSearchListViewText(pidls.Count == 0 ? eSearchListViewText.NoItemFound : eSearchListViewText.None);
		}

		internal void SetSearchListViewText(eSearchListViewText text)
		{
			string message = null;
			switch (text)
			{
				case eSearchListViewText.EnterCriteria:
					message = RC.Messages.SearchCriteria;
					break;
				case eSearchListViewText.NoItemFound:
					message = RC.Messages.NoSearchResult;
					break;
				case eSearchListViewText.Searching:
					message = RC.Messages.Searching;
					break;
			}
			if (message != null)
			{
				FilelistView.BeginUpdate();
				ClearItems();
				// The columns are rebuilt only when none exist, so the prompt keeps the current
				// headers.
				if (FilelistView.Columns.Count == 0)
					SetColumns();
				ListViewItem item = FilelistView.Items.Add(message);
				// A zero Tag marks a message row. Activation, the context menu, the record panes
				// and the folders-first sort all skip it.
				item.Tag = IntPtr.Zero;
				item.ForeColor = SystemColors.GrayText;
				FilelistView.EndUpdate();
			}
			// A shown message clears status part 0. With no message (None), null leaves the status
			// text as it is.
			SetStatusText(0, message == null ? null : "");
		}

		public void CloseSearchControl()
		{
			if (searchControl != null)
				searchControl.Visible = false;
		}
		#endregion

		#region Panes
		public void CloseSubListView()
		{
			subListView.Visible = subSplitter.Visible = false;
		}

		public void CloseRecordView()
		{
			recordView.Visible = recordSplitter.Visible = false;
		}

		public void CloseViewbyBar()
		{
			if (viewbyBar != null)
				viewbyBar.Visible = false;
		}

		/// <summary>
		/// Nothing is edited in the record view, so there is no record to keep open.
		/// </summary>
		public bool CloseRecord(bool ask)
		{
			return true;
		}

		public void UpdateViewbyBar()
		{
			if (viewbyBar != null && fInfo != null)
				viewbyBar.UpdateViewby(fInfo);
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateStatusBar();
			// A common dialog hosting the view is told that the selection changed (CDBOSC_SELCHANGE).
			if (iFSCommDlgBrowser != null)
			{
				// GetComInterfaceForObject adds a reference, which Release drops after the call.
				IntPtr view = Marshal.GetComInterfaceForObject(svView, typeof(IShellView));
				((ICommDlgBrowser)iFSCommDlgBrowser).OnStateChange(ref view, 2);
				Marshal.Release(view);
			}

			// Details are shown only for exactly one selected real item.
			PIDLDATA data = FilelistView.SelectedItems.Count == 1 && (IntPtr)FilelistView.SelectedItems[0].Tag != IntPtr.Zero ?
				PIDLManager.GetPIDLData((IntPtr)FilelistView.SelectedItems[0].Tag) : null;
			Document doc = null;
			try
			{
				// The document is fetched only when a pane that shows it is visible. Any failure
				// leaves the panes empty.
				if (data != null && !data.IsFolder && (recordView.Visible || subListView.Visible))
					doc = EPeers.GetPeer(data.PeerIdx).Peer.Documents.Get(data.DocId);
			}
			catch
			{
			}

			if (recordView.Visible)
			{
				recordView.BeginUpdate();
				recordView.Items.Clear();
				if (doc != null)
				{
					foreach (ESchema eSchema in EPeers.GetPeer(data.PeerIdx).Schemas)
					{
						foreach (LansaRel.Core.Schema.PropSpec spec in eSchema.Properties)
						{
							string value = null;
							try
							{
								value = doc.GetPropertyValue(eSchema.ID, spec.ID);
							}
							catch
							{
							}
							// Empty values, and values that failed to read, are not listed.
							if (value != null && value.Length != 0)
								recordView.Items.Add(new ListViewItem(new string[] { spec.Label, value }));
						}
					}
				}
				recordView.EndUpdate();
			}

			if (subListView.Visible)
			{
				subListView.BeginUpdate();
				subListView.Items.Clear();
				if (doc != null)
				{
					Enumerator versions = doc.EnumVersions(eVersions.All);
					while (versions.MoveNext())
					{
						LansaRel.Core.Version version = (LansaRel.Core.Version)versions.Current;
						subListView.Items.Add(new ListViewItem(new string[] { LansaRel.Core.Version.Trim(version.DocumentVersion), version.Comment }));
					}
				}
				subListView.EndUpdate();
			}
		}
		#endregion

		#region Browser parts
		private void SetStatusText(int part, string text)
		{
			// A null text leaves the status bar unchanged.
			if (svView == null || svView.shellBrowser == IntPtr.Zero || text == null)
				return;
			IntPtr lpText = Marshal.StringToBSTR(text);
			try
			{
				IntPtr result;
				API.SendControlMsg(svView.shellBrowser, FCW_STATUS, SB_SETTEXT, (IntPtr)part, lpText, out result);
			}
			catch
			{
			}
			// Failures of the send are caught, so the BSTR is always freed.
			Marshal.FreeBSTR(lpText);
		}

		public void UpdateStatusBar()
		{
			int selected = FilelistView.SelectedItems.Count;
			// Example: with 3 items selected this shows "3 " + StatusBar_SelectedObjects.
			// Otherwise it shows the total count, taken from the publish control when there is
			// one.
			SetStatusText(0, selected > 0 ?
				selected + " " + RC.Labels.StatusBar_SelectedObjects :
				(publishControl != null ? publishControl.Items.Count : FilelistView.Items.Count) + " " + RC.Labels.StatusBar_Objects);
		}

		private void SetToolbarButton(int command, bool enabled, bool pressed)
		{
			IntPtr result;
			try
			{
				if (iFSCommDlgBrowser != null)
				{
					((IShellBrowser)iFSCommDlgBrowser).SendControlMsg(FCW_TOOLBAR, TB_ENABLEBUTTON, (IntPtr)command, (IntPtr)(enabled ? 1 : 0), out result);
					((IShellBrowser)iFSCommDlgBrowser).SendControlMsg(FCW_TOOLBAR, TB_PRESSBUTTON, (IntPtr)command, (IntPtr)(enabled && pressed ? 1 : 0), out result);
				}
				else if (svView != null && svView.shellBrowser != IntPtr.Zero)
				{
					API.SendControlMsg(svView.shellBrowser, FCW_TOOLBAR, TB_ENABLEBUTTON, (IntPtr)command, (IntPtr)(enabled ? 1 : 0), out result);
					API.SendControlMsg(svView.shellBrowser, FCW_TOOLBAR, TB_PRESSBUTTON, (IntPtr)command, (IntPtr)(enabled && pressed ? 1 : 0), out result);
				}
			}
			catch
			{
			}
		}

		public void UpdateShowGhostFoldersButton()
		{
			FolderInfo fInfo = this.fInfo;
			if (fInfo != null)
				SetToolbarButton(MenuItemID.ShowGhostFolders, fInfo.IsGhostAble,
					fInfo.GhostFolderState == -1 ? ShowGhostFolders : fInfo.GhostFolderState == 1);
		}

		public void UpdateShowFilesButton()
		{
			FolderInfo fInfo = this.fInfo;
			if (fInfo != null)
				SetToolbarButton(MenuItemID.ShowFiles, fInfo.IsShowHideAble, ShowFiles);
		}

		public void SaveViewState()
		{
			FolderViewSettings settings = Settings;
			if (settings == null || settings.Columns == null)
				return;
			foreach (ColumnHeader header in FilelistView.Columns)
			{
				if (header.Tag == null)
					continue;
				FolderViewSettings.Column column = (FolderViewSettings.Column)header.Tag;
				int index = settings.Columns.IndexOf(column);
				if (index != -1)
				{
					column.Width = header.Width;
					// The updated width is stored back at the column's place in the settings list
					// before saving. Untagged headers, such as the default Size column, are not
					// saved.
					settings.Columns[index] = column;
				}
			}
			settings.SaveColumnView();
		}

		public uint TranslateAccelerator(ref MSG lpmsg)
		{
			if (searchControl != null && searchControl.ContainsFocus)
				return searchControl.TranslateAccelerator(ref lpmsg);
			if (viewbyBar != null && viewbyBar.ContainsFocus)
				return viewbyBar.TranslateAccelerator(ref lpmsg);
			// S_FALSE tells the browser the key was not used here.
			return S_FALSE;
		}
		#endregion

		#region Commands
		/// <summary>
		/// Fills a menu of the browser's menu bar (hMenu) with the folder's (or the selected
		/// items') commands of that kind (flags); a browser without native menus gives none.
		/// </summary>
		public void DoContextMenu(bool onItems, int index, IntPtr hMenu, uint flags)
		{
			if (hMenu == IntPtr.Zero)
				return;
			ContextMenu menu = CreateContextMenu(onItems, index);
			// The commands take ids 1 to 0x7FFF, which fit the low word that WndProc reads from
			// WM_COMMAND.
			menu.QueryContextMenu(hMenu, 0, 1, 0x7FFF, iFSCommDlgBrowser != null ? flags | 0x20000000 : flags);
		}

		/// <summary>
		/// The context menu of the selected items (or of the folder) as a Windows Forms menu at
		/// the mouse.
		/// </summary>
		private void ShowContextMenu(bool onItems, int index)
		{
			ContextMenu menu = CreateContextMenu(onItems, index);
			System.Windows.Forms.ContextMenu popup = new System.Windows.Forms.ContextMenu();
			menu.QueryContextMenu(popup, 0, 0, 0x7FFF, iFSCommDlgBrowser != null ? 0x30000000u : 0x10000000u);
			// The "rename" verb is the view's, as on Windows: it starts the label edit, as F2 does.
			foreach (System.Windows.Forms.MenuItem item in popup.MenuItems)
				if (item is MenuItemEx && ((MenuItemEx)item).ID == MenuItemID.Rename)
					item.Click += delegate { OnListKeyDown(FilelistView, new KeyEventArgs(Keys.F2)); };
			popup.Show(FilelistView, FilelistView.PointToClient(Cursor.Position));
		}

		private ContextMenu CreateContextMenu(bool onItems, int index)
		{
			IntPtr[] pidls = onItems ? SelectedPidls() : null;
			// A right-click on an item while nothing is selected uses that item's pidl, uncopied.
			// With no pidls at all, the menu is the folder's.
			if (onItems && index >= 0 && pidls.Length == 0)
				pidls = new IntPtr[] { CreatePidlFromIndex(false, index) };
			if (pidls != null && pidls.Length == 0)
				pidls = null;

			ContextMenu menu = new ContextMenu(sfFolder, pidls, pidls == null ? 0 : pidls.Length);
			menu.ViewColumns = Settings == null ? null : Settings.Columns;
			return menu;
		}

		private void InvokeCommand(IntPtr[] pidls, int command)
		{
			ContextMenu menu = new ContextMenu(sfFolder, pidls, pidls == null ? 0 : pidls.Length);
			CMINVOKECOMMANDINFO ici = new CMINVOKECOMMANDINFO();
			// cbSize must be the size of the structure.
			ici.cbSize = (uint)Marshal.SizeOf(ici);
			ici.hWnd = Handle;
			ici.verb = command;
			menu.InvokeCommand(ref ici);
		}

		private void OnItemActivate(object sender, EventArgs e)
		{
			// Only the first selected item decides whether this is a folder, and message rows do
			// nothing.
			if (FilelistView.SelectedItems.Count == 0 || (IntPtr)FilelistView.SelectedItems[0].Tag == IntPtr.Zero)
				return;
			IntPtr pidl = (IntPtr)FilelistView.SelectedItems[0].Tag;
			PIDLDATA data = PIDLManager.GetPIDLData(pidl);

			if (data.IsFolder)
			{
				if (iFSCommDlgBrowser != null)
				{
					// A common dialog opens a folder as its default command, as it does a file.
					IntPtr view = Marshal.GetComInterfaceForObject(svView, typeof(IShellView));
					((ICommDlgBrowser)iFSCommDlgBrowser).OnDefaultCommand(ref view);
					Marshal.Release(view);
				}
				else if (svView != null && svView.shellBrowser != IntPtr.Zero)
					API.BrowseObject(svView.shellBrowser, pidl, SBSP_SAMEBROWSER | SBSP_RELATIVE);
			}
			else
			{
				// For files the whole selection is opened, or selected when a common dialog hosts
				// the view.
				InvokeCommand(SelectedPidls(), iFSCommDlgBrowser != null ? MenuItemID.ComDlgSelect : MenuItemID.Open);
			}
		}

		private void OnListKeyDown(object sender, KeyEventArgs e)
		{
			IntPtr[] pidls = SelectedPidls();
			switch (e.KeyCode)
			{
				case Keys.Enter:
					OnItemActivate(sender, e);
					break;
				case Keys.F5:
					ShellFolder.UPDATE_DIR(sfFolder.pidlFQ, fInfo, true);
					break;
				case Keys.F2:
					if (FilelistView.SelectedItems.Count == 1)
						FilelistView.SelectedItems[0].BeginEdit();
					break;
				case Keys.Delete:
					if (pidls.Length > 0)
						InvokeCommand(pidls, e.Shift ? MenuItemID.Shred : MenuItemID.Remove);
					break;
				case Keys.A:
					if (e.Control)
						foreach (ListViewItem item in FilelistView.Items)
							item.Selected = true;
					break;
				case Keys.C:
				case Keys.X:
					if (e.Control && pidls.Length > 0)
						InvokeCommand(pidls, e.KeyCode == Keys.C ? MenuItemID.Copy : MenuItemID.Cut);
					break;
				case Keys.V:
					if (e.Control)
						InvokeCommand(null, MenuItemID.Paste);
					break;
				default:
					// Other keys return without Handled, so the list still processes them.
					return;
			}
			e.Handled = true;
		}

		private void OnListMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;
			ListViewItem item = FilelistView.GetItemAt(e.X, e.Y);
			// A right-click on a message row shows no menu. A right-click on empty space shows the
			// folder's menu.
			if (item != null && (IntPtr)item.Tag == IntPtr.Zero)
				return;
			ShowContextMenu(item != null, item == null ? -1 : item.Index);
		}

		private void OnAfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			// A blank name cancels the edit, and names are trimmed before renaming.
			if (e.Label == null || e.Label.Trim().Length == 0)
			{
				e.CancelEdit = true;
				return;
			}
			ListViewItem item = FilelistView.Items[e.Item];
			IntPtr newPidl = IntPtr.Zero;
			if (sfFolder.SetNameOf(Handle, (IntPtr)item.Tag, e.Label.Trim(), 0, ref newPidl) != S_OK)
			{
				e.CancelEdit = true;
				return;
			}
			// SetNameOf's notification may have listed the folder again here (the old items and
			// their pidls gone, the new name shown).
			if (item.ListView != FilelistView)
			{
				PIDLManager.Delete(newPidl);
				e.CancelEdit = true;
				return;
			}
			// On success, the old pidl is freed and the new one replaces it in the item.
			PIDLManager.Delete((IntPtr)item.Tag);
			item.Tag = newPidl;
		}

		private void OnColumnClick(object sender, ColumnClickEventArgs e)
		{
			FolderViewSettings settings = Settings;
			if (settings != null)
			{
				// Clicking the sorted column again flips the order, and another column starts
				// ascending. Example: column 2 ascending (0) clicked gives 1, and column 3 clicked
				// then gives 0.
				settings.SortOrder = settings.SortColumnIndex == e.Column && settings.SortOrder == 0 ? 1 : 0;
				settings.SortColumnIndex = e.Column;
			}
			SortViewList(FilelistView);
		}

		/// <summary>
		/// Sorts the list by the column chosen in the folder's settings (folders first).
		/// </summary>
		internal void SortViewList(ListView listView)
		{
			FolderViewSettings settings = Settings;
			int column = settings == null ? 0 : settings.SortColumnIndex;
			bool descending = settings != null && settings.SortOrder != 0;
			listView.ListViewItemSorter = new ItemComparer(column, descending);
			listView.Sort();
		}

		private class ItemComparer : IComparer
		{
			private int column;
			private bool descending;

			public ItemComparer(int column, bool descending)
			{
				this.column = column;
				this.descending = descending;
			}

			public int Compare(object x, object y)
			{
				ListViewItem a = (ListViewItem)x, b = (ListViewItem)y;
				// Folders come before files in either direction. Rows without a real pidl are
				// compared by text only.
				if (a.Tag is IntPtr && b.Tag is IntPtr && (IntPtr)a.Tag != IntPtr.Zero && (IntPtr)b.Tag != IntPtr.Zero)
				{
					bool folderA = PIDLManager.GetPIDLData((IntPtr)a.Tag).IsFolder;
					bool folderB = PIDLManager.GetPIDLData((IntPtr)b.Tag).IsFolder;
					if (folderA != folderB)
						return folderA ? -1 : 1;
				}
				// A missing subitem compares as "".
				string textA = column < a.SubItems.Count ? a.SubItems[column].Text : "";
				string textB = column < b.SubItems.Count ? b.SubItems[column].Text : "";
				int cmp = Utility.String.Compare(textA, textB, Global.SortLogical);
				return descending ? -cmp : cmp;
			}
		}
		#endregion

		/// <summary>
		/// WM_COMMAND from the browser's toolbar (its buttons carry the command IDs ShellView
		/// gives them) and from the view-by bar's close button (VIEW_TURNON): the panes are
		/// switched here, the other commands go to the folder's context menu.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// Only WM_COMMAND (0x0111) with a zero lParam is handled here. Commands that carry a
			// control's handle go to the base.
			if (m.Msg == 0x0111 && m.LParam == IntPtr.Zero)
			{
				// The low word is the command id.
				int command = m.WParam.ToInt32() & 0xFFFF;
				switch (command)
				{
					case MenuItemID.ViewbyBar:
						if (viewbyBar != null)
							viewbyBar.Visible = !viewbyBar.Visible;
						break;
					case MenuItemID.ViewLarge:
					case MenuItemID.ViewSmall:
					case MenuItemID.ViewList:
					case MenuItemID.ViewDetail:
						// The browser reads the mode back (GetCurrentInfo) for the next view.
						svView.foldersetting.ViewMode = (uint)(command - MenuItemID.ViewLarge + 1);
						FilelistView.View = viewModes[svView.foldersetting.ViewMode];
						break;
					case MenuItemID.History:
						subListView.Visible = subSplitter.Visible = !subListView.Visible;
						break;
					case MenuItemID.ShowFiles:
						if (Settings != null)
						{
							Settings.ShowFiles = !Settings.ShowFiles;
							Settings.SaveShowFiles();
						}
						// The list is read again so that the new file flag applies.
						FillList();
						UpdateShowFilesButton();
						break;
					case MenuItemID.ShowGhostFolders:
						if (fInfo != null)
						{
							// If ghost folders are showing (setting on and state not 0), the state
							// becomes 0; otherwise it becomes 1.
							fInfo.GhostFolderState = ShowGhostFolders && fInfo.GhostFolderState != 0 ? 0 : 1;
							ShellFolder.UPDATE_DIR(sfFolder.pidlFQ, fInfo, true);
						}
						UpdateShowGhostFoldersButton();
						break;
					default:
						InvokeCommand(null, command);
						break;
				}
				// Every WM_COMMAND with a zero lParam is consumed here and never reaches the base.
				return;
			}
			base.WndProc(ref m);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				ClearItems();
			base.Dispose(disposing);
		}
	}
}
