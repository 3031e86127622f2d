/*
 * Shows and edits one permission entry: an actor plus an allow mask and a deny mask. The
 * constructor stores the incoming masks, fills the list with a row for Full and one row per single
 * bit below it, then loads the masks as editable ticks or, for an inherited entry, into the list's
 * disabled properties. Ticks, Clear All and picking a new actor update the allow, deny and actor
 * fields. The caller reads these through the properties, along with Changed and IsActorChanged,
 * after the dialog closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using LansaRel.Util;
using LansaRel.Core;
using LansaRel.Controls;
using LansaRel.Events;

namespace LansaRel.Explorer {
	public class EditPermissionEntryForm : System.Windows.Forms.Form {
		private System.Windows.Forms.TabControl tabControlEntry;
		private System.Windows.Forms.TabPage tabPageObject;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox textBoxUserName;
		private System.Windows.Forms.Button buttonChange;
		private CheckedListBoxPNEx checkedListBoxPrms;


		private bool internalCheck = false;

		private bool changed;
		public bool Changed {
			get { return changed; }
		}
		private bool inherited;
		public bool Inherited {
			get { return inherited; }
		}
		private string curActorID;
		public string CurActorID {
			get { return curActorID; }
			set { curActorID = value; }
		}
		private string curActorFullName;
		public string CurActorFullName {
			get { return curActorFullName; }
			set { curActorFullName = value; }
		}
		private EPeer ePeer;

		private bool isActorChanged;
		public bool IsActorChanged {
			get { return isActorChanged; }
		}
		private int allow;
		public int Allow {
			get { return allow; }
		}
		private int disAllow;
		public int DisAllow {
			get { return disAllow; }
		}
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelAllow;
		private System.Windows.Forms.Label labelDeny;
		private System.Windows.Forms.Label labelPermissions;
		private System.Windows.Forms.Button buttonClearAll;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EditPermissionEntryForm(
			EPeer ePeer,
			string curActorID, 
			string curActorFullName, 
			int allow, 
			int disAllow,
			bool inherited,
			bool canChange) {
			this.ePeer = ePeer;
			this.curActorID = curActorID;
			this.curActorFullName = curActorFullName;
			this.allow = allow;
			this.disAllow = disAllow;
			this.inherited = inherited;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// InitializeComponent sets Exclusive to false, so it must be switched on after that
			// call.
			checkedListBoxPrms.Exclusive = true;
			LoadFromRC();

			textBoxUserName.Text = curActorFullName;
			// Change and Clear All are only usable for an entry that is not inherited and when
			// canChange is true, while the list depends on canChange alone.
			buttonChange.Enabled = buttonClearAll.Enabled = !inherited & canChange;
			checkedListBoxPrms.Enabled = canChange;

			AddAllPermissions();
			// This runs after AddAllPermissions so that the rows exist. If setting Pos or Neg
			// raises ItemCheck, the handler marks the dialog changed, and the reset that follows
			// clears that mark again.
			InitPermissionsList();

			// initial state
			changed = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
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
		private void InitializeComponent() {
            this.tabControlEntry = new System.Windows.Forms.TabControl();
            this.tabPageObject = new System.Windows.Forms.TabPage();
            this.buttonClearAll = new System.Windows.Forms.Button();
            this.labelAllow = new System.Windows.Forms.Label();
            this.labelDeny = new System.Windows.Forms.Label();
            this.checkedListBoxPrms = new LansaRel.Controls.CheckedListBoxPNEx();
            this.labelPermissions = new System.Windows.Forms.Label();
            this.buttonChange = new System.Windows.Forms.Button();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tabControlEntry.SuspendLayout();
            this.tabPageObject.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlEntry
            // 
            this.tabControlEntry.Controls.Add(this.tabPageObject);
            this.tabControlEntry.Location = new System.Drawing.Point(8, 8);
            this.tabControlEntry.Name = "tabControlEntry";
            this.tabControlEntry.SelectedIndex = 0;
            this.tabControlEntry.Size = new System.Drawing.Size(344, 360);
            this.tabControlEntry.TabIndex = 0;
            // 
            // tabPageObject
            // 
            this.tabPageObject.Controls.Add(this.buttonClearAll);
            this.tabPageObject.Controls.Add(this.labelAllow);
            this.tabPageObject.Controls.Add(this.labelDeny);
            this.tabPageObject.Controls.Add(this.checkedListBoxPrms);
            this.tabPageObject.Controls.Add(this.labelPermissions);
            this.tabPageObject.Controls.Add(this.buttonChange);
            this.tabPageObject.Controls.Add(this.textBoxUserName);
            this.tabPageObject.Controls.Add(this.labelName);
            this.tabPageObject.Location = new System.Drawing.Point(4, 22);
            this.tabPageObject.Name = "tabPageObject";
            this.tabPageObject.Size = new System.Drawing.Size(336, 334);
            this.tabPageObject.TabIndex = 0;
            this.tabPageObject.Text = "Object";
            // 
            // buttonClearAll
            // 
            this.buttonClearAll.Location = new System.Drawing.Point(255, 304);
            this.buttonClearAll.Name = "buttonClearAll";
            this.buttonClearAll.TabIndex = 7;
            this.buttonClearAll.Text = "ClearAll";
            this.buttonClearAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonClearAll.Click += new System.EventHandler(this.buttonClearAll_Click);
            // 
            // labelAllow
            // 
            this.labelAllow.Location = new System.Drawing.Point(227, 56);
            this.labelAllow.Name = "labelAllow";
            this.labelAllow.Size = new System.Drawing.Size(45, 16);
            this.labelAllow.TabIndex = 4;
            this.labelAllow.Text = "lblAllow";
            // 
            // labelDeny
            // 
            this.labelDeny.Location = new System.Drawing.Point(274, 56);
            this.labelDeny.Name = "labelDeny";
            this.labelDeny.Size = new System.Drawing.Size(60, 13);
            this.labelDeny.TabIndex = 5;
            this.labelDeny.Text = "lblDeny";
            // 
            // checkedListBoxPrms
            // 
            this.checkedListBoxPrms.AutoScroll = true;
            this.checkedListBoxPrms.BackColor = System.Drawing.SystemColors.Window;
            this.checkedListBoxPrms.Exclusive = false;
            this.checkedListBoxPrms.Location = new System.Drawing.Point(5, 72);
            this.checkedListBoxPrms.Name = "checkedListBoxPrms";
            this.checkedListBoxPrms.Neg = 0;
            this.checkedListBoxPrms.NegDisabled = 0;
            this.checkedListBoxPrms.Pos = 0;
            this.checkedListBoxPrms.PosDisabled = 0;
            this.checkedListBoxPrms.Size = new System.Drawing.Size(325, 224);
            this.checkedListBoxPrms.TabIndex = 6;
            this.checkedListBoxPrms.ItemCheck += new LansaRel.Controls.ItemCheckPNExHandler(this.checkedListBoxPrms_ItemCheck);
            // 
            // labelPermissions
            // 
            this.labelPermissions.Location = new System.Drawing.Point(5, 56);
            this.labelPermissions.Name = "labelPermissions";
            this.labelPermissions.Size = new System.Drawing.Size(168, 16);
            this.labelPermissions.TabIndex = 3;
            this.labelPermissions.Text = "labelPermissions";
            // 
            // buttonChange
            // 
            this.buttonChange.Location = new System.Drawing.Point(248, 15);
            this.buttonChange.Name = "buttonChange";
            this.buttonChange.TabIndex = 2;
            this.buttonChange.Text = "Change";
            this.buttonChange.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonChange.Click += new System.EventHandler(this.buttonChange_Click);
            // 
            // textBoxUserName
            // 
            this.textBoxUserName.Location = new System.Drawing.Point(48, 16);
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.ReadOnly = true;
            this.textBoxUserName.Size = new System.Drawing.Size(192, 20);
            this.textBoxUserName.TabIndex = 1;
            this.textBoxUserName.Text = "";
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(8, 17);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(40, 16);
            this.labelName.TabIndex = 0;
            this.labelName.Text = "Name";
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(192, 376);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "Ok";
            this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(277, 376);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            // 
            // EditPermissionEntryForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(359, 407);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.tabControlEntry);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditPermissionEntryForm";
            this.Text = "AddEditEntry";
            this.tabControlEntry.ResumeLayout(false);
            this.tabPageObject.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// This runs after InitializeComponent, replacing the designer's placeholder texts with the
		/// strings from RC.
		/// </summary>
		private void LoadFromRC() {
			tabPageObject.Text = RC.PermissionEntryDialog.Object;
			labelName.Text = RC.PermissionEntryDialog.Name;
			labelPermissions.Text = RC.PermissionEntryDialog.Permissions;
			labelAllow.Text = RC.PropertiesDialog.Allow;
			labelDeny.Text = RC.PropertiesDialog.Deny;
			buttonChange.Text = RC.Labels.Change;
			buttonClearAll.Text = RC.PermissionEntryDialog.ClearAll;
			buttonOk.Text = RC.Labels.OK;
			buttonCancel.Text = RC.Labels.Cancel;
		}

		#region permissions
		private void AddAllPermissions() {
			checkedListBoxPrms.Clear();

			// Full is added first, so it is the top row.
			checkedListBoxPrms.AddItem(
				eEnums.Get(ePermission.Full),
				(int) ePermission.Full);

			// i doubles on each pass, so the rows after Full are 1, 2, 4, 8 and so on, up to the
			// largest power of two below (int)Full. Each row is labelled by eEnums.Get.
			for (int i = 1; i<(int) ePermission.Full; i *= 2)
				checkedListBoxPrms.AddItem(
					eEnums.Get((ePermission) i),
					i);
		}
		private void buttonClearAll_Click(object sender, System.EventArgs e) {
			allow = disAllow = 0;
			checkedListBoxPrms.Reset();
		}
		private void InitPermissionsList() {
			// Inherited masks go into PosDisabled and NegDisabled. All other masks go into Pos and
			// Neg, which the ItemCheck handler reads back.
			if (inherited) {
				checkedListBoxPrms.PosDisabled = allow;
				checkedListBoxPrms.NegDisabled = disAllow;
			} else {
				checkedListBoxPrms.Pos = allow;
				checkedListBoxPrms.Neg = disAllow;
			}
		}
		#endregion

		#region change
		private void buttonChange_Click(object sender, System.EventArgs e) {
			DirectoryObjectPicker picker = new DirectoryObjectPicker();
			picker.MultiSelect = false;
			// For a remote peer the picker targets that computer by name.
			if (ePeer.Peer.IsRemote)
				picker.TargetComputer = ePeer.Peer.Name;
			picker.ShowDialog(Handle);

			// If the picker returns nothing, the actor, masks and flags stay as they were.
			if (picker.SelectedObjects.Count > 0) {
				// Only the first selected object is used. Its SID is resolved to an Actor through
				// the peer.
				Actor actor =
					ePeer.Peer.Actors.GetInfo(
						((DirectoryObjectPicker.ObjectInfo) picker.SelectedObjects[0]).SID);
		
				curActorID = actor.ID;
				curActorFullName = textBoxUserName.Text = actor.FullName;
				// A new actor starts from scratch: the list is rebuilt empty, both masks are
				// zeroed, and both flags are set.
				AddAllPermissions();
				allow = disAllow = 0;
				isActorChanged = changed = true;
			}
		}
		#endregion

		/// <summary>
		/// Ticks made by the user copy the list's current Pos and Neg masks into allow and
		/// disAllow.
		/// </summary>
		private void checkedListBoxPrms_ItemCheck(CheckedListBoxPNEx.ItemCheckExEventArgs e) {
			if (!internalCheck) {
				changed = true;
				// Both sides are read back: in exclusive mode a tick on one side can clear boxes
				// on the other without raising ItemCheck for them.
				allow = checkedListBoxPrms.Pos;
				disAllow = checkedListBoxPrms.Neg;
			}
		}
	}
}
