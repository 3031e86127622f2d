/*
 * Implements the wizard page that inspects the machine before installation and picks an install
 * path. Unless setup was relaunched with startup set, the constructor starts a background thread
 * running CheckComponents.Work. That thread probes services, bundled installer files and registry
 * recovery data, then posts Prepared back to the UI thread, which turns the results into page text
 * and an InstallationState. OnNext acts on that state: a new instance runs the bundled database
 * installer through PerformMsdeSetup, and an upgrade rewires the wizard steps that follow. DbCode
 * stays in step with a registry value through SaveCode and LoadCode.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.Threading;
using System.IO;
using System.Data;
using System.ServiceProcess;
using System.Xml;

namespace FileSepherSetup.Wizard
{
	/// <summary>
	/// Wizard page whose State, recovery data and DbCode are read by the wizard and by later steps
	/// once Prepared has run or the constructor has set them.
	/// </summary>
	public class StepCheck : BaseStep
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelProgress;
        private System.Windows.Forms.RadioButton RadioNo;
        private System.Windows.Forms.RadioButton RadioYes;
        private System.Windows.Forms.Label LabelNote;
        /// <summary>
        /// Mirrors the registry value handled by SaveCode and LoadCode. It is empty until one of
        /// them runs.
        /// </summary>
        private string dbcode;
        private bool useiis;
        private bool usesqlserver;
        /// <summary>
        /// Separate from checker.IsRecovery. Prepared sets it when the checker reports recovery
        /// data, and other code may change it through IsRecovery.
        /// </summary>
        private bool isrecovery;
        /// <summary>
        /// Runs checker.Work. It is only created when the page is not built for a startup relaunch.
        /// </summary>
        private Thread workerthread;

        #region DLLImport
        /// <summary>
        /// Win32 imports used by DoExitWin to enable the shutdown privilege and restart Windows.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", ExactSpelling=true)] 
		internal static extern IntPtr GetCurrentProcess(); 
		internal const int TOKEN_QUERY             = 0x00000008; 
		internal const int TOKEN_ADJUST_PRIVILEGES = 0X00000020; 
		internal const int SE_PRIVILEGE_ENABLED    = 0x00000002;
		internal const string SE_SHUTDOWN_NAME     = "SeShutdownPrivilege";

		[System.Runtime.InteropServices.DllImport("advapi32.dll", ExactSpelling=true, SetLastError=true)] 
		internal static extern bool OpenProcessToken(IntPtr h,int acc,ref IntPtr phtok); 
		[System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError=true)] 
		internal static extern bool LookupPrivilegeValue(string host, string name, ref long pluid); 
		/// <summary>
		/// Laid out with Pack=1 to match a TOKEN_PRIVILEGES block holding exactly one LUID and
		/// attribute pair, which is why Count is set to 1.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=1)]  
		internal struct TokPriv1Luid { 
			public int           Count; 
			public long          Luid; 
			public int           Attr; 
		} 
		[System.Runtime.InteropServices.DllImport("advapi32.dll", ExactSpelling=true, SetLastError=true)] 
		internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen); 
		[System.Runtime.InteropServices.DllImport("user32.dll", ExactSpelling=true, SetLastError=true)] 
		internal static extern bool ExitWindowsEx(int flg,int rea); 
		internal const int EWX_LOGOFF       = 0x00000000; 
		internal const int EWX_SHUTDOWN     = 0x00000001; 
		internal const int EWX_REBOOT       = 0x00000002; 
		internal const int EWX_FORCE        = 0x00000004; 
		internal const int EWX_POWEROFF     = 0x00000008; 
		internal const int EWX_FORCEIFHUNG  = 0x00000010; 
		#endregion

		#region SmartViewerSetup

		/// <summary>
		/// Holds the probe results shared between the worker thread and this page. It is read only
		/// after Work has posted Prepared.
		/// </summary>
		private CheckComponents checker=new CheckComponents();
        /// <summary>
        /// Starts as NotInstance. The constructor, Prepared, RadioYes_CheckedChanged and
        /// PerformMsdeSetup move it.
        /// </summary>
        private InstallationState state=InstallationState.NotInstance;

        public InstallationState State
        {
            get { return state; }
        }

        public bool LansaRelInstanceExist
        {
            get
            {
                return checker.LansaRelInstanceExist;
            }
        }

        public string DbCode
        {
            get
            {
                return dbcode;
            }
        }

        public bool IsRecovery
        {
            get { return isrecovery; }
            set { isrecovery=value; }
        }

        /// <summary>
        /// Passes straight through to the checker, so a value set here replaces what
        /// CheckRecoveryStatus found.
        /// </summary>
        public string RecoveryStoragePath
        {
            get
            {
                return checker.RecoveryStoragePath;
            }
            set
            {
                checker.RecoveryStoragePath = value;
            }
        }

        public string RecoveryConStr
        {
            get
            {
                return checker.RecoveryConStr;
            }
            set
            {
                checker.RecoveryConStr = value;
            }
        }

        public string RecoveryOldVer
        {
            get
            {
                return checker.RecoveryOldVer;
            }
        }

		/// <summary>
		/// With startup true, setup has been relaunched after the engine install, so the page skips
		/// all probing, assumes a new instance and stores the code at once.
		/// </summary>
		public StepCheck(bool startup,bool useiis,bool usesqlserver)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			InitiateText();

            // Work loops i from 0 to Items - 1, and only cases 1 to 4 do anything. With Items = 5,
            // that means exactly the four probes run.
            checker.Items=5;
            // The checker needs its parent so that Work can BeginInvoke Prepared on it.
            checker.parent=this;
            dbcode = "";
            this.useiis = useiis;
            this.usesqlserver = usesqlserver;
            
            if (startup)
            {
                state = InstallationState.NewInstance;
                SaveCode(RC.Globals.LansaRel);
            }
            else
            {
                // DbCode is loaded from the registry before the worker thread starts.
                LoadCode();
                // The handle is created here on the UI thread so the worker can post Prepared back
                // to it when the checks finish.
                IntPtr uihandle = this.Handle;
                workerthread = new Thread(checker.Work);
                workerthread.Start();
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
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

		/// <summary>
		/// Fills the page texts from the resource class. The designer-built controls must already
		/// exist, so this runs after InitializeComponent.
		/// </summary>
		private void InitiateText ()
		{
			Description.Text = RC.StepCheck.Description;
			labelProgress.Text = RC.StepCheck.labelProgress;
			StepTitle = RC.StepCheck.Title;
		}


		#region Interface part
    #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelProgress = new System.Windows.Forms.Label();
            this.RadioNo = new System.Windows.Forms.RadioButton();
            this.RadioYes = new System.Windows.Forms.RadioButton();
            this.LabelNote = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Location = new System.Drawing.Point(24, 8);
            this.Description.Name = "Description";
            this.Description.Size = new System.Drawing.Size(424, 32);
            // 
            // labelProgress
            // 
            this.labelProgress.Location = new System.Drawing.Point(28, 96);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(416, 80);
            this.labelProgress.TabIndex = 1;
            // 
            // RadioNo
            // 
            this.RadioNo.Location = new System.Drawing.Point(40, 112);
            this.RadioNo.Name = "RadioNo";
            this.RadioNo.TabIndex = 4;
            this.RadioNo.Text = "No";
            this.RadioNo.Visible = false;
            // 
            // RadioYes
            // 
            this.RadioYes.Checked = true;
            this.RadioYes.Location = new System.Drawing.Point(40, 136);
            this.RadioYes.Name = "RadioYes";
            this.RadioYes.TabIndex = 4;
            this.RadioYes.TabStop = true;
            this.RadioYes.Text = "Yes";
            this.RadioYes.Visible = false;
            this.RadioYes.CheckedChanged += new System.EventHandler(this.RadioYes_CheckedChanged);
            // 
            // LabelNote
            // 
            this.LabelNote.Location = new System.Drawing.Point(24, 200);
            this.LabelNote.Name = "LabelNote";
            this.LabelNote.Size = new System.Drawing.Size(416, 32);
            this.LabelNote.TabIndex = 5;
            // 
            // StepCheck
            // 
            this.Controls.Add(this.LabelNote);
            this.Controls.Add(this.RadioNo);
            this.Controls.Add(this.RadioYes);
            this.Controls.Add(this.labelProgress);
            this.Name = "StepCheck";
            this.NextStep = "Step3";
            this.PreviousStep = "Step2";
            this.ShowStep += new System.EventHandler(this.StepCheck_ShowStep);
            this.Controls.SetChildIndex(this.labelProgress, 0);
            this.Controls.SetChildIndex(this.RadioYes, 0);
            this.Controls.SetChildIndex(this.RadioNo, 0);
            this.Controls.SetChildIndex(this.LabelNote, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.ResumeLayout(false);

        }
		#endregion
		#endregion

		#region DataModification
		#region FileTransfer
		/// <summary>
		/// True when the upgrade code key exists under either the classes root or the local machine
		/// path. Any registry exception yields false, and the keys are closed on both paths.
		/// </summary>
		public static bool IsLastVersionInstalled
		{
            get
            {
                RegistryKey rootcode = null;
                RegistryKey codelm = null;

                try
                {
                    bool flag = false;

                    rootcode = Registry.ClassesRoot.OpenSubKey(RC.Globals.UpgradeRegistryPath + RC.Globals.UpgradeCode);
                    codelm = Registry.LocalMachine.OpenSubKey(RC.Globals.UpgradeRegistryPathLocalMachine + RC.Globals.UpgradeCode);

                    flag = rootcode != null || codelm != null;

                    if (rootcode != null) rootcode.Close();
                    if (codelm != null) codelm.Close();

                    return flag;
                }
                catch
                {
                    if (rootcode != null) rootcode.Close();
                    if (codelm != null) codelm.Close();
                    return false;
                }
            }
		}
		#endregion

		#region DatabaseCreation
		#region MsSql Operation
		/// <summary>
		/// Once a previous version is detected, Back is disabled when the page is shown, so the
		/// user cannot leave the upgrade path.
		/// </summary>
		private void StepCheck_ShowStep(object sender, System.EventArgs e)
		{
			if (IsLastVersionInstalled)
			{
				Wizard.BackEnabled=false;
			}
		}

        /// <summary>
        /// Tells the wizard whether to show this page. It is always shown when a previous version
        /// exists. Otherwise it is hidden when SQL Server is chosen without recovery data, when an
        /// instance exists without recovery data, or when no instance exists and no bundled
        /// installer file was found. Example: usesqlserver false, no instance, SQLEXPR.EXE present
        /// gives true.
        /// </summary>
        public bool PageMustShow()
        {
            if (!IsLastVersionInstalled)
            {
                if (usesqlserver && !checker.IsRecovery)
                {
                    return false;
                }

                if (checker.LansaRelInstanceExist)
                {
                    if (!checker.IsRecovery)
                    {
                        return false;
                    }
                }
                else
                {
                    if (!checker.MsdeDirectoryExist)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Runs on the UI thread after Work finishes. The order of checks sets priority: a previous
        /// version means an upgrade; then no instance combined with no bundled installer or SQL
        /// Server chosen means NotInstance; then no instance with an installer means NewInstance.
        /// An existing instance means OldInstance, or NotInstance when SQL Server is chosen.
        /// </summary>
        public void Prepared()
        {
            RadioNo.Visible = false;
			RadioYes.Visible=false;

			if (IsLastVersionInstalled)
			{
				RadioNo.Visible=false;
				RadioYes.Visible=false;
			
				Description.Text=RC.StepCheck.LansaRelOldVersionExist;
				labelProgress.Text=RC.StepCheck.WantToUpgrade;
				state=InstallationState.Upgrate;

				LansaRelLog.Log (RC.Logs.OldVersion,LansaRelLog.LogingType.Information);
			}
			else
			{
				if (!checker.LansaRelInstanceExist)
				{
					if (!checker.MsdeDirectoryExist || usesqlserver)
					{
						state=InstallationState.NotInstance;
						Description.Text=RC.StepCheck.ClickNext;
                        // Recovery text replaces the click-next text. The stored connection string
                        // is decrypted and test-connected, and the result only changes the message
                        // shown. isrecovery is set true either way.
                        if (checker.IsRecovery)
                        {
                            Description.Text = RC.StepCheck.RecoveryModeDetected;
                            string dec=Setup.Decrypt(checker.RecoveryConStr);
                            if (Setup.CheckConnectionStr(dec))
                            {
                                labelProgress.Text = RC.StepCheck.WantToRecover;
                            }
                            else
                            {
                                labelProgress.Text = RC.StepCheck.ConnectionToRecoveryDataFail;
                            }
                            isrecovery = true;

                        }
                        else
                        {
                            // Without recovery data there is nothing more to say, so the progress
                            // label is hidden.
                            labelProgress.Visible = false;
                        }

						LansaRelLog.Log (RC.Logs.MSDEDirectoryNotExist,LansaRelLog.LogingType.Information);
					}
					else
					{
						Description.Text=RC.StepCheck.LansaRelInstanceNew;
						labelProgress.Text = RC.StepCheck.ClickNext;

						LansaRelLog.Log (RC.Logs.NewInstance,LansaRelLog.LogingType.Information);
						state=InstallationState.NewInstance;
					}
				}
				else
				{
					Description.Text=RC.StepCheck.LansaRelInstanceExist;
                    // Same recovery message logic as the no-instance branch. Here labelProgress
                    // stays visible and gets the click-next text when no recovery data exists.
                    if (checker.IsRecovery)
                    {
                        Description.Text = RC.StepCheck.RecoveryModeDetected;
                        string dec=Setup.Decrypt(checker.RecoveryConStr);
                        if (Setup.CheckConnectionStr(dec))
                        {
                            labelProgress.Text = RC.StepCheck.WantToRecover;
                        }
                        else
                        {
                            labelProgress.Text = RC.StepCheck.ConnectionToRecoveryDataFail;
                        }
                        isrecovery = true;
                    }
                    else
                    {
                        labelProgress.Text = RC.StepCheck.ClickNext;

                    }
                    if (usesqlserver)
                    {
                        state = InstallationState.NotInstance;
                    }
                    else
                    {
                        state = InstallationState.OldInstance;
                    }

                    LansaRelLog.Log (RC.Logs.ExistingInstance,LansaRelLog.LogingType.Information);
				}
			}
		}

		/// <summary>
		/// Swaps between paired states as the Yes button toggles: Yes turns Reinstall into Upgrate
		/// and NotInstance into NewInstance, and No reverses both. OldInstance is left unchanged.
		/// </summary>
		private void RadioYes_CheckedChanged(object sender, System.EventArgs e)
		{
			if (RadioYes.Checked)
			{
				if (state==InstallationState.Reinstall)
				{
					state=InstallationState.Upgrate;
				}
				else
				{
					if (state==InstallationState.NotInstance)
					{
						state=InstallationState.NewInstance;
					}
				}
			}
			else
			{
				if (state==InstallationState.Upgrate)
				{
					state=InstallationState.Reinstall;
				}
				else
				{
					if (state==InstallationState.NewInstance)
					{
						state=InstallationState.NotInstance;
					}
				}
			}
		}

		/// <summary>
		/// New is an alias with the same underlying value as Upgrate, so the two compare equal and
		/// switch statements cannot list both.
		/// </summary>
		public enum InstallationState
		{
			Upgrate,
			Reinstall,
			OldInstance,
			NewInstance,
			NotInstance,
			New = Upgrate
		}

		/// <summary>
		/// ReadyForChange is the reinstall over the installed product, where its folders are kept.
		/// </summary>
		public static class CHECKSTATE
		{
			public const InstallationState ReadyForChange = InstallationState.Reinstall;
		}


		/// <summary>
		/// Opens this process's token, enables the shutdown privilege on it, and then asks Windows
		/// to exit with the given flags. The return values of these calls are not checked. For
		/// example, EWX_REBOOT | EWX_FORCE passes 0x2 | 0x4 = 6.
		/// </summary>
		private void DoExitWin (int flg) 
		{ 
			TokPriv1Luid tp; 
 
			IntPtr hproc = GetCurrentProcess(); 
			IntPtr htok = IntPtr.Zero; 
			OpenProcessToken (hproc, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok); 
			tp.Count = 1; 
			tp.Luid = 0; 
			tp.Attr = SE_PRIVILEGE_ENABLED; 
			LookupPrivilegeValue (null, SE_SHUTDOWN_NAME, ref tp.Luid); 
			AdjustTokenPrivileges (htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero); 
			ExitWindowsEx (flg, 0); 
		} 
		#endregion
		#endregion

		/// <summary>
		/// Installs the bundled engine and maps its exit code to a state and a result. It returns
		/// true to continue the wizard and false to end it. It blocks the calling UI thread until
		/// the installer exits, because it joins the worker thread straight away.
		/// </summary>
		protected bool PerformMsdeSetup()
		{
			MessageBoxButtons button;
            MessageBoxIcon icon;
            string s;
            DialogResult result;

            CheckComponents checkertemp = new CheckComponents();

			// The Run entry is written before installing, so a restart during or after the install
			// relaunches setup with -startup.
			AddSturtUp ();

			// Records whether the Startup shortcut already existed. Only a shortcut that appears
			// during the install is removed afterwards.
			string[] startupfiles = null;
			string startupfolder = "";
			try
			{
				DirectoryInfo commondata = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
				// The Startup folder path is built from the parent of the common application data
				// folder.
				startupfolder = commondata.Parent.FullName + "\\Start Menu\\Programs\\Startup";
				startupfiles = Directory.GetFiles(startupfolder, "Service Manager.lnk");
			}
			catch
			{
			}
			
			Thread msdeThread = new Thread (checkertemp.MSDE);

			msdeThread.Start();
			msdeThread.Join ();

			// remove the startup shortcut left by the engine installation
			try
			{
				// If the lookup above failed, startupfiles is null. The resulting exception lands
				// in the empty catch, and nothing is deleted.
				if (startupfiles.Length == 0)
				{
					File.Delete(startupfolder + "\\Service Manager.lnk");
				}
			}
			catch
			{
			}
			
            // Code stays 0 when no installer ran, for example when the instance service already
            // exists. In that case the state is left unchanged and the method still returns true.
            if (checkertemp.MsdeInstaled && (checkertemp.Code == 0))
            {
                state = InstallationState.NewInstance;
                SaveCode(RC.Globals.LansaRel);
            }

            if (checkertemp.Code != 0)
            {
                // Code -1 ends setup and removes the relaunch entries.
                if (checkertemp.Code == -1)
                {
                    RemoveSturtUp();
                    return false;
                }
                else
                {
                    // For this code, Windows is restarted at once. The Run entry is kept so setup
                    // resumes with -startup.
                    if (checkertemp.Code == 1641)
                    {
                        DoExitWin(EWX_REBOOT | EWX_FORCE);
                        return false;
                    }
                }
				
				string slog = Win32Api.FormatMessage((UInt32)checkertemp.Code);
				LansaRelLog.Log (slog,LansaRelLog.LogingType.Fail);

                // For this code, the code is saved and an OK-only restart prompt is shown. The OK
                // branch below returns false and keeps the Run entry.
                if (checkertemp.Code==3010)
                {
                    SaveCode (RC.Globals.LansaRel);

                    s = "Please restart your system.";
                    button = MessageBoxButtons.OK;
                    icon = MessageBoxIcon.Exclamation;
                }
                else
                {
                    s = "Do you want to continue?";
                    button = MessageBoxButtons.YesNo;
                    icon = MessageBoxIcon.Question;
                }

                // The formatted system message and the question are joined with no separator.
                result = MessageBox.Show(slog + s, RC.Globals.LansaRel, button, icon);

                // No removes the relaunch entries and stops. Yes sets NotInstance and falls
                // through to the cleanup below, then returns true.
                if (result == DialogResult.No)
                {
                    RemoveSturtUp();
                    return false;
                }
                else
                {
                    if (result == DialogResult.OK)
                    {
                        return false;
                    }
                    else
                    {
                        state = InstallationState.NotInstance;
                    }
                }

            }


			RemoveSturtUp ();
			
			return true;
		}

		/// <summary>
		/// A new instance runs the engine setup first. On success, Step2 and Step3 are linked to
		/// each other, and the wizard continues to the designer-set NextStep. On failure, the
		/// wizard is marked finished and sent to the finish step.
		/// </summary>
		protected override void OnNext()
		{
            if (State == InstallationState.NewInstance)
            {
                Wizard.NextEnabled = false;
                Wizard.Cursor = Cursors.WaitCursor;

                if (PerformMsdeSetup())
                {
                    LansaRelLog.Log(RC.Logs.SQLInstanceInstalled);

                    Step3 step3 = Wizard.GetStep("Step3") as Step3;
                    Step2 step2 = Wizard.GetStep("Step2") as Step2;

                    step2.NextStep = "Step3";
                    step3.PreviousStep = "Step2";
                    Wizard.NextEnabled = true;
                    Wizard.Cursor = Cursors.Default;
                }
                else
                {
                    IsFinished = true;
                    NextStep = FinishStep;

                    Wizard.AllowClose = AllowClose.AskIfNotFinish;
                    Wizard.NextEnabled = true;
                    Wizard.Cursor = Cursors.Default;

                    base.OnFinish();

                    return;
                }

            }
            else
            {
                // An upgrade reuses Step3's install path in Step4 and routes to the first of
                // Step4, Step5 or Step7 whose PageMustShow is true.
                if (state == InstallationState.Upgrate)
                {
                    Step5 step5 = Wizard.GetStep("Step5") as Step5;
                    Step7 step7 = Wizard.GetStep("Step7") as Step7;
                    Step4 step4 = Wizard.GetStep("Step4") as Step4;
                    Step3 step3 = Wizard.GetStep("Step3") as Step3;
                    step4.UpgradeMode(step3.InstallationPath);

                    StepLicense splic = Wizard.GetStep("StepLicense") as StepLicense;
                    // With an expired or older license, the license page is inserted between this
                    // page and the chosen step. This branch returns before the feature page can be
                    // inserted.
                    if (Setup.IsExpired || Setup.oldIsPersopnal || Setup.oldIs2004)
                    {						
                        NextStep = "StepLicense";
                        splic.PreviousStep = this.Name;

                        if (step4.PageMustShow)
                        {
                            step4.PreviousStep = "StepLicense";
                            splic.NextStep = "Step4";

                        }
                        else
                        {
                            if (step5.PageMustShow)
                            {
                                step5.PreviousStep = "StepLicense";
                                splic.NextStep = "Step5";
                            }
                            else
                            {
                                step7.PreviousStep = "StepLicense";
                                splic.NextStep = "Step7";
                            }
                        }

                        base.OnNext();
                        return;
                    }
                    else
                    {
                        if (step4.PageMustShow)
                        {
                            step4.PreviousStep = this.Name;
                            NextStep = "Step4";
                        }
                        else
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
                        }
                    }
                    // The feature page is spliced in only when it exists and the application is
                    // supported. The previously chosen next page becomes the feature page's
                    // successor.
                    StepFeature sfeature = Wizard.GetStep("StepFeature") as StepFeature;
                    if (sfeature != null)
                    {
                        splic.EmailCaptureSupported = Setup.IsApplicationSupported();
                        if (splic.EmailCaptureSupported)
                        {
                            BaseStep nextPage = Wizard.GetStep(NextStep);

                            NextStep = "StepFeature";
                            sfeature.PreviousStep = this.Name;
                            sfeature.NextStep = nextPage.Name;

                            nextPage.PreviousStep = "StepFeature";
                        }
                    }
                }
            }
            base.OnNext();
        }

		/// <summary>
		/// The Run value relaunches setup with -startup and the same -iis and -sqlserver switches.
		/// The LansaRel subkey keeps the license user, organization and key, one per line.
		/// </summary>
		public void AddSturtUp ()
		{
			// All failures are swallowed. This includes a missing license step, which throws
			// before the license subkey is written.
			try
			{
				StepLicense splic = Wizard.GetStep("StepLicense") as StepLicense;
				string runCommand;
				string ret="";

				RegistryKey lmk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run",true);

				if (lmk!=null)
				{
					// Builds a command such as "<base dir><friendly name>" -startup -iis when only
					// useiis is true.
					runCommand = "\"";
					runCommand += AppDomain.CurrentDomain.BaseDirectory;
					runCommand += AppDomain.CurrentDomain.FriendlyName;
					runCommand += "\" -startup";

					if (useiis)
					{
						runCommand+=" -iis";
					}

					if (usesqlserver)
					{
						runCommand+=" -sqlserver";
					}

					lmk.SetValue ("LansaRel Setup",runCommand);
					lmk.Flush();

					lmk.Close ();
				}

				ret+=splic.UserName;
				ret+="\n"+splic.Organization;
				ret+="\n"+splic.LicenseKey;
				
				lmk=Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run\\LansaRel");
				lmk.SetValue ("",ret);
				lmk.Close ();
			}
			catch
			{
			}
		}


		/// <summary>
		/// Static, so it can be called without a page instance. DeleteValue with false ignores a
		/// missing value.
		/// </summary>
		public static void RemoveSturtUp ()
		{
			try
			{
				RegistryKey lmk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run",true);
				lmk.DeleteValue("LansaRel Setup",false);
				lmk.Flush();
				
				lmk.Close ();
			}
			catch
			{
			}
			// Sits outside the try. With throwOnMissingSubKey false, a missing subkey is ignored,
			// but other registry errors reach the caller.
			Registry.LocalMachine.DeleteSubKey ("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run\\LansaRel",false);
		}


		
		/// <summary>
		/// Sets dbcode before touching the registry, so DbCode changes even when the write fails.
		/// The value is written only if the Setup key already exists, because the key is opened and
		/// never created.
		/// </summary>
		public void SaveCode(string Code)
		{
			dbcode=Code;
			string registryrootpath="SOFTWARE\\Microsoft\\Microsoft SQL Server\\LANSAREL\\Setup";
	
			try
			{
				using (RegistryKey rootCode = Registry.LocalMachine.OpenSubKey(registryrootpath,true))
				{
					if (rootCode!=null) rootCode.SetValue ("LansaRel",Code);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Resets dbcode to empty first. It stays empty when the key or value is missing or reading
		/// fails.
		/// </summary>
		public void LoadCode()
		{
			string registryrootpath="SOFTWARE\\Microsoft\\Microsoft SQL Server\\LANSAREL\\Setup";
	
			dbcode="";
			
			try
			{
				using (RegistryKey rootCode = Registry.LocalMachine.OpenSubKey(registryrootpath))
				{
					if (rootCode!=null) dbcode = rootCode.GetValue ("LansaRel","").ToString ();
				}
			}
			catch
			{
			}
		}
		#endregion
		#endregion


	}

    #region CheckComponents
    /// <summary>
    /// Probes the machine and runs the bundled installer. Its fields are written on worker threads
    /// and read by StepCheck afterwards.
    /// </summary>
    internal class CheckComponents
    {
        /// <summary>
        /// Number of loop steps in Work. Step 0 does nothing, so 5 covers all four probes.
        /// </summary>
        public int Items;
        public StepCheck parent;
        private bool lansarelinstanceexist;
        private bool msdedirectoryexist;
        private bool mssqlexist;
        private bool msdeInstaled;
        /// <summary>
        /// Exit code of the last installer run. It stays 0 when MSDE skips installation.
        /// </summary>
        private int code;
        private bool isrecovery;
        private string recoveryconstr = "";
        private string recoverystoragepath = "";
        private string recoveryoldver = "";

        public bool LansaRelInstanceExist
        {
            get
            {
                return lansarelinstanceexist;
            }
        }

        public bool MsdeDirectoryExist
        {
            get
            {
                return msdedirectoryexist;
            }
        }

        public bool MsSQLExist
        {
            get
            {
                return mssqlexist;
            }
        }

        public bool MsdeInstaled
        {
            get
            {
                return msdeInstaled;
            }
        }

        public int Code
        {
            get
            {
                return code;
            }
        }

        public bool IsRecovery
        {
            get
            {
                return isrecovery;
            }
        }

        public string RecoveryConStr
        {
            get
            {
                return recoveryconstr;
            }
            set
            {
                recoveryconstr = value;
            }
        }

        public string RecoveryStoragePath
        {
            get
            {
                return recoverystoragepath;
            }
            set
            {
                recoverystoragepath = value;
            }
        }

        public string RecoveryOldVer
        {
            get
            {
                return recoveryoldver;
            }
        }

        /// <summary>
        /// Each probe writes its own field. Prepared is posted only after all of them, so the UI
        /// never sees a partial result.
        /// </summary>
        public void Work()
        {
            for (int i = 0; i < Items; i++)
            {
                switch (i)
                {
                    case 1:
                        lansarelinstanceexist = ServiceExist("MSSQL$" + RC.Globals.InstanceName);
                        break;
                    case 2:
                        msdedirectoryexist = (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\SQLEXPR32.EXE") ||
                                              File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\SQLEXPR.EXE") ||
                                              File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\msde.msi")
                                              );
                        break;
                    case 3:
                        mssqlexist = ServiceExist("MSSQLSERVER");
                        break;
                    case 4:
                        CheckRecoveryStatus();
                        break;
                }
            }

            // Prepared sets control text, so it is posted to the UI thread that owns the page.
            parent.BeginInvoke(new MethodInvoker(parent.Prepared));
        }

        /// <summary>
        /// Leaves running or pending services alone and starts any other status. Exceptions are
        /// rethrown, so MSDE can report them and leave msdeInstaled false.
        /// </summary>
        public static bool StartService(string srv)
        {
            try
            {
                ServiceController ctlr = new ServiceController(srv);
                switch (ctlr.Status)
                {
                    case ServiceControllerStatus.Running:
                        break;
                    case ServiceControllerStatus.StartPending:
                        break;
                    case ServiceControllerStatus.StopPending:
                        break;
                    default:
                        ctlr.Start();
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Counts a service as existing when its display name can be read. A stopped service is
        /// also started here. A pending state returns false, and a lookup failure returns false
        /// through the empty catch.
        /// </summary>
        private static bool ServiceExist(string srv)
        {
            try
            {
                ServiceController ctlr = new ServiceController(srv);
                if (ctlr.DisplayName != null)
                {
                    switch (ctlr.Status)
                    {
                        case ServiceControllerStatus.Running:
                            break;
                        case ServiceControllerStatus.StartPending:
                        case ServiceControllerStatus.StopPending:
                            return false;
                        default:
                            ctlr.Start();
                            break;
                    }

                    return true;
                }
            }
            catch
            {
            }

            return false;
        }


        /// <summary>
        /// Recursively deletes the instance folder under Program Files before installing, ignoring
        /// any error.
        /// </summary>
        protected void MsdePreSetup(string sInstance)
        {
            string sProgramsDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            sProgramsDir = sProgramsDir + "\\Microsoft SQL Server\\" + sInstance;
            try
            {
                if (Directory.Exists(sProgramsDir))
                {
                    Directory.Delete(sProgramsDir, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on its own thread from PerformMsdeSetup. It installs only when a bundled installer
        /// is present and the instance service does not exist. Note that ServiceExist starts an
        /// existing stopped instance as a side effect.
        /// </summary>
        public void MSDE()
        {
            string arg;
            string instance="MSSQL$" + RC.Globals.InstanceName;

            msdeInstaled = false;

            MsdePreSetup(instance);

            string msde2005path = Path.GetDirectoryName(Application.ExecutablePath) + "\\SQLEXPR32.EXE";
            string installerPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\SQLEXPR.EXE";
            string msdepath = Path.GetDirectoryName(Application.ExecutablePath) + "\\msde.msi";

            // Is using MSDE or SQLExpress
            if ((File.Exists(installerPath) || (File.Exists(msde2005path)) || (File.Exists(msdepath))) && (!ServiceExist(instance)))
            {
                
                if (File.Exists(installerPath) || File.Exists(msde2005path))
                {
                    // SQLEXPR32.EXE takes priority over SQLEXPR.EXE. Both get switches for a
                    // basic-UI, engine-only install using mixed authentication.
                    if (File.Exists(msde2005path)) { installerPath = msde2005path; };
                    arg = string.Format(@"INSTANCENAME={0} SECURITYMODE=SQL SAPWD=""{1}"" ADDLOCAL=SQL_Engine DISABLENETWORKPROTOCOLS=1 /qb", RC.Globals.InstanceName, RC.Globals.LansaRel);
                }
                else
                {
                    // The .msi package is installed through msiexec with a basic UI.
                    installerPath = "msiexec.exe";
                    arg = "/i \"" + msdepath + "\" /qb";
                }

                Process proc = new Process();
                proc.StartInfo = new ProcessStartInfo(installerPath, arg);

                proc.Start();
                proc.WaitForExit();
            
                code = proc.ExitCode;
                // The instance counts as installed only when the exit code is 0 and the service
                // could then be started.
                if (code == 0)
                {
                    try
                    {
                        StartService(instance);
                        msdeInstaled = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }

                
            }
            
        }

        /// <summary>
        /// Loads an XML file into a DataSet with DTDs ignored and no XmlResolver, so no external
        /// resources are fetched while parsing.
        /// </summary>
        private static DataSet ReadDataSet(string path)
        {
            DataSet dset = new DataSet ();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(path, settings))
            {
                dset.ReadXml (reader);
            }
            return dset;
        }

        /// <summary>
        /// Reads recovery data from the install root key. A binary RecoveryData value takes
        /// priority. Without it, the Path1 folder's config files and the PID value are used.
        /// </summary>
        private void CheckRecoveryStatus()
        {
            using (RegistryKey installroot = Registry.LocalMachine.OpenSubKey ("SOFTWARE\\TORTEZA\\LansaRel\\InstallRoot"))
            {
                if (installroot != null)
                {
                    byte []recoveryData=(byte []) installroot.GetValue ("RecoveryData");
                    if (recoveryData!=null)
                    {
                        // New Recovery explained
                        string decresult="";
                        for (int i=0;i<recoveryData.Length;i++)
                        {
                            // Each byte is shifted down by one and appended as a character,
                            // building the pipe-separated record.
                            decresult+=Convert.ToChar (recoveryData[i]-1);
                        }
                        isrecovery=true;

                        // With a record like path\|a|conn|ver, the storage path becomes path
                        // without the trailing backslash, conn becomes the connection string, and
                        // ver becomes the old version. Missing fields throw IndexOutOfRange, which
                        // is caught, so the defaults stay.
                        string [] result=decresult.Split ('|');
                        recoverystoragepath=result[0].TrimEnd ('\\');
                        try
                        {
                            recoveryconstr=result[2];
                        }
                        catch
                        {

                        }
                        try
                        {
                            recoveryoldver=result[3];
                        }
                        catch
                        {

                        }
                        
                    }
                    else
                    {
                        // Old Recovery explained
                        object path1Value=installroot.GetValue ("Path1");
                        if (path1Value!=null)
                        {
                            string installpath=(string) path1Value;
							try
							{
								// Path1 is joined directly with Config\, so the stored path must
								// end with a separator for these files to be found.
								if (File.Exists (installpath + "Config\\FileStorage.xml"))
								{
									DataSet dset=ReadDataSet (installpath + "Config\\FileStorage.xml");
									// Only the first row of the first table is read. A file with
									// no tables throws, and the catch leaves the path empty.
									if (dset.Tables[0].Rows.Count>0)
									{
										recoverystoragepath=dset.Tables[0].Rows[0]["FileStoragePath"].ToString ();
									}
								}
							}
							catch
							{
							}
							try
							{
								recoveryconstr=(string) installroot.GetValue ("PID");
							}
							catch
							{

							}
							// The Config.xml connection string is used only when PID gave an empty
							// string.
							if (recoveryconstr=="")
							{
								try
								{
									if (File.Exists (installpath + "Config\\Config.xml"))
									{
										DataSet dset=ReadDataSet (installpath + "Config\\Config.xml");
										if (dset.Tables[0].Rows.Count>0)
										{
											recoveryconstr=dset.Tables[0].Rows[0]["ConnectionString"].ToString ();
										}
									}
								}
								catch
								{
								}
							}
							// The old format counts as recovery when either a connection string or
							// a storage path was found.
							if ((recoveryconstr!="") || (recoverystoragepath!=""))
							{
								isrecovery=true;
							}
                        }
                    }
                }
            }
        }
    }
    #endregion
}
