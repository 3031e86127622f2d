using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Explorer;
using System.Threading;
using LansaRel.Controls;

namespace LansaRel.DocumentRecovery.Wizard
{
	/// <summary>
	/// Summary description for Step1.
	/// </summary>
	internal class Step1 : BaseStep
	{
		private System.Windows.Forms.Label lblToContinue;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public Step1()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			InitiateText();
		}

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

		/// <summary>
		/// This method initiate the text from the language specific resource file
		/// </summary>
		private void InitiateText()
		{
			this.StepTitle = RC.Step1.Title;
			this.Description.Text = RC.Step1.Description;
			this.lblToContinue.Text = RC.Step1.ToContinue;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblToContinue = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			this.Description.Size = new System.Drawing.Size(440, 32);
			this.Description.Text = "The installer will guide you through the steps required to install LansaRel ver" +
				"sion 1.0.36.0 on your computer.";
			// 
			// lblToContinue
			// 
			this.lblToContinue.Location = new System.Drawing.Point(8, 176);
			this.lblToContinue.Name = "lblToContinue";
			this.lblToContinue.Size = new System.Drawing.Size(456, 16);
			this.lblToContinue.TabIndex = 1;
			this.lblToContinue.Text = "lblToContinue";
			// 
			// Step1
			// 
			this.Controls.Add(this.lblToContinue);
			this.Name = "Step1";
			this.NextStep = "Step2";
			this.StepTitle = "Welcome to the LansaRel 1.0.36.0 Setup Wizard";
			this.Controls.SetChildIndex(this.lblToContinue, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// With documents chosen on the command line, selection is skipped and the peer is resolved
		/// in the background while the wizard moves on.
		/// </summary>
		protected override void OnNext()
		{
			// Get peer
			if(GlobalDefinition.callFormCmd)
			{
				Thread peerThread = new Thread(new ThreadStart(GetPeer));
				peerThread.Start();
				// Must be set before base.OnNext, which moves to whatever NextStep names.
				this.NextStep = "Step3";
			}

			base.OnNext ();
		}

		private void GetPeer()
		{
			// Readers of ePeer must take the same lock, since the lookup runs on another thread
			// and can still be running after the next page appears.
			lock(GlobalDefinition.lockVar)
			{	
				// The display name is resolved first and that result is passed to GetPeer again.
				GlobalDefinition.ePeer = EPeers.GetPeer(EPeers.GetPeer(GlobalDefinition.PeerDisplayName));
			}
		}

	}
}
