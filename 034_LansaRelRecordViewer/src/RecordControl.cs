using System;
using System.Windows.Forms;

namespace LansaRel.Record.Viewer
{
	/// <summary>
	/// The Record view: the record's name, size, dates and what it contains.
	/// </summary>
	internal class RecordControl : RecordViewItemControl, ICustomView
	{
		private Label viewWindow;

		public RecordControl(LansaRelRecordView parent) : base(parent)
		{
		}

		public Control CreateViewWindow()
		{
			viewWindow = new Label();
			viewWindow.BackColor = System.Drawing.SystemColors.Window;
			viewWindow.BorderStyle = BorderStyle.FixedSingle;
			viewWindow.Padding = new Padding(8);
			RefreshData();
			return viewWindow;
		}

		public void RefreshData()
		{
			if (viewWindow == null)
				return;
			LansaRelRecord record = Parent.lansaRelRecord;
			viewWindow.Text = RC.RecordPane.General + "\n\n" +
				RC.Labels.Name + ": " + Parent.RecordName + "\n" +
				RC.RecordPane.Size + " " + Parent.RecordSize + "\n" +
				RC.RecordPane.Created + " " + record.Created + "\n" +
				RC.RecordPane.Modified + " " + record.Modified + "\n\n" +
				RC.RecordPane.Contains + "\n\n" +
				RC.MainLayout.Documents + ": " + record.Files.Count + "\n" +
				RC.MainLayout.Facts + ": " + record.Facts.Count + "\n" +
				RC.MainLayout.Classification + ": " + record.Metadata.Count + "\n" +
				RC.MainLayout.History + ": " + record.History.Count;
		}

		public void SelectItem(string name)
		{
		}
	}
}
