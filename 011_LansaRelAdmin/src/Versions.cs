/*
 * Lists documents that have removed versions, with name, type, size and modified time, and lets
 * the user restore or permanently delete those versions. AddImage loads the document table through
 * GetDelVerDocs and registers a shell icon per extension. Show builds rows from that table and
 * those icons, so AddImage must run first. The restore and delete commands all go through
 * DoVersionsOperation, which may first launch an external wizard, then asks for confirmation,
 * processes each document's removed versions under a progress dialog, and drops the processed
 * rows. SetStatus writes an object count and a total size to the status bar.
 */
namespace LansaRel.Admin
{
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using System.Diagnostics;
	using System.IO;
	using File = System.IO.File;
	using System.Text;
	using System.Data;


	using LansaRel.Win32;
	using LansaRel.Win32.MMC;
	using LansaRel.Win32.Shell;
	using LansaRel.Core;
	using LansaRel.Util;
	using LansaRel.Rdf;
	using LansaRel.Admin.User_Interface;
	using LansaRel.Explorer;
	using LansaRel.Events;
	using IDataObject = LansaRel.Win32.Shell.IDataObject;

	internal class Versions : ResultView
	{
		#region variables and properties
		/// <summary>
		/// Maps document ID (int) to DelVerDoc. It is refilled by GetDelVerDocs, and entries are
		/// removed as documents are processed.
		/// </summary>
		Hashtable DelVerDocs = new Hashtable();		

		internal class DelVerDoc
		{
			public int DocID;
			public string Name;
			public long Size;
			public long Modified;

			/// <summary>
			/// A size of -1 is treated as unknown; the status totals count it as 0.
			/// </summary>
			public DelVerDoc(int docID, string name, long size, long modified)
			{
				this.DocID = docID;
				this.Name = name;
				this.Size = size;
				this.Modified = modified;
			}
		}
		#endregion

		#region constructors
		public Versions(IConsole2 console):base(console)
		{
		}
		#endregion

		#region Overrides
		public override void AddImage()
		{
			// Reloads the document list, then registers one icon and file-type entry per
			// extension. InsertItem and SetStatus later look these up by extension.
			GetDelVerDocs();
			GlobalDefinitions.peerInfo.shImageList.Clear();
			foreach(int docId in DelVerDocs.Keys)
			{
				DelVerDoc item = (DelVerDoc)DelVerDocs[docId];

				string name = item.Name;
				string extension = Path.GetExtension(name);

				GlobalDefinitions.peerInfo.SetDisplayInfo(imgListResult, extension);	
			}

			base.AddImage();
		}
		
		public override void Show()
		{
			headerCtrl2.InsertColumn(0, RC.Labels.Name, 0, 200);		 
			headerCtrl2.InsertColumn(1, RC.Labels.Type, 0, 200);		 
			headerCtrl2.InsertColumn(2, RC.Labels.Size, 0, 80);		
			headerCtrl2.InsertColumn(3, RC.Labels.Modified, 0, 150);		

			Component.resultItems.Clear();

			foreach(int docID in DelVerDocs.Keys)
			{
				DelVerDoc item = (DelVerDoc)DelVerDocs[docID];

				InsertItem(item);
			}
			base.Show();
		}

		
		public override void SetStatus(ResultItem item)
		{
			// Status has three cases. For a single row it shows the file type name and that
			// document's size. For a selection it shows the count and summed size. Otherwise it
			// shows the count and summed size of every listed document. Any exception leaves the
			// status empty.
			long size = 0;
			string s;

			try
			{
				if(item != null)
				{
					size = ((DelVerDoc)DelVerDocs[(int)item.Tag]).Size;

					string name = item.Columns[0].ToString();
					string extension = Path.GetExtension(name);
				
					s = RC.Labels.Type + ": " + ((IconsInfo)GlobalDefinitions.peerInfo.shImageList[extension]).FileTypeNmae;
				}
				else if(GlobalDefinitions.peerInfo.rdataItems.Count > 0)
				{
					foreach(ResultItem itemTemp in GlobalDefinitions.peerInfo.rdataItems)
					{
						size += ((DelVerDoc)DelVerDocs[(int)itemTemp.Tag]).Size == -1 ? 0 : ((DelVerDoc)DelVerDocs[(int)itemTemp.Tag]).Size;
					}
					s = int.Parse(GlobalDefinitions.peerInfo.rdataItems.Count.ToString()) + RC.Labels.Objects;
				}
				else 
				{
					foreach(int docID in DelVerDocs.Keys)
					{
						size += ((DelVerDoc)DelVerDocs[docID]).Size == -1 ? 0 : ((DelVerDoc)DelVerDocs[docID]).Size;
					}

					s = DelVerDocs.Count.ToString() + RC.Labels.Objects;
				}

				// StrFormatByteSize64 renders the byte count in readable form, for example 1536
				// becomes "1.50 KB". It is appended between '|' separators. A single document of
				// unknown size (-1) gets no size part.
				if(size != -1)
				{
					StringBuilder buf = new StringBuilder(64);       
					LansaRel.Win32.Shell.API.StrFormatByteSize64(size, buf ,64);
					s = s + "|" + buf.ToString() + "|";
				}
			}
			catch
			{
				s = "";
			}
			base.console.SetStatusText(s);
		}

