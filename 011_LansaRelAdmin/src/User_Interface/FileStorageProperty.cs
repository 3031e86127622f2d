/*
 * A modal Windows Forms dialog for editing a peer's file storage settings: the target folder, the
 * service logon account and the port, plus a read-only indexing catalog name and path. The
 * constructor localizes captions and loads values from a Configuration for the current instance.
 * Text box and radio handlers raise change flags and enable OK through the Changed setter.
 * Clicking OK runs Apply, which validates the folder with PrepareFolder, confirms a move and calls
 * the peer's ChangeStorage; Apply's result goes into canClose so that the Closing handler keeps
 * the dialog open when saving fails.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using Microsoft.Win32;

using LansaRel.Core;
using LansaRel.Explorer;
using WNet = LansaRel.Explorer.Utility.WNet;
using ExceptionWrapper = LansaRel.Explorer.ExceptionWrapper;
using LansaRel.Controls;
using Shell = LansaRel.Win32.Shell;
using Net = LansaRel.Win32.Net;

namespace LansaRel.Admin.User_Interface
{
	internal class FileStorageProperty : Form
	{
		private TabControl tabControl;
		private Button buttonCancel;
		private Button buttonOk;
		private TabPage tabPageGeneral;
		private TabPage tabPageIndexService;
		private Button buttonBrowse;
		private TextBox textBoxPath;
		private Label labelPath;
		private Label labelPort;
		private LansaRel.Controls.NumericTextBox textBoxPort;
		private System.Windows.Forms.Label labelCatName;
		private System.Windows.Forms.Label labelCatPath;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox textBoxCatalogPath;
		private System.Windows.Forms.TextBox textBoxCatalogName;
		private bool pathChanged;
		private bool accountChanged;
		private bool portChanged;
		private bool userPassChanged;
		/// <summary>
		/// Set by the OK click and read once by the Closing handler, which then resets it to true
		/// so Cancel and the title bar close button always close the dialog.
		/// </summary>
		private bool canClose;
		private System.Windows.Forms.TextBox textBoxUserName;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.Label labelUserName;
		private System.Windows.Forms.RadioButton radioButtonThis;
		private System.Windows.Forms.RadioButton radioButtonLocal;
		private System.Windows.Forms.Label labelLogon;
		/// <summary>
		/// Created in Apply only after a path change is confirmed; OnChangeStorageProgress reports
		/// into it.
		/// </summary>
		private LansaRel.Explorer.ProgressDialog prgs;
		private System.Windows.Forms.GroupBox groupBoxTarget;
		private GroupBox groupBoxCatalog;

		private LansaRel.Core.Configuration config;

		/// <summary>
		/// The getter ORs three flags; userPassChanged is left out because every place that sets it
		/// also sets accountChanged. The setter stores nothing and only enables OK: for example,
		/// with "this account" chosen and a blank username, assigning true still leaves OK
		/// disabled.
		/// </summary>
		public bool Changed
		{
			get
			{
				return pathChanged || accountChanged || portChanged;
			}
			set
			{
				buttonOk.Enabled = value && (radioButtonLocal.Checked || textBoxUserName.Text.Trim() != "");
			}
		}

		public FileStorageProperty()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			config = new LansaRel.Core.Configuration(GlobalDefinitions.currentInstanceName);

			this.Text = LansaRel.Admin.RC.FileStoragePropDialog.Title;
			tabPageGeneral.Text = LansaRel.Admin.RC.FileStoragePropDialog.General;
			tabPageIndexService.Text = LansaRel.Admin.RC.FileStoragePropDialog.IndexingService;
			groupBoxTarget.Text = LansaRel.Admin.RC.FileStoragePropDialog.Target;
			labelPath.Text = LansaRel.Admin.RC.FileStoragePropDialog.Path;
			buttonBrowse.Text = LansaRel.Admin.RC.FileStoragePropDialog.Browse;
			labelPort.Text = LansaRel.Admin.RC.FileStoragePropDialog.Port;
			labelLogon.Text = LansaRel.Admin.RC.FileStoragePropDialog.LogOnAs;
			radioButtonLocal.Text = LansaRel.Admin.RC.FileStoragePropDialog.LocalSystem;
			radioButtonThis.Text = LansaRel.Admin.RC.FileStoragePropDialog.ThisAccount;
			labelUserName.Text = LansaRel.Admin.RC.FileStoragePropDialog.Username;
			labelPassword.Text = LansaRel.Admin.RC.FileStoragePropDialog.Password;
			groupBoxCatalog.Text = LansaRel.Admin.RC.FileStoragePropDialog.Catalog;
			labelCatName.Text = LansaRel.Admin.RC.FileStoragePropDialog.CatalogName;
			labelCatPath.Text = LansaRel.Admin.RC.FileStoragePropDialog.CatalogPath;
			buttonOk.Text = LansaRel.Admin.RC.Labels.OK;
			buttonCancel.Text = LansaRel.Admin.RC.Labels.Cancel;

			// Filling the text boxes fires textBox_TextChanged, which raises change flags and
			// enables OK, so the next line has to run afterwards for the dialog to open unchanged.
			InitializeData();


			canClose = true;
			pathChanged = accountChanged = portChanged = userPassChanged = buttonOk.Enabled = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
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
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageGeneral = new System.Windows.Forms.TabPage();
			this.groupBoxTarget = new System.Windows.Forms.GroupBox();
			this.labelUserName = new System.Windows.Forms.Label();
			this.textBoxUserName = new System.Windows.Forms.TextBox();
			this.labelLogon = new System.Windows.Forms.Label();
			this.radioButtonLocal = new System.Windows.Forms.RadioButton();
			this.radioButtonThis = new System.Windows.Forms.RadioButton();
			this.labelPassword = new System.Windows.Forms.Label();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.textBoxPath = new System.Windows.Forms.TextBox();
			this.labelPath = new System.Windows.Forms.Label();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.textBoxPort = new LansaRel.Controls.NumericTextBox();
			this.labelPort = new System.Windows.Forms.Label();
			this.tabPageIndexService = new System.Windows.Forms.TabPage();
			this.groupBoxCatalog = new System.Windows.Forms.GroupBox();
			this.labelCatName = new System.Windows.Forms.Label();
			this.labelCatPath = new System.Windows.Forms.Label();
			this.textBoxCatalogName = new System.Windows.Forms.TextBox();
			this.textBoxCatalogPath = new System.Windows.Forms.TextBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.tabPageGeneral.SuspendLayout();
			this.groupBoxTarget.SuspendLayout();
			this.tabPageIndexService.SuspendLayout();
			this.groupBoxCatalog.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageGeneral);
			this.tabControl.Controls.Add(this.tabPageIndexService);
			this.tabControl.Location = new System.Drawing.Point(4, 8);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(352, 368);
			this.tabControl.TabIndex = 0;
			// 
			// tabPageGeneral
			// 
			this.tabPageGeneral.Controls.Add(this.groupBoxTarget);
			this.tabPageGeneral.Controls.Add(this.textBoxPort);
			this.tabPageGeneral.Controls.Add(this.labelPort);
			this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
			this.tabPageGeneral.Name = "tabPageGeneral";
			this.tabPageGeneral.Size = new System.Drawing.Size(344, 342);
			this.tabPageGeneral.TabIndex = 0;
			this.tabPageGeneral.Text = "general";
			// 
			// groupBoxTarget
			// 
			this.groupBoxTarget.Controls.Add(this.labelUserName);
			this.groupBoxTarget.Controls.Add(this.textBoxUserName);
			this.groupBoxTarget.Controls.Add(this.labelLogon);
			this.groupBoxTarget.Controls.Add(this.radioButtonLocal);
			this.groupBoxTarget.Controls.Add(this.radioButtonThis);
			this.groupBoxTarget.Controls.Add(this.labelPassword);
			this.groupBoxTarget.Controls.Add(this.buttonBrowse);
			this.groupBoxTarget.Controls.Add(this.textBoxPath);
			this.groupBoxTarget.Controls.Add(this.labelPath);
			this.groupBoxTarget.Controls.Add(this.textBoxPassword);
			this.groupBoxTarget.Location = new System.Drawing.Point(8, 8);
			this.groupBoxTarget.Name = "groupBoxTarget";
			this.groupBoxTarget.Size = new System.Drawing.Size(328, 176);
			this.groupBoxTarget.TabIndex = 0;
			this.groupBoxTarget.TabStop = false;
			this.groupBoxTarget.Text = "target";
			// 
			// labelUserName
			// 
			this.labelUserName.Location = new System.Drawing.Point(76, 122);
			this.labelUserName.Name = "labelUserName";
			this.labelUserName.Size = new System.Drawing.Size(60, 18);
			this.labelUserName.TabIndex = 6;
			this.labelUserName.Text = "username:";
			// 
			// textBoxUserName
			// 
			this.textBoxUserName.Location = new System.Drawing.Point(136, 120);
			this.textBoxUserName.Name = "textBoxUserName";
			this.textBoxUserName.Size = new System.Drawing.Size(110, 20);
			this.textBoxUserName.TabIndex = 7;
			this.textBoxUserName.Text = "";
			this.textBoxUserName.TextChanged += new System.EventHandler(this.textBox_TextChanged);
			// 
			// labelLogon
			// 
			this.labelLogon.Location = new System.Drawing.Point(40, 50);
			this.labelLogon.Name = "labelLogon";
			this.labelLogon.Size = new System.Drawing.Size(100, 18);
			this.labelLogon.TabIndex = 3;
			this.labelLogon.Text = "log on as:";
			// 
			// radioButtonLocal
			// 
			this.radioButtonLocal.Location = new System.Drawing.Point(58, 72);
			this.radioButtonLocal.Name = "radioButtonLocal";
			this.radioButtonLocal.Size = new System.Drawing.Size(166, 20);
			this.radioButtonLocal.TabIndex = 4;
			this.radioButtonLocal.Text = "local system";
			this.radioButtonLocal.CheckedChanged += new System.EventHandler(this.radioButtonLocal_CheckedChanged);
			// 
			// radioButtonThis
			// 
			this.radioButtonThis.Location = new System.Drawing.Point(58, 96);
			this.radioButtonThis.Name = "radioButtonThis";
			this.radioButtonThis.Size = new System.Drawing.Size(158, 20);
			this.radioButtonThis.TabIndex = 5;
			this.radioButtonThis.Text = "this account";
			// 
			// labelPassword
			// 
			this.labelPassword.Location = new System.Drawing.Point(76, 146);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(60, 18);
			this.labelPassword.TabIndex = 8;
			this.labelPassword.Text = "password:";
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonBrowse.Location = new System.Drawing.Point(245, 21);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.TabIndex = 2;
			this.buttonBrowse.Text = "Browse...";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// textBoxPath
			// 
			this.textBoxPath.Location = new System.Drawing.Point(40, 22);
			this.textBoxPath.Name = "textBoxPath";
			this.textBoxPath.Size = new System.Drawing.Size(198, 20);
			this.textBoxPath.TabIndex = 1;
			this.textBoxPath.Text = "";
			this.textBoxPath.TextChanged += new System.EventHandler(this.textBox_TextChanged);
			// 
			// labelPath
			// 
			this.labelPath.Location = new System.Drawing.Point(8, 22);
			this.labelPath.Name = "labelPath";
			this.labelPath.Size = new System.Drawing.Size(32, 20);
			this.labelPath.TabIndex = 0;
			this.labelPath.Text = "path:";
			this.labelPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(136, 144);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(110, 20);
			this.textBoxPassword.TabIndex = 9;
			this.textBoxPassword.Text = "";
			this.textBoxPassword.TextChanged += new System.EventHandler(this.textBox_TextChanged);
			// 
			// textBoxPort
			// 
			this.textBoxPort.Location = new System.Drawing.Point(40, 198);
			this.textBoxPort.Name = "textBoxPort";
			this.textBoxPort.Size = new System.Drawing.Size(72, 20);
			this.textBoxPort.TabIndex = 2;
			this.textBoxPort.Text = "";
			this.textBoxPort.TextChanged += new System.EventHandler(this.textBox_TextChanged);
			// 
			// labelPort
			// 
			this.labelPort.Location = new System.Drawing.Point(8, 200);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new System.Drawing.Size(32, 20);
			this.labelPort.TabIndex = 1;
			this.labelPort.Text = "port:";
			// 
			// tabPageIndexService
			// 
			this.tabPageIndexService.Controls.Add(this.groupBoxCatalog);
			this.tabPageIndexService.Location = new System.Drawing.Point(4, 22);
			this.tabPageIndexService.Name = "tabPageIndexService";
			this.tabPageIndexService.Size = new System.Drawing.Size(344, 342);
			this.tabPageIndexService.TabIndex = 2;
			this.tabPageIndexService.Text = "Indexing Service";
			// 
			// groupBoxCatalog
			// 
			this.groupBoxCatalog.Controls.Add(this.labelCatName);
			this.groupBoxCatalog.Controls.Add(this.labelCatPath);
			this.groupBoxCatalog.Controls.Add(this.textBoxCatalogName);
			this.groupBoxCatalog.Controls.Add(this.textBoxCatalogPath);
			this.groupBoxCatalog.Location = new System.Drawing.Point(8, 8);
			this.groupBoxCatalog.Name = "groupBoxCatalog";
			this.groupBoxCatalog.Size = new System.Drawing.Size(328, 80);
			this.groupBoxCatalog.TabIndex = 0;
			this.groupBoxCatalog.TabStop = false;
			this.groupBoxCatalog.Text = "catalog";
			// 
			// labelCatName
			// 
			this.labelCatName.Location = new System.Drawing.Point(8, 24);
			this.labelCatName.Name = "labelCatName";
			this.labelCatName.Size = new System.Drawing.Size(40, 20);
			this.labelCatName.TabIndex = 0;
			this.labelCatName.Text = "name:";
			// 
			// labelCatPath
			// 
			this.labelCatPath.Location = new System.Drawing.Point(8, 48);
			this.labelCatPath.Name = "labelCatPath";
			this.labelCatPath.Size = new System.Drawing.Size(32, 20);
			this.labelCatPath.TabIndex = 2;
			this.labelCatPath.Text = "path";
			// 
			// textBoxCatalogName
			// 
			this.textBoxCatalogName.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxCatalogName.Location = new System.Drawing.Point(48, 24);
			this.textBoxCatalogName.Name = "textBoxCatalogName";
			this.textBoxCatalogName.ReadOnly = true;
			this.textBoxCatalogName.Size = new System.Drawing.Size(264, 13);
			this.textBoxCatalogName.TabIndex = 1;
			this.textBoxCatalogName.Text = "";
			// 
			// textBoxCatalogPath
			// 
			this.textBoxCatalogPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxCatalogPath.Location = new System.Drawing.Point(48, 48);
			this.textBoxCatalogPath.Name = "textBoxCatalogPath";
			this.textBoxCatalogPath.ReadOnly = true;
			this.textBoxCatalogPath.Size = new System.Drawing.Size(264, 13);
			this.textBoxCatalogPath.TabIndex = 3;
			this.textBoxCatalogPath.Text = "";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(279, 384);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Location = new System.Drawing.Point(190, 384);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 4;
			this.buttonOk.Text = "Ok";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// FileStorageProperty
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(360, 416);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FileStorageProperty";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "FileStorageProperty";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FileStorageProperty_Closing);
			this.tabControl.ResumeLayout(false);
			this.tabPageGeneral.ResumeLayout(false);
			this.groupBoxTarget.ResumeLayout(false);
			this.tabPageIndexService.ResumeLayout(false);
			this.groupBoxCatalog.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/////////////////////////////////////////////////////////////////

		private void InitializeData()
		{
			textBoxPath.Text = config.FileStoragePath;
			textBoxPort.Text = config.FileStoragePort.ToString();
			// The port box is limited to 0..65000.
			textBoxPort.MinValue = 0;
			textBoxPort.MaxValue = 65000;

			textBoxCatalogName.Text = config.FileStorageCatalogName;
			textBoxCatalogPath.Text = config.FileStorageCatalogPath;
			

			string account = config.FileStorageAccount;
			// An empty account string means the service runs as local system.
			if (account == "")
			{
				radioButtonLocal.Checked = true;
			}
			else
			{
				radioButtonThis.Checked = true;
				// Setting the username fires the handler that clears the password, so the
				// placeholder below has to be assigned after it. Because userPassChanged is reset
				// in the constructor, Apply sends null credentials unless the user edits these
				// boxes.
				textBoxUserName.Text = account;
				textBoxPassword.Text = "        ";
			}

			// With no connected peer the dialog is view-only.
			if (GlobalDefinitions.peerInfo.Peer == null)
			{
				textBoxPath.ReadOnly =
					textBoxPort.ReadOnly =
					textBoxUserName.ReadOnly =
					textBoxPassword.ReadOnly =
					true;

				buttonBrowse.Enabled =
					radioButtonLocal.Enabled =
					radioButtonThis.Enabled =
					false;
			}

			// Turns on shell autocompletion of files and folders in the path box.
			Shell.API.SHAutoComplete(textBoxPath.Handle, (int) (Shell.API.SHACF.FILESYSTEM | Shell.API.SHACF.FILESYSDIRS));
		}

		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			SHBrowseForFolderEx dlg = new SHBrowseForFolderEx();
			dlg.SelectedPath = config.FileStoragePath;
			// The path is replaced only when it differs ignoring case, so picking the same folder
			// does not raise pathChanged.
			if (dlg.Show(this.Handle, LansaRel.Admin.RC.FileStoragePropDialog.SelectFolderLabel))
				if (String.Compare(textBoxPath.Text, dlg.SelectedPath, true) != 0)
					textBoxPath.Text = dlg.SelectedPath;
		}

		private void radioButtonLocal_CheckedChanged(object sender, System.EventArgs e)
		{
			// The chained assignment gives every control the value !radioButtonLocal.Checked, so
			// choosing local system unchecks "this account" and disables the credential fields.
			radioButtonThis.Enabled = radioButtonThis.Checked =
				labelUserName.Enabled = labelPassword.Enabled =
				textBoxUserName.Enabled = textBoxPassword.Enabled = !radioButtonLocal.Checked;
			radioButtonLocal.Enabled = radioButtonLocal.Checked;

			// Passes true to the Changed setter, which still applies the username rule before
			// enabling OK.
			Changed = accountChanged = true;
		}

		/// <summary>
		/// Returns true when nothing changed or the save completed. It returns false when
		/// validation fails, the user declines a prompt or an exception is raised, and
		/// buttonOk_Click then uses that result to keep the dialog open.
		/// </summary>
		public bool Apply()
		{
			bool success = true;
			if (Changed)
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;

					// Cleared first so that any exception below leaves the result false.
					success = false;
					if (portChanged)
					{
						GlobalDefinitions.peerInfo.Peer.Config.FileStoragePort = Convert.ToInt32(textBoxPort.Text);
					}

					string path = null;
					string username = null;
					string password = null;
					if (accountChanged)
					{
						// An empty string asks for local system, null keeps the stored
						// credentials, and any other value supplies a new account.
						username = radioButtonLocal.Checked ? "" : (userPassChanged ? textBoxUserName.Text.Trim() : null);
						password = radioButtonLocal.Checked ? "" : (userPassChanged ? textBoxPassword.Text : null);
					}
					if (pathChanged)
					{
						// Trims the text and ends it with exactly one backslash, so " D:\Store\\ "
						// becomes "D:\Store\".
						path = textBoxPath.Text.Trim().TrimEnd('\\') + '\\';

						// Local system is refused for a network path: the user is told, the radio
						// switches to "this account" and focus moves to the username box.
						if (Shell.API.PathIsNetworkPath(path))
						{
							if (radioButtonLocal.Checked)
							{
								MessageBox.Show(RC.FileStoragePropDialog.EnterUserPassPrompt, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Hand);
								radioButtonThis.Checked = true;
								textBoxUserName.Focus();
								return false;
							}
						}
					}
					
					if (pathChanged || accountChanged)
					{
						// When only the account changed, path is still null, so the current path
						// text is validated instead.
						if (PrepareFolder(path != null ? path : textBoxPath.Text, username, password, true))
						{
							if (pathChanged)
							{
								if (MessageBox.Show(RC.FileStoragePropDialog.ChangeTargetPrompt, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
								{
									prgs = new ProgressDialog(RC.FileStoragePropDialog.Move, 1, -1, -1);
									prgs.From = GetDirectoryName(config.FileStoragePath);
									// From and To show only the last folder name of each path,
									// using GetDirectoryName below.
									prgs.To = GetDirectoryName(path);
								}
								else
								{
									return false;
								}
							}
						}
						else
						{
							return false;
						}

						// Parts that did not change are passed as null.
						GlobalDefinitions.peerInfo.Peer.ChangeStorage(path, username, password, new Peer.ChangeStorageProgressEvent(OnChangeStorageProgress));

						if (prgs != null)
							prgs.End();
					}

					// Assigning false through Changed disables OK until the next edit.
					Changed = pathChanged = accountChanged = portChanged = userPassChanged = false;
					success = true;
				}
				catch (System.Threading.ThreadInterruptedException)
				{
				}
				catch (Exception e)
				{
					ExceptionWrapper.Show(e, prgs, Explorer.RC.Exceptions.ChangeStorage);
					if (prgs != null)
						prgs.End();
				}
			}
			if (prgs != null)
				prgs.End();
			Cursor.Current = Cursors.Default;
			return success;
		}

		/// <summary>
		/// Returns the last folder name: "D:\Store\" gives "D:\Store" from Path.GetDirectoryName
		/// and then "Store". For a root such as "D:\" the framework returns null, so the input
		/// comes back unchanged.
		/// </summary>
		private string GetDirectoryName(string folder)
		{
			string dir = Path.GetDirectoryName(folder);
			if (dir == null || dir == "")
				dir = folder;
			else
				dir = dir.Substring(dir.LastIndexOf('\\') + 1);
			return dir;
		}

		/// <summary>
		/// Called by ChangeStorage for each item. The first call, with Current 0, sets the total.
		/// Cancel is requested once the progress dialog is no longer active.
		/// </summary>
		private void OnChangeStorageProgress(long Count, long Current, string Name, ref bool Cancel)
		{
			if (Current == 0)
				prgs.Count = (int) Count;
			if (!prgs.IsActive)
				Cancel = true;
			prgs.Current = Name;
			prgs.Inc();
		}

		/// <summary>
		/// Static, so it can also be called from outside this dialog. A UNC path is checked for
		/// write access with the given credentials. A local path has to be absolute with a drive,
		/// so "\Store" or "Store" is rejected. A missing folder is created, after a Yes/No prompt
		/// when confirmCreateFolder is true. Returns false only when the path is rejected or the
		/// user declines.
		/// </summary>
		public static bool PrepareFolder(string path, string username, string password, bool confirmCreateFolder)
		{
			if (Shell.API.PathIsNetworkPath(path))
			{
				WNet.CheckUncPathWriteAccess(path, username, password);
			}
			else if (path.StartsWith(@"\") || Shell.API.PathIsRelative(path))
			{
				MessageBox.Show(RC.FileStoragePropDialog.FolderIsInvalidPrompt, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}

			if (!Directory.Exists(path))
			{
				if (confirmCreateFolder)
				{
					if (MessageBox.Show(String.Format(RC.FileStoragePropDialog.FolderNotExistPrompt, path), RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					{
						return false;
					}
				}
				Directory.CreateDirectory(path);
			}
			// Drops the connection to the share root that the access check opened.
			if (Shell.API.PathIsNetworkPath(path))
			{
				Net.API.WNetCancelConnection2(WNet.GetPathRootName(path), 1, false);
			}
			return true;
		}

		/////////////////////////////////////////////////////////////////

		private void textBox_TextChanged(object sender, System.EventArgs e)
		{
			// Changing the username clears the password; that assignment fires this handler again
			// for the password box.
			if (sender == textBoxUserName)
				textBoxPassword.Text = "";

			if (sender == textBoxUserName || sender == textBoxPassword)
			{
				userPassChanged = accountChanged = true;
				// OK is enabled only when the username is not blank.
				Changed = textBoxUserName.Text.Trim() != "" ? true : false;
			}
			else if (sender == textBoxPath)
			{
				Changed = pathChanged = true;
				
				// A UNC path switches off local system; radioButtonLocal_CheckedChanged then
				// checks "this account" and marks the account as changed.
				radioButtonLocal.Checked = !Shell.API.PathIsNetworkPath(textBoxPath.Text);
			}
			else if (sender == textBoxPort)
			{
				Changed = portChanged = true;
			}
		}

		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			canClose = Apply();
		}

		private void FileStorageProperty_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancels only the close that follows a failed Apply.
			if (!canClose)
				e.Cancel = true;
			canClose = true;
		}
	}
}
