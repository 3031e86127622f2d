/*
 * Shows the extraction options and the per-folder rules, and saves them to the options store and
 * to the registry under Global.sFolderRegPath. On load, three options are read into the radio
 * buttons and checkboxes, and every control handler turns the Apply button on. The folder tree is
 * filled the first time its tab is opened. When the selection leaves a node, the rule being edited
 * is stored in Rules, and when a node is selected, its stored rule (if any) is loaded into
 * folderoption. Apply, which OK also runs, saves the pending edit, and ApplyChanges then writes
 * the options and every stored rule and empties Rules.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Controls;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace LansaRel.MSOutlook
{
	/// <summary>
	/// Options dialog.
	/// </summary>
	public partial class OptionsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button applyBtn;
		private System.Windows.Forms.Button cancelBtn;
		private System.Windows.Forms.Button okBtn;
		private System.Windows.Forms.CheckBox Delete_checkBox;
		public System.Windows.Forms.RadioButton radioButtonManualy;
		public System.Windows.Forms.RadioButton radioButtonMoveToLansaRelFolder;
		private System.Windows.Forms.CheckBox DisplayConfirmChckBox;
		private System.Windows.Forms.PictureBox IconPictureBox;
		private System.Windows.Forms.Label ExchangePageBody;
		private System.Windows.Forms.TabPage tabPageExchangeDocument;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageCLassification;
		private CriteriaControlEx folderoption;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.TreeView foldersTreeView;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Label ClassificationBody;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Rules edited but not yet written, keyed by folder ID (the node Tag or
		/// folderoption.folderID), each value a Rule. BeforeSelect and applyBtn_Click fill it, and
		/// ApplyChanges empties it.
		/// </summary>
		private Hashtable Rules = new Hashtable();

		public OptionsForm()
		{
			InitializeComponent();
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.applyBtn = new System.Windows.Forms.Button();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.okBtn = new System.Windows.Forms.Button();
			this.Delete_checkBox = new System.Windows.Forms.CheckBox();
			this.radioButtonManualy = new System.Windows.Forms.RadioButton();
			this.radioButtonMoveToLansaRelFolder = new System.Windows.Forms.RadioButton();
			this.DisplayConfirmChckBox = new System.Windows.Forms.CheckBox();
			this.ExchangePageBody = new System.Windows.Forms.Label();
			this.IconPictureBox = new System.Windows.Forms.PictureBox();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageExchangeDocument = new System.Windows.Forms.TabPage();
			this.tabPageCLassification = new System.Windows.Forms.TabPage();
			this.foldersTreeView = new System.Windows.Forms.TreeView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.folderoption = new CriteriaControlEx();
			this.ClassificationBody = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.tabControl.SuspendLayout();
			this.tabPageExchangeDocument.SuspendLayout();
			this.tabPageCLassification.SuspendLayout();
			this.SuspendLayout();
			// 
			// applyBtn
			// 
			this.applyBtn.Location = new System.Drawing.Point(314, 392);
			this.applyBtn.Name = "applyBtn";
			this.applyBtn.TabIndex = 3;
			this.applyBtn.Text = "applyBtn";
			this.applyBtn.Click += new System.EventHandler(this.applyBtn_Click);
			// 
			// cancelBtn
			// 
			this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelBtn.Location = new System.Drawing.Point(226, 392);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.TabIndex = 2;
			this.cancelBtn.Text = "cancelBtn";
			// 
			// okBtn
			// 
			this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okBtn.Location = new System.Drawing.Point(138, 392);
			this.okBtn.Name = "okBtn";
			this.okBtn.TabIndex = 1;
			this.okBtn.Text = "okBtn";
			this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
			// 
			// Delete_checkBox
			// 
			this.Delete_checkBox.Location = new System.Drawing.Point(81, 108);
			this.Delete_checkBox.Name = "Delete_checkBox";
			this.Delete_checkBox.Size = new System.Drawing.Size(247, 16);
			this.Delete_checkBox.TabIndex = 2;
			this.Delete_checkBox.Text = "Remove email message after extracting";
			this.Delete_checkBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// radioButtonManualy
			// 
			this.radioButtonManualy.Location = new System.Drawing.Point(65, 174);
			this.radioButtonManualy.Name = "radioButtonManualy";
			this.radioButtonManualy.Size = new System.Drawing.Size(263, 16);
			this.radioButtonManualy.TabIndex = 4;
			this.radioButtonManualy.Text = "I would like to manage extracting myself";
			this.radioButtonManualy.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// radioButtonMoveToLansaRelFolder
			// 
			this.radioButtonMoveToLansaRelFolder.Location = new System.Drawing.Point(65, 74);
			this.radioButtonMoveToLansaRelFolder.Name = "radioButtonMoveToLansaRelFolder";
			this.radioButtonMoveToLansaRelFolder.Size = new System.Drawing.Size(271, 16);
			this.radioButtonMoveToLansaRelFolder.TabIndex = 1;
			this.radioButtonMoveToLansaRelFolder.Text = "Allow LansaRel to automatically extract";
			this.radioButtonMoveToLansaRelFolder.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// DisplayConfirmChckBox
			// 
			this.DisplayConfirmChckBox.Location = new System.Drawing.Point(81, 134);
			this.DisplayConfirmChckBox.Name = "DisplayConfirmChckBox";
			this.DisplayConfirmChckBox.Size = new System.Drawing.Size(247, 16);
			this.DisplayConfirmChckBox.TabIndex = 3;
			this.DisplayConfirmChckBox.Text = "Display adding to LansaRel prompt";
			this.DisplayConfirmChckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// ExchangePageBody
			// 
			this.ExchangePageBody.Location = new System.Drawing.Point(65, 30);
			this.ExchangePageBody.Name = "ExchangePageBody";
			this.ExchangePageBody.Size = new System.Drawing.Size(272, 31);
			this.ExchangePageBody.TabIndex = 0;
			this.ExchangePageBody.Text = "When an email with fsdx file attachments is received:";
			// 
			// IconPictureBox
			// 
			this.IconPictureBox.Location = new System.Drawing.Point(17, 27);
			this.IconPictureBox.Name = "IconPictureBox";
			this.IconPictureBox.Size = new System.Drawing.Size(32, 32);
			this.IconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.IconPictureBox.TabIndex = 9;
			this.IconPictureBox.TabStop = false;
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageExchangeDocument);
			this.tabControl.Controls.Add(this.tabPageCLassification);
			this.tabControl.ItemSize = new System.Drawing.Size(0, 18);
			this.tabControl.Location = new System.Drawing.Point(4, 8);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(385, 376);
			this.tabControl.TabIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tabPageExchangeDocument
			// 
			this.tabPageExchangeDocument.Controls.Add(this.ExchangePageBody);
			this.tabPageExchangeDocument.Controls.Add(this.radioButtonManualy);
			this.tabPageExchangeDocument.Controls.Add(this.radioButtonMoveToLansaRelFolder);
			this.tabPageExchangeDocument.Controls.Add(this.DisplayConfirmChckBox);
			this.tabPageExchangeDocument.Controls.Add(this.Delete_checkBox);
			this.tabPageExchangeDocument.Controls.Add(this.IconPictureBox);
			this.tabPageExchangeDocument.Location = new System.Drawing.Point(4, 22);
			this.tabPageExchangeDocument.Name = "tabPageExchangeDocument";
			this.tabPageExchangeDocument.Size = new System.Drawing.Size(377, 350);
			this.tabPageExchangeDocument.TabIndex = 0;
			this.tabPageExchangeDocument.Text = "Exchange Document";
			// 
			// tabPageCLassification
			// 
			this.tabPageCLassification.Controls.Add(this.foldersTreeView);
			this.tabPageCLassification.Controls.Add(this.folderoption);
			this.tabPageCLassification.Controls.Add(this.ClassificationBody);
			this.tabPageCLassification.Location = new System.Drawing.Point(4, 22);
			this.tabPageCLassification.Name = "tabPageCLassification";
			this.tabPageCLassification.Size = new System.Drawing.Size(377, 350);
			this.tabPageCLassification.TabIndex = 1;
			this.tabPageCLassification.Text = "Folder Rules";
			// 
			// foldersTreeView
			// 
			this.foldersTreeView.HideSelection = false;
			this.foldersTreeView.ImageList = this.imageList;
			this.foldersTreeView.Location = new System.Drawing.Point(14, 33);
			this.foldersTreeView.Name = "foldersTreeView";
			this.foldersTreeView.Size = new System.Drawing.Size(346, 100);
			this.foldersTreeView.Sorted = true;
			this.foldersTreeView.TabIndex = 1;
			this.foldersTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.foldersTreeView_AfterSelect);
			this.foldersTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.foldersTreeView_BeforeSelect);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// folderoption
			// 
			this.folderoption.AutoScroll = true;
			this.folderoption.BackColor = System.Drawing.SystemColors.Control;
			this.folderoption.Changed = false;
			this.folderoption.Location = new System.Drawing.Point(14, 139);
			this.folderoption.Name = "folderoption";
			this.folderoption.Size = new System.Drawing.Size(346, 192);
			this.folderoption.TabIndex = 2;
			this.folderoption.ValueChanged += new System.EventHandler(this.folderoption_ValueChanged);
			// 
			// ClassificationBody
			// 
			this.ClassificationBody.Location = new System.Drawing.Point(14, 15);
			this.ClassificationBody.Name = "ClassificationBody";
			this.ClassificationBody.Size = new System.Drawing.Size(346, 18);
			this.ClassificationBody.TabIndex = 0;
			this.ClassificationBody.Text = "&Select folder and specify action related to this folder";
			this.ClassificationBody.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// OptionsForm
			// 
			this.AcceptButton = this.okBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelBtn;
			this.ClientSize = new System.Drawing.Size(394, 427);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.okBtn);
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.applyBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.FSPeers_Load);
			this.tabControl.ResumeLayout(false);
			this.tabPageExchangeDocument.ResumeLayout(false);
			this.tabPageCLassification.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The chained assignment copies ManualExtract into the manual radio and its negation into
		/// the auto radio and both checkboxes' Enabled. For example, true gives manual checked,
		/// auto unchecked and both checkboxes disabled.
		/// </summary>
		private void FSPeers_Load(object sender, System.EventArgs e)
		{
			Delete_checkBox.Enabled = DisplayConfirmChckBox.Enabled = radioButtonMoveToLansaRelFolder.Checked =
				!(radioButtonManualy.Checked = Options.Get(eOption.ManualExtract));
			Delete_checkBox.Checked = Options.Get(eOption.RemoveAfterExtract);
			DisplayConfirmChckBox.Checked = Options.Get(eOption.AddMailConfirm);
			// The Checked assignments above fire the wired CheckedChanged handlers, which turn
			// Apply on. Apply is turned off after them so a freshly opened dialog shows no pending
			// change.
			applyBtn.Enabled = false;

			Text = RC.OptionsDialog.Title;
			try
			{
				// If the icon file fails to load, the exception is swallowed and the picture box
				// stays empty. The colour of pixel (1,1) becomes the transparent background.
				System.Drawing.Image image = System.Drawing.Image.FromFile(Core.Environment.Path.Icon+"InTrayFull.ico");
				Bitmap bitimage = new Bitmap(image, 32, 32);
				bitimage.MakeTransparent(bitimage.GetPixel(1, 1));
				IconPictureBox.Image = bitimage;
			}
			catch{}
			tabPageExchangeDocument.Text = RC.OptionsDialog.ExchangeTitle;
			ExchangePageBody.Text = RC.OptionsDialog.ExchangeBody;
			radioButtonMoveToLansaRelFolder.Text = RC.OptionsDialog.AutoExtract;
			Delete_checkBox.Text = RC.OptionsDialog.DeleteMail;
			radioButtonManualy.Text = RC.OptionsDialog.ManualExtract;
			DisplayConfirmChckBox.Text = RC.OptionsDialog.DisplayConfirmation;
			cancelBtn.Text = RC.Labels.Cancel;
			applyBtn.Text = RC.Labels.Apply;
			okBtn.Text = RC.Labels.OK;
			tabPageCLassification.Text = RC.OptionsDialog.FolderRulesTitle;
			ClassificationBody.Text = RC.OptionsDialog.FolderRulesBody;
		}


		
		/// <summary>
		/// Saves the three options, then rewrites the registry subtree of each folder in Rules.
		/// </summary>
		private void ApplyChanges()
		{
			
			Options.Set( eOption.ManualExtract, radioButtonManualy.Checked );
			Options.Set( eOption.AddMailConfirm, DisplayConfirmChckBox.Checked );
			Options.Set( eOption.RemoveAfterExtract, Delete_checkBox.Checked );
			
			IEnumerator i = Rules.Keys.GetEnumerator();
			while(i.MoveNext())
			{
				bool rd = false;
				// If the folder key exists, its default value is reset to "0" and all its subkeys
				// are deleted, so the new rule replaces the old one rather than merging with it.
				// rd records that the key existed. Subkeys that fail to delete are skipped
				// silently.
				Microsoft.Win32.RegistryKey rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey( Global.sFolderRegPath+"\\"+(String)i.Current, true);
				if( rKey != null )
				{
					rd = true;
					rKey.SetValue("", "0");
					String[] names = rKey.GetSubKeyNames();
					rKey.Close();
					for( int j=0; j<names.Length; j++ )
					{
						try
						{
							Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(Global.sFolderRegPath+"\\"+i.Current.ToString()+"\\"+names[j]);
						}
						catch
						{
						}
					}
				}
			
				Rule r = (Rule)Rules[i.Current];
				ArrayList SpaceList = r.MsgSpaces;
				if (SpaceList != null)
				{
					for( int j=0; j<SpaceList.Count; j++ )
					{
						SpaceData sdata = (SpaceData)SpaceList[j];
						String name = sdata.Name;
						
						// One subkey per message space. Backslashes in the name become "~" because
						// backslash separates registry key levels, so "A\B" is stored as "A~B".
						Microsoft.Win32.RegistryKey pKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
							Global.sFolderRegPath+"\\"+i.Current.ToString()+"\\"+name.Replace( "\\","~") );
						if ( pKey != null )
						{
							pKey.SetValue( "", sdata.PropData );
							if(sdata.User != null)
							{
								pKey.SetValue("UserName" , sdata.User);
								// The user name is stored as given; the password goes through
								// CryptoString.Encrypt first.
								pKey.SetValue("Password" , CryptoString.Encrypt(sdata.Password));
							}
							pKey.Close();
						}
					}
				}
			
				SpaceList = r.AttSpaces;
				if (SpaceList != null)
				{
					for( int j=0; j<SpaceList.Count; j++ )
					{
						SpaceData sdata = (SpaceData)SpaceList[j];
						String name = sdata.Name;
						
						// Attachment spaces use the same layout, but a leading "." keeps them
						// apart from message spaces under the same folder key. For example, "A\B"
						// becomes ".A~B".
						Microsoft.Win32.RegistryKey pKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
							Global.sFolderRegPath+"\\"+i.Current.ToString()+"\\."+name.Replace( "\\","~") );
						if ( pKey != null )
						{
							pKey.SetValue( "", sdata.PropData );
							if(sdata.User != null)
							{
								pKey.SetValue("UserName" , sdata.User);
								pKey.SetValue("Password" , CryptoString.Encrypt(sdata.Password));
							}
							pKey.Close();
						}
					}
				}

				// DeleteOption is marked by a default value of "1", and the key is created if
				// absent. Otherwise the value stays "0" for a key that existed before, and is not
				// set for a new one.
				if(r.DeleteOption)
				{
					Microsoft.Win32.RegistryKey wKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
						Global.sFolderRegPath+"\\"+i.Current.ToString() );
					if( wKey != null )
					{
						wKey.SetValue( "", "1" );
						wKey.Close();
					}
				}
				// For a folder with no key before this save, a key now means a rule was just
				// created. The folder is then fetched from the Outlook session by ID, and an
				// ItemsClass built from its EntryID and Items is added to Global.ItemsClassList.
				if( !rd )
				{
					rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey( Global.sFolderRegPath+"\\"+i.Current.ToString());
					if( rKey != null )
					{
						rKey.Close();
						if(Global.IsOfficeXp)
						{
							Microsoft.Office.Interop.Outlook.MAPIFolder mpf = 
								((Microsoft.Office.Interop.Outlook._NameSpace)((Microsoft.Office.Interop.Outlook._Application)Connect.applicationObject).Session).GetFolderFromID((String)i.Current, System.Reflection.Missing.Value);
							ItemsClass ic = new ItemsClass(mpf.EntryID, mpf.Items);
							Global.ItemsClassList.Add(ic);
						}
						else
						{
							Outlook.MAPIFolder mpf = 
								((Outlook._NameSpace)((Outlook._Application)Connect.applicationObject).Session).GetFolderFromID((String)i.Current, System.Reflection.Missing.Value);
							ItemsClass ic = new ItemsClass(mpf.EntryID, mpf.Items);
							Global.ItemsClassList.Add(ic);
						}						
					}
				}
			}
			// Clearing means a later Apply writes only rules edited after this one.
			Rules.Clear();
		}

		/// <summary>
		/// Unassigned criteria block saving. A warning is shown, DialogResult is reset to None so
		/// an OK click does not close the form, and the folder tab is brought forward. Otherwise a
		/// pending edit goes into Rules first, and the node is shown blue when the rule has any
		/// spaces or the delete option, or in the default text colour when it is empty.
		/// </summary>
		private void applyBtn_Click(object sender, System.EventArgs e)
		{
			if (folderoption.HasUnAssignedCriteria)
			{
				MessageBox.Show(RC.FolderOption.UnAssignedCriteria, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				DialogResult = DialogResult.None;
				tabControl.SelectedTab = tabPageCLassification;
				return;
			}
			if(folderoption.Changed)
			{
				Rules[folderoption.folderID] = new Rule(folderoption.MessageSpaces, folderoption.AttachmentSpaces, folderoption.DeleteOption);
				if(folderoption.MessageSpaces == null && folderoption.AttachmentSpaces == null &&
					folderoption.DeleteOption == false)
				{
					foldersTreeView.SelectedNode.ForeColor = SystemColors.WindowText;
				}
				else
				{
					foldersTreeView.SelectedNode.ForeColor = Color.Blue;
				}
				folderoption.Changed = false;
			}

			ApplyChanges();
			applyBtn.Enabled = false;
		}

		/// <summary>
		/// okBtn's DialogResult is OK, so the form closes after this unless applyBtn_Click reset
		/// DialogResult to None.
		/// </summary>
		private void okBtn_Click(object sender, System.EventArgs e)
		{
			applyBtn_Click(sender, e);
		}

		/// <summary>
		/// Shared by both radio buttons. The two checkboxes apply only to automatic extraction, so
		/// they follow the auto radio's state.
		/// </summary>
		private void CheckedChanged(object sender, System.EventArgs e)
		{
			DisplayConfirmChckBox.Enabled = Delete_checkBox.Enabled = radioButtonMoveToLansaRelFolder.Checked;
			applyBtn.Enabled = true;
		}

		private void checkBox_CheckedChanged(object sender, System.EventArgs e)
		{
			applyBtn.Enabled = true;
		}

		private void folderoption_ValueChanged(object sender, System.EventArgs e)
		{
			applyBtn.Enabled = true;
		}

		/// <summary>
		/// A rule still pending in Rules takes priority over what InitializeFolder would load from
		/// the folder ID alone, so edits made before switching nodes are not lost.
		/// </summary>
		private void foldersTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(Rules.Contains(e.Node.Tag))
			{
				folderoption.InitializeFolder((String)e.Node.Tag,
					((Rule)Rules[e.Node.Tag]).MsgSpaces,
					((Rule)Rules[e.Node.Tag]).AttSpaces,
					((Rule)Rules[e.Node.Tag]).DeleteOption);
			}
			else
			{
				folderoption.InitializeFolder((String)e.Node.Tag);
			}
		}

		/// <summary>
		/// Runs while SelectedNode is still the node being left, so the edit is stored under that
		/// folder and that node is recoloured. Setting e.Cancel keeps the selection when criteria
		/// are unassigned.
		/// </summary>
		private void foldersTreeView_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			if (folderoption.HasUnAssignedCriteria)
			{
				MessageBox.Show(RC.FolderOption.UnAssignedCriteria, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				e.Cancel = true;
				return;
			}
			if(folderoption.Changed)
			{
				Rules[folderoption.folderID] = new Rule(folderoption.MessageSpaces, folderoption.AttachmentSpaces, folderoption.DeleteOption);
				if(folderoption.MessageSpaces == null && folderoption.AttachmentSpaces == null &&
					folderoption.DeleteOption == false)
				{
					foldersTreeView.SelectedNode.ForeColor = SystemColors.WindowText;
				}
				else
				{
					foldersTreeView.SelectedNode.ForeColor = Color.Blue;
				}
				folderoption.Changed = false;
			}
		}

		/// <summary>
		/// Work is done only on the first visit to the folder tab. Six icons are loaded from
		/// embedded resources into imageList, the tree is filled from the session's top-level
		/// folders, and a lone root is expanded. Tag is set to 1 so later visits do not add icons
		/// or nodes again.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(tabControl.SelectedTab == tabPageCLassification && tabPageCLassification.Tag == null )
			{
				imageList.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.MSOutlook.Res.ico2.ico")));
				imageList.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.MSOutlook.Res.ico3.ico")));
				imageList.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.MSOutlook.Res.ico4.ico")));
				imageList.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.MSOutlook.Res.ico7.ico")));
				imageList.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.MSOutlook.Res.ico5.ico")));
				imageList.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.MSOutlook.Res.ico6.ico")));
				if(Global.IsOfficeXp)
				{
					AddFoldersToTreeView(
						((Microsoft.Office.Interop.Outlook._NameSpace)((Microsoft.Office.Interop.Outlook._Application)Connect.applicationObject).Session).Folders,
						foldersTreeView.Nodes);
				}
				else
				{
					AddFoldersToTreeView(
						((Outlook._NameSpace)((Outlook._Application)Connect.applicationObject).Session).Folders,
						foldersTreeView.Nodes);
				}
				if(foldersTreeView.Nodes.Count == 1)
				{
					foldersTreeView.Nodes[0].Expand();
				}
				tabPageCLassification.Tag = 1;
			}
		}
	}
}
