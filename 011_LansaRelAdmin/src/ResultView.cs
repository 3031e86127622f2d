/*
 * Base for the snap-in's result-pane views: it keeps the console and the interfaces taken from it,
 * and supplies default behaviour that subclasses override and call back into. Show(node) must run
 * before Refresh or QueryVerbScop, because both use showingNode. QueryVerbScop probes the peer
 * connection and sets hasPrivilege, which subclasses combine with selectedShow when adding scope
 * menu items.
 */
using System.Windows.Forms;

using LansaRel.Controls;
using LansaRel.Core;
using LansaRel.Win32;
using LansaRel.Win32.Shell;
using IDataObject = LansaRel.Win32.Shell.IDataObject;
using LansaRel.Win32.MMC;
using LansaRel.Util;
   
namespace LansaRel.Admin
{
    public class ResultView
    {
        public IConsole2 console;
        public IResultData resultData;
        public IHeaderCtrl2 headerCtrl2;
        public IImageList imgListResult;
        public IConsoleVerb consVerb;
        public BaseNode showingNode;
        /// <summary>
        /// Set false by QueryVerbScop when any step of its check throws, such as with a missing
        /// peer or a failed connection.
        /// </summary>
        public bool hasPrivilege = true;

        public ResultView(IConsole2 console)
        {
            this.console = console;
            // The result data and header interfaces are obtained from the console object itself;
            // QueryVerb fetches consVerb later.
            resultData = console as IResultData;
            headerCtrl2 = console as IHeaderCtrl2;
            console.QueryResultImageList(out imgListResult);
        }

        public void Show(BaseNode showingNode)
        {
            this.showingNode = showingNode;
            this.Show();
        }

        public virtual void AddImage()
        {
        }

        public virtual void Show()
        {
            console.SetStatusText("");
        }

        public virtual void Property(IDataObject ido) { }
        public virtual void Delete(IDataObject ido) { }
        public virtual int Rename(IDataObject ido, string newName) { return 0; }

        /// <summary>
        /// One selected item shows its first column. Otherwise the multi-selection count is shown,
        /// and with no selection the total number of rows.
        /// </summary>
        public virtual void SetStatus(ResultItem item)
        {
            // from QueryVerb
            if (item != null)
                console.SetStatusText(item.Columns[0].ToString());

            else if (GlobalDefinitions.peerInfo.rdataItems.Count > 0)
                console.SetStatusText(GlobalDefinitions.peerInfo.rdataItems.Count.ToString() + RC.Labels.Objects);
            else
                console.SetStatusText(LansaRel.Admin.Component.resultItems.Count.ToString() + RC.Labels.Objects);
        }

        public virtual void Refresh()
        {
            Cursor.Current = Cursors.WaitCursor;

            LansaRel.Admin.Component.resultItems.Clear();     // empty out the results pane
            // showingNode must have been set by Show(node); otherwise this dereferences null.
            console.SelectScopeItem(showingNode.HScopeItem);

            Cursor.Current = Cursors.Default;
        }

        public virtual void Command(int cmd, IDataObject ido, bool selected)
        {
            switch (cmd)
            {
                case (int)EnumCommand.ResultProperty:
                    this.Property(ido);
                    break;
            }
        }

        public virtual void QueryVerb(ResultItem item)
        {
            console.QueryConsoleVerb(out consVerb);
            this.SetStatus(item);
        }

        public virtual void QueryVerbScop(bool selectedShow)
        {
            try
            {
                if (!selectedShow)
                    return;

                // For any node other than Configuration, compared ignoring case, the
                // multi-selection is cleared and the peer's IP is read. A null peer or a failed
                // connection throws, and the outer catch turns that into hasPrivilege = false.
                if (string.Compare(RC.MainLayout.Configuration, showingNode.DisplayName, true) != 0)
                {
                    GlobalDefinitions.peerInfo.rdataItems.Clear(); // dont' clear when this is our node
                    string pIP = GlobalDefinitions.peerInfo.Peer.IP; // to generate an error in case of connection failure
                }

                hasPrivilege = true;
                console.QueryConsoleVerb(out consVerb);
                consVerb.SetVerbState((uint)MMC_VERB.MMC_VERB_REFRESH, (uint)MMC_BUTTON_STATE.ENABLED, 1);
                // Its own catch keeps a status-text failure from being taken as a lost connection.
                try
                {
                    console.SetStatusText(LansaRel.Admin.Component.resultItems.Count.ToString() + RC.Labels.Objects);
                }
                catch
                { }
            }
            catch
            {
                hasPrivilege = false;
            }
        }
        public virtual void AddMenuItems(IDataObject piDataObject, IContextMenuCallback piCallback, int pInsertionAllowed, bool multiSel)
        {
            // Properties is offered as the default item only for a single selection and only at
            // the third-party task insertion point.
            if ((pInsertionAllowed & (int)EnumCommandFlag.CCM_INSERTIONPOINTID_3RDPARTY_TASK) > 0
                && !multiSel)
            {
                CONTEXTMENUITEM cmi = new CONTEXTMENUITEM(RC.Labels.Properties, RC.StatusBarText.Properties, (int)EnumCommand.ResultProperty);
                cmi.SpecialFlags = (int)EnumCommandSpecialFlag.CCM_SPECIAL_DEFAULT_ITEM;
                piCallback.AddItem(ref cmi);
            }
        }

        public virtual void AddMenuScopeItems(bool selectedShow, IContextMenuCallback piCallback, int pInsertionAllowed)
        {
            console.SetStatusText(LansaRel.Admin.Component.resultItems.Count.ToString() + RC.Labels.Objects);
        }
    }
}
