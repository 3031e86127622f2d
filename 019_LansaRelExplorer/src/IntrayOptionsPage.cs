/*
 * A property-sheet page that edits the global list of unsafe file extensions and two intray
 * options, auto reject and auto fetch. FillData runs once: it lists each stored extension with its
 * shell type name and small icon, then loads both check boxes from Options. Adding or removing an
 * extension changes only the list view and sets both this page's Changed flag and parent.Changed;
 * the check boxes set only parent.Changed. Apply writes the list back only when this page's
 * Changed flag is set, always writes both options, and returns false if anything throws.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using LansaRel;
using LansaRel.Win32;
using User = LansaRel.Win32.User;
using Shell = LansaRel.Win32.Shell;
using LansaRel.Core;

namespace LansaRel.Explorer
{
    internal class IntrayOptionsPage : System.Windows.Forms.UserControl, IPropertyPage
    {
        private System.Windows.Forms.GroupBox groupBoxIntraySecurity;
        private System.Windows.Forms.CheckBox checkBoxAutoReject;
        private System.Windows.Forms.Button buttonRemoveUnsafeExt;
        private System.Windows.Forms.Button buttonNewUnsafeExt;
        private System.Windows.Forms.ListView listViewUnsafeExts;
        private System.Windows.Forms.Label labelUnsafeExts;
        private System.Windows.Forms.GroupBox groupBoxFetchOpt;
        private System.Windows.Forms.CheckBox checkBoxAutoFetch;
        private System.Windows.Forms.Label labelFetchOpt;
        /// <summary>
        /// Its Changed flag is set whenever this page holds an edit that still needs applying.
        /// </summary>
        private PropertiesForm parent;

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxIntraySecurity = new System.Windows.Forms.GroupBox();
            this.checkBoxAutoReject = new System.Windows.Forms.CheckBox();
            this.buttonRemoveUnsafeExt = new System.Windows.Forms.Button();
            this.buttonNewUnsafeExt = new System.Windows.Forms.Button();
            this.listViewUnsafeExts = new System.Windows.Forms.ListView();
            this.labelUnsafeExts = new System.Windows.Forms.Label();
            this.groupBoxFetchOpt = new System.Windows.Forms.GroupBox();
            this.checkBoxAutoFetch = new System.Windows.Forms.CheckBox();
            this.labelFetchOpt = new System.Windows.Forms.Label();
            this.groupBoxIntraySecurity.SuspendLayout();
            this.groupBoxFetchOpt.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxIntraySecurity
            // 
            this.groupBoxIntraySecurity.Controls.Add(this.checkBoxAutoReject);
            this.groupBoxIntraySecurity.Controls.Add(this.buttonRemoveUnsafeExt);
            this.groupBoxIntraySecurity.Controls.Add(this.buttonNewUnsafeExt);
            this.groupBoxIntraySecurity.Controls.Add(this.listViewUnsafeExts);
            this.groupBoxIntraySecurity.Controls.Add(this.labelUnsafeExts);
            this.groupBoxIntraySecurity.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxIntraySecurity.Location = new System.Drawing.Point(8, 8);
            this.groupBoxIntraySecurity.Name = "groupBoxIntraySecurity";
            this.groupBoxIntraySecurity.Size = new System.Drawing.Size(328, 202);
            this.groupBoxIntraySecurity.TabIndex = 0;
            this.groupBoxIntraySecurity.TabStop = false;
            this.groupBoxIntraySecurity.Text = "Security";
            // 
            // checkBoxAutoReject
            // 
            this.checkBoxAutoReject.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxAutoReject.Location = new System.Drawing.Point(8, 168);
            this.checkBoxAutoReject.Name = "checkBoxAutoReject";
            this.checkBoxAutoReject.TabIndex = 2;
            this.checkBoxAutoReject.Text = "AutoReject";
            this.checkBoxAutoReject.CheckedChanged += new System.EventHandler(this.checkBoxAutoReject_CheckedChanged);
            // 
            // buttonRemoveUnsafeExt
            // 
            this.buttonRemoveUnsafeExt.Enabled = false;
            this.buttonRemoveUnsafeExt.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonRemoveUnsafeExt.Location = new System.Drawing.Point(245, 168);
            this.buttonRemoveUnsafeExt.Name = "buttonRemoveUnsafeExt";
            this.buttonRemoveUnsafeExt.TabIndex = 4;
            this.buttonRemoveUnsafeExt.Text = "Remove";
            this.buttonRemoveUnsafeExt.Click += new System.EventHandler(this.buttonRemoveUnsafeExt_Click);
            // 
            // buttonNewUnsafeExt
            // 
            this.buttonNewUnsafeExt.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonNewUnsafeExt.Location = new System.Drawing.Point(160, 168);
            this.buttonNewUnsafeExt.Name = "buttonNewUnsafeExt";
            this.buttonNewUnsafeExt.TabIndex = 3;
            this.buttonNewUnsafeExt.Text = "Add";
            this.buttonNewUnsafeExt.Click += new System.EventHandler(this.buttonNewUnsafeExt_Click);
            // 
            // listViewUnsafeExts
            // 
            this.listViewUnsafeExts.FullRowSelect = true;
            this.listViewUnsafeExts.HideSelection = false;
            this.listViewUnsafeExts.Location = new System.Drawing.Point(8, 38);
            this.listViewUnsafeExts.MultiSelect = false;
            this.listViewUnsafeExts.Name = "listViewUnsafeExts";
            this.listViewUnsafeExts.Size = new System.Drawing.Size(312, 122);
            this.listViewUnsafeExts.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewUnsafeExts.TabIndex = 1;
            this.listViewUnsafeExts.View = System.Windows.Forms.View.Details;
            this.listViewUnsafeExts.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewUnsafeExts_KeyDown);
            this.listViewUnsafeExts.SelectedIndexChanged += new System.EventHandler(this.listViewUnsafeExts_SelectedIndexChanged);
            // 
            // labelUnsafeExts
            // 
            this.labelUnsafeExts.Location = new System.Drawing.Point(8, 20);
            this.labelUnsafeExts.Name = "labelUnsafeExts";
            this.labelUnsafeExts.Size = new System.Drawing.Size(176, 13);
            this.labelUnsafeExts.TabIndex = 0;
            this.labelUnsafeExts.Text = "Unsafe file extensions:";
            // 
            // groupBoxFetchOpt
            // 
            this.groupBoxFetchOpt.Controls.Add(this.checkBoxAutoFetch);
            this.groupBoxFetchOpt.Controls.Add(this.labelFetchOpt);
            this.groupBoxFetchOpt.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxFetchOpt.Location = new System.Drawing.Point(8, 224);
            this.groupBoxFetchOpt.Name = "groupBoxFetchOpt";
            this.groupBoxFetchOpt.Size = new System.Drawing.Size(328, 114);
            this.groupBoxFetchOpt.TabIndex = 1;
            this.groupBoxFetchOpt.TabStop = false;
            this.groupBoxFetchOpt.Text = "groupBoxFetchOpt";
            // 
            // checkBoxAutoFetch
            // 
            this.checkBoxAutoFetch.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxAutoFetch.Location = new System.Drawing.Point(16, 82);
            this.checkBoxAutoFetch.Name = "checkBoxAutoFetch";
            this.checkBoxAutoFetch.Size = new System.Drawing.Size(296, 24);
            this.checkBoxAutoFetch.TabIndex = 1;
            this.checkBoxAutoFetch.Text = "Auto Fetch";
            this.checkBoxAutoFetch.Click += new System.EventHandler(this.checkBoxAutoFetch_Click);
            // 
            // labelFetchOpt
            // 
            this.labelFetchOpt.Location = new System.Drawing.Point(14, 24);
            this.labelFetchOpt.Name = "labelFetchOpt";
            this.labelFetchOpt.Size = new System.Drawing.Size(304, 60);
            this.labelFetchOpt.TabIndex = 0;
            this.labelFetchOpt.Text = "labelFetchOpt";
            // 
            // IntrayOptionsPage
            // 
            this.Controls.Add(this.groupBoxIntraySecurity);
            this.Controls.Add(this.groupBoxFetchOpt);
            this.Name = "IntrayOptionsPage";
            this.Size = new System.Drawing.Size(344, 384);
            this.groupBoxIntraySecurity.ResumeLayout(false);
            this.groupBoxFetchOpt.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public IntrayOptionsPage(PropertiesForm parent)
        {
            this.parent = parent;
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.groupBoxIntraySecurity.Text = RC.PropertiesDialog.IntraySecurity;
            this.labelUnsafeExts.Text = RC.PropertiesDialog.UnsafeExts;
            this.checkBoxAutoReject.Text = RC.PropertiesDialog.AutoReject;
            this.buttonNewUnsafeExt.Text = RC.Labels.New;
            this.buttonRemoveUnsafeExt.Text = RC.Labels.Remove;

            this.groupBoxFetchOpt.Text = RC.PropertiesDialog.FetchingOptions;
            this.labelFetchOpt.Text = RC.PropertiesDialog.FetchOption;
            this.checkBoxAutoFetch.Text = RC.PropertiesDialog.AutoFetch;
        }

        /// <summary>
        /// Tracks only edits to the extension list, which lets Apply skip rewriting
        /// Global.SpecialExts.UnSafe when just the check boxes changed.
        /// </summary>
        private bool Changed;
        private bool Filled;
        public void FillData()
        {
            if(!Filled)
            {
                Filled = true;
                // Columns are added inside the Filled guard, so repeated calls to FillData do not
                // duplicate them.
                listViewUnsafeExts.Columns.Add(RC.PropertiesDialog.Extensions,100,HorizontalAlignment.Left);
                listViewUnsafeExts.Columns.Add(RC.PropertiesDialog.FileTypes,180,HorizontalAlignment.Left);

                // Im List
                User.API.SendMessage(listViewUnsafeExts.Handle,msg.LVM_SETIMAGELIST,msg.LVSIL_SMALL,Global.himlSmall.ToInt32());
                Cursor.Current = Cursors.WaitCursor;
                listViewUnsafeExts.BeginUpdate();
                foreach(string extn in Global.SpecialExts.UnSafe)
                {
                    // Stored entries carry a leading dot; the row shows the extension without it,
                    // and entries that are empty or made only of dots are skipped.
                    string ext = extn.TrimStart('.');
                    if(ext!="")
                    {
                        Shell.SHFILEINFO fileInfo = new Shell.SHFILEINFO();
                        // USEFILEATTRIBUTES makes the shell answer from the extension alone, so no
                        // real file is needed; the icon index it returns is used against the small
                        // image list set on the view just above.
                        Shell.API.SHGetFileInfo(
                            extn,
                            128, // FILE_ATTRIBUTE_NORMAL
                            ref fileInfo,
                            Marshal.SizeOf(fileInfo.GetType()),
                            Shell.SHGFI.USEFILEATTRIBUTES | Shell.SHGFI.SYSICONINDEX | Shell.SHGFI.TYPENAME | Shell.SHGFI.SMALLICON);
                        listViewUnsafeExts.Items.Add(new ListViewItem(new string[]{ext,fileInfo.szTypeName},fileInfo.iIcon));
                    }
                }	
                listViewUnsafeExts.EndUpdate();
                Cursor.Current = Cursors.Default;

                if(listViewUnsafeExts.Items.Count>0)
                {
                    listViewUnsafeExts.Items[0].Focused = true;
                    listViewUnsafeExts.Items[0].Selected = true;
                }
                listViewUnsafeExts.Focus();

                checkBoxAutoReject.Checked = Options.Get(eOption.AutoReject);
                checkBoxAutoFetch.Checked = Options.Get(eOption.AutoFetch);
            }
        }
        
        private void listViewUnsafeExts_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(e.KeyData == Keys.Delete && this.buttonRemoveUnsafeExt.Enabled)
                buttonRemoveUnsafeExt_Click(this,e);
        }

        private void listViewUnsafeExts_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.buttonRemoveUnsafeExt.Enabled = listViewUnsafeExts.SelectedItems.Count>0;
        }

        private void checkBoxAutoReject_CheckedChanged(object sender, System.EventArgs e)
        {
            // SOMETHING CHANGED
            parent.Changed = true;
        }

        private void buttonNewUnsafeExt_Click(object sender, System.EventArgs e)
        {
            NewExtension dlg = new NewExtension();
            if(dlg.ShowDialog() == DialogResult.OK)
            {
                string extn = dlg.Extension;

                // The extension is uppercased and stripped of dots; for example ".txt" becomes
                // "TXT".
                string ext = extn.TrimStart('.').ToUpper();
                int index = 0;

                // Compares without regard to case, so "TXT" matches an existing "txt" row; if no
                // row matches, the loop leaves index equal to Count.
                for(index = 0; index < listViewUnsafeExts.Items.Count; index++)
                    if(string.Compare(listViewUnsafeExts.Items[index].Text,ext,true)==0)
                        break;

                // Only a new extension adds a row and marks the page changed; a duplicate just
                // selects the row that already exists.
                if(index == listViewUnsafeExts.Items.Count)
                {
                    Shell.SHFILEINFO fileInfo = new Shell.SHFILEINFO();
                    Shell.API.SHGetFileInfo(
                        "."+ext,
                        128, // FILE_ATTRIBUTE_NORMAL
                        ref fileInfo,
                        Marshal.SizeOf(fileInfo.GetType()),
                        Shell.SHGFI.USEFILEATTRIBUTES | Shell.SHGFI.SYSICONINDEX | Shell.SHGFI.TYPENAME | Shell.SHGFI.SMALLICON);
                    ListViewItem lvi = listViewUnsafeExts.Items.Add(new ListViewItem(new string[]{ext,fileInfo.szTypeName},fileInfo.iIcon));
                    // The view sorts ascending, so the new row's Index is its sorted position
                    // rather than the end of the list.
                    index = lvi.Index;

                    // SOMETHING CHANGED
                    parent.Changed = Changed = true;
                }
                listViewUnsafeExts.Items[index].Selected = true;
                listViewUnsafeExts.EnsureVisible(index);
            }
        }

        private void buttonRemoveUnsafeExt_Click(object sender, System.EventArgs e)
        {
            if(listViewUnsafeExts.SelectedItems.Count>0)
            {
                // MultiSelect is off, so the first selected item is the only one.
                int index = listViewUnsafeExts.SelectedItems[0].Index;

                if(MessageBox.Show(string.Format(RC.Messages.RemoveUnsafeExtConfirm,listViewUnsafeExts.Items[index].Text),RC.MainLayout.LansaRel,MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
                {
                    listViewUnsafeExts.Items.RemoveAt(index);
                    // Keeps the selection at the same position, or moves it to the row before when
                    // the last row was removed. For example, with three rows and index 2 removed,
                    // two rows remain and index 1 is selected; removing the only row gives -1, and
                    // nothing is selected.
                    if(index>=listViewUnsafeExts.Items.Count)
                        index--;
                    if(index>=0)
                        listViewUnsafeExts.Items[index].Selected = true;
					Changed = true;
					parent.Changed = true;
                }
            }
        }

        private void checkBoxAutoFetch_Click(object sender, System.EventArgs e)
        {
            parent.Changed = true;
        }
        
        public int GetApplyProgressCount()
        {
            return 0;
        }
	
        public bool Apply()
        {
            try
            {
				if (Changed)
				{
					Changed = false;
					ArrayList unSafeExts = new ArrayList();
					foreach (ListViewItem lvi in listViewUnsafeExts.Items)
						unSafeExts.Add("." + lvi.Text);
					Global.SpecialExts.UnSafe = unSafeExts;
				}
                Options.Set(eOption.AutoReject, checkBoxAutoReject.Checked);
                Options.Set(eOption.AutoFetch, checkBoxAutoFetch.Checked);
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
