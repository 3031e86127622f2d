/*
 * A property-sheet page that shows one document's activity history in a sortable four-column list
 * and can export that list to a delimited text file. FillData loads the list once, reading the
 * document and peer through the PropertiesForm given to the constructor. It asks for the
 * document's history as an RDF graph, falls back to enumerating activity ids if that call throws,
 * and passes each activity to AddHistoryItem, which produces one or two rows. The page has nothing
 * to apply, so its Apply reports success without doing any work.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using LansaRel;
using LansaRel.Win32;
using User = LansaRel.Win32.User;
using LansaRel.Core;
using LansaRel.Util;

namespace LansaRel.Explorer
{
    internal class HistoryPage : System.Windows.Forms.UserControl, IPropertyPage
    {
        private System.Windows.Forms.Label labelCurStatus;
        private System.Windows.Forms.Button buttonExport;
        private LansaRel.Controls.SortedListView listViewHistory;
        private System.Windows.Forms.ColumnHeader chDate;
        private System.Windows.Forms.ColumnHeader chVersion;
        private System.Windows.Forms.ColumnHeader chAction;
        private System.Windows.Forms.ColumnHeader chActor;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Supplies Document0 (status, ID, name) and ePeer, which FillData and the export file name
        /// read.
        /// </summary>
        private PropertiesForm parent;

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelCurStatus = new System.Windows.Forms.Label();
            this.buttonExport = new System.Windows.Forms.Button();
            this.listViewHistory = new LansaRel.Controls.SortedListView(this.components);
            this.chDate = new System.Windows.Forms.ColumnHeader();
            this.chVersion = new System.Windows.Forms.ColumnHeader();
            this.chAction = new System.Windows.Forms.ColumnHeader();
            this.chActor = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // labelCurStatus
            // 
            this.labelCurStatus.Location = new System.Drawing.Point(8, 8);
            this.labelCurStatus.Name = "labelCurStatus";
            this.labelCurStatus.Size = new System.Drawing.Size(250, 16);
            this.labelCurStatus.TabIndex = 0;
            this.labelCurStatus.Text = "Current Status : ";
            // 
            // buttonExport
            // 
            this.buttonExport.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonExport.Location = new System.Drawing.Point(258, 5);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.TabIndex = 1;
            this.buttonExport.Text = "buttonExport";
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // listViewHistory
            // 
            this.listViewHistory.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chDate,
            this.chVersion,
            this.chAction,
            this.chActor});
            this.listViewHistory.Comparer = null;
            this.listViewHistory.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.listViewHistory.FullRowSelect = true;
            this.listViewHistory.GridLines = true;
            this.listViewHistory.HeaderContextMenu = null;
            this.listViewHistory.HideSelection = false;
            this.listViewHistory.Location = new System.Drawing.Point(8, 32);
            this.listViewHistory.Name = "listViewHistory";
            this.listViewHistory.Size = new System.Drawing.Size(325, 308);
            this.listViewHistory.SortCol = 0;
            this.listViewHistory.SortOrder = System.Windows.Forms.SortOrder.Descending;
            this.listViewHistory.TabIndex = 2;
            this.listViewHistory.View = System.Windows.Forms.View.Details;
            // 
            // chDate
            // 
            this.chDate.Text = "dateCol";
            this.chDate.Width = 125;
            // 
            // chVersion
            // 
            this.chVersion.Text = "versionCol";
            this.chVersion.Width = 40;
            // 
            // chAction
            // 
            this.chAction.Text = "actionCol";
            this.chAction.Width = 80;
            // 
            // chActor
            // 
            this.chActor.Text = "userCol";
            this.chActor.Width = 75;
            // 
            // HistoryPage
            // 
            this.Controls.Add(this.labelCurStatus);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.listViewHistory);
            this.Name = "HistoryPage";
            this.Size = new System.Drawing.Size(344, 360);
            this.ResumeLayout(false);

        }
        #endregion

        public HistoryPage(PropertiesForm parent)
        {
            this.parent = parent;
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // The date column is marked Custom while the other three sort as strings;
            // AddHistoryItem stores each date sub-item together with its Ticks value.
            listViewHistory.SetColumnsFormat(new LansaRel.Controls.SortedListViewFormatType[]{
                LansaRel.Controls.SortedListViewFormatType.Custom,LansaRel.Controls.SortedListViewFormatType.String,
                LansaRel.Controls.SortedListViewFormatType.String,LansaRel.Controls.SortedListViewFormatType.String});

            this.buttonExport.Text = RC.Labels.Export;
            this.labelCurStatus.Text = RC.PropertiesDialog.Status;
            this.chDate.Text = RC.PropertiesDialog.HistoryDate;
            this.chVersion.Text = RC.PropertiesDialog.HistoryVersion;
            this.chAction.Text = RC.PropertiesDialog.HistoryAction;
            this.chActor.Text = RC.PropertiesDialog.HistoryActor;
        }

        /// <summary>
        /// Makes FillData a one-time load; without it, each call would append the status text to
        /// the label again and reload the list.
        /// </summary>
        private bool Filled;
        public void FillData()
        {
            if(!Filled)
            {
                Filled = true;
                Cursor.Current = Cursors.WaitCursor;
                labelCurStatus.Text += eEnums.Get(parent.Document0.Status);

                // load list
                LansaRel.Rdf.RDF rdfHistory=null;
                Enumerator enumHistory=null;
                // The RDF history is tried first, and any exception from it switches to the
                // activity-id enumeration; an exception from the fallback is not caught here.
                try
                {
                    rdfHistory = parent.ePeer.Peer.Activities.GetDocumentHistory(parent.Document0.ID);
                }
                catch
                {
                    enumHistory = parent.ePeer.Peer.Activities.EnumActivities(parent.Document0.ID);
                }
                // Title FONT
                IntPtr hwndHeader = User.API.SendMessage(this.listViewHistory.Handle, Win32.msg.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
                // Only the header gets the 8.25pt font; the rows get the same size one at a time
                // in AddHistoryItem, while the list itself keeps its designer font.
                User.API.SendMessage(hwndHeader, Win32.msg.WM_SETFONT, new Font("Microsoft Sans Serif",8.25f).ToHfont(), 1);

                listViewHistory.BeginUpdate();
                    listViewHistory.Items.Clear();

                    if(rdfHistory != null)
                    {
                        // Each subject hash in the graph identifies one activity to resolve and
                        // add.
                        foreach(int hash in rdfHistory.Subjects)
                        {
                            AddHistoryItem(parent.ePeer.Peer.Activities.Get(rdfHistory,hash));
                        }
                    }
                    else
                    {
                        // Walks the ids from last to first, although the final row order comes
                        // from SortList below.
                        enumHistory.ResetToEnd();
                        while(enumHistory.MovePrev())
                        {
                            AddHistoryItem(parent.ePeer.Peer.Activities.Get(Convert.ToInt32(enumHistory.Current)));
                        }
                    }
                    // Sorts on column 0, the date, descending as set in the designer, so row 0 is
                    // the latest entry by that column.
                    listViewHistory.SortList();
                listViewHistory.EndUpdate();
                // Focus and selection are set only when there is at least one row.
                if(listViewHistory.Items.Count>0)
                {
                    listViewHistory.Items[0].Focused = true;
                    listViewHistory.Items[0].Selected = true;
                }
                listViewHistory.Focus();
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Skips VersionFileAccess activities, adds one row for Action, and adds a second row for
        /// DeAction unless it is ENull. For a Send or ExpertSend the actor column shows the
        /// receiver's name; for other actions it shows ActorName.
        /// </summary>
        private void AddHistoryItem(Activity activity)
        {
            if(activity.Action!=eAction.VersionFileAccess)
            {
                ListViewItem lvi;

                // FIRST ACTION
                lvi = listViewHistory.Items.Add(new ListViewItem(new string[]{eEnums.Get(activity.Action),(activity.Action==eAction.Send || activity.Action == eAction.ExpertSend?activity.ReciverActorName:activity.ActorName)}));
                // The version is inserted at 0 and then the date is inserted at 0, which turns
                // [action, actor] into [date, version, action, actor] to match the column order.
                // Each inserted sub-item holds its display text together with its raw value.
                lvi.SubItems.Insert(0,new Controls.ListViewSubItemEx(Core.Version.Trim(activity.DocVersion),activity.DocVersion));
                lvi.SubItems.Insert(0,new Controls.ListViewSubItemEx(activity.ActTime.ToString("G"),activity.ActTime.Ticks));
                lvi.Font = new Font("Microsoft Sans Serif",8.25f);

                // SECOND (DE)ACTION [AFTER SENDER IS CONNECTED]
                if(activity.DeAction != Core.eAction.ENull)
                {
                    lvi = listViewHistory.Items.Add(new ListViewItem(new string[]{eEnums.Get(activity.DeAction),activity.ReciverActorName /* <= SENDER WHILE DEACTIVATE */}));
                    lvi.SubItems.Insert(0,new Controls.ListViewSubItemEx(Core.Version.Trim(activity.DocVersion),activity.DocVersion));
                    lvi.SubItems.Insert(0,new Controls.ListViewSubItemEx(activity.DeActTime.ToString("G"),activity.DeActTime.Ticks));
                    lvi.Font = new Font("Microsoft Sans Serif",8.25f);
                }
            }
        }

        private void buttonExport_Click(object sender, System.EventArgs e)
        {
            // The short date has its slashes replaced by dashes so that it can form part of a file
            // name.
            string fileName = String.Format(RC.PropertiesDialog.ExportHistoryName,parent.Document0.Name,System.DateTime.Now.ToString("d").Replace("/","-"));
            ExportList(listViewHistory,fileName);
        }

        /// <summary>
        /// Static, so it can export any ListView: it writes each row as one line of its sub-item
        /// texts separated by the chosen delimiter.
        /// </summary>
        internal static void ExportList(ListView listView,string fileName)
        {
            // Export the locationlisview information to file
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Title = RC.Labels.Export.Replace("&","");
                saveFileDialog.Filter = RC.Labels.TabDelimited + "|*.txt|" + RC.Labels.CommaDelimited + "|*.csv";
                saveFileDialog.DefaultExt = "txt";
                // Removes characters that Windows does not allow in file names before the name is
                // offered in the dialog.
                saveFileDialog.FileName = Regex.Replace(fileName,"([\\\\/:*?\"<>|])*","");

                if(saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(saveFileDialog.FileName);
                    // FilterIndex is 1-based: 1 is the tab-delimited .txt entry, and any other
                    // value gives commas.
                    char fieldDelim = saveFileDialog.FilterIndex == 1 ? '\t' : ',';
                    foreach(ListViewItem lvi in listView.Items)
                    {
                        string listLine = "";
                        foreach(ListViewItem.ListViewSubItem subItem in lvi.SubItems)
                            listLine += subItem.Text + fieldDelim.ToString();
                        // Every field is followed by a delimiter, so trimming removes the trailing
                        // one; the texts are written as they are, without quoting.
                        sw.WriteLine(listLine.Trim(fieldDelim));
                    }	
                    sw.Close();
                }	
            }
            catch (Exception ex)
            {
                // Any failure in the dialog or while writing is shown to the user and not
                // rethrown.
                MessageBox.Show(ex.Message,RC.MainLayout.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Error);
            }	
        }	

        public int GetApplyProgressCount()
        {
            return 0;
        }
	
        public bool Apply()
        {
            return true;
        }
    }
}
