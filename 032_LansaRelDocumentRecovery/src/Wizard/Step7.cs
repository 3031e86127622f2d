/*
 * Shows the recovery wizard's closing summary. When the step is shown, it reads the totals and
 * failure count from Step6 and the destination path from Step3, and shows an error-log link if any
 * document failed. OnNext marks the wizard finished and lets it close without asking.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using LansaRel.Controls;

namespace LansaRel.DocumentRecovery.Wizard
{
	/// <summary>
	/// Summary description for Step7.
	/// </summary>
	internal class Step7 : BaseStep
	{
		private System.Windows.Forms.Label lbltotalTime;
		private System.Windows.Forms.Label lblTotalDocumentsRecovered;
		private System.Windows.Forms.TextBox txtBoxRecoveredLocation;
		private System.Windows.Forms.Label lblRecoveredLocation;
		private System.Windows.Forms.Label lblToExit;
		private System.Windows.Forms.Label lblSchemas;
		private System.Windows.Forms.LinkLabel linkLabelErrorLog;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Step7()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Sets the captions from resources; ShowStep later appends the Step6 values to them.
			InitiateText();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitiateText()
		{
			Description.Text = RC.Step7.Description;
			StepTitle = RC.Step7.Title;
			lbltotalTime.Text = RC.Step7.TotalTime;
			lblTotalDocumentsRecovered.Text = RC.Step7.TotalDocumentsRecovered;
			lblSchemas.Text = RC.Step7.TotalSchemas;
			lblRecoveredLocation.Text = RC.Step7.RecoveredLocation;
			lblToExit.Text = RC.Step7.ToExit;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbltotalTime = new System.Windows.Forms.Label();
			this.txtBoxRecoveredLocation = new System.Windows.Forms.TextBox();
			this.lblRecoveredLocation = new System.Windows.Forms.Label();
			this.lblTotalDocumentsRecovered = new System.Windows.Forms.Label();
			this.lblToExit = new System.Windows.Forms.Label();
			this.lblSchemas = new System.Windows.Forms.Label();
			this.linkLabelErrorLog = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// lbltotalTime
			// 
			this.lbltotalTime.Location = new System.Drawing.Point(8, 64);
			this.lbltotalTime.Name = "lbltotalTime";
			this.lbltotalTime.Size = new System.Drawing.Size(464, 16);
			this.lbltotalTime.TabIndex = 1;
			this.lbltotalTime.Text = "lbltotalTime";
			// 
			// txtBoxRecoveredLocation
			// 
			this.txtBoxRecoveredLocation.BackColor = System.Drawing.SystemColors.Control;
			this.txtBoxRecoveredLocation.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtBoxRecoveredLocation.Location = new System.Drawing.Point(120, 136);
			this.txtBoxRecoveredLocation.Multiline = true;
			this.txtBoxRecoveredLocation.Name = "txtBoxRecoveredLocation";
			this.txtBoxRecoveredLocation.ReadOnly = true;
			this.txtBoxRecoveredLocation.Size = new System.Drawing.Size(352, 40);
			this.txtBoxRecoveredLocation.TabIndex = 6;
			// 
			// lblRecoveredLocation
			// 
			this.lblRecoveredLocation.Location = new System.Drawing.Point(8, 136);
			this.lblRecoveredLocation.Name = "lblRecoveredLocation";
			this.lblRecoveredLocation.Size = new System.Drawing.Size(112, 16);
			this.lblRecoveredLocation.TabIndex = 5;
			this.lblRecoveredLocation.Text = "lblRecoveredLocation";
			// 
			// lblTotalDocumentsRecovered
			// 
			this.lblTotalDocumentsRecovered.Location = new System.Drawing.Point(8, 88);
			this.lblTotalDocumentsRecovered.Name = "lblTotalDocumentsRecovered";
			this.lblTotalDocumentsRecovered.Size = new System.Drawing.Size(464, 16);
			this.lblTotalDocumentsRecovered.TabIndex = 3;
			this.lblTotalDocumentsRecovered.Text = "lblTotalDocumentsRecovered";
			// 
			// lblToExit
			// 
			this.lblToExit.Location = new System.Drawing.Point(8, 192);
			this.lblToExit.Name = "lblToExit";
			this.lblToExit.Size = new System.Drawing.Size(464, 16);
			this.lblToExit.TabIndex = 7;
			this.lblToExit.Text = "lblToExit";
			// 
			// lblSchemas
			// 
			this.lblSchemas.Location = new System.Drawing.Point(8, 112);
			this.lblSchemas.Name = "lblSchemas";
			this.lblSchemas.Size = new System.Drawing.Size(464, 16);
			this.lblSchemas.TabIndex = 8;
			this.lblSchemas.Text = "lblSchemas";
			// 
			// linkLabelErrorLog
			// 
			this.linkLabelErrorLog.Location = new System.Drawing.Point(8, 160);
			this.linkLabelErrorLog.Name = "linkLabelErrorLog";
			this.linkLabelErrorLog.Size = new System.Drawing.Size(460, 32);
			this.linkLabelErrorLog.TabIndex = 9;
			this.linkLabelErrorLog.TabStop = true;
			this.linkLabelErrorLog.Text = "linkLabelErrorLog";
			this.linkLabelErrorLog.Visible = false;
			this.linkLabelErrorLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelErrorLog_LinkClicked);
			// 
			// Step7
			// 
			this.Controls.Add(this.linkLabelErrorLog);
			this.Controls.Add(this.lblSchemas);
			this.Controls.Add(this.lblToExit);
			this.Controls.Add(this.lbltotalTime);
			this.Controls.Add(this.txtBoxRecoveredLocation);
			this.Controls.Add(this.lblRecoveredLocation);
			this.Controls.Add(this.lblTotalDocumentsRecovered);
			this.Name = "Step7";
			this.ShowStep += new ShowStepEventHandler(this.Step7_ShowStep);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.lblTotalDocumentsRecovered, 0);
			this.Controls.SetChildIndex(this.lblRecoveredLocation, 0);
			this.Controls.SetChildIndex(this.txtBoxRecoveredLocation, 0);
			this.Controls.SetChildIndex(this.lbltotalTime, 0);
			this.Controls.SetChildIndex(this.lblToExit, 0);
			this.Controls.SetChildIndex(this.lblSchemas, 0);
			this.Controls.SetChildIndex(this.linkLabelErrorLog, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		protected override void OnNext()
		{
			IsFinished					=					true;
			// AlwaysAllow is not among the values the wizard base asks on, so closing now needs no
			// confirmation.
			Wizard.AllowClose			=					AllowClose.AlwaysAllow;
			
			OnFinish();
		}

		private void Step7_ShowStep(object sender, System.EventArgs e)
		{
			NextStep					=					FinishStep;
			
			// With cancel disabled, the next button is made the wizard's cancel button, so the
			// only way out finishes the run.
			Wizard.cancel.Enabled		=					false;
			Wizard.CancelButton			=					Wizard.next;
			
			Step6 step6					=					Wizard.GetStep("Step6") as Step6;
			
			// The totals are appended to the captions set in InitiateText.
			lbltotalTime.Text				+=	step6.TotalTime;
			lblTotalDocumentsRecovered.Text	+=	step6.TotalDoc;
			lblSchemas.Text					+=	step6.TotalSchemas;
			
			Step3 step3=						Wizard.GetStep("Step3") as Step3;
			txtBoxRecoveredLocation.Text=		step3.DestinationPath;
			
			// Any nonzero failure count shows the log link.
			if (step6.FailedNum != 0)
			{
				linkLabelErrorLog.Visible		=	true;
				// The link covers 20 characters from index 61, which spans exactly
				// "DocumentRecovery.log" in the message below.
				linkLabelErrorLog.LinkArea		=	new LinkArea(61,20);
				linkLabelErrorLog.Text			=	String.Format("{0}", "An error occurred while recovering the documents. Please see DocumentRecovery.log for more details.");;
			}
		}

		private void linkLabelErrorLog_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Opens the log in the destination folder shown in the text box; any failure, such
				// as a missing file, is reported in a message box.
				System.Diagnostics.Process.Start(txtBoxRecoveredLocation.Text + '\\' + "DocumentRecovery.log");
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, RC.Labels.WizardTitle,MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

		}
	}
}
