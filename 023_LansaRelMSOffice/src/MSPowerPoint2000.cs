/*
 * Adapts a running PowerPoint application to the IOfficeSupport interface, so shared code can read
 * and set presentation properties and open, insert into, save and close presentations. It can also
 * find or build command bar controls. The constructor casts the host object once, and the members
 * then work through it, mostly on the active presentation. InitializeEvents must run before
 * PowerPoint's events reach the handlers added through the OnRefreshMenuItems, OnDocumentOpen and
 * DocumentBeforeSave setters. The InSave flag links SaveDocumentInLocation with
 * PresentationBeforeSave, and SaveDialogFilter fills SaveTypesList, which later typed saves read
 * by index.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using Office = Microsoft.Office.Core;
using System.ComponentModel;
using System.Windows.Forms;
using PowerPoint=Microsoft.Office.Interop.PowerPoint;
using LansaRel.Core;
using LansaRel.ComDlg32;
using LansaRel.Win32;
using Microsoft.Win32;
using File = System.IO.File;

namespace LansaRel.MSOffice
{
	public class MSPowerPoint2000 : IOfficeSupport
	{
		#region properties and variables

		/// <summary>
		/// Set once in the constructor; an argument that is not a PowerPoint.Application makes the
		/// constructor throw InvalidCastException.
		/// </summary>
		private PowerPoint.Application applicationObject;

		/// <summary>
		/// These events are filled only through the interface setters, which add handlers and never
		/// remove them.
		/// </summary>
		private event RefreshMenuItemsHandler OnRefreshMenuItems;
		private event DocumentOpenHandler OnDocumentOpen;
		private event DocumentBeforeSaveHandler OnPresentationBeforeSave;
		
		/// <summary>
		/// True only while SaveDocumentInLocation runs SaveAs, so PresentationBeforeSave can tell
		/// its own saves from saves the user starts.
		/// </summary>
		private bool InSave = false;

		/// <summary>
		/// Limits LansaRelMenu to adding the popup at most once per instance; after that, a failed
		/// lookup yields null.
		/// </summary>
		private bool iMenuAdded = false;

		// save type list - populated on demand
		private ArrayList SaveTypesList;

		#endregion

		#region constructor
		public MSPowerPoint2000(object iapplicationobject)
		{
			applicationObject = (PowerPoint.Application)iapplicationobject;
		}
		#endregion

		#region IOfficeSupport Members

		/// <summary>
		/// Reads each built-in property late-bound by reflection and pairs its Name and Value as a
		/// DictionaryEntry. A property that throws is skipped by the inner catch, and with no
		/// active presentation the outer catch returns an empty list.
		/// </summary>
		ArrayList IOfficeSupport.GetDocumentProperties()
		{
			ArrayList DocumentProperties = new ArrayList();
			try
			{
				foreach(object item in applicationObject.ActivePresentation.BuiltInDocumentProperties)
					try
					{
						DocumentProperties.Add(
							new DictionaryEntry(
							item.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, item, new object[] {}),
							item.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, item, new object[] {})
							)
							);
					}
					catch {}
			} catch {}

			return DocumentProperties;
		}
		
		/// <summary>
		/// Sets the Item indexer by name through reflection; an unknown name or a missing
		/// presentation is silently ignored.
		/// </summary>
		void IOfficeSupport.SetDocumentProperty(object Name, object Value)
		{
			try
			{
				applicationObject.ActivePresentation.BuiltInDocumentProperties.GetType().InvokeMember(
					"Item",
					BindingFlags.SetProperty,
					null,
					applicationObject.ActivePresentation.BuiltInDocumentProperties,
					new object[] {Name, Value}
					);
			}
			catch {}
		}

		/// <summary>
		/// Reads the Office 9.0 PowerPoint options key and falls back to 4 when the key is missing
		/// or a read fails. If MRUListActive exists and is not 1, the result is 0; otherwise
		/// SizeOfMRUList is used, e.g. MRUListActive=1 and SizeOfMRUList=9 give 9.
		/// </summary>
		int IOfficeSupport.RecentsCount
		{
			get
			{
				int retVal = 4;
				RegistryKey rk = null;
				try
				{
					rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\9.0\PowerPoint\Options");
					if (rk!=null)
					{
						object mruListActive = rk.GetValue("MRUListActive");
						if (mruListActive !=null && (int)mruListActive!=1)
							retVal = 0;
						else
							retVal = (int)rk.GetValue("SizeOfMRUList", 4);
					}
				} 
				catch 
				{
				}
				finally
				{
					// Runs on every path, including the caught failures, so the registry key is
					// always closed.
					if (rk!=null) rk.Close();
				}
				return retVal;
			}
		}

		string[] IOfficeSupport.OpenDocList
		{
			get
			{
				// The array is sized from Count before enumerating and is filled in collection
				// order with each presentation's full name.
				string[] strentries = new string[applicationObject.Presentations.Count];
				int counter = 0;
				IEnumerator ie = applicationObject.Presentations.GetEnumerator();
				while (ie.MoveNext()) strentries[counter++] = ((PowerPoint.Presentation)ie.Current).FullName;
				return strentries;
			}
		}

		void IOfficeSupport.RemoveFromRecentFiles (string path)
		{
			// not supported in this version of Office
			return;
		}

		string IOfficeSupport.Name 
		{
			get 
			{
				return applicationObject.Name;
			}
		}

		/// <summary>
		/// Looking up a missing control throws, so the catch builds the popup instead. Add inserts
		/// it before the seventh menu bar control with Temporary set to false, so it stays on the
		/// bar.
		/// </summary>
		object IOfficeSupport.LansaRelMenu
		{
			get 
			{
				try 
				{
					return applicationObject.CommandBars["Menu Bar"].Controls["LansaRel"];
				} 
				catch 
				{
					if (!iMenuAdded)
					{
						Office.CommandBarPopup popup = 
							(Office.CommandBarPopup)applicationObject.CommandBars["Menu Bar"].Controls.Add(
								Microsoft.Office.Core.MsoControlType.msoControlPopup,
								System.Reflection.Missing.Value,
								System.Reflection.Missing.Value,
								7,
								false
							);
			 
						popup.Caption = OfficeRC.ContextMenu.LansaRelMenu;
						popup.Tag = "MenuFS";

						iMenuAdded = true;

						return popup;
					} 
					else 
					{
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
					// The toolbar is looked up by its resource name, and null is returned when no
					// such bar exists.
					return applicationObject.CommandBars[OfficeRC.ContextMenu.LansaRelToolbar];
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
				// Each entry uses the description|patterns form that file dialog filters expect;
				// multiple patterns are separated by semicolons.
				return new string[]{
							"All Files|*.*",
							"All PowerPoint Presentations|*.ppt;*.pps;*.pot;*.htm;*.html;*.mht;*.mhtml",
							"Presentations and Shows|*.ppt;*.pps",
							"Web Pages and Web Archives|*.htm;*.html;*.mht;*.mhtml",
							"Design Templates|*.pot",
							"Harvard Graphics 3.0 Shows|*.sh3",
							"Harvard Graphics 3.0 Charts|*.ch3",
							"Freelance Windows 1.0-2.1|*.pre",
							"All Outlines|*.txt;*.rtf;*.wk1;*.wk3;*.wk4;*.xls;*.xlw;*.doc;*.mcw;*.wps;*.wpt;*.wpd",
							"PowerPoint Add-Ins|*.ppa"
				};
			}
		}
		
		string[] IOfficeSupport.SaveDialogFilter
		{
			get
			{
				// The list is built on first read only. Before that, SaveTypesList is null, so
				// SaveAsFormatIdx falls back to 0 and a typed SaveDocumentInLocation throws.
				if (SaveTypesList == null)
				{
					SaveTypesList = new ArrayList();
					// Each entry pairs a numeric format id, later cast to PpSaveAsFileType, with
					// its filter text; list position is the dialog index.
					SaveTypesList.AddRange(new SaveTypeInfo[] {
								new SaveTypeInfo(1, "Presentation|*.ppt"),
								new SaveTypeInfo(12, "Web Page|*.htm; *.html"),
								new SaveTypeInfo(5, "Design Template|*.pot"),
								new SaveTypeInfo(7, "PowerPoint Show|*.pps"),
								new SaveTypeInfo(8, "PowerPoint Add-In|*.ppa"),
								new SaveTypeInfo(16, "GIF Graphics Interchange Format|*.gif"),
								new SaveTypeInfo(17, "JPEG File Interchange Format|*.jpg"),
								new SaveTypeInfo(18, "PNG Portable Network Graphics Format|*.png"),
								new SaveTypeInfo(19, "Device Independent Bitmap|*.bmp"),
								new SaveTypeInfo(15, "Windows Metafile|*.wmf"),
								new SaveTypeInfo(6, "Outline/RTF|*.rtf"),
								new SaveTypeInfo(21, "Tag Image File Format|*.tif; *.tiff")
							});
				}

				// Descriptions keep list order, so filter index i in the dialog maps back to
				// SaveTypesList[i].
				string[] s = new string[SaveTypesList.Count];
				for (int i=0;i<SaveTypesList.Count;i++)
					s[i] = ((SaveTypeInfo)SaveTypesList[i]).Description;

				return s;
			}
		}

		#region Documents and Files
		
		string IOfficeSupport.ActiveDocumentFullName
		{
			get 
			{
				return applicationObject.ActivePresentation.FullName;
			}
		}

		
		string IOfficeSupport.ActiveDocumentPath
		{
			get 
			{
				return applicationObject.ActivePresentation.Path;
			}
		}

		
		string IOfficeSupport.ActiveDocumentName 
		{
			get 
			{
				return applicationObject.ActivePresentation.Name;
			}
		}

		bool IOfficeSupport.ActiveDocumentReadOnly
		{
			get
			{
				// ReadOnly is an MsoTriState, and only msoTrue counts as read-only.
				if (applicationObject.ActivePresentation.ReadOnly != Office.MsoTriState.msoTrue)
					return (false);
				else
					return (true);
			}
		}

		
		bool IOfficeSupport.ActiveDocumentSaved 
		{
			get 
			{
				if (applicationObject.ActivePresentation.Saved != Office.MsoTriState.msoTrue)
					return (false);
				else
					return (true);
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
				return (applicationObject.ActivePresentation.Name);
			}
		}

		/// <summary>
		/// Returns the first entry whose description contains the active name's extension. For
		/// example, "Deck.pps" gives ".pps", found at index 3, and a name without an extension
		/// matches index 0. Index 0 is also the result when nothing matches or the list is null.
		/// </summary>
		int IOfficeSupport.SaveAsFormatIdx
		{
			get 
			{
				try 
				{
					for (int i=0;i<SaveTypesList.Count;i++)
					{
						if (((SaveTypeInfo)SaveTypesList[i]).Description.IndexOf(Path.GetExtension(applicationObject.ActivePresentation.Name))!=-1)
							return i;
					}

				} catch{}
		
				return 0;
			}
		}

		void IOfficeSupport.CompareAndMerge(string filepath, bool compare) 
		{
		}

		/// <summary>
		/// The target slide is the one selected in the active window; any failure is shown to the
		/// user as a warning.
		/// </summary>
		void IOfficeSupport.InsertFile(string filepath, InsertFileType filetype)
		{
			try 
			{
				switch(filetype) 
				{
					case(InsertFileType.Picture):
					{
						float pictLeft = 0.0F;
						float pictTop = 0.0F; 
						float pictWidth = 100.0F;
						float pictHeight = 100.0F;
						// The picture is embedded rather than linked, saved with the document, and
						// placed at the top-left corner in a 100 by 100 box.
						PowerPoint.Shape pictObject = 
							applicationObject.ActivePresentation.Slides.
							Item(applicationObject.ActiveWindow.Selection.SlideRange.SlideIndex).Shapes.
							AddPicture(filepath, Office.MsoTriState.msoFalse, Office.MsoTriState.msoTrue,
							pictLeft,pictTop,pictWidth,pictHeight);
						// Scaling by 1 relative to the original size replaces the 100 by 100 box
						// with the file's own size, anchored top-left.
						pictObject.ScaleWidth(1.0F,Office.MsoTriState.msoTrue,Office.MsoScaleFrom.msoScaleFromTopLeft);
						pictObject.ScaleHeight(1.0F,Office.MsoTriState.msoTrue,Office.MsoScaleFrom.msoScaleFromTopLeft);
						pictObject.Select(Office.MsoTriState.msoTrue);

						break;
					}
					default:
					{
						float objectLeft = 0.0F; 
						float objectTop = 0.0F; 
						float objectWidth = 100.0F; 
						float objectHeight = 100.0F;
						// The file is embedded, not linked, and shown as content rather than as an
						// icon; the same scaling then restores its own size.
						PowerPoint.Shape OLEObject =  
							applicationObject.ActivePresentation.Slides.
							Item(applicationObject.ActiveWindow.Selection.SlideRange.SlideIndex).Shapes.
							AddOLEObject(objectLeft,objectTop,objectWidth,objectHeight, "",
							filepath,Office.MsoTriState.msoFalse,"",0,"",Office.MsoTriState.msoFalse);
						OLEObject.ScaleWidth(1.0F,Office.MsoTriState.msoTrue,Office.MsoScaleFrom.msoScaleFromTopLeft);
						OLEObject.ScaleHeight(1.0F,Office.MsoTriState.msoTrue,Office.MsoScaleFrom.msoScaleFromTopLeft);
						OLEObject.Select(Office.MsoTriState.msoTrue);
						break;
					}
				}
			}
			catch(Exception oe)
			{
				MessageBox.Show(oe.Message, ((IOfficeSupport)this).Name,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		object IOfficeSupport.FindOpenDocument(string filepath)
		{
			IEnumerator ie = applicationObject.Presentations.GetEnumerator();
			while (ie.MoveNext())
			{
				// The comparison ignores case by lowering both sides; the matching Presentation is
				// returned as an object.
				if (((PowerPoint.Presentation)ie.Current).FullName.ToLower() == filepath.ToLower())
					return ie.Current;
			}
			return null;
		}

		bool IOfficeSupport.OpenDocumentFromLocation(string filepath, bool untitled)
		{
			try 
			{
				// Opened writable, with a window, and untitled when asked, so a later save cannot
				// overwrite the source path.
				applicationObject.Presentations.
					Open(filepath, Office.MsoTriState.msoFalse, untitled?Office.MsoTriState.msoTrue:Office.MsoTriState.msoFalse, Office.MsoTriState.msoTrue);
				return true;
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, ((IOfficeSupport)this).Name,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			return false;
		}

		
		void IOfficeSupport.SaveDocumentInLocation(string filepath)
		{
			((IOfficeSupport)this).SaveDocumentInLocation(filepath, -1);
		}
		
		void IOfficeSupport.SaveDocumentInLocation(string filepath, int typeIdx)
		{
			// This flag must be raised before SaveAs so that PresentationBeforeSave lets this save
			// through; it is cleared again after the call, and also before the error is passed on
			// to the caller if SaveAs throws.
			this.InSave = true;

			try 
			{
				PowerPoint.PpSaveAsFileType type = PowerPoint.PpSaveAsFileType.ppSaveAsDefault;
				if (typeIdx!=-1)
					type = (PowerPoint.PpSaveAsFileType)((SaveTypeInfo)SaveTypesList[typeIdx]).FormatId;
				applicationObject.ActivePresentation.SaveAs(filepath, type, Office.MsoTriState.msoFalse);
			}
			catch
			{
				this.InSave = false;
				throw;
			}

			this.InSave = false;
		}

		void IOfficeSupport.SaveAs() 
		{
		}
	
		void IOfficeSupport.SaveActiveDocument()
		{
			try 
			{
				applicationObject.ActivePresentation.Save();
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message, ((IOfficeSupport)this).Name,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		void IOfficeSupport.OnBeginShutdown()
		{
		}

		/// <summary>
		/// Unsaved changes are saved without asking before closing. An exception from Save or Close
		/// reaches the caller; otherwise the result is true.
		/// </summary>
		bool IOfficeSupport.CloseActiveDocument()
		{
			if (applicationObject.ActivePresentation.Saved == Office.MsoTriState.msoTrue)
			{
				applicationObject.ActivePresentation.Close();
			}
			else 
			{
				applicationObject.ActivePresentation.Save();
				applicationObject.ActivePresentation.Close();
			}
			return true;
		}

		int IOfficeSupport.SaveCopyAs(ref string filepath)
		{
			// A presentation with no file on disk gets ".ppt" appended to the ref path, so the
			// caller sees the name actually used.
			if (!(File.Exists(applicationObject.ActivePresentation.FullName)))
				filepath = filepath + ".ppt";

			try 
			{
				applicationObject.ActivePresentation.
					SaveCopyAs(filepath, PowerPoint.PpSaveAsFileType.ppSaveAsDefault, Office.MsoTriState.msoFalse);
				// 0 means the copy was written and 1 means any failure.
				return 0;
			} catch 
			{
				return 1;
			}
		}

		void IOfficeSupport.InitializeEvents()
		{
			applicationObject.PresentationOpen += new PowerPoint.EApplication_PresentationOpenEventHandler(PresentationOpen);
			applicationObject.PresentationBeforeSave += new PowerPoint.EApplication_PresentationBeforeSaveEventHandler(PresentationBeforeSave);
			applicationObject.WindowActivate += new PowerPoint.EApplication_WindowActivateEventHandler(WindowActivate);
			applicationObject.WindowDeactivate += new PowerPoint.EApplication_WindowDeactivateEventHandler(WindowDeactivate);
		}

		private void WindowActivate(PowerPoint.Presentation pres, PowerPoint.DocumentWindow win)
		{
			if (OnRefreshMenuItems != null) OnRefreshMenuItems(WindowActivation.Active);
		}

		private void WindowDeactivate(PowerPoint.Presentation pres, PowerPoint.DocumentWindow win)
		{
			// Deactivation refreshes menus only while exactly one presentation is open.
			if (OnRefreshMenuItems != null && applicationObject.Presentations.Count == 1) OnRefreshMenuItems(WindowActivation.Deactive);
		}

		RefreshMenuItemsHandler IOfficeSupport.OnRefreshMenuItems
		{
			set {OnRefreshMenuItems += value;}
		}

		DocumentOpenHandler IOfficeSupport.OnDocumentOpen
		{
			set {OnDocumentOpen += value;}
		}

		private void PresentationOpen(PowerPoint.Presentation pres)
		{
			if (OnDocumentOpen != null) OnDocumentOpen(pres.FullName);
		}

		#endregion

		#region Core & Version Support
		object IOfficeSupport.FindControl(object index, object tag)
		{
			// Without an index, every command bar is searched for visible controls with the tag.
			// With an index, only that bar is searched, including nested controls.
			return index==null?
				applicationObject.CommandBars.FindControl(
				 System.Reflection.Missing.Value,
				 System.Reflection.Missing.Value,
				 tag,
				 true
				):
				applicationObject.CommandBars[index].FindControl(
				System.Reflection.Missing.Value,
				System.Reflection.Missing.Value,
				tag,
				true,
				true
				);
		}
		/// <summary>
		/// Adds a match on the button's Parameter. With an index, only the first control found by
		/// tag is checked, while without one, every visible button with the tag is scanned.
		/// </summary>
		object IOfficeSupport.FindControl(object index, object tag, string parameter)
		{
			if (index!=null) 
			{
				Office.CommandBarButton button = (Office.CommandBarButton)applicationObject.CommandBars[index].FindControl(
					System.Reflection.Missing.Value,
					System.Reflection.Missing.Value,
					tag,
					true,
					true
					);

				return button!=null && button.Parameter == parameter?button:null;
			}

			Office.CommandBarControls controls = applicationObject.CommandBars.FindControls(
					Office.MsoControlType.msoControlButton,
					System.Reflection.Missing.Value,
					tag,true);
				
			if (controls!=null)
			{
				IEnumerator ienum = controls.GetEnumerator();
				while (ienum.MoveNext())
					if (((Office.CommandBarButton)ienum.Current).Parameter == parameter) return ienum.Current;
			}
			return null;
		}

		object IOfficeSupport.FindControls(object tag)
		{
			// With Visible set to false, hidden buttons with the tag are returned too.
			return applicationObject.CommandBars.FindControls(
				Office.MsoControlType.msoControlButton,
				System.Reflection.Missing.Value,
				tag,false);
		}
		#endregion

		DocumentBeforeSaveHandler IOfficeSupport.DocumentBeforeSave
		{
			set {OnPresentationBeforeSave += value;}
		}

		private void PresentationBeforeSave(PowerPoint.Presentation pres, ref bool Cancel)
		{
			// Only saves started outside this class are caught here, for presentations listed in
			// Global.fsOpenedVersions while Global.Enforced is false.
			if (!InSave && Global.fsOpenedVersions.Contains(pres.FullName) && !Global.Enforced)
			{
				DialogResult dr = 
					MessageBox.Show(string.Format(OfficeRC.Messages.ReadOnlyPresentationPropmt,pres.FullName),
					((IOfficeSupport)this).Name,
					MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

				if (dr == DialogResult.OK) 
				{
					((IOfficeSupport)this).SaveAs();
				}
				
				// Set whatever the user answers, so PowerPoint's own save of such a presentation
				// never goes ahead.
				Cancel = true;
			}
		}
		#endregion
	}
}
