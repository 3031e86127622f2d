/*
 * Final wizard step, marked IsFinished. It asks the server for the published list by its ID to get
 * the URL, then shows a summary like Step6's with the URL in place of the recipients. Back and
 * Cancel are disabled, so the user can only finish.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Core;
using LansaRel.Events;

namespace LansaRel.Explorer.PublishWizard
{
	public class Step8 : PublishBaseStep
	{
		private Label lblDescription;
		private TextBox textBoxSummary;
		private Label lblSummary;
		private Container components = null;
		public Step8() {InitializeComponent();
			StepTitle = RC.PublishWizard.Step8.Title;
			lblDescription.Text = RC.PublishWizard.Step8.Description;
			lblSummary.Text = RC.PublishWizard.Step6.Summary;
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
			this.textBoxSummary = new TextBox();
			this.lblSummary = new Label();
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
			// textBoxSummary
			// 
			this.textBoxSummary.Location = new System.Drawing.Point(24, 78);
			this.textBoxSummary.Multiline = true;
			this.textBoxSummary.Name = "textBoxSummary";
			this.textBoxSummary.ReadOnly = true;
			this.textBoxSummary.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxSummary.Size = new System.Drawing.Size(424, 156);
			this.textBoxSummary.TabIndex = 4;
			this.textBoxSummary.TabStop = false;
			// 
			// lblSummary
			// 
			this.lblSummary.Location = new System.Drawing.Point(24, 58);
			this.lblSummary.Name = "lblSummary";
			this.lblSummary.Size = new System.Drawing.Size(100, 13);
			this.lblSummary.TabIndex = 3;
			this.lblSummary.Text = "labelSummary";
			// 
			// Step8
			// 
			this.Controls.Add(this.textBoxSummary);
			this.Controls.Add(this.lblSummary);
			this.Controls.Add(this.lblDescription);
			this.IsFinished = true;
			this.Name = "Step8";
			this.NextStep = "FINISHED";
			this.PreviousStep = "Step7";
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step8_ShowStep);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.lblDescription, 0);
			this.Controls.SetChildIndex(this.lblSummary, 0);
			this.Controls.SetChildIndex(this.textBoxSummary, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void Step8_ShowStep(object sender, ShowStepEventArgs e) {string url = "";
			// If the lookup fails, the error is ignored and the URL line is left empty.
			try {PublishList list = this.Wizard.Peer.PublishServer.GetPublishList(PublishList.ID);
                url = list.Url;
			}catch {}try {string fmt = "{0} {1}\r\n{2} {3}\r\n";
				string txt = string.Format(fmt,
					RC.PublishWizard.Step6.PublishListName, PublishList.Name,
					RC.PublishWizard.Step6.Access,
					PublishList.IsSecure ? RC.PublishWizard.Step6.Restricted : RC.PublishWizard.Step6.Public
					);string docs="";foreach (PublishDocument doc in PublishList.Documents) {
					docs += string.Format(", '{0}'", doc.Name);
				}txt += string.Format("{0} {1}\r\n{2} {3}",
					RC.PublishWizard.Step5.Documents.Replace("&", ""), docs.TrimStart(','),
					RC.PublishWizard.Step8.URL, url
					);textBoxSummary.Text = txt;
			}catch(Exception ex) {MessageBox.Show(ex.Message, RC.PublishWizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}Wizard.BackEnabled = Wizard.CancelEnabled = false;
		}
	}
}
