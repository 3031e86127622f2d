/*
 * Wizard page that collects the document storage folder and the catalog index folder, checks them
 * and gathers network credentials when storage is on a share. When the page is shown,
 * Step4_ShowStep picks the next page from the StepCheck state and Step5.PageMustShow, and fills
 * default paths on the first showing only. On an upgrade it instead locks the fields and advances
 * at once, using the paths UpgradeMode read from the old configuration. OnNext validates the
 * storage path and then the catalog path, asks for credentials when NeedPassword is above zero,
 * settles any conflict with a recovery storage path, and records SavedPath before moving on.
 * NeedPassword is shared state: the validation methods set it and OnNext reads it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Management;
using System.Security.Principal;
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;
using Microsoft.Win32;

namespace FileSepherSetup.Wizard
{
	/// <summary>
	/// The wizard page for the storage and catalog index paths.
	/// </summary>
	public class Step4 : BaseStep
	{

        /// <summary>
        /// Folder name added to the installation path for the default storage folder; an
        /// installation path of C:\App gives C:\App\Document Storage.
        /// </summary>
        private const string DocumentStorage = "Document Storage";
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.TextBox TextBoxStorage;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set once the defaults are filled in, so coming back to this page keeps the user's edits
		/// instead of resetting them.
		/// </summary>
		private bool PathChanged = false;
		/// <summary>
		/// True only when the storage path differs from DefaultPath (ignoring case), does not exist
		/// on disk yet, and either OnNext has never saved a path or the saved one differs from the
		/// current text.
		/// </summary>
		public bool DirtyPath
		{
			get
			{
				bool bRet = false;
				if( 
                    StoragePath.ToLower() != DefaultPath.ToLower() &&
					!System.IO.Directory.Exists( StoragePath ) 
					)
				{
					bRet = 
                        !PathSaved ||
						StoragePath.ToLower() != SavedPath.ToLower();
				}
				return bRet;
			}
		}

        /// <summary>
        /// DefaultPath is built in Step4_ShowStep; SavedPath and PathSaved are set only after
        /// OnNext passes all its checks.
        /// </summary>
        private string DefaultPath;
        private string SavedPath;
        private bool PathSaved;
        /// <summary>
        /// 0 means no credentials are needed, 1 a mapped network drive whose path is converted to
        /// UNC for the credential dialog, and 2 a UNC path that is passed as typed.
        /// </summary>
        private int NeedPassword=0;
        private System.Windows.Forms.Button btnBrowseCatalog;
        private System.Windows.Forms.TextBox TextBoxCatalog;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;

        /// <summary>
        /// Filled either from the account stored in the old configuration by UpgradeMode or from
        /// the credential dialog, and handed back to that dialog as its starting values.
        /// </summary>
        public string sUsername = "";
        public string sPswd = "";

		/// <summary>
		/// Resolves a local drive name such as "Z:" to the remote name it is connected to, writing
		/// the result into remoteName.
		/// </summary>
		[DllImport("mpr.dll", EntryPoint = "WNetGetConnectionA")]
		private static extern int WNetGetConnection(
			string localName,
			StringBuilder remoteName,
			ref int remoteNameLength);

        /// <summary>
        /// Error codes for comparison with Marshal.GetLastWin32Error; the shown code compares only
        /// against ERROR_ACCESS_DENIED.
        /// </summary>
        public enum NET_API_ERR : uint
        {
            NERR_Success = 0,
            NERR_BASE = 2100,
            NERR_InvalidComputer = 2351,
            NERR_UserNotFound = 2221,
            ERROR_ACCESS_DENIED = 5,
            ERROR_MORE_DATA = 234,
            ERROR_INSUFFICIENT_BUFFER = 122,//The data area passed to a system call is too small
            ERROR_PRIVILEGE_NOT_HELD = 1314//A required privilege is not held by the client.
        }

        /// <summary>
        /// Called twice in GetGlobalID: first with null buffers to learn the sizes, then with
        /// buffers of those sizes.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern bool LookupAccountName
        (
            string ServerName,
            string AccountName,
            IntPtr sidPtr,
            ref int cbSid,
            System.Text.StringBuilder DomainName,
            ref int cbDomainName,
            out int use
        );

        /// <summary>
        /// Writes into pstr a pointer to the text form of the SID at psid.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool ConvertSidToStringSid(IntPtr psid, ref IntPtr pstr);

        /// <summary>
        /// Wizard page constructor.
        /// </summary>
		public Step4()
		{
			InitializeComponent();

			// Runs after InitializeComponent because it writes to labels that call creates.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Applies the localized texts.
		/// </summary>
		private void InitiateText()
		{
			Description.Text = RC.Step4.Header;
            label2.Text = RC.Step4.Description;
            label1.Text = RC.Step4.StorageFolder;
            label4.Text = RC.Step4.CatalogFolder;
			StepTitle = RC.Step4.Title;
		}
		private void InitializeComponent()
		{
            this.TextBoxStorage = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnBrowseCatalog = new System.Windows.Forms.Button();
            this.TextBoxCatalog = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Location = new System.Drawing.Point(16, 8);
            this.Description.Name = "Description";
            this.Description.Size = new System.Drawing.Size(440, 32);
            this.Description.Text = "File storage folder is the phisycal path of that your documents will be stored.";
            // 
            // TextBoxStorage
            // 
            this.TextBoxStorage.Location = new System.Drawing.Point(24, 103);
            this.TextBoxStorage.Name = "TextBoxStorage";
            this.TextBoxStorage.Size = new System.Drawing.Size(328, 20);
            this.TextBoxStorage.TabIndex = 3;
            this.TextBoxStorage.Text = "";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 55);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(328, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "LansaRel will store your documents in this folder.";
            this.label2.Visible = false;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(368, 103);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(80, 24);
            this.btnBrowse.TabIndex = 4;
            this.btnBrowse.Text = "B&rowse...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnBrowseCatalog
            // 
            this.btnBrowseCatalog.Location = new System.Drawing.Point(368, 184);
            this.btnBrowseCatalog.Name = "btnBrowseCatalog";
            this.btnBrowseCatalog.Size = new System.Drawing.Size(80, 24);
            this.btnBrowseCatalog.TabIndex = 8;
            this.btnBrowseCatalog.Text = "&Browse...";
            this.btnBrowseCatalog.Click += new System.EventHandler(this.btnBrowseCatalog_Click);
            // 
            // TextBoxCatalog
            // 
            this.TextBoxCatalog.Location = new System.Drawing.Point(24, 184);
            this.TextBoxCatalog.Name = "TextBoxCatalog";
            this.TextBoxCatalog.Size = new System.Drawing.Size(328, 20);
            this.TextBoxCatalog.TabIndex = 7;
            this.TextBoxCatalog.Text = "";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(24, 136);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(328, 14);
            this.label3.TabIndex = 5;
            this.label3.Text = "LansaRel will store your catalog index in this folder.";
            this.label3.Visible = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 79);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(328, 16);
            this.label1.TabIndex = 2;
            this.label1.Text = "LansaRel file &storage folder:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(24, 160);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(328, 16);
            this.label4.TabIndex = 6;
            this.label4.Text = "LansaRel &catalog index folder:";
            // 
            // Step4
            // 
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnBrowseCatalog);
            this.Controls.Add(this.TextBoxCatalog);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.TextBoxStorage);
            this.Controls.Add(this.label2);
            this.Name = "Step4";
            this.NextStep = "Step5";
            this.PreviousStep = "Step3";
            this.StepTitle = "Select storage folder";
            this.ShowStep += new System.EventHandler(this.Step4_ShowStep);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.TextBoxStorage, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.btnBrowse, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.TextBoxCatalog, 0);
            this.Controls.SetChildIndex(this.btnBrowseCatalog, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// To decide if the page must appear before NextStep takes effect.
		/// </summary>
		public bool PageMustShow
		{
			get
			{
                                // Any exception, for example a Setup.OldVersion that Version
                                // cannot parse, falls through to the final return false, so the
                                // page is treated as not needed.
                                try
                                {
                                    Version   oldVersion = new Version(Setup.OldVersion);
                                    Version VERSION_2_2_132 = new Version( "2.2.132" );
                                    if( oldVersion > VERSION_2_2_132 )
                                    {
                                        //  this is a newer older version upgade to 2.2.132
                                        //  we already know the path for newer version
                                        return false;
                                    }

				                    // Reset before classifying the path, so a local path leaves no
				                    // credential request from an earlier check.
				                    NeedPassword = 0;/*不需要授权*/
				                    BaseWizard.DriveType type=BaseWizard.DetermineDriveType(StoragePath);
				                    if(type==BaseWizard.DriveType.Network_Drive ||
                                        type==BaseWizard.DriveType.UNC_Network_Drive)
				                    {
                                        if(type==BaseWizard.DriveType.Network_Drive)/*需要授权*/
                                             NeedPassword =1;
                                        else/*需要授权输入路径*/
                                             NeedPassword =2;
					                    return true;
				                    }
                                }
                                catch
                                {
                                }
				return false;
			}
		}

		public string StoragePath
		{
			get
			{
				// Trims whitespace and then trailing slashes; " D:\Data\ " becomes "D:\Data", and
				// "D:\" becomes "D:".
				string storagePath = TextBoxStorage.Text.Trim();
				return storagePath.TrimEnd("\\/".ToCharArray());
			}
		}

        public string CatalogIndexPath
        {
            get
            {
                string path = TextBoxCatalog.Text.Trim();
                return path.TrimEnd("\\/".ToCharArray());
            }
        }
        
		private void Step4_ShowStep(object sender, System.EventArgs e)
		{
			// The sibling pages are looked up by name, and their routing properties are changed
			// here so forward and back navigation stay consistent with each other.
			StepCheck stepCheck = this.Wizard.GetStep( "StepCheck" ) as StepCheck;
			Step3 step3 = this.Wizard.GetStep( "Step3" ) as Step3;
			Step5 step5 = this.Wizard.GetStep( "Step5" ) as Step5;

            Step7 step7 = this.Wizard.GetStep("Step7") as Step7;
			// A fresh install with no recovery goes on to the database page, and Step5's back
			// button is pointed there as well.
			if( stepCheck.State == StepCheck.InstallationState.NotInstance && stepCheck.IsRecovery==false )
			{
				//no need db settings
				NextStep = "StepDb";
				step5.PreviousStep = "StepDb";
			}
			else
			{
				// When Step5 has no add-ins to offer, it is skipped, and Step7's back button
				// returns here instead.
				if( !step5.PageMustShow  )
				{
					NextStep = "Step7";
					step7.PreviousStep = "Step4";
				}
			}

			//set the text box again when cancel from Setting Path Page
            if (stepCheck.State != StepCheck.InstallationState.Upgrate)
			{
				// Only the first showing fills the fields; a recovery storage path, when
				// recovering and non-empty, is preferred over the installation-based default.
				if( !PathChanged )
				{
                    if (stepCheck.IsRecovery == true && stepCheck.RecoveryStoragePath != "")
                    {
                        TextBoxStorage.Text = stepCheck.RecoveryStoragePath;
                    }
                    else
                    {
                           
                        TextBoxStorage.Text =
                            step3.InstallationPath+ "\\" + DocumentStorage;
                    }
					// Built from step3.DefaultPath rather than the chosen installation path, so
					// DirtyPath compares the entry against the default location.
					DefaultPath = step3.DefaultPath + "\\" + DocumentStorage;
                    // The catalog default is always the installation path plus CatalogIndex, even
                    // in recovery.
                    TextBoxCatalog.Text = step3.InstallationPath + "\\CatalogIndex";
					PathChanged = true;
				}
			}
			else
			{
                //Upgrade: the folders that UpgradeMode read are kept.
				TextBoxStorage.Enabled = false;
                // The catalog box and its label and button are hidden rather than disabled, while
                // the storage box stays visible but locked.
                TextBoxCatalog.Visible = false;
               
                label3.Visible = false;
                label4.Visible = false;
				btnBrowse.Enabled = false;
                btnBrowseCatalog.Visible = false;
                // On an upgrade the fields are locked and the page validates and advances at
                // once.
                OnNext();
			}
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			// An empty result is treated as a cancelled dialog and leaves the text unchanged.
			string str = this.Wizard.BrowseForFolder(RC.Step4.Title);
			if( str != "")
			{
				TextBoxStorage.Text = str;
			}
		}

        /// <summary>
        /// Accepts only a local disk; any other drive type, or an exception while classifying or
        /// parsing the path, shows an error box and returns false.
        /// </summary>
        public bool IsValidCatalogPath(string directory)
        {
            try
            {
                BaseWizard.DriveType type = BaseWizard.DetermineDriveType(directory);
                if (type != BaseWizard.DriveType.Local_Disk)
                {
                    MessageBox.Show(RC.Step4.InvalidCatalogPath, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // Called only for the exception it throws on a malformed path; its result is
                // discarded.
                Directory.GetDirectoryRoot(directory);

                return true;

            }
            catch (System.Exception e)
            {
                MessageBox.Show(RC.Step4.InvalidCatalogPath + "\n\r" + e.Message, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }


        /// <summary>
        /// Home edition accepts only local disks, while other editions also accept mapped and UNC
        /// network paths. NeedPassword is reset first and then set from the drive type, so OnNext
        /// must call this before it reads NeedPassword.
        /// </summary>
        public bool IsValidStoragePath(string directory)
        {
            NeedPassword = 0;
            try
            {
                BaseWizard.DriveType type = BaseWizard.DetermineDriveType(directory);
                if (type != BaseWizard.DriveType.Local_Disk)
                {
                    // The empty branch accepts the path and lets the network checks below run.
                    if (Setup.Edition != Setup.eEdition.Home && (type == BaseWizard.DriveType.Network_Drive || type == BaseWizard.DriveType.UNC_Network_Drive))
                    {
                    }
                    else
                    {
                        MessageBox.Show(RC.Step4.InvalidStoragePath, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                if (type == BaseWizard.DriveType.Network_Drive)
                {
                    NeedPassword = 1;
                }
                if (type == BaseWizard.DriveType.UNC_Network_Drive)
                {
                    NeedPassword = 2;//have to input the user password
                    try
                    {
                        // The trailing separator makes GetParent return the directory itself,
                        // whose Root is the share; \\srv\share\docs gives the root \\srv\share.
                        DirectoryInfo parent = Directory.GetParent(directory + "\\");
                        DirectoryInfo root = parent.Root;
                        // When the share does not look reachable, listing it tells the cases
                        // apart: access denied (5) or logon failure (1326) means the share is
                        // there but needs credentials, so the path is accepted.
                        if (root.Exists == false)
                        {
                            try
                            {
                                DirectoryInfo[] dis = root.GetDirectories();
                            }
                            catch (System.Exception eGetDir)
                            {
                                int errorCode = Marshal.GetLastWin32Error();
                                if (errorCode == (int)NET_API_ERR.ERROR_ACCESS_DENIED || errorCode == 1326 /*logon failure*/)
                                {
                                    return true;
                                }

                                MessageBox.Show(RC.Step4.InvalidStoragePath + "\n\r" + eGetDir.Message, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            // Reached when the listing succeeds or fails with another error;
                            // either way the path is rejected.
                            return false;
                        }
                        return true;
                    }
                    catch (System.Exception e1)
                    {
                        MessageBox.Show(RC.Step4.InvalidStoragePath + "\n\r" + e1.Message, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                // Mapped drives and local disks end with the same syntax check that the catalog
                // path gets.
                Directory.GetDirectoryRoot(directory);
                return true;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

		/// <summary>
		/// Adds a missing colon, so "Z" becomes "Z:". The 300-character buffer is passed as its
		/// length, the API's return value is not checked, and the method returns whatever the
		/// builder holds.
		/// </summary>
		private string GetUNCForDriverLetterAPI(string driveLetter) 
		{
			int pathBufferSize = 300; 
			StringBuilder tempStringBuilder = new StringBuilder( pathBufferSize );
			if(driveLetter.EndsWith(":") == false)
				driveLetter = driveLetter + ":";
            WNetGetConnection( driveLetter, tempStringBuilder, ref pathBufferSize );
			return tempStringBuilder.ToString();
		}

		private string GetUNCForNetworkPath(string networkPath)
		{
			// Splits at the first colon; "Z:\Docs" with Z: mapped to \\srv\share gives
			// \\srv\share\Docs, and a path with no colon is returned unchanged.
			int driveLetterIndex = networkPath.IndexOf( ":" );
			if( driveLetterIndex != -1)
			{
				string driveLetter = networkPath.Substring(0, driveLetterIndex + 1);
				string otherPath = networkPath.Substring( driveLetterIndex+1, networkPath.Length - driveLetterIndex - 1);
				return GetUNCForDriverLetterAPI( driveLetter ) + otherPath;
			}
			else
			{
				return networkPath;
			}
		}

        /// <summary>
        /// Looks up the account on the local machine, requires the domain it reports to match the
        /// given one (ignoring case), and returns the SID as text. Any failure frees both buffers
        /// and is rethrown with the same message.
        /// </summary>
        private string GetGlobalID(string domain, string name)
        {
            // First call to get the sizes of buffers allocated for sid and domainName.
            int sidSize = 0, domainNameSize = 0;
            IntPtr stringSidPtr= IntPtr.Zero;
            IntPtr ptr = IntPtr.Zero;
            try
            {
                int returnVal;
                string machineName = Environment.MachineName;
                bool success = LookupAccountName(machineName, name, IntPtr.Zero, ref sidSize,null, ref domainNameSize, out returnVal);
                if (!success)
                {
                    int errorCode = Marshal.GetLastWin32Error();
                    if (errorCode == 1332 /*no mapping between account names and security IDs*/)
                        throw new System.Exception("User " + name + " not found. ");
                }

                // Sized from the byte count the first lookup reported.
                ptr = Marshal.AllocHGlobal(sidSize);
                StringBuilder domainName = new StringBuilder(domainNameSize);
                success = LookupAccountName(machineName, name, ptr, ref sidSize, domainName, ref domainNameSize, out returnVal);
                
                int lastError = Marshal.GetLastWin32Error();
                if (!success)
                {
                    
                    if (lastError != 0)
                        throw new System.Exception("User " + name + " not found. ");
                }
                else
                {
                    if (domain.ToLower() != domainName.ToString().ToLower())
                        throw new System.Exception("User " + name + " not found. ");
                }
                byte[] sid = new byte[sidSize];
                Marshal.Copy(ptr, sid, 0, sidSize);

                success = ConvertSidToStringSid(ptr, ref stringSidPtr);
                string userID = Marshal.PtrToStringAuto(stringSidPtr);
                Marshal.FreeHGlobal(ptr);
                Marshal.FreeHGlobal(stringSidPtr);
                return userID;
            }
            catch (System.Exception e)
            {
                Marshal.FreeHGlobal(ptr);
                Marshal.FreeHGlobal(stringSidPtr);
                throw new System.Exception(e.Message, e);
            }
        }
       


        /// <summary>
        /// Every failed check returns without calling base.OnNext, so the wizard stays on this
        /// page.
        /// </summary>
        protected override void OnNext()
		{
            if (!IsValidStoragePath(StoragePath))
            {
                return;
            }

            // The raw text box value is checked here, without the trimming that CatalogIndexPath
            // applies.
            if (!IsValidCatalogPath(this.TextBoxCatalog.Text))
            {
                return;
            }
          
            if (NeedPassword > 0)
            {
                PathNetworkPassword passform = new PathNetworkPassword();
                //是根据网络资源路径来判断，还是用户选择的路径
                passform.NetPath = NeedPassword == 1 ? GetUNCForNetworkPath(StoragePath) : StoragePath;
                passform.UserName = sUsername;
                passform.Password = sPswd;
                if (passform.ShowDialog() == DialogResult.Cancel)
                {

                    return;
                }
                // The dialog can close without Cancel and still report failure; that also keeps
                // the page open.
                if (!passform.Success)
                {
                    return;
                }
                // Kept so later pages can use them and the dialog starts with them if it is shown
                // again.
                this.sUsername = passform.UserName;
                this.sPswd = passform.Password;
            }
            //[case duplicate storage path problem]
            StepCheck stepCheck = this.Wizard.GetStep("StepCheck") as StepCheck;
            if (stepCheck.RecoveryStoragePath != "")
            {
                // Paths are compared ignoring case and trailing backslashes. If the recovery
                // folder is chosen but no longer exists, answering Yes continues as a normal
                // install without recovery.
                if (stepCheck.RecoveryStoragePath.TrimEnd('\\').ToLower() == this.StoragePath.TrimEnd('\\').ToLower())
                {
                    if (!Directory.Exists(stepCheck.RecoveryStoragePath))
                    {
                        DialogResult dr = MessageBox.Show(RC.Step4.RecoveryStorageNotExist, RC.Globals.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (dr != DialogResult.Yes)
                            return;
                        stepCheck.IsRecovery = false;
                    }
                }

                // Choosing any other folder than the recovery one also needs a Yes, which turns
                // recovery off; No keeps the page open.
                if (stepCheck.RecoveryStoragePath.TrimEnd('\\').ToLower() != this.StoragePath.TrimEnd('\\').ToLower())
                {
                    DialogResult dr = MessageBox.Show(RC.Step4.RecoveryDataMayUnaccessable, RC.Globals.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr != DialogResult.Yes)
                        return;
                    stepCheck.IsRecovery = false;
                }
            }
            
			SavedPath = this.StoragePath;
			PathSaved = true;

			base.OnNext();
		}

        /// <summary>
        /// The parameter hides the DefaultPath field and is used only as the fallback install root
        /// when the registry value is missing.
        /// </summary>
        public void UpgradeMode(string DefaultPath)
        {
            string installRoot;
            installRoot = DefaultPath;


            //----read older path from the registary. if the registry is lost , we use the current default path
            RegistryKey key1 =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORTEZA\\LansaRel\\InstallRoot");
            if (key1 != null)
            {
                try
                {
                    object objInstallRoot;
                    objInstallRoot = key1.GetValue("Path");
                    if(objInstallRoot!=null) 
                    {
                        installRoot = objInstallRoot.ToString();
                    }
                }
                catch
                {
                }
                key1.Close();
            }
            //--------------
            installRoot = installRoot.TrimEnd(@"\/".ToCharArray());

            // Built outside the try, so an old version string that Version cannot parse propagates
            // to the caller.
            Version oldVersion = new Version(Setup.OldVersion);
            Version VERSION_2_2_132 = new Version("2.2.132");
            Version VERSION_2_3_134 = new Version("2.3.134");
            try
            {
                // && binds tighter than ||: Home before 2.2.132 or Enterprise before 2.3.134 reads
                // FileStorage.xml, and everything else reads Instance.config. For example,
                // Enterprise 2.3.100 reads FileStorage.xml, while Home 2.2.200 reads
                // Instance.config.
                if (Setup.Edition == Setup.eEdition.Home && oldVersion < VERSION_2_2_132 || Setup.Edition == Setup.eEdition.Enterprise && oldVersion < VERSION_2_3_134)
                {
                    DataSet dsOldConfigFilePath = new DataSet();
                    dsOldConfigFilePath.ReadXml(installRoot + "\\Config\\FileStorage.xml");
                    // Only the first row of the first table is read; the column names differ
                    // between the two file formats.
                    this.TextBoxStorage.Text = dsOldConfigFilePath.Tables[0].Rows[0]["FileStoragePath"].ToString();
                    this.TextBoxCatalog.Text = dsOldConfigFilePath.Tables[0].Rows[0]["CatalogPath"].ToString();
                }
                else
                {

                    DataSet dsOldConfigFilePath = new DataSet();
                    dsOldConfigFilePath.ReadXml(installRoot + "\\Config\\Instance.config");
                    this.TextBoxStorage.Text = dsOldConfigFilePath.Tables[0].Rows[0]["FileStoragePath"].ToString();
                    this.TextBoxCatalog.Text = dsOldConfigFilePath.Tables[0].Rows[0]["FileStorageCatalogPath"].ToString();
                    // An empty account leaves sUsername and sPswd unchanged.
                    string storageAccount = dsOldConfigFilePath.Tables[0].Rows[0]["FileStorageAccount"].ToString();
                    if (storageAccount != "")
                    {
                        string account = Setup.Decrypt(storageAccount);
                        // The decrypted account is "user\npassword", split at the first newline
                        // only, so the password may itself contain newlines. Text with no newline
                        // throws at accountParts[1], and the empty catch leaves both credential fields as
                        // they were.
                        string[] accountParts = account.Split(new char[] { '\n' }, 2);

                        this.sUsername = accountParts[0];
                        this.sPswd = accountParts[1];
                    }
                }

            }
            catch
            {
            }
        }

        private void btnBrowseCatalog_Click(object sender, EventArgs e)
        {
            // As with the storage button, an empty result leaves the text box unchanged.
            string str = this.Wizard.BrowseForFolder(RC.Step4.SelectCatalogFolder);
            if (str != "")
            {
                TextBoxCatalog.Text = str;
            }
        }

    }
}
