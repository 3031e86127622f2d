/*
 * Final wizard page that shows a summary of earlier choices and, on Finish, either takes the
 * repair path or runs Windows Installer. When the page is shown, it gathers summaries from the
 * feature, path and options steps into a read-only box. In repair mode it finishes at once.
 * Otherwise FileSepher first runs optional helper installers found beside the setup. It then calls
 * InitiateParameter, which reads state from other steps, the registry and old config files to
 * build the msiexec property string, and launches the main package, waiting for each process to
 * exit.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Text;
using Microsoft.Win32;


namespace FileSepherSetup.Wizard
{
	/// <summary>
	/// Designer setup marks this as the finishing page, with NextStep set to FinishStep and Step5
	/// as the previous page.
	/// </summary>
	public class Step7 : BaseStep
	{
		private Label label1;
		private TextBox BoxConfirm;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set only by the bool constructor; when true, the page shows repair text and finishes as
		/// soon as it is shown.
		/// </summary>
		private bool repair;
		/// <summary>
		/// Passed as an unquoted number in USEIIS; the upgrade path may replace it with 1 or 0 read
		/// from the old config.
		/// </summary>
		private int UseIIS;
		/// <summary>
		/// Stays empty unless the upgrade path reads a port from the old config, so TCPPORT is then
		/// passed as an empty quoted value.
		/// </summary>
		private string TcpPort = "";
		
		public Step7(int useiis)
		{
			UseIIS = useiis;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Must follow InitializeComponent, because it writes to label1, which that call
			// creates.
			InitiateText();
		}

		/// <summary>
		/// Repair constructor; UseIIS keeps its default of 0 here.
		/// </summary>
		public Step7(bool repair)
		{
			this.repair = repair;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			InitiateText();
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

		/// <summary>
		/// Title and description depend on the repair flag; the label text is the same in both
		/// modes.
		/// </summary>
		private void InitiateText()
		{
			if( repair )
			{
				Description.Text = RC.Step7.Description_Repair;
				StepTitle = RC.Step7.Title_Repair;
			}
			else
			{
				Description.Text = RC.Step7.Description;
				StepTitle = RC.Step7.Title;
			}
			label1.Text = RC.Step7.Label;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.BoxConfirm = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Location = new System.Drawing.Point(24, 8);
			this.Description.Name = "Description";
			this.Description.Size = new System.Drawing.Size(424, 16);
			this.Description.Text = "You are ready to install LansaRel 1.0.44.0, click Finish to continue.";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(32, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(360, 24);
			this.label1.TabIndex = 1;

			this.BoxConfirm.BackColor = Color.White;
			this.BoxConfirm.Location = new System.Drawing.Point(24,64);
			this.BoxConfirm.Multiline = true;
			this.BoxConfirm.Name = "BoxConfirm";
			this.BoxConfirm.ReadOnly = true;
			this.BoxConfirm.Size = new System.Drawing.Size(424, 160);
			this.BoxConfirm.TabIndex = 2;
			this.BoxConfirm.Text = "";

			// 
			// Step7
			// 
			this.Controls.Add(this.BoxConfirm);
			this.Controls.Add(this.label1);
			this.IsFinished = true;
			this.Name = "Step7";
			this.NextStep = FinishStep;
			this.PreviousStep = "Step5";
			this.StepTitle = "Start Installation";
			this.ShowStep += new System.EventHandler(this.Step7_ShowStep);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.BoxConfirm, 0);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Besides building the string, this may create a registry key, switch other steps into
		/// upgrade mode, change UseIIS and TcpPort, copy config files to temp and write the license
		/// key to a temp file.
		/// </summary>
		protected string InitiateParameter()
		{
			string parameter = string.Empty;
			// Ends as 1 for state New, 2 for Reinstall and 0 for any other state.
			int upgrade = 0; //0 is new install, 1 is upgrade mode
			Step3 stepInstallPath = this.Wizard.GetStep( "Step3" ) as Step3;
			Step4 stepStorage = this.Wizard.GetStep("Step4") as Step4;
			Step5 stepOffice = this.Wizard.GetStep("Step5") as Step5;
			StepDb stepDb = this.Wizard.GetStep("StepDb") as StepDb;
			StepCheck stepCheck = this.Wizard.GetStep("StepCheck") as StepCheck;
			StepLicense stepLicence = this.Wizard.GetStep( "StepLicense" ) as StepLicense;
			StepFeature stepFeature = this.Wizard.GetStep( "StepFeature" ) as StepFeature;
			// CreateSubKey opens the Upgrade key if it already exists, so repeated runs do not
			// fail here.
			if( stepCheck.State == StepCheck.InstallationState.New )
			{
				string subkey = @"SOFTWARE\TORTEZA\LansaRel\Upgrade";
				RegistryKey RK = Registry.LocalMachine.CreateSubKey(subkey);
				RK.Close();
				upgrade = 1;
			}
			// This runs before those steps' properties are read below.
			if( stepCheck.State == StepCheck.InstallationState.New || stepCheck.State == StepCheck.InstallationState.Reinstall )
			{
				stepInstallPath.UpgradeMode();
				stepDb.UpgradeMode();
				stepStorage.UpgradeMode( stepInstallPath.InstallationPath );
				stepLicence.UpgradeMode();
			}
			if( stepCheck.State == StepCheck.InstallationState.Reinstall )
			{
				upgrade = 2;
			}
			string S_StoragePath = stepStorage.StoragePath;
			try
			{
				// A path starting with one backslash gains another, so \\server\share becomes
				// \\\server\share. An empty path throws on index 0 and is left unchanged by the
				// empty catch.
				if( S_StoragePath[ 0 ] == '\\' ) // fix for: NET share
					S_StoragePath = @"\" + S_StoragePath;
			}
			catch
			{
			}
			string strOldVersion = Setup.OldVersion;
			string strConnStr=stepDb.ConnectionString;
			// In recovery, the old version and connection string come from the check step instead
			// of Setup and the database step.
			if( stepCheck.IsRecovery )
			{
				strOldVersion = stepCheck.RecoveryOldVer;
				strConnStr = stepCheck.RecoveryConStr;
			}
			if( upgrade == 1 )
			{
				#region read from the config.xml directly
				string installpath ="";
				// A missing key or Path value leaves installpath empty, so the config paths below
				// become \Config\Config.xml and similar.
				RegistryKey mainK = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\TORTEZA\LansaRel\InstallRoot" );
				if( mainK != null )
				{
					try
					{
						if( mainK.GetValue( "Path" ) != null )
						{
							installpath = mainK.GetValue( "Path" ).ToString();
						}
					}
					catch
					{
					}
					mainK.Close();
				}

				installpath.TrimEnd(@"\/".ToCharArray());

				// Versions below 2.2.132 take web server settings from Config.xml (WebServer,
				// WebServicePortNum), others from WebServer.config (Type, Port). For example,
				// 2.1.500 is below 2.2.132 because its minor part 1 is less than 2, so Config.xml
				// is read.
				System.Version current = new Version( Setup.OldVersion );
				System.Version testver = new Version( "2.2.132" );
				try
				{
					if (current < testver) // NOT 2.2.132
					{
						// XML file from 11/09 has been changed
						if( System.IO.File.Exists( installpath + @"\Config\Config.xml" ) )
						{
							DataSet ds = new DataSet();
							ds.ReadXml( installpath + @"\Config\Config.xml" );
							if( ds.Tables[ 0 ].Rows.Count > 0 )
							{
								// Only the first row of the first table is used; "iis" in any
								// letter case gives 1, and anything else gives 0.
								UseIIS			= ( ds.Tables[ 0 ].Rows[ 0 ][ "WebServer" ].ToString().ToLower() == "iis" ) ? 1 : 0;
								TcpPort			=   ds.Tables[ 0 ].Rows[ 0 ][ "WebServicePortNum" ].ToString();
							}
						}
					}
					else
					{
						if( System.IO.File.Exists( installpath + @"\Config\WebServer.config" ) )
						{
							DataSet ds = new DataSet();
							ds.ReadXml( installpath + @"\Config\WebServer.config" );
							if( ds.Tables[ 0 ].Rows.Count > 0 )
							{
								UseIIS			= ( ds.Tables[ 0 ].Rows[ 0 ][ "Type" ].ToString().ToLower() == "iis" ) ? 1 : 0;
								TcpPort			=   ds.Tables[ 0 ].Rows[ 0 ][ "Port" ].ToString();
							}
						}
					}
				}
				catch
				{
				}

				// copy config files
				if( current.Build < 218 )
				{
					// Runs only when the old build number is below 218, e.g. 2.2.132 has Build 132
					// and qualifies. Every *.config file is copied to a temp folder named Config~
					// plus the version, overwriting earlier copies, and any failure ends the copy
					// silently.
					try
					{
						string strcurrConfigPath = installpath + "\\Config\\";
						string strlogConfigPath = System.IO.Path.GetTempPath() + @"\Config~" + current.ToString() + @"\";

						string[] strconfigFiles = System.IO.Directory.GetFiles( strcurrConfigPath, "*.config" ) ;
						System.IO.Directory.CreateDirectory( strlogConfigPath );
						foreach( string f in strconfigFiles )
						{	
							System.IO.File.Copy( f, strlogConfigPath + System.IO.Path.GetFileName( f ), true );
						}
					}
					catch
					{
					}
				}

				#endregion

			}

			string licenseKey = stepLicence.LicenseKey;
			// For the Enterprise edition, a non-blank key is written to a temp file, and that
			// file's path is passed as LICENSEKEY instead of the key text.
			if( licenseKey.Trim() != "" && Setup.Edition == Setup.eEdition.Enterprise )
			{
				//write to a txt file
				string tempFile = Path.GetTempFileName();
				StreamWriter sw = new System.IO.StreamWriter( tempFile );
				sw.Write( licenseKey );
				sw.Close();
				licenseKey = tempFile;
			}

			// Values are double-quoted except USEIIS, RECOVERY, SERVER and PROMPTROLLBACKCOST.
			// Each check box becomes 0 or 1 through Convert.ToInt16.
			parameter = "TARGETDIR=\"{0}\" STORAGEPATH=\"{1}\" OUTLOOKCHECK=\"{2}\" OTHERCHECK=\"{3}\" UPGRADE=\"{4}\" DBCODE=\"{5}\" OLDVER=\"{6}\" ALLUSERS=\"1\" LICENSEKEY=\"{7}\" USER=\"{8}\" COMPANY=\"{9}\" PROMPTROLLBACKCOST=P USEIIS={10} RECOVERY={11} CATALOGPATH=\"{12}\" SERVER={13} TCPPORT=\"{14}\" ADOBECHECK=\"{15}\"";
			parameter = string.Format( parameter, stepInstallPath.InstallationPath, S_StoragePath, Convert.ToInt16( stepOffice.AddInChecked ).ToString(), Convert.ToInt16( stepOffice.OfficeChecked ).ToString(), upgrade, stepCheck.DbCode, strOldVersion, EscapeMsiValue( licenseKey ), EscapeMsiValue( stepLicence.UserName ), EscapeMsiValue( stepLicence.Organization ), UseIIS, stepCheck.IsRecovery ? 1 : 0, stepStorage.CatalogIndexPath, Setup.IsServer ? 1 : 0, TcpPort, Convert.ToInt16( stepOffice.AdobeChecked ).ToString() );
			// Logged before the feature, connection string and storage credential properties are
			// added. The license is masked by replacing its escaped form with ***.
			LansaRelLog.Log( parameter.Replace( "LICENSEKEY=\"" + EscapeMsiValue( licenseKey ) + "\"", "LICENSEKEY=\"***\"" ), LansaRelLog.LogingType.Information );

			// Features add properties only when checked; unchecked ones are left out rather than
			// set to 0.
			if( stepFeature != null )
			{
				parameter += stepFeature.LansaRelChecked ? " FSCHECK=\"1\"" : ""; // the LansaRel
				parameter += stepFeature.EmailCaptureChecked ? " ECCHECK=\"1\"" : "";
			}

			// CONSTR is put in front of all other properties.
			parameter = "CONSTR=\"" + EscapeMsiValue( strConnStr ) + "\" " + parameter;
			//for the oracle storage password
			if( stepStorage.sUsername != "" )
			{
				// Storage credentials are appended only when a storage user name is set.
				parameter += string.Format( " STORAGEUSER=\"{0}\" STORAGEPSWD=\"{1}\"", EscapeMsiValue( stepStorage.sUsername ), EscapeMsiValue( stepStorage.sPswd ) );
			}

			return parameter;
		}

		/// <summary>
		/// Doubles each quote so the value stays inside its quoted property, e.g. a"b becomes a""b.
		/// A null value passes through unchanged.
		/// </summary>
		private static string EscapeMsiValue( string value )
		{
			return value == null ? value : value.Replace( "\"", "\"\"" );
		}

		/// <summary>
		/// FileSepher blocks until the installer exits, so base.OnFinish closes the wizard only
		/// afterwards.
		/// </summary>
		protected override void OnFinish()
		{
			LansaRelLog.Log( BoxConfirm.Text, LansaRelLog.LogingType.Information );
			if( repair )
			{
				Setup.SetRepairParameter( this.Wizard );
			}
			else
			{
				FileSepher();
			}
			base.OnFinish(); //to close the wizard
		}

		/// <summary>
		/// Hides the wizard, then starts each process and waits for it, so no two installers run at
		/// the same time.
		/// </summary>
		public void FileSepher() //when press Finish button,call install
		{
			string exePath = "msiexec.exe";
			this.Wizard.Hide();

			//patch - until Microsoft fixes this problem using the Feb2005 mpcs
			string lockbackRegKey = System.AppDomain.CurrentDomain.BaseDirectory + @"KB908002\lockbackRegKey.msi";
			string extensibilityMSM = System.AppDomain.CurrentDomain.BaseDirectory + @"KB908002\extensibilityMSM.msi";
			string extensibilityFullFile = System.AppDomain.CurrentDomain.BaseDirectory + @"KB908002\office2003-KB907417-FullFile-ENU.exe";
			// Each helper package under the base directory is installed with msiexec /i only if it
			// is present.
			if( System.IO.File.Exists( lockbackRegKey ) )
			{
				Process proc = new Process();
				proc.StartInfo = new ProcessStartInfo( exePath, "/i \"" + lockbackRegKey + "\"" );
				proc.Start();
				proc.WaitForExit();
			}
			if( System.IO.File.Exists( extensibilityMSM ) )
			{
				Process proc = new Process();
				proc.StartInfo = new ProcessStartInfo( exePath, "/i \"" + extensibilityMSM + "\"" );
				proc.Start();
				proc.WaitForExit();
			}
			if( System.IO.File.Exists( extensibilityFullFile ) )
			{
				try
				{
					// The update is applied only when this install root exists and its
					// Otkloadr.dll has a file version below 7.10.5077.0. Any error, such as a
					// missing value or DLL, skips it through the empty catch.
					RegistryKey k = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Microsoft\Office\11.0\Common\InstallRoot" );
					using( k )
					{
						if( k != null )
						{
							string installpath;
							if( System.IO.Directory.Exists( installpath = k.GetValue( "Path" ).ToString() ) )
							{
								FileVersionInfo fv = FileVersionInfo.GetVersionInfo( installpath + @"\Otkloadr.dll" );
								if( new Version( fv.FileVersion ) < new Version( "7.10.5077.0" ) )
								{
									// Extracts quietly into a new GUID-named temp folder, applies
									// OTKLOADR.msp as a patch with a basic UI if it was extracted,
									// then deletes the folder and its contents.
									string extractFolder = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + @"\";
									Process proc = new Process();
									proc.StartInfo = new ProcessStartInfo( extensibilityFullFile, "/t:\"" + extractFolder + "\" /c /q" );
									proc.Start();
									proc.WaitForExit();

									if( System.IO.File.Exists( extractFolder + "OTKLOADR.msp" ) )
									{
										proc = new Process();
										proc.StartInfo = new ProcessStartInfo( exePath, "/p \"" + extractFolder + "OTKLOADR.msp\" /qb" );
										proc.Start();
										proc.WaitForExit();
									}
									System.IO.Directory.Delete( extractFolder, true );
								}
							}
						}
					}
				}
				catch{}
			}

			//the dot net 2 Framework auto-uninstall 
			try
			{
				// Runs only when the check step reports the last version as installed, and only if
				// fsdotnet2fx.exe is in the executable's folder. Any failure is ignored.
				if( StepCheck.IsLastVersionInstalled )
				{
					string cleanDotNet2UpdateAdmin = System.IO.Path.GetDirectoryName( System.Windows.Forms.Application.ExecutablePath ) + @"\fsdotnet2fx.exe";
					if( System.IO.File.Exists( cleanDotNet2UpdateAdmin ) )
					{
						Process pr = Process.Start( cleanDotNet2UpdateAdmin, @"/q /u" );
						pr.WaitForExit();
					}
				}
			}
			catch
			{
			}

			// Built after the helper installers have finished. The /L switch writes the installer
			// log to the technical log path.
			string parameter = InitiateParameter();
			string installFile = System.AppDomain.CurrentDomain.BaseDirectory + RC.Globals.LansaRel + ".msi";
			string msiExec = string.Format( "/i \"{0}\" {1} /L \"{2}\"", installFile, parameter, LansaRelLog.TechnicalLogFilePath );
			Process p = new Process();
			p.StartInfo = new ProcessStartInfo( exePath, msiExec );
			
			p.Start();
			p.WaitForExit();
		}

		private void Step7_ShowStep(object sender, EventArgs e)
		{
			if( repair )
			{
				// In repair mode this finishes before the summary below is built.
				OnFinish();
			}
			BoxConfirm.Text = ""; // more can be added if we have another confirmation here
			StringBuilder sb = new StringBuilder();
			StepFeature stepFeature = this.Wizard.GetStep( "StepFeature" ) as StepFeature;
			if( stepFeature != null )
			{
				sb.AppendFormat( "{0}\r\n", stepFeature.Summary );
			}
			Step3 stepInstallPath = this.Wizard.GetStep( "Step3" ) as Step3;
			if( stepInstallPath != null )
			{
				sb.AppendFormat( "{0}\r\n", stepInstallPath.Summary );
			}
			// Office options are listed only when LansaRel is selected or when no feature step
			// exists.
			if( stepFeature == null || stepFeature.LansaRelChecked )
			{
				Step5 stepOffice = this.Wizard.GetStep( "Step5" ) as Step5;
				if( stepOffice != null )
				{
					sb.AppendFormat( "{0}\r\n", stepOffice.Summary );
				}
			}
			BoxConfirm.Text = sb.ToString();
			// Hidden only when none of the summary steps were found, since each found step adds at
			// least a line break.
			BoxConfirm.Visible = sb.Length > 0;
		}
	}
}
