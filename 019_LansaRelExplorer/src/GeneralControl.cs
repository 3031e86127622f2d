using System;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;
using LansaRel.Core;
using LansaRel.Win32.User;

namespace LansaRel.Explorer
{
	public class GeneralControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label1;
		private LansaRel.Controls.IconBox iconBox1;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.Label labelLicensed;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelWarning;
		private System.Windows.Forms.Button buttonRegister;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelUser;
		private System.Windows.Forms.Label labelOrganization;
		private System.Windows.Forms.Label labelPID;
		private System.Windows.Forms.Label remainedExpiry;
        private System.Windows.Forms.LinkLabel linkLabelUpdate;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GeneralControl()
		{
			InitializeComponent();
		
			iconBox1.SetIconFromExtension(Global.FolderExt[0]);
			label1.Text = String.Format(RC.GeneralDialog.ProductName, LansaRel.Core.Environment.ProductName, LansaRel.Core.Environment.Version );

            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			// The assembly must declare an AssemblyCopyrightAttribute, because element 0 is read
			// with no length check.
			object[] customAttributes = assembly.GetCustomAttributes(Type.GetType("System.Reflection.AssemblyCopyrightAttribute"),false);
			labelCopyright.Text = ((System.Reflection.AssemblyCopyrightAttribute)customAttributes[0]).Copyright;

			labelLicensed.Text = RC.GeneralDialog.Licensed;
			buttonRegister.Text = RC.GeneralDialog.Register;
			labelWarning.Text = RC.GeneralDialog.Warning;
            linkLabelUpdate.Text = RC.GeneralDialog.CheckForUpdates;

			RegistryKey rKey;
			// Any failure here is swallowed, including a missing key, where OpenSubKey returns
			// null and the read throws. The user and organization labels then keep their empty
			// designer text.
			try
			{
				rKey = Registry.LocalMachine.OpenSubKey(@"Software\TORTEZA\LansaRel\1.0\Registration");
				labelUser.Text = (string)rKey.GetValue("User","");
				labelOrganization.Text = (string)rKey.GetValue("Organization","");
				rKey.Close();
			} 
			catch{}

			// The LitePro edition hides both the expiry text and the Register button and skips the
			// licence query, so labelPID stays empty.
			if( Edition.Get() == eEdition.LitePro )
			{
				remainedExpiry.Visible = buttonRegister.Visible = false;
			}
			else
			{
				int dwRemainedDays;
				int dwExpiration;
				string pszRegID;
				// The registration ID, the expiration value and the remaining day count all come
				// back through out parameters.
				bool isRegistered = Edition.IsRegistered(out pszRegID, out dwExpiration, out dwRemainedDays);
				if ( isRegistered && pszRegID != null)
				{
					labelPID.Text = RC.GeneralDialog.ProdID + pszRegID;
					// The label's height grows to fit the wrapped ID at its current width, so a
					// long ID spans several lines inside the auto-scrolling panel.
					labelPID.Size = new Size(labelPID.Width, panel1.CreateGraphics().MeasureString( labelPID.Text, labelPID.Font, labelPID.Width ).ToSize().Height);
				}

				// An expiration of zero hides the expiry line. Any other value shows either a
				// dated countdown or the expired text.
				if( dwExpiration == 0 )
				{
					remainedExpiry.Hide();
				}
				else
				{
					try
					{						
						// An unregistered product, or zero or negative remaining days, falls
						// through to the expired message.
						if( isRegistered && dwRemainedDays > 0 )
						{
							// An empty labelPID (no ID shown) selects the evaluation wording,
							// otherwise the licence wording. For example, 10 remaining days
							// formats 10 and today plus 10 days as dd/MM/yyyy.
							remainedExpiry.Text = String.Format( labelPID.Text == ""? RC.GeneralDialog.EvaluationExpiryDate : RC.GeneralDialog.LicenseExpiryDate, dwRemainedDays, DateTime.Now.AddDays( (double) dwRemainedDays ).ToString("dd/MM/yyyy") );
						}
						else
						{
							remainedExpiry.Text = RC.GeneralDialog.LansaRelExpired;
						}
					}
					catch{}
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.iconBox1 = new LansaRel.Controls.IconBox();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.labelLicensed = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelWarning = new System.Windows.Forms.Label();
            this.buttonRegister = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelPID = new System.Windows.Forms.Label();
            this.labelOrganization = new System.Windows.Forms.Label();
            this.labelUser = new System.Windows.Forms.Label();
            this.remainedExpiry = new System.Windows.Forms.Label();
            this.linkLabelUpdate = new System.Windows.Forms.LinkLabel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.groupBox2.Location = new System.Drawing.Point(12, 72);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(332, 7);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(60, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(292, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            // 
            // iconBox1
            // 
            this.iconBox1.Location = new System.Drawing.Point(12, 8);
            this.iconBox1.Name = "iconBox1";
            this.iconBox1.Size = new System.Drawing.Size(40, 40);
            this.iconBox1.TabIndex = 34;
            this.iconBox1.TabStop = false;
            // 
            // labelCopyright
            // 
            this.labelCopyright.Location = new System.Drawing.Point(60, 36);
            this.labelCopyright.Name = "labelCopyright";
            this.labelCopyright.Size = new System.Drawing.Size(292, 28);
            this.labelCopyright.TabIndex = 35;
            this.labelCopyright.Text = "labelCopyright";
            // 
            // labelLicensed
            // 
            this.labelLicensed.Location = new System.Drawing.Point(12, 88);
            this.labelLicensed.Name = "labelLicensed";
            this.labelLicensed.Size = new System.Drawing.Size(340, 23);
            this.labelLicensed.TabIndex = 36;
            this.labelLicensed.Text = "labelLicensed";
            // 
            // groupBox1
            // 
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.groupBox1.Location = new System.Drawing.Point(12, 232);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(332, 7);
            this.groupBox1.TabIndex = 37;
            this.groupBox1.TabStop = false;
            // 
            // labelWarning
            // 
            this.labelWarning.Location = new System.Drawing.Point(12, 256);
            this.labelWarning.Name = "labelWarning";
            this.labelWarning.Size = new System.Drawing.Size(332, 96);
            this.labelWarning.TabIndex = 38;
            this.labelWarning.Text = "labelWarning";
            // 
            // buttonRegister
            // 
            this.buttonRegister.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonRegister.Location = new System.Drawing.Point(269, 200);
            this.buttonRegister.Name = "buttonRegister";
            this.buttonRegister.TabIndex = 40;
            this.buttonRegister.Text = "buttonRegister";
            this.buttonRegister.Click += new System.EventHandler(this.buttonRegister_Click);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.labelPID);
            this.panel1.Controls.Add(this.labelOrganization);
            this.panel1.Controls.Add(this.labelUser);
            this.panel1.Location = new System.Drawing.Point(12, 112);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(332, 70);
            this.panel1.TabIndex = 41;
            // 
            // labelPID
            // 
            this.labelPID.Location = new System.Drawing.Point(6, 42);
            this.labelPID.Name = "labelPID";
            this.labelPID.Size = new System.Drawing.Size(298, 23);
            this.labelPID.TabIndex = 2;
            // 
            // labelOrganization
            // 
            this.labelOrganization.Location = new System.Drawing.Point(6, 24);
            this.labelOrganization.Name = "labelOrganization";
            this.labelOrganization.Size = new System.Drawing.Size(298, 23);
            this.labelOrganization.TabIndex = 1;
            // 
            // labelUser
            // 
            this.labelUser.Location = new System.Drawing.Point(6, 6);
            this.labelUser.Name = "labelUser";
            this.labelUser.Size = new System.Drawing.Size(298, 23);
            this.labelUser.TabIndex = 0;
            // 
            // remainedExpiry
            // 
            this.remainedExpiry.Location = new System.Drawing.Point(12, 196);
            this.remainedExpiry.Name = "remainedExpiry";
            this.remainedExpiry.Size = new System.Drawing.Size(254, 32);
            this.remainedExpiry.TabIndex = 42;
            this.remainedExpiry.Text = "";
            // 
            // linkLabelUpdate
            // 
            this.linkLabelUpdate.AutoSize = true;
            this.linkLabelUpdate.Location = new System.Drawing.Point(12, 330);
            this.linkLabelUpdate.Name = "linkLabelUpdate";
            this.linkLabelUpdate.Size = new System.Drawing.Size(84, 13);
            this.linkLabelUpdate.TabIndex = 43;
            this.linkLabelUpdate.TabStop = true;
            this.linkLabelUpdate.Text = "linkLabelUpdate";
            this.linkLabelUpdate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelUpdate_LinkClicked);
            // 
            // GeneralControl
            // 
            this.Controls.Add(this.remainedExpiry);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonRegister);
            this.Controls.Add(this.linkLabelUpdate);
            this.Controls.Add(this.labelWarning);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.labelLicensed);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.iconBox1);
            this.Name = "GeneralControl";
            this.Size = new System.Drawing.Size(368, 368);
            this.Load += new System.EventHandler(this.GeneralControl_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		public bool OnApply()
		{
			return true;
		}

		private void GeneralControl_Load(object sender, System.EventArgs e)
		{
			
		}

		private void buttonRegister_Click(object sender, System.EventArgs e)
		{
			Process.Start( LansaRel.Core.Environment.Path.Bin + "fsreg.exe" );
		}

		protected override bool ProcessKeyPreview(ref Message m)
		{
			// A key-down whose key code is one of these two values, while the key tested by
			// GetKeyState is held down (high bit 0x8000 set), copies every info text. The texts
			// become CRLF-separated lines, with a blank line between the groups.
			if( m.Msg == (int)WM.WM_KEYDOWN ) // USER.WM_KEYDOWN
			{
				if( m.WParam.ToInt32() == 67 || m.WParam.ToInt32() == 45 )
				{
					if( (LansaRel.Win32.User.API.GetKeyState(17) & 0x8000) != 0 )
					{
						Clipboard.SetDataObject( label1.Text + "\r\n" + labelCopyright.Text + "\r\n" + "\r\n" + labelLicensed.Text + "\r\n" + labelUser.Text + "\r\n" + labelOrganization.Text + "\r\n" + labelPID.Text + "\r\n" + "\r\n" + remainedExpiry.Text );
				
					}
				}
			}
			// The message is always passed to the base, so normal key handling still runs after
			// the copy.
			return base.ProcessKeyPreview (ref m);
		}

		private void linkLabelUpdate_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Process.Start( LansaRel.Core.Environment.Path.Bin + "fsupdater.exe" );
		}
	}
}
