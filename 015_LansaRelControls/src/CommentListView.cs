using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace LansaRel.Controls
{
	/// <summary>
	/// A type of listview that allows editing of a single sub item field.
	/// </summary>
	/// <remarks>
	/// The CommentColumnIndex represents a zero-based index where the default is -1
	/// meaning no comments field is defined.
	///
	/// Only the CommentListView knows about editing of a specific sub item. The
	/// SortedListView doesn't know about how to edit a field its only concern is
	/// the properties of the list view header.
	/// </remarks>
	public class CommentListView : SortedListView
	{
		private const int WM_HSCROLL = 0x0114;
		private const int WM_VSCROLL = 0x0115;
		private const int WM_MOUSEWHEEL = 0x020A;

		private int								commentColumnIndex = -1;
		private int								maxCommentLength = 1024;
		private CommentEdit						commentEdit;
		/// <summary>
		/// Raised with the row index and the new text before the sub item is updated.
		/// </summary>
		public delegate void CommentChanged(int index, string comment);
		/// <summary>
		/// A handler can set Cancel to stop the editor from opening for that row.
		/// </summary>
		public delegate void CommentChanging(int index, CancelEventArgs e);
		private CommentChanging					commentChangingHandler;
		private CommentChanged					commentChangedHandler;

		public event CommentChanging			OnCommentChanging
		{
			add
			{
				commentChangingHandler = (CommentChanging)Delegate.Combine(commentChangingHandler, value);
			}
			remove
			{
				commentChangingHandler = (CommentChanging)Delegate.Remove(commentChangingHandler, value);
			}
		}
		public event CommentChanged				OnCommentChanged
		{
			add
			{
				commentChangedHandler = (CommentChanged)Delegate.Combine(commentChangedHandler, value);
			}
			remove
			{
				commentChangedHandler = (CommentChanged)Delegate.Remove(commentChangedHandler, value);
			}
		}

		/// <summary>
		/// Gets/Sets the index of the column used for editing comments
		/// </summary>
		public int CommentColumnIndex
		{
			get
			{
				return this.commentColumnIndex;
			}
			set
			{
				this.commentColumnIndex = value;
			}
		}
		/// <summary>
		/// Gets/Set the maxiumum number of allowed characters for a comment
		/// </summary>
		public int MaxCommentLength
		{
			get
			{
				return this.maxCommentLength;
			}
			set
			{
				// commentEdit is created in the constructor, so the setter can always forward the
				// limit to it.
				this.commentEdit.MaxLength = this.maxCommentLength = value;
			}
		}

		/// <summary>
		/// Gets/Sets a value indicating whether the comment editor has focus
		/// </summary>
		public bool InEdit
		{
			get 
			{
				return this.commentEdit.Visible;
			}
		}

		public CommentListView()
		{
			// setup any input processors

			// NOTE: while there may be only one instance of this class we will maintain 
			// and create the input processor in the constructor. It's easier to do and
			// we shouldn't be showing form that often so it shouldn't be a problem.
			this.commentEdit = new CommentEdit();
			this.commentEdit.MaxLength = this.MaxCommentLength;
			this.Controls.Add(this.commentEdit);
			
			this.commentEdit.GotFocus		+= new EventHandler(commentEdit_GotFocus);
			this.commentEdit.LostFocus		+= new EventHandler(commentEdit_LostFocus);

			this.DoubleClick += new EventHandler(CommentListView_DoubleClick);
		}

		private void CommentListView_DoubleClick(object sender, EventArgs e)
		{
			Point pt = this.PointToClient(Cursor.Position);
			
			//NOTE: the mouse coordinates may be relative to the screen
			// so convert the system point coordinates to client coordinates to see
			// if the mouse is actually over the item
			ListViewItem item = this.GetItemAt(pt.X, pt.Y);
				
			if (item != null)
			{
				int sx = 0;

				// find the starting position of the last column
				for (int i = 0; i < this.Columns.Count - 1; i++)
				{
					sx += this.Columns[i].Width;
				}

				// get the scrolling point of the list control
				// adjust the hit tested x value. The list control
				// uses client coordinates.
				sx -= Win32.User.API.GetScrollPos(this.Handle, 0); // horizontal scroll bar

				if (pt.X > sx)
					this.ShowEditOnItem(item, true);
			}
		}

		/// <summary>
		/// Show the Comment control in-place over the item
		/// </summary>
		/// <param name="lvItem">The item to show the comment</param>
		/// <param name="show">Whether to show or to hide the comment control</param>
		public void ShowEditOnItem(ListViewItem lvItem, bool show)
		{
			if (show && this.CommentColumnIndex != -1)
			{
				if (this.commentChangingHandler != null)
				{
					CancelEventArgs e = new CancelEventArgs();
					this.commentChangingHandler(lvItem.Index, e);

					if (e.Cancel) return;
				}
				
				// make this item active
				lvItem.Selected = true;
				
				this.commentEdit.RowIndex = lvItem.Index;

				// the scroll position of the header won't change while
				// we show the sub item text
				int hOffset = Win32.User.API.GetScrollPos(this.Handle, 0); // horizontal scroll bar
				
				Rectangle rc = this.GetItemRect(lvItem.Index);
				// The 20 pixels taken off when the rows do not fit allow for a vertical scroll
				// bar.
				int clientWidth = (rc.Height + 2) * this.Items.Count < this.ClientRectangle.Height ? this.Width : this.Width - 20;
				
				// Near the bottom edge the editor is aligned to the row's bottom so it stays
				// inside the client area.
				if (this.ClientRectangle.Height - rc.Y < commentEdit.Height)
					commentEdit.Top = rc.Y + rc.Height - commentEdit.Height;
				else
					commentEdit.Top = rc.Y;

				// now we need to scroll the text box to the position of the comments column
				int sumOfWidth = 0;
				for (int i = 0; i < this.commentColumnIndex; i++)
				{
					sumOfWidth += this.Columns[i].Width;
				}

				sumOfWidth -= hOffset;
				
				// The branches try, in turn, to clamp to the left edge, to start at the column, to
				// end at the column's right edge, and to sit against the client's right edge.
				if (sumOfWidth < 2)
				{
					commentEdit.Left = 2;
				}
				else if (sumOfWidth + commentEdit.Width + 2 < clientWidth)
				{
					commentEdit.Left = sumOfWidth - 4;
				}
				else if (sumOfWidth + this.Columns[commentColumnIndex].Width < clientWidth)
				{
					commentEdit.Left = sumOfWidth + this.Columns[commentColumnIndex].Width - commentEdit.Width;
				}
				else
				{
					//NOTE: preference is to show as mucha as possible for an inactive sub item at the right edge
					// and if the whole thing doesn't fit to at least let him do some work.
					commentEdit.Left = clientWidth - commentEdit.Width;
				}

				commentEdit.Text = lvItem.SubItems[this.commentColumnIndex].Text;

				commentEdit.Show();
				commentEdit.Focus();
			}
			else
			{
				// hide the control
				this.commentEdit.Hide();
			}

		}

		private class CommentEdit : TextBox
		{
			private const int WM_KEYDOWN = 0x0100;

			public int RowIndex;

			public CommentEdit()
			{
				this.Height = 100; //default
				this.Width = 150; //default

				this.ScrollBars = ScrollBars.Both;
				this.Multiline = true;
				this.Font = new Font("Microsoft Sans Serif", 8.25F);
				this.TabStop = this.Visible = false;
			}
			
			
			protected override void WndProc(ref Message m)
			{
				if (m.Msg == WM_KEYDOWN)
				{
					if ((int)m.WParam == (int)Keys.Return)
					{
						// Tag records how editing ended; moving focus to the parent raises
						// LostFocus, which commits the text unless Tag is Keys.Cancel.
						this.Tag = Keys.Return;
						this.Parent.Focus();
					}
					else if ((int)m.WParam == (int)Keys.Escape)
					{
						this.Tag = Keys.Cancel;
						this.Parent.Focus();
					}
				}
				base.WndProc(ref m);
			}
			
			protected override bool ProcessDialogKey(Keys keyData)
			{
				// while the editor is shown it receives the
				// dialog keys itself
				if (this.Visible)
					return false;
				return base.ProcessDialogKey(keyData);
			}
		}

		private void commentEdit_GotFocus(object sender, EventArgs e)
		{
			// this MUST be initialized or else commentEdit_LostFocus will
			// fail because it checks the tag value which is not initialized
			// from the input processor
			((CommentEdit) sender).Tag = Keys.None;
		}

		private void commentEdit_LostFocus(object sender, EventArgs e)
		{
			// see if we should save this now
			// if esc is hit don't save
			if ((int) ((CommentEdit) sender).Tag != (int) Keys.Cancel)
			{
				// set or update the subItem value on the li item (property item) in the list
				ListViewItem item = this.Items[commentEdit.RowIndex];
				if (item.SubItems[commentColumnIndex].Text != commentEdit.Text)
				{
					// Handlers are called before the sub item changes, so they can still read the
					// old text from the item.
					if (this.commentChangedHandler != null)
						this.commentChangedHandler(commentEdit.RowIndex, commentEdit.Text);

					item.SubItems[commentColumnIndex].Text = commentEdit.Text;
				}
			}

			this.commentEdit.Visible = false;
		}

		protected override void WndProc(ref Message m)
		{
			switch(m.Msg)
			{
				case WM_VSCROLL:
				case WM_HSCROLL:
				case WM_MOUSEWHEEL:
					// Scrolling would leave the editor over the wrong row, so it is hidden, and
					// LostFocus then commits or drops the edit.
					if (this.commentEdit.Visible)
						this.commentEdit.Visible = false;
					break;
			}

			base.WndProc (ref m);
		}
	}

}
