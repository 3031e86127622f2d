/*
 * Builds a throwaway install tree under the configured root for the admin tests, points the
 * instance at a freshly created database, and serves file storage and the service controller over
 * TCP remoting from the test process itself. The constructor's steps run in order: config files,
 * drivers, Bin and Ico must exist and both channels must be registered before the Configuration
 * write and the Peer lookup at its end. Every test class in the "Admin" collection shares this one
 * instance and opens its own console on it through OpenConsole; Dispose leaves the tree, database
 * and channels as they are.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Core.Tests;
using Xunit;

namespace LansaRel.Admin.Tests
{
	// The default instance of the install tree around the test output (bin/), as Core's tests set
	// it up: its database on the SQL Server stand-in from 028's scripts, its settings in Config\,
	// its file storage served from this process, and the service controller (ApplicationInstances,
	// as the LansaRel service publishes it) on the instance's ApplicationInstancesPort. The console
	// stand-in (stubs/mmc) hosts 011's snap-in against it.
	public class AdminFixture : IDisposable
	{
		public const string Database = "LansaRelAdminTest";
		/// <summary>
		/// Written as "host,port"; LANSAREL_SQL_PORT overrides the port and 1433 is used when it is
		/// unset.
		/// </summary>
		public static readonly string Server = "127.0.0.1," + (System.Environment.GetEnvironmentVariable("LANSAREL_SQL_PORT") ?? "1433");
		public static readonly string InstanceName = System.Environment.MachineName;
		public const int StoragePort = 21990;
		public const int EventPort = 21991;
		/// <summary>
		/// Fixed ports, so a second process holding any of them makes channel registration below
		/// fail; InstancesPort is also written into the copied LansaRel.config so the console's
		/// controller calls reach the channel registered here.
		/// </summary>
		public const int InstancesPort = 21992;

		public readonly string Root;
		public readonly string Storage;
		public readonly Peer Peer;

		public AdminFixture()
		{
			Root = LansaRel.Core.Environment.Path.Root.Replace('\\', '/');
			// The tree is built and Storage deleted under Root, so this guard refuses to run
			// unless the test binaries themselves lie inside that root.
			if (!Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).StartsWith(Path.GetFullPath(Root)))
				throw new InvalidOperationException("The install root is " + Root + ": MONO_REGISTRY_PATH (test.runsettings) must name the tests' own registry folder.");
			Storage = Root + "Storage/";
			CoreFixture.CreateDatabase(Database);

			string config = Root + "Config/";
			Directory.CreateDirectory(config);
			// Storage is emptied on every run so documents from earlier runs are not found there.
			if (Directory.Exists(Storage))
				Directory.Delete(Storage, true);
			Directory.CreateDirectory(Storage);
			string build = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../build/");
			// The replacement only matches the exact text "<ApplicationInstancesPort>21000<"; any
			// other value in the build's file is copied unchanged.
			System.IO.File.WriteAllText(config + "LansaRel.config", System.IO.File.ReadAllText(build + "Config/LansaRel.config")
				.Replace("<ApplicationInstancesPort>21000<", "<ApplicationInstancesPort>" + InstancesPort + "<"));
			System.IO.File.WriteAllText(config + "Instance.config", "<configuration><ConnectionString></ConnectionString><Description>Admin tests</Description>"
				+ "<FileStoragePath>" + Storage + "</FileStoragePath><FileStorageCatalogPath>" + Storage + "</FileStorageCatalogPath>"
				+ "<FileStorageAccount></FileStorageAccount><AuditEnabled>true</AuditEnabled></configuration>");
			System.IO.File.Copy(build + "Config/WebServer.config", config + "WebServer.config", true);
			System.IO.File.WriteAllText(config + "FileStorageServer.config", "<configuration><channel port=\"" + StoragePort + "\" /></configuration>");
			System.IO.File.WriteAllText(config + "NotificationServer.config", "<configuration><channel port=\"" + EventPort + "\" /></configuration>");

			string drivers = Root + "Drivers/";
			Directory.CreateDirectory(drivers);
			foreach (string driver in new[] { "NTFSDriver.dll", "OSDriver.dll" })
				System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, driver), drivers + driver, true);

			// Bin\ (fshost.exe, fsdrwiz.exe ...) and Ico\ of the install tree, from the build.
			foreach (string folder in new[] { "Bin", "Ico" })
			{
				Directory.CreateDirectory(Root + folder);
				foreach (string file in Directory.GetFiles(build + folder))
					System.IO.File.Copy(file, Root + folder + "/" + Path.GetFileName(file), true);
			}

			Hashtable props = new Hashtable();
			props["name"] = "AdminTests";
			props["port"] = StoragePort;
			BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
			// Full lets the remoted objects receive object references and any serializable
			// argument from clients, which the default Low level rejects.
			provider.TypeFilterLevel = TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new TcpChannel(props, null, provider), false);
			// Marshal publishes this single object under the URI "FileStorage", so every client
			// call shares its state.
			RemotingServices.Marshal(new LansaRel.FileStorage.FileStorage(), "FileStorage");

			props = new Hashtable();
			props["name"] = "AdminTestsInstances";
			props["port"] = InstancesPort;
			provider = new BinaryServerFormatterSinkProvider();
			provider.TypeFilterLevel = TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new TcpChannel(props, null, provider), false);
			RemotingServices.Marshal(new ApplicationInstances(), "ApplicationInstances");

			// Setting ConnectionString through Configuration stores it for the instance; it has
			// four semicolon-separated parts built from the fields above.
			new Configuration(InstanceName).ConnectionString = Server + ";" + Database + ";sa;LansaRel";
			Peer = Peers.Get(InstanceName, eActorType.User, null, null);
		}

		public void Dispose() { }

		/// <summary>
		/// A console window hosting a new instance of the snap-in, as mmc.exe opens it.
		/// </summary>
		public Mmc.ConsoleWindow OpenConsole()
		{
			// A new ComponentData per call keeps snap-in state apart between consoles; DoEvents
			// lets the shown window handle its pending messages before a test drives it.
			Mmc.ConsoleWindow console = new Mmc.ConsoleWindow(new ComponentData(), "LansaRel Administration");
			console.Show();
			Application.DoEvents();
			return console;
		}
	}

	/// <summary>
	/// xUnit creates the fixture once for every class in this collection and runs those classes one
	/// after another.
	/// </summary>
	[CollectionDefinition("Admin")]
	public class AdminCollection : ICollectionFixture<AdminFixture> { }
}
