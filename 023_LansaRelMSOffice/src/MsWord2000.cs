/*
 * Connects a running Word application to the IOfficeSupport contract: it reads and sets document
 * properties, lists open and recent documents, builds file-dialog filters, and opens, saves,
 * copies, compares and inserts files. It also looks up the LansaRel menu, toolbar and their
 * controls. The constructor subscribes this object to Word's COM events and removes duplicate
 * LansaRel controls, and Dispose ends that subscription. Word events reach private handlers, which
 * forward to delegates the caller registers through the IOfficeSupport setters. Three flags
 * (InSave, InFsSave, InBeforeSave) coordinate DocumentBeforeSave with this class's own saves and a
 * deferred version-save timer, and SaveDialogFilter must run before members that index
 * SaveTypesList.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using Extensibility;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core; using Office = Microsoft.Office.Core;
using Word;

namespace LansaRel.MSOffice
{
	/// <summary>
	/// Members that read ActiveDocument outside a try block pass Word's error on to the caller when
	/// no document is open.
	/// </summary>
	public class MsWord2000 : IOfficeSupport, IWordApplicationEvents9, IDisposable
	{
		#region Declarations
		/// <summary>
		/// Word application passed to the constructor; every member reads Word state through it.
		/// </summary>
		private Word.Application applicationObject;
		/// <summary>
		/// True while SaveDocumentInLocation runs its SaveAs, so DocumentBeforeSave does not hand
		/// that save to the version timer.
		/// </summary>
		private bool          InSave;
		/// <summary>
		/// Set by saveVersionTimer_Tick just before it saves; the next DocumentBeforeSave clears it
		/// and lets that one save through unchanged.
		/// </summary>
		private bool        InFsSave;
		/// <summary>
		/// True while DocumentBeforeSave handles a save, and left true after it defers a save to
		/// the version timer; every save attempt in that window is cancelled until the timer tick
		/// clears it.
		/// </summary>
		private bool      InBeforeSave;
		/// <summary>
		/// Makes LansaRelMenu create the popup at most once per instance; later failed lookups
		/// return null instead of adding another popup.
		/// </summary>
		private bool       iMenuAdded;

		/// <summary>
		/// Built lazily by SaveDialogFilter; its order defines the filter indexes that
		/// SaveDocumentInLocation and SaveAsFormatIdx use.
		/// </summary>
		private ArrayList SaveTypesList;
		/// <summary>
		/// Full names of documents whose recent-files entry is deleted when they close;
		/// DocumentBeforeSave fills it and DocumentBeforeClose drains it.
		/// </summary>
		private ArrayList RecentRemoverList = new ArrayList();
		#endregion Declarations

		#region Constructor
		/// <summary>
		/// The argument must be a Word application object, otherwise the cast below throws.
		/// </summary>
		public MsWord2000(object iapplicationobject)
		{
			//Retrieve the Application object
			applicationObject = (Word.Application)iapplicationobject;
			
			//Add the event handlers to listen to Word events 
			if(m_Cookie == 0)
			{
				// Interface id of the event connection point this object subscribes to; Advise
				// stores the subscription key in m_Cookie, which Dispose needs to unsubscribe.
				Guid iid = new Guid("{000209FE-0000-0000-C000-000000000046}");
				IConnectionPointContainer ccp = (IConnectionPointContainer)applicationObject;
				ccp.FindConnectionPoint(ref iid, out this.m_oConnectionPoint);
				m_oConnectionPoint.Advise(this, out m_Cookie);
			}
			
			//Reset FS toolbar and menu items
			if(Global.ResetMenuEnabled)
			{
				//CommandBox
				string[] lst = new string[]{
									"OpenFromFS", "CloseFS", "SaveInFS", "SaveFS", 
									"FinalizeFS", "InsertToFS", "CompareFS", "PropertiesFS", 
									"HelpFS", "WebFS", "Compare2000FS",                        
									"FSRecent0", "FSRecent1", "FSRecent2", "FSRecent3", 
									"FSRecent4", "FSRecent5", "FSRecent6", "FSRecent7", 
									"FSRecent8"
								   };
				// Each name is a control tag searched across all bars, hidden ones included. For
				// every tag the first match is kept and every later match is cleared and deleted,
				// so each tag ends with at most one control.
				for (int ix = 0; ix < lst.Length; ix++ )
				{
					CommandBarControls cbtns = ((Office._CommandBars)applicationObject.CommandBars).FindControls(Missing.Value,Missing.Value,lst[ix],false);
					if (cbtns != null && cbtns.Count > 0)
					{					    
					    // Collections here are 1-based, so starting at 2 skips the control that is
					    // kept.
					    int i = 2;
					    // Indexes 0 to 10 are the non-recent names; only for those is the kept
					    // control's Parameter also cleared, while recent-file slots keep theirs.
					    if (ix < 11) //11 is count of first non-recent buttons
						{
							try
							{						
								cbtns[1].Parameter = "";
							}
							catch{}
						}
					    while (i<=cbtns.Count)
					    {
						    try
						    {					
							    // Tag and Parameter are cleared before Delete(false), which
							    // removes the control permanently rather than for this session
							    // only; any failure just skips that control.
							    cbtns[i].Tag = "";
							    cbtns[i].Parameter = "";
							    cbtns[i].Delete(false);
						    }
						    catch{}
						    i++;
					    }
					}
				}			
			}

		}
		#endregion

		#region Dispose

		/// <summary>
		/// Unsubscribes once; resetting m_Cookie to zero makes later calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if(m_Cookie!=0)
			{
				m_oConnectionPoint.Unadvise(m_Cookie);
				m_oConnectionPoint=null;
				 m_Cookie=0;
			}
		}

		#endregion

		#region Document properties

		/// <summary>
		/// Returns name/value pairs for the active document's built-in properties, read by late
		/// binding. A property whose read throws is skipped, and with no active document the list
		/// is empty.
		/// </summary>
		ArrayList IOfficeSupport.GetDocumentProperties()
		{
			ArrayList dpChilds = new ArrayList();

			try
			{
				foreach(object dp in (IEnumerable)applicationObject.ActiveDocument.BuiltInDocumentProperties)
				{
					try
					{
						dpChilds.Add(new DictionaryEntry(dp.GetType().InvokeMember("Name",BindingFlags.GetProperty,
													null,dp,null),dp.GetType().InvokeMember("Value",
													BindingFlags.GetProperty,null,dp,null)));
					}
					catch{}
				}
			}
			catch{}
			return dpChilds;
		}

		/// <summary>
		/// Sets one built-in property through a late-bound Item assignment indexed by Name; every
		/// failure, including an unknown name, is ignored.
		/// </summary>
		void IOfficeSupport.SetDocumentProperty(object Name, object Value)
		{
			try
			{
				applicationObject.ActiveDocument.BuiltInDocumentProperties.GetType().InvokeMember("Item",
								BindingFlags.SetProperty,null,
								applicationObject.ActiveDocument.BuiltInDocumentProperties,
								new object[]{Name,Value});			
			}
			catch{}
		}
		#endregion

		#region Recent files list

		/// <summary>
		/// Word's configured maximum length of the recent-files list, not the number of entries it
		/// holds now.
		/// </summary>
		int IOfficeSupport.RecentsCount
		{
			get
			{
				return applicationObject.RecentFiles.Maximum;
			}
		}

		#endregion

		#region Open documents list

		/// <summary>
		/// One slot per open document, sized from Count before enumeration and filled with full
		/// names in collection order.
		/// </summary>
		string[] IOfficeSupport.OpenDocList
		{
			get
			{
				string[] retStr = new string[applicationObject.Documents.Count];
				int ix=0;

				System.Collections.IEnumerator enumerator = applicationObject.Documents.GetEnumerator();
				while (enumerator.MoveNext())
				{
					retStr[ix++] = ((Document)enumerator.Current).FullName;
				}
				return retStr;
			}
		}

		#endregion

		#region Work with Recent files list

		/// <summary>
		/// Only the first recent entry is checked; it is deleted when path equals its folder, a
		/// backslash and its name, ignoring case. Example: C:\Docs\A.doc matches Path C:\docs with
		/// Name a.doc.
		/// </summary>
		void IOfficeSupport.RemoveFromRecentFiles(string path)
		{
			try
			{
				string fullRecentFile = applicationObject.RecentFiles.Item(1).Path + "\\" + applicationObject.RecentFiles.Item(1).Name;
				if(path.ToLower() == fullRecentFile.ToLower())
				{
					applicationObject.RecentFiles.Item(1).Delete();
				}
			}
			catch
			{
			}
		}

		#endregion

		#region Menus and Toolbars

		string IOfficeSupport.Name
		{
			get
			{
				return applicationObject.Name;
			}
		}
		
		/// <summary>
		/// Indexing Controls with an absent caption throws, so the catch is how a missing LansaRel
		/// popup is detected.
		/// </summary>
		object IOfficeSupport.LansaRelMenu
		{
			get
			{
				CommandBarPopup fsp;
				try
				{					
					return (CommandBarPopup)applicationObject.CommandBars["Menu Bar"].Controls["LansaRel"];									
				}
				catch
				{
					if (!iMenuAdded)
					{
						// The menu bar is reset to its built-in state, then the popup is inserted
						// before position 7 with Temporary set from Global.RemoveMenuItemsOnExit.
						applicationObject.CommandBars["Menu Bar"].Reset();
						fsp = (CommandBarPopup)applicationObject.CommandBars["Menu Bar"].Controls.Add(
									MsoControlType.msoControlPopup,Missing.Value,Missing.Value,7,Global.RemoveMenuItemsOnExit);
						fsp.Caption = OfficeRC.ContextMenu.LansaRelMenu;
						fsp.Tag = "MenuFS";	
						iMenuAdded = true;
						return fsp;
					}
					return null;
				}
			}
		}

		/// <summary>
		/// Returns the toolbar named by the resource string, or null when the indexer throws
		/// because no such bar exists.
		/// </summary>
		object IOfficeSupport.LansaRelBar
		{
			get
			{
				try
				{
					return applicationObject.CommandBars[OfficeRC.ContextMenu.LansaRelToolbar];
				}
				catch
				{
					return null;
				}
			}
		}
		#endregion

		#region Work with FileDialogs

		/// <summary>
		/// Fixed filters come first, then one entry per converter that can open files. A
		/// converter's space-separated Extensions such as "ext1 ext2" become "*.ext1; *.ext2" after
		/// its format name and a bar.
		/// </summary>
		string[] IOfficeSupport.OpenDialogFilter
		{
			get
			{
				ArrayList filters = new ArrayList();
				filters.AddRange(new object[]{"All Files|*.*",
											  "All Word Documents|*.doc; *.dot; *.htm; *.html; *.url; *.rtf; *.mht; *.mhtml",
											  "Word Documents|*.doc",
											  "Web Pages and Web Archives|*.htm; *.html; *.mht; *.mhtml",
											  "Document Templates|*.dot",
											  "Rich Text Format|*.rtf",
											  "Text Files|*.txt"});
				foreach(FileConverter item in applicationObject.FileConverters)
				{
					if(item.CanOpen)
					{
						filters.Add(item.FormatName+"|*."+item.Extensions.Replace(" ","; *."));
					}
				}
				string[] result = new string[filters.Count];
				filters.CopyTo(0,result,0,filters.Count);
				return result;
			}
		}

		/// <summary>
		/// The list is built on the first call only and then reused. Each entry pairs a
		/// WdSaveFormat or converter SaveFormat with its filter text, and the returned array keeps
		/// that order, so a filter index is also a SaveTypesList index.
		/// </summary>
		string[] IOfficeSupport.SaveDialogFilter
		{
			get
			{
				if(SaveTypesList==null)
				{
					SaveTypesList = new ArrayList();
					SaveTypesList.AddRange(new SaveTypeInfo[]{new SaveTypeInfo((int)Word.WdSaveFormat.wdFormatDocument, "Word Document|*.doc"),
															  new SaveTypeInfo((int)Word.WdSaveFormat.wdFormatHTML, "Web Page|*.htm; *.html"),
															  new SaveTypeInfo((int)Word.WdSaveFormat.wdFormatTemplate, "Document Template|*.dot"),
															  new SaveTypeInfo((int)Word.WdSaveFormat.wdFormatRTF, "Rich Text Format|*.rtf"),
															  new SaveTypeInfo((int)Word.WdSaveFormat.wdFormatText, "Text Only|*.txt"),
															  new SaveTypeInfo((int)Word.WdSaveFormat.wdFormatTextLineBreaks, "Text Only with Line Breaks|*.txt"),
															  new SaveTypeInfo((int)Word.WdSaveFormat.wdFormatDOSText, "MS-DOS Text|*.txt"),
															  new SaveTypeInfo((int)Word.WdSaveFormat.wdFormatDOSTextLineBreaks, "MS-DOS Text with Line Breaks|*.txt"),
															  new SaveTypeInfo((int)Word.WdSaveFormat.wdFormatEncodedText, "Encoded Text|*.txt")});
					foreach(FileConverter item in applicationObject.FileConverters)
					{
						if(item.CanSave)
						{
							SaveTypesList.Add(new SaveTypeInfo(item.SaveFormat,item.FormatName+"|*."+item.Extensions.Replace(" ","; *.")));
						}
					}
				}
				string[] result = new string[SaveTypesList.Count];
				for(int i=0;i<SaveTypesList.Count;i++)
				{
					result[i] = ((SaveTypeInfo)SaveTypesList[i]).Description;
				}
				return result;
			}
		}
		#endregion

		#region Active document info

		string IOfficeSupport.ActiveDocumentFullName
		{
			get
			{
				return applicationObject.ActiveDocument.FullName;
			}
		}

		string IOfficeSupport.ActiveDocumentPath
		{
			get
			{
				return applicationObject.ActiveDocument.Path;
			}
		}

		string IOfficeSupport.ActiveDocumentName
		{
			get
			{
				return applicationObject.ActiveDocument.Name;
			}
		}

		bool IOfficeSupport.ActiveDocumentReadOnly
		{
			get
			{
				return applicationObject.ActiveDocument.ReadOnly;
			}
		}

		bool IOfficeSupport.ActiveDocumentSaved
		{
			get
			{
				return applicationObject.ActiveDocument.Saved;
			}
		}

		bool IOfficeSupport.ActiveDocumentEditMode
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region Save-as info

		/// <summary>
		/// For a document never saved (empty Path), a name is taken from its text: each sentence in
		/// turn is cut at its first character that is not a letter, digit or whitespace. Example:
		/// "Budget Q3: draft" gives "Budget Q3"; a sentence starting with a quote gives "" and the
		/// next is tried. Otherwise the document Name is returned.
		/// </summary>
		string IOfficeSupport.SaveAsFileName
		{
			get
			{
				if(applicationObject.ActiveDocument.Path=="")
				{
					try
					{
						for(int i=1;i<=applicationObject.ActiveDocument.Sentences.Count;i++)
						{
							string text = applicationObject.ActiveDocument.Sentences.Item(i).Text.Trim();
							int j=0;
							for(;j<text.Length;j++)
							{
								if(!Char.IsLetterOrDigit(text[j]) && !Char.IsWhiteSpace(text[j]))
								{
									break;
								}
							}
							text = text.Substring(0,j).Trim();
							if(text!="")
							{
								return text;
							}
						}
					}
					catch
					{}
				}
				return applicationObject.ActiveDocument.Name;
			}
		}
		
		/// <summary>
		/// Position in SaveTypesList whose format id equals the active document's SaveFormat,
		/// defaulting to 0. If SaveDialogFilter has not built the list yet, the access throws and
		/// the catch also yields 0.
		/// </summary>
		int IOfficeSupport.SaveAsFormatIdx
		{
			get
			{
				try
				{
					for(int i=0;i<SaveTypesList.Count;i++)
					{
						if(((SaveTypeInfo)SaveTypesList[i]).FormatId==applicationObject.ActiveDocument.SaveFormat)
						{
							return i;
						}
					}
				}
				catch
				{}
				return 0;
			}
		}
		#endregion

		#region Document manipulations

		/// <summary>
		/// Only the compare case acts: the active document is compared with filepath. With compare
		/// false, or on any Word error, nothing happens.
		/// </summary>
		void IOfficeSupport.CompareAndMerge(string filepath, bool compare)
		{
			try
			{
				if(compare)
				{
					applicationObject.ActiveDocument.Compare(filepath);
				}
			}
			catch
			{}
		}
		
		/// <summary>
		/// Inserts at the current selection. A document with an email author is treated as a mail
		/// message and the file goes in as an attachment. Otherwise the file type picks an embedded
		/// picture, inline file contents or an embedded OLE object, and errors appear in a warning
		/// box titled with the application name.
		/// </summary>
		void IOfficeSupport.InsertFile(string filepath, InsertFileType filetype)
		{
			try
			{
				applicationObject.ScreenRefresh();
				bool iIsEmailDocument = false;
				try
				{
					// Any error while probing Email leaves the flag false, so the plain insert
					// path runs.
					if(applicationObject.ActiveDocument.Email!=null && applicationObject.ActiveDocument.Email.CurrentEmailAuthor!=null)
					{
						iIsEmailDocument = true;
					}
				}
				catch{}
				if(!iIsEmailDocument)
				{
					switch(filetype)
					{
						case InsertFileType.Picture:
							object isLinked = false;
							object saveWithDocument = true;
							object range = Type.Missing;
							// Not linked and saved with the document, so the picture is embedded.
							applicationObject.Selection.InlineShapes.AddPicture(filepath,ref isLinked,ref saveWithDocument,ref range);
							break;
						case InsertFileType.File:
							object range1 = Type.Missing;
							object confirmConversions = true;
							object link = false;
							object attachment = false;
							// ConfirmConversions is true; the contents are inserted, neither
							// linked nor attached.
							applicationObject.Selection.InsertFile(filepath,ref range1,ref confirmConversions,ref link,ref attachment);
							break;
						default:
							object classType = Type.Missing;
							object filename = filepath;
							object iisLinked = false;
							object displayAsIcon = false;
							// Missing fills ClassType and the icon and range arguments; LinkToFile
							// and DisplayAsIcon are false, so the object is embedded and shown as
							// content.
							applicationObject.Selection.InlineShapes.AddOLEObject(ref classType,ref filename,ref iisLinked,ref displayAsIcon,ref classType,ref classType,ref classType,ref classType);
							break;
					}
				}
				else
				{
					object range = Type.Missing;
					object confirmConversions = true;
					object link = false;
					object attachment = true;
					applicationObject.Selection.InsertFile(filepath,ref range,ref confirmConversions,ref link,ref attachment);
				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, applicationObject.Name,
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Matches FullName ignoring case and returns the Document itself, or null when no open
		/// document matches.
		/// </summary>
		object IOfficeSupport.FindOpenDocument(string filepath)
		{
			System.Collections.IEnumerator enumerator = applicationObject.Documents.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if(((Document)enumerator.Current).FullName.ToLower()==filepath.ToLower())
				{
					return enumerator.Current;
				}
			}
			return null;
		}
		
		/// <summary>
		/// In merge mode (Connect.InMerge) the file is merged into the active document instead of
		/// opened. Otherwise the file is opened, or with untitled a new document is created from it
		/// as a template. Returns true on success; open errors are shown to the user, merge errors
		/// are silent, and both return false.
		/// </summary>
		bool IOfficeSupport.OpenDocumentFromLocation(string filepath, bool untitled)
		{
			if(!Connect.InMerge)
			{
				try
				{
					object fName = filepath;
					object Missed = System.Reflection.Missing.Value;
					object readOnly = true;
					if (!untitled)
					{
						object visible = false;
						// By Word's parameter order the fourth argument is AddToRecentFiles and
						// the twelfth is Visible, so the file opens visible and stays off the
						// recent-files list.
						applicationObject.Documents.Open(ref fName,ref Missed,
								ref Missed,ref visible, ref Missed,
								ref Missed, ref Missed, ref Missed, ref Missed,
								ref Missed, ref Missed, ref readOnly);
					}
					else
					{
						// Documents.Add takes Template, NewTemplate, DocumentType and Visible, so
						// filepath serves as the template and the new document is visible.
						applicationObject.Documents.Add(ref fName, ref Missed, ref Missed,ref readOnly);
					}
					return true;
				}
				catch(Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(ex.Message, applicationObject.Name,
						System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Warning);
				}
			}
			else
			{
				try 
				{
					applicationObject.ActiveDocument.Merge(filepath);
					return true;
				}
				catch{}
			}
			return false;
		}
		
		void IOfficeSupport.SaveDocumentInLocation(string filepath)
		{
			((IOfficeSupport)this).SaveDocumentInLocation(filepath, -1);
		}

		/// <summary>
		/// typeIdx -1 leaves the format to Word; any other value indexes SaveTypesList, so
		/// SaveDialogFilter must have run. Errors are rethrown to the caller after InSave is
		/// cleared.
		/// </summary>
		void IOfficeSupport.SaveDocumentInLocation(string filepath, int typeIdx)
		{
			InSave = true;
			bool iDialog = false;
			try
			{
				// The assignment records whether the properties prompt was on; it is switched off
				// so SaveAs shows no properties dialog, and restored after SaveAs returns.
				if(iDialog=applicationObject.Options.SavePropertiesPrompt)
				{
					applicationObject.Options.SavePropertiesPrompt = false;
				}						
			}
			catch{}
			try
			{
				object classType = Type.Missing;
				object Other = false;
				object filename = filepath;
				object saveformat = Type.Missing;

				if (typeIdx != -1)
				{
					saveformat = ((SaveTypeInfo)SaveTypesList[typeIdx]).FormatId;
				}

				// The fifth argument, AddToRecentFiles, is false.
				applicationObject.ActiveDocument.SaveAs(ref filename, ref saveformat, 
								ref classType, ref classType, ref Other, ref classType, ref classType, 
								ref classType, ref classType, ref classType, ref classType);
				if(iDialog)
				{
					applicationObject.Options.SavePropertiesPrompt = true;
				}
			}
			catch
			{
				InSave = false;
				throw;
			}
			InSave = false;
		}

		/// <summary>
		/// Plain save of the active document with errors ignored; saveVersionTimer_Tick calls it
		/// with InFsSave set so DocumentBeforeSave lets it through.
		/// </summary>
		void IOfficeSupport.SaveAs()
		{
			try
			{
				applicationObject.ActiveDocument.Save();
			}
			catch{}
		}

		/// <summary>
		/// Same save, but errors are reported in a warning box.
		/// </summary>
		void IOfficeSupport.SaveActiveDocument()
		{
			try
			{
				applicationObject.ActiveDocument.Save();
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, applicationObject.Name,
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Warning);
			}
		}
		
		/// <summary>
		/// Closes the active document, saving changes, and returns false when the same document is
		/// still active afterwards, meaning the close did not take place. With no document left,
		/// reading ActiveDocument throws, which counts as closed.
		/// </summary>
		bool IOfficeSupport.CloseActiveDocument()
		{
			object saveChanges = true;
			object Missed = System.Reflection.Missing.Value;
			string iName = applicationObject.ActiveDocument.FullName;
			try
			{
				applicationObject.ActiveDocument.Close(ref saveChanges, ref Missed, ref Missed);
			}
			catch{}
			try
			{
				if(iName==applicationObject.ActiveDocument.FullName)
				{
					return false;
				}
			}
			catch{}
			return true;
		}

		/// <summary>
		/// True when any section has a first-page or primary header or footer holding more than one
		/// word or any shape; even-page headers and footers are not examined.
		/// </summary>
		private bool HaveHeaderFooter()
		{
			object objMissing = System.Reflection.Missing.Value; 
			Word.Range doc = applicationObject.ActiveDocument.Range(ref objMissing, ref objMissing);
			for (int ix = 1; ix <= doc.Sections.Count; ix++)
			    {
					if(doc.Sections.Item(ix).Headers.Item(Word.WdHeaderFooterIndex.wdHeaderFooterFirstPage).Range.Words.Count>1
						|| doc.Sections.Item(ix).Footers.Item(Word.WdHeaderFooterIndex.wdHeaderFooterFirstPage).Range.Words.Count>1
						||
						doc.Sections.Item(ix).Headers.Item(Word.WdHeaderFooterIndex.wdHeaderFooterFirstPage).Shapes.Count>0
						|| doc.Sections.Item(ix).Footers.Item(Word.WdHeaderFooterIndex.wdHeaderFooterFirstPage).Shapes.Count>0
						||
						doc.Sections.Item(ix).Headers.Item(Word.WdHeaderFooterIndex.wdHeaderFooterPrimary).Range.Words.Count>1
						|| doc.Sections.Item(ix).Footers.Item(Word.WdHeaderFooterIndex.wdHeaderFooterPrimary).Range.Words.Count>1
						||
						doc.Sections.Item(ix).Headers.Item(Word.WdHeaderFooterIndex.wdHeaderFooterPrimary).Shapes.Count>0
						|| doc.Sections.Item(ix).Footers.Item(Word.WdHeaderFooterIndex.wdHeaderFooterPrimary).Shapes.Count>0)
					{
						return true;
					}
				}

			return false;
		}

		/// <summary>
		/// Returns 0 when a copy was written to filepath, or when the user was warned with
		/// HeaderFooterSendFail. Returns 1 for a saved document with headers or footers, or when
		/// the copy failed. filepath is passed by reference because ".doc" may be appended.
		/// </summary>
		int IOfficeSupport.SaveCopyAs(ref string filepath)
		{
			bool iSaved = applicationObject.ActiveDocument.Saved;
			bool iHasHF = HaveHeaderFooter();
			// An already saved document with a path is saved again. Saved is then read afresh, so
			// only a document with pending changes reaches the warning branch.
			if(iSaved && applicationObject.ActiveDocument.Path!="")
			{
				applicationObject.ActiveDocument.Save();
			}
			if(!applicationObject.ActiveDocument.Saved)
			{
				if(iHasHF)
				{
					MessageBox.Show(OfficeRC.Messages.HeaderFooterSendFail,LansaRel.Explorer.RC.MainLayout.LansaRel,
										MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return 0;
				}
			}
			else if(iHasHF)
			{
				return 1; //strip off headers and footers
			}
			// A document with no file on disk, such as one never saved, gets ".doc" appended to
			// the target path.
			if (!System.IO.File.Exists(applicationObject.ActiveDocument.FullName))
			{
				filepath = filepath + ".doc";
			}
			try
			{
				Document fFrom = applicationObject.ActiveDocument;
				object missing = System.Reflection.Missing.Value;
				object visible = false;
				// The copy is built in a hidden new document (Visible false) by assigning the main
				// story's formatted text, and the view type is copied across.
				Document fTo = applicationObject.Documents.Add(ref missing, ref missing, ref missing, ref visible);
				fTo.Content.FormattedText = fFrom.Content.FormattedText;
				fTo.ActiveWindow.View.Type = fFrom.ActiveWindow.View.Type;
				object isIO = false;
				object name = filepath;
				bool copySaved = false;
				try
				{
					// AddToRecentFiles is false. A failed save leaves copySaved false and the
					// result 1, but the hidden document is still closed without saving.
					fTo.SaveAs(ref name, ref missing, ref missing, ref missing, ref isIO, ref missing, 
									ref missing, ref missing, ref missing, ref missing, ref missing);
					copySaved = true;
				}
				catch{}
				object isNeedSave = WdSaveOptions.wdDoNotSaveChanges;
				fTo.Close(ref isNeedSave, ref missing, ref missing);
				fTo = null;
				fFrom = null;
				return copySaved ? 0 : 1;
			}
			catch
			{
				return 1;
			}
		}

		#endregion

		#region Word Application events

		/// <summary>
		/// Listeners added through the OnRefreshMenuItems setter; raised with Active on window
		/// activation and with Deactive once no documents remain.
		/// </summary>
		private event RefreshMenuItemsHandler OnRefreshMenuItems;

		/// <summary>
		/// Each call adds the four handlers again, so calling it twice delivers every event twice.
		/// </summary>
		void IOfficeSupport.InitializeEvents()
		{
			applicationObject.DocumentOpen += new ApplicationEvents4_DocumentOpenEventHandler(DocumentOpen);
			applicationObject.DocumentBeforeClose += new ApplicationEvents4_DocumentBeforeCloseEventHandler(DocumentBeforeClose);
			applicationObject.WindowActivate += new ApplicationEvents4_WindowActivateEventHandler(WindowActivate);
			applicationObject.WindowDeactivate += new ApplicationEvents4_WindowDeactivateEventHandler(WindowDeactivate);
		}

		private void WindowActivate(Document Doc, Window win)
		{
			if(OnRefreshMenuItems != null)
			{
				OnRefreshMenuItems(WindowActivation.Active);
			}
		}

		
		/// <summary>
		/// Acts only when one document remains: 500 ms later DeactiveTimer_Tick checks the count
		/// again and raises Deactive only if it has dropped to zero.
		/// </summary>
		private void WindowDeactivate(Document Doc, Window win) 
		{
			if(OnRefreshMenuItems != null && applicationObject.Documents.Count == 1)
			{
				Timer DeactiveTimer = new Timer();
				DeactiveTimer.Interval = 500;
				DeactiveTimer.Tick += new EventHandler(DeactiveTimer_Tick);
				DeactiveTimer.Enabled = true;
			}
		}

		/// <summary>
		/// With no index, all bars are searched for tag and the found control's parent bar is kept
		/// in lastBar2. With an index, lastBar2 is searched first; on a miss it is cleared and bar
		/// index is searched.
		/// </summary>
		object IOfficeSupport.FindControl(Object index, Object tag)
		{
			if(index==null)
			{
				object c = ((Office._CommandBars)applicationObject.CommandBars).FindControl(Type.Missing,Type.Missing,tag,false);
				if(c!=null)
				{
					lastBar2 = ((CommandBarButton)c).Parent;
				}
				return c;
			}
			else
			{
				object c1 = null;
				if(lastBar2!=null)
				{
					c1 = lastBar2.FindControl(Type.Missing,Type.Missing,tag,false,true);
				}
				if(c1!=null)
				{
					return c1;
				}
				lastBar2 = null;
				return ((Office._CommandBars)applicationObject.CommandBars)[index].FindControl(Type.Missing,Type.Missing,tag,false,true);
			}
		}
		
		/// <summary>
		/// Finds a button by tag whose Parameter equals parameter. With no index, every matching
		/// button on all bars is checked and the match's bar is cached in lastBar. With an index,
		/// lastBar is tried first, then bar index, and a result is returned only if its Parameter
		/// matches, otherwise null.
		/// </summary>
		object IOfficeSupport.FindControl(Object index, Object tag, string parameter)
		{
			if(index==null)
			{
				Office.CommandBarControls all = ((Office._CommandBars)applicationObject.CommandBars).FindControls(MsoControlType.msoControlButton,Type.Missing,tag,false);
				if(all!=null)
				{
					System.Collections.IEnumerator enumerator = all.GetEnumerator();
					while (enumerator.MoveNext())
					{
						if(((CommandBarButton)enumerator.Current).Parameter==parameter)
						{
							lastBar = ((CommandBarButton)enumerator.Current).Parent;
							return enumerator.Current;
						}
					}
				}
			}
			else
			{
				object c = null;
				if(lastBar != null)
				{
					c = lastBar.FindControl(Type.Missing,Type.Missing,tag,false,true);
				}
				if (c==null || ((CommandBarButton)c).Parameter!=parameter)
				{
					c = ((Office._CommandBars)applicationObject.CommandBars)[index].FindControl(Type.Missing,Type.Missing,tag,false,true);
				}
				else
				{
					return c;
				}
				if(c!=null && ((CommandBarButton)c).Parameter==parameter)
				{
					return c;
				}
			}
			return null;
		}
		
		/// <summary>
		/// All buttons carrying tag across every command bar, hidden ones included.
		/// </summary>
		object IOfficeSupport.FindControls(Object tag)
		{
			return ((Office._CommandBars)applicationObject.CommandBars).FindControls(MsoControlType.msoControlButton,Type.Missing,tag,false);
		}
		
		/// <summary>
		/// Hides the Compare2000 item of the LansaRel popup, ignoring errors when it is absent,
		/// then saves the Normal template only when it has unsaved changes.
		/// </summary>
		void IOfficeSupport.OnBeginShutdown()
		{
			try
			{
				((Office.CommandBarPopup)applicationObject.CommandBars["Menu Bar"].Controls["LansaRel"]).Controls[OfficeRC.ContextMenu.Compare2000].Visible = false;
			}
			catch
			{}
			if(!applicationObject.NormalTemplate.Saved)
			{
				applicationObject.NormalTemplate.Save();
			}
		}
		#endregion

		#region Events from office app

		/// <summary>
		/// The setter adds to the event rather than replacing it, so each assignment registers one
		/// more listener.
		/// </summary>
		RefreshMenuItemsHandler IOfficeSupport.OnRefreshMenuItems
		{
			set
			{
				OnRefreshMenuItems +=value;
			}
		}

		DocumentOpenHandler IOfficeSupport.OnDocumentOpen
		{
			set
			{
				OnDocumentOpen +=value;
			}
		}

		private event DocumentOpenHandler OnDocumentOpen;

		/// <summary>
		/// Forwards the opened document's full name to listeners.
		/// </summary>
		private void DocumentOpen(Document doc)
		{
			if(OnDocumentOpen != null)
			{
				OnDocumentOpen(doc.FullName);
			}
		}

		DocumentBeforeSaveHandler IOfficeSupport.DocumentBeforeSave
		{
			set
			{
				OnDocumentBeforeSave +=value;
			}
		}

		private event DocumentBeforeSaveHandler OnDocumentBeforeSave;
		
		/// <summary>
		/// Decides whether Word may save Doc; setting Cancel true stops the save. It records
		/// LansaRel documents for recent-list cleanup, and defers a Save As on a versioned document
		/// to saveVersionTimer_Tick unless SaveDocumentInLocation started it.
		/// </summary>
		public void DocumentBeforeSave(Document Doc, ref bool SaveAsUI, ref bool Cancel)
		{
			// This save was started by saveVersionTimer_Tick, so it is let through once and the
			// flag is consumed.
			if(InFsSave)
			{
				InFsSave = false;
				return;
			}
			// A deferred version save is pending or another save is being handled, so this one is
			// refused.
			if(InBeforeSave)
			{
				Cancel = true;
				return;
			}
			InBeforeSave = true;
			try
			{
				// Records, once each, documents that came from LansaRel (in fsOpenedDocuments or
				// known to GetLansaRelOdi) whose upper-cased name does not start with
				// Global.DMS_ID.
				if((!RecentRemoverList.Contains(Doc.FullName) && !Doc.FullName.ToUpper().StartsWith(Global.DMS_ID)) 
					&& 
					(Global.fsOpenedDocuments.Contains(Doc.FullName) || Global.GetLansaRelOdi(Doc.FullName)!=null))
				{
					RecentRemoverList.Add(Doc.FullName);
				}
			}
			catch{}
			if(!InSave)
			{
				// The Windows Forms timer fires after 1 s on the UI thread, after this handler has
				// returned. InBeforeSave stays true until then, so repeated attempts are
				// cancelled.
				if(SaveAsUI && Global.fsOpenedVersions.Contains(Doc.FullName) && !Global.Enforced)
				{
					Timer saveVersionTimer = new Timer();
					saveVersionTimer.Interval = 1000;
					saveVersionTimer.Tick += new EventHandler(saveVersionTimer_Tick);
					saveVersionTimer.Enabled = true;
					Cancel = true;
					return;
				}
			}
			InBeforeSave = false;
		}

		/// <summary>
		/// The timer is stopped first so it fires once, then Deactive is raised only when Word has
		/// no documents open.
		/// </summary>
		private void DeactiveTimer_Tick(object sender,EventArgs e)
		{
			((Timer)sender).Enabled = false;
			if(OnRefreshMenuItems != null && applicationObject.Documents.Count == 0)
			{
				OnRefreshMenuItems(WindowActivation.Deactive);
			}
		}

		/// <summary>
		/// For a listed document, the first recent entry whose folder, backslash and name equals
		/// its full name is deleted (case-sensitive here). The document then leaves the list even
		/// if the deletion failed.
		/// </summary>
		private void DocumentBeforeClose(Document Doc, ref bool Cancel)
		{
			if(RecentRemoverList.Contains(Doc.FullName))
			{
				try
				{
					for (int i = 1; i <= applicationObject.RecentFiles.Count; i++)
					{
						if(Doc.FullName == applicationObject.RecentFiles.Item(i).Path + "\\" + applicationObject.RecentFiles.Item(i).Name)
						{
							applicationObject.RecentFiles.Item(i).Delete();
							break;
						}
					}
				}
				catch
				{
				}
				RecentRemoverList.Remove(Doc.FullName);
			}
		}


		/// <summary>
		/// Clears the block set by DocumentBeforeSave and stops the timer. When a listener returns
		/// true, the document leaves fsOpenedVersions so later Save As requests pass straight
		/// through. Otherwise, or with no listener, the active document is saved normally with
		/// InFsSave set so DocumentBeforeSave admits it.
		/// </summary>
		private void saveVersionTimer_Tick(object sender,EventArgs e)
		{
			InBeforeSave = false;
			((Timer)sender).Enabled = false;
			string iName = applicationObject.ActiveDocument.FullName;
			if(OnDocumentBeforeSave!=null && OnDocumentBeforeSave())
			{
				Global.fsOpenedVersions.Remove(iName);
			}
			else
			{
				InFsSave = true;
				((IOfficeSupport)this).SaveAs();
			}
		}

		#endregion

		#region [IWordApplicationEvents9 Members]
		/// <summary>
		/// Simple ComConnector interface
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_oConnectionPoint;
		/// <summary>
		/// Subscription key from Advise; zero means not subscribed, which Dispose checks before
		/// Unadvise.
		/// </summary>
		private int m_Cookie;

		#endregion [IWordApplicationEvents9 Members]

		/// <summary>
		/// Bar of the last control found by the two-argument FindControl; searched first on indexed
		/// lookups.
		/// </summary>
		private CommandBar lastBar2;
		/// <summary>
		/// Bar of the last control found by the three-argument FindControl, used the same way.
		/// </summary>
		private CommandBar lastBar;
	}
}
