/*
 * Adapts a running Microsoft Project application object to the IOfficeSupport interface used by
 * the rest of the add-in. Most members cast the stored application object to the Project interop
 * interfaces and read or act on the active project, while command bar work goes through late-bound
 * InvokeMember calls by member name. SaveDialogFilter builds SaveTypesList on first use, and
 * SaveAsFormatIdx and SaveDocumentInLocation with an index other than -1 read that list, so the
 * filter should be fetched before them. InitializeEvents wires Project's window and project events
 * to private handlers, which forward to delegates that callers attach through the write-only
 * handler properties.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Collections;


namespace LansaRel.MSOffice
{	
	public class MSProject : IOfficeSupport
	{	
		#region Events
		/// <summary>
		/// Raised with Active on every window activation, and with Deactive only from
		/// WindowDeactivate when exactly one project is open.
		/// </summary>
		private event RefreshMenuItemsHandler OnRefreshMenuItems;
		private event DocumentOpenHandler     OnDocumentOpen;
		private event DocumentBeforeSaveHandler OnProjectBeforeSave;
		#endregion
		
		#region Members
		private global::MSProject.Application applicationObject;
		private bool                  InSave;
		private bool                  InFsSave;
		/// <summary>
		/// Set once LansaRelMenu has added its popup, so a later failed lookup returns null instead
		/// of adding a second popup.
		/// </summary>
		private bool                  iMenuAdded;
		/// <summary>
		/// SaveTypeInfo entries pairing a Project file format id with a dialog filter string; null
		/// until SaveDialogFilter runs, and its order defines the indexes used by SaveAsFormatIdx
		/// and SaveDocumentInLocation.
		/// </summary>
		private ArrayList             SaveTypesList;
		#endregion

		public MSProject( object iapplicationobject )
		{
			// The cast throws InvalidCastException when the object is not a Project Application.
			applicationObject = (global::MSProject.Application)iapplicationobject;
		}
		
		#region IOfficeSupport Members

		/// <summary>
		/// Returns DictionaryEntry name/value pairs for the active project's built-in properties,
		/// read late-bound. If reaching the collection fails, the list comes back empty rather than
		/// throwing.
		/// </summary>
		ArrayList IOfficeSupport.GetDocumentProperties()
		{	
			ArrayList docProps = new ArrayList();
			
			try
			{
				foreach(object o in (IEnumerable)((global::MSProject._IProjectDoc)((global::MSProject._MSProject)this.applicationObject).ActiveProject).BuiltinDocumentProperties)	
				{
					// Try and avoid that nasty exception which seems to
					// be caused by properties which dont have a value.
					try
					{
					   // Name and Value are both read before Add, so a failure reading Value skips
					   // the whole entry instead of adding half of one.
					   docProps.Add(new DictionaryEntry(o.GetType().InvokeMember("Name", (BindingFlags.GetProperty), null, o, new object[]{}),
						                                o.GetType().InvokeMember("Value", (BindingFlags.GetProperty), null, o, new object[]{})));
					}
					catch
					{}  
				}
			}
			catch{}
			return docProps;
		}

		/// <summary>
		/// Sets the value through the collection's Item property indexed by Name; any failure is
		/// swallowed, so the caller gets no sign that nothing was set.
		/// </summary>
		void IOfficeSupport.SetDocumentProperty(object Name, object Value)
		{
			try
			{
				object  documentProperties = ((global::MSProject._IProjectDoc)((global::MSProject._MSProject)this.applicationObject).ActiveProject).BuiltinDocumentProperties;
				documentProperties.GetType().InvokeMember("Item",
					(BindingFlags.SetProperty),
					null,
					documentProperties,
					new object[] {Name, Value});
			}
			catch 
			{}
		}

		/// <summary>
		/// Reports the application's maximum recent-files setting, not how many entries the list
		/// holds now.
		/// </summary>
		int IOfficeSupport.RecentsCount
		{	
			get
			{
				return ((global::MSProject._MSProject)this.applicationObject).RecentFilesMaximum;
			}
		}

		string[] IOfficeSupport.OpenDocList
		{	
			get
			{
				// The array is sized from Projects.Count before enumerating and filled in
				// enumeration order.
				string[] openDocList = new string[((global::MSProject._MSProject)this.applicationObject).Projects.Count];
				int idx = 0;
				IEnumerator it = ((global::MSProject._MSProject)this.applicationObject).Projects.GetEnumerator();
				while(it.MoveNext())
				{
					openDocList[idx++] = ((global::MSProject.Project)it.Current).FullName;
				}
			    return openDocList;
			}
		}

		void IOfficeSupport.RemoveFromRecentFiles(string path)
		{}

		string IOfficeSupport.Name
		{	
			get
			{
				return ((global::MSProject._MSProject)this.applicationObject).Name;
			}
		}
		
		/// <summary>
		/// Looks up a "LansaRel" control on the "Menu Bar" command bar. If the lookup throws or
		/// gives null, it adds a popup before the seventh control with Temporary false, but only
		/// the first time. Any other failure returns null.
		/// </summary>
		object IOfficeSupport.LansaRelMenu
		{	
			get
			{
				try
				{
					object fileMenu     =  this.applicationObject.GetType().InvokeMember("CommandBars",(BindingFlags.GetProperty),null,this.applicationObject,new object[]{});
					object activeMenuBar = fileMenu.GetType().InvokeMember("Item",(BindingFlags.GetProperty),null,fileMenu,new object[]{"Menu Bar"});
					object fsMenuControl =  activeMenuBar.GetType().InvokeMember("Controls",(BindingFlags.GetProperty),null,activeMenuBar,new object[]{});

					try
					{
						// Item with a string looks the control up by caption and throws when none
						// matches; the catch below handles both that and the null case.
						object fsItem = fsMenuControl.GetType().InvokeMember("Item",(BindingFlags.GetProperty),null,fsMenuControl,new object[]{"LansaRel"});
						if(fsItem != null)
						          return fsItem;
						else
						          throw(new Exception());
					}
					catch
					{
						if(!iMenuAdded)
						{
							// Now add lansarel.
							Microsoft.Office.Core.CommandBarPopup lansaRelMenu = (Microsoft.Office.Core.CommandBarPopup)
										fsMenuControl.GetType().InvokeMember("Add",BindingFlags.InvokeMethod, null,fsMenuControl,
										                                     new object[]{Microsoft.Office.Core.MsoControlType.msoControlPopup,
                                                                                          Type.Missing,Type.Missing,7,false});
							lansaRelMenu.Caption = OfficeRC.ContextMenu.LansaRelMenu;
							lansaRelMenu.Tag = "MenuFS";
							iMenuAdded = true;
							return lansaRelMenu;
						}
					}
				}
				catch{}
				return null;
			}
		}

		/// <summary>
		/// Returns the command bar named "LansaRel Bar", or null when it is absent or the lookup
		/// fails; it is never created here.
		/// </summary>
		object IOfficeSupport.LansaRelBar
		{
			get
			{
				try
				{
					object toolbarsCollection = this.applicationObject.GetType().InvokeMember("CommandBars",(BindingFlags.GetProperty),null,this.applicationObject,new object[]{});
					return ( toolbarsCollection.GetType().InvokeMember("Item",BindingFlags.GetProperty, null,toolbarsCollection,new object[]{"LansaRel Bar"}) );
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
				// Each entry is a "description|pattern" pair; "*.mp*" covers the mpp, mpd, mpt,
				// mpw and mpx entries that follow.
				string[] openTypes = new string[]{"All Files|*.*",
					                                 "Microsoft Project Files|*.mp*",
					                                 "Projects|*.mpp","Project Database|*.mpd","Templates|*.mpt","Workspaces|*.mpw","MPX|*.mpx","Microsoft Access Database|*.mdb",
					                                 "Microsoft Excel Workbooks|*.xls",
					                                 "Text (Tab delimited)|*.txt",
					                                 "CSV (Comma delimited)|*.csv",
					                                 "XML Format|*.xml"
				                                 };
				return openTypes;
				}
		}

		string[] IOfficeSupport.SaveDialogFilter
		{
			get
			{
				// The list is built once and reused, so its indexes stay stable for later calls.
				if(this.SaveTypesList == null)
				{
					SaveTypesList = new ArrayList();
					             SaveTypesList.AddRange(new SaveTypeInfo[]{
						                                               new SaveTypeInfo((int)global::MSProject.PjFileFormat.pjMPP,"Microsoft Project file|*.mpp"),
						                                               new SaveTypeInfo((int)global::MSProject.PjFileFormat.pjMPT,"Microsoft Project template|*.mpt"),
						                                               new SaveTypeInfo((int)global::MSProject.PjFileFormat.pjXLS,"Microsoft Excel Workbook|*.xls"),
						                                               new SaveTypeInfo((int)global::MSProject.PjFileFormat.pjCSV,"CSV (Comma delimited) file|*.csv"),
						                                               new SaveTypeInfo((int)global::MSProject.PjFileFormat.pjTXT,"TXT (Tab delimited) file|*.txt")
					                                                                        });
				}
				// Position i of the returned array is entry i of SaveTypesList, so a chosen
				// filter's zero-based position is the typeIdx SaveDocumentInLocation expects.
				string[] sfilter = new string[SaveTypesList.Count];
				for(int i=0; i<SaveTypesList.Count; i++)
				{
					sfilter[i]  = ((SaveTypeInfo)SaveTypesList[i]).Description;
				}
				return sfilter;
			}
		}

		string IOfficeSupport.ActiveDocumentFullName
		{	
			get
			{
				return ((global::MSProject._IProjectDoc)((global::MSProject._MSProject)this.applicationObject).ActiveProject).FullName;
			}
		}

		string IOfficeSupport.ActiveDocumentPath
		{	
			get
			{
				// A null Path is returned as an empty string, so callers never receive null here.
				if(((global::MSProject._IProjectDoc)((global::MSProject._MSProject)this.applicationObject).ActiveProject).Path != null)
				         return ((global::MSProject._IProjectDoc)((global::MSProject._MSProject)this.applicationObject).ActiveProject).Path;
				     else
				         return "";
				}
		}

		string IOfficeSupport.ActiveDocumentName
		{	
			get
			{
				return ((global::MSProject._IProjectDoc)((global::MSProject._MSProject)this.applicationObject).ActiveProject).Name;
			}
		}

		bool IOfficeSupport.ActiveDocumentReadOnly
		{	
			get
			{
				return ((global::MSProject._IProjectDoc)((global::MSProject._MSProject)this.applicationObject).ActiveProject).ReadOnly;
			}
		}

		bool IOfficeSupport.ActiveDocumentSaved
		{	
			get
			{
				return ((global::MSProject._IProjectDoc)((global::MSProject._MSProject)this.applicationObject).ActiveProject).Saved;
			}
		}

		/// <summary>
		/// Finds the Save control (id 3) on the "File" command bar, searching visible controls
		/// recursively, and reports edit mode as true when Save is disabled. If there is no File
		/// bar or no Save control, the exception is caught and false is returned.
		/// </summary>
		bool IOfficeSupport.ActiveDocumentEditMode
		{	
			get
			{
				try
				{
					object commandBars = this.applicationObject.GetType().InvokeMember("CommandBars",(BindingFlags.GetProperty),null,this.applicationObject,new object[]{});
					object fileBar = commandBars.GetType().InvokeMember("Item",(BindingFlags.GetProperty),null,commandBars,new object[]{"File"});
					Microsoft.Office.Core.CommandBarButton saveBtn = (Microsoft.Office.Core.CommandBarButton)fileBar.GetType().InvokeMember("FindControl",BindingFlags.InvokeMethod, null,fileBar,
													new object[] {System.Reflection.Missing.Value,3/*Save FID*/,System.Reflection.Missing.Value,true, true});
					return !((Microsoft.Office.Core._CommandBarButton)saveBtn).Enabled; 
				}
				catch
				{
				}
				return false;

			}
		}

		string IOfficeSupport.SaveAsFileName
		{	
			get
			{
				// Returns only the project name, without its folder.
				return ((global::MSProject._IProjectDoc)((global::MSProject._MSProject)this.applicationObject).ActiveProject).Name;
			}
		}

		/// <summary>
		/// Picks the first SaveTypesList entry whose description contains the active project's
		/// extension. For example, "Plan.csv" gives ".csv", which is found in the fourth entry, so
		/// 3 is returned. The IndexOf test is case-sensitive, so "Plan.CSV" falls through to 0. A
		/// name without an extension gives "", which IndexOf finds at 0, so entry 0 matches. A null
		/// list throws, the exception is caught, and 0 is returned.
		/// </summary>
		int IOfficeSupport.SaveAsFormatIdx
		{	
			get
			{
				try
				{
					for(int i=0; i<this.SaveTypesList.Count; i++)
					{
						if(((SaveTypeInfo)this.SaveTypesList[i]).Description.IndexOf(Path.GetExtension(((global::MSProject._IProjectDoc)((global::MSProject._MSProject)this.applicationObject).ActiveProject).Name)) != -1)
			                          return i;
					}
				}
				catch{}
				return 0;
			}
		}
				

		void IOfficeSupport.CompareAndMerge(string filepath, bool compare)
		{			
		}
		
		/// <summary>
		/// Filetype values other than Picture do nothing. A failure is shown in a warning box
		/// titled with the application name and is not rethrown.
		/// </summary>
		void IOfficeSupport.InsertFile(string filepath, InsertFileType filetype)
		{	
			try
			{
				switch(filetype)
				{
					case InsertFileType.Picture : //As Insert as Picture Not available in MSProject, treated instead as consolidate projects
						((global::MSProject._MSProject)this.applicationObject).ConsolidateProjects(filepath,false,System.Reflection.Missing.Value,System.Reflection.Missing.Value,true,global::MSProject.PjPoolOpen.pjDoNotOpenPool,System.Reflection.Missing.Value,System.Reflection.Missing.Value); 
						break;

				}
			}
			catch(Exception e1)
			{
				MessageBox.Show(e1.Message, ((global::MSProject._MSProject)this.applicationObject).Name,MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}
        
		/// <summary>
		/// Compares full names after ToLower, so matching ignores case. It returns the Project
		/// object or null, and throws if filepath is null while at least one project is open.
		/// </summary>
		object IOfficeSupport.FindOpenDocument(string filepath)
		{
			IEnumerator it = ((global::MSProject._MSProject)this.applicationObject).Projects.GetEnumerator();
		        while(it.MoveNext())
		        {
					if(((global::MSProject.Project)it.Current).FullName.ToLower() == filepath.ToLower())
						        return it.Current;
		        }
		        return null;
		}


		/// <summary>
		/// If the file is already open, its first window (index 1, one-based) is activated instead
		/// of opening the file again. Otherwise FileOpen opens it read-write with pjPromptPool.
		/// Errors are shown in a warning box and reported as false.
		/// </summary>
		bool IOfficeSupport.OpenDocumentFromLocation(string filepath,bool untitled)
		{
			try
			{
				object project = ((IOfficeSupport)this).FindOpenDocument(filepath);
				if(project != null)
				{
					((global::MSProject.Project)project).Windows[(object)1].Activate();
					return true;
				}
				
				((global::MSProject._MSProject)this.applicationObject).FileOpen(
					filepath,  // name
					false,     // readonly
					System.Reflection.Missing.Value,
					System.Reflection.Missing.Value,
					System.Reflection.Missing.Value,
					System.Reflection.Missing.Value,
					System.Reflection.Missing.Value,
					System.Reflection.Missing.Value,
					System.Reflection.Missing.Value,
					System.Reflection.Missing.Value,
					System.Reflection.Missing.Value,
					global::MSProject.PjPoolOpen.pjPromptPool, // poolopen
					System.Reflection.Missing.Value,
					System.Reflection.Missing.Value,
					System.Reflection.Missing.Value,
					System.Reflection.Missing.Value);
				return true;
			}
			catch(Exception e1)
			{
				MessageBox.Show(e1.Message, ((global::MSProject._MSProject)this.applicationObject).Name,MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}
		}

		/// <summary>
		/// -1 makes the overload below keep the native .mpp format without reading SaveTypesList.
		/// </summary>
		void IOfficeSupport.SaveDocumentInLocation(string filepath)
		{
			((IOfficeSupport)this).SaveDocumentInLocation(filepath,-1);
		}


		void IOfficeSupport.SaveDocumentInLocation(string filepath, int typeIdx)
		{
			// InSave stays true only while SaveAs runs. It is reset on failure too, and the
			// failure is passed on to the caller.
			InSave = true;
			try
			{
				global::MSProject.PjFileFormat formattype = global::MSProject.PjFileFormat.pjMPP; // Save in MPP format (MS Project native)
				// Get format type from the list
				if(typeIdx != -1)
				{
					// A null SaveTypesList or an index out of range throws here, and the catch
					// below rethrows it to the caller.
					formattype = (global::MSProject.PjFileFormat)((SaveTypeInfo)this.SaveTypesList[typeIdx]).FormatId;
				}
				((global::MSProject._IProjectDoc)((global::MSProject._MSProject)this.applicationObject).ActiveProject).SaveAs(filepath,formattype,
							 false,
							 false,
							 System.Reflection.Missing.Value,System.Reflection.Missing.Value,
							 System.Reflection.Missing.Value,System.Reflection.Missing.Value,
							 System.Reflection.Missing.Value,System.Reflection.Missing.Value,
							 System.Reflection.Missing.Value,System.Reflection.Missing.Value,
							 System.Reflection.Missing.Value,System.Reflection.Missing.Value,
							 System.Reflection.Missing.Value);
			}
			catch
			{
				InSave = false;
				throw;
			}
			InSave = false;
		}

		void IOfficeSupport.SaveAs()
		{
			InFsSave = true;
			InFsSave = false;
		}

		/// <summary>
		/// Errors from FileSave are shown in a warning box rather than passed to the caller.
		/// </summary>
		void IOfficeSupport.SaveActiveDocument()
		{
			try
			{
				((global::MSProject._MSProject)this.applicationObject).FileSave();
			}
			catch(Exception e1)
			{
				MessageBox.Show(e1.Message, ((global::MSProject._MSProject)this.applicationObject).Name,MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// pjSave saves any changes without asking before closing. The method always returns true,
		/// and exceptions propagate.
		/// </summary>
		bool IOfficeSupport.CloseActiveDocument()
		{
			((global::MSProject._MSProject)this.applicationObject).FileClose(global::MSProject.PjSaveType.pjSave,true);
			return true;
		}

		int IOfficeSupport.SaveCopyAs(ref string filepath)
		{
			return 1;
		}



		/// <summary>
		/// With an index, searches that one command bar recursively for a visible control carrying
		/// the tag. Without one, it calls FindControl on the whole CommandBars collection. Returns
		/// the first match, and COM errors propagate.
		/// </summary>
		object IOfficeSupport.FindControl(object index,object tag)
		{		
			object commandBars = this.applicationObject.GetType().InvokeMember("CommandBars",(BindingFlags.GetProperty),null,this.applicationObject,new object[]{});						

			if(index != null)
			{
				object CommandBar = commandBars.GetType().InvokeMember("Item",BindingFlags.GetProperty,null,commandBars,new object[] {index});
				return CommandBar.GetType().InvokeMember("FindControl",BindingFlags.InvokeMethod,null,CommandBar,new object[] {Type.Missing,Type.Missing,tag,true,true});								
			}
			else
			{
			   return commandBars.GetType().InvokeMember("FindControl",BindingFlags.InvokeMethod,null,commandBars,new object[] {Type.Missing,Type.Missing,tag,true});								
			}
		}
   	
		/// <summary>
		/// Matches on the Parameter string as well as the tag. With an index, only the first
		/// control carrying the tag in that bar is checked, so another control with the same tag
		/// and the right parameter is not found. Without an index, all visible buttons with the tag
		/// are scanned in order.
		/// </summary>
		object IOfficeSupport.FindControl(object index,object tag,string parameter)
		{
			object commandBars = this.applicationObject.GetType().InvokeMember("CommandBars",(BindingFlags.GetProperty),null,this.applicationObject,new object[]{});						

			if(index != null)
			{   
				object CommandBar = commandBars.GetType().InvokeMember("Item",BindingFlags.GetProperty,null,commandBars,new object[] {index});
				Microsoft.Office.Core.CommandBarButton Control = (Microsoft.Office.Core.CommandBarButton)
						CommandBar.GetType().InvokeMember("FindControl", BindingFlags.InvokeMethod, null, CommandBar, 
							new object[] {Type.Missing,Type.Missing,tag,true,true});
				if(Control != null && ((Microsoft.Office.Core._CommandBarButton)Control).Parameter == parameter)
				{
					return Control;
				}
			}
			else
			{
				object controlCollection = commandBars.GetType().InvokeMember("FindControls", BindingFlags.InvokeMethod, null, commandBars, 
					new object[] {Microsoft.Office.Core.MsoControlType.msoControlButton,Type.Missing,tag,true});

				// FindControls may give null when nothing matches, so enumeration runs only on a
				// real collection.
				if(controlCollection != null)
				{
					IEnumerator it = (IEnumerator)controlCollection.GetType().InvokeMember("GetEnumerator", 
						BindingFlags.InvokeMethod, null, controlCollection, new object[]{});
					while(it.MoveNext())
					{
						if(((Microsoft.Office.Core._CommandBarButton)(Microsoft.Office.Core.CommandBarButton)it.Current).Parameter == parameter)
							              return it.Current;
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Returns every button carrying the tag. The visible argument is false here, unlike the
		/// FindControl lookups.
		/// </summary>
		object IOfficeSupport.FindControls(object tag)
		{
			object commandBars = this.applicationObject.GetType().InvokeMember("CommandBars",(BindingFlags.GetProperty),null,this.applicationObject,new object[]{});						
			return commandBars.GetType().InvokeMember("FindControls", BindingFlags.InvokeMethod, null, commandBars, 
				new object[] {Microsoft.Office.Core.MsoControlType.msoControlButton,Type.Missing,tag,false});
		}


		void IOfficeSupport.OnBeginShutdown()
		{
		}
		
		#endregion
		
		#region Event handling
		/// <summary>
		/// Each call adds the handlers again, so calling it twice makes every event run its handler
		/// twice.
		/// </summary>
		void IOfficeSupport.InitializeEvents()
		{
			((global::MSProject._MSProject)this.applicationObject).WindowActivate += new global::MSProject._EProjectApp2_WindowActivateEventHandler(WindowActivate);
			((global::MSProject._MSProject)this.applicationObject).WindowDeactivate += new global::MSProject._EProjectApp2_WindowDeactivateEventHandler(WindowDeactivate);
			((global::MSProject._MSProject)this.applicationObject).ProjectOpen += new global::MSProject._EProjectApp2_ProjectOpenEventHandler(ProjectOpen);
			((global::MSProject._MSProject)this.applicationObject).ProjectBeforeSave += new global::MSProject._EProjectApp2_ProjectBeforeSaveEventHandler(ProjectBeforeSave);
		}

		private void WindowActivate(global::MSProject.Window win)
		{
			if(OnRefreshMenuItems != null) OnRefreshMenuItems(WindowActivation.Active);
		}

		private void WindowDeactivate(global::MSProject.Window win)
		{
			// With more than one project open, deactivation raises nothing.
			if((this.OnRefreshMenuItems != null))
			{
				if(((global::MSProject._MSProject)this.applicationObject).Projects.Count == 1)
				      OnRefreshMenuItems(WindowActivation.Deactive);
			}
		}

		RefreshMenuItemsHandler IOfficeSupport.OnRefreshMenuItems
		{
			// The setter uses +=, so each assignment adds another handler instead of replacing the
			// earlier one.
			set { this.OnRefreshMenuItems += value; }
		}
		
		DocumentOpenHandler IOfficeSupport.OnDocumentOpen
		{
			set { this.OnDocumentOpen += value; }
		}

		/// <summary>
		/// Raises OnDocumentOpen with the project's full name.
		/// </summary>
		private void ProjectOpen(global::MSProject.Project proj)
		{
			// We dont want to fire on new projects.
			if((this.OnDocumentOpen != null) && (((global::MSProject._IProjectDoc)proj).Path != null))
			           OnDocumentOpen(((global::MSProject._IProjectDoc)proj).FullName);
		}

		DocumentBeforeSaveHandler IOfficeSupport.DocumentBeforeSave
		{
			set { this.OnProjectBeforeSave += value; }
		}
		

		private void ProjectBeforeSave(global::MSProject.Project proj, ref bool Cancel)
		{
		} 

		/// <summary>
		/// Disables the timer first, so each start of the timer leads to a single SaveAs call.
		/// </summary>
		private void saveVersionTimer_Tick(object sender, System.EventArgs e)
		{
			((Timer)sender).Enabled = false;
			((IOfficeSupport)this).SaveAs();
		}
		#endregion

	}
}
