/*
 * Lists the documents whose Deleted value equals eDelete.Shred in an MMC result pane, and lets the
 * user restore them or delete them for good. AddImage reloads these documents through GetShDocs
 * into ShDocs, keyed by document ID, and registers one icon per extension. Show then turns each
 * entry into a result item whose Tag holds that ID. SetStatus, the menu handlers and DeleteDoc use
 * the Tag to map selected items back to ShDocs and to the peer's documents. DeleteDoc does the
 * work for both restore and permanent delete, and it removes each processed item from the pane,
 * the caches and ShDocs.
 */
namespace LansaRel.Admin
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using LansaRel.Explorer;
	using LansaRel.Win32.MMC;
	using LansaRel.Win32.Shell;
	using LansaRel.Core;
	using MMC			= LansaRel.Win32.MMC;
	using Labels	= LansaRel.Admin.RC.Labels;
	using Messages	= LansaRel.Admin.RC.Messages;
	using StatusBarText	= LansaRel.Admin.RC.StatusBarText;
	using System.IO;
	using File = System.IO.File;
	using Path = LansaRel.Core.Environment.Path;
	using System.Windows.Forms;
	using LansaRel.Win32.Shell;
	using eDelete = LansaRel.Core.eDelete;
	using IDataObject = LansaRel.Win32.Shell.IDataObject;
	using MF = LansaRel.Win32.User.MF;
	using LansaRel.Util;

	internal class Shredder : ResultView
	{
		/// <summary>
		/// Holds one row of the shredded list. Size and Modified stay -1 for folder entries, which
		/// have no file data.
		/// </summary>
		internal class ShreddedDoc
		{
			public int DocID;
			public string Name;
			public long Size;
			public long Modified;
			public ShreddedDoc(int docID, string name, long size, long modified)
			{
				this.DocID = docID;
				this.Name = name;
				this.Size = size;
				this.Modified = modified;
			}
		}
		/// <summary>
		/// Keyed by the int document ID, so a result item's Tag finds its entry. GetShDocs clears
		/// and refills it.
		/// </summary>
		private Hashtable ShDocs = new Hashtable();

		public Shredder(MMC.IConsole2 console) : base(console){}

		#region AddImage()
		public override void AddImage()
		{
			// Reloads ShDocs first, so these icons and the items Show inserts later come from the
			// same query.
			GetShDocs();
			GlobalDefinitions.peerInfo.shImageList.Clear();
			foreach (int key in this.ShDocs.Keys)
			{
				ShreddedDoc d = (ShreddedDoc) ShDocs[key];
				string fileName = d.Name;
				string fileExt;

				// Folder entries carry a label instead of a file name, so they get pseudo
				// extensions. InsertItem and SetStatus look up the same keys in shImageList.
				if (fileName == Labels.VirtualFolder)
				{
					fileExt = ".edmsVf";
				}
				else if (fileName == Labels.RealFolder)
				{
					fileExt = ".edmsRf";
				}
				else
				{
					fileExt = System.IO.Path.GetExtension(fileName);
				}
				GlobalDefinitions.peerInfo.SetDisplayInfo(this.imgListResult, fileExt);
			}
			base.AddImage ();
		}
		#endregion

		#region Show()
		public override void Show()
		{
			headerCtrl2.InsertColumn(0, Labels.Name, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS,200);
			headerCtrl2.InsertColumn(1, Labels.Type, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS,200);
			headerCtrl2.InsertColumn(2, Labels.Size, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS,80);
			headerCtrl2.InsertColumn(3, Labels.Modified, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS,150);
			
			// Clears the shared item map before reinserting, so no entries keyed by old item IDs
			// remain. The loop relies on ShDocs having been filled by AddImage's call to
			// GetShDocs.
			Component.resultItems.Clear();
			foreach (int key in this.ShDocs.Keys)
			{
				ShreddedDoc sDoc = (ShreddedDoc) ShDocs[key];
				InsertItem(sDoc);
			}
			base.Show();
		}
		#endregion

		#region SetStatus
		public override void SetStatus(ResultItem item)
		{
			// With no item, totals the selection, or every document when nothing is selected.
			// Folders store -1 and count as 0. Example: sizes 100, -1 and 200 give 300, and the
			// text becomes the count followed by Labels.Objects, then the formatted size between
			// bars.
			long size = 0;
			string text;
			try
			{
				if (item == null)
				{
					if (GlobalDefinitions.peerInfo.rdataItems.Count > 0)
					{
						foreach (ResultItem rItem in GlobalDefinitions.peerInfo.rdataItems)
						{
							size += (((ShreddedDoc)this.ShDocs[(int)rItem.Tag]).Size == -1 ? 0 : ((ShreddedDoc)this.ShDocs[(int)rItem.Tag]).Size);
						}
						text = GlobalDefinitions.peerInfo.rdataItems.Count + Labels.Objects;
					}
					else
					{
						foreach (int key in this.ShDocs.Keys)
						{
							size += (((ShreddedDoc)this.ShDocs[key]).Size == -1 ? 0 : ((ShreddedDoc)this.ShDocs[key]).Size);
						}
						text = ShDocs.Count + Labels.Objects;
					}
				}
				else
				{
					// For one item, its own size is shown, except a folder's -1, which the size !=
					// -1 check leaves out.
					size = ((ShreddedDoc)this.ShDocs[(int)item.Tag]).Size;
					string fileName = item.Columns[0].ToString();
					string fileExt;

					if (fileName == Labels.VirtualFolder)
					{
						fileExt = ".edmsVf";
					}
					else if (fileName == Labels.RealFolder)
					{
						fileExt = ".edmsRf";
					}
					else
					{
						fileExt = System.IO.Path.GetExtension(fileName);
					}
					// Relies on the extension having been registered in shImageList. A missing key
					// or Tag throws, and the catch blanks the status.
					text = Labels.Type + ": " + ((IconsInfo)GlobalDefinitions.peerInfo.shImageList[fileExt]).FileTypeNmae;
				}
				if (size != -1)
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder(64);
					// The Windows shell routine writes the count into the 64-character buffer in a
					// readable unit such as KB or MB.
					LansaRel.Win32.Shell.API.StrFormatByteSize64(size, sb, 64);
					text += "|" + sb + "|";
				}
			}
			catch
			{
				text = "";
			}
			console.SetStatusText(text);
		}
		#endregion
		
		#region SelectItem
		public override void QueryVerbScop(bool selectedShow)
		{
			base.QueryVerbScop(selectedShow);
			if (!selectedShow)
				return;

			// Fills the status bar with totals only when the node is shown as selected.
			SetStatus(null);
		}
		#endregion SelectItem
		
		#region Private <ShredDocs>
		private void InsertItem(ShreddedDoc sDoc)
		{
			RESULTDATAITEM rsltItem = new RESULTDATAITEM();
			rsltItem.mask= RDI.RDI_STR | RDI.RDI_PARAM;
			// Row text is supplied on demand through the callback rather than stored in the pane.
			rsltItem.str = LansaRel.Win32.Shell.API.LPSTR_TEXTCALLBACK;
			rsltItem.nCol=0;
			rsltItem.lParam = 0;

			resultData.InsertItem(ref rsltItem);
			// The pane assigns itemID only on insert, so a second SetItem stores it in lParam.
			// lParam then keys resultItems and is what DeleteDoc passes to DeleteItem.
			rsltItem.lParam = rsltItem.itemID; 
			resultData.SetItem(ref rsltItem);

			string fileName = sDoc.Name;
			string fileExt = System.IO.Path.GetExtension(fileName);
			if (fileName == Labels.VirtualFolder)
			{
				fileExt = ".edmsVf";
			}
			else if (fileName == Labels.RealFolder)
			{
				fileExt = ".edmsRf";
			}

			// The image index comes from the icon entry AddImage registered for this extension. An
			// unregistered extension yields null here, and reading index then throws.
			ResultItem item = new ResultItem(rsltItem, ((IconsInfo) GlobalDefinitions.peerInfo.shImageList[fileExt]).index);
			item.Columns[0] = new OriginalType(MyTypes.StringType, sDoc.Name);
			item.Columns[1] = new OriginalType(MyTypes.StringType, ((IconsInfo) GlobalDefinitions.peerInfo.shImageList[fileExt]).FileTypeNmae);
			item.Columns[2] = new OriginalType(MyTypes.LongSize, sDoc.Size);
			item.Columns[3] = new OriginalType(MyTypes.LongDate, sDoc.Modified);
			// Tag carries DocID, the link back to ShDocs and to Documents.Get.
			item.Tag = sDoc.DocID;

			Component.resultItems.Add(rsltItem.itemID, item);
		}
		private void GetShDocs()
		{
			// Cleared before the peer check, so with no peer the view ends up empty.
			ShDocs.Clear();
			if (GlobalDefinitions.peerInfo.Peer == null)
			{
				return;
			}
			try
			{
				Cursor currentCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				// Matches every document whose Deleted value equals the numeric eDelete.Shred, and
				// pulls its name, size, last-write time and path.
				string queryText = "Select ?A1, ?A2, ?A3, ?A4 From * Where (?X, <File:Name>, ?A1), (?X, <File:Size>, ?A2), (?X, <File:LastWriteTime>, ?A3), (?X, <EDMS:Path>, ?A4), (?X, <EDMS:Deleted>, ?A5) And ?A5='" + (int) eDelete.Shred + "' Using EDMS for <http://www.lansarel.com/schemas/EDMS#>, File for <http://www.lansarel.com/schemas/File#>";
				LansaRel.Rdf.RDF rdfResult = null;
				
				try
				{
					// A failing search shows the error and returns, leaving ShDocs empty.
					rdfResult = GlobalDefinitions.peerInfo.Peer.Documents.Search(queryText, "");
				}
				catch(Exception exc)
				{
					MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return;
				}

				foreach (DataRow row in rdfResult.DataTable.Rows)
				{
					try
					{
						// Columns are read by position: 0 as the document ID, 1 as name, 2 as
						// size, 3 as last-write time and 4 as path.
						int docID = Convert.ToInt32(row[0]);
						string name = row[1].ToString();
						long size, modified;
						size = modified = -1;
						// A name of three tildes marks a folder. A non-empty path makes it a real
						// folder, an empty one a virtual folder, and size and time stay -1.
						if (name == "~~~")
						{
							if (row[4].ToString().Length != 0)
							{
								name = Labels.RealFolder;
							}
							else
							{
								name = Labels.VirtualFolder;
							}
						}
						else
						{
							size = Convert.ToInt64(row[2]);
							modified = Convert.ToInt64(row[3]);
						}
						ShreddedDoc sDoc = new ShreddedDoc(docID, name, size, modified);
						// A row that fails conversion, or repeats an ID already added
						// (Hashtable.Add throws), is skipped by the empty catch, so the first row
						// for an ID wins.
						ShDocs.Add(sDoc.DocID, sDoc);
					}
					catch
					{
					}
				}
				Cursor.Current = currentCursor;
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}
		#endregion

		#region DeleteDoc()
		/// <summary>
		/// Escapes a value for a double-quoted Windows command-line argument. Backslashes before a
		/// quote are doubled and the quote gets its own backslash, and trailing backslashes are
		/// doubled so the caller's closing quote is not escaped. Example: a\"b becomes a\\\"b, and
		/// C:\dir\ becomes C:\dir\\. Null gives an empty string.
		/// </summary>
		private static string EscapeArgument(string value)
		{
			if (value == null)
				return "";
			value = System.Text.RegularExpressions.Regex.Replace(value, @"(\\*)""", @"$1$1\""");
			return System.Text.RegularExpressions.Regex.Replace(value, @"(\\+)$", @"$1$1");
		}

		/// <summary>
		/// Runs a restore (UnShred) or a permanent delete (Physical) over Items. Only Physical asks
		/// to save first and then to confirm, because OnRestore and OnRestoreAll confirm before
		/// calling. Answering No to the save prompt still leads to the delete confirmation, and No
		/// there returns before anything is touched.
		/// </summary>
		private void DeleteDoc(OperationMode opMode, ArrayList Items, eDelete delete)
		{
			ProgressDialog dlgProgress = null;
			try
			{
				if (delete == eDelete.Physical)
				{
					if (DialogResult.Yes == MessageBox.Show(RC.Messages.SaveBeforeDelete, RC.MainLayout.LansaRel,
						MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					{
						string actionParam = "";
						// Tells the helper which documents to save: one ID inline, several IDs
						// joined by semicolons in a temp file, or, for All, a query selecting
						// every shredded document in a temp file. The last argument is the quoted
						// node display name.
						switch(opMode)
						{
							case OperationMode.Single:
								actionParam = "/DocID " +
									((ResultItem)(Items[0])).Tag +
									" \"" +
									EscapeArgument(showingNode.DisplayName) +
									"\"";
								break;
							case OperationMode.Multi:
								string DocIDsString = "";
								foreach (ResultItem rItem in Items)
								{
									DocIDsString += rItem.Tag + ";";
								}
								DocIDsString = DocIDsString.TrimEnd(';');
								string tempPath = System.IO.Path.GetTempFileName();
								TextWriter tw = File.CreateText(tempPath);
								tw.WriteLine(DocIDsString);
								tw.Close();
								actionParam =
									"/DocIDsFile \"" +
									tempPath +
									"\" \"" +
									EscapeArgument(showingNode.DisplayName) +
									"\"";
								break;
							case OperationMode.All:
								string queryStr = "Select ?A1 From * Where (?X, <EDMS:Deleted>, ?A1) And ?A1='" + (int) eDelete.Shred + "' Using EDMS for <http://www.lansarel.com/schemas/EDMS#>";
								tempPath = System.IO.Path.GetTempFileName();
								tw = File.CreateText(tempPath);
								tw.WriteLine(queryStr);
								tw.Close();
								actionParam =
									"/RDQL \"" +
									tempPath +
									"\" \"" +
									EscapeArgument(showingNode.DisplayName) +
									"\"";
								break;
						}
						// execute "fsdrwiz.exe" in order to save all shredded document 
						System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
						// The first argument is the instance name with any prefix of this
						// machine's name plus a backslash stripped. WaitForExit blocks, so saving
						// finishes before any document is deleted.
						myProcess.StartInfo.Arguments = "\"" + EscapeArgument(GlobalDefinitions.currentInstanceName.Replace(System.Environment.MachineName + '\\', "")) + "\" " + actionParam;
						myProcess.StartInfo.FileName = LansaRel.Core.Environment.Path.Bin + "fsdrwiz.exe";
						myProcess.Start();

						// wait until "fsdrwiz.exe" finished
						myProcess.WaitForExit();
					}

					// then completely delete shredded documents
					string confirmMessage = "";
					switch(opMode)
					{
						case OperationMode.Single:
							confirmMessage = string.Format(Messages.SingleItemDeleteConfirm, ((ResultItem)(Items[0])).Columns[0]);
							break;
						case OperationMode.Multi:
							confirmMessage = string.Format(Messages.MultipleItemDeleteConfirm, Items.Count);
							break;
						case OperationMode.All:
							confirmMessage = Messages.AreYouSureDeleteAll;
							break;
					}
					if (DialogResult.Yes != MessageBox.Show(confirmMessage, RC.MainLayout.LansaRel,
						MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
					{
						return;
					}
				}

				// The total is 1 for Single and the item count otherwise. Inc is called before and
				// after each delete, and IsActive is checked each time, so a cancel takes effect
				// between steps.
				dlgProgress = new ProgressDialog((int) opMode == (int) OperationMode.Single ? 1 : Items.Count, 1, RC.MainLayout.Shredder, delete == eDelete.UnShred ? LansaRel.Explorer.RC.MainLayout.DocumentSpace : "", 8, delete == eDelete.UnShred ? 2 : -2);
				{
					foreach (ResultItem rItem in Items)
					{
						Document doc = GlobalDefinitions.peerInfo.Peer.Documents.Get(Convert.ToInt32(rItem.Tag));
						dlgProgress.Inc();
						if (!dlgProgress.IsActive)
						{
							break;
						}

						dlgProgress.Current = doc.Name;
						try
						{
							doc.Delete(delete);
						}
						catch(DocumentAlreadyOpenException exc)
						{
							// For a document still open, Yes forces the delete and No skips it,
							// leaving its row in place. Cancel ends the dialog, so the IsActive
							// check below stops the loop.
							switch(dlgProgress.MessageBox(exc.Message + "\r\n\r\n" + RC.Messages.AnywayDeleteConfirm, RC.MainLayout.LansaRel, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button3))
							{
								case DialogResult.Yes:
									doc.Delete(delete, true);
									break;
								case DialogResult.No:
									continue;
								case DialogResult.Cancel:
									dlgProgress.End();
									break;
							}
						}
						
						dlgProgress.Inc();
						if (!dlgProgress.IsActive)
						{
							break;
						}

						// Reached only after the delete succeeded. The row is dropped from the
						// pane, the item map, the selection list and ShDocs, so later SetStatus
						// totals match what is left.
						resultData.DeleteItem((uint)rItem.rDataItem.lParam, 0);
						Component.resultItems.Remove(rItem.rDataItem.lParam);
						GlobalDefinitions.peerInfo.rdataItems.Remove(rItem);
						this.ShDocs.Remove(doc.ID);
					}
				}
			}
			catch(Exception exc)
			{
				// Any other error stops the whole loop. Items already processed stay removed.
				if (dlgProgress == null)
				{
					MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					dlgProgress.MessageBox(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			if (dlgProgress != null)
				dlgProgress.End();
			// Recomputes the status from the remaining items.
			SetStatus(null);
		}
		#endregion

		#region Menu command handlers

		public override void Delete(IDataObject ido)
		{
			ArrayList items = new ArrayList();
			// With several items selected, the selection list is used; otherwise the data object's
			// item is used, so a single item means Single mode.
			if (GlobalDefinitions.peerInfo.rdataItems.Count > 1)
			{
				items.AddRange(GlobalDefinitions.peerInfo.rdataItems);
			}
			else
			{
				items.Add(((DataObject)ido).m_ResultData);
			}
			DeleteDoc(items.Count == 1 ? OperationMode.Single : OperationMode.Multi, items, eDelete.Physical);
			base.Delete(ido);
		}
		public void OnDeleteAll()
		{
			ArrayList docs = new ArrayList();
			// All mode passes every item in the pane for the delete loop, while the save helper
			// gets a query rather than these IDs.
			docs.AddRange(Component.resultItems.Values);
			DeleteDoc(OperationMode.All, docs, eDelete.Physical);
		}
		public void OnRestore(IDataObject ido)
		{
			ArrayList items = new ArrayList();
			string confirmMessage;
			if (GlobalDefinitions.peerInfo.rdataItems.Count > 1)
			{
				items.AddRange(GlobalDefinitions.peerInfo.rdataItems);
				confirmMessage = string.Format(Messages.MultipleItemRestoreConfirm, items.Count);
			}
			else
			{
				items.Add(((DataObject)ido).m_ResultData);
				confirmMessage = string.Format(Messages.SingleItemRestoreConfirm, ((DataObject)ido).m_ResultData.Columns[0]);
			}
			if (DialogResult.Yes == MessageBox.Show(confirmMessage, RC.MainLayout.LansaRel,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question))
			{
				DeleteDoc(items.Count == 1 ? OperationMode.Single : OperationMode.Multi, items, eDelete.UnShred);
			}
		}
		public void OnRestoreAll()
		{
			ArrayList docs = new ArrayList();
			docs.AddRange(Component.resultItems.Values);
			if (DialogResult.Yes == MessageBox.Show(Messages.AreYouSureRestoreAll, RC.MainLayout.LansaRel,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question))
			{
				DeleteDoc(OperationMode.All, docs, eDelete.UnShred);
			}
		}
		public override void QueryVerb(ResultItem item)
		{
			base.QueryVerb (item);
			// Delete and Refresh are enabled for every item.
			consVerb.SetVerbState((uint)MMC_VERB.DELETE, (uint)MMC_BUTTON_STATE.ENABLED, 1);
			consVerb.SetVerbState((uint)MMC_VERB.REFRESH, (uint)MMC_BUTTON_STATE.ENABLED, 1);
		}
		#endregion

		#region AddMenuItems()
		public override void AddMenuItems(IDataObject piDataObject, MMC.IContextMenuCallback piCallback, int pInsertionAllowed, bool multiSel)
		{
			if ((pInsertionAllowed & (int) CCM_INSERTIONALLOWED.TOP)
				> 0)
			{
				CONTEXTMENUITEM menuItem = new CONTEXTMENUITEM(Labels.Restore, StatusBarText.RestoreShr, (int) CONTEXT_MENU.CM_RESTORE);
				piCallback.AddItem(ref menuItem);
			}
		}
		#endregion

		#region AddMenuScopeItems
		public override void AddMenuScopeItems(bool selectedShow, MMC.IContextMenuCallback piCallback, int pInsertionAllowed)
		{
			// Without the privilege the bulk commands are not offered, and the base class also
			// receives false.
			selectedShow = selectedShow && hasPrivilege;
			if ((pInsertionAllowed & (int) CCM_INSERTIONALLOWED.TOP)
				> 0)
			{
				if (selectedShow)
				{
					CONTEXTMENUITEM menuItem;

					menuItem = new CONTEXTMENUITEM(Labels.RestoreAll, StatusBarText.RestoreAll, (int) CONTEXT_MENU.CM_RESTOREALL);
					// Grayed when the pane holds no items. The same rule applies to Delete All
					// below.
					menuItem.Flags = (int) (Component.resultItems.Count > 0 ? 0 : MF.MF_GRAYED);
					piCallback.AddItem(ref menuItem);
									
					menuItem = new CONTEXTMENUITEM(Labels.DeleteAll, StatusBarText.DeleteAll, (int) CONTEXT_MENU.CM_DELETEALL);
					menuItem.Flags = (int) (Component.resultItems.Count > 0 ? 0 : MF.MF_GRAYED);
					piCallback.AddItem(ref menuItem);
				}
			}
			base.AddMenuScopeItems (selectedShow, piCallback, pInsertionAllowed);
		}
		#endregion
		#region Command()
		/// <summary>
		/// Commands not listed here are ignored and not passed to the base class.
		/// </summary>
		public override void Command(int cmd, IDataObject ido, bool selected)
		{
			switch (cmd)
			{
				case (int) CONTEXT_MENU.CM_RESTORE:
					OnRestore(ido);
					break;
				case (int) CONTEXT_MENU.CM_RESTOREALL:
					OnRestoreAll();
					break;
				case (int) CONTEXT_MENU.CM_DELETEALL:
					OnDeleteAll();
					break;
			}
		}
		#endregion
	}
}
