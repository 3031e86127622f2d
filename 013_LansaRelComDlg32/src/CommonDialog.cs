/*
 * A Windows Forms base dialog for opening or saving documents in a custom shell namespace. It
 * hosts an IShellView for browsing and a classification panel beside it. The constructor reads the
 * stored layout from the registry and builds the toolbars and the Look In tree combo. On Load, a
 * worker thread finds the last visited folder and uses backWindowControl.Invoke to fill the file
 * types and the places layout on the UI thread. Every move sets curPidlFQ and curPidlRel, whose
 * setters free the previous PIDL, and then calls BrowseFolder, which replaces the view window.
 * OnOpen resolves the typed name or the selection, may descend into a folder, and on success
 * stores DocumentNames and the last visited folder and closes with OK.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;
using LansaRel.Explorer;
using LansaRel.Core;
using LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Win32.User;
using LansaRel.Win32.Winbase;
using LansaRel.Rdf;
using ContextMenu = System.Windows.Forms.ContextMenu;
using MenuItem = System.Windows.Forms.MenuItem;
using LansaRel.Controls;
 


namespace LansaRel.ComDlg32
{
	/// <summary>
	/// Abstract, so only derived classes construct it, passing whether it acts as a save dialog and
	/// the fully qualified path used to look up the last visited folder.
	/// </summary>
	public abstract class CommonDialog : System.Windows.Forms.Form
	{
		#region "Const Declarations"
		//Toolbar button indecies
		internal const int ButtonUpIndex = 0;
		internal const int ButtonViewIndex = 1;
		/// <summary>
		/// Index 2 is the separator slot created by InitializeNavigateToolbar, so the numbering
		/// skips it. Each button's Tag holds this same loop index, which
		/// toolBarNavigate_ButtonClick switches on.
		/// </summary>
		internal const int ButtonRetrievalIndex = 3;
		internal const int ButtonNewFolderIndex = 4;
		internal const int ButtonShowGhostFolderIndex = 5;
		internal const int ButtonShowFilesIndex = 6;
		internal const int ButtonViewbyIndex = 7;

		//Menu indecies
		internal const int menuClassificationIdx = 5;

		//Windows messages, keys and results
		private const int WM_SETFOCUS = 0x0007;
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_COMMAND = 0x0111;
		private const int VK_CANCEL = 0x03;
		private const int VK_BACK = 0x08;
		private const int VK_TAB = 0x09;
		private const int VK_SHIFT = 0x10;
		private const int SW_HIDE = 0;
		private const int SW_SHOWNORMAL = 1;
		private const int FILE_ATTRIBUTE_NORMAL = 0x80;
		private const uint S_OK = 0;
		private const uint S_FALSE = 1;

		//Shell view commands
		private const int FCIDM_SHVIEW_RENAME = 24;
		/// <summary>
		/// Command IDs sent to the view window as WM_COMMAND. The four view-mode IDs from 4096 on
		/// are the ones OnViewModeChange maps menu positions 0 to 3 onto.
		/// </summary>
		private const int FCIDM_SHVIEW_NEWFOLDER = 40;
		private const int FCIDM_SHVIEW_VIEWBAR = 42;
		private const int FCIDM_SHVIEW_RETRIEVAL_MODE = 45;
		private const int FCIDM_SHVIEW_DEFVIEW = 49;
		private const int FCIDM_SHVIEW_SHOW_GHOST = 52;
		private const int FCIDM_SHVIEW_SHOW_FILES = 53;
		private const int FCIDM_SHVIEW_BIGICON = 4096;
		private const int FCIDM_SHVIEW_SMALLICON = 4097;
		private const int FCIDM_SHVIEW_LISTVIEW = 4098;
		private const int FCIDM_SHVIEW_REPORTVIEW = 4099;

		//Common dialog browser state changes
		private const uint CDBOSC_SETFOCUS = 0;
		/// <summary>
		/// Notification codes passed to OnStateChange through the browser callback. Focus and
		/// selection changes re-read the selection, and a state change re-syncs the view-mode menu.
		/// </summary>
		private const uint CDBOSC_KILLFOCUS = 1;
		private const uint CDBOSC_SELCHANGE = 2;
		private const uint CDBOSC_STATECHANGE = 16;

		//Context menu query flags
		private const uint CMF_VIEWBY = 0x100000;
		/// <summary>
		/// Extra flags for QueryContextMenu in CreateButtonPopupMenu, so the shell returns only the
		/// View By entries or only the New item entries.
		/// </summary>
		private const uint CMF_NEWITEM = 0x200000;

		#endregion 

		#region "Private Member Declarations"
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonOpen;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.ToolBar toolBarNavigate;
		private System.Windows.Forms.ImageList imageListSmall;
		private System.Windows.Forms.ImageList imageListLarge;
		private TreeComboBox comboBoxLookIn;
		private System.Windows.Forms.Label labelFileName;
		private System.Windows.Forms.Label labelFileType;
		private System.Windows.Forms.ComboBox comboBoxFileName;
		private System.Windows.Forms.ComboBox comboBoxFileType;
		private System.Windows.Forms.Label labelLookIn;
		private System.Windows.Forms.ContextMenu menuViewMode;
		private System.Windows.Forms.ContextMenu menuViewBy;
		private System.Windows.Forms.ContextMenu menuNewFolder;
		private System.Windows.Forms.UserControl mainWindowControl;
		private System.Windows.Forms.UserControl backWindowControl;
		private PlaceToolBar placeToolBar;
		private ArrowButton arrowButtonLeft;
		private ClassificationControl classificationControl;
		private System.Windows.Forms.Splitter mainSplitter;
		private ArrowButton arrowButtonRight;

		/// <summary>
		/// PIDLs owned by this form. The SelectedItems setter frees the old array's entries before
		/// it stores a new one, so every assigned array must hold fresh copies.
		/// </summary>
		private nint[] selectedItems = null;
		/// <summary>
		/// Handle of the view window created by BrowseFolder. UpdateControls reads it again after
		/// re-parenting, because the handle can change.
		/// </summary>
		private nint hwndFileView;

		private IShellView  iShellView = null;
		private IShellFolder iShellFolder = null;
		/// <summary>
		/// Extensions of the chosen file type, split on ';', for example "*.doc" and "*.rtf".
		/// IncludeObject, GetFileNameWithExt, FindFileName and GetSelectedExtension all read it.
		/// </summary>
		private string[] curFilterExts = null;
		/// <summary>
		/// Private copy of ShellFolder.RootPIDL. It is the fallback last visited folder and the
		/// root passed to AddItemToLayout, and the finalizer frees it.
		/// </summary>
		private nint pidlLansaRel;

		protected bool multiSelect = false;
		protected string initDocumentName = null;
		private bool saveDialog = false;
		private string[] documentNames = null;
		private LastVisitedPath lastVisitedPath;

		/// <summary>
		/// Maps a popup menu position to the shell command ID found there. Each popup clears and
		/// refills it, so it only describes the menu that was opened most recently.
		/// </summary>
		private System.Collections.Hashtable menuIDHash = new System.Collections.Hashtable();

		/// <summary>
		/// Look In index to fall back to if browsing a newly chosen entry fails;
		/// UpdateLookInComboBox reselects it.
		/// </summary>
		private int  prevSelIndexInLookIn = 0;

		/// <summary>
		/// Index of the pushed place-bar button, or -1 when none is pushed. UpdateButtonsState
		/// releases it before it pushes the button for the new folder.
		/// </summary>
		private int layoutSelIndex = -1;
		private static System.Drawing.Color hotColor;
		private static System.Drawing.Color checkColor;
		private static System.Drawing.Color selColor;
		private int classificationControlWidth;
		/// <summary>
		/// Fires 500 ms after the last selection change in the open dialog, so the classification
		/// panel is refilled once instead of on every click.
		/// </summary>
		private System.Timers.Timer updateClassificationTimer;
		/// <summary>
		/// Form size as loaded. SaveSettings compares the current size against it and writes only
		/// what changed.
		/// </summary>
		private int formWidth;
		private int formHeight;
		private bool addExtension = true;
		private int clsfnWidth;
		/// <summary>
		/// Snapshots of the two layout modes taken in RetriveSettings, again so that only changed
		/// values are written back on close.
		/// </summary>
		private bool fullClsfn;
		private bool fullNvgn;
		private System.Windows.Forms.PictureBox pictureBoxConnect;
		private System.Threading.Thread threadGetLastVisitedPath;
		private System.Timers.Timer timerAnimate;

		/// <summary>
		/// Hand-off from BrowseObject, which runs on the view's call, to BrowseObject2, which runs
		/// later on the UI thread. A second call made before the first has run overwrites the
		/// first.
		/// </summary>
		private nint browsePidl;
		private uint browseFlags;

		private System.Windows.Forms.Control PrevTabStopCtrl;
		/// <summary>
		/// Control that gets focus when Tab leaves the file view forwards. It is the classification
		/// panel while that panel is shown, and the file name box otherwise.
		/// </summary>
		private System.Windows.Forms.Control NextTabStopCtrl
		{
			get
			{
				if(FullNavigation == false)
					return classificationControl;
				else
					return comboBoxFileName;
			}
		}
		/// <summary>
		/// True only when the last item of the current folder has a view-by-able flag or is a
		/// QuarantineItem. A missing PIDL data record counts as flag 0.
		/// </summary>
		private bool ClassificationEnable
		{
			get
			{
				PIDLDATA pidldata = PIDLManager.GetPIDLData(PIDLManager.GetLastItem(curPidlFQ));
				int folderFlag = (pidldata == null ? 0 : pidldata.FolderFlag);
				return 
					FolderFlag.IsViewByAble(folderFlag) || 
					folderFlag == FolderFlag.QuarantineItem;
			}
		}

		private bool fullNavigation = false;
		private bool FullNavigation
		{
			// Reads as true whenever classification is unavailable for the current folder, so the
			// file view then takes the whole area whatever the stored choice.
			get { return fullNavigation || !ClassificationEnable; }
			set { fullNavigation = value; }
		}

		private bool fullClassification = false;
		private bool FullClassification
		{
			// Full classification is honoured only while the current folder supports
			// classification.
			get { return fullClassification && ClassificationEnable; }
			set { fullClassification = value; }
		}

		private nint pidlRelative = System.IntPtr.Zero;
		private nint pidlFull = System.IntPtr.Zero;
		
		/// <summary>
		/// The setter frees the old PIDL. Assign a fresh copy only, never a pointer still in use
		/// elsewhere, and never the value it already holds.
		/// </summary>
		private nint curPidlRel
		{
			get { return pidlRelative; }
			set { FreePIDL(pidlRelative); pidlRelative = value; } 
		}

		/// <summary>
		/// Same ownership rule as curPidlRel: the old fully qualified PIDL is freed on every
		/// assignment.
		/// </summary>
		private nint curPidlFQ
		{
			get { return pidlFull; }
			set { FreePIDL(pidlFull); pidlFull = value; }
		}

		private bool selectFolder = false;
		private bool validateNames = false;

		public string[] DocumentNames
		{
			get { return documentNames; }
		}

		public string DocumentName
		{
			get 
			{
				if(documentNames != null && documentNames.Length > 0)
					return (documentNames[0]); 
				else
					return null;
			}
			// The initial name is kept only in a save dialog; in an open dialog the setter does
			// nothing.
			set { if (saveDialog) initDocumentName = value; }
		}

		public string Directory
		{
			get 
			{
				return PIDLManager.GetFullPath(curPidlFQ);
			}
		}

		/// <summary>
		/// When folders are being selected, returns a newly concatenated PIDL of the current folder
		/// plus the first selected item; otherwise returns the current folder itself.
		/// </summary>
		public nint FullPidl
		{
			get 
			{
				if(SelectFolder == false)
					return curPidlFQ; 
				else
					return PIDLManager.Concatinate(curPidlFQ, SelItemPidl);
			}
		}

		public nint[] SelItemPidls
		{
			get { return selectedItems; }
		}

		public nint SelItemPidl
		{
			get 
			{ 
				if (selectedItems != null)
					return selectedItems[0];
				else
					return IntPtr.Zero;
			}
		}

		public bool SelectFolder
		{
			get {return selectFolder;}
			set 
			{
				selectFolder=value;
				// The file type filter has no effect when choosing folders, so its combo is
				// disabled. Clearing the flag does not re-enable it here.
				if(selectFolder)
					comboBoxFileType.Enabled=false;
			}
		}

		protected bool SaveDialog
		{
			get {return saveDialog;}
			set 
			{
				saveDialog = value;
				// A save dialog always works on a single document.
				if (saveDialog)
					multiSelect = false;
			}
		}

		protected Object classification
		{
			get {return classificationControl.Classification;}
			set {classificationControl.Classification = (RDF)value;}
		}
		

		protected bool wipeMetadata
		{
			get { return checkBoxWipeMetadata.Checked; }
		}
		
		public string[] Filters;
		private int filterIndex = 0;

		public string Title
		{
			get { return Text; }
			set { Text = value; }
		}
		public bool ValidateNames
		{
			get {return validateNames;}
			set {validateNames=value;}
		}

		public int FilterIndex
		{
			get 
			{
				return filterIndex; 
			}
			set 
			{
				filterIndex = value; 
			}
		}

		private System.Windows.Forms.CheckBox checkBoxWipeMetadata;
		public string fullyQualifiedPath = null;
		private nint lastVisitedPidl;

		public bool AddExtension
		{
			get {return addExtension;}
			set {addExtension=value;}
		}

		public string FullyQualifiedPath
		{
			get {return fullyQualifiedPath;}
		}

		/// <summary>
		/// Returns the root when the registry flag "LastVisitedPath" is true. Otherwise it returns
		/// the cached value, or resolves FullyQualifiedPath through lastVisitedPath, falling back
		/// to the root when that yields nothing. The setter records the folder and keeps the path
		/// string it returns.
		/// </summary>
		private nint LastVisitedPidl
		{
			get
			{
				//Peer * flag
				if(GetRegItem("LastVisitedPath") == true)
					lastVisitedPidl = pidlLansaRel;

				//else get last pidl
				if(lastVisitedPidl == IntPtr.Zero)
				{
					lastVisitedPidl = lastVisitedPath.GetFQPathPidl(FullyQualifiedPath);
					if(lastVisitedPidl == System.IntPtr.Zero)
						lastVisitedPidl = pidlLansaRel;
				}
				return lastVisitedPidl;
			}
			set
			{
				fullyQualifiedPath = lastVisitedPath.SetFQPath(value);
			}
		}

		public nint[] SelectedItems
		{
			get { return selectedItems; }
			set 
			{ 
				try
				{

					// Releases the previous selection first, because this form owns those PIDLs.
					if(selectedItems != null)
						foreach(nint pidl in selectedItems)
							FreePIDL(pidl);

					selectedItems = value;
					bool iscontainsfile = false;
					if (selectedItems != null)
						foreach(nint pidl in selectedItems)
							if( !PIDLManager.GetPIDLData(pidl).IsFolder )
							{
								iscontainsfile = true;

								// In a save dialog, a selected file's display name is copied into
								// the name box. The TextChanged handler is detached meanwhile,
								// because that handler deselects everything in the view.
								if(saveDialog == true)
								{
									SHFILEINFO fi = new SHFILEINFO();
									Win32.Shell.API.SHGetFileInfo(PIDLManager.GetPIDLData(pidl).Name,
										FILE_ATTRIBUTE_NORMAL,ref fi,Marshal.SizeOf(fi.GetType()),(uint)(SHGFI.DISPLAYNAME|SHGFI.USEFILEATTRIBUTES));
									comboBoxFileName.TextChanged -= new EventHandler(comboBoxFileName_TextChanged);
									comboBoxFileName.Text = fi.szDisplayName;
									comboBoxFileName.TextChanged += new EventHandler(comboBoxFileName_TextChanged);
								}
							}

					// Disabled only in a save-file dialog that sits at the root with nothing
					// selected, or with a first selection that is a file.
					buttonOpen.Enabled =
							selectFolder ||
							!saveDialog ||
							curPidlRel != System.IntPtr.Zero ||
							(selectedItems != null && PIDLManager.GetPIDLData(selectedItems[0]).IsFolder);

					// Open for an open dialog, for a folder pick with a selection, or for a save
					// dialog whose selection holds only folders, since there the button navigates.
					// A save dialog with a file selected, or with nothing selected, shows Save.
					buttonOpen.Text =
							selectFolder && selectedItems!=null 
							||
							(!selectFolder && 
								(
								!saveDialog ||
								(!iscontainsfile && selectedItems!=null)
								)
							)? RC.Labels.Open : RC.Labels.Save;
				}
				catch(Exception ex)
				{
					Global.MakeLog(ex);
				}
			}
		}

		#endregion 

		#region "Helper Methods"

		/// <summary>
		/// Reads one value under the current user's settings key as a Boolean. A missing key or
		/// value, or any error, yields false.
		/// </summary>
		private bool GetRegItem(string name)
		{
			bool ok = false;
			Microsoft.Win32.RegistryKey fs = null;
			try
			{
				string regfs = @"Software\TORTEZA\LansaRel\ComDlg32\";
				fs = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regfs);
				if(fs != null)
					ok = Convert.ToBoolean(fs.GetValue(name));
			}
			catch{}

			return ok; 
		}

		/// <summary>
		/// Maps the folder flag through Global.FolderExt to an extension key under
		/// HKEY_CLASSES_ROOT. It follows that key's default value to its DefaultIcon key and loads
		/// the file named there. Returns null on failure.
		/// </summary>
		private Image GetFolderImage(int flag)
		{
			try
			{
				Microsoft.Win32.RegistryKey regKeyFolder;
				regKeyFolder = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(Global.FolderExt[flag]);
				if(regKeyFolder != null)
				{
					string defaultIcon = (string)regKeyFolder.GetValue("")+@"\DefaultIcon";
					regKeyFolder.Close();
					regKeyFolder = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(defaultIcon);
					string imageFile = (string)regKeyFolder.GetValue("");
					regKeyFolder.Close();
					return Image.FromFile(imageFile);
				}
			}
			catch( Exception ex)
			{
				Global.MakeLog(ex);
			}
			return null;
		}

		/// <summary>
		/// Only key-down messages are handled, and only while focus is in the file view area but
		/// not in the classification panel. The shell view gets the first chance through
		/// TranslateAccelerator.
		/// </summary>
		private bool PreProcessMsg(ref Message m)
		{
			if (m.Msg != WM_KEYDOWN)
				return false;

			if ((!mainWindowControl.ContainsFocus)||(classificationControl.ContainsFocus))
				return false;

			MSG msg = new MSG();
			msg.hwnd = m.HWnd.ToInt32();
			msg.message = m.Msg;
			msg.lParam = m.LParam.ToInt32();
			msg.wParam = m.WParam.ToInt32();

			bool translated =
				( iShellView.TranslateAccelerator(ref msg) == S_OK );

			if (!translated)
				switch(msg.wParam)
				{
					case VK_TAB:
						// 32768 is the high bit (0x8000) of GetKeyState, which is set while the
						// key is held down.
						bool shiftKeyPressed = 
							((Win32.User.API.GetKeyState(VK_SHIFT) & 32768) != 0);
						if(shiftKeyPressed)
							PrevTabStopCtrl.Focus();
						else
							NextTabStopCtrl.Focus();
						return true;
					case VK_BACK:				// Handle backspace
						// Backspace goes up one folder, as in the standard file dialog.
						GoUp();
						return true;
					case VK_CANCEL:			// Handle Ctrl+Break
						Close();
						return true;
				}
			return translated;
		}

		/// <summary>
		/// Defaults: a save dialog opens in full classification and an open dialog in full
		/// navigation. Stored values are kept per executable under separate Save and Open keys.
		/// Errors leave the defaults in place.
		/// </summary>
		private void RetriveSettings()
		{
			try
			{
				fullClassification = saveDialog;
				fullNavigation = (saveDialog == false);
				classificationControlWidth = classificationControl.Width;

				string cdl = @"Software\TORTEZA\LansaRel\ComDlg32\";
				cdl += (saveDialog == true ? @"Save\" : @"Open\");
				cdl += Path.GetFileNameWithoutExtension(Application.ExecutablePath);
				Microsoft.Win32.RegistryKey fs = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(cdl);

				if(fs != null)
				{
					if(saveDialog)
						fullClassification = Convert.ToBoolean( fs.GetValue("FullClassification",fullClassification));
					// The two full modes exclude each other: a stored full classification always
					// forces full navigation off.
					fullNavigation = !fullClassification && Convert.ToBoolean( fs.GetValue("FullNavigation",fullNavigation));
					classificationControlWidth = Convert.ToInt32(fs.GetValue("classificationWidth",classificationControlWidth));
					// The size can only grow. A stored width of 500 on a 600-wide form keeps 600,
					// so the designer size acts as a minimum.
					int w = Math.Max(this.Width, Convert.ToInt32(fs.GetValue("Width",this.Width)));
					int h = Math.Max(this.Height, Convert.ToInt32(fs.GetValue("Height",this.Height)));
					this.Size = new System.Drawing.Size(w,h);								
					// The form is scaled from its AutoScaleBaseSize before Load (by 1 on Windows at
					// the base font, more under Mono), so the stored size is set again after that.
					this.Load += delegate { this.Size = new System.Drawing.Size(w,h); };
					fs.Close();
				}

				// Snapshot of the loaded values for the comparison in SaveSettings.
				fullClsfn = fullClassification;
				fullNvgn = fullNavigation;
				formWidth = this.Width;
				formHeight = this.Height;
				clsfnWidth = classificationControlWidth;
			}
			catch{}
		}

		/// <summary>
		/// The key is created only if some value differs from its loaded snapshot, and only the
		/// differing values are written. Any error is ignored.
		/// </summary>
		private void SaveSettings()
		{
			try
			{
				string cdl = @"Software\TORTEZA\LansaRel\ComDlg32\";
				cdl += (saveDialog == true ? @"Save\" : @"Open\");
				cdl += Path.GetFileNameWithoutExtension(Application.ExecutablePath);
				Microsoft.Win32.RegistryKey fs = null;
				if((saveDialog && fullClsfn != fullClassification) ||
					fullNvgn != fullNavigation ||
					clsfnWidth != classificationControlWidth ||
					formWidth != this.Width ||
					formHeight != this.Height)

					fs = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(cdl);

				if(fs != null)
				{
					if(saveDialog && fullClassification != fullClsfn)
						fs.SetValue("FullClassification",fullClassification);
					if(fullNavigation != fullNvgn)
						fs.SetValue("FullNavigation",fullNavigation);
					if(clsfnWidth != classificationControlWidth)
						fs.SetValue("ClassificationWidth",classificationControlWidth);
					if(formWidth != this.Width)
						fs.SetValue("Width",this.Width);
 					if(formHeight != this.Height)
						fs.SetValue("Height",this.Height);
					fs.Close();
				}
			}
			catch{}
		}

		/// <summary>
		/// Zero means no PIDL, so callers may pass fields that were never set.
		/// </summary>
		private void FreePIDL(nint pidl)
		{
			if( pidl != System.IntPtr.Zero)
				PIDLManager.Delete(pidl);
		}


		#endregion "Helper Methods"

		#region "C'tors & D'tors"
		/// <summary>
		/// InitializeComponent must run first, because RetriveSettings reads the classification
		/// width and the form size from the controls it creates.
		/// </summary>
		public CommonDialog(bool saveDialog,string fullyQualifiedPath)
		{
			this.saveDialog = saveDialog;
			this.fullyQualifiedPath = fullyQualifiedPath;
			InitializeComponent();

			RetriveSettings();

			// SynchronizingObject makes Elapsed run on backWindowControl's UI thread, so
			// UpdateClassification can touch controls directly.
			updateClassificationTimer = new System.Timers.Timer(500);
			updateClassificationTimer.Enabled = false;
			updateClassificationTimer.SynchronizingObject = backWindowControl;
			updateClassificationTimer.Elapsed += new System.Timers.ElapsedEventHandler(UpdateClassification);

			// This timer has no synchronizing object, so its handler runs on a pool thread and
			// marshals through Invoke.
			timerAnimate = new System.Timers.Timer(500);
			timerAnimate.Elapsed += new System.Timers.ElapsedEventHandler(timerAnimate_Elapsed);
			// Makes the animation timer one-shot and stores that same false into the
			// classification timer's Enabled.
			updateClassificationTimer.Enabled = timerAnimate.AutoReset = false;
			
			checkBoxWipeMetadata.Visible = false;
			
			// With the checkbox hidden, the name row moves down to the type row's position and the
			// type row to the checkbox row, so no gap is left above the buttons.
			if(!checkBoxWipeMetadata.Visible)
			{
				labelFileName.Top = comboBoxFileName.Top = buttonOpen.Top = comboBoxFileType.Top;
				labelFileType.Top = comboBoxFileType.Top = buttonCancel.Top = checkBoxWipeMetadata.Top;
			}
	
			mainSplitter.BackColor = SystemColors.Control;
			mainSplitter.DoubleClick += new EventHandler(mainSplitter_DoubleClick);
			mainSplitter.SplitterMoved += new SplitterEventHandler(mainSplitter_SplitterMoved);
			// The splitter is 7 pixels wide when visual themes are active and 6 otherwise.
			mainSplitter.Width = 
				LansaRel.Controls.Utility.SystemEnvironment.IsThemeEnabled ? 7 : 6;

			arrowButtonRight.BehaveAsButton = arrowButtonLeft.BehaveAsButton = true;
			arrowButtonRight.ScrollbarAppearance = arrowButtonLeft.ScrollbarAppearance = true;
			arrowButtonRight.ArrowButtonType = ArrowButton.ArrowType.Right;
			arrowButtonLeft.ArrowButtonType = ArrowButton.ArrowType.Left;
			arrowButtonLeft.TabStop = arrowButtonRight.TabStop = false;
			arrowButtonLeft.OnArrowButtonClick += new ArrowButton.ArrowButtonClick(arrowButtonLeft_OnArrowButtonClick);
			arrowButtonRight.OnArrowButtonClick += new ArrowButton.ArrowButtonClick(arrowButtonRight_OnArrowButtonClick);
			
			validateNames = true;
			lastVisitedPath = new LastVisitedPath( Path.GetFileNameWithoutExtension(Application.ExecutablePath) );
			// The back panel fills the browsing area and shows the connecting animation until
			// mainWindowControl is made visible in front of it.
			backWindowControl.Width = buttonOpen.Right - placeToolBar.Right - 7;
			backWindowControl.Height = buttonOpen.Top - placeToolBar.Top - 3;
			backWindowControl.BackColor = SystemColors.Window;
			InitColors();
			PrevTabStopCtrl = placeToolBar;

			classificationControl.InOpenDialog = !saveDialog;
			classificationControl.AcceptButton = this.AcceptButton;
			classificationControl.CancelButton = this.CancelButton;
			// In full classification the columns span from the file name label to the right edge
			// of the Open button; otherwise they use the stored panel width.
			classificationControl.FitColumnsWidth(
				fullClassification ? buttonOpen.Right-labelFileName.Left : classificationControlWidth);
			
			InitializeNavigateToolbar();

			SHFILEINFO shfi = new SHFILEINFO();

			pidlLansaRel = PIDLManager.Copy(ShellFolder.RootPIDL);

			// With SYSICONINDEX, SHGetFileInfo returns the handle of the system small-icon list
			// and puts the icon index in iIcon. USEFILEATTRIBUTES means no real file has to exist.
			comboBoxLookIn.hImageList = 
				Win32.Shell.API.SHGetFileInfo(Global.FolderExt[0], FILE_ATTRIBUTE_NORMAL, ref shfi, Marshal.SizeOf(shfi), 
				(uint)(SHGFI.SYSICONINDEX|SHGFI.SMALLICON|SHGFI.USEFILEATTRIBUTES)
				);
			// Entry 0 is the root. Its relative PIDL is zero, and the tag owns its own copy of the
			// root PIDL.
			comboBoxLookIn.AddItem(RC.MainLayout.LansaRel ,0,shfi.iIcon, 
				new TreeComboBoxItemTag(System.IntPtr.Zero,PIDLManager.Copy(pidlLansaRel)));

			
			placeToolBar.ImageList = imageListLarge;
			imageListLarge.Images.Add(GetFolderImage(0));
			ToolBarButton button = new ToolBarButton(RC.MainLayout.LansaRel);
			button.ImageIndex = 0;
			// A zero Tag marks the root button; placeToolBar_ButtonClick checks for it to select
			// Look In entry 0.
			button.Tag = System.IntPtr.Zero;
			button.ToolTipText = RC.MainLayout.LansaRel;
			placeToolBar.AddButton(button);
			comboBoxLookIn.SelectedIndex = 0;

			mainWindowControl.SizeChanged +=new EventHandler(mainWindowControl_SizeChanged);
			mainWindowControl.VisibleChanged +=new EventHandler(mainWindowControl_VisibleChanged);
		}

		private void mainWindowControl_VisibleChanged(object sender, EventArgs e)
		{
			// mainWindowControl and backWindowControl occupy the same rectangle, so the file view
			// is brought above the animation panel when it appears.
			if (mainWindowControl.Visible)
				mainWindowControl.BringToFront();
		}

		private void mainWindowControl_SizeChanged(object sender, EventArgs e)
		{
			// Keeps the back panel the same size as the view area.
			backWindowControl.Size = mainWindowControl.Size;
		}

		~CommonDialog()
		{
			// Frees the PIDLs owned by the Look In tags, the place buttons and the root copy.
			for (int i=0;i < comboBoxLookIn.Items.Count;i++)
				((TreeComboBoxItemTag)((TreeComboBox.Item)comboBoxLookIn.Items[i]).Tag).Free();

			for (int i=0;i < placeToolBar.ButtonCount;i++)
				FreePIDL((nint)placeToolBar.GetButtonAt(i).Tag);

			FreePIDL(pidlLansaRel);
			FreePIDL(pidlRelative);
		}
		#endregion

		#region "Event Handlers"
		private void CommonDialog_Load(object sender, System.EventArgs e)
		{
			buttonOpen.Text = saveDialog ? RC.Labels.Save : RC.Labels.Open;
			buttonCancel.Text = RC.Labels.Cancel;
			labelLookIn.Text = (saveDialog && !SelectFolder)? RC.Labels.Savein : RC.Labels.Lookin;
			labelFileName.Text = SelectFolder? RC.Labels.FolderName : RC.Labels.FileName;
			labelFileType.Text = saveDialog ? RC.Labels.SaveFileType : RC.Labels.OpenFileType;
			checkBoxWipeMetadata.Text = RC.Labels.WipeMetadata;

			try
			{
				//Load icon on form caption
				nint[] icons = new nint[1];
				nint[] largeicons = new nint[1];
				// ExtractIconEx writes one small and one large icon from the executable. The large
				// one becomes the caption icon.
				Win32.Shell.API.ExtractIconEx(System.Windows.Forms.Application.ExecutablePath,0,icons,largeicons,1);
				this.Icon = Icon.FromHandle(largeicons[0]);
				Win32.User.API.DestroyIcon(largeicons[0]);
				Win32.User.API.DestroyIcon(icons[0]);
			}
			catch {}

			// The folder lookup runs off the UI thread, so the form can show and animate while it
			// waits.
			threadGetLastVisitedPath = new Thread(new ThreadStart(GetLastVisitedPath));
			threadGetLastVisitedPath.Start(); 
		}

		private void timerAnimate_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				// Controls are updated only on their UI thread. Errors, such as an already
				// disposed handle, are ignored.
				backWindowControl.Invoke( new MethodInvoker(DisplayAnimate) );
			}
			catch{}
		}

		private void DisplayAnimate()
		{
			// Loads the embedded search GIF; the PictureBox animates it by itself.
			pictureBoxConnect.Image = Image.FromStream(
				System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.ComDlg32.Resources.Search.gif"));
		}

		/// <summary>
		/// Derives translucent variants of the highlight colour: alpha 80 for hot, 32 for checked
		/// and 148 for selected. They are static, so every instance shares them.
		/// </summary>
		private void InitColors()
		{
			Color color = System.Drawing.SystemColors.Highlight;
			Math.Max(Math.Max(color.R,System.Drawing.SystemColors.Highlight.G),System.Drawing.SystemColors.Highlight.B);
			hotColor = System.Drawing.Color.FromArgb(80,System.Drawing.SystemColors.Highlight);
			checkColor = System.Drawing.Color.FromArgb(32,System.Drawing.SystemColors.Highlight);
			selColor = System.Drawing.Color.FromArgb(148,System.Drawing.SystemColors.Highlight);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region "IShellBrowser Members"
		/// <summary>
		/// Returns 1 exactly when multiSelect is false and 0 otherwise; the style argument is not
		/// examined.
		/// </summary>
		internal uint IncludeListViewStyle(int style)
		{
			if(multiSelect == false)
				return 1;
			else
				return 0;
		}

		/// <summary>
		/// Returning 0 hides Rename from the view's context menu in a save dialog; every other item
		/// is shown.
		/// </summary>
		internal uint IncludeMenuItem(int menuItemID)
		{
			if(saveDialog == true && menuItemID == FCIDM_SHVIEW_RENAME)
				return 0;		//do not display RENAME item in the context menu
			else
				return 1;
		}

		/// <summary>
		/// Inserts the children of isf at the given position and follows lastPath one segment per
		/// level. For "A\B\C", partialPath becomes "A" and the recursion receives "B\C". At the
		/// last segment it makes that folder current, browses it and stops.
		/// </summary>
		private void ExpandLookinComboBox(IShellFolder isf, nint pidlParent, int indent, string lastPath, int position)
		{
			nint iUnknown;
			IEnumIDList enumerator;
			SHFILEINFO shfi = new SHFILEINFO();
			int fetched;
			nint[] rgelt = new nint[1];
			string partialPath = "";
			string name = "";
			STRRET iname = new STRRET();

			// if the lastPath contains more than one directory then use only the first substring
			int i = lastPath.IndexOf('\\');
			if (i == -1)
			{
				partialPath = lastPath;
				lastPath = "";
			}
			else
			{
				partialPath = lastPath.Substring(0,i);
				lastPath = lastPath.Remove(0,i+1);
			}

			// enumerate the folders
			isf.EnumObjects(IntPtr.Zero,(uint)SHCONTF.SHCONTF_FOLDERS,
				out enumerator);
			enumerator.Reset();
			while ( (( enumerator != null) &&
				(enumerator.Next(1 ,rgelt,out fetched) == S_OK ) &&
				( fetched == 1)	))
			{
				// The display name arrives as a CoTaskMem string, which is freed once copied.
				isf.GetDisplayNameOf(rgelt[0], (uint)(SHGNO.SHGDN_INFOLDER | SHGNO.SHGDN_FOR_ADDRESSBAR) ,ref iname);
				if( iname.uType == (uint) UNINAMEFLAG.STRRET_OLESTR)
				{
					name = Marshal.PtrToStringUni(iname.oleStr);
					Marshal.FreeCoTaskMem(iname.oleStr);
				}

				// GetObjectForIUnknown gives the runtime wrapper its own reference, so the raw
				// pointer can be released at once.
				isf.BindToObject(rgelt[0], IntPtr.Zero, ref IID.IShellFolder, out iUnknown);
				IShellFolder isfNext = (IShellFolder)Marshal.GetObjectForIUnknown(iUnknown);

				Marshal.Release(iUnknown); 
				
				// The pointer obtained here is passed to IncludeObject, which does not read its
				// first argument, and is released below.
				isfNext.GetUIObjectOf(System.IntPtr.Zero, 1, rgelt, ref IID.IShellView, 
					System.IntPtr.Zero,out iUnknown);

				if (IncludeObject(ref iUnknown,rgelt[0]) == S_OK)
				{
					PIDLDATA pidldata = PIDLManager.GetPIDLData(rgelt[0]);
					// Add the item, iff its ((indent < 2) or it is not a Peer Space item) or is accociated with a peer space, and its relative path is expanded to the oldest ancestor.
					if (   (indent < 2) 
						|| (FolderFlag.IsUnderWorkSpace(pidldata.FolderFlag))
						|| ( (name != "") && (name == partialPath) ) )
					{
						// Icons come from the system list through the extension Global.FolderExt
						// maps this folder kind to.
						Win32.Shell.API.SHGetFileInfo(Global.FolderExt[pidldata.FolderFlag],
							FILE_ATTRIBUTE_NORMAL,ref shfi,Marshal.SizeOf(shfi.GetType()), (uint)(SHGFI.SYSICONINDEX|SHGFI.SMALLICON|SHGFI.USEFILEATTRIBUTES));
						comboBoxLookIn.InsertItem(position,name,indent, shfi.iIcon,
							new TreeComboBoxItemTag(
							PIDLManager.Copy(rgelt[0]),PIDLManager.Concatinate(pidlParent,rgelt[0])
							));
					}
					
					// if this folder is in the last visited path, expand it
					if ( (name != "") && (name == partialPath) )
					{
						// if we've reached the end of the last visited path, then this should be the lastPath
						if (lastPath == "")
						{
							// Last segment reached: this child becomes the current folder.
							curPidlRel = PIDLManager.Copy(rgelt[0]);
							curPidlFQ = PIDLManager.Concatinate(pidlParent,curPidlRel);
							BrowseFolder();
							comboBoxLookIn.SelectedIndex = position;
							// Returns at once, so the remaining siblings are not enumerated.
							// rgelt[0] is freed first because the loop's own free is skipped.
							FreePIDL(rgelt[0]);
							return; 
						}

						// If it is a folder expand it
						else if (pidldata.FolderFlag != FolderFlag.CommunityNetworkPlaces)
						{
							// Intermediate segment: recurse one level deeper, inserting just below
							// this entry.
							nint pidlFQ = PIDLManager.Concatinate(pidlParent,rgelt[0]);
							ExpandLookinComboBox(isfNext,pidlFQ,indent + 1, lastPath, position+1);
							FreePIDL(pidlFQ);
						}
					}
				}
				if (iUnknown != System.IntPtr.Zero)
					Marshal.Release(iUnknown);
				FreePIDL(rgelt[0]);
			}
		}


		/// <summary>
		/// Builds the initial Look In tree and the place bar from the root down, following lastPath
		/// the same way as ExpandLookinComboBox. Items are appended, and the current folder is only
		/// selected, never browsed. InitializeLayoutItems browses afterwards through
		/// UpdateLookInComboBox.
		/// </summary>
		private void AddItemToLayout(IShellFolder isf, nint pidlParent, int indent, string lastPath)
		{
			nint iUnknown;
			IEnumIDList enumerator;
			SHFILEINFO shfi = new SHFILEINFO();
			int fetched;
			nint[] rgelt = new nint[1];
			string partialPath = "";
			string name = "";
			STRRET iname = new STRRET();

			try
			{
				// if the lastPath contains more than one directory then use only the first substring
				int i = lastPath.IndexOf('\\');
				if (i == -1)
				{
					partialPath = lastPath;
					lastPath = "";
				}
				else
				{
					partialPath = lastPath.Substring(0,i);
					lastPath = lastPath.Remove(0,i+1);
				}

				// enumerate the folders
				isf.EnumObjects(IntPtr.Zero,(uint)SHCONTF.SHCONTF_FOLDERS,
					out enumerator);
				enumerator.Reset();

				bool found = false;
				while ( (( enumerator != null) &&
					(enumerator.Next(1 ,rgelt,out fetched) == S_OK ) &&
					( fetched == 1)	))
				{
					isf.GetDisplayNameOf(rgelt[0], (uint)(SHGNO.SHGDN_INFOLDER | SHGNO.SHGDN_FOR_ADDRESSBAR) ,ref iname);
					if( iname.uType == (uint) UNINAMEFLAG.STRRET_OLESTR )
					{
						name = Marshal.PtrToStringUni(iname.oleStr);
						Marshal.FreeCoTaskMem(iname.oleStr);
					}

					isf.BindToObject(rgelt[0], IntPtr.Zero, ref IID.IShellFolder, out iUnknown);
					IShellFolder isfNext = (IShellFolder)Marshal.GetObjectForIUnknown(iUnknown);
					Marshal.Release(iUnknown); 
					isfNext.GetUIObjectOf(System.IntPtr.Zero, 1, rgelt, ref IID.IShellView, 
						System.IntPtr.Zero,out iUnknown);
					
					PIDLDATA pidldata = PIDLManager.GetPIDLData(rgelt[0]);

					if (IncludeObject(ref iUnknown,rgelt[0]) == S_OK)
					{
						// Add the item, iff its ((indent < 2) or it is not a Peer Space item) or is accociated with a peer space, and its relative path is expanded to the oldest ancestor.
						if (   (indent < 2) 
							|| FolderFlag.IsUnderWorkSpace(pidldata.FolderFlag)
							|| ( (name != "") && (name == partialPath) ) )
						{
							Win32.Shell.API.SHGetFileInfo(Global.FolderExt[pidldata.FolderFlag],
								FILE_ATTRIBUTE_NORMAL,ref shfi,Marshal.SizeOf(shfi.GetType()), (uint)(SHGFI.SYSICONINDEX|SHGFI.SMALLICON|SHGFI.USEFILEATTRIBUTES));
							comboBoxLookIn.AddItem(name,indent,shfi.iIcon,
								new TreeComboBoxItemTag(
								PIDLManager.Copy(rgelt[0]),PIDLManager.Concatinate(pidlParent,rgelt[0])
								));

						}

						// Place buttons are made for UserProfile items and for items that are
						// neither peer spaces nor plain folders by their flag.
						if(pidldata.FolderFlag == FolderFlag.UserProfile ||
							(FolderFlag.IsPeerSpace(pidldata.FolderFlag) == false &&
							FolderFlag.IsFolder(pidldata.FolderFlag) == false))					
						{
							imageListLarge.Images.Add(GetFolderImage(pidldata.FolderFlag));
							ToolBarButton button = new ToolBarButton(name);
							// The image was appended just above, so it sits at the last index.
							button.ImageIndex = imageListLarge.Images.Count - 1;
							// The button owns this copy; the finalizer frees it.
							button.Tag = PIDLManager.Copy(rgelt[0]);
							button.ToolTipText = name;
							placeToolBar.AddButton(button);
						}

						// if this folder is in the last visited path, expand it
						if ( (name != "") && (name == partialPath) )
						{
							// if we've reached the end of the last visited path, then this should be the lastPath
							found = true;
							if (lastPath == "")
							{
								curPidlRel = PIDLManager.Copy(rgelt[0]);
								curPidlFQ = PIDLManager.Copy(pidlParent);
								// The matching entry was appended last, so selecting the last
								// index selects it.
								comboBoxLookIn.SelectedIndex = comboBoxLookIn.Items.Count - 1;
							}

							// If it is a folder expand it
							else if (pidldata.FolderFlag != FolderFlag.CommunityNetworkPlaces)
							{
								nint pidlFQ = PIDLManager.Concatinate(pidlParent,rgelt[0]);
								AddItemToLayout(isfNext,pidlFQ,indent + 1, lastPath);
								FreePIDL(pidlFQ);
							}
						}
					}
					if (iUnknown != System.IntPtr.Zero)
						Marshal.Release(iUnknown);

					// CommunityNetworkPlaces is always enumerated one level deeper, whatever
					// lastPath holds, so its children appear in the tree and the place bar.
					if( pidldata.FolderFlag == FolderFlag.CommunityNetworkPlaces)
					{
						nint pidlFQ = PIDLManager.Concatinate(pidlParent,rgelt[0]);
						AddItemToLayout(isfNext,pidlFQ,indent + 1, lastPath);
						FreePIDL(pidlFQ);
					}

					FreePIDL(rgelt[0]);
				}

				// No child matched the next segment, so this level's folder becomes current. The
				// nearest entry one indent up is found by scanning backwards and selected.
				if( pidlParent != System.IntPtr.Zero && !found)
				{
					curPidlRel = PIDLManager.Copy(PIDLManager.GetLastItem(pidlParent));
					curPidlFQ = PIDLManager.GetParentID(pidlParent);
					for (int j = comboBoxLookIn.Items.Count - 1; j >= 0; j--)
						if (((TreeComboBox.Item)comboBoxLookIn.Items[j]).Indent == indent - 1)
						{
							comboBoxLookIn.SelectedIndex = j;
							break;
						}
				}
			}
			catch(Exception e)
			{
				Global.MakeLog(e);
			}
		}

		/// <summary>
		/// Runs on the worker thread started in Load. Failures in the lookup are ignored, and the
		/// layout is still built with whatever path was found.
		/// </summary>
		private void GetLastVisitedPath()
		{
			String lvp = "";
			timerAnimate.Enabled = true;
			try
			{
				lvp = PIDLManager.GetFullPath(LastVisitedPidl);
				// The file types must be loaded before the layout, since the selected type fills
				// curFilterExts, which name completion and item filtering read.
				// Through a child control: under Mono a Form's InvokeRequired is false on every thread.
				backWindowControl.Invoke( new MethodInvoker(InitializeComboBoxFileType) );
				curPidlFQ = PIDLManager.Copy(LastVisitedPidl);
				backWindowControl.Invoke( new MethodInvoker(UpdateClassification));
			}
			catch{}

			// Setting zero frees the temporary copy; AddItemToLayout then decides the current
			// folder itself.
			curPidlFQ = System.IntPtr.Zero;
			DelegateInitializeLayoutItems d = new DelegateInitializeLayoutItems(InitializeLayoutItems);
			backWindowControl.Invoke( d, new object[]{lvp} );
		}

		private delegate void DelegateInitializeLayoutItems(String lvp);

		/// <summary>
		/// If the local peer is not reachable, the dialog hides and closes without showing content.
		/// Otherwise it sets the in-dialog flag, fills the name, builds the tree and browses the
		/// selected entry.
		/// </summary>
		private void InitializeLayoutItems(String lastVisitedPath)
		{
			if (EPeers.IsLocalPeerAlive)
			{
				try
				{
					if(SaveDialog)
						Settings.InLansaRelSaveDialog = true;
					else
						Settings.InLansaRelOpenDialog = true;

					// When we receive a 'Save' commondialog request we set the  comboBoxFileName to initDocumentName (the document name).
					comboBoxFileName.Text = GetFileNameWithExt(initDocumentName);
					// Hooked only now, so the label logic in comboBoxFileName_GotFocus runs once a
					// current folder exists.
					comboBoxFileName.GotFocus +=new EventHandler(comboBoxFileName_GotFocus);

					IShellFolder rootFolder = new ShellFolder(pidlLansaRel, System.IntPtr.Zero);
					AddItemToLayout(rootFolder,pidlLansaRel,1,lastVisitedPath);

					placeToolBar.OnButtonClick +=new PlaceToolBar.ButtonClick(placeToolBar_ButtonClick);

					//workaround to update the control (to enable buttons)
					EnableDialog();
					UpdateLookInComboBox(LookInComboBoxUpdateType.Select);
					comboBoxFileName.SelectAll();
					comboBoxFileName.Focus();
				}
				catch (Exception ex)
				{
					Global.MakeLog(ex);
				}
			}
			else
			{
				Visible = false;
				// The minimum size is lifted first; otherwise the form could not shrink to zero
				// before closing.
				this.MinimumSize = new Size(0,0);
				this.Width = this.Height = 0;
				FormBorderStyle = FormBorderStyle.None;
				Close();
			}
		}

		private void EnableDialog()
		{
			// Hides the animation and enables the controls the designer created disabled.
			pictureBoxConnect.Visible = false;
			placeToolBar.Enabled = comboBoxLookIn.Enabled = toolBarNavigate.Enabled = true;
			comboBoxFileName.Enabled = comboBoxFileType.Enabled = buttonOpen.Enabled = true;
			arrowButtonLeft.Enabled = arrowButtonRight.Enabled = true;
			comboBoxLookIn.Refresh();
			Activate();
		}

		/// <summary>
		/// Maps the clicked position to a view command: 0 large icons, 1 small icons, 2 list, 3
		/// details. The checks are then re-read from the view, so they match its real mode.
		/// </summary>
		private void OnViewModeChange(object sender, EventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			int viewCommand = 0;
			switch(menuItem.Index)
			{
				case 0:
					viewCommand = FCIDM_SHVIEW_BIGICON;
					break;
				case 1:
					viewCommand = FCIDM_SHVIEW_SMALLICON;
					break;
				case 2:
					viewCommand = FCIDM_SHVIEW_LISTVIEW;
					break;
				case 3:
					viewCommand = FCIDM_SHVIEW_REPORTVIEW;
					break;
			}
			Win32.User.API.SendMessage(hwndFileView,WM_COMMAND,viewCommand,0);
			UpdateViewModeMenu();
		}

		/// <summary>
		/// Creates eight toolbar slots, where slot 2 is a separator. Each icon is loaded into a
		/// 32x32 list and copied into imageListSmall, which scales it to 16x16.
		/// </summary>
		private void InitializeNavigateToolbar()
		{
			try
			{
				System.Windows.Forms.ImageList imagelist = new ImageList();
				imagelist.ImageSize = new Size(32,32);
				imagelist.ColorDepth = ColorDepth.Depth32Bit;

				const int numButtons = 8;
				toolBarNavigate.ImageList = imageListSmall;

				string[] imageFile = 
					{
						"Up.ico",
						"Views.ico",
						"",
						"RetrievalBar.ico",
						"NewFolder.ico",
						"GhostFolder.ico",
						"Files.ico",
						"ViewBy.ico"
					};

				string[] toolips = 
					{
						RC.ContextMenu.UpOneLevel,
						LansaRel.Explorer.RC.ContextMenu.Views,
						"",
						LansaRel.Explorer.RC.ContextMenu.ViewbyBar,
						LansaRel.Explorer.RC.ContextMenu.NewFolder,
						LansaRel.Explorer.RC.ContextMenu.ShowGhostFolders,
						LansaRel.Explorer.RC.ContextMenu.ShowFiles,
						LansaRel.Explorer.RC.ContextMenu.ViewBy
					};

				for (int i = 0; i < numButtons; i++)
				{
					ToolBarButton button = new ToolBarButton();
					if(i == 2)
					{
						button.Style = ToolBarButtonStyle.Separator;
					}
					else
					{
						// Read through a stream: Mono's GDI+ opens a file name itself, without the
						// backslash mapping of MONO_IOMAP.
						imagelist.Images.Add(Image.FromStream(System.IO.File.OpenRead(
							LansaRel.Core.Environment.Path.Icon+imageFile[i])));
						imageListSmall.Images.Add(imagelist.Images[imagelist.Images.Count - 1]);
					}

					if( i == 1 )	// view menu
					{
						button.Style = ToolBarButtonStyle.DropDownButton;
						menuViewMode = new ContextMenu();
						menuViewMode.MenuItems.Add(LansaRel.Explorer.RC.ContextMenu.ViewLarge,new EventHandler(OnViewModeChange));
						menuViewMode.MenuItems.Add(LansaRel.Explorer.RC.ContextMenu.ViewSmall,new EventHandler(OnViewModeChange));
						menuViewMode.MenuItems.Add(LansaRel.Explorer.RC.ContextMenu.ViewList,new EventHandler(OnViewModeChange));
						menuViewMode.MenuItems.Add(LansaRel.Explorer.RC.ContextMenu.ViewDetail,new EventHandler(OnViewModeChange));
						foreach( MenuItem mi in menuViewMode.MenuItems)
							mi.RadioCheck = true;
						menuViewMode.MenuItems.Add("-");
						// Positions 0 to 3 are the view modes and 4 is the separator, so this item
						// lands at menuClassificationIdx, 5. It is a plain check item, ticked when
						// the panel is shown.
						menuViewMode.MenuItems.Add(RC.ContextMenu.Classification, new EventHandler(OnClassificationChange));
						menuViewMode.MenuItems[menuClassificationIdx].RadioCheck = false;
						menuViewMode.MenuItems[menuClassificationIdx].Checked = !fullNavigation;
						// Details starts checked, so the first BrowseFolder opens in detail view.
						menuViewMode.MenuItems[3].Checked = true;
						button.DropDownMenu = menuViewMode;
					}

					if(i == 7)		// 'View By' menu
					{
						button.Style = ToolBarButtonStyle.DropDownButton;
						menuViewBy = new ContextMenu();
						// Both drop-down menus start empty and are rebuilt from the shell each
						// time they pop up.
						menuViewBy.Popup +=new EventHandler(menuViewBy_Popup);
						button.DropDownMenu = menuViewBy;
					}

					if( i == 4 )	// new folder menu
					{
						button.Style = ToolBarButtonStyle.DropDownButton;
						menuNewFolder = new ContextMenu();
						menuNewFolder.Popup +=new EventHandler(menuNewFolder_Popup);
						button.DropDownMenu = menuNewFolder;
					}

					button.ToolTipText = toolips[i];
					// Slot 2 has no image, so later slots shift down one: slot 3 uses image 2 and
					// slot 7 uses image 6.
					button.ImageIndex = i > 2 ? i - 1 : i;	// index works together with the imageList! i>2 means the image is 1-index shifted, corr to the 'Seperator'!
					button.Tag = i;
					toolBarNavigate.Buttons.Add(button);
				}
				toolBarNavigate.ButtonClick +=new ToolBarButtonClickEventHandler(toolBarNavigate_ButtonClick);
			}
			catch( Exception e)
			{
				Global.MakeLog(e);
			}
		}

		/// <summary>
		/// Creates and positions the controls. The navigation controls and buttonOpen start
		/// disabled until EnableDialog runs.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.buttonOpen = new System.Windows.Forms.Button();
			this.imageListSmall = new System.Windows.Forms.ImageList(this.components);
			this.labelLookIn = new System.Windows.Forms.Label();
			this.labelFileName = new System.Windows.Forms.Label();
			this.labelFileType = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.imageListLarge = new System.Windows.Forms.ImageList(this.components);
			this.mainWindowControl = new System.Windows.Forms.UserControl();
			this.pictureBoxConnect = new System.Windows.Forms.PictureBox();
			this.backWindowControl = new System.Windows.Forms.UserControl();
			this.mainSplitter = new System.Windows.Forms.Splitter();
			this.arrowButtonRight = new LansaRel.Controls.ArrowButton();
			this.arrowButtonLeft = new LansaRel.Controls.ArrowButton();
			this.checkBoxWipeMetadata = new System.Windows.Forms.CheckBox();
			this.toolBarNavigate = new System.Windows.Forms.ToolBar();
			this.comboBoxFileName = new System.Windows.Forms.ComboBox();
			this.comboBoxFileType = new System.Windows.Forms.ComboBox();
			this.placeToolBar = new LansaRel.Controls.PlaceToolBar();
			this.comboBoxLookIn = new LansaRel.Controls.TreeComboBox();
			this.classificationControl = new ClassificationControl();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxConnect)).BeginInit();
			this.backWindowControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOpen
			// 
			this.buttonOpen.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.buttonOpen.Enabled = false;
			this.buttonOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOpen.Location = new System.Drawing.Point(510, 285);
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Size = new System.Drawing.Size(75, 22);
			this.buttonOpen.TabIndex = 5;
			this.buttonOpen.Text = "Open";
			this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
			// 
			// imageListSmall
			// 
			this.imageListSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListSmall.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListSmall.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// labelLookIn
			// 
			this.labelLookIn.Location = new System.Drawing.Point(9, 3);
			this.labelLookIn.Name = "labelLookIn";
			this.labelLookIn.Size = new System.Drawing.Size(88, 22);
			this.labelLookIn.TabIndex = 7;
			this.labelLookIn.Text = "Look In:";
			this.labelLookIn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelFileName
			// 
			this.labelFileName.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.labelFileName.Location = new System.Drawing.Point(103, 285);
			this.labelFileName.Name = "labelFileName";
			this.labelFileName.Size = new System.Drawing.Size(82, 20);
			this.labelFileName.TabIndex = 0;
			this.labelFileName.Text = "File name:";
			this.labelFileName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelFileType
			// 
			this.labelFileType.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.labelFileType.Location = new System.Drawing.Point(103, 309);
			this.labelFileType.Name = "labelFileType";
			this.labelFileType.Size = new System.Drawing.Size(82, 20);
			this.labelFileType.TabIndex = 2;
			this.labelFileType.Text = "File of type:";
			this.labelFileType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(510, 309);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 22);
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// imageListLarge
			// 
			this.imageListLarge.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListLarge.ImageSize = new System.Drawing.Size(32, 32);
			this.imageListLarge.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mainWindowControl
			// 
			this.mainWindowControl.BackColor = System.Drawing.SystemColors.Window;
			this.mainWindowControl.Location = new System.Drawing.Point(105, 28);
			this.mainWindowControl.Name = "mainWindowControl";
			this.mainWindowControl.Size = new System.Drawing.Size(475, 251);
			this.mainWindowControl.Visible = false;
			this.mainWindowControl.TabIndex = 11;
			// 
			// pictureBoxConnect
			// 
			this.pictureBoxConnect.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxConnect.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxConnect.Name = "pictureBoxConnect";
			this.pictureBoxConnect.Size = new System.Drawing.Size(475, 251);
			this.pictureBoxConnect.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBoxConnect.TabIndex = 12;
			this.pictureBoxConnect.TabStop = false;
			// 
			// backWindowControl
			// 
			this.backWindowControl.BackColor = System.Drawing.SystemColors.Window;
			this.backWindowControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.backWindowControl.Controls.Add(this.pictureBoxConnect);
			this.backWindowControl.Location = new System.Drawing.Point(105, 28);
			this.backWindowControl.Name = "backWindowControl";
			this.backWindowControl.Size = new System.Drawing.Size(475, 251);
			this.backWindowControl.TabIndex = 11;
			// 
			// mainSplitter
			// 
			this.mainSplitter.Location = new System.Drawing.Point(0, 0);
			this.mainSplitter.Name = "mainSplitter";
			this.mainSplitter.Size = new System.Drawing.Size(3, 360);
			this.mainSplitter.TabIndex = 13;
			this.mainSplitter.TabStop = false;
			// 
			// arrowButtonRight
			// 
			this.arrowButtonRight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.arrowButtonRight.Enabled = false;
			this.arrowButtonRight.Location = new System.Drawing.Point(560, 120);
			this.arrowButtonRight.Name = "arrowButtonRight";
			this.arrowButtonRight.Size = new System.Drawing.Size(9, 75);
			this.arrowButtonRight.TabIndex = 0;
			// 
			// arrowButtonLeft
			// 
			this.arrowButtonLeft.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.arrowButtonLeft.Enabled = false;
			this.arrowButtonLeft.Location = new System.Drawing.Point(576, 120);
			this.arrowButtonLeft.Name = "arrowButtonLeft";
			this.arrowButtonLeft.Size = new System.Drawing.Size(9, 75);
			this.arrowButtonLeft.TabIndex = 0;
			this.arrowButtonLeft.TabStop = false;
			// 
			// checkBoxWipeMetadata
			// 
			this.checkBoxWipeMetadata.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.checkBoxWipeMetadata.Enabled = false;
			this.checkBoxWipeMetadata.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxWipeMetadata.Location = new System.Drawing.Point(186, 333);
			this.checkBoxWipeMetadata.Name = "checkBoxWipeMetadata";
			this.checkBoxWipeMetadata.Size = new System.Drawing.Size(192, 21);
			this.checkBoxWipeMetadata.TabIndex = 4;
			this.checkBoxWipeMetadata.Text = "Wipe Metadata";
			// 
			// toolBarNavigate
			// 
			this.toolBarNavigate.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.toolBarNavigate.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBarNavigate.AutoSize = false;
			this.toolBarNavigate.Divider = false;
			this.toolBarNavigate.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBarNavigate.DropDownArrows = true;
			this.toolBarNavigate.Enabled = false;
			this.toolBarNavigate.ImageList = this.imageListSmall;
			this.toolBarNavigate.Location = new System.Drawing.Point(350, 2);
			this.toolBarNavigate.Name = "toolBarNavigate";
			this.toolBarNavigate.ShowToolTips = true;
			this.toolBarNavigate.Size = new System.Drawing.Size(224, 26);
			this.toolBarNavigate.TabIndex = 9;
			this.toolBarNavigate.TabStop = true;
			// 
			// comboBoxFileName
			// 
			this.comboBoxFileName.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.comboBoxFileName.Enabled = false;
			this.comboBoxFileName.Location = new System.Drawing.Point(186, 285);
			this.comboBoxFileName.Name = "comboBoxFileName";
			this.comboBoxFileName.Size = new System.Drawing.Size(288, 21);
			this.comboBoxFileName.TabIndex = 1;
			this.comboBoxFileName.TextChanged += new System.EventHandler(this.comboBoxFileName_TextChanged);
			// 
			// comboBoxFileType
			// 
			this.comboBoxFileType.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.comboBoxFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxFileType.Enabled = false;
			this.comboBoxFileType.Location = new System.Drawing.Point(186, 309);
			this.comboBoxFileType.Name = "comboBoxFileType";
			this.comboBoxFileType.Size = new System.Drawing.Size(288, 21);
			this.comboBoxFileType.TabIndex = 3;
			this.comboBoxFileType.SelectionChangeCommitted += new System.EventHandler(this.comboBoxFileType_SelectionChangeCommitted);
			this.comboBoxFileType.SelectedIndexChanged += new System.EventHandler(this.comboBoxFileType_SelectedIndexChanged);
			this.comboBoxFileType.GotFocus += new System.EventHandler(this.comboBoxFileType_GotFocus);
			// 
			// placeToolBar
			// 
			this.placeToolBar.Enabled = false;
			this.placeToolBar.ImageList = null;
			this.placeToolBar.Location = new System.Drawing.Point(5, 28);
			this.placeToolBar.Name = "placeToolBar";
			this.placeToolBar.ScrollButtonBorder3DStyle = System.Windows.Forms.Border3DStyle.Etched;
			this.placeToolBar.Size = new System.Drawing.Size(93, 327);
			this.placeToolBar.TabIndex = 10;
			// 
			// comboBoxLookIn
			// 
			this.comboBoxLookIn.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboBoxLookIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxLookIn.Enabled = false;
			this.comboBoxLookIn.ImageList = null;
			this.comboBoxLookIn.IndentWidth = 16;
			this.comboBoxLookIn.ItemHeight = 16;
			this.comboBoxLookIn.Location = new System.Drawing.Point(105, 3);
			this.comboBoxLookIn.Name = "comboBoxLookIn";
			this.comboBoxLookIn.Size = new System.Drawing.Size(242, 22);
			this.comboBoxLookIn.TabIndex = 8;
			this.comboBoxLookIn.SelectionChangeCommitted += new System.EventHandler(this.comboBoxLookIn_SelectionChangeCommitted);
			this.comboBoxLookIn.Enter += new System.EventHandler(this.comboBoxLookIn_Enter);
			// 
			// classificationControl
			// 
			this.classificationControl.Extension = null;
			this.classificationControl.Location = new System.Drawing.Point(384, 88);
			this.classificationControl.Name = "classificationControl";
			this.classificationControl.Size = new System.Drawing.Size(225, 152);
			this.classificationControl.TabIndex = 12;
			// 
			// CommonDialog
			// 
			this.AcceptButton = this.buttonOpen;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(592, 360);
			this.Controls.Add(this.checkBoxWipeMetadata);
			this.Controls.Add(this.placeToolBar);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.comboBoxFileType);
			this.Controls.Add(this.comboBoxFileName);
			this.Controls.Add(this.labelFileType);
			this.Controls.Add(this.labelFileName);
			this.Controls.Add(this.comboBoxLookIn);
			this.Controls.Add(this.labelLookIn);
			this.Controls.Add(this.toolBarNavigate);
			this.Controls.Add(this.buttonOpen);
			this.Controls.Add(this.backWindowControl);
			this.Controls.Add(this.mainWindowControl);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(600, 387);
			this.Name = "CommonDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Form1";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.CommonDialog_Paint);
			this.Resize += new System.EventHandler(this.FSCommDlg_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FSCommDlg_Closing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FSCommDlg_KeyDown);
			this.Load += new System.EventHandler(this.CommonDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxConnect)).EndInit();
			this.backWindowControl.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region "Implementation Methods"

		/// <summary>
		/// Toggles the panel from the menu. Turning it on gives full classification in a save
		/// dialog and the split layout in an open dialog.
		/// </summary>
		private void OnClassificationChange(object sender, EventArgs e)
		{
			FullClassification = saveDialog;
			menuViewMode.MenuItems[menuClassificationIdx].Checked = !menuViewMode.MenuItems[menuClassificationIdx].Checked;
			FullNavigation = !menuViewMode.MenuItems[menuClassificationIdx].Checked;
			UpdateControls();
		}

		/// <summary>
		/// Creates a view for curPidlFQ/curPidlRel with a zero-size rectangle and keeps it hidden
		/// until UpdateControls has docked it. If creation fails, the old view is kept and the
		/// exception is rethrown, so callers can restore their PIDLs.
		/// </summary>
		private void BrowseFolder()
		{
			bool containsFocus = mainWindowControl.ContainsFocus;
			// Stops a pending classification update that was meant for the folder being left.
			updateClassificationTimer.Enabled = false;
			nint viewObj;
			IShellView oldView = iShellView;
			Cursor.Current = Cursors.WaitCursor;
			RECT rect = new RECT();
			rect.left = comboBoxLookIn.Left;
			rect.top = placeToolBar.Top;
			rect.right = rect.left;
			rect.bottom = rect.top;

			FOLDERSETTINGS fs = new FOLDERSETTINGS();
			fs.ViewMode = GetViewModeFromMenu();
			fs.fFlags = (uint)FOLDERFLAGS.FWF_NOENUMREFRESH;

			// Get the appropriate IShellFolder
			iShellFolder = new ShellFolder(curPidlFQ,curPidlRel);

			iShellFolder.CreateViewObject(this.Handle,ref IID.IShellView,out viewObj);

			iShellView = (IShellView)Marshal.GetObjectForIUnknown(viewObj);

			// Passed as the view's site, so the view calls back into IncludeObject, OnStateChange
			// and BrowseObject.
			CommDlgBrowser browser = new CommDlgBrowser(this);

			nint IUnk = Marshal.GetIUnknownForObject(browser);

			try
			{
				iShellView.CreateViewWindow(null, ref fs, IUnk, ref rect, out hwndFileView);
				Win32.User.API.ShowWindow((int)hwndFileView,SW_HIDE);
			}
			catch
			{
				iShellView = oldView;
				throw;
			}
			
			if (mainWindowControl.Controls.Count > 0)
			{
				// Suppress curious FolderView flicker
				mainWindowControl.Visible = false;
			}
			
			try
			{
				if( oldView != null)
				{
					oldView.SaveViewState();
					oldView.DestroyViewWindow();
					// The old selection belongs to the destroyed view. Assigning null frees it and
					// recomputes the Open button.
					SelectedItems = null;
				}
			}
			catch	{}

			if(curPidlRel != System.IntPtr.Zero)
			{
				PIDLDATA pidldata = PIDLManager.GetPIDLData(curPidlRel);
				// A view-by-able root reached without a peer index is swapped for its special
				// folder PIDL. The last element of curPidlFQ is replaced: root/A/X becomes root/A
				// and then root/A/X'.
				if(pidldata.PeerIdx == -1 && FolderFlag.IsViewByAbleRoot(pidldata.FolderFlag))
				{
					try
					{
						nint pidl = ShellFolder.GetPidlFromFolderInfo( FoldersInfo.GetSpecialFolder(pidldata.FolderFlag,pidldata.Name) );
						curPidlRel = PIDLManager.Copy( PIDLManager.GetLastItem(pidl) );
						curPidlFQ = PIDLManager.GetParentID( curPidlFQ );
						curPidlFQ = PIDLManager.Concatinate(curPidlFQ, curPidlRel);
						FreePIDL(pidl);
					}
					catch{}
				}
			}
			// The Classification menu item is usable only where ClassificationEnable holds.
			menuViewMode.MenuItems[menuClassificationIdx].Enabled = ClassificationEnable;
			UpdateControls();
			mainWindowControl.Visible = true;
			Win32.User.API.ShowWindow((int)hwndFileView,SW_SHOWNORMAL);

			// Focus goes back into the new view only if the old view had it.
			if(containsFocus)
				foreach( Control c in mainWindowControl.Controls)
					if(c.Handle == hwndFileView ) 
					{
						c.Focus();
						break;
					}
					else if(c.Name == "classificationControl")
						c.Focus();

			UpdateButtonsState();

			// Only a save-file dialog keeps the typed name while navigating; the other modes clear
			// it.
			if (!saveDialog || selectFolder)
				comboBoxFileName.Text = "";
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Called by the view. It copies the PIDL and returns S_OK at once, and a new thread does
		/// the work, so the view's callback is not blocked.
		/// </summary>
		internal uint BrowseObject(nint pidl, uint wFlags)
		{
			browsePidl = PIDLManager.Copy(pidl);
			browseFlags = wFlags;

			Thread browseThread = new Thread(new ThreadStart(BrowseObject2));
			browseThread.Start();
			return S_OK;
		}

		private delegate void BrowseObjectDelegate();
		
		/// <summary>
		/// Runs first on the helper thread and re-invokes itself on the UI thread. browsePidl is a
		/// full path from the root, walked one item at a time against the Look In entries.
		/// </summary>
		private void BrowseObject2()
		{
			try
			{
				if (backWindowControl.InvokeRequired)
				{
					backWindowControl.Invoke(new BrowseObjectDelegate(BrowseObject2));
					return;
				}

				Cursor = Cursors.WaitCursor;

				nint pidlFQ = PIDLManager.GetFirstItem(browsePidl);
				nint folderPidl = PIDLManager.GetNextItem(browsePidl);
				nint relPidl = IntPtr.Zero;
				int lastIndex = 0;
				int indent = 0;
				bool found = false;

				// A single-item PIDL means the root, so entry 0 is selected and browsed.
				if (folderPidl == System.IntPtr.Zero)
				{
					prevSelIndexInLookIn = comboBoxLookIn.SelectedIndex;
					comboBoxLookIn.SelectedIndex = 0;

					UpdateLookInComboBox(LookInComboBoxUpdateType.Select,prevSelIndexInLookIn);
				}
				else
				{
					// walk down the browsed pidl along the items of the combobox
					while (folderPidl != System.IntPtr.Zero)
					{
						nint oldRel = relPidl;
						nint oldFQ = pidlFQ;
						relPidl = PIDLManager.GetFirstItem(folderPidl);
						pidlFQ = PIDLManager.Concatinate(pidlFQ, relPidl);
						FreePIDL(oldRel);
						FreePIDL(oldFQ);

						// Each level searches only after the previous match, for an entry one
						// indent deeper with the same name.
						int j = lastIndex + 1;
						for (; j < comboBoxLookIn.Items.Count; j++)
						{
							TreeComboBox.Item item = (TreeComboBox.Item)comboBoxLookIn.Items[j];
							TreeComboBoxItemTag tag = (TreeComboBoxItemTag) item.Tag;
			
							if ( (item.Indent == indent + 1) &&
								(ComparePIDL(tag.PidlRel, relPidl) == 0) )
							{
								// Get the next pidl & check if we have found the folder already
								folderPidl = PIDLManager.GetNextItem(folderPidl);
								if (folderPidl == System.IntPtr.Zero)
								{
									curPidlRel = PIDLManager.Copy(relPidl);
									curPidlFQ = PIDLManager.Copy(pidlFQ);
									BrowseFolder();
									comboBoxLookIn.SelectedIndex = j;
									found = true;
								}

								lastIndex = j;
								indent++;
								break;
							}
						}

						// Stops when the target is browsed, or when no entry matches at this level
						// and the tree has to be expanded.
						if (found || j == comboBoxLookIn.Items.Count)
							break;
					}

					// Collapse the deeper items which are not under a workspace
					for (int q = lastIndex; q < comboBoxLookIn.Items.Count; q++)
					{
						TreeComboBox.Item item = (TreeComboBox.Item)comboBoxLookIn.Items[q];
						TreeComboBoxItemTag tag = (TreeComboBoxItemTag) item.Tag;
			
						if ( item.Indent > indent && 
							!FolderFlag.IsUnderWorkSpace(PIDLManager.GetPIDLData(tag.PidlRel).FolderFlag) )
						{
							tag.Free();
							// Removing the item shifts the next one into slot q, so q is stepped
							// back to recheck it.
							comboBoxLookIn.RemoveItemAt(q--);
						}
					}

					//expand the combobox tree to the browsed folder
					if (!found)
					{
						// The walk fails at the first unlisted item. pidlFQ is cut back to the
						// deepest matched folder, and the rest of the browsed path is stripped of
						// that prefix and a separator, then expanded below the last match.
						nint oldFQ = pidlFQ;
						pidlFQ = PIDLManager.GetParentID(pidlFQ);
						FreePIDL(oldFQ);
						IShellFolder isf = new ShellFolder(relPidl);
						((IPersistFolder)isf).Initialize(pidlFQ);
						string lastPath = PIDLManager.GetFullPath(browsePidl).Remove(0, PIDLManager.GetFullPath(pidlFQ).Length + 1);

						ExpandLookinComboBox(isf,pidlFQ,indent+1,lastPath,lastIndex+1);
						FreePIDL(relPidl);
						FreePIDL(pidlFQ);
					}
				}
				Cursor = Cursors.Default;
			}
			catch
			{}
			// Frees the copy made in BrowseObject, whether or not browsing succeeded.
			PIDLManager.Delete(browsePidl);
		}

		/// <summary>
		/// Zero sorts before any PIDL. Otherwise only the names are compared, with String.Compare's
		/// culture-aware, case-sensitive rules, so two items with the same name compare equal.
		/// </summary>
		private int ComparePIDL(nint pidl1, nint pidl2)
		{
			if (pidl1 == System.IntPtr.Zero && pidl2 == System.IntPtr.Zero) return 0;
			if (pidl1 == System.IntPtr.Zero) return -1;
			if (pidl2 == System.IntPtr.Zero) return 1;

			string name1 = PIDLManager.GetPIDLData(pidl1).Name;
			string name2 = PIDLManager.GetPIDLData(pidl2).Name;
			return String.Compare(name1,name2);
		}
		private void UpdateButtonsState()
		{
			//cancel prev pushed buttons
			if(layoutSelIndex != -1)
			{
				placeToolBar.GetButtonAt(layoutSelIndex).Pushed = false;
				layoutSelIndex = -1;
			}

			// There is no break, so when several place buttons match the current folder, the last
			// one stays recorded as layoutSelIndex.
			for(int i=0; i<placeToolBar.ButtonCount; i++)
				if( ComparePIDL(curPidlRel,(nint)placeToolBar.GetButtonAt(i).Tag) == 0 )
				{
					placeToolBar.GetButtonAt(i).Pushed = true;
					layoutSelIndex = i;
				}

			//enable or disable navigating
			EnableToolbarButton(ButtonUpIndex,curPidlRel != System.IntPtr.Zero);

			//enable or disable ok button
			buttonOpen.Enabled = !SaveDialog || curPidlRel != System.IntPtr.Zero;
		}

		private void FSCommDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// If the worker thread is still running, waits two seconds and then aborts it
				// before the settings are saved.
				if(threadGetLastVisitedPath != null && threadGetLastVisitedPath.IsAlive)
				{
					System.Threading.Thread.Sleep(2000);
					threadGetLastVisitedPath.Abort(); 
				}
				SaveSettings();

				// Without OK, the current folder and selection are released, because no caller
				// will read them.
				if(DialogResult != System.Windows.Forms.DialogResult.OK)
				{
					PIDLManager.Delete(curPidlFQ);
					if( selectedItems != null)
						foreach(nint pidl in selectedItems)
							PIDLManager.Delete(pidl);
				}
				mainWindowControl.Hide();
				if(iShellView != null)
				{
					iShellView.SaveViewState();
					iShellView.DestroyViewWindow();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show( ex.Message );
			}
		}

		private void buttonOpen_Click(object sender, System.EventArgs e)
		{
			// Counts as the default command when the file view had focus, which lets OnOpen
			// descend into a selected folder.
			OnOpen(Control.FromHandle(hwndFileView).ContainsFocus);
		}

		/// <summary>
		/// Returns true only after navigating into a folder. It returns false when it stays, when
		/// it reports an error, and also after closing with OK. The name box text is checked first,
		/// then resolved against the view's items, and then the folder and save rules decide.
		/// </summary>
		internal bool OnOpen(bool fromDefaultCommand)
		{
			try
			{
				string[] strs = {comboBoxFileName.Text.Trim()};
				System.Collections.ArrayList arrayFileNames = new System.Collections.ArrayList();
				if(selectedItems == null)
				{
					foreach(string str in strs)
						if(str.Trim()!="")
						{
							// Text starting with "*." is a filter, not a name, so it skips this
							// check. Otherwise any of \ / : * ? " < > | rejects it; "a?b.txt"
							// shows the message and returns.
							if(validateNames == true && str.IndexOf("*.") != 0 && str.IndexOfAny(@"\/:*?""<>|".ToCharArray()) != -1)
							{
								MessageBox.Show(
									string.Format(RC.Messages.InvalidFileName,str),
									RC.MainLayout.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
								return false;
							}
							else
							{
								arrayFileNames.Add(str); 
							}
						}
				}
				//there are items in the area of event, (there are selected items)
				//so we should get the fileNames from selectedItems (if need)
				string fileName = "";
				if(arrayFileNames.Count > 0)
					fileName = arrayFileNames[0].ToString().Trim();
				// A typed filter is matched case-insensitively against the file types. An unknown
				// one, such as "*.log", becomes the only filter and the folder is re-browsed.
				if(fileName.IndexOf("*.") == 0)
				{
					//the first item is filter	
					int selectedIndex = -1;
					{
						int i = 0;
						foreach(FileTypeItem fti in comboBoxFileType.Items)
						{
							if(string.Compare(fti.Extensions,fileName, true) == 0)
							{
								selectedIndex = i;
								break;
							}
							i++;
						}
					}
					if(selectedIndex == -1)
					{
						//not recognized filter, refresh folder contents
						curFilterExts = new string[]{fileName};
						BrowseFolder();
						comboBoxFileName.Text = fileName;
						comboBoxFileName.Select();
					}
					else
					{
						// Setting -1 first makes SelectedIndexChanged fire even for the same
						// index, so curFilterExts is refreshed.
						comboBoxFileType.SelectedIndex = -1;
						comboBoxFileType.SelectedIndex = selectedIndex;
						iShellView.Refresh();
					}
					return false;
				}
				else
				{
					if(arrayFileNames.Count > 0)
					{
						selectedItems = new nint[arrayFileNames.Count];
						int selectedItemsIndex = 0;
						// Gets every item in the view, so the typed name can be matched by name.
						iShellView.GetItemObject(
							(uint)SVGIO.SVGIO_ALLVIEW,
							ref IID.IDataObject,
							out nint[] enumPIDLs
							);
						foreach(string str in arrayFileNames)
						{
							STRRET strret = new STRRET();
							fileName = str;
							bool folderExists = false;
							bool fileExists = false;
							foreach(nint pidlRel in enumPIDLs)
							{
								iShellFolder.GetDisplayNameOf(pidlRel,(uint)(SHGNO.SHGDN_INFOLDER | SHGNO.SHGDN_FOR_ADDRESSBAR),ref strret);
								if(strret.uType == (uint) UNINAMEFLAG.STRRET_OLESTR)
								{
									string itemName = Marshal.PtrToStringUni(strret.oleStr);
									Marshal.FreeCoTaskMem(strret.oleStr);
							
									bool isFolder = PIDLManager.GetPIDLData(pidlRel).IsFolder;
									//strings may be in the format with ending \r
									if(isFolder)
									{
										itemName = itemName.TrimEnd(new char[]{'\r'});
									}
									else
									{
										nint includeFile = IntPtr.Zero;
										// A file hidden by the current filter cannot be chosen by
										// typing its name.
										if(IncludeObject(ref includeFile, pidlRel) != S_OK)
											continue;
									}
							
									// Folders match by exact name. In a save dialog, files match
									// the name with the default extension appended; in an open
									// dialog they match through FindFileName.
									if((isFolder && string.Compare(fileName,itemName, true) == 0)
										||
										(saveDialog == true && string.Compare(GetFileNameWithExt(fileName),itemName, true) == 0)
										||
										(saveDialog == false && FindFileName(fileName, itemName))
									)
									{
										if(isFolder)
										{
											folderExists = true;
											selectedItems[selectedItemsIndex] = PIDLManager.Copy(pidlRel); 
											break;
										}
										else
										{
											// A second matching file sets fileExists. In an open
											// dialog that, or no match at all, drops the selection
											// so the typed name is used as is.
											if(selectedItems[selectedItemsIndex] != IntPtr.Zero)
											{
												fileExists = true;
												break;
											}
											selectedItems[selectedItemsIndex] = PIDLManager.Copy(pidlRel);
										}
									}
								}
								if(folderExists || fileExists)
									break;
							}

							if((fileExists == true && saveDialog == false) || selectedItems[selectedItemsIndex] == IntPtr.Zero)
								selectedItems = null;
							// A matched folder ends the search; it is navigated into below.
							if(selectedItems == null || folderExists == true)
								break;
							selectedItemsIndex++;

							//free the memory allocated by enum objects
							if(enumPIDLs != null)
								foreach(nint itr in enumPIDLs)
									FreePIDL(itr);
						}
					}
					#region Checking Workspace
					//We need to check if the folder (in the selections) is;
					//Workspace (private or shared)
					//Peer
					//Department
					//company
					//Department
					if(SelectedItems != null && SelectedItems.Length > 0)
					{
						// A selected folder is entered instead of returned, unless folders are
						// being chosen and the user pressed the button itself on a normal folder.
						nint pidl = SelectedItems[0];
						PIDLDATA pidldata = PIDLManager.GetPIDLData(pidl);
						if(pidldata.IsFolder)
						{
							if(SelectFolder == false || 
								fromDefaultCommand == true || 
								FolderFlag.IsNoSpace(pidldata.FolderFlag) ||
								(buttonOpen.Text == RC.Labels.Open)
							)
							{

								// workspace detected
								nint ppidlDirBackup = PIDLManager.Copy(curPidlFQ);
								nint ppidlRelaBackup = PIDLManager.Copy(curPidlRel);

								// The backups are copies, because the setters free the values they
								// replace.
								curPidlRel = PIDLManager.Copy(SelectedItems[0]);
								curPidlFQ = PIDLManager.Concatinate(curPidlFQ,curPidlRel);
								Global.LastFocusInBar = false;
								try
								{
									BrowseFolder();
									UpdateLookInComboBox(LookInComboBoxUpdateType.DownOneLevel);
								}
								catch
								{
									// Browsing failed, so the previous folder is restored,
									// re-selected in Look In and given focus again.
									curPidlFQ = PIDLManager.Copy(ppidlDirBackup);
									curPidlRel = PIDLManager.Copy(ppidlRelaBackup);
									selectedItems = null;
									UpdateLookInComboBox(LookInComboBoxUpdateType.Select);
									Win32.User.API.SendMessage(hwndFileView,WM_SETFOCUS,0,0);
								}
								FreePIDL(ppidlDirBackup);
								FreePIDL(ppidlRelaBackup);
								return true;
							}
						} else 
						{
							// display prompt dialog if Document with 'addresses' is selected.
							// so we can add a recepient if the has been found
							if(SaveDialog == true && IsPromptEnable(pidldata.Name) == true && 
							   System.Windows.Forms.MessageBox.Show( this,string.Format(RC.Messages.DocExist,
																		PIDLManager.GetPIDLData(SelectedItems[0]).Name),
																		RC.MainLayout.LansaRel,
																		System.Windows.Forms.MessageBoxButtons.YesNo,
																		System.Windows.Forms.MessageBoxIcon.Question) == DialogResult.No)
							{
								// The user declined to reuse the existing document, so nothing is
								// returned.
								selectedItems = null;
								return false;		// stop further execution!
							}
						}
					}
					#endregion
					else	 // no items selected
						if(saveDialog == false ||
							(SelectFolder == false && comboBoxFileName.Text.Trim() == ""))
						return false;
					else
					{
						// With no selection in save mode, Save needs a folder that allows saving.
						// IsNoSpace folders refuse, and the Open label returns false.
						if(saveDialog == true || SelectFolder == true)
						{
							if(buttonOpen.Text == RC.Labels.Save)
							{
								#region Check Workspace
								nint pidlLast = PIDLManager.GetLastItem(curPidlFQ);
								int flag = 0;
								try
								{
									flag = PIDLManager.GetPIDLData(pidlLast).FolderFlag;
								}catch{}

								//............ No Save if the folder is;
								//Workspace (private or shared)
								//Peer
								//Department
								//company
								//Department

								if(FolderFlag.IsNoSpace(flag) == true)
									return false;
								#endregion
							}
							else
								return false;
						}
					}

					#region Prompt when mandatory is not filled while saving
					// Unfilled mandatory classification only asks; answering Yes continues.
					if(saveDialog && classificationControl.Filled == false && 
						MessageBox.Show(this,RC.Messages.UnFilledMandatory,RC.MainLayout.LansaRel,
						MessageBoxButtons.YesNo,MessageBoxIcon.Warning) == DialogResult.No)
							return false;
					#endregion

					// A typed name gets the filter's extension; selected items are returned by
					// their PIDL names.
					if (selectedItems == null)
						documentNames = new string[] {GetFileNameWithExt(fileName)};
					else
					{
						documentNames = new string[selectedItems.Length];
						for( int i = 0; i < selectedItems.Length; i++)
							documentNames[i] = PIDLManager.GetPIDLData(selectedItems[i]).Name;
					}

					// The setter records the current folder for the next time the dialog opens.
					LastVisitedPidl = curPidlFQ;
					DialogResult = DialogResult.OK;
					Close();
				}
			}
			catch(Exception ex)
			{
				Global.MakeLog(ex);
			}
			return false; 
		}

		/// <summary>
		/// Only mail and web-archive extensions are considered. The prompt is shown only when the
		/// stored option exists and is 0; a missing key or value gives no prompt.
		/// </summary>
		private bool IsPromptEnable(string name)
		{
			try
			{
				switch(System.IO.Path.GetExtension(name).ToLower())
				{
					case ".msg":
					case ".oft":
					case ".eml":
					case ".mht":
						using(Microsoft.Win32.RegistryKey regKey=Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\\Options"))
						{
							if(regKey!=null)
								return (int)regKey.GetValue("AddDuplicateEmailConfirm",1)==0;
						}
						return false;
				}
			}
			catch{}
			return false;
		}

		/// <summary>
		/// Returns the first filter whose only '*' is the leading one, with the '*' removed and
		/// upper-cased: "*.txt" gives ".TXT". "*.*" is skipped, because its last '*' is at index 2.
		/// Returns null when nothing qualifies.
		/// </summary>
		private string GetSelectedExtension()
		{
			string retVal = null;
			if(curFilterExts != null)
				foreach(string filter in curFilterExts)
				{
					if(filter.LastIndexOf('*') == 0)
					{
						retVal = filter.Remove(0,1).ToUpper();
						break;
					}
				}
			return retVal;
		}

		/// <summary>
		/// The field this.addExtension is the public switch; the local of the same name is this
		/// call's decision. With filters "*.doc;*.rtf", "report" gives "report.doc", "report.rtf"
		/// stays as it is, and "report.v2" gives "report.v2.doc".
		/// </summary>
		private string GetFileNameWithExt(string fileName)
		{
			string retVal = fileName;
			bool addExtension = false;
			string searchFilter = "";
			if (fileName == null || fileName == "")
			{
				return "";
			}
			if(curFilterExts != null)
				foreach(string filter in curFilterExts)
				{
					if(filter.LastIndexOf('*') == 0)
					{
						searchFilter = filter;
						break;
					}
				}

			if(this.addExtension) 
			{
				addExtension = (fileName != "" && 
					curFilterExts.Length > 0 &&
					searchFilter != "" && searchFilter != "*.*");
				if(addExtension && fileName.IndexOf('.') != -1)
				{
					string exstention = '*' + Path.GetExtension(fileName);
					foreach(string filter in curFilterExts)
						if(string.Compare(exstention,filter, true) == 0)
							addExtension = false;
				}
			}
			if(addExtension)
			{
				retVal = fileName + searchFilter.Remove(0,1);
			}
			return retVal;
		}

		/// <summary>
		/// Case-insensitive match against the real name or its shell display name, which may hide
		/// the extension. Typed "notes" also matches "notes.txt" through a "*.txt" filter.
		/// </summary>
		private bool FindFileName(string typedName, string fileName)
		{
			SHFILEINFO shfi = new SHFILEINFO();
			Win32.Shell.API.SHGetFileInfo(fileName,FILE_ATTRIBUTE_NORMAL,ref shfi,Marshal.SizeOf((shfi.GetType())),(uint)(SHGFI.DISPLAYNAME|SHGFI.USEFILEATTRIBUTES));
			string displayName = shfi.szDisplayName;
			if(string.Compare(typedName,fileName, true) == 0 || string.Compare(typedName,displayName, true) == 0)
				return true;
			if(curFilterExts != null)
				foreach(string filter in curFilterExts)
					if(string.Compare(typedName+filter.Remove(0,1),fileName, true) == 0)
						return true;
			return false;
		}

		/// <summary>
		/// Moves to the parent. A parent at the top level gets a zero relative PIDL. If browsing
		/// fails, both PIDLs are restored from copies.
		/// </summary>
		private void GoUp()
		{
			nint pidlParent = PIDLManager.GetParentID(curPidlFQ);
			if(pidlParent != System.IntPtr.Zero)
			{
				nint ppidlDirBackup = PIDLManager.Copy(curPidlFQ);
				nint ppidlRelaBackup = PIDLManager.Copy(curPidlRel);
				curPidlFQ = PIDLManager.Copy(pidlParent);
				curPidlRel = PIDLManager.GetParentID(curPidlFQ) == System.IntPtr.Zero ? System.IntPtr.Zero : PIDLManager.Copy(PIDLManager.GetLastItem(curPidlFQ));
				try
				{
					BrowseFolder();
					UpdateLookInComboBox(LookInComboBoxUpdateType.UpOneLevel);
				}
				catch
				{
					curPidlFQ = PIDLManager.Copy(ppidlDirBackup);
					curPidlRel = PIDLManager.Copy(ppidlRelaBackup);
				}
				FreePIDL(ppidlRelaBackup);
				FreePIDL(ppidlDirBackup);
				FreePIDL(pidlParent);
			}
			else
			{
				// At the root, a pushed QuarantineItem place button sends Look In back to entry 0.
				if (layoutSelIndex > 0)
					if(PIDLManager.GetPIDLData((nint)(placeToolBar.GetButtonAt(layoutSelIndex).Tag)).FolderFlag 
						== FolderFlag.QuarantineItem)
					{
						comboBoxLookIn.SelectedIndex = 0;
						UpdateLookInComboBox(LookInComboBoxUpdateType.Select);
					}
			}
		}
		private void buttonUp_Click(object sender, System.EventArgs e)
		{
			GoUp();
		}
		#endregion 

		/// <summary>
		/// When the file view is part of the layout, Tab into it from the place bar, or Shift+Tab
		/// from the next stop, focuses the view. The selection is then re-assigned as copies,
		/// because the setter frees the old array, to refresh the Open button.
		/// </summary>
		protected override bool ProcessTabKey(bool forward)
		{
			if(FullClassification == false)
			{
				if((PrevTabStopCtrl.ContainsFocus && forward) || 
					(NextTabStopCtrl.ContainsFocus && !forward))
				{
					Win32.User.API.SendMessage(hwndFileView,WM_SETFOCUS,0,0);
					nint[] selItems = null;
					if(selectedItems != null)
					{
						selItems = new nint[selectedItems.Length];
						for (int i = 0; i < selectedItems.Length; i++)
							selItems[i] = PIDLManager.Copy(selectedItems[i]);
					}
					SelectedItems = selItems;
					return true;
				}
			}
			return base.ProcessTabKey (forward);
		}

		private void toolBarNavigate_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			switch((int)e.Button.Tag)
			{
				case ButtonUpIndex:
					GoUp();
					break;
				case ButtonViewIndex:
					int i = 0;
					for(; i < 4; i++)
						if(menuViewMode.MenuItems[i].Checked)
							break;
					menuViewMode.MenuItems[i].Checked = false;
					// Cycles the four view modes: Details (3) wraps to Large icons (0).
					i = i != 3 ? i+1 : 0;
					menuViewMode.MenuItems[i].Checked = true;
					OnViewModeChange(menuViewMode.MenuItems[i],null);
					break;
				case ButtonRetrievalIndex:
					Win32.User.API.SendMessage(hwndFileView, WM_COMMAND, FCIDM_SHVIEW_RETRIEVAL_MODE, 0);
					break;
				case ButtonShowGhostFolderIndex:
					Win32.User.API.SendMessage(hwndFileView, WM_COMMAND, FCIDM_SHVIEW_SHOW_GHOST, 0);
					break;
				case ButtonShowFilesIndex:
					Win32.User.API.SendMessage(hwndFileView, WM_COMMAND, FCIDM_SHVIEW_SHOW_FILES, 0);
					break;
				case ButtonViewbyIndex:
					Win32.User.API.SendMessage(hwndFileView, WM_COMMAND, FCIDM_SHVIEW_VIEWBAR, 0);
					break;
				case ButtonNewFolderIndex:
					Win32.User.API.SendMessage(hwndFileView, WM_COMMAND, FCIDM_SHVIEW_NEWFOLDER, 0);
					break;
			}
		}

		private void comboBoxLookIn_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			// Browses the chosen entry and passes the previous index for recovery, then records
			// the new index.
			UpdateLookInComboBox(LookInComboBoxUpdateType.Select, prevSelIndexInLookIn);
			comboBoxLookIn.Focus(); 
			prevSelIndexInLookIn = comboBoxLookIn.SelectedIndex;
		}

		private enum LookInComboBoxUpdateType{UpOneLevel, DownOneLevel, Select};
		private void UpdateLookInComboBox(LookInComboBoxUpdateType updateType)
		{
			UpdateLookInComboBox(updateType, -1);
		}
		/// <summary>
		/// UpOneLevel selects the entry above and removes the old one unless it lies under a
		/// workspace. DownOneLevel inserts the new folder below the selection, or selects an
		/// existing entry by name. Select browses the selected tag and trims deeper non-workspace
		/// children.
		/// </summary>
		private void UpdateLookInComboBox(LookInComboBoxUpdateType updateType, int prevSelIdx)
		{
			nint prevCurPidlFQ = IntPtr.Zero;
			nint prevCurPidlRel = IntPtr.Zero;
			switch(updateType)
			{
				case LookInComboBoxUpdateType.UpOneLevel:
					TreeComboBox.Item selectedItem = (TreeComboBox.Item)comboBoxLookIn.SelectedItem;
					TreeComboBoxItemTag tag = (TreeComboBoxItemTag)selectedItem.Tag;
					if(selectedItem.Indent > 1)
					{
						// The parent is assumed to sit directly above the current entry.
						comboBoxLookIn.SelectedIndex--;
						if(FolderFlag.IsUnderWorkSpace(PIDLManager.GetPIDLData(tag.PidlRel).FolderFlag) == false)
						{
							tag.Free();
							comboBoxLookIn.RemoveItemAt(comboBoxLookIn.SelectedIndex+1);
						}
					}
					else
						comboBoxLookIn.SelectedIndex = 0;
					break;
				case LookInComboBoxUpdateType.DownOneLevel:
					if(comboBoxLookIn.SelectedIndex > 0 &&
					FolderFlag.IsUnderWorkSpace(PIDLManager.GetPIDLData(curPidlRel).FolderFlag) == false)
					{
						PIDLDATA pidldata = PIDLManager.GetPIDLData(curPidlRel);
						SHFILEINFO shfi = new SHFILEINFO();
						Win32.Shell.API.SHGetFileInfo(Global.FolderExt[pidldata.FolderFlag], FILE_ATTRIBUTE_NORMAL, ref shfi, Marshal.SizeOf(shfi),
							(uint)(SHGFI.SYSICONINDEX|SHGFI.SMALLICON|SHGFI.USEFILEATTRIBUTES));
						comboBoxLookIn.InsertItem(comboBoxLookIn.SelectedIndex + 1, pidldata.Name,
							((TreeComboBox.Item)comboBoxLookIn.SelectedItem).Indent+1, shfi.iIcon,
							new TreeComboBoxItemTag(PIDLManager.Copy(curPidlRel), PIDLManager.Copy(curPidlFQ)));
						comboBoxLookIn.SelectedIndex++;
					}
					else
						for(int i=1; i<comboBoxLookIn.Items.Count; i++)
						{
							TreeComboBoxItemTag tag_ = (TreeComboBoxItemTag)((TreeComboBox.Item)comboBoxLookIn.Items[i]).Tag;
							if( ComparePIDL( tag_.PidlRel, curPidlRel ) == 0 )
							{
								comboBoxLookIn.SelectedIndex = i;
								break;
							}
						}
				break;
				case LookInComboBoxUpdateType.Select:
					TreeComboBox.Item selectedItem_ = (TreeComboBox.Item)comboBoxLookIn.SelectedItem;
					TreeComboBoxItemTag tag__ = (TreeComboBoxItemTag) selectedItem_.Tag;
					//back up
					try
					{
						prevCurPidlFQ = PIDLManager.Copy(curPidlFQ);
						prevCurPidlRel = PIDLManager.Copy(curPidlRel);
						curPidlFQ = PIDLManager.Copy(tag__.PidlFQ);
						curPidlRel = PIDLManager.Copy(tag__.PidlRel); 
						BrowseFolder();
						for (int i = comboBoxLookIn.SelectedIndex + 1; i < comboBoxLookIn.Items.Count; i++)
						{
							TreeComboBox.Item item = (TreeComboBox.Item)comboBoxLookIn.Items[i];
							TreeComboBoxItemTag tag___ = (TreeComboBoxItemTag) item.Tag;
			
							// Trimming stops at a top-level entry, at one no deeper than the
							// selection, or at a workspace child, which stays listed.
							if ((item.Indent <= 1) || (item.Indent <= selectedItem_.Indent) ||
								FolderFlag.IsUnderWorkSpace(PIDLManager.GetPIDLData(tag___.PidlRel).FolderFlag) )
								break;

							tag___.Free();
							comboBoxLookIn.RemoveItemAt(i--);
						}
					}
					catch
					{
						//restore
						if(hwndFileView == System.IntPtr.Zero)
							throw;
						curPidlFQ = PIDLManager.Copy(prevCurPidlFQ);
						curPidlRel = PIDLManager.Copy(prevCurPidlRel);
						if(prevSelIdx != -1)
						{
							comboBoxLookIn.SelectedIndex = prevSelIdx;
							// The retry passes -1, so a second failure does not loop.
							UpdateLookInComboBox(LookInComboBoxUpdateType.Select);
						}
					}
				break;
			}

			// Zero outside the Select case; FreePIDL ignores zero.
			FreePIDL(prevCurPidlRel);
			FreePIDL(prevCurPidlFQ);
		}

		private void FSCommDlg_Resize(object sender, System.EventArgs e)
		{
			// The panel width is remembered only in the split layout, where the user can see and
			// resize it.
			if(!FullClassification && !FullNavigation)
				classificationControlWidth = classificationControl.Width;
			OnResize();
		}
		
		/// <summary>
		/// Lays out the bottom rows, the place bar and the view area, then the arrow buttons for
		/// the current mode.
		/// </summary>
		private void OnResize()
		{
			comboBoxLookIn.Width = toolBarNavigate.Left - labelLookIn.Right - 20;
			comboBoxFileName.Width = buttonOpen.Left - labelFileName.Right - 30;
			comboBoxFileType.Width = comboBoxFileName.Width;

			placeToolBar.Height =  checkBoxWipeMetadata.Bottom - placeToolBar.Top;

			mainWindowControl.Width = buttonOpen.Right - placeToolBar.Right - 7;
			mainWindowControl.Height = buttonOpen.Top - placeToolBar.Top - 3;

			if(!FullClassification && !FullNavigation)
			{
				if(saveDialog)
				{
					// In a save dialog both arrows are stacked around the vertical centre; in an
					// open dialog only the right arrow is centred.
					arrowButtonRight.Top = (mainWindowControl.Height/2) - arrowButtonLeft.Height;
					arrowButtonLeft.Top = (mainWindowControl.Height/2);
				}
				else
					arrowButtonRight.Top = (mainWindowControl.Height/2) - (arrowButtonLeft.Height/2);
				
				classificationControl.Width = classificationControlWidth;
			}
			else
			{
				arrowButtonRight.Top = 
					arrowButtonLeft.Top = mainWindowControl.Top +
					(mainWindowControl.Height/2) - (arrowButtonRight.Height/2);
			}

			if(FullNavigation)
				arrowButtonLeft.Left = mainWindowControl.Right;
			else if(FullClassification)
				arrowButtonRight.Left = placeToolBar.Right - 1;

			// Repaints the bottom-right 120-pixel square so CommonDialog_Paint redraws the size
			// grip.
			Invalidate(new Rectangle(
				Width - 120,
				Height - 120,
				120,
				120));
		}

		/// <summary>
		/// With no Filters, a single "All files" entry is added. An out-of-range filterIndex falls
		/// back to 0. Setting SelectedIndex fires SelectedIndexChanged, which fills curFilterExts
		/// before GetSelectedExtension reads it.
		/// </summary>
		private void InitializeComboBoxFileType()
		{
			if(Filters == null)
				comboBoxFileType.Items.Add(new FileTypeItem(RC.Labels.AllFiles));
			else
				foreach(string filter in Filters)
					comboBoxFileType.Items.Add(new FileTypeItem(filter));
			comboBoxFileType.SelectedIndex = filterIndex < comboBoxFileType.Items.Count ? filterIndex : 0;
			classificationControl.Extension = GetSelectedExtension();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		internal void EnableToolbarButton(int index, bool enable)
		{
			toolBarNavigate.Buttons[index].Enabled = enable;
		}

		internal void PressToolbarButton(int index, bool press)
		{
			toolBarNavigate.Buttons[index].Pushed = press;
		}

		/// <summary>
		/// Focus and selection changes read the view's selection into SelectedItems. In an open
		/// dialog with the panel shown, a selection change restarts the 500 ms timer: switching
		/// Enabled off and on resets the interval.
		/// </summary>
		internal uint OnStateChange(ref nint ppshv, uint uChange)
		{
			IShellView view = (IShellView)Marshal.GetObjectForIUnknown(ppshv);

			switch( uChange)
			{
				case CDBOSC_SETFOCUS:
				case CDBOSC_SELCHANGE:
					nint[] enumPIDLs;
					view.GetItemObject((uint)SVGIO.SVGIO_SELECTION,ref IID.IDataObject,out enumPIDLs);
					SelectedItems = enumPIDLs;
					if(uChange == CDBOSC_SELCHANGE && !saveDialog && !FullNavigation)
					{
						updateClassificationTimer.Enabled = false;
						updateClassificationTimer.Enabled = true;
					}
					break;
				case CDBOSC_KILLFOCUS:
					break;
				case CDBOSC_STATECHANGE:
					UpdateViewModeMenu();
					break;
			}
			return S_OK; 
		}
		/// <summary>
		/// Shredder and OutTray are always hidden. The four shared folder kinds show only in an
		/// open dialog, and files are hidden while folders are chosen. Filters compare
		/// case-insensitively from the start, and a trailing '*' allows any ending: "*.do*"
		/// compares four characters and accepts "*.doc" and "*.dot".
		/// </summary>
		internal uint IncludeObject(ref nint ppshv, nint pidl)
		{
			PIDLDATA pidldata = PIDLManager.GetPIDLData(pidl);
			if(pidldata.IsFolder)
			{
				switch(pidldata.FolderFlag)
				{
					case FolderFlag.Shredder:
					case FolderFlag.OutTray:
						return S_FALSE;
					case FolderFlag.CommunityNetworkPlaces:
					case FolderFlag.QuarantineItem:
					case FolderFlag.Intray:
					case FolderFlag.Favorites:
						if(!saveDialog)
							return S_OK;
						return S_FALSE;		// not shown in the save dialog
					default:
						return S_OK;
				}
			}
			//item is file
			else if(SelectFolder)
				return S_FALSE;

			//The code below batched so that the filters will be used on accepting the item both for save and open
			if(curFilterExts[0] != "*.*")
			{
				try
				{
					string ext = '*' + System.IO.Path.GetExtension(pidldata.Name);
					foreach(string filter in curFilterExts)
					{
						int filterLen = filter.Length;
						if(filterLen>0 && filter[filterLen-1] == '*')
							filterLen--;
						if(string.Compare(filter,0,ext,0,filterLen, true) == 0)
							return S_OK;
					}
				}catch{}
				// No filter matched, or the extension lookup failed, so the file is hidden.
				return S_FALSE;
			}
			//end of filtering code
			return S_OK;
		}

		private void UpdateClassification(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Stops the timer first, so one burst of selection changes gives a single refresh.
			updateClassificationTimer.Enabled = false;
			UpdateClassification();
		}

		/// <summary>
		/// The panel always gets the current folder's info. It gets the first selected item only in
		/// an open dialog when that item is a file; otherwise zero.
		/// </summary>
		private void UpdateClassification()
		{
			try
			{
				FolderInfo fi = FoldersInfo.GetFolderInfo(curPidlFQ);
				if(saveDialog == true || selectedItems == null || selectedItems.Length == 0 ||PIDLManager.GetPIDLData(selectedItems[0]).IsFolder)
					classificationControl.SetPropertyItems(fi, System.IntPtr.Zero);
				else
					classificationControl.SetPropertyItems(fi,selectedItems[0]);
			}
			catch{}
		}

		private void comboBoxFileType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(comboBoxFileType.SelectedIndex != -1)
			{
				FileTypeItem fi = (FileTypeItem)comboBoxFileType.SelectedItem;
				// "*.doc;*.rtf" becomes {"*.doc", "*.rtf"}.
				curFilterExts = fi.Extensions.Split(new char[]{';'});
			}
		}

		private void comboBoxFileType_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			FileTypeItem fi = (FileTypeItem)comboBoxFileType.SelectedItem;
			filterIndex = comboBoxFileType.SelectedIndex;
			// A user's choice also updates filterIndex and re-filters the view. In a save dialog
			// the name's extension is replaced: "report.doc" becomes "report.rtf".
			curFilterExts = fi.Extensions.Split(new char[]{';'});
			iShellView.Refresh();
			comboBoxFileType.Focus();

			if (saveDialog)
			{
				comboBoxFileName.Text = GetFileNameWithExt(Path.GetFileNameWithoutExtension(comboBoxFileName.Text));
				classificationControl.Extension = GetSelectedExtension();
			}
		}

		private void placeToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Remembers where Look In was, so a failed browse can return there.
			prevSelIndexInLookIn = comboBoxLookIn.SelectedIndex;
			if((nint)e.Button.Tag == System.IntPtr.Zero)
			{
				comboBoxLookIn.SelectedIndex = 0;
			}
			else
				for(int i=1; i<comboBoxLookIn.Items.Count; i++)
				{
					TreeComboBox.Item item = (TreeComboBox.Item)comboBoxLookIn.Items[i];
					TreeComboBoxItemTag tag = (TreeComboBoxItemTag) item.Tag;
					// Entries up to indent 2 are matched by name. There is no break, so the last
					// matching entry is chosen.
					if(item.Indent <= 2 && PIDLManager.GetPIDLData(tag.PidlRel).Name == e.Button.Text )
					{
						comboBoxLookIn.SelectedIndex = i;
					}
				}
			UpdateLookInComboBox(LookInComboBoxUpdateType.Select, prevSelIndexInLookIn);
		}

		/// <summary>
		/// Owns both PIDLs of a Look In entry. Free deletes them, ignoring errors; entries must
		/// call it before they are removed.
		/// </summary>
		private class TreeComboBoxItemTag
		{
			public nint PidlRel;
			public nint PidlFQ;
			public TreeComboBoxItemTag(nint pidlRel, nint pidlFQ)
			{
				PidlRel = pidlRel;
				PidlFQ = pidlFQ;
			}
			public void Free()
			{
				try
				{
					PIDLManager.Delete(PidlRel);
					PIDLManager.Delete(PidlFQ);
				}
				catch{}
			}
		}

		private void UpdateViewModeMenu()
		{
			Win32.Shell.FOLDERSETTINGS fs;
			iShellView.GetCurrentInfo(out fs);
			for(int i=0; i<4; i++)
				menuViewMode.MenuItems[i].Checked = false;
			// Any mode outside the four ticks List.
			switch(fs.ViewMode)
			{
				case (uint)VIEWMODE.Icon:
					menuViewMode.MenuItems[0].Checked = true;
					break;
				case (uint)VIEWMODE.SmallIcon:
					menuViewMode.MenuItems[1].Checked = true;
					break;
				case (uint)VIEWMODE.List:
					menuViewMode.MenuItems[2].Checked = true;
					break;
				case (uint)VIEWMODE.Detail:
					menuViewMode.MenuItems[3].Checked = true;
					break;
				default:
					menuViewMode.MenuItems[2].Checked = true;
					break;
			}
		}

		private uint GetViewModeFromMenu()
		{
			int i = 0;
			// With no item checked the loop ends at 4, and the default case gives Details.
			for(; i < 4; i++)
				if(menuViewMode.MenuItems[i].Checked)
					break;
			uint retVal = 0;
			switch(i)
			{
				case 0:
					retVal = (uint)VIEWMODE.Icon;
					break;
				case 1:
					retVal = (uint)VIEWMODE.SmallIcon;
					break;
				case 2:
					retVal = (uint)VIEWMODE.List;
					break;
				default:
					retVal = (uint)VIEWMODE.Detail;
					break;
			}
			return retVal;
		}
		
		private void FSCommDlg_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{

			// Plain F4 toggles the Look In list, unless one of the combo boxes already has focus
			// and handles F4 itself.
			if(e.KeyValue == (int)Keys.F4 && !e.Alt && !e.Shift && !e.Control && 
				!comboBoxFileType.Focused && !comboBoxFileName.Focused && !comboBoxLookIn.Focused)
			{
				comboBoxLookIn.Focus();
				comboBoxLookIn.DroppedDown = !comboBoxLookIn.DroppedDown;
			}
		}

		private void comboBoxFileName_GotFocus(object sender, System.EventArgs e)
		{
			// The button reads Save only below the root of a save dialog.
			if(selectFolder == false)
				buttonOpen.Text = 
					(saveDialog == true && curPidlRel != System.IntPtr.Zero) ?
					RC.Labels.Save : RC.Labels.Open;
		}

		private void OnViewByChange(object sender, EventArgs e)
		{
			// Looks up the real command ID for the clicked position, then refreshes the panel at
			// once instead of through the timer.
			int id = (int)menuIDHash[((MenuItem)sender).Index];
			Win32.User.API.SendMessage(hwndFileView, WM_COMMAND, id, 0);
			UpdateClassification(null, null);
		}

		private void OnNewFolder(object sender, EventArgs e)
		{
			int id = (int)menuIDHash[((MenuItem)sender).Index];
			// A non-default entry is activated in the view before the New Folder command, so the
			// folder is created with that item type.
			if(((MenuItem)sender).DefaultItem == false)
			{
				Win32.User.API.SendMessage(hwndFileView, WM_COMMAND, FCIDM_SHVIEW_DEFVIEW, 0);
				Win32.User.API.SendMessage(hwndFileView, WM_COMMAND, id, 0);
			}
			Win32.User.API.SendMessage(hwndFileView, WM_COMMAND, FCIDM_SHVIEW_NEWFOLDER, 0);
			UpdateClassification(null, null);
		}

		private void menuViewBy_Popup(object sender, EventArgs e)
		{
			CreateButtonPopupMenu(ButtonViewbyIndex, menuViewBy, CMF_VIEWBY, new EventHandler(OnViewByChange), true);
		}

		private void menuNewFolder_Popup(object sender, EventArgs e)
		{
			CreateButtonPopupMenu(ButtonNewFolderIndex, menuNewFolder, CMF_NEWITEM, new EventHandler(OnNewFolder), false);
		}

		/// <summary>
		/// Rebuilds a drop-down from the shell's context menu of the current folder, with IDs from
		/// 0 to 1000, filtered by the given flags. Folders that are not view-by-able produce an
		/// empty menu, which disables the toolbar button.
		/// </summary>
		private void CreateButtonPopupMenu(int buttonIndex, ContextMenu menu, uint flags, EventHandler onClick, bool checkedIsDefault)
		{
			try
			{
				menu.MenuItems.Clear();
				menuIDHash.Clear();
				if(curPidlRel != System.IntPtr.Zero)
				{
					PIDLDATA pidldata = PIDLManager.GetPIDLData(curPidlRel);
					if( FolderFlag.IsViewByAble(pidldata.FolderFlag))
					{
						nint iunknown;
						iShellFolder.GetUIObjectOf(IntPtr.Zero, 0, null, ref IID.IContextMenu, IntPtr.Zero, out iunknown);
						IContextMenu icontext = (IContextMenu)Marshal.GetObjectForIUnknown(iunknown);
						Marshal.Release(iunknown);
						nint hmenu = Win32.User.API.CreatePopupMenu();
						icontext.QueryContextMenu(hmenu, 0, 0, 1000, flags);
						int itemCount = Win32.User.API.GetMenuItemCount(hmenu);
						Win32.User.MENUITEMINFO mii = new Win32.User.MENUITEMINFO();
						for(int i=0; i<itemCount; i++)
						{
							mii.cbSize = (uint)Marshal.SizeOf(mii);
							mii.fMask = (uint)(MenuMask.MIIM_STATE | MenuMask.MIIM_ID | MenuMask.MIIM_STRING | MenuMask.MIIM_FTYPE);
							mii.fType = (uint)MenuType.MFT_SEPARATOR;
							mii.dwTypeData = null;
							Win32.User.API.GetMenuItemInfo(hmenu, (uint)i, true, ref mii);
							// The first call returns only the text length in cch. The buffer is
							// then sized from it, so cch 8 gives a 10-character string for the
							// second call.
							mii.dwTypeData = new string(' ', (int)++mii.cch + 1);
							Win32.User.API.GetMenuItemInfo(hmenu, (uint)i, true, ref mii);
							if(mii.fType == (uint)MenuType.MFT_SEPARATOR)
							{
								menu.MenuItems.Add("-",onClick);
							}
							else
							{
								menu.MenuItems.Add(mii.dwTypeData,onClick);
							}
							// Disabled entries stay disabled. View By treats a checked entry as
							// the default; New treats the shell's own default as the default.
							if((mii.fState & (uint)MenuState.MFS_DISABLED)!=0)
								menu.MenuItems[i].Enabled = false;
							else if((mii.fState & (uint)MenuState.MFS_CHECKED)!=0 && checkedIsDefault == true)
							{
								menu.MenuItems[i].Checked = true;
								menu.MenuItems[i].DefaultItem = true;
							}
							else if((mii.fState & (uint)MenuState.MFS_DEFAULT)!=0 && checkedIsDefault == false)
							{
								menu.MenuItems[i].DefaultItem = true;
							}
							// Keyed by position i, which equals MenuItem.Index because items are
							// added in the same order.
							menuIDHash.Add(i,mii.wID);
						}
					}
				}
				EnableToolbarButton(buttonIndex,menu.MenuItems.Count != 0);
			}
			catch(Exception ex)
			{
				Global.MakeLog(ex);
			}
		}

		private void comboBoxFileName_TextChanged(object sender, EventArgs e)
		{
			// Any typing clears the view's selection, so the typed name takes over.
			Win32.User.API.SendMessage(hwndFileView, WM_COMMAND, FCIDM_SHVIEW_DEFVIEW, 0);	//deselect all items
			if(selectFolder == true)
				buttonOpen.Text = comboBoxFileName.Text.Trim() == "" ? RC.Labels.Save : RC.Labels.Open;
		}

		private void comboBoxFileType_GotFocus(object sender, EventArgs e)
		{
			// Leaving the name box for the file type list completes the extension, for example
			// "report" becomes "report.doc".
			comboBoxFileName.Text = GetFileNameWithExt(comboBoxFileName.Text);
		}

		private void comboBoxLookIn_Enter(object sender, EventArgs e)
		{
			prevSelIndexInLookIn = comboBoxLookIn.SelectedIndex;
		}

		private void CommonDialog_Paint(object sender, PaintEventArgs e)
		{
			#region Paint sizegrip on whole form
			int len = this.ClientSize.Height - buttonCancel.Bottom;
			// The grip is as large as twice the gap below the Cancel button and sits at the
			// bottom-right corner.
			ControlPaint.DrawSizeGrip(e.Graphics, BackColor, buttonCancel.Right - len+2, placeToolBar.Bottom - len+2, len*2, len*2);
			#endregion
		}

		private void mainSplitter_DoubleClick(object sender, EventArgs e)
		{
			// A double-click on the splitter hides the classification panel.
			menuViewMode.MenuItems[menuClassificationIdx].Checked = false;
			FullNavigation = true;
			UpdateControls();
		}

		/// <summary>
		/// Rebuilds the contents of mainWindowControl for the current mode. The Fill control is
		/// added first and the Left-docked view last. Docking handles later-added controls first,
		/// so the view takes the left side and the panel fills the rest.
		/// </summary>
		private void UpdateControls()
		{
			OnResize();
			Control view = Control.FromHandle(hwndFileView);
			mainWindowControl.Controls.Clear();
			arrowButtonLeft.Visible = arrowButtonRight.Visible = false;
			if (FullNavigation)
			{
				view.TabIndex = 0;
				// The view gets what is left after the splitter and panel; for example 475 - 7 -
				// 200 gives 268.
				view.Width = mainWindowControl.Width - mainSplitter.Width - classificationControlWidth;
				view.Dock = DockStyle.Fill;
			}
			else if (FullClassification)
			{
				classificationControl.TabIndex = 0;
				classificationControl.Dock = DockStyle.Fill;
			}
			else
			{
				view.TabIndex = 0;
				classificationControl.TabIndex = 1;
				view.Width = mainWindowControl.Width - mainSplitter.Width - classificationControlWidth;
				view.Dock = DockStyle.Left;
				classificationControl.Dock = DockStyle.Fill;
			}
			if(!FullNavigation)
			{
				mainWindowControl.Controls.Add(classificationControl);
			}
			if(!FullNavigation && !FullClassification)
			{
				if(saveDialog)
					mainWindowControl.Controls.Add(arrowButtonLeft);
				mainWindowControl.Controls.Add(mainSplitter);
			}
			if(!FullClassification)
			{
				mainWindowControl.Controls.Add(view);
			}
			// Mono gives a form a new window handle when it is parented or unparented.
			hwndFileView = view.Handle;
			if(!FullNavigation && !FullClassification)
			{
				mainWindowControl.Controls.Add(arrowButtonRight);
				arrowButtonRight.BringToFront();
			}
			// In the full modes, the one visible arrow is placed on the form itself at the edge of
			// the view area; in the split layout both arrows sit on the splitter.
			if(FullClassification)
			{
				arrowButtonRight.Left = placeToolBar.Right - 1;
				this.Controls.Add(arrowButtonRight);
				arrowButtonRight.BringToFront();
			}
			else if(FullNavigation)
			{
				arrowButtonLeft.Left = mainWindowControl.Right;
				this.Controls.Add(arrowButtonLeft);
				arrowButtonLeft.BringToFront();
			}
			else if (ClassificationEnable)
			{
				// Only in the middle
				this.Controls.Remove(arrowButtonRight);
				this.Controls.Remove(arrowButtonLeft);
				arrowButtonRight.Left = arrowButtonLeft.Left = view.Right - 1;
			}

			if (!FullNavigation)
			{
				Cursor = Cursors.WaitCursor;
				// The panel is refreshed immediately whenever it becomes part of the layout.
				classificationControl.SetPropertyItems(FoldersInfo.GetFolderInfo(curPidlFQ),
					(saveDialog || selectedItems == null || selectedItems.Length == 0 ||
					PIDLManager.GetPIDLData(selectedItems[0]).IsFolder) ?
						System.IntPtr.Zero : selectedItems[0]);
				Cursor = Cursors.Default;
			}
			// The left arrow brings the panel back: in a save dialog whenever it is not full
			// screen, and in an open dialog only when it is hidden.
			arrowButtonLeft.Visible = ClassificationEnable &&
				(
					(saveDialog && !FullClassification) ||
					(!SaveDialog && FullNavigation)
				);
			arrowButtonRight.Visible = ClassificationEnable && !FullNavigation;
			toolBarNavigate.Visible = !FullClassification;
		}

		private void mainSplitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			// Keeps the arrows on the splitter line and remembers the new panel width.
			arrowButtonRight.Left = arrowButtonLeft.Left = Control.FromHandle(hwndFileView).Right - 1;
			classificationControlWidth = classificationControl.Width;
		}

		private void arrowButtonLeft_OnArrowButtonClick()
		{
			// A save dialog goes straight to full classification; an open dialog gets the split
			// layout.
			menuViewMode.MenuItems[menuClassificationIdx].Checked = true;
			FullNavigation = false;
			FullClassification = saveDialog;
			classificationControl.FitColumnsWidth(
				fullClassification ? buttonOpen.Right-labelFileName.Left : classificationControlWidth);
			UpdateControls();
		}

		private void arrowButtonRight_OnArrowButtonClick()
		{
			// Hides the panel and gives the whole area to the file view.
			FullClassification = false;
			FullNavigation = true;
			menuViewMode.MenuItems[menuClassificationIdx].Checked = false;
			UpdateControls();
		}
		/// <summary>
		/// Re-entrancy guard: a nested call made while PreProcessMsg runs returns false at once, so
		/// the key goes to default processing instead of being handled twice.
		/// </summary>
		bool inProcessCmdKey = false;
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message m, System.Windows.Forms.Keys keyData)
		{
			if (!inProcessCmdKey)
			{
				inProcessCmdKey = true;
				bool processed = PreProcessMsg(ref m);
				inProcessCmdKey = false;
				return processed;
			}
			else
				return false;
		}

		#region Resizeable without borders
		/// <summary>
		/// Reports the bottom-right corner as HTBOTTOMRIGHT, so the drawn grip resizes the window.
		/// The area is the rightmost 20 pixels of width, from 10 pixels above the client bottom
		/// downwards; with a client height of 360 that means y from 350.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			const int WM_NCHITTEST = 0x84;
			const int HTBOTTOMRIGHT = 17;
			const int RESIZE_HANDLE_SIZE = 20;

			Point cliPoint;
			if(m.Msg == WM_NCHITTEST)
			{
				cliPoint = PointToClient(new Point((int)m.LParam));
					if(cliPoint.X >= (this.Bounds.Width - RESIZE_HANDLE_SIZE) &&
						cliPoint.X <= this.Bounds.Width &&
						cliPoint.Y >= (this.Bounds.Height - (this.Bounds.Height - this.ClientRectangle.Height) - RESIZE_HANDLE_SIZE/2) &&
						cliPoint.Y <= this.Bounds.Height)
					{
						m.Result = (IntPtr)HTBOTTOMRIGHT;
						return;
					}
			}
			base.WndProc(ref m);

		}
		#endregion
	}
}
