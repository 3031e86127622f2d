/*
 * Shows a read-only summary before connecting to an existing space: which space, the display name
 * chosen on Step3a_2, and the account to connect as. Each entry is the caption, a space, the value
 * and a blank line, with "&" stripped from the captions. Any exception is shown in a message box.
 */
using System;
using Environment = System.Environment;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Controls;

namespace LansaRel.Explorer.SpaceWizard
{
	public class Step4_2 : BaseStep
	{
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.Label labelSummary;
		private System.Windows.Forms.TextBox textBoxSummary;

		private System.ComponentModel.IContainer components;

		public Step4_2()
		{
			InitializeComponent();

			StepTitle = RC.SpaceWizard.Step4.Title;
			labelDescription.Text = RC.SpaceWizard.Step4.Description;
			labelSummary.Text = RC.SpaceWizard.Step4.Summary;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.labelDescription = new System.Windows.Forms.Label();
			this.labelSummary = new System.Windows.Forms.Label();
			this.textBoxSummary = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			this.Description.Text = "";
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(24, 8);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(424, 48);
			this.labelDescription.TabIndex = 0;
			this.labelDescription.Text = "labelDescription";
			// 
			// labelSummary
			// 
			this.labelSummary.Location = new System.Drawing.Point(24, 72);
			this.labelSummary.Name = "labelSummary";
			this.labelSummary.TabIndex = 1;
			this.labelSummary.Text = "labelSummary";
			// 
			// textBoxSummary
			// 
			this.textBoxSummary.Location = new System.Drawing.Point(24, 96);
			this.textBoxSummary.Multiline = true;
			this.textBoxSummary.Name = "textBoxSummary";
			this.textBoxSummary.ReadOnly = true;
			this.textBoxSummary.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxSummary.Size = new System.Drawing.Size(424, 128);
			this.textBoxSummary.TabIndex = 1;
			this.textBoxSummary.TabStop = false;
			this.textBoxSummary.Text = "";
			// 
			// Step4_2
			// 
			this.Controls.Add(this.textBoxSummary);
			this.Controls.Add(this.labelSummary);
			this.Controls.Add(this.labelDescription);
			this.Name = "Step4_2";
			this.NextStep = "Step5_2";
            this.PreviousStep = "Step3a_2";
			this.StepDescription = "";
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step4_2_ShowStep);
			this.Controls.SetChildIndex(this.labelDescription, 0);
			this.Controls.SetChildIndex(this.labelSummary, 0);
			this.Controls.SetChildIndex(this.textBoxSummary, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private void Step4_2_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
		{
			try {
				string summary = "";
				string fmt = "{0} {1}\r\n\r\n";
                // Without a selected peer, the address typed as AnotherSpace is shown instead.
                summary += string.Format(fmt, RC.SpaceWizard.Step2_2.Space, ((Wizard)Wizard).SelectedPeer==null ? ((Wizard)Wizard).AnotherSpace : ((Wizard)Wizard).SelectedPeer.Name );
                summary += string.Format(fmt, RC.SpaceWizard.Step3a_2.DisplayName, ((Wizard)Wizard).SpaceName);
                // A null Username means the current account was chosen on Step3_2, so the current
                // domain and user are shown.
                summary += string.Format(fmt, RC.SpaceWizard.Step3_2.ConnectAs, ((Wizard)Wizard).Username==null ? Environment.UserDomainName+'\\'+Environment.UserName : ((Wizard)Wizard).Username );
				textBoxSummary.Text = summary.Replace("&","");
			} catch( Exception exc ) {
				MessageBox.Show( exc.Message, RC.SpaceWizard.Title,
					MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}
	}
}
