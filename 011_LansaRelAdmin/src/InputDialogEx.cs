using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

using LansaRel.Core;

namespace LansaRel.Admin
{
	/// <summary>
	/// Displays the InputDialogEx window for user to enter value for
	/// metadata property on objects.
	/// </summary>
	internal class InputDialogEx : System.Windows.Forms.Form
	{
		#region Declarations		
		private string dialogTitle  ="";
		/// <summary>
		/// expanded button.
		/// </summary>
		private System.Windows.Forms.Button browseBtn;
		/// <summary>
		/// Check box for display.
		/// </summary>
		private System.Windows.Forms.CheckBox chkBox;
		/// <summary>
		/// Label for description.
		/// </summary>
		private System.Windows.Forms.Label lblDescription;
		/// <summary>
		/// Textbox for new value.
		/// </summary>
		private System.Windows.Forms.TextBox txtBox;
		/// <summary>
		/// OK button.
		/// </summary>
		private System.Windows.Forms.Button OKbtn;
		/// <summary>
		/// Cancel button.
		/// </summary>
		private System.Windows.Forms.Button Cancelbtn;
		/// <summary>
		/// Components
		/// </summary>
		private System.ComponentModel.Container components;
		/// <summary>
		/// Represents a method that will validated user entered value.
		/// </summary>
		public delegate bool ValidateValue(object sender, string value);
		/// <summary>
		/// Extra check that runs only after ValidateVal passes and never in check box mode.
		/// Returning false keeps the dialog open.
		/// </summary>
		public event ValidateValue OnValidateValue;
		/// <summary>
		/// Delegate to set value.
		/// </summary>
		public delegate void SetValue(object sender, string value);
		/// <summary>
		/// Raised with Val only while the result is still OK. Any exception it throws keeps the
		/// dialog open and is shown as an error.
		/// </summary>
		public event SetValue OnSetValue;
		#endregion

		#region Public Methods
		/// <summary>
		/// Gets/Sets the title for InputDialogEx window.
		/// </summary>
		public string DialogTitle
		{
			get{ return dialogTitle;}
			set{dialogTitle=value;}
		}

		/// <summary>
		/// Initializes an instance of 'InputDialogEx' class.
		/// </summary>
		public InputDialogEx()
		{
			InitializeComponent();
			LoadRC();
		}
		
		protected override void Dispose( bool disposing )
		{		
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.OKbtn = new System.Windows.Forms.Button();
			this.Cancelbtn = new System.Windows.Forms.Button();
			this.browseBtn = new System.Windows.Forms.Button();
			this.chkBox = new System.Windows.Forms.CheckBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// OKbtn
			// 
			this.OKbtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKbtn.Location = new System.Drawing.Point(104, 72);
			this.OKbtn.Name = "OKbtn";
			this.OKbtn.Size = new System.Drawing.Size(80, 24);
			this.OKbtn.TabIndex = 11;
			this.OKbtn.Text = "OKbtn";
			this.OKbtn.Click += new System.EventHandler(this.OKbtn_Click);
			// 
			// Cancelbtn
			// 
			this.Cancelbtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancelbtn.Location = new System.Drawing.Point(200, 72);
			this.Cancelbtn.Name = "Cancelbtn";
			this.Cancelbtn.Size = new System.Drawing.Size(80, 24);
			this.Cancelbtn.TabIndex = 12;
			this.Cancelbtn.Text = "Cancelbtn";
			// 
			// browseBtn
			// 
			this.browseBtn.Location = new System.Drawing.Point(216, 32);
			this.browseBtn.Name = "browseBtn";
			this.browseBtn.Size = new System.Drawing.Size(64, 22);
			this.browseBtn.TabIndex = 2;
			this.browseBtn.Text = "browseBtn";
			this.browseBtn.Visible = false;
			this.browseBtn.Click += new System.EventHandler(this.browseBtn_Click);
			// 
			// chkBox
			// 
			this.chkBox.Location = new System.Drawing.Point(16, 36);
			this.chkBox.Name = "chkBox";
			this.chkBox.Size = new System.Drawing.Size(160, 16);
			this.chkBox.TabIndex = 2;
			this.chkBox.Text = "chkBox";
			this.chkBox.Visible = false;
			this.chkBox.TextChanged += new System.EventHandler(this.chkBox_CheckedChanged);
			this.chkBox.CheckedChanged += new System.EventHandler(this.chkBox_CheckedChanged);
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(16, 16);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(236, 16);
			this.lblDescription.TabIndex = 0;
			this.lblDescription.Text = "lblDescription";
			// 
			// txtBox
			// 
			this.txtBox.Location = new System.Drawing.Point(16, 32);
			this.txtBox.Name = "txtBox";
			this.txtBox.Size = new System.Drawing.Size(264, 20);
			this.txtBox.TabIndex = 1;
			this.txtBox.Text = "txtBox";
			this.txtBox.TextChanged += new System.EventHandler(this.txtBox_TextChanged);
			// 
			// InputDialogEx
			// 
			this.AcceptButton = this.OKbtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.Cancelbtn;
			this.ClientSize = new System.Drawing.Size(290, 103);
			this.Controls.Add(this.txtBox);
			this.Controls.Add(this.browseBtn);
			this.Controls.Add(this.chkBox);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.Cancelbtn);
			this.Controls.Add(this.OKbtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputDialogEx";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "InputDialogEx";
			this.Load += new System.EventHandler(this.InputXDialog_Load);
			this.ResumeLayout(false);
		}
		#endregion

