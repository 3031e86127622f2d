/*
 * Rewrites the installed product's encrypted configuration and registry values so they are keyed
 * by the Windows product id itself rather than by that id's string hash code, and can also replace
 * program assemblies with copies embedded in this executable. Main reads the quiet and no-update
 * switches, then either runs the fix at once or shows the form, whose two buttons run the fix or a
 * check that each config decrypts under the new key. Version, install path and product id come
 * from the registry, and the last two are cached. Replacement files are written beside their
 * targets and swapped in at the next reboot, which the form offers to trigger. Failures become a
 * short result text plus an entry in a log file.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using LansaRel;

namespace LansaRelHotfix
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		#region interop

		/// <summary>
		/// Mirrors a Win32 TOKEN_PRIVILEGES holding exactly one privilege; with Pack=1 it is 4 + 8
		/// + 4 = 16 bytes, the count followed by one LUID and its attributes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		private struct TokPriv1Luid
		{
			public int Count;
			public long Luid;
			public int Attr;
		}

		private const int SE_PRIVILEGE_ENABLED = 0x00000002;
		private const int TOKEN_QUERY = 0x00000008;
		private const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
		private const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
		private const int EWX_REBOOT = 0x00000002;

		[DllImport("kernel32.dll",
		SetLastError=true)]
		static extern bool MoveFileEx(
			string lpExistingFileName,
			string lpNewFileName,
			UInt32 dwFlags
			);

		[DllImport("kernel32.dll")]
		private static extern IntPtr GetCurrentProcess();
		[DllImport("advapi32.dll", ExactSpelling=true, SetLastError=true)]
		private static extern bool OpenProcessToken(
			IntPtr h, int acc, ref IntPtr phtok);
		[DllImport("advapi32.dll", SetLastError=true)]
		private static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);
		[DllImport("advapi32.dll", ExactSpelling=true, SetLastError=true)]
		private static extern bool AdjustTokenPrivileges(
			IntPtr htok, bool disall,
			ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen );
		[System.Runtime.InteropServices.DllImportAttribute("kernel32.dll",
		 EntryPoint="CloseHandle", CharSet=CharSet.Auto)]
		private static extern bool CloseHandle(
			IntPtr hObject);
		[DllImport("user32.dll", ExactSpelling=true, SetLastError=true)]
		static extern bool ExitWindowsEx(uint flags, int reason);

		#endregion

		/// <summary>
		/// Used as the window title, the message box caption, the working folder's name under the
		/// install root, and the log file's base name (this text plus ".log").
		/// </summary>
		private const string fsfxnet20_name = "LansaRel .NET Framework v2.0 Hotfix";
		private System.Windows.Forms.Button FixBtn;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxResult;
		private System.Windows.Forms.Button InspectBtn;
		private System.Windows.Forms.Label label2;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Both flags are set by Main from the command line before any form exists, so they are
		/// static rather than per instance.
		/// </summary>
		private static bool silent = false;
		private static bool updatefiles = true;
		private static string windowsProductId;
		/// <summary>
		/// Cached by InstallPath; stays null until the first successful read.
		/// </summary>
		private string installPath;

		public MainForm()
		{
			InitializeComponent();
		}

		[STAThread]
		static void Main(string[] args)
		{
			// A switch may be written as q, -q, /Q and so on, because leading dashes and slashes
			// are trimmed and the rest is compared in lower case; unknown arguments are ignored.
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i].TrimStart(new char[] { '-', '/' }).ToLower() == "q")
				{
					silent = true;
				}
				else if (args[i].TrimStart(new char[] { '-', '/' }).ToLower() == "u")
				{
					updatefiles = false;
				}
			}

			if (silent)
			{
				// The quiet run shows no window and discards the result text; failures inside the
				// fix still reach the log file.
				new MainForm().fsfxnet20_fix();
			}
			else
			{
				Application.Run(new MainForm());
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.FixBtn = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxResult = new System.Windows.Forms.TextBox();
			this.InspectBtn = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// FixBtn
			// 
			this.FixBtn.Location = new System.Drawing.Point(24, 104);
			this.FixBtn.Name = "FixBtn";
			this.FixBtn.Size = new System.Drawing.Size(192, 23);
			this.FixBtn.TabIndex = 0;
			this.FixBtn.Text = "Install .NET Framework v2.0  Hotfix";
			this.FixBtn.Click += new System.EventHandler(this.FixBtn_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(416, 24);
			this.label1.TabIndex = 2;
			this.label1.Text = "Please run this application from your local hard drive.";
			// 
			// textBoxResult
			// 
			this.textBoxResult.BackColor = System.Drawing.SystemColors.Info;
			this.textBoxResult.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxResult.Location = new System.Drawing.Point(24, 144);
			this.textBoxResult.Multiline = true;
			this.textBoxResult.Name = "textBoxResult";
			this.textBoxResult.ReadOnly = true;
			this.textBoxResult.Size = new System.Drawing.Size(416, 64);
			this.textBoxResult.TabIndex = 3;
			this.textBoxResult.Text = "";
			this.textBoxResult.WordWrap = false;
			// 
			// InspectBtn
			// 
			this.InspectBtn.Location = new System.Drawing.Point(296, 104);
			this.InspectBtn.Name = "InspectBtn";
			this.InspectBtn.Size = new System.Drawing.Size(144, 23);
			this.InspectBtn.TabIndex = 0;
			this.InspectBtn.Text = "Verify the Hotfix";
			this.InspectBtn.Click += new System.EventHandler(this.InspectBtn_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(416, 32);
			this.label2.TabIndex = 2;
			this.label2.Text = "This Hotfix will resolve compatibility issues between LansaRel 2006 and Microso" +
				"ft .NET Framework v2.0.";
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(466, 224);
			this.Controls.Add(this.textBoxResult);
			this.Controls.Add(this.FixBtn);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.InspectBtn);
			this.Controls.Add(this.label2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private static void MoveFileDelayUntilReboot(string embeddedResource, string path)
		{
			// The resource name is "LansaRelHotfix.U" plus the given name. If the version has no
			// matching resource, the stream is null and reading its Length throws
			// NullReferenceException, which the fix reports as an unsupported version.
			using(Stream inputStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRelHotfix.U" + embeddedResource))
			using(FileStream targetStream = new FileStream(path + "._", FileMode.Create, FileAccess.Write, FileShare.Write))
			{
				byte[] buff = new byte[inputStream.Length];
				targetStream.Write(buff, 0, inputStream.Read(buff, 0, (int)inputStream.Length));
			}

			// Flags 0x5 are MOVEFILE_REPLACE_EXISTING | MOVEFILE_DELAY_UNTIL_REBOOT, so the "._"
			// copy replaces the target only when Windows restarts, which lets files that are in
			// use be replaced.
			MoveFileEx(path + "._", path, 0x5);
		}

		/// <summary>
		/// ExitWindowsEx needs the shutdown privilege enabled in the process token, so it is looked
		/// up by name and switched on before the reboot is requested; the result is ExitWindowsEx's
		/// own return value.
		/// </summary>
		private static bool RestartWindows()
		{
			uint flags = (uint)EWX_REBOOT;
			TokPriv1Luid tkp;

			tkp.Count = 1;
			tkp.Luid = 0;
			tkp.Attr = SE_PRIVILEGE_ENABLED;
            
			IntPtr htok=IntPtr.Zero;
			OpenProcessToken( GetCurrentProcess(),  TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok );
			LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tkp.Luid);
			AdjustTokenPrivileges(htok, false, ref tkp, 0, IntPtr.Zero, IntPtr.Zero);
			CloseHandle(htok);

			return ExitWindowsEx(flags, 0);
		}

		internal static string WindowsProductId
		{
			get
			{
				// The id is read once and cached; if the key is missing nothing is cached and the
				// property returns null.
				if (windowsProductId == null)
				{
					using (RegistryKey reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion"))
					{
						if (reg != null)
						{
							windowsProductId = reg.GetValue("ProductId", "").ToString();
						}
					}
				}

				return windowsProductId;
			}
		}

		public static string Version
		{
			get
			{
				// The Windows Installer "Version" value packs major, minor and build into one
				// integer; 0 stands for "not found".
				long fullversion = 0;
				// The first value name under the upgrade-code key names the installed product; a
				// missing key or value throws here and the empty catch leaves fullversion at 0.
				try
				{
					using (RegistryKey upgradeCodes = Registry.ClassesRoot.OpenSubKey("Installer\\UpgradeCodes\\0A95CE9F474AD5946B3FAA2B775776A3"))
					using (RegistryKey product = Registry.ClassesRoot.OpenSubKey("Installer\\Products\\" + upgradeCodes.GetValueNames()[0]))
					{
						fullversion = Convert.ToInt64(product.GetValue("Version", null));
					}
				}
				catch
				{
				}

				if (fullversion == 0)
				{
					throw new Exception("LansaRel is not installed.");
				}

				// For example 0x010300BD gives Major = 0x01, Minor = 0x03 and Build = 0x00BD =
				// 189, so the result is "1.3.189".
				int Major = (int)(fullversion >> 16 & 0xff00) >> 8;
				int Minor = (int)(fullversion >> 16 & 0xff);
				int Build =  (int)(fullversion & 0xffff);

				return new Version(Major, Minor, Build).ToString();
			}
		}

		public static string CoreAssembly
		{
			get
			{
				try
				{
					// Builds below 189 use the older file names; if Version throws because nothing
					// is installed, the newer name is returned.
					if ((new Version(Version)).Build < 189)
					{
						return "EDMS.dll";
					}
					else
					{
						return "LansaRel.Core.dll";
					}
				}
				catch
				{
					return "LansaRel.Core.dll";
				}
			}
		}

		public static string BrAssembly
		{
			get
			{
				try
				{
					if ((new Version(Version)).Build < 189)
					{
						return "LansaRel.BackupRestore.dll";
					}
					else
					{
						return "fsbrwiz.exe";
					}
				}
				catch
				{
					return "fsbrwiz.exe";
				}
			}
		}

		private string InstallPath
		{
			get
			{
				if (installPath == null)
				{
					using (RegistryKey reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORTEZA\\LansaRel\\InstallRoot"))
					{
						if (reg != null)
						{
							// Trailing slashes are removed so callers can append "\\bin\\..."
							// without doubling separators; a missing key or an empty value makes
							// the getter throw below.
							installPath = reg.GetValue("Path", "").ToString().TrimEnd('\\', '/');
						}
					}

					if (installPath == null || installPath.Length == 0)
					{
						throw new Exception("LansaRel is not installed.");
					}
				}

				return installPath;
			}
		}

		/// <summary>
		/// The log is appended to name + ".log" relative to the current directory; any failure
		/// while logging, including Version throwing when nothing is installed, is swallowed so
		/// logging never masks the original error.
		/// </summary>
		public static void AddLog( Exception exp, string file, string section )
		{
			try
			{
				TextWriter writer = File.AppendText(file + ".log");

				DateTime now = DateTime.Now;
				writer.WriteLine( "-------------------------------------------------------------" );
				writer.WriteLine( "LansaRel {0} , {1} {2}, {3}" ,
					Version,
					file,
					"1.0",
					section
					);

				writer.WriteLine( "Date: {0}" ,  now.ToString() );

				writer.WriteLine( exp.Message );

				// The full type, message and stack trace chain is written only when the exception
				// wraps another one.
				if( exp.InnerException != null )
					writer.WriteLine( "{0} : {1}\r\n{2}\r\n" , exp.GetType().ToString() , exp.Message , TraceException(exp) );

				writer.Close();
			}
			catch
			{
			}
		}		

		/// <summary>
		/// Recurses first, so the innermost exception comes first in the text and the outer one
		/// last.
		/// </summary>
		private static string TraceException( Exception exception )
		{
			string result = String.Empty;
			if( exception.InnerException != null )
				result += TraceException( exception.InnerException );

			result += String.Format( "{0} : {1}\r\n{2}\r\n" , exception.GetType().ToString() , exception.Message , exception.StackTrace );

			return result;
		}

		/// <summary>
		/// A folder counts as a config folder only if it holds all three named files, compared
		/// without regard to case; any I/O error makes it invalid rather than failing the run.
		/// </summary>
		private bool IsValidConfigPath(string path)
		{
			try
			{
				ArrayList list = new ArrayList();
				foreach (string file in Directory.GetFiles(path))
				{
					list.Add(Path.GetFileName(file).ToLower());
				}

				return list.Contains("instance.config") && list.Contains("notificationserver.config") && list.Contains("filestorageserver.config");
			}
			catch
			{
			}

			return false;
		}

		private string fsfxnet20_fix()
		{
			//
			// LansaRel
			//
			bool isUseNew = Version.Split('.')[1] == "3";

			string result = "";

			// The hidden working folder keeps first-time copies of the originals; each copy is
			// made only if absent, so running again never overwrites the first backup.
			string workingFolder = InstallPath + "\\LansaRel .NET Framework v2.0 Hotfix";

			try
			{
				if (!Directory.Exists(workingFolder))
				{
					Directory.CreateDirectory(workingFolder);
				}

				try
				{
					File.SetAttributes(workingFolder, FileAttributes.Hidden);
				}
				catch
				{
				}

				if (updatefiles)
				{
					if (!File.Exists(workingFolder + "\\" + CoreAssembly) && File.Exists(InstallPath + "\\bin\\" + CoreAssembly))
					{
						File.Copy(InstallPath + "\\bin\\" + CoreAssembly, workingFolder + "\\" + CoreAssembly);
					}

					if (isUseNew)
					{
						if (!File.Exists(workingFolder + "\\LansaRel.Util.dll") && File.Exists(InstallPath + "\\bin\\LansaRel.Util.dll"))
						{
							File.Copy(InstallPath + "\\bin\\LansaRel.Util.dll", workingFolder + "\\LansaRel.Util.dll");
						}

						if (!File.Exists(workingFolder + "\\" + BrAssembly) && File.Exists(InstallPath + "\\bin\\" + BrAssembly))
						{
							File.Copy(InstallPath + "\\bin\\" + BrAssembly, workingFolder + "\\" + BrAssembly);
						}
					}

					try
					{
						// The resource is keyed by the whole version without dots. For example,
						// "1.3.189" gives "13189.LansaRel.Core.dll".
						MoveFileDelayUntilReboot(Version.Replace(".","") + "." + CoreAssembly , InstallPath + "\\bin\\" + CoreAssembly);

						if( isUseNew )
						{
							// These two resources are keyed by the build number alone, e.g.
							// "1.3.189" gives "189.fsbrwiz.exe".
							MoveFileDelayUntilReboot(Version.Split('.')[2] + "." + BrAssembly, InstallPath + "\\bin\\" + BrAssembly);

							MoveFileDelayUntilReboot(Version.Split('.')[2] + "." + "LansaRel.Util.dll", InstallPath + "\\bin\\LansaRel.Util.dll");
						}
					}
					catch( System.NullReferenceException )
					{
						// A missing embedded resource shows up as NullReferenceException; it is
						// turned into this type so the outer handler reports "Unsupported
						// version".
						throw new System.Data.VersionNotFoundException();
					}
				}

				// Folders are handled in directory order; a failure in one rethrows and stops the
				// loop, leaving earlier folders already rewritten.
				foreach (string configPath in Directory.GetDirectories(InstallPath, "Config*"))
				{
					if (IsValidConfigPath(configPath))
					{
						try
						{
							// backup
							try
							{
								// For a folder named "Config2" the backup is "Instance.config2" in
								// the working folder.
								string backup = workingFolder + "\\Instance." + Path.GetFileName(configPath).ToLower();
								if (!File.Exists(backup))
								{
									File.Copy(configPath + "\\Instance.config", backup);
								}
							}
							catch
							{
							}

							DataSet configDataSet = new DataSet();
							configDataSet.ReadXml(configPath + "\\Instance.config");

							DataView view = new DataView(configDataSet.Tables[0]);

							// Only the first row of the first table is converted. The old key is
							// the text of the product id's hash code, which depends on the
							// runtime's string hashing; the new key below is the product id
							// itself. A config that was already converted fails this decrypt with
							// a CryptographicException, which ends as "Already fixed".
							string ConnectionString = Cryptography.Decrypt(view.Table.Rows[0]["ConnectionString"].ToString(), WindowsProductId.GetHashCode().ToString());

							string FileStorageAccount = view.Table.Rows[0]["FileStorageAccount"].ToString();
							// An empty account stays empty, as it is neither decrypted nor
							// encrypted.
							FileStorageAccount = FileStorageAccount.Length == 0 ? "" : Cryptography.Decrypt(FileStorageAccount, WindowsProductId.GetHashCode().ToString());

							// encypt
							string ConnectionString_New = Cryptography.Encrypt(ConnectionString, WindowsProductId);
							string FileStorageAccount_New = FileStorageAccount.Length > 0 ? Cryptography.Encrypt(FileStorageAccount, WindowsProductId) : "";

							// write back
							configDataSet.Tables[0].Rows[0].BeginEdit();
							configDataSet.Tables[0].Rows[0]["ConnectionString"] = ConnectionString_New;
							configDataSet.Tables[0].Rows[0]["FileStorageAccount"] = FileStorageAccount_New;
							configDataSet.Tables[0].Rows[0].EndEdit();

							configDataSet.WriteXml(configPath + "\\Instance.config");
						}
						catch( Exception exp )
						{
							// Logged here with the folder name, then rethrown so the outer
							// handlers choose the result text.
							AddLog( new Exception("Config file Error in " + configPath, exp), fsfxnet20_name, "Fixing ..." );

							throw;
						}
					}
				}

				try
				{
					// The stored PID value gets the same old-key to new-key conversion; an absent
					// or empty value is left alone and any error here is ignored.
					using (RegistryKey reg = Registry.LocalMachine.CreateSubKey("Software\\TORTEZA\\LansaRel\\InstallRoot"))
					{
						string value = reg.GetValue("PID", "").ToString();
						
						if( value.Length > 0 )
							reg.SetValue("PID", Cryptography.Encrypt( Cryptography.Decrypt(value, WindowsProductId.GetHashCode().ToString()), WindowsProductId ) );
					}
				}
				catch
				{
				}

				result = "Fixed succeessfully";

				// Without replaced files nothing waits for a reboot, so no restart is offered. A quiet
				// run asks nothing, as it shows nothing, and the files are replaced at the next restart.
				if (updatefiles && !silent)
				{
					if (DialogResult.Yes == MessageBox.Show("You must restart the system for the new configuration to take effect.\r\nWould you like to restart it now?", fsfxnet20_name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
					{
						RestartWindows();
					}
				}
			}
			catch (System.UnauthorizedAccessException)
			{
				result = "Failed:\r\nYou need to be logged on as an administrator or a member of the built-in Windows administrators group.\r\n\r\nPlease use \"Run as\" from context menu \r\nor \r\nLogin as an administrator.";
				AddLog(new Exception(result), fsfxnet20_name, "Fixing ...");
			}
			catch( System.Data.VersionNotFoundException )
			{
				result = "Unsupported version: " + Version;
				AddLog(new Exception(result), fsfxnet20_name, "Fixing ...");
			}
			catch( System.Security.Cryptography.CryptographicException cea )
			{
				result = "Already fixed";
				AddLog( cea, fsfxnet20_name, "Fixing ..." );
			}
			catch (Exception exp)
			{
				result = "Fixed failed";
				AddLog(exp, fsfxnet20_name, "Fixing ...");
			}

			return result.Trim();
		}

		/// <summary>
		/// Runs the same folder scan as the fix but decrypts with the new key only; success means
		/// every valid config decrypts under it, and the decrypted values are discarded.
		/// </summary>
		private string fsfxnet20_inspect()
		{
			string result = "";

			try
			{
				foreach( string configPath in Directory.GetDirectories(InstallPath, "Config*") )
				{
					if( IsValidConfigPath(configPath) )
					{
						try
						{
							DataSet configDataSet = new DataSet();
							configDataSet.ReadXml(configPath + "\\Instance.config");

							DataView view = new DataView(configDataSet.Tables[0]);

							Cryptography.Decrypt(view.Table.Rows[0]["ConnectionString"].ToString(), WindowsProductId);

							string FileStorageAccount = view.Table.Rows[0]["FileStorageAccount"].ToString();
							FileStorageAccount = FileStorageAccount.Length == 0 ? "" : Cryptography.Decrypt(FileStorageAccount, WindowsProductId);
						}
						catch (Exception exp)
						{
							// Wraps the error with the folder name; the outer catch turns it into
							// "Inspected failed" and logs the chain.
							throw new Exception( "Config file Error in " + configPath , exp );
						}
					}
				}

				result = "Inspected succeessfully";
			}
			catch (System.UnauthorizedAccessException)
			{
				result = "Failed:\r\nYou need to be logged on as an administrator or a member of the built-in Windows administrators group.\r\n\r\nPlease use \"Run as\" from context menu \r\nor \r\nLogin as an administrator.";
				AddLog(new Exception(result), fsfxnet20_name, "Inspecting ...");
			}
			catch (Exception exp)
			{
				result = "Inspected failed";
				AddLog(exp, fsfxnet20_name, "Inspecting ...");
			}

			return result.Trim();
		}


		/// <summary>
		/// The fix runs on the UI thread, so the button is disabled and the wait cursor shown until
		/// it returns; any exception that escapes the fix, such as "is not installed", is shown as
		/// its message.
		/// </summary>
		private void FixBtn_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			FixBtn.Enabled = false;

			try
			{
				textBoxResult.Text = fsfxnet20_fix();
			}
			catch (Exception exp)
			{
				textBoxResult.Text = exp.Message;
			}

			FixBtn.Enabled = true;
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Same pattern as the fix button, but for the read-only check.
		/// </summary>
		private void InspectBtn_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			InspectBtn.Enabled = false;

			try
			{
				textBoxResult.Text = fsfxnet20_inspect();
			}
			catch (Exception exp)
			{
				textBoxResult.Text = exp.Message;
			}

			InspectBtn.Enabled = true;
			this.Cursor = Cursors.Default;
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			this.Text = fsfxnet20_name;			
		}
	}
}
