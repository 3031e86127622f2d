/*
 * Shows a read-only text summary of the publish list before it is published. Each time the step is
 * shown it writes the list name, access mode, document names and recipient emails into the text
 * box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Core;
using LansaRel.Events;

namespace LansaRel.Explorer.PublishWizard
{
	public class Step6 : PublishBaseStep
	{
		private Label labelDescription;
		private Label labelSummary;
		private TextBox textBoxSummary;
		private IContainer components = null;
		public Step6() {InitializeComponent();
			StepTitle = RC.PublishWizard.Step6.Title;
			labelDescription.Text = RC.PublishWizard.Step6.Description;
			labelSummary.Text = RC.PublishWizard.Step6.Summary;
		}

		protected override void Dispose(bool disposing) {if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.labelDescription = new Label();
			this.labelSummary = new Label();
			this.textBoxSummary = new TextBox();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Text = "";
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(24, 8);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(424, 48);
			this.labelDescription.TabIndex = 0;
			this.labelDescription.Text = "labelDescription";
			// 
			// labelSummary
			// 
			this.labelSummary.Location = new System.Drawing.Point(24, 58);
			this.labelSummary.Name = "labelSummary";
			this.labelSummary.Size = new System.Drawing.Size(100, 13);
			this.labelSummary.TabIndex = 1;
			this.labelSummary.Text = "labelSummary";
			// 
			// textBoxSummary
			// 
			this.textBoxSummary.Location = new System.Drawing.Point(24, 78);
			this.textBoxSummary.Multiline = true;
			this.textBoxSummary.Name = "textBoxSummary";
			this.textBoxSummary.ReadOnly = true;
			this.textBoxSummary.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxSummary.Size = new System.Drawing.Size(424, 156);
			this.textBoxSummary.TabIndex = 2;
			this.textBoxSummary.TabStop = false;
			// 
			// Step6
			// 
			this.Controls.Add(this.textBoxSummary);
			this.Controls.Add(this.labelSummary);
			this.Controls.Add(this.labelDescription);
			this.Name = "Step6";
			this.NextStep = "Step7";
			this.PreviousStep = "Step5";
			this.StepDescription = "";
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step6_ShowStep);
			this.Controls.SetChildIndex(this.labelDescription, 0);
			this.Controls.SetChildIndex(this.labelSummary, 0);
			this.Controls.SetChildIndex(this.textBoxSummary, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Names are joined as ", 'a', 'b'", and TrimStart(',') removes only the leading comma,
		/// which leaves " 'a', 'b'". An empty list gives an empty string. Any exception is shown in
		/// a message box and leaves the summary unchanged.
		/// </summary>
		private void Step6_ShowStep(object sender, ShowStepEventArgs e) {try {string fmt = "{0} {1}\r\n{2} {3}\r\n";
				string txt = string.Format(fmt,
					RC.PublishWizard.Step6.PublishListName, PublishList.Name,
					RC.PublishWizard.Step6.Access,
					PublishList.IsSecure ? RC.PublishWizard.Step6.Restricted : RC.PublishWizard.Step6.Public
					);string docs="";foreach (PublishDocument doc in PublishList.Documents) {
					docs += string.Format(", '{0}'", doc.Name);
				}string users = "";foreach(ExternalUser user in PublishList.ExternalUsers) {users += string.Format(", '{0}'", user.Email);
				}txt += string.Format("{0} {1}\r\n{2} {3}",
					RC.PublishWizard.Step5.Documents.Replace("&", ""), docs.TrimStart(','),
					RC.PublishWizard.Step6.Recipients, users.TrimStart(',')
					);textBoxSummary.Text = txt;
			}catch(Exception ex) {MessageBox.Show(ex.Message, RC.PublishWizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
