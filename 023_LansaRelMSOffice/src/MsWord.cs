/*
 * Adapts a running Word application to the IOfficeSupport contract, so the add-in's menus, file
 * dialogs and open, save and insert flows can drive Word documents. The constructor advises this
 * object as a sink on a Word connection point and can strip duplicate add-in menu controls;
 * Dispose undoes the advise. InitializeEvents attaches further handlers that pass window
 * activation, document open and pre-save events on to delegates the caller supplies through
 * write-only properties. The flags InSave, InFsSave and InBeforeSave are shared by
 * SaveDocumentInLocation, DocumentBeforeSave and a timer callback, so that saves started by this
 * class are not intercepted again. SaveDialogFilter builds and caches the list that
 * SaveAsFormatIdx and SaveDocumentInLocation index into, so it has to be read before a format
 * index is used.
 */
using System;
using System.IO;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;

using LansaRel;
using LansaRel.Explorer;
using Office = LansaRel.MSOffice;

namespace LansaRel.MSOffice
{
	/// <summary>
	/// Implements the Word application event interface so the instance can be passed to Advise as
	/// its own sink, and IDisposable so that subscription can be released.
	/// </summary>
	public class MsWord : IOfficeSupport, IWordApplicationEvents10, IDisposable
	{
		public MsWord(object iapplicationobject)
		{
			this.applicationObject = (Microsoft.Office.Interop.Word.Application)iapplicationobject;
			
			// A zero cookie means no advise is active; Advise replaces it with the connection id
			// that Dispose later hands to Unadvise.
			if(this.m_Cookie == 0)
			{
				// The connection point is looked up by this interface id; the cast below throws if
				// the application object is not an IConnectionPointContainer.
				Guid cpId = new Guid("{000209FE-0000-0000-C000-000000000046}");
				System.Runtime.InteropServices.ComTypes.IConnectionPointContainer cpc;
				cpc = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) applicationObject; 
				cpc.FindConnectionPoint(ref cpId, out this.m_oConnectionPoint);
				this.m_oConnectionPoint.Advise(this, out this.m_Cookie);
			}

