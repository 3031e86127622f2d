/*
 * A modal dialog that collects a peer address, a display name and optional other credentials, then
 * adds the peer and runs a connection dialog before it lets itself close. The constructor sets
 * localized texts and sets up the local peer, throwing if that peer has no Peer object. The peer
 * list is filled on the first drop-down, and the display name follows the combo text until the
 * user edits it, which is tracked in textBoxName.Tag. OK raises cancelClose, so the Closing
 * handler keeps the form open unless the connection completes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Rdf;
using LansaRel.Events;
using LansaRel.Core;
using LansaRel.Util;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Summary description for AddPeerForm.
	/// </summary>
	internal class AddPeerForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label labelPeer;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelDiscription;
		private System.Windows.Forms.TextBox textBoxName;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ComboBox comboBoxPeers;
		private System.Windows.Forms.GroupBox groupBox1;
		private bool cancelClose;
		private bool rememberPassword = false;
		private string username, password;
		public string PeerIP { get { return comboBoxPeers.Text; }}
		public string PeerName { get { return textBoxName.Text; }}
		public string Username { get { return username; }}
		public string Password { get { return password; }}
		private EPeer eLocalPeer;
		private System.Windows.Forms.CheckBox checkBoxReconnect;
		private System.Windows.Forms.LinkLabel linkLabelDiffUser;

		public AddPeerForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			labelDiscription.Text	= RC.AddPeerDialog.Description;
			labelPeer.Text			= RC.AddPeerDialog.PeerIP;
			labelName.Text			= RC.AddPeerDialog.PeerName;
			checkBoxReconnect.Text  = RC.AddPeerDialog.Reconnect;
			linkLabelDiffUser.Text  = RC.AddPeerDialog.Connect + RC.AddPeerDialog.DiffrentUserName;
			// The link starts where the Connect prefix ends, so a 16-character prefix makes the
			// link begin at character 16.
			linkLabelDiffUser.LinkArea = new LinkArea(RC.AddPeerDialog.Connect.Length, linkLabelDiffUser.Text.Length);

			buttonOk.Text		= RC.Labels.OK;
			buttonCancel.Text	= RC.Labels.Cancel;
			this.Text			= RC.AddPeerDialog.Title;
			
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			EPeers.InitLocalPeer();
			// After InitLocalPeer the local peer is read as index 0.
			eLocalPeer= EPeers.GetPeer(0);
			
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

			if (eLocalPeer.Peer == null) throw new NullReferenceException();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddPeerForm));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.labelDiscription = new System.Windows.Forms.Label();
			this.labelPeer = new System.Windows.Forms.Label();
			this.labelName = new System.Windows.Forms.Label();
			this.comboBoxPeers = new System.Windows.Forms.ComboBox();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBoxReconnect = new System.Windows.Forms.CheckBox();
			this.linkLabelDiffUser = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(128, 248);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// labelDiscription
			// 
			this.labelDiscription.Location = new System.Drawing.Point(136, 12);
			this.labelDiscription.Name = "labelDiscription";
			this.labelDiscription.Size = new System.Drawing.Size(288, 60);
			this.labelDiscription.TabIndex = 0;
			this.labelDiscription.Text = "label1";
			// 
			// labelPeer
			// 
			this.labelPeer.Location = new System.Drawing.Point(136, 88);
			this.labelPeer.Name = "labelPeer";
			this.labelPeer.Size = new System.Drawing.Size(80, 40);
			this.labelPeer.TabIndex = 1;
			this.labelPeer.Text = "LansaRel Network Peer:";
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point(136, 120);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(80, 16);
			this.labelName.TabIndex = 3;
			this.labelName.Text = "Display Name:";
			// 
			// comboBoxPeers
			// 
			this.comboBoxPeers.Location = new System.Drawing.Point(216, 88);
			this.comboBoxPeers.Name = "comboBoxPeers";
			this.comboBoxPeers.Size = new System.Drawing.Size(152, 21);
			this.comboBoxPeers.Sorted = true;
			this.comboBoxPeers.TabIndex = 2;
			this.comboBoxPeers.DropDown += new System.EventHandler(this.comboBoxPeers_DropDown);
			this.comboBoxPeers.TextChanged += new System.EventHandler(this.comboBoxPeers_TextChanged);
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new System.Drawing.Point(216, 118);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(152, 20);
			this.textBoxName.TabIndex = 4;
			this.textBoxName.Text = "";
			this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Enabled = false;
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Location = new System.Drawing.Point(216, 260);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(72, 24);
			this.buttonOk.TabIndex = 9;
			this.buttonOk.Text = "Ok";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(293, 260);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 10;
			this.buttonCancel.Text = "Cancel";
			// 
			// groupBox1
			// 
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox1.Location = new System.Drawing.Point(0, 247);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(424, 2);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			// 
			// checkBoxReconnect
			// 
			this.checkBoxReconnect.Checked = true;
			this.checkBoxReconnect.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxReconnect.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxReconnect.Location = new System.Drawing.Point(216, 146);
			this.checkBoxReconnect.Name = "checkBoxReconnect";
			this.checkBoxReconnect.Size = new System.Drawing.Size(160, 24);
			this.checkBoxReconnect.TabIndex = 5;
			this.checkBoxReconnect.Text = "Reconnect at loggon";
			// 
			// linkLabelDiffUser
			// 
			this.linkLabelDiffUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.linkLabelDiffUser.LinkArea = new System.Windows.Forms.LinkArea(16, 35);
			this.linkLabelDiffUser.Location = new System.Drawing.Point(216, 176);
			this.linkLabelDiffUser.Name = "linkLabelDiffUser";
			this.linkLabelDiffUser.Size = new System.Drawing.Size(208, 32);
			this.linkLabelDiffUser.TabIndex = 7;
			this.linkLabelDiffUser.TabStop = true;
			this.linkLabelDiffUser.Text = "Connect using a different user name";
			this.linkLabelDiffUser.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelDiffUser_LinkClicked);
			// 
			// AddPeerForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(426, 294);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.checkBoxReconnect,
																		  this.linkLabelDiffUser,
																		  this.textBoxName,
																		  this.groupBox1,
																		  this.buttonCancel,
																		  this.buttonOk,
																		  this.comboBoxPeers,
																		  this.labelName,
																		  this.labelPeer,
																		  this.labelDiscription,
																		  this.pictureBox1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddPeerForm";
			this.Text = "AddPeerForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.AddPeerForm_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			// The OK button's DialogResult would close the form, so the flag is raised first and
			// only a completed connection lowers it.
			cancelClose = true;
			// This if has no else of its own, so when Root is null nothing runs and the dialog
			// stays open.
			if (FoldersInfo.Root != null)
			if (EPeers.AddPeer(PeerIP, PeerName, Username, Password, rememberPassword))
			{
				ConnectToPeer f = new ConnectToPeer(PeerName);
				f.ShowDialog();
				// A connection that does not complete removes the peer it just added.
				if (f.Completed) cancelClose = false;
				else EPeers.RemovePeer(PeerName);
			}
			else textBoxName.Focus();
		}

		private void AddPeerForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The flag is used for one close only, so after a failed OK the Cancel button can
			// still close the form.
			e.Cancel = cancelClose;
			cancelClose = false;
		}

		private void comboBoxPeers_DropDown(object sender, System.EventArgs e)
		{
			// The list is built only while it is empty, so later drop-downs reuse it.
			if (comboBoxPeers.Items.Count == 0)
			{
				int sel = comboBoxPeers.SelectedIndex;
				comboBoxPeers.Items.Clear();
				
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				LansaRel.Core.Enumerator actors = Core.Actors.Enum(Core.eActorType.Peer);
				while (actors.MoveNext())
				{
					string peer=Core.Peers.LocalPeer.Actors.GetInfo((string)actors.Current).Name;
					// The local peer itself is never offered.
					if (!Core.Peers.IsLocalPeer(peer) )
					comboBoxPeers.Items.Add(peer);
				}
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

				//Restore the selected index or select firest item
				if (comboBoxPeers.Items.Count > 0) comboBoxPeers.SelectedIndex = (sel == -1) ? 0 : sel;
			}
		}

		private void comboBoxPeers_TextChanged(object sender, System.EventArgs e)
		{
			// Tag false means the name is still filled in automatically, and true means the user
			// typed it.
			if (textBoxName.Text.Trim() == "" || (bool) textBoxName.Tag == false)
			{
				// For example, "srv\node" becomes the name "srv.node".
				textBoxName.Text = comboBoxPeers.Text.Replace('\\', '.');
				// Setting Text above runs textBoxName_TextChanged, which can set Tag to true when
				// a backslash was replaced. This line resets it afterwards.
				textBoxName.Tag = false;
			}
			// OK is enabled only when both fields are non-blank after trimming.
			buttonOk.Enabled = (textBoxName.Text.Trim() != "" && comboBoxPeers.Text.Trim()!= "");
		}

		private void textBoxName_TextChanged(object sender, System.EventArgs e)
		{
			if(textBoxName.Text != comboBoxPeers.Text) textBoxName.Tag = true;
			buttonOk.Enabled = (textBoxName.Text.Trim() != "" && comboBoxPeers.Text.Trim()!= "");
		}

		private void linkLabelDiffUser_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			UserPassForm up = new UserPassForm();
			// The current credentials are passed in, and they are replaced only if the user
			// confirms with OK.
			up.UserName = username;
			up.Password = password;
			up.RememberPassword = rememberPassword;
			if (up.ShowDialog() == DialogResult.OK)
			{
				username = up.UserName;
				password = up.Password;
				rememberPassword = up.RememberPassword;
				buttonOk.Focus();
			}
		}
	}
}
