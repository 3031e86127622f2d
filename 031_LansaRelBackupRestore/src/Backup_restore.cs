/*
 * Backs up a LansaRel instance into one tar package and restores it from that package, and holds
 * Win32 helpers for network shares and shell calls. Backup first loads the instance settings
 * through ReadSetting and runs the Before hooks of the configuration, database and folder helpers.
 * It then writes each section as a marker entry followed by its files, adds a version entry, and
 * closes the package before the After hooks run. Restore loads the same settings, walks the
 * package entries and uses each marker to choose where the files after it go. It then passes the
 * database file name and the recorded version to the database helper and restarts LansaRel through
 * the shell.
 */
using System;
using System.IO;
using System.Data;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ComponentModel;
using System.Text;
using Microsoft.Win32;
using LansaRel.Packaging;
using LansaRel.Packaging.Tar;
using System.Diagnostics;
using System.Security.Cryptography;

namespace LansaRel.BackupRestore
{
	public class Utility
	{
		/// <summary>
		/// The key is the machine's ProductId registry value. If decrypting with it throws, the
		/// method retries once with that value's hash code as text, and a second failure
		/// propagates.
		/// </summary>
		protected string Decrypt(string source)
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion");
		
			string sKeyPWD = (string)key.GetValue("ProductId");

			try
			{
				return Cryptography.Decrypt(source, sKeyPWD.ToString());
			}
			catch
			{
				return Cryptography.Decrypt(source, sKeyPWD.GetHashCode().ToString());
			}
		} 

		/// <summary>
		/// For a UNC path this returns Path.GetPathRoot, such as \\server\share. For a drive path
		/// it trims Z:\ to Z: and asks WNetGetConnection for the mapped remote name, so a drive
		/// that is not a network mapping raises Win32Exception.
		/// </summary>
		internal static string GetPathRootName(string path) 
		{
			string rootFolderName = Path.GetPathRoot(path);
 
			if (!PathIsUNC(path)) 
			{
				int size = 260;
				StringBuilder remoteName = new StringBuilder(size);
				int result = WNetGetConnection(rootFolderName.TrimEnd(new char[]{'\\'}), remoteName, ref size);

				if (result != 0) 
				{
					throw new Win32Exception(result);
				}

				rootFolderName = remoteName.ToString();
			}

			return rootFolderName;
		}

		public static void LogonToUncPath(string path, string username, string password) 
		{
			// Dropping any existing connection to the same root first lets the new credentials
			// take effect. Its result is ignored, so a missing connection does not stop the logon.
			LogoffFromUncPath(path);

			NETRESOURCE netResource = new NETRESOURCE();
			netResource.Scope = 2;			// RESOURCE_GLOBALNET
			netResource.Type = 1;			// RESOURCETYPE_DISK
			netResource.DisplayType = 3;	// RESOURCEDISPLAYTYPE_SHARE
			netResource.Usage = 1;			// RESOURCEUSAGE_CONNECTABLE
			// The connection is made to the share root, not to the full folder path.
			netResource.RemoteName = GetPathRootName(path);
			netResource.Provider = null;
 
			// LocalName stays null, so no drive letter is mapped. Any nonzero result becomes a
			// Win32Exception.
			int result = WNetAddConnection2(netResource, password, username, 0); 

			if (result != 0) 
			{
				throw new Win32Exception(result);
			}
		}

		public static void LogoffFromUncPath(string path) 
		{
			// Flag 1 also removes the connection from the user profile. The result is not read.
			WNetCancelConnection2(GetPathRootName(path), 1, false);
		}

		/// <summary>
		/// A local path is rewritten through the longest local disk share that prefixes it. For
		/// example, with share Data on C:\Data, C:\Data\Docs becomes \\MACHINE\Data\Docs. A path
		/// already starting with \\, or lying under no share, comes back unchanged.
		/// </summary>
		public static string GetUncPath(string vsPath) 
		{
			string rootName;
			string uncPath = vsPath;

			if (!vsPath.StartsWith(@"\\")) 
			{
				rootName = "";

				Hashtable shares = new Hashtable(); 
				EnumerateSharesNT(shares);

				foreach (DictionaryEntry share in shares) 
				{
					string localPath = share.Value.ToString();

					if (vsPath.IndexOf(localPath) == 0) 
					{
						// The <= test keeps the longest matching share path, so a share on
						// C:\Data\Docs wins over one on C:\Data. When the lengths are equal, the
						// later entry wins.
						if (rootName == "" || rootName.Length <= localPath.Length) 
						{
							rootName = localPath;
							uncPath = @"\\" + Environment.MachineName + @"\" + vsPath.Replace(localPath, share.Key.ToString());
						}
					}
				}
			}

			return uncPath;
		}