			// When enabled, removes duplicate add-in controls from Word's command bars, keeping
			// only the first match for each tag.
			if(Global.ResetMenuEnabled)
			{
				string[] FS_MENUS = new string[]{"OpenFromFS","CloseFS","SaveInFS","SaveFS","FinalizeFS","InsertToFS","CompareFS","PropertiesFS","HelpFS","WebFS","FSRecent0","FSRecent1",
													"FSRecent2","FSRecent3","FSRecent4","FSRecent5","FSRecent6","FSRecent7","FSRecent8"};

				for(int j = 0; j < FS_MENUS.Length; j++)
				{
					Microsoft.Office.Core.CommandBarControls cbcs = applicationObject.CommandBars.FindControls(Missing.Value, Missing.Value, FS_MENUS[j], false);

					if(cbcs != null && cbcs.Count > 0)
					{
						// Index 1, the first match, is kept; only matches from index 2 upward are
						// cleared and deleted.
						int start = 2;

						// The first ten tags are the command entries before the FSRecent ones, and
						// only for them does the kept control also get its Parameter cleared.
						if(j < 10)
						{
							try
							{
								cbcs[1].Parameter = ""; // remove reference to controlsink
							}
							catch
							{
							}
						}

						for(int i = start; i <= cbcs.Count; i++)
						{
							try
							{
								// Tag and Parameter are cleared before Delete, and each control
								// has its own try, so one failure does not stop the loop.
								cbcs[i].Tag = "";
								cbcs[i].Parameter = "";
								cbcs[i].Delete(false);
							}
							catch
							{
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Unadvises only while a cookie is held, then zeroes it, so a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if(this.m_Cookie != 0)
			{
				this.m_oConnectionPoint.Unadvise(this.m_Cookie);
				this.m_oConnectionPoint = null;
				this.m_Cookie = 0;
			}
		}

		#region IOfficeSupport Members

		/// <summary>
		/// Reads Name and Value of each built-in property late-bound through reflection and returns
		/// them as DictionaryEntry pairs. A property whose read throws is skipped, and if the
		/// collection cannot be reached the list comes back empty.
		/// </summary>
		ArrayList Office.IOfficeSupport.GetDocumentProperties()
		{
			ArrayList docprops = new ArrayList();
			try
			{
				object docbuiltin = applicationObject.ActiveDocument.BuiltInDocumentProperties;
				foreach(Object o in (IEnumerable) docbuiltin)
				{
					try
					{
						Type oType = o.GetType(); 
						object docpropvalue = oType.InvokeMember("Value",
							BindingFlags.GetProperty, null, o, new Object[0] ); 
						object docpropname = oType.InvokeMember("Name",
							BindingFlags.GetProperty, null, o, new Object[0] ); 

						docprops.Add(new DictionaryEntry(docpropname,docpropvalue));
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
			return docprops;
		}

		/// <summary>
		/// Invokes the indexed Item property with Name as the index and Value as the new value; any
		/// failure is swallowed.
		/// </summary>
		void Office.IOfficeSupport.SetDocumentProperty(object Name, object Value)
		{
			try
			{
				Type oType = applicationObject.ActiveDocument.BuiltInDocumentProperties.GetType();
				
				oType.InvokeMember("Item", BindingFlags.SetProperty, null, 
					applicationObject.ActiveDocument.BuiltInDocumentProperties, new Object[] {Name, Value});
				
			}
			catch
			{
			}
		}

		private event RefreshMenuItemsHandler OnRefreshMenuItems;

		private event DocumentOpenHandler OnDocumentOpen;

		private event DocumentBeforeSaveHandler OnDocumentBeforeSave;


		int Office.IOfficeSupport.RecentsCount
		{
			get
			{
				// This is the configured maximum length of Word's recent files list, not the
				// number of entries it currently holds.
				return applicationObject.RecentFiles.Maximum;

			}
		}

		string[] Office.IOfficeSupport.OpenDocList
		{
			get
			{
				// The array is sized from Count before enumerating and filled in enumeration
				// order.
				string[] items = new string[applicationObject.Documents.Count];
				int i = 0;

				System.Collections.IEnumerator  e = applicationObject.Documents.GetEnumerator();
				while(e.MoveNext())
				{
					items[i++] = ((Document)e.Current).FullName;
				}

				return items;
			}
		}

		void Office.IOfficeSupport.RemoveFromRecentFiles(string path)
		{

			try
			{
				// Only the first recent entry is checked; its path is rebuilt from Path and Name
				// joined by a backslash and compared case-insensitively.
				string FullRecentFile = applicationObject.RecentFiles[1].Path + "\\" + applicationObject.RecentFiles[1].Name;

				if(path.ToLower() == FullRecentFile.ToLower())
				{
					applicationObject.RecentFiles[1].Delete();
				}
			}
			catch
			{
			}
		}

		string Office.IOfficeSupport.Name
		{
			get
			{
				return applicationObject.Name;
			}
		}
		/// <summary>
		/// True once this instance has created or adopted the add-in menu; after that, LansaRelMenu
		/// never adds another popup.
		/// </summary>
		bool iMenuAdded = false;
		object Office.IOfficeSupport.LansaRelMenu
		{
			get
			{

				Microsoft.Office.Core.CommandBarPopup lansaRelMenu = null;

				//look for LansaRel menu
				try
				{
					// The indexer throws when no control captioned LansaRel exists, and the empty
					// catch then falls through to creation.
					lansaRelMenu = (Microsoft.Office.Core.CommandBarPopup)applicationObject.CommandBars["Menu Bar"].Controls["LansaRel"];
					// A popup captioned "LansaRel" whose bar is not named "LansaRelMenu" is a
					// leftover and is deleted before a new one is made.
					if(iMenuAdded || lansaRelMenu.CommandBar.Name == "LansaRelMenu")
					{
						iMenuAdded = true;
						return lansaRelMenu;
					}
					else
					{
						lansaRelMenu.Delete(false);
						lansaRelMenu = null;
					}
				}
				catch{}

				// Reaching here with iMenuAdded true means the lookup failed after the menu was
				// adopted, so null is returned instead of adding a second popup. Otherwise a popup
				// is added before position 7, temporary when Global.RemoveMenuItemsOnExit is set.
				if(!iMenuAdded)
				{
					//LansaRel menu not found... add it
					lansaRelMenu = (Microsoft.Office.Core.CommandBarPopup)applicationObject.CommandBars["Menu Bar"].Controls.Add(
						MsoControlType.msoControlPopup,Missing.Value,Missing.Value,7,Global.RemoveMenuItemsOnExit);

					lansaRelMenu.Caption = OfficeRC.ContextMenu.LansaRelMenu;
					lansaRelMenu.Tag = "MenuFS";
					iMenuAdded = true;


					// Any other bar already holding the name "LansaRelMenu" is renamed with a
					// random suffix of 0 to 998, so the name below points only to the new popup's
					// bar.
					try
					{
						Random r = new Random();
						applicationObject.CommandBars["LansaRelMenu"].NameLocal = lansaRelMenu.CommandBar.NameLocal + r.Next(999).ToString();
					}
					catch{}

					// Set after any older holder of the name was renamed, so only the new popup's
					// bar carries the name the lookup above checks.
					lansaRelMenu.CommandBar.NameLocal = "LansaRelMenu";

					return lansaRelMenu;
				}
				else
				{
					return null;
				}
			}
		}

		object Office.IOfficeSupport.LansaRelBar
		{
			get
			{

				object fsBar = null;
				try
				{
					// Looked up by the toolbar caption from resources; a missing bar throws and
					// yields null.
					fsBar = applicationObject.CommandBars[OfficeRC.ContextMenu.LansaRelToolbar];
					return fsBar;
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Each entry is "Description|patterns". Dialog filters are 1-based, hence i+1, and their
		/// comma separators become semicolons.
		/// </summary>
		string[] Office.IOfficeSupport.OpenDialogFilter
		{
			get
			{
				ArrayList iFilters = new ArrayList();
				Microsoft.Office.Core.FileDialog oFileDialog = applicationObject.get_FileDialog(MsoFileDialogType.msoFileDialogOpen);
				for(int i = 0;i < oFileDialog.Filters.Count;i++)
				{

					iFilters.Add(oFileDialog.Filters.Item(i+1).Description + "|" + 
						oFileDialog.Filters.Item(i+1).Extensions.Replace(",",";"));

				}

				System.Collections.IEnumerator  e = applicationObject.FileConverters.GetEnumerator();
				while(e.MoveNext())
				{
					if(((FileConverter)e.Current).CanOpen)
					{
						// Converter extensions are space-separated: "wpd doc" becomes "*." + "wpd;
						// *.doc", giving "*.wpd; *.doc".
						iFilters.Add( ((FileConverter)e.Current).FormatName + "|*." + ((FileConverter)e.Current).Extensions.Replace(" ","; *.") );
					}
				}

				string[] result = new string[iFilters.Count];
				iFilters.CopyTo(0,result,0,iFilters.Count);
				return result;
			}
		}

		/// <summary>
		/// Maps an exact pattern string, after commas were turned into semicolons, to a save format
		/// id through parallel arrays. For example "*.mht, *.mhtml" becomes "*.mht; *.mhtml" and
		/// returns 9; any other spelling returns -1.
		/// </summary>
		private int GetFormatId(string ext)
		{
			string[] toMatch = new string[]{
												  "*.doc",					  //0
												  "*.mht; *.mhtml",			  //9
												  "*.dot",					  //1
												  "*.rtf",					  //6
												  "*.docx",					  //12
												  "*.docm",					  //13
												  "*.dotx",					  //14
												  "*.dotm",					  //15
												  "*.pdf",					  //17
												  "*.xps"                     //18
											  };

			// result[i] pairs with toMatch[i], so both arrays must keep the same length and order.
			int[] result = new int[]{
										 0,
										 9,
										 1,
										 6,
										 12,
										 13,
										 14,
										 15,
										 17,
										 18
									 };

			for(int i = 0; i < toMatch.Length; i++)
			{
				if(ext == toMatch[i])
				{
					return result[i];
				}
			}
			return -1;
		}
		string[] Office.IOfficeSupport.SaveDialogFilter
		{
			get
			{
				// Built once and cached; later reads only project the descriptions. The index of
				// each returned filter equals its index in SaveTypesList, which SaveAsFormatIdx
				// and SaveDocumentInLocation rely on.
				if(SaveTypesList == null || SaveTypesList.Count == 0)
				{
					//initial list

					SaveTypesList = new ArrayList();

					Microsoft.Office.Core.FileDialog oFileDialog = applicationObject.get_FileDialog(MsoFileDialogType.msoFileDialogSaveAs);
					for(int i = 0;i < oFileDialog.Filters.Count;i++)
					{
						int fileFormatId = GetFormatId(oFileDialog.Filters.Item(i+1).Extensions.Replace(",",";"));

						if( fileFormatId != -1)
						{
							//doc,rtf,mht, dot
							SaveTypesList.Add(new SaveTypeInfo(fileFormatId, oFileDialog.Filters.Item(i+1).Description + "|" + 
								oFileDialog.Filters.Item(i+1).Extensions.Replace(",",";")));
						}

					}

					// These fixed entries are appended after the dialog's filters whether or not
					// the dialog already offered them.
					SaveTypesList.AddRange(new SaveTypeInfo[] { //save as ...
																  new SaveTypeInfo(11,"XML Document|*.xml"),
																  new SaveTypeInfo(8,"Web Page|*.htm; *.html"),
																  new SaveTypeInfo(10,"Web Page, Filtered|*.htm; *.html"),
																  new SaveTypeInfo(2,"Text Only|*.txt"),
																  new SaveTypeInfo(3,"Text Only with Line Breaks|*.txt"),
																  new SaveTypeInfo(4,"MS-DOS Text|*.txt"),
																  new SaveTypeInfo(5,"MS-DOS Text with Line Breaks|*.txt"),
																  new SaveTypeInfo(7,"Encoded Text|*.txt")});


					System.Collections.IEnumerator  e = applicationObject.FileConverters.GetEnumerator();
					while(e.MoveNext())
					{
						if(((FileConverter)e.Current).CanSave)
						{
							// A converter's SaveFormat becomes the format id passed to SaveAs for
							// that entry.
							SaveTypesList.Add(new SaveTypeInfo(((FileConverter)e.Current).SaveFormat, ((FileConverter)e.Current).FormatName + "|*." +((FileConverter)e.Current).Extensions.Replace(" ","; *.")));
						}
					}

				}

				string[] iFiltersList = new string[SaveTypesList.Count];
				for(int i=0;i<SaveTypesList.Count;i++)
				{
					iFiltersList[i] = ((SaveTypeInfo)SaveTypesList[i]).Description;
				}
				return iFiltersList;

			}
		}

		string Office.IOfficeSupport.ActiveDocumentFullName
		{
			get
			{
				return applicationObject.ActiveDocument.FullName;
			}
		}

		string Office.IOfficeSupport.ActiveDocumentPath
		{
			get
			{
				return applicationObject.ActiveDocument.Path;
			}
		}

		string Office.IOfficeSupport.ActiveDocumentName
		{
			get
			{
				return applicationObject.ActiveDocument.Name;
			}
		}

		bool Office.IOfficeSupport.ActiveDocumentReadOnly
		{
			get
			{
				return applicationObject.ActiveDocument.ReadOnly;
			}
		}

		bool Office.IOfficeSupport.ActiveDocumentSaved
		{
			get
			{
				return applicationObject.ActiveDocument.Saved;
			}
		}
        
		bool Office.IOfficeSupport.ActiveDocumentEditMode
		{
			get
			{
				return false;
			}
		}

		string Office.IOfficeSupport.SaveAsFileName
		{
			get
			{
				if(applicationObject.ActiveDocument.Path == "")//new not saved document
				{
					//find best candidate document name (based on first sentence)
					try
					{
						// Sentences are 1-based. Each sentence keeps its leading run of letters,
						// digits and spaces, so "Q3 report: draft" yields "Q3 report". A sentence
						// whose run is empty is skipped, and with no usable sentence the
						// document's Name is returned.
						for(int i = 1; i <= applicationObject.ActiveDocument.Sentences.Count; i++)
						{
							string result = applicationObject.ActiveDocument.Sentences[i].Text;
							result = result.Trim();
							int k = 0;
							for(; k < result.Length; k++)
							{
								if(!Char.IsLetterOrDigit(result[k]) && !Char.IsWhiteSpace(result[k]))
								{
									break;
								}
							}
							result = result.Substring(0,k);
							result = result.Trim();
							if(result != "")
							{
								return result;
							}
						}
					}
					catch{}
				}

				return applicationObject.ActiveDocument.Name;
			}
		}

		/// <summary>
		/// Gives the position of the active document's SaveFormat in the cached list; 0 when
		/// nothing matches or the list has not been built yet.
		/// </summary>
		int Office.IOfficeSupport.SaveAsFormatIdx
		{
			get
			{
				try
				{
					for(int i = 0; i < SaveTypesList.Count; i++)
					{
						if( ((SaveTypeInfo)SaveTypesList[i]).FormatId == this.applicationObject.ActiveDocument.SaveFormat)
						{
							return i;
						}
					}
				}
				catch
				{
				}
				return 0;
			}
		}

		void Office.IOfficeSupport.CompareAndMerge(string filepath,bool compare)
		{
		}


		void Office.IOfficeSupport.InsertFile(string filepath, InsertFileType filetype)
		{
			try
			{
				bool inMail = false;
				// Email or its author may throw outside the e-mail editor, which leaves inMail
				// false.
				try
				{
					if(applicationObject.ActiveDocument.Email != null && applicationObject.ActiveDocument.Email.CurrentEmailAuthor != null)
					{
						inMail = true;
					}
				}
				catch
				{
				}

				if(inMail == false)
				{
					switch(filetype)
					{
					// Positional arguments: the picture is not linked, is saved with the document
					// and goes at the selection.
					case InsertFileType.Picture:

						object optFALSE = false;
						object optTRUE = true;
						object optMissing = Missing.Value;
						applicationObject.Selection.InlineShapes.AddPicture(filepath, ref optFALSE, ref optTRUE, ref optMissing);
						break;
					// Arguments are positional in Word's InsertFile order (Range,
					// ConfirmConversions, Link, Attachment), so here no range is given,
					// conversions are confirmed, and the file is neither linked nor attached,
					// whatever the local names say.
					case InsertFileType.File:
						object LinkToFile = Missing.Value;
						object ReadOnly = true;
						object Range = false;
						object confirmConversions = false;
						applicationObject.Selection.InsertFile(filepath, ref LinkToFile, ref ReadOnly, ref Range, ref confirmConversions);
						break;
					default:

						object missing = Missing.Value;
						object oleDestination = filepath;
						object FALSE = false;
						// Embeds the file as an OLE object with no class type, neither linked nor
						// shown as an icon.
						applicationObject.Selection.InlineShapes.AddOLEObject(ref missing, ref oleDestination, ref FALSE, ref FALSE, ref missing, ref missing, ref missing, ref missing);
						break;

					}
				}
				else
				{
					object ssubjdoc = Missing.Value;
					object ssubjTRUE = true;
					object ssubjFALSE = false;
					object ssubjConversion = true;


					// Same positional order as above: conversions confirmed, not linked, inserted
					// as an attachment.
					applicationObject.Selection.InsertFile(filepath, ref ssubjdoc, ref ssubjTRUE, ref ssubjFALSE, ref ssubjConversion);
				}
			}
			catch(Exception ex)
			{
				// Any failure is reported in a message box titled with the application name
				// instead of being thrown.
				MessageBox.Show(ex.Message,applicationObject.Name,MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Compares full names case-insensitively and returns the Document object, or null when
		/// none matches.
		/// </summary>
		object Office.IOfficeSupport.FindOpenDocument(string filepath)
		{
			System.Collections.IEnumerator  e = applicationObject.Documents.GetEnumerator();
			while(e.MoveNext())
			{
				if(((Document)e.Current).FullName.ToLower() == filepath.ToLower())
				{
					return e.Current;
				}
			}

			return null;
		}
		bool Office.IOfficeSupport.OpenDocumentFromLocation(string filepath, bool untitled)
		{
			// Connect.InMerge switches from opening the file to merging it into the active
			// document.
			if(!Connect.InMerge)
			{
				try
				{
					object oFilePath = filepath;
					object optMissing = Missing.Value;
					object oTrue = true;
					if(!untitled)
					{
						object oFalse = false;
						// The fourth argument, AddToRecentFiles, is false and the twelfth,
						// Visible, is true.
						applicationObject.Documents.Open(ref oFilePath, ref optMissing, ref optMissing, ref oFalse, ref optMissing, ref optMissing,
							ref optMissing, ref optMissing, ref optMissing, ref optMissing, ref optMissing, ref oTrue, ref optMissing, 
							ref optMissing, ref optMissing);
					}
					else
					{
						// With untitled set the file serves as the template of a new visible
						// document, so the original file stays untouched.
						applicationObject.Documents.Add(ref oFilePath, ref optMissing, ref optMissing, ref oTrue);
					}
					return true;
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message,applicationObject.Name,MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				}
			}
			else
			{
				try
				{
					object optMissing = Missing.Value;
					object mTarget = WdMergeTarget.wdMergeTargetSelected;
					applicationObject.ActiveDocument.Merge(filepath, ref mTarget, ref optMissing,ref optMissing,ref optMissing);
					return true;
				}
				catch
				{
				}
				
			}
			// Reached after a reported open failure or a silent merge failure.
			return false;
			
		}

		/// <summary>
		/// -1 means no format is chosen, so FileFormat stays Missing and Word decides.
		/// </summary>
		void Office.IOfficeSupport.SaveDocumentInLocation(string filepath)
		{
			((IOfficeSupport)this).SaveDocumentInLocation(filepath, -1);
		}

		void Office.IOfficeSupport.SaveDocumentInLocation(string filepath, int typeIdx)
		{
			// Held for the whole save so DocumentBeforeSave, raised by SaveAs, skips the version
			// interception.
			InSave = true;
			bool oldTip = false;
			try
			{
				// The assignment remembers whether the properties prompt was on and turns it off
				// for the save; it is turned back on after SaveAs returns normally.
				if( oldTip = applicationObject.Options.SavePropertiesPrompt)
				{
					applicationObject.Options.SavePropertiesPrompt = false;
				}
			}
			catch
			{
			}

			try
			{
				object optMissing = Missing.Value;
				object optFALSE = false;
				object optFilePath = filepath;
				object fileFormat = Missing.Value;
				if(typeIdx != -1)
				{
					// typeIdx indexes SaveTypesList, so SaveDialogFilter must have built it first.
					fileFormat = ((SaveTypeInfo)SaveTypesList[typeIdx]).FormatId;
				}
				// The fifth argument, AddToRecentFiles, is false.
				applicationObject.ActiveDocument.SaveAs(ref optFilePath, ref fileFormat, ref optMissing, ref optMissing, ref optFALSE,ref optMissing,
					ref optMissing, ref optMissing, ref optMissing, ref optMissing, 
					ref optMissing, ref optMissing, ref optMissing, ref optMissing, ref optMissing, ref optMissing);

				if(oldTip)
				{
					applicationObject.Options.SavePropertiesPrompt = true;
				}
			}
			catch 
			{
				// InSave is cleared before rethrowing so later saves are intercepted normally.
				InSave = false;
				throw;
			}
			InSave = false;
		}
		
		/// <summary>
		/// Saves in place and swallows errors; saveVersionTimer_Tick calls it with InFsSave set.
		/// </summary>
		void Office.IOfficeSupport.SaveAs()
		{
			try
			{
				applicationObject.ActiveDocument.Save();
			}
			catch
			{
								
			}
		}
		void Office.IOfficeSupport.SaveActiveDocument()
		{
			try
			{
				applicationObject.ActiveDocument.Save();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message,applicationObject.Name,MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}
		
		/// <summary>
		/// Closes with SaveChanges true. Returns false when the active document afterwards has the
		/// same full name, meaning the close did not happen; true otherwise, including when no
		/// document is left and ActiveDocument throws.
		/// </summary>
		bool Office.IOfficeSupport.CloseActiveDocument()
		{
			object SaveChanges = true;
			object optMissing = Missing.Value;
			string originalFilename = applicationObject.ActiveDocument.FullName;
			try
			{
				applicationObject.ActiveDocument.Close(ref SaveChanges,ref optMissing, ref optMissing);
			}
			catch
			{
			}

			try 
			{
				if(originalFilename == applicationObject.ActiveDocument.FullName)
				{
					return false;
				}
			}
			catch
			{
			}
			return true;

		}

		/// <summary>
		/// Checks the first-page and primary header and footer of every section for more than one
		/// word or any shape.
		/// </summary>
		private bool HaveHeaderFooter()
		{
			object optMissing = Missing.Value;
			Microsoft.Office.Interop.Word.Range range = applicationObject.ActiveDocument.Range(ref optMissing, ref optMissing);

			for(int i = 1;i <= range.Sections.Count; i++)
			{
				if( range.Sections[i].Headers[WdHeaderFooterIndex.wdHeaderFooterFirstPage].Range.Words.Count > 1 ||
					range.Sections[i].Footers[WdHeaderFooterIndex.wdHeaderFooterFirstPage].Range.Words.Count > 1 ||
					range.Sections[i].Headers[WdHeaderFooterIndex.wdHeaderFooterFirstPage].Shapes.Count > 0 ||
					range.Sections[i].Footers[WdHeaderFooterIndex.wdHeaderFooterFirstPage].Shapes.Count > 0 ||
					range.Sections[i].Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.Words.Count > 1 ||
					range.Sections[i].Footers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.Words.Count > 1 ||
					range.Sections[i].Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Shapes.Count > 0 ||
					range.Sections[i].Footers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Shapes.Count > 0 )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Writes a copy of the body to filepath. Returns 0 when the copy was saved or when the
		/// header/footer message was shown, and 1 when a saved document has headers or footers or
		/// the copy failed.
		/// </summary>
		int Office.IOfficeSupport.SaveCopyAs(ref string filepath)
		{
			bool saved = applicationObject.ActiveDocument.Saved;
			bool codeToExit = HaveHeaderFooter();
			//save before send
			if(saved && applicationObject.ActiveDocument.Path != "")
			{
				applicationObject.ActiveDocument.Save();

			}

			if(applicationObject.ActiveDocument.Saved == false)
			{
				if(codeToExit)
				{
					MessageBox.Show(OfficeRC.Messages.HeaderFooterSendFail,Explorer.RC.MainLayout.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
					return 0;
				}
			}
			else if(codeToExit)
			{
				return 1;
			}
			
			// A document with no file on disk gets ".doc" appended, and the caller sees the change
			// through ref: "report" becomes "report.doc".
			if(!File.Exists(applicationObject.ActiveDocument.FullName))
			{
				filepath = filepath + ".doc";
			}

			try
			{
				Document oldDoc = applicationObject.ActiveDocument;

				object optMissing = System.Reflection.Missing.Value;
				object oVisible = true;
				Document newDocument = applicationObject.Documents.Add(ref optMissing, ref optMissing,ref optMissing, ref oVisible); //create blank new document
                
				
				// Content is the main text story, so only the body and its formatting go to the
				// blank document, with the view type copied as well.
				newDocument.Content.FormattedText = oldDoc.Content.FormattedText;
				newDocument.ActiveWindow.View.Type = oldDoc.ActiveWindow.View.Type;
				
				object oFalse = false;
				object oTempFilePath = filepath;
				bool copySaved = false;
				try
				{
					newDocument.SaveAs(ref oTempFilePath, ref optMissing, ref optMissing, ref optMissing, ref oFalse,ref optMissing,
						ref optMissing, ref optMissing, ref optMissing, ref optMissing, 
						ref optMissing, ref optMissing, ref optMissing, ref optMissing, ref optMissing, ref optMissing);
					copySaved = true;
				}
				catch
				{
				}

				// The temporary document is closed without saving whether or not SaveAs succeeded.
				object closeWithoutSave = WdSaveOptions.wdDoNotSaveChanges; 
				newDocument.Close(ref closeWithoutSave, ref optMissing, ref optMissing);
				newDocument = null;
				oldDoc = null;
				return copySaved ? 0 : 1;
			}
			catch
			{
				return 1;
			}
		}

		/// <summary>
		/// With an index, the bar cached by the null-index branch is searched first; on a miss the
		/// cache is cleared and bar index is searched. Without one, all bars are searched and the
		/// found button's parent bar is remembered.
		/// </summary>
		object Office.IOfficeSupport.FindControl(object index, object tag)
		{
			if(index != null)
			{
				object control = null;
				if(lastBar2 != null)
				{
					control = lastBar2.FindControl(Missing.Value,Missing.Value,tag, false,true);
				}
				if(control != null)
				{
					return control;
				}
				lastBar2 = null;
				return applicationObject.CommandBars[index].FindControl(Missing.Value,Missing.Value,tag, false,true);
			}
			else
			{
				object fd = applicationObject.CommandBars.FindControl(Missing.Value,Missing.Value,tag, false);
				if(fd != null)
				{
					lastBar2 = ((CommandBarButton)fd).Parent;
				}
				return fd;
			}
		}

		CommandBar lastBar2 = null;
		CommandBar lastBar = null;
		/// <summary>
		/// Like FindControl above but also requires a matching Parameter; the null-index branch
		/// walks every button with the tag and caches the first match's bar in lastBar.
		/// </summary>
		object Office.IOfficeSupport.FindControl(object index, object tag, string parameter)
		{
			if(index != null)
			{
				object control = null;
				if(lastBar != null)
				{
					control = lastBar.FindControl(Missing.Value,Missing.Value,tag, false,true);
				}
				if(control == null || ((CommandBarButton)control).Parameter != parameter)
				{
					control = applicationObject.CommandBars[index].FindControl(Missing.Value,Missing.Value,tag, false,true);
				}
				else
				{
					return control;
				}

				if(control != null && ((CommandBarButton)control).Parameter == parameter)
				{
					return control;
				}
			}
			else
			{

				CommandBarControls cs = applicationObject.CommandBars.FindControls(MsoControlType.msoControlButton, Missing.Value,tag,false);

				if(cs != null)
				{
					IEnumerator ie = cs.GetEnumerator();
				
					while(ie.MoveNext())
					{
						if(((CommandBarButton)ie.Current).Parameter == parameter)
						{
							lastBar = ((CommandBarButton)ie.Current).Parent;
							return ie.Current;
						}
					}
				}
			}
			return null;
		}

		object Office.IOfficeSupport.FindControls(object tag)
		{
			return applicationObject.CommandBars.FindControls(MsoControlType.msoControlButton, Missing.Value,tag,false);
		}

		void Office.IOfficeSupport.OnBeginShutdown()
		{
			// Saves the Normal template only when it has unsaved changes.
			if(!applicationObject.NormalTemplate.Saved)
			{
				applicationObject.NormalTemplate.Save();
			}
		}

		/// <summary>
		/// Word's application events reach the handlers below; DocumentBeforeSave comes through the
		/// connection point advised in the constructor.
		/// </summary>
		void Office.IOfficeSupport.InitializeEvents()
		{
			applicationObject.DocumentOpen += new ApplicationEvents4_DocumentOpenEventHandler(DocumentOpen);
			applicationObject.NewDocument += new ApplicationEvents4_NewDocumentEventHandler(NewDocument);
			applicationObject.DocumentBeforeClose += new ApplicationEvents4_DocumentBeforeCloseEventHandler(DocumentBeforeClose);
			applicationObject.WindowActivate += new ApplicationEvents4_WindowActivateEventHandler(WindowActivate);
			applicationObject.WindowDeactivate += new ApplicationEvents4_WindowDeactivateEventHandler(WindowDeactivate);
		}

		private void WindowActivate(Document Doc, Window win)
		{
			if(OnRefreshMenuItems != null)
				OnRefreshMenuItems(WindowActivation.Active);
		}
		private void WindowDeactivate(Document Doc ,Window win)
		{
			// Acts only when the last document's window deactivates; a 500 ms timer rechecks the
			// count after this event returns and raises Deactive only if no document remains.
			if(OnRefreshMenuItems != null && applicationObject.Documents.Count == 1)
			{
				System.Windows.Forms.Timer myTimer = new Timer();
                myTimer.Interval = 500; 
				myTimer.Tick += new EventHandler(DeactiveTimer_Tick);
                myTimer.Enabled = true; 
			}	
		}

		/// <summary>
		/// These setters add with +=, so each assignment adds another handler, and none can be
		/// removed.
		/// </summary>
		RefreshMenuItemsHandler Office.IOfficeSupport.OnRefreshMenuItems
		{
			set
			{
				OnRefreshMenuItems += value;
			}
		}

		DocumentOpenHandler Office.IOfficeSupport.OnDocumentOpen
		{
			set
			{
				OnDocumentOpen += value;
			}
		}


		private void DocumentOpen(Document doc)
		{
			if(OnDocumentOpen != null)
				OnDocumentOpen(doc.FullName);
		}

		DocumentBeforeSaveHandler Office.IOfficeSupport.DocumentBeforeSave
		{
			set
			{
				OnDocumentBeforeSave += value;
			}
		}

		/// <summary>
		/// InFsSave lets exactly one save through, the one issued by saveVersionTimer_Tick. While
		/// InBeforeSave is set, an interception is pending and further saves are cancelled.
		/// Otherwise, documents opened through the add-in, except names starting with
		/// Global.DMS_ID, are recorded for recent-file removal. A Save As on a tracked version,
		/// when not enforced, is cancelled and handed to a 1000 ms timer; InBeforeSave then stays
		/// set until the tick.
		/// </summary>
		public void DocumentBeforeSave(Document Doc, ref bool SaveAsUI, ref bool Cancel)
		{
			if(InFsSave)
			{
                InFsSave = false;
				return;
			}

			if(InBeforeSave)
			{
				Cancel = true;
				return;
			}

			InBeforeSave = true;

			try
			{
				if(!RecentRemoverList.Contains( Doc.FullName ) && !Doc.FullName.ToUpper().StartsWith(Global.DMS_ID))
				{
					if(Global.fsOpenedDocuments.Contains(Doc.FullName) || Global.GetLansaRelOdi(Doc.FullName) != null)
					{
						RecentRemoverList.Add(Doc.FullName);
					}
				}
			}
			catch
			{

			}
			if(!InSave)
			{
				if(SaveAsUI && Global.fsOpenedVersions.Contains(Doc.FullName) && !Global.Enforced )
				{
					System.Windows.Forms.Timer myTimer = new Timer();
					myTimer.Interval = 1000; 
					myTimer.Tick += new EventHandler(saveVersionTimer_Tick);
					myTimer.Enabled = true;

					Cancel = true; //stop the normal save as
					return;
				}
			}

			InBeforeSave = false;
		}

		private void DeactiveTimer_Tick(Object sender, EventArgs e)
		{
			((Timer)sender).Enabled = false;

			if(OnRefreshMenuItems != null && applicationObject.Documents.Count == 0)
				OnRefreshMenuItems(WindowActivation.Deactive);
		}
		private void NewDocument(Document Doc)
		{
			try
			{
				// A new document whose menu bar already holds the add-in popup on the LansaRelMenu
				// bar is left alone; otherwise its menu bar is reset.
				if( ((Microsoft.Office.Core.CommandBarPopup)Doc.CommandBars["Menu Bar"].Controls["LansaRel"]).CommandBar.Name == "LansaRelMenu")
				{
					return;
				}
			}
			catch
			{
			}
			
			try
			{
				Doc.CommandBars["Menu Bar"].Reset();
			}
			catch{}
		}

		private void DocumentBeforeClose(Document Doc, ref bool Cancel)
		{
			// Removes the first recent-files entry matching the document's full name; unlike
			// RemoveFromRecentFiles this comparison is case-sensitive.
			if(RecentRemoverList.Contains(Doc.FullName))
			{
				try
				{
					for(int i=1;i <= applicationObject.RecentFiles.Count;i++)
					{
						if(Doc.FullName == applicationObject.RecentFiles[i].Path + "\\" + applicationObject.RecentFiles[i].Name)
						{
							applicationObject.RecentFiles[i].Delete();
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
		/// Clears the pending flag and stops the timer. If no handler is set or it returns false,
		/// the active document is saved in place with InFsSave set, which DocumentBeforeSave
		/// consumes. If it returns true, the document stops being tracked as an opened version.
		/// </summary>
		private void saveVersionTimer_Tick(Object sender, EventArgs e)
		{
			InBeforeSave = false;
			((Timer)sender).Enabled = false;
			string saveFile = applicationObject.ActiveDocument.FullName;

			//delay so that it doesnt instantly close doc after AsSaveAsUI
			//sendto timer in case user doesnt cancel
			if( !(OnDocumentBeforeSave != null && OnDocumentBeforeSave() ) )
			{
				InFsSave = true;
				((IOfficeSupport)this).SaveAs();
			}
			else
			{
				Global.fsOpenedVersions.Remove(saveFile);
			}

		}
		#endregion

		/// <summary>
		/// Full names added in DocumentBeforeSave and removed in DocumentBeforeClose after their
		/// recent-file entry is deleted.
		/// </summary>
		private ArrayList RecentRemoverList = new ArrayList();

		/// <summary>
		/// Null until SaveDialogFilter first builds it; holds SaveTypeInfo items in dialog-filter
		/// order.
		/// </summary>
		private ArrayList SaveTypesList;

		private Microsoft.Office.Interop.Word.Application applicationObject;

		private bool InSave = false;

		private bool InFsSave = false;

		/// <summary>
		/// Set while a Save As interception waits for saveVersionTimer_Tick.
		/// </summary>
		private bool InBeforeSave = false;

		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_oConnectionPoint;
		/// <summary>
		/// Zero when no connection point advise is active.
		/// </summary>
		private int m_Cookie;
    }
}
