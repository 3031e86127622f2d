/*
 * Hosts the space wizard's steps. Its fields hold the answers the steps collect, which later steps
 * such as Step5_2 read to add and connect the space. LoadSteps picks the first step from StartStep
 * and registers each step under a name. Steps move to one another by those names, for example with
 * MoveTo("Step2_2").
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace LansaRel.Explorer.SpaceWizard
{
	/// <summary>
	/// Wizard.
	/// </summary>
	public class Wizard : LansaRel.Controls.BaseWizard
	{	

		public string proposedPeer;
		public string proposedName;
		public string SpaceName;
		public bool SpaceIsRemote = true;
		public eStartStep StartStep;


		internal string SpaceDescription;
		internal string FileStorageFolder;
		internal string CatalogFolder;
		internal string Username;
		internal string Password;
		internal string ConnectionString;
		internal ArrayList AvailablePeers;
		internal LansaRel.Core.Actor SelectedPeer;
		internal string AnotherSpace;
		internal bool RememberPassword;
		
		private System.ComponentModel.Container components = null;

		public Wizard()
		{
			InitializeComponent();
			
			// Have to here so when the frame comes up it can pickup the title

			Text = RC.SpaceWizard.Title;
			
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Wizard));
			this.SuspendLayout();
			// 
			// wizardTop
			// 
			this.wizardTop.Name = "wizardTop";
			this.wizardTop.Size = new System.Drawing.Size(494, 64);
			// 
			// cancel
			// 
			this.cancel.Name = "cancel";
			// 
			// back
			// 
			this.back.Name = "back";
			// 
			// next
			// 
			this.next.Name = "next";
			// 
			// panelStep
			// 
			this.panelStep.BackColor = System.Drawing.SystemColors.Control;
			this.panelStep.DockPadding.All = 8;
			this.panelStep.Location = new System.Drawing.Point(0, 66);
			this.panelStep.Name = "panelStep";
			this.panelStep.Size = new System.Drawing.Size(494, 273);
			// 
			// Wizard
			// 
			this.AllowClose = LansaRel.Controls.AllowClose.Peer | LansaRel.Controls.AllowClose.Remote;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(494, 379);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Wizard";
			this.Text = "Wizard";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Wizard_Closing);
			this.LoadSteps += new System.EventHandler(this.Wizard_LoadSteps);
			this.ResumeLayout(false);

		}
		#endregion

		private void Wizard_LoadSteps(object sender, System.EventArgs e)
		{
			switch(StartStep)
			{
				// Step0 is only created and registered when the wizard starts on the selection
				// page.
				case eStartStep.Select:
					FirstStepName = "Step0";
					AddStep("Step0", new Step0());
					break;
				case eStartStep.RemoteSpace:
					FirstStepName = "Step1_2";
					break;
				case eStartStep.LocalSpace:
					FirstStepName = "Step1";
					break;
			}

			AddStep("Step1", new Step1());
			AddStep("Step1_2", new Step1_2());
			AddStep("Step2", new Step2());
			AddStep("Step2_2", new Step2_2());
			AddStep("Step3", new Step3());
			AddStep("Step3_2", new Step3_2());
			AddStep("Step3a_2", new Step3a_2());
			AddStep("Step4", new Step4());
			AddStep("Step4_2", new Step4_2());
			AddStep("Step5", new Step5());
			AddStep("Step5_2", new Step5_2());
			AddStep("Step6", new Step6());

			if(StartStep == eStartStep.Select)
			{
				// Back from the first pages leads to Step0 only when the wizard began there.
				Steps["Step1"].PreviousStep = "Step0";
				Steps["Step1_2"].PreviousStep = "Step0";
				// Step5_2 sends the user back to Step2_2 after a failure, so Back from there can
				// also reach Step0.
				Steps["Step2_2"].PreviousStep = "Step0";
			}
		}

		private void Wizard_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Only a close with a Cancel result is checked. When CancelEnabled is false, as Step6
			// sets it, the close is refused without asking; otherwise it goes ahead only if the
			// user answers Yes.
			if(DialogResult == DialogResult.Cancel)
				e.Cancel = !(CancelEnabled && MessageBox.Show(RC.SpaceWizard.QuitPrompt, RC.SpaceWizard.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
		}
	}
}
