using System;
using System.Drawing;
using System.Windows.Forms;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Asks for the user name and password to connect to a network peer with.
	/// </summary>
	public class UserPassForm : Form
	{
		protected Label labelDescription;
		protected Label labelUserName;
		protected Label labelPassword;
		protected TextBox textBoxUserName;
		protected TextBox textBoxPassword;
		protected CheckBox checkBoxRemember;
		protected Button buttonOk;
		protected Button buttonCancel;

		public UserPassForm()
		{
			labelDescription = new Label();
			labelUserName = new Label();
			labelPassword = new Label();
			textBoxUserName = new TextBox();
			textBoxPassword = new TextBox();
			checkBoxRemember = new CheckBox();
			buttonOk = new Button();
			buttonCancel = new Button();

			Text = RC.UserPassDialog.Title1;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(340, 170);
			Font = new Font("Tahoma", 8);

			labelDescription.SetBounds(12, 12, 316, 42);
			labelDescription.Text = string.Format(RC.UserPassDialog.Description1, System.Environment.UserDomainName + "\\" + System.Environment.UserName);
			labelUserName.SetBounds(12, 63, 90, 16);
			labelUserName.Text = RC.UserPassDialog.UserName;
			textBoxUserName.SetBounds(108, 60, 220, 20);
			labelPassword.SetBounds(12, 89, 90, 16);
			labelPassword.Text = RC.UserPassDialog.Password;
			textBoxPassword.SetBounds(108, 86, 220, 20);
			textBoxPassword.UseSystemPasswordChar = true;
			checkBoxRemember.SetBounds(108, 110, 220, 20);
			checkBoxRemember.Text = RC.UserPassDialog.RememberPassword;
			buttonOk.SetBounds(172, 138, 75, 24);
			buttonOk.Text = RC.Labels.OK;
			// OK has no DialogResult of its own, so bad input keeps the dialog open.
			// buttonOk_Click closes it only once the name passes.
			buttonOk.Click += new EventHandler(buttonOk_Click);
			buttonCancel.SetBounds(253, 138, 75, 24);
			buttonCancel.Text = RC.Labels.Cancel;
			buttonCancel.DialogResult = DialogResult.Cancel;

			Controls.AddRange(new Control[] { labelDescription, labelUserName, textBoxUserName, labelPassword, textBoxPassword, checkBoxRemember, buttonOk, buttonCancel });
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
		}

		public string UserName
		{
			// The name is trimmed, but Password returns the text exactly as typed, spaces
			// included.
			get { return textBoxUserName.Text.Trim(); }
			set { textBoxUserName.Text = value; }
		}

		public string Password
		{
			get { return textBoxPassword.Text; }
			set { textBoxPassword.Text = value; }
		}

		public bool RememberPassword
		{
			get { return checkBoxRemember.Checked; }
			set { checkBoxRemember.Checked = value; }
		}

		/// <summary>
		/// A user name is required ("user", "user@domain" or "DOMAIN\user").
		/// </summary>
		private void buttonOk_Click(object sender, EventArgs e)
		{
			string name = UserName;
			// This is the first backslash's index, or -1 when there is none, which passes both
			// backslash checks.
			int slash = name.IndexOf('\\');
			if (name.Length == 0 || slash == 0 || slash == name.Length - 1 || name.StartsWith("@") || name.EndsWith("@"))
			{
				MessageBox.Show(this, RC.UserPassDialog.ValidUsernamePrompt, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				textBoxUserName.Focus();
				return;
			}
			// Setting DialogResult is what closes the modal form.
			DialogResult = DialogResult.OK;
		}
	}

	/// <summary>
	/// Asks for the user name and password to reach a network path with.
	/// </summary>
	public class NetworkPathUserPassForm : UserPassForm
	{
		public NetworkPathUserPassForm(string path, bool showRememberPassword, bool rememberPassword)
		{
			// The base constructor has already run, so these lines overwrite its title and
			// description.
			Text = RC.UserPassDialog.Title2;
			labelDescription.Text = RC.UserPassDialog.Description2 + " " + path;
			// Checked is still set when the box is hidden, so RememberPassword returns the
			// caller's value either way.
			checkBoxRemember.Visible = showRememberPassword;
			checkBoxRemember.Checked = rememberPassword;
		}
	}
}
