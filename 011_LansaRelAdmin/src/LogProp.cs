using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using LansaRel.Win32.MMC;

namespace LansaRel.Admin
{
	/// <summary>
	/// Shows one row of the activity log: each column's header beside the row's value.
	/// </summary>
	internal class ActLogProp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listViewFields;
		private System.Windows.Forms.Button btnClose;

		public ActLogProp(ResultItem item, IConsole2 console)
		{
			InitializeComponent();
			this.Text = RC.Labels.ActivityLogProperties;
			this.btnClose.Text = RC.Labels.OK;

			IHeaderCtrl2 header = console as IHeaderCtrl2;
			for (int i = 0; i < item.Columns.Count; i++)
			{
				IntPtr text;
				header.GetColumnText(i, out text);
				ListViewItem field = listViewFields.Items.Add(Marshal.PtrToStringAuto(text));
				field.SubItems.Add(item.Columns[i] == null ? "" : item.Columns[i].ToString());
			}
		}

		private void InitializeComponent()
		{
			this.listViewFields = new System.Windows.Forms.ListView();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();

			this.listViewFields.Columns.Add("", 120, HorizontalAlignment.Left);
			this.listViewFields.Columns.Add("", 260, HorizontalAlignment.Left);
			this.listViewFields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewFields.View = System.Windows.Forms.View.Details;
			this.listViewFields.FullRowSelect = true;
			this.listViewFields.Location = new System.Drawing.Point(8, 8);
			this.listViewFields.Size = new System.Drawing.Size(392, 216);

			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(325, 232);

			this.AcceptButton = this.btnClose;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(408, 264);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.listViewFields, this.btnClose });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}

	/// <summary>
	/// Shows one row of the collaboration log.
	/// </summary>
	internal class CollaborationProp : ActLogProp
	{
		public CollaborationProp(ResultItem item, IConsole2 console) : base(item, console)
		{
			this.Text = RC.Labels.CollaborationProperties;
		}
	}

	/// <summary>
	/// Shows one row of the e-mail log.
	/// </summary>
	internal class EmailProp : ActLogProp
	{
		public EmailProp(ResultItem item, IConsole2 console) : base(item, console)
		{
			this.Text = RC.Labels.EmailProperties;
		}
	}
}
