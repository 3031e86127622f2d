/*
 * A dialog that edits an AdvancedDataInf record in place. The constructor copies the record's
 * fields into the controls, and the OK click copies the control values back. Which date controls
 * are enabled depends on the Date checkbox and on which of the three radio buttons is checked.
 * refreshDateMembers applies both of these, while the radio handlers apply only the radio part.
 * Labels and the three combo entries come from RC.Labels before the record is loaded, so the saved
 * combo index picks among them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LansaRel.DocumentRecovery.Wizard
{
	internal class AdvancedCriteria : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelDay;
		private System.Windows.Forms.Label labelMonth;
		private System.Windows.Forms.Label labelAnd;
		private System.Windows.Forms.DateTimePicker dateTimePickerTo;
		private System.Windows.Forms.DateTimePicker dateTimePickerFrom;
		private System.Windows.Forms.NumericUpDown numericUpDownDay;
		private System.Windows.Forms.NumericUpDown numericUpDownMonth;
		private System.Windows.Forms.RadioButton radioDurMonth;
		private System.Windows.Forms.RadioButton radioDurDay;
		private System.Windows.Forms.RadioButton radioBetween;
		private System.Windows.Forms.ComboBox comboBoxDate;
		private System.Windows.Forms.TextBox Name_textBox;
		private System.Windows.Forms.Label Name_label;
		private System.Windows.Forms.CheckBox checkBoxDate;
		/// <summary>
		/// Shared with the caller and changed only in buttonOk_Click. Cancel has no handler, so
		/// closing with Cancel leaves the record as it was.
		/// </summary>
		public AdvancedDataInf advancedData = null;
		public AdvancedCriteria(AdvancedDataInf advancedData)
		{
			InitializeComponent();
			// Must run before SelectedIndex is set below, because a non-negative index on an empty
			// combo is out of range and throws.
			InitializeLabels();
			this.advancedData =advancedData;
			Name_textBox.Text = advancedData.name;
			radioBetween.Checked =advancedData.rdioBetween;
			radioDurMonth.Checked =	advancedData.rdioDurMonth;
			radioDurDay.Checked = advancedData.rdioDurDay;
			// NumericUpDown throws when Value falls outside Minimum..Maximum, so the saved count
			// is clamped into that range first. With the default range of 0 to 100, 150 becomes
			// 100 and -3 becomes 0.
			numericUpDownMonth.Value = Math.Max(numericUpDownMonth.Minimum, Math.Min(numericUpDownMonth.Maximum, advancedData.numUpDownMonth));
			numericUpDownDay.Value = Math.Max(numericUpDownDay.Minimum, Math.Min(numericUpDownDay.Maximum, advancedData.numUpDownDay));
			dateTimePickerFrom.Value = advancedData.timePickerFrom;
			dateTimePickerTo.Value = advancedData.timePickerTo;
			comboBoxDate.SelectedIndex =advancedData.comboDateIndex;
			checkBoxDate.Checked = advancedData.chkDate;
			// Setting the radio buttons above fires their handlers, which enable controls by radio
			// state alone. This call reapplies the checkbox gating last.
			refreshDateMembers();
		}
		/// <summary>
		/// Every date control follows the checkbox. A value control is enabled only when both its
		/// radio button and the checkbox are checked.
		/// </summary>
		private void refreshDateMembers()
		{
			bool enable = checkBoxDate.Checked;
			comboBoxDate.Enabled = enable;
			radioBetween.Enabled = radioDurMonth.Enabled = radioDurDay.Enabled = enable;
			labelAnd.Enabled = enable;
			// For example, with the checkbox checked and radioDurMonth selected, the pickers and
			// the day controls are disabled and the month controls are enabled.
			dateTimePickerFrom.Enabled = dateTimePickerTo.Enabled = (!radioBetween.Checked)?false:enable;
			numericUpDownMonth.Enabled = labelMonth.Enabled = (!radioDurMonth.Checked)?false:enable;
			numericUpDownDay.Enabled = labelDay.Enabled = (!radioDurDay.Checked)?false:enable;
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelDay = new System.Windows.Forms.Label();
			this.labelMonth = new System.Windows.Forms.Label();
			this.labelAnd = new System.Windows.Forms.Label();
			this.dateTimePickerTo = new System.Windows.Forms.DateTimePicker();
			this.dateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
			this.numericUpDownDay = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownMonth = new System.Windows.Forms.NumericUpDown();
			this.radioDurMonth = new System.Windows.Forms.RadioButton();
			this.radioDurDay = new System.Windows.Forms.RadioButton();
			this.radioBetween = new System.Windows.Forms.RadioButton();
			this.comboBoxDate = new System.Windows.Forms.ComboBox();
			this.Name_textBox = new System.Windows.Forms.TextBox();
			this.Name_label = new System.Windows.Forms.Label();
			this.checkBoxDate = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDay)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMonth)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(72, 216);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 39;
			this.buttonOk.Text = "buttonOk";
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(224, 216);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 40;
			this.buttonCancel.Text = "buttonCancel";
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.labelDay,
																					this.labelMonth,
																					this.labelAnd,
																					this.dateTimePickerTo,
																					this.dateTimePickerFrom,
																					this.numericUpDownDay,
																					this.numericUpDownMonth,
																					this.radioDurMonth,
																					this.radioDurDay,
																					this.radioBetween,
																					this.comboBoxDate,
																					this.Name_textBox,
																					this.Name_label,
																					this.checkBoxDate});
			this.groupBox1.Location = new System.Drawing.Point(-8, -8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(384, 208);
			this.groupBox1.TabIndex = 38;
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.TabStop = false;
			// 
			// labelDay
			// 
			this.labelDay.Location = new System.Drawing.Point(248, 172);
			this.labelDay.Name = "labelDay";
			this.labelDay.Size = new System.Drawing.Size(56, 22);
			this.labelDay.TabIndex = 52;
			this.labelDay.Text = "labelDay";
			// 
			// labelMonth
			// 
			this.labelMonth.Location = new System.Drawing.Point(248, 140);
			this.labelMonth.Name = "labelMonth";
			this.labelMonth.Size = new System.Drawing.Size(56, 21);
			this.labelMonth.TabIndex = 49;
			this.labelMonth.Text = "labelMonth";
			// 
			// labelAnd
			// 
			this.labelAnd.Location = new System.Drawing.Point(88, 108);
			this.labelAnd.Name = "labelAnd";
			this.labelAnd.Size = new System.Drawing.Size(48, 16);
			this.labelAnd.TabIndex = 45;
			this.labelAnd.Text = "labelAnd";
			// 
			// dateTimePickerTo
			// 
			this.dateTimePickerTo.Location = new System.Drawing.Point(152, 108);
			this.dateTimePickerTo.Name = "dateTimePickerTo";
			this.dateTimePickerTo.Size = new System.Drawing.Size(160, 20);
			this.dateTimePickerTo.TabIndex = 46;
			this.dateTimePickerTo.Value = new System.DateTime(2003, 6, 4, 21, 58, 59, 952);
			// 
			// dateTimePickerFrom
			// 
			this.dateTimePickerFrom.Location = new System.Drawing.Point(152, 76);
			this.dateTimePickerFrom.Name = "dateTimePickerFrom";
			this.dateTimePickerFrom.Size = new System.Drawing.Size(160, 20);
			this.dateTimePickerFrom.TabIndex = 44;
			this.dateTimePickerFrom.Value = new System.DateTime(2003, 6, 4, 21, 58, 59, 982);
			// 
			// numericUpDownDay
			// 
			this.numericUpDownDay.Location = new System.Drawing.Point(200, 172);
			this.numericUpDownDay.Name = "numericUpDownDay";
			this.numericUpDownDay.Size = new System.Drawing.Size(48, 20);
			this.numericUpDownDay.TabIndex = 51;
			// 
			// numericUpDownMonth
			// 
			this.numericUpDownMonth.Location = new System.Drawing.Point(200, 140);
			this.numericUpDownMonth.Name = "numericUpDownMonth";
			this.numericUpDownMonth.Size = new System.Drawing.Size(48, 20);
			this.numericUpDownMonth.TabIndex = 48;
			// 
			// radioDurMonth
			// 
			this.radioDurMonth.Location = new System.Drawing.Point(72, 140);
			this.radioDurMonth.Name = "radioDurMonth";
			this.radioDurMonth.Size = new System.Drawing.Size(128, 24);
			this.radioDurMonth.TabIndex = 47;
			this.radioDurMonth.Text = "radioDurMonth";
			this.radioDurMonth.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioDurMonth.CheckedChanged += new System.EventHandler(this.radioDurMonth_CheckedChanged);
			// 
			// radioDurDay
			// 
			this.radioDurDay.Location = new System.Drawing.Point(72, 172);
			this.radioDurDay.Name = "radioDurDay";
			this.radioDurDay.Size = new System.Drawing.Size(128, 24);
			this.radioDurDay.TabIndex = 50;
			this.radioDurDay.Text = "radioDurDay";
			this.radioDurDay.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioDurDay.CheckedChanged += new System.EventHandler(this.radioDurDay_CheckedChanged);
			// 
			// radioBetween
			// 
			this.radioBetween.Location = new System.Drawing.Point(72, 76);
			this.radioBetween.Name = "radioBetween";
			this.radioBetween.Size = new System.Drawing.Size(80, 24);
			this.radioBetween.TabIndex = 43;
			this.radioBetween.Text = "radioBetween";
			this.radioBetween.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioBetween.CheckedChanged += new System.EventHandler(this.radioBetween_CheckedChanged);
			// 
			// comboBoxDate
			// 
			this.comboBoxDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDate.ItemHeight = 13;
			this.comboBoxDate.Location = new System.Drawing.Point(72, 52);
			this.comboBoxDate.Name = "comboBoxDate";
			this.comboBoxDate.Size = new System.Drawing.Size(112, 21);
			this.comboBoxDate.TabIndex = 42;
			// 
			// Name_textBox
			// 
			this.Name_textBox.Location = new System.Drawing.Point(72, 28);
			this.Name_textBox.Name = "Name_textBox";
			this.Name_textBox.Size = new System.Drawing.Size(112, 20);
			this.Name_textBox.TabIndex = 40;
			this.Name_textBox.Text = "";
			// 
			// Name_label
			// 
			this.Name_label.Location = new System.Drawing.Point(24, 28);
			this.Name_label.Name = "Name_label";
			this.Name_label.Size = new System.Drawing.Size(48, 16);
			this.Name_label.TabIndex = 39;
			this.Name_label.Text = "Name :";
			// 
			// checkBoxDate
			// 
			this.checkBoxDate.Location = new System.Drawing.Point(24, 52);
			this.checkBoxDate.Name = "checkBoxDate";
			this.checkBoxDate.Size = new System.Drawing.Size(48, 16);
			this.checkBoxDate.TabIndex = 41;
			this.checkBoxDate.Text = "Date";
			this.checkBoxDate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxDate.CheckedChanged += new System.EventHandler(this.checkBoxDate_CheckedChanged);
			// 
			// AdvancedCriteria
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(368, 258);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.buttonCancel,
																		  this.buttonOk,
																		  this.groupBox1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AdvancedCriteria";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Advanced Options";
			this.Load += new System.EventHandler(this.AdvancedCriteria_Load);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDay)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMonth)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		private void InitializeLabels()
		{
			buttonOk.Text		   =RC.Labels.OK;
			buttonCancel.Text	   = RC.Labels.Cancel;
			Name_label.Text		   = RC.Labels.Name;
			checkBoxDate.Text	   = RC.Labels.Date;
			radioBetween.Text	   = RC.Labels.Between;
			labelAnd.Text		   = RC.Labels.And;
			radioDurMonth.Text	   = RC.Labels.DuringPrevious;
			labelMonth.Text		   = RC.Labels.Month;
			radioDurDay.Text	   = RC.Labels.DuringPrevious;
			labelDay.Text		   = RC.Labels.Day;
			comboBoxDate.Items.Add(RC.Labels.Modified);
			comboBoxDate.Items.Add(RC.Labels.Created);
			comboBoxDate.Items.Add(RC.Labels.Accessed);
		}
		/// <summary>
		/// Runs before the OK DialogResult closes the form. The casts to int drop any fraction,
		/// though the spinners hold whole numbers because their decimal places are left at zero.
		/// </summary>
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			advancedData.name = Name_textBox.Text;			
			advancedData.chkDate = checkBoxDate.Checked;
			advancedData.rdioBetween = radioBetween.Checked;
			advancedData.rdioDurMonth = radioDurMonth.Checked;
			advancedData.rdioDurDay = radioDurDay.Checked;	
			advancedData.comboDateIndex = comboBoxDate.SelectedIndex;
			advancedData.timePickerFrom = dateTimePickerFrom.Value;
			advancedData.timePickerTo =dateTimePickerTo.Value ;
			advancedData.numUpDownMonth = (int)numericUpDownMonth.Value;
			advancedData.numUpDownDay = (int)numericUpDownDay.Value ;
		}
		private void checkBoxDate_CheckedChanged(object sender, System.EventArgs e)
		{
			refreshDateMembers();
		}
		/// <summary>
		/// Ignores the checkbox. It relies on the radios being disabled while the checkbox is
		/// unchecked, so the user cannot change them in that state.
		/// </summary>
		private	void enableRadioBtn()
		{
			
			dateTimePickerFrom.Enabled =dateTimePickerTo.Enabled = radioBetween.Checked;
			numericUpDownMonth.Enabled =labelMonth.Enabled = radioDurMonth.Checked;
			numericUpDownDay.Enabled =labelDay.Enabled = radioDurDay.Checked;  
		}
		private void radioBetween_CheckedChanged(object sender, System.EventArgs e)
		{
			enableRadioBtn();
		}

		private void radioDurMonth_CheckedChanged(object sender, System.EventArgs e)
		{
			enableRadioBtn();
		}

		private void radioDurDay_CheckedChanged(object sender, System.EventArgs e)
		{
			enableRadioBtn();
		}

		private void AdvancedCriteria_Load(object sender, System.EventArgs e)
		{
		
		}

	}
}
