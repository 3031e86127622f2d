/*
 * Shows the record's Info entries in a details ListView and offers creating, opening, renaming and
 * deleting them, plus a side panel with a root tree node, view options and a "New Info" link.
 * CreateViewWindow builds the list, and every handler then works on that viewWindow. Each edit
 * goes to Parent.lansaRelRecord.Infos, looked up by the item's name text, and then either patches
 * the affected row or rebuilds everything through FillList. The shared groupBy field, set by the
 * radio buttons, decides whether FillList sorts items into first-letter groups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using LansaRel.Controls;
using LansaRel.Record;
using LansaRel.Record.Viewer.Dialogs;

namespace LansaRel.Record.Viewer
{
    internal class InfoControl : RecordViewItemControl, ICustomView
    {
        private ListView viewWindow;
        private IContainer components;
        private RadioButton radioButton1;
        private LinkLabel linkLabel1;
        private FlowLayoutPanel flowLayoutPanel2;
        private RadioButton radioButton2;
        private GradientLable label2;
        private AutoSizableTreeView treeView1;
        private FlowLayoutPanel flowLayoutPanel1;
        private ScrollableUserControl panel1;
        private GradientLable label1;
        private ContextMenuStrip contextMenuInfoList;
        private ToolStripMenuItem propertiesMenuItemInfoList;
        private ToolStripMenuItem deleteMenuItemInfoList;
        private ToolStripMenuItem newInfoMenuItemInfoList;
        private ToolStripSeparator sep1MenuItemInfoList;
        private ToolStripMenuItem renameMenuItemInfoList;
        /// <summary>
        /// Grouping mode read by FillList: -1 leaves items ungrouped, and 0 groups them by the
        /// upper-cased first letter of the name.
        /// </summary>
        private int groupBy = -1;

        public InfoControl(LansaRelRecordView Parent)
            : base(Parent)
        {
            InitializeComponent();

            // Hides the "All Info" header, the "Current View" label and the radio-button panel, so
            // only the tree and the link show at first.
            label1.Visible = label2.Visible = flowLayoutPanel1.Visible = false;

            // Gives the tree a single "Info" root node using image index 0 of its own one-icon
            // image list.
            treeView1.ImageList = new ImageList();
            treeView1.ImageList.Images.Add(new Icon(RC.IconPath + @"Information.ico"));
            treeView1.Nodes.Add(null, "Info", 0);
            treeView1.Initialize();

            radioButton1.Text = "Icons";
            radioButton2.Text = "By Name";
            linkLabel1.Text = "New Info";

            // These menu handlers are wired here, while the designer wires only the link and radio
            // buttons; the Opening handler rebuilds the menu's item list before each display.
            propertiesMenuItemInfoList.Click +=
                new EventHandler(openMenuItemInfoList_Click);
            deleteMenuItemInfoList.Click +=
                new EventHandler(deleteMenuItemInfoList_Click);
            newInfoMenuItemInfoList.Click +=
                new EventHandler(newInfoMenuItemInfoList_Click);
            renameMenuItemInfoList.Click +=
                new EventHandler(renameMenuItemInfoList_Click);
            contextMenuInfoList.Opening +=
                new CancelEventHandler(contextMenuInfoList_Opening);
        }

        #region ICustomView Members

        /// <summary>
        /// Builds a new ListView on each call and replaces viewWindow. Its four columns follow the
        /// order of the sub-item array written by FillList and Open.
        /// </summary>
        public Control CreateViewWindow()
        {
            viewWindow = new ListView();
            viewWindow.Name = "listView1";
            viewWindow.BorderStyle = BorderStyle.FixedSingle;
            viewWindow.ShowGroups = false;
            viewWindow.FullRowSelect = true;
            viewWindow.LabelEdit = true;
            viewWindow.SmallImageList = new ImageList();
            viewWindow.SmallImageList.Images.Add(new Icon(RC.IconPath + @"Information.ico"));
            viewWindow.LargeImageList = new ImageList();
            viewWindow.LargeImageList.Images.Add(new Icon(RC.IconPath + @"Information.ico"));
            viewWindow.Columns.Add("Name", "Name", 100);
            viewWindow.Columns.Add("Description", "Description", 120);
            viewWindow.Columns.Add("Location", "Location", 120);
            viewWindow.Columns.Add("Type", "Type", 50);
            viewWindow.View = View.Details;
            viewWindow.ContextMenuStrip = contextMenuInfoList;
            // Added before any letter group so it sits at Groups[0], the bucket FillList uses for
            // names that do not start with a letter.
            viewWindow.Groups.Add("Other", "Other");
            if (treeView1.SelectedNode == null)
            {
                treeView1.SelectedNode = treeView1.Nodes[0];
            }
            FillList(String.Empty);

            viewWindow.DoubleClick += new EventHandler(viewWindow_DoubleClick);
            viewWindow.KeyDown += new KeyEventHandler(viewWindow_KeyDown);
            viewWindow.AfterLabelEdit += new LabelEditEventHandler(viewWindow_AfterLabelEdit);

            return viewWindow;
        }

        /// <summary>
        /// Rejects a null, blank or unchanged label by cancelling the edit. A name already in Infos
        /// raises an exception, which the catch shows to the user. Otherwise the Info is renamed,
        /// the raw edit is cancelled and the trimmed name is written to the item, so "  Sales "
        /// displays as "Sales".
        /// </summary>
        void viewWindow_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            try
            {
                if (e.Label == null || e.Label.Trim().Length == 0 ||
                      e.Label.Trim() == viewWindow.SelectedItems[0].Text)
                {
                    e.CancelEdit = true;
                    return;
                }

                if (Parent.lansaRelRecord.Infos[e.Label.Trim()] != null)
                {
                    throw (new Exception("A info with the name you specified already exists."));
                }

                // The lookup uses the item's old text, which is still the Info's key at this
                // point; it must run before info.Name changes.
                Info info = Parent.lansaRelRecord.Infos[viewWindow.SelectedItems[0].Text];
                info.Name = e.Label.Trim();
                e.CancelEdit = true;
                viewWindow.SelectedItems[0].Text = info.Name;
            }
            catch (Exception ex)
            {
                e.CancelEdit = true;
                ExceptionWrapper.ShowExp(ex);
            }
        }

        /// <summary>
        /// Clears and refills the menu on each opening. One selected item gets Rename, Delete, a
        /// separator and Properties; several get only Delete; none gets only New Info.
        /// </summary>
        private void contextMenuInfoList_Opening(object sender, CancelEventArgs e)
        {
            contextMenuInfoList.Items.Clear();
            if (viewWindow.SelectedItems.Count > 0)
            {
                if (viewWindow.SelectedItems.Count == 1)
                {
                    contextMenuInfoList.Items.AddRange(new ToolStripItem[]
                  {
                     renameMenuItemInfoList,
                     deleteMenuItemInfoList,
                     sep1MenuItemInfoList,
                     propertiesMenuItemInfoList
                  });
                }
                else
                {
                    contextMenuInfoList.Items.Add(deleteMenuItemInfoList);
                }
            }
            else
            {
                contextMenuInfoList.Items.Add(newInfoMenuItemInfoList);
            }
        }

        private void renameMenuItemInfoList_Click(object sender, EventArgs e)
        {
            if (viewWindow.SelectedItems.Count > 0)
            {
                viewWindow.SelectedItems[0].BeginEdit();
            }
        }

        private void newInfoMenuItemInfoList_Click(object sender, EventArgs e)
        {
            Create();
        }

        private void deleteMenuItemInfoList_Click(object sender, EventArgs e)
        {
            Delete();
        }

        private void openMenuItemInfoList_Click(object sender, EventArgs e)
        {
            Open();
        }

        /// <summary>
        /// KeyData includes modifier keys, so Shift+Delete or Ctrl+Enter match none of these cases.
        /// </summary>
        private void viewWindow_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Delete:
                    Delete();
                    break;

                case Keys.Enter:
                    Open();
                    break;
                case Keys.F2:
                    if (viewWindow.SelectedItems.Count > 0)
                    {
                        viewWindow.SelectedItems[0].BeginEdit();
                    }
                    break;
            }
        }

        private void viewWindow_DoubleClick(object sender, EventArgs e)
        {
            Open();
        }

        /// <summary>
        /// Switching back to "Icons" only hides the groups; items keep their group assignment but
        /// are shown ungrouped without a refill.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked)
            {
                groupBy = -1;
                viewWindow.ShowGroups = false;
            }
        }

        /// <summary>
        /// Refills the list so every item gets a letter group; the groups created here stay in the
        /// ListView after switching back.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton2.Checked)
            {
                groupBy = 0;
                viewWindow.ShowGroups = true;
                FillList(String.Empty);
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Create();
        }

        #endregion

        /// <summary>
        /// Copies the selected Info's fields into the dialog's own Info, so Cancel leaves the
        /// record unchanged. On OK the values are copied back, including Disposal through Set. The
        /// duplicate-name check is hooked to the dialog's validation event.
        /// </summary>
        private void Open()
        {
            if (viewWindow.SelectedItems.Count > 0)
            {
                InfoDlg infoDlg = new InfoDlg();
                infoDlg.OnValidation += new InfoDlg.Validation(dlg_OnValidation);
                Info i = Parent.lansaRelRecord.Infos[viewWindow.SelectedItems[0].Text];
                infoDlg.Info.Name = i.Name;
                infoDlg.Info.Description = i.Description;
                infoDlg.Info.Location = i.Location;
                infoDlg.Info.Type = i.Type;
                infoDlg.Info.Disposal.Set(i.Disposal);
                infoDlg.Info.IsDisposalInherited = i.IsDisposalInherited;

                if (infoDlg.ShowDialog() == DialogResult.OK)
                {
                    i.Name = infoDlg.Info.Name;
                    i.Description = infoDlg.Info.Description;
                    i.Location = infoDlg.Info.Location;
                    i.Type = infoDlg.Info.Type;
                    i.Disposal.Set(infoDlg.Info.Disposal);
                    i.IsDisposalInherited = infoDlg.Info.IsDisposalInherited;

                    // Patches the selected row in place instead of calling FillList, so the
                    // selection and scroll position stay the same.
                    ListViewItem rItem = viewWindow.SelectedItems[0];
                    rItem.SubItems[0].Text = i.Name;
                    rItem.SubItems[1].Text = i.Description;
                    rItem.SubItems[2].Text = i.Location;
                    rItem.SubItems[3].Text = i.Type.ToString();
                }
            }
        }

        /// <summary>
        /// Throws when any Info in the record already has the given name.
        /// </summary>
        private void dlg_OnValidation(Info info)
        {
            if (Parent.lansaRelRecord.Infos[info.Name] != null)
            {
                throw (new Exception("A info with the name you specified already exists."));
            }
        }

        /// <summary>
        /// Asks for confirmation with the item count (for example "delete 3 items?") or the single
        /// item's name. Each item is removed from Infos by its text, then from the list. Any
        /// exception is shown to the user rather than propagated.
        /// </summary>
        private void Delete()
        {
            try
            {
                if (viewWindow.SelectedItems.Count > 0)
                {
                    if (viewWindow.SelectedItems.Count > 1)
                    {
                        if (DialogResult.Yes ==
                            MessageBox.Show(String.Format("Are you sure you want to delete {0} items?",
                              viewWindow.SelectedItems.Count),
                              "LansaRel Record Viewer",
                              MessageBoxButtons.YesNo,
                              MessageBoxIcon.Question))
                        {
                            foreach (ListViewItem item in viewWindow.SelectedItems)
                            {
                                Parent.lansaRelRecord.Infos.Remove(item.Text);
                                item.Remove();
                            }
                        }
                    }
                    else
                    {
                        if (DialogResult.Yes ==
                            MessageBox.Show(String.Format("Are you sure you want to delete '{0}'?",
                              viewWindow.SelectedItems[0].Text),
                              "LansaRel Record Viewer",
                              MessageBoxButtons.YesNo,
                              MessageBoxIcon.Question))
                        {
                            Parent.lansaRelRecord.Infos.Remove(viewWindow.SelectedItems[0].Text);
                            viewWindow.SelectedItems[0].Remove();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionWrapper.ShowExp(e);
            }
        }

        /// <summary>
        /// Opens an empty dialog. On OK the dialog's Info is added to the record and the whole list
        /// is rebuilt; the empty select name means the first row gets selected, not the new one.
        /// </summary>
        private void Create()
        {
            try
            {
                InfoDlg infoCreate = new InfoDlg();
                infoCreate.OnValidation += new InfoDlg.Validation(dlg_OnValidation);
                if (infoCreate.ShowDialog() == DialogResult.OK)
                {
                    Parent.lansaRelRecord.Infos.Add(infoCreate.Info);
                    FillList(String.Empty);
                }
            }
            catch (Exception e)
            {
                ExceptionWrapper.ShowExp(e);
            }
        }

        /// <summary>
        /// Rebuilds all rows from Infos, selects the row whose name equals selectItemName, or the
        /// first row when that argument is empty. It does nothing until CreateViewWindow has set
        /// viewWindow.
        /// </summary>
        private void FillList(String selectItemName)
        {
            if (viewWindow == null)
            {
                return;
            }
            viewWindow.Items.Clear();
            // Returning here, before SuspendLayout, keeps SuspendLayout and ResumeLayout paired on
            // every path.
            if (Parent.lansaRelRecord.Infos.Count == 0)
            {
                return;
            }
            viewWindow.SuspendLayout();
            foreach (Info i in Parent.lansaRelRecord.Infos)
            {
                String key = i.Name;
                ListViewGroup group = null;

                switch (groupBy)
                {
                    case 0:
                        // In letter mode, "budget" and "Bank" both land in group "B", which is
                        // created the first time that key is seen; "_temp" goes to Groups[0], the
                        // "Other" group. Reading key[0] needs a name at least one character long.
                        if (Char.IsLetter(key[0]))
                        {
                            String groupKey = Char.ToUpper(key[0]).ToString();
                            group = viewWindow.Groups[groupKey];
                            if (group == null)
                            {
                                group = viewWindow.Groups.Add(groupKey, groupKey);
                            }
                        }
                        else
                        {
                            group = viewWindow.Groups[0];
                        }
                        break;
                }

                // Image index 0 is the one icon loaded into both image lists in CreateViewWindow.
                ListViewItem iItem = viewWindow.Items.Add(new ListViewItem(new string[] {
                          i.Name,
                          i.Description,
                          i.Location,
                          i.Type.ToString()},
                          0, group));
                if (i.Name == selectItemName)
                {
                    iItem.Selected = true;
                }
            }
            // Keeps ShowGroups in step with groupBy after each rebuild.
            if (groupBy == -1)
            {
                viewWindow.ShowGroups = false;
            }
            else
            {
                viewWindow.ShowGroups = true;
            }
            if (String.IsNullOrEmpty(selectItemName) && viewWindow.Items.Count > 0)
            {
                viewWindow.Items[0].Selected = true;
            }
            viewWindow.ResumeLayout();
        }

        /// <summary>
        /// Rebuilds the list from the record and leaves the first row selected.
        /// </summary>
        public void RefreshData()
        {
            FillList(String.Empty);
        }

        public void SelectItem(string name)
        {
        }

        /// <summary>
        /// The components container owns contextMenuInfoList, which was created with it, so
        /// disposing the container also releases the menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer layout: the "All Info" header sits above a scrolling panel. The panel's
        /// Top-docked children stack as tree, "Current View" label, radio panel, divider strip and
        /// link. The five menu items added here are replaced each time the menu opens. radioButton1
        /// starts checked, which matches groupBy's initial -1.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.contextMenuInfoList = new ContextMenuStrip(this.components);
            this.deleteMenuItemInfoList = new ToolStripMenuItem();
            this.newInfoMenuItemInfoList = new ToolStripMenuItem();
            this.sep1MenuItemInfoList = new ToolStripSeparator();
            this.propertiesMenuItemInfoList = new ToolStripMenuItem();
            this.panel1 = new ScrollableUserControl();
            this.linkLabel1 = new LinkLabel();
            this.flowLayoutPanel2 = new FlowLayoutPanel();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.radioButton1 = new RadioButton();
            this.radioButton2 = new RadioButton();
            this.label2 = new GradientLable();
            this.treeView1 = new AutoSizableTreeView();
            this.label1 = new GradientLable();
            this.renameMenuItemInfoList = new ToolStripMenuItem();
            this.contextMenuInfoList.SuspendLayout();
            this.panel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuInfoList
            // 
            this.contextMenuInfoList.Items.AddRange(new ToolStripItem[] {
                this.deleteMenuItemInfoList,
                this.newInfoMenuItemInfoList,
                this.sep1MenuItemInfoList,
                this.propertiesMenuItemInfoList,
                this.renameMenuItemInfoList});
            this.contextMenuInfoList.Name = "contextMenuInfoList";
            this.contextMenuInfoList.Size = new Size(153, 120);
            // 
            // deleteMenuItemInfoList
            // 
            this.deleteMenuItemInfoList.Name = "deleteMenuItemInfoList";
            this.deleteMenuItemInfoList.Size = new Size(152, 22);
            this.deleteMenuItemInfoList.Text = "Delete";
            // 
            // newInfoMenuItemInfoList
            // 
            this.newInfoMenuItemInfoList.Name = "newInfoMenuItemInfoList";
            this.newInfoMenuItemInfoList.Size = new Size(152, 22);
            this.newInfoMenuItemInfoList.Text = "New Info";
            // 
            // sep1MenuItemInfoList
            // 
            this.sep1MenuItemInfoList.Name = "sep1MenuItemInfoList";
            this.sep1MenuItemInfoList.Size = new Size(149, 6);
            // 
            // propertiesMenuItemInfoList
            // 
            this.propertiesMenuItemInfoList.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
            this.propertiesMenuItemInfoList.Name = "propertiesMenuItemInfoList";
            this.propertiesMenuItemInfoList.Size = new Size(152, 22);
            this.propertiesMenuItemInfoList.Text = "Properties";
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.AutoValidate = AutoValidate.EnablePreventFocusChange;
            this.panel1.BackColor = SystemColors.Window;
            this.panel1.Controls.Add(this.linkLabel1);
            this.panel1.Controls.Add(this.flowLayoutPanel2);
            this.panel1.Controls.Add(this.flowLayoutPanel1);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.treeView1);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 18);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new Padding(0, 5, 0, 0);
            this.panel1.Size = new Size(200, 282);
            this.panel1.TabIndex = 1;
            // 
            // linkLabel1
            // 
            this.linkLabel1.Dock = DockStyle.Top;
            this.linkLabel1.LinkBehavior = LinkBehavior.HoverUnderline;
            this.linkLabel1.Location = new Point(0, 74);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Padding = new Padding(16, 2, 0, 0);
            this.linkLabel1.Size = new Size(200, 16);
            this.linkLabel1.TabIndex = 6;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "linkLabel1";
            this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.BackColor = SystemColors.GradientInactiveCaption;
            this.flowLayoutPanel2.Dock = DockStyle.Top;
            this.flowLayoutPanel2.Location = new Point(0, 72);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new Size(200, 2);
            this.flowLayoutPanel2.TabIndex = 5;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.radioButton1);
            this.flowLayoutPanel1.Controls.Add(this.radioButton2);
            this.flowLayoutPanel1.Dock = DockStyle.Top;
            this.flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new Point(0, 26);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Padding = new Padding(16, 0, 0, 0);
            this.flowLayoutPanel1.Size = new Size(200, 46);
            this.flowLayoutPanel1.TabIndex = 4;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new Point(19, 3);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new Size(85, 17);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "radioButton1";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new Point(19, 26);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new Size(85, 17);
            this.radioButton2.TabIndex = 1;
            this.radioButton2.TabStop = true;
            this.radioButton2.Text = "radioButton2";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new EventHandler(this.radioButton2_CheckedChanged);
            // 
            // label2
            // 
            this.label2.BackColorGradientBegin = Color.FromArgb(196, 218, 250);
            this.label2.BackColorGradientEnd = Color.FromArgb(158, 190, 245);
            this.label2.Dock = DockStyle.Top;
            this.label2.Location = new Point(0, 8);
            this.label2.Name = "label2";
            this.label2.Size = new Size(200, 18);
            this.label2.TabIndex = 3;
            this.label2.Text = "Current View";
            // 
            // treeView1
            // 
            this.treeView1.BorderStyle = BorderStyle.None;
            this.treeView1.Dock = DockStyle.Top;
            this.treeView1.HideSelection = false;
            this.treeView1.Location = new Point(0, 5);
            this.treeView1.Name = "treeView1";
            this.treeView1.Scrollable = false;
            this.treeView1.ShowLines = false;
            this.treeView1.Size = new Size(200, 3);
            this.treeView1.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.BackColorGradientBegin = Color.FromArgb(196, 218, 250);
            this.label1.BackColorGradientEnd = Color.FromArgb(158, 190, 245);
            this.label1.Dock = DockStyle.Top;
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(200, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "All Info";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // renameMenuItemInfoList
            // 
            this.renameMenuItemInfoList.Name = "renameMenuItemInfoList";
            this.renameMenuItemInfoList.Size = new Size(152, 22);
            this.renameMenuItemInfoList.Text = "&Rename";
            // 
            // InfoControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.Name = "InfoControl";
            this.Size = new Size(200, 300);
            this.contextMenuInfoList.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
