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
using LansaRel.Core.Tests;
using Xunit;

namespace LansaRel.Explorer.Tests
{
	// The default instance of the install tree around the test output, as Core's tests set it up
	// (database from 028's scripts on the SQL Server stand-in, Config\ files), on free ports and a
	// database of its own so that it can run beside them; the file storage and notification
	// services are hosted in this process, as fshost hosts them.
	public class ExplorerFixture
	{
		public const string Database = "LansaRelExplorerTest";
		// Free ports of the moment, so that the fixture can run beside other tests' services.
		public static readonly int StoragePort = CoreFixture.FreePort();
		public static readonly int EventPort = CoreFixture.FreePort();
		public static readonly int PublishingPort = CoreFixture.FreePort();
		public static readonly int SmtpPort = CoreFixture.FreePort();
		public readonly Peer Peer;

		public ExplorerFixture()
		{
			string root = LansaRel.Core.Environment.Path.Root.Replace('\\', '/');
			if (!Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).StartsWith(Path.GetFullPath(root)))
				throw new InvalidOperationException("The install root is " + root + ": MONO_REGISTRY_PATH (test.runsettings) must name the tests' own registry folder.");
			CoreFixture.CreateDatabase(Database);

			string storage = root + "Storage/";
			string config = root + "Config/";
			Directory.CreateDirectory(config);
			if (Directory.Exists(storage))
				Directory.Delete(storage, true);
			Directory.CreateDirectory(storage);
			System.IO.File.WriteAllText(config + "Instance.config", "<configuration><ConnectionString></ConnectionString><Description>Explorer tests</Description>"
				+ "<FileStoragePath>" + storage + "</FileStoragePath><FileStorageCatalogPath>" + storage + "</FileStorageCatalogPath>"
				+ "<FileStorageAccount></FileStorageAccount><AuditEnabled>true</AuditEnabled></configuration>");
			System.IO.File.WriteAllText(config + "FileStorageServer.config", "<configuration><channel port=\"" + StoragePort + "\" /></configuration>");
			System.IO.File.WriteAllText(config + "NotificationServer.config", "<configuration><channel port=\"" + EventPort + "\" /></configuration>");
			// The publishing service (PublishingHost, the publishing site's host) on a port of its
			// own, over this database, mailing through an SMTP server on a port of its own.
			System.IO.File.WriteAllText(config + "LansaRel.Publishing.Client.config", "<configuration><system.runtime.remoting><application><client>"
				+ "<wellknown type=\"LansaRel.Publishing.Core.PublishingService, LansaRel.Publishing.Core\" url=\"tcp://127.0.0.1:" + PublishingPort + "/PublishingService.rem\" />"
				+ "</client></application></system.runtime.remoting></configuration>");
			// The site's web.config beside PublishingHost.exe, from the stand-in's own.
			string site = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/PublishingHost/web.config");
			System.IO.File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web.config"), System.IO.File.ReadAllText(site)
				.Replace("Initial Catalog=LansaRelDefault;", "Initial Catalog=" + Database + ";").Replace("port=\"8093\"", "port=\"" + PublishingPort + "\"").Replace("port=\"8025\"", "port=\"" + SmtpPort + "\"")
				.Replace("Data Source=127.0.0.1,1433;", "Data Source=" + CoreFixture.Server + ";"));
			string drivers = root + "Drivers/";
			Directory.CreateDirectory(drivers);
			foreach (string driver in new[] { "NTFSDriver.dll", "OSDriver.dll" })
				System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, driver), drivers + driver, true);
			// The install tree's icons (Ico\): the toolbar's buttons, the wizards' pictures.
			Directory.CreateDirectory(root + "Ico/");
			foreach (string icon in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../build/Ico")))
				System.IO.File.Copy(icon, root + "Ico/" + Path.GetFileName(icon), true);

			Host(StoragePort, "FileStorage", new LansaRel.FileStorage.FileStorage());
			Host(EventPort, "LansaRelEvents", new LansaRel.Events.EventObject());

			new Configuration(CoreFixture.InstanceName).ConnectionString = CoreFixture.Server + ";" + Database + ";sa;LansaRel";
			Peer = Peers.Get(CoreFixture.InstanceName, eActorType.User, null, null);
			EPeers.InitLocalPeer();
		}

		static void Host(int port, string uri, MarshalByRefObject service)
		{
			Hashtable props = new Hashtable();
			props["name"] = uri;
			props["port"] = port;
			BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
			provider.TypeFilterLevel = TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new TcpChannel(props, new BinaryClientFormatterSinkProvider(), provider), false);
			RemotingServices.Marshal(service, uri);
		}
	}

	[CollectionDefinition("Explorer")]
	public class ExplorerCollection : ICollectionFixture<ExplorerFixture> { }
}
