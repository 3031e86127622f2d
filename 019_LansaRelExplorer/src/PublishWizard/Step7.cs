/*
 * Publishes the list to the server on a background thread while the wizard's buttons are disabled.
 * Do runs the publish and stores the returned ID or the exception it raised. Done then marshals to
 * the UI thread and either returns to Step1 with an error message or moves on to Step8.
 * im_OnInstanceManaging advances the progress bar, which has six steps, and shows the current
 * section name.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Core;
using LansaRel.Events;
using LansaRel.Util;

namespace LansaRel.Explorer.PublishWizard
{
	public class Step7 : PublishBaseStep
	{
		private Label lblDescription;
		private Label labelProgress;
		private ProgressBar progressBar;
		private Container components = null;
		public Step7() {InitializeComponent();
			StepTitle = RC.PublishWizard.Step7.Title;
        }

		protected override void Dispose(bool disposing) {if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.lblDescription = new Label();
			this.labelProgress = new Label();
			this.progressBar = new ProgressBar();
			this.SuspendLayout();
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(24, 8);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(424, 48);
			this.lblDescription.TabIndex = 0;
			this.lblDescription.Text = "labelDescription";
			// 
			// labelProgress
			// 
			this.labelProgress.Location = new System.Drawing.Point(24, 56);
			this.labelProgress.Name = "labelProgress";
			this.labelProgress.Size = new System.Drawing.Size(344, 23);
			this.labelProgress.TabIndex = 1;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(24, 78);
			this.progressBar.Maximum = 6;
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(424, 20);
			this.progressBar.Step = 1;
			this.progressBar.TabIndex = 2;
			// 
			// Step7
			// 
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelProgress);
			this.Controls.Add(this.lblDescription);
			this.Name = "Step7";
			this.NextStep = "Step8";
			this.PreviousStep = "Step6";
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step7_ShowStep);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.lblDescription, 0);
			this.Controls.SetChildIndex(this.labelProgress, 0);
			this.Controls.SetChildIndex(this.progressBar, 0);
			this.ResumeLayout(false);

		}

		private void Step7_ShowStep(object sender, ShowStepEventArgs e) {Wizard.CancelEnabled = Wizard.NextEnabled = Wizard.BackEnabled = false;
			lblDescription.Text = string.Format(RC.PublishWizard.Step7.Description, PublishList.Name);
			// The exception is cleared before each run so that a failure from an earlier attempt
			// is not reported again. The delegate's BeginInvoke runs Do on a pool thread and calls
			// Done when it finishes.
			doRaisedExp = null;MethodInvoker asyncDo = new MethodInvoker(Do);
			asyncDo.BeginInvoke(new System.AsyncCallback(Done), null);
		}

		private Exception doRaisedExp;
		private void Do() {try {PublishList.ID = this.Wizard.Peer.PublishServer.Publish(PublishList);
			}catch(Exception ex) {doRaisedExp = ex;
			}
		}
		/// <summary>
		/// Called on the pool thread, so it first re-invokes itself on the UI thread before
		/// touching controls. The buttons are enabled again on both paths.
		/// </summary>
		private void Done(IAsyncResult result) {if (InvokeRequired) {
				this.Invoke(new AsyncCallback(Done), new object[]{result});
				return;
			}if (doRaisedExp != null) {MessageBox.Show(doRaisedExp.Message, RC.PublishWizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				Wizard.MoveTo("Step1");
				Wizard.NextEnabled = Wizard.BackEnabled = Wizard.CancelEnabled = true;
			}else {NextStep = "Step8";
				Wizard.NextEnabled = Wizard.BackEnabled = Wizard.CancelEnabled = true;
				Wizard.MoveNext();
			}
		}

		private delegate bool IMEADelegate(InstanceManagingEventArgs e);
		/// <summary>
		/// When called off the UI thread, it re-runs itself on the UI thread and returns true. When
		/// called on the UI thread, it advances the bar and returns false.
		/// </summary>
		private bool im_OnInstanceManaging(InstanceManagingEventArgs e) {if (InvokeRequired) {this.Invoke(new IMEADelegate(im_OnInstanceManaging), new object[]{e});
				return true;
			}progressBar.Value += 1;
			labelProgress.Text = e.Section;
			return false;
		}
	}
}
