/*
 * Shows a two-column property grid in a details-mode ListView and lets the user edit its values in
 * place. Each row's Tag is an Item that holds the value, data type, editor kind and flags.
 * Separator, blank and title rows are drawn by Label and PictureBox overlays laid over their rows.
 * To edit, ShowControlOverItem saves the selected row's index and shown text, blanks the cell, and
 * places one shared editor (text box, date picker or combo box) over it. Return or Esc in the
 * editor sets its Tag and refocuses the list, so ControlLostFocus either commits the text and
 * raises ValueChanged or restores the saved text. Categories are kept in categoriesInfo as
 * row-index ranges that every insert and removal must shift by hand.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using LansaRel.Controls.Utility;
using LansaRel.Win32.User;

namespace LansaRel.Controls
{
	public class PropertyListView : ListView
	{
		#region Event
		/// <summary>
		/// Raised before an editor opens; a handler that sets Cancel keeps the row from being
		/// edited.
		/// </summary>
		public event ChangingEventHandler ValueChanging;
		/// <summary>
		/// Raised after a committed edit changes a cell; the sender is the edited ListViewItem, not
		/// the list.
		/// </summary>
		public event ChangedEventHandler ValueChanged;
		/// <summary>
		/// Raised when a Return or Esc character reaches the list itself, through ListKeyPress and
		/// OnLeaved.
		/// </summary>
		public event LostFocusEventHandler ThisLostFocus;
		/// <summary>
		/// Raised with the Item just before a single-line Edit editor opens, so a handler can fill
		/// Values before they are handed to AutoComplete.
		/// </summary>
		public event PreDefinedValuesRequired OnPreDefinedValuesRequired;
		#endregion

		#region Private Variables
		private System.ComponentModel.IContainer components;
		private ImageList imageList;

		/// <summary>
		/// One instance of each editor serves every row, so only one row can be under edit at a
		/// time.
		/// </summary>
		private PropertyEdit editBoxItem = new PropertyEdit();
		private PropertyDateTime dateTimeItem = new PropertyDateTime();
		private PropertyComboBox comboBoxItem = new PropertyComboBox();
		/// <summary>
		/// Row index and shown cell text saved when an editor opens; the key handlers read the row
		/// from the index, and ControlLostFocus compares with and restores the text.
		/// </summary>
		private int itemUnderControlIndex;
		private string itemUnderControlText;

		/// <summary>
		/// Regular font marks unchanged values and bold marks changed ones, in UpdateValue and
		/// SetItemChanged.
		/// </summary>
		private Font fontTahoma, fontTahomaBold;
		private Color colorActiveCaption2;
		/// <summary>
		/// Holds one CategoryInfo per category that has an id, in row order; their ranges must stay
		/// in step with Items.
		/// </summary>
		private ArrayList categoriesInfo;
		private ArrayList monoScrollBars = new ArrayList();
		/// <summary>
		/// Cached size of row 0; zero means not yet measured. rowWidth is reset to zero when the
		/// header notifications handled in WndProc arrive.
		/// </summary>
		private int rowHeight;
		private int rowWidth;
		private ColumnHeader columnHeaderName;
		private ColumnHeader columnHeaderValue;
		/// <summary>
		/// Helper attached to the edit box's window handle; a new one is made each time an Edit row
		/// is opened.
		/// </summary>
		private AutoComplete autoComplete;
		#endregion

		#region Public Variables
		/// <summary>
		/// When true, row icons use the two "Multi" images, found two places after the single ones
		/// in imageList.
		/// </summary>
		public bool	MultipleDocument;
		/// <summary>
		/// Adds an empty first entry only to editable DropDown lists; a DropDownList never gets one
		/// here.
		/// </summary>
		public bool	AddBlankItemToDropDown = true;
		#endregion

		#region Property
		/// <summary>
		/// Measures the full bounds of row 0 on the first read made while rows exist; with no rows
		/// it stays zero, so the next read tries again.
		/// </summary>
		private int RowWidth
		{
			get
			{
				if (rowWidth == 0) 
				{
					if (Items.Count > 0)
					{
						Rectangle rect = GetItemRect(0, ItemBoundsPortion.Entire);
						rowWidth = rect.Width;
					}
				}

				return rowWidth;
			}
		}
	
		/// <summary>
		/// Reads row 0, so it needs at least one row in the list before it is first read.
		/// </summary>
		private int RowHeight
		{
			get 
			{ 
				if (rowHeight == 0)
				{
					rowHeight = GetItemRect(0).Height;
				}

				return rowHeight;
			}
		}

		/// <summary>
		/// Rows per page less two, used as the PageUp and PageDown step; for example, Height 200
		/// and rowHeight 16 give 200 / 16 - 2 = 10.
		/// </summary>
		private int ItemInPage
		{
			get 
			{ 
				return Height / rowHeight - 2;
			}
		}

		public string PropertyNameText
		{
			get { return columnHeaderName.Text; }
			set { columnHeaderName.Text = value; }
		}

		public string PropertyValueText
		{
			get { return columnHeaderValue.Text; }
			set { columnHeaderValue.Text = value; }
		}

		/// <summary>
		/// Text shown in the value cell of a row whose MultipleValue is set; the constructor gives
		/// it its default.
		/// </summary>
		public string MultipleValueText
		{
			get { return multipleValueText; }
			set { multipleValueText = value; }
		}
		private string multipleValueText;

		/// <summary>
		/// Falls back to its default on first read. SetItemData copies this text and the next three
		/// into the YesNo and TrueFalse drop-down entries, so set them before calling it.
		/// </summary>
		public string YesText
		{
			get
			{
				if(yesText == null)
					yesText = "Yes";
				return yesText;
			}
			set { yesText = value; }
		}
		private string yesText;

		public string NoText
		{
			get
			{
				if(noText == null)
					noText = "No";
				return noText;
			}
			set { noText = value; }
		}
		private string noText;

		public string TrueText
		{
			get
			{
				if(trueText == null)
					trueText = "True";
				return trueText;
			}
			set { trueText = value; }
		}
		private string trueText;

		public string FalseText
		{
			get
			{
				if(falseText == null)
					falseText = "False";
				return falseText;
			}
			set { falseText = value; }
		}
		private string falseText;

		public int PropertyNameWidth
		{
			get { return columnHeaderName.Width; }
			set { columnHeaderName.Width = value; }
		}

		public int PropertyValueWidth
		{
			get { return columnHeaderValue.Width; }
			set { columnHeaderValue.Width = value; }
		}

		/// <summary>
		/// Applies one limit to both the edit box and the combo box; the getter reports the edit
		/// box's limit.
		/// </summary>
		public int ValueMaxLength
		{
			get { return editBoxItem.MaxLength; }
			set { editBoxItem.MaxLength = comboBoxItem.MaxLength = value; }
		}
		#endregion

		/// <summary>
		/// Builds the two columns, the three hidden editors, the icon list and the fonts, and hooks
		/// the list's own key, mouse and focus events.
		/// </summary>
		public PropertyListView() : base()
		{
			components = new System.ComponentModel.Container();
			imageList = new ImageList(components);
			categoriesInfo = new ArrayList();

			columnHeaderName = new ColumnHeader();
			columnHeaderValue = new ColumnHeader();
			Columns.AddRange(new ColumnHeader[] { columnHeaderName, columnHeaderValue });
			FullRowSelect = true;
			HideSelection = false;
			Scrollable = true;
			Name = "listView1";
			MultiSelect = false;
			GridLines = false;
			TabIndex = 0;
			View = View.Details;
			ResizeRedraw = true;
			KeyDown += new KeyEventHandler(ListKeyDown);
			KeyPress += new KeyPressEventHandler(ListKeyPress);
			Click += new EventHandler(ListClick);
			DoubleClick += new EventHandler(ListDoubleClick);
			GotFocus += new EventHandler(ListGotFocus);
			Leave += new EventHandler(ListLeave);
			// Mono scrolls the rows with scroll bars of its own, child windows that send the list no
			// WM_PAINT (Windows has no such fields), so each of their moves places the overlays as a
			// paint does (which needs the top item, none under Mono while the rows are scrolled sideways).
			foreach (string bar in new string[] { "v_scroll", "h_scroll" })
			{
				ScrollBar scrollBar = typeof(ListView).GetField(bar, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(this) as ScrollBar;
				if (scrollBar != null)
				{
					monoScrollBars.Add(scrollBar);
					scrollBar.ValueChanged += delegate
					{
						// OnPaint does not read its message, so an empty one is passed.
						Message m = new Message();
						if (TopItem != null)
							OnPaint(ref m);
						StackChildrenOverItems();
					};
				}
			}

			columnHeaderName.Text = "Property";
			columnHeaderName.Width = 140;
			columnHeaderValue.Text = "Value";
			// Gives the value column the rest of the control's width; a control 300 pixels wide
			// gives 300 - 140 - 25 = 135.
			columnHeaderValue.Width = Width - 140 - 25;
			multipleValueText = "(multiple values)";

			// The editors start hidden and zero-sized; ShowControlOverItem gives them their place
			// and size each time one opens.
			editBoxItem.Size = new Size(0, 0);
			editBoxItem.Location = new Point(0, 0);
			editBoxItem.BorderStyle = BorderStyle.FixedSingle;
			editBoxItem.GotFocus += new EventHandler(ControlGotFocus);
			editBoxItem.LostFocus += new EventHandler(ControlLostFocus);
			editBoxItem.KeyPress += new KeyPressEventHandler(PropertyEditKeyPress);
			editBoxItem.Hide();
			editBoxItem.Text = "";

			dateTimeItem.Size = new Size(0, 0);
			dateTimeItem.Location = new Point(0, 0);
			dateTimeItem.GotFocus += new EventHandler(ControlGotFocus);
			dateTimeItem.LostFocus += new EventHandler(ControlLostFocus);
			dateTimeItem.Format = DateTimePickerFormat.Short;
			dateTimeItem.Hide();
			dateTimeItem.Text = "";

			comboBoxItem.Size = new Size(0, 0);
			comboBoxItem.Location = new Point(0, 0);
			comboBoxItem.GotFocus += new EventHandler(ControlGotFocus);
			comboBoxItem.LostFocus += new EventHandler(ControlLostFocus);
			comboBoxItem.KeyPress += new KeyPressEventHandler(PropertyComboBoxKeyPress);
			comboBoxItem.Hide();
			comboBoxItem.Text = "";

			// As children of the list, the editors are placed in the list's client coordinates,
			// which is what the row bounds use.
			Controls.AddRange(new Control[]{ editBoxItem, comboBoxItem, dateTimeItem});

			SmallImageList = imageList;
			imageList.ImageSize = new Size(16, 16);
			// The load order sets the icon indexes: 0 read-only, 1 editable, 2 and 3 their
			// multi-document forms. AddItem and SetItemReadOnly rely on this order.
			string[] resNames = new string[]{"ReadOnly.ico", "Editable.ico",
												"MultiReadOnly.ico", "MultiEditable.ico"};
			for(int i=0; i<4; i++) {
				Bitmap icon = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(
					"LansaRel.Controls.Res."+resNames[i]));
				imageList.Images.Add(icon);
			}

			fontTahoma = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			fontTahomaBold = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
			colorActiveCaption2 = SystemResource.Colors.ActiveCaption2;
		}

		#region Key
		/// <summary>
		/// Moves the selection only among Item rows, skipping separator rows, and opens the editor
		/// for any other key. With no rows, or with Alt or Ctrl held together with a key that is
		/// not a navigation key, it does nothing.
		/// </summary>
		private void ListKeyDown(object sender, KeyEventArgs e)
		{
			if (Items.Count == 0 || (e.Alt || e.Control) && 
				(e.KeyCode != Keys.Up && e.KeyCode != Keys.Down && e.KeyCode != Keys.Home &&
				e.KeyCode != Keys.End && e.KeyCode != Keys.Prior && e.KeyCode != Keys.Next))
					return;

			try 
			{
				// With nothing selected, the key only selects a row: the focused row if it is an
				// Item, else the first Item row. The key itself is not acted on.
				if (SelectedItems.Count == 0) 
				{
					if (FocusedItem == null)
					{
						int i = 0;
						while (i < Items.Count && ((Item)Items[i].Tag).RowType != RowType.Item) i++;
						if (i < Items.Count) 
						{
							Items[i].Focused = Items[i].Selected = true;
							e.Handled = true;
						}
					}
					else
					{
						if (((Item)Items[FocusedItem.Index].Tag).RowType == RowType.Item)
						{
							Items[FocusedItem.Index].Selected = true;
							e.Handled = true;
						}
					}

					return;
				}
				// MultiSelect is off, so the first selected row is the only one.
				int index = SelectedItems[0].Index; 
				if(e.KeyCode==Keys.Up) 
				{
					// Walks back to the nearest Item row; if there is none, the selection stays.
					// It then scrolls so the row two above the target is visible.
					int i = index - 1;
					while (i >= 0 && ((Item)Items[i].Tag).RowType != RowType.Item) i--;
					if (i != -1) 
					{
						Items[i].Focused = Items[i].Selected = true;
					}
					e.Handled = true;
					EnsureVisible(i - 2);
				} 
				else if(e.KeyCode==Keys.Down) 
				{
					// Walks forward to the nearest Item row; past the end, the current row is
					// reselected.
					int i = index + 1;
					while (i < Items.Count && ((Item)Items[i].Tag).RowType != RowType.Item) i++;
					if (i != Items.Count) 
					{
						Items[i].Focused = Items[i].Selected = true;
					}
					else
					{
						Items[index].Focused = Items[index].Selected = true;
					}
					EnsureVisible(SelectedItems[0].Index+1);
					e.Handled = true;
				} 
				else if (e.KeyCode==Keys.Prior || e.KeyCode == Keys.Home)
				{
					// Home goes to the first Item row. PageUp steps back ItemInPage rows, but not
					// before that first Item row, then moves forward to an Item row. From row 20
					// with a step of 10, it lands on row 10, or on the next Item row if row 10 is
					// a header row.
					int i = 0;
					while (i < Items.Count && ((Item)Items[i].Tag).RowType != RowType.Item) i++;
					if (e.KeyCode == Keys.Prior)
					{
						i = Math.Max(i, index - ItemInPage);
						while (i < Items.Count && ((Item)Items[i].Tag).RowType != RowType.Item) i++;
					}
					if (i != Items.Count) 
					{
						Items[i].Focused = Items[i].Selected = true;
					}
					EnsureVisible(i - 2);
					e.Handled = true;
				}
				else if (e.KeyCode == Keys.Next || e.KeyCode == Keys.End)
				{
					// End goes to the last Item row. PageDown steps ItemInPage rows forward, no
					// further than that last row, then moves back to an Item row.
					int i = Items.Count - 1;
					while (i >= 0 && ((Item)Items[i].Tag).RowType != RowType.Item) i--;
					if (e.KeyCode == Keys.Next)
					{
						i = Math.Min(i, index + ItemInPage);
						while (i >= 0 && ((Item)Items[i].Tag).RowType != RowType.Item) i--;
					}
					if (i != -1) 
					{
						Items[i].Focused = Items[i].Selected = true;
					}
					e.Handled = true;
					EnsureVisible(Math.Min(Items.Count, i + 1));
				}
				else if(e.KeyCode==Keys.Return
						|| e.KeyCode==Keys.F1
						|| e.KeyCode==Keys.Escape
						|| (e.KeyCode>=Keys.F3 && e.KeyCode<=Keys.F24) 
						|| e.KeyCode==Keys.Right
						|| e.KeyCode==Keys.Left
						|| e.KeyCode==Keys.Insert
						|| e.KeyCode==Keys.Delete
						|| e.KeyCode==Keys.Home
						|| e.KeyCode==Keys.End
						|| e.KeyCode==Keys.Next
						|| e.KeyCode==Keys.Prior
						|| e.KeyCode==Keys.Snapshot
						|| e.KeyCode==Keys.Scroll
						|| e.KeyCode==Keys.Pause
						|| e.KeyCode==Keys.ShiftKey 
						|| e.KeyCode==Keys.Menu
						|| e.KeyCode==Keys.ControlKey) return;

				else
				{
					// Any remaining key on an editable Item row opens its editor. ListKeyPress
					// then puts the character of this key press into the editor as its starting
					// text.
					Item propItem = (Item)Items[SelectedItems[0].Index].Tag;
					if(propItem.ReadOnly || propItem.RowType!=RowType.Item) return;

					ShowControlOverItem(e);
					e.Handled = true;
				}
			}
			catch 
			{
			}
		}
	
		/// <summary>
		/// Opens the editor for the selected row unless a ValueChanging handler cancels. The editor
		/// is sized to the value cell and filled according to the row's ControlType.
		/// </summary>
		private void ShowControlOverItem(KeyEventArgs e)
		{
			CancelEventArgs eCancel = new CancelEventArgs();
			OnChanging(this, eCancel);
			if (eCancel.Cancel)
				return;

			// The index and text are saved before the cell is blanked, so ControlLostFocus can put
			// the text back if the edit is not committed.
			itemUnderControlIndex = SelectedItems[0].Index;
			itemUnderControlText = SelectedItems[0].SubItems[1].Text;
			SelectedItems[0].SubItems[1].Text = "";
			ListViewItem lvItem = Items[itemUnderControlIndex];
			Item propItem = (Item)lvItem.Tag;
			// Bar 0 is the horizontal scroll bar, so sx is the on-screen left edge of the value
			// column. A 140-pixel name column scrolled by 30 gives sx 110, and the editor sits at
			// x 113.
			int x = API.GetScrollPos(Handle, 0); int sx = Columns[0].Width - x;

			int top = lvItem.Bounds.Top;
			int width = Columns[1].Width;
			int height = lvItem.Bounds.Height;
			// A multi-value row shows MultipleValueText in its cell, so its stored Value is used
			// to fill the editor instead.
			string val = propItem.MultipleValue ? propItem.Value : itemUnderControlText;

			Control ctrl = null;
			switch (propItem.ControlType)
			{
				case ControlType.Edit:
					editBoxItem.Location = new Point(sx + 3, top);
					editBoxItem.Size = new Size(width - 3, height);
					editBoxItem.Multiline = false;
					editBoxItem.IsNumber = 
						propItem.DataType == DataType.Number;
					ctrl = editBoxItem;
					break;
				case ControlType.Multiline:
					editBoxItem.Location = new Point(sx + 3, top);
					// The multiline editor reaches 100 pixels below the row, over the rows beneath
					// it, and gets a vertical scroll bar.
					editBoxItem.Size = new Size(width - 3, height + 100);
					editBoxItem.ScrollBars = ScrollBars.Vertical;
					editBoxItem.Multiline = true;
					editBoxItem.IsNumber = 
						propItem.DataType == DataType.Number;
					ctrl = editBoxItem;
					break;
				case ControlType.DateTime:
					dateTimeItem.Location = new Point(sx + 3, top);
					dateTimeItem.Size = new Size(width - 3, height);
					try
					{
						// Date values are stored as file-time ticks in a string; a value that does
						// not convert opens the picker at the current time.
						DateTime tm = DateTime.FromFileTime(Convert.ToInt64(propItem.Value));
						dateTimeItem.Value = tm;
					}
					catch
					{
						dateTimeItem.Value = DateTime.Now;
					}
					ctrl = dateTimeItem;
					break;
				case ControlType.DropDown:
				case ControlType.DropDownList:
					comboBoxItem.DropDownStyle = 
						propItem.ControlType == ControlType.DropDown
							? ComboBoxStyle.DropDown
							: ComboBoxStyle.DropDownList;
					comboBoxItem.Location = new Point(sx + 3, top);
					comboBoxItem.Size = new Size(width - 3, height + 200);
					comboBoxItem.Items.Clear();
					if (propItem.ControlType == ControlType.DropDown && AddBlankItemToDropDown) comboBoxItem.Items.Add("");
					foreach (string val2 in propItem.Values) comboBoxItem.Items.Add(val2);
					// Selects the entry that matches the current text exactly, else the first
					// entry, which is the blank one when AddBlankItemToDropDown added it.
					comboBoxItem.SelectedIndex = comboBoxItem.FindStringExact(val);
					if (comboBoxItem.SelectedIndex == -1 && comboBoxItem.Items.Count > 0) 
						comboBoxItem.SelectedIndex = 0;
					// Digit filtering applies only to an editable DropDown with Number data, since
					// a DropDownList takes no typed text.
					comboBoxItem.IsNumber =
						propItem.ControlType == ControlType.DropDown &&
						propItem.DataType == DataType.Number;
					ctrl = comboBoxItem;
					break;
			}

			// Only single-line Edit rows get autocomplete, built from the row's Values after
			// handlers of OnPreDefinedValuesRequired have run.
			if (propItem.ControlType == ControlType.Edit) 
			{
				if(OnPreDefinedValuesRequired != null)
					OnPreDefinedValuesRequired(propItem);
				autoComplete = new AutoComplete(ctrl.Handle, propItem.Values);
			}

			// Text editors and the date picker start empty. F2, which clicks also send, fills them
			// with the current value and selects all of it; any other key leaves them for
			// ListKeyPress to fill with the typed character.
			if (propItem.ControlType == ControlType.Edit 
				|| propItem.ControlType == ControlType.DateTime
				|| propItem.ControlType == ControlType.Multiline) 
			{
				ctrl.Text = "";
				if (e.KeyCode == Keys.F2) 
				{
					try 
					{
						ctrl.Text = val;
					}
					catch
					{}
					if (ctrl is TextBox)
						((TextBox) ctrl).SelectAll();
				}
			}
			// Focus is set last, so ControlGotFocus resets the editor's Tag to None after the
			// editor is placed and stacked.
			ctrl.Show();
			ctrl.BringToFront();
			StackChildrenOverItems();
			ctrl.Focus();
		}

		// Mono stacks a shown or raised child under the list's own item area, a child window
		// there; the list's WM_SHOWWINDOW stacks its children over it, as Windows draws them, and
		// Mono's scroll bars go back over the children, as Windows draws its own outside them.
		private void StackChildrenOverItems()
		{
			// Sent straight to base.WndProc, so the WndProc override of this class does not see
			// it.
			Message m = Message.Create(Handle, 0x18, (IntPtr)1, IntPtr.Zero);
			base.WndProc(ref m);
			// monoScrollBars is filled only where the reflected fields exist; otherwise the loop
			// does nothing.
			foreach (ScrollBar scrollBar in monoScrollBars)
				typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("SetZOrder", BindingFlags.NonPublic | BindingFlags.Static)
					.Invoke(null, new object[] { scrollBar.Handle, IntPtr.Zero, true, false });
		}

		// Mono shows the item area over the overlays when the list is shown with its parent.
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
				StackChildrenOverItems();
		}

		/// <summary>
		/// Return or Esc raises ThisLostFocus. Then both editors are cleared, and a character the
		/// row accepts becomes their text, with the caret after it. Backspace (8) leaves them
		/// empty, and Number rows accept only Char.IsNumber characters. Handled stops the list from
		/// acting on the character itself.
		/// </summary>
		private void ListKeyPress(object sender, KeyPressEventArgs e) 
		{
			try
			{
				if(e.KeyChar=='\r' || e.KeyChar==(char)27) 
				{
					OnLeaved(e);
				}
		
				editBoxItem.Text = comboBoxItem.Text = "";
				Item propItem = (Item)Items[itemUnderControlIndex].Tag;
				if( e.KeyChar!=(char)8 && propItem.RowType == RowType.Item && !propItem.ReadOnly
					&& (propItem.DataType!=DataType.Number || Char.IsNumber(e.KeyChar))) 
				{
					editBoxItem.Text = comboBoxItem.Text = e.KeyChar.ToString();
					editBoxItem.Select(editBoxItem.Text.Length, 0);
					comboBoxItem.Select(comboBoxItem.Text.Length, 0);
				}
				e.Handled = true;
			} 
			catch 
			{ 
			}
		}

		/// <summary>
		/// Return or Esc is recorded in the combo box's Tag before the list takes focus, so
		/// ControlLostFocus knows whether to commit or discard.
		/// </summary>
		private void PropertyComboBoxKeyPress(object sender, KeyPressEventArgs e) 
		{
			if(e.KeyChar=='\r') 
			{
				comboBoxItem.Tag = Keys.Return;
				Focus();
				return;
			} 
			else if(e.KeyChar==(char)27) 
			{
				comboBoxItem.Tag = Keys.Cancel;
				Focus();
				return;
			} 
			else if(((Item)Items[itemUnderControlIndex].Tag).DataType == DataType.Number) 
			{
				// For Number rows, other printable characters are refused, while control
				// characters such as Backspace pass.
				if(!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar)) 
				{
					e.Handled = true;
				} 
				else if(Char.IsDigit(e.KeyChar)) 
				{
					try 
					{
						// A digit is checked by building the text it would produce and parsing it
						// as a long. Text "12" with "2" selected and "5" typed gives "15", which
						// is accepted; a result beyond the long range is refused.
						string num = comboBoxItem.Text.Remove(comboBoxItem.SelectionStart, 
							comboBoxItem.SelectionLength);
						num = num.Insert(comboBoxItem.SelectionStart, new String(e.KeyChar, 1));
						if(num!="") long.Parse(num);
					}
					catch 
					{
						e.Handled = true; 
					}
				}
			}
		}

		/// <summary>
		/// Same digit check as the combo box, for the edit box; its Return and Esc are handled in
		/// PropertyEdit.WndProc.
		/// </summary>
		private void PropertyEditKeyPress(object sender, KeyPressEventArgs e) 
		{
			if(((Item)Items[itemUnderControlIndex].Tag).DataType == DataType.Number) 
			{
				if(!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar)) 
				{
					e.Handled = true;
				} 
				else if(Char.IsDigit(e.KeyChar)) 
				{
					try 
					{
						string num = editBoxItem.Text.Remove(editBoxItem.SelectionStart, 
							editBoxItem.SelectionLength);
						num = num.Insert(editBoxItem.SelectionStart, new String(e.KeyChar, 1));
						if(num!="") long.Parse(num);
					}
					catch 
					{
						e.Handled = true; 
					}
				}
			}
		}
		#endregion

		#region Control's events
		/// <summary>
		/// Resets the Tag each time an editor gains focus, so a Return or Cancel from an earlier
		/// edit does not carry over.
		/// </summary>
		private void ControlGotFocus(object sender, EventArgs e)
		{
			((Control)sender).Tag = System.Windows.Forms.Keys.None;
		}

		/// <summary>
		/// Decides whether the edit is kept when an editor loses focus. Esc always discards it.
		/// Otherwise the edit is kept on Return, or on any other way of leaving unless the row
		/// showed MultipleValueText and the editor is still empty. A kept value that differs from
		/// the saved text is committed; in every other case the saved text is put back.
		/// </summary>
		private void ControlLostFocus(object sender, EventArgs e)
		{
			// Reselects the edited row first, so SelectedItems[0] below is that row.
			Items[itemUnderControlIndex].Focused = Items[itemUnderControlIndex].Selected = true;
			Control ctrl = (Control)sender;
			ListViewItem lvItem = (ListViewItem)Items[itemUnderControlIndex];
			Item item = (Item)lvItem.Tag;
			ListViewItem lvItemSelected = SelectedItems[0];
			bool itemChanged = false;
			if((ctrl.Tag!=null && (Keys)ctrl.Tag!=Keys.Cancel) && (((Keys)ctrl.Tag==Keys.Return)
				|| !item.MultipleValue || itemUnderControlText!=MultipleValueText || ctrl.Text!="")) 
			{
				string val = ctrl.Text;
				if(item.DataType==DataType.DateTime)
				{
					DateTime dt = ((DateTimePicker)ctrl).Value;
					// The picker's value is shown in the general short date-and-time form, as
					// UpdateValue shows it.
					val = dt.ToString("g");
				}
				if(itemUnderControlText!=val) 
				{
					SetItemChanged(lvItemSelected.Index, true);
					item.MultipleValue = false;
					lvItem.SubItems[1].Text = val;
					// Only date rows get Item.Value updated here; for other types the cell text is
					// the new value, and GetItemValue reads it from there.
					if(item.DataType==DataType.DateTime)
						item.Value = ((DateTimePicker)ctrl).Value.ToFileTime().ToString();
					OnChanged(lvItem, System.EventArgs.Empty);
					itemChanged = true;
				}
			}
			if(!itemChanged)
				lvItem.SubItems[1].Text = itemUnderControlText;

		}

		/// <summary>
		/// Rebuilds a row's display from its Item. A multi-value row shows MultipleValueText in
		/// grey, a date shows its file-time value in short form (or nothing if it does not
		/// convert), a changed value is bold, and a mandatory name ends in " *".
		/// </summary>
		private void UpdateValue(ListViewItem lvItem)
		{
			Item item = (Item)lvItem.Tag;
			string val = item.Value;
			if (item.MultipleValue) {
				val = MultipleValueText;
			} else if (item.DataType == DataType.DateTime && val != "") {
				try 
				{
					val = DateTime.FromFileTime(Convert.ToInt64(item.Value)).ToString("g");
				}
				catch
				{
					val = "";
				}
			}

			lvItem.SubItems[1].Text = val;
			lvItem.SubItems[1].Font = item.Changed ? fontTahomaBold : fontTahoma;
			lvItem.SubItems[1].ForeColor = lvItem.ForeColor;
			// Sub-item font and colour apply only while UseItemStyleForSubItems is false, so it is
			// turned off for changed or multi-value rows.
			lvItem.UseItemStyleForSubItems = !item.MultipleValue && !item.Changed;
			if (item.MultipleValue)
				lvItem.SubItems[1].ForeColor = SystemColors.ControlDark;
			lvItem.Text = item.Mandatory ? item.Name + " *" : item.Name;
		}
		#endregion
		
		#region Create PropertyListView
		/// <summary>
		/// Model of one row. Item rows carry a value and an editor kind. Separator and title rows
		/// come from the internal constructor and are read-only, with ControlType None.
		/// </summary>
		public class Item 
		{
			public string Name;
			public string Value;
			public ArrayList Values;
			public RowType RowType;
			public ControlType ControlType;
			public DataType DataType;
			public bool ReadOnly;
			public bool Changed;
			public bool MultipleValue;
			public bool Mandatory;
			/// <summary>
			/// For Item rows, a caller-chosen key that GetItem compares as a string; for the other
			/// rows, the overlay control drawn over that row.
			/// </summary>
			public object Tag;

			public Item(string name, string value, DataType dataType, ControlType controlType, bool readOnly, bool multipleValue) 
			{
				Name = name;
				Value = value;
				RowType = RowType.Item;
				ControlType = controlType;
				DataType = dataType;
				ReadOnly = readOnly;
				MultipleValue = multipleValue;
			}

			/// <summary>
			/// Drop-down form: editable gives a DropDown that accepts typed text, otherwise a
			/// DropDownList restricted to Values.
			/// </summary>
			public Item(string name, string value, ArrayList values, DataType dataType, bool editable, bool multipleValue) 
			{
				Name = name;
				Value = value;
				Values = values;
				RowType = RowType.Item;
				ControlType = editable ? ControlType.DropDown : ControlType.DropDownList;
				DataType = dataType;
				MultipleValue = multipleValue;
			}

			/// <summary>
			/// Plain text edited in a single-line box.
			/// </summary>
			public Item(string name, string value) 
			{
				Name = name;
				Value = value;
				RowType = RowType.Item;
				ControlType = ControlType.Edit;
				DataType = DataType.Text;
			}

			internal Item(string name, RowType rowType) 
			{
				Name = name;
				Value = "";
				RowType = rowType;
				ControlType = ControlType.None;
				DataType = DataType.Text;
				ReadOnly = true;
			}
		}

		/// <summary>
		/// Text box editor. WM_KEYDOWN (0x100) with Return (13) or Esc (27) sets Tag and moves
		/// focus to the list, which triggers ControlLostFocus. WM_PASTE (0x302) on a number field
		/// is dropped, by returning before base.WndProc, when the pasted result does not parse as a
		/// long.
		/// </summary>
		private class PropertyEdit : TextBox 
		{
			public bool IsNumber;

			protected override void WndProc(ref Message m) 
			{
				string num;
				switch(m.Msg) 
				{
					case 0x100: //WM_KEYDOWN 
						if((int)m.WParam==13) //Return
						{
							Tag = Keys.Return;
							Parent.Focus();
						} 
						else if((int)m.WParam==27) //Esc
						{
							Tag = Keys.Cancel;
							Parent.Focus();
						}
						break;
					case 0x302: //WM_PASTE
						try 
						{
							if(IsNumber) 
							{
								num = Text.Remove(SelectionStart, SelectionLength);
								if(Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
									num = num.Insert(SelectionStart, Clipboard.GetDataObject().GetData(DataFormats.Text).ToString());
								if(num!="") long.Parse(num);
							}
						}
						catch 
						{
							return; 
						}
						break;
				}
				base.WndProc (ref m);
			}
		}

		/// <summary>
		/// Date editor that takes only the Return and Esc handling, since it has no typed text to
		/// check.
		/// </summary>
		private class PropertyDateTime : DateTimePicker
		{
			protected override void WndProc(ref Message m) 
			{
				switch(m.Msg) 
				{
					case 0x100: //WM_KEYDOWN 
						if((int)m.WParam==13) //Return
						{
							Tag = Keys.Return;
							Parent.Focus();
						} 
						else if((int)m.WParam==27) //Esc
						{
							Tag = Keys.Cancel;
							Parent.Focus();
						}
						break;
				}
				base.WndProc (ref m);
			}
		}

		/// <summary>
		/// Combo box editor with the same Return, Esc and numeric paste handling as PropertyEdit.
		/// </summary>
		private class PropertyComboBox : ComboBox 
		{
			public bool IsNumber;

			protected override void WndProc(ref Message m) 
			{
				string num;
				switch(m.Msg) 
				{
					case 0x100: //WM_KEYDOWN 
						if((int)m.WParam==13) //Return
						{
							Tag = Keys.Return;
							Parent.Focus();
						} 
						else if((int)m.WParam==27) //Esc
						{
							Tag = Keys.Cancel;
							Parent.Focus();
						}
						break;
					case 0x302: //WM_PASTE
						try 
						{
							if(IsNumber) 
							{
								num = Text.Remove(SelectionStart, SelectionLength);
								if(Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
									num = num.Insert(SelectionStart, Clipboard.GetDataObject().GetData(DataFormats.Text).ToString());
								if(num!="") long.Parse(num);
							}
						}
						catch 
						{
							return; 
						}
						break;
				}
				base.WndProc (ref m);
			}
		}

		/// <summary>
		/// Range of rows owned by one category, FirstItemIndex inclusive to LastItemIndex
		/// exclusive, header rows included. CategoryItemCount is the number of header rows, and
		/// Controls holds their overlays.
		/// </summary>
		public class CategoryInfo 
		{
			public string ID;
			public int CategoryItemCount;
			public int FirstItemIndex;
			public int LastItemIndex;
			public ArrayList Controls;

			public int ItemCount 
			{
				// Counts every row in the range, header rows and property rows together.
				get { return LastItemIndex - FirstItemIndex; }
			}

			public CategoryInfo(string id) 
			{
				ID = id;
				Controls = new ArrayList();
			}

			public CategoryInfo(string id, int firstItemIdx, int lastItemIdx) 
			{
				ID = id;
				FirstItemIndex = firstItemIdx;
				LastItemIndex = lastItemIdx;
				Controls = new ArrayList();
			}
		}

		/// <summary>
		/// Only Item rows are selectable and editable; the other kinds are display rows with an
		/// overlay control.
		/// </summary>
		public enum RowType 
		{
			Line,
			BlankLine,
			TitleLine,
			Item
		}

		public enum ControlType 
		{
			None,
			Edit,
			Multiline,
			DateTime,
			DropDown,
			DropDownList
		}

		public enum DataType
		{
			Text,
			Number,
			DateTime,
			YesNo,
			TrueFalse,
			Memo
		}

		#region Item's functions
		/// <summary>
		/// Finds the first Item row whose Tag equals the given key as a string; a null key finds
		/// nothing.
		/// </summary>
		public ListViewItem GetItem(object tag) 
		{
			if (tag != null) 
			{
				foreach (ListViewItem lvItem in Items) 
				{
					Item propItem = (Item)lvItem.Tag;
					if (propItem.RowType == RowType.Item && (string)propItem.Tag == (string)tag) 
					{
						return lvItem;
					}
				}
			}
			return null;
		}

		public void AddItem(Item propListViewItem) 
		{
			AddItem(propListViewItem, null);
		}

		public void AddItem(Item propListViewItem, string categoryId) 
		{
			AddItem(propListViewItem, categoryId, -1);
		}

		/// <summary>
		/// With no category, the row goes at the end, or at itemPos capped at the row count. In a
		/// category, it goes before the category's last row, which for a named category is the
		/// trailing blank row.
		/// </summary>
		public void AddItem(Item propListViewItem, string categoryId, int itemPos) 
		{
			int idx = GetCategoryInfoIdx(categoryId);
			int nextIdx = idx == -1 ? Items.Count : ((CategoryInfo)categoriesInfo[idx]).LastItemIndex - 1;
			if (itemPos != -1) 
			{
				if (idx == -1) 
				{
					nextIdx = Math.Min(itemPos, Items.Count);
				} 
				else 
				{
					CategoryInfo ci = (CategoryInfo)categoriesInfo[idx];
					// A category at rows 0 to 3 with three header rows and itemPos 0 gives 0 + 3 +
					// 0 - 1 = 2, the first slot after its title and line rows, capped at
					// LastItemIndex - 1.
					nextIdx = Math.Min(ci.FirstItemIndex + ci.CategoryItemCount + itemPos - 1, ci.LastItemIndex - 1);
				}
			}

			ListViewItem lvItem = new ListViewItem(propListViewItem.Name);
			lvItem.SubItems.Add("");
			lvItem.Tag = propListViewItem;
			UpdateValue(lvItem);

			Items.Insert(nextIdx, lvItem);
			if (idx != -1) 
			{
				// The category's own end moves by one, and every later category moves its start
				// and end by one.
				for (int i = idx; i < categoriesInfo.Count; i++) 
				{
					if (i > idx) 
					{
						++((CategoryInfo)categoriesInfo[i]).FirstItemIndex; 
					}
					++((CategoryInfo)categoriesInfo[i]).LastItemIndex;
				}
			}
			if (propListViewItem.RowType == RowType.Item) 
			{
				lvItem.ImageIndex = propListViewItem.ReadOnly ? 0 : 1;
				if(MultipleDocument) lvItem.ImageIndex += 2;
			}
		}

		/// <summary>
		/// Returns the position of the first category with the given id, or -1. Categories without
		/// an id are never stored, so null finds none.
		/// </summary>
		private int GetCategoryInfoIdx(string id) 
		{
			for (int i = 0; i < categoriesInfo.Count; i++) 
			{
				if (((CategoryInfo) categoriesInfo[i]).ID == id)
					return i;
			}
			return -1;
		}

		public void AddCategory(string name) 
		{
			AddCategory(name, null);
		}

		public void AddCategory(string name, string id) 
		{
			AddCategory(name, id, -1);
		}

		/// <summary>
		/// Inserts the header rows at the start of the category now at index, or at the end. An
		/// unnamed category gets a leading blank row when rows already exist, then a title and a
		/// line. A named one gets a title, a line and a trailing blank row.
		/// </summary>
		public void AddCategory(string name, string id, int index) 
		{
			if (index < 0 || index > categoriesInfo.Count)
				index = categoriesInfo.Count;

			int pos = Items.Count;
			if (index < categoriesInfo.Count)
				pos = ((CategoryInfo)categoriesInfo[index]).FirstItemIndex;

			CategoryInfo ci = new CategoryInfo(id);
			ci.FirstItemIndex = pos;
			if (id == null && Items.Count > 0)
				AddLine(RowType.BlankLine, "", ci, pos++);
			AddLine(RowType.TitleLine, name, ci, pos++);
			AddLine(RowType.Line, "", ci, pos++);
			if (id != null) 
				AddLine(RowType.BlankLine, "", ci, pos++);
			ci.LastItemIndex = pos;
			ci.CategoryItemCount = ci.LastItemIndex - ci.FirstItemIndex;
			// Only named categories are recorded. Later ones shift by the new rows: with A at 0 to
			// 5 and B at 5 to 9, inserting C at index 1 puts C at 5 to 8 and moves B to 8 to 12.
			if (ci.ID != null) 
			{
				categoriesInfo.Insert(index, ci);
				for (int i = index + 1; i < categoriesInfo.Count; i++) 
				{
					((CategoryInfo)categoriesInfo[i]).FirstItemIndex += ci.ItemCount;
					((CategoryInfo)categoriesInfo[i]).LastItemIndex += ci.ItemCount;
				}
			}
		}

		/// <summary>
		/// Counts property rows only: a range of 0 to 5 with three header rows gives 2. An unknown
		/// id gives -1.
		/// </summary>
		public int GetCategoryItemsCount(string categoryId) 
		{
			int count = -1;
			int idx = GetCategoryInfoIdx(categoryId);
			if (idx != -1) 
			{
				CategoryInfo ci = (CategoryInfo) categoriesInfo[idx];
				count = ci.LastItemIndex - ci.FirstItemIndex - ci.CategoryItemCount;
			}
			return count;
		}

		/// <summary>
		/// Returns every row in the range, header rows included, or null for an unknown id.
		/// </summary>
		public ArrayList GetCategoryItems(string categoryId) 
		{
			ArrayList items = null;
			int idx = GetCategoryInfoIdx(categoryId);
			if (idx != -1) 
			{
				CategoryInfo ci = (CategoryInfo) categoriesInfo[idx];
				items = new ArrayList();
				for (int i = ci.FirstItemIndex; i < ci.LastItemIndex; i++)
					items.Add(Items[i]);
			}
			return items;
		}

		public void RemoveItem(object tag) 
		{
			RemoveItem(null, tag);
		}

		/// <summary>
		/// Finds the row by tag anywhere in the list, then shifts the ranges of the category named
		/// by categoryId and of those after it. A null id shifts nothing.
		/// </summary>
		public void RemoveItem(string categoryId, object tag) 
		{
			ListViewItem lvItem = GetItem(tag);
			if (lvItem != null) 
			{
				Items.RemoveAt(lvItem.Index);
				int idx = GetCategoryInfoIdx(categoryId);
				if (idx != -1) 
				{
					for (int i = idx; i < categoriesInfo.Count; i++) 
					{
						if (i > idx) 
						{
							--((CategoryInfo)categoriesInfo[i]).FirstItemIndex;
						}
						--((CategoryInfo)categoriesInfo[i]).LastItemIndex;
					}
				}
			}
		}

		/// <summary>
		/// Hides and detaches the category's overlays. When removeItems is set, it removes the
		/// range by deleting at FirstItemIndex repeatedly, since each removal pulls the next row
		/// into that slot.
		/// </summary>
		public void RemoveCategory(string id, bool removeItems) 
		{
			int idx = GetCategoryInfoIdx(id);
			if (idx != -1) 
			{
				CategoryInfo ci = (CategoryInfo)categoriesInfo[idx];
				foreach (Control ctrl in ci.Controls) 
				{
					ctrl.Visible = false; 
					this.Controls.Remove(ctrl);
				}
				if (removeItems) 
				{
					for (int i = ci.FirstItemIndex; i < ci.LastItemIndex; i++)
						Items.RemoveAt(ci.FirstItemIndex);
				}
				for (int i = idx + 1; i < categoriesInfo.Count; i++) 
				{
					((CategoryInfo) categoriesInfo[i]).FirstItemIndex -= ci.ItemCount;
					((CategoryInfo) categoriesInfo[i]).LastItemIndex -= ci.ItemCount;
				}
				categoriesInfo.Remove(ci);
			}
		}

		/// <summary>
		/// Appends a display row at the end of the list.
		/// </summary>
		public void AddLine(RowType rowType, string text) 
		{
			AddLine(rowType, text, null, Items.Count);
		}

		/// <summary>
		/// Also appends at the end of the list; for a known category, the overlay goes into its
		/// Controls, so RemoveCategory removes it.
		/// </summary>
		public void AddLine(RowType rowType, string text, string categoryId) 
		{
			int idx = GetCategoryInfoIdx(categoryId);
			AddLine(rowType, text, idx == -1 ? null : (CategoryInfo)categoriesInfo[idx], Items.Count);
		}

		/// <summary>
		/// Inserts a display row at pos, with its overlay: a Label for titles and a PictureBox for
		/// the others. The Item's Tag holds the overlay, which lets OnPaint place it.
		/// </summary>
		private void AddLine(RowType rowType, string text, CategoryInfo ci, int pos) 
		{
			Control ctrl = null;

			if (rowType == RowType.TitleLine) 
			{
				ctrl = new Label();
			} 
			else 
			{
				ctrl = new PictureBox();
			}
			ctrl.Size = new Size(0, 0);
			ctrl.Location = new Point(0, 0);
			ctrl.Visible = false;

			this.Controls.AddRange(new Control[]{ ctrl });
			if (ci != null) 
			{
				ci.Controls.Add(ctrl);
			}
			// A title row's own cell text is empty; its Label shows the text in bold, indented by
			// four spaces.
			Item propItem = new Item(rowType == RowType.TitleLine ? "" : text, rowType);
			propItem.Tag = ctrl;
			ListViewItem lvItem = new ListViewItem(propItem.Name);
			lvItem.Tag = propItem;
			Items.Insert(pos, lvItem);
			// RowWidth and RowHeight read row 0, so they can only be measured after the insert
			// above has added a row.
			// Mono lays out no row between BeginUpdate and EndUpdate, so it is measured with one,
			// and a row that its last layout does not hold is laid out before its top is read.
			if (RowHeight == 0) { EndUpdate(); BeginUpdate(); }
			ctrl.Size = new Size(RowWidth, RowHeight);
			int top;
			// The first position is taken from the last row; OnPaint moves each overlay to its own
			// row on the next paint.
			try { top = GetItemRect(Items.Count - 1).Top; }
			catch (IndexOutOfRangeException) { EndUpdate(); BeginUpdate(); top = GetItemRect(Items.Count - 1).Top; }

			if (rowType == RowType.TitleLine) 
			{
				ctrl.Font = fontTahomaBold;
				((Label)ctrl).TextAlign = ContentAlignment.BottomLeft;
				ctrl.Text = "    " + text;
			} 
			else 
			{
				Bitmap bitmap = new Bitmap(RowWidth, RowHeight);
				// A Line row draws a 1-pixel gradient from the caption colour to the window colour
				// across Width - 30. A BlankLine bitmap stays empty, and white is made transparent
				// in both.
				if(rowType == RowType.Line) 
				{
					Graphics g = Graphics.FromImage(bitmap);
					Rectangle rectangle = new Rectangle(0, 0, Width - 30, 1);
					LinearGradientBrush gb = new LinearGradientBrush(rectangle, 
						colorActiveCaption2, SystemColors.Window, LinearGradientMode.Horizontal);
					g.FillRectangle(gb, rectangle);
				}
				bitmap.MakeTransparent(Color.White);
				((PictureBox)ctrl).Image = bitmap;
			}
			ctrl.Location = new Point(0, top);
			ctrl.Visible = true;
			ctrl.BringToFront();
		}

		/// <summary>
		/// Stores the value and redraws the cell; the Changed flag is left as it is.
		/// </summary>
		public void SetItemValue(int Index, string propertyValue) 
		{
			((Item)Items[Index].Tag).Value = propertyValue;
			UpdateValue(Items[Index]);
		}
		#endregion

		#region ListView's events
		private void ListClick(object sender, System.EventArgs e)
		{
			ActivateValueColumn(true);
		}

		private void ListDoubleClick(object sender, System.EventArgs e)
		{
			ActivateValueColumn(false);
		}

		/// <summary>
		/// A single click opens the editor only when the pointer is right of the name column,
		/// allowing for horizontal scroll; a double click opens it anywhere on the row. F2 makes
		/// the editor start with the current value.
		/// </summary>
		private void ActivateValueColumn(bool checkPos) 
		{
			Point ptMouse = PointToClient(Cursor.Position);
			ListViewItem lvItem = GetItemAt(ptMouse.X, ptMouse.Y);
			if (lvItem != null) {
				lvItem.Selected = true;
				int x = API.GetScrollPos(Handle, 0);
				Item item = (Item)lvItem.Tag;
				if (item.RowType == RowType.Item && !item.ReadOnly && (!checkPos || ptMouse.X > Columns[0].Width - x)) {
					ShowControlOverItem(new KeyEventArgs(Keys.F2));
				}
			}
		}

		/// <summary>
		/// Clears the Changed mark on every Item row, which returns their values to the regular
		/// font.
		/// </summary>
		public void Reset() 
		{
			foreach (ListViewItem lvItem in Items) 
			{
				if (((Item)lvItem.Tag).RowType == RowType.Item) {
					SetItemChanged(lvItem.Index, false);
				}
			}
		}

		protected virtual void OnLeaved(KeyPressEventArgs e)
		{
			if (ThisLostFocus != null)
				ThisLostFocus(this, e);
		}

		protected virtual void OnChanging(object sender, CancelEventArgs e)
		{
			if (ValueChanging != null)
				ValueChanging(sender, e);
		}

		protected virtual void OnChanged(object sender, EventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(sender, e);
		}

		/// <summary>
		/// Selects the focused row, or row 2 when none is focused: the first property row's place
		/// after a first category's title and line. It then hides the editors, whose LostFocus has
		/// already run.
		/// </summary>
		private void ListGotFocus(object sender, System.EventArgs e)
		{
			int firstItem = 2;
			if(FocusedItem!=null)
				firstItem = FocusedItem.Index;
			if(Items.Count>firstItem)
				Items[firstItem].Focused = Items[firstItem].Selected = true; 
			editBoxItem.Hide();
			comboBoxItem.Hide();
			dateTimeItem.Hide();
		}

		public void ClearItems() 
		{
			// Exact type names match only the overlays, so the editor subclasses stay. i-- makes
			// up for the shift after each RemoveAt.
			for (int i = 0; i < Controls.Count; i++) 
			{
				if (Controls[i].GetType().ToString() == "System.Windows.Forms.PictureBox" ||
					Controls[i].GetType().ToString() == "System.Windows.Forms.Label") 
				{
					Controls.RemoveAt(i--);
				}
			}
			Items.Clear();
			categoriesInfo.Clear();
		}

		/// <summary>
		/// Hides the overlays of rows above TopItem and moves every other overlay to its row's
		/// rectangle.
		/// </summary>
		private bool OnPaint(ref Message m)
		{
			foreach(ListViewItem lvItem in Items)
			{
				Item item = (Item)lvItem.Tag;
				if(item.RowType!=RowType.Item)
				{
					((Control)item.Tag).Visible = lvItem.Index >= TopItem.Index;
					((Control)item.Tag).Location =	GetItemRect(lvItem.Index).Location;
				}
			}
			return false;
		}

		protected override void WndProc(ref Message m)
		{
			try 
			{
				switch (m.Msg) 
				{
					// Overlays are placed before the list paints.
					case 0xF: //WM_PAINT
						OnPaint(ref m);
						base.WndProc (ref m);
						return;
					case 0x4E: //WM_NOTIFY:
						// Reads the code field of the NMHDR header, which follows two
						// pointer-sized fields.
						int code = Marshal.ReadInt32(m.LParam, IntPtr.Size * 2);
						// For these two codes, the cached width is dropped and every overlay is
						// resized to the newly measured row width.
						if(code==-327 || code==-307) 
						{
							rowWidth = 0;
							foreach (Control ctrl in this.Controls) 
								if(ctrl.GetType().ToString() == "System.Windows.Forms.PictureBox" 
									|| ctrl.GetType().ToString() == "System.Windows.Forms.Label")
									ctrl.Width = RowWidth;						
						}
						break;
					// Scrolling hides the editors. If focus was in one, the list takes focus back,
					// so ControlLostFocus commits or restores the edit.
					case 0x115:		//WM_VSCROLL
					case 0x114:		//WM_HSCROLL
					case 0x20A:		//WM_MOUSEWHEEL
						bool hasFocus = ContainsFocus;
						editBoxItem.Hide();
						dateTimeItem.Hide();
						comboBoxItem.Hide();
						if(hasFocus)
							Focus();
						break;
				}
				base.WndProc (ref m);
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Hides all editors when focus leaves the control entirely.
		/// </summary>
		private void ListLeave(object sender, System.EventArgs e)
		{
			editBoxItem.Visible= comboBoxItem.Visible = dateTimeItem.Visible = false;
		}
		#endregion

		/// <summary>
		/// Date rows return the stored file-time string; other rows return the trimmed cell text,
		/// which for a multi-value row is MultipleValueText.
		/// </summary>
		public string GetItemValue(System.Windows.Forms.ListViewItem lvItem)
		{
			Item item = (Item)lvItem.Tag;
			return item.DataType == DataType.DateTime 
				? item.Value : lvItem.SubItems[1].Text.Trim();
		}

		/// <summary>
		/// Chooses the editor kind from the data type: YesNo and TrueFalse get a DropDownList of a
		/// blank entry plus the two texts, Memo gets multiline, DateTime gets the picker, and
		/// others get a text box. AddItem builds the name and icon from these fields, so call this
		/// before adding the item.
		/// </summary>
		public void SetItemData(Item item, DataType dataType, bool readOnly, bool mandatory)
		{
			if(dataType == DataType.DateTime) 
			{
				item.ControlType = ControlType.DateTime;
			}
			else if(dataType == DataType.YesNo || dataType == DataType.TrueFalse) 
			{
				item.ControlType = ControlType.DropDownList;
				item.Values = new ArrayList(new string[]{"",
					dataType == DataType.YesNo ? YesText : TrueText, 
					dataType == DataType.YesNo ? NoText : FalseText});
			}
			else if(dataType == DataType.Memo)
			{
				item.ControlType = ControlType.Multiline;
			}
			else 
			{
				item.ControlType = ControlType.Edit;
			}
			item.DataType = dataType;
			item.ReadOnly = readOnly;
			item.Mandatory = mandatory;
		}

		/// <summary>
		/// Bold marks a changed value; UseItemStyleForSubItems is turned off so the sub-item font
		/// takes effect.
		/// </summary>
		public void SetItemChanged(int index, bool changed) 
		{
			ListViewItem lvItem = Items[index];
			((Item)lvItem.Tag).Changed = changed;
			lvItem.SubItems[1].Font = changed ? fontTahomaBold : fontTahoma;
			lvItem.SubItems[1].ForeColor = lvItem.ForeColor;
			lvItem.UseItemStyleForSubItems = !changed;
		}

		/// <summary>
		/// Read-only rows are skipped when ListKeyDown and ActivateValueColumn open editors. The
		/// icon is 0 or 1, plus 2 in multi-document mode.
		/// </summary>
		public void SetItemReadOnly(int index, bool readOnly) 
		{
			ListViewItem lvItem = Items[index];
			((Item)lvItem.Tag).ReadOnly = readOnly;
			lvItem.ImageIndex = readOnly ? 0 : 1;
			if(MultipleDocument) lvItem.ImageIndex += 2;
		}
		#endregion
	}
}
