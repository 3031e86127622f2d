/*
 * Keeps files as plain files in the folder FileStoragePath, each addressed by an id appended
 * straight onto that path, so the path must end with a directory separator. FileStorage is a
 * remotable object, and each public method except Contains first passes CheckAccess, so
 * ConnectionString must be set before any other call. The property methods build a FileDriver for
 * one stored file, and FileDriver late-binds every call by name onto an object created from a
 * driver assembly. ContenetSearch runs a full-text query over OLE DB against Windows Search or the
 * Indexing Service, picked from the registry, and returns the id prefixes of matching file names.
 */
using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;


namespace LansaRel.FileStorage
{
	public class FileDriver
	{
		/// <summary>
		/// Static cache of loaded driver assemblies, keyed by full driver path and shared by every
		/// FileDriver, so each driver file is loaded once per process.
		/// </summary>
		static Hashtable driversAssembly = null;

		private object driverObject;

		public FileDriver(string driver, string filePath)
		{
			// Full paths: under Mono, MONO_IOMAP maps a '\' for managed calls only, not for the runtime's
			// loader (a driver's own assemblies beside it) or a driver's native code (libgdiplus, fsxmp).
			driver = Path.GetFullPath(driver);
			filePath = Path.GetFullPath(filePath);
			if(driversAssembly == null)
			{
				driversAssembly = new Hashtable();
			}
			Assembly assembly = (Assembly)driversAssembly[driver];
			if(assembly == null)
			{
				assembly = Assembly.LoadFrom(driver);
				driversAssembly[driver] = assembly;
			}
			// The type name is the driver file name without extension plus ".Driver", matched
			// ignoring case, and it is built with the full file path. For example, driver
			// C:\drv\Pdf.dll gives type Pdf.Driver.
			driverObject = assembly.CreateInstance(Path.GetFileNameWithoutExtension(driver) + ".Driver", true, BindingFlags.CreateInstance, null, new object[] {filePath}, null, null);
		}

		public string GetProperty(string name)
		{
			object value = driverObject.GetType().InvokeMember("GetProperty", BindingFlags.InvokeMethod, null, driverObject, new object[] {name});
			// A null result becomes an empty string, so callers cannot tell an unset property from
			// an empty one.
			if(value == null) value = "";
			return value.ToString();
		}

		public bool SetProperty(string name, string value)
		{
			// The driver's method must return a bool, or the unboxing cast throws
			// InvalidCastException.
			return (bool)driverObject.GetType().InvokeMember("SetProperty", BindingFlags.InvokeMethod, null, driverObject, new object[] {name, value});
		}

		public bool Commit()
		{
			return (bool)driverObject.GetType().InvokeMember("Commit", BindingFlags.InvokeMethod, null, driverObject, null);
		}

		public bool isValid
		{
			get
			{
				// isValid is read as a property through GetProperty binding, not invoked as a
				// method.
				return (bool)driverObject.GetType().InvokeMember("isValid", BindingFlags.GetProperty, null, driverObject, null);
			}
		}

		public Stream GetPreview()
		{
			return (Stream)driverObject.GetType().InvokeMember("GetPreview", BindingFlags.InvokeMethod, null, driverObject, null);
		}

	}


	public class FileStorage : MarshalByRefObject
	{
		private string _connectionString;

		public string ConnectionString
		{
			set{_connectionString=value;}
		}

		private string _fileStoragePath;

		public string FileStoragePath
		{
			get{return _fileStoragePath;}
			set{_fileStoragePath=value;}
		}

		private string _idxSrvCatalogName;

		public string IdxSrvCatalogName
		{
			get{return _idxSrvCatalogName;}
			set{_idxSrvCatalogName=value;}
		}

		private bool _ok;

		private Version wdsVersion;

		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		static extern bool CreateHardLink(string linkPath, string filePath, IntPtr security);

		/// <summary>
		/// A null lease means the remoting lifetime never expires, so the object lives as long as
		/// its hosting domain.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// The comparison runs only until it first succeeds, after which _ok stays true for the
		/// object's lifetime. A mismatch throws MissingMethodException, and an unset connection
		/// string throws NullReferenceException.
		/// </summary>
		private void CheckAccess()
		{
			if(!_ok)
			{
				if(!_connectionString.Equals("decafbad-baad-baad-baad-decafbaaaaad"))
				{
					throw( new MissingMethodException());
				}
				_ok = true;
			}
		}

		public FileStorage()
		{
		}

		public ArrayList GetFileList()
		{
			CheckAccess();
			ArrayList arrayList = new ArrayList();
			DirectoryInfo directory = new DirectoryInfo(FileStoragePath);
			// The pattern needs an underscore, then a dot, then two more underscores. For example,
			// "12_doc.pdf_1_2" matches. Only bare names are returned.
			FileInfo[] files = directory.GetFiles("*_*.*_*_*");
			foreach(FileInfo info in files)
			{
				arrayList.Add(info.Name);
			}
			return arrayList;
		}

