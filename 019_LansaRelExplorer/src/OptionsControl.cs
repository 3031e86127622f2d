/*
 * Builds an options page with two check-box lists, one for main-layout folders (each tagged with
 * an int folder flag) and one for advanced settings (each tagged with an eOption). The constructor
 * fills both lists from the current Global and Options state, adds some items only when the
 * edition or peer supports the feature, and then clears Changed. The ItemCheck handlers keep the
 * workspace entries consistent, move the remote-spaces entry, and raise Changed. OnApply writes
 * back only the items that differ from stored state and does nothing unless Changed is set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using LansaRel.Core;
using static LansaRel.Core.Peer;
using LansaRel.Win32.User;
using LansaRel.Win32.Shell;
using LansaRel.Win32;
using LansaRel.Controls.Utility;
using Microsoft.Win32;

namespace LansaRel.Explorer
{
	public class OptionsControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView mainLayoutItems;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListView advancedSettingItems;
		private System.Windows.Forms.ColumnHeader columnHeader1;		
		private System.Windows.Forms.ColumnHeader columnHeader2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ListViewItem remoteSpacesItem ;

		private bool changed = false;
		/// <summary>
		/// Setting true also calls Utility.ApplyChanged with this control's handle, so the host
		/// learns there is something to apply; setting false only clears the flag.
		/// </summary>
		private bool Changed
		{
			get{
				return changed;
			}
			set{
				changed = value;
				if ( changed )
					Utility.ApplyChanged(this.Handle);
			}
		}

		/// <summary>
		/// The Tag keeps the folder flag for OnApply. The icon index comes from SHGetFileInfo with
		/// USEFILEATTRIBUTES on Global.FolderExt[Flag], so no real file has to exist. The index
		/// points into the system small image list attached in the constructor.
		/// </summary>
		private void AddMainLayoutItem(string Name , int Flag)
		{
			ListViewItem item = new ListViewItem();
			item.Text = Name ;
			item.Checked = Global.IsFolderAvailabel(Flag);
			item.Tag = Flag ;
			SHFILEINFO fi = new SHFILEINFO();
			Win32.Shell.API.SHGetFileInfo(Global.FolderExt[Flag],(int)SH_FILE_ATTRIBUTE.NORMAL ,ref fi ,Marshal.SizeOf(fi) , (uint)(SHGFI.SYSICONINDEX|SHGFI.USEFILEATTRIBUTES));
			item.ImageIndex = fi.iIcon;
			this.mainLayoutItems.Items.Add(item);
		}

		/// <summary>
		/// The Tag keeps the eOption so OnApply can compare and write it back. The check state
		/// starts from Options.Get.
		/// </summary>
		private void AddSeetingItem(string Name , eOption option)
		{
			ListViewItem item = new ListViewItem();
			item.Text = Name ;
			item.ToolTipText = Name;
			item.Checked = Options.Get(option);
			item.Tag = option ;
			this.advancedSettingItems.Items.Add(item);
		}


		public OptionsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			//Init ImageList
			Win32.User.API.SendMessage(mainLayoutItems.Handle, Win32.User.API.LVM_SETIMAGELIST, 1, (int)Global.himlSmall);
			this.label1.Text = RC.OptionsDialog.MainLayoutSettings;
			// Add items 
			AddMainLayoutItem(RC.MainLayout.Workspace , 1);
			AddMainLayoutItem(RC.MainLayout.DocumentSpace , 2);
			if(Edition.Support(eFeature.RemotePeer))
				AddMainLayoutItem(RC.MainLayout.RemoteSpaces , 4);
			if(Edition.Support(eFeature.Template))
				AddMainLayoutItem(RC.MainLayout.Templates , 6);
			if(EPeers.DefaultPeerSupports(eNewFeature.Listing))
				AddMainLayoutItem(RC.MainLayout.Published , 17);
			AddMainLayoutItem(RC.MainLayout.Search , 7);
			AddMainLayoutItem(RC.MainLayout.Shredder , 8);
            AddMainLayoutItem(RC.MainLayout.Favorites, 16);
			if(Edition.Support(eFeature.Tray))
			{
				AddMainLayoutItem(RC.MainLayout.Intray , 9);
				AddMainLayoutItem(RC.MainLayout.Outtray , 11);
            }
			this.label2.Text = RC.OptionsDialog.AdvancedSettings;
			AddSeetingItem(RC.OptionsDialog.ShowGhostFolders , eOption.ShowGhostFolders);
			AddSeetingItem(RC.OptionsDialog.ShowFiles , eOption.ShowFiles);
			AddSeetingItem(RC.OptionsDialog.ShowFullPathInViewByBar , eOption.ShowFullPathInViewByBar);
			if(Edition.Support(eFeature.RemotePeer))
				AddSeetingItem(RC.OptionsDialog.ShowRemotePeersUnderRoot , eOption.RemotePeersUnderRoot);
			AddSeetingItem(RC.OptionsDialog.ShowHint , eOption.ShowHints);
			if(!Options.Get(eOption.DisableFSRecord))
				AddSeetingItem(RC.OptionsDialog.DisplayPreview , eOption.DisplayPreview);
			if(Edition.Support(eFeature.FSRecord))
				AddSeetingItem(RC.OptionsDialog.NewDocumentInheritMyAccessLevel , eOption.NewDocumentInheritMyAccessLevel) ; 
			// The label text has the AutoViewByMinDocuments count formatted into it.
			AddSeetingItem(string.Format(RC.OptionsDialog.StopAutoViewByMinReached , Options.get(eOption.AutoViewByMinDocuments) )  , eOption.StopAutoViewByMinReached);
            AddSeetingItem(RC.OptionsDialog.ReturnConfirm, eOption.ReturnConfirm);
			if(Edition.Get() != eEdition.DataCenter)
				AddSeetingItem(RC.OptionsDialog.FinalizeConfirm , eOption.FinalizeConfirm);
			if(Edition.Support(eFeature.Tray))
				AddSeetingItem(RC.OptionsDialog.ReadOnlyConfirm , eOption.ReadOnlyConfirm);
			if(Edition.Support(eFeature.SignedPackage))
			    AddSeetingItem(RC.OptionsDialog.PackageConfirm , eOption.PackageConfirm);
			AddSeetingItem(RC.OptionsDialog.CheckoutConfirm , eOption.CheckoutConfirm);
			AddSeetingItem(RC.OptionsDialog.AddDuplicateEmailConfirm , eOption.AddDuplicateEmailConfirm);
			AddSeetingItem(RC.OptionsDialog.AutoClassifyConfirm , eOption.AutoClassifyConfirm);
			// Clears the flag after population, so the page starts unchanged and OnApply writes
			// nothing until the user toggles a box.
			Changed = false;
		}

		/// <summary>
		/// Compares each item with stored state and writes only the differences. Any main-layout
		/// change, or a RemotePeersUnderRoot change, sets FoldersInfo.Root.IsUpdate to false. A
		/// ShowGhostFolders change also clears the saved GhostFolder values. It returns true in
		/// every case.
		/// </summary>
		public bool OnApply()
		{
			if(Changed)
			{
				foreach(ListViewItem item in mainLayoutItems.Items)
				{
					if(item.Checked != Global.IsFolderAvailabel((int)item.Tag))
					{
						Global.AvailabelFolder((int)item.Tag , item.Checked);
						FoldersInfo.Root.IsUpdate = false ;
					}
				}
				foreach(ListViewItem item in advancedSettingItems.Items)
				{
					if(item.Checked != Options.Get((eOption)item.Tag))
					{
						Options.Set((eOption)item.Tag , item.Checked) ;
						if((eOption)item.Tag == eOption.RemotePeersUnderRoot)
							FoldersInfo.Root.IsUpdate = false ;
						if((int)((eOption)item.Tag) == (int)eOption.ShowGhostFolders)
							ResetShowGhostFolders("Software\\TORTEZA\\LansaRel\\\\ViewSettings");
						
					}
				}
				if(!FoldersInfo.Root.IsUpdate)
				{
					IntPtr state = Marshal.StringToBSTR("LansaRelState");
					// Broadcasts WM_SETTINGCHANGE to all top-level windows with a
					// "LansaRelState" string so other windows reload; the 100 ms timeout keeps a
					// hung window from blocking Apply, and the BSTR is freed only after the call
					// returns.
					Win32.User.API.SendMessageTimeout((IntPtr)(-1) , (uint)WM.SETTINGCHANGE, 0, state.ToInt32(), 0, 100, IntPtr.Zero);
					Marshal.FreeBSTR(state);
				}
			}
			Changed = false;
			return true ;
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{			
			this.label1 = new System.Windows.Forms.Label();
			this.mainLayoutItems = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.advancedSettingItems = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(144, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "label1";
			// 
			// mainLayoutItems
			// 
			this.mainLayoutItems.CheckBoxes = true;
			this.mainLayoutItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.columnHeader1});
			this.mainLayoutItems.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.mainLayoutItems.Location = new System.Drawing.Point(12, 30);
			this.mainLayoutItems.MultiSelect = false;
			this.mainLayoutItems.Name = "mainLayoutItems";
			this.mainLayoutItems.Size = new System.Drawing.Size(332, 128);
			this.mainLayoutItems.TabIndex = 1;
			this.mainLayoutItems.View = System.Windows.Forms.View.Details;
			this.mainLayoutItems.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.mainLayoutItems_ItemCheck);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 300;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 170);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(144, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "label2";
			// 
			// columnHeader2
			// 
			this.columnHeader2.Width = 300;
			// 
			// advancedSettingItems
			// 
			this.advancedSettingItems.CheckBoxes = true;
			this.advancedSettingItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																									this.columnHeader2});
			this.advancedSettingItems.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.advancedSettingItems.Location = new System.Drawing.Point(12, 188);
			this.advancedSettingItems.MultiSelect = false;
			this.advancedSettingItems.Name = "advancedSettingItems";
			this.advancedSettingItems.Size = new System.Drawing.Size(332, 156);
			this.advancedSettingItems.TabIndex = 3;
            this.advancedSettingItems.ShowItemToolTips = true;
			this.advancedSettingItems.View = System.Windows.Forms.View.Details;
			this.advancedSettingItems.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.advancedSettingItems_ItemCheck);
			// 
			// OptionsControl
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mainLayoutItems);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.advancedSettingItems);
			this.Name = "OptionsControl";
			this.Size = new System.Drawing.Size(368, 368);
			this.ResumeLayout(false);

		}
		#endregion

		private void mainLayoutItems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			ListViewItem item = mainLayoutItems.Items[e.Index];
			// e.NewValue is the pending state, and item.Checked still holds the old one.
			// Unchecking Workspace unchecks every other item under the workspace, and checking
			// such an item re-checks Workspace. Each Checked assignment raises this handler again.
			if( (int)item.Tag == FolderFlag.Workspace && e.NewValue == CheckState.Unchecked)
			{
				foreach(ListViewItem only in mainLayoutItems.Items)
				{
					if(FolderFlag.IsUnderWorkSpace((int)only.Tag) && (int)only.Tag != FolderFlag.Workspace)
						only.Checked = false ;
				}
			}
			else
				if(FolderFlag.IsUnderWorkSpace((int)item.Tag) && ((int)item.Tag != FolderFlag.Workspace) && e.NewValue == CheckState.Checked) 
			{
				foreach(ListViewItem only in mainLayoutItems.Items)
				{
					if( (int)only.Tag == FolderFlag.Workspace)
						only.Checked = true;
				}
			}
			Changed = true ;
		}

		private void advancedSettingItems_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Index 2 is the remote-spaces item. Workspace and DocumentSpace are always added
			// first, and both RemoteSpaces and this option are added only when RemotePeer is
			// supported.
			if((eOption)advancedSettingItems.Items[e.Index].Tag == eOption.RemotePeersUnderRoot)
			{
				switch(e.NewValue)
				{
					case CheckState.Checked:
						// The clone is kept so unchecking can reinsert it. While the item is
						// removed, OnApply does not see it and leaves its folder setting
						// unchanged.
						remoteSpacesItem = ( ListViewItem )mainLayoutItems.Items[2].Clone() ;
						mainLayoutItems.Items.RemoveAt(2);
						break;
					case CheckState.Unchecked:
						if(remoteSpacesItem != null)
							mainLayoutItems.Items.Insert(2 , remoteSpacesItem);
						break;
				}
			}
			Changed = true ; 
		}	

		/// <summary>
		/// Opens the key writable and deletes GhostFolder without throwing if it is absent. It then
		/// recurses depth-first into each subkey, and the parent key stays open until its children
		/// are done. A missing key ends that branch.
		/// </summary>
		private void ResetShowGhostFolders(string regPath)
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(regPath , true);
			if(key != null)
			{
				key.DeleteValue("GhostFolder" , false);
				foreach(string strSubKey in key.GetSubKeyNames())
					ResetShowGhostFolders(regPath + "\\" + strSubKey);
				key.Close();
			}
		
			
		}
		
	}
}
