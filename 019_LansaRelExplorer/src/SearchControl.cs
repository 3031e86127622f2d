/*
 * Provides the one-row search bar shown in a ViewWindow: name and content text boxes, a location
 * combo box, a button that both starts and stops a search, an Advanced link and a close button.
 * The constructor runs InitializeData, which seeds the shared SearchData from the folder left in
 * Global.SearchedPIDL or from a saved search file named in the registry, then fills the location
 * list. DoSearch starts ThreadDoSearch on a worker thread. That thread copies the control values
 * into SearchData on the UI thread and hands off to ViewWindow.DoSearch; calling DoSearch again
 * while Searching is set aborts it. TranslateAccelerator handles keys passed in by the hosting
 * view, and SearchLocationComparer orders the location entries by shell PIDL comparison.
 */
using System;
using System.Threading;
using System.Timers;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using LansaRel.Core;
using LansaRel.Controls;
using LansaRel.Util;
using LansaRel.Rdf;
using LansaRel.Events;
using Win32      = LansaRel.Win32;
using WShell     = LansaRel.Win32.Shell;
using User       = LansaRel.Win32.User;

namespace LansaRel.Explorer
{
	public class SearchControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Folder flag values: they are stored as the Tag of each location item and in
		/// SearchData.MainFolderFlag, and they index Global.FolderExt for the shell icon lookup.
		/// </summary>
		private const int FolderDocumentSpace   = 2;
		private const int FolderLocalPeerSpace  = 3;
		private const int FolderRemotePeerSpace = 5;
		private const int FolderTemplates       = 6;
		private const int FolderShredder        = 8;
		/// <summary>
		/// A folder with this flag adds a CriteriaItem while InitializeData walks up from the
		/// searched folder.
		/// </summary>
		private const int FolderDocType         = 13;

		/// <summary>
		/// SearchData.DateTypeCondition: a date range, the last DurMonth months or the last DurDay
		/// days.
		/// </summary>
		public enum SearchMode
		{
			Between = 0,
			LastMonth = 1,
			LastDay = 2
		}

		private System.Windows.Forms.LinkLabel linkLabelAdvance;
		private System.Windows.Forms.TextBox textBoxName;
		private LansaRel.Controls.TreeComboBox comboBoxLocated;
		private System.Windows.Forms.Label labelNamed;
		private System.Windows.Forms.Label labelContaining;
		private System.Windows.Forms.TextBox textBoxContaining;
		private System.Windows.Forms.Label labelLocated;
		private System.Windows.Forms.Button buttonSearch;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBar toolBarClose;
		private System.Windows.Forms.ImageList imageListClose;
		private System.Windows.Forms.ToolBarButton toolBarButtonClose;
		private SearchData searchData;
		private ViewWindow viewWindow;
		private AdvanceSearchForm advanceSearchForm;

		/// <summary>
		/// Written only through Searching, so the button text stays in step with the search state.
		/// </summary>
		private bool searching;
		private LansaRel.Controls.AutoComplete autoCompleteName;
		private LansaRel.Controls.AutoComplete autoCompleteContaining;
		private System.Windows.Forms.ContextMenu contextMenuClose;
		private System.Windows.Forms.MenuItem menuItemClose;
		private System.Windows.Forms.ToolTip toolTipClose;
		private Thread threadSearch;

		/// <summary>
		/// Public copy of searchData.MainFolderFlag, refreshed in InitializeData and again each
		/// time a search starts.
		/// </summary>
		public int MainFolderFlag;
		internal SearchData SearchData { get { return searchData; } }
		bool Searching 
		{
			get { return searching; }
			// Switches the button label between stop and search-now, which is why
			// buttonSearch_Click can simply call DoSearch in both states.
			set 
			{ 
				searching = value;
				buttonSearch.Text = value ? RC.SearchDialog.StopSearch : RC.SearchDialog.SearchNow;
			}
		}

