/*
 * Edits four lists of per-extension file-type behaviour (manual return, run disabled, run
 * prompted, template) and shows one list-view row per extension found in any of them. The lists
 * are shallow copies of Global.SpecialExts taken at construction, and they are only written back
 * in OnApply. Selecting a row copies that extension's membership into the detail controls under
 * the internalChange guard. User edits to those controls then add or remove the dotted extension
 * in the matching list and set Changed. Run combo index 0 means the extension is in neither run
 * list, 1 means disabledRunExts and 2 means promptedRunExts.
 */
namespace LansaRel.Explorer
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Runtime.InteropServices;
	using System.ComponentModel;
	using System.Windows.Forms;
	using LansaRel.Core;
	using Shell = LansaRel.Win32.Shell;
	using LansaRel.Win32.Shell;
	using LansaRel.Win32.User;

	public class FileTypeControl : UserControl
	{
		/// <summary>
		/// Peer 0 is fetched at construction, and the constructor throws if it has no Peer.
		/// </summary>
		EPeer ePeer;
		private System.Windows.Forms.Button buttonNew;
		private System.Windows.Forms.Button buttonRemove;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Entries keep their leading dot (for example ".DOC"), because every handler looks them up
		/// as '.' plus the row text.
		/// </summary>
		private ArrayList manualReturnExts;
		private ArrayList disabledRunExts;
		private ArrayList promptedRunExts;
		private ArrayList templateExts;
		private System.Windows.Forms.Label labelSpecialExts;
		private System.Windows.Forms.ListView listViewSpecialExts;
		private System.Windows.Forms.GroupBox groupBoxDetail;
		private System.Windows.Forms.CheckBox checkBoxManualReturn;
		private System.Windows.Forms.Label labelRun;
		private System.Windows.Forms.ComboBox comboBoxRun;
		private System.Windows.Forms.CheckBox checkBoxTemplate;
		/// <summary>
		/// Set while SelectedIndexChanged writes control values, so the CheckedChanged and
		/// SelectedIndexChanged handlers do not treat those writes as user edits.
		/// </summary>
		bool internalChange = false;

		bool changed = false;
		/// <summary>
		/// Setting true also passes this control's Handle to Utility.ApplyChanged; setting false
		/// only clears the flag.
		/// </summary>
		bool Changed
		{
			get
			{
				return changed;
			}
			set
			{
				changed = value;
				if(changed)
					Utility.ApplyChanged(Handle);
			}
		}

		public FileTypeControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			ePeer = EPeers.GetPeer(0);
			if(ePeer.Peer == null)
				throw new Exception();
			// ArrayList.Clone makes a shallow copy, so add and remove calls here leave
			// Global.SpecialExts untouched until OnApply.
			manualReturnExts = (ArrayList)Global.SpecialExts.ManualReturn.Clone();
			disabledRunExts = (ArrayList)Global.SpecialExts.DisabledRun.Clone();
			promptedRunExts = (ArrayList)Global.SpecialExts.PromptedRun.Clone();
			templateExts = (ArrayList)Global.SpecialExts.Template.Clone();

			// WS_EX_CONTROLPARENT lets dialog keyboard navigation move into this control's
			// children; SetWindowLongA replaces the whole extended style with this value.
			LansaRel.Win32.User.API.SetWindowLongA(Handle.ToInt32(), LansaRel.Win32.User.API.GWL_EXSTYLE, LansaRel.Win32.User.API.WS_EX_CONTROLPARENT);

			listViewSpecialExts.Columns.Add(RC.FileTypeDialog.Extensions, 100, HorizontalAlignment.Left);
			listViewSpecialExts.Columns.Add(RC.FileTypeDialog.FileTypes, 200, HorizontalAlignment.Left);
			
			// set the small icon image list
			LansaRel.Win32.User.API.SendMessage(listViewSpecialExts.Handle, LansaRel.Win32.User.API.LVM_SETIMAGELIST, ListImage.LVSIL_SMALL, Global.himlSmall.ToInt32());

			labelSpecialExts.Text = RC.FileTypeDialog.SpecialExts;
			buttonNew.Text = RC.Labels.New;
			buttonRemove.Text = RC.Labels.Remove;
			groupBoxDetail.Text = string.Format(RC.FileTypeDialog.FileTypeDetail, "");
			checkBoxManualReturn.Text = RC.FileTypeDialog.ManualReturn;
			labelRun.Text = RC.FileTypeDialog.OpenRun;
			// The order of these Adds fixes the indices that comboBoxRun_SelectedIndexChanged and
			// listViewSpecialExts_SelectedIndexChanged rely on: 0 enable, 1 disable, 2 prompt.
			comboBoxRun.Items.Add(RC.FileTypeDialog.RunEnable);
			comboBoxRun.Items.Add(RC.FileTypeDialog.RunDisable);
			comboBoxRun.Items.Add(RC.FileTypeDialog.RunPrompt);
			checkBoxTemplate.Text = RC.FileTypeDialog.Template;

			FillSpecialExtsList();

			// Selecting the first row raises SelectedIndexChanged, which fills the detail
			// controls; with an empty list they stay in their designer state.
			if(listViewSpecialExts.Items.Count > 0)
				listViewSpecialExts.Items[0].Selected = true;
		}

		private void FillSpecialExtsList()
		{
			SHFILEINFO shfi = new SHFILEINFO();

			Cursor.Current = Cursors.WaitCursor;
			listViewSpecialExts.BeginUpdate();
			ListViewItem lvi;
			// Builds the union of all four lists without duplicates: manual [.A] and disabled [.A,
			// .B] give [.A, .B]; the list view sorts rows ascending regardless.
			ArrayList exts = new ArrayList(manualReturnExts);
			foreach(string ext in disabledRunExts)
			{
				if(!exts.Contains(ext))
					exts.Add(ext);
			}
			foreach(string ext in promptedRunExts)
			{
				if(!exts.Contains(ext))
					exts.Add(ext);
			}
			foreach(string ext in templateExts)
			{
				if(!exts.Contains(ext))
					exts.Add(ext);
			}
			foreach(string ext in exts)
			{
				try
				{
					// SHGFI_USEFILEATTRIBUTES makes the shell resolve the type name and icon from
					// the extension alone, so no such file has to exist. iIcon indexes the system
					// small image list attached in the constructor.
					LansaRel.Win32.Shell.API.SHGetFileInfo(ext, (int)Shell.eFileAttribute.FILE_ATTRIBUTE_NORMAL, ref shfi, Marshal.SizeOf(shfi), (uint)(Shell.eFileInfoFlags.SHGFI_TYPENAME | Shell.eFileInfoFlags.SHGFI_SYSICONINDEX | Shell.eFileInfoFlags.SHGFI_USEFILEATTRIBUTES | Shell.eFileInfoFlags.SHGFI_SMALLICON));
					// Drops the leading dot for display: ".DOC" becomes "DOC".
					lvi = new ListViewItem(ext.Remove(0,1), shfi.iIcon);
					lvi.SubItems.Add(shfi.szTypeName);
					listViewSpecialExts.Items.Add(lvi);
				}
				catch
				{
				}
			}
			listViewSpecialExts.EndUpdate();
			Cursor.Current = Cursors.Default;
		}

		#region Component Designer generated code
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

		private void InitializeComponent()
		{
			this.labelSpecialExts = new System.Windows.Forms.Label();
			this.listViewSpecialExts = new System.Windows.Forms.ListView();
			this.buttonNew = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.groupBoxDetail = new System.Windows.Forms.GroupBox();
			this.checkBoxManualReturn = new System.Windows.Forms.CheckBox();
			this.labelRun = new System.Windows.Forms.Label();
			this.comboBoxRun = new System.Windows.Forms.ComboBox();
			this.checkBoxTemplate = new System.Windows.Forms.CheckBox();
			this.groupBoxDetail.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelSpecialExts
			// 
			this.labelSpecialExts.Location = new System.Drawing.Point(12, 12);
			this.labelSpecialExts.Name = "labelSpecialExts";
			this.labelSpecialExts.Size = new System.Drawing.Size(288, 13);
			this.labelSpecialExts.TabIndex = 0;
			// 
			// listViewSpecialExts
			// 
			this.listViewSpecialExts.AutoArrange = false;
			this.listViewSpecialExts.FullRowSelect = true;
			this.listViewSpecialExts.HideSelection = false;
			this.listViewSpecialExts.Location = new System.Drawing.Point(12, 30);
			this.listViewSpecialExts.MultiSelect = false;
			this.listViewSpecialExts.Name = "listViewSpecialExts";
			this.listViewSpecialExts.Size = new System.Drawing.Size(332, 136);
			this.listViewSpecialExts.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewSpecialExts.TabIndex = 1;
			this.listViewSpecialExts.View = System.Windows.Forms.View.Details;
			this.listViewSpecialExts.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewSpecialExts_KeyDown);
			this.listViewSpecialExts.SelectedIndexChanged += new System.EventHandler(this.listViewSpecialExts_SelectedIndexChanged);
			// 
			// buttonNew
			// 
			this.buttonNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonNew.Location = new System.Drawing.Point(188, 176);
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.TabIndex = 2;
			this.buttonNew.Text = "New";
			this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
			// 
			// buttonRemove
			// 
			this.buttonRemove.Enabled = false;
			this.buttonRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRemove.Location = new System.Drawing.Point(269, 176);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.TabIndex = 3;
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// groupBoxDetail
			// 
			this.groupBoxDetail.Controls.Add(this.checkBoxManualReturn);
			this.groupBoxDetail.Controls.Add(this.labelRun);
			this.groupBoxDetail.Controls.Add(this.comboBoxRun);
			this.groupBoxDetail.Controls.Add(this.checkBoxTemplate);
			this.groupBoxDetail.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxDetail.Location = new System.Drawing.Point(12, 222);
			this.groupBoxDetail.Name = "groupBoxDetail";
			this.groupBoxDetail.Size = new System.Drawing.Size(332, 122);
			this.groupBoxDetail.TabIndex = 4;
			this.groupBoxDetail.TabStop = false;
			this.groupBoxDetail.Text = "detail";
			// 
			// checkBoxManualReturn
			// 
			this.checkBoxManualReturn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxManualReturn.Location = new System.Drawing.Point(8, 16);
			this.checkBoxManualReturn.Name = "checkBoxManualReturn";
			this.checkBoxManualReturn.Size = new System.Drawing.Size(320, 24);
			this.checkBoxManualReturn.TabIndex = 3;
			this.checkBoxManualReturn.Text = "manual version management";
			this.checkBoxManualReturn.CheckedChanged += new System.EventHandler(this.checkBoxManualReturn_CheckedChanged);
			// 
			// labelRun
			// 
			this.labelRun.Location = new System.Drawing.Point(8, 48);
			this.labelRun.Name = "labelRun";
			this.labelRun.Size = new System.Drawing.Size(72, 23);
			this.labelRun.TabIndex = 4;
			this.labelRun.Text = "Run/Open";
			this.labelRun.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBoxRun
			// 
			this.comboBoxRun.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxRun.Location = new System.Drawing.Point(80, 48);
			this.comboBoxRun.Name = "comboBoxRun";
			this.comboBoxRun.Size = new System.Drawing.Size(88, 21);
			this.comboBoxRun.TabIndex = 5;
			this.comboBoxRun.SelectedIndexChanged += new System.EventHandler(this.comboBoxRun_SelectedIndexChanged);
			// 
			// checkBoxTemplate
			// 
			this.checkBoxTemplate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxTemplate.Location = new System.Drawing.Point(8, 80);
			this.checkBoxTemplate.Name = "checkBoxTemplate";
			this.checkBoxTemplate.Size = new System.Drawing.Size(320, 24);
			this.checkBoxTemplate.TabIndex = 6;
			this.checkBoxTemplate.Text = "template";
			this.checkBoxTemplate.CheckedChanged += new System.EventHandler(this.checkBoxTemplate_CheckedChanged);
			// 
			// FileTypeControl
			// 
			this.Controls.Add(this.labelSpecialExts);
			this.Controls.Add(this.listViewSpecialExts);
			this.Controls.Add(this.buttonNew);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.groupBoxDetail);
			this.Name = "FileTypeControl";
			this.Size = new System.Drawing.Size(368, 368);
			this.groupBoxDetail.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void buttonNew_Click(object sender, EventArgs e)
		{
			NewExtension newExt = new NewExtension();
			if(newExt.ShowDialog() == DialogResult.OK)
			{
				string ext = newExt.Extension;
				// Normalises input such as ".doc" or "doc" to "DOC"; the row search below compares
				// case-sensitively against this form.
				string extension = ext.TrimStart('.').ToUpper();
				int i = 0;
				for(i=0;i<listViewSpecialExts.Items.Count;i++)
				{
					if(string.Compare(listViewSpecialExts.Items[i].Text, extension) == 0)
						break;
				}
				// i reaches Count only when no row matched; otherwise the existing row is simply
				// reselected.
				if(i == listViewSpecialExts.Items.Count)
				{
					SHFILEINFO shfi = new SHFILEINFO();
					LansaRel.Win32.Shell.API.SHGetFileInfo('.' + extension, (int)Shell.eFileAttribute.FILE_ATTRIBUTE_NORMAL, ref shfi, Marshal.SizeOf(shfi), (uint)(Shell.eFileInfoFlags.SHGFI_TYPENAME | Shell.eFileInfoFlags.SHGFI_SYSICONINDEX | Shell.eFileInfoFlags.SHGFI_USEFILEATTRIBUTES | Shell.eFileInfoFlags.SHGFI_SMALLICON));

					ListViewItem lvi = listViewSpecialExts.Items.Add(new ListViewItem(new string[] {extension, shfi.szTypeName}, shfi.iIcon));
					i = lvi.Index;
					
					// The new row is not added to any of the four lists, so only a detail option
					// set for it makes it part of what OnApply stores.
					Changed = true;
				}

				if(listViewSpecialExts.Focused)
					listViewSpecialExts.Items[i].Focused = true;
				listViewSpecialExts.Items[i].Selected = true;
				listViewSpecialExts.EnsureVisible(i);
			}
		}

		private void listViewSpecialExts_SelectedIndexChanged(object sender, EventArgs e)
		{
			// MultiSelect is false, so at most one row is selected; the Remove button and all
			// detail controls are enabled exactly when one is.
			buttonRemove.Enabled = 
				checkBoxManualReturn.Enabled =
				comboBoxRun.Enabled = 
				labelRun.Enabled = 
				checkBoxTemplate.Enabled =
				listViewSpecialExts.SelectedItems.Count > 0;

			string ext = listViewSpecialExts.SelectedItems.Count > 0 ? '.' + listViewSpecialExts.SelectedItems[0].Text : null;
			if(ext == null)
			{
				groupBoxDetail.Text = string.Format(RC.FileTypeDialog.FileTypeDetail, "");
			}
			else
			{
				groupBoxDetail.Text = string.Format(RC.FileTypeDialog.FileTypeDetail, listViewSpecialExts.SelectedItems[0].Text);
			}
			internalChange = true;
			checkBoxManualReturn.Checked = ext != null && manualReturnExts.Contains(ext);
			// An extension present in both run lists shows as disabled (index 1).
			if(ext != null && disabledRunExts.Contains(ext)) comboBoxRun.SelectedIndex = 1;
			else if(ext != null && promptedRunExts.Contains(ext)) comboBoxRun.SelectedIndex = 2;
			else comboBoxRun.SelectedIndex = 0;
			checkBoxTemplate.Checked = ext != null && templateExts.Contains(ext);
			internalChange = false;
		}

		private void listViewSpecialExts_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Delete goes through the same confirmation as the Remove button, and only when a row
			// is selected.
			if(e.KeyData == Keys.Delete && buttonRemove.Enabled)
				buttonRemove_Click(this, e);
		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			if(listViewSpecialExts.SelectedItems.Count > 0)
			{
				int idx = listViewSpecialExts.SelectedItems[0].Index;
				if(MessageBox.Show(string.Format(RC.Messages.RemoveFileTypeConfirm, listViewSpecialExts.Items[idx].Text), RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					string ext = '.' + listViewSpecialExts.Items[idx].Text;
					if(manualReturnExts.Contains(ext))
						manualReturnExts.Remove(ext);
					if(disabledRunExts.Contains(ext))
						disabledRunExts.Remove(ext);
					if(promptedRunExts.Contains(ext))
						promptedRunExts.Remove(ext);
					if(templateExts.Contains(ext))
						templateExts.Remove(ext);
					listViewSpecialExts.Items.RemoveAt(idx);
					
					// Reselects the row now at the removed index, or the previous one if the last
					// row was removed: removing index 2 of 3 rows selects 1; removing the only row
					// gives -1, so nothing is selected.
					if(idx >= listViewSpecialExts.Items.Count)
						idx--;
					if(idx >= 0)
						listViewSpecialExts.Items[idx].Selected = true;
					
					Changed = true;
				}
			}
		}

		private void checkBoxManualReturn_CheckedChanged(object sender, EventArgs e)
		{
			if(!internalChange && listViewSpecialExts.SelectedItems.Count > 0)
			{
				string ext = '.' + listViewSpecialExts.SelectedItems[0].Text;
				if(checkBoxManualReturn.Checked && !manualReturnExts.Contains(ext))
					manualReturnExts.Add(ext);
				else if(!checkBoxManualReturn.Checked && manualReturnExts.Contains(ext))
					manualReturnExts.Remove(ext);
				Changed = true;
			}
		}

		private void comboBoxRun_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(!internalChange && listViewSpecialExts.SelectedItems.Count > 0)
			{
				string ext = '.' + listViewSpecialExts.SelectedItems[0].Text;
				switch(comboBoxRun.SelectedIndex)
				{
					// Each case leaves the extension in at most one run list, so disabled and
					// prompted stay mutually exclusive.
					case 0:
						if(disabledRunExts.Contains(ext))
							disabledRunExts.Remove(ext);
						if(promptedRunExts.Contains(ext))
							promptedRunExts.Remove(ext);
						break;
					case 1:
						if(!disabledRunExts.Contains(ext))
							disabledRunExts.Add(ext);
						if(promptedRunExts.Contains(ext))
							promptedRunExts.Remove(ext);
						break;
					case 2:
						if(disabledRunExts.Contains(ext))
							disabledRunExts.Remove(ext);
						if(!promptedRunExts.Contains(ext))
							promptedRunExts.Add(ext);
						break;
				}
				Changed = true;
			}
		}

		private void checkBoxTemplate_CheckedChanged(object sender, EventArgs e)
		{
			if(!internalChange && listViewSpecialExts.SelectedItems.Count > 0)
			{
				string ext = '.' + listViewSpecialExts.SelectedItems[0].Text;
				if(checkBoxTemplate.Checked && !templateExts.Contains(ext))
					templateExts.Add(ext);
				else if(!checkBoxTemplate.Checked && templateExts.Contains(ext))
					templateExts.Remove(ext);
				Changed = true;
			}
		}

		public bool OnApply()
		{
			// Global.SpecialExts receives these list instances themselves, not copies; nothing is
			// written when Changed is false. The method always clears Changed and returns true.
			if(Changed)
			{
				Global.SpecialExts.ManualReturn = manualReturnExts;
				Global.SpecialExts.DisabledRun = disabledRunExts;
				Global.SpecialExts.PromptedRun = promptedRunExts;
				Global.SpecialExts.Template = templateExts;
			}
			Changed = false;
			return true;
		}
	}
}
