// Stand-in for the Microsoft Management Console's window: a scope tree, a result list, a verb bar,
// context menus and a status bar, with the console interfaces a snap-in calls (IConsole2,
// IConsoleNameSpace2, IResultData, IHeaderCtrl2, IConsoleVerb, IImageList, IContextMenuCallback).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using LansaRel.Win32.MMC;
using IDataObject = LansaRel.Win32.Shell.IDataObject;

namespace Mmc
{
	public class ConsoleWindow : Form, IConsole2, IConsoleNameSpace2, IResultData, IHeaderCtrl2, IConsoleVerb, IImageList, IContextMenuCallback
	{
		// Console notifications (mmc.h MMC_NOTIFY_TYPE).
		const uint MMCN_ADD_IMAGES = 0x8002, MMCN_DBLCLICK = 0x8008, MMCN_DELETE = 0x8009, MMCN_EXPAND = 0x800B,
			MMCN_REFRESH = 0x8012, MMCN_RENAME = 0x8014, MMCN_SELECT = 0x8015, MMCN_SHOW = 0x8016;
		const int MMC_MULTI_SELECT_COOKIE = -2;
		const int S_OK = 0, S_FALSE = 1;
		const uint RDIS_FOCUSED = 0x1, RDIS_SELECTED = 0x2;
		const int MMC_SINGLESEL = 0x1, MMC_ENSUREFOCUSVISIBLE = 0x8;
		const int ILSIF_LEAVE_SMALL_ICON = 0x20000000, ILSIF_LEAVE_LARGE_ICON = 0x40000000;

		class ScopeItem
		{
			public int ID;
			public int Cookie;
			public bool Expanded;
		}

		class ResultRow
		{
			public int ItemID;
			public int LParam;
			public int Image = -1;
		}

		readonly IComponentData snapin;
		IComponent component;
		readonly TreeView scope = new TreeView();
		readonly ListView result = new ListView();
		readonly ToolStrip verbBar = new ToolStrip();
		readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();
		readonly ImageList smallImages = new ImageList();
		readonly Dictionary<int, TreeNode> scopeItems = new Dictionary<int, TreeNode>();
		readonly Dictionary<uint, ToolStripButton> verbs = new Dictionary<uint, ToolStripButton>();
		int nextScopeID = 1;
		int nextItemID = 1;
		TreeNode shownNode;
		bool ensureFocusVisible;
		bool selecting;

		// The menu being filled through IContextMenuCallback.AddItem.
		ContextMenuStrip building;
		IDataObject menuObject;
		object menuTarget;

		/// <summary>
		/// The last failure a snap-in call returned (shown in the status bar).
		/// </summary>
		public Exception LastError;

		public ConsoleWindow(IComponentData snapin, string title)
		{
			this.snapin = snapin;
			Text = title;
			ClientSize = new Size(760, 480);

			scope.Dock = DockStyle.Left;
			scope.Width = 220;
			scope.HideSelection = false;
			scope.BeforeExpand += (s, e) => Expand(e.Node);
			scope.AfterSelect += (s, e) => ShowScope(e.Node);
			scope.NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Right) ShowMenu(ScopeData(e.Node), snapin, scope, e.Location); };

