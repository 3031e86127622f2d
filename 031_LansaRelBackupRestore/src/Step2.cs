/*
 * Wizard page used twice, once to pick where data comes from and once to pick where it goes. Each
 * time the user chooses between a server install (a document space under the registry install
 * root) and a file path. The constructor flag sets the page's name and neighbours, so the source
 * page leads to the destination instance. When shown, the destination page locks its choice to the
 * opposite kind from the source page's choice. Validation writes the chosen paths, instance name
 * and backup direction into shared Global fields that the summary page reads. Next stays enabled
 * only while the visible input holds text.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using LansaRel.Win32;

namespace LansaRel.BackupRestore
{
	/// <summary>
	/// Summary description for Step2.
	/// </summary>
	public class Step2 : LansaRel.Controls.BaseStep
	{
		private System.Windows.Forms.Label labelDataSource;
		private System.Windows.Forms.ComboBox comboBoxDataSource;
		private System.Windows.Forms.GroupBox groupBoxServer;

		private System.Windows.Forms.Label labelSrvDesc;
		private System.Windows.Forms.Label labelSrv;
		private System.Windows.Forms.ComboBox comboBoxSrv;
		private System.Windows.Forms.ComboBox comboBoxDocStorage;

		private System.Windows.Forms.GroupBox groupBoxPath;
		private System.Windows.Forms.TextBox textBoxPath;
		private System.Windows.Forms.Label labelPath;
		private System.Windows.Forms.Label labelPathDesc;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.Label labelStorage;
        private System.Windows.Forms.CheckBox checkBoxDbBkFile;
		
		/// <summary>
		/// True for the source page and false for the destination page; it picks step names,
		/// labels, dialog type and whether validation sets Global.bDoBackup.
		/// </summary>
		private bool bSource;
        /// <summary>
        /// Trimmed path text, set only by the path branch of validation.
        /// </summary>
        public object Source;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Step2(bool bSource)
		{
			// This call is required by the Windows.Forms Designer.
			this.bSource = bSource;
			InitializeComponent();

			// The source page is "Step2" and leads to "Step2.5", the name the destination instance
			// takes, so the wizard passes through both instances in turn.
			if(bSource)
			{
				this.Name = "Step2";
				this.NextStep = "Step2.5";
				this.PreviousStep = "Step1";
				this.StepTitle = LansaRel.BackupRestore.RC.Step2.TitleSource;

				this.labelDataSource.Text = RC.Step2.DataSource;
                checkBoxDbBkFile.Text = RC.Step2.IgnoreDbBackup;
			}
			else
			{
				this.Name = "Step2.5";
				this.NextStep = "Step3";
				this.PreviousStep = "Step2";
				this.StepTitle = LansaRel.BackupRestore.RC.Step2.TitleDestination;

				this.labelDataSource.Text = RC.Step2.DataDestination;
                checkBoxDbBkFile.Text = RC.Step2.IgnoreDbRestore;
			}

			this.comboBoxDataSource.Items.Add(RC.Step2.LansaRelServer);
			this.comboBoxDataSource.Items.Add(RC.Step2.FileSystemPath);
			// Setting index 0 raises SelectedIndexChanged, which shows the server group, hides the
			// path group and refreshes Next, so the page starts in server mode.
			this.comboBoxDataSource.SelectedIndex = 0;

			this.labelSrvDesc.Text = RC.Step2.ServerDescriptionBackup;
			this.labelSrv.Text = RC.Step2.Server;
			this.labelStorage.Text = RC.Step2.DocumentSpace;
			// The server box starts with the Default text, so the Next check passes at once.
			this.comboBoxSrv.Text = RC.Step2.Default;

			this.labelPathDesc.Text = RC.Step2.PathDescriptionBackup;
			this.labelPath.Text = RC.Step2.Path;
			this.buttonBrowse.Text = RC.Step2.Browse;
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

		#region Controls

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelDataSource = new System.Windows.Forms.Label();
            this.comboBoxDataSource = new System.Windows.Forms.ComboBox();
            this.groupBoxServer = new System.Windows.Forms.GroupBox();
            this.checkBoxDbBkFile = new System.Windows.Forms.CheckBox();
            this.comboBoxSrv = new System.Windows.Forms.ComboBox();
            this.comboBoxDocStorage = new System.Windows.Forms.ComboBox();
            this.labelSrv = new System.Windows.Forms.Label();
            this.labelSrvDesc = new System.Windows.Forms.Label();
            this.groupBoxPath = new System.Windows.Forms.GroupBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.labelPath = new System.Windows.Forms.Label();
            this.labelPathDesc = new System.Windows.Forms.Label();
            this.labelStorage = new System.Windows.Forms.Label();
            this.groupBoxServer.SuspendLayout();
            this.groupBoxPath.SuspendLayout();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Name = "Description";
            this.Description.Text = "select source step";
            // 
            // labelDataSource
            // 
            this.labelDataSource.Location = new System.Drawing.Point(24, 8);
            this.labelDataSource.Name = "labelDataSource";
            this.labelDataSource.Size = new System.Drawing.Size(88, 23);
            this.labelDataSource.TabIndex = 0;
            this.labelDataSource.Text = "labelDataSource";
            // 
            // comboBoxDataSource
            // 
            this.comboBoxDataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDataSource.Location = new System.Drawing.Point(120, 8);
            this.comboBoxDataSource.Name = "comboBoxDataSource";
            this.comboBoxDataSource.Size = new System.Drawing.Size(176, 21);
            this.comboBoxDataSource.TabIndex = 1;
            this.comboBoxDataSource.SelectedIndexChanged += new System.EventHandler(this.comboBoxDataSource_SelectedIndexChanged);
            // 
            // groupBoxServer
            // 
            this.groupBoxServer.Controls.Add(this.checkBoxDbBkFile);
            this.groupBoxServer.Controls.Add(this.labelStorage);
            this.groupBoxServer.Controls.Add(this.comboBoxSrv);
            this.groupBoxServer.Controls.Add(this.comboBoxDocStorage);
            this.groupBoxServer.Controls.Add(this.labelSrv);
            this.groupBoxServer.Controls.Add(this.labelSrvDesc);
            this.groupBoxServer.Location = new System.Drawing.Point(24, 40);
            this.groupBoxServer.Name = "groupBoxServer";
            this.groupBoxServer.Size = new System.Drawing.Size(424, 216);
            this.groupBoxServer.TabIndex = 2;
            this.groupBoxServer.TabStop = false;
            // 
            // checkBoxDbBkFile
            // 
            this.checkBoxDbBkFile.Location = new System.Drawing.Point(16, 128);
            this.checkBoxDbBkFile.Name = "checkBoxDbBkFile";
            this.checkBoxDbBkFile.Size = new System.Drawing.Size(392, 40);
            this.checkBoxDbBkFile.TabIndex = 8;
            this.checkBoxDbBkFile.Text = "checkBoxDbBkFile";
            // 
            // comboBoxSrv
            // 
            this.comboBoxSrv.Location = new System.Drawing.Point(112, 64);
            this.comboBoxSrv.Name = "comboBoxSrv";
            this.comboBoxSrv.Size = new System.Drawing.Size(176, 21);
            this.comboBoxSrv.Sorted = true;
            this.comboBoxSrv.TabIndex = 2;
            this.comboBoxSrv.DropDown += new System.EventHandler(this.comboBoxSrv_DropDown);
            this.comboBoxSrv.TextChanged += new System.EventHandler(this.inputs_TextChanged);
            // 
            // comboBoxDocStorage
            // 
            this.comboBoxDocStorage.Location = new System.Drawing.Point(112, 104);
            this.comboBoxDocStorage.Name = "comboBoxDocStorage";
            this.comboBoxDocStorage.Size = new System.Drawing.Size(176, 21);
            this.comboBoxDocStorage.Sorted = true;
            this.comboBoxDocStorage.TabIndex = 4;
            this.comboBoxDocStorage.DropDown += new System.EventHandler(this.comboBoxDocStorage_DropDown);
            this.comboBoxDocStorage.TextChanged += new System.EventHandler(this.inputs_TextChanged);
            // 
            // labelSrv
            // 
            this.labelSrv.Location = new System.Drawing.Point(16, 64);
            this.labelSrv.Name = "labelSrv";
            this.labelSrv.Size = new System.Drawing.Size(72, 23);
            this.labelSrv.TabIndex = 1;
            this.labelSrv.Text = "labelSrv";
            // 
            // labelSrvDesc
            // 
            this.labelSrvDesc.Location = new System.Drawing.Point(16, 16);
            this.labelSrvDesc.Name = "labelSrvDesc";
            this.labelSrvDesc.Size = new System.Drawing.Size(400, 32);
            this.labelSrvDesc.TabIndex = 0;
            this.labelSrvDesc.Text = "labelSrvDesc";
            // 
            // groupBoxPath
            // 
            this.groupBoxPath.Controls.Add(this.buttonBrowse);
            this.groupBoxPath.Controls.Add(this.textBoxPath);
            this.groupBoxPath.Controls.Add(this.labelPath);
            this.groupBoxPath.Controls.Add(this.labelPathDesc);
            this.groupBoxPath.Location = new System.Drawing.Point(24, 40);
            this.groupBoxPath.Name = "groupBoxPath";
            this.groupBoxPath.Size = new System.Drawing.Size(424, 216);
            this.groupBoxPath.TabIndex = 3;
            this.groupBoxPath.TabStop = false;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(392, 64);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(23, 23);
            this.buttonBrowse.TabIndex = 3;
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // textBoxPath
            // 
            this.textBoxPath.Location = new System.Drawing.Point(96, 64);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.Size = new System.Drawing.Size(286, 20);
            this.textBoxPath.TabIndex = 2;
            this.textBoxPath.Text = "";
            this.textBoxPath.TextChanged += new System.EventHandler(this.inputs_TextChanged);
            // 
            // labelPath
            // 
            this.labelPath.Location = new System.Drawing.Point(16, 64);
            this.labelPath.Name = "labelPath";
            this.labelPath.Size = new System.Drawing.Size(72, 23);
            this.labelPath.TabIndex = 1;
            this.labelPath.Text = "labelPath";
            // 
            // labelPathDesc
            // 
            this.labelPathDesc.Location = new System.Drawing.Point(16, 16);
            this.labelPathDesc.Name = "labelPathDesc";
            this.labelPathDesc.Size = new System.Drawing.Size(400, 32);
            this.labelPathDesc.TabIndex = 0;
            this.labelPathDesc.Text = "labelPathDesc";
            // 
            // labelStorage
            // 
            this.labelStorage.Location = new System.Drawing.Point(16, 104);
            this.labelStorage.Name = "labelStorage";
            this.labelStorage.Size = new System.Drawing.Size(96, 23);
            this.labelStorage.TabIndex = 3;
            this.labelStorage.Text = "labelStorage";
            // 
            // Step2
            // 
            this.Controls.Add(this.comboBoxDataSource);
            this.Controls.Add(this.labelDataSource);
            this.Controls.Add(this.groupBoxServer);
            this.Controls.Add(this.groupBoxPath);
            this.Name = "Step2";
            this.NextStep = "Step3";
            this.PreviousStep = "Step1";
            this.Size = new System.Drawing.Size(472, 264);
            this.StepDescription = "select source step";
            this.StepTitle = "select source";
            this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.Step2_ValidateStep);
            this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step2_ShowStep);
            this.Controls.SetChildIndex(this.groupBoxPath, 0);
            this.Controls.SetChildIndex(this.groupBoxServer, 0);
            this.Controls.SetChildIndex(this.labelDataSource, 0);
            this.Controls.SetChildIndex(this.comboBoxDataSource, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.groupBoxServer.ResumeLayout(false);
            this.groupBoxPath.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion Component Designer generated code
		#endregion Controls

		#region ShowStep event

		private void Step2_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
		{
			// Only the destination page is forced: after a backup (server source) the destination
			// becomes a file path, otherwise a server. The list is then disabled so the user
			// cannot change it.
			if(!bSource)
			{
				if(Global.bDoBackup)
				{
					this.comboBoxDataSource.SelectedIndex = 1;
				}
				else
				{
					this.comboBoxDataSource.SelectedIndex = 0;
				}
				this.comboBoxDataSource.Enabled = false;
			}

			// Refreshes Next for the visible input, since setting an index that is already
			// selected raises no change event.
			this.inputs_TextChanged(this, new System.EventArgs());
		}

		#endregion ShowStep event
		
		#region ValidateStep event
		/// <summary>
		/// We need to make sure the user selected:
		///     A server, or
		///     A path
		///  before we let them go to Step 3 (Summary)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Step2_ValidateStep(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Any exception in either branch shows its message and sets e.Cancel, which keeps the
			// wizard on this page; the cursor is reset afterwards in both cases.
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				if(this.groupBoxServer.Visible)
				{
					string sServer = this.comboBoxSrv.Text.Trim();
					if(sServer == RC.Step2.Default)
						sServer = null;
									
					// Stores the registry install root with any trailing backslash removed; it can
					// be empty or null when the key or value is absent.
					Global.sUnPakagedPath = GetInstallationPath();

					// Only runs when the drop-down was opened and filled; otherwise
					// Global.sInstanceName keeps whatever value it already had.
					if(this.comboBoxDocStorage.Items.Count > 0)
					{
						//--Get the doc storage directory name, not the FullPath
						string sData = this.comboBoxDocStorage.Text;
						// Keeps only the last path segment, e.g. D:\Root\Store gives Store and the
						// instance name .Store. Text with no backslash, or one only at index 0,
						// leaves the instance name unchanged.
						int iDelim = sData.LastIndexOf("\\");
						if(iDelim > 0)
						{
							sData = sData.Remove(0, iDelim+1);
							Global.sInstanceName = "." + sData;
						}
					}

					// Only the source page decides direction, and a server source means backup;
					// the destination page leaves the flag as the source page set it.
					if(this.bSource)
					{
						Global.bDoBackup = true;
					}

					//set recovery wizard setting for not backup database files
					Global.ignoreDbBackupFile = this.checkBoxDbBkFile.Checked;
				}
				else
				{
					//--Make sure the Path exists
					string s = Path.GetDirectoryName(textBoxPath.Text.Trim());
					// The result is discarded: the call throws when the entered path has no parent
					// folder or that folder does not exist, and the catch turns this into an error
					// box and a cancelled step.
					string[] ss = Directory.GetDirectories(s);
					
					//--Record the source
					this.Source = textBoxPath.Text.Trim(); //must Trim!
					
					// A path source means restoring from a file.
					if(this.bSource)
					{
						Global.bDoBackup = false;
					}

					Global.sPackagedFile = Source.ToString();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, RC.Wizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			}

			Cursor.Current = Cursors.Default;
		}
		#endregion ValidateStep event

		#region comboBoxDataSource events
		private void comboBoxDataSource_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The server group is visible exactly when index 0 is selected, and the path group
			// otherwise; both groups occupy the same bounds, so only one shows.
			this.groupBoxPath.Visible = !(this.groupBoxServer.Visible = (this.comboBoxDataSource.SelectedIndex == 0));
			if(this.comboBoxDataSource.SelectedIndex == 0)
			{
				this.labelSrvDesc.Text = this.bSource ? RC.Step2.ServerDescriptionBackup : RC.Step2.ServerDescriptionRestore;
			}
			else if(this.comboBoxDataSource.SelectedIndex == 1)
			{
				// The path text changes meaning by page: the source page reads a file to restore,
				// and the destination page writes one as a backup.
				this.labelPathDesc.Text = this.bSource ? RC.Step2.PathDescriptionRestore : RC.Step2.PathDescriptionBackup;
			}

			this.inputs_TextChanged(this, new System.EventArgs());
		}
		#endregion comboBoxDataSource events

		#region buttonBrowse events
		/// <summary>
		/// The destination page asks for a file to write with a save dialog, and the source page
		/// for an existing file with an open dialog; cancelling leaves the text box unchanged.
		/// </summary>
		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			if(!this.bSource)
			{
				SaveFileDialog fd = new SaveFileDialog();
				if(fd.ShowDialog() == DialogResult.OK)
				{
					this.textBoxPath.Text = fd.FileName;
				}
			}
			else
			{
				OpenFileDialog fd = new OpenFileDialog();
				if(fd.ShowDialog() == DialogResult.OK)
				{
					this.textBoxPath.Text = fd.FileName;
				}
			}
		}
		#endregion buttonBrowse events

		#region comboBoxSrv events
		private void comboBoxSrv_DropDown(object sender, System.EventArgs e)
		{
			try
			{
				// Filled once, on first drop-down, with only the Default entry, which is then
				// selected.
				if(comboBoxSrv.Items.Count == 0)
				{
					Cursor.Current = Cursors.WaitCursor;
					comboBoxSrv.Items.Add(RC.Step2.Default);
					Cursor.Current = Cursors.Default;

					if(comboBoxSrv.Items.Count > 0)
					{
						this.comboBoxSrv.SelectedIndex = 0;
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, RC.Wizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion comboBoxSrv events

		#region comboBoxDocStorage events
		private void comboBoxDocStorage_DropDown(object sender, System.EventArgs e)
		{
			try
			{
				// Filled lazily from the entries found under the install root, with the first one
				// selected. If none are found, the list stays empty and the lookup runs again on
				// the next drop-down.
				if(this.comboBoxDocStorage.Items.Count == 0)
				{
					Cursor.Current = Cursors.WaitCursor;
					ArrayList el = BackupRestore.Enum(GetInstallationPath());
					foreach(string s in el)
					{
						this.comboBoxDocStorage.Items.Add(s);
					}
					Cursor.Current = Cursors.Default;

					if(this.comboBoxDocStorage.Items.Count > 0)
					{
						this.comboBoxDocStorage.SelectedIndex = 0;
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, RC.Wizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion comboBoxDocStorage events

		#region TextChanged events
		/// <summary>
		/// Shared by all inputs and called directly after mode changes: Next is enabled only when
		/// the visible group's box holds non-blank text. Any exception is swallowed, so Next keeps
		/// its prior state.
		/// </summary>
		private void inputs_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				bool bEnable = true;

				if(this.groupBoxServer.Visible)
				{
					bEnable = this.comboBoxSrv.Text.Trim() != "";
				}
				else
				{
					bEnable = this.textBoxPath.Text.Trim() != "";
				}

				this.Wizard.NextEnabled = bEnable;
			}
			catch
			{
			}
		}
		#endregion inputs events
	
		#region Helpers
		/// <summary>
		/// Reads the Path value under the InstallRoot key in HKLM. A missing key leaves subKey
		/// null, and the swallowed exception yields string.Empty; a missing value yields null. One
		/// trailing backslash is removed, e.g. C:\Apps\Root\ becomes C:\Apps\Root.
		/// </summary>
		public static string GetInstallationPath()
		{
			string sInstallRootKey = "SOFTWARE\\TORTEZA\\LansaRel\\InstallRoot";
			string sValue = string.Empty;

			RegistryKey regKey = Registry.LocalMachine; 
			RegistryKey subKey = regKey.OpenSubKey(sInstallRootKey);
			try
			{
				sValue = (string)subKey.GetValue("Path"); //--Default to "" or throws NullReferenceException!
				subKey.Close();
			}
			catch
			{
			}

			//--Strip off the trailing "\"
			if(sValue != null)
			{
				if(sValue.EndsWith(@"\"))
				{
					sValue = sValue.Remove(sValue.Length - 1, 1);
				}
			}

			return sValue;
		}
		#endregion Helpers
	}
}
