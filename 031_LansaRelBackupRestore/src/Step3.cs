/*
 * Wizard page showing a read-only summary of the run, built from the shared Global fields that the
 * source and destination pages set during validation. Each time the page is shown,
 * Global.bDoBackup decides whether the install path or the packaged file is listed as source, and
 * the other as destination.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LansaRel.BackupRestore
{
	/// <summary>
	/// Summary description for Step3.
	/// </summary>
	public class Step3 : LansaRel.Controls.BaseStep
	{
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.Label labelSummary;
        private System.Windows.Forms.TextBox textBoxSummary;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Step3()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Only the title comes from resources; the links set in InitializeComponent (previous
			// Step2.5, next Step4) are kept.
			this.StepTitle = RC.Step3.Title;

			this.labelDescription.Text = RC.Step3.Description;
			this.labelSummary.Text = RC.Step3.Summary;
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

		#region Controls

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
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
            // Step3
            // 
            this.Controls.Add(this.textBoxSummary);
            this.Controls.Add(this.labelSummary);
            this.Controls.Add(this.labelDescription);
            this.Name = "Step3";
            this.NextStep = "Step4";
            this.PreviousStep = "Step2.5";
            this.StepDescription = "";
            this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step3_ShowStep);
            this.Controls.SetChildIndex(this.labelDescription, 0);
            this.Controls.SetChildIndex(this.labelSummary, 0);
            this.Controls.SetChildIndex(this.textBoxSummary, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.ResumeLayout(false);

        }
		#endregion Component Designer generated code
		#endregion Controls

		#region ShowStep event
		private void Step3_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
		{
			try
			{
				string sText = string.Empty;
				string sData = string.Empty;
				string sDest = string.Empty;

				// A backup reads the install folder and writes the packaged file; a restore does
				// the reverse.
				if(Global.bDoBackup)
				{
					sData = Global.sUnPakagedPath;
					sDest = Global.sPackagedFile;
				}
				else
				{
					sData = Global.sPackagedFile;
					sDest = Global.sUnPakagedPath;
				}
				
				// Each block is two lines, a label and then a value, followed by a blank line.
				string s = "{0} {1}\r\n{2} {3}\r\n\r\n";
				sText += string.Format(s, RC.Step2.DataSource, RC.Step2.FileSystemPath, RC.Step2.Path, sData);

				sText += string.Format(s, RC.Step2.DataDestination, RC.Step2.FileSystemPath, RC.Step2.Path, sDest);

				// Removes every ampersand, which in WinForms label text marks an access-key
				// letter, from the reused resource labels and from the paths.
				this.textBoxSummary.Text = sText.Replace("&", "");
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, RC.Wizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion ShowStep event
	}
}
