/*
 * Adds the new space on a worker thread while the page shows a busy indicator: a marquee progress
 * bar when visual themes are on, otherwise an animated picture. The wizard's answers go to
 * EPeers.AddPeer, which writes the registry entry and connects. The thread leaves its result in
 * peerIdx and doRaisedExp, and Done reads them back on the UI thread. On success Done moves to
 * Step6. On failure it removes the half-added space and returns to Step2_2.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace LansaRel.Explorer.SpaceWizard
{
	/// <summary>
	/// Step5_2.
	/// </summary>
	public class Step5_2 : LansaRel.Controls.BaseStep
	{
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.ComponentModel.Container components = null;
		private LansaRel.Controls.AnimatedPictureBox pictureBox1;
		private System.Windows.Forms.Label labelDescription;
		
		/// <summary>
		/// Set by the worker thread; Done shows its message when no space was connected.
		/// </summary>
		private Exception doRaisedExp = null;
		private Thread doThread = null;
		/// <summary>
		/// Stays -1 when FoldersInfo.Root is null, when AddPeer returns false or when it throws;
		/// Done treats -1 as failure.
		/// </summary>
		int peerIdx = -1;

		public Step5_2()
		{
			InitializeComponent();

			StepTitle = RC.SpaceWizard.Step5.Title;
			pictureBox1.SetImage(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Explorer.Res.Search.gif"));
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
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.pictureBox1 = new LansaRel.Controls.AnimatedPictureBox();
			this.labelDescription = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(24, 56);
			this.progressBar1.Maximum = 4;
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(424, 13);
			this.progressBar1.Step = 1;
			this.progressBar1.TabIndex = 2;
			this.progressBar1.Visible = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(196, 56);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(80, 50);
			this.pictureBox1.TabIndex = 3;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Visible = false;
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(24, 8);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(424, 48);
			this.labelDescription.TabIndex = 0;
			this.labelDescription.Text = "labelDescription";
			// 
			// Step5_2
			// 
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.labelDescription);
			this.Name = "Step5_2";
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step5_2_ShowStep);
			this.BeforeClosingStep += new System.ComponentModel.CancelEventHandler(this.Step5_2_BeforeClosingStep);
			this.AfterClosingStep += new System.ComponentModel.CancelEventHandler(this.Step5_2_AfterClosingStep);
			this.Controls.SetChildIndex(this.labelDescription, 0);
			this.Controls.SetChildIndex(this.progressBar1, 0);
			this.Controls.SetChildIndex(this.pictureBox1, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private void Step5_2_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
		{
			labelDescription.Text = string.Format(RC.SpaceWizard.Step5.Description, ((Wizard)Wizard).SpaceName);

			if(LansaRel.Controls.Utility.SystemEnvironment.IsThemeEnabled)
			{
				progressBar1.Value = 0;
				progressBar1.Visible = true;
				// ORs the marquee style into the current window style so the bar animates without
				// a value.
				LansaRel.Win32.User.API.SetWindowLong(progressBar1.Handle, LansaRel.Win32.User.API.GWL_STYLE, LansaRel.Win32.User.API.GetWindowLong(progressBar1.Handle, LansaRel.Win32.User.API.GWL_STYLE) | LansaRel.Win32.User.API.PBS_MARQUEE); 
				// A wParam of 1 starts the marquee, and 50 is the interval in milliseconds between
				// updates.
				LansaRel.Win32.User.API.SendMessage(progressBar1.Handle, LansaRel.Win32.User.API.PBM_SETMARQUEE, (IntPtr)1, (IntPtr)50);
			}
			else
			{
				pictureBox1.Visible = true;
				pictureBox1.PlayAnimate();
			}

			// Cleared before each run so that an error from an earlier showing of the page is not
			// reported again.
			doRaisedExp = null;
			doThread = new Thread(new ThreadStart(Do));
			doThread.Start();
		}

		private void Do()
		{
			try
			{
				if(FoldersInfo.Root != null)
				{
					// Without a peer picked from the list, the typed AnotherSpace is used as the
					// server.
					if(EPeers.AddPeer(((Wizard)Wizard).SelectedPeer == null ? ((Wizard)Wizard).AnotherSpace : ((Wizard)Wizard).SelectedPeer.Name,
						((Wizard)Wizard).SpaceName, 
						((Wizard)Wizard).Username,
						((Wizard)Wizard).Password, 
						((Wizard)Wizard).RememberPassword))
						peerIdx = EPeers.GetPeer(((Wizard)Wizard).SpaceName);
				}
			}
			catch(Exception e)
			{
				// An abort from AfterClosingStep ends the thread without calling Done, so the
				// wizard does not move after the user has left the page.
				if(e is ThreadAbortException || e.InnerException is ThreadAbortException)
					return;
				else
					doRaisedExp = e;
			}
			Done(null);
		}

		private void Done(IAsyncResult result)
		{
			if(InvokeRequired)
			{
				// Controls and wizard navigation must be touched on the thread that created them,
				// so the call re-enters itself there.
				this.Invoke(new AsyncCallback(Done), new object[]{result});
				return;
			}
			LansaRel.Win32.User.API.SendMessage(progressBar1.Handle, LansaRel.Win32.User.API.PBM_SETMARQUEE, (IntPtr)0, (IntPtr)0);
			pictureBox1.StopAnimate();

			if(peerIdx == -1)
			{
				if(doRaisedExp != null)
					MessageBox.Show(doRaisedExp.Message, RC.SpaceWizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);

				// Removes the registry entry AddPeer may already have written, so the same name
				// can be tried again.
				if(EPeers.Exist(((Wizard)Wizard).SpaceName))
					EPeers.RemovePeer(((Wizard)Wizard).SpaceName);

				Wizard.MoveTo("Step2_2");

			}
			else
			{
				NextStep = "Step6";
				Wizard.MoveNext();
			}
		}
		
		private void Step5_2_BeforeClosingStep(object sender, System.ComponentModel.CancelEventArgs e)
		{
			LansaRel.Win32.User.API.SendMessage(progressBar1.Handle, LansaRel.Win32.User.API.PBM_SETMARQUEE, (IntPtr)0, (IntPtr)0);
			pictureBox1.StopAnimate();
		
			// The worker pauses while the wizard decides whether the page may close;
			// AfterClosingStep resumes it either way.
			doThread.Suspend();
		}

		private void Step5_2_AfterClosingStep(object sender, System.ComponentModel.CancelEventArgs e)
		{		
			doThread.Resume();
			if(e.Cancel)
			{
				LansaRel.Win32.User.API.SendMessage(progressBar1.Handle, LansaRel.Win32.User.API.PBM_SETMARQUEE, (IntPtr)1, (IntPtr)50);
				pictureBox1.PlayAnimate();
			}
			else
			{
				// The page is really left, so the work is stopped and any space it registered is
				// undone.
				doThread.Abort();
				if(EPeers.Exist(((Wizard)Wizard).SpaceName))
					EPeers.RemovePeer(((Wizard)Wizard).SpaceName);
			}
		}
	}
}
