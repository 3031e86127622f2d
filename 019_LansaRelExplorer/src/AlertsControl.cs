/*
 * Hosts a settings page for desktop alerts. It loads alert options from the current user's
 * registry into check boxes and spin boxes, tracks edits through the Changed flag, and writes them
 * back when OnApply is called. The nested Settings class keeps the values in static fields and
 * sets a named event after saving. Separately, the page finds out whether the notifier is running
 * by probing a named mutex. Its Start/Stop button launches that process or sets a named stop
 * event, then probes the mutex again.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using LansaRel.Core;
using LansaRel.Win32.Kernel;
using Microsoft.Win32;

namespace LansaRel.Explorer
{
	public class AlertsControl : UserControl
	{
		private NumericUpDown numericUpDownShow;
		private Label labelStaySecond;
		private Label labelShowSecond;
		private NumericUpDown numericUpDownStay;
		private CheckBox checkBoxStayOnMouseOver;
		private Label labelTimeToStay;
		private Button buttonStopStart;
		private Label labelStatusValue;
		private Label labelStatus;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private Container components = null;
		private bool started = false;
		private Label labelTimeToShow;
		private GroupBox groupBoxSettings;
		private CheckBox checkBoxShowAlerts;
		private CheckBox checkBoxSendAlert;
		private CheckBox checkBoxReceiveAlert;

		/// <summary>
		/// Setting the flag through this property keeps the status label and button caption in step
		/// with it.
		/// </summary>
		private bool Started
		{
			get{return started;}
			set
			{
				started = value;
				labelStatusValue.Text = started ? RC.AlertsDialog.Started : RC.AlertsDialog.Stopped;
				buttonStopStart.Text = started ? RC.AlertsDialog.Stop : RC.AlertsDialog.Start;
			}
		}

		private bool changed;
		/// <summary>
		/// Setting the flag to true also calls Utility.ApplyChanged with this control's window
		/// handle; setting it to false makes no call.
		/// </summary>
		private bool Changed
		{
			get{return changed;}
			set
			{
				changed = value;
				if( changed ) Utility.ApplyChanged(this.Handle);
			}
		}


		public AlertsControl()
		{
			InitializeComponent();
			Text = RC.AlertsDialog.Title;
			groupBoxSettings.Text = RC.AlertsDialog.Settings;
			checkBoxShowAlerts.Text = RC.AlertsDialog.ShowAlerts;
			labelStatus.Text = RC.AlertsDialog.Status;
			checkBoxSendAlert.Text = RC.AlertsDialog.ShowSendAlert;
			checkBoxReceiveAlert.Text = RC.AlertsDialog.ShowReceiveAlert;
			labelTimeToShow.Text = RC.AlertsDialog.ShowHideTime;
			labelTimeToStay.Text = RC.AlertsDialog.StayTime;
			checkBoxStayOnMouseOver.Text = RC.AlertsDialog.StayOnMouse;
			labelShowSecond.Text =
				labelStaySecond.Text = RC.AlertsDialog.MiliSecond;

			// Limits are in milliseconds and must be set before InitializeData assigns the stored
			// values, because NumericUpDown starts with a maximum of 100 and throws when Value
			// falls outside Minimum..Maximum; stored values must lie inside these ranges.
			numericUpDownShow.Minimum = 200;
			numericUpDownStay.Minimum = 500;
			numericUpDownShow.Maximum = 10000;
			numericUpDownStay.Maximum = 200000;
			numericUpDownShow.Increment =
				numericUpDownStay.Increment = 100;

			Settings.Read();
			InitializeData();
		}

		private void InitializeData()
		{
			// Forcing the box to true first makes the next assignment raise CheckedChanged when
			// the stored value is false, so the dependent controls get disabled; the handlers set
			// Changed while loading, hence the reset at the end.
			checkBoxShowAlerts.Checked = true;
			UpdateState();
			checkBoxShowAlerts.Checked = Settings.ShowAlerts;
			checkBoxSendAlert.Checked = Settings.ShowSendAlert;
			checkBoxReceiveAlert.Checked = Settings.ShowReceiveAlert;
			checkBoxStayOnMouseOver.Checked = Settings.StayOnMouseOver;
			numericUpDownShow.Value = Settings.ShowHideTime;
			numericUpDownStay.Value = Settings.StayTime;
			Changed = false;
		}

		private void UpdateState()
		{
			// Asks for initial ownership of the notifier's named mutex; if another process holds
			// it, the zero-timeout wait fails and the state is started, otherwise the wait
			// succeeds and the state is stopped.
			Mutex mutex = new Mutex(true,"SINGLELANSARELNOTIFIER");
			Started = !mutex.WaitOne(0,false);
			mutex.Close();
		}

		public bool OnApply()
		{
			try
			{
				// Values are saved only after an edit; on failure the error is shown, false is
				// returned and Changed stays set so a later apply writes again.
				if( Changed )
				{
					Settings.ShowAlerts = checkBoxShowAlerts.Checked;
					Settings.ShowSendAlert = checkBoxSendAlert.Checked;
					Settings.ShowReceiveAlert = checkBoxReceiveAlert.Checked;
					Settings.ShowHideTime = (int)numericUpDownShow.Value;
					Settings.StayTime = (int)numericUpDownStay.Value;
					Settings.StayOnMouseOver = checkBoxStayOnMouseOver.Checked;
					Settings.Write();
				}
			}
			catch(Exception ex)
			{
				ExceptionWrapper.Show(ex,null,null);
				return false;
			}
			Changed = false;
			return true;
		}


		#region Dispose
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
		#endregion


		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBoxSettings = new System.Windows.Forms.GroupBox();
			this.checkBoxShowAlerts = new System.Windows.Forms.CheckBox();
			this.labelStatus = new System.Windows.Forms.Label();
			this.labelStatusValue = new System.Windows.Forms.Label();
			this.buttonStopStart = new System.Windows.Forms.Button();
			this.checkBoxReceiveAlert = new System.Windows.Forms.CheckBox();
			this.checkBoxSendAlert = new System.Windows.Forms.CheckBox();
			this.numericUpDownShow = new System.Windows.Forms.NumericUpDown();
			this.labelStaySecond = new System.Windows.Forms.Label();
			this.labelShowSecond = new System.Windows.Forms.Label();
			this.numericUpDownStay = new System.Windows.Forms.NumericUpDown();
			this.checkBoxStayOnMouseOver = new System.Windows.Forms.CheckBox();
			this.labelTimeToStay = new System.Windows.Forms.Label();
			this.labelTimeToShow = new System.Windows.Forms.Label();
			this.groupBoxSettings.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownShow)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStay)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBoxSettings
			// 
			this.groupBoxSettings.Controls.Add(this.checkBoxShowAlerts);
			this.groupBoxSettings.Controls.Add(this.labelStatus);
			this.groupBoxSettings.Controls.Add(this.labelStatusValue);
			this.groupBoxSettings.Controls.Add(this.buttonStopStart);
			this.groupBoxSettings.Controls.Add(this.checkBoxReceiveAlert);
			this.groupBoxSettings.Controls.Add(this.checkBoxSendAlert);
			this.groupBoxSettings.Controls.Add(this.numericUpDownShow);
			this.groupBoxSettings.Controls.Add(this.labelStaySecond);
			this.groupBoxSettings.Controls.Add(this.labelShowSecond);
			this.groupBoxSettings.Controls.Add(this.numericUpDownStay);
			this.groupBoxSettings.Controls.Add(this.checkBoxStayOnMouseOver);
			this.groupBoxSettings.Controls.Add(this.labelTimeToStay);
			this.groupBoxSettings.Controls.Add(this.labelTimeToShow);
			this.groupBoxSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxSettings.Location = new System.Drawing.Point(12, 8);
			this.groupBoxSettings.Name = "groupBoxSettings";
			this.groupBoxSettings.Size = new System.Drawing.Size(332, 268);
			this.groupBoxSettings.TabIndex = 0;
			this.groupBoxSettings.TabStop = false;
			this.groupBoxSettings.Text = "Setting";
			// 
			// checkBoxShowAlerts
			// 
			this.checkBoxShowAlerts.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxShowAlerts.Location = new System.Drawing.Point(16, 25);
			this.checkBoxShowAlerts.Name = "checkBoxShowAlerts";
			this.checkBoxShowAlerts.Size = new System.Drawing.Size(272, 24);
			this.checkBoxShowAlerts.TabIndex = 0;
			this.checkBoxShowAlerts.Text = "Show alerts";
			this.checkBoxShowAlerts.CheckedChanged += new System.EventHandler(this.checkBoxShowAlert_CheckedChanged);
			// 
			// labelStatus
			// 
			this.labelStatus.Location = new System.Drawing.Point(16, 55);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(40, 23);
			this.labelStatus.TabIndex = 1;
			this.labelStatus.Text = "Status: ";
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelStatusValue
			// 
			this.labelStatusValue.Location = new System.Drawing.Point(56, 55);
			this.labelStatusValue.Name = "labelStatusValue";
			this.labelStatusValue.Size = new System.Drawing.Size(48, 23);
			this.labelStatusValue.TabIndex = 2;
			this.labelStatusValue.Text = "Started";
			this.labelStatusValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonStopStart
			// 
			this.buttonStopStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonStopStart.Location = new System.Drawing.Point(127, 55);
			this.buttonStopStart.Name = "buttonStopStart";
			this.buttonStopStart.Size = new System.Drawing.Size(71, 23);
			this.buttonStopStart.TabIndex = 3;
			this.buttonStopStart.Text = "Start";
			this.buttonStopStart.Click += new System.EventHandler(this.buttonStopStart_Click);
			// 
			// checkBoxReceiveAlert
			// 
			this.checkBoxReceiveAlert.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxReceiveAlert.Location = new System.Drawing.Point(16, 105);
			this.checkBoxReceiveAlert.Name = "checkBoxReceiveAlert";
			this.checkBoxReceiveAlert.Size = new System.Drawing.Size(296, 24);
			this.checkBoxReceiveAlert.TabIndex = 4;
			this.checkBoxReceiveAlert.Text = "display when receive";
			this.checkBoxReceiveAlert.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// checkBoxSendAlert
			// 
			this.checkBoxSendAlert.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxSendAlert.Location = new System.Drawing.Point(16, 129);
			this.checkBoxSendAlert.Name = "checkBoxSendAlert";
			this.checkBoxSendAlert.Size = new System.Drawing.Size(296, 24);
			this.checkBoxSendAlert.TabIndex = 5;
			this.checkBoxSendAlert.Text = "Display when send";
			this.checkBoxSendAlert.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// numericUpDownShow
			// 
			this.numericUpDownShow.Location = new System.Drawing.Point(127, 177);
			this.numericUpDownShow.Name = "numericUpDownShow";
			this.numericUpDownShow.Size = new System.Drawing.Size(56, 20);
			this.numericUpDownShow.TabIndex = 7;
			this.numericUpDownShow.KeyDown += new System.Windows.Forms.KeyEventHandler(this.numericUpDown_KeyDown);
			this.numericUpDownShow.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
			// 
			// labelStaySecond
			// 
			this.labelStaySecond.Location = new System.Drawing.Point(185, 203);
			this.labelStaySecond.Name = "labelStaySecond";
			this.labelStaySecond.Size = new System.Drawing.Size(76, 23);
			this.labelStaySecond.TabIndex = 11;
			this.labelStaySecond.Text = "Second";
			// 
			// labelShowSecond
			// 
			this.labelShowSecond.Location = new System.Drawing.Point(185, 179);
			this.labelShowSecond.Name = "labelShowSecond";
			this.labelShowSecond.Size = new System.Drawing.Size(76, 23);
			this.labelShowSecond.TabIndex = 8;
			this.labelShowSecond.Text = "Second";
			// 
			// numericUpDownStay
			// 
			this.numericUpDownStay.Location = new System.Drawing.Point(127, 201);
			this.numericUpDownStay.Name = "numericUpDownStay";
			this.numericUpDownStay.Size = new System.Drawing.Size(56, 20);
			this.numericUpDownStay.TabIndex = 10;
			this.numericUpDownStay.KeyDown += new System.Windows.Forms.KeyEventHandler(this.numericUpDown_KeyDown);
			this.numericUpDownStay.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
			// 
			// checkBoxStayOnMouseOver
			// 
			this.checkBoxStayOnMouseOver.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxStayOnMouseOver.Location = new System.Drawing.Point(16, 227);
			this.checkBoxStayOnMouseOver.Name = "checkBoxStayOnMouseOver";
			this.checkBoxStayOnMouseOver.Size = new System.Drawing.Size(256, 24);
			this.checkBoxStayOnMouseOver.TabIndex = 12;
			this.checkBoxStayOnMouseOver.Text = "Stay on mouse";
			this.checkBoxStayOnMouseOver.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// labelTimeToStay
			// 
			this.labelTimeToStay.Location = new System.Drawing.Point(16, 203);
			this.labelTimeToStay.Name = "labelTimeToStay";
			this.labelTimeToStay.Size = new System.Drawing.Size(112, 23);
			this.labelTimeToStay.TabIndex = 9;
			this.labelTimeToStay.Text = "Display Time :";
			// 
			// labelTimeToShow
			// 
			this.labelTimeToShow.Location = new System.Drawing.Point(16, 179);
			this.labelTimeToShow.Name = "labelTimeToShow";
			this.labelTimeToShow.Size = new System.Drawing.Size(112, 23);
			this.labelTimeToShow.TabIndex = 6;
			this.labelTimeToShow.Text = "Show/Hide Time :";
			// 
			// AlertsControl
			// 
			this.Controls.Add(this.groupBoxSettings);
			this.Name = "AlertsControl";
			this.Size = new System.Drawing.Size(368, 368);
			this.groupBoxSettings.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownShow)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownStay)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion


		private void buttonStopStart_Click(object sender, EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			// The state from before the action is compared with the state probed afterwards; if
			// they match, the stop or start did not take effect.
			bool old = Started;
			try
			{
				if( Started )
				{
					// Setting the named stop event asks the running notifier to exit; the handle
					// is opened or created, set and closed at once.
					IntPtr handle = Win32.Kernel.API.CreateEvent(IntPtr.Zero,false,true,"EVENTSTOPNOTIFIER");
					Win32.Kernel.API.SetEvent(handle);
					Win32.Kernel.API.CloseHandle(handle);
				}
				else
				{
					string app = Core.Environment.Path.Bin + "LansaRel.exe";
					// Starts the notifier executable from the bin folder with the BACKGROUND
					// argument and waits up to 10 seconds for it to become idle.
					Process notifierProcess = Process.Start(app, "BACKGROUND");
					notifierProcess.WaitForInputIdle(10000);
				}
				// The 2-second pause gives the notifier time to take or release its mutex before
				// UpdateState probes it.
				Thread.Sleep(2000);
				UpdateState();
				if( old == Started )
				{
					MessageBox.Show(Started ? RC.AlertsDialog.StopError : RC.AlertsDialog.StartError, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			catch(Exception ex)
			{
				// When the action itself threw, Started still holds the state from before it, so
				// the message names the action that was attempted.
				string err = Started ? RC.AlertsDialog.StopError : RC.AlertsDialog.StartError;
				ExceptionWrapper.Show(ex,null,err);
			}
			this.Cursor = Cursors.Default;
		}


		#region Setting class
		/// <summary>
		/// Static fields mean all instances share one copy; Read overwrites them, and the defaults
		/// below remain when the key or a value is missing.
		/// </summary>
		private class Settings
		{
			public static bool ShowAlerts = true;
			public static bool ShowSendAlert = true;
			public static bool ShowReceiveAlert = true;
			public static bool StayOnMouseOver = true;
			public static int ShowHideTime = 500;
			public static int StayTime = 10000;
			/// <summary>
			/// The show/hide and stay times are each split into 20 steps; with the defaults
			/// ShowHideInterval is 500/20 = 25 and DisplayInterval is 10000/20 = 500, using integer
			/// division.
			/// </summary>
			public static int TimeToShow{get{return 20;}}
			public static int TimeToStay{get{return 20;}} 
			public static int ShowHideInterval{get{return ShowHideTime/TimeToShow;}}
			public static int DisplayInterval{get{return StayTime/TimeToStay;}}
			public static string regPath = @"Software\TORTEZA\LansaRel\Alerts";

			public static void Read() 
			{
				// Each value is read in its own try block, so an entry that fails to convert keeps
				// its current value without stopping the rest; booleans are stored as integers,
				// nonzero meaning true.
				RegistryKey key = Registry.CurrentUser.OpenSubKey(regPath);
				if( key != null )
				{
					try
					{
						ShowAlerts = Convert.ToInt32(key.GetValue("ShowAlerts",1)) != 0;
					}
					catch{}
					try
					{
						ShowSendAlert = Convert.ToInt32(key.GetValue("ShowSendAlert",1)) != 0;
					}
					catch{}
					try
					{
						ShowReceiveAlert = Convert.ToInt32(key.GetValue("ShowReceiveAlert",1)) != 0;
					}
					catch{}
					try
					{
						StayOnMouseOver = Convert.ToInt32(key.GetValue("StayOnMouseOver",1)) != 0;
					}
					catch{}
					try
					{
						ShowHideTime = Convert.ToInt32(key.GetValue("ShowHideTime",500));
					}
					catch{}
					try
					{
						StayTime = Convert.ToInt32(key.GetValue("StayTime",10000));
					}
					catch{}
					key.Close();
				}
			}

			public static void Write() 
			{
				// CreateSubKey opens the key or creates it, so the first save works even when Read
				// found nothing.
				RegistryKey key = Registry.CurrentUser.CreateSubKey(regPath);
				key.SetValue("ShowAlerts",ShowAlerts ? 1 : 0);
				key.SetValue("ShowSendAlert",ShowSendAlert ? 1 : 0);
				key.SetValue("ShowReceiveAlert",ShowReceiveAlert ? 1 : 0);
				key.SetValue("StayOnMouseOver",StayOnMouseOver ? 1 : 0);
				key.SetValue("ShowHideTime",ShowHideTime);
				key.SetValue("StayTime",StayTime);
				key.Close();

				// After the values are written, the named settings event is set to signal that the
				// stored settings changed; the handle is closed right away.
				IntPtr handle = Win32.Kernel.API.CreateEvent(IntPtr.Zero,false,true,"EVENTALERTSETTINGCHANGED");
				Win32.Kernel.API.SetEvent(handle);
				Win32.Kernel.API.CloseHandle(handle);
			}
		}
		#endregion

		#region Event Handler
		/// <summary>
		/// Every other control in the group follows the master check box, including the Start/Stop
		/// button.
		/// </summary>
		private void checkBoxShowAlert_CheckedChanged(object sender, EventArgs e)
		{
			Changed = true;
			bool show = checkBoxShowAlerts.Checked;
			labelStatus.Enabled = show;
			labelStatusValue.Enabled = show;
			buttonStopStart.Enabled = show;
			checkBoxSendAlert.Enabled = show;
			checkBoxReceiveAlert.Enabled = show;
			labelTimeToShow.Enabled = show;
			numericUpDownShow.Enabled = show;
			labelShowSecond.Enabled = show;
			labelTimeToStay.Enabled = show;
			numericUpDownStay.Enabled = show;
			labelStaySecond.Enabled = show;
			checkBoxStayOnMouseOver.Enabled = show;
		}

		private void checkBox_CheckedChanged(object sender, EventArgs e)
		{
			Changed = true;
		}

		private void numericUpDown_ValueChanged(object sender, EventArgs e)
		{
			Changed = true;
		}

		private void numericUpDown_KeyDown(object sender, KeyEventArgs e)
		{
			// Delete, Backspace and digit keys mark the page as changed while the user types,
			// before the spin box commits the text and raises ValueChanged.
			if( e.KeyData == Keys.Delete || e.KeyData == Keys.Back || Char.IsNumber((char)e.KeyValue))
			{
				Changed = true;
			}
		}
		#endregion	
	}
}
