/*
 * First wizard page, where the user picks how a schema is made: entered by hand (the default),
 * loaded from an .rdf file, or fetched from a URL. Each radio handler enables its input box and
 * sets NextStep to Step2 for manual entry or Step3 for file or URL. It then re-evaluates whether
 * Next is allowed. OnShowStep shows the extension box only for Application schemas. OnNext checks
 * the file, URL and extension before letting the wizard advance. Step2 later reads txtExtension to
 * map that extension to the new schema.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using LansaRel.Core;
using LansaRel.Rdf;
using LansaRel.Controls;

namespace LansaRel.Admin.SchemaWizard
{
	public class Step1	: BaseStep
	{
		private System.Windows.Forms.RadioButton RadioLoad;
		private System.Windows.Forms.RadioButton RadioNew;
		private System.Windows.Forms.RadioButton RadioUrl;
		public System.Windows.Forms.TextBox TextBoxUrl;
		private System.Windows.Forms.Button ButtonBrowse;
		public System.Windows.Forms.TextBox TextBoxFilename;
		private System.Windows.Forms.Label lblExtention;
		internal System.Windows.Forms.TextBox txtExtension;
		public bool FileNameChanged = false;
		private System.Windows.Forms.Label step_Description;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Each of these reports one radio button. All three share this page as container, so
		/// checking one clears the others.
		/// </summary>
		public bool FromFile
		{
			get	{ return RadioLoad.Checked; }
		}


		public bool FromUrl
		{
			get 
			{
				return RadioUrl.Checked;
			}
		}

		public bool FromNew
		{
			get
			{
				return RadioNew.Checked;
			}
		}

		public string FileName
		{
			get
			{
				return TextBoxFilename.Text;
			}
		}

		public string Url
		{
			get
			{
				return TextBoxUrl.Text;
			}
		}

		public Step1()
		{
			InitializeComponent();

			Load_Resources();
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Replaces the designer placeholder texts with resource strings. The leading &amp; makes
		/// the following letter an access key.
		/// </summary>
		private void Load_Resources()
		{
			Description.Text = RC.SchemaWizardDialogs.Page1Description;
			
			Text = RC.MainLayout.SchemaWizard;
			
			RadioLoad.Text = RC.Labels.LoadFromFile + ":";
			RadioNew.Text = RC.Labels.Manual;
			RadioUrl.Text = "&" + RC.Labels.URL + ":";
			StepDescription = RC.SchemaWizardDialogs.Page1Description;
			step_Description.Text = RC.SchemaWizardDialogs.Page1Description;
			ButtonBrowse.Text = RC.Labels.BrowseDot;
			StepTitle = RC.SchemaWizardDialogs.Page1StepTitle;
			lblExtention.Text = "&" + RC.Labels.Extension + ":";
			
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.TextBoxUrl = new System.Windows.Forms.TextBox();
			this.RadioUrl = new System.Windows.Forms.RadioButton();
			this.ButtonBrowse = new System.Windows.Forms.Button();
			this.TextBoxFilename = new System.Windows.Forms.TextBox();
			this.RadioLoad = new System.Windows.Forms.RadioButton();
			this.RadioNew = new System.Windows.Forms.RadioButton();
			this.lblExtention = new System.Windows.Forms.Label();
			this.txtExtension = new System.Windows.Forms.TextBox();
			this.step_Description = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Anchor = ((AnchorStyles.Top | AnchorStyles.Left));
			this.Description.Dock = System.Windows.Forms.DockStyle.Top;
			this.Description.Location = new System.Drawing.Point(0, 0);
			this.Description.Name = "Description";
			this.Description.Size = new System.Drawing.Size(472, 72);
			this.Description.Text = ":123423467567";
			// 
			// TextBoxUrl
			// 
			this.TextBoxUrl.Enabled = false;
			this.TextBoxUrl.Location = new System.Drawing.Point(136, 160);
			this.TextBoxUrl.MaxLength = 250;
			this.TextBoxUrl.Name = "TextBoxUrl";
			this.TextBoxUrl.Size = new System.Drawing.Size(240, 20);
			this.TextBoxUrl.TabIndex = 12;
			this.TextBoxUrl.Text = "";
			this.TextBoxUrl.TextChanged += new System.EventHandler(this.TextBoxUrl_TextChanged);
			// 
			// RadioUrl
			// 
			this.RadioUrl.Location = new System.Drawing.Point(24, 160);
			this.RadioUrl.Name = "RadioUrl";
			this.RadioUrl.Size = new System.Drawing.Size(112, 20);
			this.RadioUrl.TabIndex = 11;
			this.RadioUrl.Text = "RadioUrl";
			this.RadioUrl.CheckedChanged += new System.EventHandler(this.RadioUrl_CheckedChanged);
			// 
			// ButtonBrowse
			// 
			this.ButtonBrowse.Enabled = false;
			this.ButtonBrowse.Location = new System.Drawing.Point(384, 128);
			this.ButtonBrowse.Name = "ButtonBrowse";
			this.ButtonBrowse.Size = new System.Drawing.Size(24, 20);
			this.ButtonBrowse.TabIndex = 10;
			this.ButtonBrowse.Click += new System.EventHandler(this.ButtonBrowse_Click);
			// 
			// TextBoxFilename
			// 
			this.TextBoxFilename.Enabled = false;
			this.TextBoxFilename.Location = new System.Drawing.Point(136, 128);
			this.TextBoxFilename.Name = "TextBoxFilename";
			this.TextBoxFilename.Size = new System.Drawing.Size(240, 20);
			this.TextBoxFilename.TabIndex = 9;
			this.TextBoxFilename.Text = "";
			this.TextBoxFilename.TextChanged += new System.EventHandler(this.TextBoxFilename_TextChanged);
			// 
			// RadioLoad
			// 
			this.RadioLoad.Location = new System.Drawing.Point(24, 128);
			this.RadioLoad.Name = "RadioLoad";
			this.RadioLoad.Size = new System.Drawing.Size(112, 20);
			this.RadioLoad.TabIndex = 8;
			this.RadioLoad.Text = "RadioLoad";
			this.RadioLoad.CheckedChanged += new System.EventHandler(this.RadioLoad_CheckedChanged);
			// 
			// RadioNew
			// 
			this.RadioNew.Checked = true;
			this.RadioNew.Location = new System.Drawing.Point(24, 96);
			this.RadioNew.Name = "RadioNew";
			this.RadioNew.Size = new System.Drawing.Size(112, 20);
			this.RadioNew.TabIndex = 7;
			this.RadioNew.TabStop = true;
			this.RadioNew.Text = "RadioNew";
			this.RadioNew.CheckedChanged += new System.EventHandler(this.RadioNew_CheckedChanged);
			// 
			// lblExtention
			// 
			this.lblExtention.Location = new System.Drawing.Point(24, 192);
			this.lblExtention.Name = "lblExtention";
			this.lblExtention.Size = new System.Drawing.Size(112, 20);
			this.lblExtention.TabIndex = 13;
			this.lblExtention.Text = "lblExtention";
			// 
			// txtExtension
			// 
			this.txtExtension.Location = new System.Drawing.Point(136, 192);
			this.txtExtension.MaxLength = 16;
			this.txtExtension.Name = "txtExtension";
			this.txtExtension.Size = new System.Drawing.Size(104, 20);
			this.txtExtension.TabIndex = 14;
			this.txtExtension.Text = "";
			// 
			// step_Description
			// 
			this.step_Description.Location = new System.Drawing.Point(24, 16);
			this.step_Description.Name = "step_Description";
			this.step_Description.Size = new System.Drawing.Size(424, 56);
			this.step_Description.TabIndex = 17;
			this.step_Description.Text = "step_Description";
			// 
			// Step1
			// 
			this.Controls.Add(this.step_Description);
			this.Controls.Add(this.txtExtension);
			this.Controls.Add(this.lblExtention);
			this.Controls.Add(this.TextBoxUrl);
			this.Controls.Add(this.RadioUrl);
			this.Controls.Add(this.ButtonBrowse);
			this.Controls.Add(this.TextBoxFilename);
			this.Controls.Add(this.RadioLoad);
			this.Controls.Add(this.RadioNew);
			this.Name = "Step1";
			this.NextStep = "Step2";
			this.StepDescription = ":123423467567";
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.RadioNew, 0);
			this.Controls.SetChildIndex(this.RadioLoad, 0);
			this.Controls.SetChildIndex(this.TextBoxFilename, 0);
			this.Controls.SetChildIndex(this.ButtonBrowse, 0);
			this.Controls.SetChildIndex(this.RadioUrl, 0);
			this.Controls.SetChildIndex(this.TextBoxUrl, 0);
			this.Controls.SetChildIndex(this.lblExtention, 0);
			this.Controls.SetChildIndex(this.txtExtension, 0);
			this.Controls.SetChildIndex(this.step_Description, 0);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// The handler runs on both check and uncheck, so the else branch resets the route to
		/// Step2. Calling the filename handler then recomputes Next from the filename box.
		/// </summary>
		private void RadioLoad_CheckedChanged(object sender, System.EventArgs e)
		{
			TextBoxFilename.Enabled = RadioLoad.Checked;
			ButtonBrowse.Enabled = RadioLoad.Checked;
			
			if (RadioLoad.Checked)
			{
				NextStep = "Step3";
			}
			else
			{
				NextStep = "Step2";
			}
			TextBoxFilename_TextChanged(this, new EventArgs());
		}

		private void RadioUrl_CheckedChanged(object sender, System.EventArgs e)
		{
			TextBoxUrl.Enabled = RadioUrl.Checked;
			if (RadioUrl.Checked)
			{
				NextStep = "Step3";
				if (TextBoxUrl.Text.Trim() == "")
				{
					TextBoxUrl.Text = "http://";
				}
			}
			else
			{
				NextStep = "Step2";
			}

			TextBoxUrl_TextChanged(this, new EventArgs());
		}

		private void ButtonBrowse_Click(object sender, System.EventArgs e)
		{			
			OpenFileDialog openF = new OpenFileDialog();
			openF.Multiselect = false;
			openF.Filter = "Schema Files|*.rdf";
			if(openF.ShowDialog() == DialogResult.OK)
			{
				TextBoxFilename.Text = openF.FileName;
			}
		}

		private void TextBoxUrl_TextChanged(object sender, System.EventArgs e)
		{
			// Next stays off while the box holds only whitespace; for example "  " trims to length
			// 0.
			Wizard.NextEnabled = TextBoxUrl.Text.Trim().Length > 0;
			FileNameChanged = true;
		}

		private void TextBoxFilename_TextChanged(object sender, System.EventArgs e)
		{
			Wizard.NextEnabled = TextBoxFilename.Text.Trim().Length > 0;
			FileNameChanged = true;

		}

		private void RadioNew_CheckedChanged(object sender, System.EventArgs e)
		{
			// Manual entry needs no input on this page, so Next is turned on at once.
			Wizard.NextEnabled = true;
		}
		
		protected override void OnShowStep(ShowStepEventArgs e)
		{
			SchemaWizard wiz = (SchemaWizard)Wizard;
			// The extension fields are hidden for any schema type other than Application, and
			// OnNext skips its extension checks because they test Visible.
			if(wiz.SchemaType != eSchemaType.Application)
			{
				lblExtention.Visible = false;
				txtExtension.Visible = false;
			}

			if(txtExtension.Visible)
				txtExtension.Select();

			
			base.OnShowStep (e);
		}		

		protected override void OnNext()
		{
		
			if (RadioLoad.Checked && TextBoxFilename.Text != null && TextBoxFilename.Text.Trim() != "")
			{						
				try
				{
					// Opening and closing the file shows that it exists and can be read. On
					// failure the error is shown and the wizard stays on this page.
					System.IO.File.OpenRead(TextBoxFilename.Text.Trim()).Close();										
				}
				catch (Exception ex)
				{					
					MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			if (RadioUrl.Checked)
			{
				// The URL is trimmed and lower-cased, then matched against a pattern that needs
				// http or https, ://, a host of letters, digits, dots or dashes, and an optional
				// port and path.
				string Url = TextBoxUrl.Text.Trim().ToLower();
				Regex reg = new Regex("(http|https)\\://[a-zA-Z0-9\\-\\.]+(:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\\-\\._\\?\\,\\'/\\\\\\+&%\\$#\\=~])*");
				if (!reg.IsMatch(Url))
				{
					MessageBox.Show(RC.Messages.InvalidURL, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}

			if(txtExtension.Visible)
			{
				string ext = txtExtension.Text.Trim();
				if(ext.Length == 0) 
				{
					MessageBox.Show(RC.Messages.EnterExtension, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
					txtExtension.Select();
					return;
				}

				// A leading dot is added if missing, so xyz becomes .xyz, the form used as the
				// DocumentsType key.
				if(!ext.StartsWith("."))
					ext = "." + ext;

				string sid = GlobalDefinitions.peerInfo.Peer.DocumentsType.Get(ext);
				// A non-null id means the extension is already mapped to a schema, so it is
				// refused and the box is refocused.
				if(sid != null)
				{
					MessageBox.Show(RC.Messages.ExistExtension, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
					txtExtension.Select();						
					return;
				}
			}

			// The wait cursor covers base.OnNext, which advances the wizard.
			Cursor.Current = Cursors.WaitCursor;
			base.OnNext();
			Cursor.Current = Cursors.Default;
		}
	}
}
