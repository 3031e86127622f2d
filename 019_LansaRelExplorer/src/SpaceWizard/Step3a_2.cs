/*
 * Asks for the display name of the space being connected. Arriving forward fills the box with a
 * suggestion taken from the selected peer, or from the host of the typed address. A one-time
 * proposedName overrides both. Next stays enabled only for a non-blank name. Validation checks the
 * trimmed text with EPeers.ValidateSpaceName before storing it as the Wizard's SpaceName.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Util;
using LansaRel.Controls;
using LansaRel.Events;
using LansaRel.Win32;

namespace LansaRel.Explorer.SpaceWizard
{
	public class Step3a_2 : BaseStep 
	{
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Label labelDisplayName;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.CheckBox checkBoxReconnect;

        private System.ComponentModel.Container components = null;

        public Step3a_2()
        {
            InitializeComponent();

            StepTitle = RC.SpaceWizard.Step3a_2.Title;

            labelDescription.Text = RC.SpaceWizard.Step3a_2.Description;
            labelDisplayName.Text = RC.SpaceWizard.Step3a_2.DisplayName;
            checkBoxReconnect.Text = RC.SpaceWizard.Step3a_2.Reconnect;

            // MaxLength limits only typing, so a longer suggestion assigned in ShowStep still
            // appears in full.
            textBoxName.MaxLength = 32;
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
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelDisplayName = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.checkBoxReconnect = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Name = "Description";
            // 
            // textBoxName
            // 
            this.textBoxName.AcceptsReturn = true;
            this.textBoxName.Location = new System.Drawing.Point(128, 56);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(160, 20);
            this.textBoxName.TabIndex = 4;
            this.textBoxName.Text = "";
            this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
            // 
            // labelDisplayName
            // 
            this.labelDisplayName.Location = new System.Drawing.Point(24, 56);
            this.labelDisplayName.Name = "labelDisplayName";
            this.labelDisplayName.Size = new System.Drawing.Size(96, 16);
            this.labelDisplayName.TabIndex = 3;
            this.labelDisplayName.Text = "labelDisplayName";
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(24, 8);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(424, 48);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "labelDescription";
            // 
            // checkBoxReconnect
            // 
            this.checkBoxReconnect.Checked = true;
            this.checkBoxReconnect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxReconnect.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxReconnect.Location = new System.Drawing.Point(128, 88);
            this.checkBoxReconnect.Name = "checkBoxReconnect";
            this.checkBoxReconnect.Size = new System.Drawing.Size(170, 24);
            this.checkBoxReconnect.TabIndex = 5;
            this.checkBoxReconnect.Text = "checkBoxReconnect";
            // 
            // Step3a_2
            // 
            this.Controls.Add(this.checkBoxReconnect);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelDisplayName);
            this.Name = "Step3a_2";
            this.NextStep = "Step4_2";
            this.PreviousStep = "Step3_2";
            this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.Step3a_2_ValidateStep);
            this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step3a_2_ShowStep);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.labelDisplayName, 0);
            this.Controls.SetChildIndex(this.textBoxName, 0);
            this.Controls.SetChildIndex(this.labelDescription, 0);
            this.Controls.SetChildIndex(this.checkBoxReconnect, 0);
            this.ResumeLayout(false);

        }
		#endregion

        private void Step3a_2_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
        {
            // Coming back from a later step leaves the user's edited name in place.
            if( e.Direction==LansaRel.Controls.BaseWizard.StepDirection.Forward )
            {
                if( ((Wizard)Wizard).SelectedPeer==null )
                {
                    try { 
                        Uri h = new Uri(((Wizard)Wizard).AnotherSpace);
                        textBoxName.Text = h.Host;
                    }
                    catch {
                        // A value that is not an absolute URI, such as a bare name, makes the
                        // constructor throw and is then used unchanged.
                        textBoxName.Text = ((Wizard)Wizard).AnotherSpace;
                    }
                }
                else
                    textBoxName.Text = ((Wizard)Wizard).SelectedPeer.Name;

                // proposedName is cleared after use, so it overrides the suggestion only once.
                if( ((Wizard)Wizard).proposedName!=null )
                {
                    textBoxName.Text = ((Wizard)Wizard).proposedName;
                    ((Wizard)Wizard).proposedName = null;
                }
                // Backslashes become spaces, so "A\B" is suggested as "A B".
                textBoxName.Text = textBoxName.Text.Replace( '\\', ' ' );
            }
        }

        private void Step3a_2_ValidateStep(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string n = textBoxName.Text.Trim();
            // The same trimmed text is both checked and stored, so surrounding spaces never reach
            // SpaceName.
            if( !EPeers.ValidateSpaceName(n,false) ) {
                textBoxName.Focus();
                e.Cancel = true;
                return;
            }

            ((Wizard)Wizard).SpaceName = textBoxName.Text.Trim();
        }

        private void textBoxName_TextChanged(object sender, System.EventArgs e)
        {
            Wizard.NextEnabled = textBoxName.Text.Trim()!="";
        }
	}
}
