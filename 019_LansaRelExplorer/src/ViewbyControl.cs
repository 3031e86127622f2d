/*
 * Runs a bar above a shell folder view for finding folders by a path of view-by properties and
 * values. The bar has an autocompleting text box, a history combo of accepted paths saved under a
 * per-peer current-user registry key, and buttons to close the bar and to toggle showing values.
 * When autocomplete accepts a path, ViewbyBar_OnSuccess encodes it, saves it to history if it is
 * new, walks down from the peer's root special folder setting each level's view-by, sends shell
 * change notifications and browses to the deepest level reached. History strings put '\r' between
 * schema ID, property ID and value and '\n' between items; ViewbyPath decodes them for display and
 * for reloading autocomplete. Initialize needs autoComplete to exist, and it runs again through
 * UpdateViewby when the folder changes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

using LansaRel;
using LansaRel.Core;
using static LansaRel.Core.Schema;
using LansaRel.Rdf;

using LansaRel.Win32.Shell;
using LansaRel.Win32.User;
using LansaRel.Win32.Winbase;

using LansaRel.Explorer.Win32Wrapper;


namespace LansaRel.Explorer 
{
	internal class ViewbyControl : UserControl
	{
		private System.Windows.Forms.ComboBox comboBoxHistory;
        private ViewbyBarAutoComplete.AutoCompleteTextBox textBoxViewby;
		private IContainer components;
		private ToolTip toolTipClose;

		private ViewbyBarAutoComplete autoComplete;

		private System.Windows.Forms.ContextMenu contextMenu;

		private ShellFolder sfFolder;
		private FolderInfo folderInfo;
		private EPeer ePeer;
		/// <summary>
		/// Text box content saved when the history list drops down; WndProc puts it back on a
		/// SendPath command.
		/// </summary>
		private string currentViewbyText;
		
		private ToolBar toolBarClose;
		private ToolBarButton toolBarButtonClose;
		private ImageList imageList;
		
		private ToolBar toolBarShowValues;
		private ToolBarButton toolBarButtonShowValues;

		/// <summary>
		/// Filled on the first read of FolderViewbyText and reused on later reads.
		/// </summary>
		private string folderViewbyText = null;

		/// <summary>
		/// Raw encoded history strings, one per registry value under RegistryPath, loaded by
		/// Initialize.
		/// </summary>
		private ArrayList viewbyHistory = new ArrayList();

        private string FolderViewbyText
        {
            get
            {
                if (folderViewbyText == null)
                {
                    folderViewbyText = GetFolderViewbyText();
                }

                return (folderViewbyText);
            }
        }

        /// <summary>
        /// One history key per peer, chosen by the peer's display name, so each peer keeps its own
        /// history.
        /// </summary>
        internal string RegistryPath
        {
            get { return "Software\\TORTEZA\\LansaRel\\TypedValues\\Viewby\\" + ePeer.DisplayName; }
        }

        /// <summary>
        /// True only outside a common dialog when the browser returns a non-zero handle for control
        /// window 3; inside a dialog the browser is not asked.
        /// </summary>
        internal bool HasFolderView
        {
            get
            {
                IntPtr pw = System.IntPtr.Zero;
                if (!InCommDlg)
                {
                    LansaRel.Explorer.Win32Wrapper.API.GetControlWindow(sfFolder.ShlView.shellBrowser, 3u, out pw);
                }

                return (!InCommDlg && pw != System.IntPtr.Zero);
            }
        }

        /// <summary>
        /// True when the view is hosted by a common file dialog browser; several methods switch
        /// their browser calls on this.
        /// </summary>
        internal bool InCommDlg
        {
            get { return sfFolder.ShlView.iFSCommDlgBrowser != null; }
        }

        internal bool ShowValues
        {
            get { return toolBarButtonShowValues.Pushed; }
        }

		/// <summary>
		/// Order matters: the controls must exist before their images and tooltips are set, and
		/// autoComplete must be created before Initialize calls into it.
		/// </summary>
		internal ViewbyControl(ShellFolder sfFolder, FolderInfo fInfo)
		{
			InitializeComponent();
            textBoxViewby.BringToFront();
            // Mono makes the bar's windows anew when the view is put in its browser again (the
            // common dialog's UpdateControls), each over the last, so the history combo hid the
            // text box; once all are made, the bar's WM_SHOWWINDOW stacks them by their order
            // again, the text box on top as on Windows.
            HandleCreated += delegate { BeginInvoke(new MethodInvoker(delegate { Message m = Message.Create(Handle, 0x18, (IntPtr)1, IntPtr.Zero); WndProc(ref m); })); };

			this.toolBarButtonClose.ToolTipText = RC.Labels.Close;
			this.toolBarButtonShowValues.ToolTipText = RC.Labels.ShowValueInRetrievalBar;

			this.sfFolder = sfFolder;
			this.folderInfo = fInfo;
			this.ePeer = EPeers.GetPeer(folderInfo.PeerIdx);

			// The Close icon is added first so it takes image index 0, and the show-values icon
			// takes index 1.
			this.imageList.Images.Add(
				new Icon(
				System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Explorer.Res.Close.ico"))
				);

			this.imageList.Images.Add(
				new Icon(
				System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Explorer.Res.ShowValueInRetrievalBar.ico"))
				);

			this.toolBarButtonClose.ImageIndex = 0;

			this.toolBarButtonShowValues.ImageIndex = 1;
			// The stored setting is an int, with 0 as default; only 1 shows the button as pushed.
			this.toolBarButtonShowValues.Pushed = ((int)Global.GetViewSettings("ShowValueInRetrievalBar", (object)0) == 1);

			this.autoComplete = new ViewbyBarAutoComplete();
			this.autoComplete.Sorted = true;
            this.autoComplete.Attach(textBoxViewby);
            // Reading Handle creates the window if needed, so the HandleCreated handler above is
            // attached in time. SetWindowLong replaces the whole extended style with
            // WS_EX_CONTROLPARENT.
            LansaRel.Win32.User.API.SetWindowLongA(this.Handle.ToInt32(), (int)GWL.GWL_EXSTYLE, (int)WS_EX.WS_EX_CONTROLPARENT);

			this.Initialize();

			this.autoComplete.OnSuccess+=new ViewbyBarAutoComplete.onSuccess(ViewbyBar_OnSuccess);
            this.MouseDown += new MouseEventHandler(ViewbyControl_MouseDown);
		}

		/// <summary>
		/// Gives autocomplete the folder's view-bys, including the app schema, with the view-by of
		/// the nearest ancestor that is neither ghost nor real put first. It then reloads the raw
		/// history from the registry.
		/// </summary>
		private void Initialize()
		{
			ArrayList viewBys = FoldersInfo.GetViewByIncludeAppSchema(folderInfo, false);

			FolderInfo parent = this.folderInfo;
			// Expects such an ancestor to exist up the Parent chain.
			while (parent.Flag == FolderFlag.GhostFolder || parent.Flag == FolderFlag.RealFolder)
				parent = parent.Parent;

			viewBys.Insert(0, new ViewByItem(parent.ViewBySchemaIdx, parent.ViewByPropIdx));
			this.autoComplete.Initialize(ePeer, folderInfo, viewBys);
			this.textBoxViewby.SelectionStart = this.textBoxViewby.Text.Length;

			// Cleared first so repeated calls from UpdateViewby don't duplicate entries.
			viewbyHistory.Clear();
			// OpenSubKey gives null when no history key exists yet, and the history then stays
			// empty.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(this.RegistryPath);
			if (key != null)
			{
				foreach (string s in key.GetValueNames())
				{
					viewbyHistory.Add(key.GetValue(s, ""));
				}

				key.Close();
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// One history entry: ToString gives the text shown in the combo, and GetViewbyConditions
		/// rebuilds the items given to autocomplete.
		/// </summary>
		internal class ViewbyPath
		{
			public EPeer ePeer;
			private string viewbyString;

			public ViewbyPath(EPeer ePeer, string viewbyString)
			{
				this.ePeer = ePeer;
				this.viewbyString = viewbyString;
			}

			/// <summary>
			/// Example: "S\rP\rV\nabc" with full paths on gives label(P) + value separator + "V" +
			/// property separator + "abc"; the trailing separator is then dropped. With full paths
			/// off it gives label(P) + separator + "abc".
			/// </summary>
			public override string ToString()
			{
				string name = "";

				foreach (string s in viewbyString.Split('\n'))
				{
					string[] ss = s.Split('\r');

					// A segment without two '\r' is the free search text, which OnSuccess writes
					// only as the last segment; parsing stops there.
					if (ss.Length < 3)
					{
						name += s + ViewbyBarAutoComplete.propertySeparators[0];
						break;
					}
					else
					{
						ESchema eSchema = ePeer.GetESchema(ss[0]);

						if (!Options.Get(eOption.ShowFullPathInViewByBar) || ss[2] == "")
						{
							name += ((PropSpec)eSchema.Properties[eSchema.GetPropIdx(ss[1])]).Label + ViewbyBarAutoComplete.propertySeparators[0];
						}
						else
						{
							// File extension values hold a schema ID, written from item.Tag in
							// OnSuccess, and are shown by that schema's label.
							if (ss[0] == "File" && ss[1] == "Extension")
							{
								name += ((PropSpec)eSchema.Properties[eSchema.GetPropIdx(ss[1])]).Label + ViewbyBarAutoComplete.valueSeparators[0]
									+ ePeer.GetESchema(ss[2]).Label + ViewbyBarAutoComplete.propertySeparators[0];
							}
							else
							{
								name += ((PropSpec)eSchema.Properties[eSchema.GetPropIdx(ss[1])]).Label + ViewbyBarAutoComplete.valueSeparators[0]
									+ ss[2] + ViewbyBarAutoComplete.propertySeparators[0];
							}
						}
					}
				}

				if (name != "")
				{
					// Drops the separator appended after the last segment.
					name = name.Remove(name.Length - 1, 1);
				}

				return name;
			}

			/// <summary>
			/// Items are inserted at index 0, so the list ends up in reverse of the string's order.
			/// Free text becomes an item with -1 indexes. Any exception ends parsing and returns
			/// the items built so far.
			/// </summary>
			public ArrayList GetViewbyConditions()
			{
				ArrayList viewBys = new ArrayList();

				try
				{
					int eSchemaIdx;
					int propertyIdx;

					foreach (string s in viewbyString.Split('\n'))
					{
						string[] ss = s.Split('\r');

						if (ss.Length < 3)
						{
							viewBys.Insert(0, new ViewByItem(-1, -1, s));
							break;
						}
						else
						{
							eSchemaIdx = ePeer.GetESchemaIdx(ss[0]);
							propertyIdx = ((ESchema)ePeer.Schemas[eSchemaIdx]).GetPropIdx(ss[1]);

							viewBys.Insert(0, new ViewByItem(eSchemaIdx, propertyIdx, ss[2]));
						}
					}
				}
				catch
				{
				}

				return viewBys;
			}

		}

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.textBoxViewby = new ViewbyBarAutoComplete.AutoCompleteTextBox();
			this.comboBoxHistory = new System.Windows.Forms.ComboBox();
			this.toolTipClose = new System.Windows.Forms.ToolTip(this.components);
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.toolBarClose = new System.Windows.Forms.ToolBar();
			this.toolBarButtonClose = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.toolBarShowValues = new System.Windows.Forms.ToolBar();
			this.toolBarButtonShowValues = new System.Windows.Forms.ToolBarButton();
			this.SuspendLayout();
			// 
			// textBoxViewby
			// 
			this.textBoxViewby.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxViewby.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.textBoxViewby.DetectUrls = false;
			this.textBoxViewby.Location = new System.Drawing.Point(152, 6);
			this.textBoxViewby.Multiline = false;
			this.textBoxViewby.Name = "textBoxViewby";
			this.textBoxViewby.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.textBoxViewby.Size = new System.Drawing.Size(85, 18);
			this.textBoxViewby.TabIndex = 1;
			this.textBoxViewby.Text = "";
			// 
			// comboBoxHistory
			// 
			this.comboBoxHistory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxHistory.Location = new System.Drawing.Point(1, 1);
			this.comboBoxHistory.Name = "comboBoxHistory";
			this.comboBoxHistory.Size = new System.Drawing.Size(121, 21);
			this.comboBoxHistory.Sorted = true;
			this.comboBoxHistory.TabIndex = 0;
			this.comboBoxHistory.TabStop = false;
			this.comboBoxHistory.DropDown += new System.EventHandler(this.comboBoxHistory_DropDown);
			this.comboBoxHistory.SelectedIndexChanged += new System.EventHandler(this.comboBoxHistory_SelectedIndexChanged);
			this.comboBoxHistory.SelectionChangeCommitted += new System.EventHandler(this.comboBoxHistory_SelectionChangeCommitted);
			// 
			// contextMenu
			// 
			this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
			// 
			// toolBarClose
			// 
			this.toolBarClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.toolBarClose.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarClose.AutoSize = false;
			this.toolBarClose.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							this.toolBarButtonClose});
			this.toolBarClose.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolBarClose.Divider = false;
			this.toolBarClose.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBarClose.DropDownArrows = true;
			this.toolBarClose.ImageList = this.imageList;
			this.toolBarClose.Location = new System.Drawing.Point(488, 2);
			this.toolBarClose.Name = "toolBarClose";
			this.toolBarClose.ShowToolTips = true;
			this.toolBarClose.Size = new System.Drawing.Size(20, 18);
			this.toolBarClose.TabIndex = 3;
			this.toolBarClose.TabStop = true;
			this.toolBarClose.Wrappable = false;
			this.toolBarClose.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarButtonClose_Click);
			// 
			// toolBarButtonClose
			// 
			this.toolBarButtonClose.ToolTipText = "Close";
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(12, 12);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// toolBarShowValues
			// 
			this.toolBarShowValues.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.toolBarShowValues.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarShowValues.AutoSize = false;
			this.toolBarShowValues.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																								 this.toolBarButtonShowValues});
			this.toolBarShowValues.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolBarShowValues.Divider = false;
			this.toolBarShowValues.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBarShowValues.DropDownArrows = true;
			this.toolBarShowValues.ImageList = this.imageList;
			this.toolBarShowValues.Location = new System.Drawing.Point(468, 2);
			this.toolBarShowValues.Name = "toolBarShowValues";
			this.toolBarShowValues.ShowToolTips = true;
			this.toolBarShowValues.Size = new System.Drawing.Size(20, 18);
			this.toolBarShowValues.TabIndex = 2;
			this.toolBarShowValues.TabStop = true;
			this.toolBarShowValues.Wrappable = false;
			this.toolBarShowValues.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarShowValues_ButtonClick);
			// 
			// toolBarButtonShowValues
			// 
			this.toolBarButtonShowValues.ToolTipText = "Show Values";
			// 
			// ViewbyControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ContextMenu = this.contextMenu;
			this.Controls.Add(this.toolBarShowValues);
			this.Controls.Add(this.toolBarClose);
			this.Controls.Add(this.comboBoxHistory);
			this.Controls.Add(this.textBoxViewby);
			this.Name = "ViewbyControl";
			this.Size = new System.Drawing.Size(512, 22);
			this.SizeChanged += new System.EventHandler(this.ViewbyControl_SizeChanged);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ViewbyControl_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		#region GetFolderViewbyText
		/// <summary>
		/// Joins the labels of all view-by items but the last, each preceded by a backslash,
		/// skipping items with a -1 index; for labels A, B, C the result is "\A\B". A failing
		/// lookup still leaves its backslash.
		/// </summary>
		private string GetFolderViewbyText()
		{
			string text = "";

			if (this.folderInfo != null)
			{
				ArrayList viewbys = FoldersInfo.GetViewByInfo(this.folderInfo);

				for (int i = 0; i < viewbys.Count - 1; i++)
				{
					if (((ViewByItem)viewbys[i]).SchemaIdx != -1 && ((ViewByItem)viewbys[i]).PropIdx != -1)
					{
						try
						{
							text += "\\";
							text += ((PropSpec)((ESchema)ePeer.Schemas[((ViewByItem)viewbys[i]).SchemaIdx]).Properties[((ViewByItem)viewbys[i]).PropIdx]).Label;
						}
						catch {}
					}
				}
			}
			
			return text;
		}
		#endregion

		#region FillComboBoxHistory
		private void FillComboBoxHistory()
		{
			// Filled only while the combo is empty. Entries that throw or have empty display text
			// are left out.
			if (this.comboBoxHistory.Items.Count == 0)
			{
				foreach (string s in this.viewbyHistory)
				{
					try
					{
						ViewbyPath path = new ViewbyPath(this.ePeer, s);
						if (path.ToString() != "")
						{
							this.comboBoxHistory.Items.Add(new ViewbyPath(this.ePeer, s));
						}
					}
					catch{}

				}
			}
		}
		#endregion

		internal void UpdateViewby(FolderInfo fInfo)
		{
			this.folderInfo = fInfo;
			this.Initialize();
		}

		#region ViewbyBar_OnSuccess
		/// <summary>
		/// Saves the accepted path to history, publishes the search text, then sets and refreshes
		/// view-bys level by level from the root and browses to the deepest matched folder.
		/// </summary>
		private unsafe void ViewbyBar_OnSuccess()
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			FolderInfo fInfo = FoldersInfo.GetSpecialFolder(folderInfo.RootFlag, ePeer.DisplayName);
			bool bUpdated = false;
			string searchString = "";

			try
			{
				RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath);

				string rString = "";
				// Example: an item with schema ID S, property ID P and value 'x' adds "S\rP\rx\n".
				// A free-text item is used only when it is last and non-empty.
				for (int i = 0; i < autoComplete.PathItems.Count; i++)
				{
					ViewbyBarAutoComplete.Item item = (ViewbyBarAutoComplete.Item)autoComplete.PathItems[i];
					if (item.SchemaIdx != -1 && item.PropIdx != -1)
					{
						ESchema eSchema = (ESchema)ePeer.Schemas[item.SchemaIdx];
						string property = ((PropSpec)eSchema.Properties[item.PropIdx]).ID;
						string value;

						// For file extensions, the item's Tag is stored instead of the quoted
						// value; ViewbyPath reads it back as a schema ID.
						if (item.SchemaIdx == ePeer.FILESchemaIdx && item.PropIdx == ePeer.FILEExtensionIdx)
						{
							value = item.Tag.ToString();
						}
						else
						{
							value = item.PropValue.Trim('\'');
						}

						rString += eSchema.ID + '\r' + property + '\r' + value + '\n';
					}
					else if (i == autoComplete.PathItems.Count - 1 && item.PropValue != "")
					{
						searchString = item.PropValue;
						rString += searchString + '\n';
					}
				}

				if (key != null)
				{
					if (rString != "")
					{
						// Removes the trailing '\n'.
						rString = rString.Remove(rString.Length - 1, 1);
						
						string[] names = key.GetValueNames();
						bool bFound = false;
						foreach (string name in names)
						{
							string s = key.GetValue(name, "").ToString();
							// Duplicates are found case-insensitively, so only a path differing
							// from every saved one, ignoring case, is added.
							if (s != "" && String.Compare(s, rString, true) == 0)
							{
								bFound = true;
							}
						}

						if (!bFound)
						{
							if (rString != "")
								key.SetValue("Viewby" + names.Length, rString);
						}
					}

					key.Close();
				}
			}
			catch {}

			// Set even when empty, which clears any earlier search text.
			Global.SearchString = searchString;
			
			foreach (ViewbyBarAutoComplete.Item item in this.autoComplete.PathItems)
			{
				// A level is updated when it is static-containable or its view-by differs from the
				// item's; IsUpdate false marks it for reloading.
				if ( fInfo.IsStaticContainAble
					|| fInfo.ViewBySchemaIdx != item.SchemaIdx
					|| fInfo.ViewByPropIdx != item.PropIdx)
				{
					fInfo.ViewBySchemaIdx = item.SchemaIdx;
					fInfo.ViewByPropIdx = item.PropIdx;
					fInfo.IsUpdate = false;

					//Instead of refresh current Viewby, refresh the parent Viewby instead
					if(!bUpdated && this.HasFolderView)
					{
						bUpdated = true;

						IntPtr pidl;

						//Refresh current Viewby even its nothing changed
						pidl = IntPtr.Zero;
						foreach (FolderInfo fInfoTmp in fInfo.Childs)
						{
							pidl = ShellFolder.GetPidlFromFolderInfo(fInfoTmp);
							LansaRel.Win32.Shell.API.SHChangeNotify(SHCNE.SHCNE_RMDIR, SHCNF.SHCNF_FLUSH, pidl, IntPtr.Zero);
							// Each child's pidl is freed right after its notification.
							PIDLManager.Delete(pidl);
						}

						//Refresh parent Viewby
						pidl = ShellFolder.GetPidlFromFolderInfo(fInfo);
						LansaRel.Win32.Shell.API.SHChangeNotify(SHCNE.SHCNE_UPDATEDIR, SHCNF.SHCNF_FLUSH, pidl, IntPtr.Zero);
						PIDLManager.Delete(pidl);
					}
				}

				//Refresh current Viewby
				FoldersInfo.GetFolder(fInfo, FolderInfoFlag.Folders);
				int j = 0;
				for(j = 0; j < fInfo.Childs.Count; j++)
					if (String.Compare(((FolderInfo)fInfo.Childs[j]).Name, item.PropValue.Trim('\''), true) == 0) break;

				// With no child matching, the walk stops and fInfo stays at the last matched
				// level, which is then browsed to.
				if (j >= fInfo.Childs.Count) break;
				fInfo = (FolderInfo)fInfo.Childs[j];
			}

			Global.LastFocusInBar = true;
			IntPtr pFolderInfo = ShellFolder.GetPidlFromFolderInfo(fInfo);

			// A common dialog is browsed through its own COM interface; otherwise the view's shell
			// browser is used.
			if (InCommDlg)
			{
				((IShellBrowser)this.sfFolder.ShlView.iFSCommDlgBrowser).BrowseObject(pFolderInfo, FolderOption.SBSP_SAMEBROWSER);	
			}
			else
			{
				LansaRel.Explorer.Win32Wrapper.API.BrowseObject(sfFolder.ShlView.shellBrowser, pFolderInfo,FolderOption.SBSP_SAMEBROWSER);
			}


			// The pidl built above is freed after browsing.
			PIDLManager.Delete(pFolderInfo);
		}
		#endregion

		#region ViewbyControl_SizeChanged
		/// <summary>
		/// The combo stretches to 5 px before the show-values toolbar, and the text box covers its
		/// edit area, 22 px narrower for the arrow. Example: toolbar left 468 gives combo width 463
		/// and text width 441.
		/// </summary>
		private void ViewbyControl_SizeChanged(object sender, System.EventArgs e)
		{
			this.SuspendLayout();
			
			this.comboBoxHistory.Width = this.toolBarShowValues.Left - 5;
			this.textBoxViewby.Width = this.comboBoxHistory.Width - 22;
			this.textBoxViewby.Top = this.comboBoxHistory.Top + 2;
			this.textBoxViewby.Left = this.comboBoxHistory.Left + 2;
			
			this.ResumeLayout();
		}
		#endregion

		#region toolBarButtonClose_Click
		private void toolBarButtonClose_Click(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
            // Closing is left to the parent window, which gets a WM_COMMAND with VIEW_TURNON.
            LansaRel.Win32.User.API.SendMessage(Parent.Handle, (uint)LansaRel.Win32.User.WM.WM_COMMAND, (IntPtr)(int)VIEW.VIEW_TURNON, IntPtr.Zero);
		}
		#endregion

		#region menuItemClose_Click
		private void menuItemClose_Click(object sender, System.EventArgs e)
		{
			toolBarButtonClose_Click(null, null);	
		}
		#endregion

		#region toolBarShowValues_Click
		private void toolBarShowValues_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Saved as 1 or 0, the form the constructor reads back.
			this.toolBarButtonShowValues.Pushed = !this.toolBarButtonShowValues.Pushed;
			Global.SetViewSettings("ShowValueInRetrievalBar", (object)(this.toolBarButtonShowValues.Pushed ? 1 : 0));
		}
		#endregion

		#region menuItemShowValue_Click
		private void menuItemShowValue_Click(object sender, System.EventArgs e)
		{
			toolBarShowValues_ButtonClick(null, null);
		}
		#endregion

		#region comboBoxHistory_DropDown
		/// <summary>
		/// Makes the view active in its browser, builds the history list the first time, and saves
		/// the current text so WndProc can restore it.
		/// </summary>
		private void comboBoxHistory_DropDown(object sender, System.EventArgs e)
		{
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

			// The COM pointer from GetComInterfaceForObject holds a reference, released right
			// after use.
			IntPtr pvo = Marshal.GetComInterfaceForObject(sfFolder.ShlView, typeof(IShellView));

			LansaRel.Explorer.Win32Wrapper.API.OnViewWindowActive(sfFolder.ShlView.shellBrowser, pvo);
			
			Marshal.Release(pvo);


			FillComboBoxHistory();
			currentViewbyText = textBoxViewby.Text;

			this.Cursor = System.Windows.Forms.Cursors.Default;
		}
		#endregion

		#region comboBoxHistory_SelectionChangeCommited
		private void comboBoxHistory_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			if (this.comboBoxHistory.SelectedIndex >= 0)
			{
				ViewbyControl.ViewbyPath path = (ViewbyControl.ViewbyPath)comboBoxHistory.SelectedItem;
				// The stored conditions replace autocomplete's items before the path is accepted.
				this.autoComplete.Initialize(path.ePeer, this.folderInfo, path.GetViewbyConditions());
				this.autoComplete.AcceptPath();
			}

		}
		#endregion

		#region WndProc
		protected override void WndProc(ref Message m)
		{
            if (m.Msg == (int)LansaRel.Win32.User.WM.WM_COMMAND)
			{
                // The command ID is taken from the high word of wParam; for SendPath the text
                // saved on drop-down returns with autocomplete disabled while it is set.
                if ((short)((m.WParam.ToInt32() >> 16)) == (int)WMREALCOMMAND.SendPath)
				{
					this.autoComplete.Enabled = false;
					this.textBoxViewby.Text = this.currentViewbyText;
					this.autoComplete.Enabled = true;

					this.textBoxViewby.Focus();
				}
			}

			base.WndProc (ref m);
		}
		#endregion
		
		#region comboBoxHistory_SelectedIndexChanged
		private void comboBoxHistory_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Shows the display text of the entry under selection in the text box, with
			// autocomplete disabled while it is set.
			if (this.comboBoxHistory.SelectedIndex != -1)
			{
				this.autoComplete.Enabled = false;
				this.textBoxViewby.Text = this.comboBoxHistory.SelectedItem.ToString();
				this.autoComplete.Enabled = true;
			}
		}
		#endregion

		#region DoContextMenu
		public void DoContextMenu()
		{
			int index = (int)LansaRel.Win32.User.API.SendMessage(textBoxViewby.Handle, (uint)WMWrapper.EM_POSFROMCHAR, textBoxViewby.SelectionStart, 0);
			// EM_POSFROMCHAR gives the x coordinate in the low word; the menu opens at that x, 10
			// px below the text box top.
			index &= 0x0000ffff;
			Point point = new Point(textBoxViewby.Left + index, textBoxViewby.Top + 10);
			contextMenu.Show(this.textBoxViewby, point);
		}
		#endregion

		#region ContextMenu methods
		#region menuItemCopy_Click
		private void menuItemCopy_Click(object sender, System.EventArgs e)
		{
			textBoxViewby.Copy();
		}
		#endregion
		
		#region menuItemCut_Click
		private void menuItemCut_Click(object sender, System.EventArgs e)
		{
			this.autoComplete.DoCut();
		}
		#endregion
		
		#region menuItemPaste_Click
		private void menuItemPaste_Click(object sender, System.EventArgs e)
		{
			this.autoComplete.DoPaste();
		}
		#endregion

		#region menuItemSelectAll_Click
		private void menuItemSelectAll_Click(object sender, System.EventArgs e)
		{
			textBoxViewby.SelectAll();
		}
		#endregion

		#region contextMenu_Popup
		/// <summary>
		/// Rebuilt on every popup: over the text box it offers Cut, Copy, Paste and Select All,
		/// elsewhere Show Values and Close Toolbar.
		/// </summary>
		private void contextMenu_Popup(object sender, System.EventArgs e)
		{
			this.contextMenu.MenuItems.Clear();
			Point point = this.PointToClient(Control.MousePosition);
			
			if (point.X > this.textBoxViewby.Left && point.X < this.textBoxViewby.Right && point.Y > this.textBoxViewby.Top && point.Y < this.textBoxViewby.Bottom)
			{
				this.contextMenu.MenuItems.Add(new System.Windows.Forms.MenuItem(RC.ContextMenu.Cut, new EventHandler(menuItemCut_Click), Shortcut.CtrlX));
				this.contextMenu.MenuItems.Add(new System.Windows.Forms.MenuItem(RC.ContextMenu.Copy, new EventHandler(menuItemCopy_Click), Shortcut.CtrlC));
				this.contextMenu.MenuItems.Add(new System.Windows.Forms.MenuItem(RC.ContextMenu.Paste, new EventHandler(menuItemPaste_Click), Shortcut.CtrlV));
				//separator
				this.contextMenu.MenuItems.Add(new System.Windows.Forms.MenuItem("-"));
				this.contextMenu.MenuItems.Add(new System.Windows.Forms.MenuItem(RC.ContextMenu.SelectAll, new EventHandler(menuItemSelectAll_Click), Shortcut.CtrlA));

				// Cut and Copy need a selection; Paste needs text on the clipboard.
				this.contextMenu.MenuItems[0].Enabled = this.contextMenu.MenuItems[1].Enabled = (this.textBoxViewby.SelectionLength > 0);
				this.contextMenu.MenuItems[2].Enabled = (Clipboard.GetDataObject().GetDataPresent(DataFormats.Text));
			}
			else
			{
				this.contextMenu.MenuItems.Add(RC.ContextMenu.ShowValueInRetrievalBar, new EventHandler(menuItemShowValue_Click));
				this.contextMenu.MenuItems[0].Checked = this.toolBarButtonShowValues.Pushed;
				//separator
				this.contextMenu.MenuItems.Add(new System.Windows.Forms.MenuItem("-"));
				this.contextMenu.MenuItems.Add(RC.ContextMenu.CloseToolbar, new EventHandler(menuItemClose_Click));
			}
		}
		#endregion
		#endregion

		private void ViewbyControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			e.Graphics.DrawRectangle(SystemPens.FromSystemColor(SystemColors.ActiveBorder), this.ClientRectangle);			
		}

		/// <summary>
		/// A click anywhere on the bar makes its view the active one in the browser, as the history
		/// drop-down does.
		/// </summary>
		private void ViewbyControl_MouseDown(object sender, MouseEventArgs e)
		{
			IntPtr pvo = Marshal.GetComInterfaceForObject(sfFolder.ShlView, typeof(IShellView));
            LansaRel.Explorer.Win32Wrapper.API.OnViewWindowActive(sfFolder.ShlView.shellBrowser, pvo);
			Marshal.Release(pvo);
		}

		#region TabHandler
		public bool ProcessTabKey()
		{
			return this.autoComplete.ProcessTabKey();
		}
		#endregion

		#region TranslateAccelerator
		/// <summary>
		/// Only key-downs are handled: Enter on the close button closes, F1 shows help, F4 toggles
		/// the history list, and Escape with no list open reports not handled inside a common
		/// dialog. Every other key-down is translated and dispatched here and reported as handled.
		/// Any other message returns E_FAIL.
		/// </summary>
		public uint TranslateAccelerator(ref MSG lpmsg)
		{
            if (lpmsg.message == (int)WM.WM_KEYDOWN)
			{
                if ((int)lpmsg.wParam == (int)Keys.Enter
					&& this.toolBarClose.Focused)
				{
					this.toolBarButtonClose_Click(null, null);
					return ResultCode.S_OK;
				}
				else if ((int)lpmsg.wParam == (int)Keys.F1)
				{
					Utility.ShowHelp("ca_locating_retrievalbar_HT.htm");
					return ResultCode.S_OK;
				}
				else if ((int)lpmsg.wParam == (int)Keys.F4)
				{
					comboBoxHistory.DroppedDown = !comboBoxHistory.DroppedDown;
					comboBoxHistory.Focus();

					return ResultCode.S_OK;
				}
				else if ((int)lpmsg.wParam == (int)Keys.Escape
					&& !this.comboBoxHistory.DroppedDown && !this.autoComplete.HasVisibleList)
				{
					return (this.InCommDlg ? ResultCode.E_FAIL : ResultCode.S_OK);
				}
				else
				{
					LansaRel.Win32.User.API.TranslateMessage(ref lpmsg);
					LansaRel.Win32.User.API.DispatchMessage(ref lpmsg);
					return ResultCode.S_OK;
				}
			}
				
			return ResultCode.E_FAIL;
		}
		#endregion
	}
}
