/*
 * Holds the criteria of an advanced document search, turns them into an RDQL query, and saves or
 * loads them as an .fss XML file. SearchData keeps the criteria in public fields. Its RDQL getter
 * adds statements for the name, file type, path and status fields, then one or two per
 * CriteriaItem, then the date and size fields, and it always ends with an expiry filter and a
 * deleted or template filter. Save proposes a file name built from the criteria and passes the
 * chosen path to SaveToXMLFile, whose tables LoadFromXMLFile reads back after calling Reset.
 * CriteriaCondition pairs a property type with a condition index and tells which item values,
 * Value and ToValue, that condition uses.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using File = System.IO.File;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Xml;

using LansaRel.Core;
using LansaRel.Controls;
using LansaRel.Win32;
using Shell = LansaRel.Win32.Shell;
using LansaRel.Explorer;

namespace LansaRel.Explorer
{
	#region SearchData
	/// <summary>
	/// Value type holding one search's criteria, so a copy carries its own field values but shares
	/// the same CriteriaItems list object. Call Reset before reading RDQL, because a default
	/// instance has a null CriteriaItems and the foreach over it would throw.
	/// </summary>
	public struct SearchData
	{
		public LansaRel.Core.Peer	Peer;
		/// <summary>
		/// Index passed to EPeers.GetPeer. RDQL, SaveToXMLFile and LoadFromXMLFile all resolve the
		/// peer through it.
		/// </summary>
		public int	PeerIdx;
		public IntPtr	Pidl;

		/// <summary>
		/// Compared against FolderFlag values. It picks the deleted or template filter in RDQL, the
		/// place text in Save, and is stored as the Space column.
		/// </summary>
		public int	MainFolderFlag;

		public string	Name;	
		public string	Contain;
		public string	FileType;
		public string	StaticPath;
		/// <summary>
		/// Holds CriteriaItem objects. RDQL casts every element to CriteriaItem, so no other type
		/// may be added.
		/// </summary>
		public ArrayList CriteriaItems;
		
		public bool	HasDateCriteria;	
		public bool	HasSizeCriteria;
		/// <summary>
		/// -1 means no status filter. Any other value becomes an Equal statement on the status
		/// property.
		/// </summary>
		public int	DocStatus;
		/// <summary>
		/// 0, 1 and 2 select the last write, creation and last access time property in RDQL.
		/// </summary>
		public int	DateType;
		/// <summary>
		/// 0 is an explicit DateFrom..DateTo range, 1 counts back DurMonth months and 2 counts back
		/// DurDay days, each ending today.
		/// </summary>
		public int	DateTypeCondition;
		public DateTime	DateFrom;
		public DateTime	DateTo;
		public int	DurMonth;
		public int	DurDay;
		/// <summary>
		/// 0 makes the size an "at least" bound, and any other value makes it an "at most" bound.
		/// </summary>
		public int	SizeType;
		/// <summary>
		/// Multiplied by 1024 before it is compared, so 5 becomes 5120.
		/// </summary>
		public int	SizeValue;

		/// <summary>
		/// Builds a fresh query on each read, and all statements go into the same RDQL object.
		/// Fixed fields are handled first, then each criteria item, then the date and size fields,
		/// and last the expiry and folder filters. Date values are sent as Windows file times
		/// (DateTime.ToFileTime) in decimal text.
		/// </summary>
		public RDQL RDQL
		{
			get
			{
				EPeer ePeer = EPeers.GetPeer(this.PeerIdx);
				RDQL	rdql = new RDQL(this.PeerIdx);

				// Name statement
				if (this.Name != "")
					rdql.AddStatement(ePeer.FILESchemaIdx, ePeer.FILENamePropIdx, this.Name, RDQLCond.Like);

				// File type statement
				if (this.FileType != "")
				{
					string extensions = this.FileType;
					
					// Turns a backslash-separated extension list into a quoted IN list.
					// ".doc\.txt" becomes "N'.doc\N'.txt", then "N'.doc',N'.txt", and finally
					// "N'.doc',N'.txt'".
					extensions = extensions.Replace(".", "N'.");
					extensions = extensions.Replace("\\", "',");
					extensions = extensions + "'";
					rdql.AddStatement(ePeer.FILESchemaIdx, ePeer.FILEExtensionIdx, extensions, RDQLCond.IN);
				}

				// Static path statemet
				if (this.StaticPath != "")
					rdql.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSPathPropIdx, this.StaticPath, RDQLCond.Like);

				if (this.DocStatus != -1)
					rdql.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSStatusPropIdx, this.DocStatus.ToString(), RDQLCond.Equal);


				// Every relative-date case below uses these three values, taken once, so all items
				// see the same clock: midnight today and 23:59:59 today.
				DateTime	Now  = DateTime.Now;
				DateTime	Today = new DateTime(Now.Year, Now.Month, Now.Day, 0, 0, 0);
				DateTime	NowEof = new DateTime(Now.Year, Now.Month, Now.Day, 23, 59, 59);

				
				// Proccess AdvancedSearch criteria : property, date action, size action
				//
				foreach(CriteriaItem cItem in this.CriteriaItems)
				{
					// Each type block ends with continue, so an item is matched by only one block.
					// A type not matched by any block adds nothing.
					if (cItem.PropType == eSchemaPropSpecType.Memo || cItem.PropType == eSchemaPropSpecType.Text)
					{
						// Condition 3 adds only a null test and ignores Value. Index 1 and any
						// index not listed fall back to Equal.
						switch(cItem.Condition.Index)
						{
							case 0:
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, cItem.Value.ToString(), RDQLCond.Like); break;
							case 2:
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, cItem.Value.ToString(), RDQLCond.NotLike); break;
							case 3:
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, RDQLStm.IsNull); break;
							case 1:
							default:
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, cItem.Value.ToString(), RDQLCond.Equal); break;
						}

						continue;
					}

					if (cItem.PropType == eSchemaPropSpecType.YesNo || cItem.PropType == eSchemaPropSpecType.TrueFalse)
					{
						// Index 0 tests for the positive literal and any other index tests for the
						// negative one. The property's type chooses "Yes"/"No" or "True"/"False".
						if (cItem.Condition.Index == 0)
							rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, (cItem.PropType == eSchemaPropSpecType.YesNo ? "Yes" : "True"), RDQLCond.Equal);
						else
							rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, (cItem.PropType == eSchemaPropSpecType.YesNo ? "No" : "False"), RDQLCond.Equal);

						continue;
					}

					if (cItem.PropType == eSchemaPropSpecType.Number)
					{
						// An index outside 0–6 adds no statement for this item.
						switch(cItem.Condition.Index)
						{
						
							case 6:		// is between
								// Between accepts the bounds in either order by comparing them as
								// decimals. Value 10 with ToValue 3 makes this false, so 10 gets
								// LTE and 3 gets GTE, which still gives 3..10. Both values must
								// convert to decimal or this throws.
								bool	smElementFirst = (Convert.ToDecimal(cItem.Value) <= Convert.ToDecimal(cItem.ToValue));
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, cItem.Value.ToString(), (smElementFirst ? RDQLCond.GTE : RDQLCond.LTE));
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, cItem.ToValue.ToString(), (smElementFirst ? RDQLCond.LTE : RDQLCond.GTE));
								break;

							case 0:		// equal
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, cItem.Value.ToString(), RDQLCond.Equal);
								break;

							case 3:		// greate or equal to
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, cItem.Value.ToString(), RDQLCond.GTE);
								break;

							case 2:		// less or equal to
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, cItem.Value.ToString(), RDQLCond.LTE);
								break;

							case 5:		// less
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, cItem.Value.ToString(), RDQLCond.LT);
								break;

							case 4:		// greater
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, cItem.Value.ToString(), RDQLCond.GT);
								break;

							case 1:		// not equal
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, cItem.Value.ToString(), RDQLCond.NotEqual);
								break;
						}

						continue;
					}

					if (cItem.PropType == eSchemaPropSpecType.DateTime)
					{
						// Indexes 11–14 read the item's own DateTime values, and the others are
						// computed from the clock. An index not listed adds nothing.
						switch(cItem.Condition.Index)
						{
							case 14:
							{
								// Swaps the bound operators when the user entered the range
								// backwards, the same way the Number between case does.
								bool	dtElementFirst = ((DateTime)cItem.Value).ToFileTime() <= ((DateTime)cItem.ToValue).ToFileTime();

								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, ((DateTime)cItem.Value).ToFileTime().ToString(), (dtElementFirst ? RDQLCond.GTE : RDQLCond.LTE));
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, ((DateTime)cItem.ToValue).ToFileTime().ToString(), (dtElementFirst ? RDQLCond.LTE : RDQLCond.GTE));
								continue;
							}

							case 3:	// last seven days
							{
								// The lower bound uses GT on midnight seven days ago, and the
								// range stops at yesterday 23:59:59, so today is excluded.
								DateTime	from = Today.AddDays(-7), to = NowEof.AddDays(-1);
								
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, from.ToFileTime().ToString(), RDQLCond.GT);
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, to.ToFileTime().ToString(), RDQLCond.LTE);
								continue;
							}

							case 4:	// next seven days
							{
								// Runs from tomorrow 00:00 to 23:59:59 seven days ahead, excluding
								// today.
								DateTime	from = Today.AddDays(1), to = NowEof.AddDays(7);
								
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, from.ToFileTime().ToString(), RDQLCond.GTE);
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, to.ToFileTime().ToString(), RDQLCond.LTE);
								continue;
							}

							case 8: // last month
							{
								// AddMonths clamps the day, and the day is then reset to 1. On 31
								// March this gives 28 or 29 February and then 1 February, with the
								// end set to the month's last day at 23:59:59.
								DateTime dtStart = Now.AddMonths(-1);
								dtStart = new DateTime(dtStart.Year, dtStart.Month, 1);
								
								DateTime dtEOF = new DateTime(dtStart.Year, dtStart.Month, DateTime.DaysInMonth(dtStart.Year, dtStart.Month), 23, 59, 59);
								
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtStart.ToFileTime().ToString(), RDQLCond.GTE);
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtEOF.ToFileTime().ToString(), RDQLCond.LTE);
								continue;
							}

							case 5:	// last week
							{
								// Goes back to the Monday of the previous week. On Wednesday
								// (DayOfWeek 3) this steps back 9 days to the Monday before last.
								// On Sunday (0) it steps back 13 days, to the Monday of the week
								// before.
								DateTime dtStart = Now.AddDays(-(((int)Now.DayOfWeek + 6) % 7 + 7));
								dtStart = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day);
								
								// Seven days after Monday 00:00, minus one second, is Sunday
								// 23:59:59 of the same week.
								DateTime dtEOF = dtStart.AddDays(7).AddSeconds(-1);
								
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtStart.ToFileTime().ToString(), RDQLCond.GTE);
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtEOF.ToFileTime().ToString(), RDQLCond.LTE);
								continue;
							}

							case 10: // next month
							{
								DateTime dtStart = Now.AddMonths(1);
								dtStart = new DateTime(dtStart.Year, dtStart.Month, 1);
								
								DateTime dtEOF = new DateTime(dtStart.Year, dtStart.Month, DateTime.DaysInMonth(dtStart.Year, dtStart.Month), 23, 59, 59);
								
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtStart.ToFileTime().ToString(), RDQLCond.GTE);
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtEOF.ToFileTime().ToString(), RDQLCond.LTE);
								continue;
							}

							case 7:	// next week
							{
								// Moves forward to next Monday: on Wednesday (3) that is 5 days
								// ahead, and on Sunday (0) it is 1 day ahead.
								DateTime dtStart = Now.AddDays((7 - ((int)Now.DayOfWeek + 6) % 7));
								dtStart = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day);
								
								DateTime dtEOF = dtStart.AddDays(7).AddSeconds(-1);
								
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtStart.ToFileTime().ToString(), RDQLCond.GTE);
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtEOF.ToFileTime().ToString(), RDQLCond.LTE);
								continue;
							}

							case 11: // on user date
							{
								// Value must already be a DateTime. LoadFromXMLFile restores
								// DateTime values from file times for this reason. Only the date
								// part is used, spanning 00:00 to 23:59:59.
								DateTime	dt = (DateTime)cItem.Value;
								DateTime	dtStart = new DateTime(dt.Year, dt.Month, dt.Day);
								DateTime	dtEOF = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
								
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtStart.ToFileTime().ToString(), RDQLCond.GTE);
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtEOF.ToFileTime().ToString(), RDQLCond.LTE);
								continue;
							}

							case 12: // on or after user date
							{
								// Only a lower bound at midnight, so any time on the chosen day
								// matches.
								DateTime dt = (DateTime)cItem.Value;
								DateTime dtStart = new DateTime(dt.Year, dt.Month, dt.Day);
								
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtStart.ToFileTime().ToString(), RDQLCond.GTE);
								continue;
							}

							case 13: // on or before user date
							{
								// Only an upper bound at 23:59:59, so the whole chosen day still
								// matches.
								DateTime dt = (DateTime)cItem.Value;
								DateTime dtEOF = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
								
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtEOF.ToFileTime().ToString(), RDQLCond.LTE);
								continue;
							}

							case 9: // this month
							{
								DateTime dtStart = new DateTime(Now.Year, Now.Month, 1);
								DateTime dtEOF = new DateTime(dtStart.Year, dtStart.Month, DateTime.DaysInMonth(dtStart.Year, dtStart.Month), 23, 59, 59);

								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtStart.ToFileTime().ToString(), RDQLCond.GTE);
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtEOF.ToFileTime().ToString(), RDQLCond.LTE);
								continue;
							}

							case 6:	// this week
							{
								// Goes back to Monday of this week: on Wednesday (3) that is 2
								// days back. On Sunday (0) it is 6 days back.
								DateTime dtStart = Now.AddDays(-(((int)Now.DayOfWeek + 6) % 7));
								dtStart = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day);
								DateTime dtEOF = dtStart.AddDays(7).AddSeconds(-1);
								
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtStart.ToFileTime().ToString(), RDQLCond.GTE);
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, dtEOF.ToFileTime().ToString(), RDQLCond.LTE);
								continue;	
							}

							case 1:	// today
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, Today.ToFileTime().ToString(), RDQLCond.GTE);
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, NowEof.ToFileTime().ToString(), RDQLCond.LTE);
								continue;

							case 2:	// tomorrow
							{
								DateTime	tomorrow = Today.AddDays(1), tomorrowEof = NowEof.AddDays(1);
								
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, tomorrow.ToFileTime().ToString(), RDQLCond.GTE);
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, tomorrowEof.ToFileTime().ToString(), RDQLCond.LTE);
								continue;
							}

							case 0: // yesterday
							{
								DateTime	yesterday = Today.AddDays(-1), yesterdayEof = NowEof.AddDays(-1);
							
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, yesterday.ToFileTime().ToString(), RDQLCond.GTE);
								rdql.AddStatement(cItem.SchemaIdx, cItem.PropIdx, yesterdayEof.ToFileTime().ToString(), RDQLCond.LTE);
							}
							break;
						}
					}
				}


				#region Main criteria : folder type date period and size
				
				// Main criteria
				if (this.HasDateCriteria)
				{
					// Truncates DateFrom to midnight and extends DateTo to 23:59:59. A DateFrom of
					// 10 June 14:30 becomes 10 June 00:00, so the whole first day is included.
					DateTime dateFrom = new DateTime(this.DateFrom.Year, this.DateFrom.Month, this.DateFrom.Day),
							 dateTo = new DateTime(this.DateTo.Year, this.DateTo.Month, this.DateTo.Day, 23, 59, 59);
				
					// A DateType outside 0–2 leaves this at 0.
					int	dateProp = 0;
					switch(this.DateType)
					{
						case 0:		dateProp = ePeer.FILELastWriteTimePropIdx; break;
						case 1:		dateProp = ePeer.FILECreationTimePropIdx; break;
						case 2:		dateProp = ePeer.FILELastAccessTimePropIdx; break;
					}

					switch(this.DateTypeCondition)
					{
						case 0:	// Date from to
						{
							bool	dtElementFirst = dateFrom.ToFileTime() <= dateTo.ToFileTime();

							rdql.AddStatement(ePeer.FILESchemaIdx, dateProp, dateFrom.ToFileTime().ToString(), (dtElementFirst ? RDQLCond.GTE : RDQLCond.LTE));
							rdql.AddStatement(ePeer.FILESchemaIdx, dateProp, dateTo.ToFileTime().ToString(), (dtElementFirst ? RDQLCond.LTE : RDQLCond.GTE));
							break;
						}

						case 1: // More than
							// Range from midnight DurMonth months ago through the end of today.
							// DurMonth 3 on 15 June gives 15 March 00:00 to 15 June 23:59:59.
							rdql.AddStatement(ePeer.FILESchemaIdx, dateProp, Today.AddMonths(this.DurMonth * -1).ToFileTime().ToString(), RDQLCond.GTE);
							rdql.AddStatement(ePeer.FILESchemaIdx, dateProp, NowEof.ToFileTime().ToString(), RDQLCond.LTE);
							break;

						case 2:	// Less than
							// Same shape as above, but counting DurDay days back. DurDay 1 covers
							// yesterday and today.
							rdql.AddStatement(ePeer.FILESchemaIdx, dateProp, Today.AddDays(this.DurDay * -1).ToFileTime().ToString(), RDQLCond.GTE);
							rdql.AddStatement(ePeer.FILESchemaIdx, dateProp, NowEof.ToFileTime().ToString(), RDQLCond.LTE);
							break;
					}
				}

				
				if (this.HasSizeCriteria)
				{
					// The 1024L literal makes the product a long, so a large SizeValue cannot
					// overflow int.
					long value = this.SizeValue * 1024L;
					
					if (this.SizeType == 0)
						rdql.AddStatement(ePeer.FILESchemaIdx, ePeer.FILESizePropIdx, value.ToString(), RDQLCond.GTE);
					else
						rdql.AddStatement(ePeer.FILESchemaIdx, ePeer.FILESizePropIdx, value.ToString(), RDQLCond.LTE);
				}

				// Added on every query: only documents whose expiry date is after midnight today
				// match.
				rdql.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSExpiryDatePropIdx, DateTime.Today.ToFileTime().ToString(), RDQLCond.GT);
				
				// Shredder looks only at deleted documents. Templates looks at non-deleted
				// templates. Every other flag looks at non-deleted documents with no template
				// condition.
				switch(this.MainFolderFlag)
				{
					case FolderFlag.Shredder:
						rdql.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSDeletedPropIdx, "1", RDQLCond.Equal);
						break;

					case FolderFlag.Templates:
						rdql.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSTemplatePropIdx, "1", RDQLCond.Equal);
						rdql.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSDeletedPropIdx, "0", RDQLCond.Equal);
						break;

					default:
						rdql.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSDeletedPropIdx, "0", RDQLCond.Equal);
						break;
				}
				#endregion


				return rdql;
			}
		}

		/// <summary>
		/// Restores the empty criteria: no name, type, path or status filter, no date or size
		/// filter, and an empty item list. PeerIdx, Pidl and MainFolderFlag are left as they are.
		/// </summary>
		public void Reset()
		{
			this.HasDateCriteria = this.HasSizeCriteria = false;
			this.Name = this.Contain = this.FileType = this.StaticPath = "";
			this.DocStatus = -1;
			// The durations start at 1 so that enabling a duration condition never counts back
			// zero units.
			this.DurMonth = this.DurDay = 1;
			this.SizeValue = 0;
			this.DateType = this.DateTypeCondition = 0;
			this.DateFrom = this.DateTo = DateTime.Now;
			this.SizeType = 0;
			this.CriteriaItems = new ArrayList();
		}

		/// <summary>
		/// Builds a readable default file name from the criteria, then shows a save dialog over the
		/// owner window. The search is written only when the user confirms.
		/// </summary>
		public void Save(IntPtr owner)
		{	
			string	place = "", searchPhrase = "";

			// A flag not listed leaves the place empty in the phrase.
			switch(this.MainFolderFlag)
			{
				case FolderFlag.All:
				case FolderFlag.Branch:
					place = EPeers.GetPeer(this.PeerIdx).DisplayName;
					break;

				case FolderFlag.DocumentSpace:
					place = RC.MainLayout.DocumentSpace;
					break;

				case FolderFlag.Templates:
					place = RC.MainLayout.Templates;
					break;

				case FolderFlag.Shredder:
					place = RC.MainLayout.Shredder;
					break;
			}

			if (this.Name == "" && this.Contain == "")
			{
				searchPhrase = string.Format(RC.SearchDialog.AllDocuments, place);
			}
			else if (this.Name != "" && this.Contain != "")
			{
				searchPhrase = string.Format(RC.SearchDialog.DocumentsNamedContaining, this.Name, this.Contain, place);
			}
			else if (this.Name != "")
			{
				searchPhrase = string.Format(RC.SearchDialog.DocumentsNamed, this.Name, place);
			}
			else if (this.Contain != "")
			{	
				searchPhrase = string.Format(RC.SearchDialog.DocumentsContaining, this.Contain, place);
			}

			// Strips every character that Windows forbids in file names (\ / : * ? " < > |) so
			// that the phrase can serve as a file name.
			searchPhrase = Regex.Replace(searchPhrase, "([\\\\/:*?\"<>|])*", "");

			// Picks the first name not already present in the current directory. Pass 1 tries
			// "phrase.fss", pass 2 tries "phrase (2).fss", and so on. Each pass truncates the
			// phrase so that phrase plus suffix stays within 200 characters.
			int cnt = 0;
			string addedFileName;
			do
			{
				addedFileName = (++cnt != 1) ? " (" + cnt + ")" : "";

				if (searchPhrase.Length > 200 - addedFileName.Length)
					searchPhrase = searchPhrase.Substring(0,200 - addedFileName.Length);
			}
			while(File.Exists(searchPhrase + addedFileName + ".fss"));

			searchPhrase = searchPhrase + addedFileName + ".fss";

			SaveFileDialog sfDialog = new SaveFileDialog();
			sfDialog.FileOk += new System.ComponentModel.CancelEventHandler(sfDialog_FileOk);

			sfDialog.DefaultExt = "fss";
			sfDialog.FileName = searchPhrase;
			
			// With SHGFI_USEFILEATTRIBUTES the shell returns the type name registered for .fss
			// without needing a real file. That name labels the dialog filter.
			Shell.SHFILEINFO shFileInfo = new Shell.SHFILEINFO();
			Shell.API.SHGetFileInfo(
				".fss", 0, ref shFileInfo, Marshal.SizeOf(shFileInfo), 
				Shell.SHGFI.SHGFI_USEFILEATTRIBUTES | Shell.SHGFI.SHGFI_TYPENAME);

			sfDialog.Filter = shFileInfo.szTypeName + " files (*.fss)|*.fss";
			// ShowDialog takes an IWin32Window, so the raw owner handle is passed through
			// WinWrapper.
			if (sfDialog.ShowDialog(new WinWrapper(owner)) == DialogResult.OK)
			{
				this.SaveToXMLFile(sfDialog.FileName);
			}
		}	
		
		/// <summary>
		/// Cancelling in FileOk keeps the dialog open for another name. Names longer than 255
		/// characters are rejected, and any exception also cancels and is reported in a message
		/// box.
		/// </summary>
		private static void sfDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				if (((SaveFileDialog)sender).FileName.Length > 255)
				{
					e.Cancel = true;
				}
			}
			catch(Exception ex)
			{
				e.Cancel = true;
				MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop); 
			}
		}
	
		/// <summary>
		/// Writes one DataSet with a General table and, only when they apply, PropertyCriteria,
		/// Date and Size tables. LoadFromXMLFile dispatches on these exact table and column names.
		/// </summary>
		public void SaveToXMLFile(string path)
		{
			string	fromStr, toStr;
			EPeer		peer = EPeers.GetPeer(this.PeerIdx);
			DataSet	ds = new DataSet("AdvanceSearchData");

			DataTable	generalDT = new DataTable("General");
			
			generalDT.Columns.Add("Location");
			generalDT.Columns.Add("Name");
			generalDT.Columns.Add("Contain");
			generalDT.Columns.Add("FileType");
			generalDT.Columns.Add("StaticPath");
			generalDT.Columns.Add("Status");
			generalDT.Columns.Add("Space");

			// Status is stored as DocStatus - 1 and read back with + 1, so "no status" (-1) is
			// written as -2.
			generalDT.Rows.Add(new object[] {peer.DisplayName, this.Name, this.Contain, this.FileType, this.StaticPath, (this.DocStatus - 1).ToString(), this.MainFolderFlag.ToString()});
			ds.Tables.Add(generalDT);

			if (this.CriteriaItems.Count > 0)
			{
				DataTable	propertyCriteriaDT = new DataTable("PropertyCriteria");
				propertyCriteriaDT.Columns.Add("SchemaID");
				propertyCriteriaDT.Columns.Add("PropID");
				propertyCriteriaDT.Columns.Add("ConditionIndex");
				propertyCriteriaDT.Columns.Add("Value");
				propertyCriteriaDT.Columns.Add("ValueTo");
			
				// Items are stored by schema and property ID rather than by index, so the loader
				// resolves them again against the peer.
				foreach(CriteriaItem ci in this.CriteriaItems)
				{
					fromStr = toStr = "";

					// A value is written only when the condition uses it, and an unused one is
					// left as "". DateTime values become file-time text so that the loader can
					// restore them with FromFileTime.
					if (ci.Condition.HasValue)
						fromStr = ci.PropType == eSchemaPropSpecType.DateTime ? ((DateTime)ci.Value).ToFileTime().ToString() : ci.Value.ToString();

					if (ci.Condition.HasToValue)
						toStr = (ci.PropType == eSchemaPropSpecType.DateTime ? ((DateTime)ci.ToValue).ToFileTime().ToString() : ci.ToValue.ToString());

					propertyCriteriaDT.Rows.Add(new object[]{ci.SchemaID, ci.PropID, ci.Condition.Index.ToString(), fromStr, toStr});
				}

				ds.Tables.Add(propertyCriteriaDT);
			}

			if (this.HasDateCriteria)
			{
				DataTable	dateCriteriaDT = new DataTable("Date");
				dateCriteriaDT.Columns.Add("Type");
				dateCriteriaDT.Columns.Add("TypeCondition");

				// The extra columns depend on the condition. Only the fields that condition uses
				// are stored.
				switch(this.DateTypeCondition)
				{
					case 0:
						dateCriteriaDT.Columns.Add("FromDate");
						dateCriteriaDT.Columns.Add("ToDate");
						dateCriteriaDT.Rows.Add(new object[]{this.DateType.ToString(), this.DateTypeCondition.ToString(), this.DateFrom.ToFileTime().ToString(), this.DateTo.ToFileTime().ToString()});
						break;

					case 1:
						dateCriteriaDT.Columns.Add("DuringMonth");
						dateCriteriaDT.Rows.Add(new object[]{this.DateType.ToString(), this.DateTypeCondition.ToString(), this.DurMonth.ToString()});
						break;

					case 2:
						dateCriteriaDT.Columns.Add("DuringDay");
						dateCriteriaDT.Rows.Add(new object[]{this.DateType.ToString(), this.DateTypeCondition.ToString(), this.DurDay.ToString()});
						break;
				}

				ds.Tables.Add(dateCriteriaDT);
			}

			if (this.HasSizeCriteria)
			{
				DataTable	selectedCols = new DataTable("Size");
				selectedCols.Columns.Add("Type");
				selectedCols.Columns.Add("Value");

				selectedCols.Rows.Add(new object[]{this.SizeType.ToString(), this.SizeValue.ToString()});

				ds.Tables.Add(selectedCols);
			}
			ds.WriteXml(path);
		}
	
		/// <summary>
		/// Returns true when the file loads. On any failure it shows an error and returns false,
		/// and the fields are then left reset and partly filled. The folder defaults to
		/// DocumentSpace when the file has no General table.
		/// </summary>
		public bool LoadFromXMLFile(string path)
		{
			#region try
			try
			{
				this.Reset();
				this.MainFolderFlag = FolderFlag.DocumentSpace;
				
				DataSet	ds = new DataSet();
				// DTD processing is prohibited and no resolver is set, so the reader fetches no
				// external entities or documents.
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				using (XmlReader reader = XmlReader.Create(path, settings))
				{
					ds.ReadXml(reader);
				}

				foreach(DataTable dt in ds.Tables)
				{
					switch(dt.TableName)
					{
						case "General":
							// Only the first row of General is read.
							this.MainFolderFlag = Convert.ToInt32(dt.Rows[0]["Space"]);

							string peerName = dt.Rows[0]["Location"].ToString();
							// For folders that take the default space, the stored location is
							// ignored. The default peer name is used, or the machine name when
							// that is empty.
							if (FolderFlag.IsInheritDefaultSpace(this.MainFolderFlag) )
							{
								peerName = (EPeers.DefaultPeerName == "") ? System.Environment.MachineName : EPeers.DefaultPeerName;
							}

							this.PeerIdx = EPeers.GetPeer(peerName);
							// An unknown peer throws ExceptionEx, and the catch below shows its
							// message as is.
							if (this.PeerIdx == -1)
								throw new ExceptionEx(peerName, String.Format(RC.Exceptions.GetPeer, "'" + peerName + "'"));
							this.Name = dt.Rows[0]["Name"].ToString();	
							this.Contain = dt.Rows[0]["Contain"].ToString();
							this.FileType = dt.Rows[0]["FileType"].ToString();	
							this.StaticPath = dt.Rows[0]["StaticPath"].ToString();
							this.DocStatus = Convert.ToInt32(dt.Rows[0]["Status"]) + 1;
							break;
						
						#region Property criteria
						case "PropertyCriteria":
						{
							int	condIdx, propIdx;
							string	from, to;

							foreach(DataRow dr in dt.Rows)
							{
								condIdx = Convert.ToInt32(dr["ConditionIndex"]);

								// Uses PeerIdx set by the General table, which SaveToXMLFile
								// writes first.
								EPeer peer = EPeers.GetPeer(this.PeerIdx);
								ESchema eSchema = peer.GetESchema(dr["SchemaID"].ToString());

								propIdx = -1;
								// Rows whose schema or property ID is not found on this peer are
								// skipped silently instead of failing the load.
								if (eSchema != null)
								{
									propIdx = eSchema.GetPropIdx(dr["PropID"].ToString());
									if (propIdx == -1) continue;

									Schema.PropSpec prop = (Schema.PropSpec)eSchema.Properties[propIdx];
									object fromObj = null, toObj = null;
									CriteriaCondition c = new CriteriaCondition(prop.Type, condIdx);
									if (c.HasValue)
									{
										from = dr["Value"].ToString();
										// Non-date values stay strings. RDQL later converts Number
										// values with Convert.ToDecimal and calls ToString on the
										// others.
										fromObj = (prop.Type == eSchemaPropSpecType.DateTime) ? (object)DateTime.FromFileTime(Convert.ToInt64(from)) : (object)from;
									}

									if (c.HasToValue)
									{
										to = dr["ValueTo"].ToString();
										toObj = (prop.Type == eSchemaPropSpecType.DateTime) ?  (object)DateTime.FromFileTime(Convert.ToInt64(to)) : (object)to;
									}

									if (propIdx != -1) this.CriteriaItems.Add(new CriteriaItem(this.PeerIdx, eSchema.Index, propIdx, fromObj, toObj, c));
								}
							}
							break;
						}
						#endregion

						#region Date criteria
						// Only the columns used by the stored condition are read, matching what
						// SaveToXMLFile wrote for it.
						case "Date":
							this.HasDateCriteria = true;
							this.DateType = Convert.ToInt32(dt.Rows[0]["Type"]);
							this.DateTypeCondition = Convert.ToInt32(dt.Rows[0]["TypeCondition"]);

							switch(this.DateTypeCondition)
							{
								case 0:	// from to
									this.DateFrom = DateTime.FromFileTime(Convert.ToInt64(dt.Rows[0]["FromDate"]));
									this.DateTo = DateTime.FromFileTime(Convert.ToInt64(dt.Rows[0]["ToDate"]));
									break;

								case 1:	// during month
									DurMonth = Convert.ToInt32(dt.Rows[0]["DuringMonth"]);
									break;

								case 2:	// during day
									DurDay = Convert.ToInt32(dt.Rows[0]["DuringDay"]);
									break;
							}
							break;
						#endregion

						#region Size criteria
						case "Size":
							this.HasSizeCriteria = true;
							this.SizeType = Convert.ToInt32(dt.Rows[0]["Type"]);
							this.SizeValue = Convert.ToInt32(dt.Rows[0]["Value"]);
							break;
						#endregion

					}
				}
				return true;
			}
			#endregion

			#region catch(Exception ex)
			catch(Exception ex)
			{
				// An ExceptionEx, such as the unknown-peer case, keeps its own message. Any other
				// error is reported with the generic invalid-file message under the file's name.
				ExceptionWrapper.Show(new ExceptionEx(Path.GetFileName(path), ex is ExceptionEx ? ex.Message : RC.Messages.InvalidfssFile), null, RC.Exceptions.Open);
				return false;
			}
			#endregion
		}
	}
	#endregion


	#region Search Criteria classes
	/// <summary>
	/// Identifies one condition by the pair (property type, index). The same index means different
	/// conditions for different types, for example 6 is "between" for Number but "this week" for
	/// DateTime.
	/// </summary>
	internal class CriteriaCondition
	{
		public	eSchemaPropSpecType Type;
		public	int Index;

		public CriteriaCondition(eSchemaPropSpecType type, int index)
		{
			this.Type = type;
			this.Index = index;
		}

		/// <summary>
		/// True unless the condition needs no operand: Text/Memo index 3, every YesNo/TrueFalse
		/// condition, and DateTime conditions other than the user-date ones (11–14). Number and any
		/// type not listed always return true.
		/// </summary>
		public bool HasValue
		{
			get
			{
				bool	ret = true;
				switch(this.Type)
				{
					case eSchemaPropSpecType.Text:
					case eSchemaPropSpecType.Memo:
						if (this.Index == 3) ret = false;
						break;

					case eSchemaPropSpecType.YesNo:
					case eSchemaPropSpecType.TrueFalse:
						ret = false;
						break;

					case eSchemaPropSpecType.DateTime:
						if (this.Index != 11 && this.Index != 12 && this.Index != 13 && this.Index != 14) ret = false;
						break;
				}
				return ret;
			}
		}

		/// <summary>
		/// Only the two "between" conditions, Number 6 and DateTime 14, use a second bound. These
		/// are the cases where RDQL reads ToValue.
		/// </summary>
		public bool HasToValue
		{
			get
			{	
				bool	ret = false;
				switch(this.Type)
				{
					case eSchemaPropSpecType.Number:
						if (this.Index == 6) ret = true;
						break;
					
					case eSchemaPropSpecType.DateTime:
						if (this.Index == 14) ret = true;
						break;
				}
				return ret;
			}
		}

		/// <summary>
		/// Delegates to the shared CriteriaConditions lookup, so the text shown matches the type
		/// and index pair.
		/// </summary>
		public override string ToString()
		{
			return CriteriaConditions.GetCriteriaConditionStringOf(this.Type, this.Index);
		}
	}
	#endregion
}
