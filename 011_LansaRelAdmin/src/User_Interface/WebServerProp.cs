/*
 * Edits a web server's port and virtual root and shows its physical path, exposing the three
 * values as properties that the caller sets before showing the dialog and reads afterwards. OK
 * stays disabled until the dialog is visible and both the port and the virtual root hold non-blank
 * text. When no peer exists, the port and virtual root are read-only; the physical path always is.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

using LansaRel.Controls;

namespace LansaRel.Admin.User_Interface
{
	/// <summary>
	/// Summary description for WebServerProp.
	/// </summary>
	class WebServerProp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelPort;
		private System.Windows.Forms.Label labelVirtualRoot;
		private NumericTextBox textBoxPort;
		private System.Windows.Forms.TextBox textBoxVirtualRoot;
		private System.Windows.Forms.TextBox textBoxPhysicalPath;
		private System.Windows.Forms.Label labelPhysicalRoot;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.Container components = null;


		#region Properties
		//===
		public int Port
		{
			// Convert.ToInt32 throws FormatException on blank or non-numeric text, so read this
			// after OK, which requires a non-blank port.
			get { return Convert.ToInt32( textBoxPort.Text );}
			set { textBoxPort.Text = value.ToString();}
		}
		//=== 
		public string VirtualRoot
		{
			get { return textBoxVirtualRoot.Text;}
			set { textBoxVirtualRoot.Text = value;}
		}
		//=== 
		public string PhysicalPath
		{
			get { return textBoxPhysicalPath.Text;}
			set { textBoxPhysicalPath.Text = value;}
		}
		#endregion

		public WebServerProp()
		{
			InitializeComponent();

			// Si
			this.Text							= RC.WebServerPropDialog.Title;
			labelPort.Text				= RC.WebServerPropDialog.Port;
			labelVirtualRoot.Text = RC.WebServerPropDialog.VirtualRoot;
			labelPhysicalRoot.Text= RC.WebServerPropDialog.PhysicalPath;
			
			buttonOk.Text					= RC.Labels.OK;
			buttonCancel.Text			= RC.Labels.Cancel;

			// min = 0; max = 65000
			textBoxPort.MinValue	= 0;
			textBoxPort.MaxValue	= 65000;

			// se non peer
			if( GlobalDefinitions.peerInfo.Peer == null )
			{
				textBoxPort.ReadOnly = true;
				textBoxVirtualRoot.ReadOnly = true;
			}

			// Values set through the properties before the form is shown leave OK disabled,
			// because textBox_TextChanged checks Visible; the user must edit a field.
			buttonOk.Enabled			= false;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelPort = new System.Windows.Forms.Label();
			this.labelVirtualRoot = new System.Windows.Forms.Label();
			this.textBoxPort = new NumericTextBox();
			this.textBoxVirtualRoot = new System.Windows.Forms.TextBox();
			this.textBoxPhysicalPath = new System.Windows.Forms.TextBox();
			this.labelPhysicalRoot = new System.Windows.Forms.Label();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelPort
			// 
			this.labelPort.Location = new System.Drawing.Point(8, 14);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new System.Drawing.Size(67, 18);
			this.labelPort.TabIndex = 0;
			this.labelPort.Text = "Port";
			// 
			// labelVirtualRoot
			// 
			this.labelVirtualRoot.Location = new System.Drawing.Point(8, 67);
			this.labelVirtualRoot.Name = "labelVirtualRoot";
			this.labelVirtualRoot.Size = new System.Drawing.Size(68, 18);
			this.labelVirtualRoot.TabIndex = 4;
			this.labelVirtualRoot.Text = "Virtual root";
			// 
			// textBoxPort
			// 
			this.textBoxPort.Location = new System.Drawing.Point(82, 12);
			this.textBoxPort.Name = "textBoxPort";
			this.textBoxPort.Size = new System.Drawing.Size(86, 20);
			this.textBoxPort.TabIndex = 1;
			this.textBoxPort.Text = "";
			this.textBoxPort.TextChanged += new System.EventHandler(this.textBox_TextChanged);
			// 
			// textBoxVirtualRoot
			// 
			this.textBoxVirtualRoot.Location = new System.Drawing.Point(82, 64);
			this.textBoxVirtualRoot.Name = "textBoxVirtualRoot";
			this.textBoxVirtualRoot.Size = new System.Drawing.Size(229, 20);
			this.textBoxVirtualRoot.TabIndex = 5;
			this.textBoxVirtualRoot.Text = "";
			this.textBoxVirtualRoot.TextChanged += new System.EventHandler(this.textBox_TextChanged);
			// 
			// textBoxPhysicalPath
			// 
			this.textBoxPhysicalPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxPhysicalPath.Location = new System.Drawing.Point(82, 40);
			this.textBoxPhysicalPath.Name = "textBoxPhysicalPath";
			this.textBoxPhysicalPath.ReadOnly = true;
			this.textBoxPhysicalPath.Size = new System.Drawing.Size(228, 13);
			this.textBoxPhysicalPath.TabIndex = 3;
			this.textBoxPhysicalPath.Text = "";
			// 
			// labelPhysicalRoot
			// 
			this.labelPhysicalRoot.Location = new System.Drawing.Point(8, 40);
			this.labelPhysicalRoot.Name = "labelPhysicalRoot";
			this.labelPhysicalRoot.Size = new System.Drawing.Size(76, 18);
			this.labelPhysicalRoot.TabIndex = 2;
			this.labelPhysicalRoot.Text = "physical path";
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Location = new System.Drawing.Point(149, 96);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 6;
			this.buttonOk.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(236, 96);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			// 
			// WebServerProp
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(322, 128);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.buttonCancel,
																		  this.buttonOk,
																		  this.textBoxPhysicalPath,
																		  this.textBoxVirtualRoot,
																		  this.textBoxPort,
																		  this.labelPhysicalRoot,
																		  this.labelVirtualRoot,
																		  this.labelPort});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WebServerProp";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WebServerProp";
			this.ResumeLayout(false);

		}
		#endregion


		#region Enable/Disable Button Ok (per validazione)
		private void textBox_TextChanged(object sender, System.EventArgs e)
		{
			// Only the port and the virtual root are checked; the physical path is read-only and
			// plays no part.
			if( this.Visible )
				buttonOk.Enabled = textBoxPort.Text.Trim() != "" && textBoxVirtualRoot.Text.Trim() != "";
		}
		#endregion
	}
}
