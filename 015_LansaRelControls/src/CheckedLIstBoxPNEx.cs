/*
 * Shows a scrolling list of text rows, each with a positive and a negative check box, and maps
 * each column's checked rows to an integer bit mask. Each row's Tag holds its mask: the Pos and
 * Neg getters OR together the masks of checked, enabled rows, while their setters and
 * PosDisabled/NegDisabled pass a value to SetCheckedValue, which checks every row whose bits all
 * lie in it. A user click travels from CustomCheckBox through CustomCheckListBox.CheckedChanged to
 * CheckListBoxRow_CheckChanged, which spreads the check to related rows and then raises ItemCheck.
 * The internalCheck flag is raised around changes made by code so that handler skips them. Adding
 * a row with mask 0 sets special, which makes the loops stop before the last row and lets
 * SetCheckedValue store leftover bits in that row's Tag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Win32.User;

namespace LansaRel.Controls
{
	public class CheckedListBoxPNEx : UserControl
	{
		/// <summary>
		/// Picks the column: Pos is CheckBox1 (x 217 in a row), Neg is CheckBox2 (x 264).
		/// </summary>
		public enum CheckItem
		{
			Pos = 0,
			Neg = 1
		}

		/// <summary>
		/// A struct, so each handler receives its own copy; NewValue is the box's Checked state
		/// after the change.
		/// </summary>
		public struct ItemCheckExEventArgs
		{
			public int Index;
			public CheckItem Check;
			public bool NewValue;
			
			public ItemCheckExEventArgs(int index, CheckItem check, bool newValue)
			{
				this.Index = index;
				this.Check = check;
				this.NewValue = newValue;
			}
		}

		private event ItemCheckPNExHandler itemCheck;
		/// <summary>
		/// Raised only for changes that arrive while internalCheck is false, after the related rows
		/// have been updated.
		/// </summary>
		public event ItemCheckPNExHandler ItemCheck
		{
			add	{ this.itemCheck += value; }
			remove { this.itemCheck -= value; }
		}

		public delegate void CustomCheckListBoxChangedEventHandler(ItemCheckExEventArgs e);

		/// <summary>
		/// A 14x14 check box with BS_FLAT OR'd into its window style; reading Handle in the
		/// constructor creates the window so the style can be set at once.
		/// </summary>
		public class CustomCheckBox : CheckBox
		{
			private const int GWL_STYLE = -16;
			private const int BS_FLAT = 0x8000;

			private System.ComponentModel.Container components = null;

			public CustomCheckBox()
			{
				InitializeComponent();
				this.Size = new Size(14, 14);
				this.FlatStyle = System.Windows.Forms.FlatStyle.System;

				API.SetWindowLong(this.Handle, GWL_STYLE, API.GetWindowLong(this.Handle, GWL_STYLE) | BS_FLAT);
			}
		
			/// <summary>
			/// After message 0xf has been handled, a focused box draws its focus rectangle on the
			/// parent's surface, 2 px outside its left and top edges, because the box itself has no
			/// room for it.
			/// </summary>
			protected override void WndProc(ref Message m)
			{
				base.WndProc (ref m);

				if(m.Msg == 0xf && this.Focused)
				{
					Graphics gr = this.Parent.CreateGraphics();
					ControlPaint.DrawFocusRectangle(gr, new Rectangle(this.Left + this.ClientRectangle.X - 2, 
						this.Top + this.ClientRectangle.Y - 2, this.ClientRectangle.Width+4, this.ClientRectangle.Height+3));
					gr.Dispose();
				}
			}

			protected override void Dispose( bool disposing )
			{
				if( disposing )
				{
					if(components != null)
						components.Dispose();
				}
				
				base.Dispose( disposing );
			}

			private void InitializeComponent()
			{
				this.Name = "CustomCheckBox";
				this.Leave += new EventHandler(this.CustomCheckBox_Leave);
				this.CheckedChanged += new EventHandler(this.CustomCheckBox_CheckedChanged);
			}

			/// <summary>
			/// Invalidates a parent area one pixel taller than the one drawn in WndProc, which
			/// erases the focus rectangle.
			/// </summary>
			private void CustomCheckBox_Leave(object sender, EventArgs e)
			{
				this.Parent.Invalidate(new Rectangle(this.Left + this.ClientRectangle.X - 2, this.Top + this.ClientRectangle.Y - 2, 
					this.ClientRectangle.Width + 4, this.ClientRectangle.Height+4));

				if(this.Focused)
				{
					Graphics gr = this.Parent.CreateGraphics();
					gr.DrawRectangle(new Pen(SystemColors.Window), new Rectangle(this.Left + this.ClientRectangle.X - 2, 
						this.Top + this.ClientRectangle.Y - 2, this.ClientRectangle.Width+2, this.ClientRectangle.Height + 2));
					gr.Dispose();
				}
			}

			private void CustomCheckBox_CheckedChanged(object sender, EventArgs e)
			{
				this.Invalidate();
			}

		}

		/// <summary>
		/// One 288x19 row: the two check boxes are child controls, and the row text is painted
		/// directly at (7,1).
		/// </summary>
		internal class CustomCheckListBox : UserControl
		{
			private event CustomCheckListBoxChangedEventHandler checkChanged;
			public event CustomCheckListBoxChangedEventHandler CheckedChanged
			{
				add	{ this.checkChanged += value; }
				remove { this.checkChanged -= value; }
			}

			/// <summary>
			/// Position of the row in the owner's Items.Controls, set by AddItem and sent back in
			/// every event.
			/// </summary>
			public int Index;
			private CustomCheckBox CheckBox1;
			private CustomCheckBox CheckBox2;

			private string iText;

			public string RowText
			{
				get
				{
					return this.iText;
				}

				set
				{
					this.iText = value;
				}
			}

			public bool Check1
			{
				get
				{
					return this.CheckBox1.Checked;
				}

				set
				{
					this.CheckBox1.Checked = value;
				}
			}

			public bool Check2
			{
				get
				{
					return this.CheckBox2.Checked;
				}

				set
				{
					this.CheckBox2.Checked = value;
				}
			}

			public bool Check1Enabled
			{
				get
				{
					return this.CheckBox1.Enabled;
				}

				set
				{
					this.CheckBox1.Enabled = value;
				}
			}

			public bool Check2Enabled
			{
				get
				{
					return this.CheckBox2.Enabled;
				}

				set
				{
					this.CheckBox2.Enabled = value;
				}
			}

			private bool exclusive;
			public bool Exclusive
			{
				get
				{
					return this.exclusive;
				}

				set
				{
					this.exclusive = value;
				}
			}

			public CustomCheckListBox()
			{
				InitializeComponent();
			}

			protected override void Dispose( bool disposing )
			{
				if( disposing )
				{
					if(components != null)
						components.Dispose();
				}
				
				base.Dispose( disposing );
			}

			/// <summary>
			/// RowText is not a child label; it is drawn after every message 0xf, so a change shows
			/// only on the next repaint.
			/// </summary>
			protected override void WndProc(ref Message m)
			{
				base.WndProc (ref m);

				if(m.Msg == 0xf)
				{
					Graphics gr = this.CreateGraphics();
					gr.DrawString(this.iText, this.Font, new SolidBrush(SystemColors.WindowText), 7, 1);
					gr.Dispose();
				}
			}

			private System.ComponentModel.Container components = null;

			private void InitializeComponent()
			{
				this.CheckBox1 = new CustomCheckBox();
				this.CheckBox2 = new CustomCheckBox();
				this.SuspendLayout();
				// 
				// CheckBox1
				// 
				this.CheckBox1.Checked = false;
				this.CheckBox1.Location = new System.Drawing.Point(217, 2);
				this.CheckBox1.Name = "CheckBox1";
				this.CheckBox1.TabIndex = 1;
				this.CheckBox1.CheckedChanged += new EventHandler(CheckBox1_CheckedChanged);
				// 
				// CheckBox2
				// 
				this.CheckBox2.Checked = false;
				this.CheckBox2.Location = new System.Drawing.Point(264, 2);
				this.CheckBox2.Name = "CheckBox2";
				this.CheckBox2.TabIndex = 2;
				this.CheckBox2.CheckedChanged += new EventHandler(CheckBox2_CheckedChanged);
				// 
				// CustomCheckListBox
				// 
				this.Controls.AddRange(new System.Windows.Forms.Control[] {
																			  this.CheckBox2,
																			  this.CheckBox1});
				this.Name = "CustomCheckListBox";
				this.Size = new System.Drawing.Size(288, 19);
				this.MouseDown += new MouseEventHandler(this.CustomCheckListBox_MouseDown);
				this.ResumeLayout(false);
			}

			private void CustomCheckListBox_MouseDown(object sender, MouseEventArgs e)
			{
				this.Focus();
			}

			/// <summary>
			/// The event is raised before the exclusive clear. Clearing CheckBox2 fires
			/// CheckBox2_CheckedChanged, so checking Pos in exclusive mode can raise a second event
			/// (Neg, false) for the same row.
			/// </summary>
			private void CheckBox1_CheckedChanged(object sender, EventArgs e)
			{
				if(this.checkChanged != null)
					this.checkChanged(new ItemCheckExEventArgs(this.Index, CheckItem.Pos, this.CheckBox1.Checked));

				if(this.exclusive && this.CheckBox1.Checked && this.CheckBox2.Enabled)
					this.CheckBox2.Checked = false;
			}

			private void CheckBox2_CheckedChanged(object sender, EventArgs e)
			{
				if(this.checkChanged != null)
					this.checkChanged(new ItemCheckExEventArgs(this.Index, CheckItem.Neg, this.CheckBox2.Checked));

				if(this.exclusive && this.CheckBox2.Checked && this.CheckBox1.Enabled)
					this.CheckBox1.Checked = false;
			}
		}

		private Panel Items;

		/// <summary>
		/// Set while code changes boxes itself, so CheckListBoxRow_CheckChanged neither propagates
		/// the change nor raises ItemCheck.
		/// </summary>
		private bool exclusive;
		private bool internalCheck;

		public CheckedListBoxPNEx()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Counts every row, including a special row.
		/// </summary>
		public int Count
		{
			get
			{
				return this.Items.Controls.Count;
			}
		}

		/// <summary>
		/// Pushes the value to existing rows; rows added later copy it in AddItem.
		/// </summary>
		public bool Exclusive
		{
			get
			{
				return this.exclusive;
			}

			set
			{
				this.exclusive = value;

				for(int i=0;i<this.Items.Controls.Count;i++)
					((CustomCheckListBox)this.Items.Controls[i]).Exclusive = this.exclusive;
			}
		}

		public void AddItem(string item, int value)
		{
			AddItem(item, value, true, true);
		}

		/// <summary>
		/// Stacks rows vertically: the first at y 7, each next at the previous row's Top+Height, so
		/// with 19 px rows they land at 7, 26, 45.
		/// </summary>
		public void AddItem(string item, int value, bool posEnabled, bool negEnabled)
		{
			CustomCheckListBox row = new CustomCheckListBox();
			row.Exclusive = this.exclusive;
			row.Check1Enabled = posEnabled;
			row.Check2Enabled = negEnabled;
			row.RowText = item;
			row.BackColor = SystemColors.Window;
			int pos = 7;

			if(this.Items.Controls.Count > 0)
				pos = ((CustomCheckListBox)this.Items.Controls[this.Items.Controls.Count-1]).Top + ((CustomCheckListBox)this.Items.Controls[this.Items.Controls.Count-1]).Height;

			row.Location = new System.Drawing.Point(9, pos);
			row.Name = "CustomCheckListBox" + this.Items.Controls.Count;
			row.TabIndex = this.Items.Controls.Count;
			row.Index = this.Items.Controls.Count;
			row.Tag = value;

			// A zero mask makes a row with both boxes locked and switches on special handling for
			// the last row.
			if(value == 0)
			{
				this.special = 1;
				row.Check1Enabled = false;
				row.Check2Enabled = false;
			}

			row.CheckedChanged += new CustomCheckListBoxChangedEventHandler(this.CheckListBoxRow_CheckChanged);
			this.Items.Controls.AddRange(new System.Windows.Forms.Control[] {row});
		}

		public object GetItem(int index)
		{
			return this.Items.Controls[index].Tag;
		}

		/// <summary>
		/// Copies the rows out before clearing so they can be disposed once they have been removed
		/// from the panel.
		/// </summary>
		public void Clear()
		{
			Control[] rows = new Control[this.Items.Controls.Count];
			this.Items.Controls.CopyTo(rows, 0);
			this.Items.Controls.Clear();

			foreach(Control row in rows)
				row.Dispose();

			this.special = 0;
		}

		private void SetItemChecked(int index, CheckItem item, bool check)
		{
			this.internalCheck = true;

			if(item == CheckItem.Pos)
				((CustomCheckListBox)this.Items.Controls[index]).Check1 = check;
			else
				((CustomCheckListBox)this.Items.Controls[index]).Check2 = check;

			this.internalCheck = false;
		}

		private bool GetItemChecked(int index, CheckItem item)
		{
			if(item == CheckItem.Pos)
				return ((CustomCheckListBox)this.Items.Controls[index]).Check1;
			else
				return ((CustomCheckListBox)this.Items.Controls[index]).Check2;
		}
		
		private void SetItemEnabled(int index, CheckItem item, bool enabled)
		{
			if(item == CheckItem.Pos)
				((CustomCheckListBox)this.Items.Controls[index]).Check1Enabled = enabled;
			else
				((CustomCheckListBox)this.Items.Controls[index]).Check2Enabled = enabled;
		}

		private bool GetItemEnabled(int index, CheckItem item)
		{
			if(item == CheckItem.Pos)
				return ((CustomCheckListBox)this.Items.Controls[index]).Check1Enabled;
			else
				return ((CustomCheckListBox)this.Items.Controls[index]).Check2Enabled;
		}

		/// <summary>
		/// Checked but locked rows add nothing. For example, rows with masks 1, 2 and 4 where 1 and
		/// 4 are checked and enabled give 5.
		/// </summary>
		private int GetCheckedValue(CheckItem item)
		{
			int val = 0;

			for(int i=0;i<this.Count;i++)
			{
				int cur = (int)this.Items.Controls[i].Tag;

				if(this.GetItemChecked(i, item) && this.GetItemEnabled(i, item))
					val |= cur;
			}

			return val;
		}

		/// <summary>
		/// A row is checked when all its bits are in val (mask 6 with val 7 yes, mask 8 no). With
		/// enable false, matching rows are also locked and the others unlocked. Otherwise rows
		/// already locked keep their state unless they match.
		/// </summary>
		private void SetCheckedValue(CheckItem item, int val, bool enable)
		{
			this.internalCheck = true;
			int disabled = item == CheckItem.Pos ? this.posDisabled : this.negDisabled;
			int checkedAll = 0;

			// With special set, the last row is skipped here and only receives leftover bits
			// below.
			for(int i=0;i<this.Count-special;i++)
			{
				int cur = (int)this.Items.Controls[i].Tag;
				bool b = (cur & val) == cur;
				bool d = (cur & disabled) == cur;

				// An enabling pass (enable true) writes the state only of matching rows and of
				// rows outside the disabled mask, so locked rows keep their check.
				if(b || !enable || !d)
					this.SetItemChecked(i, item, b);

				if(b)
				{
					checkedAll |= cur;
					this.SetItemEnabled(i, item, enable);
				}
				else if(!enable)
					this.SetItemEnabled(i, item, true);
			}

			// Bits in val that no row covered go to the last row. For example, val 9 over rows 1,
			// 2 and 4 gives checkedAll 1, so the last row's Tag becomes 8 and its box is checked.
			if(this.special != 0 && checkedAll != val)
			{
				CustomCheckListBox specialRow = (CustomCheckListBox)this.Items.Controls[this.Count-1];
				specialRow.Tag = val & ~checkedAll;
				this.SetItemChecked(this.Count-1, item, checkedAll != val);
			}

			this.internalCheck = false;
		}

		/// <summary>
		/// Clears both boxes in every row, including the special one, without propagation or
		/// ItemCheck; Enabled states are left unchanged.
		/// </summary>
		public void Reset()
		{
			internalCheck=true;
			CustomCheckListBox cur;

			for(int i=0;i<this.Count;i++)
			{
				cur = ((CustomCheckListBox)this.Items.Controls[i]);
				cur.Check1 = false;
				cur.Check2 = false;
			}

			internalCheck = false;
		}

		private int pos;
		/// <summary>
		/// The getter recomputes from the boxes on every read, so the cached pos is only the last
		/// value read or set.
		/// </summary>
		public int Pos
		{
			get
			{
				this.pos = this.GetCheckedValue(CheckItem.Pos);
				return this.pos;
			}

			set
			{
				this.pos = value;
				this.SetCheckedValue(CheckItem.Pos, this.pos, true);
			}
		}

		private int neg;
		public int Neg
		{
			get
			{
				this.neg = this.GetCheckedValue(CheckItem.Neg);
				return this.neg;
			}

			set
			{
				this.neg = value;
				this.SetCheckedValue(CheckItem.Neg, this.neg, true);
			}
		}

		private int posDisabled;
		/// <summary>
		/// Checks and locks the Pos boxes of rows whose mask lies within the value, and unlocks the
		/// rest.
		/// </summary>
		public int PosDisabled
		{
			get
			{
				return this.posDisabled;
			}

			set
			{
				this.posDisabled = value;
				this.SetCheckedValue(CheckItem.Pos, this.posDisabled, false);
			}
		}

		private int negDisabled;
		public int NegDisabled
		{
			get
			{
				return this.negDisabled;
			}

			set
			{
				this.negDisabled = value;
				this.SetCheckedValue(CheckItem.Neg, this.negDisabled, false);
			}
		}

		/// <summary>
		/// 1 after a mask-0 row has been added, 0 after Clear; subtracted from Count in the loops.
		/// </summary>
		private int special;

		/// <summary>
		/// Checking a row also checks every row whose mask is a subset of it. For example, with
		/// rows 1, 2, 3 and 4, checking 3 checks 1, 2 and 3. Such rows inside the opposite column's
		/// disabled mask get their opposite box locked. In exclusive mode, rows whose mask contains
		/// the clicked one and whose opposite box is enabled have that box cleared, or checked and
		/// locked if they are in that disabled mask.
		/// </summary>
		private void CheckListBoxRow_CheckChanged(ItemCheckExEventArgs e)
		{
			if(!internalCheck)
			{
				int cur = (int)this.Items.Controls[e.Index].Tag;

				if(e.NewValue)
				{
					CheckItem opposite = e.Check == CheckItem.Pos ? CheckItem.Neg : CheckItem.Pos;
					int disabled = e.Check == CheckItem.Pos ? this.negDisabled : this.posDisabled;

					for(int i=0;i<this.Count-special;i++)
					{
						int val = (int)this.Items.Controls[i].Tag;

						if((cur & val) == val)
						{
							if((val & disabled) == val)
								this.SetItemEnabled(i, opposite, false);
	
							this.SetItemChecked(i, e.Check, true);
						}
						else if(this.exclusive && this.GetItemEnabled(i, opposite) && (cur & val) == cur)
						{
							if((val & disabled) == val)
							{
								this.SetItemChecked(i, opposite, true);
								this.SetItemEnabled(i, opposite, false);
							}
							else
								this.SetItemChecked(i, opposite, false);
						}
					}
				}
				else
				{
					// Unchecking affects rows whose mask contains the cleared row's bits and whose
					// box is enabled, so clearing 1 clears 3 but leaves 2.
					int disabled = e.Check == CheckItem.Pos ? this.posDisabled : this.negDisabled;

					for(int i=0;i<this.Count-special;i++)
					{
						int val = (int)this.Items.Controls[i].Tag;

						if((cur & val) == cur && this.GetItemEnabled(i, e.Check))
						{
							if((val & disabled) == val)
							{
								this.SetItemChecked(e.Index, e.Check, true);
								this.SetItemEnabled(i, e.Check, false);
							}
							else
								this.SetItemChecked(i, e.Check, false);
						}
					}
				}

				// The original event is forwarded unchanged once the related rows have been
				// updated.
				if(this.itemCheck != null)
					this.itemCheck(e);
			}
		}

		private System.ComponentModel.Container components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.Items = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// Items
			// 
			this.Items.AutoScroll = true;
			this.Items.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Items.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Items.Name = "Items";
			this.Items.Size = new System.Drawing.Size(304, 160);
			this.Items.TabIndex = 0;
			// 
			// CheckedListBoxPNEx
			// 
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.Items});
			this.Name = "CheckedListBoxPNEx";
			this.Size = new System.Drawing.Size(304, 160);
			this.ResumeLayout(false);
		}
	}
}