		/// <summary>
		/// True when the view window's shell view holds a non-null iFSCommDlgBrowser.
		/// </summary>
		internal bool InCommDlg { get { return !(viewWindow.svView.iFSCommDlgBrowser == null); } }
		/// <summary>
		/// Called only from the constructor, after InitializeComponent, because it writes to the
		/// text boxes and fills comboBoxLocated.
		/// </summary>
		private void InitializeData() 
		{
			// initialization step 1
			searchData.Reset();
			searchData.PeerIdx = 0;
			// Global.SearchedPIDL is used once: it is set back to zero below, so a later search
			// bar does not reuse the same folder.
			searchData.Pidl = Global.SearchedPIDL;
			FolderInfo searchInfo = FoldersInfo.GetFolderInfo(RC.MainLayout.Search);
			if (searchInfo != null) searchInfo.PeerIdx = 0;
			searchData.MainFolderFlag = FolderDocumentSpace;

			// initialization step 2
			if (searchData.Pidl != IntPtr.Zero) 
			{
				Global.SearchedPIDL = IntPtr.Zero;
				FolderInfo cFInfo = FoldersInfo.GetFolderInfo(searchData.Pidl);
				searchData.StaticPath = cFInfo.StaticPath;
				// Walks from the searched folder up to Root. Each doc-type folder on the way adds
				// a criterion built from the parent's view-by schema and property and the folder's
				// real name. The first non-folder ancestor sets the peer and main folder flag and
				// ends the walk. For example, two nested doc-type folders under a peer space give
				// two criteria plus that peer's index.
				for (; cFInfo != FoldersInfo.Root; cFInfo = cFInfo.Parent) 
				{
					FolderInfo pFInfo = cFInfo.Parent;
					if (cFInfo.Flag == FolderDocType)
					{
						searchData.CriteriaItems.Add(new CriteriaItem(searchData.PeerIdx, pFInfo.ViewBySchemaIdx, pFInfo.ViewByPropIdx, cFInfo.RealName));
						if (pFInfo.IsViewedByDocType) searchInfo.BirthViewBySchemaIdx = cFInfo.BirthViewBySchemaIdx;
					}
					else if (!FolderFlag.IsFolder(cFInfo.Flag))
					{
						// The peer index is recorded both on the search data and on the Search
						// folder's info.
						searchInfo.PeerIdx = searchData.PeerIdx = cFInfo.PeerIdx;
						searchData.MainFolderFlag = cFInfo.Flag;
						break;
					}
				}
			}
			else 
			{
				// Any registry or file-load failure is swallowed, which leaves the values that
				// Reset produced.
				try
				{
					RegistryKey rKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\TORTEZA\\LansaRel");
					// FSSPath names a saved search file; it is blanked right after it is read, so
					// it takes effect only once.
					object fssPath = rKey.GetValue("FSSPath", "");
					if (fssPath != null && fssPath.ToString() != "") 
					{
						// from menu Edit->Find->DocumentSpace
						rKey.SetValue("FSSPath", "");// update data
						SearchData temp = new SearchData();
						// searchData is replaced only when the file loads; the text boxes are then
						// refreshed from whichever SearchData is current.
						if(temp.LoadFromXMLFile(fssPath.ToString().Trim())) 
						{
							searchData = temp;
							searchData.CriteriaItems = new ArrayList(temp.CriteriaItems);
						}
						textBoxName.Text = searchData.Name;
						textBoxContaining.Text = searchData.Contain;
					}
					rKey.Close();
				}
				catch {}
			}
			MainFolderFlag = searchData.MainFolderFlag;
			// Update FolderViewSettings
			// avoid to remove the cached data by SortViewList
			searchInfo.Settings = new FolderViewSettings(searchInfo);
			FillComboBoxLocation(searchData, comboBoxLocated);
			// Initialize Advanced Search Dialog
			advanceSearchForm = new AdvanceSearchForm();
		}
	
