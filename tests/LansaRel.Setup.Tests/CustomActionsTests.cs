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

		// The install package's part: lays out the install tree (bin and Config as built), writes
		// InstallRoot, and runs the custom actions with the properties that the setup passes.
		[Fact]
		public void InstallCommitUninstallOnAMadeInstallTree()
		{
			string tree = Harness.Dir("Installed") + "/", storage = Harness.Dir("Installed/Storage"), catalog = Harness.Dir("Installed/Catalog");
			// The product's libraries and settings as built (the programs are not laid out).
			Directory.CreateDirectory(tree + "bin");
			foreach (string file in Directory.GetFiles(Harness.Repo + "/build/Bin").Where(f => !f.EndsWith(".exe")))
				File.Copy(file, tree + "bin/" + Path.GetFileName(file), true);
			Directory.CreateDirectory(tree + "Config");
			foreach (string file in Directory.GetFiles(Harness.Repo + "/build/Config"))
				File.Copy(file, tree + "Config/" + Path.GetFileName(file), true);
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot"))
				key.SetValue("Path", tree);
			string server = "127.0.0.1," + (Environment.GetEnvironmentVariable("LANSAREL_SQL_PORT") ?? "1433");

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
			Hashtable state = new Hashtable();
			installer.Install(state);

			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\TORTEZA\LansaRel\1.0\Registration"))
				Assert.Equal("Tester", key.GetValue("User"));
			XmlDocument instance = new XmlDocument();
			instance.Load(tree + "Config/Instance.config");
			Assert.Equal(storage + "\\", instance.DocumentElement["FileStoragePath"].InnerText);
			Assert.NotEqual("", instance.DocumentElement["ConnectionString"].InnerText);

			installer.Commit(state);

			// Uninstall asks whether to keep the documents: No removes the instance and its data.
			Timer boxes = Harness.AnswerBoxes(DialogResult.No);
			Harness.Boxes.Clear();
			installer.Uninstall(state);
			boxes.Stop();
			Assert.False(Directory.Exists(tree + "Config"));
			Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot"));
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
