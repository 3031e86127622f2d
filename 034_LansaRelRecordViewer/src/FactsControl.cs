/*
 * A WinForms panel that lists the facts of the parent view's record in a details ListView and lets
 * the user create, open, rename and delete them. CreateViewWindow builds that ListView, and until
 * it runs viewWindow is null and FillList does nothing. Changes are written to
 * Parent.lansaRelRecord.Facts, then the list is either rebuilt by FillList, which selects the
 * affected fact by the full path kept in each item's Tag, or edited in place. Create and Open both
 * show a FactView dialog wired to the same save and validation handlers, which tell a new fact
 * from an edited one by whether the dialog's Tag is null. The side panel's radio buttons switch
 * between a flat list and grouping by first letter.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace LansaRel.Record.Viewer {
	internal class FactsControl : RecordViewItemControl, ICustomView {
		/// <summary>
		/// Created by CreateViewWindow; every handler that touches the list depends on it.
		/// </summary>
		private ListView viewWindow = null;
		private System.ComponentModel.IContainer components;
		private LansaRel.Controls.GradientLable label2;
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.RadioButton radioButton2;
		private AutoSizableTreeView treeView1;
		private ScrollableUserControl panel1;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
		/// <summary>
		/// Read by FillList: -1 gives a flat list, 0 groups items by the upper-cased first letter
		/// of the fact name.
		/// </summary>
		private int groupBy = -1;
		private System.Windows.Forms.ContextMenuStrip contextMenuFactList;
		private System.Windows.Forms.ToolStripMenuItem propertiesMenuItemFactList;
		private System.Windows.Forms.ToolStripMenuItem deleteMenuItemFactList;
		private System.Windows.Forms.ToolStripMenuItem newFactMenuItemFactList;
		private System.Windows.Forms.ToolStripSeparator sep1MenuItemFactList;
		private System.Windows.Forms.ToolStripMenuItem findTargetMenuItemFactList;
		private System.Windows.Forms.ToolStripMenuItem renameMenuItemFactList;
		private LansaRel.Controls.GradientLable label1;
		/// <summary>
		/// The designer wires only the link label and radio buttons, so the context menu handlers
		/// are attached here; the tree holds a single root node and the header labels and view
		/// options start hidden.
		/// </summary>
		public FactsControl(LansaRelRecordView Parent) :base(Parent) {
			InitializeComponent();
			label1.Visible = label2.Visible = flowLayoutPanel1.Visible = false;
			treeView1.ImageList = new ImageList();
			treeView1.ImageList.Images.Add("FactIcon", new Icon(RC.IconPath+"Audit.ico"));
            // Image index 0 refers to the FactIcon just added to the tree's image list.
            treeView1.Nodes.Add(null, RC.MainLayout.Facts, 0);
            treeView1.Initialize();

			radioButton1.Text = "Icons";
			radioButton2.Text = "By Name"; 
			linkLabel1.Text = RC.ContextMenu.NewFact;

			propertiesMenuItemFactList.Text = RC.ContextMenu.Properties;
			deleteMenuItemFactList.Text = RC.ContextMenu.Delete;
			newFactMenuItemFactList.Text = RC.ContextMenu.NewFact;
			findTargetMenuItemFactList.Text = RC.ContextMenu.FindTarget;
			renameMenuItemFactList.Text = RC.ContextMenu.Rename;

			propertiesMenuItemFactList.Click += new System.EventHandler(openMenuItemFactList_Click);
			deleteMenuItemFactList.Click += new System.EventHandler(deleteMenuItemFactList_Click);
			newFactMenuItemFactList.Click += new System.EventHandler(newFactMenuItemFactList_Click);
			findTargetMenuItemFactList.Click += new System.EventHandler(findTargetMenuItemFactList_Click);
			renameMenuItemFactList.Click += new System.EventHandler(renameMenuItemFactList_Click);
			contextMenuFactList.Opening += new CancelEventHandler(contextMenuFactList_Opening);
		}

		#region ICustomView Members

		/// <summary>
		/// An empty selection path makes FillList select the first item.
		/// </summary>
		public void RefreshData() {
			FillList("");
		}

		public void SelectItem(string name) {
			return;
		}

		#endregion

		#region virtual
		public Control CreateViewWindow() {
			viewWindow = new ListView();
			viewWindow.Name = "listView1";
			viewWindow.BorderStyle = BorderStyle.FixedSingle;
			viewWindow.ShowGroups = false;
			viewWindow.FullRowSelect = true;
			viewWindow.LabelEdit = true;
			viewWindow.Columns.Add(RC.Labels.Name, 200, HorizontalAlignment.Left);
			viewWindow.Columns.Add(RC.Labels.Size, 60, HorizontalAlignment.Right);
			viewWindow.Columns.Add(RC.Labels.DateModified, 160, HorizontalAlignment.Left);
			viewWindow.View = View.Details;
			viewWindow.SmallImageList = new ImageList();
			viewWindow.SmallImageList.Images.Add("FactIcon", new Icon(RC.IconPath+"Audit.ico"));
			viewWindow.LargeImageList = new ImageList();
			viewWindow.LargeImageList.Images.Add("FactIcon", new Icon(RC.IconPath+"Audit.ico"));
			viewWindow.ContextMenuStrip = contextMenuFactList;
			// This group sits at index 0, which FillList uses for names that do not start with a
			// letter.
			viewWindow.Groups.Add("Other", "Other");
			if(treeView1.SelectedNode == null) {
				treeView1.SelectedNode = treeView1.Nodes[0];
			}
			// The list is filled before the edit and key handlers are attached.
			FillList("");

			viewWindow.DoubleClick += new EventHandler(viewWindow_DoubleClick);
			viewWindow.KeyDown +=new KeyEventHandler(viewWindow_KeyDown);
			viewWindow.BeforeLabelEdit += new LabelEditEventHandler(viewWindow_BeforeLabelEdit);
			viewWindow.AfterLabelEdit += new LabelEditEventHandler(viewWindow_AfterLabelEdit);

			return viewWindow;
		}

		/// <summary>
		/// If CheckPreview throws, the in-place rename is refused instead of showing an error.
		/// </summary>
		private void viewWindow_BeforeLabelEdit(object sender, LabelEditEventArgs e) {
			try {
				Parent.CheckPreview();
			}
			catch {
				e.CancelEdit = true;
			}
		}

		private void viewWindow_AfterLabelEdit(object sender, LabelEditEventArgs e) {
			try {
				// A null label means the edit was aborted; blank or unchanged names are also
				// rejected so no rename is attempted.
				if(e.Label == null || e.Label.Trim().Length == 0 || e.Label.Trim() == viewWindow.SelectedItems[0].Text) {
					e.CancelEdit = true;
					return;
				}
				// The Tag holds the full path; the rename keeps the fact in its folder, and the
				// Tag is updated so later lookups use the new name.
				Fact fact = Parent.lansaRelRecord.Facts[viewWindow.SelectedItems[0].Tag as string];
				Parent.lansaRelRecord.Facts.RenameFact(fact, GetRootPath(fact.Name), e.Label);
				viewWindow.SelectedItems[0].Tag = fact.Name;
			}
			catch(Exception er) {
				// The edit is cancelled and reopened so the user can correct the name after seeing
				// the error.
				e.CancelEdit = true;
				ExceptionWrapper.ShowExp(er);
				viewWindow.SelectedItems[0].BeginEdit();
			}
		}
		#endregion

		#region events
		/// <summary>
		/// The menu is rebuilt on each opening: one selected item gets the full set, several get
		/// only Delete, and none gets only New Fact.
		/// </summary>
		private void contextMenuFactList_Opening(object sender, CancelEventArgs e) {
			contextMenuFactList.Items.Clear();
			if(viewWindow.SelectedItems.Count > 0) {
				if(viewWindow.SelectedItems.Count == 1) {
					contextMenuFactList.Items.AddRange(new ToolStripItem[] {deleteMenuItemFactList, renameMenuItemFactList, findTargetMenuItemFactList, sep1MenuItemFactList, propertiesMenuItemFactList});
				}
				else {
					contextMenuFactList.Items.Add(deleteMenuItemFactList);
				}
			}
			else {
				contextMenuFactList.Items.Add(newFactMenuItemFactList);
			}
		}

		private void newFactMenuItemFactList_Click(object sender, EventArgs e){
			Create();
		}

		private void deleteMenuItemFactList_Click(object sender, EventArgs e) {
			Delete();
		}

		private void openMenuItemFactList_Click(object sender, EventArgs e) {
			Open();
		}

		private void findTargetMenuItemFactList_Click(object sender, EventArgs e) {
			// Passes the selected fact's full path, not its display name, to the parent.
			Parent.SelectPane(1, viewWindow.SelectedItems[0].Tag as string);
		}

		private void renameMenuItemFactList_Click(object sender, System.EventArgs e) {
			if(viewWindow.SelectedItems.Count > 0) {
				viewWindow.SelectedItems[0].BeginEdit();
			}
		}

		private void viewWindow_KeyDown(object sender, KeyEventArgs e) {
			switch(e.KeyData) {
				case Keys.Delete :
					Delete();
					break;
				case Keys.Enter :
					Open();
					break;
				case Keys.F2 :
					if(viewWindow.SelectedItems.Count > 0) {
						viewWindow.SelectedItems[0].BeginEdit();
					}
					break;
			};
		}

		private void viewWindow_DoubleClick(object sender, EventArgs e) {
			Open();
		}

		private void radioButton1_CheckedChanged(object sender, EventArgs e) {
			if(radioButton1.Checked) {
				groupBy = -1;
				viewWindow.ShowGroups = false;
			}
		}

		/// <summary>
		/// Groups are assigned when items are created, so switching to grouping needs a full
		/// rebuild; switching back only hides the groups.
		/// </summary>
		private void radioButton2_CheckedChanged(object sender, EventArgs e) {
			if(radioButton2.Checked) {
				groupBy = 0;
				viewWindow.ShowGroups = true;
				FillList("");
			}
		}

		private void linkLabel1_Click(object sender, EventArgs e) {
			Create();
		}
		#endregion

		#region Actions
		/// <summary>
		/// The dialog's Tag is set to the fact's full name, which makes factView_Saved treat the
		/// save as an edit. The description is loaded from the record only once and then cached on
		/// the fact.
		/// </summary>
		private void Open() {
			try {
				if(viewWindow.SelectedItems.Count > 0) {
					Parent.CheckPreview();
					LansaRel.Record.Viewer.Dialogs.FactView fv = new LansaRel.Record.Viewer.Dialogs.FactView();
					fv.OnValidation += new LansaRel.Record.Viewer.Dialogs.FactView.Validation(factView_OnValidation);
					fv.Saved += new LansaRel.Record.Viewer.Dialogs.FactView.SavedEventHandler(factView_Saved);
					Fact fact = Parent.lansaRelRecord.Facts[viewWindow.SelectedItems[0].Tag as string];
					fv.FactName = Path.GetFileName(fact.Name);
					fv.FactFolder = GetRootPath(fact.Name);
					fv.FactCreationDate = fact.CreationDate;
					fv.FactIcon = (Bitmap)treeView1.ImageList.Images["FactIcon"];
					if(fact.Description == null) {
						fact.Description = Parent.lansaRelRecord.GetDescriptionFact(fact.Name);
					}
					fv.FactDescription = fact.Description;
					fv.Tag = fact.Name;
					fv.ShowDialog();
				}
			}
			catch(Exception er) {
				ExceptionWrapper.ShowExp(er);
			}
		}

		private void factView_Saved(object sender, System.EventArgs args) {
			Dialogs.FactView fv = sender as Dialogs.FactView;
			string fullName;
			// A null Tag means the dialog came from Create.
			if(fv.Tag == null) { // new 
				Fact newFact = new Fact(fv.FactName, fv.FactDescription, new StatementCollection());
				Parent.lansaRelRecord.Facts.Add(newFact);
				fv.FactFolder = GetRootPath(newFact.Name);
				fullName = newFact.Name;
			}
			else { // edit
				Fact oldFact = Parent.lansaRelRecord.Facts[fv.Tag as string];
				// The stored name is the folder and file name joined by '/', for example folder
				// "a" and name "b" give "a/b"; the rename runs only when that differs.
				if(oldFact.Name != (fv.FactFolder + "/" + fv.FactName)) {
					Parent.lansaRelRecord.Facts.RenameFact(oldFact, fv.FactFolder, fv.FactName);
				}
				oldFact.Description = fv.FactDescription; //set new desciption
				fullName = oldFact.Name;
			}
			// Rebuilds and selects the saved fact; storing the name in Tag makes a later save from
			// the same dialog an edit of that fact.
			FillList(fullName);
			fv.Tag = fullName;
		}

		/// <summary>
		/// Reports a problem by throwing: first a name already in the collection, then a name
		/// containing any character from invalidFileChars.
		/// </summary>
		private void factView_OnValidation(string name) {
			if(Parent.lansaRelRecord.Facts[name] != null) {
				throw new Exception(LansaRel.Record.RC.Messages.DuplicateFact);
			}
			if(name.IndexOfAny(RC.Consts.invalidFileChars.ToCharArray()) != -1) {
				throw new Exception(LansaRel.Record.RC.Messages.InvalidCharInFactName + "\n" + RC.Consts.invalidFileChars);
			}
		}

		/// <summary>
		/// Asks for confirmation, naming the count for several items or the file name for one, then
		/// removes each fact from the record before removing its list item.
		/// </summary>
		private void Delete() {
			try {
				if(viewWindow.SelectedItems.Count > 0) {
					Parent.CheckPreview();
					if(viewWindow.SelectedItems.Count > 1) {
						if(DialogResult.Yes == MessageBox.Show(string.Format(RC.Messages.DeleteConfirm, string.Format(RC.Messages.MultipleItemsConfirmPostfix, viewWindow.SelectedItems.Count)), RC.MainLayout.RecordViewer, MessageBoxButtons.YesNo, MessageBoxIcon.Question)) {
							foreach(ListViewItem lvi in viewWindow.SelectedItems) {
								Parent.lansaRelRecord.Facts.RemoveFact(lvi.Tag as string);
								lvi.Remove();
							}
						}
					}
					else {
						if(DialogResult.Yes == MessageBox.Show(string.Format(RC.Messages.DeleteConfirm, string.Format(RC.Messages.SingleItemConfirmPostfix, Path.GetFileName(viewWindow.SelectedItems[0].Tag as string))), RC.MainLayout.RecordViewer, MessageBoxButtons.YesNo, MessageBoxIcon.Question)) {
							Parent.lansaRelRecord.Facts.RemoveFact(viewWindow.SelectedItems[0].Tag as string);
							viewWindow.SelectedItems[0].Remove();
						}
					}
				}
			}
			catch(Exception er) {
				ExceptionWrapper.ShowExp(er);
			}
		}

		/// <summary>
		/// Builds a default name that no top-level fact already uses. With a menu text of "&amp;New
		/// Fact" the base is "New Fact"; if that exists it tries "New Fact (2)", then "(3)",
		/// restarting the scan after each change. Matching ignores case and a trailing '\r'. The
		/// dialog's Tag stays null, so saving adds a new fact.
		/// </summary>
		private void Create() {
			try {
				Parent.CheckPreview();
				LansaRel.Record.Viewer.Dialogs.FactView fv = new LansaRel.Record.Viewer.Dialogs.FactView();
				fv.OnValidation += new LansaRel.Record.Viewer.Dialogs.FactView.Validation(factView_OnValidation);
				fv.Saved += new LansaRel.Record.Viewer.Dialogs.FactView.SavedEventHandler(factView_Saved);
				string path = "";
				string name = "";
				string nameproto = RC.ContextMenu.NewFact;
				nameproto = nameproto.Replace("&", "");
				name = nameproto;
				int counter = 2;
				bool exists = true;
				while(exists) {
					exists = false;
					foreach(string fileName in GetFacts(path)) {
						if(string.Compare(fileName.TrimEnd('\r'), name, true) == 0) {
							name = string.Format(nameproto + " ({0})", counter++);
							exists = true;
							break;
						}
					}
				}
				fv.FactName = path + name;
				fv.FactCreationDate = System.DateTime.Now;
				fv.FactIcon = (Bitmap)treeView1.ImageList.Images["FactIcon"];
				fv.ShowDialog();
			}
			catch(Exception er) {
				ExceptionWrapper.ShowExp(er);
			}
		}
		#endregion
		#region Implementation
		/// <summary>
		/// Returns the full names of facts directly inside a folder, not in subfolders. For "x" the
		/// prefix becomes "x/", so "x/a" is kept and "x/a/b" is not; for "" the prefix trims back
		/// to empty and only names without '/' are kept. A null collection gives an empty list.
		/// </summary>
		private ArrayList GetFacts(string directory) {
			if(Parent.lansaRelRecord.Facts == null) {
				return new ArrayList();
			}
			ArrayList files = new ArrayList();
			if(!directory.EndsWith("/")) {
				directory += "/";
			}
			directory = directory.TrimStart('/');
			foreach(Fact fact in Parent.lansaRelRecord.Facts) {
				if(fact.Name.StartsWith(directory)) {
					string partName = fact.Name;
					if(directory.Length != 0) {
						partName = partName.Remove(0, directory.Length);
					}
					if(partName.Length != 0 && partName.IndexOf('/') == -1) {
						files.Add(fact.Name);
					}
				}
			}
			return files;
		}

		/// <summary>
		/// Rebuilds every item from the record; selectItemPath is compared with each fact's full
		/// path to choose the selected item.
		/// </summary>
		private void FillList(string selectItemPath) {
			if(viewWindow == null) {
				return;
			}
			viewWindow.Items.Clear();
			// The list is already cleared, so an empty record leaves it empty.
			if(Parent.lansaRelRecord.Facts.Count == 0) {
				return;
			}
			viewWindow.SuspendLayout();
			foreach(Fact f in Parent.lansaRelRecord.Facts) {
				string path = f.Name;
				System.Text.StringBuilder szBuf = new System.Text.StringBuilder(64);
				// The size text comes from the shell's KB formatting written into a 64-character
				// buffer.
				LansaRel.Win32.Shell.API.StrFormatKBSize((f as FileFact).Size, szBuf, 64);
				ListViewGroup lvg = null;
				switch(groupBy) {
					case 0:
						// Letter groups are created on demand with the letter as both key and
						// header, so "apple" and "Axe" share group "A".
						if(Char.IsLetter(path[0])) {
							char c = Char.ToUpper(path[0]);
							string charS = c.ToString();
							lvg = viewWindow.Groups[charS];
							if(lvg == null) {
								lvg = viewWindow.Groups.Add(charS, charS);
							}
						}
						else {
							lvg = viewWindow.Groups[0];
						}
						break;
				}
				// The Name column shows only the last path segment, while the Tag keeps the full
				// path used for lookups.
				ListViewItem lvi = viewWindow.Items.Add(new ListViewItem(new string[] {Path.GetFileName(path), szBuf.ToString(),f.ModifiedDate.ToString()}, 0, lvg));
				lvi.Tag = path;
				if(selectItemPath == path) {
					lvi.Selected = true;
				}
			}
			if(groupBy == -1) {
				viewWindow.ShowGroups = false;
			}
			else {
				viewWindow.ShowGroups = true;
			}
			// With no path to select, the first item is selected so the list always has a
			// selection when it has items.
			if(selectItemPath.Length == 0 && viewWindow.Items.Count > 0) {
				viewWindow.Items[0].Selected = true;
			}
			viewWindow.ResumeLayout();
		}
		/// <summary>
		/// Returns the folder part with '/' separators: "a/b/c" gives "a/b", "a/b/" gives "a"
		/// because the trailing '/' is trimmed first, and "c" gives "". Path.GetDirectoryName uses
		/// backslashes on Windows, hence the Replace.
		/// </summary>
		private string GetRootPath(string path) {
			path = path.TrimEnd('/');
			return Path.GetDirectoryName(path).Replace('\\','/');
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ){
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.contextMenuFactList = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.deleteMenuItemFactList = new System.Windows.Forms.ToolStripMenuItem();
			this.newFactMenuItemFactList = new System.Windows.Forms.ToolStripMenuItem();
			this.sep1MenuItemFactList = new System.Windows.Forms.ToolStripSeparator();
			this.propertiesMenuItemFactList = new System.Windows.Forms.ToolStripMenuItem();
			this.findTargetMenuItemFactList = new System.Windows.Forms.ToolStripMenuItem();
			this.renameMenuItemFactList = new System.Windows.Forms.ToolStripMenuItem();
			this.panel1 = new ScrollableUserControl();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.label2 = new LansaRel.Controls.GradientLable();
			this.treeView1 = new AutoSizableTreeView();
			this.label1 = new LansaRel.Controls.GradientLable();
			this.contextMenuFactList.SuspendLayout();
			this.panel1.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// contextMenuFactList
			// 
			this.contextMenuFactList.Items.AddRange(new ToolStripItem[] {
            this.deleteMenuItemFactList,
            this.newFactMenuItemFactList,
            this.sep1MenuItemFactList,
            this.propertiesMenuItemFactList,
            this.findTargetMenuItemFactList,
            this.renameMenuItemFactList});
			this.contextMenuFactList.Name = "contextMenuFactList";
			this.contextMenuFactList.Size = new System.Drawing.Size(153, 142);
			// 
			// deleteMenuItemFactList
			// 
			this.deleteMenuItemFactList.Name = "deleteMenuItemFactList";
			this.deleteMenuItemFactList.Size = new System.Drawing.Size(152, 22);
			this.deleteMenuItemFactList.Text = "&Delete";
			// 
			// newFactMenuItemFactList
			// 
			this.newFactMenuItemFactList.Name = "newFactMenuItemFactList";
			this.newFactMenuItemFactList.Size = new System.Drawing.Size(152, 22);
			this.newFactMenuItemFactList.Text = "&New Fact";
			// 
			// sep1MenuItemFactList
			// 
			this.sep1MenuItemFactList.Name = "sep1MenuItemFactList";
			this.sep1MenuItemFactList.Size = new System.Drawing.Size(149, 6);
			// 
			// propertiesMenuItemFactList
			// 
			this.propertiesMenuItemFactList.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.propertiesMenuItemFactList.Name = "propertiesMenuItemFactList";
			this.propertiesMenuItemFactList.Size = new System.Drawing.Size(152, 22);
			this.propertiesMenuItemFactList.Text = "&Properties";
			// 
			// findTargetMenuItemFactList
			// 
			this.findTargetMenuItemFactList.Name = "findTargetMenuItemFactList";
			this.findTargetMenuItemFactList.Size = new System.Drawing.Size(152, 22);
			this.findTargetMenuItemFactList.Text = "&Find Target";
			// 
			// renameMenuItemFactList
			// 
			this.renameMenuItemFactList.Name = "renameMenuItemFactList";
			this.renameMenuItemFactList.Size = new System.Drawing.Size(152, 22);
			this.renameMenuItemFactList.Text = "&Rename";
			// 
			// panel1
			// 
			this.panel1.AutoScroll = true;
			this.panel1.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
			this.panel1.BackColor = System.Drawing.SystemColors.Window;
			this.panel1.Controls.Add(this.linkLabel1);
			this.panel1.Controls.Add(this.flowLayoutPanel2);
			this.panel1.Controls.Add(this.flowLayoutPanel1);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.treeView1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 18);
			this.panel1.Name = "panel1";
			this.panel1.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.panel1.Size = new System.Drawing.Size(200, 282);
			this.panel1.TabIndex = 1;
			// 
			// linkLabel1
			// 
			this.linkLabel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.linkLabel1.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.linkLabel1.Location = new System.Drawing.Point(0, 74);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Padding = new System.Windows.Forms.Padding(16, 2, 0, 0);
			this.linkLabel1.Size = new System.Drawing.Size(200, 16);
			this.linkLabel1.TabIndex = 6;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "linkLabel1";
			this.linkLabel1.Click += new System.EventHandler(this.linkLabel1_Click);
			// 
			// flowLayoutPanel2
			// 
			this.flowLayoutPanel2.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 72);
			this.flowLayoutPanel2.Name = "flowLayoutPanel2";
			this.flowLayoutPanel2.Size = new System.Drawing.Size(200, 2);
			this.flowLayoutPanel2.TabIndex = 5;
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Controls.Add(this.radioButton1);
			this.flowLayoutPanel1.Controls.Add(this.radioButton2);
			this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 26);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Padding = new System.Windows.Forms.Padding(16, 0, 0, 0);
            this.flowLayoutPanel1.Size = new System.Drawing.Size(200, 46);
			this.flowLayoutPanel1.TabIndex = 4;
			this.flowLayoutPanel1.WrapContents = false;
			// 
			// radioButton1
			// 
			this.radioButton1.AutoSize = true;
			this.radioButton1.Checked = true;
			this.radioButton1.Location = new System.Drawing.Point(19, 3);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(85, 17);
			this.radioButton1.TabIndex = 0;
			this.radioButton1.TabStop = true;
			this.radioButton1.Text = "radioButton1";
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// radioButton2
			// 
			this.radioButton2.AutoSize = true;
			this.radioButton2.Location = new System.Drawing.Point(19, 26);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(85, 17);
			this.radioButton2.TabIndex = 1;
			this.radioButton2.TabStop = true;
			this.radioButton2.Text = "radioButton2";
			this.radioButton2.UseVisualStyleBackColor = true;
			this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
			// 
			// label2
			// 
			this.label2.BackColorGradientBegin = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(218)))), ((int)(((byte)(250)))));
			this.label2.BackColorGradientEnd = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
			this.label2.Dock = System.Windows.Forms.DockStyle.Top;
			this.label2.Location = new System.Drawing.Point(0, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(200, 18);
			this.label2.TabIndex = 3;
			this.label2.Text = "Current View";
			// 
			// treeView1
			// 
			this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeView1.Dock = System.Windows.Forms.DockStyle.Top;
			this.treeView1.HideSelection = false;
			this.treeView1.Location = new System.Drawing.Point(0, 5);
			this.treeView1.Name = "treeView1";
			this.treeView1.Scrollable = false;
			this.treeView1.ShowLines = false;
			this.treeView1.Size = new System.Drawing.Size(200, 3);
			this.treeView1.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.BackColorGradientBegin = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(218)))), ((int)(((byte)(250)))));
			this.label1.BackColorGradientEnd = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(200, 18);
			this.label1.TabIndex = 0;
			this.label1.Text = "All Facts";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// FactsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label1);
			this.Name = "FactsControl";
			this.Size = new System.Drawing.Size(200, 300);
			this.contextMenuFactList.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
}
}
