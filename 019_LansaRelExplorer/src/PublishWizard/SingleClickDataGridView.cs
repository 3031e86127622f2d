/*
 * A grid with a fixed look (no user-added, deleted or resized rows or columns, no row headers,
 * borderless cells) that starts editing on a single click in editable text and combo columns. It
 * also flips checkbox cells on a content click or on Space while the cell is in edit mode, and
 * makes Escape abandon an edit. The constructor wires three event handlers. The content-click path
 * and the Space path share CommitCheckboxChange.
 */
namespace LansaRel.Explorer.PublishWizard {
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using LansaRel.Win32;
	using User = LansaRel.Win32.User;

	internal class SingleClickDataGridView : DataGridView {

		public 	SingleClickDataGridView() : base() {
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToResizeColumns = false;
			AllowUserToResizeRows = false;
			BackgroundColor = System.Drawing.SystemColors.Window;
			BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			RowHeadersVisible = false;
			// Owners may override these defaults after construction; Step5's designer code sets
			// the row height to 20.
			RowTemplate.Height = 22;

			EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(SingleClickDataGridView_EditingControlShowing);
			CellClick += new DataGridViewCellEventHandler(SingleClickDataGridView_CellClick);
			CellContentClick += new DataGridViewCellEventHandler(SingleClickDataGridView_CellContentClick);
		}

		/// <summary>
		/// Flips the current cell only when it is in edit mode in a checkbox column. A value whose
		/// text is empty counts as false, so an unset cell becomes true; false becomes true and
		/// true becomes false.
		/// </summary>
		private void CommitCheckboxChange() {
			if (CurrentCell != null && CurrentCell.IsInEditMode && Columns[CurrentCell.ColumnIndex] is DataGridViewCheckBoxColumn) {
				bool val = CurrentCell.Value.ToString() != "" && (bool)CurrentCell.Value;
				CurrentCell.Value = !val;
			}
		}

		private void SingleClickDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e) {
			CommitCheckboxChange();
		}

		private void SingleClickDataGridView_CellClick(object sender, DataGridViewCellEventArgs e) {
			// Header clicks report index -1 and are skipped. Read-only columns, cells already
			// editing, and checkbox or image columns are left to the base grid.
			if (CurrentCell != null && e.RowIndex >= 0 && e.ColumnIndex >= 0) {
				if (!CurrentCell.IsInEditMode && !Columns[e.ColumnIndex].ReadOnly) {
					if (Columns[e.ColumnIndex] is DataGridViewTextBoxColumn || Columns[e.ColumnIndex] is DataGridViewComboBoxColumn) {
						Rows[e.RowIndex].Cells[e.ColumnIndex].Selected = true;
						// Passing true selects all of the editor's text on entry.
						BeginEdit(true);
					}
				}
			}
		}

		private void SingleClickDataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e) {
			if (EditingControl is TextBox) {
				TextBox tb = (TextBox)EditingControl;
				// Moves the textbox to the top-left of its parent window's client area at its
				// current size, then gives it a single-line border.
				User.API.MoveWindow(tb.Handle, 0, 0, tb.Width, tb.Height, true);
				tb.BorderStyle = BorderStyle.FixedSingle;
			}
		}

		protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData) {
			// Space toggles the checkbox and still falls through to the base handling.
			if (keyData == Keys.Space) {
				CommitCheckboxChange();
			} else if (keyData == Keys.Escape && CurrentCell != null && CurrentCell.IsInEditMode) {
				CancelEdit();
				EndEdit();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
	}
}
