/*
 * Builds the final summary page before recovery. On each visit it relabels the wizard's Next
 * button and fills a read-only list with the sources, the destination and the grouping. It reads
 * these from Step2, Step3 and Step4 via Wizard.GetStep. Back mirrors Step3's routing, so Step4 is
 * revisited only when it was used.
 */
namespace LansaRel.DocumentRecovery.Wizard
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using LansaRel.Controls;

	internal class Step5 : BaseStep
	{
		private System.Windows.Forms.ListBox lstBoxSummary;
		private System.Windows.Forms.Label lblSummary;
		private System.ComponentModel.Container components = null;

		public Step5()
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
			Description.Text = RC.Step5.Description;
			StepTitle = RC.Step5.Title;
			lblSummary.Text = RC.Step5.SummaryLabel;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstBoxSummary = new System.Windows.Forms.ListBox();
			this.lblSummary = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			// 
			// lstBoxSummary
			// 
			this.lstBoxSummary.HorizontalScrollbar = true;
			this.lstBoxSummary.Location = new System.Drawing.Point(8, 80);
			this.lstBoxSummary.Name = "lstBoxSummary";
			this.lstBoxSummary.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.lstBoxSummary.Size = new System.Drawing.Size(470, 134);
			this.lstBoxSummary.TabIndex = 2;
			// 
			// lblSummary
			// 
			this.lblSummary.Location = new System.Drawing.Point(8, 64);
			this.lblSummary.Name = "lblSummary";
			this.lblSummary.Size = new System.Drawing.Size(456, 16);
			this.lblSummary.TabIndex = 1;
			this.lblSummary.Text = "lblSummary";
			// 
			// Step5
			// 
			this.Controls.Add(this.lstBoxSummary);
			this.Controls.Add(this.lblSummary);
			this.Name = "Step5";
			this.NextStep = "Step6";
			this.PreviousStep = "Step4";
			this.ShowStep += new ShowStepEventHandler(this.Step5_ShowStep);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.lblSummary, 0);
			this.Controls.SetChildIndex(this.lstBoxSummary, 0);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The list is cleared and rebuilt on every visit, so it reflects any changes made after
		/// going back.
		/// </summary>
		private void Step5_ShowStep(object sender, System.EventArgs e)
		{
			Wizard.next.Text = RC.Labels.Recovery;

			lstBoxSummary.Items.Clear();
			lstBoxSummary.Items.Add( RC.Labels.SourceName );
			// In command mode the source comes from GlobalDefinition.source instead of the Step2
			// check boxes.
			lstBoxSummary.Items.Add("   " + ( GlobalDefinition.callFormCmd ? GlobalDefinition.source : GetSourceLabels()) );
			lstBoxSummary.Items.Add( RC.Labels.DestinationPath );

			Step3 step3 = this.Wizard.GetStep( "Step3" ) as Step3;

			lstBoxSummary.Items.Add("   " + step3.DestinationPath );
			lstBoxSummary.Items.Add( RC.Labels.Using );

			Step4 step4 = this.Wizard.GetStep( "Step4" ) as Step4;
			// The "&" mnemonic markers are removed so the labels read as plain text.
			lstBoxSummary.Items.Add("   " + ( step4.AskedDefaulViewBy ? 
				RC.Step4.DefaultViewby.Replace( "&", "") : RC.Step4.FileType.Replace( "&", "" ) ) );
		}

		/// <summary>
		/// Joins the labels of the set AskFrom bits in bit order. For example, 0x1 | 0x4 gives
		/// "Document Space ,My Workspace". With no bits set it returns an empty string.
		/// </summary>
		private string GetSourceLabels()
		{
			Step2 step2 = this.Wizard.GetStep( "Step2" ) as Step2;
			string AskFromLabel = string.Empty;

			if( ( step2.AskFrom & 0x1 ) == 0x1 )
			{
				AskFromLabel += RC.Step2.DocumentSpace.Replace( "&", "" );
			}
			if( ( step2.AskFrom & 0x2 ) == 0x2 )
			{
        // The separator is added only between items, never before the first.
        if (AskFromLabel != string.Empty)
          AskFromLabel += " ,";
				AskFromLabel += RC.Step2.Shredder.Replace( "&", "" );
			}
			if( ( step2.AskFrom & 0x4 ) == 0x4)
			{
        if (AskFromLabel != string.Empty)
          AskFromLabel += " ,";
				AskFromLabel += RC.Step2.MyWorkspace.Replace( "&", "" );
			}
			if( ( step2.AskFrom & 0x8 ) == 0x8 )
			{
        if (AskFromLabel != string.Empty)
          AskFromLabel += " ,";
				AskFromLabel += RC.Step2.InTray.Replace( "&", "" );
					
			}

			if( ( step2.AskFrom & 0x10 ) == 0x10 )
			{
        if (AskFromLabel != string.Empty)
          AskFromLabel += " ,";
				AskFromLabel += RC.Step2.Schemas.Replace( "&", "" );
			}

			return AskFromLabel;
		}

		/// <summary>
		/// This ignores callFormCmd and always decides from the Step2 bits: Step4 if Document Space
		/// or Shredder was chosen, otherwise Step3.
		/// </summary>
		protected override void OnBack()
		{

			// determine the previous step
			Step2 step2 = this.Wizard.GetStep( "Step2" ) as Step2;
					
			bool hasDocSpace = ( ( step2.AskFrom & 0x1 ) == 0x1 ) ;
			bool hasShredder = ( ( step2.AskFrom  & 0x2 ) == 0x2 ) ;

			if( hasDocSpace || hasShredder )
				PreviousStep = "Step4";
			else
				PreviousStep = "Step3";

			base.OnBack ();
		}			
	}
}
