/*
 * Implements IOfficeSupport over an Excel Application object passed to the constructor, so callers
 * can work with workbooks, command bars and dialogs through one interface. Most members cast the
 * stored object to Excel._Application and act on the active workbook or on the CommandBars
 * collection. SaveDialogFilter builds the format list that SaveAsFormatIdx and
 * SaveDocumentInLocation index into, so it must be read before either of them uses a format index.
 * InitializeEvents subscribes to Excel's workbook and window events and forwards them to handlers
 * that callers add through setter-only interface properties. The InSave flag lets
 * WorkbookBeforeSave ignore saves started by SaveDocumentInLocation.
 */
namespace LansaRel.MSOffice 
{
	using System;
    using System.Runtime.InteropServices;
	
    using System.IO;
    using System.Windows.Forms;
    using System.Collections;
	using System.Reflection;

	using Office = Microsoft.Office.Core;
	
	
	
	/// <summary>
	/// State held per instance: the application object, the lazily built save-format list, the
	/// menu-added and in-save flags, the three enforced buttons and the three event delegates.
	/// </summary>
	public class MSExcel2000 : IOfficeSupport
	{
		/// <summary>
		/// Built-in control ids. They are used to look up buttons with CommandBars.FindControl and
		/// to tell those buttons apart by Ctrl.Id in EnforceBtnsClick; OpenControlId also decides
		/// ActiveDocumentEditMode.
		/// </summary>
		private const int OpenControlId = 23;
		private const int SaveControlId = 3;
		private const int SaveAsControlId = 748;

		private Excel.Application applicationObject;

		public MSExcel2000(object iapplicationobject)
		{			
			// The cast throws InvalidCastException if the object is not an Excel Application, so a
			// wrong host fails here at construction.
			applicationObject = (Excel.Application)iapplicationobject;
		}

        #region Properties

