using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using FileSepherSetup.Wizard;
using LansaRel.Init;

namespace FileSepherSetup
{
	/// <summary>
	/// Who the installation is for, chosen on Step3.
	/// </summary>
	public enum SetupType
	{
		LocalOnly,
		EveryOne,
		JustMe
	}

	/// <summary>
	/// Entry of the setup program: "Setup.exe [-startup] [-iis] [-sqlserver]". -startup is the
	/// restart that StepCheck.AddSturtUp registers; -iis and -sqlserver choose IIS and an existing
	/// SQL Server. Run again over the installed version, setup repairs it.
	/// </summary>
	public class Setup
	{
		/// <summary>
		/// Numbered as the product key's edition (KeyManagement.GetEdition).
		/// </summary>
		public enum eEdition
		{
			Professional,
			Home,
			Enterprise,
			SmallBusinessServer,
			Corporate
		}

		/// <summary>
		/// The edition of this setup, the one that its product name (Setup.xml) names.
		/// </summary>
		public static eEdition Edition = GetEdition();

		/// <summary>
		/// Set by StepLicense when the key is managed by a corporate server.
		/// </summary>
		public static bool IsCorporate = false;

		/// <summary>
		/// Version of the installed product; "" when none is installed.
		/// </summary>
		public static string OldVersion = GetOldVersion();

		/// <summary>
		/// The installed product is the Home (personal) edition.
		/// </summary>
		public static bool oldIsPersopnal = StepCheck.IsLastVersionInstalled && new KeyManagement().GetEdition() == (int)eEdition.Home;

		/// <summary>
		/// The installed product key is one of the 2004 version.
		/// </summary>
		public static bool oldIs2004 = IsKeyVersion(2004);

		[STAThread]
		public static void Main(string[] args)
		{
			bool startup = false;
			int useiis = 0;
			int usesqlserver = 0;
			foreach (string arg in args)
			{
				switch (arg.ToLower())
				{
					case "-startup":
						startup = true;
						break;
					case "-iis":
						useiis = 1;
						break;
					case "-sqlserver":
						usesqlserver = 1;
						break;
				}
			}
			bool repair = StepCheck.IsLastVersionInstalled && OldVersion == RC.Globals.Version;

			Application.EnableVisualStyles();
			SetupWizard wizard = new SetupWizard(startup, repair, useiis, usesqlserver);
			if (startup)
			{
				// User, organization and key that AddSturtUp kept for the restart, one a line.
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run\\LansaRel"))
				{
					if (key != null)
					{
						string[] values = ((string)key.GetValue("", "")).Split('\n');
						wizard.startupusr = values[0];
						if (values.Length > 1) wizard.startupogn = values[1];
						if (values.Length > 2) wizard.sturtupkey = values[2];
					}
				}
			}
			Application.Run(wizard);
		}

		private static eEdition GetEdition()
		{
			string name = RC.Globals.ProductName.Replace(" ", "");
			foreach (eEdition edition in Enum.GetValues(typeof(eEdition)))
				if (name.IndexOf(edition.ToString()) != -1)
					return edition;
			return eEdition.Professional;
		}

		private static string GetOldVersion()
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORTEZA\\LansaRel"))
				return key == null ? "" : key.GetValue("Version", "").ToString();
		}

		private static bool IsKeyVersion(int version)
		{
			try
			{
				StandaloneKM km = new StandaloneKM();
				return km.IsRegistered && km.iVersion == version;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Windows Server (ProductType ServerNT or LanmanNT).
		/// </summary>
		public static bool IsServer
		{
			get
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\ProductOptions"))
					return key != null && key.GetValue("ProductType", "WinNT").ToString() != "WinNT";
			}
		}

		/// <summary>
		/// The installed key or trial has passed its expiration date.
		/// </summary>
		public static bool IsExpired
		{
			get
			{
				DateTime end = new KeyManagement().GetExpirationDate();
				return end != DateTime.MinValue && end < DateTime.Now;
			}
		}

		/// <summary>
		/// The installed key supports Email Capture.
		/// </summary>
		public static bool IsApplicationSupported()
		{
			return new KeyManagement().SupportApplication(eSupportedApplications.EmailCapture);
		}

		/// <summary>
		/// Decrypts a connection string or account that the product stored, keyed with the Windows
		/// ProductId as the product does.
		/// </summary>
		public static string Decrypt(string source)
		{
			string productId = "LansaRel";
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion"))
					productId = (string)key.GetValue("ProductId", "LansaRel");
			}
			catch
			{
			}
			return LansaRel.Cryptography.Decrypt(source, productId);
		}

		/// <summary>
		/// Opens and closes a connection with a stored (Provider=...) connection string.
		/// </summary>
		public static bool CheckConnectionStr(string connectionString)
		{
			try
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				builder.ConnectionString = connectionString;
				bool isOracle = builder.ContainsKey("Provider") && builder["Provider"].ToString().ToUpper().StartsWith("ORA");
				builder.Remove("Provider");
				IDbConnection conn = isOracle ? (IDbConnection)new System.Data.OracleClient.OracleConnection(builder.ConnectionString) : new SqlConnection(builder.ConnectionString);
				conn.Open();
				conn.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Repairs the installed product with the add-ins chosen on Step5.
		/// </summary>
		public static void SetRepairParameter(BaseWizard wizard)
		{
			Step5 step5 = wizard.GetStep("Step5") as Step5;
			string parameter = string.Format("/i {0} REINSTALL=ALL OUTLOOKCHECK=\"{1}\" OTHERCHECK=\"{2}\" ADOBECHECK=\"{3}\" /L \"{4}\"", RC.Globals.productId, Convert.ToInt16(step5.AddInChecked), Convert.ToInt16(step5.OfficeChecked), Convert.ToInt16(step5.AdobeChecked), LansaRelLog.TechnicalLogFilePath);
			LansaRelLog.Log(parameter, LansaRelLog.LogingType.Information);
			wizard.AllowClose = AllowClose.AlwaysAllow;
			Process p = Process.Start("msiexec.exe", parameter);
			p.WaitForExit();
		}
	}
}
