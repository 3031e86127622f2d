// Stand-in for the SuperList list control (LansaRel.Controls.SuperList), a third-party grouping
// list that 019's published-documents view (PublishControl, Publish.cs) is built on. Only the
// members 019 calls are here. The list is shown by a ListView: rows come from the column
// accessors, groups from the first grouped column; the section classes carry the layout and
// paint hooks that 019 overrides.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

using LansaRel.Controls.SuperList.Sections;

namespace LansaRel.Controls.SuperList
{
	public delegate object ColumnItemValueAccessor(object item);
	public delegate void ColumnItemValueUpdater(object item, object value);
	public delegate int ColumnComparitor(object x, object y);

	public enum Alignment
	{
		Left,
		Center,
		Right
	}

	/// <summary>
	/// A column: its caption and width, and how it reads (and groups) the row items.
	/// </summary>
	public class Column
	{
		public enum MoveToGroupBehaviour
		{
			Move,
			None
		}

		public Column(string name, string caption, int width, ColumnItemValueAccessor accessor)
		{
			Name = name;
			Caption = caption;
			Width = width;
			ColumnItemValueAccessor = accessor;
			GroupItemAccessor = accessor;
		}

		public string Name;
		public string Caption;
		public int Width;
		public bool IsVisible = true;
		public bool MultipleValue;
		public bool HasImage;
		public Alignment Alignment = Alignment.Left;
		public MoveToGroupBehaviour MoveBehaviour = MoveToGroupBehaviour.Move;
		public ColumnItemValueAccessor ColumnItemValueAccessor;
		public ColumnItemValueUpdater ColumnItemValueUpdater;
		public ColumnItemValueAccessor ColumnImageAccessor;
		public ColumnItemValueAccessor GroupItemAccessor;
		public ColumnComparitor Comparitor;
	}

	public class ColumnList : List<Column>
	{
		internal event EventHandler Changed;

		public new void Add(Column column)
		{
			base.Add(column);
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}

	public class ColumnCollection : ColumnList
	{
		public ColumnList GroupedItems = new ColumnList();
	}

	/// <summary>
	/// A row: a document row (ColumnGroup null) or the header of a group of the grouped column.
	/// </summary>
	public class RowIdentifier
	{
		public RowIdentifier(object[] items, Column columnGroup)
		{
			Items = items;
			ColumnGroup = columnGroup;
		}

		public object Items;
		public Column ColumnGroup;
	}

	public class SelectedItemsChangedEventArgs : EventArgs
	{
	}

	public class SelectedItemsCollection : List<RowIdentifier>
	{
		public delegate void DataChangedHandler(object sender, SelectedItemsChangedEventArgs e);
		public event DataChangedHandler DataChanged;

		internal void Set(IEnumerable<RowIdentifier> rows)
		{
			Clear();
			AddRange(rows);
			if (DataChanged != null)
				DataChanged(this, new SelectedItemsChangedEventArgs());
		}
	}

	public class ItemList : List<object>
	{
		internal event EventHandler Changed;