	    /// <summary>
	    /// Returns the built-in document properties of the active workbook as DictionaryEntry pairs
	    /// of name and value.
	    /// </summary>
	    System.Collections.ArrayList IOfficeSupport.GetDocumentProperties()
	    {
	        System.Collections.ArrayList arrlist = new ArrayList();
	        try
	        {	        
                // The collection items arrive as plain objects, so Name and Value are read by late
                // binding through InvokeMember.
                foreach(object _DocumentProperty in (IEnumerable)((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).BuiltinDocumentProperties)
		        {
			        // Each property has its own try, so one property that can't be read is skipped
			        // without losing the rest. An outer failure, such as there being no active
			        // workbook, returns whatever was gathered so far, which may be an empty list.
			        try 
			        {
					    arrlist.Add(new DictionaryEntry(
					        _DocumentProperty.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, _DocumentProperty, new object[0]), 
						    _DocumentProperty.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, _DocumentProperty, new object[0])));
			        }
			        catch{}
		        }
		    }
            catch{}
            return arrlist;
	    }
	    /// <summary>
	    /// Sets the indexed Item property of BuiltinDocumentProperties through late binding, with
	    /// Name as the index and Value as the new value. Any failure, such as an unknown name, is
	    /// swallowed, so the caller gets no sign that nothing was set.
	    /// </summary>
	    void IOfficeSupport.SetDocumentProperty(object Name, object Value)
	    {
            try
            {
                ((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).BuiltinDocumentProperties.GetType().InvokeMember(
                    "Item", BindingFlags.SetProperty, null, ((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).BuiltinDocumentProperties, new object[] {Name, Value});
            }
            catch{}
	    }

	    int IOfficeSupport.RecentsCount
	    {
	        get{
	            // This is the maximum size of Excel's recent-files list, not the number of entries
	            // it currently holds.
	            return (int)(((Excel._Application)applicationObject).RecentFiles.Maximum);
	        }
	    }

        string[] IOfficeSupport.OpenDocList
        {
            get{
                // The array is sized from Workbooks.Count before enumerating, so the slots are
                // filled in enumeration order. With no workbooks open the result is an empty
                // array.
                string[] arr = new string[((Excel._Application)applicationObject).Workbooks.Count];
                int i=0;
                System.Collections.IEnumerator enumerator = ((Excel._Application)applicationObject).Workbooks.GetEnumerator();
                while(enumerator.MoveNext())
                {
                    arr[i++] = ((Excel._Workbook)(Excel.Workbook)enumerator.Current).FullName;
                }
                return arr;
            }
        }

        void IOfficeSupport.RemoveFromRecentFiles(string path)
        {
        }

        #endregion

        #region Control Adding

	    string IOfficeSupport.Name
	    {
	        get{
	            return ((Excel._Application)applicationObject).Name;
	        }
	    }


		/// <summary>
		/// Set once the popup has been created here. A later failed lookup then returns null
		/// instead of adding a second LansaRel popup.
		/// </summary>
		bool iMenuAdded = false;
	    object IOfficeSupport.LansaRelMenu
	    {
	        get
	        {
                Office.CommandBarPopup _CommandBarPopup;
				try
		        {
					// The Controls indexer throws when no control has the caption LansaRel, which
					// sends control to the catch below.
					return (Office.CommandBarPopup)((Office._CommandBars)((Excel._Application)applicationObject).CommandBars).ActiveMenuBar.Controls["LansaRel"];
				}
				catch
				{
					if (!iMenuAdded)
					{
						// Adds the popup before position 7 of the active menu bar. The false last
						// argument makes it non-temporary, so it is not discarded when the session
						// ends.
						_CommandBarPopup = (Office.CommandBarPopup)((Office._CommandBars)((Excel._Application)applicationObject).CommandBars).ActiveMenuBar.Controls.Add(Office.MsoControlType.msoControlPopup
							, System.Reflection.Missing.Value, System.Reflection.Missing.Value, 7, false);
                    	_CommandBarPopup.Caption = OfficeRC.ContextMenu.LansaRelMenu;
						_CommandBarPopup.Tag = "MenuFS";
						iMenuAdded = true;
						return _CommandBarPopup;
					}
					else return null;
				}
	        }
	    }

	    object IOfficeSupport.LansaRelBar
	    {
	        get
	        {
	            try{
					// Looks up the toolbar by its resource name. The indexer throws when no such
					// bar exists, and that is mapped to null.
					return ((Office._CommandBars)((Excel._Application)applicationObject).CommandBars)[OfficeRC.ContextMenu.LansaRelToolbar];
				}
	            catch{
					return null;
				}
	        }
	    }

        #region File Dialog

        string[] IOfficeSupport.OpenDialogFilter
        {
            get{
                // Each entry has the Windows Forms filter form of a description, a bar, and
                // patterns separated by semicolons.
                return new string[]
                {
                "All Files|*.*"
                ,"All Microsoft Excel Files|*.xl*; *.xls; *.xlt; *.htm; *.html; *.mht; *.mhtml; *.xml; *.xla; *.xlm; *.xlc; *.xlw; *.odc"
                ,"Microsoft Excel Files|*.xl*; *.xls; *.xla; *.xlt; *.xlm; *.xlc; *.xlw"
                ,"Web Pages and Web Archives|*.htm; *.html; *.mht; *.mhtml"
                ,"XML Files|*.xml"
                ,"Text Files|*.prn; *.txt; *.csv"
                ,"All Data Sources|*.odc; *.udl; *.dsn; *.mdb; *.mde; *.dbc; *.iqy; *.dqy; *.rqy; *.oqy; *.cub"
                ,"Access Databases|*.mdb; *.mde"
                ,"Query Files|*.iqy; *.dqy; *.oqy; *.rqy"
                ,"Lotus 1-2-3 Files|*.wk?"
                ,"Quattro Pro/DOS Files|*.wq1"
                ,"Microsoft Works 2.0 Files|*.wks"
                ,"dBase Files|*.dbf"
                ,"Microsoft Excel 4.0 Macros|*.xlm; *.xla"
                ,"Microsoft Excel 4.0 Charts|*.xlc"
                ,"Microsoft Excel 4.0 Workbooks|*.xlw"
                ,"Worksheets|*.xls"
                ,"Workspaces|*.xlw"
                ,"Templates|*.xlt"
                ,"Add-Ins|*.xla; *.xll"
                ,"Toolbars|*.xlb"
                ,"SYLK Files|*.slk"
                ,"Data Interchange Format|*.dif"
                ,"Backup Files|*.xlk; *.bak"
                };
            }
        }
  
        /// <summary>
        /// Built on the first read of SaveDialogFilter and kept for the object's life. Its order
        /// defines the format indices used by SaveAsFormatIdx and SaveDocumentInLocation.
        /// </summary>
        private ArrayList SaveTypesList = null;
        string[] IOfficeSupport.SaveDialogFilter
        {
            get
            {
                // The list is built only once, so later reads reuse it and a given index always
                // means the same format.
                if (SaveTypesList == null)
                {
                    SaveTypesList = new ArrayList();
                    SaveTypesList.AddRange  (new SaveTypeInfo[]
                    {
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlWorkbookNormal, "Microsoft Excel Workbook|*.xls"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlHtml, "Web Page|*.htm; *.html"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlXMLSpreadsheet, "XML Spreadsheet|*.xml"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlTemplate, "Template|*.xlt"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlCurrentPlatformText, "Text (Tab delimited)|*.txt"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlUnicodeText, "Unicode Text|*.txt"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlExcel5, "Microsoft Excel 5.0/95 Workbook|*.xls"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlExcel9795, "Microsoft Excel 97-2002 & 5.0/95 Workbook|*.xls"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlCSV, "CSV (Comma delimited)|*.csv"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlExcel4, "Microsoft Excel 4.0 Worksheet|*.xls"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlExcel3, "Microsoft Excel 3.0 Worksheet|*.xls"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlExcel2, "Microsoft Excel 2.1 Worksheet|*.xls"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlExcel4Workbook, "Microsoft Excel 4.0 Workbook|*.xlw"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlWK4, "WK4 (1-2-3)|*.wk4"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlWK3FM3, "WK3,FM3 (1-2-3)|*.wk3"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlWK3, "WK3 (1-2-3)|*.wk3"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlWK1FMT, "WK1,FMT (1-2-3)|*.wk1"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlWK1ALL, "WK1,ALL (1-2-3)|*.wk1"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlWK1, "WK1 (1-2-3)|*.wk1"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlWKS, "WKS (1-2-3)|*.wks"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlWQ1, "WQ1 (Quattro Pro/DOS)|*.wq1"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlDBF4, "DBF 4 (dBASE IV)|*.dbf"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlDBF3, "DBF 3 (dBASE III)|*.dbf"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlDBF2, "DBF 2 (dBASE II)|*.dbf"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlTextPrinter, "Formatted Text (Space delimited)|*.prn"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlTextMac, "Text (Macintosh)|*.txt"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlTextMSDOS, "Text (MS-DOS)|*.txt"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlCSVMac, "CSV (Macintosh)|*.csv"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlCSVMSDOS, "CSV (MS-DOS)|*.csv"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlDIF, "DIF (Data Interchange Format)|*.dif"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlSYLK, "SYLK (Symbolic Link)|*.slk"),
                    new SaveTypeInfo((int)Excel.XlFileFormat.xlAddIn, "Microsoft Excel Add-In|*.xla")
                    });
                }
                // Descriptions are returned in list order, so array index i pairs with the format
                // at SaveTypesList[i]. For example, index 0 is xlWorkbookNormal and index 8 is
                // xlCSV.
                string[] arr = new string[SaveTypesList.Count];
                for (int i = 0; i < SaveTypesList.Count; i ++) arr[i] = ((SaveTypeInfo)SaveTypesList[i]).Description;
                return arr;
            }
        }

        string IOfficeSupport.ActiveDocumentFullName
        {
            get{
	            // This and the ActiveDocument members below read the active workbook directly.
	            // They throw when no workbook is active, because ActiveWorkbook is then null.
	            return ((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).FullName;
            }
        }

        string IOfficeSupport.ActiveDocumentPath
        {
            get{
	            return ((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).Path;
            }
        }

        string IOfficeSupport.ActiveDocumentName
        {
            get{
	            return ((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).Name;
            }
        }

        bool IOfficeSupport.ActiveDocumentReadOnly
        {
            get{
	            return ((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).ReadOnly;
            }
        }

        bool IOfficeSupport.ActiveDocumentSaved
        {
            get{
	            return ((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).Saved;
            }
        }

        bool IOfficeSupport.ActiveDocumentEditMode
        {
            get{
			    try{
				    // Reports edit mode when the Open button on the worksheet menu bar is
				    // disabled. A missing bar or control, or any other failure, falls through to
				    // false.
				    return !((Office._CommandBars)((Excel._Application)applicationObject).CommandBars)["Worksheet Menu Bar"].
						FindControl(Type.Missing, OpenControlId, Type.Missing, Type.Missing, true).Enabled;
			    }
			    catch{}
			    return false;
            }
        }

        string IOfficeSupport.SaveAsFileName
        {
            get{
                // Offers the active workbook's Name, which has no folder part, as the default file
                // name.
                return ((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).Name;
            }
        }

        int IOfficeSupport.SaveAsFormatIdx
        {
            get{
                try
                {
                    // Finds the list index whose FormatId matches the active workbook's
                    // FileFormat. If SaveDialogFilter has not been read yet, the list is null and
                    // the exception is caught. A format that is not in the list also falls
                    // through. Both cases return index 0, the normal workbook format.
                    for (int i = 0; i < SaveTypesList.Count; i ++)
                        if (((SaveTypeInfo)SaveTypesList[i]).FormatId == (int)((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).FileFormat)
                            return i;
                }
                catch
                {
                }
                return 0;
            }
        }


        #endregion

		object IOfficeSupport.FindControl(object index, object tag)
		{
	        if (index != null) 
			{
				// With a bar index, searches that bar for a visible control with the tag,
				// recursing into popups. Only the first match is returned.
				return ((Office._CommandBars)((Excel._Application)applicationObject).CommandBars)[index].FindControl(Type.Missing, Type.Missing, tag, true, true);
			}
	        else
			{
				// Without an index, searches all command bars for the first visible control that
				// carries the tag.
				return ((Office._CommandBars)((Excel._Application)applicationObject).CommandBars).FindControl(Type.Missing, Type.Missing, tag, true);
			}
        }


		object IOfficeSupport.FindControl(object index, object tag, string parameter)
		{
			if (index != null) 
			{
				// Only the first tag match on this bar is checked. A later button with the same
				// tag and the wanted Parameter is therefore not found.
				Office.CommandBarButton _CommandBarButton1 = (Office.CommandBarButton)((Office._CommandBars)((Excel._Application)applicationObject)
					.CommandBars)[index].FindControl(Type.Missing, Type.Missing, tag, true, true);
				if (_CommandBarButton1 != null && _CommandBarButton1.Parameter == parameter)
					return _CommandBarButton1;
			}
			else 
			{
				// Across all bars, every visible button with the tag is fetched and checked in
				// turn. FindControls returns null when nothing matches, which is why the result is
				// checked.
				Office.CommandBarControls _CommandBarControls = ((Office._CommandBars)((Excel._Application)applicationObject).CommandBars).FindControls
						(Office.MsoControlType.msoControlButton, Type.Missing, tag, true);
				if (_CommandBarControls != null)
				{
					System.Collections.IEnumerator enumerator = _CommandBarControls.GetEnumerator();
					while (enumerator.MoveNext()) 
					{
						// The cast holds because the search was limited to msoControlButton.
						// Parameter is compared with ordinal, case-sensitive string equality.
						if (((Office.CommandBarButton)enumerator.Current).Parameter == parameter)
							return enumerator.Current;
					}
				}
			}
			return null;
		}


		object IOfficeSupport.FindControls(object tag)
		{
			// Returns every button carrying the tag, without limiting the search to visible ones,
			// or null when none match.
			return ((Office._CommandBars)((Excel._Application)applicationObject).CommandBars).FindControls(Office.MsoControlType.msoControlButton, Type.Missing, tag, false);
		}

		#endregion

        #region On connect, disconnect and quit events

		void IOfficeSupport.OnBeginShutdown()
		{
		}

        void IOfficeSupport.CompareAndMerge(string filepath, bool compare)
        {
        }

        object IOfficeSupport.FindOpenDocument(string filepath)
        {
            System.Collections.IEnumerator enumerator = ((Excel._Application)applicationObject).Workbooks.GetEnumerator();
			while(enumerator.MoveNext())
			{
				// Full paths are compared case-insensitively by lowering both sides. The result is
				// the Excel workbook object, or null when no open workbook matches.
				if (((Excel._Workbook)(Excel.Workbook)enumerator.Current).FullName.ToLower() == filepath.ToLower()) return enumerator.Current;
			}
            return null;
        }

        bool IOfficeSupport.OpenDocumentFromLocation(string filepath, bool untitled)
        {
            try 
			{
				// With untitled set, the file serves as a template for a new, unsaved workbook
				// instead of being opened itself.
				if (untitled)
					((Excel._Application)applicationObject).Workbooks.Add(filepath);
				else
					((Excel._Application)applicationObject).Workbooks.Open(filepath,Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 
						Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, false);
			}
			catch(Exception ex)
			{
				// The HRESULT text is matched at the start of the exception message. That code
				// shows the edit-mode message under the LansaRel title; any other error shows
				// Excel's own message under the application name. Both cases return false.
				if (ex.Message.StartsWith("Exception from HRESULT: 0x800A03EC"))
					MessageBox.Show(OfficeRC.Messages.OpenWorkbookFailEditMode, LansaRel.Explorer.RC.MainLayout.LansaRel, 
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				else
					MessageBox.Show(ex.Message, ((Excel._Application)applicationObject).Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
            return true;
        }


        /// <summary>
        /// Pictures and objects go onto the active sheet; Excel has no text insert, so a plain
        /// file is embedded as an object too.
        /// </summary>
        void IOfficeSupport.InsertFile(string filepath, InsertFileType filetype)
        {
            try
            {
                Excel._Worksheet sheet = (Excel._Worksheet)((Excel._Application)applicationObject).ActiveSheet;
                // A picture is inserted onto the active sheet. Anything else is added as an OLE
                // object that is embedded, not linked, and shown as content rather than as an
                // icon.
                if (filetype == InsertFileType.Picture)
                    ((Excel.Pictures)sheet.Pictures(Type.Missing)).Insert(filepath, Type.Missing);
                else
                    ((Excel.OLEObjects)sheet.OLEObjects(Type.Missing)).Add(Type.Missing, filepath, false, false,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch(Exception ex)
            {
                // Uses the same split as OpenDocumentFromLocation: the edit-mode HRESULT gets a
                // resource message, and any other error shows Excel's message. Nothing is
                // rethrown.
                if (ex.Message.StartsWith("Exception from HRESULT: 0x800A03EC"))
                    MessageBox.Show(OfficeRC.Messages.InsertFailEditMode, LansaRel.Explorer.RC.MainLayout.LansaRel,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                else
                    MessageBox.Show(ex.Message, ((Excel._Application)applicationObject).Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// True only while SaveDocumentInLocation runs, so WorkbookBeforeSave leaves the program's
        /// own SaveAs alone. It is reset in finally.
        /// </summary>
        bool InSave = false;
        /// <summary>
        /// Passing -1 skips the format lookup and leaves the file format to Excel.
        /// </summary>
        void IOfficeSupport.SaveDocumentInLocation(string filepath)
        {
            ((IOfficeSupport)this).SaveDocumentInLocation(filepath, -1);
        }


        void IOfficeSupport.SaveDocumentInLocation(string filepath, int typeIdx)
        {
            // Set before any file work begins, so the SaveAs below can never reach the
            // interception in WorkbookBeforeSave.
            InSave = true;
            string backup = null;
            try
            {
                // Any existing file at the target is copied aside and deleted first, so SaveAs does
                // not raise its own overwrite prompt. The copy is put back if SaveAs fails. Failure
                // to delete is ignored and SaveAs then handles the conflict.
                FileInfo fileinfo = new FileInfo(filepath);
                if (fileinfo.Exists)
                {
                    string tmp = Path.GetTempFileName();
                    fileinfo.CopyTo(tmp, true);
                    backup = tmp;
                    fileinfo.Delete();
                }
            }
            catch{}
            try
            {
                object ft = Type.Missing;
                // Any other typeIdx indexes the list built by SaveDialogFilter, so that getter
                // must have run. A null list or an out-of-range index throws into the catch, which
                // restores the backup and rethrows.
                if (typeIdx != -1) ft = ((SaveTypeInfo)SaveTypesList[typeIdx]).FormatId;
				((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).SaveAs(filepath, ft
					, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange
					, Excel.XlSaveConflictResolution.xlUserResolution, false, Type.Missing, Type.Missing);
            }
            catch
            {
                // On failure, the old file is copied back over the target and the original
                // exception is rethrown. A failed restore is ignored.
                try { if (backup != null) File.Copy(backup, filepath, true); }
                catch{}
                throw;
            }
            finally
            {
                // The temporary copy is removed whether the save succeeded or failed.
                try { if (backup != null) File.Delete(backup); }
                catch{}
                InSave = false;
            }
        }

        /// <summary>
        /// Shows Excel's built-in Save As dialog with every argument left at its default. Whether
        /// the user saved or cancelled is not reported back.
        /// </summary>
        void IOfficeSupport.SaveAs()
        {
		    ((Excel._Application)applicationObject).Dialogs[Excel.XlBuiltInDialog.xlDialogSaveAs].Show(
		        Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,
    	        Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,
    		    Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,
			    Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing);
        }
        
        void IOfficeSupport.SaveActiveDocument()
        {
            try
            {
                ((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).Save();
            }
            catch(Exception ex)
            {
                // Errors from Save are shown to the user rather than thrown.
                MessageBox.Show(ex.Message, ((Excel._Application)applicationObject).Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        bool IOfficeSupport.CloseActiveDocument()
        {
            // The full name is captured before Close, so it can be compared afterwards.
            string filepath = ((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).FullName;
            ((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).Close(Type.Missing, Type.Missing, Type.Missing);
            try
            {
                // If the active workbook still has the same full name, the close did not take
                // effect, for instance because the user cancelled a save prompt, and false is
                // returned. When no workbook remains, reading the name throws, and the method
                // returns true.
                if (filepath == ((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).FullName) return false;
            }
            catch {}
            return true;
        }

        int IOfficeSupport.SaveCopyAs(ref string filepath)
        {
            // Appends .xls when the active workbook has no file on disk yet. For example, Book1
            // becomes Book1.xls. Because filepath is passed by ref, the caller sees the changed
            // name.
            if (!System.IO.File.Exists(((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).FullName)) filepath = filepath + ".xls";
			try{
				((Excel._Workbook)((Excel._Application)applicationObject).ActiveWorkbook).SaveCopyAs(filepath);
				// 0 means the copy was written.
				return 0;
			}
			catch(Exception ex)
			{
				// Only the edit-mode HRESULT gets a message box. A failure returns 1, so callers
				// can tell from the result that the copy was not written.
				if (ex.Message.StartsWith("Exception from HRESULT: 0x800A03EC"))
					MessageBox.Show(OfficeRC.Messages.SendWorkbookFailEditMode, LansaRel.Explorer.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);	
				return 1;
			}
        }
        #endregion

        #region Events

		/// <summary>
		/// Under the Enforce policy the built-in Open, Save and Save As buttons are also routed to
		/// the LansaRel menu (EnforceBtnsClick).
		/// </summary>
		void IOfficeSupport.InitializeEvents()
		{
			((Excel._Application)applicationObject).WorkbookOpen += new Excel.AppEvents_WorkbookOpenEventHandler(WorkbookOpen);
			((Excel._Application)applicationObject).WorkbookBeforeSave += new Excel.AppEvents_WorkbookBeforeSaveEventHandler(WorkbookBeforeSave);
			((Excel._Application)applicationObject).WindowActivate += new Excel.AppEvents_WindowActivateEventHandler(WindowActivate);
			((Excel._Application)applicationObject).WindowDeactivate += new Excel.AppEvents_WindowDeactivateEventHandler(WindowDeactivate);

			// Under the enforce policy, the built-in buttons are looked up by control id and given
			// an extra Click handler.
			if (Global.Enforced)
			{
				Office._CommandBars bars = (Office._CommandBars)((Excel._Application)applicationObject).CommandBars;
				// The buttons are kept in fields rather than locals, so the wrappers carrying the
				// Click handlers stay referenced for this object's lifetime.
				openBtn = (Office.CommandBarButton)bars.FindControl(Type.Missing, OpenControlId, Type.Missing, Type.Missing);
				saveBtn = (Office.CommandBarButton)bars.FindControl(Type.Missing, SaveControlId, Type.Missing, Type.Missing);
				saveasBtn = (Office.CommandBarButton)bars.FindControl(Type.Missing, SaveAsControlId, Type.Missing, Type.Missing);
				openBtn.Click += new Office._CommandBarButtonEvents_ClickEventHandler(EnforceBtnsClick);
				saveBtn.Click += new Office._CommandBarButtonEvents_ClickEventHandler(EnforceBtnsClick);
				saveasBtn.Click += new Office._CommandBarButtonEvents_ClickEventHandler(EnforceBtnsClick);
			}
		}

		private void WindowActivate(Excel.Workbook wbook, Excel.Window win)
		{
			// Every window activation asks the subscribers to refresh their menu items as active.
			if (OnRefreshMenuItems != null) OnRefreshMenuItems(WindowActivation.Active);
		}

		private void WindowDeactivate(Excel.Workbook wbook, Excel.Window win)
		{
			// Deactivation is forwarded only when exactly one workbook is open.
			if (OnRefreshMenuItems != null && ((Excel._Application)applicationObject).Workbooks.Count == 1) OnRefreshMenuItems(WindowActivation.Deactive);
		}

		private event RefreshMenuItemsHandler OnRefreshMenuItems;
        /// <summary>
        /// The setter adds with +=, so each assignment adds another handler and none is removed.
        /// The other two event properties below work the same way.
        /// </summary>
        RefreshMenuItemsHandler IOfficeSupport.OnRefreshMenuItems { set {OnRefreshMenuItems += value;} }

		private void WorkbookOpen(Excel.Workbook wb)
		{
			// Forwards the full path of each workbook Excel opens, including those opened through
			// OpenDocumentFromLocation.
			if (OnDocumentOpen != null) OnDocumentOpen(((Excel._Workbook)wb).FullName);
		}

		private event DocumentOpenHandler OnDocumentOpen;
        DocumentOpenHandler IOfficeSupport.OnDocumentOpen { set {OnDocumentOpen += value;} }

		private void WorkbookBeforeSave(Excel.Workbook wb, bool SaveAsUI, ref bool Cancel)
		{
			// Intercepts only a Save As started by the user, not by this class, on a workbook
			// listed in Global.fsOpenedVersions. The handler is called last, thanks to
			// short-circuiting, and its true result cancels Excel's save. With several
			// subscribers, the last one's result decides.
			if (!InSave && SaveAsUI && Global.fsOpenedVersions.Contains(((Excel._Workbook)wb).FullName) && OnWorkbookBeforeSave != null && OnWorkbookBeforeSave())
			{
				// The path is removed before cancelling, so the next Save As of the same workbook
				// is left to Excel.
				Global.fsOpenedVersions.Remove(((Excel._Workbook)wb).FullName);
				Cancel = true;
			}
		}

		private event DocumentBeforeSaveHandler OnWorkbookBeforeSave;
        DocumentBeforeSaveHandler IOfficeSupport.DocumentBeforeSave { set {OnWorkbookBeforeSave += value;} }
		
		private Office.CommandBarButton openBtn, saveBtn, saveasBtn;
        /// <summary>
        /// Replaces the built-in Open, Save and Save As buttons with items of the LansaRel menu:
        /// Open maps to item 1, Save to item 3 and Save As to item 4. The mapping depends on that
        /// menu keeping this order.
        /// </summary>
        private void EnforceBtnsClick(Office.CommandBarButton Ctrl, ref Boolean CancelDefault)
        {
			try
			{
				Office.CommandBarButton b = null;
				// Ctrl.Id tells which built-in button was clicked. The menu's Controls collection
				// is 1-based.
				switch (Ctrl.Id)
				{
					case OpenControlId: b = (Office.CommandBarButton)
							((Office.CommandBarPopup)((IOfficeSupport)this).LansaRelMenu).Controls[1]; break;
					case SaveControlId: b = (Office.CommandBarButton)
							((Office.CommandBarPopup)((IOfficeSupport)this).LansaRelMenu).Controls[3]; break;
					case SaveAsControlId: b = (Office.CommandBarButton)
							((Office.CommandBarPopup)((IOfficeSupport)this).LansaRelMenu).Controls[4]; break;
				}
				// accDoDefaultAction runs the chosen menu item as if it had been clicked.
				if (b != null) b.accDoDefaultAction(Type.Missing);
			}
			catch{}
            // Set even when routing failed, so the built-in Open, Save or Save As never runs while
            // enforced.
            CancelDefault = true;
        }
        #endregion

	}
}
