/*
 * Lists e-mail log entries in an MMC result pane. Show builds nine columns, then FillList reads
 * every Outlook*.log file in the log directory through OnOpen. OnOpen parses a ten-field header
 * and rows split by tabs or commas into ResultItems keyed by their MMC item ID, keeping only rows
 * inside the optional date range that OnFilter stores in static fields. The context menu sends
 * Filter, Open and Clear through Command. Open replaces the list with one chosen file, and Clear
 * can first save every row through SaveLog, in a layout OnOpen reads back, and then deletes the
 * log files.
 */
namespace LansaRel.Admin
{
	using System;
	using System.IO;
	using File = System.IO.File;
	using System.Collections;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using LansaRel.Win32.MMC;
	using System.Drawing;
	using LansaRel.Win32;
	using LansaRel.Win32.Shell;
	using LansaRel.Controls;
	using LansaRel.Core;
	using IDataObject = LansaRel.Win32.Shell.IDataObject;

	// Manage email log
	public class EmailLog : ResultView
	{
		/// <summary>
		/// Command IDs that AddMenuScopeItems attaches to the menu items and Command switches on,
		/// so each pair must stay equal.
		/// </summary>
		private const int CMD_FILTER_EMAIL = 6;
		private const int CMD_OPEN_EMAIL = 7;
		private const int CMD_CLEAR_EMAIL = 8;

		/// <summary>
		/// Set to 9 by Show, one per inserted column; SaveLog writes that many columns, so it
		/// relies on Show having run first.
		/// </summary>
		private int ColumnCount = 0;
		/// <summary>
		/// These values are static, so the filter range is shared by every EmailLog instance.
		/// OnFilter sets them from the range confirmed in the filter dialog.
		/// </summary>
		private static DateTime FromTimeEmailLog = System.DateTime.Now;
		private static DateTime ToTimeEmailLog = System.DateTime.Now;
		/// <summary>
		/// While false, OnOpen keeps every row and ignores the From and To dates.
		/// </summary>
		private static bool DurationCheckedEmailLog = false;

		/// <summary>
		/// Paths of the log files found by the last FillList that saw the log directory; OnClear
		/// deletes exactly these.
		/// </summary>
		private string[] logFilesPath = null;
		
		public EmailLog(IConsole2 console) : base(console){ }

    	//////////////////////////////////////////////////////////////////////////////////////////
		//											PUBLIC
		//////////////////////////////////////////////////////////////////////////////////////////
   
		/////////////////////// ADD IMAGE /////////////////////////////
		public override void AddImage()
		{		
			Icon icon_s = new Icon(Core.Environment.Path.Icon + "Information.ico");
			// Without a valid icon handle nothing is registered, and base.AddImage is skipped too.
			if(icon_s.Handle == IntPtr.Zero)
				return;
			// A 16 by 16 copy of the icon goes into image index 0.
			imgListResult.ImageListSetIcon(new Icon(icon_s,16 , 16).Handle, 0);
			imgListResult.ImageListSetIcon(icon_s.Handle, ILSIF_LEAVE.SMALL_ICON);
			base.AddImage();
		}
        
