using System;
using System.Collections;
using System.Runtime.InteropServices;

using LansaRel.Win32.MMC;
using IDataObject = LansaRel.Win32.Shell.IDataObject;

namespace LansaRel.Admin
{
	/// <summary>
	/// The snap-in as the console's result pane sees it: each scope node kind has one
	/// ResultView, and the console's notifications, display requests, verbs and menu commands
	/// are handed to the view of the node being shown.
	/// </summary>
	public class Component : IComponent, IExtendPropertySheet2
	{
		const int S_OK = 0;
		const int S_FALSE = 1;

		/// <summary>
		/// Console notifications (MMC_NOTIFY_TYPE).
		/// </summary>
		public enum MMCN : uint
		{
			ADD_IMAGES = 0x8002,
			DBLCLICK = 0x8008,
			DELETE = 0x8009,
			EXPAND = 0x800B,
			REFRESH = 0x8012,
			RENAME = 0x8014,
			SELECT = 0x8015,
			SHOW = 0x8016,
			CONTEXTHELP = 0x8019
		}

		/// <summary>
		/// The rows of the result pane, keyed by the console's item ID (which the views also store
		/// as the row's lParam).
		/// </summary>
		public static Hashtable resultItems = new Hashtable();

		ComponentData snapin;
		IConsole2 console;
		Hashtable views = new Hashtable();
		ResultView currentView;
		BaseNode currentNode;

		public Component(ComponentData snapin)
		{
			this.snapin = snapin;
		}

		/// <summary>
		/// The view of a kind of node; nodes with no list of their own get the plain view.
		/// </summary>
		ResultView ViewOf(BaseNode node)
		{
			ResultView view = (ResultView)views[node.Flag];
			if (view != null)
				return view;

			switch (node.Flag)
			{
				case NodeFlag.Users: view = new Users(console); break;
				case NodeFlag.Roles: view = new Roles(console); break;
				case NodeFlag.AccessLevels: view = new AccessLevels(console); break;
				case NodeFlag.AuditLog: view = new AuditLog(console); break;
				case NodeFlag.CollaborationLog: view = new CollaborationLog(console); break;
				case NodeFlag.ActivityLog: view = new ActivityLog(console); break;
				case NodeFlag.EmailLog: view = new EmailLog(console); break;
				case NodeFlag.SystemClsf: view = new SystemClsf(console); break;
				case NodeFlag.ApplicationClsf: view = new ApplicationClsf(console); break;
				case NodeFlag.BusinessClsf: view = new BusinessClsf(console); break;
				case NodeFlag.CommonClsf: view = new CommonClsf(console); break;
				case NodeFlag.Expiry: view = new Expiry(console); break;
				case NodeFlag.Versions: view = new Versions(console); break;
				case NodeFlag.Shredder: view = new Shredder(console); break;
				case NodeFlag.Configuration: view = new Configuration(console); break;
				default: view = new ResultView(console); break;
			}
			views[node.Flag] = view;
			return view;
		}

		/// <summary>
		/// The views work on the instance whose document space node holds the shown node.
		/// </summary>
		static void SetInstance(BaseNode node)
		{
			for (BaseNode n = node; n != null; n = n.Parent)
				if (n.Flag == NodeFlag.DocumentSpace)
				{
					GlobalDefinitions.currentInstanceName = n.DisplayName;
					return;
				}
		}

		public void Initialize(object lpConsole)
		{
			console = (IConsole2)lpConsole;
		}

		public int Notify(IntPtr lpDataObject, uint aevent, IntPtr arg, IntPtr param)
		{
			DataObject dataObject = lpDataObject == IntPtr.Zero ? null : Marshal.GetObjectForIUnknown(lpDataObject) as DataObject;

			switch ((MMCN)aevent)
			{
				case MMCN.ADD_IMAGES:
					if (dataObject != null && dataObject.m_Node != null)
					{
						SetInstance(dataObject.m_Node);
						ViewOf(dataObject.m_Node).AddImage();
					}
					break;

				case MMCN.SHOW:
					if (arg != IntPtr.Zero)
					{
						currentNode = dataObject.m_Node;
						SetInstance(currentNode);
						currentView = ViewOf(currentNode);
						currentView.Show(currentNode);
					}
					break;

				case MMCN.SELECT:
					// Low word: scope item; high word: selected.
					bool scope = ((int)arg & 0xFFFF) != 0;
					bool select = (((int)arg >> 16) & 0xFFFF) != 0;
					if (scope)
						ViewOf(dataObject.m_Node).QueryVerbScop(select);
					else if (select && currentView != null)
					{
						CollectSelection();
						currentView.QueryVerb(dataObject.IsMultiSelect ? null : dataObject.m_ResultData);
					}
					break;

				case MMCN.DELETE:
					currentView.Delete((IDataObject)dataObject);
					break;

				case MMCN.REFRESH:
					if (currentView != null)
						currentView.Refresh();
					break;

				case MMCN.RENAME:
					// The first call asks whether the item may be renamed.
					if (arg != IntPtr.Zero)
						return S_OK;
					return currentView.Rename((IDataObject)dataObject, Marshal.PtrToStringUni(param)) == 0 ? S_OK : S_FALSE;

				case MMCN.DBLCLICK:
					// The console carries out the default verb.
					return S_FALSE;

				case MMCN.CONTEXTHELP:
					GlobalDefinitions.OnShowHelp(currentNode == null ? NodeFlag.Root : currentNode.Flag);
					break;
			}
			return S_OK;
		}

