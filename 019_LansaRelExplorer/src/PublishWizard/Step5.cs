/*
 * Wizard step for setting, per document, who may view, review or finalize it and with what
 * comment. The grid holds one row per external user when the list is secure, or a single Everyone
 * row otherwise. ShowStep fills the document list with shell icons, type names and sizes, then
 * normalises each document's access entries and builds the grid. Selecting a document copies its
 * permission bits and comment into the grid, and editing a cell writes back to that document's
 * entry; internalChange keeps these two directions from feeding each other. While the step is
 * shown, a comment equal to its permission's default is stored as null, so the displayed default
 * follows the checkboxes. ValidateStep writes the default text back into null comments.
 */
namespace LansaRel.Explorer.PublishWizard {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Text;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using LansaRel.Core;
	using LansaRel.Events;
	using LansaRel.Controls;
	using LansaRel.Win32.Shell;

	public class Step5 : PublishBaseStep {

		/// <summary>
		/// Message id the constructor sends to give the list view the image list in
		/// Global.himlSmall; items are added with icon indexes from SHGetFileInfo.
		/// </summary>
		private const int LVM_SETIMAGELIST = 0x1003;

		private Label lblDescription;
		private Label lblDocuments;
		private Container components = null;
		private SingleClickDataGridView gviewUserAccesses;
		private ListView listViewDocuments;
		private ColumnHeader chName;
		private ColumnHeader chSize;
		private Label lblUserAccess;
		private ColumnHeader chType;
		private DataGridViewImageColumn gchImage;
		private DataGridViewTextBoxColumn gchEmail;
		private DataGridViewCheckBoxColumn gchView;
		private DataGridViewCheckBoxColumn gchReview;
		private DataGridViewCheckBoxColumn gchFinalize;
		private DataGridViewTextBoxColumn gchComment;
		/// <summary>
		/// True while this class writes grid cells itself, so CellValueChanged ignores those
		/// writes.
		/// </summary>
		private bool internalChange;

		/// <summary>
		/// At most one index exists because MultiSelect is off; -1 means no selection. Setting any
		/// value other than -1 selects that item, and an out-of-range index throws.
		/// </summary>
		private int SelectedDocIndex {
			get {
				if (listViewDocuments.SelectedIndices.Count > 0) {
					return listViewDocuments.SelectedIndices[0];
				} else {
					return -1;
				}
			}
			set {
				if (value == -1) {
					listViewDocuments.SelectedIndices.Clear();
				} else {
					listViewDocuments.Items[value].Selected = true;
				}
			}
		}

		public Step5() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Header Styles
			gviewUserAccesses.Columns[2].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
			// Columns 2 and 3 are View and Review, in the designer's AddRange order.
			gviewUserAccesses.Columns[3].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

			internalChange = false;

			// Text
			StepTitle = RC.PublishWizard.Step5.Title;
			lblDescription.Text = RC.PublishWizard.Step5.Description;
			lblDocuments.Text = RC.PublishWizard.Step5.Documents;
			lblUserAccess.Text = RC.PublishWizard.Step5.ExternalUsers;
			chName.Text = RC.Labels.Name;
			chType.Text = RC.Labels.Type;
			chSize.Text = RC.PublishWizard.Size;
			gchImage.HeaderText = "";
			gchEmail.HeaderText = RC.PublishWizard.Username;
			gchView.HeaderText = RC.PublishWizard.View;
			gchReview.HeaderText = RC.PublishWizard.Review;
			gchFinalize.HeaderText = RC.PublishWizard.Finalize;
			gchComment.HeaderText = RC.PublishWizard.Comment;

