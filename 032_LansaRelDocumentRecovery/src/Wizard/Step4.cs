/*
 * Builds the page where the user chooses whether the recovered files are grouped by file type or
 * by the default view. Step5 reads the choice through AskedDefaulViewBy. Step3 routes here only
 * when Document Space or Shredder is among the sources.
 */
namespace LansaRel.DocumentRecovery.Wizard
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using LansaRel.Controls;

	internal class Step4 : BaseStep
	{
		private System.Windows.Forms.Label lblBasedOn;
		private System.Windows.Forms.RadioButton rdioDefaultViewBy;
		private System.Windows.Forms.RadioButton rdioFileType;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Returns false while the file-type option is checked, which is the designer default.
		/// </summary>
		public bool AskedDefaulViewBy
		{
			get
			{
				return rdioDefaultViewBy.Checked;
			}
		}

		public Step4()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// initial text
			InitiateText();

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

		private void InitiateText()
		{
			Description.Text = RC.Step4.Description;
			StepTitle = RC.Step4.Title;
			lblBasedOn.Text = RC.Step4.BasedOn;
			rdioDefaultViewBy.Text = RC.Step4.DefaultViewby;
			rdioFileType.Text = RC.Step4.FileType;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblBasedOn = new System.Windows.Forms.Label();
			this.rdioFileType = new System.Windows.Forms.RadioButton();
			this.rdioDefaultViewBy = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			// 
			// lblBasedOn
			// 
			this.lblBasedOn.Location = new System.Drawing.Point(8, 64);
			this.lblBasedOn.Name = "lblBasedOn";
			this.lblBasedOn.Size = new System.Drawing.Size(300, 16);
			this.lblBasedOn.TabIndex = 1;
			this.lblBasedOn.Text = "lblBasedOn";
			// 
			// rdioFileType
			// 
			this.rdioFileType.Checked = true;
			this.rdioFileType.Location = new System.Drawing.Point(40, 88);
			this.rdioFileType.Name = "rdioFileType";
			this.rdioFileType.Size = new System.Drawing.Size(300, 16);
			this.rdioFileType.TabIndex = 2;
			this.rdioFileType.TabStop = true;
			this.rdioFileType.Text = "rdioFileType";
			// 
			// rdioDefaultViewBy
			// 
			this.rdioDefaultViewBy.Location = new System.Drawing.Point(40, 112);
			this.rdioDefaultViewBy.Name = "rdioDefaultViewBy";
			this.rdioDefaultViewBy.Size = new System.Drawing.Size(300, 16);
			this.rdioDefaultViewBy.TabIndex = 3;
			this.rdioDefaultViewBy.Text = "rdioDefaultViewBy";
			// 
			// Step4
			// 
			this.Controls.Add(this.lblBasedOn);
			this.Controls.Add(this.rdioFileType);
			this.Controls.Add(this.rdioDefaultViewBy);
			this.Name = "Step4";
			this.NextStep = "Step5";
			this.PreviousStep = "Step3";
			this.Size = new System.Drawing.Size(384, 272);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.rdioDefaultViewBy, 0);
			this.Controls.SetChildIndex(this.rdioFileType, 0);
			this.Controls.SetChildIndex(this.lblBasedOn, 0);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
