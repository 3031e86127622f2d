/*
 * Drives the backup and restore program end to end. Each test builds install trees under a shared
 * temporary folder, points the registry's install root at one of them, and runs the program under
 * Mono as a separate process. That process runs either the program's console switches or, through
 * this assembly's own Main, its wizard pages. The static constructor sets environment variables
 * that the child processes inherit, so they see the same folder, the same registry and the same
 * product ID. Results are judged from the files left behind, the package entries, the log and the
 * exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LansaRel.BackupRestore;
using LansaRel.Controls;
using LansaRel.Packaging;
using LansaRel.Packaging.Tar;
using LansaRel.Util;
using Microsoft.Win32;
using Xunit;

namespace LansaRel.Recovery.Tests
{
	// fsbrwiz finds the install root and the Windows product ID (the key of the encrypted
	// settings) in the registry: a registry of the test's own, shared with the fsbrwiz processes it
	// starts. Each job backs up a made install tree (A) and restores it into a fresh one (B).
	public class BackupRestoreTests
	{
		/// <summary>
		/// Because + binds tighter than ??, "/" is appended only to a newly made path. A child
		/// process finds the parent's value, already ending in "/", in RECOVERY_TESTS_TMP and so
		/// resolves to the same folder.
		/// </summary>
		internal static readonly string tmp = System.Environment.GetEnvironmentVariable("RECOVERY_TESTS_TMP") ?? Path.Combine(Path.GetTempPath(), "recovery-" + Guid.NewGuid().ToString("N")) + "/";
		const string pid = "55274-640-1234567-23456";

		static BackupRestoreTests()
		{
			// These are set before any process starts. Start uses UseShellExecute false, so each
			// child inherits this folder, the registry location and the data home.
			System.Environment.SetEnvironmentVariable("RECOVERY_TESTS_TMP", tmp);
			System.Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", tmp + "registry");
			System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", tmp);		// the Indexing Service stand-in's catalogs
			// The product ID is written under both CurrentVersion keys of the test registry.
			using (var k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion")) k.SetValue("ProductId", pid);
			using (var k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion")) k.SetValue("ProductId", pid);
		}

		/// <summary>
		/// This calls the program's Cryptography.Encrypt by reflection, with pid as the key, which
		/// is the same product ID written to the test registry.
		/// </summary>
		static string Encrypt(string s) =>
			(string)typeof(Wizard).Assembly.GetType("LansaRel.Cryptography").GetMethod("Encrypt").Invoke(null, new object[] { s, pid });

		// An install tree with the default instance: its settings, storage files and catalog.
		static string Tree(string name, bool audit, params string[] storageFiles)
		{
			// Paths use '/' and end in '/', so Tree("console-a", ...) gives tmp + "console-a/"
			// with Config/ and Storage/catalog.wci/ beneath it.
			string root = tmp + name + "/";
			Directory.CreateDirectory(root + "Config");
			Directory.CreateDirectory(root + "Storage/catalog.wci");
			// audit is written by bool.ToString as True or False. AssertRestored relies on this to
			// tell A's settings (True) from B's (False) after a restore.
			File.WriteAllText(root + "Config/Instance.config", "<configuration><Name>" + System.Environment.MachineName + "</Name>"
				+ "<ConnectionString>" + Encrypt("Provider=SQLOLEDB;Data Source=127.0.0.1,1433;Initial Catalog=LansaRel;User ID=sa;Password=LansaRel") + "</ConnectionString>"
				+ "<FileStoragePath>" + root + "Storage/</FileStoragePath><FileStorageCatalogPath>" + root + "Storage/</FileStorageCatalogPath>"
				+ "<FileStorageAccount></FileStorageAccount><AuditEnabled>" + audit + "</AuditEnabled></configuration>");
			File.WriteAllText(root + "Config/FileStorageServer.config", "<configuration><channel port=\"21990\" /></configuration>");
			File.WriteAllText(root + "Config/NotificationServer.config", "<configuration><channel port=\"21991\" /></configuration>");
			foreach (string f in storageFiles)
				File.WriteAllText(root + "Storage/" + f, "content of " + f);
			return root;
		}

		// An install tree whose instances are made as the README's line makes them (028's
		// InstanceManager): the default instance, with two stored files, and a second one, "Copy".
		static string InstanceTree()
		{
			string root = tmp + "instances/";
			// The tree is built once and shared: whichever README test runs second finds the
			// folder and returns it as it is.
			if (Directory.Exists(root))
				return root;
			// Core takes the registry's install root when it holds bin/LansaRel.Core.dll (spelled so).
			Directory.CreateDirectory(root + "bin");
			File.Copy(typeof(Core.Peer).Assembly.Location, root + "bin/LansaRel.Core.dll");
			Directory.CreateDirectory(root + "Config");
			// The config files are copied from a folder that lies four levels above the test's
			// base directory.
			foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../033_LansaRel/Config")))
				File.Copy(f, root + "Config/" + Path.GetFileName(f));
			InstallRoot(root);
			string cnn = "Provider=SQLOLEDB;Data Source=" + DocumentRecoveryTests.Server + ";User ID=sa;Password=LansaRel;Initial Catalog=";
			// Both instances use DocumentRecoveryTests.Server but have their own database, storage
			// folder and catalog folder. The second one is named MachineName\Copy, which is the
			// name the restore test passes to /space.
			new InstanceManager().Add(System.Environment.MachineName, "Default Instance", cnn + "LansaRelBackupTest;", root + "Storage", null, null, root + "Catalog", 0);
			new InstanceManager().Add(System.Environment.MachineName + "\\Copy", "Copy", cnn + "LansaRelRestoreTest;", root + "CopyStorage", null, null, root + "CopyCatalog", (int)Core.eWebServerType.Default);
			// These files are written after the instances are added, into a Storage folder that
			// must already exist, because WriteAllText does not create folders.
			File.WriteAllText(root + "Storage/1_000.001_report_.txt", "content of report");
			File.WriteAllText(root + "Storage/2_000.001_notes_.txt", "content of notes");
			return root;
		}

		internal static void InstallRoot(string root)
		{
			using (var k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot")) k.SetValue("Path", root);
		}

		// The program takes Windows paths (MONO_IOMAP): a leading '/' marks a switch.
		static string Win(string path) => path.Replace('/', '\\');

		static int Run(params string[] args) => Start(typeof(Wizard).Assembly.Location, args);

		internal static int Start(string exe, params string[] args)
		{
			// Each argument is wrapped in single quotes so that it reaches the program as one
			// argument, and the executable path is wrapped in double quotes.
			var psi = new ProcessStartInfo("/usr/bin/mono", "\"" + exe + "\" '" + string.Join("' '", args) + "'") { UseShellExecute = false };
			// MONO_IOMAP=all lets the program open the backslash paths that Win makes on the Unix
			// file system.
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process p = Process.Start(psi))
			{
				// A run that has not ended within 120 000 ms (two minutes) is killed, and -1 is
				// returned unless it has exited by then.
				if (!p.WaitForExit(120000))
					p.Kill();
				return p.HasExited ? p.ExitCode : -1;
			}
		}

		// The child process of the wizard and recovery jobs; its exit code, the message boxes shown.
		static int Main(string[] args)
		{
			// "recover" runs a document recovery, "backup" runs the wizard's backup, and any other
			// value runs its restore; args[1] is the path in every case.
			if (args[0] == "recover")
				DocumentRecoveryTests.Recover(args[1]);
			else
				RunWizard(args[0] == "backup", args[1]);
			// The exit code is the number of message boxes closed, so a clean wizard run returns
			// 0.
			return boxes;
		}

		static int boxes;

		static void AssertRestored(string a, string b)
		{
			// B was made with no storage files, so these two files can only have come from A's
			// package.
			Assert.Equal("content of 1_001.000_report_.txt", File.ReadAllText(b + "Storage/1_001.000_report_.txt"));
			Assert.Equal("content of 1_001.001_report_.txt", File.ReadAllText(b + "Storage/1_001.001_report_.txt"));
			Assert.Equal(File.ReadAllText(a + "Storage/catalog.wci/00010002.ci"), File.ReadAllText(b + "Storage/catalog.wci/00010002.ci"));
			// B's tree was written with False, so True here means A's Instance.config replaced it
			// under Config/ and not at the tree's root.
			Assert.Contains("<AuditEnabled>True</AuditEnabled>", File.ReadAllText(b + "Config/Instance.config"));
			Assert.False(File.Exists(b + "Instance.config"));
		}

		[Fact]
		public void ConsoleBacksUpAndRestoresIntoAFreshTree()
		{
			string a = Tree("console-a", true, "1_001.000_report_.txt", "1_001.001_report_.txt");
			File.WriteAllText(a + "Storage/catalog.wci/00010002.ci", "catalog");
			string b = Tree("console-b", false);
			Directory.CreateDirectory(tmp + "console-pkg");
			// A copy of a package made today, named on past its number, is passed over.
			string package = tmp + "console-pkg/backup." + DateTime.Now.ToString("yyyy-MM-dd") + ".1";
			// This is an empty file named like the package plus ".copy". The assertion below still
			// expects the package itself to be named with ".1".
			File.WriteAllText(package + ".copy", "");

			InstallRoot(a);
			// /ignoredb skips the database step, which ConsoleBackupStopsAtTheDatabaseStep shows
			// failing under Mono.
			Run("/backup", "/out", Win(tmp + "console-pkg/"), "/ignoredb");
			Assert.True(File.Exists(package));

			InstallRoot(b);
			Run("/restore", "/in", Win(package), "/ignoredb");
			AssertRestored(a, b);
		}

		[Fact]
		public void ReadmeBackupPacksTheInstancesConfigAndStorage()
		{
			InstallRoot(InstanceTree());
			Directory.CreateDirectory(tmp + "readme-pkg");
			Run("/backup", "/out", Win(tmp + "readme-pkg/"), "/ignoredb");

			TarPackage package = new TarPackage(Assert.Single(Directory.GetFiles(tmp + "readme-pkg")));
			package.Open();
			List<string> entries = new List<string>();
			for (TarEntry te = package.GetNextEntry(); te != null; te = package.GetNextEntry())
				entries.Add(te.Name);
			package.Close();
			// The package must open with the config entry marker, then Instance.config, then the
			// document storage marker. The storage files follow in no fixed order.
			Assert.Equal(new[] { BackupRestore.BackupRestore.sEntryConfig, "Instance.config", BackupRestore.BackupRestore.sEntryDocumentStorage }, entries.GetRange(0, 3));
			Assert.Contains("1_000.001_report_.txt", entries);
			Assert.Contains("2_000.001_notes_.txt", entries);
		}

		[Fact]
		public void ReadmeRestoreBringsTheStorageFilesIntoASecondInstance()
		{
			string root = InstanceTree();
			InstallRoot(root);
			Directory.CreateDirectory(tmp + "copy-pkg");
			Run("/backup", "/out", Win(tmp + "copy-pkg/"), "/ignoredb");
			// /space names the target instance, so the files backed up from the default instance's
			// Storage are restored into Copy's CopyStorage folder.
			Run("/restore", "/in", Win(Assert.Single(Directory.GetFiles(tmp + "copy-pkg"))), "/space", System.Environment.MachineName + "\\Copy", "/ignoredb");
			Assert.Equal("content of report", File.ReadAllText(root + "CopyStorage/1_000.001_report_.txt"));
			Assert.Equal("content of notes", File.ReadAllText(root + "CopyStorage/2_000.001_notes_.txt"));
		}

		[Fact]
		public void ConsoleBackupStopsAtTheDatabaseStep()
		{
			// Without /ignoredb the database is backed up first (BACKUP DATABASE over OleDb, which
			// Mono lacks): the step fails, it is logged and no package is written.
			string a = Tree("db-a", true, "1_001.000_report_.txt");
			Directory.CreateDirectory(tmp + "db-pkg");
			InstallRoot(a);
			Run("/backup", "/out", Win(tmp + "db-pkg/"));
			// No backup.* package is written, and the log does not report a successful copy. The
			// log is the only file in A's Log folder.
			Assert.Empty(Directory.GetFiles(tmp + "db-pkg", "backup.*"));
			string log = File.ReadAllText(Assert.Single(Directory.GetFiles(a + "Log")));
			Assert.Contains("OleDb", log);
			Assert.DoesNotContain("copied successfully", log);
		}

		[Fact]
		public void ConsoleBackupReportsAMissingStorageFolder()
		{
			string a = Tree("nostorage-a", true);
			Directory.Delete(a + "Storage", true);
			InstallRoot(a);
			// With Storage deleted, the backup ends with exit code 1.
			Assert.Equal(1, Run("/backup", "/out", Win(tmp + "nostorage-a/backup"), "/ignoredb"));
		}

		[Fact]
		public void ConsoleRestoreReportsAMissingPackage()
		{
			InstallRoot(Tree("missing-b", true));
			Assert.Equal(1, Run("/restore", "/in", Win(tmp + "missing-b/backup.none"), "/ignoredb"));
		}

		[Fact]
		public void ConsoleRestoreOfACorruptPackageKeepsTheSettings()
		{
			string b = Tree("corrupt-b", true);
			File.WriteAllText(tmp + "corrupt-b/backup.bad", new string('x', 1024));
			InstallRoot(b);
			// The 1024-byte file of 'x' is not a tar package, so restore exits with 1 and B's
			// Instance.config still holds its own True.
			Assert.Equal(1, Run("/restore", "/in", Win(tmp + "corrupt-b/backup.bad"), "/ignoredb"));
			Assert.Contains("<AuditEnabled>True</AuditEnabled>", File.ReadAllText(b + "Config/Instance.config"));
		}

		[Fact]
		public void ConsoleRefusesAnIncompleteCommandLine()
		{
			string a = Tree("args-a", true, "1_001.000_report_.txt");
			InstallRoot(a);
			// This is /restore given /out instead of /in. The absence of a Log folder shows the
			// program stopped before any step ran.
			Run("/restore", "/out", Win(tmp + "args-pkg/"));
			Assert.False(Directory.Exists(a + "Log"));
		}

		static void Next(Wizard wizard)
		{
			// DoEvents lets the click's page change be processed before the caller reads the next
			// page's controls.
			wizard.next.PerformClick();
			Application.DoEvents();
		}

		// Source and destination pages: the server (this install) or a package file.
		static void RunWizard(bool backup, string package)
		{
			using (var wizard = new Wizard())
			using (var timer = new Timer { Interval = 100, Enabled = true })
			{
				// Every 100 ms, each open form whose type is named MessageBoxForm is counted and
				// closed. This way no box waits for a user, and Main can return the count.
				timer.Tick += delegate
				{
					foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
					{
						boxes++;
						box.Close();
					}
				};
				wizard.Show();
				Application.DoEvents();
				Next(wizard);                                                   // Step1 -> Step2
				// Step2 is the source page and Step2.5 is the destination page. Both are fetched
				// here and filled in once each page is shown.
				BaseStep source = wizard.GetStep("Step2"), destination = wizard.GetStep("Step2.5");
				// For a backup, the source is the server (the checkbox) and the destination is the
				// package path. For a restore, the source combo's second item takes a package file
				// at that path, and the destination is the server.
				if (backup)
					((CheckBox)source.Controls.Find("checkBoxDbBkFile", true)[0]).Checked = true;
				else
				{
					((ComboBox)source.Controls.Find("comboBoxDataSource", true)[0]).SelectedIndex = 1;
					source.Controls.Find("textBoxPath", true)[0].Text = Win(package);
				}
				Next(wizard);                                                   // -> Step2.5
				if (backup)
					destination.Controls.Find("textBoxPath", true)[0].Text = Win(package);
				else
					((CheckBox)destination.Controls.Find("checkBoxDbBkFile", true)[0]).Checked = true;
				Next(wizard);                                                   // -> Step3 (summary)
				Next(wizard);                                                   // -> Step4 runs the job, then Step5
				DateTime end = DateTime.Now.AddSeconds(60);
				// The job runs in Step4. Step5 counts as shown once it has a parent, and the loop
				// waits up to 60 s for that while pumping messages.
				while (wizard.GetStep("Step5").Parent == null && DateTime.Now < end)
					Application.DoEvents();
				Assert.NotNull(wizard.GetStep("Step5").Parent);
				wizard.DialogResult = DialogResult.OK;
			}
		}

		[Fact]
		public void WizardBacksUpAndRestoresIntoAFreshTree()
		{
			string a = Tree("wizard-a", true, "1_001.000_report_.txt", "1_001.001_report_.txt");
			File.WriteAllText(a + "Storage/catalog.wci/00010002.ci", "catalog");
			string b = Tree("wizard-b", false);
			Directory.CreateDirectory(tmp + "wizard-pkg");
			string package = tmp + "wizard-pkg/a.bak";

			InstallRoot(a);
			// This assembly is started as the child program, so its Main runs the wizard in a
			// process of its own while the registry points at A.
			Assert.Equal(0, Start(typeof(BackupRestoreTests).Assembly.Location, "backup", package));
			InstallRoot(b);
			Assert.Equal(0, Start(typeof(BackupRestoreTests).Assembly.Location, "restore", package));
			AssertRestored(a, b);
		}

		[Fact]
		public void WizardReportsAFailedRestore()
		{
			InstallRoot(Tree("wizard-c", true));
			// No package exists at that path, and the exit code of 1 means exactly one message box
			// was shown and closed.
			Assert.Equal(1, Start(typeof(BackupRestoreTests).Assembly.Location, "restore", tmp + "wizard-c/backup.none"));
		}
	}
}
