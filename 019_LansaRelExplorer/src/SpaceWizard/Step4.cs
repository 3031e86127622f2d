/*
 * Shows a read-only summary of the new space before it is created, rebuilt each time the page
 * appears from values held by the Wizard and the Step3 page. The database server lines are added
 * only when a connection string is set. Any exception while building the summary is shown in a
 * message box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Controls;

namespace LansaRel.Explorer.SpaceWizard
{
	public class Step4 : BaseStep
	{
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.Label labelSummary;
		private System.Windows.Forms.TextBox textBoxSummary;

		private System.ComponentModel.IContainer components;

		public Step4()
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
			this.textBoxSummary.TabStop = false;
			this.textBoxSummary.Text = "";
			// 
			// Step4
			// 
			this.Controls.Add(this.textBoxSummary);
			this.Controls.Add(this.labelSummary);
			this.Controls.Add(this.labelDescription);
			this.Name = "Step4";
			this.NextStep = "Step5";
			this.PreviousStep = "Step3";
			this.StepDescription = "";
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step4_ShowStep);
			this.Controls.SetChildIndex(this.labelDescription, 0);
			this.Controls.SetChildIndex(this.labelSummary, 0);
			this.Controls.SetChildIndex(this.textBoxSummary, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private void Step4_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
		{
			// When Step2 jumps straight to this page, Back returns to Step2 instead of Step3.
			if( Wizard.GetStep("Step2").NextStep=="Step4" ) {
				PreviousStep = "Step2";
			}

			try {
				string summary = "";
				// Each entry is the caption, a space and the value, followed by a blank line.
				string fmt = "{0} {1}\r\n\r\n";
                summary += string.Format(fmt, RC.SpaceWizard.Step1.Name, ((Wizard)Wizard).SpaceName);
                summary += string.Format(fmt, RC.SpaceWizard.Step1.SpaceDesc, ((Wizard)Wizard).SpaceDescription);
                // The leading line break puts the folder path on its own line under its caption.
                summary += string.Format(fmt, RC.SpaceWizard.Step2.StorageFolder, "\r\n"+((Wizard)Wizard).FileStorageFolder);
                summary += string.Format(fmt, RC.SpaceWizard.Step2.CatalogFolder, "\r\n"+((Wizard)Wizard).CatalogFolder);
				if( ((Wizard)Wizard).ConnectionString!=null && ((Wizard)Wizard).ConnectionString!="" ) {
                    // s3.IsSQL picks which pair of captions is used for both server lines.
                    Step3 s3 = (Step3)Wizard.GetStep("Step3");
					summary += string.Format( fmt,
						s3.IsSQL ? RC.SpaceWizard.Step3.SQLServer : RC.SpaceWizard.Step3.OraServer,
						s3.Server);
					summary += string.Format( fmt,
                        s3.IsSQL? RC.SpaceWizard.Step3.SQLDatabase : RC.SpaceWizard.Step3.OraUser,
						s3.Database);
				} 

				// Removes "&" from the captions, where WinForms labels use it as a mnemonic
				// marker.
				textBoxSummary.Text = summary.Replace("&","");
			} catch( Exception exc ) {
				MessageBox.Show( exc.Message, RC.SpaceWizard.Title,
					MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}
	}
}