		////////////////////////////////////////////////////////////
		public override void Show()
		{
			Cursor.Current = Cursors.WaitCursor;			
			ColumnCount = 0;
            
			// Column indexes 0 to 8 are the targets that MakeIndxOfHeaders maps file headers to,
			// with Date at 5 and Time at 6, so their order must match it.
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Name, 0, 150);
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Category, 0, 90);
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Source, 0, 150);
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Module, 0, 80);
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.User, 0, 80);
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Date, 0, 70);
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Time, 0, 80);
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Space, 0, 80);
			headerCtrl2.InsertColumn(ColumnCount++, RC.Labels.Type, 0, 70);
            
			FillList();
            
			Cursor.Current = Cursors.Default;
			base.Show();
		}


		//////////////////////////////////////////////////////////////////////////////////////////
		//											PRIVATE
		//////////////////////////////////////////////////////////////////////////////////////////
        
		private void FillList()
		{
			Cursor.Current = Cursors.WaitCursor;									

			#region load logfiles and insert them to ResaultData
			// Both the item table and the MMC list are emptied, so the files below are loaded from
			// scratch; each OnOpen call then appends its rows.
			Component.resultItems.Clear();
			resultData.DeleteAllRsltItems();

			if(Directory.Exists(Core.Environment.Path.Log))
			{
				logFilesPath = Directory.GetFiles(Core.Environment.Path.Log, "Outlook*.log");
				foreach(string fileName in logFilesPath)
					OnOpen(fileName);

				// Sorts the result pane on column 5, the Date column.
				resultData.Sort(5 , (uint) 3 , 0);
			}
			#endregion load logfiles and insert them to ResaultData

			Cursor.Current = Cursors.Default;
		}


		private void OnOpen(string fileName)
		{
			// A null name means the user picks the file; only then does the list get replaced,
			// after the header passes.
			bool fromDialog = fileName == null;
			if(fileName == null)
			{
				#region Open a Dialog & Get the file name
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Multiselect = false;
				openFileDialog.Filter = "Text (Tab delimited) (*.txt)|*.txt|CSV (Comma delimited) (*.csv)|*.csv";
				if(openFileDialog.ShowDialog() == DialogResult.OK)
					fileName = openFileDialog.FileName;
				#endregion Open a Dialog & Get the file name
			}

			if(fileName != null)
			{
				StreamReader file = null;
				try
				{
					file = new StreamReader(fileName);
					#region read all rows
                    
					DateTime dateTime = System.DateTime.Now;
					Hashtable columnValues = new Hashtable();

					string line = string.Empty;
					string[] lineCols = new string[] {}; 

					#region Read Header line
					// An empty file leaves the list as it is.
					if((line = file.ReadLine()) == null)
					{
						file.Close();
						return;
					}
					// The header is tried as comma-separated first, then as tab-separated, and
					// must give exactly ten names; the trim strips stray separators left on each
					// name.
					lineCols = line.Split(',');
					if(lineCols.Length != 10)
					{
						lineCols = line.Split('\t');
						if(lineCols.Length != 10)
							throw new Exception(RC.Messages.InvalidInputLogFile);						
					}
					for(int i=0; i<lineCols.Length; i++)
						lineCols[i] = lineCols[i].Trim(new char[]{'\t', ','});
					#endregion Read Header line

					#region make index of headers
					Hashtable headerIndx = new Hashtable();
					// headerIndx maps a field position in the file to a list column index, for
					// example position 0 holding the Name label to column 0.
					if(!MakeIndxOfHeaders(lineCols, headerIndx))
						throw new Exception(RC.Messages.InvalidInputLogFile);
					#endregion make index of headers
                    
					// A file chosen in the Open dialog replaces the list once its header is
					// accepted. When FillList loads several Outlook*.log files, their rows are
					// added together.
					if(fromDialog)
					{
						Component.resultItems.Clear();
						resultData.DeleteAllRsltItems();
					}

					#region Read Other line
					while ((line = file.ReadLine()) != null)
					{
						// A tab row is split into at most ten parts, so tabs inside the last
						// field, the Description, stay in it. Failing that, a comma split must
						// give exactly ten fields, so a comma inside any field makes the row
						// invalid. Each row picks its separator on its own, so a tab header with
						// comma rows is accepted.
						lineCols = line.Split(new char[]{'\t'}, 10);
						if(lineCols.Length != 10)
						{
							lineCols = line.Split(',');
							if(lineCols.Length != 10)
								throw new Exception(RC.Messages.InvalidInputLogFile);	
						}
						
						// Cleared per row; a field whose header is not recognised is never stored.
						columnValues.Clear();
						foreach(int i in headerIndx.Keys)
						{
							int mappedHeader = (int)headerIndx[i];
							#region column value
							try
							{
								switch(mappedHeader)
								{
									// The one "Date Time" field fills both Date (5) and Time (6)
									// as file times, and also sets the date the filter tests.
									// Without this field, dateTime keeps its value from the row
									// before, or the moment reading began.
									case 5:  //Date Time
										columnValues[mappedHeader] = new OriginalType(MyTypes.LongDateForDate, DateTime.Parse(lineCols[i]).ToFileTime());
										columnValues[mappedHeader+1] = new OriginalType(MyTypes.LongDateForTime, DateTime.Parse(lineCols[i]).ToFileTime());
										dateTime = DateTime.Parse(lineCols[i]);
										break;

									default:
										columnValues[mappedHeader] = new OriginalType(MyTypes.StringType, lineCols[i].Trim(new char[]{'\t', ','}));
										break;
								}
							}
							catch
							{
								// Any field that fails to parse aborts the rest of the file; rows
								// already added stay in the list.
								throw new Exception(RC.Messages.InvalidInputLogFile);
							}
							#endregion column value
						}
						// The range is inclusive and compares dates only. With From 3 Jan and To 5
						// Jan, a row at 5 Jan 23:59 is kept, and one at 6 Jan 00:01 is dropped.
						if(!DurationCheckedEmailLog ||(dateTime.Date >= FromTimeEmailLog.Date && dateTime.Date <= ToTimeEmailLog.Date))
						{
							#region new result item by new data
							RESULTDATAITEM itmNew = new RESULTDATAITEM();
							itmNew.mask = RDI.STR | RDI.PARAM;
							// The text callback makes MMC ask this snap-in for the cell text
							// instead of storing it.
							itmNew.str = new IntPtr(MMCLIB.LPSTR_TEXTCALLBACK);
							itmNew.nCol = 0;
							itmNew.lParam = 0;
							resultData.InsertItem(ref itmNew);
							// lParam becomes the item ID that MMC assigned on insert, the same key
							// the item is stored under in Component.resultItems.
							itmNew.lParam = itmNew.itemID;
							resultData.SetItem(ref itmNew);
							ResultItem resultItem = new ResultItem(itmNew, 0);

							foreach(int i in columnValues.Keys)
							{
								// Column key 9 is the Description, which has no list column and is
								// kept on the item itself.
								if(i ==  9)
									resultItem.Description = columnValues[i].ToString();
								else
									resultItem.Columns[i] = columnValues[i];
							}
							#endregion new result item by new data
							Component.resultItems.Add(itmNew.itemID, resultItem);
						}
					}
					#endregion Read Other line
					#endregion read all rows
				}
				catch(Exception exp)
				{
					// Errors are shown, not rethrown, so FillList goes on to the next log file.
					MessageBox.Show(exp.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				if(file != null)
					file.Close();
			}
		}


		// Make index of headers
		private bool MakeIndxOfHeaders(string[] LineColumns, Hashtable HeaderIndx)
		{
			#region check headers
			// i tracks the field position in the header line and becomes the table key; names are
			// compared exactly, and unrecognised names get no entry. Column 6 is never mapped
			// here, because OnOpen fills it from "Date Time".
			int i=0;
			foreach(string header in LineColumns)
			{
				if(header == RC.Labels.Name)
					HeaderIndx.Add(i , 0);
				else if(header == RC.Labels.Category)
					HeaderIndx.Add(i , (1));
				else if(header == RC.Labels.Source)
					HeaderIndx.Add(i , (2));
				else if(header == RC.Labels.Module)
					HeaderIndx.Add(i , (3));
				else if(header == RC.Labels.User)
					HeaderIndx.Add(i , (4));
				else if(header == "Date Time")
					HeaderIndx.Add(i , (5));
				else if(header == RC.Labels.Space)
					HeaderIndx.Add(i , (7));
				else if(header == RC.Labels.Type)
					HeaderIndx.Add(i , (8));
				else if(header == RC.Labels.Description)
					HeaderIndx.Add(i , (9));

				i++;
			}
			#endregion check headers
			return true;
		}


		//////////////////////////////////////////////////////////////////////////////////////////
		//											PROPERTY
		//////////////////////////////////////////////////////////////////////////////////////////
        
		public override void Property(IDataObject ido)
		{
			// The data object is expected to be a DataObject that carries the selected ResultItem.
			ResultItem resultItem = ((DataObject)ido).m_ResultData as ResultItem;
			EmailProp propertySheetPage = new EmailProp(resultItem, console);
			propertySheetPage.ShowDialog();
			base.Property(ido);
		}

		//////////////////////////////////////////////////////////////////////////////////////////
		//											CONTROL
		//////////////////////////////////////////////////////////////////////////////////////////
		public override void QueryVerb(ResultItem item)
		{
			base.QueryVerb(item);
			// Enables Refresh for this view on top of what the base class sets.
			consVerb.SetVerbState((uint)MMC_VERB.REFRESH, (uint)MMC_BUTTON_STATE.ENABLED, 1);
		}

		public override void Command(int cmd, IDataObject ido, bool selected)
		{
			switch(cmd)
			{
				#region For Email Log Items

				case CMD_FILTER_EMAIL:
					OnFilter();
					break;
				case CMD_OPEN_EMAIL: 
					OnOpen(null);
					break;
				case CMD_CLEAR_EMAIL:
					OnClear();
					break;

				#endregion For Email Log Items
			}
			// The base class still sees every command, including the three handled here.
			base.Command(cmd, ido, selected);
		}

		public override void AddMenuScopeItems(bool selectedShow, IContextMenuCallback piCallback, int pInsertionAllowed)
		{
			// Without the privilege no items are added, and the base class also receives false.
			selectedShow = selectedShow && hasPrivilege;
			// Items are added only when bit 1 of pInsertionAllowed is set.
			if((pInsertionAllowed & 1) > 0)
			{
				if(selectedShow)
				{
					CONTEXTMENUITEM item;

					#region Filter
					item = new CONTEXTMENUITEM(RC.Labels.Filter, RC.StatusBarText.FilterEmail, CMD_FILTER_EMAIL);
					piCallback.AddItem(ref item);
					#endregion Filter

					#region Open Dialog	
					item = new CONTEXTMENUITEM(RC.Labels.Open, RC.StatusBarText.OpenEmail, CMD_OPEN_EMAIL);
					piCallback.AddItem(ref item);
					#endregion Open Dialog

					#region Clear
					item = new CONTEXTMENUITEM(RC.Labels.Clear, RC.StatusBarText.ClearEmail, CMD_CLEAR_EMAIL);
					item.Flags = 0;
					piCallback.AddItem(ref item);
					#endregion Clear
				}
			}
			base.AddMenuScopeItems(selectedShow, piCallback, pInsertionAllowed);
		}

		#region SHOW_FIRST_ITEMS
		private void OnFilter()
		{
			// OK copies the dialog's range and reloads the files under it; Cancel leaves the range
			// and list unchanged.
			Filteration filteration = new Filteration(NodeFlag.ActivityLog); 
			
			if(DialogResult.OK == filteration.ShowDialog())
			{
				// The dialog stores the range in the activity log's fields.
				DurationCheckedEmailLog = GlobalDefinitions.peerInfo.DurationCheckedActLog;
				FromTimeEmailLog = GlobalDefinitions.peerInfo.FromTimeActLog;
				ToTimeEmailLog = GlobalDefinitions.peerInfo.ToTimeActLog;
				FillList();
			}
		}


		private void OnClear()
		{
			// With no log files found, Clear does nothing.
			if(logFilesPath != null && logFilesPath.Length >0)
			{
				DialogResult res = MessageBox.Show(RC.Messages.DoesLogSaveBeforeClearing, RC.MainLayout.LansaRel, 
					MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				
				if(res == DialogResult.Cancel)
					return;

				// Every log file is deleted below, so the save takes the rows of all of them,
				// loaded again whatever the filter or an opened file shows.
				if(res == DialogResult.Yes)
				{
					// The filter flag is restored after the reload, so the saved range still
					// applies to later loads.
					bool durationChecked = DurationCheckedEmailLog;
					DurationCheckedEmailLog = false;
					FillList();
					DurationCheckedEmailLog = durationChecked;
				}

				// Cancelling the save dialog keeps the files, so nothing is deleted unless saving
				// succeeded or No was chosen.
				if(res == DialogResult.Yes && !SaveLog())
					return;
				
				if(res == DialogResult.No || res == DialogResult.Yes)
				{
					foreach(string fileName in logFilesPath)
						File.Delete(fileName);

					Component.resultItems.Clear();
					resultData.DeleteAllRsltItems();
				}
			}
		}


		private bool SaveLog()
		{
			#region Open a Dialog & Get the file name
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.DefaultExt = ".txt";					
			saveFileDialog.OverwritePrompt = true;
			saveFileDialog.Filter = "Text (Tab delimited) (*.txt)|*.txt|CSV (Comma delimited) (*.csv)|*.csv";
			// A cancelled dialog returns false, which OnClear treats as a reason to keep the log
			// files.
			if(saveFileDialog.ShowDialog() == DialogResult.OK)
			{		
				string fileName = saveFileDialog.FileName;
				System.IO.StreamWriter file = new System.IO.StreamWriter(fileName);
				
				string rowString = string.Empty;
				// Get colomn header
				IntPtr columnNameCell = IntPtr.Zero;
				// The header has the nine list columns, the Date one named "Date Time", and
				// Description, the ten names that OnOpen reads back. The header is always
				// tab-separated, even when the CSV filter is chosen.
				for(int j = 0; j < ColumnCount; j++)
				{   
					headerCtrl2.GetColumnText(j, out columnNameCell);
					// Column text comes from the header control as a native string pointer.
					rowString += (j == 5 ? "Date Time" : Marshal.PtrToStringAuto(columnNameCell)) + "\t";
				}
				rowString += RC.Labels.Description;
				// Trim removes only leading and trailing whitespace; the tabs between names stay.
				rowString = rowString.Trim(); 
				file.WriteLine(rowString);

				// Every loaded item is written, whatever order the table yields.
				foreach(int key in Component.resultItems.Keys)
				{
					ResultItem resultItem = (ResultItem)Component.resultItems[key];
					#region For each ResultItem
					rowString = string.Empty;
					for (int j = 0; j < ColumnCount; j++)
					{   
						if(j > 0)
							switch (saveFileDialog.FilterIndex)
							{
								case 1:
									rowString += "\t";		//Text file
									break;
									
								case 2:
									rowString += ",";		//CSV file
									break;
							}

						// The "Date Time" field holds the date and the time, which OnOpen parses
						// into columns 5 and 6; column 6 (Time) is written as well and is not read.
						rowString += j == 5 ? resultItem.Columns[5] + " " + resultItem.Columns[6] : resultItem.Columns[j];
					}
					// Description is written last, as the tenth field that OnOpen expects.
					rowString += (saveFileDialog.FilterIndex == 2 ? "," : "\t") + resultItem.Description;
					file.WriteLine(rowString);
					#endregion For each ResultItem
				}
				file.Close();
				return true;
			}
			return false;
			#endregion Open a Dialog & Get the file name
		}
		#endregion SHOW_FIRST_ITEMS
		
		//REFRESH
		public override void Refresh()
		{
			// Only the base refresh runs; the log files are reloaded here only through Filter or
			// Show.
			base.Refresh();
		}
	}
}
