using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace LansaRel.Record.Viewer.Dialogs
{
	/// <summary>
	/// Shows and edits one fact: its name and its description text. OK checks the name with
	/// OnValidation (a handler throws to refuse it), raises Saved and closes; Apply does the same
	/// and stays open.
	/// </summary>
	internal class FactView : Form
	{
		public delegate void Validation(string name);
		public event Validation OnValidation;
		public delegate void SavedEventHandler(object sender, EventArgs args);
		public event SavedEventHandler Saved;

		private PictureBox icon = new PictureBox();
		private TextBox name = new TextBox(), description = new TextBox();
		private Label folder = new Label(), created = new Label();
		private Button ok = new Button(), cancel = new Button(), apply = new Button();
		private string savedName;
		private string factFolder = "";

		public FactView()
		{
			Text = RC.Labels.Fact;
			ClientSize = new Size(360, 300);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			icon.SetBounds(8, 8, 32, 32);
			name.SetBounds(48, 12, 300, 20);
			folder.SetBounds(8, 48, 340, 16);
			created.SetBounds(8, 68, 340, 16);
			description.Multiline = true;
			description.ScrollBars = ScrollBars.Vertical;
			description.SetBounds(8, 90, 340, 170);
			ok.Text = RC.Labels.OK; cancel.Text = RC.Labels.Cancel; apply.Text = "&Apply";
			ok.SetBounds(112, 268, 75, 23); cancel.SetBounds(192, 268, 75, 23); apply.SetBounds(272, 268, 75, 23);
			cancel.DialogResult = DialogResult.Cancel;
			AcceptButton = ok; CancelButton = cancel;
			ok.Click += delegate { if (Save()) { DialogResult = DialogResult.OK; Close(); } };
			apply.Click += delegate { Save(); };
			Controls.AddRange(new Control[] { icon, name, folder, created, description, ok, cancel, apply });
		}

		private bool Save()
		{
			try
			{
				// The name is checked only when it changed, so an edit keeps its own name.
				if (name.Text != savedName && OnValidation != null)
					OnValidation(name.Text);
				if (Saved != null)
					Saved(this, EventArgs.Empty);
				savedName = name.Text;
				return true;
			}
			catch (Exception e)
			{
				ExceptionWrapper.ShowExp(e);
				return false;
			}
		}

		public string FactName
		{
			get { return name.Text; }
			set { name.Text = savedName = value; }
		}

		public string FactFolder
		{
			get { return factFolder; }
			set { factFolder = value; folder.Text = RC.Labels.FileFolder + ": " + value; }
		}

		public DateTime FactCreationDate
		{
			set { created.Text = RC.Labels.Date + ": " + value; }
		}

		public Bitmap FactIcon
		{
			set { icon.Image = value; }
		}

		/// <summary>
		/// The description as UTF-8 text in a stream; a null stream is an empty description.
		/// </summary>
		public MemoryStream FactDescription
		{
			get { return new MemoryStream(Encoding.UTF8.GetBytes(description.Text)); }
			set { description.Text = value == null ? "" : Encoding.UTF8.GetString(value.ToArray()); }
		}
	}
}
