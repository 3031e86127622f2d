/*
 * A single-line date entry with a drop-down calendar, drawn around a borderless TextBox. The text
 * holds a short date, NeverExpireText or blank for no expiry, or MultipleValueText as an untouched
 * placeholder. Value parses the text on read and maps never-expire to DateTime.MaxValue and the
 * placeholder to RecommendedExpiryDate. Text that the code writes itself is wrapped in
 * internalChange, so only user edits and accepted calendar picks set Changed, which raises
 * OnExpiryDateChanged. The calendar opens on F4 or a mouse press.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Win32.UxTheme;
using LansaRel.Win32.Winbase;

namespace LansaRel.Controls
{
    /// <summary>
    /// Summary description for ExpiryControl.
    /// </summary>
    public class ExpiryControl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.TextBox textBoxExpiry;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public delegate void ExpiryDateChanged();
        public event ExpiryDateChanged OnExpiryDateChanged;

        public string NeverExpireText;
        public string MultipleValueText;
        public DateTime MinExpiryDate;
        public DateTime RecommendedExpiryDate;

        /// <summary>
        /// Setting MonthsToExpire recomputes RecommendedExpiryDate from today; writing this field
        /// directly does not.
        /// </summary>
        private int monthsToExpire;
        /// <summary>
        /// True while this class writes the text itself, so that textBoxExpiry_TextChanged does not
        /// record a user change.
        /// </summary>
        private bool internalChange;
        private bool changed;
        private bool readOnly;

        private DateTime expiryDate;
        private string savedText;

        private IntPtr hThemeEdit;
        private IntPtr hThemeCombo;

        public int MonthsToExpire
        {
            get { return monthsToExpire; }
            set
            {
                monthsToExpire = value;
                RecommendedExpiryDate = DateTime.Today.AddMonths(monthsToExpire);
            }
        }

        /// <summary>
        /// Only assigning true raises OnExpiryDateChanged, and it does so on every such assignment,
        /// even when already changed.
        /// </summary>
        public bool Changed
        {
            get { return changed; }
            set
            {
                changed = value;
                if (value)
                    if (OnExpiryDateChanged != null) OnExpiryDateChanged();
            }
        }

        /// <summary>
        /// When read-only, the drop-down button is neither drawn nor opened, and the text box takes
        /// the control colour and leaves the tab order.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                if (readOnly)
                {
                    this.textBoxExpiry.ReadOnly = true;
                    this.textBoxExpiry.TabStop = false;
                    this.textBoxExpiry.BackColor = System.Drawing.SystemColors.Control;
                }
                else
                {
                    this.textBoxExpiry.BackColor = System.Drawing.SystemColors.Window;
                    this.textBoxExpiry.ReadOnly = false;
                    this.textBoxExpiry.TabStop = true;
                }
                this.Invalidate();
            }
        }

        /// <summary>
        /// Blank text counts as never expiring, as does NeverExpireText in any letter case. Setting
        /// false only clears changed and leaves the text alone.
        /// </summary>
        private bool NeverExpired
        {
            get
            {
                return ((textBoxExpiry.Text.Trim() == "") ||
                    (String.Compare(textBoxExpiry.Text.Trim(), NeverExpireText, true) == 0));
            }
            set
            {
                changed = false;
                if (value)
                    textBoxExpiry.Text = NeverExpireText;
            }
        }

        /// <summary>
        /// True only while the placeholder text is shown and no change is recorded; after a user
        /// edit, the same text no longer counts as the placeholder.
        /// </summary>
        public bool MultipleValue
        {
            get
            {
                return ((!changed) && (String.Compare(textBoxExpiry.Text.Trim(), MultipleValueText, true) == 0));
            }
            set
            {
                changed = false;
                if (value)
                {
                    internalChange = true;
                    textBoxExpiry.Text = MultipleValueText;
                    internalChange = false;
                }
            }
        }

        public DateTime Value
        {
            get
            {
                // RetrieveData runs first and can throw: DateTime.Parse fails on text that is not
                // a date, and a date before MinExpiryDate raises ArgumentOutOfRangeException.
                RetrieveData();
                if (NeverExpired)
                    return DateTime.MaxValue;

                if (MultipleValue && !changed)
                    return RecommendedExpiryDate;
                else return expiryDate;
            }
            set
            {
                changed = false;
                // Any time on the last representable day counts as never expiring.
                if (value.Date == DateTime.MaxValue.Date)
                {
                    internalChange = true;
                    NeverExpired = true;
                    internalChange = false;
                }
                else
                {
                    // Clamps to MinExpiryDate by comparing file times. Example: assigning 1 June
                    // 1700 stores and shows 1 January 1753. A date before 1601 cannot go through
                    // ToFileTime and throws.
                    expiryDate = DateTime.FromFileTime(Math.Max(value.ToFileTime(), MinExpiryDate.ToFileTime()));
                    internalChange = true;
                    textBoxExpiry.Text = expiryDate.ToShortDateString();
                    internalChange = false;
                }
            }
        }

        public ExpiryControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            NeverExpireText = "NA";
            MultipleValueText = "Multiple Value";
            monthsToExpire = 6;
            // Lower bound for both typed dates and the calendar; either reading of day and month
            // in this string gives 1 January 1753.
            MinExpiryDate = System.DateTime.Parse("01/01/1753");

            // Starts at the recommended date, six months from today.
            expiryDate = RecommendedExpiryDate = DateTime.Today.AddMonths(monthsToExpire);

            textBoxExpiry.GotFocus += new System.EventHandler(this.textBoxExpiry_GotFocus);

            // Theme handles are opened only when themes are enabled and otherwise stay zero, which
            // makes DrawDownButton use classic drawing. Reading Handle here forces the window
            // handle to be created.
            if (Utility.SystemEnvironment.IsThemeEnabled)
            {
                hThemeEdit = API.OpenThemeData(Handle, "EDIT");
                hThemeCombo = API.OpenThemeData(Handle, "COMBOBOX");
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Theme handles are closed only on explicit disposal.
                if (hThemeEdit != IntPtr.Zero)
                    API.CloseThemeData(hThemeEdit);
                if (hThemeCombo != IntPtr.Zero)
                    API.CloseThemeData(hThemeCombo);
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxExpiry = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBoxExpiry
            // 
            this.textBoxExpiry.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxExpiry.Location = new System.Drawing.Point(5, 3);
            this.textBoxExpiry.Name = "textBoxExpiry";
            this.textBoxExpiry.Size = new System.Drawing.Size(102, 13);
            this.textBoxExpiry.TabIndex = 0;
            this.textBoxExpiry.Text = "";
            this.textBoxExpiry.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxExpiry_KeyDown);
            this.textBoxExpiry.TextChanged += new System.EventHandler(this.textBoxExpiry_TextChanged);
            // 
            // ExpiryControl
            // 
            this.Controls.Add(this.textBoxExpiry);
            this.Name = "ExpiryControl";
            this.Size = new System.Drawing.Size(152, 22);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ExpiryControl_MouseUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ExpiryControl_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ExpiryControl_MouseDown);
            this.ResumeLayout(false);

        }	
        #endregion

        /// <summary>
        /// Normalises the text before Value reads it. The never-expire and placeholder cases write
        /// their marker text and return. Otherwise the parsed date goes into expiryDate and is
        /// shown again in short date form.
        /// </summary>
        private void RetrieveData()
        {
            if (NeverExpired)
            {
                textBoxExpiry.Text = NeverExpireText;
                return;
            }

            if (MultipleValue)
            {
                textBoxExpiry.Text = MultipleValueText;
                return;
            }
            expiryDate = DateTime.Parse(textBoxExpiry.Text);
            if (expiryDate < MinExpiryDate)
                throw new ArgumentOutOfRangeException();

                textBoxExpiry.Text = expiryDate.ToShortDateString();

        }

        private void textBoxExpiry_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Only plain F4, without Shift, Ctrl or Alt, opens the calendar.
            if ((e.KeyCode == Keys.F4) && !e.Shift && !e.Control && !e.Alt)
                ShowCalendarWindow();
        }


        /// <summary>
        /// Opens the calendar 20 pixels below the control's top-left corner, starting at expiryDate
        /// and bounded by MinExpiryDate. savedText lets a cancelled pick restore the text after
        /// previews have overwritten it.
        /// </summary>
        private void ShowCalendarWindow()
        {
            if (!ReadOnly)
            {
                CalendarWindow calendarWindow = new CalendarWindow();
                Point pt = new Point(0, 20);
                pt = this.PointToScreen(pt);
                calendarWindow.Location = pt;
                calendarWindow.MinDate = MinExpiryDate;
                calendarWindow.Value = expiryDate;
                calendarWindow.Show();
                calendarWindow.Closed += new EventHandler(CalendarWindow_Closed);
                calendarWindow.OnDateChanged += new CalendarWindow.DateChanged(CalendarWindow_OnDateChanged);
                savedText = textBoxExpiry.Text;
            }
        }

        /// <summary>
        /// Paints a sunken field 20 pixels high across the full width, with a combo button at the
        /// right edge. It uses the theme handles when present and ControlPaint otherwise, and state
        /// selects the normal or pushed look of the button.
        /// </summary>
        private void DrawDownButton(ButtonState state)
        {
            if (!ReadOnly)
            {
                Graphics g = this.CreateGraphics();
                if (hThemeEdit != IntPtr.Zero)
                {
                    IntPtr hdc = g.GetHdc();
                    RECT rc = new RECT();
                    rc.left = rc.top = 0;
                    rc.right = this.Width;
                    rc.bottom = 20;
                    API.DrawThemeBackground(hThemeEdit, hdc, 1, 1, ref rc, ref rc);
                    RECT rc1 = new RECT();
                    rc1.left = this.Width - 18;
                    rc1.top = 1;
                    rc1.right = this.Width - 1;
                    rc1.bottom = 19;
                    API.DrawThemeBackground(hThemeCombo, hdc, 1, state == ButtonState.Normal ? 1 : 3, ref rc1, ref rc1);
                    g.ReleaseHdc(hdc);
                }
                else
                {
                    g.FillRectangle(SystemBrushes.Window, new Rectangle(0, 0, this.Width, 20));
                    ControlPaint.DrawBorder3D(g, 0, 0, this.Width, 20, Border3DStyle.Sunken);
                    ControlPaint.DrawComboButton(g, this.Width - 19, 2, 17, 16, state);
                }
                g.Dispose();
            }
        }


        private void ExpiryControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Leaves 26 pixels on the right for the drop-down button.
            textBoxExpiry.Width = this.Width - 26;
            if (!ReadOnly)
                DrawDownButton(ButtonState.Normal);
        }

        private void ExpiryControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!ReadOnly)
            {
                // The pushed look is drawn before the calendar opens; MouseUp redraws the button
                // as normal.
                DrawDownButton(ButtonState.Pushed);
                ShowCalendarWindow();
            }
        }

        private void ExpiryControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!ReadOnly)
                DrawDownButton(ButtonState.Normal);
        }

        private void CalendarWindow_Closed(object sender, EventArgs e)
        {
            // An accepted pick is written as a user change and raises the change event. Otherwise
            // the text saved when the calendar opened is put back without recording a change.
            if ((sender as CalendarWindow).Accepted)
            {
                textBoxExpiry.Text = (sender as CalendarWindow).Value.ToShortDateString();
                Changed = true;
            }
            else
            {
                internalChange = true;
                textBoxExpiry.Text = savedText;
                internalChange = false;
            }
        }

        /// <summary>
        /// Previews each date the calendar moves to without recording a change; acceptance is
        /// handled when the window closes.
        /// </summary>
        private void CalendarWindow_OnDateChanged(DateTime selDate)
        {
            internalChange = true;
            textBoxExpiry.Text = selDate.ToShortDateString();
            internalChange = false;
        }

        private void textBoxExpiry_TextChanged(object sender, System.EventArgs e)
        {
            // Any text change not made by this class counts as a user edit.
            if (!internalChange)
                Changed = true;
        }

        private void textBoxExpiry_GotFocus(object sender, System.EventArgs e)
        {
            // Puts the caret after the text when the box gains focus.
            textBoxExpiry.SelectionStart = textBoxExpiry.Text.Length;
        }

    }
}