		#region Utility Methods
		private void LoadRC()
		{
			OKbtn.Text = RC.Labels.OK;
			Cancelbtn.Text = RC.Labels.Cancel;			
			browseBtn.Text = RC.Labels.Browse;
		}

		/// <summary>
		/// Configure the input dialog.
		/// </summary>
		private void ShowControls()
		{
			// Show description to user.
			if(inputType != InputType.ChkBox) lblDescription.Text = "&"+Description+":";
		
			// Set default textbox value.
			txtBox.Text = Val;

			// Configure the input type.
			switch(inputType)
			{
				case InputType.TxtBox:
					txtBox.MaxLength = 250;
					break;
				case InputType.ChkBox:
					txtBox.Visible = false;
					chkBox.Visible = true;
					// Only "true", ignoring case and surrounding spaces, checks the box. Val must
					// be non-null in this mode.
					chkBox.Checked = val.ToLower().Trim() == "true";
					// No ampersand here, since the check box text carries the access key instead.
					lblDescription.Text = Description+":";
					chkBox.Text = "&"+ChkBoxText;
					break;
				case InputType.NumBox:
					// Five characters cap the number at 99999. The key filter lets only digits and
					// control keys through.
					txtBox.MaxLength = 5;
					txtBox.KeyPress += new KeyPressEventHandler(txtBox_KeyPress);
					break;
				case InputType.PathBox:
					// The width of 198 from x 16 leaves a gap before the browse button at 216,
					// whose right edge at 280 matches the full-width text box.
					txtBox.Width = 198;
					browseBtn.Visible = true;
					break;
				case InputType.UrnBox:
					break;
			}
		}

		private void InputXDialog_Load(object sender, System.EventArgs e)
		{
			// Configure the input dialog.
			ShowControls();
			
			// Set the window title and disable OK button.
			this.Text = DialogTitle;
			// Must follow ShowControls, because filling txtBox and chkBox there raises events that
			// enable OK. Disabling it afterwards means the user has to change something before
			// accepting.
			OKbtn.Enabled = false;
		}

