using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using LansaRel.Core;
using File = System.IO.File;
using Xunit;

namespace LansaRel.Outlook.Tests
{
	// The local document space of the install tree around the test output (bin/): a database of
	// its own (named after the test assembly) on the SQL Server stand-in, created from 028's
	// scripts; settings in Config\; the file storage (020, as fshost hosts it) served from this
	// process on a free port; the drivers in Drivers\.
	public class SpaceFixture : IDisposable
	{
		public static readonly string Database = "LansaRel_" + typeof(SpaceFixture).Assembly.GetName().Name.Replace('.', '_');
		public static readonly string Server = "127.0.0.1," + (System.Environment.GetEnvironmentVariable("LANSAREL_SQL_PORT") ?? "1433");
		public static readonly string InstanceName = System.Environment.MachineName;

		public readonly string Root;
		public readonly Peer Peer;

		public SpaceFixture()
		{
			Root = LansaRel.Core.Environment.Path.Root.Replace('\\', '/');
			if (!Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).StartsWith(Path.GetFullPath(Root)))
				throw new InvalidOperationException("The install root is " + Root + ": MONO_REGISTRY_PATH (test.runsettings) must name the tests' own registry folder.");
			string storage = Root + "Storage/";
			CreateDatabase();

			int storagePort = FreePort(), eventPort = FreePort();
			string config = Root + "Config/";
			Directory.CreateDirectory(config);
			if (Directory.Exists(storage))
				Directory.Delete(storage, true);
			Directory.CreateDirectory(storage);
			File.WriteAllText(config + "Instance.config", "<configuration><ConnectionString></ConnectionString><Description>Outlook tests</Description>"
				+ "<FileStoragePath>" + storage + "</FileStoragePath><FileStorageCatalogPath>" + storage + "</FileStorageCatalogPath>"
				+ "<FileStorageAccount></FileStorageAccount><AuditEnabled>true</AuditEnabled></configuration>");
			File.WriteAllText(config + "FileStorageServer.config", "<configuration><channel port=\"" + storagePort + "\" /></configuration>");
			File.WriteAllText(config + "NotificationServer.config", "<configuration><channel port=\"" + eventPort + "\" /></configuration>");

			Directory.CreateDirectory(Root + "Drivers/");
			foreach (string driver in new[] { "NTFSDriver.dll", "OSDriver.dll", "EMailDriver.dll" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, driver), Root + "Drivers/" + driver, true);

			Hashtable props = new Hashtable();
			props["name"] = "FileStorage";
			props["port"] = storagePort;
			BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
			provider.TypeFilterLevel = TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new TcpChannel(props, null, provider), false);
			RemotingServices.Marshal(new LansaRel.FileStorage.FileStorage(), "FileStorage");

			new Configuration(InstanceName).ConnectionString = Server + ";" + Database + ";sa;LansaRel";
			Peer = Peers.Get(InstanceName, eActorType.User, null, null);
		}

		public void Dispose() { }

		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static void CreateDatabase()
		{
			string master = "Data Source=" + Server + ";User ID=sa;Password=LansaRel;Initial Catalog=master;";
			string db = "Data Source=" + Server + ";User ID=sa;Password=LansaRel;Initial Catalog=" + Database + ";";
			SqlConnection.ClearAllPools();
			Run(master, "If Exists (Select Name From master.dbo.sysdatabases Where Name = N'" + Database + "') Drop Database [" + Database + "]");
			Run(master, "Create Database [" + Database + "]");
			Run(db, Script("Database.MsSql.Procedures.sql").Split(new[] { "\n/\n" }, StringSplitOptions.RemoveEmptyEntries));
			Run(db, Script("Database.MsSql.Tables.sql"));
			Run(db, Script("Database.InitialConsts.sql"));
			// Administrators: every privilege; Everyone: NormalUser.
			Run(db, string.Format(Script("Database.Initials.sql"), (int)ePrivilege.All, (int)ePrivilege.NormalUser, 127, (int)ePermission.All, 135));
			foreach (string resource in typeof(SpaceFixture).Assembly.GetManifestResourceNames())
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

		static string Script(string name)
		{
			using (var s = typeof(SpaceFixture).Assembly.GetManifestResourceStream(name))
				return new StreamReader(s).ReadToEnd();
		}

		static void Run(string cnnStr, params string[] sqls)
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

	[CollectionDefinition("Space")]
	public class SpaceCollection : ICollectionFixture<SpaceFixture> { }
}
