/*
 * Shows a modal dialog that edits a date-range filter for one of three logs, chosen by the
 * NodeFlag passed to the constructor. On load, it copies the stored filter from
 * GlobalDefinitions.peerInfo into the controls. When OK is clicked, it writes the controls' values
 * back into the same peerInfo fields. The checkbox switches the two date pickers on and off, and
 * any change to it enables OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace LansaRel.Admin
{
	/// <summary>
	/// Displays 'Filteration UI' window.
	/// </summary>
	internal class Filteration : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label lblToT;
		private System.Windows.Forms.Label lblFromT;
		private System.Windows.Forms.CheckBox chkDuration;
		private System.Windows.Forms.DateTimePicker dateTimePickerFrom;
		private System.Windows.Forms.DateTimePicker dateTimePickerTo;
		/// <summary>
		/// Picks which of the three sets of peerInfo fields (Audit, Collab or ActLog) Filter_Load
		/// reads and btnOk_Click writes.
		/// </summary>
		private NodeFlag flag;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Initializes an instance of 'Filteration' class.
		/// </summary>
		/// <param name="flag">Flag to check whether the current log is AuditLog, CollaborationLog or ActivityLog</param>
		public Filteration(NodeFlag flag)
		{
			// Stored before InitializeComponent, so it is already set when the Load handler
			// switches on it.
			this.flag = flag;
			InitializeComponent();
			// Runs after InitializeComponent because the controls exist only from then on; it
			// replaces the designer placeholder texts with resource strings.
			LoadRC();
		}

		private void LoadRC()
		{
			this.Text = RC.FilterAuditDialog.Title;
			tabPage1.Text = RC.FilterAuditDialog.Filters;
			chkDuration.Text= RC.FilterAuditDialog.Duration;
			lblFromT.Text= RC.FilterAuditDialog.From;
			lblToT.Text= RC.FilterAuditDialog.To;
			btnOk.Text = RC.Labels.OK;			
			btnCancel.Text = RC.Labels.Cancel;	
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.dateTimePickerTo = new System.Windows.Forms.DateTimePicker();
			this.dateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
			this.chkDuration = new System.Windows.Forms.CheckBox();
			this.lblFromT = new System.Windows.Forms.Label();
			this.lblToT = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPage1);
			this.tabControl.Location = new System.Drawing.Point(6, 7);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(352, 168);
			this.tabControl.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.groupBox2);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(344, 142);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Filters";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.dateTimePickerTo);
			this.groupBox2.Controls.Add(this.dateTimePickerFrom);
			this.groupBox2.Controls.Add(this.chkDuration);
			this.groupBox2.Controls.Add(this.lblFromT);
			this.groupBox2.Controls.Add(this.lblToT);
			this.groupBox2.Location = new System.Drawing.Point(16, 8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(320, 120);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			// 
			// dateTimePickerTo
			// 
			this.dateTimePickerTo.Enabled = false;
			this.dateTimePickerTo.Location = new System.Drawing.Point(88, 78);
			this.dateTimePickerTo.Name = "dateTimePickerTo";
			this.dateTimePickerTo.TabIndex = 4;
			// 
			// dateTimePickerFrom
			// 
			this.dateTimePickerFrom.Enabled = false;
			this.dateTimePickerFrom.Location = new System.Drawing.Point(88, 46);
			this.dateTimePickerFrom.Name = "dateTimePickerFrom";
			this.dateTimePickerFrom.TabIndex = 2;
			// 
			// chkDuration
			// 
			this.chkDuration.Location = new System.Drawing.Point(8, 16);
			this.chkDuration.Name = "chkDuration";
			this.chkDuration.Size = new System.Drawing.Size(96, 16);
			this.chkDuration.TabIndex = 0;
			this.chkDuration.Text = "chkDuration";
			this.chkDuration.CheckedChanged += new System.EventHandler(this.chkDuration_CheckedChanged);
			// 
			// lblFromT
			// 
			this.lblFromT.Location = new System.Drawing.Point(40, 48);
			this.lblFromT.Name = "lblFromT";
			this.lblFromT.Size = new System.Drawing.Size(48, 16);
			this.lblFromT.TabIndex = 1;
			this.lblFromT.Text = "lblFromT";
			// 
			// lblToT
			// 
			this.lblToT.Location = new System.Drawing.Point(48, 80);
			this.lblToT.Name = "lblToT";
			this.lblToT.Size = new System.Drawing.Size(40, 16);
			this.lblToT.TabIndex = 3;
			this.lblToT.Text = "lblToT";
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Enabled = false;
			this.btnOk.Location = new System.Drawing.Point(112, 181);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "btnOkss";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(240, 181);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "btnCancel";
			// 
			// Filteration
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(363, 211);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Filteration";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Filter";
			this.Load += new System.EventHandler(this.Filter_Load);
			this.tabControl.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// The checkbox state is always saved, but the dates only when it is checked.
			// Unchecking therefore keeps the earlier range stored, and Filter_Load shows it again
			// next time. A flag outside the three cases writes nothing.
			switch(flag)
			{
				case NodeFlag.AuditLog:					
					GlobalDefinitions.peerInfo.DurationCheckedAudit=chkDuration.Checked;
					if(chkDuration.Checked)
					{
						GlobalDefinitions.peerInfo.FromTimeAudit=dateTimePickerFrom.Value;
						GlobalDefinitions.peerInfo.ToTimeAudit=dateTimePickerTo.Value;
					};
					break;
				case NodeFlag.CollaborationLog:
					GlobalDefinitions.peerInfo.DurationCheckedCollab=chkDuration.Checked;
					if(chkDuration.Checked)
					{
						GlobalDefinitions.peerInfo.FromTimeCollab=dateTimePickerFrom.Value;
						GlobalDefinitions.peerInfo.ToTimeCollab=dateTimePickerTo.Value;			
					};
					break;
				case NodeFlag.ActivityLog:
					GlobalDefinitions.peerInfo.DurationCheckedActLog=chkDuration.Checked;
					if(chkDuration.Checked)
					{
						GlobalDefinitions.peerInfo.FromTimeActLog=dateTimePickerFrom.Value;
						GlobalDefinitions.peerInfo.ToTimeActLog=dateTimePickerTo.Value;
					};
					break;
			}				
		}

		private void chkDuration_CheckedChanged(object sender, System.EventArgs e)
		{
			// OK starts disabled in the designer, and any toggle turns it on. This includes the
			// toggle Filter_Load causes when the stored flag is true.
			btnOk.Enabled=true;
			dateTimePickerFrom.Enabled=dateTimePickerTo.Enabled=chkDuration.Checked;
		}

		private void Filter_Load(object sender, System.EventArgs e)
		{
			// Both pickers default to now. This stays when the stored From time is
			// DateTime.MinValue, which the cases below treat as no saved range.
			dateTimePickerFrom.Value=DateTime.Now;
			dateTimePickerTo.Value=DateTime.Now;
			switch(flag)
			{
				case NodeFlag.AuditLog:
					if(GlobalDefinitions.peerInfo.FromTimeAudit!=System.DateTime.MinValue)
					{
						dateTimePickerFrom.Value=GlobalDefinitions.peerInfo.FromTimeAudit;
						dateTimePickerTo.Value=GlobalDefinitions.peerInfo.ToTimeAudit;
					};
					// The chained assignment gives the checkbox and both pickers the stored flag.
					// Going from false to true raises CheckedChanged, which enables OK.
					chkDuration.Checked=dateTimePickerFrom.Enabled=dateTimePickerTo.Enabled=GlobalDefinitions.peerInfo.DurationCheckedAudit;			
					break;
				case NodeFlag.CollaborationLog:
					if(GlobalDefinitions.peerInfo.FromTimeCollab!=System.DateTime.MinValue)
					{
						dateTimePickerFrom.Value=GlobalDefinitions.peerInfo.FromTimeCollab;
						dateTimePickerTo.Value=GlobalDefinitions.peerInfo.ToTimeCollab;	
					};
					chkDuration.Checked=dateTimePickerFrom.Enabled=dateTimePickerTo.Enabled=GlobalDefinitions.peerInfo.DurationCheckedCollab;			
					break;
				case NodeFlag.ActivityLog:
					if(GlobalDefinitions.peerInfo.FromTimeActLog!=System.DateTime.MinValue)
					{
						dateTimePickerFrom.Value=GlobalDefinitions.peerInfo.FromTimeActLog;
						dateTimePickerTo.Value=GlobalDefinitions.peerInfo.ToTimeActLog;
					};
					chkDuration.Checked=dateTimePickerFrom.Enabled=dateTimePickerTo.Enabled=GlobalDefinitions.peerInfo.DurationCheckedActLog;	
					break;
			}					
		}
	}
}
