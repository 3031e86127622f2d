/*
 * Shows a document's versions in an editable list inside a property page, where the user can
 * filter by major or minor, open versions, remove them and edit their comments. FillData loads the
 * versions once from parent.Document0, and UpdateVersionsTabPage rebuilds the rows from
 * AllVersions whenever the filter changes. Removals and comment edits are only staged in
 * RemovedVersions and VersionsComment, and they mark both this page and the parent as changed.
 * Apply later writes the comments onto the Version objects and collapses the removed versions on
 * the document. The button states, recomputed on each selection change, also control the context
 * menu and the Delete key.
 */
namespace LansaRel.Explorer
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	using LansaRel.Win32;
	using User = LansaRel.Win32.User;
	using LansaRel.Core;
	using LansaRel.Util;
	using LansaRel.Events;
	using LansaRel.Controls;

	using Version = LansaRel.Core.Version;
	//-----------------------------------------------

	internal class VersionsPage : System.Windows.Forms.UserControl, IPropertyPage
	{
		private System.Windows.Forms.Button buttonExport;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonOpen;
		private System.Windows.Forms.ComboBox comboBoxType;
		private LansaRel.Controls.CommentListView listViewVersions;
		private System.Windows.Forms.ColumnHeader chComment;
		private System.Windows.Forms.ColumnHeader chVersion;
		private System.Windows.Forms.ColumnHeader chDate;
		private System.Windows.Forms.ColumnHeader chUser;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenu contextMenuVersions;

		/// <summary>
		/// Supplies Document0, ePeer and fInfo, and has its own Changed flag, which is set together
		/// with this page's.
		/// </summary>
		private PropertiesForm parent;
		/// <summary>
		/// Set by removals or comment edits and cleared only by Apply.
		/// </summary>
		private bool Changed;
		/// <summary>
		/// Makes FillData load the data only once.
		/// </summary>
		private bool Filled;
		/// <summary>
		/// Master list of versions that rows are built from, so a removed version must leave it to
		/// stay hidden after a filter change.
		/// </summary>
		private ArrayList AllVersions;
		/// <summary>
		/// DocumentVersion values that Apply will collapse.
		/// </summary>
		private ArrayList RemovedVersions;
		/// <summary>
		/// Maps a Version to its edited comment, which replaces Ver.Comment whenever rows are
		/// rebuilt.
		/// </summary>
		private Hashtable VersionsComment;
		//-----------------------------------------------

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.buttonExport = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonOpen = new System.Windows.Forms.Button();
			this.comboBoxType = new System.Windows.Forms.ComboBox();
			this.listViewVersions = new LansaRel.Controls.CommentListView();
			this.chVersion = new System.Windows.Forms.ColumnHeader();
			this.chDate = new System.Windows.Forms.ColumnHeader();
			this.chUser = new System.Windows.Forms.ColumnHeader();
			this.chComment = new System.Windows.Forms.ColumnHeader();
			this.contextMenuVersions = new System.Windows.Forms.ContextMenu();
			this.SuspendLayout();
			// 
			// buttonExport
			// 
			this.buttonExport.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonExport.Location = new System.Drawing.Point(258, 5);
			this.buttonExport.Name = "buttonExport";
			this.buttonExport.TabIndex = 1;
			this.buttonExport.Text = "Export";
			this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
			// 
			// buttonRemove
			// 
			this.buttonRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRemove.Location = new System.Drawing.Point(8, 318);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.TabIndex = 3;
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonVerAction_Click);
			// 
			// buttonOpen
			// 
			this.buttonOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOpen.Location = new System.Drawing.Point(258, 318);
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.TabIndex = 4;
			this.buttonOpen.Text = "Open";
			this.buttonOpen.Click += new System.EventHandler(this.buttonVerAction_Click);
			// 
			// comboBoxType
			// 
			this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxType.Location = new System.Drawing.Point(8, 8);
			this.comboBoxType.Name = "comboBoxType";
			this.comboBoxType.Size = new System.Drawing.Size(92, 21);
			this.comboBoxType.TabIndex = 0;
			// 
			// listViewVersions
			// 
			this.listViewVersions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								this.chVersion,
																								this.chDate,
																								this.chUser,
																								this.chComment});
			this.listViewVersions.Comparer = null;
			this.listViewVersions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listViewVersions.FullRowSelect = true;
			this.listViewVersions.GridLines = true;
			this.listViewVersions.HeaderContextMenu = null;
			this.listViewVersions.HideSelection = false;
			this.listViewVersions.Location = new System.Drawing.Point(8, 32);
			this.listViewVersions.Name = "listViewVersions";
			this.listViewVersions.Size = new System.Drawing.Size(325, 278);
			this.listViewVersions.SortCol = 1;
			this.listViewVersions.SortOrder = System.Windows.Forms.SortOrder.Descending;
			this.listViewVersions.TabIndex = 2;
			this.listViewVersions.View = System.Windows.Forms.View.Details;
			this.listViewVersions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewVersions_KeyDown);
			this.listViewVersions.DoubleClick += new System.EventHandler(this.listViewVersions_DoubleClick);
			this.listViewVersions.SelectedIndexChanged += new System.EventHandler(this.listViewVersions_SelectedIndexChanged);
			this.listViewVersions.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewVersions_MouseUp);
			this.listViewVersions.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewVersions_KeyUp);
			// 
			// chVersion
			// 
			this.chVersion.Text = "Version";
			this.chVersion.Width = 40;
			// 
			// chDate
			// 
			this.chDate.Text = "Date";
			this.chDate.Width = 125;
			// 
			// chUser
			// 
			this.chUser.Text = "User";
			this.chUser.Width = 75;
			// 
			// chComment
			// 
			this.chComment.Text = "Comment";
			this.chComment.Width = 80;
			// 
			// VersionsPage
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.buttonExport,
																		  this.buttonRemove,
																		  this.buttonOpen,
																		  this.comboBoxType,
																		  this.listViewVersions});
			this.Name = "VersionsPage";
			this.Size = new System.Drawing.Size(336, 352);
			this.ResumeLayout(false);

		}
		#endregion

		//-----------------------------------------------

		public VersionsPage(PropertiesForm parent)
		{
			this.parent = parent;

			InitializeComponent();

			// Index 3 is the Comment column in the order Version, Date, User, Comment.
			listViewVersions.CommentColumnIndex = 3;
			listViewVersions.MaxCommentLength = LansaRel.Core.Environment.MaxCommentLength;
			listViewVersions.OnCommentChanged += new LansaRel.Controls.CommentListView.CommentChanged(this.listViewVersions_OnVersionCommentChanged); 

			this.AllVersions = new ArrayList();
			this.RemovedVersions = new ArrayList();
			this.VersionsComment = new Hashtable();

			// Localize window test
			buttonExport.Text = RC.Labels.Export;
			buttonOpen.Text = RC.Labels.Open;
			buttonRemove.Text = RC.Labels.Remove;
			chVersion.Text = RC.PropertiesDialog.VersionsVersion;
			chDate.Text = RC.PropertiesDialog.VersionsDate;
			chUser.Text = RC.PropertiesDialog.VersionsActor;
			chComment.Text = RC.PropertiesDialog.VersionsComment;
			// With SortCol 1 and descending order set in InitializeComponent, the list starts
			// sorted on the Date column, which uses the numeric format.
			this.listViewVersions.SetColumnsFormat(new SortedListViewFormatType[]{SortedListViewFormatType.String, SortedListViewFormatType.Numeric, SortedListViewFormatType.String, SortedListViewFormatType.String});

			// Index 0 is all versions, 1 is major and 2 is minor, matching the checks in
			// UpdateVersionsTabPage.
			this.comboBoxType.Items.Add(RC.PropertiesDialog.ALLVersions);
			this.comboBoxType.Items.Add(RC.PropertiesDialog.MajorVersions);
			this.comboBoxType.Items.Add(RC.PropertiesDialog.MinorVersions);
			this.comboBoxType.SelectedIndex = 0;

			buttonOpen.Enabled = buttonRemove.Enabled = false;
		}
		//-----------------------------------------------

		#region IPropertyPage Members

		public void FillData()
		{
			if (Filled)
				return;
			Filled = true;

			Cursor.Current = Cursors.WaitCursor;
			listViewVersions.BeginUpdate();
			// Always loads every version, and filtering happens locally.
			this.AllVersions = parent.Document0.EnumVersions(eVersions.All).GetArrayList();

			// Gets the list's header control and gives it a smaller font than the list's 9.75 pt;
			// the lParam of 1 asks for a redraw.
			IntPtr hListHeader = (IntPtr)User.API.SendMessage(listViewVersions.Handle, User.Msg.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
			User.API.SendMessage(hListHeader, User.Msg.WM_SETFONT, new Font("Microsoft Sans Serif", 8.25F).ToHfont(), (IntPtr)1);

			this.UpdateVersionsTabPage();

			// Attached only after the first build, so the selection set in the constructor does
			// not rebuild rows before any data is loaded.
			comboBoxType.SelectedIndexChanged += new EventHandler(comboBoxType_SelectedIndexChanged);

			listViewVersions.EndUpdate();
			Cursor.Current = Cursors.Default;

			// Selecting the first row raises SelectedIndexChanged, which sets the button states.
			if (listViewVersions.Items.Count > 0)
			{
				listViewVersions.Items[0].Focused = true;
				listViewVersions.Items[0].Selected = true;
			}
			listViewVersions.SortList();
			listViewVersions.Focus();
		}
		//-----------------------------------------------

		#endregion

		#region Events Handling
		private void buttonExport_Click(object sender, System.EventArgs e)
		{
			// Slashes in the short date are replaced with dashes because '/' cannot appear in a
			// file name.
			string FileName = string.Format(RC.PropertiesDialog.ExportVersionsName, 
						parent.Document0.Name, System.DateTime.Now.ToString("d").Replace("/", "-"));

			HistoryPage.ExportList(listViewVersions, FileName);
		}
		//-----------------------------------------------

		private void listViewVersions_DoubleClick(object sender, System.EventArgs e)
		{
			System.Drawing.Point p = listViewVersions.PointToClient(Cursor.Position);
			ListViewItem item = listViewVersions.GetItemAt(p.X, p.Y);
			if (item == null)
				return;

			// Sums the widths of every column except the last (Comment) and subtracts the
			// horizontal scroll position, giving the left edge of the comment column: for example
			// 40+125+75 = 240, and scrolled by 30 the edge is 210, so a click at x=220 edits the
			// comment.
			int Width = 0;			
			for (int i = 0; i < listViewVersions.Columns.Count - 1; i++)
			{
				Width += listViewVersions.Columns[i].Width;
			}
			Width -= User.API.GetScrollPos(listViewVersions.Handle, 0);

			if (p.X > Width)
			{
				this.listViewVersions.ShowEditOnItem(item, true);
				return;
			}
			// A double-click anywhere else on a row opens the selected versions.
			this.buttonVerAction_Click(buttonOpen, e);
		}		
		//-----------------------------------------------
		private void listViewVersions_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.contextMenuVersions.MenuItems.Clear();
			// The Apps key shows the menu only when something is selected, because Open is enabled
			// exactly then.
			if ( (e.KeyData == Keys.Apps) && buttonOpen.Enabled)
			{
				this.contextMenuVersions.MenuItems.Add(RC.ContextMenu.Open, new EventHandler(OnContextMenuVersion));
				if (buttonRemove.Enabled)
					this.contextMenuVersions.MenuItems.Add(buttonRemove.Text, new EventHandler(OnContextMenuVersion)); 

				// Anchors the menu to the focused row, or to the first selected row, offset 10 px
				// into it.
				ListViewItem anchor = (listViewVersions.FocusedItem != null) ? listViewVersions.FocusedItem : listViewVersions.SelectedItems[0];
				Rectangle rect = listViewVersions.GetItemRect(anchor.Index);
				this.contextMenuVersions.Show(listViewVersions, new Point(rect.X + 10, rect.Y + 10));
				return;
			}
			if ( (e.KeyData == Keys.F2) && (listViewVersions.FocusedItem != null) ) 
			{
				this.listViewVersions.ShowEditOnItem(listViewVersions.FocusedItem, true);
			}
		}
		//-----------------------------------------------
		private void listViewVersions_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Delete goes through the Remove button, so the same confirmation applies.
			if ( (e.KeyData == Keys.Delete) && (buttonRemove.Enabled) )
			{
				buttonRemove.PerformClick();
			}
		}
		//-----------------------------------------------
		private void listViewVersions_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.contextMenuVersions.MenuItems.Clear();
			if ( e.Button == MouseButtons.Right && buttonOpen.Enabled)
			{
				this.contextMenuVersions.MenuItems.Add(RC.ContextMenu.Open, new EventHandler(OnContextMenuVersion));
				if (buttonRemove.Enabled)
					this.contextMenuVersions.MenuItems.Add(buttonRemove.Text, new EventHandler(OnContextMenuVersion)); 

				this.contextMenuVersions.Show(this.listViewVersions, new Point(e.X, e.Y));
			}
		}
		//-----------------------------------------------

		private void comboBoxType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateVersionsTabPage();		
		}
		//-----------------------------------------------

		private void listViewVersions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateVersionButtonsState();
		}
		//-----------------------------------------------

		private void buttonVerAction_Click(object sender, System.EventArgs e)
		{
			int ItemIndex = 0;
			// Buttons are identified by Name and menu items by Text, and any sender that is not
			// Open counts as a removal.
			string SenderName = (sender is Button) ? (sender as Button).Name : (sender as System.Windows.Forms.MenuItem).Text;
			bool Open = (SenderName == "buttonOpen" || SenderName == RC.ContextMenu.Open); 

			// Closes any open in-place comment editor before acting.
			listViewVersions.ShowEditOnItem(null, false);
			if (!Open) // if remove
			{
				string Msg = listViewVersions.SelectedItems.Count > 1 
					? string.Format(RC.Messages.RemoveVersionsConfirm, listViewVersions.SelectedItems.Count)  
					: string.Format(RC.Messages.RemoveVersionConfirm, listViewVersions.SelectedItems[0].Text);

				if (MessageBox.Show(Msg, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
					return;
			}
			foreach (ListViewItem item in listViewVersions.SelectedItems)
			{
				Version Ver = ((Version)item.Tag);
				if (Open)
				{
					// The first version that fails to open (a null result) stops the loop, so the
					// remaining selected versions are not opened.
					if (LansaRel.Explorer.ContextMenu.DoOpenVersion(
						new PIDLDATA(parent.Document0.Name, parent.Document0.ID, 0L, 0, 0, 0), 
						((Version)item.Tag), parent.fInfo.FullyQualifiedPath, 1024) == null)
					{
						break;
					}
				}
				else  
				{
					// Removal is only staged: the version number is kept for Apply, and the
					// Version leaves AllVersions so later filter rebuilds leave it out.
					RemovedVersions.Add(Ver.DocumentVersion);
					AllVersions.Remove(Ver);

					ItemIndex = item.Index;
					item.Remove(); 
					parent.Changed = Changed = true;
				}
			}
			
			// Selects the row now at the last removed index, or the one before it if that index is
			// past the end: with 5 rows, removing index 4 leaves 4 rows, so index 3 is selected.
			if (listViewVersions.SelectedItems.Count == 0 && listViewVersions.Items.Count > 0)
			{
				listViewVersions.Items[ (listViewVersions.Items.Count > ItemIndex) ? ItemIndex : ItemIndex - 1].Selected = true;
			}
		}
		#endregion

		//-----------------------------------------------

		private void UpdateVersionsTabPage()
		{
			listViewVersions.BeginUpdate();

			// Combo index 0 shows both kinds, 1 shows only major versions and 2 shows only minor
			// versions.
			bool Major = comboBoxType.SelectedIndex == 0 || comboBoxType.SelectedIndex == 1;
			bool Minor = comboBoxType.SelectedIndex == 0 || comboBoxType.SelectedIndex == 2;
			listViewVersions.Items.Clear();

			foreach (Version Ver in AllVersions)
			{
				if ( (Ver.IsMajor && Major) || (!Ver.IsMajor && Minor))
				{
					ListViewItem item = new ListViewItem(Ver.ActorName);
					// A staged comment edit overrides the stored comment.
					item.SubItems.Add(VersionsComment.Contains(Ver) ? VersionsComment[Ver].ToString():Ver.Comment); 

					// The two inserts at position 0 turn [Actor, Comment] into [Version, Date,
					// Actor, Comment], matching the column order; each inserted subitem also
					// carries a sort value (the version number or the date's Ticks).
					item.SubItems.Insert(0, new ListViewSubItemEx(Ver.Date.ToString("G"), Ver.Date.Ticks));
					item.SubItems.Insert(0, new ListViewSubItemEx(Version.Trim(Ver.DocumentVersion), Ver.DocumentVersion));
					// The Version in Tag is what the action and comment handlers work on.
					item.Tag = Ver;
					item.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
					listViewVersions.Items.Add(item);
				}
			}
			this.UpdateVersionButtonsState();
			listViewVersions.EndUpdate();
			listViewVersions.SortList();
		}
		//-----------------------------------------------

		private void UpdateVersionButtonsState()
		{			
			// Remove needs a document that is not checked out, the PermanentlyDeleteVersions
			// privilege and a selection.
			buttonRemove.Enabled = parent.Document0.Status != eDocumentStatus.CheckedOut 
				&& parent.ePeer.HasPrivilage(ePrivilege.PermanentlyDeleteVersions) && listViewVersions.SelectedItems.Count > 0;
			buttonOpen.Enabled = listViewVersions.SelectedItems.Count > 0;  

			// Compares against all versions, not the visible rows: with 3 versions in total and
			// the minor filter showing 2, selecting both still leaves Remove enabled.
			if (AllVersions.Count == listViewVersions.SelectedItems.Count)
			{
				buttonRemove.Enabled = false;
			}
		}
		//-----------------------------------------------

		private void OnContextMenuVersion(object sender, System.EventArgs e)
		{
			buttonVerAction_Click(sender, e);
		}
		//-----------------------------------------------

		private void listViewVersions_OnVersionCommentChanged(int index, string comment)
		{
			// Keyed by the row's Version, so repeated edits overwrite the earlier ones.
			VersionsComment[ listViewVersions.Items[index].Tag] = comment;
			parent.Changed = Changed  = true;
		}
		//-----------------------------------------------

		#region IPropertyPage Members

		public int GetApplyProgressCount()
		{
			// This page adds no progress steps.
			return 0;
		}

		public bool Apply()
		{
			if (Changed)
			{
				// Iterates over a clone because the loop removes keys from the original table.
				foreach (Version ver in ((Hashtable)this.VersionsComment.Clone()).Keys)
				{
					ver.Comment = this.VersionsComment[ver].ToString();
					VersionsComment.Remove(ver);
				}

				// Each entry is removed only after its Collaps call returns, so an exception
				// leaves it and the later entries pending, and Changed stays true.
				while (RemovedVersions.Count > 0)
				{
					parent.Document0.Collaps(RemovedVersions[0].ToString(), false);
					RemovedVersions.RemoveAt(0);
				}
				Changed = false;
			}
			return true;
		}

		#endregion
	}
}
