/*
 * Shows the documents gathered in Wizard.Documents as list rows with a shell icon, type name and
 * formatted size, and lets the user add, remove and view them. Row i always stands for
 * Wizard.Documents[i], and each row's Tag holds its PublishDocument. Removal relies on that
 * alignment and deletes from both places. Adding goes through Wizard.AddDocuments, either from an
 * open-document dialog loaded by reflection or from a dropped shell ID list. After an add the rows
 * are cleared and rebuilt. Validation copies every row's document into PublishList.Documents, and
 * Next stays enabled only while at least one row exists.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

using LansaRel.Core;
using LansaRel.Win32;
using User = LansaRel.Win32.User;
using LansaRel.Win32.User;

using LansaRel.Win32.Shell;
using API = LansaRel.Win32.Shell.API;
using LansaRel.Controls;

namespace LansaRel.Explorer.PublishWizard {

    public class Step2 : PublishBaseStep {

        private Label lblDescription;

        private ListView listViewDocuments;
        private Label lblDocuments;
        private ColumnHeader chName;
        private ColumnHeader chSize;
        private ColumnHeader chType;
        private Button btnAdd;
        private Button btnRemove;

        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem menuItemView;
        private ToolStripMenuItem menuItemRemove;
        private ToolStripSeparator separator;


        private IContainer components = null;

        /// <summary>
        /// The getter returns the first entry of SelectedIndices, or -1 when nothing is selected.
        /// The setter clears the selection for -1 and otherwise selects the item at that index.
        /// </summary>
        private int SelectedDocIndex {
            get {
                if (listViewDocuments.SelectedIndices.Count > 0) {
                    return listViewDocuments.SelectedIndices[0];
                } else {
                    return -1;
                }
            }
            set {
                if (value == -1) {
                    listViewDocuments.SelectedIndices.Clear();
                } else {
                    listViewDocuments.Items[value].Selected = true;
                }
            }
        }

        public Step2 () {

            this.InitializeComponent ();

            this.StepTitle = RC.PublishWizard.Step2.Title;

            lblDescription.Text = RC.PublishWizard.Step2.Description;
            lblDocuments.Text = RC.PublishWizard.Step2.Documents;
            chName.Text = RC.Labels.Name;
            chType.Text = RC.Labels.Type;
            chSize.Text = RC.PublishWizard.Size;
            btnAdd.Text = RC.Labels.Add;
            btnRemove.Text = RC.Labels.Remove;

            menuItemView.Text = RC.PublishWizard.ViewDoc;
            menuItemRemove.Text = RC.Labels.Remove;

            // Gives the list view the small system image list held in Global.himlSmall
            // (LVSIL_SMALL is 1). The icon indexes that SHGetFileInfo returns with
            // SHGFI_SYSICONINDEX point into this list. Reading Handle forces the native control to
            // be created first.
            User.API.SendMessage (listViewDocuments.Handle, NativeMessages.LVM_SETIMAGELIST, 1 /*LVSIL_SMALL*/, Global.himlSmall.ToInt32 ());
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose (bool disposing) {
            if (disposing) {
                // components owns contextMenuStrip, which was created with it, so disposing the
                // container also disposes the menu.
                if (components != null) {
                    components.Dispose ();
                }
            }
            base.Dispose (disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent () {
            this.components = new System.ComponentModel.Container();
            this.lblDescription = new System.Windows.Forms.Label();
            this.listViewDocuments = new System.Windows.Forms.ListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chType = new System.Windows.Forms.ColumnHeader();
            this.chSize = new System.Windows.Forms.ColumnHeader();
            this.lblDocuments = new System.Windows.Forms.Label();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemView = new System.Windows.Forms.ToolStripMenuItem();
            this.separator = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(24, 8);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(424, 48);
            this.lblDescription.TabIndex = 0;
            this.lblDescription.Text = "labelDescription";
            // 
            // listViewDocuments
            // 
            this.listViewDocuments.AllowDrop = true;
            this.listViewDocuments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chType,
            this.chSize});
            this.listViewDocuments.FullRowSelect = true;
            this.listViewDocuments.Location = new System.Drawing.Point(24, 76);
            this.listViewDocuments.Name = "listViewDocuments";
            this.listViewDocuments.Size = new System.Drawing.Size(424, 130);
            this.listViewDocuments.TabIndex = 2;
            this.listViewDocuments.UseCompatibleStateImageBehavior = false;
            this.listViewDocuments.View = System.Windows.Forms.View.Details;
            this.listViewDocuments.DragEnter += new System.Windows.Forms.DragEventHandler(this.listViewDocuments_DragEnter);
            this.listViewDocuments.ItemActivate += new System.EventHandler(this.listViewDocuments_ItemActivate);
            this.listViewDocuments.DragDrop += new System.Windows.Forms.DragEventHandler(this.listViewDocuments_DragDrop);
            this.listViewDocuments.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listViewDocuments_MouseClick);
            this.listViewDocuments.DragOver += new System.Windows.Forms.DragEventHandler(this.listViewDocuments_DragOver);
            this.listViewDocuments.SelectedIndexChanged += new System.EventHandler(this.listViewDocuments_SelectedIndexChanged);
            this.listViewDocuments.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewDocuments_KeyUp);
            // 
            // chName
            // 
            this.chName.Text = "Name";
            this.chName.Width = 200;
            // 
            // chType
            // 
            this.chType.Text = "Type";
            this.chType.Width = 140;
            // 
            // chSize
            // 
            this.chSize.Text = "Size";
            this.chSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblDocuments
            // 
            this.lblDocuments.AutoSize = true;
            this.lblDocuments.Location = new System.Drawing.Point(24, 58);
            this.lblDocuments.Name = "lblDocuments";
            this.lblDocuments.Size = new System.Drawing.Size(61, 13);
            this.lblDocuments.TabIndex = 1;
            this.lblDocuments.Text = "Documents";
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(292, 211);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 3;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Enabled = false;
            this.btnRemove.Location = new System.Drawing.Point(373, 211);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.TabIndex = 4;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemView,
            this.separator,
            this.menuItemRemove});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(114, 54);
            this.contextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip_ItemClicked);
            // 
            // menuItemView
            // 
            this.menuItemView.Name = "menuItemView";
            this.menuItemView.Size = new System.Drawing.Size(113, 22);
            this.menuItemView.Text = "View";
            // 
            // separator
            // 
            this.separator.Name = "separator";
            this.separator.Size = new System.Drawing.Size(110, 6);
            // 
            // menuItemRemove
            // 
            this.menuItemRemove.Name = "menuItemRemove";
            this.menuItemRemove.Size = new System.Drawing.Size(113, 22);
            this.menuItemRemove.Text = "Remove";
            // 
            // Step2
            // 
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.lblDocuments);
            this.Controls.Add(this.listViewDocuments);
            this.Controls.Add(this.lblDescription);
            this.Name = "Step2";
            this.NextStep = "Step3";
            this.PreviousStep = "Step1";
            this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step2_ShowStep);
            this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.Step2_ValidateStep);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.lblDescription, 0);
            this.Controls.SetChildIndex(this.listViewDocuments, 0);
            this.Controls.SetChildIndex(this.lblDocuments, 0);
            this.Controls.SetChildIndex(this.btnAdd, 0);
            this.Controls.SetChildIndex(this.btnRemove, 0);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void Step2_ShowStep (object sender, ShowStepEventArgs e) {

            // Rows are built only on the first show, so coming back to this step does not add each
            // document a second time.
            if (listViewDocuments.Items.Count == 0) {
                FillList ();
            }
        }

        /// <summary>
        /// Appends one row per entry of Wizard.Documents, in the same order, without clearing
        /// first; callers that rebuild must clear the rows before calling it.
        /// </summary>
        private void FillList () {

            SHFILEINFO shfi;
            StringBuilder sizebuf;
            ListViewItem item;

            foreach (PublishDocument document in Wizard.Documents) {

                shfi = new SHFILEINFO ();
                // Only the extension is passed, and SHGFI_USEFILEATTRIBUTES with
                // FILE_ATTRIBUTE_NORMAL asks the shell to answer from the extension alone. Icon
                // and type name therefore come without touching any real file.
                API.SHGetFileInfo (Path.GetExtension (document.Name), (uint) FILE_ATTRIBUTE.NORMAL
                    , ref shfi, Marshal.SizeOf (shfi.GetType ())
                    , (uint) Flags.SHGFI_SYSICONINDEX | (uint) Flags.SHGFI_USEFILEATTRIBUTES | (uint) Flags.SHGFI_TYPENAME | (uint) Flags.SHGFI_SMALLICON);

                sizebuf = new StringBuilder (64);
                // Writes the size as a kilobyte text, such as "2 KB" for 2048 bytes, into the
                // 64-character buffer.
                API.StrFormatKBSize (document.Size, sizebuf, 64);

                item = listViewDocuments.Items.Add (document.Name, shfi.iIcon);
                item.SubItems.Add (shfi.szTypeName);
                item.SubItems.Add (sizebuf.ToString ());
                item.Checked = true;
                item.Tag = document;

                // Status is stored as an int, so it is compared with the enum values cast to int.
                // Documents with any other status keep the default colour.
                switch (document.Status) {

                    case (int)eDocumentStatus.CheckedIn:
                        item.ForeColor = Color.Red;
                        break;

                    case (int)eDocumentStatus.CheckedOut:
                        item.ForeColor = Color.FromArgb (0, 0, 254);
                        break;
                }
            }

            Wizard.NextEnabled = listViewDocuments.Items.Count > 0;
        }

        /// <summary>
        /// Only documents not yet in PublishList.Documents are added, so passing this step several
        /// times does not duplicate them. This handler never cancels.
        /// </summary>
        private void Step2_ValidateStep (object sender, CancelEventArgs e) {
            foreach (ListViewItem item in listViewDocuments.Items) {
                if (!PublishList.Documents.Contains ((PublishDocument) item.Tag)) {
                    PublishList.Documents.Add ((PublishDocument) item.Tag);
                }
            }
        }

        /// <summary>
        /// The caller must make sure a row is selected: the Remove button is enabled only with a
        /// selection, and the key handler checks for -1. The same index is used for
        /// Wizard.Documents and the rows, which FillList keeps aligned.
        /// </summary>
        private void RemoveDocument () {

            int selectedDocIndex = this.SelectedDocIndex;

            ListViewItem selectedDoc = listViewDocuments.Items[selectedDocIndex];

            // A previous validation may already have copied this document into the publish list,
            // so it is taken out there too.
            if (PublishList.Documents.Contains ((PublishDocument) selectedDoc.Tag)) {
                PublishList.Documents.Remove ((PublishDocument) selectedDoc.Tag);
            }

            Wizard.Documents.RemoveAt (selectedDocIndex);
            listViewDocuments.Items.RemoveAt (selectedDocIndex);

            // Reselects the same position, or the previous row if the last one was removed. For
            // example, removing index 2 of 3 leaves 2 rows, and since 2 is not below 2, index 1 is
            // selected. Removing the only row gives -1, which clears the selection.
            this.SelectedDocIndex = (selectedDocIndex < listViewDocuments.Items.Count ? selectedDocIndex : selectedDocIndex - 1);

            Wizard.NextEnabled = listViewDocuments.Items.Count > 0;
        }

        private void btnRemove_Click (object sender, EventArgs e) {

            this.RemoveDocument ();
        }

        private void AddItem () {

            // The dialog type and its members are named by plain strings, so renaming them in
            // LansaRel.ComDlg32.dll breaks this only at run time.
            Assembly assembly = Assembly.LoadFrom (Core.Environment.Path.Bin + "LansaRel.ComDlg32.dll");
            Object dialog = assembly.CreateInstance ("LansaRel.ComDlg32.OpenDocumentDialog");

            DialogResult result = (DialogResult) dialog.GetType ().InvokeMember ("ShowDialog", BindingFlags.InvokeMethod, System.Type.DefaultBinder, dialog, null);

            // SelItemPidl is the chosen item and FullPidl its full path. The parent of the full
            // PIDL gives the folder that Wizard.AddDocuments pairs with the child, the same
            // folder-plus-children shape used by drag and drop.
            if (result == DialogResult.OK) {

                IntPtr childPidl = (IntPtr) dialog.GetType ().GetProperty ("SelItemPidl").GetValue (dialog, null);
                IntPtr parentPidl = (IntPtr) dialog.GetType ().GetProperty ("FullPidl").GetValue (dialog, null);

                parentPidl = PIDLManager.GetParentID (parentPidl);
                Wizard.AddDocuments (parentPidl, new IntPtr[] { childPidl });
                // GetParentID yields a separate PIDL, which is freed here once AddDocuments has
                // used it.
                PIDLManager.Delete (parentPidl);

                // FillList only appends, so the rows are cleared first to avoid duplicating the
                // documents already shown.
                listViewDocuments.Items.Clear ();
                FillList ();
            }
        }

        private void btnAdd_Click (object sender, EventArgs e) {

            this.AddItem ();
        }

        private void ViewDocument () {

            // Looks up the full Document through the first selected row's PublishDocument DID,
            // then opens that document's last version.
            Document document = Wizard.Peer.Documents.Get (((PublishDocument)listViewDocuments.SelectedItems [0].Tag).DID);

            LansaRel.Explorer.ContextMenu.DoOpenVersion (new PIDLDATA (document.Name, document.ID, -1, -1, -1, -1), document.GetVersion (document.LastVersion), null, 0x0400);
        }

        private void listViewDocuments_ItemActivate (object sender, EventArgs e) {

            this.ViewDocument ();
        }

        private void listViewDocuments_SelectedIndexChanged (object sender, EventArgs e) {

            btnRemove.Enabled = listViewDocuments.SelectedIndices.Count > 0;
        }

        private void listViewDocuments_DragEnter (object sender, DragEventArgs e) {

            // Only focuses the list; whether a drop is allowed is decided in DragOver.
            listViewDocuments.Focus ();
        }

        private void listViewDocuments_DragOver (object sender, DragEventArgs e) {

            // Only data carrying the shell ID list array format gets the Copy effect. Anything
            // else gets None, so it cannot be dropped and DragDrop does not run.
            e.Effect = e.Data.GetDataPresent (LansaRelDataFormat.ShellIDListArrayFormat.Name) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void listViewDocuments_DragDrop (object sender, DragEventArgs e) {

            // The format arrives as a MemoryStream. It is turned into a string and parsed by
            // LansaRelDataFormat into the folder PIDL (PidlFQ) and its child PIDLs.
            MemoryStream stream = (MemoryStream) e.Data.GetData (LansaRelDataFormat.ShellIDListArrayFormat.Name);
            string data = Utility.String.FromMemoryStream (stream);
            stream.Close ();

            LansaRelDataFormat format = new LansaRelDataFormat (data);

            Wizard.AddDocuments (format.PidlFQ, format.Pidls);

            listViewDocuments.Items.Clear ();
            FillList ();
        }

        private void listViewDocuments_MouseClick (object sender, MouseEventArgs e) {

            // The menu appears only for a right-click that lands on a row, so View and Remove
            // always have an item under the pointer.
            if (e.Button == MouseButtons.Right && listViewDocuments.GetItemAt (e.X, e.Y) != null) {

                contextMenuStrip.Show (listViewDocuments, e.X, e.Y);
            }
        }

        private void listViewDocuments_KeyUp (object sender, KeyEventArgs e) {

            if (this.SelectedDocIndex != -1) {

                // The Apps key has no mouse position, so the menu is placed 8 pixels inside the
                // top-left corner of the selected row.
                if (e.KeyCode == Keys.Apps) {

                    Point p = listViewDocuments.GetItemRect (this.SelectedDocIndex).Location;
                    p.X += 8;
                    p.Y += 8;

                    contextMenuStrip.Show (listViewDocuments, p);

                } else if (e.KeyCode == Keys.Delete) {

                    this.RemoveDocument ();
                }
            }
        }

        private void contextMenuStrip_ItemClicked (object sender, ToolStripItemClickedEventArgs e) {

            // Menu items are told apart by their text, which works because the constructor sets
            // these same resource strings on them. If both strings were equal, View would always
            // win.
            if (e.ClickedItem.Text == RC.PublishWizard.ViewDoc) {
                this.ViewDocument ();

            } else if (e.ClickedItem.Text == RC.Labels.Remove) {
                this.RemoveDocument ();
            }
        }
    }
}
