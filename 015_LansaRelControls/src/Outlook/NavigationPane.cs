/*
 * Builds a navigation pane with a header showing the selected item's title, a panel hosting that
 * item's UserControl, a drag splitter, a vertical stack of large buttons and a bottom strip of
 * small buttons. Each Item added through ItemCollection gets a large button at the same index in
 * the stack and a small button in the bottom strip, and OverflowIndexOf maps between the two
 * orders. UpdateVisibility puts the first DisplayItemCount visible items in the stack and the
 * remaining visible ones in the bottom strip. Button clicks, the SelectedIndex setter, menu
 * entries and the Load handler all select through toolStrip_ItemClicked. The splitter, the Show
 * More and Show Fewer entries and resizing change DisplayItemCount, which is bounded by
 * MaxDisplayItemCount and DisplayItemCapacity.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Reflection;

namespace LansaRel.Controls.Outlook
{
	public class NavigationPane : UserControl
	{
		/// <summary>
		/// Raised by toolStrip_ItemClicked with the sender of the click and null arguments.
		/// </summary>
		public delegate void SelectedIndexChangedHandler(object sender, EventArgs args);

		/// <summary>
		/// The same Item object sits in the Tag of both of its buttons, so Selected and Visible are
		/// shared by both. Index is assigned by ItemCollection.Add and renumbered by RemoveAt.
		/// IsInternal is set only on the configuration button's item.
		/// </summary>
		public class Item
		{
			internal bool IsInternal;
			internal int Index;
			
			public UserControl UserControl;
			public object Tag;
			public string Title;
			public int SmallImageIndex;
			public int LargeImageIndex;
        	public bool Selected;
			public bool Visible;

			/// <summary>
			/// Selected starts false and Index stays 0 until the item is added to a collection.
			/// </summary>
			public Item(string title, int smallImageIndex, int largeImageIndex, UserControl userControl)
			{
				Title = title;
				SmallImageIndex = smallImageIndex;
				LargeImageIndex = largeImageIndex;
				UserControl = userControl;
				Tag = null;
				Visible = true;
			}

			public override string ToString()
			{
				return Title;
			}
		}

		/// <summary>
		/// Wraps an ArrayList and calls back into the pane so the two button strips stay in step
		/// with the list.
		/// </summary>
		public class ItemCollection : ICollection
		{
			ArrayList items;
			NavigationPane pane;

			internal ItemCollection(NavigationPane pane)
			{
				this.pane = pane;
				items = new ArrayList();
			}

			internal ItemCollection(NavigationPane pane, int capacity)
			{
				 items = new ArrayList(capacity);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return items.GetEnumerator();
			}

			bool ICollection.IsSynchronized
			{
				get{ return true; }
			}

			object ICollection.SyncRoot
			{
				get{ return null; }
			}

			void ICollection.CopyTo(Array array, int index)
			{
			}

			public int Count
			{
				get
				{
					return items.Count;
				}
			}

			public Item this [int index]
			{
				get
				{					
					return (Item)items[index];
				}
			}

			public int Add(Item item)
			{
				// Index is the position ArrayList.Add returns; the Fill dock makes the control
				// fill containerPanel once it is hosted.
				item.Index = items.Add(item);
				if(item.UserControl != null)
				{
					item.UserControl.Dock = DockStyle.Fill;
				}
				
				// Runs after Index is set because the new buttons are named from it, and a
				// Selected item is selected by that index.
				pane.OnItemAdded(item);
				return item.Index;
			}

			public void RemoveAt(int index)
			{
				// The buttons are removed before the list shrinks, because OverflowIndexOf uses
				// items.Count. For example, with 3 items, removing index 0 removes bottom-strip
				// button 3 - 0 = 3.
				pane.OnItemRemoved(index);
				items.RemoveAt(index);
				// Later items move down one place, so their Index is renumbered to match their new
				// position.
				for(int count=index;count<items.Count;count++)
				{
					((Item)items[count]).Index = count;
				}
				if(pane.selectedIndex > index)
				{
					pane.selectedIndex--;
				}
			}

			/// <summary>
			/// Hands out the backing list itself, not a copy; the options dialog is given it this
			/// way.
			/// </summary>
			internal ArrayList GetList()
			{
				return items;
			}

			/// <summary>
			/// Re-adds each item through Add, so indexes are renumbered, buttons are recreated and
			/// Selected items are reselected. The caller must first empty both strips, as
			/// OnNavigationPanOption does.
			/// </summary>
			internal void SetList(ArrayList items)
			{
				this.items.Clear();
				for(int count=0;count<items.Count;count++)
				{
					this.Add((Item)items[count]);
				}
			}
		}

		/// <summary>
		/// A label that acts as a splitter: while the mouse button is held, it reports vertical
		/// drags as whole steps of distance pixels.
		/// </summary>
		class GradientSplitter : Label
		{
			ProfessionalColorTable pct;
			bool mouseDown;
			int distance;
			static Bitmap bitmap;

			public delegate void PositionChangedHandler(object sender, int partNo);

			/// <summary>
			/// Loaded once on first use and shared by all instances.
			/// </summary>
			static Bitmap Bitmap
			{
				get
				{
					if(bitmap == null)
					{
						bitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Controls.Outlook.Resources.Splitter.bmp"));
						bitmap.MakeTransparent();
					}
					return bitmap;
				}
			}
			
			public event PositionChangedHandler PositionChanged;

			public GradientSplitter(int distance)
			{
				this.distance = distance;
				pct = new ProfessionalColorTable();
				this.Cursor = Cursors.SizeNS;
				this.MouseDown += new MouseEventHandler(StripSplitter_MouseDown);
				this.MouseUp += new MouseEventHandler(StripSplitter_MouseUp);
				this.MouseMove += new MouseEventHandler(StripSplitter_MouseMove);
				this.Paint += new PaintEventHandler(StripSplitter_Paint);
			}

			/// <summary>
			/// Fills the clip area with a vertical gradient and centres the grip bitmap
			/// horizontally at the top.
			/// </summary>
			void StripSplitter_Paint(object sender, PaintEventArgs e)
			{
				using(Brush brush = new LinearGradientBrush(e.ClipRectangle, pct.OverflowButtonGradientMiddle, pct.OverflowButtonGradientEnd, LinearGradientMode.Vertical))
				{
					e.Graphics.FillRectangle(brush, e.ClipRectangle);
					e.Graphics.DrawImage(Bitmap, new Point((Width-Bitmap.Width)/2,0));
				}
			}

			/// <summary>
			/// Moving up gives positive steps, which means more buttons. With distance 40, e.Y =
			/// -85 gives -(-85/40) = 2, and e.Y = 50 gives -1. Moves within ±40 pixels raise
			/// nothing.
			/// </summary>
			void StripSplitter_MouseMove(object sender, MouseEventArgs e)
			{
				if(mouseDown && PositionChanged != null)
				{
					if(e.Y > distance ||  e.Y < -1 * distance)
					{
						PositionChanged(this, -1 *(e.Y/distance));
					}
				}
			}

			void StripSplitter_MouseUp(object sender, MouseEventArgs e)
			{
				mouseDown = false;
			}

			void StripSplitter_MouseDown(object sender, MouseEventArgs e)
			{
				mouseDown = true;
			}
		}

		/// <summary>
		/// A fixed-size vertical strip of large buttons that hides itself when none are displayed.
		/// </summary>
		class StackToolStrip : ToolStrip
		{
			public StackToolStrip()
			{
				this.AutoSize = false;
				CanOverflow = false;
				GripStyle = ToolStripGripStyle.Hidden;
				LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
				this.Font = new Font(this.Font, FontStyle.Bold);
				RenderMode = ToolStripRenderMode.Professional;
				Renderer = new StackRenderer();
				ItemRemoved += new ToolStripItemEventHandler(StackStrip_ItemsChanged);
				ItemAdded += new ToolStripItemEventHandler(StackStrip_ItemsChanged);
				this.SizeChanged += new EventHandler(StackStrip_SizeChanged);
			}

			/// <summary>
			/// Keeps every stack button as wide as the strip and one LargeItemSize high.
			/// </summary>
			void StackStrip_SizeChanged(object sender, EventArgs e)
			{
				foreach(ToolStripButton button in this.Items)
				{
					button.Width = this.Width;
					button.Height = LargeItemSize;
				}
			}

			public int DisplayedItemsCount
			{
				// Laid out first: Mono fills DisplayedItems only in a layout pass, which comes after
				// ItemAdded.
				get{PerformLayout(); return DisplayedItems.Count;}
			}

			void StackStrip_ItemsChanged(object sender, ToolStripItemEventArgs e)
			{
				// Hides the strip whenever no button is actually displayed after the change.
				this.Visible = DisplayedItemsCount > 0;
			}
		}

		/// <summary>
		/// Skips the border. It picks a button gradient by state, in this order: pressed (or
		/// checked and hovered), checked, hovered, then the default. It then draws a one-pixel
		/// bottom line that separates the stacked buttons.
		/// </summary>
		class StackRenderer : ToolStripProfessionalRenderer
		{
			ProfessionalColorTable pct;

			public StackRenderer()
			{
				pct = new ProfessionalColorTable();
			}

			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
			}

			protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
			{
				Graphics graphics = e.Graphics;
				Rectangle r = new Rectangle(Point.Empty, e.Item.Size);
				ToolStripButton b = e.Item as ToolStripButton;
				Color begin = pct.ToolStripGradientBegin;
				Color end = pct.ToolStripGradientEnd;

				if(b.Pressed || 
				   (b.Checked && b.Selected))
				{
					begin = pct.ButtonPressedGradientBegin;
					end = pct.ButtonPressedGradientEnd;
				}
				else if(b.Checked)
				{
					begin = pct.ButtonCheckedGradientBegin;
					end = pct.ButtonCheckedGradientEnd;
				}
				else if(b.Selected)
				{
					begin = pct.ButtonSelectedGradientBegin;
					end = pct.ButtonSelectedGradientEnd;
				}

				using(Brush brush = new LinearGradientBrush(r, begin, end, LinearGradientMode.Vertical))
				{
					graphics.FillRectangle(brush, r);
				}

				graphics.DrawLine(new Pen(pct.ToolStripBorder), r.X, r.Height-1, r.X+r.Width-1, r.Height-1);

			}
		}

		/// <summary>
		/// Uses the same state-based gradients as StackRenderer but draws no separator line, and it
		/// also paints the strip background.
		/// </summary>
		class OverflowRenderer : ToolStripProfessionalRenderer
		{
			ProfessionalColorTable pct;

			public OverflowRenderer()
			{
				pct = new ProfessionalColorTable();
			}

			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
			}

			protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
			{
				Graphics graphics = e.Graphics;
				Rectangle r = new Rectangle(Point.Empty, e.Item.Size);
				ToolStripButton b = e.Item as ToolStripButton;
				Color begin = pct.ToolStripGradientBegin;
				Color end = pct.ToolStripGradientEnd;

				if(b.Pressed || 
				   (b.Checked && b.Selected))
				{
					begin = pct.ButtonPressedGradientBegin;
					end = pct.ButtonPressedGradientEnd;
				}
				else if(b.Checked)
				{
					begin = pct.ButtonCheckedGradientBegin;
					end = pct.ButtonCheckedGradientEnd;
				}
				else if(b.Selected)
				{
					begin = pct.ButtonSelectedGradientBegin;
					end = pct.ButtonSelectedGradientEnd;
				}

				using(Brush brush = new LinearGradientBrush(r, begin, end, LinearGradientMode.Vertical))
				{
					graphics.FillRectangle(brush, r);
				}
			}

			protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
			{
				Rectangle toolRect = new Rectangle(Point.Empty, e.ToolStrip.Size);

				// The gradient is computed across AffectedBounds and used to fill the whole strip.
				using(Brush brush = new LinearGradientBrush(e.AffectedBounds, pct.ToolStripGradientBegin, pct.ToolStripGradientEnd, LinearGradientMode.Vertical))
				{
					e.Graphics.FillRectangle(brush, toolRect);
				}
			}
		}

		/// <summary>
		/// LargeItemSize is the stack button height and the unit used to turn pane height into item
		/// counts.
		/// </summary>
		const int LargeItemSize = 32;
		/// <summary>
		/// Width of each small button in the bottom strip.
		/// </summary>
		const int SmallItemSize = 22;
		/// <summary>
		/// Width of the configuration button.
		/// </summary>
		const int OptionItemSize = 18;
		const int SmallToolStripHeight = 30;
		/// <summary>
		/// Pane height reserved before any room counts toward DisplayItemCapacity.
		/// </summary>
		const int MinPanelHeight = 200;

		GradientLable gradientHeader;
		Panel containerPanel;
		GradientSplitter splitter;
		StackToolStrip stackToolStrip;
		ToolStrip toolStripOverflow;
		ContextMenuStrip contextMenu;
		ImageList internalImageList;
		/// <summary>
		/// -1 means nothing is selected.
		/// </summary>
		int selectedIndex = -1;
		/// <summary>
		/// Height at the last resize, used to turn the next resize into a row delta.
		/// </summary>
		int prevHeight;
		/// <summary>
		/// User-chosen upper bound for displayItemCount. Load copies it from displayItemCount, and
		/// the splitter and Show More update it.
		/// </summary>
		int maxDisplayItemCount;
		ImageList smallImageList;
		ImageList largeImageList;
		ItemCollection items;
		/// <summary>
		/// Number of visible items placed in the stack; the rest go to the bottom strip.
		/// </summary>
		int displayItemCount;

		int DisplayItemCapacity
		{
			// Height 374 gives (374 - 200) / 32 = 5 rows. Any height at or below 200 gives 0.
			get{return Math.Max(0,(this.Height- MinPanelHeight)/LargeItemSize);}
		}

		int MaxDisplayItemCount
		{
			// The getter clamps the stored value to the current capacity; the setter stores it
			// unclamped.
			get{return Math.Min(maxDisplayItemCount, DisplayItemCapacity);}
			set{maxDisplayItemCount = value;}
		}

		int VisibleItemsCount
		{
			get
			{
				int count = 0;
				foreach(Item item in this.items)
				{
					if(item.Visible)
					{		 
						count++;
					}
				}
				return count;
			}
		}
		
		string HeaderText
		{
			get{return gradientHeader.Text;}
			set{gradientHeader.Text = value;}
		}

		public bool HeaderVisible
		{
			get{return gradientHeader.Visible;}
			set{gradientHeader.Visible = value;}
		}

		public ImageList SmallImageList
		{
			get{return this.smallImageList;}
			set{this.smallImageList = value;}
		}

		public ImageList LargeImageList
		{
			get{return this.largeImageList;}
			set{this.largeImageList = value;}
		}

		public int SelectedIndex
		{
			get{return this.selectedIndex;}
			set
			{
				// Selects through the same path as a click on the stack button at value. A value
				// of -1 passes a null item, which clears the selection.
				toolStrip_ItemClicked(this, new ToolStripItemClickedEventArgs(value == -1 ? null : stackToolStrip.Items[value]));
				this.selectedIndex = value;
			}
		}

		public Item SelectedItem
		{
			get
			{
				if(this.selectedIndex != -1)
				{
					return items[this.SelectedIndex];
				}
				return null;
			}
		}

		public ItemCollection Items
		{
			get{return this.items;}
		}

		public event SelectedIndexChangedHandler SelectedIndexChanged;

		public int DisplayItemCount
		{
			get
			{
				return displayItemCount;
			}
			set
			{
				// No clamping happens here; callers bound the value before setting it.
				displayItemCount = value;
				this.UpdateVisibility();
			}
		}

		public NavigationPane()
		{
			InitializeComponent();

			ProfessionalColorTable pct = new ProfessionalColorTable();

			// The icons are loaded in a fixed order: index 0 for the configuration button, 1 for
			// Show More and 2 for Show Fewer.
			gradientHeader.BackColorGradientBegin = pct.OverflowButtonGradientMiddle;
			gradientHeader.BackColorGradientEnd = pct.OverflowButtonGradientEnd;
			gradientHeader.Font = new Font("Arial",(float)11.8,FontStyle.Bold);
			gradientHeader.ForeColor = SystemColors.ActiveCaptionText;
			toolStripOverflow.Height = SmallToolStripHeight;

			internalImageList.Images.Add(Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Controls.Outlook.Resources.Arrow.ico")));
			internalImageList.Images.Add(Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Controls.Outlook.Resources.Up.ico")));
			internalImageList.Images.Add(Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Controls.Outlook.Resources.Down.ico")));

			ToolStripButton button = new ToolStripButton();
			button.AutoSize = false;
			button.Width = OptionItemSize;
			button.Height = SmallToolStripHeight;
			button.CheckOnClick = true;
			button.DisplayStyle = ToolStripItemDisplayStyle.Image;
			button.ImageAlign = ContentAlignment.MiddleLeft;
			button.ImageScaling = ToolStripItemImageScaling.SizeToFit;
			button.Margin = new Padding(0);
			button.Name = "overflowButton0";
			button.Padding = new Padding(0);
			button.Image = internalImageList.Images[0];
			button.TextAlign = ContentAlignment.MiddleLeft;
			// This internal item makes toolStrip_ItemClicked open the configuration menu instead
			// of selecting anything.
			Item item = new Item("Configuration", 0,0,null);
			item.IsInternal = true;
			button.Tag = item;
			button.CheckOnClick = false;
			
			// Held at bottom-strip position 0; OnItemAdded inserts every item button after it.
			toolStripOverflow.Items.Add(button);
			
			this.VisibleChanged += new EventHandler(NavigationPane_VisibleChanged);
		}

		void NavigationPane_VisibleChanged(object sender, EventArgs e)
		{
			// Relayouts each time the pane becomes visible.
			if(this.Visible)
			{
				this.UpdateVisibility();
			}
		}

		/// <summary>
		/// Each new small button is inserted at position 1, so with 3 items the strip holds
		/// [config, 2, 1, 0]. Item 0 maps to 3 - 0 = 3 and item 2 maps to 1. Because
		/// toolStripOverflow is right to left, the configuration button sits at the far right.
		/// </summary>
		int OverflowIndexOf(int itemIndex)
		{
			return items.Count - itemIndex;
		}

		void UpdateVisibility()
		{
			// Gives the stack room for DisplayItemCount rows before the per-item visibility is
			// set.
			stackToolStrip.Height = DisplayItemCount * LargeItemSize;
			
			int visibleCount = 0;
			
			for(int i=0;i<items.Count;i++)
			{
				// Example: 4 items with item 1 hidden and DisplayItemCount 2 puts items 0 and 2 in
				// the stack, item 3 in the bottom strip, and item 1 in neither.
				stackToolStrip.Items[i].Visible = items[i].Visible && visibleCount < DisplayItemCount;
				if(items[i].Visible)
				{
					visibleCount++;
				}
				toolStripOverflow.Items[OverflowIndexOf(i)].Visible = items[i].Visible && ! stackToolStrip.Items[i].Visible;
			}
			
			// Shrinks the stack to the rows the layout actually displays.
			stackToolStrip.Height = stackToolStrip.DisplayedItemsCount * LargeItemSize;
		}

		void NavigationPane_Load(object sender, EventArgs e)
		{
			// Example: a configured DisplayItemCount of 6 becomes the max, and a height of 374
			// then clamps the shown count to 5.
			maxDisplayItemCount = displayItemCount;
			
			stackToolStrip.Height = this.Items.Count * LargeItemSize;
			DisplayItemCount = Math.Max(0, Math.Min(this.MaxDisplayItemCount, this.DisplayItemCount));
			
			for(int index=0;index<Items.Count;index++)
			{
				// Each Selected item is clicked through the stack button if it is displayed,
				// otherwise through the bottom-strip button. If several items are marked, the last
				// one stays selected.
				if(items[index].Selected)
				{
					this.toolStrip_ItemClicked(this, new ToolStripItemClickedEventArgs(stackToolStrip.Items[index].Visible ? stackToolStrip.Items[index] : toolStripOverflow.Items[OverflowIndexOf(index)]));
				}
			}
			prevHeight = this.Height;
			// Subscribed only after load, so resizes before then don't change counts.
			this.SizeChanged += new EventHandler(NavigationPane_SizeChanged);
		}

		/// <summary>
		/// LargeImageList and SmallImageList must be set before items are added, because images are
		/// looked up by index here.
		/// </summary>
		void OnItemAdded(Item item)
		{
			ToolStripButton button = new ToolStripButton();
			button.AutoSize = false;
			button.Width = this.Width;
			button.Height = LargeItemSize;
			button.CheckOnClick = false;
			button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
			button.ImageAlign = ContentAlignment.MiddleLeft;
			button.ImageScaling = ToolStripItemImageScaling.None;
			button.Margin = new Padding(0);
			button.Name = "stackButton" + item.Index.ToString();
			button.Padding = new Padding(0);
			button.Text = item.Title;
			button.Image = this.LargeImageList.Images[item.LargeImageIndex];
			button.TextAlign = ContentAlignment.MiddleLeft;
			button.Tag = item;
			button.Checked = item.Selected;
			stackToolStrip.Items.Add(button);
			
			ToolStripButton smallButton = new ToolStripButton();
			smallButton.AutoSize = false;
			smallButton.Width = SmallItemSize;
			smallButton.Height = SmallToolStripHeight;
			smallButton.CheckOnClick = false;
			smallButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			smallButton.ImageAlign = ContentAlignment.MiddleLeft;
			smallButton.ImageScaling = ToolStripItemImageScaling.None;
			smallButton.Margin = new Padding(0);
			smallButton.Name = "overflowButton" + item.Index.ToString();
			smallButton.Padding = new Padding(0);
			smallButton.Text = item.Title;
			smallButton.Image = this.SmallImageList.Images[item.SmallImageIndex];
			smallButton.TextAlign = ContentAlignment.MiddleLeft;
			smallButton.Tag = item;
			smallButton.Checked = item.Selected;
			// Inserted after the configuration button; see OverflowIndexOf.
			toolStripOverflow.Items.Insert(1,smallButton);

			if(item.Selected)
			{
				SelectedIndex = item.Index;
			}
		}

		/// <summary>
		/// Called before the list removes the item, so OverflowIndexOf still uses the old count.
		/// </summary>
		void OnItemRemoved(int index)
		{
			stackToolStrip.Items.RemoveAt(index);
			toolStripOverflow.Items.RemoveAt(OverflowIndexOf(index));
		}

		/// <summary>
		/// The dialog works on the live list. On OK, all stack buttons and the items.Count small
		/// buttons after the configuration button are removed. SetList then rebuilds everything,
		/// and the shown count is limited to the visible items.
		/// </summary>
		void OnNavigationPanOption(object sender, EventArgs args)
		{
			NavigationPaneOptions options = new NavigationPaneOptions();
			options.Items = this.Items.GetList();
			if(options.ShowDialog() == DialogResult.OK)
			{				
				stackToolStrip.Items.Clear();
				for(int index=0;index<items.Count;index++)
				{
					toolStripOverflow.Items.RemoveAt(1);
				}
				selectedIndex = -1;
				this.Items.SetList(options.Items);
				this.DisplayItemCount = Math.Min(this.displayItemCount, this.VisibleItemsCount);
			}
		}

		void OnShowMoreButtons(object sender, EventArgs args)
		{
			// Example: with capacity 5, a count of 3 becomes 4, and a count of 5 stays 5. Raising
			// the max as well keeps later resizes from undoing the change.
			this.DisplayItemCount = this.MaxDisplayItemCount = Math.Min(this.DisplayItemCount+1,this.DisplayItemCapacity);
		}

		void OnShowFewerButtons(object sender, EventArgs args)
		{
			// The lower bound comes from the menu, which disables this entry when the stack
			// displays nothing.
			this.DisplayItemCount--;
		}

		void OnChangeVisibleItem(object sender, EventArgs args)
		{
			// Tag holds the item's position when the menu was built; the menu is rebuilt on every
			// open.
			int index = (int)(sender as ToolStripMenuItem).Tag;
			Items[index].Visible = ! Items[index].Visible;
			this.UpdateVisibility();
		}

		void OnExtraItemClick(object sender, EventArgs args)
		{
			// Tag holds the item's Index; selection goes through that item's stack button.
			int index = (int)(sender as ToolStripMenuItem).Tag;
			toolStrip_ItemClicked(this, new ToolStripItemClickedEventArgs(stackToolStrip.Items[index]));
		}

		/// <summary>
		/// Rebuilt on every click of the configuration button. Entries 0 and 1 must stay Show More
		/// and Show Fewer, because the Enabled lines below address them by position.
		/// </summary>
		void CreateConfigureContexMenu()
		{				
			int visible = 0;
			
			contextMenu = new ContextMenuStrip();
			contextMenu.Items.Add("Show &More Buttons", internalImageList.Images[1], new EventHandler(OnShowMoreButtons));
			contextMenu.Items.Add("Show &Fewer Buttons", internalImageList.Images[2], new EventHandler(OnShowFewerButtons));
			contextMenu.Items.Add("Na&vigation Pane Options...", null, new EventHandler(OnNavigationPanOption));
			ToolStripMenuItem changeVisible = new ToolStripMenuItem("&Add or Remove Buttons");

			for(int index=0;index<this.Items.Count;index++)
			{
				Item item = this.Items[index];
				
				ToolStripMenuItem changeVisibleItem = new ToolStripMenuItem(item.Title, SmallImageList.Images[item.SmallImageIndex]);
				changeVisibleItem.Checked = item.Visible;
				changeVisibleItem.Tag = index;
				changeVisibleItem.Click +=new EventHandler(OnChangeVisibleItem);
				changeVisible.DropDownItems.Add(changeVisibleItem);
				
				if(item.Visible)
				{
					visible++;
				}
			}
			// More is enabled only while fewer buttons are displayed in the stack than there are
			// visible items.
			contextMenu.Items[0].Enabled = this.stackToolStrip.DisplayedItemsCount < visible;
			contextMenu.Items[1].Enabled = this.stackToolStrip.DisplayedItemsCount > 0;

			contextMenu.Items.Add(changeVisible);
			int currentDisplayCount = this.stackToolStrip.DisplayedItemsCount;
			// Estimates how many items are reachable without the menu. Width 288 fits (288 - 18) /
			// 22 = 12 small buttons, so 3 stack buttons give 15; visible items after the 15th are
			// listed as extra entries.
			currentDisplayCount += (this.toolStripOverflow.Width - OptionItemSize) / SmallItemSize;

			if(currentDisplayCount < this.VisibleItemsCount)
			{
				contextMenu.Items.Add(new ToolStripSeparator());
				int visibleCount = 0;
				for(int index=0;index<this.items.Count;index++)
				{
					if(this.items[index].Visible)
					{
						visibleCount++;
						if(visibleCount > currentDisplayCount)
						{
							ToolStripMenuItem extraItem = new ToolStripMenuItem(items[index].Title, this.SmallImageList.Images[items[index].SmallImageIndex], new EventHandler(OnExtraItemClick));
							extraItem.Tag = items[index].Index;
							extraItem.Checked = items[index].Selected;
							contextMenu.Items.Add(extraItem);
						}
					}
				}
			}
		}

		/// <summary>
		/// A positive distance means more buttons. Decreases can go down to 0, while increases stop
		/// at VisibleItemsCount and capacity. Example: a count of 2 with +2, 5 visible items and
		/// capacity 3 gives 3.
		/// </summary>
		void splitter_PositionChanged(object sender, int distance)
		{
			if(DisplayItemCount + distance >= 0 && DisplayItemCount + distance <= Items.Count)
			{
				if(distance < 0 && (DisplayItemCount + distance) >= 0)
				{
					MaxDisplayItemCount = DisplayItemCount = DisplayItemCount + distance;
				}
				else if(distance > 0 && (DisplayItemCount + distance) <= VisibleItemsCount)
				{
					MaxDisplayItemCount = DisplayItemCount = Math.Min(DisplayItemCount+distance, DisplayItemCapacity);
				}
			}
		}

		void NavigationPane_SizeChanged(object sender, EventArgs e)
		{
			// Growing by 70 pixels gives 2 and shrinking by 70 gives -2, which is set to 0. A
			// change of under 32 pixels gives 0, which is taken as 1. Shrinking takes effect
			// through the cap, because MaxDisplayItemCount falls with DisplayItemCapacity.
			int changeTo = (this.Height-prevHeight)/LargeItemSize;
			if(changeTo < 0)
			{
				changeTo = 0;
			}
			else if(changeTo == 0)
			{
				changeTo = 1;
			}
			DisplayItemCount = Math.Min(displayItemCount + changeTo, MaxDisplayItemCount);
			prevHeight = this.Height;
		}

		/// <summary>
		/// A null clicked item clears the selection, and clicking the already-selected item does
		/// nothing.
		/// </summary>
		void toolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{	
			Item item = e.ClickedItem == null ? null : (Item)e.ClickedItem.Tag;
			if(item != null && item.IsInternal)
			{
				CreateConfigureContexMenu();
				// Opens the menu at the top right corner of the bottom strip.
				contextMenu.Show(this.PointToScreen(new Point(toolStripOverflow.Right, toolStripOverflow.Top)));
			}
			else if(item == null || SelectedIndex != item.Index)
			{				
				// selectedIndex changes only after both steps, so SelectedItem here still returns
				// the previous item.
				if(SelectedItem != null)
				{
					if(SelectedItem.UserControl != null)
					{
						// The panel is cleared only when the previous item hosted a control.
						containerPanel.Controls.Clear();
					}						
					((ToolStripButton)stackToolStrip.Items[SelectedItem.Index]).Checked = false;
					((ToolStripButton)toolStripOverflow.Items[OverflowIndexOf(SelectedItem.Index)]).Checked = false;

					gradientHeader.Text = "";
					SelectedItem.Selected = false;
				}

				if(item != null)
				{
					// The new item's buttons are checked in both strips so either one shows the
					// selection.
					containerPanel.Controls.Add(item.UserControl);
					((ToolStripButton)stackToolStrip.Items[item.Index]).Checked = true;
					((ToolStripButton)toolStripOverflow.Items[OverflowIndexOf(item.Index)]).Checked = true;
					gradientHeader.Text = item.Title;
					item.Selected = true;
				}

				selectedIndex = item == null ? -1 : item.Index;
				if(item != null && item.UserControl != null)
				{
					item.UserControl.Focus();
				}
				if(SelectedIndexChanged != null)
				{
					// Raised with the original sender, so a programmatic change reports the pane
					// itself.
					SelectedIndexChanged(sender, null);
				}
			}
		}
		
		/// <summary>
		/// Items is created here because the constructor and Load use it. Docking works from the
		/// last added control back to the first, so the bottom strip takes the bottom edge first.
		/// The stack, splitter and header follow, and containerPanel fills the rest.
		/// </summary>
		private void InitializeComponent()
		{
			this.internalImageList = new ImageList();
			this.stackToolStrip = new StackToolStrip();
			this.items = new ItemCollection(this);
			this.gradientHeader = new GradientLable();
			this.containerPanel = new Panel();
			this.toolStripOverflow = new ToolStrip();
			this.SuspendLayout();
			// 
			// internalImageList
			// 
			this.internalImageList.ColorDepth = ColorDepth.Depth32Bit;
			this.internalImageList.ImageSize = new Size(16, 16);
			
			// 
			// toolStripOverflow
			// 
			this.toolStripOverflow.AutoSize = false;
			this.toolStripOverflow.Dock = DockStyle.Bottom;
			this.toolStripOverflow.RightToLeft = RightToLeft.Yes;
			this.toolStripOverflow.CanOverflow = false;
			this.toolStripOverflow.GripStyle = ToolStripGripStyle.Hidden;
			this.toolStripOverflow.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.toolStripOverflow.RenderMode = ToolStripRenderMode.Professional;
			this.toolStripOverflow.Renderer = new OverflowRenderer();
			this.toolStripOverflow.ImageScalingSize = new Size(16, 16);
			this.toolStripOverflow.ItemClicked += new ToolStripItemClickedEventHandler(toolStrip_ItemClicked);
			// 
			// stackToolStrip
			// 
			this.stackToolStrip.Dock = DockStyle.Bottom;
			// Set again after Dock: Mono's Dock setter turns the strip back to a horizontal layout.
			this.stackToolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
			this.stackToolStrip.Height = 200;
			this.stackToolStrip.ImageScalingSize = new Size(24, 24);
			this.stackToolStrip.ItemClicked += new ToolStripItemClickedEventHandler(toolStrip_ItemClicked);
			// 
			// splitter
			// 
			this.splitter = new NavigationPane.GradientSplitter(40);
			this.splitter.BackColor = System.Drawing.Color.Yellow;
			this.splitter.Height = 6;
			this.splitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter.PositionChanged +=new NavigationPane.GradientSplitter.PositionChangedHandler(splitter_PositionChanged);
			// 
			// gradientHeader
			// 
			this.gradientHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.gradientHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.gradientHeader.Location = new System.Drawing.Point(0, 0);
			this.gradientHeader.Name = "header";
			this.gradientHeader.Size = new System.Drawing.Size(288, 23);
			this.gradientHeader.TabIndex = 0;
			// 
			// containerPanel
			// 
			this.containerPanel.Dock = DockStyle.Fill;
			this.containerPanel.BackColor = System.Drawing.SystemColors.Window;
			this.containerPanel.AutoScroll = true;
			// 
			// NavigationPane
			// 
			this.Name = "NavigationPane";
			this.Size = new System.Drawing.Size(288, 374);
			this.MinimumSize = new System.Drawing.Size(40, 80);
			this.Load += new System.EventHandler(this.NavigationPane_Load);
			this.Controls.Add(this.containerPanel);
			this.Controls.Add(this.gradientHeader);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.stackToolStrip);
			this.Controls.Add(this.toolStripOverflow);
			this.ResumeLayout(false);
		}
	}
}
