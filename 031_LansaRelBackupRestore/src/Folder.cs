/*
 * Brackets a backup or restore with the catalog: BeforeBackupRestore calls StopCatalog and
 * AfterBackupRestore calls StartCatalog, each with the constructor's catalog name, logging an
 * exception's message and rethrowing it.
 */
using System;
using System.Windows.Forms;

namespace LansaRel.BackupRestore
{
	public partial class Folder
	{
		private string sPackagedPath;
		private string sUnPakagedPath;
		private string sCatalogName;
		private string sFileStorageAccount;

		public Folder(string vsPackagedPath, string vsUnPakagedPath, string vsCatalogName, string vsFileStorageAccount)
		{
			sPackagedPath = vsPackagedPath;
			sUnPakagedPath = vsUnPakagedPath;
			sCatalogName = vsCatalogName;
			sFileStorageAccount = vsFileStorageAccount;
		}
		
		public void AfterBackupRestore()
		{
			try
			{
				StartCatalog(sCatalogName);
			}
			catch (Exception e)
			{
				Log.Add(e.Message);
				throw;
			}
		}

		public void BeforeBackupRestore()
		{
			try
			{
				StopCatalog(sCatalogName);
			}
			catch (Exception e)
			{
				Log.Add(e.Message);
				throw;
			}
		}
	}
}
