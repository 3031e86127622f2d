using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Windows.Forms;
using LansaRel.Core;
using Xunit;
using File = System.IO.File;

namespace LansaRel.Recovery.Tests
{
	// fsdrwiz as 011 starts it ("instance" /DocID id "source" Noraml) on a local instance made
	// through Core (database on the SQL Server stand-in, settings, file storage served here). It runs
	// in a child process of this assembly; the install root is the one Core finds for it, the folder
	// above the test output.
	public class DocumentRecoveryTests
	{
		const string Database = "LansaRelRecoveryTest";
		internal static readonly string Server = "127.0.0.1," + (System.Environment.GetEnvironmentVariable("LANSAREL_SQL_PORT") ?? "1433");

		[Fact]
		public void RecoversAChosenDocumentWithItsVersions()
		{
			string output = BackupRestoreTests.tmp + "dr-out/";
			Directory.CreateDirectory(output);
			Assert.Equal(0, BackupRestoreTests.Start(typeof(DocumentRecoveryTests).Assembly.Location, "recover", output));

			string[] files = Directory.GetFiles(output, "*", SearchOption.AllDirectories).Select(Path.GetFileName).ToArray();
			Assert.Contains("report 0.1 .txt", files);
			Assert.Contains("report 0.2 .txt", files);
			Assert.Contains("report.xml", files);
			Assert.Contains("DocumentRecovery.log", files);
		}

		// The child process: the instance, a document with two versions, then the wizard.
		internal static void Recover(string output)
		{
			string root = LansaRel.Core.Environment.Path.Root.Replace('\\', '/');
			CreateInstance(root);
			Peer peer = Peers.Get(System.Environment.MachineName, eActorType.User, null, null);
			Document doc = peer.Documents.Add(NewFile("report.txt", "one"));
			doc.CheckOut();
			doc.CheckIn(NewFile("report.txt", "two two"), true);

			var driver = new Timer { Interval = 200 };
			driver.Tick += (s, e) =>
			{
				// A form of another thread that comes or goes breaks the listing (that tick is skipped).
				Form wizard;
				try { wizard = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DRWizard"); }
				catch (InvalidOperationException) { return; }
				Control panel = wizard?.Controls.Find("panelStep", true)[0];
				if (panel == null || panel.Controls.Count == 0)
					return;
				Button next = (Button)wizard.Controls.Find("next", true)[0];
				switch (panel.Controls[0].Name)
				{
					case "Step3":
						panel.Controls[0].Controls.Find("txtBoxDestination", true)[0].Text = output.Replace('/', '\\');
						next.PerformClick();
						break;
					case "Step6":
						break;		// recovers, then moves on by itself
					default:
						next.PerformClick();
						break;
				}
			};
			driver.Start();
			Type.GetType("LansaRel.DocumentRecovery.Start, fsdrwiz").GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
				.Invoke(null, new object[] { new[] { System.Environment.MachineName, "/DocID", doc.ID.ToString(), "Document Space", "Noraml" } });
			driver.Stop();
		}

		static string NewFile(string name, string text)
		{
			string dir = Path.Combine(BackupRestoreTests.tmp, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, name), text);
			return Path.Combine(dir, name);
		}

		// The default instance of the tree: database from 028's scripts, settings, drivers, and the
		// file storage and notification services as fshost hosts them.
		static void CreateInstance(string root)
		{
			string master = "Data Source=" + Server + ";User ID=sa;Password=LansaRel;Initial Catalog=master;";
			string db = "Data Source=" + Server + ";User ID=sa;Password=LansaRel;Initial Catalog=" + Database + ";";
			Run(master, "If Exists (Select Name From master.dbo.sysdatabases Where Name = N'" + Database + "') Drop Database [" + Database + "]");
			Run(master, "Create Database [" + Database + "]");
			Run(db, Script("Database.MsSql.Procedures.sql").Split(new[] { "\n/\n" }, StringSplitOptions.RemoveEmptyEntries));
			Run(db, Script("Database.MsSql.Tables.sql"));
			Run(db, Script("Database.InitialConsts.sql"));
			Run(db, string.Format(Script("Database.Initials.sql"), (int)ePrivilege.All, (int)ePrivilege.NormalUser, 127, (int)ePermission.All, 135));
			foreach (string resource in typeof(DocumentRecoveryTests).Assembly.GetManifestResourceNames().Where(r => r.StartsWith("Schemas.")))
				using (var cnn = new SqlConnection(db))
				{
					cnn.Open();
					var cmd = new SqlCommand("Insert_Schema", cnn) { CommandType = CommandType.StoredProcedure };
					cmd.Parameters.AddWithValue("@schemaid_", resource.Substring(8, resource.Length - 12));
					cmd.Parameters.AddWithValue("@body_", Script(resource));
					cmd.ExecuteNonQuery();
				}

			Directory.CreateDirectory(root + "Config");
			Directory.CreateDirectory(root + "Storage");
			Directory.CreateDirectory(root + "Drivers");
			File.WriteAllText(root + "Config/Instance.config", "<configuration><ConnectionString></ConnectionString><Description>Recovery tests</Description>"
				+ "<FileStoragePath>" + root + "Storage/</FileStoragePath><FileStorageCatalogPath>" + root + "Storage/</FileStorageCatalogPath>"
				+ "<FileStorageAccount></FileStorageAccount><AuditEnabled>true</AuditEnabled></configuration>");
			File.WriteAllText(root + "Config/FileStorageServer.config", "<configuration><channel port=\"21994\" /></configuration>");
			File.WriteAllText(root + "Config/NotificationServer.config", "<configuration><channel port=\"21995\" /></configuration>");
			foreach (string driver in new[] { "NTFSDriver.dll", "OSDriver.dll" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, driver), root + "Drivers/" + driver, true);

			Hashtable props = new Hashtable { ["name"] = "FileStorage", ["port"] = 21994 };
			ChannelServices.RegisterChannel(new TcpChannel(props, null, new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full }), false);
			RemotingServices.Marshal(new LansaRel.FileStorage.FileStorage(), "FileStorage");
			props = new Hashtable { ["name"] = "Notification", ["port"] = 21995 };
			ChannelServices.RegisterChannel(new TcpChannel(props, null, new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full }), false);
			RemotingServices.Marshal(new LansaRel.Events.EventObject(), "LansaRelEvents");
			new Configuration(System.Environment.MachineName).ConnectionString = Server + ";" + Database + ";sa;LansaRel";
		}

		static string Script(string name)
		{
			using (var s = typeof(DocumentRecoveryTests).Assembly.GetManifestResourceStream(name))
				return new StreamReader(s).ReadToEnd();
		}

		static void Run(string cnnStr, params string[] sqls)
		{
			using (var cnn = new SqlConnection(cnnStr))
			{
				cnn.Open();
				foreach (string sql in sqls.Where(q => q.Trim().Length > 0))
					new SqlCommand(sql.Trim(), cnn).ExecuteNonQuery();
			}
		}
	}
}
