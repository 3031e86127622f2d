/*
 * Manages the Indexing Service through one AdminIndexServer object, which is created on first use
 * and reused for every call. Callers can start or stop the service, add or remove catalogs, and
 * add or remove indexed directories (scopes). The existence checks turn any exception into false.
 * AddDirectory checks the credentials first, creates the catalog through AddCatalog if it is
 * missing, and then adds the scope.
 */
using System;
using CIODMLib;
using Microsoft.Win32;

namespace LansaRel.FileStorage.Setting
{
	public class IndexingService
	{
		#region WDS Version

		private Version wdsVersion;

		private Version WDSVersion
		{
			get
			{
				if(wdsVersion == null)
				{
					try
					{
						wdsVersion = new Version("0.0.0.0");
						using(RegistryKey wdskey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows Search"))
						{
							if(wdskey != null)
							{
								wdsVersion = new Version(wdskey.GetValue("CurrentVersion").ToString());
							}
						}
					}
					catch
					{
					}
				}
				return wdsVersion;
			}
		}

		internal bool IsWDS
		{
			get
			{
				return WDSVersion.Major > 0;
			}
		}

		#endregion

		#region Helper function
		private object __adminIdxSrv;		
		
		private object _adminIdxSrv
		{
			get
			{
				
				if(__adminIdxSrv == null)
				{
					__adminIdxSrv=new AdminIndexServer();
				}
				return __adminIdxSrv;
			}
		}

		#endregion

		#region Service

		private AdminIndexServer AdminIdxSrv
		{
			get { return (AdminIndexServer)_adminIdxSrv; }
		}

		public bool IsRunning()
		{
			return AdminIdxSrv.IsRunning();
		}

		public void Start()
		{
			AdminIdxSrv.Start();
		}

		public void Stop()
		{
			AdminIdxSrv.Stop();
		}

		#endregion

		#region Catalog

		/// <summary>
		/// GetCatalogByName throws for an unknown name. Any other failure also reads as false.
		/// </summary>
		public bool IsCatalogExist(string catalogName)
		{
			try
			{
				AdminIdxSrv.GetCatalogByName(catalogName);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public void AddCatalog(string catalogName, string catalogPath)
		{
			// The path must already be an existing directory. This is checked before the
			// duplicate-name check.
			if(catalogPath == null || !System.IO.Directory.Exists(catalogPath))
				throw new ArgumentException(GlobalDef.InvalidPath, "catalogPath");
			if(IsCatalogExist(catalogName))
				throw new ArgumentException(GlobalDef.CatalogExist, "catalogName");
			AdminIdxSrv.AddCatalog(catalogName, catalogPath);
		}

		public void RemoveCatalog(string catalogName)
		{
			AdminIdxSrv.RemoveCatalog(catalogName, true);
		}

		#endregion

		#region Directory

		public bool IsDirectoryExist(string catalogName, string directory)
		{
			try
			{
				return AdminIdxSrv.GetCatalogByName(catalogName).ScopeExists(directory);
			}
			catch
			{
				return false;
			}
		}

		public void AddDirectory(string catalogName, string catalogPath, string directory, string userName, string password)
		{
			// UNC paths are indexed under the given account; local paths take none.
			bool unc = directory.StartsWith(@"\\");
			// An empty password still counts as a logon; only a null password does not.
			bool logon = userName != null && userName != "" && password != null;
			// Examples: "\\srv\share" without a user throws, and "C:\data" with a user and
			// password also throws.
			if(unc != logon)
				throw new ArgumentException(GlobalDef.InvalidArg);
			if(!IsCatalogExist(catalogName))
				AddCatalog(catalogName, catalogPath);
			AdminIdxSrv.GetCatalogByName(catalogName).AddScope(directory, false, logon ? userName : null, logon ? password : null);
		}

		public void RemoveDirectory(string catalogName, string directory)
		{
			// Unlike IsDirectoryExist, an unknown catalog throws to the caller here.
			AdminIdxSrv.GetCatalogByName(catalogName).RemoveScope(directory);
		}

		#endregion
	}
}