		/// <summary>
		/// The selected result rows, for the views that work on a multiple selection.
		/// </summary>
		void CollectSelection()
		{
			IResultData resultData = (IResultData)console;
			GlobalDefinitions.peerInfo.rdataItems.Clear();

			RESULTDATAITEM item = new RESULTDATAITEM();
			item.mask = Constants.RDI_FLAGS.RDI_STATE | Constants.RDI_FLAGS.RDI_INDEX | RDI.PARAM;
			item.nIndex = -1;
			item.nState = Constants.RDI_STATE.RDIS_SELECTED;
			for (resultData.GetNextItem(ref item); item.nIndex != -1; resultData.GetNextItem(ref item))
			{
				if (resultItems.Contains(item.lParam))
					GlobalDefinitions.peerInfo.rdataItems.Add(resultItems[item.lParam]);
			}
		}

		public void Destroy(int cookie)
		{
		}

		public void QueryDataObject(int cookie, uint type, out IDataObject ppDataObject)
		{
			if (type == (uint)CCT.SCOPE)
				ppDataObject = new DataObject(cookie, CCT.SCOPE, snapin.FindNode(cookie), null);
			else
				ppDataObject = new DataObject(cookie, CCT.RESULT, null, (ResultItem)resultItems[cookie]);
		}

		public int GetResultViewType(int cookie, out IntPtr ppViewType, out int pViewOptions)
		{
			pViewOptions = 0;
			snapin.FindNode(cookie).GetResultViewType(ref pViewOptions);
			// The default list view.
			ppViewType = IntPtr.Zero;
			return S_FALSE;
		}

		public void GetDisplayInfo(ref RESULTDATAITEM ResultDataItem)
		{
			if (ResultDataItem.bScopeItem != 0)
			{
				snapin.FindNode(ResultDataItem.lParam).GetDisplayInfo(ref ResultDataItem);
				return;
			}

			ResultItem item = (ResultItem)resultItems[ResultDataItem.lParam];
			if (item == null)
				return;
			if ((ResultDataItem.mask & RDI.STR) != 0)
			{
				object column = item.Columns[ResultDataItem.nCol];
				ResultDataItem.str = Marshal.StringToCoTaskMemUni(column == null ? "" : column.ToString());
			}
			if ((ResultDataItem.mask & RDI.IMAGE) != 0)
				ResultDataItem.nImage = item.ImageIndex;
		}

		public int CompareObjects(IDataObject lpDataObjectA, IDataObject lpDataObjectB)
		{
			return ((DataObject)lpDataObjectA).m_Cookie == ((DataObject)lpDataObjectB).m_Cookie ? S_OK : S_FALSE;
		}

		/// <summary>
		/// Context menu: a scope node's view adds its node items, the shown view adds the items
		/// of the selected rows.
		/// </summary>
		public void AddMenuItems(IDataObject piDataObject, IContextMenuCallback piCallback, ref int pInsertionAllowed)
		{
			DataObject dataObject = (DataObject)piDataObject;
			if (dataObject.m_Type == CCT.SCOPE)
				ViewOf(dataObject.m_Node).AddMenuScopeItems(dataObject.m_Node == currentNode, piCallback, pInsertionAllowed);
			else
				currentView.AddMenuItems(piDataObject, piCallback, pInsertionAllowed, dataObject.IsMultiSelect);
		}

		public void Command(int lCommandID, IDataObject piDataObject)
		{
			DataObject dataObject = (DataObject)piDataObject;
			if (dataObject.m_Type == CCT.SCOPE)
				ViewOf(dataObject.m_Node).Command(lCommandID, piDataObject, dataObject.m_Node == currentNode);
			else
				currentView.Command(lCommandID, piDataObject, true);
		}

		/// <summary>
		/// The views show their own property dialogs, so the Properties verb opens the view's
		/// dialog and the console builds no sheet.
		/// </summary>
		public int QueryPagesFor(IDataObject lpDataObject)
		{
			currentView.Property(lpDataObject);
			return S_FALSE;
		}

		public int CreatePropertyPages(IPropertySheetCallback lpProvider, IntPtr handle, IDataObject lpIDataObject)
		{
			return S_FALSE;
		}

		public int GetWatermarks(IDataObject lpIDataObject, IntPtr lphWatermark, IntPtr lphHeader, IntPtr lphPalette, ref bool bStretch)
		{
			return S_FALSE;
		}
	}
}
