/*
 * Fills the general tab of a properties dialog for one or more selected shell items with their
 * file count, total size, common type, location and expiry date. The owning PropertiesForm
 * supplies the selection and receives change flags. FillData runs once, guarded by Filled. It
 * walks each selected PIDL, expands folders through FoldersInfo and asks the shell for file type
 * names. The expiry editor is hidden when the edition lacks the feature or any folder is selected;
 * editing it sets expiryChanged, so Apply writes the date to each document.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Core;
using LansaRel.Win32;
using Shell = LansaRel.Win32.Shell;

namespace LansaRel.Explorer
{
	internal class GeneralsPage : System.Windows.Forms.UserControl, IPropertyPage
	{
		#region --- Control Declaration --------------------
		private System.Windows.Forms.TextBox textBoxSizes;
		private System.Windows.Forms.TextBox textBoxLocations;
		private System.Windows.Forms.TextBox textBoxTypes;
		private System.Windows.Forms.Label labelTypes;
		private System.Windows.Forms.Label labelLocations;
		private System.Windows.Forms.Label labelSizes;
		private System.Windows.Forms.GroupBox groupBox0;
		private LansaRel.Controls.IconBox iconBox;
		private System.Windows.Forms.TextBox textBoxFilesCount;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelExpiry;
		private LansaRel.Controls.ExpiryControl expiryControl;
		#endregion

		private void InitializeComponent()
		{
			this.textBoxSizes = new System.Windows.Forms.TextBox();
			this.textBoxLocations = new System.Windows.Forms.TextBox();
			this.textBoxTypes = new System.Windows.Forms.TextBox();
			this.labelTypes = new System.Windows.Forms.Label();
			this.labelLocations = new System.Windows.Forms.Label();
			this.labelSizes = new System.Windows.Forms.Label();
			this.groupBox0 = new System.Windows.Forms.GroupBox();
			this.iconBox = new LansaRel.Controls.IconBox();
			this.textBoxFilesCount = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelExpiry = new System.Windows.Forms.Label();
			this.expiryControl = new LansaRel.Controls.ExpiryControl();
			this.SuspendLayout();
			// 
			// textBoxSizes
			// 
			this.textBoxSizes.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxSizes.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxSizes.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxSizes.Location = new System.Drawing.Point(90, 112);
			this.textBoxSizes.Name = "textBoxSizes";
			this.textBoxSizes.ReadOnly = true;
			this.textBoxSizes.Size = new System.Drawing.Size(224, 14);
			this.textBoxSizes.TabIndex = 7;
			this.textBoxSizes.TabStop = false;
			this.textBoxSizes.Text = "";
			// 
			// textBoxLocations
			// 
			this.textBoxLocations.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxLocations.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxLocations.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxLocations.Location = new System.Drawing.Point(90, 88);
			this.textBoxLocations.Name = "textBoxLocations";
			this.textBoxLocations.ReadOnly = true;
			this.textBoxLocations.Size = new System.Drawing.Size(224, 14);
			this.textBoxLocations.TabIndex = 5;
			this.textBoxLocations.TabStop = false;
			this.textBoxLocations.Text = "";
			// 
			// textBoxTypes
			// 
			this.textBoxTypes.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxTypes.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxTypes.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxTypes.Location = new System.Drawing.Point(90, 64);
			this.textBoxTypes.Name = "textBoxTypes";
			this.textBoxTypes.ReadOnly = true;
			this.textBoxTypes.Size = new System.Drawing.Size(224, 14);
			this.textBoxTypes.TabIndex = 3;
			this.textBoxTypes.TabStop = false;
			this.textBoxTypes.Text = "";
			// 
			// labelTypes
			// 
			this.labelTypes.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelTypes.Location = new System.Drawing.Point(8, 64);
			this.labelTypes.Name = "labelTypes";
			this.labelTypes.Size = new System.Drawing.Size(80, 16);
			this.labelTypes.TabIndex = 2;
			this.labelTypes.Text = "labelTypes:";
			// 
			// labelLocations
			// 
			this.labelLocations.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelLocations.Location = new System.Drawing.Point(8, 88);
			this.labelLocations.Name = "labelLocations";
			this.labelLocations.Size = new System.Drawing.Size(80, 16);
			this.labelLocations.TabIndex = 4;
			this.labelLocations.Text = "labelLocations:";
			// 
			// labelSizes
			// 
			this.labelSizes.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelSizes.Location = new System.Drawing.Point(8, 112);
			this.labelSizes.Name = "labelSizes";
			this.labelSizes.Size = new System.Drawing.Size(80, 16);
			this.labelSizes.TabIndex = 6;
			this.labelSizes.Text = "labelSizes:";
			// 
			// groupBox0
			// 
			this.groupBox0.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox0.Location = new System.Drawing.Point(11, 48);
			this.groupBox0.Name = "groupBox0";
			this.groupBox0.Size = new System.Drawing.Size(320, 7);
			this.groupBox0.TabIndex = 1;
			this.groupBox0.TabStop = false;
			// 
			// iconBox
			// 
			this.iconBox.Location = new System.Drawing.Point(16, 8);
			this.iconBox.Name = "iconBox";
			this.iconBox.Size = new System.Drawing.Size(32, 32);
			this.iconBox.TabIndex = 9;
			this.iconBox.TabStop = false;
			// 
			// textBoxFilesCount
			// 
			this.textBoxFilesCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxFilesCount.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxFilesCount.Location = new System.Drawing.Point(90, 16);
			this.textBoxFilesCount.Name = "textBoxFilesCount";
			this.textBoxFilesCount.ReadOnly = true;
			this.textBoxFilesCount.Size = new System.Drawing.Size(240, 14);
			this.textBoxFilesCount.TabIndex = 0;
			this.textBoxFilesCount.TabStop = false;
			this.textBoxFilesCount.Text = "";
			// 
			// groupBox1
			// 
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox1.Location = new System.Drawing.Point(12, 128);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(320, 7);
			this.groupBox1.TabIndex = 10;
			this.groupBox1.TabStop = false;
			// 
			// labelExpiry
			// 
			this.labelExpiry.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelExpiry.Location = new System.Drawing.Point(8, 147);
			this.labelExpiry.Name = "labelExpiry";
			this.labelExpiry.Size = new System.Drawing.Size(80, 16);
			this.labelExpiry.TabIndex = 11;
			this.labelExpiry.Text = "labelExpiry";
			// 
			// expiryControl
			// 
			this.expiryControl.Changed = false;
			this.expiryControl.Location = new System.Drawing.Point(90, 146);
			this.expiryControl.MonthsToExpire = 6;
			this.expiryControl.MultipleValue = false;
			this.expiryControl.Name = "expiryControl";
			this.expiryControl.ReadOnly = false;
			this.expiryControl.Size = new System.Drawing.Size(120, 20);
			this.expiryControl.TabIndex = 12;
			// 
			// GeneralsPage
			// 
			this.Controls.Add(this.expiryControl);
			this.Controls.Add(this.labelExpiry);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.textBoxSizes);
			this.Controls.Add(this.textBoxLocations);
			this.Controls.Add(this.textBoxTypes);
			this.Controls.Add(this.labelTypes);
			this.Controls.Add(this.labelLocations);
			this.Controls.Add(this.labelSizes);
			this.Controls.Add(this.groupBox0);
			this.Controls.Add(this.iconBox);
			this.Controls.Add(this.textBoxFilesCount);
			this.Name = "GeneralsPage";
			this.Size = new System.Drawing.Size(344, 336);
			this.ResumeLayout(false);

		}

		PropertiesForm parent;
		bool Filled;
		bool expiryChanged;

		public GeneralsPage(PropertiesForm parent)
		{
			this.parent = parent;
			InitializeComponent();

			labelTypes.Text = RC.PropertiesDialog.Type;
			labelLocations.Text = RC.PropertiesDialog.Location;
			labelSizes.Text = RC.PropertiesDialog.Size;
			labelExpiry.Text = RC.Labels.ExpiryDate;

			// Editions without the document-management feature never show the expiry row: the
			// separator, the label and the editor are hidden together.
			if (!Edition.Support(eFeature.WorkFlowDocumentManagementEngine))
				groupBox1.Visible = labelExpiry.Visible = expiryControl.Visible = false;
		}

		public void FillData()
		{
			// The guard keeps repeated calls from adding to parent.counts a second time, since
			// that total is only ever incremented here.
			if (Filled)
				return ;

			Filled = true;
			
			iconBox.SetIconFromExtension(Global.FolderExt[parent.fInfo.RootFlag]);

			Shell.SHFILEINFO sfi = new Shell.SHFILEINFO();
			// For a file, the type name of its extension becomes the reference that each selected
			// item is compared against. SHGFI_USEFILEATTRIBUTES lets the shell resolve the name
			// without touching a real file.
			if (!parent.data.IsFolder)
			{
				Shell.API.SHGetFileInfo(Path.GetExtension(parent.data.Name), 
					(int)(Shell.API.FileAttributes.FILE_ATTRIBUTE_NORMAL), 
					ref sfi, 
					Marshal.SizeOf(sfi.GetType()), 
					(uint)(Shell.API.SHGetFileInfoFlags.SHGFI_TYPENAME|
					Shell.API.SHGetFileInfoFlags.SHGFI_USEFILEATTRIBUTES));
			}
			string content = sfi.szTypeName;

			bool allTheSame = true;
			bool hasVDocs = false;
			long size = 0;
			int docscount = 0;
			FolderInfo fi;
			PIDLDATA data;

			for (int i = 0; i < parent.pidls.Length; ++i)
			{
				data = PIDLManager.GetPIDLData(parent.pidls[i]);

				if (data.IsFolder)
				{
					// GetFolder needs a fully qualified PIDL, so the child is joined to the
					// folder's own PIDL and freed right after use. Trash folders also request
					// TrashSize.
					IntPtr pidl = PIDLManager.Concatinate(parent.sfFolder.pidlFQ, parent.pidls[i]);
					fi = FoldersInfo.GetFolder(pidl, FolderInfoFlag.AllSubFoldersCountsFiles|
						FolderInfoFlag.SizeAndCount|(data.FolderFlag == FolderFlag.Trash? FolderInfoFlag.TrashSize : 0));
					PIDLManager.Delete(pidl);
					// A folder adds its recursive document count to parent.counts, but only its
					// direct DocsCount to the count shown on this page.
					size += fi.DocsSize;
					parent.counts += fi.AllDocsCount;
					docscount += fi.DocsCount;
					hasVDocs = true;
				}
				else 
				{
					size += data.DocSize;
					++parent.counts;
					++docscount;
				}

				if (allTheSame)
				{
					// Folders match only on IsFolder and FolderFlag. Files must also share a shell
					// type name, compared case-insensitively; for example, a.txt and b.log with
					// different type names give MultipleTypes. Once a mismatch is found, later
					// items skip the shell call.
					if (parent.data.IsFolder != data.IsFolder || parent.data.FolderFlag != data.FolderFlag)
					{
						allTheSame = false;
					}
					else if (!parent.data.IsFolder)
					{
						Shell.API.SHGetFileInfo(Path.GetExtension(data.Name), 
							(int)(Shell.API.FileAttributes.FILE_ATTRIBUTE_NORMAL), 
							ref sfi, 
							Marshal.SizeOf(sfi.GetType()), 
							(uint)(Shell.API.SHGetFileInfoFlags.SHGFI_TYPENAME|
								Shell.API.SHGetFileInfoFlags.SHGFI_USEFILEATTRIBUTES));
						if (string.Compare(content, sfi.szTypeName, true) != 0)
						{
							allTheSame = false;
						}
					}
				}
			}

			// Files (Count)
			textBoxFilesCount.Text = Utility.String.ToCountFormat(docscount) + " " + RC.PropertiesDialog.ContainsFilesPostfix;

			// Sizes
			StringBuilder sb = new StringBuilder(64);
			// Gives the short, human-readable size; a positive size also gets the exact byte count
			// appended, while zero shows only the short form.
			Shell.API.StrFormatByteSize64(size, sb, 64);
			textBoxSizes.Text = sb.ToString() + (size <= 0? "" : " " + Utility.String.ToSizeBytesFormat(size));
			labelSizes.Visible = textBoxSizes.Visible = (parent.fInfo.Flag != FolderFlag.Root);

			// Types
			if (allTheSame)
			{
				textBoxTypes.Text = RC.PropertiesDialog.AllOfType;
				if (parent.data.IsFolder)
				{
					if (parent.data.FolderFlag == FolderFlag.Search)
						textBoxTypes.Text += RC.Labels.VirtualFolder;
					else 
						textBoxTypes.Text += RC.Labels.Folder;
				}
				else 
				{
					// sfi was overwritten inside the loop, so the reference item's type name is
					// fetched again before it is displayed.
					Shell.API.SHGetFileInfo(Path.GetExtension(parent.data.Name), 
						(int)(Shell.API.FileAttributes.FILE_ATTRIBUTE_NORMAL), 
						ref sfi, 
						Marshal.SizeOf(sfi.GetType()), 
						(uint)(Shell.API.SHGetFileInfoFlags.SHGFI_TYPENAME|
							Shell.API.SHGetFileInfoFlags.SHGFI_USEFILEATTRIBUTES));
					textBoxTypes.Text += sfi.szTypeName;
				}
			}
			else 
			{
				textBoxTypes.Text = RC.PropertiesDialog.MultipleTypes;
			}

			// Locations
			textBoxLocations.Text = RC.PropertiesDialog.AllIn + parent.ePeer.Peer.Name;

			// Any selected folder disables expiry editing, because only the plain documents carry
			// an expiry date.
			if (hasVDocs)
			{
				groupBox1.Visible = labelExpiry.Visible = expiryControl.Visible = false;
				return ;
			}

			expiryControl.NeverExpireText = RC.Labels.NeverExpire;
			expiryControl.MultipleValueText = RC.Labels.MultipleValue;

			// find out that expiry date have a mutliple value
			bool multipleValues = true;
			// Each document's date is compared with Document0's. On the first difference
			// multipleValues turns false and the control switches to multiple-value mode; if all
			// dates match, Document0's date is shown.
			foreach (Document doc in parent.Documents)
			{
				DateTime expiry = parent.Document0.ExpiryDate;
				if (expiry.Date != doc.ExpiryDate.Date)
				{
					multipleValues = false;
					break ;
				}
			}

			if (!multipleValues)
			{
				expiryControl.MultipleValue = true;
			}
			else
			{
				expiryControl.Value = parent.Document0.ExpiryDate;
			}

			// Editing is wired up only with the update privilege and when Document0 has not
			// expired; otherwise the control stays read-only and never raises the change event.
			if (parent.ePeer.HasPrivilage(ePrivilege.UpdateExpirtyDate) &&
				!parent.Document0.Expired)
			{
				expiryControl.OnExpiryDateChanged += new ExpiryControl.ExpiryDateChanged(expiryControl_OnExpiryChanged);
				expiryControl.Focus();
			}
			else 
				expiryControl.ReadOnly = true;
		}

		private void expiryControl_OnExpiryChanged()
		{
			// Marks the dialog as changed so that Apply will later push the new date out.
			parent.ApplyDisabled = true;
			parent.Changed = expiryChanged = true;
		}

		protected override bool ProcessCmdKey(
			ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
		{
			// The parent form gets the first chance at every command key before the normal
			// handling runs.
			if (parent.ProcessedCmdKey(keyData))
				return true;

			return base.ProcessCmdKey(ref msg, keyData);
		}

		#region IPropertyPage Members

		public int GetApplyProgressCount()
		{
			return 0;
		}

		/// <summary>
		/// Returns false only for a date the editor rejects as a range or format error, after
		/// showing a message. expiryChanged then stays true, so the next Apply tries again; any
		/// other exception is rethrown.
		/// </summary>
		public bool Apply()
		{
			if (expiryChanged)
			{
				try
				{
					foreach (Document doc in parent.Documents)
						doc.ExpiryDate = expiryControl.Value;

					// set expiry changed flag to false
					expiryChanged = false;
				}
				catch (Exception ex)
				{
					if (ex is ArgumentOutOfRangeException || ex is FormatException)
					{
						MessageBox.Show(RC.Messages.EnterValidExpiryDate, RC.MainLayout.LansaRel,
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						expiryControl.Focus();
					}
					else 
						throw ;
					return false;
				}
			}

			return true;
		}
		#endregion
	}
}
