using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using LansaRel.Win32;
using LansaRel.Controls.Utility;

namespace LansaRel.Controls
{
	/// <summary>
	/// Provides a column sortable ListView control that maintains persistent sorting across
	/// column clicks
	/// </summary>
	public class SortedListView : ListView
	{
		#region Data Members
		private const int WM_PAINT = 0x000F;

		private const int HDM_GETITEMW = 0x120B;
		private const int HDM_SETITEMW = 0x120C;

		private const int HDI_FORMAT = 0x0004;
		private const int HDI_BITMAP = 0x0010;

		private const int HDF_SORTDOWN = 0x0200;
		private const int HDF_SORTUP = 0x0400;
		private const int HDF_BITMAP_ON_RIGHT = 0x1000;
		private const int HDF_BITMAP = 0x2000;

		/// <summary>
		/// The system-defined component container.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// The index of the column by which the view is currently being sorted.
		/// </summary>
		private int				sortcol = -1;

		private int				psortcol = -1; // Previous sorted column

		/// <summary>
		/// The order in which sorting occurs.
		/// </summary>
		private SortOrder		sortorder;

		/// <summary>
		/// This object is used to alter the default rendering of the header control.
		/// </summary>
		private SortedListViewHeaderHook	headerHook;

		/// <summary>
		/// The column header. We need this to hook into the header messages.
		/// </summary>
		IntPtr					hHeader = IntPtr.Zero;

		/// <summary>
		/// This compares two items to determine their sort order.
		/// </summary>
		SortedListViewComparer iComparer;

		/// <summary>
		/// An array of sorting state of each column.
		/// </summary>
		private ArrayList HeaderInfo = new ArrayList();

		/// <summary>
		/// The context menu displayed when right-clicking
		/// on the header.
		/// </summary>
		private ContextMenu	headerContextMenu;

		/// <summary>
		/// We hook the change in sort as well.
		/// </summary>
		private SortChangedHandler				sortChangedHandler;

		/// <summary>
		/// Whether or not to sort the list
		/// </summary>
		private bool							sortChanged = true;

		/// <summary>
		/// Raised when the sort column or the sort order has changed.
		/// </summary>
		public event SortChangedHandler OnSortChanged
		{
			add
			{
				sortChangedHandler = (SortChangedHandler)Delegate.Combine(sortChangedHandler, value);
			}
			remove
			{
				sortChangedHandler = (SortChangedHandler)Delegate.Remove(sortChangedHandler, value);
			}
		}

		/// <summary>
		/// An optional error message to display in view when there are no items to show
		/// </summary>
		private string errorMessage;

		public string ErrorMessage
		{
			set 
			{
				errorMessage = value;

				if (errorMessage != null)
				{
					int y = 5;

					if (this.View == View.Details)
						y = 20;

					// The strip starts lower in Details view so the message is drawn below the
					// column header.
					this.Invalidate(new Rectangle(5, y, this.Width, this.Font.Height));
				}
			}
		}

		private bool SortChanged 
		{ 
			get 
			{ 
				return sortChanged;
			}
			set
			{
				sortChanged = value;

				// Listeners are notified only when the flag is set to true.
				if (sortChanged && sortChangedHandler != null)
					sortChangedHandler();
			}
		}

		/// <summary>
		/// The listeners notified when the mouse moves over the header.
		/// </summary>
		private HeaderMouseMoveHandler			headerMouseMoveHandler;

		/// <summary>
		/// Notify listeners when when the mouse has moved over the header.
		/// </summary>
		public event HeaderMouseMoveHandler HeaderMouseMove
		{
			add
			{
				headerMouseMoveHandler = (HeaderMouseMoveHandler)Delegate.Combine(headerMouseMoveHandler, value);
			}
			remove
			{
				headerMouseMoveHandler = (HeaderMouseMoveHandler)Delegate.Remove(headerMouseMoveHandler, value);
			}
		}

		/// <summary>
		/// Gets/Sets the context menu to show when right-clicking on the header.
		/// </summary>
		public ContextMenu HeaderContextMenu
		{
			get
			{
				return this.headerContextMenu;
			}
			set
			{
				this.headerContextMenu = value;
			}
		}

		/// <summary>
		/// When a column is clicked this comparer is used to sort the list.
		/// </summary>
		public SortedListViewComparer Comparer 
		{
			get
			{
				return this.iComparer;
			}
			set
			{
				this.iComparer = value;
			}
		}