		/// <summary>
		/// Rebuilds the location list from searchData.Peer. With no peer it offers Document Space,
		/// Templates and Shredder (when a default peer exists) and every named, non-default,
		/// non-guest peer. With a default-instance peer it offers Document Space, Templates and
		/// Shredder. With any other peer it offers Templates, Shredder and only the peer whose
		/// display name equals Peer.Name. Each entry is offered only if its folder is available.
		/// </summary>
		internal static void FillComboBoxLocation(SearchData searchData, ComboBox comboBoxLocation)
		{
			const uint flags = 0x4011; // SHGFI_SYSICONINDEX | SHGFI_USEFILEATTRIBUTES | SHGFI_SMALLICON
			// Combined with the use-file-attributes flag, the shell returns the icon for the
			// extension alone, without opening any file.
			const int fileAttributeNormal = 0x80;
			WShell.SHFILEINFO shellFileInfo = new WShell.SHFILEINFO();
			comboBoxLocation.Items.Clear();
			ArrayList items = new ArrayList();
			bool defaultPeer = (searchData.Peer == null || searchData.Peer.IsDefaultInstance);
			// DocumentSpace
			if (defaultPeer) 
				if (Global.IsFolderAvailabel(FolderDocumentSpace)) 
				{
					WShell.API.SHGetFileInfo(Global.FolderExt[FolderDocumentSpace], fileAttributeNormal, ref shellFileInfo, Marshal.SizeOf(shellFileInfo), flags);
					items.Add(new LansaRel.Controls.TreeComboBox.Item(RC.MainLayout.DocumentSpace, 0, shellFileInfo.iIcon, FolderDocumentSpace));
				}
			// Templates, and Shredder
			if (searchData.Peer != null || EPeers.FindPeer(EPeers.DefaultPeerName) != -1)
			{
				if (Global.IsFolderAvailabel(FolderTemplates)) 
				{
					WShell.API.SHGetFileInfo(Global.FolderExt[FolderTemplates], fileAttributeNormal, ref shellFileInfo, Marshal.SizeOf(shellFileInfo), flags);
					items.Add(new LansaRel.Controls.TreeComboBox.Item(RC.MainLayout.Templates, 0, shellFileInfo.iIcon, FolderTemplates));
				}
				if (Global.IsFolderAvailabel(FolderShredder)) 
				{
					WShell.API.SHGetFileInfo(Global.FolderExt[FolderShredder], fileAttributeNormal, ref shellFileInfo, Marshal.SizeOf(shellFileInfo), flags);
					items.Add(new LansaRel.Controls.TreeComboBox.Item(RC.MainLayout.Shredder, 0, shellFileInfo.iIcon, FolderShredder));
				}
			}

			// Peers
			if (searchData.Peer == null || !searchData.Peer.IsDefaultInstance)
				for (int i = 0; i < EPeers.Peers.Count; i++) 
				{
					EPeer ePeer = EPeers.GetPeer(i);
					int folderType = (ePeer.Peer.IsRemote) ? FolderRemotePeerSpace : FolderLocalPeerSpace;
					// The icon lookup runs for every peer, including peers the filter on the next
					// line drops.
					WShell.API.SHGetFileInfo(Global.FolderExt[folderType], fileAttributeNormal, ref shellFileInfo, Marshal.SizeOf(shellFileInfo), flags);
					if (!ePeer.Peer.IsDefaultInstance && ePeer.DisplayName != "" && !ePeer.IsGuest)
						if (searchData.Peer == null || searchData.Peer.Name == ePeer.DisplayName)
							items.Add(new LansaRel.Controls.TreeComboBox.Item(ePeer.DisplayName, 0, shellFileInfo.iIcon, folderType));
				}
			
			// sorting the items by PIDL
			items.Sort(new SearchLocationComparer());
			// move the sorted item to comboBoxLocation
			foreach (LansaRel.Controls.TreeComboBox.Item item in items) comboBoxLocation.Items.Add(item);

			// Update comboBoxLocation's current selected index
			for (int i = 0; i < comboBoxLocation.Items.Count; i++) 
			{
				// Selects the first item whose Tag equals MainFolderFlag. Peer-space items must
				// also match the display name of the peer at PeerIdx, because several peers share
				// one flag.
				LansaRel.Controls.TreeComboBox.Item item = (LansaRel.Controls.TreeComboBox.Item)comboBoxLocation.Items[i];
				if ((int)item.Tag == searchData.MainFolderFlag) 
				{
					if (!FolderFlag.IsPeerSpaceNoDocumentSpace((int)item.Tag) || item.Text == EPeers.GetPeer(searchData.PeerIdx).DisplayName)
					{
						comboBoxLocation.SelectedIndex = i;
						break;
					}
				}
			}
			// With no match, the first entry is selected; that selection also enables buttonSearch
			// through SelectedIndexChanged.
			if (comboBoxLocation.SelectedIndex == -1 && comboBoxLocation.Items.Count > 0) comboBoxLocation.SelectedIndex = 0; // in case it's not found
		}

