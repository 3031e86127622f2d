using System;
using System.Windows.Forms;

namespace LansaRel.Record.Viewer
{
	/// <summary>
	/// The Classification view: the record's metadata statements in a MetadataView, where they
	/// are edited. Edits of a preview are refused.
	/// </summary>
	internal class MetadataControl : RecordViewItemControl, ICustomView
	{
		private MetadataView viewWindow;

		public MetadataControl(LansaRelRecordView parent) : base(parent)
		{
		}

		public Control CreateViewWindow()
		{
			viewWindow = new MetadataView();
			viewWindow.Changing += new MetadataView.OnChanging(Parent.CheckPreview);
			RefreshData();
			return viewWindow;
		}

		public void RefreshData()
		{
			if (viewWindow != null)
				viewWindow.StatementCollection = Parent.lansaRelRecord.Metadata;
		}

		public void SelectItem(string name)
		{
		}
	}
}
