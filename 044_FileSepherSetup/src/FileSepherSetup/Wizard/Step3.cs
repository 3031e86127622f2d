/*
 * Lets the user pick the installation folder. The path it shows comes from the saved path, from
 * the registry install root, or from a default under the system drive's Program Files. Each time
 * the page is shown, it rewires NextStep here and PreviousStep on Step5 and Step7 to match
 * StepFeature and StepCheck. On Next, it checks that the path is on a local disk and builds the
 * summary line. It then either confirms a new folder or looks for an earlier installation to offer
 * recovery through StepCheck. Finally it records the path so later displays reuse it.
 */
namespace FileSepherSetup.Wizard
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using System.Security.Principal;
	using System.Security.Permissions;
	using Microsoft.Win32;
	using System.IO;
	using System.Data;

	public class Step3 : BaseStep
	{

		#region Visual Studio Generated Layout and Code
		private System.Windows.Forms.TextBox TextPath;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.RadioButton RadioEveryBody;
		private System.Windows.Forms.RadioButton RadioJustMe;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnDiskCost;
		private System.ComponentModel.IContainer components;
		#endregion

		private string	summary;
		/// <summary>
		/// The designer checks RadioEveryBody before attaching its handler, so this stays LocalOnly
		/// until a radio actually changes.
		/// </summary>
		private SetupType	setuptype = SetupType.LocalOnly;
		private bool startup;
		private string defaultpath;
		private string SavedPath;
		/// <summary>
		/// Becomes true only at the end of a successful OnNext. Until then, SavedPath is null.
		/// </summary>
		public bool PathSaved;
		protected string UserName = "";
		protected string Password = "";

		//////////////////////////////////////////////////////////////////////
		// Public Properties
		//////////////////////////////////////////////////////////////////////

		public SetupType UseSetupType
		{
			get
			{
				return setuptype;
			}
		}

		public string Summary
		{
			get
			{
				return summary;
			}
		}

		public string InstallationPath
		{
			get
			{
				// Trims whitespace and trailing slashes, e.g. " D:\Apps\Lansa\ " becomes
				// "D:\Apps\Lansa".
				string s = TextPath.Text.Trim();
				return s.TrimEnd('\\', '/');
			}
		}

		public string DefaultPath
		{
			get
			{
				return defaultpath;
			}
		}

		public bool DirtyPath
		{
			get
			{
				bool bDirty	= false;
				// The path is dirty only when it differs from the default (ignoring case) and its
				// directory doesn't exist yet. Even then it is not dirty if it equals the path
				// already saved. For example, re-entering the page with an unchanged saved
				// "D:\New" gives false, so the user isn't asked twice.
				if(InstallationPath.ToLower() != DefaultPath.ToLower() && !System.IO.Directory.Exists(InstallationPath))
				{
					// The PathSaved check short-circuits before SavedPath.ToLower, which matters
					// because SavedPath is null until something is saved.
					bDirty = !PathSaved || !(InstallationPath.ToLower() == SavedPath.ToLower());
				}
				return bDirty;
			}
		}

		public Step3(bool startup)
		{
			this.startup = startup;
			InitializeComponent();
			InitiateText();
			// Takes the drive part of the system folder, e.g. "C:\Windows\system32" gives "C:";
			// with no system folder (not Windows) the path starts at the root.
			defaultpath = Environment.SystemDirectory.Length < 2 ? "" : Environment.SystemDirectory.Substring(0, 2);
			// For example, "C:" becomes "C:\Program Files\" followed by the product name.
			defaultpath = defaultpath + "\\Program Files\\" + RC.Globals.ProductName;
			if(startup)
			{
				StepCheck.RemoveSturtUp();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitiateText()
		{
			Description.Text		= RC.Step3.Description;
			label2.Text				= RC.Step3.Folder;
			btnBrowse.Text			= RC.Step3.Browse;
			btnDiskCost.Text		= RC.Step3.DiskCost;
			label3.Text				= RC.Step3.Label_EveryBody_Justme;
			RadioEveryBody.Text		= RC.Step3.RadioEveryBody;
			RadioJustMe.Text		= RC.Step3.RadioJustMe;
			StepTitle				= RC.Step3.Title;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.TextPath = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnDiskCost = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.RadioEveryBody = new System.Windows.Forms.RadioButton();
			this.RadioJustMe = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Location = new System.Drawing.Point(16, 8);
			this.Description.Name = "Description";
			this.Description.Size = new System.Drawing.Size(448, 32);
			this.Description.Text = "The installer will install LansaRel 1.0.42.0 to the following folder.To install" +
				" in this folder, click \"Next\". To install to a different folder, enter it below " +
				"or click \"Browse\".";
			// 
			// TextPath
			// 
			this.TextPath.Location = new System.Drawing.Point(24, 103);
			this.TextPath.Name = "TextPath";
			this.TextPath.Size = new System.Drawing.Size(328, 20);
			this.TextPath.TabIndex = 5;
			this.TextPath.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 79);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(320, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "LansaRel &Folder:";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(368, 103);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(80, 24);
			this.btnBrowse.TabIndex = 6;
			this.btnBrowse.Text = "B&rowse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// btnDiskCost
			// 
			this.btnDiskCost.Enabled = false;
			this.btnDiskCost.Location = new System.Drawing.Point(368, 127);
			this.btnDiskCost.Name = "btnDiskCost";
			this.btnDiskCost.Size = new System.Drawing.Size(80, 24);
			this.btnDiskCost.TabIndex = 7;
			this.btnDiskCost.Text = "&Disk Cost...";
			this.btnDiskCost.Visible = false;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(24, 135);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(320, 32);
			this.label3.TabIndex = 8;
			this.label3.Text = "Install LansaRel 1.0.42.0 for yourself, or for anyone who uses this computer:";
			this.label3.Visible = false;
			// 
			// RadioEveryBody
			// 
			this.RadioEveryBody.Checked = true;
			this.RadioEveryBody.Location = new System.Drawing.Point(40, 183);
			this.RadioEveryBody.Name = "RadioEveryBody";
			this.RadioEveryBody.Size = new System.Drawing.Size(104, 16);
			this.RadioEveryBody.TabIndex = 9;
			this.RadioEveryBody.TabStop = true;
			this.RadioEveryBody.Text = "&Everyone";
			this.RadioEveryBody.Visible = false;
			this.RadioEveryBody.CheckedChanged += new System.EventHandler(this.RadioEveryBody_CheckedChanged);
			// 
			// RadioJustMe
			// 
			this.RadioJustMe.Enabled = false;
			this.RadioJustMe.Location = new System.Drawing.Point(40, 215);
			this.RadioJustMe.Name = "RadioJustMe";
			this.RadioJustMe.Size = new System.Drawing.Size(104, 16);
			this.RadioJustMe.TabIndex = 9;
			this.RadioJustMe.Text = "Just &me";
			this.RadioJustMe.Visible = false;
			this.RadioJustMe.CheckedChanged += new System.EventHandler(this.RadioJustMe_CheckedChanged);
			// 
			// Step3
			// 
			this.Controls.Add(this.RadioEveryBody);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnDiskCost);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.TextPath);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.RadioJustMe);
			this.Name = "Step3";
			this.NextStep = "Step4";
			this.PreviousStep = "StepCheck";
			this.StepTitle = "Select Installation Folder";
			this.ShowStep += new System.EventHandler(this.Step3_ShowStep);
			this.Controls.SetChildIndex(this.RadioJustMe, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.TextPath, 0);
			this.Controls.SetChildIndex(this.btnBrowse, 0);
			this.Controls.SetChildIndex(this.btnDiskCost, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.RadioEveryBody, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private void Step3_ShowStep(object sender, System.EventArgs e)
		{
			// Starts from the saved path, falling back to the default.
			string	pathtoshow = SavedPath;
			if(!PathSaved)
				pathtoshow = DefaultPath;

			Step7 step7 = this.Wizard.GetStep("Step7") as Step7;
			StepFeature fStep = this.Wizard.GetStep("StepFeature") as StepFeature;
			// If the LansaRel feature is unchecked, this page leads directly to Step7.
			if(fStep != null && !fStep.LansaRelChecked)
			{
				NextStep = "Step7";
				step7.PreviousStep = "Step3";
			}
			else
			{
				Step5	step5	= this.Wizard.GetStep("Step5") as Step5;
				StepCheck sc = this.Wizard.GetStep("StepCheck") as StepCheck;
				// In ReadyForChange state, Step4 is skipped. Next goes to Step5 if it must show,
				// otherwise to Step7, and that step's Back points here.
				if(sc.State == StepCheck.CHECKSTATE.ReadyForChange)
				{
					if (step5.PageMustShow)
					{
						step5.PreviousStep = this.Name;
						NextStep = "Step5";
					}
					else
					{
						step7.PreviousStep = this.Name;
						NextStep = "Step7";
					}

					if(!PathSaved)
					{
						// The registry install root is used only when the user hasn't saved a
						// path. A missing "Path" value yields the default.
						RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORTEZA\\LansaRel\\InstallRoot");
						if(rk != null)
						{
							pathtoshow = (string)rk.GetValue("Path" , DefaultPath);
							rk.Close();
						}
					}
				}
				else
				{
					// The normal chain is Step4, then Step5 if it must show, then Step7. Each
					// later step's PreviousStep is set to the step before it.
					NextStep = "Step4";
					if (step5.PageMustShow)
					{
						step5.PreviousStep = "Step4";
						step7.PreviousStep = "Step5";
					}
					else
					{
						step7.PreviousStep = "Step4";
					}
				}
			}
			pathtoshow = pathtoshow.Trim();
			TextPath.Text = pathtoshow.TrimEnd('\\', '/');

			// In startup mode, Back goes to the license page instead of the designer's
			// "StepCheck".
			if(startup)
				PreviousStep = "Step2";
		}

		/// <summary>
		/// Resolves the shown path the same way as the ReadyForChange branch of ShowStep, without
		/// touching navigation.
		/// </summary>
		public void UpgradeMode()
		{
			string pathtoshow = SavedPath;
			if(!PathSaved)
			{
				pathtoshow = DefaultPath;
				RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORTEZA\\LansaRel\\InstallRoot");
				if(rk != null)
				{
					pathtoshow = (string)rk.GetValue("Path" , DefaultPath);
					rk.Close();
				}
			}
			pathtoshow = pathtoshow.Trim();
			TextPath.Text = pathtoshow.TrimEnd('\\', '/');
		}


		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			string	s	= this.Wizard.BrowseForFolder(RC.Step3.Title);
			// An empty result leaves the current text unchanged.
			if(s != "")
				TextPath.Text = s;
		}

		public bool IsValidInstallationDirectory(string directory)
		{
			try
			{
				// Only Local_Disk drives are accepted. The folder itself need not exist.
				BaseWizard.DriveType type = BaseWizard.DetermineDriveType(directory);
				if(type != BaseWizard.DriveType.Local_Disk)
				{
					MessageBox.Show(RC.Globals.InvalidPath, RC.Globals.LansaRel , MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				else
				{
					// Called for its exception. A malformed path throws here, and the handler
					// below shows the message and returns false.
					Directory.GetDirectoryRoot(directory);
					return true;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, RC.Globals.LansaRel , MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		protected override void OnNext()
		{
			string	s	= RC.Step3.InstallMode;

			// On an invalid path the wizard stays on this page and nothing is saved.
			if(!IsValidInstallationDirectory(InstallationPath))
				return;

			if (RadioJustMe.Checked)
				s += " - " + RadioJustMe.Text;

			if (RadioEveryBody.Checked)
				s += " - " + RadioEveryBody.Text;

			// For example, the install mode text followed by " - Everyone" when RadioEveryBody is
			// checked. Accelerator ampersands are stripped so the text reads cleanly in the
			// summary.
			summary = s.Replace("&", "") + "\r\n";

			if(DirtyPath)
			{
				string msg = string.Format(RC.Step3.DirtyPath, InstallationPath);
				DialogResult dr = MessageBox.Show(msg , RC.Globals.LansaRel , MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				// Any answer other than Yes keeps the user on this page with the path unsaved.
				if(dr != DialogResult.Yes)
				{
					return;
				}
			}
			else
			{
				// look for the configuration of an earlier installation; if its database connection works, offer recovery
				StepCheck sc = this.Wizard.GetStep("StepCheck") as StepCheck;
				// Skipped when recovery is already chosen or the latest version is installed.
				if(!sc.IsRecovery && !StepCheck.IsLastVersionInstalled)
				{
					string InstalledPath = InstallationPath + @"\";

					try
					{
						// Each config file is read independently. Only the first row of the first
						// table is used, and any read error is ignored.
						if(File.Exists(InstalledPath + @"Config\FileStorage.xml"))
						{
							DataSet ds		= new DataSet();
							ds.ReadXml(InstalledPath + @"Config\FileStorage.xml");
							if(ds.Tables[0].Rows.Count > 0)
							{
								sc.RecoveryStoragePath = ds.Tables[0].Rows[0]["FileStoragePath"].ToString();
							}
						}
					}
					catch{}
					try
					{
						if(File.Exists(InstalledPath + @"Config\Config.xml"))
						{
							DataSet ds		= new DataSet();
							ds.ReadXml(InstalledPath + @"Config\Config.xml");
							if(ds.Tables[0].Rows.Count > 0)
							{
								sc.RecoveryConStr = ds.Tables[0].Rows[0]["ConnectionString"].ToString();
							}
						}
					}
					catch{}

					// Recovery is offered only if a connection string was found, the storage
					// folder exists, and the decrypted string passes CheckConnectionStr.
					if(sc.RecoveryConStr != "" && Directory.Exists(sc.RecoveryStoragePath))
					{
						try
						{
							string tmpdecrypt = Setup.Decrypt(sc.RecoveryConStr);
							if(Setup.CheckConnectionStr(tmpdecrypt))
							{
								DialogResult dr = MessageBox.Show(RC.Step3.RecoveryFolderDetected , RC.Globals.LansaRel ,MessageBoxButtons.YesNo,MessageBoxIcon.Question);
								if(dr == DialogResult.Yes)
								{
									sc.IsRecovery		= true;
								}
							}
						}
						catch{}
					}
				}
			}
			// Saving the path makes later ShowStep calls display it and makes DirtyPath false for
			// the same path.
			SavedPath			= InstallationPath;
			PathSaved			= true;
			base.OnNext();
		}

		private void RadioEveryBody_CheckedChanged(object sender, System.EventArgs e)
		{
			setuptype = SetupType.EveryOne;
		}

		private void RadioJustMe_CheckedChanged(object sender, System.EventArgs e)
		{
			this.setuptype = SetupType.JustMe;
		}


		internal string GetDomain()
		{
			string domainName = null;
			IntPtr bufptr = IntPtr.Zero;
			uint level = 100;//WKSTA_INFO_100
			// Level 100 asks for WKSTA_INFO_100. A nonzero status means failure, and an empty
			// string is returned.
			uint err = Win32Api.NetWkstaGetInfo(IntPtr.Zero,level,ref bufptr);

			if(err !=0 )
			{
				return "";
			}
			// The LAN group name is copied into a managed string before NetApiBufferFree releases
			// the native buffer, so this order is required.
			domainName = Marshal.PtrToStringAuto(((Win32Api._WKSTA_INFO_100)Marshal.PtrToStructure(bufptr,typeof(Win32Api._WKSTA_INFO_100))).wki100_langroup);
			Win32Api.NetApiBufferFree(bufptr);
			return domainName;
		}
	}
}
