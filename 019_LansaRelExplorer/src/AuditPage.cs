/*
 * A property-page control that shows and edits the audit settings of the documents held by its
 * parent PropertiesForm. FillData loads the page once: AddAllAudit fills the checked list with the
 * audit flags, and AddDocumentAuditUsers checks that every document audits the same actors with
 * the same masks, offers a reset when they differ, and lists each actor. The add, remove and check
 * handlers edit the SecurityPage.ActorInfs object kept in each list item's Tag, and they raise
 * Changed both here and on parent. Apply later writes removed actors, changed actors and the
 * inherit flag back to every document.
 */
namespace LansaRel.Explorer
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using LansaRel.Core;
	using LansaRel.Controls;

	internal class AuditPage : System.Windows.Forms.UserControl, IPropertyPage
	{
		private System.Windows.Forms.CheckBox checkBoxInherit;
		private System.Windows.Forms.Label lblActors;
		private System.Windows.Forms.Label labelSuccessfull;
		private System.Windows.Forms.Label labelFailed;
		private LansaRel.Controls.CheckedListBoxPNEx checkedListBox;
		private System.Windows.Forms.Label labelAudits;
		private System.Windows.Forms.Button buttonRemoveUser;
		private System.Windows.Forms.Button buttonAddUser;
		private System.Windows.Forms.ListView listViewUsers;
		private System.Windows.Forms.ColumnHeader chName;
		private System.Windows.Forms.ImageList imageList;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 1023 has its ten low bits set (2^10 - 1), so it serves as the combined entry, and
		/// AddAllAudit walks the single flags 1, 2, 4, … 512 below it.
		/// </summary>
		private const int AllAudits = 1023;

		private PropertiesForm parent;
		/// <summary>
		/// Makes FillData load the page only on its first call.
		/// </summary>
		private bool Filled = false;
		/// <summary>
		/// Set by every edit; while it is false, Apply writes nothing and GetApplyProgressCount
		/// returns 0.
		/// </summary>
		private bool Changed = false;
		/// <summary>
		/// Makes Apply write checkBoxInherit's state to each document's InheritAudit.
		/// </summary>
		private bool inheritChanged = false;
		/// <summary>
		/// ActorIDs removed from the list but not yet cleared in the documents; Apply clears them,
		/// and re-adding an actor takes its ID back out.
		/// </summary>
		private ArrayList removedActors;

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.checkBoxInherit = new System.Windows.Forms.CheckBox();
			this.lblActors = new System.Windows.Forms.Label();
			this.labelSuccessfull = new System.Windows.Forms.Label();
			this.labelFailed = new System.Windows.Forms.Label();
			this.checkedListBox = new LansaRel.Controls.CheckedListBoxPNEx();
			this.labelAudits = new System.Windows.Forms.Label();
			this.buttonRemoveUser = new System.Windows.Forms.Button();
			this.buttonAddUser = new System.Windows.Forms.Button();
			this.listViewUsers = new System.Windows.Forms.ListView();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// checkBoxInherit
			// 
			this.checkBoxInherit.Enabled = false;
			this.checkBoxInherit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxInherit.Location = new System.Drawing.Point(8, 318);
			this.checkBoxInherit.Name = "checkBoxInherit";
			this.checkBoxInherit.Size = new System.Drawing.Size(334, 30);
			this.checkBoxInherit.TabIndex = 8;
			this.checkBoxInherit.Text = "checkBoxInherit";
			this.checkBoxInherit.CheckedChanged += new System.EventHandler(this.checkBoxInherit_CheckedChanged);
			// 
			// lblActors
			// 
			this.lblActors.Location = new System.Drawing.Point(8, 12);
			this.lblActors.Name = "lblActors";
			this.lblActors.Size = new System.Drawing.Size(120, 13);
			this.lblActors.TabIndex = 0;
			this.lblActors.Text = "lblActors";
			// 
			// labelSuccessfull
			// 
			this.labelSuccessfull.Location = new System.Drawing.Point(214, 172);
			this.labelSuccessfull.Name = "labelSuccessfull";
			this.labelSuccessfull.Size = new System.Drawing.Size(60, 16);
			this.labelSuccessfull.TabIndex = 6;
			this.labelSuccessfull.Text = "labelSuccessfull";
			// 
			// labelFailed
			// 
			this.labelFailed.Location = new System.Drawing.Point(275, 172);
			this.labelFailed.Name = "labelFailed";
			this.labelFailed.Size = new System.Drawing.Size(60, 13);
			this.labelFailed.TabIndex = 7;
			this.labelFailed.Text = "labelFailed";
			// 
			// checkedListBox
			// 
			this.checkedListBox.AutoScroll = true;
			this.checkedListBox.BackColor = System.Drawing.SystemColors.Window;
			this.checkedListBox.Enabled = false;
			this.checkedListBox.Exclusive = false;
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
			// labelAudits
			// 
			this.labelAudits.Location = new System.Drawing.Point(8, 146);
			this.labelAudits.Name = "labelAudits";
			this.labelAudits.Size = new System.Drawing.Size(168, 42);
			this.labelAudits.TabIndex = 4;
			this.labelAudits.Text = "labelAudits";
			this.labelAudits.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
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
			// AuditPage
			// 
			this.Controls.Add(this.checkBoxInherit);
			this.Controls.Add(this.lblActors);
			this.Controls.Add(this.labelSuccessfull);
			this.Controls.Add(this.labelFailed);
			this.Controls.Add(this.checkedListBox);
			this.Controls.Add(this.labelAudits);
			this.Controls.Add(this.buttonRemoveUser);
			this.Controls.Add(this.buttonAddUser);
			this.Controls.Add(this.listViewUsers);
			this.Name = "AuditPage";
			this.Size = new System.Drawing.Size(344, 384);
			this.ResumeLayout(false);
		}

		#endregion

		public AuditPage(PropertiesForm parent)
		{
			// parent is stored before the controls are built, and the three icons are added in
			// this order, so their image indices are 0, 1 and 2.
			this.parent  = parent;
			InitializeComponent();

			removedActors = new ArrayList();

			imageList.Images.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "User.ico"));
			imageList.Images.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "Group.ico"));
			imageList.Images.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "UnknownUser.ico"));

			lblActors.Text = RC.PropertiesDialog.GroupUserNames;
			buttonAddUser.Text = RC.Labels.Add;
			buttonRemoveUser.Text = RC.Labels.Remove;
			listViewUsers.Columns[0].Text = RC.Labels.Name;
			labelAudits.Text = RC.PropertiesDialog.Audits;
			labelSuccessfull.Text = RC.PropertiesDialog.Successful;
			labelFailed.Text = RC.PropertiesDialog.Failed;
			checkBoxInherit.Text = RC.AdvanceSecurityDialog.InheritAudit;
		}

		public void FillData()
		{
			// The first row is selected so that SelectedIndexChanged loads its masks into the
			// checked list straight away.
			if (!Filled)
			{
				Filled = true;
				AddAllAudit();
				AddDocumentAuditUsers();
				if (listViewUsers.Items.Count > 0)
				{
					listViewUsers.Items[0].Focused = true;
					listViewUsers.Items[0].Selected = true;
				}
				listViewUsers.Focus();
			}
		}

		/// <summary>
		///  event handlers
		/// </summary>

		private void listViewUsers_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Delete only acts while the remove button is enabled, which happens only when a row
			// is selected.
			if ((e.KeyData == Keys.Delete) && buttonRemoveUser.Enabled)
			{
				this.buttonRemoveUser_Click(this, e);
			}
		}

		private void listViewUsers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The remove button and the checked list are enabled only with a selection; inherited
			// masks are shown as disabled entries and the actor's own masks as checkable ones.
			bool b = listViewUsers.SelectedItems.Count > 0;
			buttonRemoveUser.Enabled = checkedListBox.Enabled = b;
			if (b)
			{
				SecurityPage.ActorInfs pPD = ((SecurityPage.ActorInfs)listViewUsers.SelectedItems[0].Tag);
				checkedListBox.PosDisabled = pPD.InheritPosInf;
				checkedListBox.NegDisabled = pPD.InheritNegInf;
				checkedListBox.Pos = pPD.PosInf;
				checkedListBox.Neg = pPD.NegInf;
				labelAudits.Text = string.Format(RC.PropertiesDialog.AuditsFor, pPD.ActorName);
			}
			else
			{
				checkedListBox.Reset();
				labelAudits.Text = RC.PropertiesDialog.Audits;
			}
		}

		private void buttonAddUser_Click(object sender, System.EventArgs e)
		{
			LansaRel.Controls.DirectoryObjectPicker dsObjectPicker = new LansaRel.Controls.DirectoryObjectPicker();
			// For a remote peer the picker browses that peer's machine, not the local one.
			if (parent.ePeer.Peer.IsRemote)
			{
				dsObjectPicker.TargetComputer = parent.ePeer.Peer.Name;
			}

			if (dsObjectPicker.ShowDialog(this.Handle) == System.Windows.Forms.DialogResult.OK)
			{
				ListViewItem lvi;
				foreach(LansaRel.Controls.DirectoryObjectPicker.ObjectInfo selectedObj in dsObjectPicker.SelectedObjects)
				{
					try
					{
						lvi = SecurityPage.AddUserToList(parent.ePeer.Peer, listViewUsers, selectedObj.SID, 8, 2, true);
						if (((SecurityPage.ActorInfs)lvi.Tag).Changed)
						{
							// A re-added actor must leave removedActors, or Apply would clear the
							// audits just given to it.
							if (removedActors.Contains(((SecurityPage.ActorInfs)lvi.Tag).ActorID))
							{
								removedActors.Remove(((SecurityPage.ActorInfs)lvi.Tag).ActorID);
							}
							Changed = true;
							parent.Changed = true;
						}
					}
					catch
					{
					}
				}
			}
		}

		private void buttonRemoveUser_Click(object sender, System.EventArgs e)
		{
			if (listViewUsers.SelectedItems.Count > 0)
			{
				ListViewItem lvi = listViewUsers.SelectedItems[0];
				SecurityPage.ActorInfs sID = (SecurityPage.ActorInfs)listViewUsers.SelectedItems[0].Tag;
				// An actor with only inherited masks cannot be removed and gets a warning. One
				// with inherited and own masks loses only its own masks and stays listed. One with
				// no inherited masks is removed and queued for clearing.
				if ((sID.InheritPosInf != 0) || (sID.InheritNegInf != 0))
				{
					if ((sID.PosInf == 0) && (sID.NegInf == 0))
					{
						MessageBox.Show(string.Format(RC.PropertiesDialog.RemoveInheritPrevent, sID.ActorName), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					else
					{
						checkedListBox.Pos = checkedListBox.Neg = sID.PosInf = sID.NegInf = 0;
						checkedListBox.PosDisabled = sID.InheritPosInf;
						checkedListBox.NegDisabled = sID.InheritNegInf;
						parent.Changed = Changed = true;
					}
				}
				else
				{
					removedActors.Add(((SecurityPage.ActorInfs)lvi.Tag).ActorID);
					int index = lvi.Index;
					lvi.Remove();
					// Keeps the selection near the removed row: removing index 2 of 3 rows leaves
					// a count of 2, so index 2 drops to 1; removing the only row gives -1, and
					// nothing is selected.
					if (index >= listViewUsers.Items.Count) --index;
					if (index >= 0)
						listViewUsers.Items[index].Selected = true;
					parent.Changed = Changed = true;
				}
			}
		}

		private void checkedListBox_ItemCheck(LansaRel.Controls.CheckedListBoxPNEx.ItemCheckExEventArgs e)
		{
			parent.Changed = Changed = true;
			// Relies on a selected row, since the checked list is enabled only while one exists;
			// only the side that changed (success or failure) is copied back.
			SecurityPage.ActorInfs pPD = (SecurityPage.ActorInfs)listViewUsers.SelectedItems[0].Tag;
			if (e.Check == LansaRel.Controls.CheckedListBoxPNEx.CheckItem.Pos)
				pPD.PosInf = checkedListBox.Pos;
			else
				pPD.NegInf = checkedListBox.Neg;
		}

		private void checkBoxInherit_CheckedChanged(object sender, System.EventArgs e)
		{
			// Turning inheritance on only marks the change; the inherited actors are re-added by
			// Apply.
			if (checkBoxInherit.Checked)
			{
				Changed = inheritChanged = parent.Changed = true;
			}
			else
			{
				bool b = false;
				foreach(ListViewItem lvi in listViewUsers.Items)
				{
					if ((((SecurityPage.ActorInfs)lvi.Tag).InheritNegInf != (int)ePermission.None) ||
						(((SecurityPage.ActorInfs)lvi.Tag).InheritPosInf != (int)ePermission.None))
					{
						b = true;
					}
				}
				// When an actor has inherited masks, the dialog decides. OK ORs the inherited
				// masks into the actor's own and clears the inherited ones. No drops the inherited
				// masks and removes rows left with no own masks. Any other answer re-checks the
				// box.
				if (b)
				{
					ChangeInheritForm dlg = new ChangeInheritForm(false);
					System.Windows.Forms.DialogResult result = dlg.ShowDialog();
					if ((result == System.Windows.Forms.DialogResult.OK) ||
						(result == System.Windows.Forms.DialogResult.No))
					{
						for (int i = 0; i < listViewUsers.Items.Count; ++i)
						{
							SecurityPage.ActorInfs sID = (SecurityPage.ActorInfs)listViewUsers.Items[i].Tag;
							if (result == System.Windows.Forms.DialogResult.OK)
							{
								sID.PosInf |= sID.InheritPosInf;
								sID.NegInf |= sID.InheritNegInf;
								sID.InheritPosInf = sID.InheritNegInf = (int)ePermission.None;
							}
							else
							{
								// remove not selected items unless there are in local inheritate audits
								sID.InheritPosInf = sID.InheritNegInf = (int)ePermission.None;
								if ((sID.PosInf | sID.NegInf) == (int)ePermission.None)
								{
									// i-- compensates for the shift after RemoveAt, so the item
									// that moves into slot i is still checked.
									listViewUsers.Items.RemoveAt(i--);
								}
							}
						}
						if (listViewUsers.SelectedItems.Count > 0)
						{
							SecurityPage.ActorInfs sID = (SecurityPage.ActorInfs)listViewUsers.SelectedItems[0].Tag;
							checkedListBox.PosDisabled = (int)ePermission.None;
							checkedListBox.NegDisabled = (int)ePermission.None;
							checkedListBox.Pos = sID.PosInf;
							checkedListBox.Neg = sID.NegInf;
						}
						Changed = inheritChanged = parent.Changed = true;
					}
					else
					{
						// The handler is detached while Checked is restored, so this handler does
						// not run again and no change is recorded.
						checkBoxInherit.CheckedChanged -= new System.EventHandler(this.checkBoxInherit_CheckedChanged);
						checkBoxInherit.Checked = true;
						checkBoxInherit.CheckedChanged += new System.EventHandler(this.checkBoxInherit_CheckedChanged);
					}
				}
				else
				{
					Changed = inheritChanged = parent.Changed = true;
				}
			}
		}

		/// <summary>
		/// The combined entry comes first. Then each power of two is added only if its ePermission
		/// name starts with a letter; a value with no named member formats as digits and is
		/// skipped.
		/// </summary>
		private void AddAllAudit()
		{
			// put all permission in the list first
			checkedListBox.AddItem(eEnums.Get((ePermission)AllAudits), AllAudits);
			for (int i = 1; i < AllAudits; i *= 2)
			{
				string s = ((ePermission)i).ToString();
				if (Char.IsLetter(s, 0))
					checkedListBox.AddItem(eEnums.Get((ePermission)i), i);
			}
		}

		private void AddDocumentAuditUsers()
		{
			Hashtable hashtable = new Hashtable();
			Hashtable hashtable2 = new Hashtable();
			bool b = false;

			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// first check audits of each Document
				Document pD = null;
				// count stays -1 until the first document fills hashtable with its audited actor
				// names. Later documents are compared with that set. A different InheritAudit from
				// Document0, a different actor count or an unknown name sets b and records that
				// document in pD.
				int count = -1;
				foreach (Document pdD in parent.Documents)
				{
					Enumerator enumerator = pdD.EnumAudits();
					if (parent.Document0.InheritAudit != pdD.InheritAudit)
					{
						pD = (Document)pdD;
						b = true;
						break;
					}
					else if (-1 == count)
					{
						count = enumerator.GetArrayList().Count;
						while (enumerator.MoveNext())
						{
							hashtable[enumerator.Current] = -1;
						}
					}
					else if (count != enumerator.GetArrayList().Count)
					{
						pD = (Document)pdD;
						b = true;
						break;
					}
					else
					{
						while (enumerator.MoveNext())
						{
							if (!hashtable.Contains(enumerator.Current))
							{
								pD = (Document)pdD;
								b = true;
								break;
							}
						}
					}
				}	
				if (!b)
				{
					// Documents have the number of audited actors, so now check :)...

					foreach (Document pdD in parent.Documents)
					{
						if (!b)
						{
							foreach (string userName in hashtable.Keys)
							{
								// The two masks are packed into one long, success in the high 32
								// bits and failure in the low: sp = 3, sf = 5 gives (3 << 32) + 5
								// = 12884901893. Any document whose packed value differs from the
								// first one sets b.
								long audit = 0;
								int sp = 0;
								int sf = 0;
								pdD.GetAudit(userName, ref sp, ref sf);
								audit = (long)sp << 32;
								audit += (long)sf;
								if (hashtable2.Contains(userName))
								{
									if (((long)hashtable2[userName]) != audit)
									{
										pD = (Document)pdD;
										b = true;
										break;
									}
								}
								else
								{
									hashtable2[userName] = audit;
								}
							}
						}
					}
				}
				if (b)
				{
					string s = string.Format(RC.PropertiesDialog.ResetDifferentAuditPrompt, parent.Document0.Name, pD.Name);
					// Declining the reset returns early, and the add button and inherit box stay
					// disabled as the designer left them.
					if (MessageBox2.Show(s, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
					{
						return;
					}
				}

				Cursor.Current = Cursors.WaitCursor;

				checkedListBox.Reset();
				buttonAddUser.Enabled = checkBoxInherit.Enabled = true;
				checkBoxInherit.Visible = !parent.FolderProperty;
				listViewUsers.Items.Clear();
				// After a confirmed reset, each document's audits are set with a null actor and
				// None masks, InheritAudit is turned on, and no own entries are listed.
				if (b)
				{
					// reset all audits in all documents
					foreach (Document pdD2 in parent.Documents)
					{
						pdD2.SetAudit(null, (int)ePermission.None, (int)ePermission.None);
						if (!pdD2.InheritAudit)
						{
							pdD2.InheritAudit = true;
						}
					}
				}
				else
				{	// add all non repeating audits to the list
					foreach (string userName in hashtable.Keys)
					{
						// Unpacks the value built above: the high 32 bits become the success mask
						// and the low 32 bits the failure mask.
						long audit = ((long)hashtable2[userName]);
						SecurityPage.AddUserToList(parent.ePeer.Peer, listViewUsers, userName, 
							(int)(audit >> 32), (int)(audit & 0xFFFFFFFF), false);
					}
				}
				try
				{
					// The box is checked with its handler detached so loading is not counted as an
					// edit; DocumentSpace actors are added with own masks of 0 and their space
					// masks as the inherited ones.
					if (parent.Document0.InheritAudit)
					{
						checkBoxInherit.CheckedChanged -= new System.EventHandler(this.checkBoxInherit_CheckedChanged);
						checkBoxInherit.Checked = true;
						checkBoxInherit.CheckedChanged += new System.EventHandler(this.checkBoxInherit_CheckedChanged);
						Enumerator enumerator = parent.ePeer.Peer.DocumentSpace.EnumAudits();
						while (enumerator.MoveNext())
						{
							string userName = (string)enumerator.Current;
							int sp = 0, sf = 0;
							parent.ePeer.Peer.DocumentSpace.GetAudit(userName, ref sp, ref sf);
							ListViewItem lvi = SecurityPage.AddUserToList(parent.ePeer.Peer, listViewUsers, userName, 
								0, 0, false);
							((SecurityPage.ActorInfs)lvi.Tag).InheritPosInf = sp;
							((SecurityPage.ActorInfs)lvi.Tag).InheritNegInf = sf;
						}
					}
				}
				catch
				{
				}
				// restore cursor 
				Cursor.Current = Cursors.Default;
			}
			catch (Exception e)
			{
				// Any failure during loading is reported in a message box, and the page stays as
				// far as it got.
				MessageBox2.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}	
		}

		#region IPropertyPage Members

		public int GetApplyProgressCount()
		{
			// Changed actors times documents, matching the progress steps in Apply: 2 changed
			// actors over 3 documents gives 6.
			int count = 0;
			if (Changed)
			{
				foreach (ListViewItem lvi in listViewUsers.Items)
				{
					if (((SecurityPage.ActorInfs)lvi.Tag).Changed)
						++count;
				}
			}
			return count * parent.Documents.Count;
		}

		public bool Apply()
		{
			// Order matters: removed actors are cleared in every document first, and then each
			// changed actor is written to each document. Rows left with no own or inherited masks
			// are collected in al and removed after the loop, because Items cannot be changed
			// while it is being enumerated.
			if (Changed)
			{
				// apply all changes
				ArrayList al = new ArrayList();
				foreach (Document pDocument in parent.Documents)
				{
					foreach (string SID in removedActors)
						pDocument.SetAudit(SID, (int)ePermission.None, (int)ePermission.None);
				}
				removedActors.Clear();
				// remove remaining actors with no audits
				foreach(ListViewItem lvi in listViewUsers.Items)
				{
					SecurityPage.ActorInfs pd = (SecurityPage.ActorInfs)lvi.Tag;
					if (pd.Changed)
					{
						if ((pd.PosInf == (int)ePermission.None && pd.NegInf == (int)ePermission.None) && 
							(pd.InheritPosInf == (int)ePermission.None && pd.InheritNegInf == (int)ePermission.None))
							al.Add(lvi);
						foreach (Document pDocument in parent.Documents)
						{
							pDocument.SetAudit(pd.ActorID, pd.PosInf, pd.NegInf);
							parent.progress++;
						}
						pd.Changed = false;
					}
				}
				int selectIndex = -1;
				foreach(ListViewItem Item in al)
				{
					selectIndex = Item.Index;
					Item.Remove();
				}
				// Selects the row at the last removed row's index, or the one before it if that
				// index is now past the end.
				if (selectIndex >= this.listViewUsers.Items.Count) --selectIndex;
				if (selectIndex >= 0)
					this.listViewUsers.Items[selectIndex].Selected = true;
				// clear changed of page
				Changed = false;
				// The inherit flag is written to every document; when it is on, the DocumentSpace
				// actors are added back as inherited entries, as when the page is loaded.
				if (inheritChanged)
				{
					foreach (Document pDocument in parent.Documents)
						pDocument.InheritAudit = checkBoxInherit.Checked;
					if (checkBoxInherit.Checked)
					{
						Enumerator enumerator = parent.ePeer.Peer.DocumentSpace.EnumAudits();
						while (enumerator.MoveNext())
						{
							string userName = (string)enumerator.Current;
							int sp = 0, sf = 0;
							parent.ePeer.Peer.DocumentSpace.GetAudit(userName, ref sp, ref sf);
							ListViewItem lvi = SecurityPage.AddUserToList(parent.ePeer.Peer, listViewUsers, userName, 
								0, 0, false);
							((SecurityPage.ActorInfs)lvi.Tag).InheritPosInf = sp;
							((SecurityPage.ActorInfs)lvi.Tag).InheritNegInf = sf;
						}
					}
				}
			}
			// Apply returns true on every path, including when nothing changed.
			return true;
		}

		#endregion
	}
}
