/*
 * Displays a string read-only in a non-wrapping rich text box and lets the user save it unchanged
 * to a file chosen in a save dialog.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace LansaRel.Admin
{
	/// <summary>
	/// Summary description for ViewXml.
	/// </summary>
	class ViewXml : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RichTextBox txtXml;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Export is the accept button, so Enter opens the save dialog.
		/// </summary>
		private System.Windows.Forms.Button btnExport;
		private System.ComponentModel.Container components = null;

		#region Window Messages
		public ViewXml( string text ) : base()
		{
			InitializeComponent();
			// Runs after InitializeComponent so the localized texts replace the designer's
			// placeholder captions.
			Load_Resources();
			txtXml.Text = text;
		}
		#endregion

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

		#region Load Resources
		void Load_Resources()
		{
			this.Text					= RC.Labels.XML;
			btnCancel.Text			= RC.Labels.Cancel;
			btnExport.Text			= RC.Labels.Export;
		}
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.txtXml = new System.Windows.Forms.RichTextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnExport = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtXml
			// 
			this.txtXml.Location = new System.Drawing.Point(4, 8);
			this.txtXml.Name = "txtXml";
			this.txtXml.ReadOnly = true;
			this.txtXml.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedBoth;
			this.txtXml.Size = new System.Drawing.Size(464, 256);
			this.txtXml.TabIndex = 1;
			this.txtXml.Text = "";
			this.txtXml.WordWrap = false;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(296, 271);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "btnCancel";
			// 
			// btnExport
			// 
			this.btnExport.Location = new System.Drawing.Point(104, 271);
			this.btnExport.Name = "btnExport";
			this.btnExport.TabIndex = 3;
			this.btnExport.Text = "btnExport";
			this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
			// 
			// ViewXml
			// 
			this.AcceptButton = this.btnExport;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(472, 301);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnExport,
																		  this.btnCancel,
																		  this.txtXml});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ViewXml";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}
		#endregion

		#region Export Xml
		private void btnExport_Click(object sender, System.EventArgs e)
		{
			// Save Dialog
			SaveFileDialog sfd = new SaveFileDialog();

			// Configuro
			sfd.DefaultExt		= ".rdf";
			// The dialog asks before replacing an existing file; StreamWriter then overwrites it
			// and writes the text as UTF-8, adding .rdf when no extension was typed.
			sfd.OverwritePrompt = true;
			sfd.Filter			  = "RDF (Resource Description Framework) (*.rdf)|*.rdf"+
									    "|XML (eXtensible Markup Language) (*.xml)|*.xml"+
									    "|Text (*.txt)|*.txt";

			// Save
			if( sfd.ShowDialog() == DialogResult.OK )
			{
				// Read FileName
				string fileName  = sfd.FileName;

				// Scrivo su file
				StreamWriter sw = new StreamWriter(fileName);
				sw.Write( txtXml.Text );
				sw.Close();
			}
		}
		#endregion
	}
}
