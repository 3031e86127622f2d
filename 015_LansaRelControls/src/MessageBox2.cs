using System.Windows.Forms;

namespace LansaRel.Controls
{
	/// <summary>
	/// A message box owned by the active form of the process, so it stays in front of it.
	/// </summary>
	public class MessageBox2
	{
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(Form.ActiveForm, text, caption, buttons, icon);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			return MessageBox.Show(Form.ActiveForm, text, caption, buttons, icon, defaultButton);
		}
	}
}
