using System;
using System.Collections;
using System.Windows.Forms;

namespace LansaRel.MSOutlook
{
	/// <summary>
	/// Chooses the spaces a rule's action sends to: each with the account it is reached with and
	/// the metadata (schema:property:value lines) given to the added documents.
	/// </summary>
	public class ClassificationDialog : Form
	{
		private ArrayList spaces;
		private ListBox spacesList = new ListBox();
		private TextBox spaceText = new TextBox();
		private TextBox userText = new TextBox();
		private TextBox passwordText = new TextBox();
		private TextBox propsText = new TextBox();
		private Button addBtn = new Button();
		private Button removeBtn = new Button();
		private Button okBtn = new Button();
		private Button cancelBtn = new Button();

		public ClassificationDialog(ArrayList spaces, eActions action)
		{
			// Copying means changes made here leave the caller's list alone if the dialog is
			// cancelled. A null list starts the dialog empty.
			this.spaces = spaces == null ? new ArrayList() : new ArrayList(spaces);
			// Formatting with an empty string leaves the action text's placeholder blank in the
			// title.
			Text = RC.ClassificationDialog.Title + " - " + string.Format(Criteria.Actions[(int)action].Text, "");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new System.Drawing.Size(360, 330);

			int y = 8;
			foreach (Control c in new Control[] { Label(RC.Labels.Space), spaceText, Label(RC.Labels.UserName), userText,
				Label(RC.Labels.Password), passwordText, Label(RC.Labels.Properties), propsText })
			{
				// Labels are 16 high, the properties box 48 and the other boxes 20. Each control
				// starts 2 below the one before it.
				c.SetBounds(8, y, 344, c is Label ? 16 : (c == propsText ? 48 : 20));
				y = c.Bottom + 2;
				Controls.Add(c);
			}
			spaceText.Text = RC.MainLayout.DocumentSpace;
			passwordText.PasswordChar = '*';
			propsText.Multiline = true;
			addBtn.Text = RC.Labels.Add;
			addBtn.SetBounds(196, y + 4, 75, 23);
			addBtn.Click += new EventHandler(addBtn_Click);
			removeBtn.Text = RC.Labels.Remove;
			removeBtn.SetBounds(277, y + 4, 75, 23);
			removeBtn.Click += new EventHandler(removeBtn_Click);
			spacesList.SetBounds(8, y + 32, 344, 60);
			okBtn.Text = RC.Labels.OK;
			okBtn.DialogResult = DialogResult.OK;
			okBtn.SetBounds(196, 300, 75, 23);
			cancelBtn.Text = RC.Labels.Cancel;
			cancelBtn.DialogResult = DialogResult.Cancel;
			cancelBtn.SetBounds(277, 300, 75, 23);
			Controls.AddRange(new Control[] { addBtn, removeBtn, spacesList, okBtn, cancelBtn });
			AcceptButton = okBtn;
			CancelButton = cancelBtn;
			// List rows are added in the same order as spaces, so a row index is also an index
			// into spaces.
			foreach (SpaceData space in this.spaces)
				spacesList.Items.Add(space.Name);
		}

		/// <summary>The chosen spaces (SpaceData).</summary>
		public ArrayList Spaces
		{
			get { return spaces; }
		}

		private static Label Label(string text)
		{
			Label l = new Label();
			l.Text = text;
			return l;
		}

		private void addBtn_Click(object sender, EventArgs e)
		{
			string name = spaceText.Text.Trim();
			if (name.Length == 0)
				return;
			// A blank user becomes null, and then no password is kept for the space.
			string user = userText.Text.Trim().Length > 0 ? userText.Text.Trim() : null;
			if (user != null)
				name += RC.connectas + user;
			// Windows line breaks become "\n", and leading or trailing blank lines are dropped
			// before the metadata is stored.
			SpaceData space = new SpaceData(name, propsText.Text.Replace("\r\n", "\n").Trim('\n'), user, user != null ? passwordText.Text : null);
			spaces.Add(space);
			spacesList.Items.Add(space.Name);
		}

		private void removeBtn_Click(object sender, EventArgs e)
		{
			if (spacesList.SelectedIndex >= 0)
			{
				// Remove from spaces first: removing the list row changes SelectedIndex, so the
				// second removal must be the list row.
				spaces.RemoveAt(spacesList.SelectedIndex);
				spacesList.Items.RemoveAt(spacesList.SelectedIndex);
			}
		}
	}
}
