using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LansaRel.Core;
using LansaRel.Util;
using Microsoft.Win32;
using Xunit;
using File = System.IO.File;

namespace LansaRel.Services.Tests
{
	// The instance "<machine>\SvcTest" of the install tree build/, created through 028's InstanceManager
	// (settings in build/Config.SvcTest/, database LansaRelSvcTest on the SQL Server stand-in, storage
	// under the temp folder); fshost.exe is started for it as 016's ApplicationInstances starts it.
	public class ServicesFixture : IDisposable
	{
		public static readonly string Server = "127.0.0.1," + (System.Environment.GetEnvironmentVariable("LANSAREL_SQL_PORT") ?? "1433");
		public static readonly string Root = FindRoot();
		public static readonly string Name = System.Environment.MachineName + "\\SvcTest";
		public readonly string Temp = Path.Combine(Path.GetTempPath(), "svctest-" + Guid.NewGuid().ToString("N")) + "/";
		public readonly string UsersFile;
		readonly List<Process> hosts = new List<Process>();
		Peer peer;

		static string FindRoot()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "build", "Bin"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			string root = Path.Combine(dir, "build") + "/";
			// A private registry holding the install root, shared with the fshost processes started here.
			System.Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", AppDomain.CurrentDomain.BaseDirectory + "registry");
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"Software\TORTEZA\LansaRel\InstallRoot")) k.SetValue("Path", root);
			return root;
		}

		public static string ConnectionString(string database)
		{
			return "Provider=SQLOLEDB;Data Source=" + Server + ";User ID=sa;Password=LansaRel;Initial Catalog=" + database + ";";
		}

		public ServicesFixture()
		{
			Directory.CreateDirectory(Temp);
			UsersFile = Temp + "users";
			File.WriteAllText(UsersFile, "webuser:secret\n");
			new InstanceManager().Add(Name, "Services tests", ConnectionString("LansaRelSvcTest"), Temp + "Storage", null, null, Temp + "Catalog", (int)eWebServerType.Default);
			Start(0, new Configuration(Name).FileStoragePort);
			Start(1, new Configuration(Name).EventPort);
		}

		public Peer Peer { get { return peer ?? (peer = Peers.Get(Name, eActorType.User, null, null)); } }

		public static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static bool Listening(int port)
		{
			try { using (new TcpClient("127.0.0.1", port)) return true; }
			catch (SocketException) { return false; }
		}

		// fshost.exe <type> "<instance>", as ApplicationInstances.Start runs it; waits for its port when given.
		public Process Start(int type, int port)
		{
			ProcessStartInfo psi = new ProcessStartInfo("mono", string.Format("\"{0}Bin/fshost.exe\" {1} \"{2}\"", Root, type, Name));
			psi.UseShellExecute = false;
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			psi.EnvironmentVariables["LANSAREL_USERS"] = UsersFile;
			Process p = Process.Start(psi);
			hosts.Add(p);
			for (int i = 0; port != 0 && i < 100 && !Listening(port) && !p.HasExited; i++)
				Thread.Sleep(200);
			return p;
		}

		public static int Scalar(string database, string sql)
		{
			using (SqlConnection cnn = new SqlConnection(ConnectionString(database).Replace("Provider=SQLOLEDB;", "")))
			{
				cnn.Open();
				return Convert.ToInt32(new SqlCommand(sql, cnn).ExecuteScalar());
			}
		}

		public void Dispose()
		{
			foreach (Process p in hosts)
				if (!p.HasExited) p.Kill();
			new InstanceManager().Remove(Name, true);
			Directory.Delete(Temp, true);
		}
	}

	[CollectionDefinition("Services")]
	public class ServicesCollection : ICollectionFixture<ServicesFixture> { }
}
