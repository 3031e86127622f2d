/*
 * Keeps one folder's list-view settings: the detail columns, their order and sort, whether files
 * and ghost folders are shown, and the view-by schema property. Each value is read lazily from the
 * current user's registry and cached in a field, and a matching Save method writes it back. When
 * Global.ShellSetting.RememberFolderViewSetting is on, values live under a per-folder subkey found
 * through FolderPath; otherwise columns are stored per root folder kind under the peer's
 * DetailView key. Column lines are backslash-separated tokens, with three header tokens for sort
 * index, sort order and column order, followed by one "SchemaID:PropID:Width" token per column.
 */
namespace LansaRel.Explorer
{
	using System;
	using System.Runtime.CompilerServices;
	using System.IO;
	using System.Collections;
	using System.Windows.Forms;
	using System.Drawing;

	using LansaRel.Rdf;
	using LansaRel.Controls;
	using LansaRel.Win32;
	using Microsoft.Win32;

	using LansaRel.Core;
	using LansaRel.Util;


	
	///<summary>View settings of a folder: detail columns, sorting and visibility of files and ghost folders.</summary>
	public class FolderViewSettings
    {
		#region Inner Object: Enum, Structure...

		/// <summary>
		/// One detail column: the schema and property it shows, its indices in the peer's schema
		/// tables, its width and its value type.
		/// </summary>
		public struct Column
		{
			public string Name;
			public string SchemaID;
			public string PropID;
			/// <summary>
			/// Built as the schema Urn followed by PropID, and compared against full predicate
			/// strings such as the DocExtension one in SortExpression.
			/// </summary>
			public string Predicate;	//Urn
			/// <summary>
			/// Index into ePeer.Schemas; PropIdx is the index into that schema's Properties list.
			/// </summary>
			public int SchemaIdx;
			public int PropIdx;
			public int Width;
			public ColumnType Type;
			/// <summary>
			/// True for columns loaded into Columns; false for candidate columns that
			/// GetHeaderMenuItems builds and that are not yet shown.
			/// </summary>
			public bool Visible;
		}
	
		public enum ColumnType 
		{
			Text = 0,
			Number = 1,
			Date = 2
		}
		
		/// <summary>
		/// Bit values for the setting kinds; the member name from ToString() is also the registry
		/// value name that GetPathSetting and SetPathSetting use.
		/// </summary>
		public enum Type
		{
			Column=0x01,
			ShowFiles=0x02,
			GhostFolder = 0x04, 
			ViewBy = 0x08,
			All = Column|ShowFiles|GhostFolder|ViewBy
		}
		#endregion
		
		#region Member variables.
		private bool				inMainView; //Whether it is in main view when showing in common dialog.
		private FolderInfo			fInfo;
		private ArrayList			columns;
		/// <summary>
		/// Set while parsing when a stored column token is rejected, so that InitializeColumns
		/// rewrites the cleaned list.
		/// </summary>
		private bool				invalidRegData;
		/// <summary>
		/// Column indices into Columns; the columnsOrderText setter keeps it the same length as
		/// Columns, with every value below Columns.Count.
		/// </summary>
		public ArrayList			ColumnsOrder;
		/// <summary>
		/// 1 means ascending; SortExpression treats any other value as descending, and the defaults
		/// use 2.
		/// </summary>
		public int					SortOrder;
		public int					SortColumnIndex;
		/// <summary>
		/// Tri-state cache: -1 not yet read, 0 hidden, 1 shown. showGhostFolders uses the same
		/// encoding.
		/// </summary>
		private int					showFiles = -1;
		private int					showGhostFolders = -1;
		/// <summary>
		/// null means not yet read; the getter replaces it with "" before trying the registry, so a
		/// failed read is not retried.
		/// </summary>
		private string				viewBySchemaProp = null;
		private string				detailViewKeyPath = null;
		/// <summary>
		/// Both are filled only by the FolderPath getter, and "" there means not yet built.
		/// </summary>
		private string				shortFolderPath = "";
		private string				folderPath = "";
		#endregion

		#region Properties

		private EPeer ePeer
		{
			get { return EPeers.GetPeer(fInfo.PeerIdx);}
		}

		public ArrayList Columns
		{
			get 
			{ 
				// Columns load on first access, so any read of this property can hit the registry.
				if(columns == null)
					InitializeColumns();
				return columns;
			}
		}
		
