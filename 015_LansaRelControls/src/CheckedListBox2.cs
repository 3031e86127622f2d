/*
 * An owner-drawn ListBox whose entries are Item objects, each shown as a checked or unchecked
 * bitmap from embedded resources followed by its text, with an optional underlined link span.
 * Check state lives in Item.Checked. Clicks in the left textOffset strip and the Space key toggle
 * it through SetItemChecked, which repaints the row and raises ItemCheck. Return, and
 * double-clicks on the selected row, raise ItemActivate with the selected index. Entries must be
 * Item instances, because drawing and the check accessors cast to it.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using LansaRel.Win32.User;

namespace LansaRel.Controls
{
	public class CheckedListBox2 : ListBox
	{
		public class Item
		{
			/// <summary>
			/// Optional span of Text that is drawn underlined; the default empty LinkArea means no
			/// link.
			/// </summary>
			public string Text;
			public LinkArea LinkArea;
			public bool Checked;
			public object Tag;

			public Item(string text)
			{
				this.Text = text;
			}

			public Item(string text, bool check)
			{
				this.Text = text;
				this.Checked = check;
			}

			public Item(string text, int start, int length)
			{
				this.Text = text;
				this.LinkArea = new LinkArea(start, length);
			}
		}

		private event ItemCheckEventHandler itemCheck;
		public event ItemCheckEventHandler ItemCheck
		{
			add	{ this.itemCheck += value; }
			remove { this.itemCheck -= value; }
		}

		public delegate void ItemActivateEventHandler(object sender, int index);
		private event ItemActivateEventHandler itemActivate;
		public event ItemActivateEventHandler ItemActivate
		{
			add	{ this.itemActivate += value; }
			remove { this.itemActivate -= value; }
		}

		private Image checkedImage;
		private Image unCheckedImage;
		/// <summary>
		/// Width of the check image strip, in pixels: text starts here, and mouse-downs left of it
		/// toggle the check.
		/// </summary>
		private int textOffset = 15;
		private int itemHeight = 15;

		/// <summary>
		/// Scans all items on every read.
		/// </summary>
		public int CheckedItemsCount
		{
			get
			{
				int cnt = 0;

				foreach(Item i in this.Items)
				{
					if(i.Checked)
						cnt++;
				}

				return cnt;
			}
		}

		public CheckedListBox2()
		{
			this.DrawMode = DrawMode.OwnerDrawFixed;
			this.DrawItem += new DrawItemEventHandler(CheckedListBox2_DrawItem);
			this.MouseDown += new MouseEventHandler(CheckedListBox2_MouseDown);
			this.DoubleClick += new EventHandler(CheckedListBox2_DoubleClick);
			this.KeyDown += new KeyEventHandler(CheckedListBox2_KeyDown);

			this.ItemHeight = this.itemHeight;

			checkedImage = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().
				GetManifestResourceStream("LansaRel.Controls.Res.Checked.bmp"));
			
			unCheckedImage = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().
				GetManifestResourceStream("LansaRel.Controls.Res.UnChecked.bmp"));
		}

		private void CheckedListBox2_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Any exception during drawing, such as a non-Item entry, is swallowed, leaving that
			// row partly drawn.
			try 
			{
				if(e.Index != -1)
				{
					Item item = (Item)this.Items[e.Index];
					bool isSelected = (e.State & DrawItemState.Selected) != 0;

					e.DrawBackground();

					if(item.Checked)
						e.Graphics.DrawImage(this.checkedImage, e.Bounds.Left+1, e.Bounds.Top+1);
					else
						e.Graphics.DrawImage(this.unCheckedImage, e.Bounds.Left+1, e.Bounds.Top+1);

					string txt = item.Text;

					// Newlines split the text into the part before, inside and after the link. For
					// "Open file now" with start 5 and length 4, the inserts give "Open \nfile\n
					// now"; the +1 allows for the first inserted newline.
					if(!item.LinkArea.IsEmpty)
					{
						txt = txt.Insert(item.LinkArea.Start, "\n");
						txt = txt.Insert(item.LinkArea.Start + item.LinkArea.Length+1, "\n");
					}

					string[] arr = txt.Split('\n');

					e.Graphics.DrawString(arr[0], e.Font, new SolidBrush(e.ForeColor), e.Bounds.Left + this.textOffset, e.Bounds.Top + 1);

					if(arr.Length > 1)
					{
						// The link is placed after the measured width of the first part and uses
						// the Highlight color unless the row is selected.
						e.Graphics.DrawString(arr[1], new Font(e.Font.FontFamily, e.Font.SizeInPoints, 
							FontStyle.Underline), new SolidBrush(isSelected ? e.ForeColor : SystemColors.Highlight), 
							e.Bounds.Left + this.textOffset + e.Graphics.MeasureString(arr[0], e.Font, this.Width - this.textOffset, StringFormat.GenericDefault).Width, e.Bounds.Top + 1);
					}

					if(arr.Length > 2)
					{
						e.Graphics.DrawString(arr[2], e.Font, new SolidBrush(e.ForeColor), 
							e.Bounds.Left + this.textOffset + e.Graphics.MeasureString(arr[0] + arr[1], e.Font, this.Width - this.textOffset, StringFormat.GenericTypographic).Width, e.Bounds.Top + 1);
					}

					if((e.State & DrawItemState.Focus) != 0)
						e.DrawFocusRectangle();
				}
			}
			catch {}
		}

		public bool GetItemChecked(int index)
		{
			return ((Item)this.Items[index]).Checked;
		}

		/// <summary>
		/// Does nothing when the state is unchanged. Otherwise it raises ItemCheck with the new
		/// state and the opposite state as the current value.
		/// </summary>
		public void SetItemChecked(int index, bool check)
		{
			if(((Item)this.Items[index]).Checked != check)
			{
				((Item)this.Items[index]).Checked = check;
				
				this.Invalidate(this.GetItemRectangle(index));

				if(this.itemCheck != null)
					this.itemCheck(this, new ItemCheckEventArgs(index, check ? CheckState.Checked : CheckState.Unchecked, check ? CheckState.Unchecked : CheckState.Checked));
			}
		}

		/// <summary>
		/// Replaces text and check without raising ItemCheck.
		/// </summary>
		public void SetItemData(int index, string text, bool check)
		{
			Item i = (Item)this.Items[index];
			i.Text = text;
			i.Checked = check;
			this.Invalidate(this.GetItemRectangle(index));
		}

		private void CheckedListBox2_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.X < this.textOffset && this.SelectedIndex != -1)
				this.SetItemChecked(this.SelectedIndex, !this.GetItemChecked(this.SelectedIndex));
		}

		/// <summary>
		/// With nothing selected, the first item is selected, so Space toggles item 0; an empty
		/// list ignores keys.
		/// </summary>
		private void CheckedListBox2_KeyDown(object sender, KeyEventArgs e)
		{
			if(this.SelectedIndex == -1)
			{
				if(this.Items.Count == 0)
					return;

				this.SelectedIndex = 0;
			}
			
			if(e.KeyCode == Keys.Space)
				this.SetItemChecked(this.SelectedIndex, !this.GetItemChecked(this.SelectedIndex));
			
			if(e.KeyCode == Keys.Return && this.itemActivate != null)
				this.itemActivate(this, this.SelectedIndex);
		}

		/// <summary>
		/// Fires only when the cursor lies inside the selected row, so double-clicking empty space
		/// below the items does nothing.
		/// </summary>
		private void CheckedListBox2_DoubleClick(object sender, EventArgs e)
		{
			if(this.SelectedIndex != -1 && this.itemActivate != null)
			{
				Rectangle rc = GetItemRectangle(this.SelectedIndex);

				if(rc.Contains(this.PointToClient(Cursor.Position)))
					this.itemActivate(this, this.SelectedIndex);
			}
		}
	}
}
