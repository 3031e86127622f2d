/*
 * A schema wizard page that loads source text from the file or URL chosen in Step1, shows it
 * read-only, and asks for a schema name. Each time the page is shown, it clears the text box and
 * reloads the content. It takes the default name from the source's file name only when Step1
 * reports that the name changed. It also lists the .xsl files in the config folder for Step4 to
 * use. OnNext checks the name before moving on and stores it in schema_id.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Xsl;
using System.IO;
using LansaRel.Controls;
using LansaRel.Util;
using System.Net;
using LansaRel.Rdf;
using LansaRel.Core;
using LansaRel.Events;
using LansaRel.Win32;

namespace LansaRel.Admin.SchemaWizard
{
	public class Step3 : LansaRel.Controls.BaseStep
	{
		private System.Windows.Forms.RichTextBox RichTextRdf;
		private System.Windows.Forms.ComboBox TransComboBox;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// The accepted schema name, set by OnNext after validation or when a source file name is
		/// adopted; Step4 uses it through ID.
		/// </summary>
		private string schema_id;

		public string ID
		{
			get{return this.schema_id;}
		}

		public string Content
		{
			get{return this.RichTextRdf.Text;}
		}

		public string XslFile
		{
			// Requires a selected item; LoadTransforms selects index 0 every time the page is
			// shown.
			get{return this.TransComboBox.SelectedItem.ToString();}
		}

		private System.Windows.Forms.Label lblSchemaName;
		public System.Windows.Forms.TextBox txtSchemaName;
		private System.Windows.Forms.Label step_Description;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Step3()
		{
			InitializeComponent();
			Load_Resources();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void Load_Resources()
		{
			StepDescription = RC.SchemaWizardDialogs.Page3Description;
			this.step_Description.Text = RC.SchemaWizardDialogs.Page3Description;
			this.label1.Text = RC.SchemaWizardDialogs.Page3Label1;
			this.StepTitle = RC.SchemaWizardDialogs.Page3StepTitle;
			this.lblSchemaName.Text = "&"+RC.Labels.Name+":";

		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.RichTextRdf = new System.Windows.Forms.RichTextBox();
			this.TransComboBox = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblSchemaName = new System.Windows.Forms.Label();
			this.txtSchemaName = new System.Windows.Forms.TextBox();
			this.step_Description = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			// 
			// RichTextRdf
			// 
			this.RichTextRdf.Location = new System.Drawing.Point(24, 48);
			this.RichTextRdf.Name = "RichTextRdf";
			this.RichTextRdf.ReadOnly = true;
			this.RichTextRdf.Size = new System.Drawing.Size(432, 160);
			this.RichTextRdf.TabIndex = 1;
			this.RichTextRdf.Text = "";
			// 
			// TransComboBox
			// 
			this.TransComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TransComboBox.Location = new System.Drawing.Point(192, 168);
			this.TransComboBox.Name = "TransComboBox";
			this.TransComboBox.Size = new System.Drawing.Size(128, 21);
			this.TransComboBox.TabIndex = 2;
			this.TransComboBox.Visible = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(80, 168);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 16);
			this.label1.TabIndex = 3;
			this.label1.Visible = false;
			// 
			// lblSchemaName
			// 
			this.lblSchemaName.Location = new System.Drawing.Point(24, 224);
			this.lblSchemaName.Name = "lblSchemaName";
			this.lblSchemaName.Size = new System.Drawing.Size(40, 16);
			this.lblSchemaName.TabIndex = 4;
			this.lblSchemaName.Text = "lblSchemaName";
			// 
			// txtSchemaName
			// 
			this.txtSchemaName.Location = new System.Drawing.Point(64, 224);
			this.txtSchemaName.MaxLength = 250;
			this.txtSchemaName.Name = "txtSchemaName";
			this.txtSchemaName.Size = new System.Drawing.Size(184, 20);
			this.txtSchemaName.TabIndex = 5;
			this.txtSchemaName.Text = "";
			// 
			// step_Description
			// 
			this.step_Description.Location = new System.Drawing.Point(24, 16);
			this.step_Description.Name = "step_Description";
			this.step_Description.Size = new System.Drawing.Size(424, 32);
			this.step_Description.TabIndex = 16;
			this.step_Description.Text = "step_Description";
			// 
			// Step3
			// 
			this.Controls.Add(this.txtSchemaName);
			this.Controls.Add(this.lblSchemaName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.TransComboBox);
			this.Controls.Add(this.RichTextRdf);
			this.Controls.Add(this.step_Description);
			this.Name = "Step3";
			this.NextStep = "Step4";
			this.PreviousStep = "Step1";
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step3_ShowStep);
			this.Controls.SetChildIndex(this.step_Description, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.RichTextRdf, 0);
			this.Controls.SetChildIndex(this.TransComboBox, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.lblSchemaName, 0);
			this.Controls.SetChildIndex(this.txtSchemaName, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private void Step3_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
		{
			// Clearing first means that if Step1 chose neither a file nor a URL, the box stays
			// empty rather than showing an older source.
			this.RichTextRdf.Text="";
			Step1 step1 = (Step1)base.Wizard.GetStep("Step1");
			if (step1.FromFile)
			{
				LoadFromFile(step1.FileName);                
			}
			else if (step1.FromUrl)
			{
				GetByUrl(step1.Url);				
			}
			LoadTransforms();
		}

		protected override void OnNext()
		{
			try
			{
				// Any exception from validation or the existence check skips base.OnNext, so the
				// wizard stays on this page and the message is shown instead.
				LansaRel.Core.Schema.ValidateValue(txtSchemaName.Text);
				GlobalDefinitions.peerInfo.Peer.Schemas.CheckExistence(null, txtSchemaName.Text, null);
				// schema_id is updated only after both checks pass.
				this.schema_id = txtSchemaName.Text;
				base.OnNext ();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error );
				this.txtSchemaName.Focus();
			}
		}

		protected void LoadFromFile(string filename)
		{
			StreamReader s = new StreamReader(filename);
			this.RichTextRdf.Text = s.ReadToEnd();
			s.Close();
			Step1 step1 = (Step1)base.Wizard.GetStep("Step1");
			// The name is overwritten only when Step1 flags a new file, and the flag is then
			// cleared, so returning to this page keeps a name the user typed.
			if (step1.FileNameChanged)
			{
				// For example, "C:\data\orders.rdf" gives the name "orders".
				this.txtSchemaName.Text = this.schema_id = Path.GetFileNameWithoutExtension (filename);
				step1.FileNameChanged = false;					
			}		
		}

		protected void GetByUrl(string url)
		{

			HttpWebRequest req=null;			
			StreamReader s = null;
			HttpWebResponse response = null;			
			try
			{				
				req = (HttpWebRequest)HttpWebRequest.Create(url);
				response = (HttpWebResponse)req.GetResponse();										
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error );
				// A failed request sends the wizard back to the previous page and returns before
				// any response is read.
				base.Wizard.MoveBack();
				return;
			}
			s= new StreamReader(response.GetResponseStream());
			RichTextRdf.Text = s.ReadToEnd();			
			s.Close();
			Step1 step1 = (Step1)base.Wizard.GetStep("Step1");
			if (step1.FileNameChanged)
			{
				// The last path segment minus its extension becomes the name; a URL ending in
				// "/dir/schema.rdf" gives "schema".
				txtSchemaName.Text = this.schema_id = Path.GetFileNameWithoutExtension (url);
				step1.FileNameChanged = false;					
			}
		}

		private void LoadTransforms()
		{
			// Step4 builds the full transform path from this same folder plus the chosen file
			// name.
			string TransDir = LansaRel.Core.Environment.Path.Config +"xsl\\";
			this.TransComboBox.Items.Clear();
			DirectoryInfo di = new DirectoryInfo(TransDir);
			FileInfo[] myFiles = di.GetFiles("*.xsl") ;
			foreach(FileInfo myFile in myFiles) 
			{
				this.TransComboBox.Items.Add(myFile.Name);		
			}
			this.TransComboBox.SelectedIndex=0;
		}
	}
}
