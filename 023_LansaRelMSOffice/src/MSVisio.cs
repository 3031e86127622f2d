/*
 * Adapts a running Visio application object to the IOfficeSupport interface, so shared add-in code
 * can read and set document properties, open, insert, save, export and close documents, and find
 * command bar controls. Every member works on the COM application object passed to the
 * constructor, mostly through its ActiveDocument and ActivePage. Save formats come from a list
 * built by the SaveDialogFilter getter, and SaveAsFormatIdx and the two-argument
 * SaveDocumentInLocation index into that same list, so the filter must be requested first.
 * Subscribers register through setter-only handler properties, and InitializeEvents must be called
 * to hook the Visio events that raise them.
 */
namespace LansaRel.MSOffice
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;
	using System.Collections;
	using Visio;
	using Microsoft.Office.Core;
	using Microsoft.Win32;

	public class MSVisio : IOfficeSupport
	{
		#region var

		/// <summary>
		/// Handlers accumulate through the interface setter. WindowActivated raises this event,
		/// while BeforeDocumentClose only uses its presence as the condition for storing the
		/// toolbar layout.
		/// </summary>
		private event RefreshMenuItemsHandler OnRefreshMenuItems;
		private event DocumentOpenHandler OnDocumentOpen;
		private event DocumentBeforeSaveHandler OnPresentationBeforeSave;

		/// <summary>
		/// Assigned once in the constructor. Members that touch ActiveDocument or ActivePage
		/// outside a try block throw when no document is open.
		/// </summary>
		private Visio.Application applicationObject;

		bool InSave = false;
		bool InFsSave = false;

		/// <summary>
		/// Keeps LansaRelMenu from adding a second popup during this instance's lifetime, even if
		/// the lookup keeps failing.
		/// </summary>
		private bool iMenuAdded = false;

		/// <summary>
		/// Null until SaveDialogFilter runs. Each entry pairs a FormatId (0 saves the document with
		/// SaveAsEx, 1 exports the active page) with a dialog filter string.
		/// </summary>
		private ArrayList SaveTypesList = null;
		#endregion

		#region constructor/destructor

		public MSVisio(object iapplicationobject)
		{
			// The direct cast throws InvalidCastException when the object is not a Visio
			// Application.
			this.applicationObject = (Visio.Application)iapplicationobject;
		}
		#endregion

		#region IOfficeSupport Members

		/// <summary>
		/// Pairs are added in a fixed order, with "Author" read from Creator and "Comments" from
		/// Description, matching the mapping in SetDocumentProperty. The empty catch returns
		/// whatever was added before a failure, so with no active document the list is empty.
		/// </summary>
		ArrayList IOfficeSupport.GetDocumentProperties()
		{
			ArrayList dp = new ArrayList();

			try
			{
				dp.Add(new DictionaryEntry("Title", this.applicationObject.ActiveDocument.Title));
				dp.Add(new DictionaryEntry("Subject", this.applicationObject.ActiveDocument.Subject));
				dp.Add(new DictionaryEntry("Category", this.applicationObject.ActiveDocument.Category));
				dp.Add(new DictionaryEntry("Author", this.applicationObject.ActiveDocument.Creator));
				dp.Add(new DictionaryEntry("Company", this.applicationObject.ActiveDocument.Company));
				dp.Add(new DictionaryEntry("Comments", this.applicationObject.ActiveDocument.Description));
				dp.Add(new DictionaryEntry("Keywords", this.applicationObject.ActiveDocument.Keywords));
				dp.Add(new DictionaryEntry("Manager", this.applicationObject.ActiveDocument.Manager));
			}
			catch {}

			return dp;
		}

		void IOfficeSupport.SetDocumentProperty(object Name, object Value)
		{
			try
			{
				// Only these two display names differ from Visio property names. Any other name
				// goes through InvokeMember and must match a Document property exactly (for
				// example "Title" or "Manager"). Errors, including an unknown name or a null Name,
				// are swallowed.
				if (Name.ToString() == "Author")
				{
					this.applicationObject.ActiveDocument.Creator = Value.ToString();
				}
				else if (Name.ToString() == "Comments")
				{
					this.applicationObject.ActiveDocument.Description = Value.ToString();
				}
				else
				{
					this.applicationObject.ActiveDocument.GetType().InvokeMember(Name.ToString(), BindingFlags.SetProperty, null, this.applicationObject.ActiveDocument, new object[]{Value});
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// When Version equals "11.0", the value is read late-bound from
		/// Settings.RecentFilesListSize. Otherwise it comes from the MaxRecentFiles registry value,
		/// with "4" when the value is absent. A missing key leaves RegKey null, so the call throws
		/// and the catch returns 4.
		/// </summary>
		int IOfficeSupport.RecentsCount
		{
			get
			{
				try
				{
					object vSettings;

					if (this.applicationObject.Version == "11.0")
					{
						vSettings = this.applicationObject.GetType().InvokeMember("Settings", BindingFlags.GetProperty, null, this.applicationObject, new object[]{});
						return (int)vSettings.GetType().InvokeMember("RecentFilesListSize", BindingFlags.GetProperty, null, vSettings, new object[]{});
					}
					else
					{
						using (RegistryKey RegKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Visio\application"))
						{
							return Convert.ToInt32(RegKey.GetValue("MaxRecentFiles", "4"));
						}
					}
				}
				catch{}

				return 4;
			}
		}

		string[] IOfficeSupport.OpenDocList
		{
			get
			{
				// The array is sized from Count, and the loop fills it with full paths in the
				// collection's enumeration order.
				string[] filelist = new string[this.applicationObject.Documents.Count];

				int idx = 0;
				System.Collections.IEnumerator enu = this.applicationObject.Documents.GetEnumerator();
				while (enu.MoveNext())
				{
					filelist[idx++] = ((Document)enu.Current).FullName;
				}

				return filelist;
			}
		}

		void IOfficeSupport.RemoveFromRecentFiles(string path)
		{
		}

		string IOfficeSupport.Name
		{
			get
			{
				return this.applicationObject.ProductName;
			}
		}

		object IOfficeSupport.LansaRelMenu
		{
			get
			{
				try
				{
					// The indexer throws when the popup is absent, and the catch then creates it.
					return ((CommandBars)this.applicationObject.CommandBars)["Menu Bar"].Controls["LansaRel"];
				}
				catch
				{
					if (iMenuAdded == false)
					{
						CommandBarPopup cbPopup;
						// Adds a non-temporary popup before position 7 on the menu bar. The tag
						// "MenuFS" lets FindControl locate it later.
						cbPopup = (CommandBarPopup)((CommandBars)this.applicationObject.CommandBars)["Menu Bar"].Controls.Add(MsoControlType.msoControlPopup, Missing.Value, Missing.Value, 7, false);
						cbPopup.Caption = OfficeRC.ContextMenu.LansaRelMenu;
						cbPopup.Tag = "MenuFS";
						iMenuAdded = true;

						//changing the name of the commandbar, in this way the menu is persistent
						cbPopup.CommandBar.NameLocal = "LansaRelMenu";

						return cbPopup;
					}
					else
					{
						// A failed lookup after the menu was already added returns null rather
						// than adding a duplicate.
						return null;
					}
				}
			}
		}

		object IOfficeSupport.LansaRelBar
		{
			get
			{
				try
				{
					// The toolbar name comes from a resource string. Any lookup failure yields
					// null, which callers such as BeforeDocumentClose must handle.
					return ((CommandBars)this.applicationObject.CommandBars)[Explorer.RC.MainLayout.LansaRel];
				}
				catch
				{
					return null;
				}
			}
		}

		string[] IOfficeSupport.OpenDialogFilter
		{
			get
			{
				// Each entry has the form "description|patterns", and the first entry combines all
				// native Visio formats.
				return new string[]{
							"All Visio Files|*.vsd;*.vss;*.vst;*.vsw;*.vdx;*.vsx;*.vtx",
							"Drawing|*.vsd;*.vdx",
							"Stencil|*.vss;*.vsx",
							"Template|*.vst;*.vtx",
							"Workspace|*.vsw",
							"Scalable Vector Graphics|*.svg;*.svgz",
							"AutoCAD Drawing|*.dwg;*.dxf",
							"Compressed Enhanced Metafile|*.emz",
							"Enhanced Metafile|*.emf",
							"Graphics Interchange Format|*.gif",
							"JPEG File Interchange Format|*.jpg",
							"Portable Network Graphics|*.png",
							"Tag Image File Format|*.tif",
							"Windows Bitmap|*.bmp;*.dib",
							"Windows Metafile|*.wmf"};
			}
		}

		string[] IOfficeSupport.SaveDialogFilter
		{
			get
			{
				// The list is built lazily on first use. SaveAsFormatIdx and
				// SaveDocumentInLocation index into it, so this getter has to run before them.
				// Until then SaveAsFormatIdx falls to 0 through its catch, and a typeIdx other
				// than -1 throws.
				if (SaveTypesList == null)
				{
					SaveTypesList = new ArrayList();
					SaveTypesList.AddRange(new SaveTypeInfo[]{
								new SaveTypeInfo(0, "Drawing|*.vsd"), 
								new SaveTypeInfo(0, "Stencil|*.vss"), 
								new SaveTypeInfo(0, "Template|*.vst"),
								new SaveTypeInfo(0, "XML Drawing|*.vdx"), 
								new SaveTypeInfo(0, "XML Stencil|*.vsx"), 
								new SaveTypeInfo(0, "XML Template|*.vtx"),
								new SaveTypeInfo(1, "Scalable Vector Graphics|*.svg"),
								new SaveTypeInfo(1, "Scalable Vector Graphics - Compressed|*.svgz"),
								new SaveTypeInfo(1, "AutoCAD Drawing|*.dwg"),
								new SaveTypeInfo(1, "AutoCAD Interchange|*.dxf"),
								new SaveTypeInfo(1, "Web Page|*.htm;*.html"),
								new SaveTypeInfo(1, "Compressed Enhanced Metafile|*.emz"),
								new SaveTypeInfo(1, "Enhanced Metafile|*.emf"),
								new SaveTypeInfo(1, "Graphics Interchange Format|*.gif"),
								new SaveTypeInfo(1, "JPEG File Interchange Format|*.jpg"),
								new SaveTypeInfo(1, "Portable Network Graphics|*.png"),
								new SaveTypeInfo(1, "Tag Image File Format|*.tif"),
								new SaveTypeInfo(1, "Windows Bitmap|*.bmp;*.dib"),
								new SaveTypeInfo(1, "Windows Metafile|*.wmf")
							});
				}

				// Descriptions are copied in list order, so a filter index chosen in the dialog
				// equals the matching SaveTypesList index.
				string[] saveDialogFilter = new string[SaveTypesList.Count];
				for (int idx = 0; idx < SaveTypesList.Count; idx++)
				{
					saveDialogFilter[idx] = ((SaveTypeInfo)SaveTypesList[idx]).Description;
				}

				return saveDialogFilter;
			}
		}

		string IOfficeSupport.ActiveDocumentFullName
		{
			get
			{
				return this.applicationObject.ActiveDocument.FullName;
			}
		}

		string IOfficeSupport.ActiveDocumentPath
		{
			get
			{
				return this.applicationObject.ActiveDocument.Path;
			}
		}

		string IOfficeSupport.ActiveDocumentName
		{
			get
			{
				return this.applicationObject.ActiveDocument.Name;
			}
		}

		bool IOfficeSupport.ActiveDocumentReadOnly
		{
			get
			{
                // Visio exposes ReadOnly as a number, and any non-zero value counts as read-only.
                if (((Document)applicationObject.ActiveDocument).ReadOnly == 0)
                    return false;
                else 
                    return true;
			}
		}

		bool IOfficeSupport.ActiveDocumentSaved
		{
			get
			{
				return this.applicationObject.ActiveDocument.Saved;
			}
		}

		bool IOfficeSupport.ActiveDocumentEditMode
		{
			get
			{
				return false;
			}
		}

		string IOfficeSupport.SaveAsFileName
		{
			get
			{
				return this.applicationObject.ActiveDocument.Name;
			}
		}

		int IOfficeSupport.SaveAsFormatIdx
		{
			get
			{
				try
				{
					// Returns the first entry whose description contains the active document's
					// extension. For example, "Plan.vsx" gives ".vsx", found in "XML
					// Stencil|*.vsx", so the result is 4. A name without an extension gives "",
					// which IndexOf finds at 0, so the result is 0. A null list throws and also
					// falls through to 0.
					for (int idx = 0; idx < SaveTypesList.Count; idx++)
					{
						if (((SaveTypeInfo)SaveTypesList[idx]).Description.IndexOf(Path.GetExtension(this.applicationObject.ActiveDocument.Name)) != -1)
						{
							return idx;
						}
					}
				}
				catch
				{
				}

				return 0;
			}
		}

		void IOfficeSupport.CompareAndMerge(string filepath, bool compare)
		{
		}

		void IOfficeSupport.InsertFile(string filepath, InsertFileType filetype)
		{
			try
			{
				// Picture files go through Page.Import. Every other InsertFileType is passed to
				// InsertFromFile with flags 0. Failures are shown in a message box instead of
				// being thrown.
				switch (filetype)
				{
					case InsertFileType.Picture:
						this.applicationObject.ActivePage.Import(filepath);
						break;
					default:
						this.applicationObject.ActivePage.InsertFromFile(filepath, 0);
						break;
				}
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message, this.applicationObject.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		object IOfficeSupport.FindOpenDocument(string filepath)
		{
			System.Collections.IEnumerator enu = this.applicationObject.Documents.GetEnumerator();
			while (enu.MoveNext())
			{
				// Compares full paths case-insensitively with ToLower only, so the same file
				// written in another form (relative path or short name) is not matched.
				if(((Document)enu.Current).FullName.ToLower() == filepath.ToLower())
				{
					return enu.Current;
				}
			}

			return null;
		}

		bool IOfficeSupport.OpenDocumentFromLocation(string filepath, bool untitled)
		{
			try
			{
				// An already open document is left as it is, and the method still returns true.
				// Only errors from Open produce the message box and false.
				object opennedDoc = ((IOfficeSupport)this).FindOpenDocument(filepath);
				if (opennedDoc == null)
				{
					this.applicationObject.Documents.Open(filepath);
				}
					
				return true;
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message, this.applicationObject.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
		}

		void IOfficeSupport.SaveDocumentInLocation(string filepath)
		{
			((IOfficeSupport)this).SaveDocumentInLocation(filepath, -1);
		}

		void IOfficeSupport.SaveDocumentInLocation(string filepath,int typeIdx)
		{
			// InSave stays true only for the duration of the save. It is reset in the finally block, so
			// an error during the save does not leave it set.
			InSave = true;
			
			try
			{
				// typeIdx -1 keeps formatId 0, the native save. Otherwise FormatId from
				// SaveTypesList decides: 1 exports the active page only, and 0 uses SaveAsEx with
				// visSaveAsWS. A null list or an out-of-range index throws to the caller after the
				// finally block runs.
				int formatId = 0;
				if (typeIdx != -1)
				{
					formatId = ((SaveTypeInfo)(SaveTypesList[typeIdx])).FormatId;
				}

				if (formatId == 1)
				{
					this.applicationObject.ActivePage.Export(filepath);
				}
				else
				{
					this.applicationObject.ActiveDocument.SaveAsEx(filepath, (short)VisOpenSaveArgs.visSaveAsWS);
				} 
			}
			finally
			{
				InSave = false;
			}
		}

		void IOfficeSupport.SaveAs()
		{
		}

		void IOfficeSupport.SaveActiveDocument()
		{
			try
			{
                // Errors are reported in a message box rather than thrown.
                this.applicationObject.ActiveDocument.Save();
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message, this.applicationObject.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		bool IOfficeSupport.CloseActiveDocument()
		{

			// An unsaved document is saved before closing, not discarded. Exceptions from Save or
			// Close reach the caller; otherwise the method returns true.
			if(this.applicationObject.ActiveDocument.Saved)
			{
				this.applicationObject.ActiveDocument.Close();
			}
			else
			{
				this.applicationObject.ActiveDocument.Save();
				this.applicationObject.ActiveDocument.Close();
			}

			return true;//true=doc chiuso correttamente
		}

		int IOfficeSupport.SaveCopyAs(ref string filepath)
		{
			// When the active document has no file on disk, such as a new drawing, ".vsd" is
			// appended to filepath. No file is written here, and the result is 1 in every case.
			if (!File.Exists(this.applicationObject.ActiveDocument.FullName))
			{
				filepath = filepath + ".vsd";
			}
				
			return 1;
		}

		object IOfficeSupport.FindControl(object index, object tag)
		{
			if (index != null)
			{
				// With an index, only that command bar is searched, recursively and for visible
				// controls only. Without one, all command bars are searched for visible controls.
				return ((CommandBars)this.applicationObject.CommandBars)[index].FindControl(Missing.Value, Missing.Value, tag, true, true);
			}
			else
			{
				return ((CommandBars)this.applicationObject.CommandBars).FindControl(Missing.Value, Missing.Value, tag, true);
			}
		}

		object IOfficeSupport.FindControl(object index, object tag, string parameter)
		{
			if (index != null)
			{
				// With an index, only the first control matching the tag is checked against
				// parameter, and the cast throws if that control is not a button.
				CommandBarButton searchButton = (CommandBarButton)((CommandBars)this.applicationObject.CommandBars)[index].FindControl(Missing.Value, Missing.Value, tag, true, true);
				if (searchButton != null)
				{
					if (searchButton.Parameter == parameter)
					{
						return searchButton;
					}
				}
			}
			else
			{
				// Without an index, every visible button with the tag is checked, and the first
				// whose Parameter matches is returned.
				CommandBarControls searchButtons = ((CommandBars)this.applicationObject.CommandBars).FindControls(MsoControlType.msoControlButton, Missing.Value, tag, true);

				if (searchButtons != null)
				{
					IEnumerator enu = searchButtons.GetEnumerator();
					while (enu.MoveNext())
					{
						if (((CommandBarButton)enu.Current).Parameter == parameter)
						{
							return enu.Current;
						}
					}
				}
			}

			return null;
		}

		object IOfficeSupport.FindControls(object tag)
		{
			// Passing false for visibility also returns hidden buttons with this tag.
			return ((CommandBars)this.applicationObject.CommandBars).FindControls(MsoControlType.msoControlButton, Missing.Value, tag, false);
		}

		void IOfficeSupport.OnBeginShutdown()
		{
		}

		void IOfficeSupport.InitializeEvents()
		{
			// Each call adds another set of handlers, so calling this more than once raises each
			// event repeatedly.
			this.applicationObject.WindowActivated += new EApplication_WindowActivatedEventHandler(WindowActivated);
			this.applicationObject.BeforeDocumentClose += new EApplication_BeforeDocumentCloseEventHandler(BeforeDocumentClose);
			this.applicationObject.DocumentOpened += new EApplication_DocumentOpenedEventHandler(DocumentOpened);
		}

		private void WindowActivated(Window Window)	
		{
			if (this.OnRefreshMenuItems != null)
			{
				// Raised with Active for any window activation, whichever window it is.
				this.OnRefreshMenuItems(WindowActivation.Active);
			}
		}

		private void BeforeDocumentClose(Document doc)
		{
			if (this.OnRefreshMenuItems != null)
				if (this.applicationObject.Documents.Count == 1 ) // nessun file aperto
				{
					try
					{
						if (this.applicationObject.Version == "11.0")
						{
							CommandBar cBar = (CommandBar)((IOfficeSupport)this).LansaRelBar;
							string position =cBar.RowIndex.ToString() + ":" +  cBar.Left.ToString() + ":" + cBar.Top.ToString() + ":" +  System.Convert.ToInt32(cBar.Position).ToString() + ":" +  System.Convert.ToInt32(cBar.Visible).ToString();
                            RegistryKey appkey = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\Office");
							if ( appkey != null ) 
							{
								appkey.SetValue(this.applicationObject.ProductName, position);
								appkey.Close();
							}
						}
					}
					catch
					{
					}
				}
				
		}		
		RefreshMenuItemsHandler IOfficeSupport.OnRefreshMenuItems
		{
			set
			{
				// Each assignment adds a handler with +=, and the interface offers no way to
				// remove one.
				this.OnRefreshMenuItems += value;
			}
		}

		DocumentOpenHandler IOfficeSupport.OnDocumentOpen
		{
			set
			{
				this.OnDocumentOpen += value;
			}
		}

		private void DocumentOpened(Document doc)	
		{
			if (this.OnDocumentOpen != null)
			{
				// Subscribers receive only the full path of the opened document.
				this.OnDocumentOpen((((Document)doc).FullName));
			}
		}

		DocumentBeforeSaveHandler IOfficeSupport.DocumentBeforeSave
		{
			set
			{
				this.OnPresentationBeforeSave += value;
			}
		}
		#endregion
	}
}
