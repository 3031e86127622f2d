using System.Windows.Forms;

namespace LansaRel.MSOutlook
{
	/// <summary>
	/// Asks whether to add the documents of an arrived message; with the prompt turned off in the
	/// options the answer is Yes.
	/// </summary>
	internal class ConfirmForm
	{
		public static DialogResult Display(string text)
		{
			if (!Options.Get(eOption.AddMailConfirm))
				return DialogResult.Yes;
			return MessageBox.Show(text, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		}
	}
}
