using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Diagnostics;
using LansaRel.Core;
using LansaRel.Core.Tests;
using LansaRel.Explorer;
using Microsoft.Win32;
using Xunit;

namespace LansaRel.Remote.Tests
{
	// The served space: the default instance of the install tree around the test output (database
	// on the SQL Server stand-in from 028's scripts, settings in Config\, file storage served as
	// fshost type 0 serves it), answered by the LansaRelService stand-in (its own process) on
	// 127.0.0.1. Remote is that space as the explorer opens a registered remote space (EPeers).
	public class RemoteFixture : IDisposable
	{
		public const string Database = "LansaRelRemoteTest";
		public static readonly string Server = "127.0.0.1," + (System.Environment.GetEnvironmentVariable("LANSAREL_SQL_PORT") ?? "1433");
		public readonly Peer Remote;
		public const string Space = "Remote Office";
		readonly Process service;

		public RemoteFixture()
		{
			// HOME (test.runsettings) is relative; the workspace under it is made absolute, as Mono maps
			// backslash paths only when they are.
			System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.GetFullPath(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData)));
			string root = LansaRel.Core.Environment.Path.Root.Replace('\\', '/');
			if (!Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).StartsWith(Path.GetFullPath(root)))
				throw new InvalidOperationException("The install root is " + root + ": MONO_REGISTRY_PATH (test.runsettings) must name the tests' own registry folder.");
			CoreFixture.CreateDatabase(Database);
			// One document type without a schema (Text, .txt) for the view by document type.
			CoreFixture.Run("Data Source=" + Server + ";User ID=sa;Password=LansaRel;Initial Catalog=" + Database + ";", "Delete From RDF_Schema Where ID = 'Text'");
			string storage = root + "Storage/", config = root + "Config/", drivers = root + "Drivers/";
			int storagePort = CoreFixture.FreePort();
			if (Directory.Exists(storage))
				Directory.Delete(storage, true);
			Directory.CreateDirectory(storage);
			Directory.CreateDirectory(config);
			// The shipped settings: peer discovery (MulticastIP) on this machine.
			System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../build/Config/LansaRel.config"), config + "LansaRel.config", true);
			System.IO.File.WriteAllText(config + "Instance.config", "<configuration><ConnectionString></ConnectionString><Description>Remote tests</Description>"
				+ "<FileStoragePath>" + storage + "</FileStoragePath><FileStorageCatalogPath>" + storage + "</FileStorageCatalogPath>"
				+ "<FileStorageAccount></FileStorageAccount><AuditEnabled>true</AuditEnabled></configuration>");
			System.IO.File.WriteAllText(config + "FileStorageServer.config", "<configuration><channel port=\"" + storagePort + "\" /></configuration>");
			System.IO.File.WriteAllText(config + "NotificationServer.config", "<configuration><channel port=\"" + CoreFixture.FreePort() + "\" /></configuration>");
			Directory.CreateDirectory(drivers);
			foreach (string driver in new[] { "NTFSDriver.dll", "OSDriver.dll" })
				System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, driver), drivers + driver, true);

			Hashtable props = new Hashtable();
			props["name"] = "FileStorage";
			props["port"] = storagePort;
			BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
			provider.TypeFilterLevel = TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new TcpChannel(props, null, provider), false);
			RemotingServices.Marshal(new LansaRel.FileStorage.FileStorage(), "FileStorage");

			new Configuration(System.Environment.MachineName).ConnectionString = Server + ";" + Database + ";sa;LansaRel";
			// The other machine's web service, started as its README line starts it.
			int port = CoreFixture.FreePort();
			ProcessStartInfo start = new ProcessStartInfo("mono", "LansaRelService.exe " + port)
			{
				WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true
			};
			foreach (string own in new[] { "MONO_REGISTRY_PATH", "HOME" })
				start.EnvironmentVariables[own] = Path.GetFullPath(System.Environment.GetEnvironmentVariable(own));
			service = Process.Start(start);
			try
			{
				if (service.StandardOutput.ReadLine() == null && service.WaitForExit(10000))
					throw new InvalidOperationException("LansaRelService.exe exited with " + service.ExitCode);
				// The setting the explorer reads: a space registered under HKCU ...\Peers with the
				// url of the other machine's web service as its server.
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\Peers\" + Space))
					key.SetValue("PeerServer", "http://127.0.0.1:" + port + "/LansaRel");
				EPeers.InitLocalPeer();
				Remote = EPeers.GetPeer(EPeers.GetPeer(Space)).Peer;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		public void Dispose()
		{
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\TORTEZA\LansaRel\Peers\" + Space, false);
			if (!service.HasExited)
				service.Kill();
			service.WaitForExit();
		}
	}

	[CollectionDefinition("Remote")]
	public class RemoteCollection : ICollectionFixture<RemoteFixture> { }
}