		/// <summary>
		/// Gets/Sets the order in which sorting occurs.
		/// </summary>
		public SortOrder SortOrder 
		{
			get
			{
				return this.sortorder;
			}
			set
			{
				// Any value other than Descending, including None, is stored as Ascending.
				this.sortorder = value == SortOrder.Descending ? value : SortOrder.Ascending;
			}
		}

		/// <summary>
		/// Get/Sets the index of the column to sort.
		/// </summary>
		public int SortCol
		{
			get
			{
				return this.sortcol;
			}
			set
			{
				this.sortcol = value;
			}
		}

		public bool IsComCtl32V6OrLater
		{
			get
			{
				// The version is looked up once and cached; zero means it has not been read yet.
				if (comCtl32Version == 0)
				{
					Win32.ComCtl.DllVersionInfo dllInfo = new Win32.ComCtl.DllVersionInfo();
					dllInfo.cbSize = Marshal.SizeOf(dllInfo);
					Win32.ComCtl.API.DllGetVersion(ref dllInfo);
					comCtl32Version = dllInfo.dwMajorVersion;
				}

				return comCtl32Version >= 6;
			}
		}

		private int comCtl32Version;

		#endregion

		#region Constructor
		/// <summary>
		/// Constructs an instance of the <see cref="SortedListView" /> control.
		/// </summary>
		public SortedListView(System.ComponentModel.IContainer container)
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			container.Add(this);
			InitializeComponent();
		}

		/// <summary>
		/// Constructs an instance of the <see cref="SortedListView" /> control.
		/// </summary>
		public SortedListView()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Reads a header item from unmanaged memory field by field.
		/// </summary>
		/// <param name="ptrHDItem">Pointer to the header item</param>
		private Win32.User.HDITEM IntPtrToStructure(IntPtr ptrHDItem)
		{
			Win32.User.HDITEM item = new Win32.User.HDITEM();

			// Fields are read at fixed byte offsets that match the 32-bit layout of the header
			// item, where each pointer takes 4 bytes; a 64-bit process would need different
			// offsets.
			item.mask = Marshal.ReadInt32(ptrHDItem, 0);
			item.cxy = Marshal.ReadInt32(ptrHDItem, 4);
			item.pszText = Marshal.ReadIntPtr(ptrHDItem, 8);
			item.hbm = Marshal.ReadIntPtr(ptrHDItem, 12);
			item.cchTextMax = Marshal.ReadInt32(ptrHDItem, 16);
			item.fmt = Marshal.ReadInt32(ptrHDItem, 20);
			item.lParam = Marshal.ReadIntPtr(ptrHDItem, 24);
			item.iImage = Marshal.ReadInt32(ptrHDItem, 28);
			item.iOrder = Marshal.ReadInt32(ptrHDItem, 32);

			try
			{
				// Reading the filter fields past the older end of the structure may throw; any
				// exception leaves type and pvFilter at their defaults instead of failing the
				// whole read.
				item.type = Marshal.ReadInt32(ptrHDItem, 36);
				item.pvFilter = Marshal.ReadIntPtr(ptrHDItem, 40);
			}
			catch
			{
				// the filter fields are optional
			}

			return item;
		}

		/// <summary>
		/// The handle for this user control has been created. Perform any
		/// initialization tasks now.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated (e);

			// a recreated handle has a new header control
			hHeader = IntPtr.Zero;

