/*
 * Last page of the space wizard. It shows the closing text and marks itself as the finishing step
 * with NextStep "FINISHED". When it is shown it also turns off Cancel.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LansaRel.Explorer.SpaceWizard
{
	/// <summary>
	/// Step6.
	/// </summary>
	public class Step6 : LansaRel.Controls.BaseStep
	{
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.Label labelFinish;
		private System.ComponentModel.Container components = null;

		public Step6()
		{
			InitializeComponent();

			StepTitle = RC.SpaceWizard.Step6.Title;

			labelDescription.Text = RC.SpaceWizard.Step6.Description;
			labelFinish.Text = RC.SpaceWizard.Step6.ClickFinish;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelDescription = new System.Windows.Forms.Label();
			this.labelFinish = new System.Windows.Forms.Label();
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
			this.labelDescription.Size = new System.Drawing.Size(424, 48);
			this.labelDescription.TabIndex = 6;
			this.labelDescription.Text = "labelDescription";
			// 
			// labelFinish
			// 
			this.labelFinish.Location = new System.Drawing.Point(24, 170);
			this.labelFinish.Name = "labelFinish";
			this.labelFinish.Size = new System.Drawing.Size(296, 23);
			this.labelFinish.TabIndex = 5;
			this.labelFinish.Text = "labelFinish";
			// 
			// Step6
			// 
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.labelFinish);
			this.IsFinished = true;
			this.Name = "Step6";
			this.NextStep = "FINISHED";
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step6_ShowStep);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.labelFinish, 0);
			this.Controls.SetChildIndex(this.labelDescription, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private void Step6_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
		{			
			// While CancelEnabled is false, Wizard_Closing refuses any close whose result is
			// Cancel, so from here the wizard can only be finished.
			Wizard.CancelEnabled = false;
		}
	}
}
