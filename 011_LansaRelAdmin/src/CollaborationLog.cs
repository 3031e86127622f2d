/*
 * Shows a filterable log of document send and receive activities in an MMC result pane. It can
 * also export the rows to a tab- or comma-delimited text file and load such a file back. AddImage
 * loads activities into ActvDocs, keyed by activity ID, and registers an icon per file extension.
 * Show builds ten columns, and FillList turns each stored activity into a pane row kept in
 * Component.resultItems under its MMC item ID. The filter range, the Clear menu's gray state and
 * the multi-selection live on the shared GlobalDefinitions.peerInfo object, so filter, clear, open
 * and delete each refill or prune the table and the pane together.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections;
using LansaRel;
using LansaRel.Core;
using LansaRel.Events;
using LansaRel.Rdf;
using LansaRel.Explorer;
using LansaRel.Util;
using LansaRel.Win32;
using LansaRel.Win32.MMC;
using LansaRel.Win32.Shell;
using IDataObject = LansaRel.Win32.Shell.IDataObject;
using CMD = LansaRel.Win32.MMC.MMC_VERB;
using LansaRel.Controls;

namespace LansaRel.Admin
{
	public class CollaborationLog : ResultView 
	{
		/// <summary>
		/// Activities from the last load, keyed by activity ID; Delete and SetStatus find entries
		/// here through the activity ID stored in a result item's Tag.
		/// </summary>
		private Hashtable ActvDocs = new Hashtable();
		/// <summary>
		/// Set by Show to the number of columns inserted (10); OnOpen requires every file line to
		/// split into exactly this many fields, and SaveLog writes this many per row, so both
		/// depend on Show having run.
		/// </summary>
		private int ColumnCount;
		public CollaborationLog(IConsole2 console) : base(console)
		{
		}


		public override void AddImage()
		{
			// FillActvDocs runs before base.AddImage because it registers each extension's icon in
			// imgListResult, and FillList later reads those icon indexes.
			Cursor.Current = Cursors.WaitCursor;	
			FillActvDocs();
			Cursor.Current = Cursors.Default;

			base.AddImage ();
		}

		public override void Show()
		{
			Cursor.Current = Cursors.WaitCursor;	
			// Reset so that every Show numbers its columns from 0; after the ten inserts below it
			// is 10.
			ColumnCount = 0;

			this.headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Name , 0, 150);
			this.headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Type , 0, 150);
			this.headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Size , 0, 50);
			this.headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Version , 0, 50);
			this.headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.NetworkPeer , 0, 80);
			this.headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Date , 0, 70);
			this.headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Time , 0, 80);
			this.headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.From , 0, 80);
			this.headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.To , 0, 80);
			this.headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Action , 0, 70);

			// Builds rows from the ActvDocs already loaded by AddImage; no new search is made
			// here.
			FillList();
			Cursor.Current = Cursors.Default;				

			base.Show();
		}

		private void FillList()
		{
			// Both the row map and the pane are emptied, so rows from an earlier fill or from an
			// opened file do not remain.
			Component.resultItems.Clear();
			resultData.DeleteAllRsltItems();

			// Rows are inserted in Hashtable enumeration order, not by activity time.
			foreach(int docID in this.ActvDocs.Keys)
			{
				LansaRel.Core.Activity activity = (LansaRel.Core.Activity)this.ActvDocs[docID];
              
				try
				{
					RESULTDATAITEM resultItem = new  RESULTDATAITEM();

					resultItem.mask = RDI.STR | RDI.PARAM;  // requested item information

					// With the callback text, MMC asks the snap-in for cell text when drawing, so
					// the text comes from the ResultItem registered below.
					resultItem.str = API.LPSTR_TEXTCALLBACK;
					resultItem.nCol = 0;

					// Set the itemID and retrieve the result pane data
					resultItem.lParam = 0;
					// InsertItem fills in itemID; lParam is then set to that ID and written back,
					// so rDataItem.lParam serves both as the MMC item ID and as the key into
					// Component.resultItems (Delete relies on this).
					resultData.InsertItem(ref resultItem);
					resultItem.lParam = resultItem.itemID;
					resultData.SetItem(ref resultItem);

					//  Add the items to the result system to the list box so that
					//  we can get at the item information later
		
                    string extension = Path.GetExtension(activity.DocName); 
					// The icon index is looked up by extension in shImageList, filled by
					// FillActvDocs; a name without extension uses the empty string as the key.
					ResultItem resultItems = new ResultItem(resultItem, ((IconsInfo)GlobalDefinitions.peerInfo.shImageList[extension]).index);

					resultItems.Columns[0]		= new OriginalType(MyTypes.StringType , activity.DocName );							//DocName
					resultItems.Columns[1]		= new OriginalType(MyTypes.StringType , ((IconsInfo)GlobalDefinitions.peerInfo.shImageList[extension]).FileTypeNmae);	//DocType
					resultItems.Columns[2]		= new OriginalType(MyTypes.LongSize , activity.DocSize ) ;					// DocSize
					resultItems.Columns[3]		= new OriginalType(MyTypes.Version , activity.DocVersion );							//DocVersion
					resultItems.Columns[4]		= new OriginalType(MyTypes.StringType, activity.SourcePeerName);							//SourcePeer
					// Date and Time store the same FILETIME number; only the MyTypes tag differs
					// between the two columns.
					resultItems.Columns[5]		= new OriginalType(MyTypes.LongDateForDate , activity.ActTime.ToFileTime());						//Date
					resultItems.Columns[6]		= new OriginalType(MyTypes.LongDateForTime , activity.ActTime.ToFileTime());						//Time
					resultItems.Columns[7]		= new OriginalType(MyTypes.StringType , activity.ActorName ) ;						//From
					resultItems.Columns[8]		= new OriginalType(MyTypes.StringType , activity.ReciverActorName );		//To
					resultItems.Columns[9]		= new OriginalType(MyTypes.StringType , eEnums.Get(activity.Action));
				
					resultItems.Description		= activity.Comment;
					// The activity ID here is what Delete passes to Activities.Clear and what
					// SetStatus uses to look up ActvDocs.
					resultItems.Tag				= activity.ID;
					Component.resultItems.Add ( resultItem.itemID , resultItems );
				}
				catch (Exception ex) 
				{
					// A failure on one activity shows its message and the loop goes on with the
					// rest; for example, an extension missing from shImageList makes the cast
					// yield null and .index throw.
					MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

			}
            // Re-enables the Clear menu item, which AddMenuScopeItems grays while this flag is
            // true.
            GlobalDefinitions.peerInfo.GrayClearCollab = false;
		}

		private void FillActvDocs()
		{
			this.ActvDocs.Clear();
			// The icon map is rebuilt from scratch, so it holds only the extensions of the
			// activities loaded below.
			GlobalDefinitions.peerInfo.shImageList.Clear();
			DateTime fromTime;
			DateTime toTime;

			// With the duration filter on, the range comes from peerInfo; otherwise MinValue to
			// MaxValue covers every activity.
			if (GlobalDefinitions.peerInfo.DurationCheckedCollab)
			{
				// A From not earlier than To is swapped in peerInfo itself, so the corrected order
				// persists for OnClear and later filters; equal values stay equal.
				if(DateTime.Compare(GlobalDefinitions.peerInfo.FromTimeCollab, GlobalDefinitions.peerInfo.ToTimeCollab) >= 0)
				{
					DateTime c				= GlobalDefinitions.peerInfo.ToTimeCollab;    
					GlobalDefinitions.peerInfo.ToTimeCollab = GlobalDefinitions.peerInfo.FromTimeCollab;
					GlobalDefinitions.peerInfo.FromTimeCollab = c;	
				}
				fromTime				= GlobalDefinitions.peerInfo.FromTimeCollab;    
				toTime					= GlobalDefinitions.peerInfo.ToTimeCollab;
			}
			else
			{
				fromTime = DateTime.MinValue;
				toTime = DateTime.MaxValue;
			}

            // Widens the range to whole days: a range from 14:30 on one day to 09:00 two days
            // later becomes 00:00:00 of the first day to 23:59:59 of the last.
            DateTime localTimeFrom = new DateTime(fromTime.Year, fromTime.Month, fromTime.Day);
            DateTime localTimeTo = new DateTime(toTime.Year, toTime.Month, toTime.Day, 23, 59, 59);

			// Without a peer, ActvDocs stays empty and the list shows no rows.
			if(GlobalDefinitions.peerInfo.Peer == null)
				return;
            
			//First Read
			LansaRel.Rdf.RDF rdf = GlobalDefinitions.peerInfo.Peer.Activities.Search(eAction.Receive, eActivityType.ActiveOnly, true, localTimeFrom, localTimeTo);
            
			foreach(int readSubject in rdf.Subjects)
			{
				LansaRel.Core.Activity activity = GlobalDefinitions.peerInfo.Peer.Activities.Get(rdf,readSubject);
				
				// Hashtable.Add throws ArgumentException if an ID returned by the receive search
				// comes back again from the send search; nothing in this method catches it.
				this.ActvDocs.Add(activity.ID, activity );
				GlobalDefinitions.peerInfo.SetDisplayInfo(imgListResult, Path.GetExtension(activity.DocName));
			}

			//Second Write
			rdf = GlobalDefinitions.peerInfo.Peer.Activities.Search(eAction.Send, eActivityType.ActiveOnly, true, localTimeFrom, localTimeTo);
			foreach(int writeSubject in rdf.Subjects)
			{
				LansaRel.Core.Activity activity = GlobalDefinitions.peerInfo.Peer.Activities.Get(rdf,writeSubject);

				// Send activities are added after the receive ones into the same table and icon
				// map.
				this.ActvDocs.Add(activity.ID, activity );
				GlobalDefinitions.peerInfo.SetDisplayInfo(imgListResult, Path.GetExtension(activity.DocName));
			}
		}

		/// <summary>
		/// Turning the duration filter off means the next FillActvDocs searches the full date
		/// range.
		/// </summary>
		public override void Refresh()
		{
            //Clean filter          
			GlobalDefinitions.peerInfo.DurationCheckedCollab = false;
			base.Refresh();
		}


		public override void Property(IDataObject ido)
		{
            // Single selection is forced on while the modal property dialog is open and removed
            // again afterwards.
            resultData.ModifyViewStyle(0x0001 /* MMC_SINGLESEL */, 0);

			ResultItem resultItem = ((DataObject)ido).m_ResultData;  

			CollaborationProp dlg = new CollaborationProp(resultItem, console);
			dlg.ShowDialog();

            resultData.ModifyViewStyle(0, 0x0001 /* MMC_SINGLESEL */);
			base.Property (ido);
		}

		public override void Delete(IDataObject ido)
		{
			ArrayList resultItems = new ArrayList();

			string Message;
			// With several rows selected, the shared selection list is deleted; otherwise only the
			// row carried by the data object. The prompt shows the count or the first row's name.
			if(GlobalDefinitions.peerInfo.rdataItems.Count > 1)
			{
				resultItems.AddRange(GlobalDefinitions.peerInfo.rdataItems);
				Message = String.Format(RC.Messages.MultipleItemDeleteConfirm, resultItems.Count);
			}
			else
			{
				resultItems.Add ( ((DataObject)ido).m_ResultData );
				Message = String.Format(RC.Messages.SingleItemDeleteConfirm, ((ResultItem)resultItems[0]).Columns[0]);
			}

			if ( DialogResult.Yes != MessageBox.Show ( Message , RC.MainLayout.LansaRel, MessageBoxButtons.YesNo , MessageBoxIcon.Warning))
				return;

			// For each row the store entry, pane row, row map, selection entry and ActvDocs entry
			// are removed; Tag is a boxed int, and Hashtable matches it by value against the int
			// keys.
			foreach ( ResultItem item in resultItems ) 
			{
				GlobalDefinitions.peerInfo.Peer.Activities.Clear((int)item.Tag);
				resultData.DeleteItem((uint)item.rDataItem.lParam ,0);
				Component.resultItems.Remove ( item.rDataItem.lParam );
				GlobalDefinitions.peerInfo.rdataItems.Remove(item);
				this.ActvDocs.Remove(item.Tag);
			}
			// Recomputes the status from whatever selection and activities remain.
			SetStatus(null);
			base.Delete (ido);
		}

		public override void QueryVerb(ResultItem item)
		{
			base.QueryVerb (item);
			// Every selected log row offers Delete and Refresh.
			consVerb.SetVerbState((uint)CMD.DELETE  , (uint)MMC_BUTTON_STATE.ENABLED, 1);
			consVerb.SetVerbState ( (uint)CMD.REFRESH , (uint)MMC_BUTTON_STATE.ENABLED , 1 );
		}

		public override void QueryVerbScop ( bool selectedShow )
		{
			try
			{
				// CheckPrivilege throws when the actor lacks ManageAuditing; the catch then clears
				// hasPrivilege, which AddMenuScopeItems uses to leave out Filter, Open and Clear.
				GlobalDefinitions.peerInfo.Peer.Actor.CheckPrivilege(ePrivilege.ManageAuditing);

				// The privilege is checked even when the node is not selected; only the verb setup
				// depends on selection.
				if(false == selectedShow)
					return;

				// enable the refresh verb
				this.console.QueryConsoleVerb( out this.consVerb ); 
				this.consVerb.SetVerbState(  (uint)CMD.REFRESH , (uint)MMC_BUTTON_STATE.ENABLED , 1 ); 
				SetStatus(null);
			}
			catch
			{
				hasPrivilege = false;
			}
		}

		public override void Command(int cmd, IDataObject ido, bool selected)
		{
			switch ( cmd )
			{
				case (int)MyProgramCommands.Filter:
					this.OnFilter();
					break;
					
				case (int)MyProgramCommands.Clear:
					this.OnClear();
					break;
                
				case (int)MyProgramCommands.Open:
					this.OnOpen();
					break;
			}
			base.Command (cmd, ido, selected);
		}

		public override void AddMenuScopeItems(bool selectedShow, IContextMenuCallback piCallback, int pInsertionAllowed) 
		{
			// The three log commands are offered only when the node is selected and the privilege
			// is held.
			selectedShow = (selectedShow && hasPrivilege);
			if ( ( pInsertionAllowed &  (int)CCM.INSERTIONALLOWED_TOP) > 0 )
			{
				if(selectedShow)
				{
					CONTEXTMENUITEM menuItemFilter = new CONTEXTMENUITEM( RC.Labels.Filter , RC.StatusBarText.FilterCollaboration , (int)MyProgramCommands.Filter);
					menuItemFilter.Flags = 0 ;
					piCallback.AddItem ( ref  menuItemFilter ) ;

					CONTEXTMENUITEM menuItemOpen = new CONTEXTMENUITEM( RC.Labels.Open , RC.StatusBarText.OpenCollaboration , (int)MyProgramCommands.Open);
					piCallback.AddItem ( ref  menuItemOpen ) ;

					CONTEXTMENUITEM menuItemClear = new CONTEXTMENUITEM( RC.Labels.Clear , RC.StatusBarText.ClearCollaboration , (int)MyProgramCommands.Clear);
					// Flag 1 grays Clear after a clear or an open, or when the pane has no rows; 0
					// leaves it enabled.
					menuItemClear.Flags		  = (!GlobalDefinitions.peerInfo.GrayClearCollab && Component.resultItems.Count != 0) ? 0 : 1;
					piCallback.AddItem ( ref menuItemClear ) ;
				}
			}
			
			base.AddMenuScopeItems (selectedShow, piCallback, pInsertionAllowed);
		}

		private void OnFilter() 
		{
			Filteration filter = new Filteration(NodeFlag.CollaborationLog);
			// On OK, activities are reloaded and the list rebuilt using whatever range peerInfo
			// holds at that moment.
			if ( System.Windows.Forms.DialogResult.OK == filter.ShowDialog() )
			{
				FillActvDocs();
				FillList();
				SetStatus(null);
			}
		}
		private void OnClear()
		{
			DateTime fromTime;
			DateTime toTime;

			// Applies the same swap and whole-day widening as FillActvDocs; with the filter off,
			// MinValue and MaxValue go straight to Activities.Clear.
			if (GlobalDefinitions.peerInfo.DurationCheckedCollab)
			{
				if(DateTime.Compare(GlobalDefinitions.peerInfo.FromTimeCollab, GlobalDefinitions.peerInfo.ToTimeCollab) >= 0)
				{
					DateTime c				= GlobalDefinitions.peerInfo.ToTimeCollab;    
					GlobalDefinitions.peerInfo.ToTimeCollab = GlobalDefinitions.peerInfo.FromTimeCollab;
					GlobalDefinitions.peerInfo.FromTimeCollab = c;	
				}
				fromTime				= GlobalDefinitions.peerInfo.FromTimeCollab;    
				toTime					= GlobalDefinitions.peerInfo.ToTimeCollab;
                fromTime = new DateTime(fromTime.Year, fromTime.Month, fromTime.Day);
                toTime = new DateTime(toTime.Year, toTime.Month, toTime.Day, 23, 59, 59);
			}
			else
			{
				fromTime = DateTime.MinValue;
				toTime = DateTime.MaxValue;
			}

            DialogResult res = MessageBox.Show(RC.Messages.DoesLogSaveBeforeClearing,RC.MainLayout.LansaRel,
                                    MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
            // Cancel does nothing; Yes saves first and stops if the save dialog is cancelled; No
            // clears without saving.
            if (res == DialogResult.Cancel)
                return;

            if (res == DialogResult.Yes)
                if (!SaveLog())
                    return;

            if (res == DialogResult.No || res == DialogResult.Yes)
            {
                // Send and receive activities in the range are both removed from the store before
                // the pane is emptied.
                GlobalDefinitions.peerInfo.Peer.Activities.Clear(eAction.Send, true, fromTime, toTime);
                GlobalDefinitions.peerInfo.Peer.Activities.Clear(eAction.Receive, true, fromTime, toTime);
                Component.resultItems.Clear();
                resultData.DeleteAllRsltItems();
            }
			
			// Clear stays grayed until FillList runs again, and ActvDocs is emptied even when a
			// date-limited clear left other activities in the store.
			GlobalDefinitions.peerInfo.GrayClearCollab = true;
			ActvDocs.Clear();
			SetStatus(null);			
		}

        private void OnOpen()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = false;
            dlg.Filter = "Text (Tab delimited) (*.txt)|*.txt|CSV (Comma delimited) (*.csv)|*.csv";
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                string file = dlg.FileName; 

                StreamReader reader = new StreamReader(file);
                try
                {
                    string line=String.Empty;
                    string[] lineColumns = new string[0];
                    // An empty file changes nothing.
                    if ((line=reader.ReadLine())==null)
                    {
                        reader.Close();
                        return;
                    }

                    // Each line is tried as tab-separated, then comma-separated, and must give
                    // exactly ColumnCount fields: a tab line with ten fields passes, while a comma
                    // line whose file name contains a comma gives eleven and fails.
                    lineColumns = line.Split('\t');
                    if (lineColumns.Length != ColumnCount)
                    {
                        lineColumns = line.Split(',');
                        if (lineColumns.Length != ColumnCount)
                            throw new Exception(RC.Messages.InvalidInputLogFile);
                    }

                    // Maps each file column position to a pane column index by header text, so
                    // columns may appear in any order but must match the current RC.Labels texts
                    // exactly.
                    Hashtable targetIndex = new Hashtable();
                    if (!MakeIndxOfHeaders(lineColumns, targetIndex))
                        throw new Exception(RC.Messages.InvalidInputLogFile);

                    // The pane and icon map are wiped only after the header is validated; ActvDocs
                    // is left as it was.
                    Component.resultItems.Clear();
                    GlobalDefinitions.peerInfo.shImageList.Clear();
                    resultData.DeleteAllRsltItems();
                    // Rows from a file are not store activities, so Clear is grayed and the
                    // duration filter switched off.
                    GlobalDefinitions.peerInfo.GrayClearCollab = true;
                    GlobalDefinitions.peerInfo.DurationCheckedCollab = false;
                    // A malformed line throws; rows added before it stay in the pane, and the
                    // catch below reports the message.
                    while ((line = reader.ReadLine()) != null)
                    {
                        lineColumns = line.Split('\t');
                        if (lineColumns.Length != ColumnCount)
                        {
                            lineColumns = line.Split(',');
                            if (lineColumns.Length != ColumnCount)
                                throw new Exception(RC.Messages.InvalidInputLogFile);
                        }

                        //Insert Border Of Result Item
                        RESULTDATAITEM resultItem = new RESULTDATAITEM();
                        resultItem.mask = RDI.STR | RDI.PARAM;  // requested item information
                        resultItem.str = API.LPSTR_TEXTCALLBACK;
                        resultItem.nCol = 0;
                        resultItem.lParam = 0;
                        resultData.InsertItem(ref resultItem);
                        resultItem.lParam = resultItem.itemID;
                        resultData.SetItem(ref resultItem);
                       

                        //Add Result Item to List
                        string extension = string.Empty;
                        try
                        {
                            // If the name cannot be parsed as a path, the empty extension is kept.
                            extension = Path.GetExtension(lineColumns[0]);
                        }
                        catch { }
                        GlobalDefinitions.peerInfo.SetDisplayInfo(imgListResult, extension);
                        ResultItem resultItems = new ResultItem(resultItem, ((IconsInfo)GlobalDefinitions.peerInfo.shImageList[extension]).index);
                        for (int i = 0; i < lineColumns.Length; i++)
                        {
                            // Only the column mapped to 5 (Date) is parsed, with DateTime.Parse in
                            // the current culture, and stored as FILETIME; all others, Size and
                            // Time included, stay text. A date that fails to parse ends the load
                            // through the catch.
                            int finalindex = (int)targetIndex[i];
                            if (finalindex == 5)
                                resultItems.Columns[finalindex] = new OriginalType(MyTypes.LongDate, DateTime.Parse(lineColumns[i]).ToFileTime());
                            else
                                resultItems.Columns[finalindex] = new OriginalType(MyTypes.StringType, lineColumns[i]);
                        }

                        Component.resultItems.Add(resultItem.itemID, resultItems);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Reached after a caught error as well; the empty-file path closes the reader
                // itself.
                reader.Close();
            }
        }

        /// <summary>
        /// Returns false at the first unrecognised header, leaving HeaderIndx partly filled. Keys
        /// are positions, so two columns with the same header text both map to one pane column, and
        /// the later one wins in OnOpen.
        /// </summary>
        private bool MakeIndxOfHeaders(string[] LineColumns, Hashtable HeaderIndx)
        {
            int i = 0;
            foreach (string column in LineColumns)
            {
                if (column == RC.Labels.Name)
                    HeaderIndx.Add(i, 0);
                else if (column == RC.Labels.Type)
                    HeaderIndx.Add(i, 1);
                else if (column == RC.Labels.Size)
                    HeaderIndx.Add(i, 2);
                else if (column == RC.Labels.Version)
                    HeaderIndx.Add(i, 3);
                else if (column == RC.Labels.NetworkPeer)
                    HeaderIndx.Add(i, 4);
                else if (column == RC.Labels.Date)
                    HeaderIndx.Add(i, 5);
                else if (column == RC.Labels.Time)
                    HeaderIndx.Add(i, 6);
                else if (column == RC.Labels.From)
                    HeaderIndx.Add(i, 7);
                else if (column == RC.Labels.To)
                    HeaderIndx.Add(i, 8);
                else if (column == RC.Labels.Action)
                    HeaderIndx.Add(i, 9);
                else
                    return false;
                i++;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when a file was written; a cancelled dialog returns false, which makes
        /// OnClear stop.
        /// </summary>
        private bool SaveLog()
        { 
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = ".txt";
            dlg.OverwritePrompt = true;
            dlg.Filter = "Text (Tab delimited) (*.txt)|*.txt|CSV (Comma delimited) (*.csv)|*.csv";
            DialogResult result = dlg.ShowDialog();
            string header = string.Empty;
            string line;
            IntPtr pOLEStr = IntPtr.Zero;
            if (result == DialogResult.OK)
            {
                string file = dlg.FileName;

                StreamWriter writer = new StreamWriter(file);

                // get the column headers 
                for (int i = 0; i < ColumnCount; i++)
                {
                    // Header text is read back from the header control as a native string. The
                    // header line is always tab-joined, with Trim removing the trailing tab;
                    // OnOpen splits each line separately, so a tab header still loads with comma
                    // rows.
                    headerCtrl2.GetColumnText(i, out pOLEStr);
                    header += Marshal.PtrToStringAuto(pOLEStr) + '\t';
                }
                header = header.Trim();
                writer.WriteLine(header);

                //Insert all Item
                foreach (int ressultKey in Component.resultItems.Keys)
                {
                    ResultItem aResultItem = (ResultItem)Component.resultItems[ressultKey];

                    line = string.Empty;
                    for (int i = 0; i < ColumnCount ; i++) 
                    {
						// FilterIndex is 1-based in the order of the filter string: 1 uses tab, 2
						// uses comma.
						if(i > 0)
						{
							switch(dlg.FilterIndex)
							{	
								case 1:
									line += '\t';
									break;
								case 2:
									line += ',';
									break;
							}
						}
                        // Each column is appended through its string conversion.
                        line += aResultItem.Columns[i];
                    }

                    writer.WriteLine(line);
                }
                writer.Close();
                return true;
            }
            return false;
        }


        /// <summary>
        /// Status text is "description|size|", where the size comes from StrFormatByteSize64 (for
        /// example, 1536 bytes gives "1.50 KB").
        /// </summary>
        public override void SetStatus(ResultItem item)
        {
            Int64 items_size = 0;
            try
            {
                string line;
                if (item != null)
                {
                    // One row: the size and type name of that row's activity, with the type found
                    // by the extension of column 0.
                    items_size = ((LansaRel.Core.Activity)ActvDocs[(int)item.Tag]).DocSize;
                    line = RC.Labels.Type + ": " + ((IconsInfo)GlobalDefinitions.peerInfo.shImageList[Path.GetExtension(item.Columns[0].ToString())]).FileTypeNmae;
                }
                else if (GlobalDefinitions.peerInfo.rdataItems.Count > 0)
                {
                    // Several rows selected: their sizes are summed and the count is shown.
                    foreach (ResultItem aResult in GlobalDefinitions.peerInfo.rdataItems)
                        items_size += ((LansaRel.Core.Activity)ActvDocs[(int)aResult.Tag]).DocSize;

                    line = GlobalDefinitions.peerInfo.rdataItems.Count.ToString() + RC.Labels.Objects;
                }
                else
                {
                    // Nothing selected: totals over every loaded activity.
                    foreach (int itemKey in ActvDocs.Keys)
                    {
                        items_size += ((LansaRel.Core.Activity)ActvDocs[itemKey]).DocSize;
                    }
                    line = ActvDocs.Count.ToString() + RC.Labels.Objects;
                }
                StringBuilder buff = new StringBuilder(64);
                API.StrFormatByteSize64(items_size, buff, 64);
                console.SetStatusText(line + '|' + buff.ToString() + '|');
            }
            catch 
            {
                // Any failure, such as a Tag with no ActvDocs entry, leaves the status text empty.
                console.SetStatusText("");
            }
              
        }
    }
}
