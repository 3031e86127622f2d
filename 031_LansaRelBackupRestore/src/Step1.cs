/*
 * Welcome page of the wizard: a BaseStep whose designer setup adds a description and a continue
 * label and names Step2 as the next step. The constructor then fills the page title, step
 * description and both labels from RC.Step1.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using LansaRel.Controls;

namespace LansaRel.BackupRestore
{
	/// <summary>
	/// Summary description for Step1.
	/// </summary>
	public class Step1 : BaseStep
	{
		private System.Windows.Forms.Label labelContinue;
		private System.Windows.Forms.Label labelDescription;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Step1()
		{
			InitializeComponent();

			// Runs after InitializeComponent so these strings replace the designer's placeholder
			// texts.
			this.StepTitle = RC.Step1.Title;
			this.StepDescription = RC.Step1.Title;
			labelDescription.Text = RC.Step1.Description;
			labelContinue.Text = RC.Step1.Continue;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed disposal releases the components container; the base call always runs.
			if ( disposing )
			{
				if ( components != null) 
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
		private void InitializeComponent()
		{
			this.labelContinue = new System.Windows.Forms.Label();
			this.labelDescription = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			this.Description.Size = new System.Drawing.Size(312, 48);
			this.Description.Text = "StepDecs";
			// 
			// labelContinue
			// 
			this.labelContinue.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.labelContinue.Location = new System.Drawing.Point(24, 170);
			this.labelContinue.Name = "labelContinue";
			this.labelContinue.Size = new System.Drawing.Size(192, 24);
			this.labelContinue.TabIndex = 1;
			this.labelContinue.Text = "labelContinue";
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(24, 8);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(424, 80);
			this.labelDescription.TabIndex = 3;
			this.labelDescription.Text = "labelDescription";
			// 
			// Step1
			// 
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.labelContinue);
			this.Name = "Step1";
			this.NextStep = "Step2";
			this.StepDescription = "StepDecs";
			this.Controls.SetChildIndex(this.labelContinue, 0);
			this.Controls.SetChildIndex(this.labelDescription, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
