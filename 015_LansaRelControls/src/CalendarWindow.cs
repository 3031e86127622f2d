/*
 * A popup form wraps a MonthCalendar for picking one date and closes itself on losing focus, on
 * Enter or Escape, or on a click on a day or the today link. Accepted becomes true only on Enter
 * or such a click, so a caller reading Value after closing can tell a confirmed pick from a
 * dismissal. Each selection change is passed to OnDateChanged subscribers.
 */
using System;
using System.Drawing; 
using System.ComponentModel;
using System.Windows.Forms;

namespace LansaRel.Controls
{
	public class CalendarWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MonthCalendar monthCalendar;
		private System.ComponentModel.Container components = null;
        public delegate void DateChanged(DateTime selDate);
        private CalendarWindow.DateChanged dateChangedHandler = null;
        public System.DateTime Value
        {
            get
            {
                return monthCalendar.SelectionStart;
            }
            set
            {
                // A date outside the calendar's MinDate to MaxDate range makes the setter throw,
                // which is swallowed here, so the previous selection stays.
                try
                {
                    monthCalendar.SelectionStart = value;
                }
                catch { }
            }
        }
        public System.DateTime MinDate
        {
            set
            {
                monthCalendar.MinDate = value;
            }
        }
        /// <summary>
        /// Nothing in this class resets it to false, so a reused window keeps a true value.
        /// </summary>
        public bool Accepted = false;
		private void InitializeComponent()
		{
            this.monthCalendar = new System.Windows.Forms.MonthCalendar();
            this.SuspendLayout();
            // 
            // monthCalendar
            // 
            this.monthCalendar.Location = new System.Drawing.Point(0, 0);
            this.monthCalendar.Name = "monthCalendar";
            this.monthCalendar.TabIndex = 0;
            this.monthCalendar.KeyDown += new System.Windows.Forms.KeyEventHandler(this.monthCalendar_KeyDown);
            this.monthCalendar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.monthCalendar_MouseUp);
            this.monthCalendar.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.monthCalendar_DateChanged);
            // 
            // CalendarWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(360, 168);
            this.ControlBox = false;
            this.Controls.Add(this.monthCalendar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CalendarWindow";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.CalendarWindow_Load);
            this.Deactivate += new System.EventHandler(this.CalendarWindow_Deactivate);
            this.ResumeLayout(false);
        }
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}
        public event CalendarWindow.DateChanged OnDateChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                dateChangedHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                dateChangedHandler -= value;
            }
        }
		public CalendarWindow()
		{
			InitializeComponent();
            // GWL_EXSTYLE, WS_EX_TOOLWINDOW
            LansaRel.Win32.User.API.SetWindowLongA(this.Handle.ToInt32(), -20, 128);
		}
        private void CalendarWindow_Deactivate(object sender, System.EventArgs e)
        {
            // Clicking outside closes the window without setting Accepted, so that counts as a
            // dismissal.
            Close();
        }
        private void monthCalendar_DateChanged(object sender, DateRangeEventArgs e)
        {
            if (dateChangedHandler != null)
            {
                dateChangedHandler(monthCalendar.SelectionStart);
            }
        }
        private void monthCalendar_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                Accepted = true;
                Close();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }
        private void monthCalendar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Clicks on the month arrows or title miss both checked areas and leave the window
            // open.
            MonthCalendar.HitTestInfo hitTest = monthCalendar.HitTest(e.X, e.Y);
            if (hitTest.HitArea == MonthCalendar.HitArea.Date || hitTest.HitArea == MonthCalendar.HitArea.TodayLink)
            {
                if (hitTest.HitArea == MonthCalendar.HitArea.TodayLink)
                {
                    monthCalendar.SetDate(monthCalendar.TodayDate);
                }
                else
                {
                    monthCalendar.SetDate(hitTest.Time);
                }
                Accepted = true;
                Close();
            }
        }
        private void CalendarWindow_Load(object sender, System.EventArgs e)
        {
            this.Width = monthCalendar.Width;
            this.Height = monthCalendar.Height;
        }
	}
}
