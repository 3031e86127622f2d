/*
 * Shows a small dialog while a background thread looks up a peer by display name, and reports the
 * outcome through the public Completed and Canceled flags. The worker thread and a 100 ms UI timer
 * share those flags and errorMessage. The worker sets Completed or records the error. The timer,
 * running on the UI thread, sees the worker end, offers to add the peer anyway if there was an
 * error, and closes the form. Closing early aborts the worker and sets Canceled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using LansaRel.Core;

namespace LansaRel.Explorer {
	public class ConnectToPeer : Form {
		private Button			buttonCancel;
		private System.ComponentModel.Container components = null;
		private Thread			threadGetPeer;
		private Label			labelConnectToPeer;
		private string			displayName;
		public  bool			Completed = false;
		/// <summary>
		/// Set only when the form closes while the worker is still running.
		/// </summary>
		public  bool			Canceled  = false;
		public  Peer			peer;
		private System.Windows.Forms.Timer timer;
		private string			errorMessage = null;

		public ConnectToPeer(string displayName) {
			InitializeComponent();
			this.displayName = displayName;
			
			this.Text = RC.AddPeerDialog.Title;
			buttonCancel.Text = RC.Labels.Cancel;
			labelConnectToPeer.Text = String.Format(RC.AddPeerDialog.AttempToConnect, displayName);
			
			threadGetPeer = new Thread(new ThreadStart(GetPeer));
			threadGetPeer.Start();
			
			timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += new EventHandler(OnTimer);
			timer.Start();
		}

		private void GetPeer() {
			try {
				EPeers.GetPeer(displayName);
				Completed = true;
			} catch(Exception e) {
				// Exceptions caused by the abort, or raised after cancelling, are not recorded, so
				// no prompt appears once the user has cancelled.
				if( e.GetType() != typeof(ThreadAbortException) && !Canceled) {
					errorMessage = e.Message;
				}
			}
		}

		private void OnTimer(object sender, EventArgs e) {
			if(!threadGetPeer.IsAlive) {
				timer.Stop();
				if(errorMessage != null && !Canceled) {
					if(MessageBox.Show(this, errorMessage + "\r\n" + RC.AddPeerDialog.ForceAddPeerConfirm,
									   RC.MainLayout.LansaRel, MessageBoxButtons.YesNo,
									   MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
						// Answering Yes to the force-add prompt counts as completion even though
						// the lookup failed.
						Completed = true;
					}
				}
				Close();
			}
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if ( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent() {
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelConnectToPeer = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(112, 56);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 0;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.FlatStyle = FlatStyle.System;
			//
			// labelConnectToPeer
			//
			this.labelConnectToPeer.Location = new System.Drawing.Point(8, 16);
			this.labelConnectToPeer.Name = "labelConnectToPeer";
			this.labelConnectToPeer.Size = new System.Drawing.Size(288, 24);
			this.labelConnectToPeer.TabIndex = 1;
			this.labelConnectToPeer.Text = "Connect";
			//
			// ConnectToPeer
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(298, 88);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.labelConnectToPeer,
																		  this.buttonCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConnectToPeer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ConnectToPeer";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ConnectToPeer_Closing);
			this.ResumeLayout(false);
		}

		private void ConnectToPeer_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			if(timer != null)
				timer.Stop();
			if(threadGetPeer != null && threadGetPeer.IsAlive) {
				Canceled = true;
				threadGetPeer.Abort();
			}
		}
	}
}
