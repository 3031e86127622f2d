using System;
using System.IO;
using System.Management;


namespace LansaRel.FileStorage.Setting
{
	public class StorageSetting
	{		
		#region Def
		
		private enum DriveType : uint  
		{ 
			Unknown = 0, 
			No_Root_Directory,   //This drive doesn't have a root directory. 
			Removable_Disk,      //This drive is a removable storage device, such as a floppy disk drive or a USB flash drive. 
			Local_Disk,          //his drive is a fixed disk 
			Network_Drive,       //This drive is a remote (network) drive. 
			Compact_Disc,        //This drive is a CD-ROM drive. 
			RAM_Disk,            //This drive is a RAM disk. 
			/// <summary>
			/// Not a WMI value. It is assigned locally when a path starts with two backslashes.
			/// </summary>
			UNC_Network_Drive    //Additional info. --The path is neither a file path nor a URL -- assumed to be UNC for now
		} 

		private string _storagePath; 
		private string _catalogName;
		private string _catalogPath;
		#endregion


		#region Public
		public StorageSetting(string connectionString)
		{
			// Any other value makes construction fail.
			if(!connectionString.Equals("decafbad-baad-baad-baad-decafbaaaaad"))
				throw new System.MissingMethodException();
		}

		public void InitialSrorage(string storagePath, string catalogName, string catalogPath, string userName,string password)
		{				
			//
			//1. Create a directory 
			//

			Directory.CreateDirectory(storagePath);
			try
			{
				File.SetAttributes(storagePath,FileAttributes.Hidden);
			}
			catch
			{}

			//
			//2 create catalog

			Directory.CreateDirectory(catalogPath);

			try
			{
				File.SetAttributes(catalogPath,FileAttributes.Hidden);
			}
			catch
			{}

			// Every indexing failure is swallowed except IndexingInitialFailed, which the outer
			// catch passes on to the caller.
			try
			{
				IndexingService idxSrv = new IndexingService();

				//if Indexing Services running, stop it
				bool running=idxSrv.IsRunning();
				// The service is restarted below only if it was running beforehand.
				if(running)
				{
					idxSrv.Stop();
				}
				try
				{
				//create catalog
				if(!idxSrv.IsCatalogExist(catalogName))
				{
					try
					{					
						idxSrv.AddCatalog(catalogName,catalogPath);
					}
					catch(ArgumentException)
					{					
						// Only an ArgumentException from AddCatalog is mapped. Other failures are
						// ignored and setup continues with adding the directory.
						throw new Exception(GlobalDef.IndexingInitialFailed);
					}
					catch
					{}
				}



				//Add storage path to catalog

				if(!idxSrv.IsDirectoryExist(catalogName,storagePath))
				{
					idxSrv.AddDirectory(catalogName,catalogPath,storagePath,userName,password);				
				}

				}
				finally
				{
					if(running)
					{
						//Start up index service and works fine
						idxSrv.Start();
					}
				}
			}
			catch(Exception e)
			{
				if(e.Message == GlobalDef.IndexingInitialFailed)
					throw;
			}              
		}

		public void UninitialSrorage(string storagePath, string catalogName, string catalogPath, bool deleteStorageFiles)
		{				
			try
			{
				IndexingService idxSrv = new IndexingService();

				//if Indexing Services running, stop it
				bool running=idxSrv.IsRunning();
				if(running)
				{
					idxSrv.Stop();
				}
				try
				{

				// The directory is removed explicitly only under Windows Search, before the
				// catalog itself is dropped.
				if(idxSrv.IsWDS)
				{
					idxSrv.RemoveDirectory(catalogName,storagePath);		
				}
                            
				try
				{
					idxSrv.RemoveCatalog(catalogName);
				}
				catch
				{}

				}
				finally
				{
					if(running)
					{
						//Start up index service and works fine
						idxSrv.Start();
					}
				}              
                            
			}
			catch
			{}
			
			try
			{
				// The non-recursive delete succeeds only if the catalog folder is already empty.
				Directory.Delete(catalogPath);
			}
			catch
			{}
			
			if(deleteStorageFiles)
			{
				try
				{
					DeleteStorageFolder(storagePath);
				}
				catch
				{}
			}
		}

		public StorageSetting(string connectionString, string storagePath, string catalogPath, string catalogName) : this(connectionString)
		{
			_storagePath = storagePath;
			_catalogName = catalogName;
			_catalogPath = catalogPath;
		}

		public void InitialSrorage(string storagePath, string catalogPath, string userName, string password)
		{
			// Uses the catalog name given to the constructor. It is null if the one-argument
			// constructor was used.
			this.InitialSrorage(storagePath, _catalogName,catalogPath,userName, password);			
		}

		public void UninitialSrorage(bool deleteStorageFiles)
		{
			this.UninitialSrorage(_storagePath, _catalogName, _catalogPath,deleteStorageFiles);
		}

		#endregion

		#region Private

		private DriveType DetermineDriveType(string sPath) 
		{ 
			DriveType iDriveType = DriveType.Unknown; 
 
			if( sPath != string.Empty ) 
			{ 
				ManagementObject disk;
				// Takes the first two characters, e.g. "C:" from "C:\data". Paths shorter than two
				// characters throw here.
				string driveletter = sPath.Substring(0, 2);
				 
				if( driveletter == @"\\" ) 
				{ 
					return DriveType.UNC_Network_Drive; 
				} 
				try
				{
					disk = new ManagementObject("win32_logicaldisk.deviceid=\""+driveletter+"\"");
					disk.Get();					
					// If the WMI lookup fails, the result stays Unknown and the folder is deleted
					// as local.
					iDriveType=(DriveType)disk["DriveType"];
				}
				catch{}				
			} 
			return iDriveType;
		}

		private void DeleteStorageFolder(string storagepath)
		{
			DriveType driveType=DetermineDriveType(storagepath);
			// On network drives the root folder itself is kept and only its contents are deleted,
			// each item on its own. One failure does not stop the rest.
			if(driveType==DriveType.Network_Drive || driveType==DriveType.UNC_Network_Drive)
			{
				string[] folders=Directory.GetDirectories(storagepath);
				string[] files=Directory.GetFiles(storagepath);
				foreach(string folder in folders)
				{
					try
					{
						Directory.Delete(folder,true);
					}
					catch
					{}
				}

				foreach(string file in files)
				{
				
					try
					{
						File.Delete(file);
					}
					catch
					{}
				}

			}
			else
			{

				try
				{
					Directory.Delete(storagepath,true);
				}
				catch
				{}
			}
		}
		#endregion
	}
}
