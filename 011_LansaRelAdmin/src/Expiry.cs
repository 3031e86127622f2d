/*
 * Lists the documents whose expiry date has already passed in a management console result pane,
 * and lets the user delete them or give them a new expiry date. GetExpiredDocs fills the
 * ExpiredDocs table, keyed by document ID. AddImage then registers one icon per file extension,
 * and Show adds one row per document. InsertItem depends on that icon cache, so AddImage has to
 * run first. Each row's Tag is its document ID, which links the pane, Component.resultItems, the
 * shared selection list and ExpiredDocs. Delete and re-date operations remove a row from all four
 * so they stay in step.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using File = System.IO.File;
using System.Text;
using System.Windows.Forms;
using LansaRel.Core;
using RC = LansaRel.Admin.RC;
using LansaRel.Win32.Shell;
using IDataObject = LansaRel.Win32.Shell.IDataObject;
using LansaRel.Win32.MMC;
using MBState = LansaRel.Win32.MMC.ConstsMMC;

using explorer = LansaRel.Explorer;

namespace LansaRel.Admin
{
	internal class Expiry : ResultView
	{
		/// <summary>
		/// One row of the search result. For folder rows, Size and ExpiryDate stay -1, which the
		/// status total skips and the column formatting shows as blank.
		/// </summary>
		internal class ExpiredDoc
		{
			public int DocID;
			public string Name;
			public long Size;
			public long ExpiryDate;

			public ExpiredDoc(int docID, string name, long size, long expiryDate)
			{
				this.DocID = docID;
				this.Name = name;
				this.Size = size;
				this.ExpiryDate = expiryDate;
			}
		}//ExpiredDoc

		/// <summary>
		/// Maps the document ID (int) to its ExpiredDoc. It is rebuilt from scratch on every
		/// GetExpiredDocs call.
		/// </summary>
		private Hashtable ExpiredDocs = new Hashtable();
		
		public Expiry(IConsole2 console) : base(console)
		{
		}

		public override void AddImage()
		{
			// Refreshes the document list first so the icon cache below covers exactly the
			// extensions now listed. Clearing shImageList restarts icon indexes at 0.
			this.GetExpiredDocs();
			GlobalDefinitions.peerInfo.shImageList.Clear();
			foreach(int docID in this.ExpiredDocs.Keys)
			{
				ExpiredDoc expDoc = (ExpiredDoc)this.ExpiredDocs[docID];
				string name = expDoc.Name;
				string ext = Path.GetExtension(name);
				GlobalDefinitions.peerInfo.SetDisplayInfo(this.imgListResult, ext);
			}//foreach
			base.AddImage();
		}

		public override void Show()
		{		
			this.headerCtrl2.InsertColumn(0, RC.Labels.Name, 0, 200);
			this.headerCtrl2.InsertColumn(1, RC.Labels.Type, 0, 200);
			this.headerCtrl2.InsertColumn(2, RC.Labels.Size, 0, 80);
			this.headerCtrl2.InsertColumn(3, RC.Labels.Expired, 0, 150);

			// The shared row map is emptied before rows are re-added, because InsertItem keys it
			// by the fresh console item IDs.
			Component.resultItems.Clear();
			foreach (int key in this.ExpiredDocs.Keys)
			{
				ExpiredDoc expDoc = (ExpiredDoc)this.ExpiredDocs[key];
				this.InsertItem(expDoc);
			}
			base.Show();
		}
				
		/// <summary>
		/// The status text has the form "count objects|formatted size|". With an item, it shows
		/// that document's size and type name. With no item, it sums the current selection if there
		/// is one, or else every expired document, counting -1 folder sizes as 0. For example,
		/// sizes 1024 and -1 total 1024.
		/// </summary>
		public override void SetStatus(ResultItem item)
		{
			long size = 0;
			string strStatus;

			try
			{
				if(null != item)
				{
					// Tag holds the document ID set in InsertItem.
					size = ((ExpiredDoc)this.ExpiredDocs[(int)item.Tag]).Size;

					string name = item.Columns[0].ToString();
					string ext = Path.GetExtension(name);
					strStatus = RC.Labels.Type + ": " + ((IconsInfo)GlobalDefinitions.peerInfo.shImageList[ext]).FileTypeNmae;
				}
				else 
				{
					if(GlobalDefinitions.peerInfo.rdataItems.Count > 0 )
					{
						foreach(ResultItem itemR in GlobalDefinitions.peerInfo.rdataItems)
						{
							size += (-1 == ((ExpiredDoc)this.ExpiredDocs[(int)itemR.Tag]).Size) ? 0 : ((ExpiredDoc)this.ExpiredDocs[(int)itemR.Tag]).Size;
						}//foreach
						strStatus = GlobalDefinitions.peerInfo.rdataItems.Count.ToString() + RC.Labels.Objects; 
					}
					else
					{
						foreach(int docID in this.ExpiredDocs.Keys)
						{
							size += (-1 == ((ExpiredDoc)this.ExpiredDocs[docID]).Size) ? 0 : ((ExpiredDoc)this.ExpiredDocs[docID]).Size;
						}//foreach
						strStatus = this.ExpiredDocs.Count.ToString() + RC.Labels.Objects; 
					}
				}
				if(-1 != size)
				{
					StringBuilder buf = new StringBuilder(64);
					API.StrFormatByteSize64(size, buf, 64);
					strStatus += "|" + buf.ToString() + "|";
				}
			}
			catch
			{
				// Any lookup or cast failure, such as a Tag no longer in ExpiredDocs, blanks the
				// status text instead of throwing.
				strStatus = "";
			}

			this.console.SetStatusText(strStatus);
		}

		/// <summary>
		/// Totals are refreshed only when the node itself is being shown.
		/// </summary>
		public override void QueryVerbScop(bool selectedShow)
		{
			base.QueryVerbScop(selectedShow);
			
			if(!selectedShow)
				return;
			this.SetStatus(null);
		}

		/// <summary>
		/// The row is inserted with a text callback, so the console asks for cell text later.
		/// </summary>
		private void InsertItem(ExpiredDoc expDoc)
		{
			RESULTDATAITEM item = new RESULTDATAITEM();
			item.mask = (uint)(RDI.STR | RDI.PARAM);
			item.str = (IntPtr)MMCCALLBACK.LPSTR_TEXTCALLBACK;
			item.nCol = 0;
			item.lParam = 0;

			//Get Result Item
			this.resultData.InsertItem(ref item);
			// lParam is 0 on insert because itemID is known only after InsertItem returns. SetItem
			// writes it back, and that ID keys Component.resultItems and is what DeleteItem later
			// uses.
			item.lParam = item.itemID;
			this.resultData.SetItem(ref item);
			
			//Create Result Item
			string name = expDoc.Name;
			string ext = Path.GetExtension(name);
			// Needs AddImage to have cached this extension; otherwise the cast yields null and the
			// index read throws.
			ResultItem item2 = new ResultItem(item, ((IconsInfo)GlobalDefinitions.peerInfo.shImageList[ext]).index);
			item2.Columns[0] = new OriginalType(MyTypes.StringType, expDoc.Name);
			item2.Columns[1] = new OriginalType(MyTypes.StringType, ((IconsInfo)GlobalDefinitions.peerInfo.shImageList[ext]).FileTypeNmae);
			item2.Columns[2] = new OriginalType(MyTypes.LongSize, expDoc.Size);
			item2.Columns[3] = new OriginalType(MyTypes.LongDate, expDoc.ExpiryDate);
			// Tag carries the document ID, so later handlers can find both the ExpiredDoc and the
			// server document.
			item2.Tag = expDoc.DocID;

			Component.resultItems.Add(item.itemID, item2);
		}//InsertItem

		private void GetExpiredDocs()
		{
			ExpiredDocs.Clear();
			// With no connected peer, the table is simply left empty.
			if(null == GlobalDefinitions.peerInfo.Peer)
				return;
			
			try
			{
				Cursor prevCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;

				// Selects the expiry date, name, size and path of every document whose expiry
				// date, a file time (100-nanosecond ticks since 1601 UTC), is less than the
				// current time.
				string query = "Select ?A1, ?A2, ?A3, ?A4 From * Where (?X, <EDMS:ExpiryDate>, ?A1), (?X, <File:Name>, ?A2), (?X, <File:Size>, ?A3), (?X, <EDMS:Path>, ?A4) And ?A1<L'" + DateTime.Now.ToFileTime().ToString() + "' Using EDMS for <http://www.lansarel.com/schemas/EDMS#>, File for <http://www.lansarel.com/schemas/File#>";
				
				LansaRel.Rdf.RDF allDocs = null;
				try
				{
					allDocs = GlobalDefinitions.peerInfo.Peer.Documents.Search(query, "");
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				string type;
				long size, expiry;
				int docID;
				// Column 0 is read as the document ID, and columns 1 to 4 follow the select order:
				// expiry, name, size, path.
				foreach (DataRow row in allDocs.DataTable.Rows)
				{
					// The empty catch skips any row that fails conversion or whose ID is already
					// in the table, since Hashtable.Add throws on duplicates.
					try
					{
						docID = System.Convert.ToInt32(row[0]);
						size = expiry = -1;
						type = row[2].ToString();
						// A name of ~~~ marks a folder row. A non-empty path gives the real-folder
						// label and an empty path gives the virtual-folder label; size and expiry
						// stay -1.
						if (type == "~~~")
						{
							if( row[4].ToString().Length != 0 )
								type = RC.Labels.RealFolder;
							else
								type = RC.Labels.VirtualFolder;
						}
						else
						{
							size = System.Convert.ToInt64(row[3]);
							expiry = System.Convert.ToInt64(row[1]);
						}
						ExpiredDoc expDoc = new ExpiredDoc(docID, type, size, expiry);
						this.ExpiredDocs.Add(expDoc.DocID, expDoc);
					}
					catch
					{
					}
				}
				Cursor.Current = prevCursor;
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Works in two stages: an optional save step through an external helper program, then the
		/// deletion itself. opMode decides what the helper receives. Single passes one ID. Multi
		/// writes the IDs joined with ';' (for example 12;15;20) to a temp file. All writes the
		/// expiry query to a temp file so the helper can find the documents itself.
		/// </summary>
		private void DeleteDoc(OperationMode opMode, ArrayList Items)
		{
			explorer.ProgressDialog pDlg = null;

			try
			{
				if( DialogResult.Yes == MessageBox.Show(RC.Messages.SaveBeforeDelete, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question) )
				{
					string param = "";
					switch (opMode)
					{
						case OperationMode.Single:
							param = "/DocID " + ((ResultItem)Items[0]).Tag + " \"" + this.showingNode.DisplayName + "\"";
							break;

						case OperationMode.Multi:
							string docIDs = "";
							foreach(ResultItem item in Items)
								docIDs += item.Tag + ";";
							docIDs = docIDs.TrimEnd(';');
							string fileName1 = System.IO.Path.GetTempFileName();
							TextWriter file = File.CreateText(fileName1);
							file.WriteLine(docIDs);
							file.Close();
							param = "/DocIDsFile \"" + fileName1 + "\" \"" + this.showingNode.DisplayName + "\"";
							break;

						case OperationMode.All:
							string tmp = "Select ?A1 From * Where (?X, <EDMS:ExpiryDate>, ?A1) And ?A1<L'" + DateTime.Now.ToFileTime().ToString() + "' Using EDMS for <http://www.lansarel.com/schemas/EDMS#>";
							string fileName2 = System.IO.Path.GetTempFileName();
							TextWriter file2 = File.CreateText(fileName2);
							file2.WriteLine(tmp);
							file2.Close();
							param = "/RDQL \"" + fileName2 + "\" \"" + this.showingNode.DisplayName + "\"";
							break;
					}
					System.Diagnostics.Process pp = new System.Diagnostics.Process();
					// The helper's first argument is the instance name with this computer's name
					// and backslash removed. WaitForExit blocks, so deletion starts only after the
					// helper finishes.
					pp.StartInfo.Arguments = "\"" + GlobalDefinitions.currentInstanceName.Replace(System.Environment.MachineName + '\\', "") + "\" " + param;
					pp.StartInfo.FileName = LansaRel.Core.Environment.Path.Bin + "fsdrwiz.exe";
					pp.Start();
					pp.WaitForExit();
				}//if(DialogResult.Yes...

				string msg = "";
				switch (opMode)
				{
					case OperationMode.Single: 
						msg = string.Format(RC.Messages.SingleItemDeleteConfirm, ((ResultItem)Items[0]).Columns[0]); 
						break;

					case OperationMode.Multi:
						msg = string.Format(RC.Messages.MultipleItemDeleteConfirm, Items.Count); 
						break;

					case OperationMode.All:
						msg = RC.Messages.AreYouSureDeleteAllExpired;
						break;
				}				
				// Any answer other than Yes stops here with nothing deleted, even if the save step
				// already ran.
				if(DialogResult.Yes != MessageBox.Show(msg, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))	
					return;

				// Single mode counts 1 item; the other modes use the item count.
				pDlg = new explorer.ProgressDialog(((int)opMode == (int)OperationMode.Single) ? 1 : Items.Count, 1, explorer.RC.MainLayout.DocumentSpace, "", 2, -2);

				foreach (ResultItem item in Items)
				{
					// Each deleted item is removed from the pane, from Component.resultItems
					// (keyed by lParam), from the selection list and from ExpiredDocs, so status
					// totals never look up documents that are gone. The loop stops once the dialog
					// reports it is no longer active.
					Document doc = GlobalDefinitions.peerInfo.Peer.Documents.Get(System.Convert.ToInt32(item.Tag));
					pDlg.Inc();
					if(!pDlg.IsActive)
						break;

					pDlg.Current = doc.Name;
					
					try
					{
						doc.Delete(eDelete.Physical);
					}
					catch(DocumentAlreadyOpenException de)
					{
						// When the document is already open, Yes deletes it anyway with the second
						// argument true. No skips it and leaves its row. Cancel ends the progress
						// dialog before the IsActive check below.
						switch(pDlg.MessageBox(de.Message + "\r\n\r\n" + RC.Messages.AnywayDeleteConfirm, RC.MainLayout.LansaRel, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button3))
						{
							case DialogResult.Yes:
								doc.Delete(eDelete.Physical, true);
								break;
							
							case DialogResult.No:
								continue;

							case DialogResult.Cancel:
								pDlg.End();
								break;
						}
					}

					pDlg.Inc();
					if(!pDlg.IsActive)
						break;

					this.resultData.DeleteItem((uint)item.rDataItem.lParam, 0);
					Component.resultItems.Remove(item.rDataItem.lParam);
					GlobalDefinitions.peerInfo.rdataItems.Remove(item);
					this.ExpiredDocs.Remove(doc.ID);
				}//foreach
			}
			catch (Exception e)
			{
				// Any other error ends the loop. The message is shown through the progress dialog
				// if one exists, or else in a plain message box.
				if(null == pDlg)
				{
					MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					pDlg.MessageBox(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			if(null != pDlg)
				pDlg.End();

			// Re-totals the status bar for the rows that remain.
			this.SetStatus(null);
		}

		/// <summary>
		/// If more than one row is selected, the shared selection list is used; otherwise the
		/// single item carried by the data object. Two or more rows go through Multi mode, one row
		/// through Single.
		/// </summary>
		public override void Delete(LansaRel.Win32.Shell.IDataObject ido)
		{
			ArrayList selected = new ArrayList();
			if(GlobalDefinitions.peerInfo.rdataItems.Count > 1 )
				selected.AddRange(GlobalDefinitions.peerInfo.rdataItems);
			else
				selected.Add(((DataObject)ido).m_ResultData);

			this.DeleteDoc((selected.Count > 1) ? OperationMode.Multi : OperationMode.Single, selected);
			base.Delete(ido);
		}

		/// <summary>
		/// All mode still deletes only the rows present in Component.resultItems; the query it
		/// builds goes only to the save helper.
		/// </summary>
		public void OnDeleteAll()
		{
			ArrayList selected = new ArrayList();
			selected.AddRange(Component.resultItems.Values);

			DeleteDoc(OperationMode.All, selected);
		}
	
		/// <summary>
		/// Uses the same selection rule as Delete.
		/// </summary>
		public void OnExpiry(LansaRel.Win32.Shell.IDataObject ido)
		{
			ArrayList selected = new ArrayList();
			if(GlobalDefinitions.peerInfo.rdataItems.Count > 1 )
				selected.AddRange(GlobalDefinitions.peerInfo.rdataItems);
			else
				selected.Add(((DataObject)ido).m_ResultData);

			this.SetExpiry(selected);
		}

		public void OnSetExpiryAll()
		{
			ArrayList selected = new ArrayList();
			selected.AddRange(Component.resultItems.Values);

			this.SetExpiry(selected);
		}

		/// <summary>
		/// Applies the date picked in the dialog to every listed document; Cancel changes nothing.
		/// A value later than DateTime.Today (midnight at the start of today) takes the document
		/// out of the expired list, so its row is removed from all four stores. For example,
		/// tomorrow removes the row, while today at midnight keeps it.
		/// </summary>
		private void SetExpiry(ArrayList items)
		{
			explorer.ProgressDialog pDlg = null;

			try
			{
				LansaRel.Admin.User_Interface.SetExpiryDate dlg = new LansaRel.Admin.User_Interface.SetExpiryDate();
				if(DialogResult.OK == dlg.ShowDialog())
				{
					pDlg = new explorer.ProgressDialog(items.Count, 1, explorer.RC.MainLayout.DocumentSpace, explorer.RC.MainLayout.DocumentSpace, 2, 2);

					foreach (ResultItem item in items)
					{
						Document doc = GlobalDefinitions.peerInfo.Peer.Documents.Get(System.Convert.ToInt32(item.Tag));
						pDlg.Inc();
						if(!pDlg.IsActive)
							break;

						pDlg.Current = doc.Name;
						doc.ExpiryDate = dlg.ExpiryDate;
						if (dlg.ExpiryDate > DateTime.Today)
						{
							this.resultData.DeleteItem((uint)item.rDataItem.lParam, 0);
							Component.resultItems.Remove(item.rDataItem.lParam);
							GlobalDefinitions.peerInfo.rdataItems.Remove(item);
							this.ExpiredDocs.Remove(doc.ID);
						}
					}//foreach
				}//if(DialogResult.OK...
			}
			catch (Exception e)
			{
				if(null == pDlg)
				{
					MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					pDlg.MessageBox(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			if(null != pDlg)
				pDlg.End();
		}

		public override void QueryVerb(ResultItem item)
		{
			base.QueryVerb (item);			
			// Delete and Refresh are enabled for any selected row.
			this.consVerb.SetVerbState((uint)MMC_VERB.DELETE, MBState.ENABLED, 1);
			this.consVerb.SetVerbState((uint)MMC_VERB.REFRESH, MBState.ENABLED, 1);
		}

		public override void AddMenuItems (LansaRel.Win32.Shell.IDataObject piDataObject, IContextMenuCallback piCallback,int pInsertionAllowed, bool multiSel)
		{
			CONTEXTMENUITEM menuItem;

			// The reset-expiry item is added only when the console allows insertion at the top of
			// the menu.
			if (0 != (pInsertionAllowed & (int)CCM.INSERTIONALLOWED_TOP))
			{
				menuItem = new CONTEXTMENUITEM(RC.Labels.ResetExpiry, RC.StatusBarText.ResetExpiry, (int)ID.EXPIRY);
				piCallback.AddItem(ref menuItem);
			}
		}

		public override void AddMenuScopeItems(bool selectedShow, IContextMenuCallback piCallback, int pInsertionAllowed)
		{
			// The bulk items appear only when the node is shown and the user has the privilege.
			// This narrowed flag is also what the base class receives.
			selectedShow = (selectedShow && this.hasPrivilege);
			
			if (0 != (pInsertionAllowed & (int)CCM.INSERTIONALLOWED_TOP))
			{
				if(selectedShow)
				{
					CONTEXTMENUITEM menuItem;
					menuItem = new CONTEXTMENUITEM(RC.Labels.ResetExpiryAll, RC.StatusBarText.ResetExpiryAll, (int)ID.ALLEXPIRY);
					// The item is grayed out when there are no rows to act on.
					menuItem.Flags = (Component.resultItems.Count > 0) ? (int)CCM.ENABLED : (int)CCM.GRAYED;
					piCallback.AddItem(ref menuItem);

					menuItem = new CONTEXTMENUITEM(RC.Labels.DeleteAll, RC.StatusBarText.DeleteAll, (int)ID.ALLDELETE);
					menuItem.Flags = (Component.resultItems.Count > 0) ? (int)CCM.ENABLED : (int)CCM.GRAYED;
					piCallback.AddItem(ref menuItem);
				}
			}
			
			base.AddMenuScopeItems(selectedShow, piCallback, pInsertionAllowed);
		}

		/// <summary>
		/// Handles the three menu IDs added above; any other ID is ignored.
		/// </summary>
		public override void Command(int cmd, LansaRel.Win32.Shell.IDataObject ido, bool selected)
		{
			switch ((ID)cmd)
			{
				case ID.EXPIRY:
				{
					this.OnExpiry(ido);
					break;
				}

				case ID.ALLEXPIRY:
				{
					this.OnSetExpiryAll();
					break;
				}

				case ID.ALLDELETE:
				{
					this.OnDeleteAll();
					break;
				}
			}//switch
		}
	}
}
