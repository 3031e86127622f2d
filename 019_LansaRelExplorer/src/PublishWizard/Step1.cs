/*
 * Asks for the name of the new publish list. When the step is shown with an empty box, it proposes
 * the first numbered default name that no list on the publish server already uses. Each edit of
 * the box turns the wizard's Next button on or off. On validation the trimmed name is checked
 * again against the server's list names, ignoring case: a clash shows an error and keeps the
 * wizard on this step, and any other name is stored in PublishList.Name.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using LansaRel.Controls;

namespace LansaRel.Explorer.PublishWizard {

    public class Step1 : PublishBaseStep {

        private Label lblDescription;

        private TextBox txtName;
        private Label lblName;

        /// <summary>
        /// InitializeComponent in this class does not assign this container, so it stays null and
        /// Dispose skips it.
        /// </summary>
        private Container components = null;

        public Step1 () {

            this.InitializeComponent ();

            // The controls only exist once InitializeComponent has run, so the resource texts must
            // be set after it; they replace the designer's placeholder texts.
            this.StepTitle = RC.PublishWizard.Step1.Title;

            lblDescription.Text = RC.PublishWizard.Step1.Description;
            lblName.Text = RC.PublishWizard.Step1.Name;

            // This handler also fires when ShowStep fills in the default name, so Next becomes
            // enabled without the user typing.
            this.txtName.TextChanged += new EventHandler (this.txtName_TextChanged);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose (bool disposing) {

            if (disposing) {

                if (components != null) {
                    components.Dispose ();
                }
            }

            base.Dispose (disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent () {

            this.lblDescription = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(24, 8);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(424, 80);
            this.lblDescription.TabIndex = 0;
            this.lblDescription.Text = "labelDescription";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(24, 76);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(322, 20);
            this.txtName.TabIndex = 2;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(24, 58);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(35, 13);
            this.lblName.TabIndex = 1;
            this.lblName.Text = "Name";
            // 
            // Step1
            // 
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblDescription);
            this.Name = "Step1";
            this.NextStep = "Step2";
            this.PreviousStep = "Step0";
            this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step1_ShowStep);
            this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.Step1_ValidateStep);
            // Each SetChildIndex(…, 0) moves a control to the front, so the last call wins.
            // lblDescription spans y 8 to 88 and overlaps lblName at y 58 and txtName at y 76, so
            // this order puts those two above the description label.
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.lblDescription, 0);
            this.Controls.SetChildIndex(this.txtName, 0);
            this.Controls.SetChildIndex(this.lblName, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void Step1_ShowStep (object sender, ShowStepEventArgs e) {

            // A default is proposed only while the box is empty, so a name the user typed survives
            // going back and forth between steps.
            if (this.txtName.Text.Length == 0) {

                List<string> publishListsNames = Wizard.Peer.PublishServer.PublishListNames;

                // Tries index 1, 2, 3 and so on until a formatted name matches no server list. For
                // example, if the names for 1 and 2 exist in any letter case, index 3 is the first
                // free one and goes into the box.
                bool nameExist = true;
                int index = 1;
                while (nameExist) {
                    nameExist = false;
                    string name = String.Format (RC.PublishWizard.Step1.PublishListName, index);
                    // Every server name is compared, ignoring case; any single match is enough to
                    // move on to the next index.
                    foreach (string liststName in publishListsNames) {
                        if (String.Compare (liststName, name, true) == 0) {
                            nameExist = true;
                        }
                    }
                    if(!nameExist) {
                        txtName.Text = name;
                    }
                    index++;
                }
            }
        }

        private void txtName_TextChanged (object sender, EventArgs e) {

            // A name of only spaces counts as empty and disables Next.
            this.Wizard.NextEnabled = (this.txtName.Text.Trim () != string.Empty);
        }

        private void Step1_ValidateStep (object sender, CancelEventArgs e) {

            // The server's list names are checked again here because the name may have been typed
            // after the default was chosen.
            List<string> publishListsNames = Wizard.Peer.PublishServer.PublishListNames;

            foreach (string liststName in publishListsNames) {
                if (String.Compare (liststName, txtName.Text.Trim (), true) == 0) {
                    MessageBox.Show (
                        string.Format (RC.PublishWizard.PublishListAlreadyExist, txtName.Text.Trim ()),
                        RC.PublishWizard.Title,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand
                    );
                    // Cancelling keeps the wizard on this step and leaves PublishList.Name
                    // unchanged.
                    e.Cancel = true;
                    return;
                }
            }

            PublishList.Name = txtName.Text.Trim();
        }
    }
}
