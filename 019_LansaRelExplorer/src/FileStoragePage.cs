/*
 * Shows the storage folder path from a peer's configuration and lets a privileged user pick
 * another folder and move storage there. FillData loads the current path once and decides whether
 * the path box and buttons are editable. Edits set Changed, which notifies the host form or the
 * property sheet. Apply normalizes the path and checks or creates the folder with PrepareFolder.
 * After the user confirms, it calls ChangeStorage, whose callback drives a ProgressDialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;
using System.Threading;

using LansaRel.Core;
using LansaRel.Util;
using LansaRel.Win32.Shell;
using LansaRel.Win32.Net;

namespace LansaRel.Explorer
{
	public class FileStoragePage : System.Windows.Forms.UserControl, IPropertyPage
	{
		#region member variables

		/// <summary>
		/// Created only inside Apply for one storage move; OnChangeStorageProgress writes to it
		/// while the move runs.
		/// </summary>
		private ProgressDialog prgs;
        private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button buttonMove;
		private System.Windows.Forms.Button buttonRestoreDefault;
		private System.Windows.Forms.Label labelTarget;
		/// <summary>
		/// Last committed or restored path; FillData, Apply and the restore-default handler set it.
		/// </summary>
		private string  oldPath;
        private System.Windows.Forms.TextBox textBoxPath;
		private EPeer ePeer;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Shell autocomplete flags, OR-ed in FillData so the path box suggests file system paths
		/// and directories.
		/// </summary>
		private const int SHACF_FILESYSTEM = 0x1;
		private const int SHACF_FILESYS_DIRS = 0x20;

		#endregion //member variables

		/// <summary>
		/// Standalone use: binds to peer 0 and fills at once, throwing if that entry has no Peer;
		/// with no parent, changes are reported through Utility.ApplyChanged.
		/// </summary>
		public FileStoragePage()
		{
			Initialize();
			ePeer = EPeers.GetPeer(0);
			if( ePeer.Peer == null )
				throw new Exception();
			FillData();
		}
		PropertiesForm parent;

		/// <summary>
		/// Hosted use: shares the parent's ePeer but does not fill, so the host must call FillData
		/// before showing the page.
		/// </summary>
		public FileStoragePage(PropertiesForm parent): base()
		{
			this.parent = parent;
			this.ePeer = parent.ePeer;
			Initialize();
		}

		private void Initialize()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			groupBox1.Text		= RC.FileStorageDialog.TargetFLGroupTitle;
			labelTarget.Text	= RC.FileStorageDialog.TargetLabel;
			buttonRestoreDefault.Text	= RC.FileStorageDialog.RestoreDefault;
			buttonMove.Text		= RC.FileStorageDialog.Move;
		}
		/// <summary>
		/// Clean up resources being used
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private bool	Filled = false;
		/// <summary>
		/// Only setting true is passed on; setting false never clears the parent's flag.
		/// </summary>
		private bool Changed
		{
			get
			{
				return changed;
			}
			set
			{
				changed = value;
				if( changed )
					if(parent != null)
						parent.Changed = true;
					else
						Utility.ApplyChanged(this.Handle);
			}
		}

		private bool changed = false;

		#region MultiPage callbacks

		/// <summary>
		/// Returns false if the credential dialog is cancelled, the path starts with a single
		/// backslash or is relative, or the user declines creating it. For a network path the
		/// entered credentials go back through the ref parameters. UNC paths like \\server\share
		/// are tested first, so the backslash check never rejects them; "C:\Docs\" passes, "\Docs"
		/// and "Docs" fail.
		/// </summary>
		public static bool PrepareFolder(string path, ref string username, ref string password, bool confirmCreateFolder)
		{
			if( LansaRel.Win32.Shell.API.PathIsNetworkPath(path) )
			{
				NetworkPathUserPassForm upf = new NetworkPathUserPassForm(path, false, false);
				if( upf.ShowDialog() != DialogResult.OK )
					return false;
				Utility.WNet.CheckUncPathWriteAccess(path, upf.UserName, upf.Password);
				username = upf.UserName;
				password = upf.Password;
			}
			else if(path.StartsWith(@"\") || LansaRel.Win32.Shell.API.PathIsRelative(path) )
			{
				MessageBox.Show(RC.FileStorageDialog.FolderIsInvalidPrompt, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			if( !System.IO.Directory.Exists(path) )
			{
				if(confirmCreateFolder && 
						MessageBox.Show(
						string.Format(RC.FileStorageDialog.FolderNotExistPrompt, path), 
						RC.MainLayout.LansaRel,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question
				   ) == DialogResult.No)
					return false;
				// CreateDirectory also creates any missing parent folders.
				System.IO.Directory.CreateDirectory(path);
			}
			
			if( LansaRel.Win32.Shell.API.PathIsNetworkPath(path) )
			{
				// Cancels the network connection to the path's root once the folder is known to
				// exist.
				LansaRel.Win32.Net.API.WNetCancelConnection2(Utility.WNet.GetPathRootName(path), 1, false);
			}

			return true;
		}
		//////////////////////////////////////
		public void FillData()
		{
			if( !Filled )
			{
				// Filled makes FillData run only once, whatever the number of calls.
				Filled = true;

				this.oldPath			= 		textBoxPath.Text			= ePeer.Peer.Config.FileStoragePath;

				// Attached after the text is loaded, so filling the box does not mark the page
				// changed.
				this.textBoxPath.TextChanged+= new System.EventHandler(this.textBoxPath_TextChanged);

				//change the decision to privilege-based not role-based because of enterprise wile standard people can be
				//delegated permission to be allowed to change
				if(Edition.Support(eFeature.Administation) && ePeer.HasPrivilage(ePrivilege.ManagePeerConfiguration))
				{
					WindowsPrincipal winPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
					if (winPrincipal.IsInRole(WindowsBuiltInRole.Administrator)) 
					{
						// This chained assignment enables both buttons and makes the box writable;
						// otherwise it stays read-only as the designer set it.
						textBoxPath.ReadOnly = !(buttonRestoreDefault.Enabled = buttonMove.Enabled = true);	
					}
				}

				LansaRel.Win32.Shell.API.SHAutoComplete(textBoxPath.Handle, SHACF_FILESYSTEM | SHACF_FILESYS_DIRS);

				if (!textBoxPath.ReadOnly)
					textBoxPath.Focus();


			}
		}


		#endregion MultiPage callbacks

		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelTarget = new System.Windows.Forms.Label();
			this.textBoxPath = new System.Windows.Forms.TextBox();
			this.buttonRestoreDefault = new System.Windows.Forms.Button();
			this.buttonMove = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.labelTarget);
			this.groupBox1.Controls.Add(this.textBoxPath);
			this.groupBox1.Controls.Add(this.buttonRestoreDefault);
			this.groupBox1.Controls.Add(this.buttonMove);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(325, 96);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Target folder location";
			// 
			// labelTarget
			// 
			this.labelTarget.Location = new System.Drawing.Point(12, 24);
			this.labelTarget.Name = "labelTarget";
			this.labelTarget.Size = new System.Drawing.Size(48, 16);
			this.labelTarget.TabIndex = 0;
			this.labelTarget.Text = "&Target:";
			// 
			// textBoxPath
			// 
			this.textBoxPath.Location = new System.Drawing.Point(64, 24);
			this.textBoxPath.MaxLength = 255;
			this.textBoxPath.Name = "textBoxPath";
			this.textBoxPath.ReadOnly = true;
			this.textBoxPath.Size = new System.Drawing.Size(249, 20);
			this.textBoxPath.TabIndex = 1;
			this.textBoxPath.Text = "";
			// 
			// buttonRestoreDefault
			// 
			this.buttonRestoreDefault.Enabled = false;
			this.buttonRestoreDefault.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRestoreDefault.Location = new System.Drawing.Point(64, 56);
			this.buttonRestoreDefault.Name = "buttonRestoreDefault";
			this.buttonRestoreDefault.Size = new System.Drawing.Size(100, 24);
			this.buttonRestoreDefault.TabIndex = 2;
			this.buttonRestoreDefault.Text = "&Restore Defalt";
			this.buttonRestoreDefault.Click += new System.EventHandler(this.buttonRestoreDefault_Click);
			// 
			// buttonMove
			// 
			this.buttonMove.Enabled = false;
			this.buttonMove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonMove.Location = new System.Drawing.Point(213, 56);
			this.buttonMove.Name = "buttonMove";
			this.buttonMove.Size = new System.Drawing.Size(100, 24);
			this.buttonMove.TabIndex = 3;
			this.buttonMove.Text = "&Move...";
			this.buttonMove.Click += new System.EventHandler(this.buttonMove_Click);
			// 
			// FileStoragePage
			// 
			this.Controls.Add(this.groupBox1);
			this.Name = "FileStoragePage";
			this.Size = new System.Drawing.Size(344, 368);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion Windows Forms Designer generated code

		private void buttonMove_Click(object sender, System.EventArgs e)
		{
			LansaRel.Controls.SHBrowseForFolderEx bff = new LansaRel.Controls.SHBrowseForFolderEx();
			// The browser starts at the configured path, not at what is typed in the box.
			bff.SelectedPath = ePeer.Peer.Config.FileStoragePath;
			if( bff.Show(Handle, RC.FileStorageDialog.SelectFolderLabel) )
			{
				// Setting the text raises TextChanged and marks the page changed; nothing moves
				// until Apply.
				this.textBoxPath.Text = bff.SelectedPath;
			}
		}

		#region event callback for password properties page
		private void textBoxPath_TextChanged(object sender, System.EventArgs e)
		{
			Changed = true;
		}

		private void buttonRestoreDefault_Click(object sender, System.EventArgs e)
		{
			// The default is Root plus "Document Storage", and for a non-default instance named
			// "PC1\Test" it becomes Root + "Document Storage.Test\".
			oldPath = LansaRel.Core.Environment.Path.Root + @"Document Storage";
			if(!ePeer.Peer.IsDefaultInstance && ePeer.Peer.Name.IndexOf('\\') != -1)
				oldPath += @"." + ePeer.Peer.Name.Split('\\')[1];
			oldPath += @"\";
			textBoxPath.Text = oldPath;
		}

		#endregion

		private void OnChangeStorageProgress(
			long Count,
			long Current,
			string Name,
			ref bool Cancel)
		{
			// The first callback (Current 0) carries the total count; a dialog that is no longer
			// active asks the move to cancel.
			if( Current == 0 )
				this.prgs.Count = (int)Count;
			if( !prgs.IsActive )
				Cancel = true;
			prgs.Current = Name;
			prgs.Inc();
		}

		/////////////////////////////////
		public int GetApplyProgressCount() 
		{
			// The storage move uses its own dialog, so this page adds no steps to the parent's
			// progress count.
			return 0;
		}

		public bool OnApply()
		{
			return Apply();
		}

		/// <summary>
		/// Gives the last folder name for the progress labels: "D:\Data\Store\" yields "Store". For
		/// a root like "D:\", Path.GetDirectoryName returns null, so the input comes back
		/// unchanged.
		/// </summary>
		string GetDirectoryName(string folder)
		{
			string localFolder = System.IO.Path.GetDirectoryName(folder);
			if(localFolder == null || localFolder == "")
				localFolder = folder;
			else
				localFolder = localFolder.Substring(localFolder.LastIndexOf('\\')+1);
			return localFolder;
		}

		public bool Apply()
		{
			bool changesCommitted = true;
			if( Changed )
			{
				changesCommitted = false;

				// Forces exactly one trailing backslash: " D:\New\\ " becomes "D:\New\".
				string path = textBoxPath.Text.Trim().TrimEnd('\\') + '\\';

				try
				{

					string username = null, password = null;

					if( PrepareFolder(path, ref username, ref password, true) &&
						MessageBox.Show( RC.FileStorageDialog.ChangeTargetPrompt, 
						RC.MainLayout.LansaRel,
						MessageBoxButtons.YesNo, 
						MessageBoxIcon.Question
						) == DialogResult.Yes )
					{
						//start using new path
						prgs = new ProgressDialog(RC.FileStorageDialog.Move.ToLower().Replace("&", ""), 1, -1, -1);
						prgs.From = GetDirectoryName(ePeer.Peer.Config.FileStoragePath);
						prgs.To = GetDirectoryName(path);

						ePeer.Peer.ChangeStorage( path, username, password, new LansaRel.Core.Peer.ChangeStorageProgressEvent(OnChangeStorageProgress) );

						prgs.End();

						// Only a completed move updates oldPath and clears Changed; a declined
						// prompt returns false and keeps the edit pending.
						oldPath = path;
						Changed = false;
						changesCommitted = true;
					}
					
				}
				catch(ThreadInterruptedException){}
				catch
				{
					// Any other failure closes the progress dialog before rethrowing; a
					// ThreadInterruptedException is swallowed and Apply returns false.
					if( prgs != null )
						prgs.End();
					throw;
				}

				if( prgs != null ) 
					prgs.End();
			}

			return changesCommitted;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// The host form gets first chance at command keys before normal processing.
			if(parent != null && parent.ProcessedCmdKey(keyData))
				return true;
			return base.ProcessCmdKey (ref msg, keyData);
		}
	}
}
