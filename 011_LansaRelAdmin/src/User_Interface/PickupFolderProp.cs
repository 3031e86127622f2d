/*
 * Edits a configuration's pickup folders one at a time in a dialog with a settings tab (status,
 * logon account, wipe and remove options) and a classification tab of metadata properties. The
 * constructor loads each configured folder into pickupFoldersInfo and comboBoxFolder at matching
 * indexes. UpdateData writes the form into the previously shown folder, then fills the form from
 * the newly selected one; internalChange keeps the change handlers quiet while it fills controls.
 * Add and Remove edit both lists together, and removed folders wait in removedPickupFolders. Apply
 * flushes the form, removes deleted folders, saves changed ones, writes paths and encrypted
 * accounts back to the configuration and offers to restart the pickup service.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.IO;
using LansaRel.Controls;
using LansaRel.Util;
using LansaRel.Core;
using LansaRel.Rdf;
using LansaRel.Explorer;
using Win = LansaRel.Win32;
using Activator = System.Activator;

namespace LansaRel.Admin.User_Interface
{
		/// <summary>
		/// Summary description for PickupFolderProp.
		/// </summary>
		internal class PickupFolderProp : Form
		{

			/// <summary>
			/// Item i is the path of pickupFoldersInfo[i]; every add and remove in this class
			/// touches both lists at the same index.
			/// </summary>
			private ComboBox comboBoxFolder;
			private Button buttonRemoveFolder;
			private Label labelFolder;
			private Button buttonCancel;
			private System.ComponentModel.Container components = null;
			private Peer peer = null;
			private Core.Configuration config = null;
			/// <summary>
			/// Index of the folder whose values the form currently shows; -1 means none, so
			/// UpdateData neither writes the form anywhere nor treats the selection as unchanged.
			/// </summary>
			private int oldSelection =	0;
			private ArrayList pickupFoldersInfo = null;
			/// <summary>
			/// PickupFolder objects removed in the dialog; Remove() is called on them only in
			/// Apply, and only when addOrRemove is set.
			/// </summary>
			private ArrayList removedPickupFolders = null;
			private Button buttonOK;
			/// <summary>
			/// Schema ID to schema URN, built by InitlistViewClassification; keeping the first URN
			/// seen per ID. It is only filled when a peer is given.
			/// </summary>
			private Hashtable schemasUrn;
			private bool addOrRemove = false;
			/// <summary>
			/// Set together with Changed and cleared by UpdateData after each save, so only edits
			/// made since the last selection are written into the shown folder.
			/// </summary>
			private bool curPickupFolderChanged;
			private bool changed = false;
			/// <summary>
			/// The stored account is replaced only when this is set; otherwise the folder keeps its
			/// encrypted account untouched.
			/// </summary>
			private bool accountChanged;
			/// <summary>
			/// True while UpdateData fills controls, so Option_Changed, account_Changed and
			/// LogonType_Changed don't mark the dialog changed.
			/// </summary>
			private bool internalChange;
			private PropertyListView listViewClassification;
			private CheckBox checkBoxRemoveSource;
			private CheckBox checkBoxWipe;
			private ComboBox comboBoxStatus;
			private Label labelStatus;
			private Label labelUserName;
			private TextBox textBoxUserName;
			private RadioButton radioButtonLocal;
			private RadioButton radioButtonThis;
			private Label labelPassword;
			private TextBox textBoxPassword;
			private Button buttonAddFolder;
			private TabControl tabControl;
			private TabPage tabPageSettings;
			private TabPage tabPageClassification;
			private GroupBox groupBoxLogon;
			/// <summary>
			/// Passphrase for Cryptography.Encrypt and Decrypt of the account strings; every
			/// encrypt and decrypt in this class uses it.
			/// </summary>
			private string key = "<PICKUP_FOLDER_ACCOUNT_KEY>";
			private Core.ApplicationInstances servicesController;
			/// <summary>
			/// The setter also sets curPickupFolderChanged and the OK button's Enabled state, so OK
			/// is enabled only after an edit; the getter reports changed alone.
			/// </summary>
			private bool Changed
			{
				get
				{
					return this.changed;
				}
				set
				{
					this.curPickupFolderChanged = this.changed = this.buttonOK.Enabled = value;
				}
			}
			
			/// <summary>
			/// Creates the remoting proxy to ApplicationInstances on localhost at the configured
			/// port the first time it is read, then reuses it.
			/// </summary>
			public Core.ApplicationInstances ServicesController
			{
				get
				{
					if (this.servicesController == null)
					{
						this.servicesController = (Core.ApplicationInstances)Activator.GetObject(typeof(Core.ApplicationInstances),
							string.Format ("tcp://{0}:{1}/ApplicationInstances", "localhost", Core.Environment.ApplicationInstancesPort));
					}
					return this.servicesController;
				}
			}

			/// <summary>
			/// A null peer builds the configuration from the current instance name and skips the
			/// classification list; UpdateUI then disables Add and Remove and hides the
			/// classification tab.
			/// </summary>
			public PickupFolderProp(Peer peer)
			{
				this.peer = peer;
				InitializeComponent();
				LoadRC();
				this.comboBoxStatus.Items.Add(RC.PickupFolderPropDialog.Enabled);
				this.comboBoxStatus.Items.Add(RC.PickupFolderPropDialog.Disabled);
				this.comboBoxStatus.SelectedIndex = 0;
				this.radioButtonLocal.Checked = true;
				if (peer != null)
				{
					InitlistViewClassification();
				}
				this.pickupFoldersInfo = new ArrayList();
				this.removedPickupFolders = new ArrayList();
				this.config = peer == null ? new Core.Configuration(GlobalDefinitions.currentInstanceName) : peer.Config;
				// Each entry's key is the folder path and its value the encrypted account. A
				// connection failure only shows a message and the folder still loads; a failure
				// building its PickupFolderInfo skips the folder.
				foreach (DictionaryEntry pickupFolder in this.config.PickupFolders)
				{
					try
					{
						try
						{
							this.CheckAccountConnection((string)pickupFolder.Key, (string)pickupFolder.Value);
						}
						catch (Exception ce)
						{
							MessageBox.Show(ce.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						// Folders loaded from the configuration start with Changed false, so Apply
						// saves them only after an edit.
						this.pickupFoldersInfo.Add(new PickupFolderInfo(new Util.PickupFolder(GlobalDefinitions.currentInstanceName, pickupFolder.Key.ToString(), (string)pickupFolder.Value), pickupFolder.Key.ToString(), false));
						this.comboBoxFolder.Items.Add(pickupFolder.Key.ToString());
					}
					catch (Exception e)
					{
						MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				this.accountChanged = this.addOrRemove = this.Changed = false;
				// Resetting the flags (which also disables OK) and setting oldSelection to -1
				// before selecting index 0 makes the resulting UpdateData only load the first
				// folder, without writing the empty form into it.
				this.oldSelection = -1;
				if (this.comboBoxFolder.Items.Count > 0)
				{
					this.comboBoxFolder.SelectedIndex = 0;
				}
				this.UpdateUI();
			}

			private void LoadRC()
			{
				this.Text = RC.PickupFolderPropDialog.Title;
				this.labelFolder.Text = RC.PickupFolderPropDialog.Folder;
				this.buttonAddFolder.Text = RC.PickupFolderPropDialog.Add;
				this.buttonRemoveFolder.Text = RC.Labels.Remove;
				this.tabPageSettings.Text = RC.PickupFolderPropDialog.Settings;
				this.labelStatus.Text = RC.PickupFolderPropDialog.Status;
				this.groupBoxLogon.Text = RC.PickupFolderPropDialog.LogOnAs;
				this.radioButtonLocal.Text = RC.PickupFolderPropDialog.LocalSystem;
				this.radioButtonThis.Text = RC.PickupFolderPropDialog.ThisAccount;
				this.labelUserName.Text = RC.PickupFolderPropDialog.Username;
				this.labelPassword.Text = RC.PickupFolderPropDialog.Password;
				this.checkBoxWipe.Text = RC.PickupFolderPropDialog.WipeMetadata;
				this.checkBoxRemoveSource.Text = RC.PickupFolderPropDialog.RemoveSource;
				this.tabPageClassification.Text = RC.PickupFolderPropDialog.Classification;
				this.listViewClassification.PropertyNameText = RC.PickupFolderPropDialog.PropertyName;
				this.listViewClassification.PropertyValueText = RC.PickupFolderPropDialog.PropertyValue;
				// The value column fills the list width left after the name column, less a 25
				// pixel margin.
				this.listViewClassification.PropertyValueWidth = this.listViewClassification.Width - this.listViewClassification.Columns[0].Width - 25;
				this.listViewClassification.ValueMaxLength = Core.Environment.MaxPropertyValueLength;
				this.buttonOK.Text = RC.Labels.OK;
				this.buttonCancel.Text = RC.Labels.Cancel;
			}

			/// <summary>
			/// Clean up any resources being used.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (disposing && this.components != null)
				{
					this.components.Dispose();
				}
				base.Dispose(disposing);
			}

			#region Windows Form Designer generated code
			/// <summary>
			/// Required method for Designer support - do not modify
			/// the contents of this method with the code editor.
			/// </summary>
			private void InitializeComponent()
			{
				this.comboBoxFolder = new System.Windows.Forms.ComboBox();
				this.buttonRemoveFolder = new System.Windows.Forms.Button();
				this.labelFolder = new System.Windows.Forms.Label();
				this.buttonCancel = new System.Windows.Forms.Button();
				this.buttonOK = new System.Windows.Forms.Button();
				this.tabControl = new System.Windows.Forms.TabControl();
				this.tabPageSettings = new System.Windows.Forms.TabPage();
				this.groupBoxLogon = new System.Windows.Forms.GroupBox();
				this.labelUserName = new System.Windows.Forms.Label();
				this.textBoxUserName = new System.Windows.Forms.TextBox();
				this.radioButtonLocal = new System.Windows.Forms.RadioButton();
				this.radioButtonThis = new System.Windows.Forms.RadioButton();
				this.labelPassword = new System.Windows.Forms.Label();
				this.textBoxPassword = new System.Windows.Forms.TextBox();
				this.checkBoxRemoveSource = new System.Windows.Forms.CheckBox();
				this.checkBoxWipe = new System.Windows.Forms.CheckBox();
				this.comboBoxStatus = new System.Windows.Forms.ComboBox();
				this.labelStatus = new System.Windows.Forms.Label();
				this.tabPageClassification = new System.Windows.Forms.TabPage();
				this.listViewClassification = new LansaRel.Controls.PropertyListView();
				this.buttonAddFolder = new System.Windows.Forms.Button();
				this.tabControl.SuspendLayout();
				this.tabPageSettings.SuspendLayout();
				this.groupBoxLogon.SuspendLayout();
				this.tabPageClassification.SuspendLayout();
				this.SuspendLayout();
				// 
				// comboBoxFolder
				// 
				this.comboBoxFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.comboBoxFolder.Location = new System.Drawing.Point(48, 14);
				this.comboBoxFolder.Name = "comboBoxFolder";
				this.comboBoxFolder.Size = new System.Drawing.Size(304, 21);
				this.comboBoxFolder.TabIndex = 1;
				this.comboBoxFolder.SelectedIndexChanged += new System.EventHandler(this.comboBoxFolder_SelectedIndexChanged);
				// 
				// buttonRemoveFolder
				// 
				this.buttonRemoveFolder.Location = new System.Drawing.Point(277, 40);
				this.buttonRemoveFolder.Name = "buttonRemoveFolder";
				this.buttonRemoveFolder.TabIndex = 3;
				this.buttonRemoveFolder.Text = "Remove";
				this.buttonRemoveFolder.Click += new System.EventHandler(this.buttonRemoveFolder_Click);
				// 
				// labelFolder
				// 
				this.labelFolder.Location = new System.Drawing.Point(8, 16);
				this.labelFolder.Name = "labelFolder";
				this.labelFolder.Size = new System.Drawing.Size(40, 20);
				this.labelFolder.TabIndex = 0;
				this.labelFolder.Text = "Folder:";
				// 
				// buttonCancel
				// 
				this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				this.buttonCancel.Location = new System.Drawing.Point(277, 389);
				this.buttonCancel.Name = "buttonCancel";
				this.buttonCancel.TabIndex = 6;
				this.buttonCancel.Text = "Cancel";
				// 
				// buttonOK
				// 
				this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
				this.buttonOK.Location = new System.Drawing.Point(192, 389);
				this.buttonOK.Name = "buttonOK";
				this.buttonOK.TabIndex = 5;
				this.buttonOK.Text = "Ok";
				this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
				// 
				// tabControl
				// 
				this.tabControl.Controls.Add(this.tabPageSettings);
				this.tabControl.Controls.Add(this.tabPageClassification);
				this.tabControl.Location = new System.Drawing.Point(8, 64);
				this.tabControl.Name = "tabControl";
				this.tabControl.SelectedIndex = 0;
				this.tabControl.Size = new System.Drawing.Size(344, 320);
				this.tabControl.TabIndex = 4;
				// 
				// tabPageSettings
				// 
				this.tabPageSettings.Controls.Add(this.groupBoxLogon);
				this.tabPageSettings.Controls.Add(this.checkBoxRemoveSource);
				this.tabPageSettings.Controls.Add(this.checkBoxWipe);
				this.tabPageSettings.Controls.Add(this.comboBoxStatus);
				this.tabPageSettings.Controls.Add(this.labelStatus);
				this.tabPageSettings.Location = new System.Drawing.Point(4, 22);
				this.tabPageSettings.Name = "tabPageSettings";
				this.tabPageSettings.Size = new System.Drawing.Size(336, 294);
				this.tabPageSettings.TabIndex = 1;
				this.tabPageSettings.Text = "Settings";
				// 
				// groupBoxLogon
				// 
				this.groupBoxLogon.Controls.Add(this.labelUserName);
				this.groupBoxLogon.Controls.Add(this.textBoxUserName);
				this.groupBoxLogon.Controls.Add(this.radioButtonLocal);
				this.groupBoxLogon.Controls.Add(this.radioButtonThis);
				this.groupBoxLogon.Controls.Add(this.labelPassword);
				this.groupBoxLogon.Controls.Add(this.textBoxPassword);
				this.groupBoxLogon.Location = new System.Drawing.Point(8, 40);
				this.groupBoxLogon.Name = "groupBoxLogon";
				this.groupBoxLogon.Size = new System.Drawing.Size(320, 123);
				this.groupBoxLogon.TabIndex = 2;
				this.groupBoxLogon.TabStop = false;
				this.groupBoxLogon.Text = "Logon as:";
				// 
				// labelUserName
				// 
				this.labelUserName.Location = new System.Drawing.Point(40, 68);
				this.labelUserName.Name = "labelUserName";
				this.labelUserName.Size = new System.Drawing.Size(60, 18);
				this.labelUserName.TabIndex = 2;
				this.labelUserName.Text = "username:";
				// 
				// textBoxUserName
				// 
				this.textBoxUserName.Location = new System.Drawing.Point(104, 68);
				this.textBoxUserName.Name = "textBoxUserName";
				this.textBoxUserName.Size = new System.Drawing.Size(110, 20);
				this.textBoxUserName.TabIndex = 3;
				this.textBoxUserName.Text = "";
				this.textBoxUserName.TextChanged += new System.EventHandler(this.account_Changed);
				// 
				// radioButtonLocal
				// 
				this.radioButtonLocal.Location = new System.Drawing.Point(24, 20);
				this.radioButtonLocal.Name = "radioButtonLocal";
				this.radioButtonLocal.Size = new System.Drawing.Size(166, 20);
				this.radioButtonLocal.TabIndex = 0;
				this.radioButtonLocal.Text = "local system";
				this.radioButtonLocal.CheckedChanged += new System.EventHandler(this.LogonType_Changed);
				// 
				// radioButtonThis
				// 
				this.radioButtonThis.Location = new System.Drawing.Point(24, 44);
				this.radioButtonThis.Name = "radioButtonThis";
				this.radioButtonThis.Size = new System.Drawing.Size(158, 20);
				this.radioButtonThis.TabIndex = 1;
				this.radioButtonThis.Text = "this account";
				this.radioButtonThis.CheckedChanged += new System.EventHandler(this.LogonType_Changed);
				// 
				// labelPassword
				// 
				this.labelPassword.Location = new System.Drawing.Point(40, 92);
				this.labelPassword.Name = "labelPassword";
				this.labelPassword.Size = new System.Drawing.Size(60, 18);
				this.labelPassword.TabIndex = 4;
				this.labelPassword.Text = "password:";
				// 
				// textBoxPassword
				// 
				this.textBoxPassword.Location = new System.Drawing.Point(104, 92);
				this.textBoxPassword.Name = "textBoxPassword";
				this.textBoxPassword.PasswordChar = '*';
				this.textBoxPassword.Size = new System.Drawing.Size(110, 20);
				this.textBoxPassword.TabIndex = 5;
				this.textBoxPassword.Text = "";
				this.textBoxPassword.TextChanged += new System.EventHandler(this.account_Changed);
				// 
				// checkBoxRemoveSource
				// 
				this.checkBoxRemoveSource.Location = new System.Drawing.Point(8, 168);
				this.checkBoxRemoveSource.Name = "checkBoxRemoveSource";
				this.checkBoxRemoveSource.Size = new System.Drawing.Size(320, 28);
				this.checkBoxRemoveSource.TabIndex = 3;
				this.checkBoxRemoveSource.Text = "Remove source after pickup";
				this.checkBoxRemoveSource.CheckedChanged += new System.EventHandler(this.Option_Changed);
				// 
				// checkBoxWipe
				// 
				this.checkBoxWipe.Location = new System.Drawing.Point(8, 196);
				this.checkBoxWipe.Name = "checkBoxWipe";
				this.checkBoxWipe.Size = new System.Drawing.Size(320, 24);
				this.checkBoxWipe.TabIndex = 4;
				this.checkBoxWipe.Text = "Wipe metadata";
				this.checkBoxWipe.CheckedChanged += new System.EventHandler(this.Option_Changed);
				// 
				// comboBoxStatus
				// 
				this.comboBoxStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.comboBoxStatus.Location = new System.Drawing.Point(50, 8);
				this.comboBoxStatus.Name = "comboBoxStatus";
				this.comboBoxStatus.Size = new System.Drawing.Size(90, 21);
				this.comboBoxStatus.TabIndex = 1;
				this.comboBoxStatus.SelectedIndexChanged += new System.EventHandler(this.Option_Changed);
				// 
				// labelStatus
				// 
				this.labelStatus.Location = new System.Drawing.Point(8, 11);
				this.labelStatus.Name = "labelStatus";
				this.labelStatus.Size = new System.Drawing.Size(40, 20);
				this.labelStatus.TabIndex = 0;
				this.labelStatus.Text = "Status:";
				// 
				// tabPageClassification
				// 
				this.tabPageClassification.Controls.Add(this.listViewClassification);
				this.tabPageClassification.Location = new System.Drawing.Point(4, 22);
				this.tabPageClassification.Name = "tabPageClassification";
				this.tabPageClassification.Size = new System.Drawing.Size(336, 294);
				this.tabPageClassification.TabIndex = 0;
				this.tabPageClassification.Text = "Classification";
				// 
				// listViewClassification
				// 
				this.listViewClassification.FullRowSelect = true;
				this.listViewClassification.HideSelection = false;
				this.listViewClassification.Location = new System.Drawing.Point(4, 4);
				this.listViewClassification.MultipleValueText = "(multiple values)";
				this.listViewClassification.MultiSelect = false;
				this.listViewClassification.Name = "listViewClassification";
				this.listViewClassification.PropertyNameText = "Property";
				this.listViewClassification.PropertyNameWidth = 140;
				this.listViewClassification.PropertyValueText = "Value";
				this.listViewClassification.PropertyValueWidth = 116;
				this.listViewClassification.Size = new System.Drawing.Size(330, 280);
				this.listViewClassification.TabIndex = 0;
				this.listViewClassification.ValueMaxLength = 32767;
				this.listViewClassification.View = System.Windows.Forms.View.Details;
				this.listViewClassification.ValueChanged += new ChangedEventHandler(this.listViewClassification_ValueChanged);
				this.listViewClassification.ThisLostFocus += new LostFocusEventHandler(this.listViewClassification_ThisLostFocus);
				this.listViewClassification.OnPreDefinedValuesRequired += new PreDefinedValuesRequired(this.listViewClassification_OnPreDefinedValuesRequired);
				this.listViewClassification.Leave += new System.EventHandler(this.listViewClassification_Leave);
				this.listViewClassification.Enter += new System.EventHandler(this.listViewClassification_Enter);
				// 
				// buttonAddFolder
				// 
				this.buttonAddFolder.Location = new System.Drawing.Point(192, 40);
				this.buttonAddFolder.Name = "buttonAddFolder";
				this.buttonAddFolder.TabIndex = 2;
				this.buttonAddFolder.Text = "Add...";
				this.buttonAddFolder.Click += new System.EventHandler(this.buttonAddFolder_Click);
				// 
				// PickupFolderProp
				// 
				this.AcceptButton = this.buttonOK;
				this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
				this.CancelButton = this.buttonCancel;
				this.ClientSize = new System.Drawing.Size(362, 418);
				this.Controls.Add(this.tabControl);
				this.Controls.Add(this.buttonOK);
				this.Controls.Add(this.buttonCancel);
				this.Controls.Add(this.labelFolder);
				this.Controls.Add(this.buttonRemoveFolder);
				this.Controls.Add(this.buttonAddFolder);
				this.Controls.Add(this.comboBoxFolder);
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.Name = "PickupFolderProp";
				this.ShowInTaskbar = false;
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
				this.Text = "Pickup folders properties";
				this.tabControl.ResumeLayout(false);
				this.tabPageSettings.ResumeLayout(false);
				this.groupBoxLogon.ResumeLayout(false);
				this.tabPageClassification.ResumeLayout(false);
				this.ResumeLayout(false);

			}
			#endregion

			/// <summary>
			/// An empty or null account does nothing. Otherwise the decrypted account is split on a
			/// newline into username (part 0) and password (part 1) and used to open a network
			/// connection to the path.
			/// </summary>
			private void CheckAccountConnection(string path, string account)
			{
				if ( account != null && account != "" )
				{
					string decAccount = Cryptography.Decrypt(account, key);
					string[] strAccount = decAccount.Split('\n');
					try
					{
						Win.Net.Helper.AddConnection( path, strAccount[0], strAccount[1] );
					}
					catch (Exception e)
					{
						// The failure is matched by comparing its message with the system message
						// for Win32 error 1219; any other failure goes to the caller. On a match
						// the user may remove all connections for the path, and the connection is
						// not retried here.
						System.ComponentModel.Win32Exception ex = new System.ComponentModel.Win32Exception(1219);
						if ( ex.Message != e.Message )
						{
							throw e;
						}
						else
						{
							if (MessageBox.Show(string.Format (RC.PickupFolderPropDialog.RemoveConnectionPrompt, Win.Net.Helper.GetNetPathRoot(path)), 
								RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
							{
								Win.Net.Helper.RemoveAllConnection( path );
							}
						}
					}
				}
			}
			
			/// <summary>
			/// Mapped network drive paths are turned into UNC paths by GetConnection, so the same
			/// share reached either way compares equal with the existing entries.
			/// </summary>
			private void buttonAddFolder_Click(object sender, System.EventArgs e)
			{
				try
				{
					SHBrowseForFolderEx folderBrowser = new SHBrowseForFolderEx();
					if ( folderBrowser.Show( this.Handle,
						RC.PickupFolderPropDialog.AddFolderTitle ) )
					{
						string folder = folderBrowser.SelectedPath;
						if ( Win.Shell.API.PathIsNetworkPath( folder ) &&
							!Win.Shell.API.PathIsUNC( folder ) )
						{
							folder = Win.Net.Helper.GetConnection( folder );
						}

						// search for existent folder
						for (int i=0; i < this.comboBoxFolder.Items.Count; i++)
						{
							// Comparison ignores case; an existing entry is selected instead of
							// added twice.
							if (string.Compare (this.comboBoxFolder.Items[i].ToString(), folder, true) == 0)
							{
								this.comboBoxFolder.SelectedIndex = i;
								return;
							}
						}
						// A folder already registered as a pickup folder is rejected before
						// anything is added.
						if ( LansaRel.Util.PickupFolder.IsPickupFolder(folder) )
						{
							MessageBox.Show (string.Format (RC.Messages.AlreadyPickup , folder), 
								RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
						// New folders start with Changed true so Apply saves them even if no
						// setting is edited.
						this.pickupFoldersInfo.Add (new PickupFolderInfo (new Util.PickupFolder(GlobalDefinitions.currentInstanceName, folder), folder, true));
						this.comboBoxFolder.Items.Add (folder);
						this.UpdateUI();
						// UpdateUI runs first so the tabs are enabled; selecting the new last item
						// triggers UpdateData, which saves the previous folder's edits and loads
						// the new folder's defaults. Setting Changed afterwards marks the new
						// folder for writing on the next switch or Apply.
						this.comboBoxFolder.SelectedIndex = this.comboBoxFolder.Items.Count-1;
						this.addOrRemove = this.Changed = true;
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			private void buttonRemoveFolder_Click(object sender, System.EventArgs e)
			{
				try
				{
					if (MessageBox.Show (string.Format (RC.Messages.DeletePickupFolderConfirm, this.comboBoxFolder.Items[this.comboBoxFolder.SelectedIndex]), RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						// Setting oldSelection to -1 before the selection moves keeps UpdateData
						// from writing the form into an index that no longer holds the removed
						// folder.
						this.oldSelection = -1;
						this.removedPickupFolders.Add (((PickupFolderInfo)this.pickupFoldersInfo[this.comboBoxFolder.SelectedIndex]).PickupFolder);
						this.pickupFoldersInfo.RemoveAt (this.comboBoxFolder.SelectedIndex);
						int si = this.comboBoxFolder.SelectedIndex;
						this.comboBoxFolder.Items.RemoveAt (this.comboBoxFolder.SelectedIndex);
						if ( this.comboBoxFolder.Items.Count == 0 )
						{
							// With no folders left, UpdateData takes its SelectedIndex == -1
							// branch and resets the form to defaults.
							this.UpdateData();
						}
						else
						{
							// Selection stays at the same index, or moves to the new last item.
							// Example: three folders, removing index 2 gives si 2 and count 2, so
							// index 1 is selected; removing index 0 selects index 0, the former
							// second folder.
							this.comboBoxFolder.SelectedIndex = si < this.comboBoxFolder.Items.Count ? si : this.comboBoxFolder.Items.Count - 1;
						}
						this.UpdateUI();
						this.addOrRemove = this.Changed = true;
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			private void Option_Changed(object sender, System.EventArgs e)
			{
				if (!this.internalChange)
				{
					this.Changed = true;
				}
			}

			private void comboBoxFolder_SelectedIndexChanged(object sender, System.EventArgs e)
			{
				this.UpdateData();
			}

			/// <summary>
			/// Works in two phases: writes the form into the previously shown folder if it was
			/// edited, then fills the form from the newly selected folder. Returns false only after
			/// showing an error; a reentrant call made while internalChange is set does nothing and
			/// returns true.
			/// </summary>
			private bool UpdateData()
			{
				if (!this.internalChange)
				{
					this.internalChange = true;
					try
					{
						Util.PickupFolder pickupFolder;
						if ( this.oldSelection != -1 && this.curPickupFolderChanged )
						{
							pickupFolder = ((PickupFolderInfo) this.pickupFoldersInfo[this.oldSelection]).PickupFolder;
							if (this.accountChanged)
							{
								string password = this.textBoxPassword.Text;
								// The password box holds the mask "********" when a stored
								// password was shown; if it is still the mask, the previously
								// stored password is decrypted and kept instead of saving the
								// mask.
								if (this.textBoxPassword.Text == "********" && pickupFolder.Account != null && pickupFolder.Account != "")
								{
									string[] oldAccount = Cryptography.Decrypt(pickupFolder.Account, key).Split('\n');
									password = oldAccount.Length < 2 ? "" : oldAccount[1];
								}
								// Local system stores a null account; this account stores username
								// and password joined by a newline, encrypted.
								pickupFolder.Account = this.radioButtonLocal.Checked ? null :
									Cryptography.Encrypt (this.textBoxUserName.Text + '\n' + password, key);
							}
							pickupFolder.Metadata = this.GetRdfXmlFromListView();
							pickupFolder.WipeMetadata = this.checkBoxWipe.Checked;
							pickupFolder.RemoveSource = this.checkBoxRemoveSource.Checked;
							// Index 0 is the Enabled entry, which the constructor adds first.
							pickupFolder.IsActive = this.comboBoxStatus.SelectedIndex == 0;
							((PickupFolderInfo) this.pickupFoldersInfo[this.oldSelection]).Changed = true;
						}
						this.accountChanged = this.curPickupFolderChanged = false;
						if (this.comboBoxFolder.SelectedIndex == -1)
						{
							this.SetRdfXmlToListView ("");
							this.checkBoxWipe.Checked = this.checkBoxRemoveSource.Checked = false;
							this.textBoxUserName.Text = this.textBoxPassword.Text = "";
							this.radioButtonLocal.Checked = true;
							this.comboBoxStatus.SelectedIndex = 0;
						}
						else if ( this.oldSelection != this.comboBoxFolder.SelectedIndex )
						{
							this.oldSelection = this.comboBoxFolder.SelectedIndex;
							pickupFolder = ((PickupFolderInfo) this.pickupFoldersInfo[this.comboBoxFolder.SelectedIndex]).PickupFolder;
							if ( this.peer != null )
							{
								this.SetRdfXmlToListView (pickupFolder.Metadata);
							}
							// Network folders must log on with an account: local system is
							// disabled, and an empty account is replaced by an encrypted newline
							// (empty username and password) so the this-account branch below is
							// shown.
							this.radioButtonLocal.Enabled = !Win.Shell.API.PathIsNetworkPath(pickupFolder.Folder);
							this.radioButtonThis.Enabled = !this.radioButtonLocal.Enabled;
							if ( !this.radioButtonLocal.Enabled )
							{
								if (pickupFolder.Account == null || pickupFolder.Account == "")
								{
									pickupFolder.Account = Cryptography.Encrypt("\n", key);
								}
							}
							if ( pickupFolder.Account == null || pickupFolder.Account == "" )
							{
								this.radioButtonLocal.Checked = true;
								this.textBoxUserName.Text = this.textBoxPassword.Text = "";
							}
							else
							{
								this.radioButtonThis.Checked = true;
								string[] strAccount = Cryptography.Decrypt(pickupFolder.Account, key).Split('\n');
								this.textBoxUserName.Text = strAccount[0];
								// The mask is shown only when a password may exist. Example: the
								// newline placeholder decrypts to two empty parts, so the password
								// box stays blank.
								if ((strAccount.Length < 2) || ((strAccount[0] == "") && (strAccount[1] == "")))
								{
									this.textBoxPassword.Text = "";
								}
								else
								{
									this.textBoxPassword.Text = "********";
								}
							}
							this.checkBoxWipe.Checked = pickupFolder.WipeMetadata;
							this.checkBoxRemoveSource.Checked = pickupFolder.RemoveSource;
							this.comboBoxStatus.SelectedIndex = pickupFolder.IsActive ? 0 : 1;
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show (ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
						this.internalChange = false;
						return false;
					}
				}
				this.internalChange = false;
				return true;
			}

			/// <summary>
			/// Builds RDF with one statement on subject 0 per item row whose Tag is
			/// "schema:property" and whose value is non-empty; the predicate is the schema's URN
			/// followed by the property ID.
			/// </summary>
			private string GetRdfXmlFromListView()
			{
				RDF rdf = new RDF();
				PropertyListView.Item itemData;
				string itemValue;
				string[] strItemTag;
				foreach (ListViewItem item in this.listViewClassification.Items)
				{
					itemData = (PropertyListView.Item)item.Tag;
					if (itemData.RowType == PropertyListView.RowType.Item && itemData.Tag != null)
					{
						itemValue = this.listViewClassification.GetItemValue (item);
						if (itemValue != null && itemValue != "")
						{
							try
							{
								strItemTag = itemData.Tag.ToString().Split (':');
								// The current-user access level label is left out of the metadata;
								// any other access level name is stored as its numeric level.
								if (strItemTag[0] == "EDMS" && strItemTag[1] == "AccessLevel")
								{
									if (itemValue == RC.Labels.CurrentUserAccessLevel)
									{
										continue;
									}
									itemValue = this.peer.AccessLevels.Get (itemValue).Level.ToString();
								}
								// A failure on one item, such as an unknown schema ID or access
								// level name, skips that item and keeps the rest.
								rdf.SetStatement (0, this.schemasUrn[strItemTag[0]] + strItemTag[1], itemValue);
							}
							catch
							{
							}
						}
					}
				}
				return rdf.Xml;
			}

			/// <summary>
			/// Empty or unparsable metadata leaves the RDF empty, so every property value is
			/// cleared.
			/// </summary>
			private void SetRdfXmlToListView (string metadata)
			{
				RDF rdf = new RDF();
				try
				{
					if ( metadata != null && metadata != "" )
					{
						rdf.Xml = metadata;
					}
				}
				catch
				{
				}
				PropertyListView.Item itemData;
				string[] strItemTag;
				string itemValue;
				int i;
				foreach (ListViewItem item in this.listViewClassification.Items)
				{
					itemData = (PropertyListView.Item)item.Tag;
					if (itemData.RowType == PropertyListView.RowType.Item && itemData.Tag != null)
					{
						strItemTag = itemData.Tag.ToString().Split (':');
						itemValue = rdf.GetObject(0, this.schemasUrn[strItemTag[0]] + strItemTag[1]);
						if (itemValue != null && itemValue != "")
						{
							if (strItemTag[0] == "EDMS" && strItemTag[1] == "AccessLevel")
							{
								// A stored level is capped at the last access level index, and a
								// non-numeric value falls back to that index. Example: with 3
								// levels, "7" gives min(2, 7) = 2 and shows Get(2)'s name.
								i = this.peer.AccessLevels.Enum().Count-1;
								try
								{
									i = System.Math.Min (i, System.Convert.ToInt32 (itemValue));
								}
								catch
								{
								}
								itemValue = this.peer.AccessLevels.Get(i).Name;
							}
							this.listViewClassification.SetItemValue (item.Index, itemValue);
						}
						else if (strItemTag[0] != "EDMS" || strItemTag[1] != "AccessLevel"
								)
						{
							this.listViewClassification.SetItemValue (item.Index, "");
						}
						else if ( Options.Get(eOption.NewDocumentInheritMyAccessLevel) )
						{
							this.listViewClassification.SetItemValue (item.Index, RC.Labels.CurrentUserAccessLevel);
						}
						else
						{
							this.listViewClassification.SetItemValue (item.Index, this.peer.AccessLevels.Get(0).Name);
							this.Changed = true;
						}
						this.listViewClassification.SetItemChanged (item.Index, this.changed);
					}
				}
			}

			/// <summary>
			/// Keeps enabled schemas that are EDMS or of business type, orders them and their
			/// properties by display order, and adds a category header plus one row per property.
			/// </summary>
			public void InitlistViewClassification ()
			{
				Enumerator eSchema = this.peer.Schemas.Enum ();
				ArrayList filteredSchemas = new ArrayList();
				Hashtable filterSchemasMark = new Hashtable();
				this.schemasUrn = new Hashtable();
				while (eSchema.MoveNext())
				{
					Schema schema = (Schema) eSchema.Current;
					if ( schema.Enable && (schema.ID == "EDMS" || schema.Type == eSchemaType.Business) )
					{
						if ( !this.schemasUrn.Contains (schema.ID) )
						{
							this.schemasUrn[schema.ID] = schema.Urn;
						}
						filteredSchemas.Add (schema);
					}
				}
				Cursor.Current = Cursors.WaitCursor;
				int schemaCount = filteredSchemas.Count;
				Schema[] schemas = new Schema[schemaCount];
				int[] schemaOrders = new int[schemaCount];
				this.listViewClassification.Items.Clear();
				int i = 0;
				foreach (Schema schema in filteredSchemas)
				{
					schemas[i] = schema;
					// EDMS sorts by 200; a schema with no display order (-1) gets 100 plus its
					// one-based position, since i is already incremented. Example: A(-1), EDMS,
					// B(5) give 101, 200, 5, sorted B, A, EDMS.
					schemaOrders[i++] = schema.ID == "EDMS" ? 200 
						: schema.DisplayOrder == -1 ? 100 + i : schema.DisplayOrder;
				}
				if ( schemaCount > 0 )
				{
					try
					{
						// Calc commons
						ArrayList assignedCommons = new ArrayList();
						// Collects "Common:" tags for properties that have an assigned common;
						// rows whose Tag matches one of these are made read-only below.
						if ( this.peer.Schemas.Common.Enable )
						{
							for (i=0; i<schemaCount; i++)
							{
								foreach (string prop in schemas[i].EnumProps().GetArrayList())
								{
									Schema.PropSpec propSpec = schemas[i].GetProp(prop);
									if (propSpec.ID == "")
									{
										continue;
									}
									string common = this.peer.Schemas.Common.FindAssignedCommon (schemas[i].ID, propSpec.ID);
									string assignedPropName;
									if(common != null)
									{
										assignedPropName = common;
										assignedCommons.Add ("Common:" + assignedPropName);
									}
								}
							}
						}
						// should sort filteredSchemas according to the displayOrder
						Array.Sort (schemaOrders, schemas);
						for (i=0; i<schemaCount; i++)
						{
							Schema schema = schemas[i];
							string srtPropNamePrefix = schema.FullDisplayName ? schema.Label + ":" : "";
							bool categoryCreated = false;
							Enumerator schemaProps = schema.EnumProps();
							int propCount = schemaProps.GetArrayList().Count;
							Schema.PropSpec[] propSpecs = new Schema.PropSpec[propCount];
							int[] orders = new int[propCount];
							int j = 0;
							foreach (string prop in schemaProps.GetArrayList())
							{
								Schema.PropSpec propSpec = schema.GetProp(prop);
								// Properties with an assigned common are skipped, so propSpecs may
								// hold fewer than propCount entries; only the first j are sorted
								// and shown.
								if (this.peer.Schemas.Common.Enable && this.peer.Schemas.Common.FindAssignedCommon (schema.ID, prop) != null)
								{
									continue; // skip all props having assigned commons
								}
								propSpecs[j] = propSpec;
								// Same ordering rule as schemas: no display order gives 100 plus
								// the one-based position.
								orders[j++] = propSpec.DisplayOrder == -1 ? 100 + j : propSpec.DisplayOrder;
							}
							Array.Sort (orders, propSpecs, 0, j);
							propCount = j;
							for (j=0; j<propCount; j++)
							{
								Schema.PropSpec propSpec = propSpecs[j];
								PropertyListView.Item item = new PropertyListView.Item(
									srtPropNamePrefix + propSpec.Label, "");
								item.Tag = schema.ID + ':' + propSpec.ID;
								this.listViewClassification.SetItemData(item, (PropertyListView.DataType)propSpec.Type,
									propSpec.IsReadonly || assignedCommons.Contains(item.Tag) , propSpec.IsMandatory);
								if (schema.ID == "EDMS")
								{
									// The access level row becomes a drop-down of access level
									// names when the edition supports that feature.
									if (propSpec.ID == "AccessLevel" && Core.Edition.Support(eFeature.AccessLevels2))
									{
										item.ControlType = PropertyListView.ControlType.DropDownList;
										item.DataType = PropertyListView.DataType.Text;
										item.Values = new ArrayList();
										foreach (Core.AccessLevel accessLevel in peer.AccessLevels.Enum())
										{
											item.Values.Add (accessLevel.Name);
										}
									}
								}
								// The header is added before a schema's first row, so schemas with
								// no shown properties get none.
								if (!categoryCreated)
								{
									categoryCreated = true;
									this.listViewClassification.AddCategory (schema.Label);
								}
								this.listViewClassification.AddItem (item);
							}
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				if ( this.listViewClassification.Items.Count > 0 )
				{
					this.listViewClassification.AddLine (PropertyListView.RowType.BlankLine, "");
				}
				Cursor.Current = Cursors.Default;
			}

			/// <summary>
			/// The classification tab, the tab control and Remove are available only with a peer
			/// and at least one folder; Add needs only a peer.
			/// </summary>
			private void UpdateUI()
			{
				bool vis = (this.peer != null) && (this.comboBoxFolder.Items.Count > 0);
				if (vis && !this.tabControl.TabPages.Contains(this.tabPageClassification))
				{
					this.tabControl.TabPages.Add(this.tabPageClassification);
				}
				if (!vis && this.tabControl.TabPages.Contains(this.tabPageClassification))
				{
					this.tabControl.TabPages.Remove(this.tabPageClassification);
				}
				this.buttonRemoveFolder.Enabled = this.tabControl.Enabled =  vis;
				if (!vis)
				{
					this.tabControl.SelectedIndex = 0;
				}
				this.buttonAddFolder.Enabled = this.peer != null;
			}

			/// <summary>
			/// Fills an item's predefined values once, on first request, with the distinct values
			/// stored for that property across documents; the query binds the schema ID as prefix
			/// to the schema URN and reads column 1 of each result row. Errors leave the list as
			/// built so far.
			/// </summary>
			private void listViewClassification_OnPreDefinedValuesRequired (System.Object sender)
			{
				try
				{
					PropertyListView.Item item = sender as PropertyListView.Item;
					if(item.Values == null)
					{
						string[] strItemTag = item.Tag.ToString().Split(':');
						string schemaUrn = this.peer.Schemas.Get (strItemTag[0]).Urn;
						item.Values = new ArrayList();
						string searchCmd = "Select DISTINCT ?A1 From *  Where  (?X, <{0}:{1}>, ?A1) Using {0} for <{2}>";
						string strSearch = string.Format (searchCmd, strItemTag[0], strItemTag[1], schemaUrn);
						RDF rdf = this.peer.Documents.Search (strSearch, null);
						foreach (System.Data.DataRow rw in rdf.DataTable.Rows)
						{
							item.Values.Add (rw[1]); 
						}
					}
				}
				catch
				{
				}
			}

			/// <summary>
			/// Clearing the accept and cancel buttons lets Enter and Escape reach the list view's
			/// editor instead of closing the dialog; Leave restores them.
			/// </summary>
			private void listViewClassification_Enter(object sender, System.EventArgs e)
			{
				this.CancelButton = this.AcceptButton = null;
			}

			private void listViewClassification_Leave(object sender, System.EventArgs e)
			{
				this.AcceptButton = this.buttonOK;
				this.CancelButton = this.buttonCancel;
			}

			/// <summary>
			/// Handles those keys here instead: Escape closes without applying, Enter closes only
			/// when OK is enabled and Apply succeeds.
			/// </summary>
			private void listViewClassification_ThisLostFocus(object sender, KeyPressEventArgs e)
			{
				if (e.KeyChar == (char) Keys.Escape)
				{
					this.Close();
				}
				else if (e.KeyChar == (char) Keys.Enter && this.buttonOK.Enabled && this.Apply())
				{
					this.Close();
				}
			}

			private void listViewClassification_ValueChanged(object sender, System.EventArgs e)
			{
				this.Changed = true;
			}

			private void buttonOK_Click(object sender, System.EventArgs e)
			{
				if (!this.Apply())
				{
					// OK carries DialogResult.OK; resetting it to None keeps the dialog open after
					// a failed Apply.
					this.DialogResult = DialogResult.None;
				}
			}

			private bool Apply()
			{
				int si = -1;
				if ( this.comboBoxFolder.Items.Count > 0 )
				{
					// Pointing oldSelection at the current index makes UpdateData write pending
					// edits into the shown folder without reloading it.
					this.oldSelection = this.comboBoxFolder.SelectedIndex;
					this.UpdateData();
				}
				try
				{
					this.Cursor = Cursors.WaitCursor;
					if (this.Changed)
					{
						this.config.PickupFolders = this.config.PickupFolders;
						if (this.addOrRemove)
						{
							foreach (LansaRel.Util.PickupFolder folder in this.removedPickupFolders)
							{
								folder.Remove();
							}
						}
						foreach (PickupFolderInfo pickupFolderInfo in this.pickupFoldersInfo)
						{
							if (pickupFolderInfo.Changed)
							{
								// si remembers the last folder being saved so the catch block can
								// select it after a failure.
								si = this.comboBoxFolder.FindStringExact (pickupFolderInfo.Path);
								// The connection is checked before Save, so a folder whose
								// connection fails is not saved.
								this.CheckAccountConnection (pickupFolderInfo.Path, pickupFolderInfo.PickupFolder.Account);
								pickupFolderInfo.PickupFolder.Save();
							}
						}
						ArrayList folders = new ArrayList();
						foreach (PickupFolderInfo pickupFolderInfo in this.pickupFoldersInfo)
						{
							// The configuration receives every remaining folder as path and
							// encrypted account, replacing the previous list.
							folders.Add(new DictionaryEntry (pickupFolderInfo.Path, pickupFolderInfo.PickupFolder.Account));
						}
						this.config.PickupFolders = folders;
						if (MessageBox.Show(RC.Messages.RestartPickupService, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == 
							DialogResult.Yes)
						{
							this.ServicesController.Restart(Core.ApplicationInstances.eServiceType.PickupUser, this.peer.Name);
						}
					}
				}
				catch (Exception ex)
				{
					this.Cursor = Cursors.Default;
					MessageBox.Show (ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
					// With oldSelection -1, the UpdateData raised by changing the selection loads
					// that folder rather than writing the form into it; si is -1 when no changed
					// folder was reached.
					this.oldSelection = -1;
					this.comboBoxFolder.SelectedIndex = si;
					return false;
				}
				this.Cursor = Cursors.Default;
				return true;
			}

			private void account_Changed(object sender, System.EventArgs e)
			{
				if (!this.internalChange)
				{
					// Edits count only while the username is non-blank; clearing it sets both
					// flags false, which also disables OK.
					this.accountChanged = this.Changed = this.textBoxUserName.Text.Trim() != "";
				}
			}

			private void LogonType_Changed(object sender, System.EventArgs e)
			{
				if (!this.internalChange)
				{
					// Choosing local system always counts as a change; choosing this account
					// counts only with a non-blank username. The credential fields are enabled
					// outside the internalChange check, so loading a folder updates them too.
					this.accountChanged = this.Changed = this.radioButtonLocal.Checked || this.textBoxUserName.Text.Trim() != "";
				}
				this.textBoxUserName.Enabled = this.labelUserName.Enabled = this.textBoxPassword.Enabled = 
          this.labelPassword.Enabled = this.radioButtonThis.Checked;
			}

			/// <summary>
			/// Pairs a PickupFolder with its path in comboBoxFolder; Changed starts true for added
			/// folders and is set by UpdateData when form edits are written, and Apply saves only
			/// entries with it set.
			/// </summary>
			class PickupFolderInfo
			{
				public PickupFolderInfo (Util.PickupFolder pickUpFolder, string path, bool isNew)
				{
					this.PickupFolder = pickUpFolder;
					this.Path = path;
					this.Changed = isNew;
				}
				public bool Changed;
				public string Path;
				public Util.PickupFolder PickupFolder;
			}
		}
}
