using LansaRel.FileStorage.Setting;

namespace LansaRel.BackupRestore
{
	/// <summary>
	/// The catalog calls: the Indexing Service holds the catalog files open, so it is stopped
	/// while the instance's catalog is copied and started again afterwards.
	/// </summary>
	public partial class Folder
	{
		private IndexingService indexingService = new IndexingService();
		private bool bCatalogStopped;

		private void StopCatalog(string vsCatalogName)
		{
			if(indexingService.IsCatalogExist(vsCatalogName) && indexingService.IsRunning())
			{
				indexingService.Stop();
				bCatalogStopped = true;
			}
		}

		private void StartCatalog(string vsCatalogName)
		{
			if(bCatalogStopped)
			{
				indexingService.Start();
				bCatalogStopped = false;
			}
		}
	}
}
