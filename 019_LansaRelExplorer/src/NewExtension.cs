using System;
using System.Drawing;
using System.Windows.Forms;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Asks for a file extension to add to a list of file types.
	/// </summary>
	public class NewExtension : Form
	{
		/// <summary>
		/// The controls are made here rather than at the declarations, so that all of them exist
		/// before any property of the form is set.
		/// </summary>
		private Label labelExtension;
		private TextBox textBoxExtension;
		private Button buttonOk;
		private Button buttonCancel;

		public NewExtension()
		{
			labelExtension = new Label();
			textBoxExtension = new TextBox();
			buttonOk = new Button();
			buttonCancel = new Button();

			Text = RC.NewExtensionDialog.Title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(280, 80);
			Font = new Font("Tahoma", 8);

			labelExtension.SetBounds(12, 15, 70, 16);
			labelExtension.Text = RC.NewExtensionDialog.Extension;
			textBoxExtension.SetBounds(88, 12, 180, 20);
			textBoxExtension.TextChanged += new EventHandler(textBoxExtension_TextChanged);
			buttonOk.SetBounds(112, 46, 75, 24);
			buttonOk.Text = RC.Labels.OK;
			buttonOk.DialogResult = DialogResult.OK;
			// OK starts disabled because the box starts empty. TextChanged is the only place that
			// enables it.
			buttonOk.Enabled = false;
			buttonCancel.SetBounds(193, 46, 75, 24);
			buttonCancel.Text = RC.Labels.Cancel;
			buttonCancel.DialogResult = DialogResult.Cancel;

			Controls.AddRange(new Control[] { labelExtension, textBoxExtension, buttonOk, buttonCancel });
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// The extension as typed, with or without its dot.
		/// </summary>
		public string Extension
		{
			// This is trimmed, but a leading dot is kept: " .txt " gives ".txt" and "txt" gives
			// "txt", so callers must accept both forms.
			get { return textBoxExtension.Text.Trim(); }
		}

		private void textBoxExtension_TextChanged(object sender, EventArgs e)
		{
			// Blanks and dots alone do not count: "..", " . " and "" keep OK disabled, while ".t"
			// enables it.
			buttonOk.Enabled = textBoxExtension.Text.Trim().TrimStart('.').Length != 0;
		}
	}
}
