using System;
using System.IO;
using System.Reflection;

using LansaRel.Core;
using File = System.IO.File;
using Version = System.Version;

namespace LansaRel.Util
{
	/// <summary>
	/// The progress of one step of an instance operation.
	/// </summary>
	public class InstanceManagingEventArgs : EventArgs
	{
		public string Section;
		public string Description;
		public InstanceManagingEventArgs(string section, string description)
		{
			Section = section;
			Description = description;
		}
	}

	/// <summary>
	/// Creates, removes and upgrades the instances of this machine: settings files (Config[.inst]\),
	/// database and file storage. Called by the setup custom actions (through reflection) and by the
	/// space wizard.
	/// </summary>
	public class InstanceManager
	{
		internal const string Key = "INSTANCE_MANAGER_KEY_PLACEHOLDER";

		public delegate bool InstanceManaging(InstanceManagingEventArgs e);
		public event InstanceManaging OnInstanceManaging;

		public static Configuration DefaultInstanceConfig
		{
			get { return new Configuration(System.Environment.MachineName); }
		}

		/// <summary>
		/// The text of the embedded resource "LansaRel.Util.Instance." + name.
		/// </summary>
		public static string GetContentString(string name)
		{
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Util.Instance." + name))
			using (StreamReader reader = new StreamReader(stream))
				return reader.ReadToEnd();
		}

		/// <summary>
		/// Settings values (connection string, storage account) are kept encrypted with the
		/// Windows product id.
		/// </summary>
		public static string Decrypt(string source)
		{
			return Cryptography.Decrypt(source, Core.Environment.WindowsProductId);
		}

		private void Managing(string section, string name)
		{
			if (OnInstanceManaging != null)
				OnInstanceManaging(new InstanceManagingEventArgs(section, name));
		}

		public void Add(string name, string description, string connectionString, string fileStorageFolder,
			string fileStorageUser, string fileStoragePassword, string catalogFolder, int webServerType)
		{
			Configuration cfg = new Configuration(name);

			// Settings: a new instance starts from the default instance's files, on ports of its own
			Managing("Creating configuration", name);
			if (String.Compare(cfg.ConfigPath, DefaultInstanceConfig.ConfigPath, true) != 0)
			{
				Directory.CreateDirectory(cfg.ConfigPath);
				foreach (string file in new string[] { "Instance.config", "FileStorageServer.config", "NotificationServer.config" })
					File.Copy(DefaultInstanceConfig.ConfigPath + file, cfg.ConfigPath + file, true);
				SetPort(cfg.FileStorageConfigFile, ApplicationInstances.NewPort(ApplicationInstances.eServiceType.Storage));
				SetPort(cfg.NotificationConfigFile, ApplicationInstances.NewPort(ApplicationInstances.eServiceType.Notification));
			}

			// Database
			Managing("Creating database", name);
			if (!Instance.Database.VerifyConnection(ref connectionString, false))
				throw new Exception("Instance error.");
			Instance.Database.Initial(ref connectionString, name);

			// File storage
			Managing("Creating file storage", name);
			Save(cfg, name, description, connectionString, fileStorageFolder, fileStorageUser, fileStoragePassword, catalogFolder, webServerType);
			Instance.FileStorage.Initial(name, fileStorageFolder, fileStorageUser, fileStoragePassword, catalogFolder);

			Managing("Instance created", name);
		}

		public void Remove(string name, bool deleteStorageFiles)
		{
			Configuration cfg = new Configuration(name);
			Managing("Removing database", name);
			Instance.Database.UnInitial(cfg);
			Managing("Removing file storage", name);
			Instance.FileStorage.UnInitial(cfg, deleteStorageFiles);
			// The default instance's Config folder belongs to the install
			if (String.Compare(cfg.ConfigPath, DefaultInstanceConfig.ConfigPath, true) != 0)
				Directory.Delete(cfg.ConfigPath, true);
		}

		public void Upgrade(string name, string oldVersion)
		{
			Instance.Database.Upgrade(new Configuration(name), new Version(oldVersion));
		}

		public void Upgrade(string name, string description, string connectionString, string fileStorageFolder,
			string fileStorageUser, string fileStoragePassword, string catalogFolder, int webServerType)
		{
			if (!Instance.Database.VerifyConnection(ref connectionString, false))
				throw new Exception("Instance error.");
			Save(new Configuration(name), name, description, connectionString, fileStorageFolder, fileStorageUser, fileStoragePassword, catalogFolder, webServerType);
		}

		private static void SetPort(string configFile, int port)
		{
			ConfigXmlFile cxf = new ConfigXmlFile(configFile);
			cxf.GetNodeAttribute("channel", "port").Value = port.ToString();
			cxf.Save();
		}

		private static void Save(Configuration cfg, string name, string description, string connectionString, string fileStorageFolder,
			string fileStorageUser, string fileStoragePassword, string catalogFolder, int webServerType)
		{
			ConfigXmlFile cxf = new ConfigXmlFile(cfg.ConfigFile);
			cxf["Name"] = name;
			cxf["Description"] = description;
			cxf["ConnectionString"] = Cryptography.Encrypt(connectionString, Core.Environment.WindowsProductId);
			// Folders end with a separator: their readers join file names straight on
			cxf["FileStoragePath"] = fileStorageFolder.TrimEnd('\\') + "\\";
			cxf["FileStorageCatalogPath"] = catalogFolder.TrimEnd('\\') + "\\";
			cxf["FileStorageAccount"] = fileStorageUser == null ? "" : Cryptography.Encrypt(fileStorageUser + "\n" + fileStoragePassword, Core.Environment.WindowsProductId);
			cxf.Save();

			if (webServerType != (int)eWebServerType.Default)
			{
				cxf = new ConfigXmlFile(cfg.WebServerConfigFile);
				cxf["Type"] = webServerType == (int)eWebServerType.IIS ? "IIS" : "LansaRel";
				cxf.Save();
			}
		}
	}
}