			// make our changes now when the header is created
			this.SetHeader();
		}

		/// <summary>
		/// Get an handle to the header control and assign our <see cref="SortedListViewHeaderHook" />
		/// to it.
		/// </summary>
		public void SetHeader()
		{
			if (hHeader == IntPtr.Zero)
			{
			
				// Child id 0 of the list view window is its header control; in views without a
				// header this can return zero, and the hook is then not installed.
				hHeader = LansaRel.Win32.User.API.GetDlgItem(this.Handle, 0);

				if (hHeader != IntPtr.Zero)
				{
					this.headerHook = new SortedListViewHeaderHook(this, headerContextMenu, hHeader);
					this.headerHook.AssignHandle(hHeader);
					
					// now that we have a header control
					// check to see if a sort column already
					// exists
					if (sortcol != -1 && this.Columns.Count > sortcol)
						this.SetSortColumn(this.sortcol, this.sortorder);
				}
			}
		}

		/// <summary>
		/// Shows the sort indicator on the given column of the header control and
		/// removes it from the previously sorted column.
		/// </summary>
		/// <param name="colIdx"></param>
		/// <param name="sortType"></param>
		private void SetSortColumn(int colIdx, SortOrder sortType)
		{
			Win32.User.HDITEM item = new Win32.User.HDITEM();
			ColumnHeader column = this.Columns[colIdx];
			item.mask = HDI_FORMAT;

			// One unmanaged buffer serves the new column's item and the previous column's item in
			// turn, so each use rewrites it with StructureToPtr before sending.
			IntPtr ptrItem = Marshal.AllocCoTaskMem(Marshal.SizeOf(item));
			Marshal.StructureToPtr(item, ptrItem, false);
			// Only HDI_FORMAT is requested, so just fmt is meaningful in the returned item; the
			// other fields are whatever the header left in them.
			Win32.User.API.SendMessage(hHeader, HDM_GETITEMW, (IntPtr) colIdx, ptrItem);
			item = IntPtrToStructure(ptrItem);

			// remove the sort indicator from the previously sorted column
			if (psortcol != -1)
			{
				Win32.User.HDITEM prevItem = new Win32.User.HDITEM();
				prevItem.mask = HDI_FORMAT;
				Marshal.StructureToPtr(prevItem, ptrItem, false);
				Win32.User.API.SendMessage(hHeader, HDM_GETITEMW, (IntPtr) psortcol, ptrItem);
				prevItem = IntPtrToStructure(ptrItem);

				// The mask is set again after reading because the read replaced it with whatever
				// the header wrote back.
				prevItem.mask = HDI_FORMAT;

				// Common controls version 6 and later draw the arrow from the
				// HDF_SORTUP/HDF_SORTDOWN flags; older versions show it as a header bitmap, so the
				// matching bit is cleared.
				if (IsComCtl32V6OrLater)
					prevItem.fmt = prevItem.fmt & ~(HDF_SORTUP | HDF_SORTDOWN);
				else
					prevItem.fmt = prevItem.fmt & ~HDF_BITMAP;

				Marshal.StructureToPtr(prevItem, ptrItem, false);
				Win32.User.API.SendMessage(hHeader, HDM_SETITEMW, (IntPtr) psortcol, ptrItem);
			}

			item.mask = HDI_FORMAT;

			if (IsComCtl32V6OrLater)
			{
				// Both sort flags are cleared before one is set so a column never carries up and
				// down at the same time.
				item.fmt = item.fmt & ~(HDF_SORTUP | HDF_SORTDOWN);
				item.fmt = item.fmt | (sortType == SortOrder.Ascending ? HDF_SORTUP : HDF_SORTDOWN);
			}
			else
			{
				// older common controls need a bitmap for the sort arrow
				item.mask = item.mask | HDI_BITMAP;
				item.fmt = item.fmt | HDF_BITMAP | HDF_BITMAP_ON_RIGHT;
				item.hbm = sortType == SortOrder.Ascending ? SystemResource.Bitmaps.Up : SystemResource.Bitmaps.Down;
			}

			Marshal.StructureToPtr(item, ptrItem, false);
			Win32.User.API.SendMessage(hHeader, HDM_SETITEMW, (IntPtr) colIdx, ptrItem);

			// Remembering this column lets the next call remove its arrow; sortorder is kept in
			// step so a later SetHeader or UpdateSortColumn redraws the same state.
			psortcol = colIdx;
			sortorder = sortType;

			// The buffer is freed only on this path; if SendMessage or the column indexer throws,
			// the memory is not released.
			Marshal.FreeCoTaskMem(ptrItem);
		}

		/// <summary>
		/// Force a new sorting of the list.
		/// </summary>
		/// <remarks>SortList only has effect if the <see cref="LansaRel.Controls.SortedListView.SortChanged" />
		/// property is set to <see langword="true" />.</remarks>
		public void SortList()
		{
			if (SortChanged)
			{
				// A view that has never been sorted has SortOrder.None; it is treated as
				// ascending.
				if (sortorder == SortOrder.None)
					sortorder = SortOrder.Ascending;

				SortedListViewComparer comparer = null;
				if (this.iComparer == null)
				{
					// HeaderInfo must hold an entry for sortcol, set with SetColumnsFormat or
					// AddColumnFormat, or the indexer throws; OnColumnClick absorbs that
					// exception.
					comparer = new SortedListViewComparer(sortcol, ((RowSorterHelper) this.HeaderInfo[sortcol]).Format, sortorder);
					this.iComparer = comparer;
					this.ListViewItemSorter = comparer;
				}
				else
				{
					// The sorter is cleared before the comparer is updated and assigned again,
					// because assigning it is what makes the list sort itself; assigning the same
					// object again would not re-sort.
					this.ListViewItemSorter = null;
					iComparer.UpdateSortedComparer(sortcol, ((RowSorterHelper) this.HeaderInfo[sortcol]).Format, sortorder);
					this.ListViewItemSorter = iComparer;
				}
			}

			// The sorter is always removed afterwards so items added later keep their insertion
			// order until the next explicit sort.
			this.ListViewItemSorter = null;
		}

		/// <summary>
		/// Set the format of each column
		/// </summary>
		/// <param name="formats"></param>
		public void SetColumnsFormat(SortedListViewFormatType[] formats)
		{
			HeaderInfo.Clear();

			for (int i = 0; i < formats.Length; i++)
			{
				HeaderInfo.Add(new RowSorterHelper(i, formats[i]));
			}
		}

		/// <summary>
		/// Adds a column format for a specific column index.
		/// </summary>
		/// <param name="index">Column index</param>
		/// <param name="format">The format for the column specified</param>
		public void AddColumnFormat(int index, SortedListViewFormatType format)
		{
			HeaderInfo.Insert(index, new RowSorterHelper(index, format));
		}

		/// <summary>
		/// Change the column by which to sort.
		/// </summary>
		/// <param name="iCol">The new column.</param>
		public void ChangeSortColumn(int iCol)
		{
			bool upd = true;

			// Choosing the current column again toggles the order in Details view; in other views
			// it only moves from descending to ascending, and an ascending list is left as it is.
			if (sortcol == iCol)
			{
				if (View == View.Details)
				{
					// toggle between ascending and descending for one column
					if (sortorder == SortOrder.Ascending)	sortorder = SortOrder.Descending;
					else									sortorder = SortOrder.Ascending;
				}
				else if (sortorder == SortOrder.Ascending)
				{
					upd = false;
				}
				else sortorder = SortOrder.Ascending;
			}
			else sortcol = iCol;

			if (upd)
			{
				SetSortColumn(this.sortcol, this.sortorder);
				SortChanged = true;
			}
		}

		/// <summary>
		/// Change the sort order of the list.
		/// </summary>
		/// <param name="e">The event parameters. Contains the column number clicked.</param>
		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick (e);

			try
			{
				if (sortcol != e.Column)
				{
					// reset sort order for new column
					sortorder = SortOrder.None;

					// change sort column
					sortcol = e.Column;
				}
			
				if (sortorder == SortOrder.Ascending)
				{
					sortorder = SortOrder.Descending;
				}
				else
				{
					sortorder = SortOrder.Ascending;
				}

				this.SortList();
			}
			catch
			{
				// ignore any errors from bad sorting information
			}

			// The arrow is updated even if sorting failed, so the header still shows the order the
			// user chose.
			this.SetSortColumn(e.Column, this.sortorder);
			SortChanged = true;
		}

		/// <summary>
		/// The <see cref="SortedListViewHeaderHook" /> calls this method when the column
		/// is restored to its original width. Call the method to draw the column with
		/// the proper ascending/descending graphic.
		/// </summary>
		public void UpdateSortColumn()
		{
			if (this.headerHook != null && this.sortcol != -1)
			{
				this.SetSortColumn(this.sortcol, this.sortorder);
				if (this.Comparer != null)
					this.Comparer.UpdateSortedComparer(this.sortcol, ((RowSorterHelper) this.HeaderInfo[this.sortcol]).Format, this.sortorder);
			}
		}

		/// <summary>
		/// The header control has informed us that the user has moved the mouse over it.
		/// Notify our listeners as well.
		/// </summary>
		public void DoHeaderMouseMove()
		{
			if (headerMouseMoveHandler != null)
				headerMouseMoveHandler();
		}

		protected override void OnChangeUICues(UICuesEventArgs e)
		{
			base.OnChangeUICues (e);
		}

		protected override void WndProc(ref Message m)
		{
			try
			{
                // Pass Windows Forms messages on to the default handler.
                base.WndProc(ref m);

                if (m.Msg == WM_PAINT)
                {
                    // The focus rect surrounds the entire
                    // item but if we want to customize the focus rect height, we
                    // need to reset focus.
                    // The easiet thing to do is to get the complete Item rect.
                    // If not, the focus rectangle would be parital drawn and that's
                    // lame.
                    if (this.Focused && this.FocusedItem != null && this.FocusedItem.Index != -1)
                    {
                        // The focus rectangle is redrawn after the base paint so it covers only
                        // the label or text part instead of the whole row.
                        Graphics g = this.CreateGraphics();
                        Rectangle focusRect;
						
                        if (this.View == View.SmallIcon || this.View == View.LargeIcon)
                        {
                            Rectangle labelRect = this.GetItemRect(this.FocusedItem.Index, ItemBoundsPortion.Label);
                            focusRect = new Rectangle(labelRect.Left, labelRect.Top,
                                labelRect.Width, labelRect.Height);
                        }
                        else if (this.View == View.List)
                        {
                            Rectangle rect = this.GetItemRect(this.FocusedItem.Index, ItemBoundsPortion.ItemOnly);
                            Rectangle rect2 = this.GetItemRect(this.FocusedItem.Index, ItemBoundsPortion.Icon);
                            Size txtSize = GetTextSize(g, this.FocusedItem.Text, this.FocusedItem.Font);

                            if (txtSize.Width < rect.Width - rect2.Width)
                            {
                                // In List view the rectangle fits the text width plus 4 pixels,
                                // but never extends past the item bounds.
                                focusRect = new Rectangle(rect.Left + rect2.Width, rect.Top,
                                    txtSize.Width + 4, rect.Height);
                            }
                            else
                            {
                                focusRect = new Rectangle(rect.Left + rect2.Width, rect.Top,
                                    rect.Width - rect2.Width, rect.Height);
                            }
                        }
                        else
                        {
                            Rectangle rect = GetItemRect(this.FocusedItem.Index, ItemBoundsPortion.ItemOnly);
                            Rectangle rect2 = GetItemRect(this.FocusedItem.Index, ItemBoundsPortion.Icon);

                            // deltaIcon adds the gap before the icon (for example the state image)
                            // so the rectangle starts after both.
                            int deltaIcon = rect2.Left - rect.Left;

                            focusRect = new Rectangle(rect.Left + rect2.Width + deltaIcon, rect.Top,
                                rect.Width - rect2.Width - deltaIcon, rect.Height);
                        }

                        // The old focus outline is first overdrawn in the background colour.
                        g.DrawRectangle(new System.Drawing.Pen(new SolidBrush(this.BackColor)),
                            focusRect.Left, focusRect.Top, focusRect.Width - 1, focusRect.Height - 1);
                
                        ControlPaint.DrawFocusRectangle(g, focusRect);
                        g.Dispose();
                    }
				
                    if (this.errorMessage != null)
                    {
                        int y = 5;

                        if (View == View.Details)
                            y = 20;

                        Graphics graphics = this.CreateGraphics();

                        graphics.FillRectangle(new SolidBrush(this.BackColor), 
                            0, y, 
                            this.Width, this.Font.Height);

                        graphics.DrawString(errorMessage, 
                            Font, 
                            SystemBrushes.WindowText, 
                            5, y);

                        graphics.Dispose();
                    }
                }
            }
			catch(Exception e)
			{
				// Exceptions during painting are caught and discarded so a drawing failure does
				// not break the control.
				string s = e.Message;
			}
		}

		private uint GetRGBFromColor(Color color)
		{
			// The colour is packed as red in the low byte, then green, then blue, the COLORREF
			// layout; for example R=1, G=2, B=3 gives 0x030201.
			return (uint) color.R + (uint) color.G * 0x100 + (uint) color.B * 0x10000;
		}

		private Size GetTextSize(Graphics graphics, string text, Font font)
		{
			IntPtr hdc = IntPtr.Zero;
			if (graphics != null)
				hdc = graphics.GetHdc();
			else
				hdc = Win32.User.API.GetDC(IntPtr.Zero);
            
			// ToHfont creates a new GDI font that the caller owns, so it is deleted below after
			// the previous font has been selected back.
			IntPtr hfont = font.ToHfont();
			IntPtr hfontPrev = Win32.Gdi.API.SelectObject(hdc, hfont);

			Win32.Winbase.RECT rect = new Win32.Winbase.RECT();
			
			rect.left = 0;
			rect.right = 0;
			rect.top = 0;
			rect.bottom = 0;

			// With DT.CALCRECT, DrawText only measures the text into rect and draws nothing.
			Win32.User.API.DrawText(hdc, text, text.Length, ref rect, 
				Win32.User.DT.SINGLELINE | Win32.User.DT.CALCRECT);

			Win32.Gdi.API.SelectObject(hdc, hfontPrev);
			Win32.Gdi.API.DeleteObject(hfont);

			if (graphics != null)
				graphics.ReleaseHdc(hdc);
			else
				Win32.User.API.ReleaseDC(IntPtr.Zero, hdc);
            
			return new Size(rect.right - rect.left, rect.bottom - rect.top);
		}

	}
}
