using System;
using System.Drawing;
using System.Windows.Forms;

namespace LansaRel.Admin.User_Interface
{
	/// <summary>
	/// Asks for the new expiry date of the chosen documents.
	/// </summary>
	class SetExpiryDate : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelExpiryDate;
		private System.Windows.Forms.DateTimePicker dateTimePickerExpiry;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;

		public DateTime ExpiryDate
		{
			get { return dateTimePickerExpiry.Value.Date; }
			set { dateTimePickerExpiry.Value = value; }
		}

		public SetExpiryDate()
		{
			InitializeComponent();

			this.Text					= RC.SetExpiryDialog.Title;
			labelExpiryDate.Text		= RC.SetExpiryDialog.ExpiryDate;
			buttonOk.Text				= RC.Labels.OK;
			buttonCancel.Text			= RC.Labels.Cancel;
		}

		private void InitializeComponent()
		{
			this.labelExpiryDate = new System.Windows.Forms.Label();
			this.dateTimePickerExpiry = new System.Windows.Forms.DateTimePicker();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();

			this.labelExpiryDate.Location = new System.Drawing.Point(8, 12);
			this.labelExpiryDate.Size = new System.Drawing.Size(88, 16);

			this.dateTimePickerExpiry.Location = new System.Drawing.Point(100, 8);
			this.dateTimePickerExpiry.Size = new System.Drawing.Size(168, 20);
			this.dateTimePickerExpiry.Format = System.Windows.Forms.DateTimePickerFormat.Short;

			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(112, 44);

			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(194, 44);

			this.AcceptButton = this.buttonOk;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(276, 76);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.labelExpiryDate,
																		  this.dateTimePickerExpiry,
																		  this.buttonOk,
																		  this.buttonCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
