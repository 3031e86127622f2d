using System;
using System.Collections;
using System.Runtime.InteropServices;

using LansaRel.Win32.MMC;
using IDataObject = LansaRel.Win32.Shell.IDataObject;

namespace LansaRel.Admin
{
	/// <summary>
	/// The snap-in as the console's scope pane sees it: it owns the node registry (cookie to
	/// BaseNode), expands nodes and creates the component that fills the result pane.
	/// </summary>
	public class ComponentData : IComponentData
	{
		const int S_OK = 0;

		/// <summary>
		/// Nodes by cookie; the cookie is the index in this list, so the root node is cookie 0,
		/// the cookie the console uses for the snap-in's static node.
		/// </summary>
		ArrayList nodes = new ArrayList();
		/// <summary>
		/// Scope image index of each kind of node.
		/// </summary>
		public Hashtable ImageIndexes = new Hashtable();
		/// <summary>
		/// The console object (IConsoleNameSpace2) the nodes insert themselves into.
		/// </summary>
		public object ConsoleNameSpace;
		internal Component component;
		BaseNode root;

		public ComponentData()
		{
			// Every node uses the snap-in's static folder image.
			foreach (NodeFlag flag in Enum.GetValues(typeof(NodeFlag)))
				ImageIndexes[flag] = 0;

			root = new BaseNode(this);
			root.DisplayName = RC.MainLayout.Root;
			root.Flag = NodeFlag.Root;
			root.HasChils = true;
		}

		public int Register(BaseNode node)
		{
			nodes.Add(node);
			return nodes.Count - 1;
		}

		public BaseNode FindNode(int cookie)
		{
			return (BaseNode)nodes[cookie];
		}

		public void Initialize(object pUnknown)
		{
			ConsoleNameSpace = pUnknown;
		}

		public void CreateComponent(out IComponent ppComponent)
		{
			component = new Component(this);
			ppComponent = component;
		}

		public int Notify(IDataObject lpDataObject, uint aevent, IntPtr arg, IntPtr param)
		{
			DataObject dataObject = lpDataObject as DataObject;
			if (aevent == (uint)Component.MMCN.EXPAND && dataObject != null && arg != IntPtr.Zero)
			{
				BaseNode node = dataObject.m_Node;
				// The console inserts the static node itself and hands its handle over here.
				if (node == root)
					root.HScopeItem = (int)param;
				node.OnExpand(node.Cookie);
			}
			return S_OK;
		}

		public void Destroy()
		{
		}

		public void QueryDataObject(int cookie, uint type, out IDataObject ppDataObject)
		{
			ppDataObject = new DataObject(cookie, CCT.SCOPE, FindNode(cookie), null);
		}

		public void GetDisplayInfo(ref SCOPEDATAITEM ResultDataItem)
		{
			FindNode(ResultDataItem.lParam).GetDisplayInfo(ref ResultDataItem);
		}

		public int CompareObjects(IDataObject lpDataObjectA, IDataObject lpDataObjectB)
		{
			return ((DataObject)lpDataObjectA).m_Cookie == ((DataObject)lpDataObjectB).m_Cookie ? S_OK : 1;
		}

		/// <summary>
		/// Context menu of a node in the scope pane: the node's view adds its items.
		/// </summary>
		public void AddMenuItems(IDataObject piDataObject, IContextMenuCallback piCallback, ref int pInsertionAllowed)
		{
			component.AddMenuItems(piDataObject, piCallback, ref pInsertionAllowed);
		}

		public void Command(int lCommandID, IDataObject piDataObject)
		{
			component.Command(lCommandID, piDataObject);
		}
	}
}
