using System;
using System.Windows.Forms;

namespace LansaRel.Record.Viewer
{
	/// <summary>
	/// Shows an error of a view action to the user. A cancelled preview edit is no error.
	/// </summary>
	internal class ExceptionWrapper
	{
		public static void ShowExp(Exception exp)
		{
			if (exp is OperationCanceledException)
				return;
			MessageBox.Show(exp.Message, RC.MainLayout.RecordViewer, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