		/// <summary>
		/// Builds a server-side ORDER BY text only for folders under the workspace; every other
		/// folder gets null. For example, a Size column in ascending order gives "DocSize ASC,
		/// DocName ASC", with DocName as the tie-breaker unless the sort column is already the
		/// activity name.
		/// </summary>
		public string SortExpression
		{
			get
			{
				string str = null;
				if(FolderFlag.IsUnderWorkSpace(fInfo.Flag))
				{
					Column col = (Column)Columns[SortColumnIndex];
					//Document extension need not be sorted in server.  Because it's sorted in FolderView.SortColumn funciton 
					//after docName is sorted.
					if(col.Predicate != "http://www.lansarel.com/schemas/Activity#DocExtension")
					{
						bool bAsc = SortOrder == 1;
						str = col.PropID + (bAsc?" ASC":" DESC");
						if(col.PropIdx != ePeer.ActNamePropIdx)
							str += ", DocName" + (bAsc?" ASC":" DESC"); 
					}
				}
				return str;
			}
		}

		public bool ShowFiles
		{
			get 
			{ 
				// The first read settles the value; a folder that is neither view-by-able nor the
				// ghost root always shows files.
				if(showFiles == -1)
				{
					showFiles = 0;
					try
					{
						if(fInfo.IsViewByAble || fInfo.Flag == FolderFlag.GhostRoot)
						{
							showFiles = Options.Get(eOption.ShowFiles) ? 1 : 0;

							//Only for Main view, can use previous setting.
							if(Global.ShellSetting.RememberFolderViewSetting)
								showFiles = (int)GetPathSetting(Type.ShowFiles, FolderPath);
						}
						else
							showFiles = 1;
					}
					catch{}
				}

				return showFiles == 1; 
			}
			set 
			{ 
				// Only a real change marks the value dirty, so SaveShowFiles writes nothing when
				// the user re-selects the current state.
				if(value != (showFiles == 1))
				{
					showFiles = value ? 1 : 0;
					showFilesChanged = true;
				}
			}
		}

		private bool showFilesChanged = false;

		public bool ShowGhostFolders
		{
			get 
			{ 
				if(showGhostFolders == -1)
				{
					showGhostFolders = 0;
					try
					{
						if(fInfo.IsGhostAble)
						{
							// The open dialog always hides ghost folders and the save dialog
							// always shows them, and neither looks at stored settings.
							if(Settings.InLansaRelOpenDialog)
								showGhostFolders = 0;
							else if(Settings.InLansaRelSaveDialog)
								showGhostFolders = 1;
							else
							{
								// A ghost folder itself defaults to showing ghost folders; other
								// folders use the global option.
								showGhostFolders = fInfo.Flag == FolderFlag.GhostFolder ? 1 : 
									Options.Get(eOption.ShowGhostFolders)?1:0;
						
								//Only for Main view, can use previous setting.
								if(Global.ShellSetting.RememberFolderViewSetting)
									showGhostFolders = (int)GetPathSetting(Type.GhostFolder, FolderPath);
							}
						}
					}
					catch{}
				}
				return showGhostFolders == 1; 
			}
			set 
			{ 
				if(value != (showGhostFolders == 1))
				{
					showGhostFolders = value ? 1 : 0;
					//If in common dialog, don't save setting.
					if(!Settings.InLansaRelCommonDialog)
						ghostFoldersChanged = true;
				}
			}
		}

		private bool ghostFoldersChanged = false;

		public string ViewBySchemaProp
		{
			get 
			{ 
				// Any exception leaves "", which callers read as no view-by property.
				if(viewBySchemaProp == null)
				{
					viewBySchemaProp = "";
					try
					{
						if(fInfo.IsViewByAble)
						{
							//Always use previous setting even in Common dialog.
							if(Global.ShellSetting.RememberFolderViewSetting)
								viewBySchemaProp = Convert.ToString(GetPathSetting(Type.ViewBy, FolderPath));
						}
					}
					catch{}
				}
				return viewBySchemaProp; 
			}
			set 
			{ 
				viewBySchemaProp = value; 
			}
		}

		/// <summary>
		/// Comma-joined ColumnsOrder, for example [2,0,1] gives "2,0,1"; the setter parses the same
		/// form.
		/// </summary>
		private string columnsOrderText
		{
			get
			{
				string str = "";
				foreach(int val in ColumnsOrder)
				{
					str += "," + val.ToString();
				}
				if(str != "")
					str = str.Remove(0, 1);
				
				return str;
			}
			set
			{
				//RegValue structure: SortColumnIndex:{0}:SortOrder:{1}:ColumnsOrder:{2}:{Column1}:{Column2}:... 
				//Column is formatted as ":SchemaID:PropID:Width".
				
				try
				{
					string val = value;
					if(val != "") //{2}
					{
						// Indices not below Columns.Count are dropped; a non-numeric entry throws,
						// ends parsing and leaves a partial list for the count check below.
						string[] columnOrders = val.Split(new char[]{','});		

						ColumnsOrder.Clear();
						foreach(string colStr in columnOrders)
						{
							//If columns order values exceeds the number of the columns, ignore it.
							if(Convert.ToInt32(colStr) < Columns.Count)
								ColumnsOrder.Add(Convert.ToInt32(colStr));
						}
					}
				}
				catch{}

				//If the number of column order value is less than the number of columns, initialize them.
				{
					// Any mismatch in count, including an empty or corrupt string, resets to
					// identity order, for example 0,1,2 for three columns.
					if(ColumnsOrder.Count != Columns.Count)
					{
						ColumnsOrder.Clear();
						for(int i=0; i<columns.Count; i++)
						{
							ColumnsOrder.Add(i);
						}
					}
				}
			}
		}

