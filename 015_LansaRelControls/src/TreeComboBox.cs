/*
 * A drop-down list combo box that draws each entry itself, showing an indented icon and text to
 * mimic a tree. Entries are Item objects added or inserted through helper methods that return the
 * item. OnDrawItem reads each Item's Indent and ImageIndex and takes its icon from either a
 * managed ImageList or a native image list handle, depending on whether hImageList is set. Drawing
 * errors are swallowed, so a bad entry paints partially instead of throwing.
 */
namespace LansaRel.Controls {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Win32 = LansaRel.Win32;

	public class TreeComboBox : ComboBox {
		int imageSize;
		int indentWidth;
		ImageList imageList;
		/// <summary>
		/// When this is non-zero, icons are drawn from this native image list instead of imageList.
		/// </summary>
		IntPtr himageList = IntPtr.Zero;

		#region Public Properties
		/// <summary>
		/// Pixels per indent level, multiplied by Item.Indent when drawing.
		/// </summary>
		public int IndentWidth { get { return indentWidth; } set { indentWidth = value; } }
		public ImageList ImageList { get { return imageList; } set { imageList = value; } }
		public IntPtr hImageList { get { return himageList; } set { himageList = value; } }
		#endregion

		#region Constructors
		/// <summary>
		/// Owner-draw mode is what routes painting to OnDrawItem; the drop-down list style means
		/// the edit area cannot take typed text.
		/// </summary>
		public TreeComboBox() {
			ItemHeight=16;
			DrawMode=System.Windows.Forms.DrawMode.OwnerDrawFixed;
			DropDownStyle=ComboBoxStyle.DropDownList;
			indentWidth=16;
			imageSize=16;
		}
		#endregion

		#region Public Methods
		public Item AddItem(Item item) {
			Items.Add(item);
			return item;
		}
		public Item AddItem(string text, int imageIndex) {
			Item item=new Item(text, imageIndex);
			Items.Add(item);
			return item;
		}
		public Item AddItem(string text, int imageIndex, object tag) {
			Item item=new Item(text, imageIndex, tag);
			Items.Add(item);
			return item;
		}
		public Item AddItem(string text, int indent, int imageIndex) {
			Item item=new Item(text, indent, imageIndex);
			Items.Add(item);
			return item;
		}
		public Item AddItem(string text, int indent, int imageIndex, object tag) {
			Item item=new Item(text, indent, imageIndex, tag);
			Items.Add(item);
			return item;
		}
		/// <summary>
		/// Same as the matching AddItem but places the item at position, shifting later items down.
		/// </summary>
		public Item InsertItem(int position, string text, int indent, int imageIndex, object tag) {
			Item item=new Item(text, indent, imageIndex, tag);
			Items.Insert(position, item);
			return item;
		}
		public Item InsertItem(int position, Item item) {
			Items.Insert(position, item);
			return item;
	}

		public void RemoveItemAt(int index) {
			Items.RemoveAt(index);
		}
		#endregion

		#region Overridden methods
		protected override void OnDrawItem(DrawItemEventArgs ea) {
			try {
				Item item=(Item)Items[ea.Index];
				// The indent applies only to rows in the open list; the closed edit area draws at
				// the left edge. For example, Indent 2 with IndentWidth 16 shifts the row 32
				// pixels.
				int itemIndent=((ea.State&DrawItemState.ComboBoxEdit)==0 ? item.Indent*IndentWidth : 0);
				// Reserves an 18-pixel image slot (imageSize plus a 2-pixel gap); the slot is
				// dropped only in the edit area when the item has no image.
				int itemIndex=(((item.ImageIndex==-1)&&((ea.State&DrawItemState.ComboBoxEdit)!=0)) ? 0 : imageSize+2);

				Rectangle bounds=ea.Bounds;
				// Inactive or disabled rows get the full default background; otherwise only the
				// rectangle behind the text is filled and, when focused, outlined.
				if((((ea.State&DrawItemState.Inactive)!=0) || ((ea.State&DrawItemState.Disabled)!=0))) {
					ea.DrawBackground();
				} else {
					SizeF size=ea.Graphics.MeasureString(item.Text, ea.Font);
					Rectangle r=new Rectangle(bounds.Left+itemIndent+itemIndex, bounds.Top, (int)size.Width , bounds.Height);
					using(SolidBrush backBrush=new SolidBrush(ea.BackColor)) ea.Graphics.FillRectangle(backBrush, r);
					if((ea.State&DrawItemState.Focus)!=0) {
						System.Windows.Forms.ControlPaint.DrawFocusRectangle(ea.Graphics, r);
					}
				}

				// Icon failures are caught separately so the text below is still drawn.
				try {
					if(item.ImageIndex!=-1) {
						if(hImageList==IntPtr.Zero) {
							imageList.Draw(ea.Graphics, bounds.Left+itemIndent, bounds.Top, imageSize, imageSize, item.ImageIndex);
						} else {
							Icon icon=null;
							// Adds the selected flag on highlighted rows so the native list blends
							// the icon with the selection color.
							uint flag = (uint)(Win32.ComCtl.ILD.TRANSPARENT);
							if((ea.State & DrawItemState.Selected)!=0) {
								flag |= (uint)(Win32.ComCtl.ILD.SELECTED);
							}
							IntPtr hIcon = Win32.ComCtl.API.ImageList_GetIcon(hImageList, item.ImageIndex, flag);
							icon = Icon.FromHandle(hIcon);
							ea.Graphics.DrawIcon(icon, new Rectangle(bounds.Left+itemIndent, bounds.Top, imageSize, imageSize));
							// The icon handle from ImageList_GetIcon is released right after
							// drawing, so each paint creates and destroys one icon.
							Win32.User.API.DestroyIcon(hIcon);
						}
					}
				} catch {}
				ea.Graphics.DrawString(item.Text, ea.Font, new SolidBrush(ea.ForeColor), bounds.Left+itemIndex+itemIndent, bounds.Top+1);
			} catch {}
			base.OnDrawItem(ea);
		}
		protected override void OnMeasureItem(MeasureItemEventArgs e) {
			// Each row is as tall as the image slot.
			e.ItemHeight = imageSize;
 			base.OnMeasureItem (e);
		}
		#endregion
		/// <summary>
		/// Indent and ImageIndex are read by OnDrawItem; ImageIndex -1 means no icon, which only
		/// the text-only constructor sets.
		/// </summary>
		public class Item {
			public string Text;
			public int Indent;
			public int ImageIndex;
			public object Tag;
			#region Constructors
			public Item(string text) {
				Text=text;
				ImageIndex=-1;
			}
			public Item(string text, int imageIndex) {
				Text=text;
				ImageIndex=imageIndex;
			}
			public Item(string text, int imageIndex, object tag) {
				Text=text;
				ImageIndex=imageIndex;
				Tag=tag;
			}
			public Item(string text, int indent, int imageIndex) {
				Text=text;
				Indent=indent;
				ImageIndex=imageIndex;
			}
			public Item(string text, int indent, int imageIndex, object tag) {
				Text=text;
				Indent=indent;
				ImageIndex=imageIndex;
				Tag=tag;
			}
			#endregion
			#region Other methods
			/// <summary>
			/// The combo box shows whatever ToString returns, so this keeps the entry's display
			/// equal to Text.
			/// </summary>
			public override string ToString() {
				return Text;
			}
			#endregion
		}
	}
}