			Win32.User.API.SendMessage(listViewDocuments.Handle, LVM_SETIMAGELIST, 1, Global.himlSmall.ToInt32());
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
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
		private void InitializeComponent() {
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblDocuments = new System.Windows.Forms.Label();
			this.gviewUserAccesses = new LansaRel.Explorer.PublishWizard.SingleClickDataGridView();
			this.listViewDocuments = new System.Windows.Forms.ListView();
			this.chName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.chType = new System.Windows.Forms.ColumnHeader();
			this.chSize = new System.Windows.Forms.ColumnHeader();
			this.lblUserAccess = new System.Windows.Forms.Label();
			this.gchImage = new System.Windows.Forms.DataGridViewImageColumn();
			this.gchEmail = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.gchView = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.gchReview = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.gchFinalize = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.gchComment = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.gviewUserAccesses)).BeginInit();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Tag = "";
			this.Description.Text = "";
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(24, 8);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(424, 48);
			this.lblDescription.TabIndex = 0;
			this.lblDescription.Text = "labelDescription";
			// 
			// lblDocuments
			// 
			this.lblDocuments.AutoSize = true;
			this.lblDocuments.Location = new System.Drawing.Point(24, 38);
			this.lblDocuments.Name = "lblDocuments";
			this.lblDocuments.Size = new System.Drawing.Size(35, 13);
			this.lblDocuments.TabIndex = 1;
			this.lblDocuments.Text = "label2";
			// 
			// gviewUserAccesses
			// 
			this.gviewUserAccesses.AllowUserToAddRows = false;
			this.gviewUserAccesses.AllowUserToDeleteRows = false;
			this.gviewUserAccesses.AllowUserToResizeColumns = false;
			this.gviewUserAccesses.AllowUserToResizeRows = false;
			this.gviewUserAccesses.BackgroundColor = System.Drawing.SystemColors.Window;
			this.gviewUserAccesses.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gviewUserAccesses.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.gviewUserAccesses.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.gviewUserAccesses.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.gchImage,
            this.gchEmail,
            this.gchView,
            this.gchReview,
            this.gchFinalize,
            this.gchComment});
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.gviewUserAccesses.DefaultCellStyle = dataGridViewCellStyle1;
			this.gviewUserAccesses.Location = new System.Drawing.Point(24, 165);
			this.gviewUserAccesses.Name = "gviewUserAccesses";
			this.gviewUserAccesses.RowHeadersVisible = false;
			this.gviewUserAccesses.RowTemplate.Height = 20;
			this.gviewUserAccesses.Size = new System.Drawing.Size(424, 88);
			this.gviewUserAccesses.TabIndex = 4;
			this.gviewUserAccesses.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.gviewUserAccesses_CellValueChanged);
			// 
			// listViewDocuments
			// 
			this.listViewDocuments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chType,
            this.chSize});
			this.listViewDocuments.FullRowSelect = true;
			this.listViewDocuments.HideSelection = false;
			this.listViewDocuments.Location = new System.Drawing.Point(24, 55);
			this.listViewDocuments.MultiSelect = false;
			this.listViewDocuments.Name = "listViewDocuments";
			this.listViewDocuments.Size = new System.Drawing.Size(424, 87);
			this.listViewDocuments.TabIndex = 2;
			this.listViewDocuments.UseCompatibleStateImageBehavior = false;
			this.listViewDocuments.View = System.Windows.Forms.View.Details;
			this.listViewDocuments.SelectedIndexChanged += new System.EventHandler(this.listViewDocuments_SelectedIndexChanged);
			// 
			// chName
			// 
			this.chName.Text = "Name";
			this.chName.Width = 200;
			// 
			// chType
			// 
			this.chType.Text = "Type";
			this.chType.Width = 140;
			// 
			// chSize
			// 
			this.chSize.Text = "Size";
			this.chSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// lblUserAccess
			// 
			this.lblUserAccess.AutoSize = true;
			this.lblUserAccess.Location = new System.Drawing.Point(24, 148);
			this.lblUserAccess.Name = "lblUserAccess";
			this.lblUserAccess.Size = new System.Drawing.Size(35, 13);
			this.lblUserAccess.TabIndex = 3;
			this.lblUserAccess.Text = "label1";
			// 
			// gchImage
			// 
			this.gchImage.HeaderText = "";
			this.gchImage.Name = "gchImage";
			this.gchImage.ReadOnly = true;
			this.gchImage.Width = 20;
			// 
			// gchEmail
			// 
			this.gchEmail.HeaderText = "Username";
			this.gchEmail.Name = "gchEmail";
			this.gchEmail.ReadOnly = true;
			this.gchEmail.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.gchEmail.Width = 140;
			// 
			// gchView
			// 
			this.gchView.FalseValue = false;
			this.gchView.HeaderText = "View";
			this.gchView.Name = "gchView";
			this.gchView.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.gchView.TrueValue = true;
			this.gchView.Width = 35;
			// 
			// gchReview
			// 
			this.gchReview.HeaderText = "Review";
			this.gchReview.Name = "gchReview";
			this.gchReview.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.gchReview.Width = 48;
			// 
			// gchFinalize
			// 
			this.gchFinalize.HeaderText = "Finalize";
			this.gchFinalize.Name = "gchFinalize";
			this.gchFinalize.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.gchFinalize.Width = 48;
			// 
			// gchComment
			// 
			this.gchComment.HeaderText = "Comment";
			this.gchComment.Name = "gchComment";
			this.gchComment.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.gchComment.Width = 130;
			// 
			// Step5
			// 
			this.Controls.Add(this.lblUserAccess);
			this.Controls.Add(this.listViewDocuments);
			this.Controls.Add(this.gviewUserAccesses);
			this.Controls.Add(this.lblDocuments);
			this.Controls.Add(this.lblDescription);
			this.Name = "Step5";
			this.NextStep = "Step6";
			this.PreviousStep = "Step4";
			this.Size = new System.Drawing.Size(472, 278);
			this.StepDescription = "";
			this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.Step5_ValidateStep);
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step5_ShowStep);
			this.Controls.SetChildIndex(this.lblDescription, 0);
			this.Controls.SetChildIndex(this.lblDocuments, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.gviewUserAccesses, 0);
			this.Controls.SetChildIndex(this.listViewDocuments, 0);
			this.Controls.SetChildIndex(this.lblUserAccess, 0);
			((System.ComponentModel.ISupportInitialize)(this.gviewUserAccesses)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void Step5_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e) {
			// Both controls are rebuilt on every show from the current PublishList.
			listViewDocuments.Items.Clear();
			gviewUserAccesses.Rows.Clear();

			foreach (PublishDocument doc in PublishList.Documents) {
				SHFILEINFO sfi = new SHFILEINFO();
				// Only the extension is passed, with USEFILEATTRIBUTES, so the file need not
				// exist; this returns the small system icon index and the type name.
				API.SHGetFileInfo(System.IO.Path.GetExtension(doc.Name), 
					FILE_ATTRIBUTE.NORMAL, 
					ref sfi, 
					Marshal.SizeOf(sfi.GetType()),
					SHGFI.USEFILEATTRIBUTES | SHGFI.SYSICONINDEX | SHGFI.SMALLICON | SHGFI.TYPENAME);

				StringBuilder size = new StringBuilder(64);
				// Formats the byte size as a kilobyte string into the 64-character buffer.
				API.StrFormatKBSize(doc.Size, size, 64);

				ListViewItem item = listViewDocuments.Items.Add(doc.Name, sfi.iIcon);
				item.SubItems.Add(sfi.szTypeName);
				item.SubItems.Add(size.ToString());
				item.SubItems.Add(eEnums.Get((eDocumentStatus)doc.Status));
				item.Checked = true;
				item.Tag = doc;

				// Finalized and any other status keep the default colour; checked-in items are red
				// and checked-out items blue.
				switch(doc.Status) {
				case (int)eDocumentStatus.Finalized:
					break;
				case (int)eDocumentStatus.CheckedIn:
					item.ForeColor = Color.Red;
					break;
				case (int)eDocumentStatus.CheckedOut:
					item.ForeColor = Color.FromArgb(0, 0, 254);
					break;
				}
			}

			if (PublishList.IsSecure) {
				foreach (PublishDocument doc in PublishList.Documents) {
					foreach (ExternalUser user in PublishList.ExternalUsers) {
						// Users without an entry get View permission and a null comment.
						if (doc.ExternalUserAccesses[user.ID] == null)
							doc.ExternalUserAccesses[user.ID] = new ExternalUserAccess(user.ID, (int)PublishList.ePermission.View, null);
					}

					foreach (ExternalUserAccess access in doc.ExternalUserAccesses) {
						// A comment equal to its permission's default is cleared so it tracks
						// later checkbox changes; for example, Review with "for your review"
						// becomes null.
						if (access.Comment == GetDefaultComment(access.Permission))
							access.Comment = null;
					}

					if (doc.ExternalUserAccesses.Everyone.Comment == null)
						doc.ExternalUserAccesses.Everyone.Comment = GetDefaultComment(doc.ExternalUserAccesses.Everyone.Permission);
				}

				foreach (ExternalUser user in PublishList.ExternalUsers) {
					// The checkbox and comment values here are placeholders; the selection set at
					// the end of this method overwrites them. The Tag holds the user ID, which is
					// later read back with an int cast.
					int idx = gviewUserAccesses.Rows.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "User.ico").ToBitmap(), user.Email, true, false, false, "for your information");
					gviewUserAccesses.Rows[idx].Tag = user.ID;
				}
			} else {
				foreach (PublishDocument doc in PublishList.Documents) {
					// A document with no permission for Everyone starts with View.
					if (doc.ExternalUserAccesses.Everyone.Permission == 0)
						doc.ExternalUserAccesses.Everyone.Permission = (int)PublishList.ePermission.View;

					if (doc.ExternalUserAccesses.Everyone.Comment == GetDefaultComment(doc.ExternalUserAccesses.Everyone.Permission))
						doc.ExternalUserAccesses.Everyone.Comment = null;
				}

				gviewUserAccesses.Rows.Add(new Icon(LansaRel.Core.Environment.Path.Icon + "User.ico").ToBitmap(), RC.PublishWizard.Everyone, true, false, false, "for your information");
			}

			// With a single row, whether Everyone or one secure user, View cannot be unticked.
			gviewUserAccesses.Columns[2].ReadOnly = gviewUserAccesses.Rows.Count == 1;
			// Selecting the first document raises SelectedIndexChanged, which loads its
			// permissions into the grid.
			SelectedDocIndex = 0;
		}

		/// <summary>
		/// Before leaving, every null comment gets its default text, so each entry carries a
		/// comment; in secure mode only the per-user entries are filled here.
		/// </summary>
		private void Step5_ValidateStep(object sender, System.ComponentModel.CancelEventArgs e) {
			foreach (PublishDocument doc in PublishList.Documents) {
				if (PublishList.IsSecure) {
					foreach (ExternalUserAccess access in doc.ExternalUserAccesses) {
						if (access.Comment == null)
							access.Comment = GetDefaultComment(access.Permission);
					}
				} else {
					if (doc.ExternalUserAccesses.Everyone.Comment == null)
						doc.ExternalUserAccesses.Everyone.Comment = GetDefaultComment(doc.ExternalUserAccesses.Everyone.Permission);
				}
			}
		}

		private void listViewDocuments_SelectedIndexChanged(object sender, System.EventArgs e) {
			// The event also fires on deselection, when the index is -1.
			if (SelectedDocIndex != -1) {
				PublishDocument doc = PublishList.Documents[SelectedDocIndex];

				internalChange = true;

				if (PublishList.IsSecure) {
					foreach (DataGridViewRow row in gviewUserAccesses.Rows) {
						// Relies on ShowStep having created an entry for each user ID held in the
						// row tags.
						ExternalUserAccess access = doc.ExternalUserAccesses[(int)row.Tag];
						// Each flag is one bit test; for example, View|Review gives View and
						// Review ticked and Finalize clear.
						row.Cells[2].Value = (access.Permission & (int)PublishList.ePermission.View) == (int)PublishList.ePermission.View;
						row.Cells[3].Value = (access.Permission & (int)PublishList.ePermission.Review) == (int)PublishList.ePermission.Review;
						row.Cells[4].Value = (access.Permission & (int)PublishList.ePermission.Finalize) == (int)PublishList.ePermission.Finalize;
						row.Cells[5].Value = access.Comment == null ? GetDefaultComment(access.Permission) : access.Comment;
					}
				} else {
					DataGridViewRow row = gviewUserAccesses.Rows[0];
					row.Cells[2].Value = (doc.ExternalUserAccesses.Everyone.Permission & (int)PublishList.ePermission.View) == (int)PublishList.ePermission.View;
					row.Cells[3].Value = (doc.ExternalUserAccesses.Everyone.Permission & (int)PublishList.ePermission.Review) == (int)PublishList.ePermission.Review;
					row.Cells[4].Value = (doc.ExternalUserAccesses.Everyone.Permission & (int)PublishList.ePermission.Finalize) == (int)PublishList.ePermission.Finalize;
					row.Cells[5].Value = doc.ExternalUserAccesses.Everyone.Comment == null ? GetDefaultComment(doc.ExternalUserAccesses.Everyone.Permission) : doc.ExternalUserAccesses.Everyone.Comment;
				}

				internalChange = false;
			}
		}

		/// <summary>
		/// Finalize takes precedence, then Review, then View, and zero gives an empty string; for
		/// example, View|Finalize gives "please view and finalize".
		/// </summary>
		private string GetDefaultComment(int permission) {
			bool view = (permission & (int)PublishList.ePermission.View) == (int)PublishList.ePermission.View;
			bool review = (permission & (int)PublishList.ePermission.Review) == (int)PublishList.ePermission.Review;
			bool finalize = (permission & (int)PublishList.ePermission.Finalize) == (int)PublishList.ePermission.Finalize;

			if (finalize)
				return review ? "please review and finalize" : "please view and finalize";

			if (review)
				return "for your review";

			if (view)
				return "for your information";

			return "";
		}

		private void gviewUserAccesses_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
			// Skips this class's own writes, header indexes and the no-selection state.
			if (!internalChange && e.RowIndex != -1 && e.ColumnIndex != -1 && SelectedDocIndex != -1) {
				// Set so that the cell writes below do not re-enter this handler.
				internalChange = true;
				DataGridViewRow row = gviewUserAccesses.Rows[e.RowIndex];
				PublishDocument doc = PublishList.Documents[SelectedDocIndex];
				ExternalUserAccess access = PublishList.IsSecure ? doc.ExternalUserAccesses[(int)row.Tag] : doc.ExternalUserAccesses.Everyone;

				if (e.ColumnIndex == 5) {
					// A cleared comment is stored as an empty string rather than null, so it stays
					// empty instead of reverting to the default.
					access.Comment = row.Cells[5].Value == null ? "" : (string)row.Cells[5].Value;
				} else {
					// A cell whose value has empty text counts as unticked.
					bool view = row.Cells[2].Value.ToString() != "" && (bool)row.Cells[2].Value;
					bool review = row.Cells[3].Value.ToString() != "" && (bool)row.Cells[3].Value;
					bool finalize = row.Cells[4].Value.ToString() != "" && (bool)row.Cells[4].Value;

					int iview = view ? (int)PublishList.ePermission.View : 0;
					int ireview = review ? (int)PublishList.ePermission.Review : 0;
					int ifinalize = finalize ? (int)PublishList.ePermission.Finalize : 0;

					// Unticking View clears Review and Finalize; ticking Review or Finalize sets
					// iview to 1 and ticks View. For example, ticking Finalize on a View-only row
					// stores View|Finalize.
					if (e.ColumnIndex == 2 && iview == 0) {
						ifinalize = ireview = 0;
						row.Cells[3].Value = row.Cells[4].Value = false;
					} else if ((e.ColumnIndex == 3 && ireview != 0) || (e.ColumnIndex == 4 && ifinalize != 0)) {
						iview = 1;
						row.Cells[2].Value = true;
					}

					access.Permission = iview | ireview | ifinalize;

					// Only a default-tracking (null) comment is refreshed in the grid to match the
					// new permission.
					if (access.Comment == null)
						row.Cells[5].Value = GetDefaultComment(access.Permission);
				}

				internalChange = false;
			}
		}
	}
}