		/// <summary>Folder path in folder tree.</summary>
		private string FolderPath
		{
			// Walks from this folder up to the root, prepending each name. For "Docs" under "Root"
			// this gives "Root\Docs\", and shortFolderPath gets each ancestor's first letter,
			// "R\D\". Arguments that call this getter are evaluated before GetPathSetting or
			// SetPathSetting read shortFolderPath, which depends on this walk.
			get 
			{ 
				if(folderPath == "")
				{
					//Make appropriate structure by recursively adding name of the ancester folders. 
					for(FolderInfo finfo = fInfo; finfo != null; finfo = finfo.Parent)
					{
						folderPath = finfo.RealName + @"\" + folderPath;
						shortFolderPath = folderPath.Substring(0,1) + @"\" + shortFolderPath;
					}
					// Sub views and each workspace peer get separate entries for the same tree
					// path.
					if(inMainView == false)
						folderPath += "SubView";
					if(fInfo.Flag == FolderFlag.WorkSpace)
						folderPath += ePeer.DisplayName;
				}
				return folderPath; 
			}
		}

		private string DetailViewKeyPath
		{
			get 
			{ 
				if(detailViewKeyPath == null)
				{
					// Registry path, relative to HKEY_CURRENT_USER, used when per-folder
					// remembering is off, and also by RemoveColumn.
					detailViewKeyPath = EPeers.GetPeerRegKey(fInfo.PeerIdx) + "DetailView";
				}
				
				return detailViewKeyPath;
			}
		}
		#endregion

		#region Constructor Method

		/// <summary>
		/// Defaults to the main view; pass false for the secondary view used in the common dialog.
		/// </summary>
		public FolderViewSettings(FolderInfo fInfo):this(fInfo, true)
		{
		}

		public FolderViewSettings(FolderInfo fInfo, bool inMainView)
		{	
			this.fInfo = fInfo;
			this.inMainView = inMainView;
		}
		
		#endregion

        #region Methods
		
		/// <summary>
		/// Matches on schema and property index; reads the columns field directly, so Columns must
		/// already have been loaded.
		/// </summary>
		public bool Contains(int schemaIdx, int propIdx)
		{
			foreach(Column col in columns)
				if(col.SchemaIdx == schemaIdx && col.PropIdx == propIdx)
					return true;
			return false;
		}

		public Column GetColumn(int schemaIdx, int propIdx)
		{
			foreach(Column col in columns)
				if(col.SchemaIdx == schemaIdx && col.PropIdx == propIdx)
					return col;
			// When nothing matches, a default Column comes back: null strings, zero indices and
			// Visible false.
			return new Column();
		}
	
		//RegValue structure starts with: "{n} means number n token of SortColumnIndex:{0}:SortOrder:{1}:ColumnsOrder:{2}:<folderPath>:"
		//SortOrder is 1 for ascending, 2 for descending.
		//Column is formatted as "SChemaID:PropID:Width".
		private string GetDefaultColumn(int folderFlag, string name)
		{
			// Fallback column line for a root folder kind; Desktop has no columns, so only the
			// header tokens remain.
			string val = "";
			switch(folderFlag)
			{
				case FolderFlag.Desktop: val = "";
				break;
				case FolderFlag.FSys: case FolderFlag.DataBase:
					val = "File:Name:200\\File:Extension:140";
				break;
				case FolderFlag.InBox: 
					val = "Activity:DocName:200\\Activity:DocExtension:140\\" +
						"Activity:DocSize:60\\Activity:DocVersion:50\\" + 
						"Activity:SourcePeerName:100\\Activity:ActTime:130\\" +
						"Activity:Comment:200";
				break;
				case FolderFlag.OutBox:
					val = "Activity:DocName:200\\Activity:ActorName:100\\" +
						"Activity:Comment:200\\Activity:ActTime:130\\" +
						"Activity:DocExtension:140\\Activity:DocSize:60";
				break;
				case FolderFlag.PrintBox:
					val = "Activity:DocName:200\\Activity:ReciverActorName:100\\" +
						"Activity:Comment:200\\Activity:ActTime:130\\" +
						"Activity:DocExtension:140\\Activity:DocSize:60";
				break;
				case FolderFlag.RecycleBox:
					val = "Activity:DocName:200\\Activity:DocExtension:140\\" +
						"Activity:SourcePeerName:100\\Activity:ActTime:130";
				break;
				case FolderFlag.Search:
					val = "File:Name:200\\File:Extension:300";
				break;
				default:
					val = "File:Name:200\\File:Extension:140\\" +
						"File:Size:60\\File:LastWriteTime:130\\" +
						"EDMS:Status:80\\EDMS:LastVersion:70\\" +
						"EDMS:LastEditedBy:80";
				break;
			}

			// Main views sort by the first column ascending. Sub views sort descending on index 5
			// for InBox and 3 otherwise, which is ActTime or LastWriteTime in these lists. FSys
			// has only two columns, so index 3 is clamped to 1 by InitializeColumns.
			if(inMainView)
				 val = "SortColumnIndex:0\\SortOrder:1\\ColumnsOrder:\\" + val;
			else if(folderFlag == FolderFlag.InBox)
				val = "SortColumnIndex:5\\SortOrder:2\\ColumnsOrder:\\" + val;
			else
				val = "SortColumnIndex:3\\SortOrder:2\\ColumnsOrder:\\" + val;


			return val;
		}		
		
		

