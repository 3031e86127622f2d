/*
 * Lets the user choose which account the connection uses: the current Windows account, or a typed
 * user name and password with an option to remember the password. When the page appears, the
 * selected peer's web server type sets the layout. For IIS both choices are offered, with the
 * current account preselected. Otherwise the choice is hidden and typed credentials are forced.
 * Radio changes and user-name edits both go through textChanged, which keeps Next enabled only
 * when the chosen option is complete, and validation copies the result into the Wizard.
 */
using System;
using Environment = System.Environment;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Util;
using LansaRel.Events;
using LansaRel.Controls;
using LansaRel.Win32;

namespace LansaRel.Explorer.SpaceWizard
{
	public class Step3_2 : BaseStep 
	{
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.RadioButton radioButtonDiffrent;
		private System.Windows.Forms.Label labelUserName;
		private System.Windows.Forms.TextBox textBoxUsername;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.CheckBox checkBoxRemember;
		private System.Windows.Forms.RadioButton radioButtonCurrent;
		/// <summary>
		/// Sits at the same position as radioButtonDiffrent, so the two take turns by visibility
		/// when the choice is hidden.
		/// </summary>
		private System.Windows.Forms.Label labelConnectAs;

        private System.ComponentModel.Container components = null;

        public Step3_2()
        {
            InitializeComponent();

            StepTitle = RC.SpaceWizard.Step3_2.Title;

            labelDescription.Text = RC.SpaceWizard.Step3_2.Title;
            radioButtonDiffrent.Text = RC.SpaceWizard.Step3_2.Different;
            labelConnectAs.Text = RC.SpaceWizard.Step3_2.ConnectAs;
            labelUserName.Text = RC.SpaceWizard.Step3_2.UserName;
            labelPassword.Text = RC.SpaceWizard.Step3_2.Password;
            checkBoxRemember.Text = RC.SpaceWizard.Step3_2.RememberPassword;
            radioButtonCurrent.Text = string.Format(RC.SpaceWizard.Step3_2.Current, Environment.UserDomainName+'\\'+Environment.UserName);
        }
             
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

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.textBoxUsername = new System.Windows.Forms.TextBox();
			this.labelUserName = new System.Windows.Forms.Label();
			this.labelPassword = new System.Windows.Forms.Label();
			this.labelDescription = new System.Windows.Forms.Label();
			this.radioButtonCurrent = new System.Windows.Forms.RadioButton();
			this.radioButtonDiffrent = new System.Windows.Forms.RadioButton();
			this.checkBoxRemember = new System.Windows.Forms.CheckBox();
			this.labelConnectAs = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.AcceptsReturn = true;
			this.textBoxPassword.Location = new System.Drawing.Point(128, 144);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(160, 20);
			this.textBoxPassword.TabIndex = 6;
			this.textBoxPassword.Text = "";
			// 
			// textBoxUsername
			// 
			this.textBoxUsername.Location = new System.Drawing.Point(128, 120);
			this.textBoxUsername.Name = "textBoxUsername";
			this.textBoxUsername.Size = new System.Drawing.Size(160, 20);
			this.textBoxUsername.TabIndex = 4;
			this.textBoxUsername.Text = "";
			this.textBoxUsername.TextChanged += new System.EventHandler(this.textChanged);
			// 
			// labelUserName
			// 
			this.labelUserName.Location = new System.Drawing.Point(56, 120);
			this.labelUserName.Name = "labelUserName";
			this.labelUserName.Size = new System.Drawing.Size(66, 19);
			this.labelUserName.TabIndex = 3;
			this.labelUserName.Text = "labelUserName";
			// 
			// labelPassword
			// 
			this.labelPassword.Location = new System.Drawing.Point(56, 144);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(66, 18);
			this.labelPassword.TabIndex = 5;
			this.labelPassword.Text = "labelPassword";
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(24, 8);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(424, 48);
			this.labelDescription.TabIndex = 0;
			this.labelDescription.Text = "labelDescription";
			// 
			// radioButtonCurrent
			// 
			this.radioButtonCurrent.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButtonCurrent.Location = new System.Drawing.Point(24, 56);
			this.radioButtonCurrent.Name = "radioButtonCurrent";
			this.radioButtonCurrent.Size = new System.Drawing.Size(400, 24);
			this.radioButtonCurrent.TabIndex = 1;
			this.radioButtonCurrent.Text = "radioButtonCurrent";
			this.radioButtonCurrent.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonDiffrent
			// 
			this.radioButtonDiffrent.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButtonDiffrent.Location = new System.Drawing.Point(24, 88);
			this.radioButtonDiffrent.Name = "radioButtonDiffrent";
			this.radioButtonDiffrent.Size = new System.Drawing.Size(400, 24);
			this.radioButtonDiffrent.TabIndex = 2;
			this.radioButtonDiffrent.Text = "radioButtonDiffrent";
			this.radioButtonDiffrent.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// checkBoxRemember
			// 
			this.checkBoxRemember.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxRemember.Location = new System.Drawing.Point(128, 168);
			this.checkBoxRemember.Name = "checkBoxRemember";
			this.checkBoxRemember.Size = new System.Drawing.Size(160, 20);
			this.checkBoxRemember.TabIndex = 7;
			this.checkBoxRemember.Text = "checkBoxRemember";
			// 
			// labelConnectAs
			// 
			this.labelConnectAs.Location = new System.Drawing.Point(24, 88);
			this.labelConnectAs.Name = "labelConnectAs";
			this.labelConnectAs.Size = new System.Drawing.Size(400, 23);
			this.labelConnectAs.TabIndex = 8;
			this.labelConnectAs.Text = "labelConnectAs";
			this.labelConnectAs.Visible = false;
			// 
			// Step3_2
			// 
			this.Controls.Add(this.checkBoxRemember);
			this.Controls.Add(this.radioButtonDiffrent);
			this.Controls.Add(this.radioButtonCurrent);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.textBoxUsername);
			this.Controls.Add(this.labelUserName);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.labelConnectAs);
			this.Name = "Step3_2";
			this.NextStep = "Step3a_2";
			this.PreviousStep = "Step2_2";
			this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.Step3_2_ValidateStep);
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step3_2_ShowStep);
			this.Controls.SetChildIndex(this.labelConnectAs, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.labelPassword, 0);
			this.Controls.SetChildIndex(this.labelUserName, 0);
			this.Controls.SetChildIndex(this.textBoxUsername, 0);
			this.Controls.SetChildIndex(this.textBoxPassword, 0);
			this.Controls.SetChildIndex(this.labelDescription, 0);
			this.Controls.SetChildIndex(this.radioButtonCurrent, 0);
			this.Controls.SetChildIndex(this.radioButtonDiffrent, 0);
			this.Controls.SetChildIndex(this.checkBoxRemember, 0);
			this.ResumeLayout(false);

		}
		#endregion
        
        private void Step3_2_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
        {
            if( ((Wizard)Wizard).SelectedPeer!=null && 
                 ((Wizard)Wizard).SelectedPeer.WebServerType==eWebServerType.IIS )
            {
                labelDescription.Text = RC.SpaceWizard.Step3_2.Title;

                radioButtonCurrent.Visible = radioButtonDiffrent.Visible = true;
                radioButtonCurrent.Checked = true;
                labelConnectAs.Visible = false;
            }
            else
            {
                labelDescription.Text = RC.SpaceWizard.Step3_2.Description;

                radioButtonCurrent.Visible = radioButtonDiffrent.Visible = false;
                // Checking the hidden "different" option also clears the current-account option,
                // so radioButton_CheckedChanged enables the credential fields.
                radioButtonDiffrent.Checked = true;
                labelConnectAs.Visible = true;
            }
            // Setting Checked to the value it already has raises no CheckedChanged, so Next is
            // refreshed explicitly here.
            textChanged(this,new EventArgs());
        }

        /// <summary>
        /// RememberPassword is stored whichever option is chosen, while null credentials stand for
        /// the current account, as Step4_2 reads them.
        /// </summary>
        private void Step3_2_ValidateStep(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((Wizard)Wizard).Username = radioButtonDiffrent.Checked ? textBoxUsername.Text: null;
            ((Wizard)Wizard).Password = radioButtonDiffrent.Checked ? textBoxPassword.Text: null;
            ((Wizard)Wizard).RememberPassword = checkBoxRemember.Checked;
        }

		private void textChanged(object sender, System.EventArgs e)
		{
            // A user name made only of spaces keeps Next disabled; an empty password is accepted.
            if( radioButtonDiffrent.Checked )
				Wizard.NextEnabled = textBoxUsername.Text.Trim()!="";
            else
                Wizard.NextEnabled = true;
        }

        private void radioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // Both radio buttons share this handler, so it runs for the one being cleared as well
            // as the one being checked.
            labelUserName.Enabled = textBoxUsername.Enabled =
                labelPassword.Enabled = textBoxPassword.Enabled =
                checkBoxRemember.Enabled = radioButtonDiffrent.Checked;

            textChanged(this,new EventArgs());
        }
	}
}