		private string GetID(string fileID)
		{
			try
			{
				// Takes the text before the first underscore, so "42_report.pdf_1_0" gives "42".
				// With no underscore, IndexOf gives -1, Substring throws, and the result is empty.
				return fileID.Substring(0, fileID.IndexOf('_'));
			}
			catch
			{
				return string.Empty;
			}
		}

		private Version WDSVersion
		{
			get
			{
				if(wdsVersion == null)
				{
					try
					{
						wdsVersion = new Version("0.0.0.0");
						using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows Search"))
						{
							if (key != null)
							{
								wdsVersion = new Version(key.GetValue("CurrentVersion").ToString());
							}
						}
					}
					catch{}
				}

				return wdsVersion;
			}
		}

		public bool Contains(string fileID, string contains)
		{
			// Runs a full search on each call and checks whether this file's id prefix is among
			// the hits.
			return ContenetSearch(contains).Contains(GetID(fileID));
		}


		public ArrayList ContenetSearch(string contains)
		{
			CheckAccess();
			ArrayList arrayList = new ArrayList();
			string connectionString;
			string query;
			// The term goes inside a '"*...*"' literal, so single quotes are doubled and double
			// quotes dropped. A null term becomes empty.
			string searchTerm = (contains ?? string.Empty).Replace("'", "''").Replace("\"", "");
			// Major is above zero only when the Windows Search key was found and parsed.
			if(WDSVersion.Major>0)
			{				
				// Use Desktop search 
				// WDS V3
				connectionString = @"Provider=Search.CollatorDSO;Extended Properties='Application=Windows';";
				// The scope is written as a file: URL, so backslashes become forward slashes.
				query = string.Format("SELECT System.ItemNameDisplay FROM systemindex WHERE CONTAINS('\"*{1}*\"') AND \"SCOPE\"='file:{0}'", FileStoragePath.Replace('\\', '/'), searchTerm);
			}
			else
			{
				// Use Indexing Service
				connectionString = "Provider=MSIDXS;Integrated Security .=\"\";Data Source=" + IdxSrvCatalogName;
				query =  string.Format("SELECT FILENAME FROM SCOPE('\"{0}\"') WHERE CONTAINS('\"*{1}*\"') ORDER BY RANK DESC", FileStoragePath, searchTerm);
			}
			using(OleDbConnection connection = new OleDbConnection(connectionString))
			{
				connection.Open();
				OleDbCommand command = new OleDbCommand();
				command.Connection=connection;
				command.CommandText = query;

				using(OleDbDataReader reader = command.ExecuteReader())
				{
					while(reader.Read())
					{
						// Each hit is reduced to its id prefix, and repeats are dropped. Several
						// files sharing an id appear once, in order of first hit, which is rank
						// order for the Indexing Service query.
						string id = GetID(reader.GetString(0));
						if(!arrayList.Contains(id))
						{
							arrayList.Add(id);
						}
					}
				}
			}
			return arrayList;
		}

		public void FileDelete(string id)
		{
			CheckAccess();
			File.Delete(FileStoragePath+id);
		}

		public FileStream FileOpen(string id)
		{
			CheckAccess();
			FileStream fileStream = null;
			try{
				// FileShare.Read lets other readers open the file too. The caller owns the
				// returned stream and must close it.
				fileStream=new FileStream(FileStoragePath+id,FileMode.Open,FileAccess.Read,FileShare.Read);
			}
			catch{
				if(fileStream!=null) fileStream.Close();
				throw;
			}
			return fileStream;
		}

		public bool FileCopy(string id, string destination)
		{
			CheckAccess();

			// create folder if it doesn't exist already
			FileInfo fileInfo = new FileInfo(destination);
			DirectoryInfo directory = new DirectoryInfo(fileInfo.DirectoryName);
			if(!directory.Exists) directory.Create();

			// delete the file if it is already there
			if(File.Exists(destination)) File.Delete(destination);
			// finaly copy the source file into the destination
			File.Copy(FileStoragePath+id, destination, true);

			return true;
		}

		public bool CreateHardLink(string id, string destination)
		{
			CheckAccess();

			// create folder if it doesn't exist already
			FileInfo fileInfo = new FileInfo(destination);
			DirectoryInfo directory = new DirectoryInfo(fileInfo.DirectoryName);
			if(!directory.Exists) directory.Create();
	
			// finaly create the hard link
			return CreateHardLink(destination, FileStoragePath+id, IntPtr.Zero);
		}
	

