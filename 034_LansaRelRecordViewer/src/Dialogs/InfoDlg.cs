using System;
using System.Drawing;
using System.Windows.Forms;

namespace LansaRel.Record.Viewer.Dialogs
{
	/// <summary>
	/// Creates or edits an info (a record entry kept outside the record, such as paper or tape):
	/// its name, description, location, type and whether it inherits the record's disposal. The
	/// dialog works on its own Info; OK checks a new or changed name with OnValidation (a handler
	/// throws to refuse it).
	/// </summary>
	internal class InfoDlg : Form
	{
		public delegate void Validation(Info info);
		public event Validation OnValidation;

		private Info info = new Info();
		private TextBox name = new TextBox(), description = new TextBox(), location = new TextBox();
		private ComboBox type = new ComboBox();
		private CheckBox inherited = new CheckBox();
		private Button ok = new Button(), cancel = new Button();
		private string oldName;

		public InfoDlg()
		{
			Text = RC.MainLayout.Info;
			ClientSize = new Size(320, 196);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			type.DropDownStyle = ComboBoxStyle.DropDownList;
			type.Items.AddRange(Enum.GetNames(typeof(Info.eInfoType)));
			int y = 10;
			foreach (string label in new string[] { RC.Labels.Name, RC.Labels.Comment, "Location", RC.Labels.Type })
			{
				Label l = new Label();
				l.Text = label;
				l.SetBounds(8, y + 3, 70, 16);
				Controls.Add(l);
				y += 28;
			}
			name.SetBounds(80, 10, 230, 20);
			description.SetBounds(80, 38, 230, 20);
			location.SetBounds(80, 66, 230, 20);
			type.SetBounds(80, 94, 230, 21);
			inherited.Text = "Inherit the record's disposal";
			inherited.SetBounds(80, 122, 230, 20);
			ok.Text = RC.Labels.OK; cancel.Text = RC.Labels.Cancel;
			ok.SetBounds(154, 162, 75, 23); cancel.SetBounds(235, 162, 75, 23);
			cancel.DialogResult = DialogResult.Cancel;
			AcceptButton = ok; CancelButton = cancel;
			ok.Click += new EventHandler(ok_Click);
			Controls.AddRange(new Control[] { name, description, location, type, inherited, ok, cancel });
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			name.Text = oldName = info.Name;
			description.Text = info.Description;
			location.Text = info.Location;
			type.Text = info.Type.ToString();
			inherited.Checked = info.IsDisposalInherited;
		}

		private void ok_Click(object sender, EventArgs e)
		{
			try
			{
				Info edited = new Info(name.Text, description.Text, location.Text,
					(Info.eInfoType)Enum.Parse(typeof(Info.eInfoType), type.Text), info.Disposal, inherited.Checked);
				if (name.Text != oldName && OnValidation != null)
					OnValidation(edited);
				info.Name = edited.Name;
				info.Description = edited.Description;
				info.Location = edited.Location;
				info.Type = edited.Type;
				info.IsDisposalInherited = edited.IsDisposalInherited;
				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception exp)
			{
				ExceptionWrapper.ShowExp(exp);
			}
		}

		public Info Info
		{
			get { return info; }
		}
	}
}
