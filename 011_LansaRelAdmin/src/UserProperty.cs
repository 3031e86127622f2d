/*
 * Dialog for adding a user or group, or editing one, and setting its allow and deny privilege
 * masks. The constructor builds the controls, fills in localized text and fills the checked list
 * with privileges. On Load, a null actor puts the dialog in new-user mode; otherwise the name,
 * access level and privilege masks are shown from the actor. Name edits, picker selections and
 * item checks all update the Ok button, and a typed name that no longer matches clears the actor.
 * Ok_Click resolves the actor from the typed name when needed, refuses duplicates in new-user
 * mode, and writes the privileges through SetPrivilege.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Core;

namespace LansaRel.Admin
{
	internal class UserProperty : System.Windows.Forms.Form
	{
		/// <summary>
		/// A null value at Load selects new-user mode; later it is replaced by the picker, cleared
		/// by name edits and resolved again in Ok_Click.
		/// </summary>
		public Actor actor;
		private string actorID;	
		/// <summary>
		/// Set only in Load, so it stays true after Ok_Click or the picker fills in the actor,
		/// which keeps the duplicate check active.
		/// </summary>
		private bool isNewUser;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.Button Help;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Button Ok;
		private System.Windows.Forms.TabPage GeneraltabPage;
		private LansaRel.Controls.IconBox iconBox1;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblRoleMembership;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Button btnBrowseUser;
		private System.Windows.Forms.Label lblAccessLevel;
		private System.Windows.Forms.Label lblAllow;
		private System.Windows.Forms.Label lblDeny;
		private LansaRel.Controls.CheckedListBoxPNEx checkedListBox;
		private System.Windows.Forms.TextBox txtAccessLevel;
		private string ActorID
		{
			get {return actorID;}
			set {actorID = value;}
		}	
		
		public UserProperty()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Load_Resources();			
			// Must run after InitializeComponent, because it fills checkedListBox.
			AddAllPrivilages();			
		}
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
		#region local members

		private void Load_Resources()
		{			
			this.Help.Text			 = RC.Labels.Help;
			
			this.lblRoleMembership.Text   = RC.Security_UserPropertiesDialog.RoleMembership;
			this.lblAllow.Text			 = RC.Labels.Allow;
			this.lblDeny.Text			 = RC.Labels.Deny;
			this.lblName.Text			 = RC.Labels.Name + ":";
			this.btnBrowseUser.Text	  = RC.Labels.BrowseDot;
			this.lblAccessLevel.Text	 = RC.Labels.AccessLevel + ":";
			
			this.GeneraltabPage.Text     = RC.Labels.General;						

			this.Cancel.Text			 = RC.Labels.Cancel;
			this.Ok.Text			     = RC.Labels.OK;
		}

		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl = new System.Windows.Forms.TabControl();
			this.GeneraltabPage = new System.Windows.Forms.TabPage();
			this.lblAllow = new System.Windows.Forms.Label();
			this.lblDeny = new System.Windows.Forms.Label();
			this.checkedListBox = new LansaRel.Controls.CheckedListBoxPNEx();
			this.txtAccessLevel = new System.Windows.Forms.TextBox();
			this.lblAccessLevel = new System.Windows.Forms.Label();
			this.btnBrowseUser = new System.Windows.Forms.Button();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblRoleMembership = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblName = new System.Windows.Forms.Label();
			this.iconBox1 = new LansaRel.Controls.IconBox();
			this.Help = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.Ok = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.GeneraltabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.GeneraltabPage);
			this.tabControl.Location = new System.Drawing.Point(6, 7);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(404, 356);
			this.tabControl.TabIndex = 0;
			this.tabControl.Enter += new System.EventHandler(this.tabControl_Enter);
			// 
			// GeneraltabPage
			// 
			this.GeneraltabPage.Controls.Add(this.lblAllow);
			this.GeneraltabPage.Controls.Add(this.lblDeny);
			this.GeneraltabPage.Controls.Add(this.checkedListBox);
			this.GeneraltabPage.Controls.Add(this.txtAccessLevel);
			this.GeneraltabPage.Controls.Add(this.lblAccessLevel);
			this.GeneraltabPage.Controls.Add(this.btnBrowseUser);
			this.GeneraltabPage.Controls.Add(this.txtName);
			this.GeneraltabPage.Controls.Add(this.lblRoleMembership);
			this.GeneraltabPage.Controls.Add(this.groupBox1);
			this.GeneraltabPage.Controls.Add(this.lblName);
			this.GeneraltabPage.Controls.Add(this.iconBox1);
			this.GeneraltabPage.Location = new System.Drawing.Point(4, 22);
			this.GeneraltabPage.Name = "GenareltabPage";
			this.GeneraltabPage.Size = new System.Drawing.Size(396, 330);
			this.GeneraltabPage.TabIndex = 0;
			this.GeneraltabPage.Text = "GenareltabPage";
			// 
			// lblAllow
			// 
			this.lblAllow.Location = new System.Drawing.Point(282, 104);
			this.lblAllow.Name = "lblAllow";
			this.lblAllow.Size = new System.Drawing.Size(45, 16);
			this.lblAllow.TabIndex = 6;
			this.lblAllow.Text = "lblAllow";
			// 
			// lblDeny
			// 
			this.lblDeny.Location = new System.Drawing.Point(330, 104);
			this.lblDeny.Name = "lblDeny";
			this.lblDeny.Size = new System.Drawing.Size(60, 13);
			this.lblDeny.TabIndex = 7;
			this.lblDeny.Text = "lblDeny";
			// 
			// checkedListBox
			// 
			this.checkedListBox.AutoScroll = true;
			this.checkedListBox.BackColor = System.Drawing.SystemColors.Window;
			this.checkedListBox.Exclusive = true;
			this.checkedListBox.Location = new System.Drawing.Point(64, 120);
			this.checkedListBox.Name = "checkedListBox";
			this.checkedListBox.Size = new System.Drawing.Size(320, 200);
			this.checkedListBox.TabIndex = 8;
			this.checkedListBox.ItemCheck += new LansaRel.Controls.ItemCheckPNExHandler(this.checkedListBox_ItemCheck);
			// 
			// txtAccessLevel
			// 
			this.txtAccessLevel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtAccessLevel.Location = new System.Drawing.Point(160, 64);
			this.txtAccessLevel.Name = "txtAccessLevel";
			this.txtAccessLevel.ReadOnly = true;
			this.txtAccessLevel.TabIndex = 2;
			this.txtAccessLevel.Text = "";
			// 
			// lblAccessLevel
			// 
			this.lblAccessLevel.Location = new System.Drawing.Point(64, 64);
			this.lblAccessLevel.Name = "lblAccessLevel";
			this.lblAccessLevel.TabIndex = 0;
			this.lblAccessLevel.Text = "lblAccessLevel";
			// 
			// btnBrowseUser
			// 
			this.btnBrowseUser.Location = new System.Drawing.Point(352, 40);
			this.btnBrowseUser.Name = "btnBrowseUser";
			this.btnBrowseUser.Size = new System.Drawing.Size(32, 20);
			this.btnBrowseUser.TabIndex = 3;
			this.btnBrowseUser.Text = "btnBrowseUser";
			this.btnBrowseUser.Click += new System.EventHandler(this.btnBrowseUser_Click);
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(160, 40);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(184, 20);
			this.txtName.TabIndex = 2;
			this.txtName.Text = "";
			this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
			// 
			// lblRoleMembership
			// 
			this.lblRoleMembership.Location = new System.Drawing.Point(64, 104);
			this.lblRoleMembership.Name = "lblRoleMembership";
			this.lblRoleMembership.Size = new System.Drawing.Size(128, 16);
			this.lblRoleMembership.TabIndex = 5;
			this.lblRoleMembership.Text = "lblRoleMembership";
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(64, 88);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(320, 3);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(64, 40);
			this.lblName.Name = "lblName";
			this.lblName.TabIndex = 0;
			this.lblName.Text = "lblName";
			// 
			// iconBox1
			// 
			this.iconBox1.Icon = null;
			this.iconBox1.Location = new System.Drawing.Point(16, 31);
			this.iconBox1.Name = "iconBox1";
			this.iconBox1.Size = new System.Drawing.Size(32, 32);
			this.iconBox1.TabIndex = 15;
			this.iconBox1.TabStop = false;
			// 
			// Help
			// 
			this.Help.Location = new System.Drawing.Point(320, 369);
			this.Help.Name = "Help";
			this.Help.TabIndex = 3;
			this.Help.Text = "Help";
			this.Help.Click += new System.EventHandler(this.Help_Click);
			// 
			// Cancel
			// 
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(224, 369);
			this.Cancel.Name = "Cancel";
			this.Cancel.TabIndex = 2;
			this.Cancel.Text = "Cancel";
			// 
			// Ok
			// 
			this.Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Ok.Enabled = false;
			this.Ok.Location = new System.Drawing.Point(128, 369);
			this.Ok.Name = "Ok";
			this.Ok.TabIndex = 1;
			this.Ok.Text = "Ok";
			this.Ok.Click += new System.EventHandler(this.Ok_Click);
			// 
			// UserProperty
			// 
			this.AcceptButton = this.Ok;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(415, 399);
			this.Controls.Add(this.Help);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.Ok);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserProperty";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.LoginProp_Load);
			this.tabControl.ResumeLayout(false);
			this.GeneraltabPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void Ok_Click(object sender, System.EventArgs e)
		{			
			try
			{
				// The actor is null here when the name was typed, or when the typed name stopped
				// matching the picked actor; ValidateUsername may first add the machine's user
				// domain to a bare name.
				if (actor == null) 
				{
					string username = txtName.Text;
					ValidateUsername(ref username);
					actor = GlobalDefinitions.peerInfo.Peer.Actors.Get(username);
					actorID = actor.ID;
				}
				if(isNewUser && Users.LoginsHashtable.Contains(ActorID))
				{
					string username = actor.Name;					
					if(actor.Type == eActorType.User)
					{
						MessageBox.Show( string.Format(RC.Security_UserPropertiesDialog.UserAlreadyExist , username) ,RC.MainLayout.LansaRel , MessageBoxButtons.OK , MessageBoxIcon.Hand);
					}
					else
						MessageBox.Show( string.Format( RC.Security_UserPropertiesDialog.GroupAlreadyExist , username) , RC.MainLayout.LansaRel , MessageBoxButtons.OK , MessageBoxIcon.Hand);
					// None cancels the Ok button's DialogResult.OK, so the dialog stays open for
					// correction.
					DialogResult = DialogResult.None;
					return;
				}
				if ( actor.Name == "" | actor.Name == null) throw new Exception(RC.Messages.InvalidNameorDomain);
				
				// A side whose checked mask equals the actor's own stored mask is sent as -1, so
				// only the changed side is written.
				GlobalDefinitions.peerInfo.Peer.Actors.SetPrivilege( actorID,
																	(checkedListBox.Pos != actor.pureAllowed) ? (ePrivilege)checkedListBox.Pos : (ePrivilege)(-1) ,
																	(checkedListBox.Neg != actor.pureDenied)? (ePrivilege)checkedListBox.Neg : (ePrivilege)( -1 ) );			
			} 
			catch(LessPrivilegeException le)
			{
				MessageBox.Show( string.Format(RC.Messages.WithoutManageRoles, le.Actor.Name), RC.MainLayout.LansaRel , MessageBoxButtons.OK , MessageBoxIcon.Hand);
				// Cancel closes the dialog after the message.
				DialogResult = DialogResult.Cancel;
			}
			catch(Exception ex)
			{				
				MessageBox.Show(  ex.Message, RC.MainLayout.LansaRel , MessageBoxButtons.OK , MessageBoxIcon.Hand);
				DialogResult = DialogResult.None;
			}
		}
		private bool ValidateUsername(ref string username)
		{
			bool invalid=false;
			bool hasAtSign=false;
			foreach(char c in username)
			{
				if(c == '@') hasAtSign=true;
				if( !Char.IsLetterOrDigit(c) &&
					c!= '\\' && c!= '@' )
				{
					if( !(c=='.' && hasAtSign) )
						invalid=true;
				}										
			}
			if(!invalid)
			{
				if(username.IndexOf('\\') == -1 && username.IndexOf('@') == -1)
				{
					username = System.Environment.UserDomainName + '\\' + username;
				}
				if(username.IndexOf('\\') == 0  || username.IndexOf('@') == 0)
				{
					invalid=true;
				}
			}
			return !invalid;
		}
			

		/// <summary>
		/// Walks the powers of two below All and keeps a flag only when its enum text starts with a
		/// letter, so undefined values, which format as digits, are skipped. Each entry is stored
		/// as display text, then "\n", then the value, so that sorting orders by text. "All" is
		/// then added first, followed by the sorted flags.
		/// </summary>
		private void AddAllPrivilages()
		{	
			ArrayList ar = new ArrayList();
			for(int i=1; i<(int)ePrivilege.All; i*=2) 
			{
				if (char.IsLetter( ((ePrivilege)i).ToString(), 0))
					ar.Add(eEnums.Get((ePrivilege)i) + "\n" + i);
			}				
			ar.Sort();
			
			checkedListBox.AddItem(eEnums.Get(ePrivilege.All), (int)ePrivilege.All);
			foreach(string s in ar)
				checkedListBox.AddItem(  s.Split('\n')[0], Convert.ToInt32(s.Split('\n')[1]));
							
		}

		private void LoginProp_Load(object sender, System.EventArgs e)
		{			
			if(actor==null)
			{
				isNewUser = true;				
				Text = RC.Security_UserPropertiesDialog.TitleNewUser;
				lblName.Text = '&' + lblName.Text;	
				lblAccessLevel.Visible = txtAccessLevel.Visible = false;
				iconBox1.Icon = new Icon(LansaRel.Core.Environment.Path.Icon + "user.ico");
				// A new user starts with only Unknown checked on the allow side.
				checkedListBox.Pos = (int)ePrivilege.Unknown;
			}
			else
			{
				txtName.Text = (actor.UPN == "") ? actor.Name : actor.UPN;
				txtName.ReadOnly=true;
				txtName.BorderStyle = System.Windows.Forms.BorderStyle.None;
				
				btnBrowseUser.Visible = false;

				txtAccessLevel.Text = (actor.AccessLevel ==0) ? "" : GlobalDefinitions.peerInfo.GetAccessLevel(actor.AccessLevel);					
				ActorID = actor.ID;
				this.Text = string.Format(RC.Security_UserPropertiesDialog.Title , actor.Name);					
				iconBox1.Icon = new Icon(LansaRel.Core.Environment.Path.Icon + (actor.Type == eActorType.User ? "user.ico" : "group.ico"));								
				
				// The disabled masks show the actor's full allowed and denied sets, while Pos and
				// Neg hold only the actor's own settings, which Ok_Click later compares against.
				checkedListBox.PosDisabled = (int)actor.allowed;
				checkedListBox.NegDisabled = (int)actor.denied;
				
				checkedListBox.Pos = (int)actor.pureAllowed;
				checkedListBox.Neg = (int)actor.pureDenied;
			}	
			// Setting txtName.Text above runs Changed through TextChanged, so Ok is turned off
			// again until the user makes a change.
			Ok.Enabled = false;
		}

		private void tabControl_Enter(object sender, System.EventArgs e)
		{
			if(actor==null)
				txtName.Focus();
			else
				checkedListBox.Focus();
		}

		private void btnBrowseUser_Click(object sender, System.EventArgs e)
		{
			DirectoryObjectPicker iadmin = new DirectoryObjectPicker();
			iadmin.MultiSelect = false;
			if (iadmin.ShowDialog(this.Handle) == DialogResult.OK) 
			{
				if (iadmin.SelectedObjects.Count > 0) 
				{														
					// Setting txtName next raises TextChanged, which matches the new actor and
					// keeps it; Ok is then enabled even if Pos equals Neg.
					actor = GlobalDefinitions.peerInfo.Peer.Actors.Get(((DirectoryObjectPicker.ObjectInfo)iadmin.SelectedObjects[0]).SID);
					txtName.Text =  (actor.UPN == "") ? actor.Name : actor.UPN;
					ActorID = actor.ID;
					Ok.Enabled = true;				
				}								
			}
		}

		private void txtName_TextChanged(object sender, System.EventArgs e)
		{
			Changed();
			if(actor!=null)
			{
				
				// The comparison is trimmed and ignores case, so "Name " still matches "name"; any
				// other text drops the actor, and Ok_Click then resolves the name again.
				if(string.Compare(txtName.Text.Trim(), 
								 (actor.UPN == "")?actor.Name: actor.UPN,
								  true) != 0)				                    
				{
					actor = null;
				}
			}
		}

		private void Help_Click(object sender, System.EventArgs e)
		{
			GlobalDefinitions.OnShowHelp ( NodeFlag.Users);
		}

		private void checkedListBox_ItemCheck(CheckedListBoxPNEx.ItemCheckExEventArgs e)
		{
			Changed();
		}

		private void Changed()
		{
			// Ok needs a name that is not blank and allow and deny masks that differ; for example,
			// nothing checked on either side (0 and 0) disables it.
			Ok.Enabled = ( ( txtName.Text.Trim().Length > 0 ) && ( checkedListBox.Pos != checkedListBox.Neg ) );
		}	
	}	
}