		/// <summary>
		/// The OK button's DialogResult would close the form, and setting None is what keeps it
		/// open on any failure below. In check box mode the hidden text still goes through
		/// ValidateVal with the default rules.
		/// </summary>
		private void OKbtn_Click(object sender, System.EventArgs e)
		{
			// Check if the input value is valid.
			if(txtBox.Text == null || ValidateVal(txtBox.Text, inputType))
			{
				// Set the output value and close the dialog.
				if(inputType == InputType.ChkBox)
					val = chkBox.Checked.ToString();
				else
				if(OnValidateValue != null && OnValidateValue(this, txtBox.Text) == false)
				{
					// Revalidate value failed, don't close.
					DialogResult = DialogResult.None;
				}
				else
					Val = txtBox.Text;
			}
			else
				// Don't close the dialog.
				DialogResult = DialogResult.None;

			// Call set value callback.
			if(DialogResult == DialogResult.OK && OnSetValue != null)
			{
				try{OnSetValue(this, Val);}
				catch(System.UnauthorizedAccessException)
				{
					// Access errors get a fixed message, while other failures show their own text.
					DialogResult = DialogResult.None;
					MessageBox.Show(RC.Messages.UnableChangeSettings, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				catch(Exception ex)
				{
					DialogResult = DialogResult.None;
					MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Throws when the path is not rooted. A missing folder is offered for creation, and
		/// answering No still accepts the path.
		/// </summary>
		private static void CheckPath(string path)
		{
			string Path = path;
			// The added separator makes "C:\Data" and "C:\Data\" checked and shown alike.
			if(Path.EndsWith(@"\") == false)
				Path += "\\";
			
			// Test if path is valid.
			if(System.IO.Path.IsPathRooted(Path) == true)
			{
				// Check if path exists.
				if(Directory.Exists(Path) == false)
				{
					if(MessageBox.Show(
						string.Format(RC.InputDialogEx.FolderNotExistQuestion, Path),
						RC.MainLayout.LansaRel, 
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question) 
						== DialogResult.Yes)
					{
						// Create path.
						Directory.CreateDirectory(Path);
                    
						// Remove trailing slash
						if(Path.EndsWith(@"\"))
							Path.Remove(Path.Length - 1, 1);
					}
				}
			}
			else
				throw new Exception(RC.InputDialogEx.FolderIsInvalid);
		}

		private void txtBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Control characters pass so Backspace and similar keys still edit the text.
			if(Char.IsControl(e.KeyChar) == false && Char.IsDigit(e.KeyChar) == false)
			{
				e.Handled = true;
			}
		}

		private void browseBtn_Click(object sender, System.EventArgs e)
		{
			string path = BrowseForFolder();
			if(path.Length > 0)
			{
				// Update textbox value.
				txtBox.Text = path;
			}
		}

		public string BrowseForFolder()
		{
			return "";
		}

		/// <summary>
		/// If textbox is empty, disable OK button.
		/// </summary>
		private void txtBox_TextChanged(object sender, System.EventArgs e)
		{						
			OKbtn.Enabled = (txtBox.Text.Trim().Length > 0);
		}

		/// <summary>
		/// Also wired to the check box's TextChanged, which ShowControls raises by setting its
		/// text.
		/// </summary>
		private void chkBox_CheckedChanged(object sender, System.EventArgs e)
		{
			OKbtn.Enabled = true;
		}

		/// <summary>
		/// Validate user-entered value.
		/// </summary>
		public static bool ValidateVal(string value, InputType type)
		{
			// The Schema validators and CheckPath report failure by throwing. Any exception is
			// shown to the user and turned into false.
			try
			{	
				// Check error by input type.
				switch(type)
				{
					case InputType.UrnBox:
                        Schema.ValidateUrnValue(value);
						break;
					case InputType.PathBox:
						CheckPath(value);
						break;
					default:
                        Schema.ValidateValue(value);
						break;
				}	
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			return true;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Property type.
		/// </summary>
		public enum InputType{ChkBox, PathBox, NumBox, UrnBox, TxtBox};

		/// <summary>
		/// Property type.
		/// </summary>
		public InputType inputType
		{
			// An unset inType is ChkBox, the enum's zero value.
			get{return inType;}
			set{inType = value;}
		}
		#endregion

		InputType inType;
		string val;
		string description;
		string chkBoxText;

		/// <summary>
		/// Gets/sets the input value.
		/// </summary>
		public string Val
		{
			get{return val;}
			set{val = value;}
		}

		/// <summary>
		/// Gets/sets the description for the input value.
		/// </summary>
		public string Description
		{
			get{return description;}
			set{description = value;}
		}

		/// <summary>
		/// Gets/sets check box text.
		/// </summary>
		public string ChkBoxText
		{
			get{return chkBoxText;}
			set{chkBoxText = value;}
		}
	}
}
