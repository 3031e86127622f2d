/*
 * A dialog that edits either the actors holding a privilege or one access level: its name,
 * description, actors and place in the level hierarchy. The ePrivilege constructor sets
 * isPrivilage and shows only the General tab with read-only name and description. The AccessLevel
 * constructor adds the hierarchy tab, and a null argument means a new level is being created.
 * Edits are kept in the list view and in removedActors until btnOK_Click writes them to
 * GlobalDefinitions.peerInfo.Peer, removals first. In the hierarchy list, a row index maps to a
 * level number as Count minus index.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel;
using LansaRel.Core;
using LansaRel.Controls;

namespace LansaRel.Admin
{
	internal class AccessLevelProperty : Form
	{
		/// <summary>
		/// List box whose selection is held in its own selectedIndex field rather than the base
		/// ListBox selection. The SelectedIndex property and the SelectedIndexChanged event hide
		/// the base members, so callers must use a StaticSelectListBox-typed reference to reach
		/// them.
		/// </summary>
		public class StaticSelectListBox : ListBox
		{
		    int selectedIndex = -1;

			public StaticSelectListBox()
			{
				this.DrawMode = DrawMode.OwnerDrawFixed;
				this.DrawItem += new DrawItemEventHandler(this.StaticSelectListBox_DrawItem);
			}

			public new event EventHandler SelectedIndexChanged;

			public new int SelectedIndex
			{
			    set
			    {
			        selectedIndex = value;
					if(SelectedIndexChanged != null)
						SelectedIndexChanged(this, new EventArgs());
			    }
			    get
			    {
			        return selectedIndex;
			    }
			}

			/// <summary>
			/// Swaps the selected row with the one above it by removing and reinserting it, then
			/// moves the selection with it. The SelectedIndex setter raises SelectedIndexChanged so
			/// the owner can refresh its buttons. Returns false when the first row is already
			/// selected.
			/// </summary>
			public bool Up()
			{
			    if(selectedIndex > 0)
			    {
			        BeginUpdate();
			        
		            object text = Items[selectedIndex].ToString();
		            Items.RemoveAt(selectedIndex);
		            Items.Insert(selectedIndex - 1, text);
			        SelectedIndex--;
			        EndUpdate();
			        return true;
			    }

			    return false;
			}

			/// <summary>
			/// Mirror of Up: swaps the selected row with the one below it and returns false when
			/// the last row is selected.
			/// </summary>
			public bool Down()
			{
			    if(selectedIndex < Items.Count - 1)
			    {
			        BeginUpdate();

		            object text = Items[selectedIndex].ToString();
		            Items.RemoveAt(selectedIndex);
		            Items.Insert(selectedIndex + 1, text);
			        SelectedIndex++;
			        EndUpdate();
			        return true;
			    }

			    return false;
			}

			/// <summary>
			/// Draws each row with its 1-based position and its name, and highlights only the row
			/// at selectedIndex, whatever the base list's own selection state is. Any exception
			/// while drawing is swallowed.
			/// </summary>
			private void StaticSelectListBox_DrawItem(object sender, DrawItemEventArgs e) 
			{
				try
				{
					if(e.Index != -1)
					{
						string text = string.Format(RC.Security_AccessLevelPropertiesDialog.AccessLevelFormat, e.Index + 1, Items[e.Index]);
						if(e.Index == selectedIndex) 
						{
							e.Graphics.FillRectangle(SystemBrushes.FromSystemColor(SystemColors.Highlight), e.Bounds);
							e.Graphics.DrawString(text, e.Font, new SolidBrush(SystemColors.HighlightText), e.Bounds.Left, e.Bounds.Top + 1);
						}
						else
							e.Graphics.DrawString(text, e.Font, new SolidBrush(ForeColor), e.Bounds.Left, e.Bounds.Top + 1);
					}
				}
				catch{}
			}
		}

		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageGeneral;
        private System.Windows.Forms.Button buttonRemoveUser;
        private System.Windows.Forms.Button buttonAddUser;
        private IconBox iconBox1;
        private Label labelName;
        private TextBox textBoxName;
        private TextBox textBoxDesc;
        private Label labelDesc;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView listViewUsers;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ColumnHeader chAccess;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Label labelActors;
        private System.Windows.Forms.TabPage tabPageAccessLevel;
        private System.Windows.Forms.Label labelAccessLevels;
        private System.Windows.Forms.Button btnMoveDown;
        private System.Windows.Forms.Button btnMoveUp;
		private AccessLevelProperty.StaticSelectListBox listBoxAccessLevels;

		/// <summary>
		/// Mode flag: true when editing a privilege, false when editing an access level.
		/// </summary>
		private bool isPrivilage;

		/// <summary>
		/// Privilege mode. isPrivilage is set before the text boxes are filled, so
		/// textBox_TextChanged skips the hierarchy list, which this mode never populates.
		/// </summary>
		public AccessLevelProperty(ePrivilege prvg) : this()
		{
			this.prvg = prvg;
			isPrivilage = true;
			
			textBoxName.Text = eEnums.Get(prvg);
			textBoxDesc.Text = eEnums.GetDescription(prvg);

			this.Text = string.Format(RC.Security_AccessLevelPropertiesDialog.Title, textBoxName.Text);
			// Filling the text boxes raised TextChanged, which set Changed and enabled OK; this
			// turns OK off again until the user makes a real edit.
			btnOK.Enabled = false;
		}

		public AccessLevelProperty(AccessLevel al) : this()
		{
			this.al = al;
			tabControl.Controls.Add(this.tabPageAccessLevel);

			if(al == null)
				this.Text = RC.Security_AccessLevelPropertiesDialog.TitleNew;
			else
				this.Text = string.Format(RC.Security_AccessLevelPropertiesDialog.Title, al.Name);

			// Rows are added in enumeration order, with levels of 0 or less left out. With four
			// levels, index 0 stands for level 4 and index 3 for level 1.
			foreach(AccessLevel level in GlobalDefinitions.peerInfo.Peer.AccessLevels.Enum())
				if(level.Level > 0) // exclude UnKnown
					listBoxAccessLevels.Items.Add(level.Name);

			// The selection must be set before textBoxName.Text is assigned, because
			// textBox_TextChanged writes the name into the row at SelectedIndex.
			if(al == null)
			{
				// A new level is added as the last row. Unless it is moved, it is saved as level
				// Count - (Count - 1) = 1.
				listBoxAccessLevels.Items.Add(GetNewAccessLevelName());
				listBoxAccessLevels.SelectedIndex = listBoxAccessLevels.Items.Count - 1;
				textBoxName.Text = (string)listBoxAccessLevels.Items[listBoxAccessLevels.SelectedIndex];
			}
			else
			{
				listBoxAccessLevels.SelectedIndex = listBoxAccessLevels.Items.Count - al.Level;
				textBoxDesc.Text = al.Description;
				textBoxName.Text = al.Name;
			}

			// Undoes the OK enabling caused by the TextChanged events above. A new level keeps OK
			// enabled so it can be saved straight away.
			btnOK.Enabled = al == null; // render default enabled/disabled state

		}

		/// <summary>
		/// IDs of actors removed from the list. btnOK_Click reads them as strings and removes each
		/// one before applying the remaining edits.
		/// </summary>
		private ArrayList removedActors = new ArrayList();
		private AccessLevelProperty()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Image indexes 0, 1 and 2 are the user, group and unknown-user icons. AddActor
            // chooses its icon by these positions.
            imageList.Images.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "User.ico"));
            imageList.Images.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "Group.ico"));
            imageList.Images.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "UnknownUser.ico"));

			LoadRC();
		}

		private void LoadRC()
		{
			this.tabPageGeneral.Text = RC.Security_AccessLevelPropertiesDialog.General;
			this.tabPageAccessLevel.Text = RC.Security_AccessLevelPropertiesDialog.AccessLevelsHierarchy;

			this.labelName.Text = RC.Security_AccessLevelPropertiesDialog.Name;
			this.labelDesc.Text = RC.Security_AccessLevelPropertiesDialog.Description;

			this.labelActors.Text = RC.Security_AccessLevelPropertiesDialog.GroupUserNames;
			this.buttonAddUser.Text = RC.Labels.Add;
			this.buttonRemoveUser.Text = RC.Labels.Remove;

			this.labelAccessLevels.Text = RC.Security_AccessLevelPropertiesDialog.AccessLevels;
			this.btnMoveDown.Text = RC.Labels.MoveDown;
			this.btnMoveUp.Text = RC.Labels.MoveUp;

			this.btnOK.Text = RC.Labels.OK;
			this.btnCancel.Text = RC.Labels.Cancel;
			this.btnHelp.Text = RC.Labels.Help;
		}

		private bool hierarchyChanged;
		public bool HierarchyChanged
		{
			get{return hierarchyChanged;}
			set{hierarchyChanged = value;}
		}

        /// <summary>
        /// Compares case-insensitively against every existing level name. On a clash it appends a
        /// counter and starts the scan over: if D and D (2) already exist, the result is D (3). The
        /// first suffix used is (2).
        /// </summary>
        private string GetNewAccessLevelName()
		{
			string defaultText = RC.Security_AccessLevelPropertiesDialog.NewAccessLevel;

			string tempTitle = defaultText;
			bool cond = true;
			int count = 1;
			while(cond)
			{
				cond = false;
				foreach(AccessLevel level in GlobalDefinitions.peerInfo.Peer.AccessLevels.Enum())
				{
					if(string.Compare(level.Name, tempTitle, true) == 0)
					{
						tempTitle = string.Format(defaultText + " ({0})", ++count);
						cond = true;
						break;
					}
				}
			}
			return tempTitle;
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.labelActors = new System.Windows.Forms.Label();
            this.listViewUsers = new System.Windows.Forms.ListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chAccess = new System.Windows.Forms.ColumnHeader();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.textBoxDesc = new System.Windows.Forms.TextBox();
            this.labelDesc = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.iconBox1 = new LansaRel.Controls.IconBox();
            this.buttonRemoveUser = new System.Windows.Forms.Button();
            this.buttonAddUser = new System.Windows.Forms.Button();
            this.tabPageAccessLevel = new System.Windows.Forms.TabPage();
            this.labelAccessLevels = new System.Windows.Forms.Label();
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.listBoxAccessLevels = new AccessLevelProperty.StaticSelectListBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.tabPageAccessLevel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageGeneral);
            this.tabControl.Location = new System.Drawing.Point(6, 7);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(352, 345);
            this.tabControl.TabIndex = 0;
            this.tabControl.Enter += new System.EventHandler(this.tabControl_Enter);
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.labelActors);
            this.tabPageGeneral.Controls.Add(this.listViewUsers);
            this.tabPageGeneral.Controls.Add(this.textBoxDesc);
            this.tabPageGeneral.Controls.Add(this.labelDesc);
            this.tabPageGeneral.Controls.Add(this.textBoxName);
            this.tabPageGeneral.Controls.Add(this.labelName);
            this.tabPageGeneral.Controls.Add(this.iconBox1);
            this.tabPageGeneral.Controls.Add(this.buttonRemoveUser);
            this.tabPageGeneral.Controls.Add(this.buttonAddUser);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabPageGeneral.Name = "tabPageGeneal";
            this.tabPageGeneral.Size = new System.Drawing.Size(344, 319);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "General";
            // 
            // labelActors
            // 
            this.labelActors.Location = new System.Drawing.Point(8, 86);
            this.labelActors.Name = "labelActors";
            this.labelActors.Size = new System.Drawing.Size(320, 16);
            this.labelActors.TabIndex = 5;
            this.labelActors.Text = "labelActors";
            // 
            // listViewUsers
            // 
            this.listViewUsers.CheckBoxes = true;
            this.listViewUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
												this.chName,
												this.chAccess});
            this.listViewUsers.FullRowSelect = true;
            this.listViewUsers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewUsers.HideSelection = false;
            this.listViewUsers.Location = new System.Drawing.Point(8, 104);
            this.listViewUsers.MultiSelect = false;
            this.listViewUsers.Name = "listViewUsers";
            this.listViewUsers.Size = new System.Drawing.Size(325, 163);
            this.listViewUsers.SmallImageList = this.imageList;
            this.listViewUsers.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewUsers.TabIndex = 6;
            this.listViewUsers.View = System.Windows.Forms.View.Details;
            this.listViewUsers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewUsers_KeyDown);
            this.listViewUsers.SelectedIndexChanged += new System.EventHandler(this.listViewUsers_SelectedIndexChanged);
            // 
            // chName
            // 
            this.chName.Text = "nameCol";
            this.chName.Width = 260;
            // 
            // chAccess
            // 
            this.chAccess.Text = "accessCol";
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // textBoxDesc
            // 
            this.textBoxDesc.Location = new System.Drawing.Point(118, 48);
            this.textBoxDesc.MaxLength = 1024;
            this.textBoxDesc.Name = "textBoxDesc";
            this.textBoxDesc.Size = new System.Drawing.Size(216, 20);
            this.textBoxDesc.TabIndex = 4;
            this.textBoxDesc.Text = "";
            this.textBoxDesc.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // labelDesc
            // 
            this.labelDesc.Location = new System.Drawing.Point(50, 48);
            this.labelDesc.Name = "labelDesc";
            this.labelDesc.Size = new System.Drawing.Size(70, 16);
            this.labelDesc.TabIndex = 3;
            this.labelDesc.Text = "labelDesc";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(118, 16);
            this.textBoxName.MaxLength = 255;
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(216, 20);
            this.textBoxName.TabIndex = 2;
            this.textBoxName.Text = "";
            this.textBoxName.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(50, 16);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(70, 16);
            this.labelName.TabIndex = 1;
            this.labelName.Text = "labelName";
            // 
            // iconBox1
            // 
            this.iconBox1.Icon = null;
            this.iconBox1.Location = new System.Drawing.Point(16, 16);
            this.iconBox1.Name = "iconBox1";
            this.iconBox1.Size = new System.Drawing.Size(32, 32);
            this.iconBox1.TabIndex = 0;
            this.iconBox1.TabStop = false;
            // 
            // buttonRemoveUser
            // 
            this.buttonRemoveUser.Enabled = false;
            this.buttonRemoveUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonRemoveUser.Location = new System.Drawing.Point(259, 280);
            this.buttonRemoveUser.Name = "buttonRemoveUser";
            this.buttonRemoveUser.TabIndex = 8;
            this.buttonRemoveUser.Text = "remove";
            this.buttonRemoveUser.Click += new System.EventHandler(this.buttonRemoveUser_Click);
            // 
            // buttonAddUser
            // 
            this.buttonAddUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAddUser.Location = new System.Drawing.Point(177, 280);
            this.buttonAddUser.Name = "buttonAddUser";
            this.buttonAddUser.TabIndex = 7;
            this.buttonAddUser.Text = "add";
            this.buttonAddUser.Click += new System.EventHandler(this.buttonAddUser_Click);
            // 
            // tabPageAccessLevel
            // 
            this.tabPageAccessLevel.Controls.Add(this.labelAccessLevels);
            this.tabPageAccessLevel.Controls.Add(this.btnMoveDown);
            this.tabPageAccessLevel.Controls.Add(this.btnMoveUp);
            this.tabPageAccessLevel.Controls.Add(this.listBoxAccessLevels);
            this.tabPageAccessLevel.Location = new System.Drawing.Point(4, 22);
            this.tabPageAccessLevel.Name = "tabPageAccessLevel";
            this.tabPageAccessLevel.Size = new System.Drawing.Size(344, 319);
            this.tabPageAccessLevel.TabIndex = 1;
            this.tabPageAccessLevel.Text = "Access Level";
            // 
            // labelAccessLevels
            // 
            this.labelAccessLevels.Location = new System.Drawing.Point(8, 16);
            this.labelAccessLevels.Name = "labelAccessLevels";
            this.labelAccessLevels.Size = new System.Drawing.Size(160, 16);
            this.labelAccessLevels.TabIndex = 4;
            this.labelAccessLevels.Text = "labelAccessLevels";
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Enabled = false;
            this.btnMoveDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnMoveDown.Location = new System.Drawing.Point(258, 64);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.TabIndex = 7;
            this.btnMoveDown.Text = "btnMoveDown";
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Enabled = false;
            this.btnMoveUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnMoveUp.Location = new System.Drawing.Point(258, 32);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.TabIndex = 6;
            this.btnMoveUp.Text = "btnMoveUp";
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // listBoxAccessLevels
            // 
            this.listBoxAccessLevels.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBoxAccessLevels.Location = new System.Drawing.Point(8, 32);

            this.listBoxAccessLevels.Name = "listBoxAccessLevels";
            this.listBoxAccessLevels.Size = new System.Drawing.Size(235, 238);
            this.listBoxAccessLevels.TabIndex = 5;
            this.listBoxAccessLevels.SelectedIndexChanged += new System.EventHandler(this.listBoxAccessLevels_SelectedIndexChanged);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(186, 360);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "btnCancel";
            // 
            // btnHelp
            // 
            this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnHelp.Location = new System.Drawing.Point(268, 360);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.TabIndex = 3;
            this.btnHelp.Text = "btnHelp";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(104, 360);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // AccessLevelProperty
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(362, 392);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccessLevelProperty";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AccessLevelProperty";
            this.Load += new System.EventHandler(this.AccessLevelProperty_Load);
            this.tabControl.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageAccessLevel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		private void AccessLevelProperty_Load(object sender, EventArgs e)
		{
			if(isPrivilage)
			{
				textBoxName.ReadOnly = textBoxDesc.ReadOnly = true;
				textBoxName.TabStop = textBoxDesc.TabStop = false;
                textBoxName.BorderStyle = textBoxDesc.BorderStyle = BorderStyle.None;
				// Each entry maps an Actor to its allow flag. Actors are added with isNew false,
				// so they are only written back if they are later edited.
				foreach(DictionaryEntry entry in GlobalDefinitions.peerInfo.Peer.Actors.EnumPrivilege(prvg))
					AddActor((Actor)entry.Key, (bool)entry.Value, false);
			}
			else if(al != null)
			{
				foreach(DictionaryEntry entry in GlobalDefinitions.peerInfo.Peer.AccessLevels.GetActors(al.Level))
					AddActor((Actor)entry.Key, (bool)entry.Value, false);
			}

			iconBox1.Icon  = new Icon(LansaRel.Core.Environment.Path.Icon + "AccessLevels.ico");
			// The ItemCheck handler is attached only after the initial actors are added, so
			// setting their check boxes does not mark them edited or set Changed.
			listViewUsers.ItemCheck += new ItemCheckEventHandler(listViewUsers_ItemCheck);
		}

		private void tabControl_Enter(object sender, EventArgs e)
		{
			if(isPrivilage)
			{
				listViewUsers.Focus();
				return;
			}
			textBoxName.Focus();
		}

		/// <summary>
		/// Returns the existing row when an actor with the same ID is already listed, so each ID
		/// appears at most once. The third column stores isNew as text, and btnOK_Click saves only
		/// rows whose third column reads "true".
		/// </summary>
		private ListViewItem AddActor(Actor actor, bool allow, bool isNew)
		{
			foreach(ListViewItem lvi in listViewUsers.Items)
			{
				Actor temp = (Actor)lvi.Tag;
				if(temp.ID == actor.ID) return lvi;
			}

			ListViewItem item = null;

			int iconIndex = 0;

			string name = actor.Name;
			string displayName = actor.FullName;

			switch(actor.Type)
			{
				case eActorType.User: iconIndex = 0; break;
				case eActorType.Group: iconIndex = 1; break;
				case eActorType.Unknown: iconIndex = 2; break;
			}

			foreach(ListViewItem it in listViewUsers.Items)
			{
				Actor actor2 = (Actor)it.Tag;
				if(actor2.ID == actor.ID)  // display name might be changed
				{
					item = it;
					break;
				}
			}

			if(item == null)
			{
				item = listViewUsers.Items.Add(
					new ListViewItem(new string[]{displayName, allow? RC.Labels.Allowed : RC.Labels.Denied, isNew.ToString()},
					iconIndex));
				item.Checked = allow;
				item.Tag = actor;
			}

			return item;        
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			GlobalDefinitions.OnShowHelp(NodeFlag.AccessLevels);
		}

		private void buttonAddUser_Click(object sender, EventArgs e)
		{
			DirectoryObjectPicker dop = new DirectoryObjectPicker();
			// Each picked directory object is resolved by its SID to an Actor and added as allowed
			// and selected. Changed is set only if something was picked.
			if (dop.ShowDialog(Handle) == DialogResult.OK)
			{
				foreach (DirectoryObjectPicker.ObjectInfo info in dop.SelectedObjects)
				{
					AddActor(GlobalDefinitions.peerInfo.Peer.Actors.GetInfo(info.SID), true, true).Selected = true;
				}
				if(dop.SelectedObjects.Count > 0)
					Changed = true;
			}
		}

		private bool changed;
		/// <summary>
		/// The setter enables OK only when the trimmed name is not empty, whatever value is
		/// assigned.
		/// </summary>
		private bool Changed
		{
			get{return changed;}
			set
			{
				changed = value;
				btnOK.Enabled = (textBoxName.Text.Trim().Length > 0);
			}
		}

		private void listViewUsers_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyData == Keys.Delete && buttonRemoveUser.Enabled)
			{
				buttonRemoveUser_Click(this, e);
			}
		}

		/// <summary>
		/// After the removal the selection moves to the row that took the removed row's place, or
		/// to the new last row. With three rows, removing index 2 selects index 1. Removing the
		/// only row leaves nothing selected.
		/// </summary>
		private void buttonRemoveUser_Click(object sender, EventArgs e)
		{
			if(listViewUsers.SelectedItems.Count > 0)
			{
				ListViewItem item = listViewUsers.SelectedItems[0];
				removedActors.Add(((Actor)listViewUsers.SelectedItems[0].Tag).ID);

				int index = item.Index;
				item.Remove(); item = null;

				if(index >= listViewUsers.Items.Count)
					index--;
				if(index >= 0)
					listViewUsers.Items[index].Selected = true;

				Changed = true;
			}
		}

		private void listViewUsers_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// e.NewValue is the check state the row is about to take, so the Allowed or Denied
			// label matches the box once it updates.
			if(e.NewValue == CheckState.Checked)
				listViewUsers.Items[e.Index].SubItems[1].Text = RC.Labels.Allowed;
			else
				listViewUsers.Items[e.Index].SubItems[1].Text = RC.Labels.Denied;
			// Marks the row as edited, the value btnOK_Click looks for.
			listViewUsers.Items[e.Index].SubItems[2].Text = "true";
			Changed = true;
		}

		private ePrivilege prvg;
		public AccessLevel al;
		/// <summary>
		/// btnOK has DialogResult OK, so the dialog closes after this handler unless DialogResult
		/// is set to None. A LessPrivilegeException cancels and closes the dialog. Any other
		/// exception shows its message and keeps the dialog open.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				if(isPrivilage)
				{
					foreach(string removedActorID in removedActors)
						GlobalDefinitions.peerInfo.Peer.Actors.RemovePrivilege(removedActorID, prvg);
			
					foreach(ListViewItem item in listViewUsers.Items)
					{
						if(item.SubItems[2].Text == "true")
						{
							Actor actor = (Actor)item.Tag;
							GlobalDefinitions.peerInfo.Peer.Actors.AddPrivilege(actor.ID, prvg, item.Checked);
						}
					}
				}
				else
				{
					// Answering No cancels the whole save, including name, description and actor
					// edits.
					if(hierarchyChanged && MessageBox.Show(RC.Messages.AccessLevelChangeConfirm, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
					{
						DialogResult = DialogResult.Cancel;
						return;
					}

					string name = textBoxName.Text.Trim();
					string desc = textBoxDesc.Text.Trim();

					if(al == null)
					{
						// The level number comes from the row's position; see the
						// Count-minus-index mapping in the constructor.
						al = GlobalDefinitions.peerInfo.Peer.AccessLevels.Add(listBoxAccessLevels.Items.Count - listBoxAccessLevels.SelectedIndex, name, desc);
					}
					else
					{
						if(al.Name != name || al.Description != desc)
						{
							al.Name = name;
							al.Description = desc;
							GlobalDefinitions.peerInfo.Peer.AccessLevels.Update(al.Level, al.Name, al.Description);
						}

						if(hierarchyChanged)
						{
							// SetLevel runs after any rename, so it looks the level up by the new
							// name. The actor updates below then use the new al.Level.
							al.Level = listBoxAccessLevels.Items.Count - listBoxAccessLevels.SelectedIndex;
							GlobalDefinitions.peerInfo.Peer.AccessLevels.SetLevel(al.Name, al.Level);
						}
					}

					// Removals run before the additions and changes, so an actor that was removed
					// and then added again ends up set.
					foreach(string removedActorID in removedActors)
						GlobalDefinitions.peerInfo.Peer.AccessLevels.RemoveActor(al.Level, removedActorID);
			
					foreach(ListViewItem item in listViewUsers.Items)
					{
						if(item.SubItems[2].Text == "true")
						{
							Actor actor = (Actor)item.Tag;
							GlobalDefinitions.peerInfo.Peer.AccessLevels.SetActor(al.Level, actor.ID, item.Checked);
						}
					}
				}
			}
			catch(LessPrivilegeException ex)
			{
				MessageBox.Show(string.Format(RC.Messages.WithoutManageRoles, ex.Actor.Name), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				DialogResult = DialogResult.Cancel;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				DialogResult = DialogResult.None;
			}
		}

		private void listViewUsers_SelectedIndexChanged(object sender, EventArgs e)
		{
			buttonRemoveUser.Enabled = listViewUsers.SelectedItems.Count > 0;
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			Changed = true;
			// Copies the name into the selected hierarchy row so the list shows the edited name.
			// Edits to the description box also trigger this copy.
			if(!isPrivilage)
				listBoxAccessLevels.Items[listBoxAccessLevels.SelectedIndex] = textBoxName.Text;
		}

		private void listBoxAccessLevels_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			btnMoveUp.Enabled = listBoxAccessLevels.SelectedIndex > 0;
			// Down is updated only while a row is selected. With no selection it keeps its
			// previous state.
			if(listBoxAccessLevels.SelectedIndex > -1)
				btnMoveDown.Enabled = listBoxAccessLevels.SelectedIndex + 1 < listBoxAccessLevels.Items.Count;
		}

		private void btnMoveUp_Click(object sender, System.EventArgs e)
		{
			listBoxAccessLevels.Up();
			// hierarchyChanged makes btnOK_Click ask for confirmation and call SetLevel. It is set
			// even when Up returns false, although the button is disabled on the first row.
			hierarchyChanged = Changed = true;
		}

		private void btnMoveDown_Click(object sender, System.EventArgs e)
		{
			listBoxAccessLevels.Down();
			// Same as btnMoveUp_Click for moving the row down.
			hierarchyChanged = Changed = true;
		}
	}
}
