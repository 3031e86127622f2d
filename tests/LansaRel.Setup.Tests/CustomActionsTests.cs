using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using LansaRel.CustomActions;
using Microsoft.Win32;
using Xunit;

namespace LansaRel.Setup.Tests
{
	public class CustomActionsTests
	{
		public CustomActionsTests()
		{
			Harness.Init();
		}

		static readonly string server = "127.0.0.1," + (Environment.GetEnvironmentVariable("LANSAREL_SQL_PORT") ?? "1433");

		// The install package's part: lays out the install tree (bin and Config as built), writes
		// InstallRoot, and runs the custom actions with the properties that the setup passes.
		static CustomInstaller Install(string name, Hashtable state, out string tree, out string storage)
		{
			tree = Harness.Dir(name) + "/";
			storage = Harness.Dir(name + "/Storage");
			string catalog = Harness.Dir(name + "/Catalog");
			// The product's libraries and settings as built (the programs are not laid out).
			Directory.CreateDirectory(tree + "bin");
			foreach (string file in Directory.GetFiles(Harness.Repo + "/build/Bin").Where(f => !f.EndsWith(".exe")))
				File.Copy(file, tree + "bin/" + Path.GetFileName(file), true);
			Directory.CreateDirectory(tree + "Config");
			foreach (string file in Directory.GetFiles(Harness.Repo + "/build/Config"))
				File.Copy(file, tree + "Config/" + Path.GetFileName(file), true);
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot"))
				key.SetValue("Path", tree);

			CustomInstaller installer = new CustomInstaller();
			// CustomActionData of the package: /InstallDir=[TARGETDIR]\ /CONSTR=[CONSTR] ... (Mono's
			// InstallContext lower-cases values it parses, so the parameters are set one by one).
			installer.Context = new InstallContext();
			foreach (string parameter in new[] {
				"InstallDir=" + tree, "CONSTR=Provider=SQLOLEDB;Data Source=" + server + ";User ID=sa;Password=LansaRel;Initial Catalog=LansaRelCustomActions;",
				"Upgrade=0", "Othercheck=1", "OutCheck=0", "AdobeCheck=0", "ProductName=LansaRel", "StorageDIR=" + storage,
				"PCode={1915BE68-EA5D-44B4-A92C-DE098F87B284}", "DBCODE=", "OLDVER=", "UseIIS=0", "Recovery=0", "CatalogDIR=" + catalog,
				"StorageUser=", "StoragePswd=", "ResetRequired=0", "LicenseKey= ", "User=Tester", "Company=Example" })
				installer.Context.Parameters[parameter.Substring(0, parameter.IndexOf('='))] = parameter.Substring(parameter.IndexOf('=') + 1);
			// Processes with LansaRel.Explorer.dll loaded (this one, after an install) are listed in
			// a box, which the user closes to go on.
			Timer inUse = Harness.AnswerBoxes();
			installer.Install(state);
			inUse.Stop();
			return installer;
		}

		[Fact]
		public void InstallCommitUninstallOnAMadeInstallTree()
		{
			Hashtable state = new Hashtable();
			string tree, storage;
			CustomInstaller installer = Install("Installed", state, out tree, out storage);
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\TORTEZA\LansaRel\1.0\Registration"))
				Assert.Equal("Tester", key.GetValue("User"));
			XmlDocument instance = new XmlDocument();
			instance.Load(tree + "Config/Instance.config");
			Assert.Equal(storage + "\\", instance.DocumentElement["FileStoragePath"].InnerText);
			Assert.NotEqual("", instance.DocumentElement["ConnectionString"].InnerText);

			installer.Commit(state);

			// Uninstall asks whether to keep the documents: No removes the instance and its data.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel"))
				key.SetValue("Test", 1);
			Timer boxes = Harness.AnswerBoxes(DialogResult.No);
			Harness.Boxes.Clear();
			installer.Uninstall(state);
			boxes.Stop();
			Assert.Contains(Harness.Boxes, b => b.Contains(RC.Messages.RemoveDocuments));
			Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel"));
			// The instance's database is dropped.
			Assert.ThrowsAny<Exception>(() => new System.Data.SqlClient.SqlConnection("Data Source=" + server + ";User ID=sa;Password=LansaRel;Initial Catalog=LansaRelCustomActions;Pooling=false").Open());
			Assert.False(Directory.Exists(tree + "Config"));
			Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot"));
		}

		// A later step of the package fails after Install ran: the package rolls the install back.
		// (Same folder as above: Core, loaded once per process, keeps the install root it read.)
		[Fact]
		public void RollbackRemovesTheInstance()
		{
			Hashtable state = new Hashtable();
			string tree, storage;
			CustomInstaller installer = Install("Installed", state, out tree, out storage);
			installer.Rollback(state);
			Assert.False(Directory.Exists(tree + "Config"));
			Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot"));
			Assert.ThrowsAny<Exception>(() => new System.Data.SqlClient.SqlConnection("Data Source=" + server + ";User ID=sa;Password=LansaRel;Initial Catalog=LansaRelCustomActions;Pooling=false").Open());
		}

		// An Enterprise package (its edition in the key store) refuses a new install without a key.
		[Fact]
		public void EnterpriseInstallWithoutAKeyIsRefused()
		{
			string clsid = @"CLSID\{97F5B473-43AC-4E6C-8F53-FF6663CDE1CA}";
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(clsid))
				key.SetValue("", "CLSID_COMP10");
			try
			{
				CustomInstaller installer = new CustomInstaller();
				installer.Context = new InstallContext();
				installer.Context.Parameters["InstallDir"] = Harness.Dir("Enterprise") + "/";
				installer.Context.Parameters["CONSTR"] = "Provider=SQLOLEDB;Data Source=127.0.0.1;";
				installer.Context.Parameters["Upgrade"] = "0";
				installer.Context.Parameters["LicenseKey"] = "";
				Exception refused = Assert.ThrowsAny<Exception>(() => installer.Install(new Hashtable()));
				Assert.Equal(RC.Exceptions.CanNotContinue, refused.Message);
			}
			finally
			{
				Registry.ClassesRoot.DeleteSubKeyTree(clsid);
			}
		}
	}
}
