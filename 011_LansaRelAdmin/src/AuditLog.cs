/*
 * Lists audit records in an MMC result pane and lets the user filter, import, clear and configure
 * them. AddImage loads the current peer's records for the chosen date range into AuditDocs, Show
 * creates seven header columns, and FillList turns each record into a row stored under its MMC
 * item ID in Component.resultItems. The date range, the DurationCheckedAudit switch, the
 * per-extension icon list and the GrayClearAudit flag are shared through
 * GlobalDefinitions.peerInfo. GrayClearAudit is false for rows read from the peer and true for
 * rows read from a file or after a clear, and it switches the Delete verb and the Clear item.
 * FillAuditDocs must run before FillList, because FillList looks up the icons that FillAuditDocs
 * registers.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LansaRel;
using LansaRel.Core;
using LansaRel.Win32;
using LansaRel.Win32.MMC;
using LansaRel.Win32.Shell;
using IDataObject = LansaRel.Win32.Shell.IDataObject;
using LansaRel.Controls;
using LansaRel.Util;




namespace LansaRel.Admin
{
	public class AuditLog : ResultView
	{
		/// <summary>
		/// Holds the records from the last successful FillAuditDocs. FillList reads them, and they
		/// are replaced only when a peer is set.
		/// </summary>
		private ArrayList AuditDocs = new ArrayList();
		/// <summary>
		/// Set to seven by Show. OnOpen uses it as the required header width and SaveLog as the
		/// number of columns to write; both read zero if Show has not run.
		/// </summary>
		private int ColumnCount;

		public AuditLog(IConsole2 console) : base(console)
		{
		}

		public override void AddImage()
		{
			
			Cursor.Current = Cursors.WaitCursor;

			FillAuditDocs();

			Cursor.Current = Cursors.Default;

			base.AddImage();
		}

		public override void Show()
		{
			// Reset so that a repeated Show numbers its columns from zero. Positions 0 to 6 here
			// match the Columns indexes in FillList and MakeIndxOfHeaders.
			ColumnCount = 0;

			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Name, 0, 150);			
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Version, 0, 50);			
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.User, 0, 80);			
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Category, 0, 90);			
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Date, 0, 70);
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Time, 0, 80);
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Successful, 0, 70);
			
			FillList();

			base.Show();
		}

		private void FillList()
		{
			// The component map and MMC's list are emptied together, so no stale item ID stays
			// behind as a key.
			Component.resultItems.Clear();
			resultData.DeleteAllRsltItems();

			foreach (Audit audit in AuditDocs)
			{
				// Text is supplied by callback, so MMC asks for each cell later instead of copying
				// strings now.
				RESULTDATAITEM rdi = new RESULTDATAITEM();
				rdi.mask = (uint)(RESULTDATAITEM_FLAGS.RDI_PARAM | RESULTDATAITEM_FLAGS.RDI_STR);
				rdi.str = (IntPtr)RESULTDATAITEM_FLAGS.LPSTR_TEXTCALLBACK;
				rdi.nCol = 0;
				rdi.lParam = 0;
				resultData.InsertItem(ref rdi);

				// InsertItem assigns itemID, and a second SetItem stores it as lParam. Delete then
				// uses lParam both as the MMC item ID and as the resultItems key.
				rdi.lParam = (int)rdi.itemID;
				resultData.SetItem(ref rdi);

				String strExtension = Path.GetExtension(audit.DocName);
				// The icon comes from shImageList by file extension. The entry was registered by
				// FillAuditDocs, and all documents with the same extension share it.
				ResultItem resultItem = new ResultItem(rdi, ((IconsInfo)GlobalDefinitions.peerInfo.shImageList[strExtension]).index);
				
				resultItem.Columns[0] = new OriginalType(MyTypes.StringType, audit.DocName);// name
				// A record whose DocID is 0 shows NotAvailable in place of its version.
				resultItem.Columns[1] = new OriginalType(MyTypes.Version, audit.DocID == 0 ? RC.Labels.NotAvailable : audit.DocVersion);	// version
				resultItem.Columns[2] = new OriginalType(MyTypes.StringType, audit.ActorName);	// user
				resultItem.Columns[3] = new OriginalType(MyTypes.StringType, eEnums.Get(audit.Adit));// category
				// The same LogTime is stored twice as a file time. Only the column type differs,
				// so one column shows the date and the next the time.
				resultItem.Columns[4] = new OriginalType(MyTypes.LongDateForDate, audit.LogTime.ToFileTime());	// date
				resultItem.Columns[5] = new OriginalType(MyTypes.LongDateForTime, audit.LogTime.ToFileTime());	// time
				resultItem.Columns[6] = new OriginalType(MyTypes.StringType, audit.IsSuccess ? RC.Labels.Yes : RC.Labels.No);	// successful
				// Tag keeps the Audit so that Delete can pass its fields back to Audits.Clear.
				resultItem.Tag = audit;
				
				Component.resultItems.Add(rdi.itemID, resultItem);

			}
			// The rows now come from the peer, so Delete and Clear are enabled again.
			GlobalDefinitions.peerInfo.GrayClearAudit = false;
		}


		private void FillAuditDocs()
		{
			DateTime startTime, endTime, exchTime;

			if (GlobalDefinitions.peerInfo.DurationCheckedAudit)
			{
				// If From is on or after To, the two are swapped and written back into peerInfo,
				// so later loads and OnClear see the ordered range. For example, a From later than
				// To becomes the end of the range.
				if (DateTime.Compare(GlobalDefinitions.peerInfo.FromTimeAudit, GlobalDefinitions.peerInfo.ToTimeAudit) >= 0)
				{
					exchTime = GlobalDefinitions.peerInfo.ToTimeAudit;
					GlobalDefinitions.peerInfo.ToTimeAudit = GlobalDefinitions.peerInfo.FromTimeAudit;
					GlobalDefinitions.peerInfo.FromTimeAudit = exchTime;
				}
				startTime	= GlobalDefinitions.peerInfo.FromTimeAudit;	
				endTime		= GlobalDefinitions.peerInfo.ToTimeAudit;
			}
			else
			{
				startTime	= DateTime.MinValue;
				endTime		= DateTime.MaxValue;
			}

			// Extends the range to whole days, from midnight on the first day to 23:59:59 on the
			// last. Without a range, MaxValue is cut back to 23:59:59 of its own day.
			startTime	= new DateTime(startTime.Year, startTime.Month, startTime.Day, 0, 0, 0);
			endTime		= new DateTime(endTime.Year, endTime.Month, endTime.Day, 23, 59, 59);


			// With no peer, AuditDocs and the icon list keep their previous contents.
			if (GlobalDefinitions.peerInfo.Peer == null)
				return;

			LansaRel.Core.Peer peer = (LansaRel.Core.Peer)GlobalDefinitions.peerInfo.Peer;
			Enumerator myEnum = peer.Audits.Enum(null, startTime, endTime);
			
			AuditDocs.Clear();
			// The icon list is rebuilt from scratch, so it holds only the extensions in this
			// result set.
			GlobalDefinitions.peerInfo.shImageList.Clear();
			if (myEnum != null)
				while (myEnum.MoveNext())
				{
					Audit audit = (Audit)myEnum.Current;
					
					AuditDocs.Add(audit);

					GlobalDefinitions.peerInfo.SetDisplayInfo(imgListResult, Path.GetExtension(audit.DocName));
				}
		}

		public override void Property(IDataObject ido)
		{
			// While the modal properties dialog steps through the rows, the focused row is kept
			// in view; the style is removed again afterwards.
			resultData.ModifyViewStyle( Constants.MMC_RESULT_VIEW_STYLE.MMC_ENSUREFOCUSVISIBLE, 0);
			// The data object carries the selected row, which the dialog receives together with
			// the console.
			ResultItem ri = ((DataObject)ido).m_ResultData;

			AuditProp prop = new AuditProp(ri, console);
			prop.ShowDialog();

			resultData.ModifyViewStyle( 0, Constants.MMC_RESULT_VIEW_STYLE.MMC_ENSUREFOCUSVISIBLE);

			base.Property(ido);
		}

		public override void Delete(IDataObject ido)
		{
			ArrayList al = new ArrayList();
			string str;

			// More than one selected row deletes the whole selection, otherwise only the row from
			// the data object. The list is copied because the loop below removes entries from
			// rdataItems.
			if (GlobalDefinitions.peerInfo.rdataItems.Count > 1)
			{
				al.AddRange(GlobalDefinitions.peerInfo.rdataItems);
				str = String.Format(RC.Messages.MultipleItemDeleteConfirm, al.Count);
			}
			else
			{
				al.Add(((DataObject)ido).m_ResultData);

				// For a single row, the confirmation shows the Name column.
				str = String.Format(RC.Messages.SingleItemDeleteConfirm, ((ResultItem)al[0]).Columns[0]);
			}

			if (DialogResult.Yes != MessageBox.Show(str, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
				return;

			foreach (ResultItem ri in al)
			{
				Audit audit = (Audit)ri.Tag;
				// Removes the matching entry on the peer using the fields of the record kept in
				// Tag.
				GlobalDefinitions.peerInfo.Peer.Audits.Clear(audit.DocID, null, audit.ActorID, audit.Adit, audit.LogTime, audit.IsSuccess);
				// Each row is removed from MMC, from the component map and from the selection, all
				// keyed by lParam.
				resultData.DeleteItem((uint)ri.rDataItem.lParam, 0);
				Component.resultItems.Remove(ri.rDataItem.lParam);
				GlobalDefinitions.peerInfo.rdataItems.Remove(ri);
			}

			base.Delete(ido);
		}

		public override void QueryVerb(ResultItem item)
		{
			base.QueryVerb(item);

			// Delete is offered only for rows loaded from the peer. Print is enabled in every
			// case.
			if ( !GlobalDefinitions.peerInfo.GrayClearAudit )
				consVerb.SetVerbState(MMC_CONSOLE_VERB.DELETE, 
										HIDE_FLAG.HIDE_FLAG_ENABLED, 
										1);

			consVerb.SetVerbState(MMC_CONSOLE_VERB.PRINT, 
									HIDE_FLAG.HIDE_FLAG_ENABLED, 
									1);
		}

		public override void Command(int cmd, IDataObject ido, bool selected)
		{
			switch(cmd)
			{
				case ((int)cmds.AuditLogFilteration):OnFilter();break;
				case ((int)cmds.AuditLogOpen):OnOpen();break;
				case ((int)cmds.AuditLogClear):OnClear();break;
				case ((int)cmds.AuditLogPolicy):OnPolicy();break;
			}
			
			// The base handler also runs for every command, including codes that no case handles.
			base.Command (cmd, ido, selected);
		}

		public override void AddMenuScopeItems(bool selectedShow, IContextMenuCallback piCallback, int pInsertionAllowed)
		{
			// Without the privilege, no task items are added, and the base also receives false.
			selectedShow &= hasPrivilege;

			if ((pInsertionAllowed & (int)CONTEXTMENU_INSERTION_ALLOWED.TASK) > 0)
			{
				if (selectedShow)
				{

					CONTEXTMENUITEM menuItem = new CONTEXTMENUITEM(RC.Labels.Filter, 
																	RC.StatusBarText.FilterAudit, 
																	(int)cmds.AuditLogFilteration);

					menuItem.Flags = CONTEXT_MENU_FLAG.CCM_FLAG_ENABLED;
					piCallback.AddItem(ref menuItem);

					menuItem = new CONTEXTMENUITEM(RC.Labels.Open, 
						RC.StatusBarText.OpenAudit, 
						(int)cmds.AuditLogOpen);

					piCallback.AddItem(ref menuItem);

					menuItem = new CONTEXTMENUITEM(RC.Labels.Clear, 
													RC.StatusBarText.ClearAudit, 
													(int)cmds.AuditLogClear);

					// Clear is greyed for imported or just-cleared lists, and whenever the list is
					// empty.
					menuItem.Flags = GlobalDefinitions.peerInfo.GrayClearAudit || Component.resultItems.Count == 0 ? 
																CONTEXT_MENU_FLAG.CCM_FLAG_GRAYED : 
																CONTEXT_MENU_FLAG.CCM_FLAG_ENABLED ;

					piCallback.AddItem(ref menuItem);

					menuItem = new CONTEXTMENUITEM("", "", 0);
					menuItem.SpecialFlags = 0x1;
					piCallback.AddItem(ref menuItem);

					menuItem = new CONTEXTMENUITEM(RC.Labels.Policy, 
													RC.StatusBarText.PolicyAudit, 
													(int)cmds.AuditLogPolicy);
					
					piCallback.AddItem(ref menuItem);
					
				}
			}

			base.AddMenuScopeItems (selectedShow, piCallback, pInsertionAllowed);
		}

		private void OnFilter()
		{
			Filteration filter = new Filteration(NodeFlag.AuditLog);
			// Only OK reloads. The records are fetched again before the rows are rebuilt, in the
			// order the overview requires.
			if (DialogResult.OK == filter.ShowDialog())
			{
				FillAuditDocs();
				FillList();
			}
		}

		private void OnOpen()
		{
			OpenFileDialog oFileDlg = new OpenFileDialog();
			oFileDlg.Multiselect = false;
			oFileDlg.Filter = "Text (Tab delimited) (*.txt)|*.txt" +
				"|CSV (Comma delimited) (*.csv)|*.csv";
		
			if (oFileDlg.ShowDialog() == DialogResult.OK)
			{
				string FilePath = oFileDlg.FileName;

				StreamReader sr = new StreamReader(FilePath);
				try
				{
					String line =  string.Empty;
					string[] lineColumns = new string[0];
					
					line = sr.ReadLine();
					
					// An empty file returns with the list unchanged, and finally still closes the
					// reader.
					if (line == null)// should be headers
						return;

					// The tab split is tried first. A comma-delimited header gives a single field
					// on tabs, so the comma split is tried next; both must give exactly
					// ColumnCount fields.
					lineColumns = line.Split('\t');
					if (lineColumns.Length != ColumnCount)
					{

						lineColumns = line.Split(',');
						if (lineColumns.Length != ColumnCount)
						{
							throw new Exception(RC.Messages.InvalidInputLogFile);
						}
					}

					// Maps each field position in the file to a column index, so the file's
					// columns may come in any order.
					Hashtable headerIndx = new Hashtable();

					if (!MakeIndxOfHeaders(lineColumns, headerIndx))
					throw new Exception(RC.Messages.InvalidInputLogFile);

					// OK, now fill the List
					Component.resultItems.Clear();
					resultData.DeleteAllRsltItems();
					// The list now holds file rows, so Delete and Clear are turned off and the
					// date range is dropped.
					GlobalDefinitions.peerInfo.GrayClearAudit = true;
					GlobalDefinitions.peerInfo.DurationCheckedAudit = false;

					while((line = sr.ReadLine()) != null)
					{
						lineColumns = line.Split('\t');
						// Each data line picks its own delimiter and must give seven fields. A tab
						// line whose fields contain commas still passes, because the tab split is
						// tried first.
						if (lineColumns.Length != 7)
						{
							lineColumns = line.Split(',');
							if (lineColumns.Length != 7)
							{
								throw new Exception(RC.Messages.InvalidInputLogFile);
							}
						}

						
						RESULTDATAITEM rdi = new RESULTDATAITEM();
						rdi.mask = (uint)(RESULTDATAITEM_FLAGS.RDI_PARAM | RESULTDATAITEM_FLAGS.RDI_STR);
						rdi.str = (IntPtr)RESULTDATAITEM_FLAGS.LPSTR_TEXTCALLBACK;
						rdi.nCol = 0;
						rdi.lParam = 0;
						resultData.InsertItem(ref rdi);
						rdi.lParam = (int)rdi.itemID;
						resultData.SetItem(ref rdi);

						// File rows get icon 0 and no Tag, unlike the rows built in FillList.
						ResultItem resultItem = new ResultItem(rdi, 0);
						
						for(int i = 0; i < lineColumns.Length; i++)
						{
							int columnIndx = (int)headerIndx[i];

							try
							{
								// Date and Time are parsed back into file times. Every other
								// column, Version and Successful included, stays a string, and any
								// parse error becomes InvalidInputLogFile.
								if (columnIndx == 4)	// Date column
									resultItem.Columns[columnIndx] = new OriginalType(MyTypes.LongDateForDate, DateTime.Parse(lineColumns[i]).ToFileTime());
								else if (columnIndx == 5)	// Time column
									resultItem.Columns[columnIndx] = new OriginalType(MyTypes.LongDateForTime, DateTime.Parse(lineColumns[i]).ToFileTime());
								else
									resultItem.Columns[columnIndx] = new OriginalType(MyTypes.StringType, lineColumns[i]);
							}
							catch
							{
								throw new Exception(RC.Messages.InvalidInputLogFile);
							}

						}

						Component.resultItems.Add(rdi.itemID, resultItem);

					}

				}
				catch (Exception exc)
				{
					// Any failure shows its message. Rows added before the failing line stay in
					// the list.
					MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					sr.Close();
				}
			}
		
		}

		/// <summary>
		/// Each header text must equal one of the seven column labels exactly, or the method
		/// returns false. For example, the header User, Name gives position 0 mapped to column 2
		/// and position 1 mapped to column 0.
		/// </summary>
		private bool MakeIndxOfHeaders(string[] LineColumns, Hashtable HeaderIndx)
		{
			int index = 0;
			foreach(string lineColumn in LineColumns)
			{
				
				if (lineColumn == RC.Labels.Name)
					HeaderIndx.Add(index, (int)0);
				else if (lineColumn == RC.Labels.Version)
					HeaderIndx.Add(index, (int)1);
				else if (lineColumn == RC.Labels.User)
					HeaderIndx.Add(index, (int)2);
				else if (lineColumn == RC.Labels.Category)
					HeaderIndx.Add(index, (int)3);
				else if(lineColumn == RC.Labels.Date)
					HeaderIndx.Add(index, (int)4);
				else if(lineColumn == RC.Labels.Time)
					HeaderIndx.Add(index, (int)5);
				else if(lineColumn == RC.Labels.Successful)
					HeaderIndx.Add(index, (int)6);
				else
					return false;

				index++;
			}

			return true;
		}

		private void OnClear()
		{
			DateTime startTime, endTime, exchTime;

			// The same range logic as FillAuditDocs, with the same swap written back. Rounding to
			// whole days happens only when a range is set.
			if (GlobalDefinitions.peerInfo.DurationCheckedAudit)
			{
				if (DateTime.Compare(GlobalDefinitions.peerInfo.FromTimeAudit, GlobalDefinitions.peerInfo.ToTimeAudit) >= 0)
				{
					exchTime = GlobalDefinitions.peerInfo.ToTimeAudit;
					GlobalDefinitions.peerInfo.ToTimeAudit = GlobalDefinitions.peerInfo.FromTimeAudit;
					GlobalDefinitions.peerInfo.FromTimeAudit = exchTime;
				}
				startTime	= GlobalDefinitions.peerInfo.FromTimeAudit;	
				endTime		= GlobalDefinitions.peerInfo.ToTimeAudit;
				startTime	= new DateTime(startTime.Year, startTime.Month, startTime.Day, 0, 0, 0);
				endTime		= new DateTime(endTime.Year, endTime.Month, endTime.Day, 23, 59, 59);
			}
			else
			{
				startTime	= DateTime.MinValue;
				endTime		= DateTime.MaxValue;
			}

			// Yes saves, then clears. No clears without saving. Cancel does nothing.
			DialogResult result = MessageBox.Show(RC.Messages.DoesLogSaveBeforeClearing, 
												  RC.MainLayout.LansaRel,
												  MessageBoxButtons.YesNoCancel, 
												  MessageBoxIcon.Question);

			if (result == DialogResult.Cancel)
				return;

			if (result == DialogResult.Yes)		// log save before clearing
			{
				// A cancelled save dialog makes SaveLog return false, so nothing is cleared.
				if ( !SaveLog() )	// saving file was failed
					return;
			}

			if (result == DialogResult.No || result == DialogResult.Yes)
			{
				// Clears the range on the peer and empties MMC's list.
				GlobalDefinitions.peerInfo.Peer.Audits.Clear(null, startTime, endTime);
				resultData.DeleteAllRsltItems();
			}

			GlobalDefinitions.peerInfo.GrayClearAudit = true;

		}

		private void OnPolicy()
		{
			InputDialogEx inputDlg  = new InputDialogEx();

			inputDlg.DialogTitle	= RC.InputDialogEx.AuditSettingTitle;
			inputDlg.inputType		= InputDialogEx.InputType.ChkBox;
			inputDlg.Description	= RC.InputDialogEx.LocalPolicySetting;
			inputDlg.ChkBoxText		= RC.Labels.Enable + " " + RC.Labels.AuditEvents;

			// The check box is seeded with "true" or "false". The OnSetValue handler converts the
			// dialog's value back with Convert.ToBoolean and writes it to the peer config.
			inputDlg.Val = GlobalDefinitions.peerInfo.Peer.Config.AuditEnabled ? "true" : "false";

			inputDlg.OnSetValue += new InputDialogEx.SetValue(inputDlg_OnSetValue);
			inputDlg.ShowDialog();
		}

		private void inputDlg_OnSetValue(object sender, string value)
		{
			GlobalDefinitions.peerInfo.Peer.Config.AuditEnabled = Convert.ToBoolean(value);
		}

		/// <summary>
		/// Writes the current rows to a delimited file that OnOpen can read. It returns false only
		/// when the dialog is cancelled.
		/// </summary>
		private bool SaveLog()
		{
			SaveFileDialog oFileDlg = new SaveFileDialog();
			oFileDlg.DefaultExt		= ".txt";
			oFileDlg.OverwritePrompt= true;
			oFileDlg.Filter			= "Text (Tab delimited) (*.txt)|*.txt" +
				"|CSV (Comma delimited) (*.csv)|*.csv";

			if (oFileDlg.ShowDialog() == DialogResult.OK)
			{
				string FilePath = oFileDlg.FileName;

				StreamWriter sw = new StreamWriter(FilePath);

				String line =  string.Empty;
				char del = '\t';

				// The delimiter follows the chosen filter: 1 gives a tab and 2 gives a comma.
				switch(oFileDlg.FilterIndex)
				{
					case (1):del='\t';break;
					case (2):del=',';break;
				}

				IntPtr pstr = IntPtr.Zero;
				for (int i=0; i < ColumnCount; i++)
				{
					headerCtrl2.GetColumnText(i, out pstr);
					line += Marshal.PtrToStringAuto(pstr) + del;
				}

				// Trim removes the delimiter appended after the last header.
				line = line.Trim(del);
				sw.WriteLine(line);

				foreach (int key in Component.resultItems.Keys)
				{

					ResultItem ri = (ResultItem)Component.resultItems[key];
					line = string.Empty;
					
					for(int i = 0; i < ColumnCount; i++)
					{
						// In data rows the delimiter goes only between cells, so no trim is
						// needed.
						if (i > 0)
							line += del;

						line += ri.Columns[i];
					}
					sw.WriteLine(line);
				}

				sw.Close();
				return true;
			}

			return false;
		}

		public override void Refresh () 
		{
			// Turns the date range off, so the next load covers every date.
			GlobalDefinitions.peerInfo.DurationCheckedAudit = false;
			base.Refresh ();
		}
	}
}