		//RegValue structure starts with: "{n} means number n token of SortColumnIndex:{0}:SortOrder:{1}:ColumnsOrder:{2}:<folderPath>:"
		//Column is formatted as "SChemaID:PropID:Width".
		private string ReadFromReg(int folderFlag, string name)
		{
			string val = "";
			
			// Reads the value named by name under the DetailView key; a missing key or value or an
			// empty string falls back to the defaults.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(this.DetailViewKeyPath);
			
			if(key != null)
			{
				val = (string)key.GetValue(name, "");
				key.Close();
			}
			if(val == "")
				val = GetDefaultColumn(folderFlag, name);
			return val;
		}


		/// <summary>
		/// Looks up the subkey whose default value equals fldrPath and reads the value named after
		/// type from it. If no subkey matches, the result is the option value prepared below, or
		/// null for Column and ViewBy, which GetFolderColumnsStr and ViewBySchemaProp treat as
		/// unset.
		/// </summary>
		private object GetPathSetting(Type type, string fldrPath)
		{
			string key = GetPathSubKey(fldrPath, false);

			RegistryKey allKey = Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\ViewSettings\" + shortFolderPath);
			object val = null;
			object defVal = null;

			// val is the fallback when no folder entry exists; defVal, as 0 or 1, is the fallback
			// when the entry exists but lacks this value.
			switch(type)
			{
				case Type.ShowFiles:
					val = Options.Get(eOption.ShowFiles);
					defVal = Options.Get(eOption.ShowFiles)?1:0;
					break;
				case Type.GhostFolder:
					val = Options.Get(eOption.ShowGhostFolders);
					defVal = Options.Get(eOption.ShowGhostFolders)?1:0;
					break;
				default: break;
			}

			if(key != null)
			{
				RegistryKey curKey = allKey.OpenSubKey(key);
				val = curKey.GetValue(type.ToString(), defVal);
				curKey.Close();
			}
			
			if(allKey != null) allKey.Close();
			return val;
		}
		

		/// <summary>
		/// Creates the folder entry when needed and stores val under the type name; all registry
		/// errors are swallowed.
		/// </summary>
		private void SetPathSetting(Type type, string fldrPath, object val)
		{
			try
			{
				string key = GetPathSubKey(fldrPath, true);

				RegistryKey allKey = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\ViewSettings\" + shortFolderPath);
		
				RegistryKey curKey = allKey.CreateSubKey(key);

				curKey.SetValue(type.ToString(), val);
				curKey.Close();
			
				allKey.Close();
			}
			catch{}
		}
		

		/// <summary>
		/// Folder entries are subkeys named P0, P1, … whose default value holds the full folder
		/// path, matched without regard to case.
		/// </summary>
		private string GetPathSubKey(string fldrPath, bool create)
		{
			RegistryKey allKey;
				
			if(create)
				allKey = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\ViewSettings\" + shortFolderPath);
			else
				allKey = Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\ViewSettings\" + shortFolderPath, true);

			string key = null;
			

		
			if(allKey != null)
			{
				foreach(string subK in allKey.GetSubKeyNames())
				{
					RegistryKey r = allKey.OpenSubKey(subK);
					if(string.Compare((string)r.GetValue(""), fldrPath, true) == 0)
					{
						key = subK;
						break;
					}
					if(r != null) 
						r.Close();
				}

				// Takes the first free name: if P0 and P1 exist, P2 is created and given fldrPath
				// as its default value. Without create, an unknown path returns null.
				if(key == null && create)
				{
					int i = 0;
					RegistryKey r;
					while((r = allKey.OpenSubKey(key = "P" + i)) != null)
					{
						i++;
						r.Close();
					}

					r = allKey.CreateSubKey(key);
					r.SetValue("", fldrPath);
					r.Close();
				}

				allKey.Close();
			}

			return key;
		}
		