			result.Dock = DockStyle.Fill;
			result.View = View.Details;
			result.FullRowSelect = true;
			result.HideSelection = false;
			result.SmallImageList = smallImages;
			result.SelectedIndexChanged += (s, e) => OnResultSelection();
			result.DoubleClick += (s, e) => OnResultDoubleClick();
			result.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) ShowResultMenu(e.Location); };

			AddVerb(MMC_VERB.DELETE, "Delete", RunDelete);
			AddVerb(MMC_VERB.PROPERTIES, "Properties", RunProperties);
			AddVerb(MMC_VERB.RENAME, "Rename", RunRename);
			AddVerb(MMC_VERB.REFRESH, "Refresh", RunRefresh);
			// Print does nothing here, whereas the console sends the snap-in MMCN_PRINT.
			AddVerb(MMC_VERB.PRINT, "Print", () => { });
			verbBar.Dock = DockStyle.Top;

			StatusStrip status = new StatusStrip();
			status.Items.Add(statusLabel);

			Controls.Add(result);
			Controls.Add(new Splitter { Dock = DockStyle.Left });
			Controls.Add(scope);
			Controls.Add(verbBar);
			Controls.Add(status);

			// The console hands itself to the snap-in, creates its component, and inserts the
			// snap-in's static node (cookie 0).
			snapin.Initialize(this);
			snapin.CreateComponent(out component);
			component.Initialize(this);

			SCOPEDATAITEM root = new SCOPEDATAITEM();
			root.mask = (uint)SCOPEDATAITEM_MASK.DISPLAYNAME;
			root.lParam = 0;
			snapin.GetDisplayInfo(ref root);
			TreeNode rootNode = NewScopeNode(TakeString(root.displayname), 0, true);
			scope.Nodes.Add(rootNode);
		}

		void AddVerb(MMC_VERB verb, string text, Action run)
		{
			ToolStripButton button = new ToolStripButton(text);
			button.Enabled = false;
			button.Click += (s, e) => run();
			verbBar.Items.Add(button);
			verbs[(uint)verb] = button;
		}

		TreeNode NewScopeNode(string text, int cookie, bool hasChildren)
		{
			ScopeItem item = new ScopeItem { ID = nextScopeID++, Cookie = cookie };
			TreeNode node = new TreeNode(text);
			node.Tag = item;
			if (hasChildren)
				node.Nodes.Add(new TreeNode(""));
			scopeItems[item.ID] = node;
			return node;
		}

		static string TakeString(IntPtr p)
		{
			if (p == IntPtr.Zero || p == new IntPtr(-1))
				return "";
			string s = Marshal.PtrToStringUni(p);
			Marshal.FreeCoTaskMem(p);
			return s;
		}

		void Report(Exception e)
		{
			if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			LastError = e;
			statusLabel.Text = e.Message;
			Console.Error.WriteLine(e);
		}

		IDataObject ScopeData(TreeNode node)
		{
			IDataObject data;
			snapin.QueryDataObject(((ScopeItem)node.Tag).Cookie, (uint)CCT.SCOPE, out data);
			return data;
		}

		/// <summary>
		/// The data object of the result pane's selection, or of the shown scope node when no
		/// row is selected.
		/// </summary>
		IDataObject CurrentData()
		{
			IDataObject data;
			if (result.SelectedItems.Count > 1)
				component.QueryDataObject(MMC_MULTI_SELECT_COOKIE, (uint)CCT.RESULT, out data);
			else if (result.SelectedItems.Count == 1 && result.SelectedItems[0].Tag is ResultRow)
				component.QueryDataObject(((ResultRow)result.SelectedItems[0].Tag).LParam, (uint)CCT.RESULT, out data);
			else
				data = ScopeData(shownNode);
			return data;
		}

		int NotifyComponent(IDataObject data, uint aevent, IntPtr arg, IntPtr param)
		{
			IntPtr unknown = data == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(data);
			try
			{
				return component.Notify(unknown, aevent, arg, param);
			}
			catch (Exception e)
			{
				Report(e);
				return unchecked((int)0x80004005);
			}
			finally
			{
				if (unknown != IntPtr.Zero)
					Marshal.Release(unknown);
			}
		}

		void Expand(TreeNode node)
		{
			ScopeItem item = (ScopeItem)node.Tag;
			if (item.Expanded)
				return;
			item.Expanded = true;
			node.Nodes.Clear();
			try
			{
				snapin.Notify(ScopeData(node), MMCN_EXPAND, new IntPtr(1), new IntPtr(item.ID));
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		void ResetVerbs()
		{
			foreach (ToolStripButton button in verbs.Values)
			{
				button.Enabled = false;
				button.Visible = true;
			}
		}

		void ShowScope(TreeNode node)
		{
			if (shownNode != null)
				NotifyComponent(ScopeData(shownNode), MMCN_SHOW, IntPtr.Zero, new IntPtr(((ScopeItem)shownNode.Tag).ID));

			selecting = true;
			result.Items.Clear();
			result.Columns.Clear();
			selecting = false;
			ResetVerbs();
			statusLabel.Text = "";
			shownNode = node;
			ScopeItem item = (ScopeItem)node.Tag;

			try
			{
				IntPtr viewType;
				int options;
				// Only the multiselect option is read; the view type is ignored and a list is
				// always shown, where the console shows the view the component names.
				component.GetResultViewType(item.Cookie, out viewType, out options);
				result.MultiSelect = (options & MMC_VIEW_OPTIONS.PT_MULTISELECT) != 0;
			}
			catch (Exception e)
			{
				Report(e);
			}

			IDataObject data = ScopeData(node);
			NotifyComponent(data, MMCN_ADD_IMAGES, IntPtr.Zero, new IntPtr(item.ID));
			NotifyComponent(data, MMCN_SHOW, new IntPtr(1), new IntPtr(item.ID));
			NotifyComponent(data, MMCN_SELECT, new IntPtr(0x10001), IntPtr.Zero);

			// A node without a list of its own shows its child nodes.
			if (result.Columns.Count == 0 && result.Items.Count == 0)
			{
				Expand(node);
				result.Columns.Add("Name", 300);
				foreach (TreeNode child in node.Nodes)
					result.Items.Add(new ListViewItem(child.Text) { Tag = child });
			}
			RefreshRows();
		}

		/// <summary>
		/// Asks the component for the text and image of every cell.
		/// </summary>
		void RefreshRows()
		{
			foreach (ListViewItem item in result.Items)
				RefreshRow(item);
		}

		void RefreshRow(ListViewItem item)
		{
			ResultRow row = item.Tag as ResultRow;
			if (row == null)
				return;
			int columns = Math.Max(1, result.Columns.Count);
			while (item.SubItems.Count < columns)
				item.SubItems.Add("");
			for (int col = 0; col < columns; col++)
			{
				RESULTDATAITEM rdi = new RESULTDATAITEM();
				rdi.mask = RDI.STR | (col == 0 ? RDI.IMAGE : 0);
				rdi.itemID = row.ItemID;
				rdi.lParam = row.LParam;
				rdi.nCol = col;
				rdi.nImage = row.Image;
				try
				{
					component.GetDisplayInfo(ref rdi);
				}
				catch (Exception e)
				{
					Report(e);
					return;
				}
				item.SubItems[col].Text = TakeString(rdi.str);
				if (col == 0 && smallImages.Images.ContainsKey(rdi.nImage.ToString()))
					item.ImageKey = rdi.nImage.ToString();
			}
		}

		ListViewItem FindRow(int itemID)
		{
			foreach (ListViewItem item in result.Items)
				if (item.Tag is ResultRow && ((ResultRow)item.Tag).ItemID == itemID)
					return item;
			return null;
		}

		void OnResultSelection()
		{
			if (selecting || shownNode == null)
				return;
			ResetVerbs();
			if (result.SelectedItems.Count == 0)
				NotifyComponent(ScopeData(shownNode), MMCN_SELECT, new IntPtr(0x10001), IntPtr.Zero);
			else if (result.SelectedItems[0].Tag is ResultRow)
				NotifyComponent(CurrentData(), MMCN_SELECT, new IntPtr(0x10000), IntPtr.Zero);
		}

		void OnResultDoubleClick()
		{
			if (result.SelectedItems.Count != 1)
				return;
			TreeNode child = result.SelectedItems[0].Tag as TreeNode;
			if (child != null)
			{
				scope.SelectedNode = child;
				return;
			}
			// The console carries out the default verb when the snap-in leaves it the double-click.
			if (NotifyComponent(CurrentData(), MMCN_DBLCLICK, IntPtr.Zero, IntPtr.Zero) == S_FALSE && verbs[(uint)MMC_VERB.PROPERTIES].Enabled)
				RunProperties();
		}

		void RunDelete()
		{
			NotifyComponent(CurrentData(), MMCN_DELETE, IntPtr.Zero, IntPtr.Zero);
			RefreshRows();
		}

		void RunRefresh()
		{
			NotifyComponent(CurrentData(), MMCN_REFRESH, IntPtr.Zero, IntPtr.Zero);
			RefreshRows();
		}

		void RunProperties()
		{
			try
			{
				// Only QueryPagesFor is called, so no pages are created and no sheet appears; the
				// console goes on to CreatePropertyPages and shows the sheet.
				IExtendPropertySheet2 sheets = component as IExtendPropertySheet2;
				if (sheets != null)
					sheets.QueryPagesFor(CurrentData());
			}
			catch (Exception e)
			{
				Report(e);
			}
			RefreshRows();
		}

		/// <summary>
		/// The name that Rename gives the selected row; asked from the user when null.
		/// </summary>
		public string NewName;

		void RunRename()
		{
			IDataObject data = CurrentData();
			if (NotifyComponent(data, MMCN_RENAME, new IntPtr(1), IntPtr.Zero) != S_OK)
				return;
			string name = NewName ?? AskName(result.SelectedItems.Count > 0 ? result.SelectedItems[0].Text : "");
			NewName = null;
			if (name == null)
				return;
			IntPtr text = Marshal.StringToCoTaskMemUni(name);
			NotifyComponent(data, MMCN_RENAME, IntPtr.Zero, text);
			Marshal.FreeCoTaskMem(text);
			RefreshRows();
		}

		string AskName(string current)
		{
			using (Form form = new Form())
			{
				TextBox box = new TextBox { Text = current, Dock = DockStyle.Top };
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
				form.Text = "Rename";
				form.ClientSize = new Size(260, 56);
				form.Controls.Add(box);
				form.Controls.Add(ok);
				form.AcceptButton = ok;
				return form.ShowDialog(this) == DialogResult.OK ? box.Text : null;
			}
		}

		/// <summary>
		/// Fills a context menu: the snap-in (scope node) or its component (result rows) adds its
		/// items through IContextMenuCallback.
		/// </summary>
		ContextMenuStrip BuildMenu(IDataObject data, object target)
		{
			// The menu holds only what the snap-in adds, without the console's own items such as
			// View and Properties.
			building = new ContextMenuStrip();
			menuObject = data;
			menuTarget = target;
			int allowed = (int)(CCM.INSERTIONALLOWED_TOP | CCM.INSERTIONALLOWED_NEW | CCM.INSERTIONALLOWED_TASK | CCM.INSERTIONALLOWED_VIEW);
			try
			{
				AddMenuItems(target, data, ref allowed);
			}
			catch (Exception e)
			{
				Report(e);
			}
			ContextMenuStrip menu = building;
			building = null;
			return menu;
		}

		/// <summary>
		/// IExtendContextMenu.AddMenuItems of the snap-in object (the interface is called by its
		/// members: the Win32 part declares no IExtendContextMenu).
		/// </summary>
		void AddMenuItems(object target, IDataObject data, ref int allowed)
		{
			object[] args = { data, this, allowed };
			target.GetType().GetMethod("AddMenuItems", new Type[] { typeof(IDataObject), typeof(IContextMenuCallback), typeof(int).MakeByRefType() }).Invoke(target, args);
			allowed = (int)args[2];
		}

		void ShowMenu(IDataObject data, object target, Control control, Point at)
		{
			ContextMenuStrip menu = BuildMenu(data, target);
			if (menu.Items.Count > 0)
				menu.Show(control, at);
		}

		void ShowResultMenu(Point at)
		{
			if (result.SelectedItems.Count > 0 && result.SelectedItems[0].Tag is ResultRow)
				ShowMenu(CurrentData(), component, result, at);
			else if (shownNode != null)
				ShowMenu(ScopeData(shownNode), snapin, result, at);
		}

		public int AddItem(ref CONTEXTMENUITEM pItem)
		{
			if ((pItem.SpecialFlags & (int)CCM_SPECIAL.SEPARATOR) != 0)
			{
				building.Items.Add(new ToolStripSeparator());
				return S_OK;
			}
			// Checked marks, submenus and insertion points are ignored, so every item lands in one
			// flat menu, unlike the console's.
			ToolStripMenuItem item = new ToolStripMenuItem(pItem.Name);
			item.ToolTipText = pItem.StatusBarText;
			item.Enabled = (pItem.Flags & 0x3) == 0;	// neither grayed nor disabled
			int command = pItem.CommandID;
			IDataObject data = menuObject;
			object target = menuTarget;
			item.Click += (s, e) => RunCommand(target, command, data);
			building.Items.Add(item);
			return S_OK;
		}

		void RunCommand(object target, int command, IDataObject data)
		{
			try
			{
				target.GetType().GetMethod("Command", new Type[] { typeof(int), typeof(IDataObject) }).Invoke(target, new object[] { command, data });
			}
			catch (Exception e)
			{
				Report(e);
			}
			RefreshRows();
		}

		#region What a user does, by name (used by the jobs' tests)

		public TreeNode SelectPath(params string[] names)
		{
			TreeNode node = scope.Nodes[0];
			foreach (string name in names)
			{
				Expand(node);
				TreeNode next = null;
				foreach (TreeNode child in node.Nodes)
					if (child.Text == name)
						next = child;
				if (next == null)
					throw new ArgumentException("no node " + name + " under " + node.Text);
				node = next;
			}
			if (scope.SelectedNode == node)
				ShowScope(node);
			else
				scope.SelectedNode = node;
			if (shownNode != node)
				ShowScope(node);
			return node;
		}

		public string[] ChildNames(TreeNode node)
		{
			Expand(node);
			List<string> names = new List<string>();
			foreach (TreeNode child in node.Nodes)
				names.Add(child.Text);
			return names.ToArray();
		}

		public TreeNode Root
		{
			get { return scope.Nodes[0]; }
		}

		public string[] Columns
		{
			get
			{
				List<string> names = new List<string>();
				foreach (ColumnHeader column in result.Columns)
					names.Add(column.Text);
				return names.ToArray();
			}
		}

		public List<string[]> Rows
		{
			get
			{
				RefreshRows();
				List<string[]> rows = new List<string[]>();
				foreach (ListViewItem item in result.Items)
				{
					string[] cells = new string[item.SubItems.Count];
					for (int i = 0; i < cells.Length; i++)
						cells[i] = item.SubItems[i].Text;
					rows.Add(cells);
				}
				return rows;
			}
		}

		public void SelectRows(params int[] indexes)
		{
			selecting = true;
			result.SelectedItems.Clear();
			foreach (int index in indexes)
				result.Items[index].Selected = true;
			if (indexes.Length > 0)
				result.FocusedItem = result.Items[indexes[0]];
			selecting = false;
			OnResultSelection();
		}

		/// <summary>
		/// The context menu of the selected rows, or of the shown node when none is selected.
		/// </summary>
		public string[] MenuItems()
		{
			List<string> names = new List<string>();
			foreach (ToolStripItem item in CurrentMenu().Items)
				if (item is ToolStripMenuItem)
					names.Add(item.Text + (item.Enabled ? "" : " (grayed)"));
			return names.ToArray();
		}

		public void RunMenu(string name)
		{
			foreach (ToolStripItem item in CurrentMenu().Items)
				if (item.Text == name)
				{
					item.PerformClick();
					return;
				}
			throw new ArgumentException("no menu item " + name);
		}

		ContextMenuStrip CurrentMenu()
		{
			if (result.SelectedItems.Count > 0 && result.SelectedItems[0].Tag is ResultRow)
				return BuildMenu(CurrentData(), component);
			return BuildMenu(ScopeData(shownNode), snapin);
		}

		public bool VerbEnabled(MMC_VERB verb)
		{
			return verbs[(uint)verb].Enabled;
		}

		public void RunVerb(MMC_VERB verb)
		{
			verbs[(uint)verb].PerformClick();
		}

		public string StatusText
		{
			get { return statusLabel.Text; }
		}

		#endregion

		#region IConsole2

		public void QueryResultImageList(out IImageList ppImageList)
		{
			ppImageList = this;
		}

		public void QueryConsoleVerb(out IConsoleVerb ppConsoleVerb)
		{
			ppConsoleVerb = this;
		}

		public void SelectScopeItem(int hScopeItem)
		{
			TreeNode node = scopeItems[hScopeItem];
			if (scope.SelectedNode == node || shownNode == node)
				ShowScope(node);
			else
				scope.SelectedNode = node;
		}

		public void SetStatusText(string pszStatusText)
		{
			statusLabel.Text = pszStatusText;
		}

		#endregion

		#region IConsoleNameSpace2

		public void InsertItem(ref SCOPEDATAITEM item)
		{
			// relativeID is always taken as the parent, and the image fields are ignored. The
			// console can also read it as the previous or next sibling, depending on the mask.
			TreeNode parent = scopeItems[item.relativeID];
			string text;
			if (item.displayname == new IntPtr(-1))
			{
				SCOPEDATAITEM ask = new SCOPEDATAITEM();
				ask.mask = (uint)SCOPEDATAITEM_MASK.DISPLAYNAME;
				ask.lParam = item.lParam;
				snapin.GetDisplayInfo(ref ask);
				text = TakeString(ask.displayname);
			}
			else
				text = Marshal.PtrToStringUni(item.displayname);
			TreeNode node = NewScopeNode(text, item.lParam, item.cChildren != 0);
			parent.Nodes.Add(node);
			item.ID = ((ScopeItem)node.Tag).ID;
		}

		void IConsoleNameSpace2.DeleteItem(uint hItem, int deleteThis)
		{
			TreeNode node = scopeItems[(int)hItem];
			if (deleteThis != 0)
				node.Remove();
			else
				node.Nodes.Clear();
		}

		public void SetItem(ref SCOPEDATAITEM item)
		{
			TreeNode node = scopeItems[item.ID];
			if ((item.mask & (uint)SCOPEDATAITEM_MASK.DISPLAYNAME) != 0 && item.displayname != new IntPtr(-1))
				node.Text = Marshal.PtrToStringUni(item.displayname);
		}

		public void GetItem(ref SCOPEDATAITEM item)
		{
			item.lParam = ((ScopeItem)scopeItems[item.ID].Tag).Cookie;
		}

		public void GetChildItem(uint item, ref uint itemChild, ref int cookie)
		{
			TreeNode node = scopeItems[(int)item];
			SetScopeOut(node.Nodes.Count > 0 ? node.Nodes[0] : null, ref itemChild, ref cookie);
		}

		public void GetNextItem(uint item, ref uint itemChild, ref int cookie)
		{
			SetScopeOut(scopeItems[(int)item].NextNode, ref itemChild, ref cookie);
		}

		public void GetParentItem(uint item, ref uint itemParent, ref int cookie)
		{
			SetScopeOut(scopeItems[(int)item].Parent, ref itemParent, ref cookie);
		}

		static void SetScopeOut(TreeNode node, ref uint handle, ref int cookie)
		{
			ScopeItem item = node == null ? null : node.Tag as ScopeItem;
			handle = item == null ? 0 : (uint)item.ID;
			cookie = item == null ? 0 : item.Cookie;
		}

		public void Expand(uint hItem)
		{
			scopeItems[(int)hItem].Expand();
			Expand(scopeItems[(int)hItem]);
		}

		/// <summary>
		/// Empty here, whereas the console adds the extension snap-in to the item.
		/// </summary>
		public void AddExtension(uint hitem, IntPtr clsid)
		{
		}

		#endregion

		#region IResultData

		public void InsertItem(ref RESULTDATAITEM item)
		{
			ResultRow row = new ResultRow { ItemID = nextItemID++, LParam = item.lParam };
			if ((item.mask & RDI.IMAGE) != 0)
				row.Image = item.nImage;
			ListViewItem lvi = new ListViewItem("");
			lvi.Tag = row;
			result.Items.Add(lvi);
			item.itemID = row.ItemID;
		}

		void IResultData.DeleteItem(uint itemID, int nCol)
		{
			ListViewItem lvi = FindRow((int)itemID);
			if (lvi != null)
				lvi.Remove();
		}

		public void DeleteAllRsltItems()
		{
			selecting = true;
			result.Items.Clear();
			selecting = false;
		}

		public void SetItem(ref RESULTDATAITEM item)
		{
			ListViewItem lvi = FindRow(item.itemID);
			ResultRow row = (ResultRow)lvi.Tag;
			if ((item.mask & RDI.PARAM) != 0)
				row.LParam = item.lParam;
			if ((item.mask & RDI.IMAGE) != 0)
				row.Image = item.nImage;
			RefreshRow(lvi);
		}

		public void GetNextItem(ref RESULTDATAITEM item)
		{
			for (int i = item.nIndex + 1; i < result.Items.Count; i++)
			{
				ListViewItem lvi = result.Items[i];
				bool match = ((item.nState & RDIS_SELECTED) == 0 || lvi.Selected)
					&& ((item.nState & RDIS_FOCUSED) == 0 || result.FocusedItem == lvi);
				ResultRow row = lvi.Tag as ResultRow;
				if (match && row != null)
				{
					item.nIndex = i;
					item.itemID = row.ItemID;
					item.lParam = row.LParam;
					return;
				}
			}
			item.nIndex = -1;
		}

		public void ModifyItemState(int nIndex, uint itemID, uint uAdd, uint uRemove)
		{
			ListViewItem lvi = itemID != 0 ? FindRow((int)itemID) : result.Items[nIndex];
			if ((uAdd & RDIS_SELECTED) != 0)
			{
				if (!result.MultiSelect)
					result.SelectedItems.Clear();
				lvi.Selected = true;
			}
			if ((uRemove & RDIS_SELECTED) != 0)
				lvi.Selected = false;
			if ((uAdd & RDIS_FOCUSED) != 0)
			{
				result.FocusedItem = lvi;
				if (ensureFocusVisible)
					lvi.EnsureVisible();
			}
		}

		public void ModifyViewStyle(int add, int remove)
		{
			if ((add & MMC_SINGLESEL) != 0)
				result.MultiSelect = false;
			if ((remove & MMC_SINGLESEL) != 0)
				result.MultiSelect = true;
			if ((add & MMC_ENSUREFOCUSVISIBLE) != 0)
				ensureFocusVisible = true;
			if ((remove & MMC_ENSUREFOCUSVISIBLE) != 0)
				ensureFocusVisible = false;
		}

		public void UpdateItem(uint itemID)
		{
			ListViewItem lvi = FindRow((int)itemID);
			if (lvi != null)
				RefreshRow(lvi);
		}

		public void Sort(int nColumn, uint dwSortOptions, int lUserParam)
		{
			RefreshRows();
			// Rows are always compared by the text of their cells, and lUserParam is ignored. The
			// console asks the component through IResultDataCompare when it offers one.
			result.ListViewItemSorter = new ColumnComparer(nColumn, (dwSortOptions & 0x1) != 0);	// RSI_DESCENDING
			result.Sort();
			result.ListViewItemSorter = null;
		}

		class ColumnComparer : IComparer
		{
			readonly int column;
			readonly bool descending;

			public ColumnComparer(int column, bool descending)
			{
				this.column = column;
				this.descending = descending;
			}

			public int Compare(object x, object y)
			{
				ListViewItem a = (ListViewItem)x, b = (ListViewItem)y;
				string ta = column < a.SubItems.Count ? a.SubItems[column].Text : "";
				string tb = column < b.SubItems.Count ? b.SubItems[column].Text : "";
				int c = string.Compare(ta, tb, StringComparison.CurrentCultureIgnoreCase);
				return descending ? -c : c;
			}
		}

		#endregion

		#region IHeaderCtrl2

		public void InsertColumn(int nCol, string title, int nFormat, int nWidth)
		{
			// nFormat is ignored, so every column is left aligned whatever format the snap-in asks
			// for.
			result.Columns.Insert(Math.Min(nCol, result.Columns.Count), title, nWidth);
		}

		public void GetColumnText(int nCol, out IntPtr pText)
		{
			pText = Marshal.StringToCoTaskMemAuto(result.Columns[nCol].Text);
		}

		#endregion

		#region IConsoleVerb

		public void SetVerbState(uint eCmdID, uint nState, int bState)
		{
			ToolStripButton button;
			if (!verbs.TryGetValue(eCmdID, out button))
				return;
			// Only the enabled and hidden states take effect; states such as checked or pressed
			// are ignored.
			if ((nState & (uint)MMC_BUTTON_STATE.ENABLED) != 0)
				button.Enabled = bState != 0;
			if ((nState & (uint)MMC_BUTTON_STATE.HIDDEN) != 0)
				button.Visible = bState == 0;
		}

		#endregion

		#region IImageList

		public void ImageListSetIcon(IntPtr pIcon, int nLoc)
		{
			// Only the small images are shown; an entry with the leave-small flag sets the large one.
			if (pIcon == IntPtr.Zero || (nLoc & ILSIF_LEAVE_SMALL_ICON) != 0)
				return;
			string key = (nLoc & ~ILSIF_LEAVE_LARGE_ICON).ToString();
			try
			{
				Bitmap image = Icon.FromHandle(pIcon).ToBitmap();
				if (smallImages.Images.ContainsKey(key))
					smallImages.Images.RemoveByKey(key);
				smallImages.Images.Add(key, image);
			}
			catch (Exception)
			{
				// A handle this platform cannot draw leaves the row without an image.
			}
		}

		/// <summary>
		/// Empty here, so images given as a strip never show and only icons set through
		/// ImageListSetIcon appear. The console adds the strip's images.
		/// </summary>
		public void ImageListSetStrip(IntPtr pBMapSm, IntPtr pBMapLg, int nStartLoc, int cMask)
		{
		}

		#endregion
	}
}