		public new void Add(object item)
		{
			base.Add(item);
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		public new void Clear()
		{
			base.Clear();
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}

	public class Helper
	{
		/// <summary>
		/// The form listing the columns that can be shown; none is open in this stand-in.
		/// </summary>
		public class AvailableSectionsForm : Form
		{
			public static Form CurrentForm
			{
				get { return null; }
			}
		}
	}

	/// <summary>
	/// The list control.
	/// </summary>
	public class ListControl : UserControl
	{
		private ListView listView = new ListView();
		private ColumnCollection columns = new ColumnCollection();
		private ItemList items = new ItemList();
		private SelectedItemsCollection selectedItems = new SelectedItemsCollection();
		private ListSection listSection;

		public SectionFactory SectionFactory = new SectionFactory();

		public ListControl()
		{
			listSection = new ListSection(this);
			listView.Dock = DockStyle.Fill;
			listView.View = View.Details;
			listView.FullRowSelect = true;
			listView.HideSelection = false;
			listView.SmallImageList = new ImageList();
			listView.SelectedIndexChanged += delegate
			{
				List<RowIdentifier> rows = new List<RowIdentifier>();
				foreach (ListViewItem item in listView.SelectedItems)
					rows.Add((RowIdentifier)item.Tag);
				selectedItems.Set(rows);
			};
			listView.MouseClick += delegate(object sender, MouseEventArgs e) { OnMouseClick(e); };
			listView.KeyDown += delegate(object sender, KeyEventArgs e) { OnKeyDown(e); };
			Controls.Add(listView);
			columns.Changed += delegate { Rebuild(); };
			columns.GroupedItems.Changed += delegate { Rebuild(); };
			items.Changed += delegate { Rebuild(); };
		}

		public ColumnCollection Columns
		{
			get { return columns; }
		}

		public ItemList Items
		{
			get { return items; }
		}

		public SelectedItemsCollection SelectedItems
		{
			get { return selectedItems; }
		}

		public RowIdentifier FocusedRow
		{
			get { return listView.FocusedItem == null ? null : (RowIdentifier)listView.FocusedItem.Tag; }
		}

		public ListSection ListSection
		{
			get { return listSection; }
		}

		public Section FocusedSection
		{
			get { return listSection; }
		}

		internal ListView ListView
		{
			get { return listView; }
		}

		private void Rebuild()
		{
			listView.BeginUpdate();
			listView.Items.Clear();
			listView.Columns.Clear();
			listView.Groups.Clear();

			List<Column> visible = columns.FindAll(delegate(Column c) { return c.IsVisible && !columns.GroupedItems.Contains(c); });
			foreach (Column column in visible)
				listView.Columns.Add(column.Caption, column.Width,
					column.Alignment == Alignment.Right ? HorizontalAlignment.Right :
					column.Alignment == Alignment.Center ? HorizontalAlignment.Center : HorizontalAlignment.Left);

			Column groupColumn = columns.GroupedItems.Count > 0 ? columns.GroupedItems[0] : null;
			Dictionary<string, ListViewGroup> groups = new Dictionary<string, ListViewGroup>();
			foreach (object item in items)
			{
				ListViewItem row = new ListViewItem();
				row.Tag = new RowIdentifier(new object[] { item }, null);
				for (int i = 0; i < visible.Count; i++)
				{
					object value = visible[i].ColumnItemValueAccessor(item);
					string text = value == null ? "" : value.ToString();
					if (i == 0)
						row.Text = text;
					else
						row.SubItems.Add(text);
					if (i == 0 && visible[i].HasImage && visible[i].ColumnImageAccessor != null)
					{
						object image = visible[i].ColumnImageAccessor(item);
						if (image is IntPtr && (IntPtr)image != IntPtr.Zero)
						{
							listView.SmallImageList.Images.Add(Icon.FromHandle((IntPtr)image));
							row.ImageIndex = listView.SmallImageList.Images.Count - 1;
						}
					}
				}
				if (groupColumn != null)
				{
					object key = groupColumn.GroupItemAccessor(item);
					string name = key == null ? "" : key.ToString();
					ListViewGroup group;
					if (!groups.TryGetValue(name, out group))
					{
						group = new ListViewGroup(name, name);
						group.Tag = new RowIdentifier(new object[] { item }, groupColumn);
						groups[name] = group;
						listView.Groups.Add(group);
					}
					row.Group = group;
				}
				listView.Items.Add(row);
			}
			listView.EndUpdate();
		}

		/// <summary>
		/// The visible columns and the grouping, kept under the key.
		/// </summary>
		public void SaveState(string keyPath)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
			{
				List<string> visible = new List<string>();
				foreach (Column column in columns)
					if (column.IsVisible)
						visible.Add(column.Name);
				List<string> grouped = new List<string>();
				foreach (Column column in columns.GroupedItems)
					grouped.Add(column.Name);
				key.SetValue("Columns", string.Join(";", visible.ToArray()));
				key.SetValue("Groups", string.Join(";", grouped.ToArray()));
			}
		}

		public void LoadState(string keyPath)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
			{
				if (key == null)
					return;
				List<string> visible = new List<string>(((string)key.GetValue("Columns", "")).Split(';'));
				List<string> grouped = new List<string>(((string)key.GetValue("Groups", "")).Split(';'));
				foreach (Column column in columns)
					column.IsVisible = visible.Contains(column.Name);
				columns.GroupedItems.Clear();
				foreach (Column column in columns)
					if (grouped.Contains(column.Name))
						columns.GroupedItems.Add(column);
			}
			Rebuild();
		}
	}
}

namespace LansaRel.Controls.SuperList.Sections
{
	/// <summary>
	/// A part of the list that lays itself out and paints.
	/// </summary>
	public class Section
	{
		public class GraphicsSettings
		{
			public GraphicsSettings(Graphics graphics)
			{
				Graphics = graphics;
			}

			public Graphics Graphics;
		}

		public Section(ListControl host)
		{
			Host = host;
		}

		public ListControl Host;
		public Section Parent;
		public Size Size;
		public Rectangle Rectangle;

		public Rectangle HostBasedRectangle
		{
			get { return Rectangle; }
		}

		public virtual void Layout(GraphicsSettings gs, Size maximumSize)
		{
			Size = new Size(maximumSize.Width, Host.Font.Height + 6);
		}

		public virtual void Paint(GraphicsSettings gs, Rectangle clipRect)
		{
		}
	}

	public class ScrollableSection : Section
	{
		public ScrollableSection(ListControl host) : base(host)
		{
		}

		public ScrollBar VScrollbar
		{
			get { return null; }
		}
	}

	public class HeaderSection : Section
	{
		public HeaderSection(ListControl host) : base(host)
		{
		}
	}