		public void SaveColumnView()
		{
			try
			{
				//RegValue structure starts with: "{n} means number n token of SortColumnIndex:{0}:SortOrder:{1}:ColumnsOrder:{2}:<folderPath>:"
				string str = string.Format("SortColumnIndex:{0}\\SortOrder:{1}\\ColumnsOrder:{2}", SortColumnIndex, SortOrder, columnsOrderText);
				// In remember mode the whole line, header plus every column token, goes into the
				// folder's Column value.
				if(Global.ShellSetting.RememberFolderViewSetting)
				{
						foreach(Column val in Columns)
						{
							if(str != "")
								str += @"\";
							str += val.SchemaID + ":" + val.PropID + ":" + val.Width;
						}
						SetPathSetting(Type.Column, FolderPath, str);
				}
				else
				{
					RegistryKey key = Registry.CurrentUser.CreateSubKey(DetailViewKeyPath);
					
					//Select appropriate SubKey.
					string folderPath = inMainView ? Global.FolderExt[fInfo.RootFlag] : Global.FolderExt[fInfo.RootFlag] + "Sub";
					// The value name is the root folder kind, with "Sub" for sub views and the
					// peer's display name for the workspace, the same name GetFolderColumnsStr
					// reads.
					if(fInfo.RootFlag == FolderFlag.WorkSpace)
						folderPath += ePeer.DisplayName;

					//For OutBox and PrintBox
					if(FolderFlag.IsUnderWorkSpace(fInfo.Flag) || FolderFlag.IsNoSpace(fInfo.Flag))
					{
						//First, trace all column ordering.
						foreach(Column val in Columns)
						{
							// Workspace and no-space folders keep all columns in one value.
							if(str != "")
								str += @"\";
							str += val.SchemaID + ":" + val.PropID + ":" + val.Width;
						}
						key.SetValue(folderPath, str);
					}
					else
					{
						//These registry ordering values are used in FS Dialog.
						//	FSRecvr will read values as the following order.
						//	Now there are File and Folder schema, so the only {ObjectName} values are Document or Folder. 
						//	SortColumIndex:%d\SortOrder:%d\File:{FileProp1}:{Width}\File:\File:{FileProp2}:{Width}\File:\Document:{DocumentProp}:{Width}\Document:{Width}
						int endIdx = Columns.Count;
						// The leading run of File, EDMS and internal-schema columns is stored with
						// the header under the folder's value.
						int i = 0;
						Column col = (Column)Columns[i];
						while(i<endIdx && (
							col.SchemaIdx == ePeer.FILESchemaIdx || col.SchemaIdx == ePeer.EDMSSchemaIdx || ((ESchema)ePeer.Schemas[col.SchemaIdx]).Type == eSchemaType.Internal))
						{
							if(str != "")
								str += @"\";
							str += col.SchemaID + ":" + col.PropID + ":" + col.Width;
							if((++i) < endIdx)
								col = (Column)Columns[i];
						}
						key.SetValue(folderPath, str);

						//Remaining schema will be in ColumnsOrder.
						while(i < endIdx)
						{
							// Each later run of consecutive columns with the same SchemaID is
							// stored under a value named by that schema ID. GetFolderColumnsStr
							// appends the view-by schema's value when reading back.
							str = "";
							string curSchema = col.SchemaID;
							while(i<endIdx && curSchema == col.SchemaID)
							{
								if(str != "")
									str += @"\";
								str += col.SchemaID + ":" + col.PropID + ":" + col.Width;
								if((++i) < endIdx)
									col = (Column)Columns[i];
							}
							if(str != "")
								key.SetValue(curSchema, str);
						}
					}
					
					key.Close();
				}
			}
			catch{}
		}

		/// <summary>
		/// The dirty flag is cleared even when nothing was written, so a later toggle of
		/// RememberFolderViewSetting does not flush older changes.
		/// </summary>
		public void SaveShowFiles()
		{
			if(showFilesChanged && Global.ShellSetting.RememberFolderViewSetting)
				SetPathSetting(Type.ShowFiles, FolderPath, showFiles);
			showFilesChanged = false;
		}

		public void SaveShowGhostFolders()
		{
			if(ghostFoldersChanged && Global.ShellSetting.RememberFolderViewSetting)
				SetPathSetting(Type.GhostFolder, FolderPath, showGhostFolders);
			ghostFoldersChanged = false;
		}