		public override void QueryVerbScop(bool selectedShow)
		{
			base.QueryVerbScop(selectedShow);
			if(!selectedShow)
				return;
			
			// When the scope node itself is selected, the status shows the totals for all listed
			// documents.
			SetStatus(null);
		}

		#endregion


		#region Functions
		
		private void InsertItem(DelVerDoc dvDoc)
		{
			RESULTDATAITEM resultDataItem = new RESULTDATAITEM();

			resultDataItem.mask = (int)(RDI.STR | RDI.PARAM);
			resultDataItem.str = (IntPtr)MMCC.STR_CALLBACK;
			resultDataItem.nCol = 0;
			
			// The row is inserted with lParam 0, then its itemID is stored as lParam so deletes
			// and the row map can find it. Tag holds the document ID (an int), which SetStatus,
			// Property and DoVersionsOperation read back.
			resultDataItem.lParam = 0;
			resultData.InsertItem(ref resultDataItem);
			resultDataItem.lParam = resultDataItem.itemID;
			resultData.SetItem(ref resultDataItem);

			string name = dvDoc.Name;
			string extension = Path.GetExtension(name);

			// Assumes AddImage registered this extension in shImageList; the entry supplies both
			// the image index and the type name.
			ResultItem item = new ResultItem(resultDataItem, ((IconsInfo)GlobalDefinitions.peerInfo.shImageList[extension]).index);

			item.Columns[0] = new OriginalType(MyTypes.StringType, dvDoc.Name);
			item.Columns[1] = new OriginalType(MyTypes.StringType, ((IconsInfo)GlobalDefinitions.peerInfo.shImageList[extension]).FileTypeNmae);
			item.Columns[2] = new OriginalType(MyTypes.LongSize, dvDoc.Size);
			item.Columns[3] = new OriginalType(MyTypes.LongDate, dvDoc.Modified);

			item.Tag = dvDoc.DocID;

			Component.resultItems.Add(resultDataItem.itemID , item);
		}


