/*
 * Lists the documents a publisher has published, one row per document in each publish list
 * returned by the default peer's publish server, and groups the rows by publish list at first. The
 * constructor builds six columns whose accessors read each PubDoc, then wires selection, mouse and
 * key handlers. The saved view layout is loaded once the window handle exists and saved again in
 * Close, both under a path built from the default peer name and the publisher. A right click,
 * Shift+F10 or the Apps key opens a menu that expands or collapses a group, or republishes or
 * stops publishing the selection. Those actions batch the selected rows by publish list ID, call
 * the server once per list, then call Fill to reload.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using LansaRel.Util;
using LansaRel.Core;
using LansaRel.Win32;
using Shell = LansaRel.Win32.Shell;
using LansaRel.Rdf;
using LansaRel.Events;
using LansaRel.Controls;
using LansaRel.Controls.SuperList;
using LansaRel.Controls.SuperList.Sections;
using ListControl = LansaRel.Controls.SuperList.ListControl;

#endregion

namespace LansaRel.Explorer
{
  public class PublishControl : ListControl
  {
    #region Constructor, Destructor

    public PublishControl(FolderInfo fInfo)
    {
      this.fInfo     = fInfo;
      // The publisher is the folder name only for a folder flagged Published; otherwise it is set
      // to the empty string.
      this.publisher = fInfo.Flag == FolderFlag.Published ? fInfo.Name : "";

      InitializeComponent();
      // The section factory is set after InitializeComponent and before any columns are added.
      SectionFactory = new MySectionFactory();
      SelectedItems.DataChanged += new SelectedItemsCollection.DataChangedHandler(SelectedItems_DataChanged);
      MouseClick += new MouseEventHandler(PublishControl_MouseClick);
      KeyDown    += new KeyEventHandler   (PublishControl_KeyDown);

      // Columns
      Column c1 = new Column(
       "publishlist", "Publish List", 120,
       delegate(object item)
       {
         return ((PubDoc)item).PublishListName;
       }
      );
      Column c2 = new Column(
       "contacts", "Contacts", 120,
       delegate(object item)
       {
         return ((PubDoc)item).Contacts;
       }
      );
      Column c3 = new Column(
        "name", "Name", 200,
        delegate(object item)
        {
          return ((PubDoc)item).Name;
        }
      );
      Column c4 = new Column(
        "type", "Type", 140,
        delegate(object item)
        {
          return ((PubDoc)item).Type;
        }
      );
      Column c5 = new Column(
        "size", "Size", 60,
        delegate(object item)
        {
          return ((PubDoc)item).Size;
        }
      );
      Column c6 = new Column(
        "date", "Date", 130,
        delegate(object item)
        {
          return ((PubDoc)item).Date.ToString("g");
        }
      );
      // The publish list, contacts and date columns start hidden, yet publish list is still used
      // as the grouping at the end of the constructor.
      c1.IsVisible = c2.IsVisible = c6.IsVisible = false;
      // Only these three columns get the None move behaviour; the hidden ones keep the column
      // default.
      c3.MoveBehaviour =
       c4.MoveBehaviour = c5.MoveBehaviour = Column.MoveToGroupBehaviour.None;
      // Contacts may hold several values, and its updater writes the chosen value straight into
      // the item's contacts field.
      c2.MultipleValue           = true;
      c2.ColumnItemValueUpdater  = delegate(object item, object value)
      {
        ((PubDoc)item).contacts = (string)value;
      };
      c3.HasImage                = true;
      c3.ColumnImageAccessor     = new ColumnItemValueAccessor(NameImageAccessor);
      c5.Alignment               = Alignment.Right;
      c5.GroupItemAccessor       = new ColumnItemValueAccessor(SizeGroupAccessor);
      // Sizes are sorted on the raw numeric size field, not on the displayed Size value.
      c5.Comparitor              = delegate(object x, object y)
      {
        return ((PubDoc)x).size.CompareTo(((PubDoc)y).size);
      };
      c6.GroupItemAccessor       = new ColumnItemValueAccessor(DateGroupAccessor);
      Columns.Add(c1);
      Columns.Add(c2);
      Columns.Add(c3);
      Columns.Add(c4);
      Columns.Add(c5);
      Columns.Add(c6);
      Columns.GroupedItems.Add(c1);
    }
    
    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      // The layout path ends in the peer name and the publisher, so each publisher on each peer
      // keeps its own layout.
      LoadState("Software\\TORTEZA\\LansaRel\\ViewSettings\\Published\\" +
        EPeers.DefaultPeerName + "\\" + publisher);
    }

    #endregion
    #region Public

    public void Fill()
    {
      // Every refill starts from an empty list, so a document in two publish lists gives two rows,
      // each tied to its own list.
      Items.Clear();
      foreach(PublishList pl in EPeers.DefaultPeer.Peer.PublishServer.SearchPublishList(publisher))
      {
        foreach(PublishDocument pd in pl.Documents)
        {
          Items.Add(new PubDoc(pd, pl));
        }
      }
    }

    public void Close()
    {
      SaveState("Software\\TORTEZA\\LansaRel\\ViewSettings\\Published\\" +
        EPeers.DefaultPeerName + "\\" + publisher);
      // Closing the control also closes the available-sections form if one is open.
      Form f = Helper.AvailableSectionsForm.CurrentForm;
      if(f != null)
        f.Close();
    }

    #endregion
    #region Private

    private void SelectedItems_DataChanged(object sender, SelectedItemsChangedEventArgs e)
    {
      #region mixed-level selections

      // Selection is pruned only when grouping is active and more than one row is selected.
      if(Columns.GroupedItems.Count > 0 && SelectedItems.Count > 1)
      {
        RowIdentifier focRow = FocusedRow;
        bool isGroup = focRow.ColumnGroup != null;
        // The handler is detached while rows are removed, because each Remove changes the
        // selection and would call this handler again.
        SelectedItems.DataChanged -= new SelectedItemsCollection.DataChangedHandler(SelectedItems_DataChanged);
        // remove mismatching rows in selection
        foreach(RowIdentifier row in SelectedItems)
        {
          // XOR drops every row whose kind (group header or document) differs from the focused
          // row.
          if(isGroup ^ (row.ColumnGroup != null))
            SelectedItems.Remove(row);
        }
        // remove rows outside the focused row's groups
        int count = isGroup ? Columns.GroupedItems.IndexOf(focRow.ColumnGroup) : Columns.GroupedItems.Count;
        // The first item under the focused row stands in for its group values.
        object selectedItem = ((object[])focRow.Items)[0];
        string[] refGroups = new string[count];
        for(int i = 0; i < count; i++)
          refGroups[i] = Columns.GroupedItems[i].GroupItemAccessor(selectedItem).ToString();

        foreach(RowIdentifier row in SelectedItems)
        {
          object rowItem = ((object[])row.Items)[0];
          if(isGroup)
          {
            int levels = Columns.GroupedItems.IndexOf(row.ColumnGroup);
            // Headers at another grouping level are removed; same-level headers stay only if all
            // outer group values match.
            if(count == levels)
            {
              if(count != 0)
                for(int i = 0; i < count; i++)
                  if(refGroups[i].CompareTo(Columns.GroupedItems[i].GroupItemAccessor(rowItem)) != 0)
                  { SelectedItems.Remove(row); break; }
            }
            else
              SelectedItems.Remove(row);
          }
          else
            for(int i = 0; i < count; i++)
              if(refGroups[i].CompareTo(Columns.GroupedItems[i].GroupItemAccessor(rowItem)) != 0)
              { SelectedItems.Remove(row); break; }
        }
        SelectedItems.DataChanged += new SelectedItemsCollection.DataChangedHandler(SelectedItems_DataChanged);
      }

      #endregion
    }

    private void PublishControl_MouseClick(object sender, MouseEventArgs e)
    {
      if(e.Button == MouseButtons.Right)
        QueryContextMenu(new Point(e.X, e.Y));
    }

    private void PublishControl_KeyDown(object sender, KeyEventArgs e)
    {
      if((e.Shift && e.KeyCode == Keys.F10) || 
          e.KeyCode == Keys.Apps)
        QueryContextMenu(Point.Empty);
    }

    private void QueryContextMenu(Point mouseposition)
    {
      #region code

      if(FocusedRow != null)
      {
        System.Windows.Forms.ContextMenu ctxMenu = new System.Windows.Forms.ContextMenu();
        bool isFile = true;
        // A group row gets a default expand or collapse item. Only a publish list group also gets
        // a separator and the two publish actions.
        if(FocusedRow.ColumnGroup != null)
        {
          string state = ListSection.GetGroupState(FocusedRow) == ListSection.GroupState.Collapsed ?
            RC.ContextMenu.Expand : RC.ContextMenu.Collapse;
          System.Windows.Forms.MenuItem m = ctxMenu.MenuItems.Add(state, new EventHandler(menuItemClick0));
          m.DefaultItem = true;
          if(FocusedRow.ColumnGroup.Name == "publishlist")
            ctxMenu.MenuItems.Add(new System.Windows.Forms.MenuItem("-"));
          else
            isFile = false;
        }
        if(isFile)
        {
          ctxMenu.MenuItems.Add(new System.Windows.Forms.MenuItem(RC.PropertiesDialog.Republish,  new EventHandler(menuItemClick)));
          ctxMenu.MenuItems.Add(new System.Windows.Forms.MenuItem(RC.PropertiesDialog.StopPublish, new EventHandler(menuItemClick)));
        }
        // An empty point means the keyboard opened the menu, so a position is worked out from the
        // row rectangle, indented 10 pixels per grouping level. A document row with one grouping
        // level is placed at X+20, Y+8.
        if(mouseposition == Point.Empty)
        {
          RowSection section = ListSection.RowSectionFromRowIdentifier(FocusedRow);
          if(FocusedRow.ColumnGroup != null)
          {
            Rectangle rect = section.Rectangle;
            mouseposition = new Point(rect.X + Columns.GroupedItems.IndexOf(FocusedRow.ColumnGroup)*10 + 7, 
              section.Rectangle.Y + 12);
          }
          else
          {
            Rectangle rect = section.Rectangle;
            mouseposition = new Point(rect.X + Columns.GroupedItems.Count*10 + 10, 
              section.Rectangle.Y + 8);
          }
        }
        ctxMenu.Show(this, mouseposition);
      }
      
      #endregion
    }

    private void menuItemClick0(object sender, System.EventArgs e)
    {
      // Flips the focused group between collapsed and expanded.
      ListSection.SetGroupState(FocusedRow, ListSection.GetGroupState(FocusedRow) == 
        ListSection.GroupState.Collapsed ? ListSection.GroupState.Expanded : ListSection.GroupState.Collapsed, 
        true);
    }

    private void menuItemClick(object sender, System.EventArgs e)
    {
      #region code

      bool isGroup = FocusedRow.ColumnGroup != null;
      // The action is chosen by comparing the clicked item's text with the Stop Publish caption.
      bool isStop  = ((System.Windows.Forms.MenuItem)sender).Text == RC.PropertiesDialog.StopPublish;
      if(MessageBox2.Show(isStop ? RC.Messages.StopPublishConfirm2 : RC.Messages.RepublishConfirm2,
        RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
        return;
      
      // Maps publish list ID to the list sent to the server, so each list gets one call however
      // many rows were selected from it.
      Hashtable plhash = new Hashtable();
      bool isContact = false;
      // Contacts is treated specially only when it is one of the grouping columns.
      foreach(Column c in Columns.GroupedItems)
      {
        if(c.Name == "contacts") { isContact = true; break; }
      }
      foreach(RowIdentifier row in SelectedItems)
      {
        PubDoc pd = (PubDoc)((object[])row.Items)[0];
        PublishList pl = (PublishList)plhash[pd.PublishList.ID];
        if(pl == null)
          plhash[pd.PublishList.ID] = pl = new PublishList(pd.PublishList.ID, pd.PublishList.Name, pd.PublishList.IsSecure);
        
        if(isContact)
        {
          // The row's contact is looked up among the list's external users. A header row sends
          // every document in the list and a document row only its own, each as a new document
          // that grants access to that one user.
          ExternalUser eu = pd.PublishList.ExternalUsers[pd.Contacts];
          if(eu != null)
          {
            ICollection pdcoll = !isGroup ? (ICollection)new PublishDocument[]{pd.PublishDocument} : 
              pd.PublishList.Documents;
            foreach(PublishDocument publPD in pdcoll)
            {
              PublishDocument npd = new PublishDocument(publPD.ID, publPD.DID);
              npd.ExternalUserAccesses.Add(eu.ID);
              pl.Documents.Add(npd);
            }
          }
        }
        else if(isGroup)
          plhash[pd.PublishList.ID] = pd.PublishList;
        else
          pl.Documents.Add(pd.PublishDocument);
      }
      
      try
      {
        Cursor = Cursors.WaitCursor;
        // Each batched list gets a single StopPublish or Republish call on the default peer's
        // publish server.
        foreach(DictionaryEntry de in plhash)
        {
          if(isStop)
            EPeers.DefaultPeer.Peer.PublishServer.StopPublish((PublishList)de.Value);
          else
            EPeers.DefaultPeer.Peer.PublishServer.Republish((PublishList)de.Value);
        }
        Cursor = Cursors.Default;
      }
      catch(Exception ex)
      {
        // The exception message is shown in an error box instead of being thrown on.
        MessageBox2.Show(ex.Message, RC.MainLayout.LansaRel, 
          MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

      // The list is reloaded whether the server calls succeeded or failed.
      Fill();
      
      #endregion
    }
    
    private object NameImageAccessor(object o)
    {
      #region code

      Shell.SHFILEINFO shinfo = new Shell.SHFILEINFO();
      // With SHGFI_USEFILEATTRIBUTES the shell picks the small icon from the file name and the
      // normal-file attribute alone, without opening a file on disk.
      Shell.API.SHGetFileInfo(((PubDoc)o).Name,
         Shell.API.FILE_ATTRIBUTE_NORMAL,
         ref shinfo,
         Marshal.SizeOf(shinfo),
         Shell.API.SHGFI_USEFILEATTRIBUTES |
         Shell.API.SHGFI_ICON             |
         Shell.API.SHGFI_SMALLICON);
      // The icon handle itself is returned as the image value.
      return shinfo.hIcon;
      
      #endregion
    }

    private string SizeGroupAccessor(object o)
    {
      #region code

      long size = ((PubDoc)o).size;
      // The limits are 32 KB, 128 KB, 1 MB, 16 MB and 100 MB, so a 200,000-byte document falls in
      // Medium.
      if(size < 32768)        return "Tiny";
      if(size < 131072)       return "Small";
      if(size < 1048576)      return "Medium";
      if(size < 16777216)     return "Large";
      if(size < 104857600)    return "Huge";
      return "Gigantic";
      
      #endregion
    }

    private string DateGroupAccessor(object o)
    {
      #region code

      DateTime theDate = ((PubDoc)o).Date;

      DateTime today = DateTime.Now.Date;
      //  DayOfWeek is an enumeration whose value
      //+ is the number corresponding to that day
      // and is related to today's date by subtracting
      //- the two.
      DateTime startThisWeek = today.AddDays(-(int)today.DayOfWeek);
      // Subtracting the day number gives the last day of the previous month: on the 15th it steps
      // back 14 days.
      DateTime startThisMonth = today.AddDays(-today.Day);

      // Measured in whole days from midnight today, so any time today gives zero and falls in
      // Today.
      double differenceDays = today.Subtract(theDate.Date).TotalDays;

      // A future date gives a negative difference and also lands in Today.
      if (differenceDays < 1)
        return "Today";
      if (differenceDays < 2)
        return "Yesterday";
      // Because Sunday is day 0, the week here starts on the most recent Sunday.
      if (theDate > startThisWeek)
        return "This Week";
      if (theDate > startThisWeek.AddDays(-7))
        return "Last Week";
      if (theDate > startThisMonth)
        return "This Month";
      // Dates not caught by an earlier test fall through to Older.
      if (theDate > startThisMonth.AddMonths(-1).AddDays(1))
        return "Last Month";

      return "Older";
      
      #endregion
    }

    #endregion
    #region Designer

    protected override void Dispose(bool disposing)
    {
      // Only managed components are released, and only on an explicit dispose.
      if(disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }

    #endregion

    /// <summary>
    /// Container created in InitializeComponent and disposed in Dispose.
    /// </summary>
    private IContainer components;
    private FolderInfo fInfo;
    /// <summary>
    /// Search key for Fill and last part of the settings path.
    /// </summary>
    private string publisher;
  }
}
