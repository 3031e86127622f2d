using System.Windows.Forms;


namespace LansaRel.Record.Viewer
{
	/// <summary>
	/// Base for the record view panels, holding the owning LansaRelRecordView. The parameterless
	/// constructor leaves Parent null.
	/// </summary>
	internal class RecordViewItemControl : System.Windows.Forms.UserControl
	{
		protected LansaRelRecordView Parent;

		protected RecordViewItemControl(LansaRelRecordView parent)
		{
			Parent	= parent;
		}

		protected RecordViewItemControl()
		{
			Parent	= null;
		}
	}
}
