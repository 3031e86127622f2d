/*
 * Shows a peer's activity log in the result pane, optionally limited to a date range, and lets the
 * user filter it, view an entry's details and clear part of it after an optional export to a text
 * file. The range and its on/off flag live in GlobalDefinitions.peerInfo, which the filter dialog
 * shares. FillList and OnClear both read the range, swap reversed bounds and widen it to whole
 * days. FillList rebuilds the rows and the shared Component.resultItems table, and
 * GrayClearActLog, set by OnClear and reset by FillList, decides whether Clear is greyed. Refresh
 * turns the range off so the next load lists everything.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using LansaRel.Core;
using LansaRel.Controls;
using LansaRel.Win32;
using LansaRel.Win32.Shell;
using IDataObject = LansaRel.Win32.Shell.IDataObject;
using LansaRel.Win32.MMC;
using LansaRel.Util;

namespace LansaRel.Admin
{
    public class ActivityLog : ResultView
    {
        /// <summary>
        /// Number of columns that Show inserted, seven after each call. SaveLog uses it to read the
        /// header texts and to write that many values per row.
        /// </summary>
        private int ColumnCount;
       
        public ActivityLog(IConsole2 console):base(console)
        {
        }
        public override void AddImage()
        {
	        Icon icon16 = new Icon(LansaRel.Core.Environment.Path.Icon + "Information.ico");        
	        if(icon16.Handle == System.IntPtr.Zero)
		        return;

            imgListResult.ImageListSetIcon(new Icon(icon16,16,16).Handle,0);

            // LansaRel icon must be the last image in the list
            imgListResult.ImageListSetIcon(icon16.Handle, ILSIF_LEAVE.SMALL_ICON);
            base.AddImage();
        }

        public override void Show()
        {
            Cursor.Current = Cursors.WaitCursor;
            
            // insert columns
            ColumnCount = 0;
            // These column positions line up with the Columns indexes set in FillList, and SaveLog
            // pairs headers and values by index.
            headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Source, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 150);
            headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Version, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 50);
            headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Category, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 90);
            headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.User, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 80);
            headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Date, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 70);
            headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Time, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 80);
            headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Type, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 70);
            this.FillList();

            Cursor.Current = Cursors.Default;
            base.Show();
        }
       
        private void FillList()
        {
            Cursor currentCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            DateTime from, to;
            if (GlobalDefinitions.peerInfo.DurationCheckedActLog)
            {
                // Reversed bounds are swapped and written back to peerInfo, so the stored filter
                // is corrected too; equal bounds are also swapped, which changes nothing.
                if (DateTime.Compare(GlobalDefinitions.peerInfo.FromTimeActLog, GlobalDefinitions.peerInfo.ToTimeActLog) >= 0)
                {
                    DateTime temp = GlobalDefinitions.peerInfo.ToTimeActLog;
                    GlobalDefinitions.peerInfo.ToTimeActLog = GlobalDefinitions.peerInfo.FromTimeActLog;
                    GlobalDefinitions.peerInfo.FromTimeActLog = temp;
                }
                from = GlobalDefinitions.peerInfo.FromTimeActLog;
                to = GlobalDefinitions.peerInfo.ToTimeActLog;
            }
            else
            {
                from = DateTime.MinValue;
                to = DateTime.MaxValue;
            }

            // The range is widened to whole days: 09:15 on one day to 17:40 two days later becomes
            // midnight of the first day to 23:59:59 of the third. Without a filter, MinValue and
            // MaxValue cover every entry.
            DateTime f = new DateTime(from.Year, from.Month, from.Day);
            DateTime t = new DateTime(to.Year, to.Month, to.Day, 23, 59, 59);

            // Without a peer, the method returns before the list is touched and before the saved
            // cursor is restored.
            if (GlobalDefinitions.peerInfo.Peer == null) 
                return;
            Peer peer = GlobalDefinitions.peerInfo.Peer;
            Enumerator en = LansaRel.Core.ActivityLog.Enum(peer, f, t);

            ArrayList arrayList = en.GetArrayList();

            // Both the shared table and the console's rows are emptied, so a reload such as one
            // after a filter change does not add duplicates.
            LansaRel.Admin.Component.resultItems.Clear();
            resultData.DeleteAllRsltItems();
            foreach (object obj in arrayList)
            {
                LansaRel.Core.ActivityLog rdObject = (LansaRel.Core.ActivityLog)obj;
                // A failure on one entry is reported and the loop moves on, so the other entries
                // are still listed.
                try
                {
                    RESULTDATAITEM rdItem = new RESULTDATAITEM();
                    rdItem.mask = (uint)(RESULT_MASK.RDI_STR | RESULT_MASK.RDI_PARAM);
                    rdItem.str = (System.IntPtr)rdItem.COLBACK_CALLBACK;
                    rdItem.nCol = 0;
                    rdItem.lParam = 0;
                    resultData.InsertItem(ref rdItem);

                    rdItem.lParam = rdItem.itemID;
                    resultData.SetItem(ref rdItem);

                    ResultItem rvItem = new ResultItem(rdItem, 0);
                    rvItem.Columns[0] = new OriginalType(MyTypes.StringType, rdObject.SourceName);
                    // An empty source version is shown as the not-available label.
                    rvItem.Columns[1] = new OriginalType(MyTypes.Version, (rdObject.SourceVersion == "") ? RC.Labels.NotAvailable : rdObject.SourceVersion);
                    rvItem.Columns[2] = new OriginalType(MyTypes.StringType, eEnums.Get(rdObject.Action));
                    rvItem.Columns[3] = new OriginalType(MyTypes.StringType, rdObject.ActorName);
                    // The date and time columns hold the same FILETIME value; only the type tag
                    // differs, and it decides how each is shown.
                    rvItem.Columns[4] = new OriginalType(MyTypes.LongDateForDate, rdObject.LogTime.ToFileTime());
                    rvItem.Columns[5] = new OriginalType(MyTypes.LongDateForTime, rdObject.LogTime.ToFileTime());
                    rvItem.Columns[6] = new OriginalType(MyTypes.StringType, eEnums.Get(rdObject.Type));
                    rvItem.Comment = rdObject.Comment;
                    rvItem.Description = rdObject.Description;

                    rvItem.Tag = rdObject.ID;
                    Component.resultItems.Add(rdItem.itemID, rvItem);
                }
                catch (Exception exe)
                {
                    MessageBox.Show(exe.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            // A fresh load re-enables the Clear menu item, which OnClear greys after clearing.
            GlobalDefinitions.peerInfo.GrayClearActLog = false;	

            Cursor.Current = currentCursor;
        }
        public override void Property(IDataObject ido)
        {
            // get selected item
            ResultItem rdItem = ((DataObject)ido).m_ResultData;
            // The details dialog gets the row and the console; this view does not act on the
            // dialog's result.
            ActLogProp filters = new ActLogProp(rdItem,console);
            filters.ShowDialog();
            base.Property(ido);
        }

        public override void QueryVerb(ResultItem item)
        {
            base.QueryVerb(item);
            consVerb.SetVerbState((uint)MMC_VERB.MMC_VERB_REFRESH, (uint)MMC_BUTTON_STATE.ENABLED, 1);
        }

        public override void Command(int cmd, IDataObject ido, bool selected)
        {
            switch (cmd)
            {
                case (int)EnumCommand.FilterActLog:
                    OnFilter();
                    break;
                    
                case (int)EnumCommand.ClearActLog:
                    OnClear();
                    break;
            }
            base.Command(cmd, ido, selected);
        }

        public override void AddMenuScopeItems(bool selectedShow, IContextMenuCallback piCallback, int pInsertionAllowed)
        {
            selectedShow &= hasPrivilege;
            if ((pInsertionAllowed & (int)EnumCommandFlag.CCM_INSERTIONPOINTID_3RDPARTY_TASK) > 0)
            {
                if (selectedShow)
                {
                    CONTEXTMENUITEM cmi = new CONTEXTMENUITEM(RC.Labels.Filter, RC.StatusBarText.FilterActivity, (int)EnumCommand.FilterActLog);
                    cmi.Flags = (int)CONTEXT_MENU_FLAG.CCM_FLAG_ENABLED;
                    piCallback.AddItem(ref cmi);

                    cmi = new CONTEXTMENUITEM(RC.Labels.Clear, RC.StatusBarText.ClearActivity, (int)EnumCommand.ClearActLog);
                    // Clear is greyed after a clear until the next load, and whenever the list is
                    // empty.
                    cmi.Flags = (GlobalDefinitions.peerInfo.GrayClearActLog || LansaRel.Admin.Component.resultItems.Count == 0) ? (int)CONTEXT_MENU_FLAG.CCM_FLAG_GRAYED : (int)CONTEXT_MENU_FLAG.CCM_FLAG_ENABLED;
                    piCallback.AddItem(ref cmi);
                }
            }
            base.AddMenuScopeItems(selectedShow, piCallback, pInsertionAllowed);
        }

        private void OnFilter()
        {
            // On OK the list is rebuilt, and FillList reads the range from peerInfo again.
            Filteration filters = new Filteration(NodeFlag.ActivityLog);
            if (DialogResult.OK == filters.ShowDialog())
            {
                this.FillList();
            }
        }

        private void OnClear()
        {
            DateTime f, t, temp;
            // Same range handling as in FillList, so the cleared range matches what a load with
            // these settings would list.
            if (GlobalDefinitions.peerInfo.DurationCheckedActLog)
            {
                if (DateTime.Compare(GlobalDefinitions.peerInfo.FromTimeActLog, GlobalDefinitions.peerInfo.ToTimeActLog) >= 0)
                {
                    temp = GlobalDefinitions.peerInfo.ToTimeActLog;
                    GlobalDefinitions.peerInfo.ToTimeActLog = GlobalDefinitions.peerInfo.FromTimeActLog;
                    GlobalDefinitions.peerInfo.FromTimeActLog = temp;
                }
                f = GlobalDefinitions.peerInfo.FromTimeActLog;
                t = GlobalDefinitions.peerInfo.ToTimeActLog;
                f = new DateTime(f.Year, f.Month, f.Day);
                t = new DateTime(t.Year, t.Month, t.Day, 23, 59, 59);
            }
            else
            {
                f = DateTime.MinValue;
                t = DateTime.MaxValue;
            }

            // Cancel stops here. Yes saves the list first and stops if the save dialog is
            // cancelled, and No clears without saving.
            DialogResult res = MessageBox.Show(RC.Messages.DoesLogSaveBeforeClearing, RC.MainLayout.LansaRel, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (res == DialogResult.Cancel)
                return;

            if (res == DialogResult.Yes && !this.SaveLog())
                return;

            if (res == DialogResult.No || res == DialogResult.Yes)
            {
                // The range is removed from the peer, then the shared table and the console's rows
                // are emptied to match.
                LansaRel.Core.ActivityLog.Clear(GlobalDefinitions.peerInfo.Peer, f, t);
                LansaRel.Admin.Component.resultItems.Clear();
                resultData.DeleteAllRsltItems();
            }

            // Greys Clear until FillList runs again.
            GlobalDefinitions.peerInfo.GrayClearActLog = true;
        }
        
        /// <summary>
        /// returns true if saved successfully
        /// </summary>
        private bool SaveLog()
        {
            // The chosen filter decides the separator: index 1 writes tabs and index 2 writes
            // commas.
            SaveFileDialog save = new SaveFileDialog();
            save.DefaultExt = ".txt";
            save.OverwritePrompt = true;
            save.Filter = "Text (Tab delimited) (*.txt)|*.txt|CSV (Comma delimited) (*.csv)|*.csv";
            if (save.ShowDialog() == DialogResult.OK)
            {
                string fileName = save.FileName;
                StreamWriter writer = new StreamWriter(fileName);

                // write header for activity log file
                string s = string.Empty;
                System.IntPtr bstr = System.IntPtr.Zero;
                // Header texts are read from the console and always joined with tabs, whatever
                // filter was chosen; Trim drops the trailing tab.
                for (int col = 0; col < ColumnCount; col++)
                {
                    headerCtrl2.GetColumnText(col, out bstr);
                    s += Marshal.PtrToStringAuto(bstr) + "\t";
                }

                s = s.Trim();
                writer.WriteLine(s);

                ResultItem rdItem;
                // Each row writes ColumnCount values through the column objects' ToString.
                // Separators go only between values, so no row ends with one.
                foreach (int key in LansaRel.Admin.Component.resultItems.Keys)
                {
                    rdItem = (ResultItem)LansaRel.Admin.Component.resultItems[key];
                    s = string.Empty;
                    for (int j = 0; j < ColumnCount; ++j)
                    {
                        if (j > 0)
                            switch (save.FilterIndex)
                            {
                                case 1: s += "\t"; break;
                                case 2: s += ","; break;
                            }

                        s += rdItem.Columns[j];
                    }
                    writer.WriteLine(s);
                }
                writer.Close();
                // True only after the file is written and closed; a cancelled dialog returns
                // false, which makes OnClear stop.
                return true;
            }
            return false;
        }

        public override void Refresh()
        {
            // Turning the range off makes the next load list the whole log, and base.Refresh then
            // reselects the node.
            GlobalDefinitions.peerInfo.DurationCheckedActLog = false;
            base.Refresh();
        }
    }
}