		/// <summary>
		/// Writes whenever remembering is on, with no dirty check.
		/// </summary>
		public void SaveViewBySchemaProp()
		{
			if(Global.ShellSetting.RememberFolderViewSetting)
				SetPathSetting(Type.ViewBy, FolderPath, viewBySchemaProp); 
		}


		private string GetFolderColumnsStr()
		{
			string str = "";
			try
			{
				//RegValue structure starts with: "{n} means number n token of SortColumnIndex:{0}:SortOrder:{1}:ColumnsOrder:{2}:<folderPath>:"
				object regVal = null;

				// Remember mode: use the folder's stored line, or the root kind's defaults when
				// the folder has none.
				if(Global.ShellSetting.RememberFolderViewSetting)
				{
					regVal = (string)GetPathSetting(Type.Column, FolderPath);
					if(regVal == null)
						str = GetDefaultColumn(fInfo.RootFlag, Global.FolderExt[fInfo.RootFlag]);
					else
						str = regVal.ToString();
				}
				else
				{
					//Select appropriate SubKey.
					string folderPath = inMainView ? Global.FolderExt[fInfo.RootFlag] : Global.FolderExt[fInfo.RootFlag] + "Sub";
					if(fInfo.RootFlag == FolderFlag.WorkSpace)
						folderPath += ePeer.DisplayName;
					
					// Without remembering, the root kind's line is read first and the view-by
					// schema's stored columns are appended as further tokens.
					str = ReadFromReg(fInfo.RootFlag, folderPath);

					string viewBySchema = "";
					if(fInfo.RootFlag != FolderFlag.DataBase)
					{
						FoldersInfo.GetViewByAndAppSchema(fInfo, ref viewBySchema);
					}
					if(viewBySchema != "")
						str += "\\" + ReadFromReg(FolderFlag.Desktop, viewBySchema);
				}
			}
			catch{}
			return str;
		}

		/// <summary>
		/// Only DateTime and Number map to their own types; every other property type is shown as
		/// text.
		/// </summary>
		private ColumnType GetColumnTypeFromPropSpec(Schema.PropSpec pSpec)
		{
			ColumnType colType = ColumnType.Text;
			
			switch(pSpec.Type)
			{
				case(eSchemaPropSpecType.DateTime):
					colType = ColumnType.Date;
					break;
				case(eSchemaPropSpecType.Number):
					colType = ColumnType.Number;
					break;
			}

			return colType;
		}

		/// <summary>
		/// Inserts a column at index and shifts every order value at or above index up by one. For
		/// example [0,2,1] with index 1 becomes [0,3,2], then [0,1,3,2]. Uses the columns field, so
		/// Columns must be loaded first.
		/// </summary>
		public void AddColumn(int index, Column col)
		{
			//Add column infomation.
			this.columns.Insert(index, col);

			//Add new column index.
			for(int i=0; i<ColumnsOrder.Count; i++)
			{
				if((int)ColumnsOrder[i] >= index)
					ColumnsOrder.SetRange(i, new int[]{(int)ColumnsOrder[i]+1});
			}
			ColumnsOrder.Insert(index, index);
			
			SaveColumnView();
		}

		/// <summary>
		/// Clears the removed column's per-schema value under the DetailView key, drops the
		/// column's index from ColumnsOrder, renumbers the rest and saves.
		/// </summary>
		public void RemoveColumn(int index)
		{
			try
			{
				RegistryKey key = Registry.CurrentUser.CreateSubKey(DetailViewKeyPath);
				key.SetValue(((Column)columns[index]).SchemaID, "");
				key.Close();

				//Remove column index
				ColumnsOrder.Remove(index);
				// ArrayList.Remove removed the value equal to index, not the entry at that
				// position, so [0,3,2,1] minus 2 is [0,3,1], and the shift makes it [0,2,1].
				for(int i=0; i<ColumnsOrder.Count; i++)
				{
					if((int)ColumnsOrder[i] >= index)
						ColumnsOrder.SetRange(i, new int[]{(int)ColumnsOrder[i]-1});
				}

				//Remove column information.
				columns.RemoveAt(index);
				SaveColumnView();
			}
			catch{}
		}
		
		/// <summary>
		/// Dates get 130 and other types 80; name, extension and size columns of the file and
		/// activity schemas get 200, 140 and 60, the same widths as the default lines.
		/// </summary>
		private int GetDefaultColumnWidth(int schemaIdx, int propIdx, ColumnType colType)
		{
			int width = colType == ColumnType.Date ? 130 : 80;

			if(schemaIdx == ePeer.FILESchemaIdx && propIdx == ePeer.FILENamePropIdx || 
				schemaIdx == ePeer.ActSchemaIdx && propIdx == ePeer.ActNamePropIdx)
				width = 200;
			else if(schemaIdx == ePeer.FILESchemaIdx && propIdx == ePeer.FILEExtensionIdx || 
				schemaIdx == ePeer.ActSchemaIdx && propIdx == ePeer.ActExtensionPropIdx)
				width = 140;
			else if(schemaIdx == ePeer.FILESchemaIdx && propIdx == ePeer.FILESizePropIdx || 
				schemaIdx == ePeer.ActSchemaIdx && propIdx == ePeer.ActSizePropIdx)
				width = 60;

			return width;
		}

