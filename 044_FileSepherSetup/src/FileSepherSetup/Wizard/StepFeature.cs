/*
 * Shows a wizard page with two feature checkboxes and decides which page comes next. At
 * construction, registry values under the local machine hive set the starting checkbox states.
 * Each time the page is shown, the e-mail capture box is turned off when the SMTPSVC service is
 * missing, and the main box is locked when StepCheck reports the latest version installed. Both
 * boxes share one handler that keeps Next enabled only while at least one is checked. On Next the
 * page records a summary text of the chosen features and rewires NextStep here and PreviousStep on
 * the chosen target page, so Back returns to this page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;

using Microsoft.Win32;

namespace FileSepherSetup.Wizard
{
	/// <summary>
	/// Summary description for StepFeature.
	/// </summary>
    public class StepFeature : BaseStep
    {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox CheckBoxLansaRel;
        private System.Windows.Forms.CheckBox CheckBoxEmailCapture;
        /// <summary>
        /// Assigned only in OnNext, so it stays null until Next has been pressed once.
        /// </summary>
        private string summary;
        private bool repair;
        public string Summary
        {
            get
            {
                return summary;
            }
        }
        public bool LansaRelChecked
        {
            get
            {
                return CheckBoxLansaRel.Checked;
            }
        }
        public bool EmailCaptureChecked
        {
            get
            {
                return CheckBoxEmailCapture.Checked;
            }
            set
            {
                CheckBoxEmailCapture.Checked = value;
            }
        }

        /// <summary>
		/// Initialize
		/// </summary>
        public StepFeature()
		{
			InitializeComponent();
            InitiateText();
        }

        public StepFeature(bool repair)
        {
            this.repair = repair;
            InitializeComponent();
            InitiateText();
        }
		/// <summary>
		/// Component cleanup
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
		/// Initialize text
		/// </summary>
		private void InitiateText()
		{
            CheckBoxLansaRel.Text = RC.StepFeature.DefaultFeature;
            CheckBoxEmailCapture.Text = RC.StepFeature.EmailCapture;
            Description.Text = RC.StepFeature.Description;
			StepTitle       = RC.StepFeature.Title;

			// Runs after the designer defaults, so registry values override the main box's initial
			// checked state.
			CheckInstalledFeatures();
		}

		private void InitializeComponent()
		{
            this.CheckBoxLansaRel = new System.Windows.Forms.CheckBox();
            this.CheckBoxEmailCapture = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();

            // 
            // Description
            // 
            this.Description.Location = new System.Drawing.Point(24, 8);
            this.Description.Name = "Description";
            this.Description.Size = new System.Drawing.Size(344, 32);
            this.Description.Text = "Please select which LansaRel Feature(s) you want to install.";

            this.CheckBoxLansaRel.Checked = true;
            this.CheckBoxLansaRel.CheckState = System.Windows.Forms.CheckState.Checked;
            this.CheckBoxLansaRel.Location = new System.Drawing.Point(32, 67);
            this.CheckBoxLansaRel.Name = "CheckBoxLansaRel";
            this.CheckBoxLansaRel.Size = new System.Drawing.Size(408, 28);
            this.CheckBoxLansaRel.TabIndex = 1;
            this.CheckBoxLansaRel.Text = "LansaRel Enterprise 2008";
            this.CheckBoxLansaRel.CheckedChanged += new System.EventHandler(this.CheckBoxLansaRel_CheckedChanged);

            this.CheckBoxEmailCapture.Location = new System.Drawing.Point(32, 128);
            this.CheckBoxEmailCapture.Name = "CheckBoxEmailCapture";
            this.CheckBoxEmailCapture.Size = new System.Drawing.Size(408, 28);
            this.CheckBoxEmailCapture.TabIndex = 2;
            this.CheckBoxEmailCapture.Text = "LansaRel &Email Capture";
            this.CheckBoxEmailCapture.CheckedChanged += new System.EventHandler(this.CheckBoxLansaRel_CheckedChanged);

            this.Controls.Add(CheckBoxLansaRel);
            this.Controls.Add(CheckBoxEmailCapture);

            this.Name = "StepFeature";
            this.NextStep = "StepCheck";
            this.PreviousStep = "Step2";

            this.StepTitle = "Select Features";
            this.ShowStep += new System.EventHandler(this.StepFeature_ShowStep);

            this.Controls.SetChildIndex(this.CheckBoxEmailCapture, 0);
            this.Controls.SetChildIndex(this.CheckBoxLansaRel, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Builds Summary as one line per checked feature, ending in "\r\n", with "&amp;"
        /// mnemonic markers removed, so "LansaRel &amp;Email Capture" becomes "LansaRel Email
        /// Capture". If neither box is checked it is an empty string.
        /// </summary>
        protected override void OnNext()
        {
            // Each checked box adds its text with ampersands removed plus a line break, so the
            // label with "&Email" gives "...Email Capture\r\n".
            StringBuilder str = new StringBuilder();
            string text;
            if (CheckBoxLansaRel.Checked)
            {
                text = CheckBoxLansaRel.Text;
                str.AppendFormat("{0}\r\n", text.Replace("&", ""));
            }
            if (CheckBoxEmailCapture.Checked)
            {
                text = CheckBoxEmailCapture.Text;
                str.AppendFormat("{0}\r\n", text.Replace("&", ""));
            }
            summary = str.ToString();

            // Coming from Step2, StepCheck is skipped and Step3 follows when StepCheck need not
            // show or the main box is unchecked. Otherwise StepCheck follows.
            if (PreviousStep == "Step2")            
            {
                StepCheck page_step_check = this.Wizard.GetStep("StepCheck") as StepCheck;
                if (!page_step_check.PageMustShow()||!CheckBoxLansaRel.Checked)
                {
                    Step3 page_step3 = this.Wizard.GetStep("Step3") as Step3;                    
                    page_step3.PreviousStep = "StepFeature";
                    this.NextStep = "Step3";
                }
                else 
                {                    
                    page_step_check.PreviousStep = "StepFeature";
                    this.NextStep = "StepCheck";
                }
            }
            else if(!CheckBoxLansaRel.Checked)//Ignore Check Page
            {
                    // From any other previous page, an unchecked main box jumps straight to Step7.
                    Step7 page_step7 = this.Wizard.GetStep("Step7") as Step7;
                    page_step7.PreviousStep = "StepFeature";
                    this.NextStep = "Step7";
                
            }

            // With the main box checked after StepCheck, the first of Step4, Step5 and Step7 whose
            // PageMustShow is true becomes next. Step7 is the fallback, and the chosen page's Back
            // points here.
            if (PreviousStep == "StepCheck" && CheckBoxLansaRel.Checked)
            {
                Step5 page_step5 = this.Wizard.GetStep("Step5") as Step5;
                Step7 page_step7 = this.Wizard.GetStep("Step7") as Step7;
                Step4 page_step4 = this.Wizard.GetStep("Step4") as Step4;

                if (page_step4.PageMustShow)
                {
                    page_step4.PreviousStep = this.Name;
                    this.NextStep = "Step4";
                }
                else if (page_step5.PageMustShow)
                {
                    page_step5.PreviousStep = this.Name;
                    this.NextStep = "Step5";
                }                
                else
                {
                    page_step7.PreviousStep = this.Name;
                    this.NextStep = "Step7";
                }

            }            


            // Runs after Summary and NextStep hold their final values for this click.
            base.OnNext();
	  }

        private void CheckInstalledFeatures()
        {

            // A Modify value of "1" checks the main box and any other value unchecks it. If the
            // value is missing, ToString throws, the catch swallows it, and the box keeps its
            // default.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CDT\LansaRel\1.0\Installer");
            if (key != null)
            {
                try
                {
                    string val = key.GetValue("Modify").ToString();
                    CheckBoxLansaRel.Checked = val == "1" ? true : false;
                }
                catch
                { }
                key.Close();
            }

            // Same rule for the e-mail capture box, read from the Email value of a different
            // subkey.
            key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CDT\LansaRel\1.0\UnInstall");
            if (key != null)
            {
                try
                {
                    string val = key.GetValue("Email").ToString();
                    CheckBoxEmailCapture.Checked = val == "1" ? true : false;
                }
                catch
                { }
                key.Close();
            }
        }        

        private void CheckBoxLansaRel_CheckedChanged(object sender, EventArgs e)
        {            
            // Both checkboxes are wired to this handler, so either change recomputes Next.
            this.Wizard.NextEnabled = CheckBoxLansaRel.Checked || CheckBoxEmailCapture.Checked;
        }

        private void StepFeature_ShowStep(object sender, EventArgs e)
        {
            // Unchecking here also fires the shared handler, which recalculates NextEnabled.
            if (!SMTPServiceExist())
            {
                CheckBoxEmailCapture.Checked = false;
                CheckBoxEmailCapture.Enabled = false;
            }            
            if (!CheckBoxLansaRel.Checked && !CheckBoxEmailCapture.Checked)
            {
                this.Wizard.NextEnabled = false;
            }
            // Disabling keeps whatever checked state the main box already had.
            if (StepCheck.IsLastVersionInstalled)
            {
                CheckBoxLansaRel.Enabled = false;
            }
        }

        private bool SMTPServiceExist()
        {
            try
            {
                // Constructing by name does not check that the service exists. Reading DisplayName
                // throws for an unknown service, and the catch turns that into false.
                System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController("SMTPSVC");
                if (sc.DisplayName != null)
                {
                    return true;
                }
            }
            catch{}
            return false;
        }
    }
}
