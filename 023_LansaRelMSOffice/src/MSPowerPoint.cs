/*
 * Adapts a running PowerPoint application to the IOfficeSupport interface by wrapping the COM
 * object passed to the constructor. Members read and change the active presentation, list open
 * presentations, build dialog filter strings, find or create command bar controls and insert
 * pictures or OLE objects. SaveDialogFilter fills SaveTypesList on its first read. SaveAsFormatIdx
 * and SaveDocumentInLocation index into that list, so the filter must be read before a typeIdx
 * other than -1 is passed. InitializeEvents hooks PowerPoint events that forward to delegates set
 * through the interface setters. PresentationBeforeSave can cancel a save and start a timer that
 * opens Save As, while the InSave and InFsSave flags keep saves started here from getting that
 * prompt.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;

using Microsoft.Win32;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Office = Microsoft.Office.Core;
using LansaRel.ComDlg32;

using LansaRel;

namespace LansaRel.MSOffice
{
	public class MSPowerPoint:IOfficeSupport
	{
		/// <summary>
		/// Every member reaches PowerPoint through this COM object, so no method works until the
		/// constructor has set it.
		/// </summary>
		private PowerPoint.Application applicationObject;
		/// <summary>
		/// The interface setters add handlers to these delegate fields, and the PowerPoint event
		/// handlers invoke them.
		/// </summary>
		private RefreshMenuItemsHandler refreshMenuItems=null;
		private DocumentOpenHandler documentOpen=null;
		private DocumentBeforeSaveHandler presentationBeforeSave=null;
		/// <summary>
		/// Set only while SaveDocumentInLocation runs, so PresentationBeforeSave skips the
		/// stored-version prompt for that save.
		/// </summary>
		bool InSave=false;
		/// <summary>
		/// Set while the Save As dialog from SaveAs is up, so PresentationBeforeSave returns at
		/// once for the save the dialog runs.
		/// </summary>
		bool InFsSave=false;
		/// <summary>
		/// Makes LansaRelMenu add the popup at most once per instance, even if a later lookup by
		/// name fails.
		/// </summary>
		bool iMenuAdded=false;
		/// <summary>
		/// Filled on the first read of SaveDialogFilter. An entry's position is the typeIdx callers
		/// pass back.
		/// </summary>
		ArrayList SaveTypesList=null;

		#region "* Constructor"

		public MSPowerPoint(object iapplicationobject)
		{
			// The cast throws InvalidCastException if the object is not a PowerPoint application.
			this.applicationObject=(PowerPoint.Application)iapplicationobject;
		}

		#endregion

		#region "* Events"
		private event RefreshMenuItemsHandler OnRefreshMenuItems
		{
			add{refreshMenuItems+=value;}
			remove{refreshMenuItems-=value;}
		}
		
		private event DocumentOpenHandler OnDocumentOpen
		{
			add{documentOpen+=value;}
			remove{documentOpen-=value;}
		}
		
		private event DocumentBeforeSaveHandler OnPresentationBeforeSave
		{
			add{presentationBeforeSave+=value;}
			remove{presentationBeforeSave-=value;}
		}
		#endregion

		#region "* Support for IOfficeSupport"

		ArrayList IOfficeSupport.GetDocumentProperties()
		{
			ArrayList properties=new ArrayList();
			try
			{
				// Properties are read by late-bound reflection. The inner catch skips a property
				// whose Name or Value getter throws, and the outer catch returns an empty list
				// when there is no active presentation.
				foreach(object p in this.applicationObject.ActivePresentation.BuiltInDocumentProperties)
				{
					try
					{
						properties.Add(new DictionaryEntry(
							p.GetType().InvokeMember("Name",System.Reflection.BindingFlags.GetProperty,null,p,new object[]{}),
							p.GetType().InvokeMember("Value",System.Reflection.BindingFlags.GetProperty,null,p,new object[]{})
							));
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
			return properties;
		}

		void IOfficeSupport.SetDocumentProperty(object Name,object Value)
		{
			try
			{
				// Sets the indexed Item property with Name as the index and Value as the new
				// value. Any failure is ignored.
				this.applicationObject.ActivePresentation.BuiltInDocumentProperties.GetType().InvokeMember("Item",System.Reflection.BindingFlags.SetProperty,null,this.applicationObject.ActivePresentation.BuiltInDocumentProperties,new object[]{Name,Value});

			}
			catch
			{
			}
		}

		int IOfficeSupport.RecentsCount
		{
			get
			{
				// The default of 4 stays when the key or its values cannot be read.
				int iRecentsCount=4;
	
				Microsoft.Win32.RegistryKey regKey=null;
				try
				{
					// Keeps the major version, for example "12.0" becomes "12" plus ".0", which
					// opens Office\12.0\PowerPoint\Options.
					string version=this.applicationObject.Version.Substring(0,2)+".0";

					regKey=Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\" + version + @"\PowerPoint\Options");
					if(regKey!=null)
					{
						// If MRUListActive is present and not 1, the count is 0. Otherwise it is
						// SizeOfMRUList, or 4 when that value is absent. A value that is not an
						// int throws, and the catch keeps the earlier count.
						if(regKey.GetValue("MRUListActive")!= null && (int)regKey.GetValue("MRUListActive")!=1)
							iRecentsCount=0;
						else
							iRecentsCount=(int)regKey.GetValue("SizeOfMRUList",4);
					}
				}
				catch
				{
				}
				finally
				{
					if(regKey!=null)
						regKey.Close();
				}

				return iRecentsCount;
			}
		}

		string[] IOfficeSupport.OpenDocList
		{
			get
			{
				// The array is sized from Count before enumerating, and the presentations fill it
				// in enumeration order.
				string[] openDocList=new string[this.applicationObject.Presentations.Count];
				int i=0;

				IEnumerator eWindows=this.applicationObject.Presentations.GetEnumerator();
				while(eWindows.MoveNext())
				{
					openDocList[i++]=((PowerPoint.Presentation)eWindows.Current).FullName;
				}
				return openDocList;
			}
		}

		void IOfficeSupport.RemoveFromRecentFiles(string path)
		{
		}

		string IOfficeSupport.Name
		{
			get
			{
				return this.applicationObject.Name;
			}
		}

		object IOfficeSupport.LansaRelMenu
		{
			get
			{
				Microsoft.Office.Core.CommandBarPopup obj;

				try
				{
					// The indexer throws when no control named "LansaRel" exists, and the catch
					// then creates one.
					return this.applicationObject.CommandBars["Menu Bar"].Controls["LansaRel"];
				}
				catch
				{
					if(!iMenuAdded)
					{
						// Adds a permanent popup before the seventh control of the menu bar. Later
						// calls return null if the name lookup still fails.
						obj=((Microsoft.Office.Core.CommandBarPopup)this.applicationObject.CommandBars["Menu Bar"].Controls.Add(
							Microsoft.Office.Core.MsoControlType.msoControlPopup,System.Reflection.Missing.Value,System.Reflection.Missing.Value,7,false));
						obj.Caption=OfficeRC.ContextMenu.LansaRelMenu;
						obj.Tag="MenuFS";
						iMenuAdded=true;
						return obj;
					}
					else
						return null;
				}
			}
		}

		object IOfficeSupport.LansaRelBar
		{
			get
			{
				try
				{

					// Returns null when no toolbar with that name exists.
					return this.applicationObject.CommandBars[OfficeRC.ContextMenu.LansaRelToolbar];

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
				Microsoft.Office.Core.FileDialog dlg=this.applicationObject.get_FileDialog(Microsoft.Office.Core.MsoFileDialogType.msoFileDialogOpen);
				string[] strDescription=new string[dlg.Filters.Count];

				for(int i=0;i<dlg.Filters.Count;i++)
				{
					// Filters are 1-based. Each entry becomes a WinForms filter pair
					// "Description|*.a;*.b", with commas turned into semicolons.
					strDescription[i]=dlg.Filters.Item(i+1).Description+"|"+dlg.Filters.Item(i+1).Extensions.Replace(",",";");
				}

				return strDescription;
			}
		}

		/// <summary>
		/// Maps a Save As filter's extension string to a PpSaveAsFileType number, or -1 if it is
		/// unsupported. The match is exact after lowercasing, spaces included, for example "*.PPTX"
		/// becomes "*.pptx", which is index 13 and gives 24.
		/// </summary>
		private int GetFormatId(string ext)
		{
			string[] officeext={	"*.htm; *.html","*.mht; *.mhtml","*.pot","*.pps","*.ppa",
								   "*.gif","*.jpg","*.png","*.tif","*.bmp",
								   "*.wmf","*.emf","*.rtf","*.pptx","*.potx",
								   "*.ppsx","*.thmx"};
			int[] OfficeExtMapping={12,20,5,7,8,
								   16,17,18,21,19,
								   15,23,6,24,26,
								   28,31};
			for(int i=0;i<officeext.Length;i++)
				if(ext.ToLower()==officeext[i])
					return OfficeExtMapping[i];

			return -1;
		}

		string[] IOfficeSupport.SaveDialogFilter
		{
			get
			{
				if(SaveTypesList==null)
				{

					//for office 2007 
					SaveTypesList=new ArrayList();

					// True only when Version is exactly "12.0". Any other version takes the
					// non-12.0 branches below.
					bool Version2000=(applicationObject.Version=="12.0");				 
					if(!Version2000)
						SaveTypesList.AddRange(new SaveTypeInfo[]{new SaveTypeInfo(1,"Presentation|*.ppt")});

					Microsoft.Office.Core.FileDialog dlg=this.applicationObject.get_FileDialog(Microsoft.Office.Core.MsoFileDialogType.msoFileDialogSaveAs);

					string ext;
					for(int i=0;i<dlg.Filters.Count;i++)
					{
						ext=dlg.Filters.Item(i+1).Extensions.Replace(",",";");
						int FormatId=GetFormatId(ext);

						if(FormatId!=-1) // supported only
						{
							// Under 12.0, an add-in entry with id 30 is put just before the *.ppa
							// entry.
							if(ext=="*.ppa")
							{
								if(Version2000)
									SaveTypesList.Add(
									new SaveTypeInfo(30,"PowerPoint Add-In|*.ppam"));
							}

							SaveTypesList.Add(
								new SaveTypeInfo(FormatId,dlg.Filters.Item(i+1).Description+"|"+ext));

							// Each Open XML type gets a macro-enabled twin whose id follows its own. The 'x' in
							// the extension becomes 'm', for example "*.pptx" becomes "*.pptm".
							if((ext=="*.pptx") || (ext=="*.potx") || (ext=="*.ppsx"))
								SaveTypesList.Add(
									new SaveTypeInfo(FormatId+1,dlg.Filters.Item(i+1).Description.Replace("PowerPoint","PowerPoint Macro-Enabled")+"|"+ext.Replace('x','m')));
						}
					};

					// Trailing fixed entries. They depend on the version, and the non-12.0 list
					// ends with two *.ppt entries, ids 2 and 1.
					if(Version2000)
					SaveTypesList.AddRange(new SaveTypeInfo[]{
								  new SaveTypeInfo(34,"PowerPoint XML Presentation|*.xml"),
								  new SaveTypeInfo(1,"PowerPoint 97-2003 Presentation|*.ppt"),
								  new SaveTypeInfo(32,"PDF|*.pdf"),
								  new SaveTypeInfo(33,"XPS Document|*.xps")

								  });

					else
						SaveTypesList.AddRange(new SaveTypeInfo[]{
								  new SaveTypeInfo(2,"PowerPoint 95|*.ppt"),
								  new SaveTypeInfo(1,"PowerPoint 97-2003 & 95 Presentation|*.ppt")
								  });

				}

				// Descriptions keep list order, so element i of the result matches
				// SaveTypesList[i].
				string[] strDescription=new string[SaveTypesList.Count];
				for(int i=0;i<SaveTypesList.Count;i++)
					strDescription[i]=((SaveTypeInfo)SaveTypesList[i]).Description;

				return strDescription;
			}
		}

		string IOfficeSupport.ActiveDocumentFullName
		{
			get
			{
				return this.applicationObject.ActivePresentation.FullName;
			}
		}
		string IOfficeSupport.ActiveDocumentPath
		{
			get
			{
				return this.applicationObject.ActivePresentation.Path;
			}
		}
		string IOfficeSupport.ActiveDocumentName
		{
			get
			{
				return this.applicationObject.ActivePresentation.Name;
			}
		}

		bool IOfficeSupport.ActiveDocumentReadOnly
		{
			get
			{
				return(this.applicationObject.ActivePresentation.ReadOnly==Microsoft.Office.Core.MsoTriState.msoTrue);
			}
		}

		bool IOfficeSupport.ActiveDocumentSaved
		{
			get
			{
				return(this.applicationObject.ActivePresentation.Saved==Microsoft.Office.Core.MsoTriState.msoTrue);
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
				return this.applicationObject.ActivePresentation.Name;
			}
		}
		
		int IOfficeSupport.SaveAsFormatIdx
		{
			get
			{
				try
				{
					// Returns the first entry whose description contains the extension of the
					// active name. ".ppt" also matches inside "*.pptx", so order decides the pick.
					// A null list or no match returns 0.
					for(int i=0;i<SaveTypesList.Count;i++)
						if(((SaveTypeInfo)SaveTypesList[i]).Description.IndexOf(Path.GetExtension(this.applicationObject.ActivePresentation.Name))!=-1)
							return i;
				}
				catch
				{
				}

				return 0;

			}
		}


		void IOfficeSupport.CompareAndMerge(string filepath,bool compare)
		{
			try
			{
				// Merge is called whatever the value of compare, and errors are ignored.
				this.applicationObject.ActivePresentation.Merge(filepath);
			}
			catch
			{
			}

		}

		void IOfficeSupport.InsertFile(string filepath,InsertFileType filetype)
		{
			try
			{

				float Left ;
				float Top ;
				float Width ;
				float Height ;

				switch(filetype)
				{
					case InsertFileType.Picture:
						Left = 0;
						Top = 0;
						Width = 100;
						Height = 100;
						// Targets the slide of the current selection and adds an embedded copy,
						// not a link, at 0,0 sized 100x100. Scaling by 1 relative to the original
						// size then restores the picture's own size.
						PowerPoint.Shape Picture4 = ((PowerPoint.Slide)this.applicationObject.ActivePresentation.Slides[this.applicationObject.ActiveWindow.Selection.SlideRange.SlideIndex]).Shapes.AddPicture(filepath,
						Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue, Left, Top, Width, Height);
						Picture4.ScaleWidth(1f, Microsoft.Office.Core.MsoTriState.msoTrue,
						Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
						Picture4.ScaleHeight(1f, Microsoft.Office.Core.MsoTriState.msoTrue,
						Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
						Picture4.Select(Microsoft.Office.Core.MsoTriState.msoTrue);
						break;

					default: // object

						Left = 0;
						Top = 0;
						Width = 100;
						Height = 100;
						// Embeds the file as an OLE object that is neither linked nor shown as an
						// icon, and then scales it back to its own size like the picture.
						PowerPoint.Shape Object3 = ((PowerPoint.Slide)this.applicationObject.ActivePresentation.Slides[this.applicationObject.ActiveWindow.Selection.SlideRange.SlideIndex]).Shapes.AddOLEObject(Left, Top, Width, Height, "", filepath,
						Microsoft.Office.Core.MsoTriState.msoFalse, "",0, "",Microsoft.Office.Core.MsoTriState.msoFalse);
						Object3.ScaleWidth(1f, Microsoft.Office.Core.MsoTriState.msoTrue,Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
						Object3.ScaleHeight(1f, Microsoft.Office.Core.MsoTriState.msoTrue,Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
						Object3.Select(Microsoft.Office.Core.MsoTriState.msoTrue);
						break;

				}

			}
			catch(Exception ex)
			{
				// Any failure, including a window with no slide selection, ends up as a warning
				// box titled with the application name.
				MessageBox.Show(ex.Message,this.applicationObject.Name,MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}

		}

		object IOfficeSupport.FindOpenDocument(string filepath)
		{
			IEnumerator eDocs=this.applicationObject.Presentations.GetEnumerator();
			while(eDocs.MoveNext())
			{
				// The comparison ignores case through ToLower and returns the Presentation COM
				// object itself.
				if(((PowerPoint.Presentation)eDocs.Current).FullName.ToLower()==filepath.ToLower())
					return eDocs.Current;
			}
			return null;
		}

		bool IOfficeSupport.OpenDocumentFromLocation(string filepath,bool untitled)
		{
			try
			{
				object isOpenDoc=((IOfficeSupport)this).FindOpenDocument(filepath);
				// An already open file only has its first window activated. Otherwise it is opened
				// editable, untitled as requested, and with a window.
				if(isOpenDoc!=null)
				{
					((PowerPoint.Presentation)isOpenDoc).Windows[1].Activate();
				}
				else
					this.applicationObject.Presentations.Open(filepath,Microsoft.Office.Core.MsoTriState.msoFalse,untitled?Microsoft.Office.Core.MsoTriState.msoTrue:Microsoft.Office.Core.MsoTriState.msoFalse,Microsoft.Office.Core.MsoTriState.msoTrue);
				return true;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message,this.applicationObject.Name,MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}
		}

		void IOfficeSupport.SaveDocumentInLocation(string filepath)
		{
			((IOfficeSupport)this).SaveDocumentInLocation(filepath,-1);
		}

		void IOfficeSupport.SaveDocumentInLocation(string filepath,int typeIdx)
		{
			// Flags this save so PresentationBeforeSave does not show the stored-version prompt
			// for it. The flag is reset afterwards, and also before an error is passed on to the caller.
			InSave=true;
			try
			{
				// typeIdx -1 keeps this default. Any other value indexes SaveTypesList, which
				// needs SaveDialogFilter to have been read.
				int format=11;		// ppt direct save
				if(typeIdx!=-1)
					format=((SaveTypeInfo)SaveTypesList[typeIdx]).FormatId;

				// The third argument turns off embedding of TrueType fonts.
				this.applicationObject.ActivePresentation.SaveAs(filepath,
					(PowerPoint.PpSaveAsFileType)format,Office.MsoTriState.msoFalse);

			}
			catch
			{
				InSave=false;
				throw;
			}
			InSave=false;
		}

		void IOfficeSupport.SaveAs()
		{
			// The flag covers the save that dlg.Execute triggers, and it is reset even when the
			// dialog throws, because the catch swallows the error.
			InFsSave=true;
			try
			{
				Microsoft.Office.Core.FileDialog dlg=this.applicationObject.get_FileDialog(Microsoft.Office.Core.MsoFileDialogType.msoFileDialogSaveAs);
				dlg.InitialFileName=this.applicationObject.ActivePresentation.FullName;
				// Show returns -1 only when the user confirms, and only then does Execute perform
				// the save.
				if(dlg.Show()==-1)
					dlg.Execute();

			}
			catch
			{
			}
			InFsSave=false;
		}

		void IOfficeSupport.SaveActiveDocument()
		{
			try
			{
				this.applicationObject.ActivePresentation.Save();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message,this.applicationObject.Name,MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}

		bool IOfficeSupport.CloseActiveDocument()
		{
			// Unsaved changes are saved without asking before the close. An error from Save or
			// Close reaches the caller.
			if(this.applicationObject.ActivePresentation.Saved==Office.MsoTriState.msoTrue)
				this.applicationObject.ActivePresentation.Close();
			else
			{
				this.applicationObject.ActivePresentation.Save();
				this.applicationObject.ActivePresentation.Close();
			}
			return true;
		}

		int IOfficeSupport.SaveCopyAs(ref string filepath)
		{
			// A presentation with no file on disk gets ".ppt" added, and the ref parameter passes
			// the changed path back.
			if(!File.Exists(this.applicationObject.ActivePresentation.FullName))
				filepath=filepath+".ppt";

			try
			{
				// The result is 0 when the copy is written and 1 on any error.
				this.applicationObject.ActivePresentation.SaveCopyAs(filepath,PowerPoint.PpSaveAsFileType.ppSaveAsDefault,Microsoft.Office.Core.MsoTriState.msoFalse);
					return 0; // succesfull save copy as
			}
			catch
			{
				return 1; // error saving copy as
			}


		}

		object IOfficeSupport.FindControl(object index,object tag)
		{
			// With an index, a single bar is searched recursively for a visible control. Without
			// one, all bars are searched for a visible control with the tag.
			if(index!=null)
				return this.applicationObject.CommandBars[index].FindControl(
										System.Reflection.Missing.Value,System.Reflection.Missing.Value,tag,true,true);
			else
				return this.applicationObject.CommandBars.FindControl(
										System.Reflection.Missing.Value,System.Reflection.Missing.Value,tag,true);                   
		}

		object IOfficeSupport.FindControl(object index,object tag,string parameter)
		{
			if(index!=null)
			{
				// A found control is returned only when its Parameter equals the given parameter,
				// and null otherwise.
				Microsoft.Office.Core.CommandBarButton cbb=((Microsoft.Office.Core.CommandBarButton)this.applicationObject.CommandBars[index].FindControl(
					System.Reflection.Missing.Value,System.Reflection.Missing.Value,tag,true,true));
				if(cbb!=null)
					if(cbb.Parameter==parameter)
						return cbb;

			}
			else
			{
				// Collects the visible buttons carrying the tag and returns the first one whose
				// Parameter matches.
				Microsoft.Office.Core.CommandBarControls cbcs=this.applicationObject.CommandBars.FindControls(
					Microsoft.Office.Core.MsoControlType.msoControlButton,System.Reflection.Missing.Value,tag,true);
				if(cbcs!=null)
				{
					IEnumerator e=cbcs.GetEnumerator();
					while(e.MoveNext())
					{
						if(((Microsoft.Office.Core.CommandBarButton)e.Current).Parameter==parameter)
							return e.Current;
					}
				}
			}
			return null;
		}

		object IOfficeSupport.FindControls(object tag)
		{
			// Passing false for Visible includes hidden buttons as well.
			return this.applicationObject.CommandBars.FindControls(
				Microsoft.Office.Core.MsoControlType.msoControlButton,System.Reflection.Missing.Value,tag,false);
		}

		void IOfficeSupport.OnBeginShutdown()
		{
		}
		#endregion

		#region "* Document Event Handlers"
		void IOfficeSupport.InitializeEvents()
		{
			// Each call adds another subscription, so calling it twice makes every handler run
			// twice.
			applicationObject.PresentationOpen += new PowerPoint.EApplication_PresentationOpenEventHandler(PresentationOpen);
			applicationObject.PresentationBeforeSave += new PowerPoint.EApplication_PresentationBeforeSaveEventHandler(PresentationBeforeSave);
			applicationObject.WindowActivate += new PowerPoint.EApplication_WindowActivateEventHandler(WindowActivate);
			applicationObject.WindowDeactivate += new PowerPoint.EApplication_WindowDeactivateEventHandler(WindowDeactivate);
		}

		private void WindowActivate(PowerPoint.Presentation pres,PowerPoint.DocumentWindow win)
		{
			if(refreshMenuItems!=null)
				refreshMenuItems(WindowActivation.Active);
		}

		private void WindowDeactivate(PowerPoint.Presentation pres,PowerPoint.DocumentWindow win)
		{
			// Deactive is sent only while exactly one presentation is open.
			if(refreshMenuItems!=null)
				if(this.applicationObject.Presentations.Count==1)
					refreshMenuItems(WindowActivation.Deactive);

		}

		RefreshMenuItemsHandler IOfficeSupport.OnRefreshMenuItems
		{
			set
			{
				// The setter adds to the handler chain instead of replacing it.
				refreshMenuItems+=value;
			}
		}

		private void PresentationOpen(PowerPoint.Presentation pres)
		{
			if(documentOpen!=null)
				documentOpen(pres.FullName);
		}

		DocumentOpenHandler IOfficeSupport.OnDocumentOpen
		{
			set
			{
				documentOpen+=value;
			}
		}

		private void PresentationBeforeSave(PowerPoint.Presentation pres,ref bool Cancel)
		{
			if(InFsSave)
				return;

			// The prompt appears only for saves not started here, for presentations listed in
			// Global.fsOpenedVersions, and only while Global.Enforced is false. The save is
			// canceled whether the user picks OK or Cancel.
			if((!InSave) && Global.fsOpenedVersions.Contains(pres.FullName) && (!Global.Enforced))
			{
				if(MessageBox.Show(String.Format(OfficeRC.Messages.ReadOnlyPresentationPropmt,pres.FullName),
					applicationObject.Name,MessageBoxButtons.OKCancel,MessageBoxIcon.Information)==DialogResult.OK)
				{
					// A Windows Forms timer fires on the UI thread after the canceled save event
					// has returned, and only then opens Save As.
					Timer saveVersionTimer=new Timer();
					saveVersionTimer.Interval=1000; // make toolbar panels disabled before showing the dialog
					saveVersionTimer.Tick+=new EventHandler(saveVersionTimer_Tick);
					saveVersionTimer.Enabled=true;
				}
				Cancel=true;
			}
		}

		/// <summary>
		/// Disabling first makes the timer fire only once.
		/// </summary>
		private void saveVersionTimer_Tick(object sender,System.EventArgs e)
		{
			((Timer)sender).Enabled=false;
			((IOfficeSupport)this).SaveAs();

		}


		DocumentBeforeSaveHandler IOfficeSupport.DocumentBeforeSave
		{
			set
			{
				// Like the other setters, this adds a handler to the chain instead of replacing
				// it.
				presentationBeforeSave+=value;
			}
		}
		#endregion
	}
}
