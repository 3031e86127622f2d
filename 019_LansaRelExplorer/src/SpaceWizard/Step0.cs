/*
 * First page of the space wizard, where two radio buttons choose between an existing space and a
 * new one. Both buttons share one CheckedChanged handler. It records the choice on the owning
 * Wizard and points NextStep at the matching page, so the wizard advances according to the current
 * selection.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LansaRel.Explorer.SpaceWizard
{
	/// <summary>
	/// Summary description for Step0.
	/// </summary>
    public class Step0 : LansaRel.Controls.BaseStep
    {
        private Label labelDescription;
        private Label labelContinue;
        private RadioButton radioButtonExist;
        private RadioButton radioButtoNew;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Captions come from RC resources after InitializeComponent and replace the designer
        /// placeholder texts. The designer default NextStep of Step1_2 already matches
        /// radioButtonExist, which starts checked.
        /// </summary>
        public Step0()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // TITLES
            StepTitle = RC.SpaceWizard.Step0.Title;
            StepDescription = RC.SpaceWizard.Step0.Title;
            labelDescription.Text = RC.SpaceWizard.Step0.Description;
            radioButtonExist.Text = RC.SpaceWizard.Step0.ExistSpace;
            radioButtoNew.Text = RC.SpaceWizard.Step0.NewSpace;
            labelContinue.Text = RC.SpaceWizard.Step0.Continue;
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
            this.radioButtonExist = new System.Windows.Forms.RadioButton();
            this.radioButtoNew = new System.Windows.Forms.RadioButton();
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
            this.labelDescription.TabIndex = 1;
            this.labelDescription.Text = "labelDescription";
            // 
            // labelContinue
            // 
            this.labelContinue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelContinue.Location = new System.Drawing.Point(24, 170);
            this.labelContinue.Name = "labelContinue";
            this.labelContinue.Size = new System.Drawing.Size(192, 24);
            this.labelContinue.TabIndex = 3;
            this.labelContinue.Text = "labelContinue";
            // 
            // radioButtonExist
            // 
            this.radioButtonExist.Checked = true;
            this.radioButtonExist.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonExist.Location = new System.Drawing.Point(24, 88);
            this.radioButtonExist.Name = "radioButtonExist";
            this.radioButtonExist.Size = new System.Drawing.Size(404, 24);
            this.radioButtonExist.TabIndex = 4;
            this.radioButtonExist.TabStop = true;
            this.radioButtonExist.Text = "radioButtonExist";
            this.radioButtonExist.CheckedChanged += new System.EventHandler(this.radioButto_CheckedChanged);
            // 
            // radioButtoNew
            // 
            this.radioButtoNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtoNew.Location = new System.Drawing.Point(24, 120);
            this.radioButtoNew.Name = "radioButtoNew";
            this.radioButtoNew.Size = new System.Drawing.Size(404, 24);
            this.radioButtoNew.TabIndex = 5;
            this.radioButtoNew.Text = "radioButtoNew";
            this.radioButtoNew.CheckedChanged += new System.EventHandler(this.radioButto_CheckedChanged);
            // 
            // Step0
            // 
            this.Controls.Add(this.radioButtoNew);
            this.Controls.Add(this.radioButtonExist);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.labelContinue);
            this.Name = "Step0";
            this.NextStep = "Step1_2";
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.labelContinue, 0);
            this.Controls.SetChildIndex(this.labelDescription, 0);
            this.Controls.SetChildIndex(this.radioButtonExist, 0);
            this.Controls.SetChildIndex(this.radioButtoNew, 0);
            this.ResumeLayout(false);

        }
        #endregion

        private void radioButto_CheckedChanged(object sender, System.EventArgs e)
        {
			// The result depends only on radioButtonExist, so it is the same whichever button
			// raised the event. Choosing an existing space sets SpaceIsRemote true and goes to
			// Step1_2; choosing a new space sets it false and goes to Step1.
			NextStep = (((Wizard)Wizard).SpaceIsRemote = radioButtonExist.Checked) ? "Step1_2" : "Step1"; 
        }

    }
}
