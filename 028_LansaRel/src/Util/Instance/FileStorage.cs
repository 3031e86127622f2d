#region Using Directives


using LansaRel.Core;
using LansaRel.FileStorage.Setting;

#endregion

namespace LansaRel.Util.Instance
{
	public class FileStorage
	{
		public FileStorage()
		{
		}

		#region Initial

		public static void Initial(string name, 
			string fileStoragePath, 
			string fileStorageUser, 
			string fileStoragePassword, 
			string fileStorageCatalogPath )
		{
			Configuration cfg = new Configuration(name);

			// Local File Storage
			StorageSetting setting = new StorageSetting("decafbad-baad-baad-baad-decafbaaaaad");
			setting.InitialSrorage(fileStoragePath, cfg.FileStorageCatalogName, fileStorageCatalogPath, fileStorageUser, fileStoragePassword);
		}

		public static void UnInitial(Configuration cfg, bool deleteStorageFiles )
		{
			StorageSetting setting = new StorageSetting("decafbad-baad-baad-baad-decafbaaaaad");
			setting.UninitialSrorage(cfg.FileStoragePath, cfg.FileStorageCatalogName, cfg.FileStorageCatalogPath, deleteStorageFiles );
		}

		#endregion
	}
}
