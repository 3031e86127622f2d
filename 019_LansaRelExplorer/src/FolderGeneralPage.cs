/*
 * Shows the General tab of a properties dialog for a folder-like shell item and applies edits to
 * its name and description. The constructor sets captions and name length limits from the owning
 * form's item flag. FillData fills the page once: it reads the shell rename attribute, type name,
 * counts and sizes, and shows a privilege or virtual-path list for two flags. Typing in the name
 * or description box sets flags on the owning form. Apply renames through the shell folder,
 * replaces the form's item id and folder info with the renamed ones, and writes the description
 * back to the peer configuration.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;
using LansaRel.Controls;
using LansaRel.Core;
using LansaRel.Win32;
using Shell = LansaRel.Win32.Shell;

namespace LansaRel.Explorer
{
	internal class FolderGeneralPage : UserControl, IPropertyPage
	{
		private System.Windows.Forms.ListBox listBoxVirtualFolder;
		private System.Windows.Forms.CheckedListBox listBoxPrivileges;
		private System.Windows.Forms.Label labelPath;
		private System.Windows.Forms.GroupBox groupBox0;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label labelContainsValue;
		private System.Windows.Forms.Label labelSizeValue;
		private System.Windows.Forms.Label labelLocationValue;
		private System.Windows.Forms.TextBox textBoxTypeDesc;
		private System.Windows.Forms.Label labelContains;
		private System.Windows.Forms.Label labelSize;
		private System.Windows.Forms.Label labelLocation;
		private System.Windows.Forms.Label labelTypeDesc;
		private IconBox iconBox;
		/// <summary>
		/// Name as filled in, with trailing carriage returns removed; Apply compares the trimmed
		/// box text against it to decide whether a rename is needed.
		/// </summary>
		private string mainName;
		private PropertiesForm parent;
		/// <summary>
		/// Filled makes FillData do its work once only; nameChanged is set by typing in the name
		/// box and read by Apply.
		/// </summary>
		private bool Filled, nameChanged;
		private System.Windows.Forms.Label labelAccess;
		private System.Windows.Forms.TextBox textBoxAccessLevel;

		private void InitializeComponent()
		{
			this.listBoxVirtualFolder = new System.Windows.Forms.ListBox();
			this.listBoxPrivileges = new System.Windows.Forms.CheckedListBox();
			this.labelPath = new System.Windows.Forms.Label();
			this.groupBox0 = new System.Windows.Forms.GroupBox();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.labelContainsValue = new System.Windows.Forms.Label();
			this.labelSizeValue = new System.Windows.Forms.Label();
			this.labelLocationValue = new System.Windows.Forms.Label();
			this.textBoxTypeDesc = new System.Windows.Forms.TextBox();
			this.labelContains = new System.Windows.Forms.Label();
			this.labelSize = new System.Windows.Forms.Label();
			this.labelLocation = new System.Windows.Forms.Label();
			this.labelTypeDesc = new System.Windows.Forms.Label();
			this.iconBox = new LansaRel.Controls.IconBox();
			this.labelAccess = new System.Windows.Forms.Label();
			this.textBoxAccessLevel = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// listBoxVirtualFolder
			// 
			this.listBoxVirtualFolder.HorizontalScrollbar = true;
			this.listBoxVirtualFolder.Location = new System.Drawing.Point(90, 192);
			this.listBoxVirtualFolder.Name = "listBoxVirtualFolder";
			this.listBoxVirtualFolder.Size = new System.Drawing.Size(240, 147);
			this.listBoxVirtualFolder.TabIndex = 13;
			this.listBoxVirtualFolder.Visible = false;
			// 
			// listBoxPrivileges
			// 
			this.listBoxPrivileges.Location = new System.Drawing.Point(90, 220);
			this.listBoxPrivileges.Name = "listBoxPrivileges";
			this.listBoxPrivileges.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.listBoxPrivileges.Size = new System.Drawing.Size(240, 124);
			this.listBoxPrivileges.Sorted = true;
			this.listBoxPrivileges.TabIndex = 14;
			this.listBoxPrivileges.Visible = false;
			// 
			// labelPath
			// 
			this.labelPath.Location = new System.Drawing.Point(16, 192);
			this.labelPath.Name = "labelPath";
			this.labelPath.Size = new System.Drawing.Size(64, 40);
			this.labelPath.TabIndex = 12;
			this.labelPath.Text = "Label:";
			this.labelPath.Visible = false;
			// 
			// groupBox0
			// 
			this.groupBox0.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox0.Location = new System.Drawing.Point(12, 176);
			this.groupBox0.Name = "groupBox0";
			this.groupBox0.Size = new System.Drawing.Size(320, 7);
			this.groupBox0.TabIndex = 11;
			this.groupBox0.TabStop = false;
			// 
			// textBoxName
			// 
			this.textBoxName.AutoSize = false;
			this.textBoxName.Location = new System.Drawing.Point(90, 16);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(240, 22);
			this.textBoxName.TabIndex = 0;
			this.textBoxName.Text = "";
			this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox1.Location = new System.Drawing.Point(10, 44);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(320, 7);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox2.Location = new System.Drawing.Point(10, 112);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(320, 7);
			this.groupBox2.TabIndex = 6;
			this.groupBox2.TabStop = false;
			// 
			// labelContainsValue
			// 
			this.labelContainsValue.Location = new System.Drawing.Point(90, 128);
			this.labelContainsValue.Name = "labelContainsValue";
			this.labelContainsValue.Size = new System.Drawing.Size(240, 16);
			this.labelContainsValue.TabIndex = 8;
			// 
			// labelSizeValue
			// 
			this.labelSizeValue.Location = new System.Drawing.Point(90, 152);
			this.labelSizeValue.Name = "labelSizeValue";
			this.labelSizeValue.Size = new System.Drawing.Size(240, 16);
			this.labelSizeValue.TabIndex = 10;
			// 
			// labelLocationValue
			// 
			this.labelLocationValue.Location = new System.Drawing.Point(90, 88);
			this.labelLocationValue.Name = "labelLocationValue";
			this.labelLocationValue.Size = new System.Drawing.Size(240, 16);
			this.labelLocationValue.TabIndex = 5;
			// 
			// textBoxTypeDesc
			// 
			this.textBoxTypeDesc.AutoSize = false;
			this.textBoxTypeDesc.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxTypeDesc.Location = new System.Drawing.Point(90, 64);
			this.textBoxTypeDesc.Name = "textBoxTypeDesc";
			this.textBoxTypeDesc.ReadOnly = true;
			this.textBoxTypeDesc.Size = new System.Drawing.Size(240, 22);
			this.textBoxTypeDesc.TabIndex = 3;
			this.textBoxTypeDesc.TabStop = false;
			this.textBoxTypeDesc.Text = "";
			this.textBoxTypeDesc.TextChanged += new System.EventHandler(this.textBoxTypeDesc_TextChanged);
			// 
			// labelContains
			// 
			this.labelContains.Location = new System.Drawing.Point(16, 128);
			this.labelContains.Name = "labelContains";
			this.labelContains.Size = new System.Drawing.Size(56, 16);
			this.labelContains.TabIndex = 7;
			this.labelContains.Text = "Contains:";
			// 
			// labelSize
			// 
			this.labelSize.Location = new System.Drawing.Point(16, 152);
			this.labelSize.Name = "labelSize";
			this.labelSize.Size = new System.Drawing.Size(64, 16);
			this.labelSize.TabIndex = 9;
			this.labelSize.Text = "Size:";
			// 
			// labelLocation
			// 
			this.labelLocation.Location = new System.Drawing.Point(16, 88);
			this.labelLocation.Name = "labelLocation";
			this.labelLocation.Size = new System.Drawing.Size(56, 16);
			this.labelLocation.TabIndex = 4;
			this.labelLocation.Text = "Location:";
			// 
			// labelTypeDesc
			// 
			this.labelTypeDesc.Location = new System.Drawing.Point(16, 64);
			this.labelTypeDesc.Name = "labelTypeDesc";
			this.labelTypeDesc.Size = new System.Drawing.Size(66, 16);
			this.labelTypeDesc.TabIndex = 2;
			this.labelTypeDesc.Text = "Type:";
			// 
			// iconBox
			// 
			this.iconBox.Icon = null;
			this.iconBox.Location = new System.Drawing.Point(16, 8);
			this.iconBox.Name = "iconBox";
			this.iconBox.Size = new System.Drawing.Size(32, 32);
			this.iconBox.TabIndex = 14;
			this.iconBox.TabStop = false;
			// 
			// labelAccess
			// 
			this.labelAccess.Location = new System.Drawing.Point(16, 192);
			this.labelAccess.Name = "labelAccess";
			this.labelAccess.Size = new System.Drawing.Size(80, 16);
			this.labelAccess.TabIndex = 12;
			this.labelAccess.Text = "labelAccess";
			// 
			// textBoxAccessLevel
			// 
			this.textBoxAccessLevel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxAccessLevel.Location = new System.Drawing.Point(90, 192);
			this.textBoxAccessLevel.Name = "textBoxAccessLevel";
			this.textBoxAccessLevel.ReadOnly = true;
			this.textBoxAccessLevel.Size = new System.Drawing.Size(240, 13);
			this.textBoxAccessLevel.TabIndex = 0;
			this.textBoxAccessLevel.Text = "";
			// 
			// FolderGeneralPage
			// 
			this.Controls.Add(this.textBoxAccessLevel);
			this.Controls.Add(this.labelAccess);
			this.Controls.Add(this.listBoxVirtualFolder);
			this.Controls.Add(this.listBoxPrivileges);
			this.Controls.Add(this.labelPath);
			this.Controls.Add(this.groupBox0);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.labelContainsValue);
			this.Controls.Add(this.labelSizeValue);
			this.Controls.Add(this.labelLocationValue);
			this.Controls.Add(this.textBoxTypeDesc);
			this.Controls.Add(this.labelContains);
			this.Controls.Add(this.labelSize);
			this.Controls.Add(this.labelLocation);
			this.Controls.Add(this.labelTypeDesc);
			this.Controls.Add(this.iconBox);
			this.Name = "FolderGeneralPage";
			this.Size = new System.Drawing.Size(344, 368);
			this.ResumeLayout(false);

		}

		public FolderGeneralPage(PropertiesForm parent)
		{
			this.parent = parent;

			InitializeComponent();

			labelTypeDesc.Text = RC.PropertiesDialog.Type;
			labelLocation.Text = RC.PropertiesDialog.Location;
			labelContains.Text = RC.PropertiesDialog.Contains;
			labelSize.Text = RC.PropertiesDialog.TotalSize;
			labelAccess.Text = RC.PropertiesDialog.AccessLevel;

			if(FolderFlag.IsFolder(parent.fInfo.Flag))
			{
				// Real folders allow 255 characters; every other folder kind uses the
				// environment's maximum property value length.
				textBoxName.MaxLength = (
					parent.fInfo.Flag == FolderFlag.RealFolder ? 
					255 :
					LansaRel.Core.Environment.MaxPropertyValueLength );
			}
			else if(FolderFlag.IsPeerSpace(parent.fInfo.Flag))
			{
				// For peer spaces the type box holds an editable description, so it gets its own
				// 255-character limit.
				textBoxName.MaxLength = 32;
				textBoxTypeDesc.MaxLength = 255;
			}

			if(parent.fInfo.Flag == FolderFlag.PrivilegesGroups)
			{
				// The privilege list starts at 220 rather than 192, so the caption is moved down
				// to line up with it.
				labelPath.Top = listBoxPrivileges.Top;
			}
		}

		public void FillData()
		{
			if(!Filled)
			{
				Filled = true;
				iconBox.SetIconFromExtension(
					Global.FolderExt[parent.fInfo.Flag]);

				// attrib is in/out: only CANRENAME is asked for, and if the shell clears that bit
				// the name box becomes a borderless read-only field.
				uint attrib = (uint)LansaRel.Win32.Shell.SFGAO.CANRENAME;
				parent.sfFolder.GetAttributesOf(
					1, parent.pidls, ref attrib);

				if((attrib & (uint)LansaRel.Win32.Shell.SFGAO.CANRENAME)
					== 0)
				{
					textBoxName.ReadOnly = true;
					textBoxName.TabStop = false;
					textBoxName.BorderStyle = BorderStyle.None;
				}

				textBoxName.Text = mainName = parent.fInfo.Name.TrimEnd('\x0d');

				LansaRel.Win32.Shell.SHFILEINFO shfi = 
					new LansaRel.Win32.Shell.SHFILEINFO();
				// USEFILEATTRIBUTES makes the shell derive the type name from the extension alone,
				// without looking for a real file.
				LansaRel.Win32.Shell.API.SHGetFileInfo(
					Global.FolderExt[parent.fInfo.Flag], 
                    Shell.API.FILE_ATTRIBUTE_NORMAL,
					ref shfi, Marshal.SizeOf(shfi.GetType()),
					(uint)(LansaRel.Win32.Shell.SHGFI.TYPENAME |
					LansaRel.Win32.Shell.SHGFI.USEFILEATTRIBUTES));

				textBoxTypeDesc.Text = shfi.szTypeName;

				if(FolderFlag.IsPeerSpace(parent.fInfo.Flag))
				{
					labelTypeDesc.Text = RC.PropertiesDialog.Description;
					textBoxTypeDesc.Text = parent.ePeer.Peer.Config.Description;
					// The description is editable only on a local peer whose actor holds
					// ManagePeerConfiguration; the box is moved up 4 pixels when it gets a 3D
					// border.
					if(!parent.ePeer.Peer.IsRemote && parent.ePeer.HasPrivilage(
						ePrivilege.ManagePeerConfiguration))
					{
						textBoxTypeDesc.Location = new Point(
							textBoxTypeDesc.Location.X, 
							textBoxTypeDesc.Location.Y - 4);
						textBoxTypeDesc.ReadOnly = false;
						textBoxTypeDesc.TabStop = true;
						textBoxTypeDesc.BorderStyle = BorderStyle.Fixed3D;
					}
				}

				// Setting textBoxName.Text above fires textBoxName_TextChanged, which sets the
				// dirty flags; they are cleared here so filling the page is not taken as a user
				// edit.
				parent.ApplyDisabled = nameChanged = false;

				if(parent.fInfo.Flag == FolderFlag.Peer || parent.fInfo.Flag == FolderFlag.Favorites)
				{
					labelLocation.Hide();
					labelLocationValue.Hide();
					labelSize.Hide();
					labelSizeValue.Hide();
				}

				switch(parent.fInfo.Flag)
				{
					case FolderFlag.Peer:
						// For example, a peer with 3 children shows the formatted count 3, a
						// space, then the peers postfix.
						labelContainsValue.Text = 
							Utility.String.ToCountFormat(
							parent.fInfo.Childs.Count) + 
							' ' + 
							RC.PropertiesDialog.ContainsPeersPostfix;
						break;

					default:
						// Builds a fully qualified id from the folder's absolute id and the item's
						// relative id, queries fresh counts and replaces parent.fInfo, then frees
						// the temporary id; real folders skip virtual subfolders in the count.
						IntPtr pidl = 
							PIDLManager.Concatinate(
							parent.sfFolder.pidlFQ, parent.pidls[0]);
						parent.fInfo = FoldersInfo.GetFolder(
							pidl, 
							(FolderInfoFlag)(FolderInfoFlag.Counting | 
							(parent.fInfo.Flag == FolderFlag.RealFolder ? 
							FolderInfoFlag.IgnoreVFolders : 0)));
						PIDLManager.Delete(pidl);
						labelLocationValue.Text = parent.ePeer.Peer.Name;
						StringBuilder str = new StringBuilder(64);
						// Writes the shell's short byte-size text into a 64-character buffer, then
						// appends the utility's byte format of the same size.
						Shell.API.StrFormatByteSize64(
							parent.fInfo.DocsSize, str, 64 );
						labelSizeValue.Text = str + " " +
							Utility.String.ToSizeBytesFormat(
							parent.fInfo.DocsSize);
						labelContainsValue.Text = 
							Utility.String.ToCountFormat(
							parent.fInfo.DocsCount) + 
							' ' + 
							RC.PropertiesDialog.ContainsFilesPostfix;
						parent.counts = parent.fInfo.AllDocsCount;
						break;
				}
				// The access row is kept only when the peer supports the access-level feature and
				// the flag is a view-by root; otherwise the row is hidden.
				if(parent.ePeer.Peer.Supports(
					Peer.eNewFeature.AceessLevelFlag) &&
					FolderFlag.IsViewByAbleRoot(parent.fInfo.Flag))
				{
					textBoxAccessLevel.Text = 
						parent.ePeer.GetAccessLevel(
						parent.ePeer.Peer.Actor.AccessLevel);
				}
				else
				{
					labelAccess.Visible = textBoxAccessLevel.Visible = 
						false;
				}
				switch(parent.fInfo.Flag)
				{
					case FolderFlag.PrivilegesGroups:
						labelPath.Visible = true;
						listBoxPrivileges.Visible = true;
						labelPath.Text = RC.PropertiesDialog.Privileges;
						SetPrivileges();
                        listBoxPrivileges.Focus();
						break;

					case FolderFlag.Virtual:
						labelPath.Visible = true;
						listBoxVirtualFolder.Visible = true;
						labelPath.Text = RC.PropertiesDialog.VirtualFolderPath;
						SetVirtualFolder();
						listBoxVirtualFolder.Focus();
						break;
				}

				// Focus goes to the first editable box, the name box before the description box.
				if(!textBoxName.ReadOnly)
				{
					textBoxName.Focus();
				}
				else if(!textBoxTypeDesc.ReadOnly)
				{
					textBoxTypeDesc.Focus();
				}
			}
		}

		private void textBoxName_TextChanged(object sender, EventArgs e)
		{
			// Any name edit marks the dialog changed and sets the owning form's ApplyDisabled
			// flag.
			parent.ApplyDisabled = true;
			parent.Changed = nameChanged = true;
		}

		private void textBoxTypeDesc_TextChanged(object sender, EventArgs e)
		{
			parent.Changed = true;
		}

		private void SetPrivileges()
		{
			listBoxPrivileges.Items.Clear();
			int peerPrivileges = 
				EPeers.GetPeer(parent.fInfo.PeerIdx).Peer.Actor.Privilege;

			// Walks single-bit values 1, 2, 4 and so on below PrivilegeMax. A bit with no named
			// enum member formats as digits, so the letter check skips it. A bit is checked when
			// the actor's mask holds it: mask 5 checks bits 1 and 4.
			for(int i = 1; i < (int)ePrivilege.PrivilegeMax; i *= 2)
			{
				string name = ((ePrivilege)i).ToString();
				if(char.IsLetter(name, 0))
					listBoxPrivileges.Items.Add(
						eEnums.Get((ePrivilege)i),
						((i & peerPrivileges) != 0));
			}
		}

		private void SetVirtualFolder()
		{
			listBoxVirtualFolder.Items.Clear();
            FolderInfo nextFolder = parent.fInfo;
			FolderInfo folder = nextFolder.Parent;
            
			// Climbs parents while a parent groups by a schema property. Each level is inserted at
			// the top, so the root-most label comes first as "property label: child name".
			while(folder.ViewBySchemaIdx != FolderInfo.InvalidViewBy)
			{
				ESchema schema = 
					(ESchema)parent.ePeer.Schemas[folder.ViewBySchemaIdx];
				Schema.PropSpec prop = 
					(Schema.PropSpec)schema.Properties[folder.ViewByPropIdx];
               
                listBoxVirtualFolder.Items.Insert(
					0, prop.Label + ": " + nextFolder.Name);
                nextFolder = folder;
                folder = nextFolder.Parent;
            }
        }

		public int GetApplyProgressCount()
		{
			// This page reports no progress steps for Apply.
			return 0;
		}

		public bool Apply()
		{
			if(nameChanged && mainName != textBoxName.Text.Trim())
			{
				IntPtr pidlTmp = IntPtr.Zero; 
				// A nonzero result means the shell refused the rename; the page refocuses the name
				// box and returns false so the apply can stop.
				if(0 != parent.sfFolder.SetNameOf(
					Handle, parent.pidls[0], 
					textBoxName.Text, 0xFFFFu, 
					ref pidlTmp))
				{
					textBoxName.Focus();
					return false;
				}
				// On success the shell returns the new relative id. Folder info is re-read from
				// the new full id, the old pidls[0] is freed, and a copy of the new id replaces
				// it.
				if(pidlTmp != IntPtr.Zero)
				{
					IntPtr pidlNew = PIDLManager.Concatinate(
						parent.sfFolder.pidlFQ, pidlTmp);

					parent.fInfo = FoldersInfo.GetFolder(
						pidlNew, FolderInfoFlag.Folders);

					PIDLManager.Delete(pidlNew);
					PIDLManager.Delete(parent.pidls[0]);
					parent.pidls[0] = PIDLManager.Copy(pidlTmp);
					if(parent.fInfo.Flag == FolderFlag.Virtual)
					{
						SetVirtualFolder();
					}
				}
			}

			// The description is written only when its box was made editable and the trimmed text
			// differs from the stored value.
			if(!textBoxTypeDesc.ReadOnly && 
				textBoxTypeDesc.Text.Trim() != parent.ePeer.Peer.Config.Description)
			{
				parent.ePeer.Peer.Config.Description = 
					textBoxTypeDesc.Text.Trim();
			}
			return true;
		}

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The owning form gets first chance at command keys; only keys it does not take reach
            // the base handling.
            if (parent.ProcessedCmdKey(keyData))
                return true;
            return base.ProcessCmdKey (ref msg, keyData);
        }
    }
}
