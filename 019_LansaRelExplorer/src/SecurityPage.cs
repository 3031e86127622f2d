/*
 * Builds the security tab of a properties dialog. It lists the actors that hold permissions on the
 * selected documents, and it lets the user add or remove actors and tick allow and deny
 * permissions for them. Each list row keeps an ActorInfs object in its Tag, holding the actor's
 * own and inherited allow/deny values. The event handlers edit those objects and set the dirty
 * flags on both this page and the parent form. FillData loads the page once through
 * AddDocumentSecurityUsers. Apply then writes removals and changed rows to every document, and
 * GetApplyProgressCount predicts how many progress steps Apply will count.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Controls;


namespace LansaRel.Explorer
{
	/// <summary>
	/// Security page of the properties dialog.
	/// </summary>
	internal class SecurityPage : System.Windows.Forms.UserControl, IPropertyPage
	{
		#region class ActorInfs

		/// <summary>
		/// contains actor information
		/// </summary>
		internal class ActorInfs{
			/// <summary>
			/// Identifier used to match rows to each other and passed to SetPermission; Apply and
			/// the removal queue work by this value.
			/// </summary>
			private string actorID;
			private string actorName;
			private string actorFullName;
			private int inheritPosInf;
			/// <summary>
			/// Allow and deny values inherited from the document space; they are shown as disabled
			/// ticks, and Apply does not write them.
			/// </summary>
			private int inheritNegInf;
			/// <summary>
			/// posInf0 and negInf0 hold the values last marked as saved, so Changed can detect
			/// edits by comparing against them.
			/// </summary>
			private int posInf0;
			private int posInf;
			private int negInf0;
			private int negInf;
			/// <summary>
			/// Forces the row to count as changed, such as a newly added actor, whatever its
			/// values.
			/// </summary>
			private bool changed;

			/// <summary>
			/// SID Of the Actor
			/// </summary>
			public string ActorID
			{
				get
				{
					return actorID;
				}
			}

			/// <summary>
			/// Name of the Actor
			/// </summary>
			public string ActorName
			{
				get
				{
					return actorName;
				}
			}
			
			/// <summary>
			/// Full Name of the Actor
			/// </summary>
			public string ActorFullName
			{
				get
				{
					return actorFullName;
				}
			}
			
			public int InheritPosInf
			{
				get
				{
					return inheritPosInf;
				}
				set
				{
					inheritPosInf = value;
				}
			}
			
			public int InheritNegInf
			{
				get
				{
					return inheritNegInf;
				}
				set
				{
					inheritNegInf = value;
				}
			}
			
			public int PosInf
			{
				get
				{
					return posInf;
				}
				set
				{
					posInf = value;
				}
			}
			
			public int NegInf
			{
				get
				{
					return negInf;
				}
				set
				{
					negInf = value;
				}
			}
			
			public bool Changed
			{
				get
				{
					// True when forced by the flag or when either current value differs from its
					// baseline. For example, a baseline allow of 0 that is set to 135 reports
					// true, and setting it back to 0 reports false again unless the flag is set.
					return changed || posInf0 != posInf || negInf0 != negInf;
				}
				set
				{
					// Setting the property also takes the current values as the new baseline, so
					// assigning false after writing clears both sources of change at once.
					changed = value;
					posInf0 = posInf;
					negInf0 = negInf;
				}
			}
			

            /// <summary>
			/// creates ActorInfs object
			/// </summary>
			/// <param name="actorID">SID of the actor</param>
			/// <param name="actorName">name of the actor</param>
			/// <param name="actorFullName">full name of the actor</param>
			public ActorInfs(string actorID, string actorName, string actorFullName, 
							 int posInf, int negInf, bool isNew)
			{
				this.actorID        = actorID;
				this.actorName      = actorName;
				this.actorFullName  = actorFullName;
				// Current and baseline values start equal, so a loaded row only counts as changed
				// through isNew.
				this.posInf = posInf0    = posInf;
				this.negInf = negInf0    = negInf;
				changed             = isNew;
			}
		}
		#endregion
		/// <summary>
		/// wraps a permission value for display
		/// </summary>
		private class DocPermission
		{
			private bool general;
			private int permission;

			/// <summary>
			/// returns the value of the permission
			/// </summary>
			public int Permission
			{
				get
				{
					return permission;
				}
			}

			/// <summary>
			/// constructor
			/// </summary>
			/// <param name="permission">the permission value</param>
			public DocPermission(int permission)
			{
				this.permission = permission;
				general = false;
			}

			/// <summary>
			/// constructor, sets general flag
			/// </summary>
			/// <param name="permission">the permission value</param>
			/// <param name="general">specifies whether general permission (like Full, Normal..) or not</param>

			public DocPermission(int permission, bool general)
			{
				this.permission = permission;
				this.general = general;
			}

			/// <summary>
			/// returns string representation of the permission
			/// </summary>
			public override string ToString()
			{
				// The flag chooses which enum the stored integer is cast to for its text, so the
				// same number can display differently under the two enums.
				if(general)
					return  eEnums.Get((eGeneralPermission)this.permission);
				else
					return  eEnums.Get((ePermission)this.permission);
			
			}
		}

		private System.Windows.Forms.Label lblAdvance;
		private System.Windows.Forms.Button buttonAdvanced;
		private System.Windows.Forms.Label lblActors;
		private System.Windows.Forms.Label lblAllow;
		private System.Windows.Forms.Label lblDeny;
		private LansaRel.Controls.CheckedListBoxPNEx checkedListBox;
		private System.Windows.Forms.Label labelPermissions;
		private System.Windows.Forms.Button buttonRemoveUser;
		private System.Windows.Forms.Button buttonAddUser;
		private System.Windows.Forms.ListView listViewUsers;
		private System.Windows.Forms.ColumnHeader chName;
		private System.Windows.Forms.ImageList imageList;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Actor IDs removed in the list. Apply clears their permissions on every document and then
		/// empties this queue, and re-adding an actor takes its ID back out.
		/// </summary>
		private System.Collections.ArrayList removedActors;
		private PropertiesForm parent;
		/// <summary>
		/// Page-level dirty flag; Apply and GetApplyProgressCount do nothing while it is false.
		/// </summary>
		private bool Changed;
		/// <summary>
		/// Makes FillData load the page only the first time it is called.
		/// </summary>
		private bool Filled;

		/// <summary>
		/// constructs SecurityPage
		/// </summary>
		/// <param name="parent">PropertiesForm which owns this control</param>
		public SecurityPage(PropertiesForm parent)
		{
			this.parent = parent;
			InitializeComponent();
			removedActors = new ArrayList();

			
			// Icons are added in the order user, group, unknown, so their indexes 0, 1 and 2 match
			// the type values AddUserToList uses as image indexes.
			this.imageList.Images.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "User.ico"));
			this.imageList.Images.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "Group.ico"));
			this.imageList.Images.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "UnknownUser.ico"));
			// Localized texts replace the designer placeholder texts set in InitializeComponent.
			lblActors.Text	= RC.PropertiesDialog.GroupUserNames;
			buttonAddUser.Text     = RC.Labels.Add;
			buttonRemoveUser.Text  = RC.Labels.Remove;
			lblAdvance.Text = RC.PropertiesDialog.ClickAdvanced;
			buttonAdvanced.Text = RC.PropertiesDialog.Advanced;
			this.listViewUsers.Columns[0].Text = RC.Labels.Name;
			labelPermissions.Text  = RC.PropertiesDialog.Permissions;
			lblAllow.Text = RC.PropertiesDialog.Allow;
			lblDeny.Text = RC.PropertiesDialog.Deny;
		}



		/// <summary>
		/// The add and remove buttons and the permission box start disabled; they are enabled later
		/// from the WriteDocument permission and the current selection.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblAdvance = new System.Windows.Forms.Label();
			this.buttonAdvanced = new System.Windows.Forms.Button();
			this.lblActors = new System.Windows.Forms.Label();
			this.lblAllow = new System.Windows.Forms.Label();
			this.lblDeny = new System.Windows.Forms.Label();
			this.checkedListBox = new LansaRel.Controls.CheckedListBoxPNEx();
			this.labelPermissions = new System.Windows.Forms.Label();
			this.buttonRemoveUser = new System.Windows.Forms.Button();
			this.buttonAddUser = new System.Windows.Forms.Button();
			this.listViewUsers = new System.Windows.Forms.ListView();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// lblAdvance
			// 
			this.lblAdvance.Location = new System.Drawing.Point(8, 320);
			this.lblAdvance.Name = "lblAdvance";
			this.lblAdvance.Size = new System.Drawing.Size(250, 26);
			this.lblAdvance.TabIndex = 8;
			this.lblAdvance.Text = "lblAdvance";
			// 
			// buttonAdvanced
			// 
			this.buttonAdvanced.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAdvanced.Location = new System.Drawing.Point(258, 322);
			this.buttonAdvanced.Name = "buttonAdvanced";
			this.buttonAdvanced.TabIndex = 9;
			this.buttonAdvanced.Text = "buttonAdvanced";
			this.buttonAdvanced.Click += new System.EventHandler(this.buttonAdvanced_Click);
			// 
			// lblActors
			// 
			this.lblActors.Location = new System.Drawing.Point(8, 12);
			this.lblActors.Name = "lblActors";
			this.lblActors.Size = new System.Drawing.Size(120, 13);
			this.lblActors.TabIndex = 0;
			this.lblActors.Text = "lblActors";
			// 
			// lblAllow
			// 
			this.lblAllow.Location = new System.Drawing.Point(228, 172);
			this.lblAllow.Name = "lblAllow";
			this.lblAllow.Size = new System.Drawing.Size(45, 16);
			this.lblAllow.TabIndex = 6;
			this.lblAllow.Text = "lblAllow";
			// 
			// lblDeny
			// 
			this.lblDeny.Location = new System.Drawing.Point(274, 172);
			this.lblDeny.Name = "lblDeny";
			this.lblDeny.Size = new System.Drawing.Size(60, 13);
			this.lblDeny.TabIndex = 7;
			this.lblDeny.Text = "lblDeny";
			// 
			// checkedListBox
			// 
			this.checkedListBox.AutoScroll = true;
			this.checkedListBox.BackColor = System.Drawing.SystemColors.Window;
			this.checkedListBox.Enabled = false;
			this.checkedListBox.Exclusive = true;
			this.checkedListBox.Location = new System.Drawing.Point(8, 191);
			this.checkedListBox.Name = "checkedListBox";
			this.checkedListBox.Neg = 0;
			this.checkedListBox.NegDisabled = 0;
			this.checkedListBox.Pos = 0;
			this.checkedListBox.PosDisabled = 0;
			this.checkedListBox.Size = new System.Drawing.Size(325, 126);
			this.checkedListBox.TabIndex = 5;
			this.checkedListBox.ItemCheck += new LansaRel.Controls.ItemCheckPNExHandler(this.checkedListBox_ItemCheck);
			// 
			// labelPermissions
			// 
			this.labelPermissions.Location = new System.Drawing.Point(8, 146);
			this.labelPermissions.Name = "labelPermissions";
			this.labelPermissions.Size = new System.Drawing.Size(168, 42);
			this.labelPermissions.TabIndex = 4;
			this.labelPermissions.Text = "labelPermissions";
			this.labelPermissions.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// buttonRemoveUser
			// 
			this.buttonRemoveUser.Enabled = false;
			this.buttonRemoveUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRemoveUser.Location = new System.Drawing.Point(258, 140);
			this.buttonRemoveUser.Name = "buttonRemoveUser";
			this.buttonRemoveUser.TabIndex = 3;
			this.buttonRemoveUser.Text = "remove";
			this.buttonRemoveUser.Click += new System.EventHandler(this.buttonRemoveUser_Click);
			// 
			// buttonAddUser
			// 
			this.buttonAddUser.Enabled = false;
			this.buttonAddUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAddUser.Location = new System.Drawing.Point(176, 140);
			this.buttonAddUser.Name = "buttonAddUser";
			this.buttonAddUser.TabIndex = 2;
			this.buttonAddUser.Text = "add";
			this.buttonAddUser.Click += new System.EventHandler(this.buttonAddUser_Click);
			// 
			// listViewUsers
			// 
			this.listViewUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.chName});
			this.listViewUsers.FullRowSelect = true;
			this.listViewUsers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewUsers.HideSelection = false;
			this.listViewUsers.Location = new System.Drawing.Point(8, 30);
			this.listViewUsers.MultiSelect = false;
			this.listViewUsers.Name = "listViewUsers";
			this.listViewUsers.Size = new System.Drawing.Size(325, 100);
			this.listViewUsers.SmallImageList = this.imageList;
			this.listViewUsers.TabIndex = 1;
			this.listViewUsers.View = System.Windows.Forms.View.Details;
			this.listViewUsers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewUsers_KeyDown);
			this.listViewUsers.SelectedIndexChanged += new System.EventHandler(this.listViewUsers_SelectedIndexChanged);
			// 
			// chName
			// 
			this.chName.Text = "nameCol";
			this.chName.Width = 320;
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			// 
			// SecurityPage
			// 
			this.Controls.Add(this.lblAdvance);
			this.Controls.Add(this.buttonAdvanced);
			this.Controls.Add(this.lblActors);
			this.Controls.Add(this.lblAllow);
			this.Controls.Add(this.lblDeny);
			this.Controls.Add(this.checkedListBox);
			this.Controls.Add(this.labelPermissions);
			this.Controls.Add(this.buttonRemoveUser);
			this.Controls.Add(this.buttonAddUser);
			this.Controls.Add(this.listViewUsers);
			this.Name = "SecurityPage";
			this.Size = new System.Drawing.Size(352, 376);
			this.ResumeLayout(false);

		}
		#region IPropertyPage Members

		/// <summary>
		/// Loads only on the first call, then selects and focuses the first row so the permission
		/// box shows that actor.
		/// </summary>
		public void FillData()
		{
			if(!Filled)
			{
				Filled = true;
				// Permission rows are added before the actors, so the box already has its items
				// when the first row is selected below.
				AddAllGeneralPermissions();
				AddDocumentSecurityUsers();

				if(listViewUsers.Items.Count > 0)
				{
					listViewUsers.Items[0].Focused = true;
					listViewUsers.Items[0].Selected = true;
				}
				listViewUsers.Focus();
			}
		}

		#endregion

		#region event handlers

		private void listViewUsers_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Delete acts like the Remove button, but only while that button is enabled.
			if(e.KeyData == Keys.Delete && buttonRemoveUser.Enabled)
				buttonRemoveUser_Click(this, e);
		}

		private void listViewUsers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool enable = listViewUsers.SelectedItems.Count > 0;	
			
			// Removing and editing need both a selected row and WriteDocument permission on the
			// parent.
			buttonRemoveUser.Enabled = checkedListBox.Enabled = enable & parent.HasPermission(ePermission.WriteDocument);
			ActorInfs actInf;

			
			if(enable)
			{
				actInf = (ActorInfs)(listViewUsers.SelectedItems[0].Tag);
				// Inherited values go into the disabled masks and the actor's own values into the
				// editable masks.
				checkedListBox.PosDisabled = actInf.InheritPosInf;
				checkedListBox.NegDisabled = actInf.InheritNegInf;
				checkedListBox.Pos = actInf.PosInf;
				checkedListBox.Neg = actInf.NegInf;
				this.labelPermissions.Text = string.Format(RC.PropertiesDialog.PermissionsFor, actInf.ActorName);
			}
			else
			{
				// With nothing selected the box is cleared and the heading goes back to its
				// generic text.
				checkedListBox.Reset();
				this.labelPermissions.Text  = RC.PropertiesDialog.Permissions;
			}
		}

		private void buttonAddUser_Click(object sender, System.EventArgs e)
		{
			LansaRel.Controls.DirectoryObjectPicker dirObjPicker = new LansaRel.Controls.DirectoryObjectPicker();
			// For a remote peer the picker searches that peer's computer by name.
			if(parent.ePeer.Peer.IsRemote)
			{
				dirObjPicker.TargetComputer = parent.ePeer.Peer.Name;
			}
            if(dirObjPicker.ShowDialog(this.Handle) == DialogResult.OK)
			{								
				foreach(DirectoryObjectPicker.ObjectInfo dObjInfo in dirObjPicker.SelectedObjects)
				{					
					// Each picked object is handled on its own; a failure is swallowed so the rest
					// are still added.
					try
					{												
						// New actors start with allow value 135, deny 0 and the new flag. An actor
						// already listed returns its existing row, so the Changed test below then
						// depends on that row's own state.
						ListViewItem listViewItem = AddUserToList(parent.ePeer.Peer, listViewUsers, dObjInfo.SID, 135, 0, true);				
						if(((ActorInfs)listViewItem.Tag).Changed)
						{
							// An actor removed earlier and added again is dropped from the removal
							// queue, so Apply does not clear the permissions just given back.
							if(removedActors.Contains(((ActorInfs)listViewItem.Tag).ActorID))
								removedActors.Remove(((ActorInfs)listViewItem.Tag).ActorID);
							Changed = true;
							parent.Changed=true;
						}
					}
					catch{}
				}
			}			
		}

        private void buttonRemoveUser_Click(object sender, System.EventArgs e)
		{
			if(listViewUsers.SelectedItems.Count > 0)
			{
				ListViewItem listViewItem = listViewUsers.SelectedItems[0];
                ActorInfs newActInfs=(ActorInfs)listViewUsers.SelectedItems[0].Tag;

                // An actor with an inherited allow value cannot be deleted; only its own values
                // can be cleared, and if it has none a warning is shown instead.
                if (newActInfs.InheritPosInf != 0 && newActInfs.InheritPosInf != 0)
                {
                    if (newActInfs.PosInf == 0 && newActInfs.NegInf == 0)
                    {
                        MessageBox.Show(string.Format(RC.PropertiesDialog.RemoveInheritPrevent,
                            newActInfs.ActorName), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    else
                    {
                        // Clears the actor's own allow and deny in both the row and the box, and
                        // reapplies the disabled masks so the inherited ticks stay visible.
                        checkedListBox.Pos = checkedListBox.Neg = newActInfs.PosInf = newActInfs.NegInf = 0;
                        checkedListBox.PosDisabled = newActInfs.InheritPosInf;
                        checkedListBox.NegDisabled = newActInfs.InheritNegInf;
                        parent.Changed = Changed = true;
                    }
                }
                else
                {
                    // The ID is queued so Apply clears this actor on every document.
                    removedActors.Add(((ActorInfs)listViewItem.Tag).ActorID);

                    // Selection moves to the row that took the removed row's place, or to the
                    // previous row when the last one went. For example, removing index 2 of 3 rows
                    // leaves 2 rows and selects index 1; an empty list gives -1 and selects
                    // nothing.
                    int index = listViewItem.Index;
                    listViewItem.Remove();
                    if (index >= listViewUsers.Items.Count)
                        index--;
                    if (index >= 0)
                        listViewUsers.Items[index].Selected = true;

                    parent.Changed = Changed = true;
                }
			}
		}
		
		private void checkedListBox_ItemCheck(LansaRel.Controls.CheckedListBoxPNEx.ItemCheckExEventArgs e)
		{
			// Copies only the side that changed, Pos or Neg, from the box into the selected row.
			// This relies on a selected row, and the selection handler enables the box only while
			// one exists.
			parent.Changed = Changed = true;
			ActorInfs actinf = (ActorInfs)(listViewUsers.SelectedItems[0].Tag);
			if(e.Check == CheckedListBoxPNEx.CheckItem.Pos)
				actinf.PosInf = checkedListBox.Pos;
			else actinf.NegInf = checkedListBox.Neg;
		}



		private void buttonAdvanced_Click(object sender, System.EventArgs e)
		{
			// Passes every row's ActorInfs to the advanced form, along with whether adding is
			// allowed, and reloads this page when that form applies changes.
			ArrayList list = new ArrayList();

			foreach(ListViewItem listItem in listViewUsers.Items)
			{
				list.Add(listItem.Tag);
			}

			AdvanceSecurityForm frm = new AdvanceSecurityForm(parent.ePeer, parent.Documents, 
																		parent.pidls, list, buttonAddUser.Enabled);
			frm.OnChangeApplied += new ChangeApplied(this.AdvancedSearchForm_OnChangeApplied);
            frm.ShowDialog();
		}

		#endregion
		private void AddAllGeneralPermissions()
		{
			// General presets are added in a fixed order, followed by a special-permissions row
			// with value 0.
			checkedListBox.AddItem(LansaRel.Core.eEnums.Get(eGeneralPermission.Full), 	(int)eGeneralPermission.Full);
			checkedListBox.AddItem(LansaRel.Core.eEnums.Get(eGeneralPermission.Modify),	(int)eGeneralPermission.Modify);
			checkedListBox.AddItem(LansaRel.Core.eEnums.Get(eGeneralPermission.Write), (int)eGeneralPermission.Write);
			checkedListBox.AddItem(LansaRel.Core.eEnums.Get(eGeneralPermission.Read), 	(int)eGeneralPermission.Read);
			checkedListBox.AddItem(LansaRel.Core.eEnums.Get(eGeneralPermission.All), 	(int)eGeneralPermission.All);
			checkedListBox.AddItem(RC.PropertiesDialog.SpecialPermissions, 		0);
		}

        /// <summary>
        /// Checks whether all selected documents share the same permissions. One pass compares the
        /// actor sets and a second compares each actor's packed allow/deny. If they differ, the
        /// user may reset everything to inherited; otherwise the shared actors are listed and
        /// inherited entries are appended.
        /// </summary>
        private void AddDocumentSecurityUsers()
        {
            string dlgMes;
            // permlist keys are the first document's actor IDs (its -1 values are not read).
            // permlist1 maps each actor ID to the first packed allow/deny seen for it.
            Hashtable permlist = new Hashtable();
            Hashtable permlist1 = new Hashtable();
            bool found = false;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                Document inf = null;
                // A value of -1 marks that no document has been read yet; the first document then
                // sets the reference set and its size.
                int permCount = -1;
                Enumerator permEnum;
                foreach (Document doc in this.parent.Documents)
                {
                    permEnum = doc.EnumPermissions();

                    if (permCount == -1)
                    {
                        permCount = permEnum.GetArrayList().Count;
                        while (permEnum.MoveNext())
                        {
                            permlist[permEnum.Current] = -1;
                        }
                    }
                    else
                    {
                        // A different count, or an actor missing from the reference, stops at this
                        // document and records it in inf. For example, a first document with A,B
                        // and a second with A,C match in count, but C is not found.
                        if (permCount == permEnum.GetArrayList().Count)
                        {
                            while (permEnum.MoveNext())
                            {
                                if (!permlist.Contains(permEnum.Current))
                                {
                                    inf = doc;
                                    found=true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            inf = doc;
                            found=true;
                            break;
                        }
                        
                    }
                }
                if(!found)
                {
                    // Runs only when the actor sets matched. The first document's values seed
                    // permlist1 and later ones must equal them; the break exits only the key loop,
                    // and the found test skips the remaining documents.
                    foreach (Document doc in this.parent.Documents)
                    {

                        
                        if(!found)
                        {
                            foreach(string key in permlist.Keys)
                            {
                                long mask = 0;
                                int p=0, n=0;
                                doc.GetPermission(key, ref p, ref n);
                                // Each actor's allow and deny pair is packed into one long, allow
                                // in the high 32 bits and deny in the low 32, so one equality test
                                // compares both. For example p=1, n=2 gives 0x0000000100000002.
                                // The deny value is added unsigned, so a deny with the top bit
                                // set stays in the low half and the allow unpacked below stays p.
                                mask =(long)(((long) p) <<32);
                                mask += (uint) n;
                                if(permlist1.Contains(key))
                                {
                                    if((long)permlist1[key] != mask)
                                    {
                                        inf = doc;
                                        found = true;
                                        break;
                                    }
                                }
                                else
                                permlist1[key]=mask;

                            }
                        }
                    }
                }

                if (found)
                {
                    // The prompt names the first document and the first one that differs; any
                    // answer other than Yes returns without touching the list.
                    dlgMes = string.Format(RC.PropertiesDialog.ResetDifferentSecurityPrompt, parent.Document0.Name, inf.Name);
                    if (MessageBox2.Show(dlgMes, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                        return;
                }


                Cursor.Current = Cursors.WaitCursor;
                // The box and the list are cleared, and the add button is re-evaluated, before the
                // list is refilled.
                this.checkedListBox.Reset();
                this.buttonAddUser.Enabled = this.parent.HasPermission(ePermission.WriteDocument);
                listViewUsers.Items.Clear();

                if (found)
                {
                    foreach (Document doc in this.parent.Documents)
                    {
                        // On reset, each document gets SetPermission with a null actor ID and zero
                        // values and is switched to inheriting, and no document entries are
                        // listed.
                        doc.SetPermission(null, 0,0);
                        if (doc.InheritPermission == false)
                            doc.InheritPermission = true;
                    }
                }
                else
                {
                    foreach (string key in permlist.Keys)
                    {
                        // Unpacks the stored pair, so 0x0000000100000002 gives allow 1 and deny 2;
                        // these rows are not marked new.
                        long mask = (long)permlist1[key];
                        AddUserToList(parent.ePeer.Peer, listViewUsers, key, (int)(mask>>32), (int)(mask & 0xFFFFFFFF), false);
                    }
                }

                Enumerator inheritEnum;
                // A failure while reading inherited entries is ignored, and the rows listed so far
                // are kept.
                try
                {
                    // When the first document inherits, each document-space actor is listed with
                    // own values 0/0 unless it is already present. In both cases that row receives
                    // the inherited values.
                    if (parent.Document0.InheritPermission)
                    {
                        inheritEnum = parent.ePeer.Peer.DocumentSpace.EnumPermissions();
                        string key;
                        int pos, neg;
                        ListViewItem item;
                        while (inheritEnum.MoveNext())
                        {
                            key = (string)inheritEnum.Current;
                            pos = 0;
                            neg = 0;
                            parent.ePeer.Peer.DocumentSpace.GetPermission(key, ref pos, ref neg);
                            item = AddUserToList(parent.ePeer.Peer, listViewUsers, key, 0, 0, false);
                            ((ActorInfs)item.Tag).InheritPosInf = pos;
                            ((ActorInfs)item.Tag).InheritNegInf = neg;
                        }
                    }
                }
                catch { }
                Cursor.Current = Cursors.Default;
                return;
            }
            catch (Exception ex)
            {
                // Holders of ChangePermission get the ownership message; anyone else sees the
                // exception text.
                if (parent.HasPermission(ePermission.ChangePermission))
                    MessageBox2.Show(RC.PropertiesDialog.OnlyTakeOwnership, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    MessageBox2.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
		/// <summary>
		/// gets count of the tasks need to accomplish when this class's <see cref="Apply"/> method called
		/// </summary>
		/// <returns>count of the tasks</returns>
		public int GetApplyProgressCount()
		{
			// Counts changed rows times documents, matching the progress increments in Apply; for
			// example, 2 changed rows and 3 documents give 6, and a clean page gives 0.
			int count = 0;
			if(Changed)
				foreach(ListViewItem listViewItem in listViewUsers.Items)
					if(((ActorInfs)listViewItem.Tag).Changed)
						count ++;
			return count * parent.Documents.Count;
		}

		private void AdvancedSearchForm_OnChangeApplied()
		{
            // After the advanced form applies its changes, the page is marked clean and reloaded
            // from the documents.
            this.Changed = false;
			string elementSID = "";
			if(listViewUsers.SelectedItems.Count>0)
				elementSID = ((ActorInfs)listViewUsers.SelectedItems[0].Tag).ActorID;
			AddDocumentSecurityUsers();
			if(listViewUsers.Items.Count > 0)
			{
				int index = 0;
				// Reselects the previously selected actor by ID, taking the last match; if that
				// actor is gone, the first row is selected.
				if(elementSID != "")
				{
					foreach(ListViewItem listItem in listViewUsers.Items)
						if(((ActorInfs)listItem.Tag).ActorID == elementSID)
							index = listItem.Index;
				}
				listViewUsers.Items[index].Focused = true;
				listViewUsers.Items[index].Selected = true;
			}
		}


		internal static ListViewItem AddUserToList(Peer peer, ListView userList, string actorID, int pos, int neg, bool isNew)
		{
			ListViewItem listItem;
			
			// Returns the existing row when the given ID is already listed, so callers never get
			// duplicate rows.
			foreach(ListViewItem item in userList.Items)
			{
				if(((ActorInfs)item.Tag).ActorID == actorID)
				{
					return item;
				}
			}
			listItem = null;

			// The lookup may return a different ID than the one given, so the duplicate check is
			// repeated afterwards with the resolved ID.
			string id = actorID;
			string name;
			string fullName;
			int type = 0;
			try
			{
				Actor act = peer.Actors.GetInfo(actorID);
				id = act.ID;
				name = act.Name;
				fullName = act.FullName;
				// The actor type becomes the image index: 0 user, 1 group, 2 unknown.
				switch(act.Type)
				{
					case eActorType.User:
						type = 0;
						break;
					case eActorType.Group:
						type = 1;
						break;
					case eActorType.Unknown:
						type = 2;
						break;
				}
			}
			catch
			{
				try
				{
					// When lookup fails, the name is the second '|'-separated part, so "X|Name"
					// gives "Name". An ID without '|' makes the index throw, and the whole ID is
					// used instead; the icon is unknown either way.
					name = fullName = actorID.Split('|')[1];
				}
				catch { name = fullName = actorID; }
				type = 2;
			}

			foreach(ListViewItem item in userList.Items)
			{
				if(((ActorInfs)item.Tag).ActorID == id)
				{
					listItem = item;
					break;
				}
			}

			if(listItem == null)
			{
				listItem = userList.Items.Add(new ListViewItem(fullName, type));
                listItem.Tag = new ActorInfs(id, name, fullName, pos, neg, isNew);
			}
			// Newly added actors become the focused, selected row.
			if(isNew)
			{
				listItem.Focused = true;
				listItem.Selected = true;
			}
			return listItem;
		}

		/// <summary>
		/// accomplish the changes , 
		/// </summary>
		/// <returns>false if the user cancelled</returns>
		public bool Apply()
		{
			// Stays true; Apply returns false only when the user declines the empty-list prompt.
			bool result = true;
			if(Changed)
			{
				// An empty list asks for confirmation first. The name shown is the folder's PIDL
				// name, the first document's name followed by ", ..." when several are selected,
				// or the single document's name.
				if(listViewUsers.Items.Count == 0)
				{
					string docName;
					if(parent.data.IsFolder)
						docName = PIDLManager.GetPIDLData(parent.pidls[0]).Name;
					else if(parent.pidls.Length > 1)
						docName = parent.Document0.Name + ", ...";
					else
						docName = parent.Document0.Name;

					if(MessageBox.Show(string.Format(RC.AdvanceSecurityDialog.DeleteEveryOnePermission,
						docName),
						RC.PropertiesDialog.Security, MessageBoxButtons.YesNo,
						MessageBoxIcon.Warning) == DialogResult.No)
						return false;
				}
				ArrayList list = new ArrayList();
				foreach(Document doc in parent.Documents)
				{
					// Removed actors are cleared with 0/0 on every document before changed rows
					// are written, and then the queue is emptied.
					foreach(string actorID in removedActors)
					{
						doc.SetPermission(actorID, 0, 0);
					}
				}
				removedActors.Clear();
				foreach(ListViewItem listItem in listViewUsers.Items)
				{
					ActorInfs actInfs = (ActorInfs)listItem.Tag;
					if(actInfs.Changed) 
					{
						// Rows left with no own and no inherited values are collected here and
						// removed from the list after the loop.
						if(actInfs.PosInf==0 && actInfs.NegInf==0 &&
							actInfs.InheritPosInf==0 && actInfs.InheritNegInf==0)
							list.Add(listItem);

						// Each changed row is written to every document with one progress step per
						// write, and its baseline is then reset.
						foreach(Document doc in parent.Documents)
						{
							doc.SetPermission(actInfs.ActorID, actInfs.PosInf, actInfs.NegInf);
							parent.progress++;
						}
						actInfs.Changed=false;
					}
				}
				// index ends at the position of the last row removed. Selection then moves as in
				// removal: for example, 4 rows remaining and index 4 selects index 3.
				int index = -1;
				foreach(ListViewItem listItem in list)
				{
					index = listItem.Index;
					listItem.Remove();
				}
				if(index >= listViewUsers.Items.Count) 
					index--;
				if(index >= 0)
					listViewUsers.Items[index].Selected = true;
				// Marks the page clean, so a repeated Apply writes nothing until the next edit.
				Changed=false;
			}
			return result;
		}

 


	}
}
