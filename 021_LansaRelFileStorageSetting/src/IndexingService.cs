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
						// Set before the registry read so a failure still leaves a non-null
						// version and the lookup is not retried.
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
				// For example, a CurrentVersion of "4.0.6001.16503" has Major 4, so IsWDS is true.
				return WDSVersion.Major > 0;
			}
		}

		#endregion

		#region Helper function
		private object __adminIdxSrv;		
		
		/// <summary>
		/// The indexing admin object is created lazily and reused for the life of this instance.
		/// </summary>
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
	}
}
