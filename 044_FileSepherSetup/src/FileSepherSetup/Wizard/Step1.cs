/*
 * Shows the wizard's welcome page. The designer sets the next step to "StepLicense", and then the
 * text is replaced with localized strings from RC. When the page loads, it briefly makes the
 * wizard window topmost.
 */
namespace FileSepherSetup.Wizard
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Data.SqlClient;
	using System.Windows.Forms;
	using System.ServiceProcess;

	public class Step1 : BaseStep
	{
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.IContainer components;

		public Step1()
		{
			InitializeComponent();
			// Must run after InitializeComponent, because it overwrites the designer's default
			// texts on controls that only exist once that call has created them.
			InitiateText();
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

		private void InitiateText()
		{
			Description.Text		= RC.Step1.Description;
			label1.Text		= RC.Step1.Warning;
			// Going through the StepTitle setter raises StepTitleChanged, so the wizard can
			// refresh its header.
			StepTitle = RC.Step1.Wellcome;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Location = new System.Drawing.Point(16, 8);
			this.Description.Name = "Description";
			this.Description.Size = new System.Drawing.Size(440, 144);
			this.Description.Text = "The installer will guide you through the steps required to install LansaRel " +
				"version 1.0.36.0 on your computer. Please close all applications currently runnin" +
				"g before you begin the installation.";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 160);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(440, 88);
			this.label1.TabIndex = 1;
			this.label1.Text = "WARNING: This computer program is protected by copyright law and international tr" +
				"eaties. Unauthorized duplication or distribution of this program, or any portion" +
				" of it, may result in severe civil or criminal penalties, and will be prosecuted" +
				" to the maximum extent possible under the law.";
			// 
			// Step1
			// 
			this.Controls.Add(this.label1);
			this.Name = "Step1";
			this.NextStep = "StepLicense";
			this.StepTitle = "Welcome to the LansaRel 1.0.36.0 Setup Wizard";
			this.Load += new System.EventHandler(this.Step1_Load);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnNext()
		{
			// Adds no logic of its own: ValidateStep handlers can still cancel before the wizard
			// moves on.
			base.OnNext ();

		}

		private void Step1_Load(object sender, System.EventArgs e)
		{
			bool	b = this.Wizard.TopMost;
			// Sets TopMost to true and then back to its earlier value, which raises the wizard
			// above other windows without leaving it pinned there.
			this.Wizard.TopMost = true;
			this.Wizard.TopMost = b;
		}
	}
}