		public void InitializeColumns()
		{
			// A stored line that fails to parse, or has no name column, is replaced by the
			// defaults; rejected tokens then cause a rewrite.
			if(!InitializeColumns(false)) 
				InitializeColumns(true);
			
			if(invalidRegData)
				SaveColumnView();
		}

		/// <summary>
		/// Rebuilds Columns and ColumnsOrder from a column line. Returns false when a header token
		/// is malformed or no name column was loaded. An empty line fails at once, since its first
		/// token has no element 1.
		/// </summary>
		private bool InitializeColumns(bool useDefaultValue)
		{
			ColumnsOrder = new ArrayList();
			columns = new ArrayList();
			invalidRegData = false;

			//true means it was read successfully. false means there is error in registry value.
			bool success = true;
			string columnOrderStr = "";
	
			//RegValue structure starts with: "{n} means number n token of SortColumnIndex:{0}:SortOrder:{1}:ColumnsOrder:{2}:<folderPath>:"
			string tmpStr = "";
			tmpStr = useDefaultValue ? GetDefaultColumn(fInfo.RootFlag, Global.FolderExt[fInfo.RootFlag]) : GetFolderColumnsStr();
			

			//First, tokenize to elements. Token is SchemaID and PropID.
			int iSchemaIdx, iPropIdx, idx=0;
			bool containPropName = false;

			foreach(string val in tmpStr.Split(new char[]{'\\'}))
			{
				string[] elements = val.Split(new char[]{':'});
				// The first three tokens are the header; the value after the colon is taken, so
				// "SortOrder:2" gives 2.
				if(idx++ < 3)
				{
					try
					{
						if(idx == 1)
							SortColumnIndex = Convert.ToInt32(elements[1]);	//{0}
						else if(idx == 2)
							SortOrder = Convert.ToInt32(elements[1]);	//{1}
						else
							columnOrderStr = elements[1];	//{2}
					}
					catch { return false; }
					continue;
				}

				try
				{
					Column col = new Column();
					col.SchemaID = elements[0];
					// Tokens whose schema ID the peer does not know are skipped without marking
					// the data invalid.
					iSchemaIdx = ePeer.GetESchemaIdx(col.SchemaID);
					string schemaTitle="";
					if(iSchemaIdx != -1)
					{
						ESchema eSchema = (ESchema)ePeer.Schemas[iSchemaIdx];
						schemaTitle = eSchema.FullDisplayName ? eSchema.Label + ":" : "";
						col.SchemaIdx = eSchema.Index;
						col.PropIdx = iPropIdx = eSchema.GetPropIdx(col.PropID = elements[1]);
						col.Predicate = eSchema.Urn + col.PropID;
						Schema.PropSpec propSpec = iPropIdx == -1 ? null : (Schema.PropSpec)eSchema.Properties[iPropIdx];
						// A property is kept only if it exists, is allowed as a column and, when
						// common properties are enabled, is not assigned to a common one;
						// otherwise the stored data is marked for rewrite.
						if(iPropIdx != -1 && propSpec.AsColumnInView &&
							(!ePeer.Peer.Schemas.Common.Enable || 
							ePeer.Peer.Schemas.Common.FindAssignedCommon(eSchema.ID, propSpec.ID) == null))
						{
							col.Name = schemaTitle + propSpec.Label;
							if(iSchemaIdx == ePeer.FILESchemaIdx && iPropIdx == ePeer.FILEExtensionIdx)
								col.Name = schemaTitle + RC.ContextMenu.Type;
							if(iSchemaIdx == ePeer.FILESchemaIdx && iPropIdx == ePeer.FILENamePropIdx ||
								iSchemaIdx == ePeer.ActSchemaIdx && iPropIdx == ePeer.ActNamePropIdx)
								containPropName = true;

							col.Type = GetColumnTypeFromPropSpec(propSpec);
							int w = Convert.ToInt32(elements[2]);
							//If label is NULL in registry, this means 'eraser' which is negative value.  
							//When it's negative value, set width to default value.
							if(w <= 0)
								w = GetDefaultColumnWidth(iSchemaIdx, iPropIdx, col.Type); 
							col.Width = w;
							col.Visible = true;
							columns.Add(col);
						}
						else
							invalidRegData = true;	//It needs to write value when folder is closed.
					}
				}
				catch { invalidRegData = true; }
			}
			
			//{2}
			this.columnsOrderText = columnOrderStr;
			// Keeps the sort index within range; with no columns it becomes -1.
			if(SortColumnIndex >= Columns.Count)
				SortColumnIndex = Columns.Count - 1;

			//To avoid infinate recursive call in FolderView.InitializeColumns, this must be checked at last.
			success &= containPropName;
			


			return success;
		}

 
		/// <summary>
		/// Builds the column-chooser list from the schemas that apply to this folder: activity for
		/// workspace folders, nothing for no-space folders, and otherwise File, EDMS, internal
		/// schemas and the folder's application schema.
		/// </summary>
		public ArrayList GetHeaderMenuItems()
		{
			ArrayList retSources = new ArrayList();
			ArrayList allSources = new ArrayList();

			//Not to expose items already added.
			if(FolderFlag.IsUnderWorkSpace(fInfo.Flag))
			{
				allSources.Add(ePeer.Schemas[ePeer.ActSchemaIdx]);
			}
			else if(!FolderFlag.IsNoSpace(fInfo.Flag))
			{
				allSources.Add(ePeer.Schemas[ePeer.FILESchemaIdx]);
				allSources.Add(ePeer.Schemas[ePeer.EDMSSchemaIdx]);

				//Resource schema
				foreach(ESchema schema in ePeer.Schemas)
					if(schema.Type == eSchemaType.Internal)
						allSources.Add(ePeer.GetESchema(schema.ID));

				string appSchema = FoldersInfo.GetAppSchema(fInfo);
				if(appSchema != "")
					allSources.Add(ePeer.GetESchema(appSchema));
			}
		
			// Column is a struct, so each Add stores a copy; SchemaIdx is reset to -1 for every
			// property as the not-found marker.
			Column col = new Column();
			foreach(ESchema eSchema in allSources)
			{
				string schemaTitle = eSchema.FullDisplayName ? eSchema.Label + ":" : "";
				int idx = 0;
				foreach(Schema.PropSpec pSpec in eSchema.Properties)
				{
					//All props that can be displayed as detail should be filtered out at first.
					//Special case
					col.SchemaIdx = -1;
					if(pSpec.AsColumnInView && IsValidColumnInView(pSpec) &&
						!(ePeer.Peer.Schemas.Common.Enable && ePeer.Peer.Schemas.Common.FindAssignedCommon(eSchema.ID, pSpec.ID) != null))
					{
						// A property already shown is returned as its current column, visible and
						// with its own width; otherwise a hidden column with default width is
						// made.
						foreach(Column col2 in Columns)
						{
							if(col2.SchemaIdx == eSchema.Index && col2.PropIdx == idx)
							{
								col = col2;
								break;
							}
						}
						if(col.SchemaIdx == -1)
						{
							col.Name = schemaTitle + pSpec.Label;
							col.SchemaIdx = eSchema.Index;
							col.PropIdx = idx;
							col.SchemaID = eSchema.ID;
							col.PropID = pSpec.ID;
							col.Predicate = eSchema.Urn + pSpec.ID;
							col.Visible = false;
							col.Type = GetColumnTypeFromPropSpec(pSpec);
							col.Width = GetDefaultColumnWidth(eSchema.Index, idx, col.Type);
						}

						// Renaming the copy leaves the stored column's Name unchanged.
						if(col.SchemaIdx == ePeer.FILESchemaIdx && col.PropIdx == ePeer.FILEExtensionIdx)
							col.Name = schemaTitle + RC.ContextMenu.Type;

						retSources.Add(col);
					}
					// Counted for every property, including filtered ones, so PropIdx stays
					// aligned with eSchema.Properties.
					idx++;
				}
			}

			return retSources;
		}

		private bool IsValidColumnInView(Schema.PropSpec pSpec)
		{
			// Per-box filter: RecycleBox allows only its four activity properties, InBox, OutBox
			// and PrintBox hide the actor fields they do not use, and other folders allow
			// everything.
			switch(fInfo.Flag)
			{
				case FolderFlag.InBox:
					return pSpec.ID != "ActorName" && 
						pSpec.ID != "ReciverActorName";
				case FolderFlag.RecycleBox:
					return pSpec.ID == "DocName" || 
						pSpec.ID == "DocExtension" ||
						pSpec.ID == "SourcePeerName" ||
						pSpec.ID == "ActTime"; 
				case FolderFlag.OutBox:
					return pSpec.ID != "ReciverActorName";
				case FolderFlag.PrintBox:
					return pSpec.ID != "ActorName";
				default:
					return true;
			}
		
		}

        #endregion
	}
}