		public bool FileWrite(string id, FileStream fileStream)
		{
			CheckAccess();
			// CreateNew throws IOException if the id already exists, so this overload never
			// overwrites. The source stream is read from its current position and left open for
			// the caller.
			FileStream destinationStream = new FileStream(FileStoragePath + id ,FileMode.CreateNew);
			int read = -1;
			byte[] buffer = new byte[1024];
			// The loop ends when Read returns 0. That final Write of zero bytes changes nothing.
			while(read != 0)
			{
				read = fileStream.Read(buffer , 0 , 1024);
				destinationStream.Write(buffer , 0 , read);
			}
			destinationStream.Flush();
			destinationStream.Close();
			// Resets attributes such as read-only so later writes, renames and deletes are not
			// blocked.
			File.SetAttributes(FileStoragePath + id , FileAttributes.Normal);
			return true;
		}

		public bool FileWrite(string id, string filePath)
		{
			CheckAccess();
			// Unlike the stream overload, this one overwrites an existing stored file.
			File.Copy(filePath, FileStoragePath + id, true);
			File.SetAttributes(FileStoragePath + id , FileAttributes.Normal);
			return true;
		}

		public bool FileExist(string id)
		{
			CheckAccess();
			return File.Exists(FileStoragePath + id);
		}

		public void FileRename(string id, string newId)
		{
			CheckAccess();
			// Delete old file with the same name
			if(id.ToUpper() != newId.ToUpper())
			{
				string path = FileStoragePath + newId;
				if(File.Exists(path)) File.Delete(path);
			}
			// Rename
			File.Move(FileStoragePath + id, FileStoragePath + newId);
		}

		public FileStream GetStream(string id)
		{
			CheckAccess();
			FileStream fileStream = null;
			try
			{
				// OpenOrCreate does not truncate, so writing fewer bytes than the file holds
				// leaves its old tail in place.
				fileStream = new FileStream(FileStoragePath + id , FileMode.OpenOrCreate , FileAccess.Write , FileShare.Write);
			}
			catch
			{
				if(fileStream != null) fileStream.Close();
				throw;
			}
			return fileStream;
		}

		public string GetDigest(string id)
		{
			CheckAccess();
			//open the file
			FileStream fileStream = new FileStream(FileStoragePath + id, FileMode.Open, FileAccess.Read, FileShare.Read);

			try
			{
				//calulate sha1 HASH
				SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
				// The 20-byte SHA-1 hash becomes a 28-character Base64 string.
				return Convert.ToBase64String(sha1.ComputeHash(fileStream));
			}
			finally
			{
				fileStream.Close();
			}
		}

		public void SetPropertyValue(string id, string driver, string propName, string propValue)
		{
			CheckAccess();
			if(FileExist(id))
			{
				FileDriver fileDriver = new FileDriver(driver, FileStoragePath + id);				
				fileDriver.SetProperty(propName, propValue);
				// The bool results of SetProperty and Commit are discarded, so a refused write is
				// not reported.
				fileDriver.Commit();
			}
		}
        
		public string GetPropertyValue(string id, string driver, string propName)
		{
			CheckAccess();
			if(FileExist(id))
			{
				FileDriver fileDriver = new FileDriver(driver, FileStoragePath + id);
				return fileDriver.GetProperty(propName);
			}
			return "";
		}

		public void SetProperties(string id, string driver, Hashtable propNameValues)
		{
			CheckAccess();
			if(FileExist(id))
			{
				FileDriver fileDriver = new FileDriver(driver, FileStoragePath + id);	
				IDictionaryEnumerator enumerator = propNameValues.GetEnumerator();
				while(enumerator.MoveNext())
				{
					// Every key and value must be a string or the cast throws. All pairs are set
					// before a single Commit.
					fileDriver.SetProperty((string)enumerator.Key, (string)enumerator.Value);	
				}
				fileDriver.Commit();
			}
		}

		public ArrayList GetProperties(string id, string driver, ArrayList propNames)
		{
			CheckAccess();
			if(FileExist(id))
			{
				FileDriver fileDriver = new FileDriver(driver, FileStoragePath + id);
				ArrayList values = new ArrayList();
				for(int i=0;i<propNames.Count;i++)
				{
					// Values come back in the same order as propNames, with "" for properties the
					// driver returns as null.
					values.Add(fileDriver.GetProperty((string)propNames[i]));
				}
				return values;
			}
			// Returns null, not an empty list, when the stored file does not exist.
			return null;
		}

		public bool isValid(string id, string driver)
		{
			CheckAccess();
			if(FileExist(id))
			{
				FileDriver fileDriver = new FileDriver(driver, FileStoragePath + id);				
				return fileDriver.isValid;
			}
			return false;
		}

		public Stream GetPreview(string id, string driver)
		{
			CheckAccess();
			if(FileExist(id))
			{
				FileDriver fileDriver = new FileDriver(driver, FileStoragePath + id);				
				return fileDriver.GetPreview();
			}
			return null;			
		}
	}
}
