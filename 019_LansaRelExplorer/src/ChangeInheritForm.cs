using System;
using System.Drawing;
using System.Windows.Forms;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Asks what to do with the inherited entries when inheritance from the parent is turned
	/// off: Copy keeps them as explicit entries (OK), Remove drops them (No), Cancel aborts. The
	/// texts are those of the permission entries, or of the auditing entries.
	/// </summary>
	public class ChangeInheritForm : Form
	{
		private Label labelText;
		private Button buttonCopy;
		private Button buttonRemove;
		private Button buttonCancel;

		public ChangeInheritForm(bool permissions)
		{
			labelText = new Label();
			buttonCopy = new Button();
			buttonRemove = new Button();
			buttonCancel = new Button();

			Text = RC.ChangeInheritDialog.Title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 190);
			Font = new Font("Tahoma", 8);

			labelText.SetBounds(12, 12, 396, 132);
			labelText.Text = permissions ?
				RC.ChangeInheritDialog.NoInherit + "\r\n\r\n" + RC.ChangeInheritDialog.ToCopyInheritPermission + "\r\n" +
				RC.ChangeInheritDialog.ToRemoveInheritPermission + "\r\n" + RC.ChangeInheritDialog.ToCancelInheritPermission :
				RC.ChangeInheritDialog.PreventInheritAudit + "\r\n\r\n" + RC.ChangeInheritDialog.ToCopyInheritAudit + "\r\n" +
				RC.ChangeInheritDialog.ToRemoveInheritAudit + "\r\n" + RC.ChangeInheritDialog.ToCancelInheritAudit;

			buttonCopy.SetBounds(171, 156, 75, 24);
			buttonCopy.Text = RC.Labels.Copy;
			buttonCopy.DialogResult = DialogResult.OK;
			buttonRemove.SetBounds(252, 156, 75, 24);
			buttonRemove.Text = RC.Labels.Remove;
			buttonRemove.DialogResult = DialogResult.No;
			buttonCancel.SetBounds(333, 156, 75, 24);
			buttonCancel.Text = RC.Labels.Cancel;
			buttonCancel.DialogResult = DialogResult.Cancel;

			Controls.AddRange(new Control[] { labelText, buttonCopy, buttonRemove, buttonCancel });
			AcceptButton = buttonCopy;
			CancelButton = buttonCancel;
		}
	}
}
