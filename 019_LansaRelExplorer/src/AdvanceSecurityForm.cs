/*
 * A modal dialog that edits the permission entries, the inheritance flag and the owner of one or
 * more selected documents. The constructor stores the documents, their pidls and the per-actor
 * permission info, then sets the labels and window title. Load fills the permission list, and each
 * row's Tag holds a PermissionEntry. The Owner tab is filled only when it is first selected. Edits
 * change only the list and set the dirty flags. Apply writes the flagged changes to every document
 * and raises OnChangeApplied, and OK applies and then closes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using LansaRel.Core;
using LansaRel.Util;
using LansaRel.Controls;
using LansaRel.Win32;

namespace LansaRel.Explorer
{

	public class AdvanceSecurityForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Raised inside Apply after permission or inheritance changes have been written, and
		/// before the owner is set, so a later owner failure still leaves it raised.
		/// </summary>
		public event ChangeApplied OnChangeApplied;

		System.Windows.Forms.TabControl tabControlAdvcSec;

		System.Windows.Forms.Button buttonOk;

		System.Windows.Forms.Button buttonCancel;

		System.Windows.Forms.Button buttonApply;

		System.Windows.Forms.TabPage tabPagePermissions;
		System.Windows.Forms.TabPage tabPageOwner;
		private System.ComponentModel.IContainer components;

		System.Windows.Forms.Label labelTakeOwnership;
		System.Windows.Forms.TextBox textBoxCurrentOwner;
		System.Windows.Forms.Label labelChangeOwner;
		System.Windows.Forms.Label labelCurrentOwner;
		System.Windows.Forms.ColumnHeader columnHeaderName;
		System.Windows.Forms.ListView listViewOwners;
		System.Windows.Forms.ImageList imageList;

		System.Windows.Forms.CheckBox checkBoxInherit;
		System.Windows.Forms.Label labelViewMoreOnformation;
		System.Windows.Forms.Label labelPermissionEntries;
		System.Windows.Forms.ListView listViewPermissionEntries;
		System.Windows.Forms.Button buttonPermAdd;
		System.Windows.Forms.Button buttonPermRemove;
		System.Windows.Forms.Button buttonPermEdit;
		System.Windows.Forms.ColumnHeader chPermType;
		System.Windows.Forms.ColumnHeader chPermName;
		System.Windows.Forms.ColumnHeader chPermission;
		System.Windows.Forms.ColumnHeader chInherited;

		/// <summary>
		/// The first pidl decides IsFolder, the root name and the folder display name;
		/// SetOwnerTabPage compares owner counts against the array's length.
		/// </summary>
		nint[] pidls;
		/// <summary>
		/// Holds SecurityPage.ActorInfs items, each with an explicit allow and deny mask and an
		/// inherited allow and deny mask.
		/// </summary>
		ArrayList actorsPermissionsInfo;
		EPeer ePeer;
		string docsName;
		string rootName;

		/// <summary>
		/// True when the first document passes CheckPermission for ChangePermission. Together with
		/// allowChangePermission it enables Add and the inherit checkbox; on its own it gates
		/// Remove.
		/// </summary>
		bool hasChangePermmision;
		bool allowChangePermission;
		/// <summary>
		/// Dirty flags: Load clears them, edits set them, and a successful Apply button click
		/// clears them again. Apply writes only the parts whose flag is set.
		/// </summary>
		bool permissionsChanged, inheritChanged, ownerChanged;

		/// <summary>
		/// IsOwnerFill makes SetOwnerTabPage run at most once.
		/// </summary>
		bool IsOwnerFill, IsMultiple, IsFolder;
		Actor currentOwner;

		/// <summary>
		/// The constructor replaces this list. Every write in Apply loops over all of its
		/// documents, while reads use only its first element.
		/// </summary>
		ArrayList documents = new System.Collections.ArrayList();

		#region Properties

		nint pidl
		{
			get
			{
				return pidls[0];
			}
		}

		/// <summary>
		/// The first document stands in for the whole selection for the permission check, the
		/// inherit state, the owner, and the list of actors cleared in Apply.
		/// </summary>
		Document document
		{
			get
			{
				return (Document) documents[0];
			}
		}

		/// <summary>
		/// Set by each successful Apply and never reset, so Applied reports whether any Apply
		/// succeeded while the dialog was open.
		/// </summary>
		bool applied;
		public bool Applied
		{
			get
			{
				return applied;
			}
		}

		#endregion

		#region GetHasPermission

		/// <summary>
		/// CheckPermission signals a refusal by throwing, so any exception counts as not having the
		/// permission.
		/// </summary>
		private bool HasPermission(ePermission prms)
		{
			try
			{
				document.CheckPermission(prms);
				return true;
			}
			catch
			{
			}
			return false;
		}
		
		#endregion

		#region LastEditedEntryIndex

		/// <summary>
		/// Write-only. It replaces the selection with the item at the given index, which raises
		/// SelectedIndexChanged and so refreshes the Edit and Remove buttons. An index outside the
		/// list throws.
		/// </summary>
		int LastEditedEntryIndex
		{
			set
			{
				this.listViewPermissionEntries.SelectedItems.Clear();
				this.listViewPermissionEntries.Items[value].Selected = true;
			}
		}

		#endregion

		#region Constructors
		/// <summary>
		/// RemovePermissionEntry appends every non-inherited entry it removes to this list.
		/// </summary>
		ArrayList removedEntryList = new ArrayList();
		/// <summary>
		/// InitializeComponent must run before any control is touched. The three icons are added in
		/// a fixed order, user = 0, group = 1, unknown = 2, and SetOwnerTabPage relies on those
		/// indexes.
		/// </summary>
		public AdvanceSecurityForm(EPeer ePeer, ArrayList documents, nint[] pidls, ArrayList actorsPermissionsInfo, bool allowChangePermission)
		{
			this.ePeer = ePeer;
			this.documents = documents;
			this.pidls = pidls;
			this.actorsPermissionsInfo = actorsPermissionsInfo;
			this.allowChangePermission = allowChangePermission;

			this.IsMultiple = pidls.Length > 1;
			PIDLDATA aData = PIDLManager.GetPIDLData(pidls[0]);
			this.IsFolder = aData.IsFolder;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.listViewPermissionEntries.Columns[0].Text = RC.Labels.Type;
			this.listViewPermissionEntries.Columns[1].Text = RC.Labels.Name;
			this.listViewPermissionEntries.Columns[2].Text = RC.AdvanceSecurityDialog.Permission;
			this.listViewPermissionEntries.Columns[3].Text = RC.AdvanceSecurityDialog.InheritedFrom;

			imageList.Images.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "User.ico")); 
			imageList.Images.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "Group.ico")); 
			imageList.Images.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "UnknownUser.ico")); 

			LoadFromRC();

			// A folder takes its name from the pidl data. Several documents show the first name
			// plus ", ...", for example "a.txt, ...". A single document shows its own name.
			this.docsName = this.IsFolder ? PIDLManager.GetPIDLData(this.pidl).Name : this.IsMultiple ? this.document.Name + ", ..." : this.document.Name;
			// This text fills the Inherited From column for inherited rows. Peer index 0 shows the
			// document space label; any other peer shows its display name.
			this.rootName = aData.PeerIdx == 0 ? RC.MainLayout.DocumentSpace : ePeer.DisplayName;
			this.Text = RC.AdvanceSecurityDialog.Title + this.docsName;
		}

		#endregion

		#region Dispose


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

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Add, Edit, Remove and the inherit checkbox start disabled and are enabled later from the
		/// selection and permission state. OK has DialogResult.None, so the form closes only
		/// through buttonOk_Click after Apply succeeds, while Cancel closes without applying.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tabControlAdvcSec = new System.Windows.Forms.TabControl();
			this.tabPagePermissions = new System.Windows.Forms.TabPage();
			this.buttonPermEdit = new System.Windows.Forms.Button();
			this.buttonPermRemove = new System.Windows.Forms.Button();
			this.buttonPermAdd = new System.Windows.Forms.Button();
			this.listViewPermissionEntries = new System.Windows.Forms.ListView();
			this.chPermType = new System.Windows.Forms.ColumnHeader();
			this.chPermName = new System.Windows.Forms.ColumnHeader();
			this.chPermission = new System.Windows.Forms.ColumnHeader();
			this.chInherited = new System.Windows.Forms.ColumnHeader();
			this.labelPermissionEntries = new System.Windows.Forms.Label();
			this.labelViewMoreOnformation = new System.Windows.Forms.Label();
			this.checkBoxInherit = new System.Windows.Forms.CheckBox();
			this.tabPageOwner = new System.Windows.Forms.TabPage();
			this.listViewOwners = new System.Windows.Forms.ListView();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.textBoxCurrentOwner = new System.Windows.Forms.TextBox();
			this.labelChangeOwner = new System.Windows.Forms.Label();
			this.labelCurrentOwner = new System.Windows.Forms.Label();
			this.labelTakeOwnership = new System.Windows.Forms.Label();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonApply = new System.Windows.Forms.Button();
			this.tabControlAdvcSec.SuspendLayout();
			this.tabPagePermissions.SuspendLayout();
			this.tabPageOwner.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControlAdvcSec
			// 
			this.tabControlAdvcSec.Controls.Add(this.tabPagePermissions);
			this.tabControlAdvcSec.Controls.Add(this.tabPageOwner);
			this.tabControlAdvcSec.Location = new System.Drawing.Point(6, 8);
			this.tabControlAdvcSec.Name = "tabControlAdvcSec";
			this.tabControlAdvcSec.SelectedIndex = 0;
			this.tabControlAdvcSec.Size = new System.Drawing.Size(532, 400);
			this.tabControlAdvcSec.TabIndex = 0;
			this.tabControlAdvcSec.SelectedIndexChanged += new System.EventHandler(this.tabControlAdvcSec_SelectedIndexChanged);
			// 
			// tabPagePermissions
			// 
			this.tabPagePermissions.Controls.Add(this.buttonPermEdit);
			this.tabPagePermissions.Controls.Add(this.buttonPermRemove);
			this.tabPagePermissions.Controls.Add(this.buttonPermAdd);
			this.tabPagePermissions.Controls.Add(this.listViewPermissionEntries);
			this.tabPagePermissions.Controls.Add(this.labelPermissionEntries);
			this.tabPagePermissions.Controls.Add(this.labelViewMoreOnformation);
			this.tabPagePermissions.Controls.Add(this.checkBoxInherit);
			this.tabPagePermissions.Location = new System.Drawing.Point(4, 22);
			this.tabPagePermissions.Name = "tabPagePermissions";
			this.tabPagePermissions.Size = new System.Drawing.Size(524, 374);
			this.tabPagePermissions.TabIndex = 0;
			this.tabPagePermissions.Text = "Permissions";
			// 
			// buttonPermEdit
			// 
			this.buttonPermEdit.Enabled = false;
			this.buttonPermEdit.Location = new System.Drawing.Point(93, 237);
			this.buttonPermEdit.Name = "buttonPermEdit";
			this.buttonPermEdit.TabIndex = 4;
			this.buttonPermEdit.Text = "Edit";
			this.buttonPermEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonPermEdit.Click += new System.EventHandler(this.buttonPermEdit_Click);
			// 
			// buttonPermRemove
			// 
			this.buttonPermRemove.Enabled = false;
			this.buttonPermRemove.Location = new System.Drawing.Point(176, 237);
			this.buttonPermRemove.Name = "buttonPermRemove";
			this.buttonPermRemove.TabIndex = 5;
			this.buttonPermRemove.Text = "Remove";
			this.buttonPermRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonPermRemove.Click += new System.EventHandler(this.buttonPermRemove_Click);
			// 
			// buttonPermAdd
			// 
			this.buttonPermAdd.Enabled = false;
			this.buttonPermAdd.Location = new System.Drawing.Point(8, 237);
			this.buttonPermAdd.Name = "buttonPermAdd";
			this.buttonPermAdd.TabIndex = 3;
			this.buttonPermAdd.Text = "Add";
			this.buttonPermAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonPermAdd.Click += new System.EventHandler(this.buttonPermAdd_Click);
			this.listViewPermissionEntries.Columns.AddRange(new System.Windows.Forms.ColumnHeader[4] { this.chPermType, this.chPermName, this.chPermission, this.chInherited });
			this.listViewPermissionEntries.FullRowSelect = true;
			this.listViewPermissionEntries.HideSelection = false;
			this.listViewPermissionEntries.Location = new System.Drawing.Point(8, 72);
			this.listViewPermissionEntries.Name = "listViewPermissionEntries";
			this.listViewPermissionEntries.Size = new System.Drawing.Size(504, 160);
			this.listViewPermissionEntries.TabIndex = 2;
			this.listViewPermissionEntries.View = System.Windows.Forms.View.Details;
			this.listViewPermissionEntries.ItemActivate += new System.EventHandler(this.listViewPermissionEntries_ItemActivate);
			this.listViewPermissionEntries.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewPermissionEntries_KeyUp);
			this.listViewPermissionEntries.SelectedIndexChanged += new System.EventHandler(this.listViewPermissionEntries_SelectedIndexChanged);
			// 
			// chPermType
			// 
			this.chPermType.Text = "Type";
			this.chPermType.Width = 70;
			// 
			// chPermName
			// 
			this.chPermName.Text = "Name";
			this.chPermName.Width = 170;
			// 
			// chPermission
			// 
			this.chPermission.Text = "Permission";
			this.chPermission.Width = 125;
			// 
			// chInherited
			// 
			this.chInherited.Text = "Inherited From";
			this.chInherited.Width = 132;
			// 
			// labelPermissionEntries
			// 
			this.labelPermissionEntries.Location = new System.Drawing.Point(8, 48);
			this.labelPermissionEntries.Name = "labelPermissionEntries";
			this.labelPermissionEntries.Size = new System.Drawing.Size(288, 23);
			this.labelPermissionEntries.TabIndex = 1;
			this.labelPermissionEntries.Text = "label2";
			this.labelPermissionEntries.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelViewMoreOnformation
			// 
			this.labelViewMoreOnformation.Location = new System.Drawing.Point(8, 14);
			this.labelViewMoreOnformation.Name = "labelViewMoreOnformation";
			this.labelViewMoreOnformation.Size = new System.Drawing.Size(504, 23);
			this.labelViewMoreOnformation.TabIndex = 0;
			this.labelViewMoreOnformation.Text = "label1";
			// 
			// checkBoxInherit
			// 
			this.checkBoxInherit.Location = new System.Drawing.Point(8, 264);
			this.checkBoxInherit.Name = "checkBoxInherit";
			this.checkBoxInherit.Size = new System.Drawing.Size(504, 40);
			this.checkBoxInherit.TabIndex = 6;
			this.checkBoxInherit.Enabled = false;
			this.checkBoxInherit.Text = "Inherit";
			this.checkBoxInherit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			// 
			// tabPageOwner
			// 
			this.tabPageOwner.Controls.Add(this.listViewOwners);
			this.tabPageOwner.Controls.Add(this.textBoxCurrentOwner);
			this.tabPageOwner.Controls.Add(this.labelChangeOwner);
			this.tabPageOwner.Controls.Add(this.labelCurrentOwner);
			this.tabPageOwner.Controls.Add(this.labelTakeOwnership);
			this.tabPageOwner.Location = new System.Drawing.Point(4, 22);
			this.tabPageOwner.Name = "tabPageOwner";
			this.tabPageOwner.Size = new System.Drawing.Size(524, 374);
			this.tabPageOwner.TabIndex = 1;
			this.tabPageOwner.Text = "Owner";
			this.listViewOwners.Columns.AddRange(new System.Windows.Forms.ColumnHeader[1] { this.columnHeaderName });
			this.listViewOwners.HideSelection = false;
			this.listViewOwners.LargeImageList = this.imageList;
			this.listViewOwners.Location = new System.Drawing.Point(10, 114);
			this.listViewOwners.Name = "listViewOwners";
			this.listViewOwners.Size = new System.Drawing.Size(500, 182);
			this.listViewOwners.SmallImageList = this.imageList;
			this.listViewOwners.TabIndex = 4;
			this.listViewOwners.View = System.Windows.Forms.View.Details;
			this.listViewOwners.SelectedIndexChanged += new System.EventHandler(this.listViewOwners_SelectedIndexChanged);
			// 
			// columnHeaderName
			// 
			this.columnHeaderName.Text = "Name";
			this.columnHeaderName.Width = 494;
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			// 
			// textBoxCurrentOwner
			// 
			this.textBoxCurrentOwner.Location = new System.Drawing.Point(10, 64);
			this.textBoxCurrentOwner.Name = "textBoxCurrentOwner";
			this.textBoxCurrentOwner.ReadOnly = true;
			this.textBoxCurrentOwner.Size = new System.Drawing.Size(430, 20);
			this.textBoxCurrentOwner.TabIndex = 2;
			this.textBoxCurrentOwner.Text = "";
			// 
			// labelChangeOwner
			// 
			this.labelChangeOwner.Location = new System.Drawing.Point(10, 88);
			this.labelChangeOwner.Name = "labelChangeOwner";
			this.labelChangeOwner.Size = new System.Drawing.Size(216, 23);
			this.labelChangeOwner.TabIndex = 3;
			this.labelChangeOwner.Text = "label3";
			this.labelChangeOwner.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelCurrentOwner
			// 
			this.labelCurrentOwner.Location = new System.Drawing.Point(10, 40);
			this.labelCurrentOwner.Name = "labelCurrentOwner";
			this.labelCurrentOwner.Size = new System.Drawing.Size(496, 21);
			this.labelCurrentOwner.TabIndex = 1;
			this.labelCurrentOwner.Text = "label2";
			this.labelCurrentOwner.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelTakeOwnership
			// 
			this.labelTakeOwnership.Location = new System.Drawing.Point(10, 8);
			this.labelTakeOwnership.Name = "labelTakeOwnership";
			this.labelTakeOwnership.Size = new System.Drawing.Size(496, 23);
			this.labelTakeOwnership.TabIndex = 0;
			this.labelTakeOwnership.Text = "label1";
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonOk.Location = new System.Drawing.Point(295, 415);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 1;
			this.buttonOk.Text = "OK";
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(377, 415);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonApply
			// 
			this.buttonApply.Location = new System.Drawing.Point(462, 415);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.TabIndex = 3;
			this.buttonApply.Text = "Apply";
			this.buttonApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// AdvanceSecurityForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(545, 444);
			this.Controls.Add(this.buttonApply);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.tabControlAdvcSec);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AdvanceSecurityForm";
			this.Text = "AdvanceSecurity";
			this.Load += new System.EventHandler(this.AdvanceSecurityForm_Load);
			this.tabControlAdvcSec.ResumeLayout(false);
			this.tabPagePermissions.ResumeLayout(false);
			this.tabPageOwner.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Events

		#region Main Events

		private void AdvanceSecurityForm_Load(object sender, System.EventArgs e)
		{
			// The list is filled and the checkbox is set only after the flags are cleared, so
			// those initial assignments leave the dialog clean and Apply stays disabled.
			this.permissionsChanged = this.inheritChanged = this.ownerChanged = false;
			this.SetPermissionTabPage();
			this.buttonApply.Enabled = false;
		}

		private void LoadFromRC()
		{
			labelViewMoreOnformation.Text = RC.AdvanceSecurityDialog.ViewMoreOnformation;
			labelPermissionEntries.Text = RC.AdvanceSecurityDialog.PermissionEntries;
			buttonPermAdd.Text = RC.Labels.Add;
			buttonPermEdit.Text = RC.Labels.Edit;
			buttonPermRemove.Text = RC.Labels.Remove;
			checkBoxInherit.Text = RC.AdvanceSecurityDialog.InheritPermission;
			
			labelTakeOwnership.Text = RC.AdvanceSecurityDialog.TakeOwnership;
			labelCurrentOwner.Text = RC.AdvanceSecurityDialog.CurrentOwner;
			labelChangeOwner.Text = RC.AdvanceSecurityDialog.ChangeOwner;
			buttonOk.Text = RC.Labels.OK;
			buttonCancel.Text = RC.Labels.Cancel;
			buttonApply.Text = RC.Labels.Apply;
		}

		/// <summary>
		/// Owner lookups run only the first time the Owner tab is shown.
		/// </summary>
		private void tabControlAdvcSec_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(tabControlAdvcSec.TabPages[tabControlAdvcSec.SelectedIndex] == tabPageOwner && !IsOwnerFill)
			{
				SetOwnerTabPage();
				this.IsOwnerFill = true;
			}
		}

		#endregion

		#region Permissions Events

		/// <summary>
		/// Adds up to four rows per actor: explicit allow, explicit deny, inherited allow and
		/// inherited deny. AddPermissionEntry skips a zero mask. The CheckedChanged handler is
		/// attached only after Checked is set from the document, so that setting does not mark the
		/// dialog dirty. Because of this, the method must run only once.
		/// </summary>
		void SetPermissionTabPage()
		{
			this.hasChangePermmision = this.HasPermission(ePermission.ChangePermission);
			
			foreach(SecurityPage.ActorInfs inf in actorsPermissionsInfo)
			{
				this.AddPermissionEntry(true, inf.ActorID, inf.ActorFullName, false, inf.PosInf);
				this.AddPermissionEntry(false, inf.ActorID, inf.ActorFullName, false, inf.NegInf);
				this.AddPermissionEntry(true, inf.ActorID, inf.ActorFullName, true, inf.InheritPosInf);
				this.AddPermissionEntry(false, inf.ActorID, inf.ActorFullName, true, inf.InheritNegInf);
			}

			this.listViewPermissionEntries.Focus();
			// Each add selects the newest row, so selection is moved back to the first row.
			if(this.listViewPermissionEntries.Items.Count > 0)
				this.LastEditedEntryIndex = 0;

			// The inherit option is hidden for folders but is still read and written by Apply.
			this.checkBoxInherit.Visible = !this.IsFolder;
			this.buttonPermAdd.Enabled = this.checkBoxInherit.Enabled = this.hasChangePermmision && this.allowChangePermission;
			this.checkBoxInherit.Checked = this.document.InheritPermission;
			this.checkBoxInherit.CheckedChanged += new System.EventHandler(this.checkBoxInherit_CheckedChanged);
		}

		/// <summary>
		/// Checking the box only marks the dialog dirty; the inherited rows are added by Apply
		/// after writing. Unchecking with inherited rows present asks ChangeInheritForm. OK turns
		/// those rows into explicit entries, No drops them, and any other result puts the check
		/// back.
		/// </summary>
		void checkBoxInherit_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.checkBoxInherit.Checked)
				this.permissionsChanged = this.inheritChanged = this.buttonApply.Enabled = true;
			else
			{
				bool hasInherited = false;
				foreach(ListViewItem item in this.listViewPermissionEntries.Items)
					if(((PermissionEntry) item.Tag).Inherited)
					{
						hasInherited = true;
						break;
					}

				if(hasInherited)
				{
					ChangeInheritForm frm = new ChangeInheritForm(true);
					DialogResult result = frm.ShowDialog();
					if(result == DialogResult.OK || result == DialogResult.No)
					{
						// Removed entries are popped in reverse order, and each one is merged into
						// the actor's explicit rows.
						Stack  removedEntries = new Stack();
						for(int i = 0; i < this.listViewPermissionEntries.Items.Count; i++)
						{
							if(((PermissionEntry) this.listViewPermissionEntries.Items[i].Tag).Inherited)
							{
								removedEntries.Push(this.listViewPermissionEntries.Items[i].Tag);
								// The index is decremented because RemoveAt shifts the following
								// rows down one place.
								this.RemovePermissionEntry(i--);
							}
						}
						
						if(result == DialogResult.OK)
						{
							while(removedEntries.Count > 0)
							{
								PermissionEntry entry = (PermissionEntry) removedEntries.Pop();

								// An allow entry passes its mask as allow and 0 as deny, and a
								// deny entry does the reverse. The zero side adds nothing and ORs
								// nothing into an existing row.
								this.UpdateActorPermission(entry.ActorId, entry.ActorFullName, entry.Allow ? entry.Permission : 0, entry.Allow ? 0 : entry.Permission);
							}
						}
						this.permissionsChanged = this.inheritChanged = this.buttonApply.Enabled = true;
					}
					else
					{
						// The handler is detached while the check is restored so the restore does
						// not re-enter this method.
						this.checkBoxInherit.CheckedChanged -= new System.EventHandler(this.checkBoxInherit_CheckedChanged);
						this.checkBoxInherit.Checked = true;
						this.checkBoxInherit.CheckedChanged += new System.EventHandler(this.checkBoxInherit_CheckedChanged);
						return;
					}
				}
				this.permissionsChanged = this.inheritChanged = this.buttonApply.Enabled = true;
			}
		}


		/// <summary>
		/// A zero mask creates no row. Otherwise the columns are: Allow or Deny, the actor name,
		/// the permission text, and either rootName or NotInherited. The PermissionEntry in Tag is
		/// what every other method reads, and the new row becomes the selection.
		/// </summary>
		private void AddPermissionEntry(bool allow, string actorID, string actorFullName, bool inherited, int permission)
		{
			if(permission == 0)
				return;
			PermissionEntry entry = new PermissionEntry(allow, actorID, actorFullName, inherited, permission);

			ListViewItem item = new ListViewItem();
			item.Text = allow ? RC.PropertiesDialog.Allow : RC.PropertiesDialog.Deny;
			item.SubItems.Add(actorFullName);
			item.SubItems.Add(this.GetPermissionString(permission));
			item.SubItems.Add(inherited ? this.rootName : RC.AdvanceSecurityDialog.NotInherited);

			item.Tag = entry;
			this.listViewPermissionEntries.Items.Add(item);
			this.LastEditedEntryIndex = this.listViewPermissionEntries.Items.Count - 1;
		}

		/// <summary>
		/// Only a changed mask touches the row and selects it. A mask of 0 is stored and the row
		/// stays in the list.
		/// </summary>
		private void UpdatePermissionEntry(int index, int permission)
		{
			PermissionEntry entry = (PermissionEntry) this.listViewPermissionEntries.Items[index].Tag;

			if(entry.Permission != permission)
			{
				this.LastEditedEntryIndex = index;
				entry.Permission = permission;
				this.listViewPermissionEntries.Items[index].SubItems[2].Text = this.GetPermissionString(entry.Permission);
			}
		}

		/// <summary>
		/// Callers that loop by index must step back after this call, because the following rows
		/// move up.
		/// </summary>
		private void RemovePermissionEntry(int index)
		{
			if(!((PermissionEntry) this.listViewPermissionEntries.Items[index].Tag).Inherited)
				this.removedEntryList.Add(this.listViewPermissionEntries.Items[index].Tag);

			this.listViewPermissionEntries.Items.RemoveAt(index);
		}

		/// <summary>
		/// Recognised bit groups are 1023 (All), 255 (Modify), and otherwise 56 (Write) plus either
		/// 135 (ReadAndExecute) or 134 (Read). If the recognised bits p differ from the whole mask,
		/// the result is Special. For example, 190 = 56|134 gives "Write &amp; Read", 191 = 56|135
		/// gives "Write, ReadAndExecute", and 1 leaves p = 0 and gives Special.
		/// </summary>
		private string GetPermissionString(int permission)
		{
			int p = 0;
			string s = "";
			if((permission & 1023) == 1023)
			{
				p = 1023;
				s = eEnums.Get(eGeneralPermission.All);
			}
			else if((permission & 255) == 255)
			{
				p = 255;
				s = eEnums.Get(eGeneralPermission.Modify);
			}
			else
			{
				if((permission & 56) == 56)
				{
					p = 56;
					s += eEnums.Get(eGeneralPermission.Write);
				}
				
				if((permission & 135) == 135)
				{
					p |= 135;
					if(s != "")
						s += ", ";
					
					s += eEnums.Get(eGeneralPermission.ReadAndExecute);
				}
				else if((permission & 134) == 134)
				{
					p |= 134;
					if(s != "")
						s += " & ";
					
					s += eEnums.Get(eGeneralPermission.Read);
				}
			}

			if(p != permission)
				s = RC.AdvanceSecurityDialog.Special;
			
			return s;
		}

		/// <summary>
		/// When the peer is remote, the picker targets that peer's computer. The picked SID is
		/// resolved to an Actor, and the editor starts with empty masks. The dialog is marked dirty
		/// whenever an object was picked, even if the editor is then cancelled.
		/// </summary>
		private void buttonPermAdd_Click(object sender, System.EventArgs e)
		{
			DirectoryObjectPicker dlg = new DirectoryObjectPicker();
			dlg.MultiSelect = false;
			if(this.ePeer.Peer.IsRemote)
				dlg.TargetComputer = this.ePeer.Peer.Name;
			
			dlg.ShowDialog(this.Handle);

			if(dlg.SelectedObjects.Count > 0)
			{
				Actor actor = ePeer.Peer.Actors.GetInfo(((DirectoryObjectPicker.ObjectInfo) dlg.SelectedObjects[0]).SID);

				EditPermissionEntryForm enpForm = new EditPermissionEntryForm(ePeer, actor.ID, actor.FullName, 0, 0, false, this.hasChangePermmision);
				enpForm.Text = RC.PermissionEntryDialog.Title + this.docsName;

				if(enpForm.ShowDialog() == DialogResult.OK && enpForm.Changed)
					this.UpdateActorPermission(enpForm.CurActorID, enpForm.CurActorFullName, enpForm.Allow, enpForm.DisAllow);

				this.permissionsChanged = this.buttonApply.Enabled = true;
			}
		}

		private void buttonPermEdit_Click(object sender, System.EventArgs e)
		{
			// Edit is enabled only for a single selection, and ItemActivate also comes here, so
			// SelectedItems[0] is the row being edited.
			int index = this.listViewPermissionEntries.SelectedItems[0].Index;
			PermissionEntry entry = (PermissionEntry) this.listViewPermissionEntries.Items[index].Tag;
			int allow = entry.Allow ? entry.Permission : 0;
			int disAllow = entry.Allow ? 0 : entry.Permission;

			EditPermissionEntryForm enpForm = new EditPermissionEntryForm(ePeer, entry.ActorId, entry.ActorFullName, allow, disAllow, entry.Inherited, this.hasChangePermmision);
			enpForm.Text = RC.PermissionEntryDialog.Title + this.docsName;

			if(enpForm.ShowDialog() == DialogResult.OK && enpForm.Changed)
			{
				// For an inherited row only the newly added bits are kept, because the inherited
				// bits stay on their own row. For example, an inherited allow of 134 edited to 190
				// gives an explicit allow of 56.
				allow = enpForm.Inherited ? enpForm.Allow & ~allow : enpForm.Allow;
				disAllow = enpForm.Inherited ? enpForm.DisAllow & ~disAllow : enpForm.DisAllow;

				// An explicit row is removed when the actor changed or its side became 0.
				// Otherwise it is zeroed, so the OR in UpdateActorPermission replaces the old mask
				// instead of adding to it: an allow of 56 edited to 134 becomes 0 and then 134.
				if(!entry.Inherited)
				{
					if(enpForm.IsActorChanged || (entry.Allow && allow == 0) || (!entry.Allow && disAllow == 0))
						this.RemovePermissionEntry(index);
					else
						this.UpdatePermissionEntry(index, 0);
				}
				this.UpdateActorPermission(enpForm.CurActorID, enpForm.CurActorFullName, allow, disAllow);

				this.permissionsChanged = this.buttonApply.Enabled = true;
			}
		}

		private void buttonPermRemove_Click(object sender, System.EventArgs e)
		{
			// If any selected row is inherited, the user is asked once. No cancels the whole
			// removal; Yes removes only the explicit rows, and the inherited rows remain.
			foreach(ListViewItem item in this.listViewPermissionEntries.SelectedItems)
			{
				if(((PermissionEntry) item.Tag).Inherited)
				{
					if(MessageBox.Show(RC.AdvanceSecurityDialog.DeleteOtherPermission, RC.PropertiesDialog.Security, MessageBoxButtons.YesNo) != DialogResult.No)
						break;
					else
						return;
				}
			}

			int last = 0;
			for(int i = 0; i < this.listViewPermissionEntries.SelectedItems.Count; i++)
			{
				if(!((PermissionEntry) this.listViewPermissionEntries.SelectedItems[i].Tag).Inherited)
				{
					// Removing a row also drops it from SelectedItems, so i is decremented. last
					// keeps the index of the most recent removal.
					last = this.listViewPermissionEntries.SelectedItems[i--].Index;
					this.RemovePermissionEntry(last);
				}
			}

			// When nothing is left selected, the row at the same position is selected, or the
			// previous one if the removed row was last. For example, removing index 4 of 5 selects
			// index 3. An emptied list gives -1 and selects nothing.
			if(this.listViewPermissionEntries.SelectedItems.Count == 0)
			{
				if(last >= this.listViewPermissionEntries.Items.Count)
					last--;
				
				if(last != -1)
					this.LastEditedEntryIndex = last;
			}
			this.permissionsChanged = this.buttonApply.Enabled = true;
		}


		/// <summary>
		/// Finds the last explicit allow row and the last explicit deny row for the actor. A side
		/// with no row gets a new row, which is skipped if its mask is 0. A side with a row has the
		/// new bits ORed in. For example, an existing allow of 56 plus allow 134 gives 190.
		/// </summary>
		private void UpdateActorPermission(string actorID, string actorFullName, int allow, int disAllow)
		{
			int lastAllowIndex = -1, lastDenyIndex = -1;
			int allowPerm = 0, denyPerm = 0;
			foreach(ListViewItem item in this.listViewPermissionEntries.Items)
			{
				PermissionEntry currEntry = (PermissionEntry) item.Tag;
				if(currEntry.ActorId == actorID && !currEntry.Inherited)
				{
					if(currEntry.Allow)
					{
						lastAllowIndex = item.Index;
						allowPerm = currEntry.Permission;
					}
					else
					{
						lastDenyIndex = item.Index;
						denyPerm = currEntry.Permission;
					}
				}
			}

			if(lastAllowIndex == -1)
				this.AddPermissionEntry(true, actorID, actorFullName, false, allow);
			else
				this.UpdatePermissionEntry(lastAllowIndex, allow | allowPerm);

			if(lastDenyIndex == -1)
				this.AddPermissionEntry(false, actorID, actorFullName, false, disAllow);
			else
				this.UpdatePermissionEntry(lastDenyIndex, disAllow | denyPerm);
		}

		/// <summary>
		/// Edit depends only on there being exactly one selected row. Remove needs at least one
		/// explicit row selected plus hasChangePermmision, and it does not look at
		/// allowChangePermission.
		/// </summary>
		private void listViewPermissionEntries_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool enable = false;
			
			this.buttonPermEdit.Enabled = this.listViewPermissionEntries.SelectedItems.Count == 1;

			foreach(ListViewItem item in this.listViewPermissionEntries.SelectedItems)
				if(!((PermissionEntry) item.Tag).Inherited)
				{
					enable = true;
					break;
				}
			this.buttonPermRemove.Enabled = enable && this.hasChangePermmision;
		}

		private void listViewPermissionEntries_ItemActivate(object sender, System.EventArgs e)
		{
			this.buttonPermEdit_Click(sender, e);
		}


		/// <summary>
		/// Delete follows the Remove button's enabled state, so it cannot bypass the checks in the
		/// selection handler.
		/// </summary>
		private void listViewPermissionEntries_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyData == Keys.Delete && this.buttonPermRemove.Enabled)
				this.buttonPermRemove_Click(sender, e);
		}

		#endregion

		#region Owner Events

		/// <summary>
		/// The current owner comes from the first document; if any document differs, the text box
		/// shows UnableToDisplayOwner. Each candidate from EnumOwners is counted across the
		/// documents. Candidates are listed only when every count reaches pidls.Length: with two
		/// documents where B is listed once, the count 1 &lt; 2 leaves the list empty. Any
		/// exception shows OnlyViewOwner, and the cursor is reset in both cases.
		/// </summary>
		void SetOwnerTabPage()
		{
			bool hasCommonOwner = false;

			Hashtable ownersCount = new Hashtable();
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				this.currentOwner = this.ePeer.Peer.Actors.GetInfo(this.document.Owner);
				this.textBoxCurrentOwner.Text = this.currentOwner.FullName;
				foreach(Document doc in this.documents)
				{
					if(doc.Owner != this.document.Owner)
					{
						this.textBoxCurrentOwner.Text = RC.AdvanceSecurityDialog.UnableToDisplayOwner;
						break;
					}
				}

				foreach(Document doc in this.documents)
				{
					Enumerator ownerEnum = doc.EnumOwners();
					while(ownerEnum.MoveNext())
						if(ownersCount.Contains(ownerEnum.Current))
							ownersCount[ownerEnum.Current] = ((int) ownersCount[ownerEnum.Current]) + 1;
						else
							ownersCount[ownerEnum.Current] = 1;
				}
				
				foreach(string actorID in ownersCount.Keys)
				{
					if(((int) ownersCount[actorID]) < pidls.Length)
					{
						hasCommonOwner = true;
						break;
					}
				}

				if(!hasCommonOwner)
				{
					foreach(string actorID in ownersCount.Keys)
					{
						Actor actor = this.ePeer.Peer.Actors.GetInfo(actorID);
						// Groups use icon index 1 and all other actor types use index 0, matching
						// the order images were added in the constructor.
						ListViewItem item = new ListViewItem(actor.FullName, actor.Type == eActorType.Group ? 1 : 0);
						item.Tag = actor;
						this.listViewOwners.Items.Add(item);
					}
				}
			}
			catch
			{
				MessageBox.Show(string.Format( RC.AdvanceSecurityDialog.OnlyViewOwner, this.docsName), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			Cursor.Current = Cursors.Default;
		}

		#endregion

		#endregion

		/// <summary>
		/// On failure the flags stay set, so a retry writes the same changes again.
		/// </summary>
		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			if(this.Apply())
				this.permissionsChanged = this.inheritChanged = this.ownerChanged = this.buttonApply.Enabled = false;
		}

		/// <summary>
		/// Writes in a fixed order: permissions, inheritance, the change event, then owner. On an
		/// exception the error is shown and false is returned, but writes already made to earlier
		/// documents stay in place.
		/// </summary>
		private bool Apply()
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				Hashtable curPerms = new Hashtable();
				if(this.permissionsChanged)
				{
					// An empty list asks for confirmation unless inheritance is on and the
					// document space has permissions of its own. No aborts the whole Apply.
					if(this.listViewPermissionEntries.Items.Count == 0)
						if(!checkBoxInherit.Checked || ePeer.Peer.DocumentSpace.EnumPermissions().GetArrayList().Count == 0)
							if(MessageBox.Show(string.Format(RC.AdvanceSecurityDialog.DeleteEveryOnePermission, this.docsName), RC.PropertiesDialog.Security, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
								return false;
	
					foreach(ListViewItem item in this.listViewPermissionEntries.Items)
					{
						PermissionEntry entry = (PermissionEntry) item.Tag;
						if(!entry.Inherited)
						{
							// Each actor's explicit masks are packed into one long, allow in the
							// low 32 bits and deny in the high 32. The cast comes before the
							// shift, because a C# int shifted by 32 is not shifted at all. For
							// example, allow 56 and deny 1 pack to 56 + (1 << 32).
							long per = entry.Allow ? entry.Permission : ((long) entry.Permission << 32);
							if(curPerms.Contains(entry.ActorId))
								curPerms[entry.ActorId] = (long) curPerms[entry.ActorId] + per;
							else
								curPerms[entry.ActorId] = per;
						}
					}


					// The actors to clear are enumerated once from the first document, and the
					// enumerator is Reset for each document. Each listed actor is set to 0/0
					// before the packed masks are written back.
					Enumerator perEnumer = this.document.EnumPermissions();
					foreach(Document doc in this.documents)
					{
						perEnumer.Reset();
						while(perEnumer.MoveNext())
							doc.SetPermission(perEnumer.Current.ToString(), 0, 0);

						foreach(string actorID in curPerms.Keys)
							doc.SetPermission(actorID, (int) ((long) curPerms[actorID] & 0xFFFFFFFF), (int) ((long) curPerms[actorID] >> 32));
					}
				}
				
				
				// When inheritance is turned on, the document space's permissions are added to the
				// list as inherited rows. Any failure in that display step is ignored.
				if(this.inheritChanged)
				{
					foreach(Document doc in this.documents)
						doc.InheritPermission = this.checkBoxInherit.Checked;
					
					try
					{
						if(this.checkBoxInherit.Checked)
						{
							Enumerator enumer = this.ePeer.Peer.DocumentSpace.EnumPermissions();
							while(enumer.MoveNext())
							{
								int allow = 0, disAllow = 0;
								string actorID = enumer.Current.ToString();

								Actor actor = this.ePeer.Peer.Actors.GetInfo(actorID);
								this.ePeer.Peer.DocumentSpace.GetPermission(actorID, ref allow, ref disAllow);
								this.AddPermissionEntry(true, actor.ID, actor.FullName, true, allow);
								this.AddPermissionEntry(false, actor.ID, actor.FullName, true, disAllow);
							}
						}
					}
					catch
					{
					}
				}

				if(this.permissionsChanged || this.inheritChanged)
					if(this.OnChangeApplied != null)
						this.OnChangeApplied();

				// The owner is written only when an owner row is selected.
				if(this.ownerChanged && this.listViewOwners.SelectedItems.Count > 0)
				{
					Actor newOwner = (Actor) listViewOwners.SelectedItems[0].Tag;
					foreach(Document doc in this.documents)
						doc.SetOwner(newOwner.ID);
					
					this.textBoxCurrentOwner.Text = newOwner.FullName;
				}
			}
			catch(Exception ex)
			{
				ExceptionWrapper.Show(ex, null, null);
				Cursor.Current = Cursors.Default;
				return false;
			}

			Cursor.Current = Cursors.Default;
			return this.applied = true;
		}

		/// <summary>
		/// Closes only after Apply succeeds, so a declined warning or an error keeps the dialog
		/// open.
		/// </summary>
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			if(this.Apply())
				Close();
		}

		/// <summary>
		/// Any selection change, including clearing it, marks the owner dirty.
		/// </summary>
		private void listViewOwners_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.ownerChanged = this.buttonApply.Enabled = true;
		}
	}
}