		private void GetDelVerDocs()
		{

			// Cleared first, so when there is no peer, or the search fails, the view ends up
			// empty.
			DelVerDocs.Clear();
			if(GlobalDefinitions.peerInfo.Peer == null)
				return;
		
			try
			{
				Cursor current = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor; 

				Enumerator cldDocuments = GlobalDefinitions.peerInfo.Peer.Documents.EnumHasRemovedVersion();

				if(cldDocuments != null)
				{
					string enumText = "";

					cldDocuments.Reset();        
					while(cldDocuments.MoveNext())
					{
						// IDs are joined with a leading ", " that is then removed. For IDs 5 and 9
						// this gives ", 5, 9" and then "5, 9", which serves as the query's From
						// list.
						enumText += ", " + cldDocuments.Current.ToString(); 
					}		
					enumText = enumText.Remove(0, 2);

					string criteria = "Select ?A1, ?A2, ?A3 From " + enumText + 
						" Where (?X, <File:Name>, ?A1), (?X, <File:Size>, ?A2), (?X, <File:LastWriteTime>, ?A3)" +
						"Using " + 
						"EDMS for <http://www.lansarel.com/schemas/EDMS#>, " +
						"File for <http://www.lansarel.com/schemas/File#>" ;

					RDF searchResultDoc = null;
					try
					{
						searchResultDoc = GlobalDefinitions.peerInfo.Peer.Documents.Search(criteria, "");
					}
					catch(Exception e)
					{
						MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					// Each row is read as ID, name, size and modified time in columns 0 to 3. A
					// row that fails conversion, or repeats an ID already in the table, is skipped
					// silently.
					foreach(DataRow item in searchResultDoc.DataTable.Rows)
					{
						try
						{
							DelVerDoc dvDoc = new DelVerDoc(Convert.ToInt32(item[0]), item[1].ToString(), Convert.ToInt64(item[2]), Convert.ToInt64(item[3]));	
							DelVerDocs.Add(dvDoc.DocID , dvDoc);
						}
						catch{}
					}
				}
				Cursor.Current = current; 

			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Backslash-escapes double quotes so the value can sit inside a quoted command-line
		/// argument, for example a"b becomes a\"b. Null passes through.
		/// </summary>
		private static string EscapeArgument(string value)
		{
			return value == null ? value : value.Replace("\"", "\\\"");
		}
		
		private void DoVersionsOperation(OperationMode opMode, ArrayList Items, eAction action)
		{
			ProgressDialog statusForm = null;
			try
			{
				// Only for delete, the user may first run fsdrwiz.exe. Single mode passes the ID
				// directly. Multi and All write semicolon-separated IDs to a temp file. All takes
				// the IDs from the server rather than from Items.
				if((action == eAction.DeleteVersion) && (DialogResult.Yes == MessageBox.Show(RC.Messages.SaveBeforeDelete, RC.MainLayout.LansaRel,MessageBoxButtons.YesNo, MessageBoxIcon.Question)))
				{
					string argument = "";

					switch(opMode)
					{
						case OperationMode.Single:
							argument = "/DocID " + ((ResultItem)Items[0]).Tag + " \"" + EscapeArgument(showingNode.DisplayName) + "\"";
							break;
						case OperationMode.Multi: 
						case OperationMode.All: 
							string TempIDs = "";
							if(opMode == OperationMode.Multi)
							{
								foreach(ResultItem item in Items)
								{
									TempIDs = TempIDs + item.Tag + ";";
								}
							}
							else
							{
								Enumerator cldDocuments = GlobalDefinitions.peerInfo.Peer.Documents.EnumHasRemovedVersion();
								
								cldDocuments.Reset();        
								while(cldDocuments.MoveNext())
								{
									TempIDs = TempIDs + cldDocuments.Current.ToString() + ";"; 
								}
							}		
							TempIDs = TempIDs.TrimEnd(';');

							string tempFileName = Path.GetTempFileName();
							TextWriter tw = File.CreateText(tempFileName);
							tw.WriteLine(TempIDs);
							tw.Close();

							argument = "/DocIDsFile \"" + tempFileName + "\" \"" + EscapeArgument(showingNode.DisplayName) + "\"";
							break;
					}

					argument = argument + " \"" + eVersions.Removed.ToString() + "\"";
					Process shredderProcess = new Process();
					// The instance name loses its "MACHINE\" prefix, so "HOST\Inst" becomes
					// "Inst". WaitForExit blocks until the wizard closes, so the confirmation
					// below only appears afterwards.
					shredderProcess.StartInfo.Arguments = "\"" + EscapeArgument(GlobalDefinitions.currentInstanceName.Replace(System.Environment.MachineName + "\\", "")) + "\" " + argument;
					shredderProcess.StartInfo.FileName = Core.Environment.Path.Bin + "fsdrwiz.exe" ;
					shredderProcess.Start();
					shredderProcess.WaitForExit();
				}

				string message = "";

				switch(opMode)
				{
					case OperationMode.Single:
						message = action == eAction.DeleteVersion ? RC.Messages.SingleItemVersionDeleteConfirm : RC.Messages.SingleItemVersionRestoreConfirm;                        
						message = string.Format(message, ((ResultItem)Items[0]).Columns[0]);
						break;
					case OperationMode.Multi:
						message = action == eAction.DeleteVersion ? RC.Messages.MultipleItemVersionDeleteConfirm : RC.Messages.MultipleItemVersionRestoreConfirm;                        
						message = string.Format(message, Items.Count);
						break;
					case OperationMode.All:
						message = action == eAction.DeleteVersion ? RC.Messages.AreYouSureDeleteVersionAll : RC.Messages.AreYouSureRestoreVersionAll;
						break;
				}
				// Declining returns before any progress dialog or version change.
				if(DialogResult.Yes != MessageBox.Show(message, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, action == eAction.DeleteVersion ? MessageBoxIcon.Warning : MessageBoxIcon.Question))
					return;
				

				statusForm = new ProgressDialog(Items.Count, 1, RC.MainLayout.Versions, action == eAction.DeleteVersion ? "" : LansaRel.Explorer.RC.MainLayout.DocumentSpace, 2, action == eAction.DeleteVersion ? -2 : +2);

				// Each item calls Inc twice, once before and once after its versions. Cancelling
				// the dialog stops the loop and leaves the remaining rows in place. Every removed
				// version of the document is either collapsed (delete) or restored.
				foreach(ResultItem item in Items)
				{
					Core.Document doc = GlobalDefinitions.peerInfo.Peer.Documents.Get(Convert.ToInt32(item.Tag));

					statusForm.Inc();
					if(!statusForm.IsActive)
						break;
					statusForm.Current = doc.Name;

					ArrayList versions = doc.EnumVersions(eVersions.Removed).GetArrayList();

					foreach(Core.Version version in versions)
					{
						if(action == eAction.DeleteVersion)
							doc.Collaps(version.DocumentVersion, true);															
						else
							doc.Restore(version.DocumentVersion);
					}


					statusForm.Inc();
					// Removes the processed document from the console, the row map, the selection
					// list and DelVerDocs, so status totals no longer include it.
					resultData.DeleteItem((uint)item.rDataItem.lParam, 0);
					Component.resultItems.Remove(item.rDataItem.lParam);
					GlobalDefinitions.peerInfo.rdataItems.Remove(item);
					DelVerDocs.Remove(doc.ID);
				}
	
			}
			catch(Exception e)
			{
				// The first exception ends the loop. It is reported through the progress dialog if
				// one is open, otherwise through a plain message box. The dialog is then closed
				// and the status refreshed.
				if(statusForm == null)
					MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				else
					statusForm.MessageBox(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			if(statusForm != null)
				statusForm.End();

			SetStatus(null);
		}

		public override void Property(IDataObject ido)
		{
			ResultItem item = ((DataObject)ido).m_ResultData;

			VersionsProp dlg = new VersionsProp((int)item.Tag);
		
			// A Yes result from the dialog means the document no longer belongs in the list, so
			// its row and table entry are dropped.
			if(dlg.ShowDialog() == DialogResult.Yes)
			{
				resultData.DeleteItem((uint)item.rDataItem.lParam, 0);
				Component.resultItems.Remove(item.rDataItem.lParam);
				GlobalDefinitions.peerInfo.rdataItems.Remove(item);
				DelVerDocs.Remove((int)item.Tag);
			}
			base.Property(ido);
		}

		public override void Delete(IDataObject ido)
		{
			ArrayList Items = new ArrayList();

			if(GlobalDefinitions.peerInfo.rdataItems.Count > 1)
			{
				Items.AddRange(GlobalDefinitions.peerInfo.rdataItems);
			}
			else
			{
				Items.Add(((DataObject)ido).m_ResultData); 
			}
			// Multi when more than one row is selected, else Single. base.Delete runs whatever the
			// outcome.
			this.DoVersionsOperation(Items.Count > 1 ? OperationMode.Multi : OperationMode.Single, Items, eAction.DeleteVersion);

			base.Delete(ido);
		}

		public void OnDeleteAll()
		{
			ArrayList Items = new ArrayList();
			// "All" acts on every row currently shown.
			Items.AddRange(Component.resultItems.Values);

			this.DoVersionsOperation(OperationMode.All, Items, eAction.DeleteVersion);
		}

		public void OnRestore(IDataObject ido)
		{
			ArrayList Items = new ArrayList();
			String message;

			if(GlobalDefinitions.peerInfo.rdataItems.Count > 1)
			{
				Items.AddRange(GlobalDefinitions.peerInfo.rdataItems);
				message = string.Format(RC.Messages.MultipleItemRestoreConfirm, Items.Count);
			}
			else
			{
				Items.Add(((DataObject)ido).m_ResultData);
				message = string.Format(RC.Messages.SingleItemRestoreConfirm, ((DataObject)ido).m_ResultData.Columns[0]);
			}

			this.DoVersionsOperation(Items.Count > 1 ? OperationMode.Multi : OperationMode.Single, Items, eAction.Restore);
		}

		public void OnRestoreAll()
		{
			ArrayList Items = new ArrayList();
			Items.AddRange(Component.resultItems.Values);

			this.DoVersionsOperation(OperationMode.All, Items, eAction.Restore);
		}
		#endregion

		#region Overrides
		public override void QueryVerb(ResultItem item)
		{
			base.QueryVerb(item);

			this.consVerb.SetVerbState(MMCConsoleVerb.MMC_VERB_PROPERTIES, (int)MMC_BUTTON_STATE.ENABLED, (int)MMC_BUTTON_STATE.ENABLED);
			this.consVerb.SetVerbState(MMCConsoleVerb.MMC_VERB_RENAME, (int)MMC_BUTTON_STATE.ENABLED, (int)MMC_BUTTON_STATE.ENABLED);
		}

		public override void AddMenuItems(IDataObject piDataObject, IContextMenuCallback piCallback, int pInsertionAllowed, bool multiSel)
		{
			if ((pInsertionAllowed & (int)CCM_INSERTIONALLOWED.TOP) > 0)
			{
				CONTEXTMENUITEM   menuItem = new CONTEXTMENUITEM(RC.Labels.Restore, RC.StatusBarText.RestoreShr, (int)CommandID.Restore);			
				piCallback.AddItem(ref menuItem);			
			}

			base.AddMenuItems(piDataObject, piCallback, pInsertionAllowed, multiSel);
		}

		public override void AddMenuScopeItems(bool selectedShow, IContextMenuCallback piCallback, int pInsertionAllowed)
		{
			selectedShow = selectedShow && this.hasPrivilege;

			if ((pInsertionAllowed & (int)CCM_INSERTIONALLOWED.TOP) > 0)
			{
				if(selectedShow)
				{
					CONTEXTMENUITEM   menuItem = new CONTEXTMENUITEM(RC.Labels.RestoreAll, RC.StatusBarText.RestoreAll, (int)CommandID.RestoreAll);			
					// Both items are greyed when no rows are listed.
					menuItem.Flags = Component.resultItems.Count > 0 ? (int)Win32.User.MF.ENABLED : (int)Win32.User.MF.GRAYED;
					piCallback.AddItem(ref menuItem);			

					menuItem = new CONTEXTMENUITEM(RC.Labels.DeleteAll, RC.StatusBarText.DeleteAll, (int)CommandID.DeleteAll);		
					menuItem.Flags = Component.resultItems.Count > 0 ? (int)Win32.User.MF.ENABLED : (int)Win32.User.MF.GRAYED;
					piCallback.AddItem(ref menuItem);			

				}
			}
			base.AddMenuScopeItems(selectedShow, piCallback, pInsertionAllowed);
		}

		public override void Command(int cmd, IDataObject ido, bool selected)
		{
			switch(cmd)
			{
				case (int)CommandID.Restore:
					OnRestore(ido);
					break;
				case (int)CommandID.RestoreAll:
					OnRestoreAll();
					break;
				case (int)CommandID.DeleteAll:
					OnDeleteAll();
					break;
			}
			base.Command(cmd, ido, selected);
		}

		public override void Refresh()
		{
			base.Refresh();
		}
		#endregion
	}
}
