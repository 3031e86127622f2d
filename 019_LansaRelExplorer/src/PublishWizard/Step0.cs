/*
 * Opening wizard step that shows a busy indicator while loading the data later steps need. On
 * ShowStep it resets the stored error, empties NextStep and starts either a marquee progress bar
 * (when themes are enabled) or an animated picture. It then runs GetData through delegate
 * BeginInvoke, which uses a thread-pool thread. GetData resolves the peer for the source folder,
 * then refills Wizard.ExternalUsers and Wizard.Documents, storing any exception instead of
 * throwing it. Done returns to the UI thread, stops the marquee, and either reports the error and
 * aborts the wizard or moves to Step1.
 */
namespace LansaRel.Explorer.PublishWizard {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using LansaRel.Core;
	using LansaRel.Events;
	using LansaRel.Controls;
	using LansaRel.Controls.Utility;
	using LansaRel.Win32.User;
	using System.Drawing;
	using System.Reflection;

	public class Step0 : PublishBaseStep {

		private ProgressBar progressBar;
		private Label lblWait;
		private AnimatedPictureBox pictureBox;

		private Container components = null;
		/// <summary>
		/// Written by the worker thread in GetData and read by Done on the UI thread after the work
		/// completes; reset on every show.
		/// </summary>
		private Exception doRaisedExp;

		public Step0() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			StepTitle = RC.PublishWizard.Step0.Title;
			lblWait.Text = RC.PublishWizard.Step0.PleaseWait;
			pictureBox.SetImage(Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Explorer.Res.Search.gif"));
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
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
		private void InitializeComponent() {
			this.lblWait = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.pictureBox = new LansaRel.Controls.AnimatedPictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// lblWait
			// 
			this.lblWait.Location = new System.Drawing.Point(24, 8);
			this.lblWait.Name = "lblWait";
			this.lblWait.Size = new System.Drawing.Size(424, 23);
			this.lblWait.TabIndex = 0;
			this.lblWait.Text = "Please wait...";
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(24, 56);
			this.progressBar.Maximum = 4;
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(424, 13);
			this.progressBar.Step = 1;
			this.progressBar.TabIndex = 1;
			this.progressBar.Visible = false;
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(196, 58);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(80, 50);
			this.pictureBox.TabIndex = 5;
			this.pictureBox.TabStop = false;
			this.pictureBox.Visible = false;
			// 
			// Step0
			// 
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.lblWait);
			this.Name = "Step0";
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step0_ShowStep);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.lblWait, 0);
			this.Controls.SetChildIndex(this.progressBar, 0);
			this.Controls.SetChildIndex(this.pictureBox, 0);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void Step0_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e) {
			doRaisedExp = null;
			// NextStep stays empty until Done sets it to Step1 after a successful load.
			NextStep = "";

			if (SystemEnvironment.IsThemeEnabled) {
				progressBar.Value = 0;
				progressBar.Visible = true;
				// ORs the marquee style bit into the bar's existing window style before starting
				// the marquee animation.
				API.SetWindowLong(progressBar.Handle, WS.GWL_STYLE, API.GetWindowLong(progressBar.Handle, WS.GWL_STYLE) | WS.PBS_MARQUEE);
				API.SendMessage(progressBar.Handle, PBM.SETMARQUEE, (IntPtr)1, (IntPtr)50);
			} else {
				pictureBox.Visible = true;
				pictureBox.PlayAnimate();
			}

			MethodInvoker mi = new MethodInvoker(GetData);
			// Done is the completion callback and runs on the worker thread, which is why Done
			// checks InvokeRequired.
			mi.BeginInvoke(new AsyncCallback(Done), null);
		}

		private void GetData() {
			try {
				FolderInfo folderInfo = FoldersInfo.GetFolderInfo(Wizard.sfParent.pidlSourceFQ);

				EPeer peer = EPeers.GetPeer(folderInfo.PeerIdx);
				// Must be set before GetExternalUsers, which reads Wizard.Peer.PublishServer.
				Wizard.Peer = peer.Peer;

				// External users
				GetExternalUsers();

				// Documents
				GetDocuments();

			} catch (Exception exp) {
			 	// A failure in either load skips whatever follows it; Done shows the message and
			 	// aborts.
			 	doRaisedExp = exp;
			}
		}

		private void GetExternalUsers() {
			// Cleared first so showing the step again does not duplicate entries.
			Wizard.ExternalUsers.Clear();
			foreach (ExternalUser user in Wizard.Peer.PublishServer.ExternalUsers) {
				Wizard.ExternalUsers.Add(user.Email);
			}
		}

		private void GetDocuments() {
			Wizard.Documents.Clear();
			Wizard.AddDocuments(Wizard.sfParent.pidlSourceFQ, Wizard.pidls);
		}

		private void Done(IAsyncResult result) {
			if (InvokeRequired) {
				// Re-enters Done on the UI thread; Invoke blocks the worker thread until that call
				// returns.
				Invoke(new AsyncCallback(Done), new object[1] { result });
				return;
			}

			// Sent whichever indicator was started.
			API.SendMessage(progressBar.Handle, PBM.SETMARQUEE, (IntPtr)0, (IntPtr)0);

			if (doRaisedExp != null) {
				MessageBox.Show(doRaisedExp.Message, RC.PublishWizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Abort is set before Close so the wizard's caller sees that publishing stopped.
				Wizard.DialogResult = DialogResult.Abort;
				Wizard.Close();
			} else {
				NextStep = "Step1";
				Wizard.MoveNext();
			}
		}
	}
}
