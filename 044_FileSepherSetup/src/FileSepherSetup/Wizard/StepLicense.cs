/*
 * Collects the user name, organization and product key on one wizard page and decides how the
 * wizard continues from it. The key is typed into six five-character boxes, or into one multiline
 * box for the Enterprise edition, and GetLicenseKey joins them into one string. The text-change
 * and radio handlers enable the wizard's Next button only when the key is full or an option that
 * needs no key is selected. OnNext validates the key and may insert or remove the StepFeature page
 * in the step chain. The licensekey field also marks the mode: a single space means evaluation, an
 * empty string means corporate management, and anything else is a key.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FileSepherSetup.Wizard
{
    public class StepLicense : BaseStep
    {
        private Panel panelLicense;
        private TextBox textBoxUser;
        private TextBox textBoxOrganization;
        private Label labelUser;
        private Label labelOrganization;
        private TextBox Part5;
        private TextBox Part4;
        private TextBox Part3;
        private TextBox Part2;
        private TextBox Part1;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label labelDesc;
        /// <summary>
        /// Set only by the startup path of the constructor; it makes ShowStep restore the key or
        /// the radio choice from licensekey.
        /// </summary>
        private bool IsStartup;
        private Panel panelEnerprise;
        private TextBox textProductKeyEnt;
        private TextBoxEx Part0;
        private Label label5;
        private RadioButton LicenseNumberRadio;
        private RadioButton CorporateRadio;
        /// <summary>
        /// Starts as a single space, the evaluation marker that ShowStep and OnNext compare
        /// against.
        /// </summary>
        private string licensekey = " ";
        public string LicenseKey
        {
            get { return licensekey; }
            set { licensekey = value; }
        }
        private RadioButton EvaluationRadio;
        /// <summary>
        /// Becomes true on the first ShowStep, after which UpgradeMode no longer overwrites the
        /// fields.
        /// </summary>
        private bool PageShowed = false;
        /// <summary>
        /// Written in OnNext from a validated key; the evaluation and corporate paths leave it
        /// untouched.
        /// </summary>
        public bool EmailCaptureSupported = false;

        public string UserName
        {
            get
            {
                return textBoxUser.Text;
            }
        }
        public string Organization
        {
            get
            {
                return textBoxOrganization.Text;
            }
        }
        /// <summary>
        /// InitiateText runs first, so the registry-derived owner and organization are replaced
        /// only by non-empty startup values. In the Home edition every key-related control and the
        /// description are hidden, and ShowStep then checks the evaluation option.
        /// </summary>
        public StepLicense(bool startup, string startupkey, string startupusr, string startupogn)
        {
            InitializeComponent();
            InitiateText();

            if (startup)
            {
                licensekey = startupkey;
                IsStartup = true;
                if (startupusr != "")
                {
                    textBoxUser.Text = startupusr;
                }
                if (startupogn != "")
                {
                    textBoxOrganization.Text = startupogn;
                }
                StepCheck.RemoveSturtUp();
            }

            if (Setup.Edition == Setup.eEdition.Home)
            {
                panelLicense.Visible = false;
                panelEnerprise.Visible = false;
                EvaluationRadio.Visible = false;
                CorporateRadio.Visible = false;
                LicenseNumberRadio.Visible = false;
                labelDesc.Visible = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Prefills user and organization from the Windows registered owner values under HKLM; if
        /// that key cannot be opened, the boxes keep the designer's empty text.
        /// </summary>
        private void InitiateText()
        {
            Description.Text = "";
            StepTitle = RC.StepLicense.Title;

            LicenseNumberRadio.Text = RC.StepLicense.LicenseNumberRadio;
            CorporateRadio.Text = RC.StepLicense.CorporateRadio;
            labelDesc.Text = RC.StepLicense.Description;
            EvaluationRadio.Text = RC.StepLicense.EvaluationVersion;

            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
            if (key != null)
            {
                textBoxOrganization.Text = (string)key.GetValue("RegisteredOrganization", "");
                textBoxUser.Text = (string)key.GetValue("RegisteredOwner", "");
                key.Close();

            }
        }

        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.panelLicense = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.Part5 = new System.Windows.Forms.TextBox();
            this.Part4 = new System.Windows.Forms.TextBox();
            this.Part3 = new System.Windows.Forms.TextBox();
            this.Part2 = new System.Windows.Forms.TextBox();
            this.Part1 = new System.Windows.Forms.TextBox();
            this.Part0 = new StepLicense.TextBoxEx();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.LicenseNumberRadio = new System.Windows.Forms.RadioButton();
            this.textBoxUser = new System.Windows.Forms.TextBox();
            this.textBoxOrganization = new System.Windows.Forms.TextBox();
            this.labelUser = new System.Windows.Forms.Label();
            this.labelOrganization = new System.Windows.Forms.Label();
            this.labelDesc = new System.Windows.Forms.Label();
            this.panelEnerprise = new System.Windows.Forms.Panel();
            this.textProductKeyEnt = new System.Windows.Forms.TextBox();
            this.EvaluationRadio = new System.Windows.Forms.RadioButton();
            this.CorporateRadio = new System.Windows.Forms.RadioButton();
            this.panelLicense.SuspendLayout();
            this.panelEnerprise.SuspendLayout();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Location = new System.Drawing.Point(8, 10);
            this.Description.Name = "Description";
            // 
            // panelLicense
            // 
            this.panelLicense.Controls.Add(this.label5);
            this.panelLicense.Controls.Add(this.Part5);
            this.panelLicense.Controls.Add(this.Part4);
            this.panelLicense.Controls.Add(this.Part3);
            this.panelLicense.Controls.Add(this.Part2);
            this.panelLicense.Controls.Add(this.Part1);
            this.panelLicense.Controls.Add(this.Part0);
            this.panelLicense.Controls.Add(this.label1);
            this.panelLicense.Controls.Add(this.label2);
            this.panelLicense.Controls.Add(this.label3);
            this.panelLicense.Controls.Add(this.label4);
            this.panelLicense.Location = new System.Drawing.Point(10, 157);
            this.panelLicense.Name = "panelLicense";
            this.panelLicense.Size = new System.Drawing.Size(448, 23);
            this.panelLicense.TabIndex = 7;
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label5.Location = new System.Drawing.Point(78, 1);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(8, 24);
            this.label5.TabIndex = 2;
            this.label5.Text = "-";
            // 
            // Part5
            // 
            this.Part5.BackColor = System.Drawing.SystemColors.Window;
            this.Part5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Part5.Location = new System.Drawing.Point(374, 1);
            this.Part5.MaxLength = 5;
            this.Part5.Name = "Part5";
            this.Part5.Size = new System.Drawing.Size(64, 20);
            this.Part5.TabIndex = 5;
            this.Part5.Text = "";
            this.Part5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Part_KeyDown);
            this.Part5.TextChanged += new System.EventHandler(this.Part5_TextChanged);
            this.Part5.Enter += new System.EventHandler(this.Part_Enter);
            // 
            // Part4
            // 
            this.Part4.BackColor = System.Drawing.SystemColors.Window;
            this.Part4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Part4.Location = new System.Drawing.Point(302, 1);
            this.Part4.MaxLength = 5;
            this.Part4.Name = "Part4";
            this.Part4.Size = new System.Drawing.Size(64, 20);
            this.Part4.TabIndex = 4;
            this.Part4.Text = "";
            this.Part4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Part_KeyDown);
            this.Part4.TextChanged += new System.EventHandler(this.Part_TextChanged);
            this.Part4.Enter += new System.EventHandler(this.Part_Enter);
            // 
            // Part3
            // 
            this.Part3.BackColor = System.Drawing.SystemColors.Window;
            this.Part3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Part3.Location = new System.Drawing.Point(230, 1);
            this.Part3.MaxLength = 5;
            this.Part3.Name = "Part3";
            this.Part3.Size = new System.Drawing.Size(64, 20);
            this.Part3.TabIndex = 3;
            this.Part3.Text = "";
            this.Part3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Part_KeyDown);
            this.Part3.TextChanged += new System.EventHandler(this.Part_TextChanged);
            this.Part3.Enter += new System.EventHandler(this.Part_Enter);
            // 
            // Part2
            // 
            this.Part2.BackColor = System.Drawing.SystemColors.Window;
            this.Part2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Part2.Location = new System.Drawing.Point(158, 1);
            this.Part2.MaxLength = 5;
            this.Part2.Name = "Part2";
            this.Part2.Size = new System.Drawing.Size(64, 20);
            this.Part2.TabIndex = 2;
            this.Part2.Text = "";
            this.Part2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Part_KeyDown);
            this.Part2.TextChanged += new System.EventHandler(this.Part_TextChanged);
            this.Part2.Enter += new System.EventHandler(this.Part_Enter);
            // 
            // Part1
            // 
            this.Part1.BackColor = System.Drawing.SystemColors.Window;
            this.Part1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Part1.Location = new System.Drawing.Point(86, 1);
            this.Part1.MaxLength = 5;
            this.Part1.Name = "Part1";
            this.Part1.Size = new System.Drawing.Size(64, 20);
            this.Part1.TabIndex = 1;
            this.Part1.Text = "";
            this.Part1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Part_KeyDown);
            this.Part1.TextChanged += new System.EventHandler(this.Part_TextChanged);
            this.Part1.Enter += new System.EventHandler(this.Part_Enter);
            // 
            // Part0
            // 
            this.Part0.BackColor = System.Drawing.SystemColors.Window;
            this.Part0.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Part0.Location = new System.Drawing.Point(14, 1);
            this.Part0.MaxLength = 5;
            this.Part0.Name = "Part0";
            this.Part0.Size = new System.Drawing.Size(64, 20);
            this.Part0.TabIndex = 0;
            this.Part0.Text = "";
            this.Part0.TextChanged += new System.EventHandler(this.Part_TextChanged);
            this.Part0.Enter += new System.EventHandler(this.Part_Enter);
            this.Part0.OnPaste += new StepLicense.TextBoxEx.PasteHandler(this.Part0_OnPaste);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.Location = new System.Drawing.Point(150, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(8, 24);
            this.label1.TabIndex = 2;
            this.label1.Text = "-";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label2.Location = new System.Drawing.Point(222, 1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(8, 24);
            this.label2.TabIndex = 4;
            this.label2.Text = "-";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label3.Location = new System.Drawing.Point(294, 1);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(8, 24);
            this.label3.TabIndex = 6;
            this.label3.Text = "-";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label4.Location = new System.Drawing.Point(366, 1);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(8, 24);
            this.label4.TabIndex = 8;
            this.label4.Text = "-";
            // 
            // LicenseNumberRadio
            // 
            this.LicenseNumberRadio.Checked = true;
            this.LicenseNumberRadio.Location = new System.Drawing.Point(23, 123);
            this.LicenseNumberRadio.Name = "LicenseNumberRadio";
            this.LicenseNumberRadio.Size = new System.Drawing.Size(257, 24);
            this.LicenseNumberRadio.TabIndex = 6;
            this.LicenseNumberRadio.TabStop = true;
            this.LicenseNumberRadio.CheckedChanged += new System.EventHandler(this.LicenseNumberRadio_CheckedChanged);
            // 
            // textBoxUser
            // 
            this.textBoxUser.Location = new System.Drawing.Point(162, 20);
            this.textBoxUser.MaxLength = 255;
            this.textBoxUser.Name = "textBoxUser";
            this.textBoxUser.Size = new System.Drawing.Size(286, 20);
            this.textBoxUser.TabIndex = 2;
            this.textBoxUser.Text = "";
            // 
            // textBoxOrganization
            // 
            this.textBoxOrganization.Location = new System.Drawing.Point(162, 48);
            this.textBoxOrganization.MaxLength = 255;
            this.textBoxOrganization.Name = "textBoxOrganization";
            this.textBoxOrganization.Size = new System.Drawing.Size(286, 20);
            this.textBoxOrganization.TabIndex = 4;
            this.textBoxOrganization.Text = "";
            // 
            // labelUser
            // 
            this.labelUser.Location = new System.Drawing.Point(18, 22);
            this.labelUser.Name = "labelUser";
            this.labelUser.Size = new System.Drawing.Size(92, 16);
            this.labelUser.TabIndex = 1;
            this.labelUser.Text = "&User name:";
            // 
            // labelOrganization
            // 
            this.labelOrganization.Location = new System.Drawing.Point(18, 50);
            this.labelOrganization.Name = "labelOrganization";
            this.labelOrganization.Size = new System.Drawing.Size(92, 16);
            this.labelOrganization.TabIndex = 3;
            this.labelOrganization.Text = "&Organization:";
            // 
            // labelDesc
            // 
            this.labelDesc.Location = new System.Drawing.Point(18, 85);
            this.labelDesc.Name = "labelDesc";
            this.labelDesc.Size = new System.Drawing.Size(441, 37);
            this.labelDesc.TabIndex = 5;
            this.labelDesc.Text = "If you have purchased LansaRel enter the 25 digit Product Key, alternatively yo" +
                "u can install a 30 day evaluation version.";
            // 
            // panelEnerprise
            // 
            this.panelEnerprise.Controls.Add(this.textProductKeyEnt);
            this.panelEnerprise.Location = new System.Drawing.Point(19, 146);
            this.panelEnerprise.Name = "panelEnerprise";
            this.panelEnerprise.Size = new System.Drawing.Size(435, 109);
            this.panelEnerprise.TabIndex = 10;
            this.panelEnerprise.Visible = false;
            // 
            // textProductKeyEnt
            // 
            this.textProductKeyEnt.Location = new System.Drawing.Point(5, 5);
            this.textProductKeyEnt.Multiline = true;
            this.textProductKeyEnt.Name = "textProductKeyEnt";
            this.textProductKeyEnt.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textProductKeyEnt.Size = new System.Drawing.Size(425, 100);
            this.textProductKeyEnt.TabIndex = 0;
            this.textProductKeyEnt.Text = "";
            // 
            // EvaluationRadio
            // 
            this.EvaluationRadio.Location = new System.Drawing.Point(23, 227);
            this.EvaluationRadio.Name = "EvaluationRadio";
            this.EvaluationRadio.Size = new System.Drawing.Size(257, 24);
            this.EvaluationRadio.TabIndex = 9;
            this.EvaluationRadio.CheckedChanged += new System.EventHandler(this.CorporateRadio_CheckedChanged);
            // 
            // CorporateRadio
            // 
            this.CorporateRadio.Location = new System.Drawing.Point(23, 190);
            this.CorporateRadio.Name = "CorporateRadio";
            this.CorporateRadio.Size = new System.Drawing.Size(257, 24);
            this.CorporateRadio.TabIndex = 8;
            this.CorporateRadio.Text = "&Managed by LansaRel enterprise server";
            this.CorporateRadio.Visible = false;
            this.CorporateRadio.CheckedChanged += new System.EventHandler(this.CorporateRadio_CheckedChanged);
            // 
            // StepLicense
            // 
            this.Controls.Add(this.labelOrganization);
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.textBoxOrganization);
            this.Controls.Add(this.textBoxUser);
            this.Controls.Add(this.panelLicense);
            this.Controls.Add(this.labelDesc);
            this.Controls.Add(this.EvaluationRadio);
            this.Controls.Add(this.LicenseNumberRadio);
            this.Controls.Add(this.CorporateRadio);
            this.Controls.Add(this.panelEnerprise);
            this.Name = "StepLicense";
            this.NextStep = "Step2";
            this.PreviousStep = "Step1";
            this.ShowStep += new System.EventHandler(this.StepLicense_ShowStep);
            this.Controls.SetChildIndex(this.panelEnerprise, 0);
            this.Controls.SetChildIndex(this.CorporateRadio, 0);
            this.Controls.SetChildIndex(this.LicenseNumberRadio, 0);
            this.Controls.SetChildIndex(this.EvaluationRadio, 0);
            this.Controls.SetChildIndex(this.labelDesc, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.panelLicense, 0);
            this.Controls.SetChildIndex(this.textBoxUser, 0);
            this.Controls.SetChildIndex(this.textBoxOrganization, 0);
            this.Controls.SetChildIndex(this.labelUser, 0);
            this.Controls.SetChildIndex(this.labelOrganization, 0);
            this.panelLicense.ResumeLayout(false);
            this.panelEnerprise.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Resets the key to the evaluation marker and validates only when the key option is
        /// selected. Any failed check shows a warning and returns before base.OnNext, so the wizard
        /// stays on this page.
        /// </summary>
        protected override void OnNext()
        {
            licensekey = " ";
            if (!EvaluationRadio.Checked && !CorporateRadio.Checked)
            {

                licensekey = GetLicenseKey();
                if (licensekey.Trim() == "")
                {
                    MessageBox.Show(RC.StepLicense.InvalidLicenseNumber,
                        RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                try
                {
                    // Any exception from parsing or querying the key lands in the catch below and
                    // is reported as an invalid key.
                    LansaRel.Init.KeyManagement key = new LansaRel.Init.KeyManagement(licensekey);
                    bool isValidPID = key.IsValidPID();
                    int edition = key.GetEdition();
                    // Edition 1 counts only when the key's name code is also 1; otherwise it is
                    // treated as 0. For example, a key reporting edition 1 with name code 2
                    // matches only a Setup.Edition whose integer value is 0.
                    if (edition == 1)
                    {
                        if (key.GetPIDName() != 1)
                        {
                            edition = 0;
                        }
                    }
                    if (isValidPID == false || (int)Setup.Edition != edition || key.GetExpirationDate() < DateTime.Now)
                    {
                        MessageBox.Show(RC.StepLicense.InvalidLicenseNumber, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    if (key.IsVersionCompatible(GetType().Assembly.GetName().Version.ToString()) == false)
                    {
                        MessageBox.Show(RC.StepLicense.InvalidLicenseVersion, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // Only keys with a positive period get the remaining-days message and the
                    // StepFeature routing. For example, 45 remaining days shows today plus 45 days
                    // formatted as dd/MM/yyyy.
                    int period = key.GetPIDPeriod();
                    if (period > 0)
                    {
                        int days = key.GetRemainedDays();
                        string msg = string.Format(RC.StepLicense.LicenseExpiryDate, days, DateTime.Now.AddDays(days).ToString("dd/MM/yyyy"));
                        MessageBox.Show(msg, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        StepFeature sf = Wizard.GetStep("StepFeature") as StepFeature;
                        if (sf != null)
                        {
                            BaseStep bs;
                            EmailCaptureSupported = key.SupportApplication(LansaRel.Init.eSupportedApplications.EmailCapture);
                            // Splices StepFeature in between this page and its current successor
                            // by rewiring the Previous and Next links of all three steps; this is
                            // skipped if StepFeature or Step2 is already next.
                            if (EmailCaptureSupported && (NextStep != "StepFeature" && NextStep != "Step2"))
                            {
                                bs = Wizard.GetStep(NextStep);
                                NextStep = "StepFeature";
                                sf.PreviousStep = Name;
                                sf.NextStep = bs.Name;
                                bs.PreviousStep = "StepFeature";
                            }
                            // Reverse splice: when the key lacks email capture and StepFeature is
                            // next, this page links straight to StepFeature's successor.
                            if (!EmailCaptureSupported && NextStep == "StepFeature")
                            {
                                bs = Wizard.GetStep(sf.NextStep);
                                NextStep = sf.NextStep;
                                bs.PreviousStep = Name;
                            }
                        }
                    }
                }
                catch
                {
                    MessageBox.Show(RC.StepLicense.InvalidLicenseNumber, RC.Globals.LansaRel,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            // Corporate mode stores an empty key, so a later ShowStep on startup restores the
            // corporate option from it.
            Setup.IsCorporate = CorporateRadio.Checked;
            if (Setup.IsCorporate) licensekey = "";
            base.OnNext();
        }

        /// <summary>
        /// Six boxes of five characters give 30, so Next is enabled exactly when every box is full;
        /// for Enterprise the length of the multiline text is compared instead. A full box moves
        /// focus forward, and after a paste the move starts from Part5, so focus goes past the last
        /// box.
        /// </summary>
        private void Part_TextChanged(object sender, EventArgs e)
        {
            if (GetLicenseKey().Length == 30)
            {
                this.Wizard.NextEnabled = true;
            }
            else
            {
                this.Wizard.NextEnabled = false;
            }
            if (((TextBox)sender).Text.Length == 5)
                SelectNextControl(pasteCompleted ? Part5 : (Control)sender, true, true, true, true);

        }

        /// <summary>
        /// Clearing pasteCompleted here limits the jump from Part5 to the text changes that follow
        /// a paste, until focus enters another box. SelectAll lets new typing replace the contents
        /// of a full box.
        /// </summary>
        private void Part_Enter(object sender, EventArgs e)
        {
            pasteCompleted = false;
            ((TextBox)sender).SelectAll();
        }

        /// <summary>
        /// Set by Part0_OnPaste after all six boxes are filled and cleared by Part_Enter.
        /// </summary>
        bool pasteCompleted = false;
        /// <summary>
        /// Expects 30 characters with the separators already removed by TextBoxEx. Characters 0-4
        /// go to Part0, 5-9 to Part1, and so on up to 25-29 in Part5. Each assignment raises that
        /// box's TextChanged handler.
        /// </summary>
        private void Part0_OnPaste(string data)
        {
            Part0.Text = data.Substring(0, 5);
            Part1.Text = data.Substring(5, 5);
            Part2.Text = data.Substring(10, 5);
            Part3.Text = data.Substring(15, 5);
            Part4.Text = data.Substring(20, 5);
            Part5.Text = data.Substring(25, 5);
            pasteCompleted = true;

        }
        /// <summary>
        /// Enterprise returns the multiline text unchanged. Other editions concatenate the boxes in
        /// order, so six full boxes give a 30-character key with no dashes.
        /// </summary>
        private string GetLicenseKey()
        {
            if (Setup.Edition == Setup.eEdition.Enterprise)
            {
                return textProductKeyEnt.Text;
            }
            return Part0.Text + Part1.Text + Part2.Text + Part3.Text + Part4.Text + Part5.Text;
        }
        /// <summary>
        /// Runs each time the page is shown. In the Home edition it only selects evaluation and
        /// leaves the key controls hidden.
        /// </summary>
        private void StepLicense_ShowStep(object sender, System.EventArgs e)
        {
            PageShowed = true;
            if (Setup.Edition == Setup.eEdition.Home)
            {
                EvaluationRadio.Checked = true;
                return;
            }

            Wizard.GetStep("StepCheck");

            // Evaluation is withheld for Enterprise, for upgrades of a non-Home edition from an
            // older personal install, and when Setup reports expiry.
            if (Setup.Edition == Setup.eEdition.Enterprise ||
                (Setup.oldIsPersopnal && Setup.Edition != Setup.eEdition.Home) ||
                Setup.IsExpired)
            {
                EvaluationRadio.Visible = false;
            }

            if (Setup.Edition == Setup.eEdition.Home)
            {
                CorporateRadio.Visible = false;
                EvaluationRadio.Top = CorporateRadio.Top;
            }

            if (Setup.Edition != Setup.eEdition.Enterprise)
            {
                // On startup, a non-blank stored key is split back into the six boxes. A key
                // shorter than 30 characters makes Substring throw; the boxes filled so far keep
                // their text and the exception is ignored.
                if (IsStartup)
                {
                    if (licensekey.Trim() != "")
                    {
                        try
                        {
                            Part0.Text = licensekey.Substring(0, 5);
                            Part1.Text = licensekey.Substring(5, 5);
                            Part2.Text = licensekey.Substring(10, 5);
                            Part3.Text = licensekey.Substring(15, 5);
                            Part4.Text = licensekey.Substring(20, 5);
                            Part5.Text = licensekey.Substring(25, 5);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // A blank stored key restores the matching option if it is visible: a
                        // single space selects evaluation and an empty string selects corporate.
                        if (EvaluationRadio.Visible) EvaluationRadio.Checked = (licensekey == " ");
                        if (CorporateRadio.Visible) CorporateRadio.Checked = (licensekey == "");
                    }
                }
                if (EvaluationRadio.Checked || CorporateRadio.Checked)
                {
                    this.Wizard.NextEnabled = true;
                }
                else
                {
                    // With no non-key option checked, Next is enabled for a full 30-character key
                    // or when the Enterprise box has text.
                    if (textProductKeyEnt.Text != "" || GetLicenseKey().Length == 30)
                    {
                        this.Wizard.NextEnabled = true;
                    }
                    else
                    {
                        this.Wizard.NextEnabled = false;
                    }
                }
            }
            else
            {
                // Enterprise uses the free-form multiline box with no length check here;
                // validation waits for OnNext.
                panelEnerprise.Visible = true;
                panelLicense.Visible = false;
                EvaluationRadio.Visible = false;
                CorporateRadio.Visible = false;
                LicenseNumberRadio.Visible = false;
                Wizard.NextEnabled = true;
            }

            textBoxUser.Focus();
        }

        /// <summary>
        /// Applies the same Next rule as Part_TextChanged but without the focus move, since Part5
        /// is the last box.
        /// </summary>
        private void Part5_TextChanged(object sender, System.EventArgs e)
        {
            if (GetLicenseKey().Length == 30)
            {
                this.Wizard.NextEnabled = true;
            }
            else
            {
                this.Wizard.NextEnabled = false;
            }
        }

        /// <summary>
        /// Reads the product ID, user and organization from the product's earlier registration key,
        /// but only before the page has been shown. An empty product ID leaves licensekey
        /// unchanged; read errors are swallowed and the registry key is still closed.
        /// </summary>
        public void UpgradeMode()
        {
            if (!PageShowed)
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\TORTEZA\\LansaRel\\1.0\\Registration\\");
                if (key != null)
                {
                    try
                    {
                        object val = key.GetValue("Product ID");
                        if (val != null && val.ToString() != "")
                        {
                            licensekey = val.ToString();
                        }
                        val = key.GetValue("User");
                        if (val != null)
                        {
                            textBoxUser.Text = val.ToString();
                        }
                        val = key.GetValue("Organization");
                        if (val != null)
                        {
                            textBoxOrganization.Text = val.ToString();
                        }
                    }
                    catch
                    {
                    }
                    key.Close();
                }
            }
        }
        /// <summary>
        /// Part0 is not wired to this handler, so there is no move back out of the first box.
        /// </summary>
        private void Part_KeyDown(object sender, KeyEventArgs e)
        {
            int Length = ((TextBox)sender).Text.Length;
            // This handles the backspace situation.
            if (e.KeyValue == 8 && Length == 0)
                SelectNextControl(((Control)sender), false, true, true, true);
        }

        /// <summary>
        /// A text box that intercepts one window message so that clipboard text holding a whole key
        /// can be handed to a subscriber.
        /// </summary>
        class TextBoxEx : TextBox
        {
            public delegate void PasteHandler(string data);
            public event PasteHandler OnPaste;

            protected override void WndProc(ref Message m)
            {

                // Handled only when a subscriber is attached. The message is passed to
                // base.WndProc afterwards in every case, so the default paste still runs.
                if (m.Msg == 0x0302 && OnPaste != null)
                {
                    if (System.Windows.Forms.Clipboard.GetDataObject().GetDataPresent(DataFormats.StringFormat))
                    {
                        string data =
                            (string)System.Windows.Forms.Clipboard.GetDataObject().GetData(DataFormats.StringFormat);
                        // Accepts either 30 word characters in a row or five groups of five
                        // characters, each followed by a dash or whitespace, then a final group of
                        // five. For example, "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY-Z1234" becomes the
                        // 30-character "ABCDEFGHIJKLMNOPQRSTUVWXYZ1234" once dashes and spaces are
                        // removed.
                        Regex regex = new Regex("(\\w{30})|((\\w{5}(-|\\s)){5}\\w{5})");
                        if (regex.IsMatch(data))
                        {
                            data = data.Replace("-", "");
                            data = data.Replace(" ", "");
                            OnPaste(data);
                        }
                    }
                }
                base.WndProc(ref m);
            }
        }
        /// <summary>
        /// The six boxes are editable only while the key option is selected. Next stays disabled
        /// while that option is on and the key is shorter than 30 characters. Turning the option
        /// off enables Next, because another option is being selected.
        /// </summary>
        private void LicenseNumberRadio_CheckedChanged(object sender, System.EventArgs e)
        {
            panelLicense.Enabled = LicenseNumberRadio.Checked;
            if (LicenseNumberRadio.Checked && GetLicenseKey().Length < 30)
            {
                this.Wizard.NextEnabled = false;
            }
            else
            {
                this.Wizard.NextEnabled = true;
            }
        }

        /// <summary>
        /// Shared by the evaluation and corporate options. Checking either one enables Next without
        /// a key; an uncheck leaves the state to the handler of the newly checked option.
        /// </summary>
        private void CorporateRadio_CheckedChanged(object sender, System.EventArgs e)
        {
            if (((RadioButton)sender).Checked)
                this.Wizard.NextEnabled = true;
        }
    }
}
