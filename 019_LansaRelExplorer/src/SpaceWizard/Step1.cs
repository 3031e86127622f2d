/*
 * Wizard page for naming a new space and giving it a description. Next stays disabled until the
 * trimmed name is non-empty. On validation the name is checked with EPeers.ValidateSpaceName; if
 * it passes, the trimmed name and the untrimmed description are stored on the Wizard for later
 * pages.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Controls;

namespace LansaRel.Explorer.SpaceWizard
{
	/// <summary>
	/// Summary description for Step1.
	/// </summary>
    public class Step1 : LansaRel.Controls.BaseStep
    {
        private Label labelDescription;
        private Label labelContinue;
        private Label labelName;
        private TextBox textBoxName;
        private Label labelSpaceDesc;
        private TextBox textBoxSpaceDesc;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        public Step1()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // TITLES
            StepTitle = RC.SpaceWizard.Step1.Title;
            StepDescription = RC.SpaceWizard.Step1.Title;
            labelDescription.Text = RC.SpaceWizard.Step1.Description;
            labelName.Text = RC.SpaceWizard.Step1.Name;
            labelSpaceDesc.Text = RC.SpaceWizard.Step1.SpaceDesc;
            labelContinue.Text = RC.SpaceWizard.Step1.Continue;
            // Input limits are 32 characters for the name and 255 for the description.
            textBoxName.MaxLength = 32;
            textBoxSpaceDesc.MaxLength = 255;
        }

        #region Dispose
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelContinue = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.textBoxSpaceDesc = new System.Windows.Forms.TextBox();
            this.labelSpaceDesc = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Name = "Description";
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(24, 8);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(424, 80);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "labelDescription";
            // 
            // labelContinue
            // 
            this.labelContinue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelContinue.Location = new System.Drawing.Point(24, 170);
            this.labelContinue.Name = "labelContinue";
            this.labelContinue.Size = new System.Drawing.Size(192, 24);
            this.labelContinue.TabIndex = 5;
            this.labelContinue.Text = "labelContinue";
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(24, 112);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(130, 23);
            this.labelName.TabIndex = 1;
            this.labelName.Text = "labelName";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(160, 112);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.TabIndex = 2;
            this.textBoxName.Text = "";
            this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
            // 
            // textBoxSpaceDesc
            // 
            this.textBoxSpaceDesc.Location = new System.Drawing.Point(160, 140);
            this.textBoxSpaceDesc.Name = "textBoxSpaceDesc";
            this.textBoxSpaceDesc.Size = new System.Drawing.Size(300, 20);
            this.textBoxSpaceDesc.TabIndex = 4;
            this.textBoxSpaceDesc.Text = "";
            // 
            // labelSpaceDesc
            // 
            this.labelSpaceDesc.Location = new System.Drawing.Point(24, 140);
            this.labelSpaceDesc.Name = "labelSpaceDesc";
            this.labelSpaceDesc.Size = new System.Drawing.Size(130, 23);
            this.labelSpaceDesc.TabIndex = 3;
            this.labelSpaceDesc.Text = "labelSpaceDesc";
            // 
            // Step1
            // 
            this.Controls.Add(this.textBoxSpaceDesc);
            this.Controls.Add(this.labelSpaceDesc);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.labelContinue);
            this.Name = "Step1";
            this.NextStep = "Step2";
            this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.Step1_ValidateStep);
            this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step1_ShowStep);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.labelContinue, 0);
            this.Controls.SetChildIndex(this.labelDescription, 0);
            this.Controls.SetChildIndex(this.labelName, 0);
            this.Controls.SetChildIndex(this.textBoxName, 0);
            this.Controls.SetChildIndex(this.labelSpaceDesc, 0);
            this.Controls.SetChildIndex(this.textBoxSpaceDesc, 0);
            this.ResumeLayout(false);

		}
        #endregion
        /// <summary>
        /// The Next button is re-evaluated each time the page is shown, because the text box keeps
        /// its text between visits and TextChanged does not fire just because the page appears
        /// again.
        /// </summary>
        private void Step1_ShowStep(object sender, ShowStepEventArgs e)
        {
            textBoxName_TextChanged(this, new EventArgs());
        }

        private void textBoxName_TextChanged(object sender, System.EventArgs e)
        {
            // A whitespace-only name such as three spaces trims to empty and leaves Next disabled.
            Wizard.NextEnabled = textBoxName.Text.Trim() != "";
        }

        private void Step1_ValidateStep(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string spaceName = textBoxName.Text.Trim();
            // On rejection, focus returns to the name box and cancelling the event keeps the
            // wizard on this page; nothing is written to the Wizard.
            if (!EPeers.ValidateSpaceName(spaceName, true))
            {
                textBoxName.Focus();
                e.Cancel = true;
                return;
            }
            ((Wizard)Wizard).SpaceName = spaceName;
            ((Wizard)Wizard).SpaceDescription = textBoxSpaceDesc.Text;
        }
    }
}
