/*
 * Wizard page for entering a new schema's name, URN and description. It is reached from Step1 and
 * finishes the wizard. Each time it is shown it reads the schema type from the SchemaWizard.
 * OnFinish adds the schema to the current peer, with view and display orders chosen by type. For
 * an Application schema it also maps the extension typed in Step1 to the new schema's ID.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Controls;

namespace LansaRel.Admin.SchemaWizard
{
	public class Step2 : BaseStep
	{
		private System.Windows.Forms.Label label_Label;
		public System.Windows.Forms.TextBox text_Label;
		private System.Windows.Forms.TextBox text_Urn;
		private System.Windows.Forms.TextBox text_Description;
		private System.Windows.Forms.Label label_Urn;
		private System.Windows.Forms.Label label_Description;
		private System.Windows.Forms.Label step_Description;
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Schema type captured by Step2_ShowStep and used by OnFinish.
		/// </summary>
		private LansaRel.Core.eSchemaType type;

		public Step2()
		{
			InitializeComponent();

			Load_Resources();
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}


		private void Load_Resources()
		{
			label_Label.Text = "&" + RC.Labels.Name + ": ";
			label_Urn.Text = "&" + RC.Labels.URN + ": ";
			label_Description.Text = "&" + RC.Labels.Description + ":";
			StepTitle = RC.SchemaWizardDialogs.Page2StepTitle;
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.label_Label = new System.Windows.Forms.Label();
			this.text_Label = new System.Windows.Forms.TextBox();
			this.text_Urn = new System.Windows.Forms.TextBox();
			this.text_Description = new System.Windows.Forms.TextBox();
			this.label_Urn = new System.Windows.Forms.Label();
			this.label_Description = new System.Windows.Forms.Label();
			this.step_Description = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			// 
			// label_Label
			// 
			this.label_Label.Location = new System.Drawing.Point(24, 96);
			this.label_Label.Name = "label_Label";
			this.label_Label.Size = new System.Drawing.Size(88, 16);
			this.label_Label.TabIndex = 1;
			this.label_Label.Text = "label_Label";
			// 
			// text_Label
			// 
			this.text_Label.Location = new System.Drawing.Point(112, 96);
			this.text_Label.MaxLength = 64;
			this.text_Label.Name = "text_Label";
			this.text_Label.Size = new System.Drawing.Size(264, 20);
			this.text_Label.TabIndex = 2;
			this.text_Label.Text = "";
			this.text_Label.TextChanged += new System.EventHandler(this.text_Label_TextChanged);
			// 
			// text_Urn
			// 
			this.text_Urn.Location = new System.Drawing.Point(112, 128);
			this.text_Urn.MaxLength = 250;
			this.text_Urn.Name = "text_Urn";
			this.text_Urn.Size = new System.Drawing.Size(264, 20);
			this.text_Urn.TabIndex = 4;
			this.text_Urn.Text = "";
			// 
			// text_Description
			// 
			this.text_Description.Location = new System.Drawing.Point(112, 160);
			this.text_Description.MaxLength = 250;
			this.text_Description.Name = "text_Description";
			this.text_Description.Size = new System.Drawing.Size(264, 20);
			this.text_Description.TabIndex = 6;
			this.text_Description.Text = "";
			// 
			// label_Urn
			// 
			this.label_Urn.Location = new System.Drawing.Point(24, 131);
			this.label_Urn.Name = "label_Urn";
			this.label_Urn.Size = new System.Drawing.Size(88, 16);
			this.label_Urn.TabIndex = 3;
			this.label_Urn.Text = "label_Urn";
			// 
			// label_Description
			// 
			this.label_Description.Location = new System.Drawing.Point(24, 166);
			this.label_Description.Name = "label_Description";
			this.label_Description.Size = new System.Drawing.Size(88, 14);
			this.label_Description.TabIndex = 5;
			this.label_Description.Text = "label_Description";
			// 
			// step_Description
			// 
			this.step_Description.Location = new System.Drawing.Point(24, 16);
			this.step_Description.Name = "step_Description";
			this.step_Description.Size = new System.Drawing.Size(424, 56);
			this.step_Description.TabIndex = 16;
			this.step_Description.Text = "step_Description";
			// 
			// Step2
			// 
			this.Controls.Add(this.step_Description);
			this.Controls.Add(this.label_Label);
			this.Controls.Add(this.text_Label);
			this.Controls.Add(this.text_Urn);
			this.Controls.Add(this.text_Description);
			this.Controls.Add(this.label_Urn);
			this.Controls.Add(this.label_Description);
			this.IsFinished = true;
			this.Name = "Step2";
			this.NextStep = "FINISHED";
			this.PreviousStep = "Step1";
			this.ShowStep += new ShowStepEventHandler(this.Step2_ShowStep);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.label_Description, 0);
			this.Controls.SetChildIndex(this.label_Urn, 0);
			this.Controls.SetChildIndex(this.text_Description, 0);
			this.Controls.SetChildIndex(this.text_Urn, 0);
			this.Controls.SetChildIndex(this.text_Label, 0);
			this.Controls.SetChildIndex(this.label_Label, 0);
			this.Controls.SetChildIndex(this.step_Description, 0);
			this.ResumeLayout(false);
		}
		#endregion
		
		protected override void OnFinish()
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;	
				// Application schemas get -1 for both orders. Other types start at 0, and Business
				// raises them in the loop below.
				int viewOrder = (type == eSchemaType.Application) ? -1 : 0;
				int displayOrder = (type == eSchemaType.Application) ? -1 : 0;
				string label = text_Label.Text.Trim();
				// A blank URN is passed as null rather than an empty string.
				string urn = (text_Urn.Text.Trim().Length == 0) ? null : text_Urn.Text.Trim();
				if(type == eSchemaType.Business)
				{
					if(GlobalDefinitions.peerInfo.Peer == null)
					{
						return;
					}

					Schemas		schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
					Enumerator	enu = schemas.Enum();
					while( enu.MoveNext() )
					{
						Schema	schema = (Schema)enu.Current;
						if(schema.Type == eSchemaType.Business )
						{
							// Each order ends one past the highest among existing Business
							// schemas. With ViewByOrder values 0 and 3, viewOrder becomes 4; with
							// no Business schemas it stays 0.
							if(schema.ViewByOrder >= viewOrder)
								viewOrder = schema.ViewByOrder + 1;

							if(schema.DisplayOrder >= displayOrder)
								displayOrder = schema.DisplayOrder + 1;
						}
					}

				}
				Schema schema1 = GlobalDefinitions.peerInfo.Peer.Schemas.Add(type, label, text_Description.Text, urn, viewOrder, displayOrder);
				if(type == eSchemaType.Application)
				{
					Step1 step1 = (Step1)Wizard.GetStep("Step1");
					
					string ext = step1.txtExtension.Text;
					// The same dot prefixing as in Step1.OnNext, so the key checked there is the
					// key set here.
					if(!ext.StartsWith("."))
						ext = "." + ext;

					GlobalDefinitions.peerInfo.Peer.DocumentsType.Set(ext, schema1.ID);
				}
			}
			catch (Exception ex)
			{
				// On failure the cursor is restored, the error shown and the name box focused.
				// Returning skips base.OnFinish, so the wizard stays open for another try.
				Cursor = Cursors.Default;
				MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);				
				text_Label.Focus();
				return;
			}

			Cursor = Cursors.Default;
			Wizard.AllowClose = AllowClose.Yes;
			base.OnFinish ();
		}


		private void text_Label_TextChanged(object sender, System.EventArgs e)
		{
			// Next is enabled only while the name is non-empty after trimming.
			Wizard.NextEnabled = text_Label.Text.Trim().Length > 0;
		}

		private void Step2_ShowStep(object sender, ShowStepEventArgs e)
		{			
			type = ((SchemaWizard)Wizard).SchemaType;			
			StepDescription = string.Format(RC.SchemaWizardDialogs.Page2Description, type.ToString());
			step_Description.Text = string.Format(RC.SchemaWizardDialogs.Page2Description, type.ToString());
			// Calling the name handler syncs Next with whatever name is already in the box when
			// the page is shown.
			text_Label_TextChanged(this, System.EventArgs.Empty);
		}
	}
}
