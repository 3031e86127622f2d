/*
 * Lists a connected peer's access levels in the console's result pane and lets the user create,
 * edit, rename and delete them. Show builds three columns and adds one row per level through
 * InsertItem. InsertItem stores each row's data and its AccessLevel under the console's item ID in
 * the shared Component.resultItems table. Property, Rename and Delete later read the selected row
 * back from the data object. Edits go to the peer's AccessLevels collection first and only then to
 * the displayed cells, while hierarchy changes and deletions reload the whole view through
 * Refresh.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using LansaRel.Win32;
using LansaRel.Win32.Shell;
using IDataObject = LansaRel.Win32.Shell.IDataObject;
using LansaRel.Win32.MMC;
using LansaRel.Util;
using LansaRel.Controls;
using LansaRel.Core;

namespace LansaRel.Admin
{
    class AccessLevels : ResultView 
    {
        public AccessLevels(IConsole2 console):base(console)
        {

        }
        public override void AddImage()
        {
	        Icon icon16 = new Icon(LansaRel.Core.Environment.Path.Icon + "AccessLevels.ico");        
	        if(icon16.Handle == System.IntPtr.Zero)
		        return;

            // Index 0 holds the 16x16 version used for the rows.
            imgListResult.ImageListSetIcon(new Icon(icon16,16,16).Handle,0);

            // LansaRel icon must be the last image in the list
            imgListResult.ImageListSetIcon(icon16.Handle, ILSIF_LEAVE.SMALL_ICON);
            base.AddImage();
        }

        public override void Show()
        {
            // If there is no peer, the return inside the try also skips base.Show, so the status
            // text is not reset.
            try
            {
                // insert columns
                if (GlobalDefinitions.peerInfo.Peer == null)
                    return;

                string pIP = GlobalDefinitions.peerInfo.Peer.IP; // to generate an error in case of connection failure

                headerCtrl2.InsertColumn(0, RC.Labels.Name, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 150);
                headerCtrl2.InsertColumn(1, RC.Labels.LevelNumber, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 80);
                headerCtrl2.InsertColumn(2, RC.Labels.Description, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 430);
                LansaRel.Admin.Component.resultItems.Clear();

                // The second column shows a running position rather than al.Level. Only levels
                // above 0 are listed, so levels 0, 5 and 10 appear as two rows numbered 1 and 2.
                int counter = 0;
                foreach (AccessLevel al in GlobalDefinitions.peerInfo.Peer.AccessLevels.Enum())
                {
                    if (al.Level > 0)
                        InsertItem(al, ++counter);
                }
            }
            catch (Exception exe)
            {
                MessageBox.Show(exe.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            base.Show();
        }
        public override void Command(int cmd, IDataObject ido, bool selected)
        {
            switch (cmd)
            {
                case (int)EnumCommand.NewAccessLevel:
                    this.OnNewAccessLevel(selected);
                    break;
            }
            base.Command(cmd, ido, selected);
        }
        
        private void InsertItem(AccessLevel al, int level)
        {
            // The console asks the snap-in for the row text by callback and stores no strings
            // itself; the column values live in the ResultItem added below.
            RESULTDATAITEM rdItem = new RESULTDATAITEM();
            rdItem.mask = (uint)(RESULT_MASK.RDI_STR | RESULT_MASK.RDI_PARAM);
            rdItem.str = (System.IntPtr)rdItem.COLBACK_CALLBACK;
            rdItem.nCol = 0;
            rdItem.lParam = 0;
            resultData.InsertItem(ref rdItem);

            // The item ID exists only after InsertItem, so a second call stores it as lParam;
            // UpdateItem and the resultItems lookup both use this ID.
            rdItem.lParam = rdItem.itemID;
            resultData.SetItem(ref rdItem);

            ResultItem rvItem = new ResultItem(rdItem, 0);
            rvItem.Columns[0] = new OriginalType(MyTypes.StringType, al.Name);
            rvItem.Columns[1] = new OriginalType(MyTypes.StringType, level.ToString());
            rvItem.Columns[2] = new OriginalType(MyTypes.StringType, al.Description);
            rvItem.Tag = al;
            Admin.Component.resultItems.Add(rdItem.itemID, rvItem);
        }

        public override void Property(IDataObject ido)
        {
            try
            {
                ResultItem rdItem = ((DataObject)ido).m_ResultData;
                AccessLevelProperty dlg = new AccessLevelProperty((AccessLevel)rdItem.Tag);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // A hierarchy change can affect other rows, so the whole list is reloaded;
                    // otherwise only this row's name and description cells are refreshed in place.
                    if (dlg.HierarchyChanged)
                        this.Refresh();
                    else
                    {
                        ((OriginalType)rdItem.Columns[0]).Value =  dlg.al.Name;
                        ((OriginalType)rdItem.Columns[2]).Value = dlg.al.Description;
                        resultData.UpdateItem((uint)rdItem.rDataItem.lParam);
                    }
                }
            }
            catch (Exception exe)
            {
                MessageBox.Show(exe.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            base.Property(ido);
        }
        public override int Rename(IDataObject ido, string newName)
        {
            try
            {
                ResultItem rdItem = ((DataObject)ido).m_ResultData;
                AccessLevel al = (AccessLevel)rdItem.Tag;
                // The peer is updated before the local copy, so a failed update leaves the
                // displayed name and the AccessLevel object unchanged.
                GlobalDefinitions.peerInfo.Peer.AccessLevels.Update(al.Level, newName, al.Description);
                ((OriginalType)rdItem.Columns[0]).Value = al.Name = newName;
                resultData.UpdateItem((uint)rdItem.rDataItem.lParam);
            }
            catch (Exception exe)
            {
                MessageBox.Show(exe.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returns 1 instead of the base value of 0 when the update fails.
                return 1;
            }
            return base.Rename(ido, newName);
        }

        public override void QueryVerb(ResultItem item)
        {
            // The base call fetches consVerb, so it has to run before the verb states are set.
            base.QueryVerb(item);
            consVerb.SetVerbState((uint)MMC_VERB.MMC_VERB_RENAME, (uint)MMC_BUTTON_STATE.ENABLED, 1);
            consVerb.SetVerbState((uint)MMC_VERB.MMC_VERB_DELETE, (uint)MMC_BUTTON_STATE.ENABLED, 1);
            consVerb.SetVerbState((uint)MMC_VERB.MMC_VERB_REFRESH, (uint)MMC_BUTTON_STATE.ENABLED, 1);
        }

        public override void AddMenuItems(IDataObject piDataObject, IContextMenuCallback piCallback, int pInsertionAllowed, bool multiSel)
        {
            base.AddMenuItems(piDataObject, piCallback, pInsertionAllowed, multiSel);
        }

        public override void AddMenuScopeItems(bool selectedShow, IContextMenuCallback piCallback, int pInsertionAllowed)
        {
            // New Access Level is added only when this node is selected, the last scope check left
            // hasPrivilege set, and the console allows third-party task items.
            selectedShow &= hasPrivilege;
            if ((pInsertionAllowed & (int)EnumCommandFlag.CCM_INSERTIONPOINTID_3RDPARTY_TASK) > 0)
            {
                if(selectedShow)
                {
                    CONTEXTMENUITEM cmi = new CONTEXTMENUITEM(RC.Labels.NewAccessLevel, RC.StatusBarText.NewAccessLevel, (int)EnumCommand.NewAccessLevel);
                    piCallback.AddItem(ref cmi);
                }
            }
            base.AddMenuScopeItems(selectedShow, piCallback, pInsertionAllowed);
        }

        private void OnNewAccessLevel(bool selected)
        {
            try
            {
                // A null argument opens the dialog for a new level; the list is reloaded only if
                // this view is the one displayed.
                AccessLevelProperty dlg = new AccessLevelProperty(null);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // handle the hierarchy changes properly
                    if (selected)
                        this.Refresh();
                }
            }
            catch (Exception exe)
            {
                MessageBox.Show(exe.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public override void Delete(IDataObject ido)
        {
            ArrayList itemArray = new ArrayList();

            string confirmMessage;
            // With several rows selected, the shared multi-selection list is used and the message
            // shows its count. Otherwise the single item from the data object is deleted and its
            // name is shown.
            if (GlobalDefinitions.peerInfo.rdataItems.Count > 1)
            {
                itemArray.AddRange(GlobalDefinitions.peerInfo.rdataItems);
                confirmMessage = string.Format(RC.Messages.MultipleItemDeleteConfirm, itemArray.Count);
            }
            else
            {
                ResultItem rv = ((DataObject)ido).m_ResultData;
                itemArray.Add(rv);
                confirmMessage = string.Format(RC.Messages.SingleItemDeleteConfirm, rv.Columns[0]);
            }

            // No is the default button, so pressing Enter cancels the deletion.
            if (DialogResult.Yes == MessageBox.Show(confirmMessage, RC.MainLayout.LansaRel,
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
            {
                Cursor.Current = Cursors.WaitCursor;

                try
                {
                    foreach (ResultItem rv in itemArray)
                    {
                        // Levels are removed by the name in the first column. If one removal
                        // throws, the levels removed before it stay removed, and the method
                        // returns without refreshing, resetting the cursor or calling base.Delete.
                        GlobalDefinitions.peerInfo.Peer.AccessLevels.Remove(rv.Columns[0].ToString());
                    }
                }
                catch (Exception exe)
                {
                    MessageBox.Show(exe.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                this.Refresh();
                Cursor.Current = Cursors.Default;
            }
       
            base.Delete(ido);
        }
   }
}