		/// <summary>
		/// InitializeComponent must run before InitializeData because the controls must exist.
		/// viewWindow is assigned last, so InitializeData must not use it.
		/// </summary>
		public SearchControl(ViewWindow parent)
		{
			this.searchData.CriteriaItems = new ArrayList();
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Item icon indices come from SHGetFileInfo, so the combo box draws them from this
			// image list.
			comboBoxLocated.hImageList = Global.himlSmall;
			// set text
			InitializeData();
			// text, image, and tooltip for Close Button
			contextMenuClose.MenuItems[0].Text = RC.ContextMenu.CloseToolbar;
			toolBarButtonClose.ToolTipText = RC.Labels.Close;
			labelNamed.Text = RC.SearchDialog.Named;
			labelContaining.Text = RC.SearchDialog.Containing;
			labelLocated.Text = RC.SearchDialog.Located;
			linkLabelAdvance.Text = RC.SearchDialog.Advanced;
			buttonSearch.Text = RC.SearchDialog.SearchNow;

			imageListClose.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Explorer.Res.Close.ico")));
			toolBarButtonClose.ImageIndex = 0;

			// Reading Handle forces each text box's window to be created before AutoComplete
			// attaches to it. Typed history is kept under the given registry paths.
			this.autoCompleteName       = new LansaRel.Controls.AutoComplete(textBoxName      .Handle, "Software\\TORTEZA\\LansaRel\\TypedValues\\Search\\Name");
			this.autoCompleteContaining = new LansaRel.Controls.AutoComplete(textBoxContaining.Handle, "Software\\TORTEZA\\LansaRel\\TypedValues\\Search\\Contain");
			viewWindow = parent;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing) 
			{
				if( components != null )
				{
					components.Dispose();
				}
				// A search thread that is still running is aborted when the control is disposed.
				if (threadSearch != null && threadSearch.IsAlive)
					threadSearch.Abort();
			}
			base.Dispose( disposing );
		}
		
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.linkLabelAdvance = new System.Windows.Forms.LinkLabel();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.comboBoxLocated = new LansaRel.Controls.TreeComboBox();
			this.labelNamed = new System.Windows.Forms.Label();
			this.labelContaining = new System.Windows.Forms.Label();
			this.textBoxContaining = new System.Windows.Forms.TextBox();
			this.labelLocated = new System.Windows.Forms.Label();
			this.buttonSearch = new System.Windows.Forms.Button();
			this.toolTipClose = new System.Windows.Forms.ToolTip(this.components);
			this.contextMenuClose = new System.Windows.Forms.ContextMenu();
			this.menuItemClose = new System.Windows.Forms.MenuItem();
			this.toolBarClose = new System.Windows.Forms.ToolBar();
			this.toolBarButtonClose = new System.Windows.Forms.ToolBarButton();
			this.imageListClose = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// linkLabelAdvance
			// 
			this.linkLabelAdvance.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.linkLabelAdvance.Location = new System.Drawing.Point(432, 4);
			this.linkLabelAdvance.Name = "linkLabelAdvance";
			this.linkLabelAdvance.Size = new System.Drawing.Size(55, 16);
			this.linkLabelAdvance.TabIndex = 7;
			this.linkLabelAdvance.TabStop = true;
			this.linkLabelAdvance.Text = "Advanced";
			this.linkLabelAdvance.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.linkLabelAdvance.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelAdvance_LinkClicked);
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new System.Drawing.Point(47, 3);
			this.textBoxName.MaxLength = 254;
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(60, 20);
			this.textBoxName.TabIndex = 1;
			this.textBoxName.Text = "";
			// 
			// comboBoxLocated
			// 
			this.comboBoxLocated.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxLocated.IndentWidth = 16;
			this.comboBoxLocated.Location = new System.Drawing.Point(264, 2);
			this.comboBoxLocated.Name = "comboBoxLocated";
			this.comboBoxLocated.Size = new System.Drawing.Size(86, 22);
			this.comboBoxLocated.TabIndex = 5;
			this.comboBoxLocated.SelectedIndexChanged += new System.EventHandler(this.comboBoxLocated_SelectedIndexChanged);
			// 
			// labelNamed
			// 
			this.labelNamed.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelNamed.Location = new System.Drawing.Point(1, 5);
			this.labelNamed.Name = "labelNamed";
			this.labelNamed.Size = new System.Drawing.Size(44, 16);
			this.labelNamed.TabIndex = 0;
			this.labelNamed.Text = "Look for:";
			this.labelNamed.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// labelContaining
			// 
			this.labelContaining.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelContaining.Location = new System.Drawing.Point(120, 5);
			this.labelContaining.Name = "labelContaining";
			this.labelContaining.Size = new System.Drawing.Size(54, 16);
			this.labelContaining.TabIndex = 2;
			this.labelContaining.Text = "Containing:";
			this.labelContaining.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// textBoxContaining
			// 
			this.textBoxContaining.Location = new System.Drawing.Point(176, 3);
			this.textBoxContaining.Name = "textBoxContaining";
			this.textBoxContaining.Size = new System.Drawing.Size(60, 20);
			this.textBoxContaining.TabIndex = 3;
			this.textBoxContaining.Text = "";
			// 
			// labelLocated
			// 
			this.labelLocated.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelLocated.Location = new System.Drawing.Point(248, 5);
			this.labelLocated.Name = "labelLocated";
			this.labelLocated.Size = new System.Drawing.Size(16, 16);
			this.labelLocated.TabIndex = 4;
			this.labelLocated.Text = "In:";
			this.labelLocated.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// buttonSearch
			// 
			this.buttonSearch.BackColor = System.Drawing.SystemColors.Control;
			this.buttonSearch.Enabled = false;
			this.buttonSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonSearch.Location = new System.Drawing.Point(352, 2);
			this.buttonSearch.Name = "buttonSearch";
			this.buttonSearch.Size = new System.Drawing.Size(72, 21);
			this.buttonSearch.TabIndex = 6;
			this.buttonSearch.Text = "Search Now";
			this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
			// 
			// contextMenuClose
			// 
			this.contextMenuClose.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuItemClose});
			// 
			// menuItemClose
			// 
			this.menuItemClose.Index = 0;
			this.menuItemClose.Text = "close toolbar";
			this.menuItemClose.Click += new System.EventHandler(this.menuItemClose_Click);
			// 
			// toolBarClose
			// 
			this.toolBarClose.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarClose.AutoSize = false;
			this.toolBarClose.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							this.toolBarButtonClose});
			this.toolBarClose.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolBarClose.Divider = false;
			this.toolBarClose.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBarClose.DropDownArrows = true;
			this.toolBarClose.ImageList = this.imageListClose;
			this.toolBarClose.Location = new System.Drawing.Point(495, 2);
			this.toolBarClose.Name = "toolBarClose";
			this.toolBarClose.ShowToolTips = true;
			this.toolBarClose.Size = new System.Drawing.Size(20, 18);
			this.toolBarClose.TabIndex = 8;
			this.toolBarClose.TabStop = true;
			this.toolBarClose.Wrappable = false;
			this.toolBarClose.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarButtonClose_Click);
			// 
			// toolBarButtonClose
			// 
			this.toolBarButtonClose.ToolTipText = "Close";
			// 
			// imageListClose
			// 
			this.imageListClose.ImageSize = new System.Drawing.Size(12, 12);
			this.imageListClose.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// SearchControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ContextMenu = this.contextMenuClose;
			this.Controls.Add(this.labelNamed);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.labelContaining);
			this.Controls.Add(this.textBoxContaining);
			this.Controls.Add(this.labelLocated);
			this.Controls.Add(this.comboBoxLocated);
			this.Controls.Add(this.buttonSearch);
			this.Controls.Add(this.linkLabelAdvance);
			this.Controls.Add(this.toolBarClose);
			this.Name = "SearchControl";
			this.Size = new System.Drawing.Size(520, 25);
			this.SizeChanged += new System.EventHandler(this.SearchControl_SizeChanged);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.SearchControl_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		private void SearchControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Draws a one-pixel border in the active-border colour around the client area.
			e.Graphics.DrawRectangle(SystemPens.FromSystemColor(SystemColors.ActiveBorder), ClientRectangle);
		}

		#region Search
		public void DoSearch() 
		{
			// The designer leaves the button disabled until the location combo box first gets a
			// selection, so before that this call does nothing.
			if (buttonSearch.Enabled) // the combo box is filled
				try
				{
					// Since ThreadDoSearch method uses ViewWindow ComboBox and ListView Object,
					// it'd better wait until the load thread is finished
					lock (viewWindow.FilelistView)
					{
						// Acts as a toggle. While a search runs, the worker is aborted and joined
						// on this thread with a wait cursor shown; otherwise a new worker is
						// started. The lock on FilelistView serializes this with other code that
						// holds that lock.
						if (Searching) 
						{
							Cursor = Cursors.WaitCursor;
							if (threadSearch.IsAlive)
							{
								threadSearch.Abort();
								threadSearch.Join(); // wait until the thread terminated
							}
							Cursor = Cursors.Default;
						}
						else 
						{
							threadSearch = new Thread(new ThreadStart(ThreadDoSearch));
							threadSearch.Start();
						}
					}
				} 
				catch {} // maybe the viewWindow isn't created yet
		}

		/// <summary>
		/// Runs on the worker thread. It refuses to start if peer 0 has no Peer, then shows
		/// "searching" in the list view, sets Searching and copies the inputs into searchData. It
		/// records both strings in the auto-complete history and finally runs ViewWindow.DoSearch
		/// on the UI thread. Searching is cleared in finally, including after an abort.
		/// </summary>
		public void ThreadDoSearch() 
		{
			try 
			{
				// Always check the unmounted peers - folders
				if (EPeers.GetPeer(0).Peer == null)
				{
					MessageBox.Show(RC.Messages.FolderNoAccessible, RC.MainLayout.LansaRel,
						MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
				if (viewWindow.InvokeRequired) 
				{
					DelegateSetSearchListViewText invokedMethod = new DelegateSetSearchListViewText(viewWindow.SetSearchListViewText);
					Invoke(invokedMethod, new object[] {eSearchListViewText.Searching});
				}
				else viewWindow.SetSearchListViewText(eSearchListViewText.Searching);
				
				Searching = true;
				// UpdateSearchData reads the controls, so it is marshalled to the control's
				// thread.
				if (InvokeRequired) Invoke(new MethodInvoker(UpdateSearchData));
				else UpdateSearchData();
				// remember the value
				MainFolderFlag = searchData.MainFolderFlag;

                // Add it into Auto Complete History
                this.autoCompleteName.AddString(searchData.Name);
				this.autoCompleteContaining.AddString(searchData.Contain);
				
				// thread_safe
				if (viewWindow.InvokeRequired) Invoke(new DelegateDoSearch(viewWindow.DoSearch));
				else viewWindow.DoSearch();
			} 
			catch (Exception exp)
			{
				// ignore the thread abort error
				if (!(exp is ThreadAbortException) && exp.Message != "Thread was being aborted.")
					ExceptionWrapper.Show(exp, null, null);
				// Clears the list view's search status after an abort or error so it does not keep
				// showing that a search is running.
				viewWindow.SetSearchListViewText(eSearchListViewText.None);
			} 
			finally
			{
				Searching = false;
			}
		}

		private void buttonSearch_Click(object sender, System.EventArgs e)
		{
			DoSearch();
		}

		private void toolBarButtonClose_Click(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			viewWindow.CloseSearchControl();
		}

		private void menuItemClose_Click(object sender, System.EventArgs e)
		{
			toolBarButtonClose_Click(null, null);
		}

		/// <summary>
		/// Maps the selected location to a peer index. Document Space gives 0, a peer space gives
		/// the peer found by its display name, and Templates or Shredder with no set peer give the
		/// default peer. Any other case keeps the current index. The criteria are cleared whenever
		/// the index changes, since each CriteriaItem was built with the old peer index.
		/// </summary>
		private void UpdateSearchData()
		{
			LansaRel.Controls.TreeComboBox.Item itemCombo = (LansaRel.Controls.TreeComboBox.Item) comboBoxLocated.SelectedItem;
			// Check first the menuCmd_Find calls even if it's in a Document Space that should search on Default Instance
			// also for Shredder, Templates or any of peers.
			if (itemCombo != null) 
			{
				int peerIdx = searchData.PeerIdx;
				if ((int) itemCombo.Tag == FolderDocumentSpace)
					peerIdx = 0;
				else if (FolderFlag.IsPeerSpaceNoDocumentSpace((int) itemCombo.Tag))
					peerIdx = EPeers.FindPeer(itemCombo.Text);
				else if (searchData.Peer == null)
					peerIdx = EPeers.FindPeer(EPeers.DefaultPeerName); // in case of Shredder or Templates selected in the combo box
				
				if (searchData.PeerIdx != peerIdx) 
				{
					searchData.PeerIdx = peerIdx;

					//sometimes EPeers.FindPeer returns -1 to support guest
					if (searchData.PeerIdx == -1)
					{
						// FindPeer returned -1, for example for a guest peer: that entry is
						// removed from the list and peer 0 is selected instead.
						comboBoxLocated.Items.RemoveAt(comboBoxLocated.SelectedIndex);
						comboBoxLocated.SelectedIndex = searchData.PeerIdx = 0;
					}
                    searchData.CriteriaItems.Clear();
                }
				// Update searchData.MainFolderFlag
				searchData.MainFolderFlag = (int) itemCombo.Tag;
			}
			searchData.Name    = textBoxName.Text;
			searchData.Contain = textBoxContaining.Text;
		}
		#endregion

		#region Advance Search
		/// <summary>
		/// Copies the current inputs into searchData before opening the dialog. On OK it adopts the
		/// dialog's SearchData, refreshes the text boxes and the combo selection by the same
		/// matching rule that FillComboBoxLocation uses, then starts a search.
		/// </summary>
		private void linkLabelAdvance_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Always check the unmounted peers - folders
			if (EPeers.GetPeer(0).Peer == null)
			{
				MessageBox2.Show(RC.Messages.FolderNoAccessible, RC.MainLayout.LansaRel,
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			UpdateSearchData();
			advanceSearchForm.Initialize(searchData);
			if (advanceSearchForm.ShowDialog() == DialogResult.OK)
			{
				// don't use advanceSearchForm's data arraylist because it's read-only
				searchData = advanceSearchForm.searchData;

				textBoxName.Text = searchData.Name;
				textBoxContaining.Text = searchData.Contain;
				// Update comboBoxLocation's selected index
				for (int i = 0; i < comboBoxLocated.Items.Count; i++) 
				{
					LansaRel.Controls.TreeComboBox.Item item = (LansaRel.Controls.TreeComboBox.Item) comboBoxLocated.Items[i];
					if ((int) item.Tag == searchData.MainFolderFlag)
					{
						if (!FolderFlag.IsPeerSpaceNoDocumentSpace((int) item.Tag) || item.Text == EPeers.GetPeer(searchData.PeerIdx).DisplayName)
						{
							comboBoxLocated.SelectedIndex = i;
							break;
						}
					}
				}
				DoSearch();
			}
		}
		#endregion

		#region Save Search Data
		public void Save() 
		{
			// The delegate's BeginInvoke runs save on a thread-pool thread and nothing waits for
			// it to finish.
			new MethodInvoker(save).BeginInvoke(null, null);// avoid to block the main thread
		}
		
		private void save() 
		{
			searchData.Save(this.Handle);
		}
		#endregion
		#region Stretch
		/// <summary>
		/// After 340 pixels are reserved for fixed parts, each text box gets a quarter of the
		/// remaining width and the combo box half, each within fixed bounds. At Width 520 the
		/// remainder is 180, giving text boxes of 65 and a combo of 110. At Width 800 the text
		/// boxes cap at 100 and the combo at 130. The controls are chained left to right with
		/// 2-pixel gaps.
		/// </summary>
		private void SearchControl_SizeChanged(object sender, System.EventArgs e)
		{
			SuspendLayout();

			const int fixedSize = 340;
			const int maxTextBoxSize  = 100;
			const int minTextBoxSize  =  20;
			const int maxComboBoxSize = maxTextBoxSize + 30;
			const int minComboBoxSize = minTextBoxSize;

			int variableSize = Width - fixedSize;
			textBoxName.Width  = Math.Min(maxTextBoxSize, minTextBoxSize + Math.Max(0, variableSize / 4));
			labelContaining.Left = textBoxName.Right + 2;
			textBoxContaining.Left  = labelContaining.Right + 2;
			textBoxContaining.Width = Math.Min(maxTextBoxSize, minTextBoxSize + Math.Max(0, variableSize / 4));
			labelLocated.Left = textBoxContaining.Right + 2;
			comboBoxLocated.Left = labelLocated.Right + 2;
			comboBoxLocated.Width = Math.Min(maxComboBoxSize, minComboBoxSize + Math.Max(0, variableSize / 2));
			comboBoxLocated.DropDownWidth = 130;
			buttonSearch.Left = comboBoxLocated.Right + 2;
			
			int rightSideWidth = linkLabelAdvance.Width + toolBarClose.Width + 6;
			// The Advanced link sits against the right edge but never overlaps the search button.
			linkLabelAdvance.Left = Math.Max(Width - rightSideWidth, buttonSearch.Right + 2);
			toolBarClose.Left = Math.Max(toolBarClose.Width + 4, linkLabelAdvance.Right + 2);
			ResumeLayout();
		}
		#endregion
		#region Translate Accelerator
		/// <summary>
		/// Returns 0 when the key is handled here and E_FAIL to hand it back to the caller. Any
		/// message other than a key-down returns E_FAIL.
		/// </summary>
		public uint TranslateAccelerator(ref Win32.Winbase.MSG lpmsg) 
		{
			const int WM_KEYDOWN  = 0x0100;
			const uint E_FAIL = 0x80004005;
	
			if (lpmsg.message == WM_KEYDOWN) 
			{
				if (lpmsg.wParam == (uint) Keys.F5) 
				{
					viewWindow.SortViewList(viewWindow.ActiveListView);
					return 0;
				}
				// Enter with the drop-down closed triggers whichever action has focus. With the
				// drop-down open, Enter falls through to normal dispatch so the list can take it.
				if (lpmsg.wParam == (uint) (Keys.Enter) && !comboBoxLocated.DroppedDown) 
				{
					if (toolBarClose.Focused) 
					{
						toolBarButtonClose_Click(null, null);
					}
					else if (linkLabelAdvance.Focused) 
					{
						linkLabelAdvance_LinkClicked(null, null);
					}
					else if (buttonSearch.Focused || textBoxName.Focused || textBoxContaining.Focused || comboBoxLocated.Focused) 
					{
						// The key is dispatched first so the focused control handles it before the
						// search starts.
						User.API.TranslateMessage(ref lpmsg);
						User.API.DispatchMessage(ref lpmsg);
						DoSearch();
					}
					return 0;
				}
				// Escape is handed back to the caller unless the drop-down is open.
				if (lpmsg.wParam == (uint) (Keys.Escape) && !comboBoxLocated.DroppedDown)
				{
					return E_FAIL;
				}
				if (lpmsg.wParam == (uint) (Keys.F1))
				{
					Utility.ShowHelp("ca_locating_search_HT.htm");
					return 0;
				}
				// F4 toggles the drop-down only when the combo box has focus; otherwise the key is
				// handed back.
				if (lpmsg.wParam == (uint) (Keys.F4))
				{
					if (comboBoxLocated.ContainsFocus)
						comboBoxLocated.DroppedDown = !comboBoxLocated.DroppedDown;
					if (!comboBoxLocated.ContainsFocus)
						return E_FAIL;
					else
						return 0;
				}
				// All other keys go through the normal translate and dispatch path and count as
				// handled.
				User.API.TranslateMessage(ref lpmsg); 
				User.API.DispatchMessage(ref lpmsg);
				return 0;
			}
			return E_FAIL;
		}
		#endregion
		delegate void DelegateDoSearch();
		delegate void DelegateSetSearchListViewText(eSearchListViewText slvText);
		delegate void DelegateStopFillList();

		private void comboBoxLocated_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The first selection, made when FillComboBoxLocation sets SelectedIndex, is what
			// enables searching.
			buttonSearch.Enabled = true;
		}
	}
	// Sorting location by PIDL
	internal class SearchLocationComparer : IComparer
	{
		/// <summary>
		/// Builds a temporary folder PIDL from each item's text and flag and compares them with
		/// COMPARE_IDS. Both PIDLs are freed before returning, so every comparison allocates and
		/// releases two PIDLs.
		/// </summary>
		public int Compare(Object x, Object y)
		{
			LansaRel.Controls.TreeComboBox.Item xx = (LansaRel.Controls.TreeComboBox.Item) x;
			LansaRel.Controls.TreeComboBox.Item yy = (LansaRel.Controls.TreeComboBox.Item) y;
			IntPtr xPidl = PIDLManager.CreateFolderPidl(xx.Text, (int) xx.Tag, 0);
			IntPtr yPidl = PIDLManager.CreateFolderPidl(yy.Text, (int) yy.Tag, 0);
			int cmp = ShellFolder.COMPARE_IDS(0, xPidl, yPidl);
			PIDLManager.Delete(xPidl);
			PIDLManager.Delete(yPidl);
			return cmp;
		}
	}
}
