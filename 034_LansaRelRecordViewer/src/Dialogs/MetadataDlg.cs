using System;
using System.Drawing;
using System.Windows.Forms;

namespace LansaRel.Record.Viewer.Dialogs
{
	/// <summary>
	/// Creates or edits a user-defined property: its name, type and value. OK checks a new or
	/// changed name with OnValidation (a handler throws to refuse it). Statement gives a new
	/// statement of the "UserDefined" schema; the statement set in is left as it is.
	/// </summary>
	internal class MetadataDlg : Form
	{
		public delegate void Validation(string name);
		public event Validation OnValidation;

		private TextBox property = new TextBox(), value = new TextBox();
		private ComboBox type = new ComboBox();
		private Button ok = new Button(), cancel = new Button();
		private string oldName;

		public MetadataDlg()
		{
			Text = RC.PropertyDialog.Title;
			ClientSize = new Size(320, 140);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			type.DropDownStyle = ComboBoxStyle.DropDownList;
			type.Items.AddRange(Enum.GetNames(typeof(Statement.eType)));
			type.SelectedIndex = 0;
			int y = 10;
			foreach (string label in new string[] { RC.PropertyDialog.Property, RC.PropertyDialog.Type, RC.PropertyDialog.Value })
			{
				Label l = new Label();
				l.Text = label;
				l.SetBounds(8, y + 3, 70, 16);
				Controls.Add(l);
				y += 28;
			}
			property.SetBounds(80, 10, 230, 20);
			type.SetBounds(80, 38, 230, 21);
			value.SetBounds(80, 66, 230, 20);
			ok.Text = RC.Labels.OK; cancel.Text = RC.Labels.Cancel;
			ok.SetBounds(154, 106, 75, 23); cancel.SetBounds(235, 106, 75, 23);
			cancel.DialogResult = DialogResult.Cancel;
			AcceptButton = ok; CancelButton = cancel;
			ok.Click += new EventHandler(ok_Click);
			Controls.AddRange(new Control[] { property, type, value, ok, cancel });
		}

		private void ok_Click(object sender, EventArgs e)
		{
			try
			{
				if (property.Text.Trim().Length == 0)
					throw new Exception(RC.PropertyDialog.Property.Replace("&", "").TrimEnd(':'));
				if (property.Text != oldName && OnValidation != null)
					OnValidation(property.Text);
				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception exp)
			{
				ExceptionWrapper.ShowExp(exp);
			}
		}

		public Statement Statement
		{
			get
			{
				return new Statement("UserDefined", property.Text, value.Text,
					(Statement.eType)Enum.Parse(typeof(Statement.eType), type.Text));
			}
			set
			{
				Text = string.Format(RC.PropertyDialog.Title2, value.PropertyId);
				property.Text = oldName = value.PropertyId;
				type.Text = value.Type.ToString();
				this.value.Text = value.Value;
			}
		}
	}
}
