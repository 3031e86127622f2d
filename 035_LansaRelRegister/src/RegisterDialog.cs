using System;
using System.Threading;
using System.Windows.Forms;
using LansaRel.Core;

namespace LansaRel.Register
{
	/// <summary>
	/// Registers the product key that the user enters through the licence code (Edition).
	/// </summary>
	class RegisterDialog : Form
	{
		private Label labelWelcome = new Label(), labelDescription = new Label(), labelPurchase = new Label();
		private RadioButton radioKey = new RadioButton(), radioCorporate = new RadioButton();
		private TextBox textKey = new TextBox();
		private Button buttonOK = new Button(), buttonCancel = new Button();

		[STAThread]
		static void Main()
		{
			bool created;
			using (Mutex mutex = new Mutex(true, "LansaRel.Register", out created))
			{
				if (!created)
					MessageBox.Show(RC.Messages.AnotherInstanceRunning, RC.RegisterDialog.Title);
				else
					Application.Run(new RegisterDialog());
			}
		}

		public RegisterDialog()
		{
			Text = RC.RegisterDialog.Title;
			ClientSize = new System.Drawing.Size(400, 230);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			labelWelcome.Text = RC.RegisterDialog.Welcome;
			labelDescription.Text = Edition.Get() == eEdition.Enterprise ? RC.RegisterDialog.DescriptionEnt : RC.RegisterDialog.Description;
			radioKey.Text = RC.RegisterDialog.LicenseNumberRadio;
			radioCorporate.Text = RC.RegisterDialog.CorporateRadio;
			labelPurchase.Text = RC.RegisterDialog.Purchase;
			buttonOK.Text = "OK";
			buttonCancel.Text = "Cancel";
			labelWelcome.SetBounds(12, 10, 376, 20);
			labelDescription.SetBounds(12, 35, 376, 30);
			radioKey.SetBounds(12, 70, 376, 20);
			textKey.SetBounds(30, 95, 358, 20);
			radioCorporate.SetBounds(12, 125, 376, 20);
			labelPurchase.SetBounds(12, 155, 376, 30);
			buttonOK.SetBounds(228, 195, 75, 23);
			buttonCancel.SetBounds(313, 195, 75, 23);
			radioKey.Checked = true;
			radioKey.CheckedChanged += delegate { textKey.Enabled = radioKey.Checked; };
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Click += delegate { Close(); };
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			Controls.AddRange(new Control[] { labelWelcome, labelDescription, radioKey, textKey, radioCorporate, labelPurchase, buttonOK, buttonCancel });
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			string message;
			bool registered = Register(out message);
			MessageBox.Show(message, Text, MessageBoxButtons.OK, registered ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
			if (registered)
				Close();
		}

		// Sets the entered key as the product's key; the message tells the result.
		private bool Register(out string message)
		{
			if (radioCorporate.Checked)
			{
				message = RC.Messages.CorporatePrevent;
				return false;
			}
			if (textKey.Text.Trim().Length == 0)
			{
				message = RC.Messages.InvalidKey;
				return false;
			}
			try
			{
				Edition.SetProductID(textKey.Text.Trim());
			}
			catch (UnauthorizedAccessException)
			{
				message = RC.Messages.MustbeAdmin;
				return false;
			}
			catch
			{
				message = RC.Messages.InvalidKey;
				return false;
			}
			string regID;
			int expiration, remainedDays;
			if (!Edition.IsRegistered(out regID, out expiration, out remainedDays))
			{
				message = RC.Messages.UnableToRegister;
				return false;
			}
			message = RC.Messages.Thanks;
			if (expiration != 0)
				message += "\n" + String.Format(RC.Messages.ExpiryDate, DateTime.Now.AddDays(remainedDays).ToString("dd/MM/yyyy"));
			return true;
		}
	}
}