	public class RowSection : Section
	{
		public RowSection(ListControl host, RowIdentifier rowIdentifier) : base(host)
		{
			RowIdentifier = rowIdentifier;
		}

		public RowIdentifier RowIdentifier;
	}

	/// <summary>
	/// The rows of the list, with the expanded or collapsed state of the groups.
	/// </summary>
	public class ListSection : ScrollableSection
	{
		public enum GroupState
		{
			Expanded,
			Collapsed
		}

		private Dictionary<RowIdentifier, GroupState> states = new Dictionary<RowIdentifier, GroupState>();

		public ListSection(ListControl host) : base(host)
		{
		}

		public GroupState GetGroupState(RowIdentifier row)
		{
			GroupState state;
			return row != null && states.TryGetValue(row, out state) ? state : GroupState.Expanded;
		}

		/// <summary>
		/// Only the state is stored: the layout argument is ignored and the ListView keeps showing
		/// the rows of a collapsed group, where the real list hides them.
		/// </summary>
		public void SetGroupState(RowIdentifier row, GroupState state, bool layout)
		{
			states[row] = state;
		}

		public RowSection RowSectionFromRowIdentifier(RowIdentifier row)
		{
			RowSection section = new RowSection(Host, row);
			ListView listView = Host.ListView;
			foreach (ListViewItem item in listView.Items)
				if (item.Tag == row)
					section.Rectangle = item.Bounds;
			return section;
		}
	}

	/// <summary>
	/// The header of a group: the grouped column's value of the group's rows.
	/// </summary>
	public class GroupSection : RowSection
	{
		public GroupSection(ListControl listControl, RowIdentifier rowIdentifier, HeaderSection headerSection, int position, int groupIndentWidth)
			: base(listControl, rowIdentifier)
		{
			IndentWidth = position * groupIndentWidth;
			ListSection = listControl.ListSection;
			Font = listControl.Font;
		}

		public int IndentWidth;
		public ListSection ListSection;
		public Font Font;
		public bool IsSelected;

		public object Item
		{
			get { return ((object[])RowIdentifier.Items)[0]; }
		}

		public string Text
		{
			get
			{
				object value = RowIdentifier.ColumnGroup.GroupItemAccessor(Item);
				return value == null ? "" : value.ToString();
			}
		}

		protected void GetDrawRectangles(out Rectangle expandGlyphRectangle, out Rectangle titleRectangle)
		{
			expandGlyphRectangle = new Rectangle(Rectangle.X + IndentWidth, Rectangle.Y, 16, Rectangle.Height);
			titleRectangle = new Rectangle(Rectangle.X + IndentWidth + 16, Rectangle.Y, Math.Max(0, Rectangle.Width - IndentWidth - 16), Rectangle.Height);
		}
	}

	/// <summary>
	/// Makes the sections of the list; a list's factory can be replaced to draw groups its own
	/// way.
	/// </summary>
	public class SectionFactory
	{
		public virtual GroupSection CreateGroupSection(ListControl listControl, RowIdentifier ri, HeaderSection headerSection, int position, int groupIndentWidth)
		{
			return new GroupSection(listControl, ri, headerSection, position, groupIndentWidth);
		}
	}
}

namespace LansaRel.Controls.SuperList.WinFormsUtility.Drawing
{
	/// <summary>
	/// Text drawing with the list's options.
	/// </summary>
	public class GdiPlusEx
	{
		public enum TextSplitting
		{
			SingleLineEllipsis,
			MultiLine
		}

		public enum Ampersands
		{
			Display,
			MakeShortcut
		}

		public enum Alignment
		{
			Left,
			Right,
			Center
		}

		public static void DrawString(Graphics graphics, string text, Font font, Color color, Rectangle rect, TextSplitting splitting, Ampersands ampersands)
		{
			DrawString(graphics, text, font, color, rect, Alignment.Left, splitting, ampersands);
		}

		public static void DrawString(Graphics graphics, string text, Font font, Color color, Rectangle rect, Alignment alignment, TextSplitting splitting, Ampersands ampersands)
		{
			using (StringFormat format = new StringFormat())
			using (Brush brush = new SolidBrush(color))
			{
				format.Alignment = alignment == Alignment.Right ? StringAlignment.Far : alignment == Alignment.Center ? StringAlignment.Center : StringAlignment.Near;
				if (splitting == TextSplitting.SingleLineEllipsis)
				{
					format.FormatFlags |= StringFormatFlags.NoWrap;
					format.Trimming = StringTrimming.EllipsisCharacter;
				}
				format.HotkeyPrefix = ampersands == Ampersands.Display ? System.Drawing.Text.HotkeyPrefix.None : System.Drawing.Text.HotkeyPrefix.Show;
				graphics.DrawString(text, font, brush, rect, format);
			}
		}
	}
}
