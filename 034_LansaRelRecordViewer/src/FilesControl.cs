using System;
using System.Windows.Forms;

namespace LansaRel.Record.Viewer
{
	/// <summary>
	/// The Documents view: the record's files by path, size, date and comment.
	/// </summary>
	internal class FilesControl : RecordViewItemControl, ICustomView
	{
		private ListView viewWindow;

		public FilesControl(LansaRelRecordView parent) : base(parent)
		{
		}

		public Control CreateViewWindow()
		{
			viewWindow = new ListView();
			viewWindow.View = View.Details;
			viewWindow.FullRowSelect = true;
			viewWindow.HideSelection = false;
			viewWindow.Columns.Add(RC.Labels.Name, 200, HorizontalAlignment.Left);
			viewWindow.Columns.Add(RC.Labels.Size, 60, HorizontalAlignment.Right);
			viewWindow.Columns.Add(RC.Labels.DateModified, 140, HorizontalAlignment.Left);
			viewWindow.Columns.Add(RC.Labels.Comment, 160, HorizontalAlignment.Left);
			RefreshData();
			return viewWindow;
		}

		public void RefreshData()
		{
			if (viewWindow == null)
				return;
			viewWindow.Items.Clear();
			foreach (FileSystemEntry file in Parent.lansaRelRecord.Files)
			{
				ListViewItem item = new ListViewItem(new string[] {
					file.DestPath, file.Size.ToString(), file.ModifiedDate.ToString(), file.Comment });
				item.Tag = file.DestPath;
				viewWindow.Items.Add(item);
			}
		}

		/// <summary>
		/// Selects the file with the given path.
		/// </summary>
		public void SelectItem(string name)
		{
			if (viewWindow == null)
				return;
			foreach (ListViewItem item in viewWindow.Items)
				item.Selected = (string)item.Tag == name;
		}
	}
}
