/*
 * Restricts a TextBox to digits by working out the text an edit would produce and dropping the
 * edit if that text is not a valid long in range. Typed keys are filtered in a KeyPress handler
 * that the constructor attaches, and pastes are caught in WndProc. Both paths replace the current
 * selection with the new input, then parse the result. CheckValue turns both checks on or off.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LansaRel.Controls
{
    public class NumericTextBox : TextBox
    {
        public bool CheckValue;
        /// <summary>
        /// Pastes are checked against both bounds, but typed digits only against MaxValue.
        /// </summary>
        public long MinValue;
        public long MaxValue;
  
        public NumericTextBox()
        {
            CheckValue = true;
            MinValue = Int64.MinValue;
            MaxValue = Int64.MaxValue;
            this.KeyPress += new KeyPressEventHandler(NumericTextBox_KeyPress);
        }

        void NumericTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (CheckValue)
            {
                // Control characters such as backspace pass through, but a minus sign cannot be
                // typed; setting Handled discards the key.
                if (!(Char.IsControl(e.KeyChar) || Char.IsDigit(e.KeyChar)))
                {
                    e.Handled = true;
                    return;
                }                
                if (Char.IsDigit(e.KeyChar))
                {
                    try
                    {
                        // Example: Text "12", caret at end, MaxValue 100; typing 5 gives "125",
                        // which is above 100, so the key is discarded, as is any parse failure.
                        string s = this.Text.Remove(this.SelectionStart, this.SelectionLength);
                        s = s.Insert(this.SelectionStart, new string(e.KeyChar,1));
                        if (s != "")
                        {
                            long l = Int64.Parse(s);
                            if (l > MaxValue)
                            {
                                throw new OverflowException();
                            }
                        }
                    }
                    catch
                    {
                        e.Handled = true;
                    }
                }

            }
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x0302: //WM_PASTE
                    try
                    {
                        if (CheckValue)
                        {
                            string s = this.Text.Remove(this.SelectionStart, this.SelectionLength);
                            if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
                            {
                                s = s.Insert(this.SelectionStart, Clipboard.GetDataObject().GetData(DataFormats.Text).ToString());
                            }
                            // An empty result skips parsing and is accepted.
                            if (s != "")
                            {
                                long l = Int64.Parse(s);
                                if ((l < MinValue) || (l > MaxValue))
                                {
                                    throw new OverflowException();
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Returning before base.WndProc drops the paste, so the text stays
                        // unchanged.
                        return;
                    }
                    break;
            }
            base.WndProc(ref m);
        }

    }
}
