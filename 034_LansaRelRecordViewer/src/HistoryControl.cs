using System;
using System.Windows.Forms;

namespace LansaRel.Record.Viewer
{
	/// <summary>
	/// The History view: the record's history items, newest last.
	/// </summary>
	internal class HistoryControl : RecordViewItemControl, ICustomView
	{
		private ListView viewWindow;

		public HistoryControl(LansaRelRecordView parent) : base(parent)
		{
		}

		public Control CreateViewWindow()
		{
			viewWindow = new ListView();
			viewWindow.View = View.Details;
			viewWindow.FullRowSelect = true;
			viewWindow.Columns.Add(RC.Labels.Date, 80, HorizontalAlignment.Left);
			viewWindow.Columns.Add(RC.Labels.Time, 70, HorizontalAlignment.Left);
			viewWindow.Columns.Add(RC.Labels.Category, 90, HorizontalAlignment.Left);
			viewWindow.Columns.Add(RC.Labels.Source, 90, HorizontalAlignment.Left);
			viewWindow.Columns.Add(RC.Labels.User, 90, HorizontalAlignment.Left);
			viewWindow.Columns.Add(RC.Labels.Type, 80, HorizontalAlignment.Left);
			viewWindow.Columns.Add(RC.Labels.Comment, 200, HorizontalAlignment.Left);
			RefreshData();
			return viewWindow;
		}

		public void RefreshData()
		{
			if (viewWindow == null)
				return;
			viewWindow.Items.Clear();
			foreach (HistoryItem h in Parent.lansaRelRecord.History)
				viewWindow.Items.Add(new ListViewItem(new string[] {
					h.Date.ToShortDateString(), h.Date.ToShortTimeString(), h.Category, h.Source, h.User, h.Type, h.Description }));
		}

		public void SelectItem(string name)
		{
		}
	}
}
