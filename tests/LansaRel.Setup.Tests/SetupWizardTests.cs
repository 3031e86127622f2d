using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using FileSepherSetup;
using FileSepherSetup.Wizard;
using Microsoft.Win32;
using Xunit;

namespace LansaRel.Setup.Tests
{
	public class SetupWizardTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so Harness.Init runs before each one.
		/// </summary>
		public SetupWizardTests()
		{
			Harness.Init();
		}

		static string Current(BaseWizard wizard)
		{
			return ((BaseStep)Harness.Field(wizard, "currentStep")).Name;
		}

		static void Next(BaseWizard wizard)
		{
			((Button)Harness.Field(wizard, "next")).PerformClick();
			// Pumps the message queue so work posted by the click is done before the next
			// assertion reads the current step.
			Application.DoEvents();
		}

		static void Set(BaseStep step, string field, string text)
		{
			((Control)Harness.Field(step, field)).Text = text;
		}

		// From the welcome page through every page of a new install on an existing SQL Server to
		// the msiexec command that the install page runs (the msiexec stand-in logs it).
		[Fact]
		public void WizardBuildsTheInstallCommandFromItsPages()
		{
			string install = Harness.Dir("Program Files/LansaRel"), storage = Harness.Dir("Storage"), catalog = Harness.Dir("Catalog");
			string log = LansaRelLog.TechnicalLogFilePath;
			File.Delete(log);
			string server = "127.0.0.1," + (Environment.GetEnvironmentVariable("LANSAREL_SQL_PORT") ?? "1433");

			SetupWizard wizard = new SetupWizard(false, false, 0, 0);
			// Boxes shown during the walk are read from Harness.Boxes, so this timer keeps running
			// until the install page has run.
			System.Windows.Forms.Timer boxes = Harness.AnswerBoxes();
			wizard.Show();
			Application.DoEvents();
			Assert.Equal("Step1", Current(wizard));
			Next(wizard);

			// Licence: no key, then a wrong key, are refused; evaluation goes on.
			StepLicense license = (StepLicense)wizard.GetStep("StepLicense");
			Assert.Equal("StepLicense", Current(wizard));
			Assert.False(wizard.NextEnabled);
			// A blank key in every part and a filled but wrong key must both be refused.
			foreach (string key in new[] { "     ", "ABCDE" })
			{
				foreach (string part in new[] { "Part0", "Part1", "Part2", "Part3", "Part4", "Part5" })
					Set(license, part, key);
				Assert.True(wizard.NextEnabled);
				// Cleared before each attempt so the assertion sees only this attempt's message.
				Harness.Boxes.Clear();
				Next(wizard);
				Assert.Equal("StepLicense", Current(wizard));
				Assert.Contains(Harness.Boxes, b => b.Contains(RC.StepLicense.InvalidLicenseNumber));
			}
			((RadioButton)Harness.Field(license, "EvaluationRadio")).Checked = true;
			Next(wizard);

			Assert.Equal("Step2", Current(wizard));
			((RadioButton)Harness.Field(wizard.GetStep("Step2"), "AgreeRadio")).Checked = true;
			((Thread)Harness.Field(wizard.GetStep("StepCheck"), "workerthread")).Join();
			Next(wizard);

			Assert.Equal("Step3", Current(wizard));
			Set(wizard.GetStep("Step3"), "TextPath", install);
			Next(wizard);

			Assert.Equal("Step4", Current(wizard));
			Set(wizard.GetStep("Step4"), "TextBoxStorage", storage);
			Set(wizard.GetStep("Step4"), "TextBoxCatalog", catalog);
			Next(wizard);

			// Database: a server that does not answer and a wrong password are refused, the database
			// stand-in is taken.
			Assert.Equal("StepDb", Current(wizard));
			BaseStep db = wizard.GetStep("StepDb");
			// Nothing answers on port 1, so this must fail with ConnectionFail, not a login error.
			Set(db, "comboBoxSQLServer", "127.0.0.1,1");
			Set(db, "textBoxSQLDatabase", "LansaRelSetup");
			Set(db, "textBoxSQLUsername", "sa");
			Set(db, "textBoxSQLPassword", "LansaRel");
			Harness.Boxes.Clear();
			Next(wizard);
			Assert.Equal("StepDb", Current(wizard));
			Assert.Contains(Harness.Boxes, b => b.Contains(RC.StepDb.ConnectionFail));
			Set(db, "comboBoxSQLServer", server);
			Set(db, "textBoxSQLPassword", "wrong");
			Harness.Boxes.Clear();
			Next(wizard);
			Assert.Equal("StepDb", Current(wizard));
			Assert.Contains(Harness.Boxes, b => b.Contains("Login failed for user 'sa'."));
			Set(db, "textBoxSQLPassword", "LansaRel");
			Next(wizard);

			Assert.Equal("Step7", Current(wizard));
			Next(wizard);
			boxes.Stop();

			string[] command = File.ReadAllLines(log);
			Assert.Contains("CONSTR=Provider=SQLOLEDB;Data Source=" + server + ";User ID=sa;Password=LansaRel;Initial Catalog=LansaRelSetup;", command);
			Assert.Contains("TARGETDIR=" + install, command);
			Assert.Contains("STORAGEPATH=" + storage, command);
			Assert.Contains("CATALOGPATH=" + catalog, command);
			// An evaluation install still passes LICENSEKEY, with a single space as its value.
			Assert.Contains("LICENSEKEY= ", command);
			Assert.Contains("UPGRADE=0", command);
			Assert.False(wizard.Visible);
		}

		// Run again over the installed version, setup repairs it with the add-ins of Step5.
		[Fact]
		public void RepairModeRunsTheRepairCommand()
		{
			string log = LansaRelLog.TechnicalLogFilePath;
			File.Delete(log);
			string upgradeCode = RC.Globals.UpgradeRegistryPathLocalMachine + RC.Globals.UpgradeCode;
			// With the upgrade key present and OldVersion equal to the current version, Main takes
			// the repair path.
			Registry.LocalMachine.CreateSubKey(upgradeCode).Close();
			string oldVersion = FileSepherSetup.Setup.OldVersion;
			FileSepherSetup.Setup.OldVersion = RC.Globals.Version;
			try
			{
				FileSepherSetup.Setup.Main(new string[0]);
			}
			finally
			{
				// Restored in finally so a failing Main does not leave the machine key or the
				// static OldVersion behind.
				Registry.LocalMachine.DeleteSubKeyTree(upgradeCode);
				FileSepherSetup.Setup.OldVersion = oldVersion;
			}
			string[] command = File.ReadAllLines(log);
			Assert.Contains(RC.Globals.productId, command);
			Assert.Contains("REINSTALL=ALL", command);
			Assert.Contains("OUTLOOKCHECK=0", command);
		}
	}
}
