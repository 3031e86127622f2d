/*
 * Wizard page that offers three add-in check boxes and records the ones chosen. While the page is
 * being constructed, it checks the registry for the Outlook InstallRoot key, the Word, Excel and
 * PowerPoint InstallRoot keys, and one installer upgrade-code key. It enables and pre-checks a box
 * only when the matching key is found. CheckInstalledComponent then overrides the checked states
 * with choices stored by an earlier install. PageMustShow, which Step4 reads to decide whether to
 * skip this page, is true when any key was found, and OnNext turns the checked boxes into the
 * Summary text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FileSepherSetup.Wizard
{
	/// <summary>
	/// The wizard page for the add-in selection.
	/// </summary>
	public class Step5 : BaseStep
	{
		private System.Windows.Forms.CheckBox CheckBoxAddin;
		private System.Windows.Forms.CheckBox CheckBoxOffice;
        private CheckBox checkBoxAdobe;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Stays empty until OnNext runs.
		/// </summary>
		private string summary = "";
		private bool OfficeInstalled = false;
		private bool OutlookInstalled = false;
        private bool AdobeAcrobatInstalled = false;
        /// <summary>
        /// Chooses the repair title and description in InitiateText.
        /// </summary>
        private bool repair = false;

		public string Summary
		{
			get
			{
				return summary;
			}
		}
		public bool AddInChecked
		{
			get
			{
				return CheckBoxAddin.Checked;
			}
		}
		public bool OfficeChecked
		{
			get
			{
				return CheckBoxOffice.Checked;
			}
		}
        public bool AdobeChecked
        {
            get
            {
                return checkBoxAdobe.Checked;
            }
        }

        /// <summary>
        /// True only when the installer upgrade-code key exists under HKEY_CLASSES_ROOT; an
        /// exception gives false, and the finally block closes the key either way.
        /// </summary>
        public bool IsAdobeAcrobatInstalled
        {
            get
            {
                RegistryKey key = null;
                try
                {
                    key = Registry.ClassesRoot.OpenSubKey(@"Installer\UpgradeCodes\68AB67CA000000007706E7A854000000");
                    if (key != null)
                        return true;
                }
                catch
                {
                }
                finally
                {
                    if (key != null)
                        key.Close();
                }

                return false;
            }
        }

		private string OfficeVersion
		{
			get
			{
				return GetOfficeVersion( false );
			}
		}

		private string OutlookVersion
		{
			get
			{
				return GetOfficeVersion( true );
			}
		}

		/// <summary>
		/// Versions are tried newest first, and each version tries every application name before
		/// the next older one. The first InstallRoot key found returns the versionName at the same
		/// index, so the two arrays must stay parallel; only 11.0\Word present gives "2003". No key
		/// found, or an exception, gives null.
		/// </summary>
		private string GetOfficeVersion( bool outlook )
		{
			/* Microsoft Office Version
			*  Microsoft Office XP	(10.0)
			*  Microsoft Office 2000	(9.0)
			*  Microsoft Office 97	(8.0)
			*/
			try
			{
				string[] version = new string[] { "12.0", "11.0", "10.0", "9.0"};
				string[] versionName = new string[] {"2007", "2003", "XP", "2000"};
				string[] suits = outlook ?
					new string[] {"Outlook"} :
					new string[] {"PowerPoint","Word","Excel"};
				for( int i = 0; i < version.Length; i++ )
					foreach( string suit in suits )
						using( RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
												 string.Format( "SOFTWARE\\Microsoft\\Office\\{0}\\{1}\\InstallRoot", version[i], suit ) ) )
							if( k != null )
								return versionName[i];
			}
			catch{}
			return null;
		}

		public bool PageMustShow
		{
			get
			{
				// These flags are set once, when the page is constructed.
				return OfficeInstalled || OutlookInstalled || AdobeAcrobatInstalled;
			}
		}

        /// <summary>
        /// Wizard page constructor.
        /// </summary>
		public Step5()
		{
			InitializeComponent();

			InitiateText();
		}

        /// <summary>
        /// Wizard page constructor.
        /// </summary>
        public Step5(bool repair)
        {
            // Set before InitiateText, which reads it.
            this.repair = repair;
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Applies the localized texts and the detected add-in states.
		/// </summary>
		private void InitiateText()
		{
			string	strOfficeVer = OfficeVersion;
			OfficeInstalled = (strOfficeVer!= null);
			string strOutlookVer = OutlookVersion;
			OutlookInstalled = (OutlookVersion!= null); 
		    AdobeAcrobatInstalled = IsAdobeAcrobatInstalled;

			// When nothing is detected, the label lists every supported version name instead of
			// one.
			if( !OfficeInstalled ) strOfficeVer = "2000, XP, 2003, 2007";
			CheckBoxOffice.Text = string.Format( RC.Step5.AddInOffice, strOfficeVer );
			CheckBoxOffice.Enabled = OfficeInstalled;
			// A box starts checked only if its application was detected and the box is therefore
			// enabled.
			CheckBoxOffice.Checked = CheckBoxOffice.Enabled;

			if( !OutlookInstalled ) strOutlookVer = "2000, XP, 2003, 2007";
			CheckBoxAddin.Text = string.Format( RC.Step5.AddInOutlook, strOutlookVer );
			CheckBoxAddin.Enabled = OutlookInstalled;
            CheckBoxAddin.Checked = CheckBoxAddin.Enabled;

            checkBoxAdobe.Text = RC.Step5.AddInAdobe;
            checkBoxAdobe.Enabled = AdobeAcrobatInstalled;
            checkBoxAdobe.Checked = checkBoxAdobe.Enabled;

            if (repair)
            {
                Description.Text = RC.Step5.Description_Repair;
                StepTitle = RC.Step5.Title_Repair;
            }
            else
            {
                Description.Text = RC.Step5.Description;
                StepTitle = RC.Step5.Title;
            }
            // Runs last, so stored choices replace the detection defaults; a stored "1" can check
            // a box that is disabled.
            CheckInstalledComponent();
		}
		private void InitializeComponent()
		{
            this.CheckBoxAddin = new System.Windows.Forms.CheckBox();
            this.CheckBoxOffice = new System.Windows.Forms.CheckBox();
            this.checkBoxAdobe = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Location = new System.Drawing.Point(24, 8);
            this.Description.Name = "Description";
            this.Description.Size = new System.Drawing.Size(344, 32);
            this.Description.Text = "Please select the Add In(s) that you want to install for LansaRel";
            // 
            // CheckBoxAddin
            // 
            this.CheckBoxAddin.Location = new System.Drawing.Point(32, 54);
            this.CheckBoxAddin.Name = "CheckBoxAddin";
            this.CheckBoxAddin.Size = new System.Drawing.Size(450, 28);
            this.CheckBoxAddin.TabIndex = 1;
            this.CheckBoxAddin.Text = "Microsoft Outlook {0} Add In";
            // 
            // CheckBoxOffice
            // 
            this.CheckBoxOffice.Location = new System.Drawing.Point(32, 104);
            this.CheckBoxOffice.Name = "CheckBoxOffice";
            this.CheckBoxOffice.Size = new System.Drawing.Size(450, 28);
            this.CheckBoxOffice.TabIndex = 2;
            this.CheckBoxOffice.Text = "Other Microsoft office {0} Add Ins (Excel,PowerPoint,Word)";
            // 
            // checkBoxAdobe
            // 
            this.checkBoxAdobe.Location = new System.Drawing.Point(32, 159);
            this.checkBoxAdobe.Name = "checkBoxAdobe";
            this.checkBoxAdobe.Size = new System.Drawing.Size(450, 28);
            this.checkBoxAdobe.TabIndex = 3;
            this.checkBoxAdobe.Text = "&Adobe Acrobat Professional Add In";
            // 
            // Step5
            // 
            this.Controls.Add(this.checkBoxAdobe);
            this.Controls.Add(this.CheckBoxAddin);
            this.Controls.Add(this.CheckBoxOffice);
            this.Name = "Step5";
            this.NextStep = "Step7";
            this.PreviousStep = "Step4";
            this.StepTitle = "Select Add Ins";
            this.Controls.SetChildIndex(this.CheckBoxOffice, 0);
            this.Controls.SetChildIndex(this.CheckBoxAddin, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.checkBoxAdobe, 0);
            this.ResumeLayout(false);

		}
		#endregion
		protected override void OnNext()
		{
			// Each checked box adds its label with the "&" mnemonic markers removed, followed by
			// CRLF; "&Adobe..." becomes "Adobe...". With nothing checked, Summary is empty.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if( CheckBoxAddin.Checked )
			{
				sb.AppendFormat( "{0}\r\n", CheckBoxAddin.Text.Replace("&", "") );
			}
			if( CheckBoxOffice.Checked )
			{
				sb.AppendFormat( "{0}\r\n", CheckBoxOffice.Text.Replace("&", "") );
			}
            if (checkBoxAdobe.Checked)
            {
                sb.AppendFormat( "{0}\r\n", checkBoxAdobe.Text.Replace("&", "") );
            }
			summary = sb.ToString();
			base.OnNext();
		}

        private void CheckInstalledComponent()
        {
            // Each value is read in its own try: a missing value makes ToString throw, which
            // leaves that box as it was without stopping the others. "1" checks a box and any
            // other value unchecks it.
            Microsoft.Win32.RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORTEZA\\LansaRel\\InstallRoot");
            if (key1 != null)
            {
                try
                {
                    //REG_SZ:office addin
                    //OfficeAddin : 1/0
                    string sOfficeAddin = key1.GetValue("OfficeAddin").ToString();
                    this.CheckBoxOffice.Checked = (sOfficeAddin == "1");
                }
                catch
                {
                }
                try
                {
                    //REG_SZ:outlook addins
                    //OutlookAddin : 1/0
                    string sOutlookAddin = key1.GetValue("OutlookAddin").ToString();
                    this.CheckBoxAddin.Checked = (sOutlookAddin == "1");
                }
                catch
                {
                }

                try
                {
                    //REG_SZ:adobe plugin
                    //AdobePlugin : 1/0
                    string sAdobePlugin = key1.GetValue("AdobePlugin").ToString();
                    this.checkBoxAdobe.Checked = (sAdobePlugin == "1");
                }
                catch
                {
                }
                key1.Close();
            }
        }

    }
}