		/// <summary>
		/// Fills the table with share name to local path pairs for the disk shares on this machine.
		/// </summary>
		protected static void EnumerateSharesNT(Hashtable shares) 
		{
			int level = 2;
			int entriesRead, totalEntries, res;
			int hResume = 0;
			IntPtr lpBuffer = IntPtr.Zero;

			try 
			{
				// A null server means the local machine. Level 2 returns SHARE_INFO_2 records, and
				// -1 asks for all entries in one buffer, so no second call with hResume is made.
				res = NetShareEnum(null, level, out lpBuffer, -1, out entriesRead, out totalEntries, ref hResume);

				if (res == 0 && entriesRead > 0)
				{
					Type ti = typeof(SHARE_INFO_2);
					// The records lie back to back, so record i is read at the buffer start plus i
					// times the marshalled struct size.
					int offset = Marshal.SizeOf(ti);
					long ipos = lpBuffer.ToInt64();
		
					for (int i = 0; i < entriesRead; i++, ipos += offset) 
					{
						IntPtr p = new IntPtr(ipos);
						SHARE_INFO_2 si = (SHARE_INFO_2)Marshal.PtrToStructure(p, ti);

						// The equality test against Disk (0) also drops special shares, whose type
						// carries the high Special bit.
						if (si.ShareType ==ShareType.Disk) 
						{
							// Hashtable.Add throws if a share name repeats.
							shares.Add(si.NetName, si.Path);
						}
					}
				}
			}
			finally 
			{
				// The buffer is allocated by NetShareEnum, so it is released with NetApiBufferFree
				// even when reading a record throws.
				if (IntPtr.Zero != lpBuffer)
					NetApiBufferFree(lpBuffer);
			}
		}

		/// <summary>
		/// Special is a high bit that combines with one of the base types.
		/// </summary>
		[Flags]
		public enum ShareType : int 
		{
			Disk = 0,
			Printer = 1,
			Device = 2,
			IPC = 3,
			Special = unchecked((int)0x80000000)
		}

		/// <summary>
		/// The sequential layout must match the native NETRESOURCE that WNetAddConnection2 reads.
		/// LocalName and Comment are left null.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public class NETRESOURCE
		{
			public int Scope;
			public int Type;
			public int DisplayType;
			public int Usage;
			public string LocalName;
			public string RemoteName;
			public string Comment;
			public string Provider;
		}

		/// <summary>
		/// This must match the native SHARE_INFO_2 field for field, because the records are read by
		/// pointer arithmetic using its marshalled size.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		protected struct SHARE_INFO_2
		{
			[MarshalAs(UnmanagedType.LPWStr)]
			public string NetName;

			public ShareType ShareType;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string Remark;

			public int Permissions;
			public int MaxUsers;
			public int CurrentUsers;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string Path;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string Password;
		}

		/// <summary>
		/// Passed by reference to ShellExecuteEx. cbSize must hold the marshalled size of this
		/// layout, which RestartLansaRel sets.
		/// </summary>
		public struct SHELLEXECUTEINFO
		{
			public int cbSize;
			public int fMask;
			public IntPtr hwnd;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpVerb;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpFile;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpParameters;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpDirectory;
			public int nShow;
			public int hInstApp;
			public IntPtr lpIDList;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpClass;
			public int hkeyClass;
			public int dwHotKey;
			public int hIcon;
			public int hProcess;
		}

		[DllImport("shell32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public extern static bool ShellExecuteEx(ref SHELLEXECUTEINFO ici);

		[DllImport("mpr.dll", CharSet=CharSet.Auto)]
		public static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string username, int flag);

		[DllImport("mpr.dll", CharSet=CharSet.Auto)]
		public static extern int WNetCancelConnection2(string name, int flags, bool force);

		[DllImport("mpr.dll", CharSet=CharSet.Auto)]
		public static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);

		[DllImport("shlwapi.dll", CharSet=CharSet.Auto)]
		public static extern bool PathIsUNC(string path);

