using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using LansaRel.Core;
using Xunit;

namespace LansaRel.Core.Tests
{
	// The default instance of the install tree around the test output (bin/): its database is
	// created on the SQL Server stand-in from 028's scripts, its settings are written to Config\,
	// its file storage (020's FileStorage, as fshost hosts it) is served from this
	// process, and the build's drivers are copied to Drivers\. The peer is opened through Peers.Get.
	public class CoreFixture : IDisposable
	{
		public static readonly string Database = System.Environment.GetEnvironmentVariable("LANSAREL_TEST_DB") ?? "LansaRelCoreTest";
		public static readonly string Server = "127.0.0.1," + (System.Environment.GetEnvironmentVariable("LANSAREL_SQL_PORT") ?? "1433");
		public static readonly string InstanceName = System.Environment.MachineName;
		public static readonly int StoragePort = FreePort();
		public static readonly int EventPort = FreePort();

		public readonly string Root;
		public readonly string Storage;
		public readonly Peer Peer;

		public CoreFixture()
		{
			Root = LansaRel.Core.Environment.Path.Root.Replace('\\', '/');
			// The install root must be the one around the test output (Core's fallback when the
			// registry names none), never a shared install tree.
			if (!Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).StartsWith(Path.GetFullPath(Root)))
				throw new InvalidOperationException("The install root is " + Root + ": MONO_REGISTRY_PATH (test.runsettings) must name the tests' own registry folder.");
			Storage = Root + "Storage/";
			CreateDatabase(Database);

			string config = Root + "Config/";
			Directory.CreateDirectory(config);
			// The shipped settings: peer discovery (MulticastIP) on this machine.
			System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../build/Config/LansaRel.config"), config + "LansaRel.config", true);
			if (Directory.Exists(Storage))
				Directory.Delete(Storage, true);
			Directory.CreateDirectory(Storage);
			System.IO.File.WriteAllText(config + "Instance.config", "<configuration><Name></Name><ConnectionString></ConnectionString><Description>Core tests</Description>"
				+ "<FileStoragePath>" + Storage + "</FileStoragePath><FileStorageCatalogPath>" + Storage + "</FileStorageCatalogPath>"
				+ "<FileStorageAccount></FileStorageAccount><AuditEnabled>true</AuditEnabled></configuration>");
			System.IO.File.WriteAllText(config + "FileStorageServer.config", "<configuration><channel port=\"" + StoragePort + "\" /></configuration>");
			System.IO.File.WriteAllText(config + "NotificationServer.config", "<configuration><channel port=\"" + EventPort + "\" /></configuration>");

			string drivers = Root + "Drivers/";
			Directory.CreateDirectory(drivers);
			foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../build/Drivers")))
				System.IO.File.Copy(file, drivers + Path.GetFileName(file), true);

			// Bin\ of the install tree: the programs of the build output, fshost.exe among them.
			Directory.CreateDirectory(Root + "Bin");
			foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../build/Bin")))
				System.IO.File.Copy(file, Root + "Bin/" + Path.GetFileName(file), true);

			// The file storage service, as fshost type 0 hosts it.
			Hashtable props = new Hashtable();
			props["name"] = "FileStorage";
			props["port"] = StoragePort;
			BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
			provider.TypeFilterLevel = TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new TcpChannel(props, null, provider), false);
			RemotingServices.Marshal(new LansaRel.FileStorage.FileStorage(), "FileStorage");

			// The instance's connection, set the way the admin tools set it.
			new Configuration(InstanceName).ConnectionString = Server + ";" + Database + ";sa;LansaRel";
			Peer = Peers.Get(InstanceName, eActorType.User, null, null);
		}

		public void Dispose() { }

		/// <summary>An instance database made from 028's scripts and schemas, as setup makes it.</summary>
		public static void CreateDatabase(string database)
		{
			string master = "Data Source=" + Server + ";User ID=sa;Password=LansaRel;Initial Catalog=master;";
			string db = "Data Source=" + Server + ";User ID=sa;Password=LansaRel;Initial Catalog=" + database + ";";
			SqlConnection.ClearAllPools();
			Run(master, "If Exists (Select Name From master.dbo.sysdatabases Where Name = N'" + database + "') Drop Database [" + database + "]");
			Run(master, "Create Database [" + database + "]");
			Run(db, Script("Database.MsSql.Procedures.sql").Split(new[] { "\n/\n" }, StringSplitOptions.RemoveEmptyEntries));
			Run(db, Script("Database.MsSql.Tables.sql"));
			Run(db, Script("Database.InitialConsts.sql"));
			// Administrators: every privilege; Everyone: NormalUser.
			Run(db, string.Format(Script("Database.Initials.sql"), (int)ePrivilege.All, (int)ePrivilege.NormalUser, 127, (int)ePermission.All, 135));
			foreach (string resource in typeof(CoreFixture).Assembly.GetManifestResourceNames())
				if (resource.StartsWith("Schemas."))
					using (var cnn = new SqlConnection(db))
					{
						cnn.Open();
						var cmd = new SqlCommand("Insert_Schema", cnn) { CommandType = CommandType.StoredProcedure };
						cmd.Parameters.AddWithValue("@schemaid_", resource.Substring(8, resource.Length - 12));
						cmd.Parameters.AddWithValue("@body_", Script(resource));
						cmd.ExecuteNonQuery();
					}
		}

		public static int FreePort()
		{
			System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public static string Script(string name)
		{
			using (var s = typeof(CoreFixture).Assembly.GetManifestResourceStream(name))
				return new StreamReader(s).ReadToEnd();
		}

		public static void Run(string cnnStr, params string[] sqls)
		{
			using (var cnn = new SqlConnection(cnnStr))
			{
				cnn.Open();
				foreach (string sql in sqls)
					if (sql.Trim().Length > 0)
						new SqlCommand(sql.Trim(), cnn).ExecuteNonQuery();
			}
		}
	}

	[CollectionDefinition("Core")]
	public class CoreCollection : ICollectionFixture<CoreFixture> { }
}
