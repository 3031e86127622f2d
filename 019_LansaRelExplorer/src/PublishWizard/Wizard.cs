/*
 * Hosts a publishing wizard whose steps share this form's document list, external users and
 * publish list. When the base wizard raises LoadSteps, nine steps are registered, starting at
 * Step0. AddDocuments turns selected shell items into PublishDocument entries: documents go in
 * directly, and folders are searched for their files' name, size and status. Items from another
 * peer than the parent folder, and ids already listed, are reported in a message box and skipped.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using LansaRel.Core;
using LansaRel.Rdf;
using LansaRel.Util;
using LansaRel.Controls;

namespace LansaRel.Explorer.PublishWizard
{
	public class Wizard : BaseWizard
	{
		#region Variable Declaration
		internal List<PublishDocument> Documents;
		internal List<String> ExternalUsers;
		internal PublishList publishList;

		/// <summary>
		/// Must be assigned before a folder is added, because the folder path searches documents
		/// through it.
		/// </summary>
		internal Peer Peer;
		internal ShellFolder sfParent;
		internal IntPtr[] pidls;

		private System.ComponentModel.Container components = null;
		#endregion;

		#region Initialization
		public Wizard(ShellFolder sfParent, IntPtr[] pidls)
		{
			this.sfParent = sfParent;
			this.pidls = pidls;
			this.Documents = new List<PublishDocument>();
			this.ExternalUsers = new List<string>();
			this.publishList = new PublishList();

			InitializeComponent();	
			TopLevel = true;
			this.Text = RC.PublishWizard.Title;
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

		#region Component Designer generated code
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
			this.AllowClose = LansaRel.Controls.AllowClose.None;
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
		#endregion

		#region Wizard Events
		private void Wizard_LoadSteps(object sender, System.EventArgs e)
		{
			// Must match one of the keys passed to AddStep below.
			FirstStepName = "Step0";
			AddStep("Step0", new Step0());
			AddStep("Step1", new Step1());
			AddStep("Step2", new Step2());
			AddStep("Step3", new Step3());
			AddStep("Step4", new Step4());
			AddStep("Step5", new Step5());
			AddStep("Step6", new Step6());
			AddStep("Step7", new Step7());
			AddStep("Step8", new Step8());
		}

		private void Wizard_Closing(object sender, CancelEventArgs e)
		{
			if (DialogResult == DialogResult.Cancel)
			{
				// When cancelling is disabled the close is blocked with no prompt; otherwise it
				// goes ahead only on a Yes answer.
				e.Cancel =
					!CancelEnabled ||
					MessageBox.Show(RC.PublishWizard.QuitPrompt, RC.PublishWizard.Title,
																MessageBoxButtons.YesNo, MessageBoxIcon.Question) !=
					DialogResult.Yes;
			}
		}
		#endregion

		#region Wizard Methods
		internal void AddDocuments(IntPtr pidlFQ, IntPtr[] pidls)
		{
			FolderInfo parent = FoldersInfo.GetFolderInfo(this.sfParent.pidlSourceFQ);
			EPeer ePeer = EPeers.GetPeer(parent.PeerIdx);

			for(int i=0; i<pidls.Length; i++)
			{
				PIDLDATA pidlData = PIDLManager.GetPIDLData(pidls[i]);
				// Only items in the same peer as the parent folder are accepted, since the schema
				// indexes come from that peer.
				if(pidlData.PeerIdx != parent.PeerIdx)
				{
					MessageBox.Show(String.Format("Cann't add '{0}' to publish list, because it is blong to diffrent space.", pidlData.Name));
					continue;
				}

				if(pidlData.IsFolder)
				{
					RDQL rdql = new RDQL(parent.PeerIdx);
					rdql.AddStatement(ePeer.FILESchemaIdx, ePeer.FILENamePropIdx, RDQLStm.Select);
					rdql.AddStatement(ePeer.FILESchemaIdx, ePeer.FILESizePropIdx, RDQLStm.Select);
					rdql.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSStatusPropIdx, RDQLStm.Select);

					// The combined pidl exists only for GetFolderInfo and is released right after
					// it.
					IntPtr pidlFQName = PIDLManager.Concatinate(pidlFQ, pidls[i]);
					FoldersInfo.GetFolderInfo(pidlFQName, rdql);
					PIDLManager.Delete(pidlFQName);

					RDF rdf = Peer.Documents.Search(rdql.Query, "");
					foreach(DataRow row in rdf.DataTable.Rows)
					{
						// Each result row is checked on its own, so files already listed are
						// skipped while the rest of the folder is still added.
						if(IsDocExist((int)row[0]))
						{
							String text = String.Format("'{0}' already exist in list", pidlData.Name);
							MessageBox.Show(text);
						}
						else
						{
							// Column 0 is taken as the document id; columns 1 to 3 follow the
							// name, size and status selected above.
							this.Documents.Add(new PublishDocument((int)row[0], row[1].ToString(), (long)row[2], Convert.ToInt32(row[3])));
						}
					}				
				}
				else
				{
					if(IsDocExist(pidlData.DocId))
					{
						String text = String.Format("'{0}' already exist in list", pidlData.Name);
						MessageBox.Show(text);
					}
					else
					{
						this.Documents.Add(new PublishDocument(pidlData.DocId, pidlData.Name, pidlData.DocSize, pidlData.DocStatus));
					}
				}
			}
		}
		/// <summary>
		/// Linear scan on DID, so each check costs one pass over the current list.
		/// </summary>
		private bool IsDocExist(int docId)
		{
			foreach(PublishDocument doc in this.Documents)
			{
				if(doc.DID == docId) return true;
			}
			return false;
		}

		#endregion
	}
}