		[DllImport("netapi32", CharSet=CharSet.Auto)]
		protected static extern int NetShareEnum(string lpServerName, int dwLevel, out IntPtr lpBuffer, int dwPrefMaxLen, out int entriesRead, out int totalEntries, ref int hResume);

		[DllImport("netapi32")]
		protected static extern int NetApiBufferFree(IntPtr lpBuffer); 
	}

	/// <summary>
	/// Handles the BackupRestore tasks such as copying of config and database files
	/// </summary>
	public class BackupRestore : Utility
	{
		/// <summary>
		/// A progress callback raised before each file is packaged or extracted. The bool it
		/// returns is not read by AddToPackage or ExtractAll.
		/// </summary>
		public delegate bool BackedUpObject(object sender, BackupRestoreEventArgs e);

		#region Private variables
		/// <summary>
		/// Null until AddToPackage creates it for writing or ExtractAll opens it for reading.
		/// EndOfPackage closes it.
		/// </summary>
		LansaRel.Packaging.TarPackage package = null;

		private string _sName = string.Empty;
		private string _sConnectionString = string.Empty;
		private string _sDBBackupName = string.Empty;
		/// <summary>
		/// Name of the settings file that ReadSetting loads from the instance's Config folder.
		/// </summary>
		private string _sConfigFile = ConfigInstance;
		private string _sCatalogIndexPath = string.Empty;
		private string _sFileStoragePath = string.Empty;
		private string _sCatalogName = string.Empty;
		private string _sFileStorageAccount = string.Empty;
		private string _sDatabaseFile = string.Empty;
		private IntPtr parentHandle = IntPtr.Zero;

		public string sPackagedFile;
		public string sPackagedPath;
		public string sUnPakagedPath;
		public string sInstanceName;
		public bool bConsoleMode = false;
		/// <summary>
		/// When true, Backup skips the database hooks and the database section, and Restore skips
		/// the database AfterRestore step.
		/// </summary>
		public bool ignoreDbBackupFile;

		/// <summary>
		/// These count the files added per section during backup and the entries extracted during
		/// restore. Files that fail are logged but not counted.
		/// </summary>
		public int iConfigAdded;
		public int iDatabaseAdded;
		public int iStorageAdded;
		public int iCatalogAdded;
		public int iFileExtracted;

		#endregion

		#region Event 
		public event BackedUpObject OnConfigBackup;
		public event BackedUpObject OnDatabaseBackup;
		public event BackedUpObject OnDocStorageBackup;
		public event BackedUpObject OnCatalogIndexBackup; 
		public event BackedUpObject OnRestore; 
		#endregion

		#region Entry
		/// <summary>
		/// Marker entries written ahead of each section. ExtractAll switches its destination on
		/// these names, so a real file with one of these names would be taken as a marker.
		/// </summary>
		public const string sEntryConfig = "<1>";
		public const string sEntryDatabase = "<2>";
		public const string sEntryDocumentStorage = "<3>";
		public const string sEntryCatalogIndex = "<4>";
		public const string sEntryVersion = "<5>";
		#endregion

		private const string ConfigLansaRel = "LansaRel.config";
		private const string ConfigInstance = "Instance.config";
		private const string ConfigNotification = "NotificationServer.config";
		private const string ConfigFileStorage = "FileStorageServer.config";
		/// <summary>
		/// Passed to ShellExecuteEx as the target of the restart verb.
		/// </summary>
		private const string CLSID = @"::{12345678-1A4B-43AC-92C8-571410996B40}";
		
		/// <summary>
		/// Cached version string, filled from the package by ExtractAll or from the registry by
		/// LansaRelVersion.
		/// </summary>
		private string lansaRelVersion = null;

		public BackupRestore()
		{
			// Throws unless the current Windows account is in the Administrators role. The other
			// constructor chains here, so every instance passes this check.
			WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

			if(!principal.IsInRole(WindowsBuiltInRole.Administrator))
			{
				throw new Exception("You need to be logged on as an administrator or a member of the built-in Windows' administrators group.\r\nIf you do not have administrative privileges for your computer, please contact your system administrator.");
			}
		}

		public BackupRestore(string vsPackagedFile, string vsUnPakagedPath, string vsInstanceName) : this() 
		{
			sPackagedFile = vsPackagedFile;
			sUnPakagedPath = vsUnPakagedPath;
			sInstanceName = vsInstanceName;
		}

		/// <summary>
		/// Store all of LansaRel data together with Database
		/// </summary>
		public void Backup() 
		{
			string sMessage = string.Empty;

			try
			{
				// ReadSetting must run first, because it sets the connection string, the storage
				// paths, sPackagedPath and the trailing backslash on sUnPakagedPath used by every
				// step below.
				ReadSetting();
				Log.SetLog(sUnPakagedPath + @"\Log");
				Log.Add(string.Format("\r\n----------------- Backup at {0} ----------------------", DateTime.Now.ToString()));

				Configuration  configuration = new Configuration (sPackagedPath, sUnPakagedPath, sInstanceName);
				DataBase database = new DataBase(sPackagedPath, sUnPakagedPath, _sConnectionString);
				Folder folder = new Folder(sPackagedPath, sUnPakagedPath, _sCatalogName, _sFileStorageAccount);

				configuration.BeforeBackup();

				if(!ignoreDbBackupFile)
					database.BeforeBackup();
		
				folder.BeforeBackupRestore();
				
				// The sections are written in this order, and ExtractAll meets the markers in the
				// same order. This first AddToPackage call also creates the package file, which
				// the version entry below relies on.
				iConfigAdded = AddToPackage(sPackagedPath + configuration.sConfigFile, OnConfigBackup, sEntryConfig);
				if(!ignoreDbBackupFile)
					iDatabaseAdded = AddToPackage(sPackagedPath + database.sDatabaseFile, OnDatabaseBackup, sEntryDatabase);
				iStorageAdded = AddToPackage(_sFileStoragePath, OnDocStorageBackup, sEntryDocumentStorage);
				iCatalogAdded = AddToPackage(_sCatalogIndexPath, OnCatalogIndexBackup, sEntryCatalogIndex);

				package.AddEntry(sEntryVersion, LansaRelVersion);

				// Closing here finishes the archive before the After hooks run.
				EndOfPackage();

				configuration.AfterBackup();

				if(!ignoreDbBackupFile)
					database.AfterBackup();

				folder.AfterBackupRestore();
			}
			catch(System.Exception ex)
			{
				// If any step throws, the After hooks are skipped and the exception reaches the
				// caller unchanged.
				sMessage = ex.Message;
				throw;
			}

		}

		/// <summary>
		/// Recover all of LansaRel data together with Config files
		/// </summary>
		public void Restore()
		{
			string sMessage = string.Empty;
			try
			{
				ReadSetting();
				Log.SetLog(sUnPakagedPath + @"\Log");
				Log.Add(string.Format("\r\n----------------- Restored at {0} ----------------------", DateTime.Now.ToString()));

				Configuration  configuration = new Configuration(sPackagedPath, sUnPakagedPath, sInstanceName);
				DataBase database = new DataBase(sPackagedPath, sUnPakagedPath, _sConnectionString);
				Folder folder = new Folder(sPackagedPath, sUnPakagedPath, _sCatalogName, _sFileStorageAccount);

				// The settings and helpers mirror Backup, so paths resolve the same way in both
				// directions.
				folder.BeforeBackupRestore();

				// Extraction sets _sDatabaseFile and lansaRelVersion, which the database step
				// below reads, so it must come first.
				iFileExtracted = ExtractAll(OnRestore);

				if(!ignoreDbBackupFile)
					database.AfterRestore(_sDatabaseFile, LansaRelVersion);

				configuration.AfterRestore();

				folder.AfterBackupRestore();

				// This is reached only when every step above succeeded.
				RestartLansaRel();
			}
			catch
			{
				throw;
			}

		}

		/// <summary>
		/// Lists instances by machine name. A folder named Config gives MACHINE, Config.Inst gives
		/// MACHINE\Inst, and Config.A.B gives MACHINE\A.B, because the split stops at the first
		/// dot. Folders missing any required config file are left out.
		/// </summary>
		public static ArrayList Enum(string vsSourceFolder)
		{
			ArrayList alInstances = new ArrayList();

			foreach (string dir in Directory.GetDirectories(vsSourceFolder, "Config*"))
			{
				if (!IsValidConfigPath(dir))
					continue;

				string dirName = Path.GetFileName(dir);

				alInstances.Add(Environment.MachineName + (dirName.IndexOf('.') != -1 ? @"\" + dirName.Split(new char[]{'.'}, 2)[1] : ""));
			}

			return alInstances;
		}

		private void EndOfPackage()
		{
			if(package != null)
				package.Close();
		}

		private void RestartLansaRel()
		{
			// Asks the shell to apply the restart verb to the CLSID target. The return value is
			// not read.
			SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();

			info.cbSize = Marshal.SizeOf(info);
			info.lpFile = CLSID;					
			info.lpVerb = "restart";									
				
			ShellExecuteEx(ref info);	
		}

		/// <summary>
		/// Add File/Folder to LansaRel Package file and report process
		/// </summary>
		/// <param name="vsToBePackage">File/folder to be packaged</param>
		/// <param name="OnBackedUpObject">Process/Cancel of Duplicating the file/folder</param>
		/// <param name="vsEntry">TarEntry</param>
		private int AddToPackage(string vsToBePackage, BackedUpObject OnBackedUpObject, string vsEntry)
		{
			int iAddCount = 0;
			int iFileCount;
			int i = 0;
			FileStream fs = null;

			// The first section call creates the package's directory and tar file, and later calls
			// append to it.
			if(package == null)
			{
				package = new TarPackage(sPackagedFile);					
				Directory.CreateDirectory(Path.GetDirectoryName(sPackagedFile));
				package.Create();
			}

			package.AddEntry(vsEntry, vsEntry);
										
			// A single file is stored under its bare file name with Total 1. Otherwise each
			// top-level file of the folder is added, without subfolders. A path that is neither a
			// file nor a folder makes GetFiles throw DirectoryNotFoundException.
			if(File.Exists(vsToBePackage))
			{					
				try
				{								
					iFileCount = 1;
					// Current is zero-based, so a single file reports Current 0 of Total 1.
					if(OnBackedUpObject != null) OnBackedUpObject(this, new BackupRestoreEventArgs(vsToBePackage, i ++, iFileCount));
					package.AddFile(Path.GetFileName(vsToBePackage), vsToBePackage);					
					iAddCount ++;
					Log.Add(vsToBePackage + RC.Messages.SuccessfulCopied);
				}
				catch
				{
					Log.Add(vsToBePackage + RC.Messages.FailedToCopy);
					if(fs != null) fs.Close();
				}
			}
			else 
			{			
				DirectoryInfo dirInfo = new DirectoryInfo(vsToBePackage);
				FileInfo[] fisSource = dirInfo.GetFiles();		
				iFileCount = fisSource.GetLength(0);																											

				// The document storage folder may sit on a share that needs the stored account, so
				// its parent folder is logged on before the files are read.
				if(vsEntry == BackupRestore.sEntryDocumentStorage) LogonToUncPath(Path.GetDirectoryName(vsToBePackage));

				foreach(FileInfo fiSource in dirInfo.GetFiles()) 
				{					
					if(OnBackedUpObject != null) OnBackedUpObject(this, new BackupRestoreEventArgs(fiSource.Name, i ++, iFileCount));						

					// A file that fails is logged and skipped, so the returned count can be lower
					// than the folder's file count.
					try
					{
						package.AddFile(fiSource.Name, fiSource.FullName);					
						iAddCount ++;
						Log.Add(fiSource.Name + RC.Messages.SuccessfulCopied);
					}
					catch
					{
						Log.Add(fiSource.Name + RC.Messages.FailedToCopy);
						if(fs != null) 
						{
							fs.Close();
							fs = null;
						}
					}
				}
			}							

			return iAddCount;
		}

		/// <summary>
		/// Restore File from LansaRel Package file
		/// </summary>
		/// <param name="OnBackedUpObject">Process/Cancel of Coping the file</param>
		private int ExtractAll(BackedUpObject OnBackedUpObject)
		{
			int iExtractCount = 0;
			int i = 0;
			int iFileCount = 0;
			string sEntryType  = string.Empty;									//Config / Database / DocumentStorage / CatalogIndex
			string sDestination = string.Empty;										//Destination Path of the Entry to be Extracted

			//Make sure that the package file is existed in the first place
			FileStream fsPackage = File.OpenRead(sPackagedFile);				//this will throws an exception if access denied
			// Opening and closing the file at once throws early if it is missing or unreadable,
			// before any tar work starts.
			fsPackage.Close();

			FileStream fsEntry = null;
			
			try
			{
				package = new TarPackage(sPackagedFile);
				package.Open();
				iFileCount = package.Count;

				// The progress Total takes four off the entry count when the count exceeds four.
				// For example, 14 entries report 10.
				if(iFileCount > 4) iFileCount -= 4;

				package.Open();
				
				// Entries come in archive order. Each marker changes sEntryType and sDestination
				// for the file entries that follow it.
				for(TarEntry te = package.GetNextEntry(); te != null; te = package.GetNextEntry())
				{
					switch(te.Name)
					{
						// continue on a marker skips the file handling below, so only the default
						// case lets a real file through.
						case sEntryConfig:
							sEntryType = te.Name;
							sDestination = sUnPakagedPath;
							continue;
						case sEntryDatabase:
							sEntryType = te.Name;
							sDestination = sPackagedPath;
							continue;
						case sEntryDocumentStorage:
							sEntryType = te.Name;
							sDestination = _sFileStoragePath;
							// The storage destination may be remote, so it is logged on with the
							// stored account before files are written there.
							LogonToUncPath(sDestination);
							continue;
						case sEntryCatalogIndex:
							sEntryType = te.Name;
							sDestination = _sCatalogIndexPath;
							continue;

						case sEntryVersion:
							sEntryType = te.Name;
							// The version entry's bytes are decoded as UTF-16, which must match
							// how the string was written.
							lansaRelVersion = Encoding.Unicode.GetString(package.EntryToByte(te));
							continue;						
						default:
							break;
					}

					// If the database section holds several files, the last file's name is the one
					// Restore passes on.
					if(sEntryType == sEntryDatabase)
						_sDatabaseFile = te.Name;

					if(OnBackedUpObject != null) OnBackedUpObject(this, new BackupRestoreEventArgs(te.Name, i ++, iFileCount));
					
					string sEntryName = te.Name;

					try
					{
						// When a backslash appears after the first character, the instance name is
						// inserted before it. For example, instance X turns Config\a.config into
						// ConfigX\a.config.
						int iIndexOf = sEntryName.IndexOf(@"\");
						if(iIndexOf > 0 && sInstanceName !=null)
							sEntryName = sEntryName.Insert(iIndexOf, sInstanceName);

						// Entry names that resolve outside the destination, such as ..\..\x, throw
						// into the catch below, so that entry is logged as failed and skipped.
						if(!IsInsideFolder(sDestination, sDestination + sEntryName))
							throw new IOException("Entry " + te.Name + " does not lie within the destination folder.");

						// FileMode.Create overwrites any existing file.
						fsEntry = new FileStream(sDestination + sEntryName, FileMode.Create);
						package.EntryToStream(fsEntry, te);					
						iExtractCount ++;					
						if(fsEntry != null)
						{
							fsEntry.Close();
							fsEntry = null;
						}
						Log.Add(sUnPakagedPath + sEntryName + RC.Messages.SuccessfulCopied);					
					}
					catch
					{
						Log.Add(sUnPakagedPath + sEntryName + RC.Messages.FailedToCopy);
						// The half-written stream is closed so the next entry can still be
						// processed.
						if(fsEntry != null) 
						{
							fsEntry.Close(); fsEntry = null;
						}
					}
				}

				package.Close();

				// A package with no version entry falls back to RC.Consts.VersionBefore188.
				if(lansaRelVersion == null)
					lansaRelVersion = RC.Consts.VersionBefore188;
			}
			catch
			{
				// On a failure outside the per-entry handler, the package is closed before the
				// exception is rethrown.
				if(package != null) 
					package.Close();
				throw;
			}

			return iExtractCount;
		}

		private static bool IsInsideFolder(string vsFolder, string vsPath)
		{
			// An empty folder means the current directory. A trailing separator is added so that
			// C:\Data does not match C:\Database\x.
			string sRoot = Path.GetFullPath(string.IsNullOrEmpty(vsFolder) ? "." : vsFolder);
			if(!sRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
				sRoot += Path.DirectorySeparatorChar;

			string sFull = Path.GetFullPath(vsPath);
			// The comparison ignores case, and the path must go beyond the root, so the folder
			// itself is not accepted.
			return sFull.StartsWith(sRoot, StringComparison.OrdinalIgnoreCase) && sFull.Length > sRoot.Length;
		}

		/// <summary>
		/// Retrieve necessary settings from config file
		/// </summary>
		private void ReadSetting()
		{
			DataSet ds = new DataSet();
						
			// The file is read from sUnPakagedPath plus \Config, sInstanceName and
			// \Instance.config. Only the first row of the first table is used.
			ds.ReadXml(sUnPakagedPath + @"\Config" + sInstanceName + @"\" +  _sConfigFile);

			DataView dv = new DataView(ds.Tables[0]);			
			DataTable dt = dv.Table;

			_sName = dt.Rows[0]["Name"].ToString();
			_sConnectionString = Decrypt(dt.Rows[0]["ConnectionString"].ToString());								
			_sFileStoragePath = dt.Rows[0]["FileStoragePath"].ToString();						
			// catalog.wci\ is appended to the configured value, so the configured path must end in
			// a separator.
			_sCatalogIndexPath = dt.Rows[0]["FileStorageCatalogPath"].ToString() + "catalog.wci\\";

			// The account is decrypted only when present. The one-argument LogonToUncPath uses it
			// only when it holds a user and a password separated by a newline.
			if(dt.Rows[0]["FileStorageAccount"].ToString() != "")
				_sFileStorageAccount = Decrypt(dt.Rows[0]["FileStorageAccount"].ToString());

			// For a Name such as Server\Inst this gives LansaRel.Inst; a Name without a backslash
			// gives LansaRel.
			_sCatalogName = "LansaRel" + (_sName.IndexOf('\\') != -1 ? "." + _sName.Split(new char[]{'\\'})[1] : "");
        
			// The package's folder with a trailing backslash, where the configuration and database
			// file paths for packaging are built.
			sPackagedPath = Path.GetDirectoryName(sPackagedFile) + @"\";

			// Each call appends another backslash.
			sUnPakagedPath += @"\";

			Log.bConsoleMode = bConsoleMode;
		}
			
		/// <summary>
		/// Logon to UNC path for Remote folder
		/// </summary>
		public void LogonToUncPath(string vsRemoteFolder)
		{
			//Because the Logon to UNC path involves Carriage Return, so stored in Account field at first
			if(_sFileStorageAccount != null && _sFileStorageAccount != "" && _sFileStorageAccount.IndexOf('\n') != -1) 
				LogonToUncPath(vsRemoteFolder, _sFileStorageAccount.Split('\n')[0], _sFileStorageAccount.Split('\n')[1]); 
		}

		public string LansaRelVersion
		{
			get
			{
				if(lansaRelVersion == null)
				{
					try
					{
						// The product key name is the first value name under the fixed
						// upgrade-code key, and its Version value is read as a packed integer. Any
						// missing key or bad value lands in the catch.
						long lTempVersion = Convert.ToInt64(Registry.ClassesRoot.OpenSubKey(@"Installer\Products\" + Registry.ClassesRoot.OpenSubKey(@"Installer\UpgradeCodes\0A95CE9F474AD5946B3FAA2B775776A3").GetValueNames()[0]).GetValue("Version"));

						// Build is the low 16 bits, minor is bits 16 to 23 and major is bits 24 to
						// 31. For example, 0x0105002A gives 1.5.42.
						int iBuild = (int) (lTempVersion & 0xFFFF); 
						int iMinor = (int) (lTempVersion >> 16) & 0xFF;  
						int iMajor = (int) (lTempVersion >> 16 & 0xFF00) >> 8;

						lansaRelVersion = (new Version(iMajor, iMinor, iBuild)).ToString(); 
					}
					catch
					{
						// A failure caches the undefined-version constant, so the registry is read
						// at most once per object.
						lansaRelVersion = RC.Consts.VersionUndefined;
					}
				}
				return lansaRelVersion;
			}
		}

		/// <summary>
		/// Check config path to see if it contains all config files
		/// </summary>
		/// <returns>return true if all config files are exist, return false if at lease one of the the config file is missing</returns>
		private static bool IsValidConfigPath(string configPath)
		{
			// File names are lower-cased before comparing, so case is ignored. LansaRel.config is
			// not required, and any IO error, such as access denied, makes the folder count as
			// invalid.
			try
			{
				ArrayList fileNames = new ArrayList();
				foreach (string f in Directory.GetFiles(configPath))
				{
					fileNames.Add(Path.GetFileName(f).ToLower());
				}

				return fileNames.Contains(ConfigInstance.ToLower()) 
					&& fileNames.Contains(ConfigNotification.ToLower())
					&& fileNames.Contains(ConfigFileStorage.ToLower());
			}
			catch
			{
			}

			return false;
		}
	}
}
