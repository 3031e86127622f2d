using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using LansaRel.Core;
using LansaRel.Win32.Shell;

namespace LansaRel.Explorer
{
	/// <summary>
	/// The IShellFolder of the namespace. pidlFQ is the folder's fully qualified id list: the root
	/// junction item (RootPIDL) followed by one PIDLDATA item per folder below it.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("12345678-1A4B-43AC-92C8-571410996B40")]
	public class ShellFolder : IShellFolder, IPersistFolder
	{
		public const string guid = "{12345678-1A4B-43AC-92C8-571410996B40}";

		/// <summary>
		/// Special folders that can be browsed to by number (BrowseSpecialFolder).
		/// </summary>
		public enum CSIDL
		{
			LANSARELSEARCH = FolderFlag.Search
		}

		private const uint S_OK = 0;
		private const uint E_FAIL = 0x80004005;
		private const uint E_NOINTERFACE = 0x80004002;
		private const uint E_NOTIMPL = 0x80004001;

		private const uint SFGAO_CANCOPY = 0x1;
		private const uint SFGAO_CANMOVE = 0x2;
		private const uint SFGAO_CANRENAME = 0x10;
		private const uint SFGAO_CANDELETE = 0x20;
		private const uint SFGAO_HASPROPSHEET = 0x40;
		private const uint SFGAO_DROPTARGET = 0x100;
		private const uint SFGAO_BROWSABLE = 0x8000000;
		private const uint SFGAO_FOLDER = 0x20000000;
		private const uint SFGAO_HASSUBFOLDER = 0x80000000;

		private const uint SHCNF_IDLIST = 0x0000;
		private const uint SBSP_SAMEBROWSER = 0x0001;

		private static IntPtr rootPIDL = IntPtr.Zero;

		/// <summary>
		/// The id list of the namespace root: one item holding the root CLSID, as the junction
		/// item of the shell. PIDLManager.GetFullPath skips it.
		/// </summary>
		public static IntPtr RootPIDL
		{
			get
			{
				if (rootPIDL == IntPtr.Zero)
				{
					byte[] clsid = new Guid(guid).ToByteArray();
					IntPtr pidl = Marshal.AllocCoTaskMem(2 + 2 + clsid.Length + 2);
					Marshal.WriteInt16(pidl, (short)(2 + 2 + clsid.Length));
					Marshal.WriteByte(pidl, 2, 0x1F);
					Marshal.WriteByte(pidl, 3, 0);
					Marshal.Copy(clsid, 0, pidl + 4, clsid.Length);
					Marshal.WriteInt16(pidl, 4 + clsid.Length, 0);
					rootPIDL = pidl;
				}
				return rootPIDL;
			}
		}

		public IntPtr pidlFQ = IntPtr.Zero;
		public IntPtr pidlRel = IntPtr.Zero;
		/// <summary>
		/// The folder the items of a command come from; the folder itself unless a drop set the
		/// source folder.
		/// </summary>
		public IntPtr pidlSourceFQ = IntPtr.Zero;
		public ShellView ShlView = null;
		public bool IsDropTarget = false;

		public ShellFolder() : this(RootPIDL, IntPtr.Zero)
		{
		}

		public ShellFolder(IntPtr pidlRel) : this(IntPtr.Zero, pidlRel)
		{
		}

		/// <summary>
		/// The id lists are copied, so the caller keeps ownership of its own.
		/// </summary>
		public ShellFolder(IntPtr pidlFQ, IntPtr pidlRel)
		{
			this.pidlFQ = PIDLManager.Copy(pidlFQ);
			this.pidlRel = PIDLManager.Copy(pidlRel);
			this.pidlSourceFQ = this.pidlFQ;
		}

		~ShellFolder()
		{
			if (pidlSourceFQ != pidlFQ && pidlSourceFQ != IntPtr.Zero)
				PIDLManager.Delete(pidlSourceFQ);
			if (pidlFQ != IntPtr.Zero)
				PIDLManager.Delete(pidlFQ);
			if (pidlRel != IntPtr.Zero)
				PIDLManager.Delete(pidlRel);
		}

		#region Flags
		/// <summary>
		/// Flag of the folder itself (Root for the namespace root).
		/// </summary>
		public int Flag
		{
			get { return GetFlag(pidlFQ); }
		}

		/// <summary>
		/// Flag of the nearest non-folder item, as FolderInfo.RootFlag.
		/// </summary>
		public int RootFlag
		{
			get { return GetRootFlag(pidlFQ); }
		}

		public int SourceRootFlag
		{
			get { return GetRootFlag(pidlSourceFQ); }
		}

		/// <summary>
		/// Flag of the special area the folder belongs to (Favorites, Templates, the Shredder...):
		/// its nearest non-folder item, as RootFlag.
		/// </summary>
		public int MainRootFlag
		{
			get { return GetRootFlag(pidlFQ); }
		}

		private static int GetFlag(IntPtr pidl)
		{
			if (pidl == IntPtr.Zero)
				return FolderFlag.Root;
			PIDLDATA data = PIDLManager.GetPIDLData(PIDLManager.GetLastItem(pidl));
			return data == null ? FolderFlag.Root : data.FolderFlag;
		}

		public static int GetRootFlag(IntPtr pidl)
		{
			int flag = FolderFlag.Root;
			for (IntPtr item = pidl; item != IntPtr.Zero && PIDLManager.GetItemSize(item) != 0; item = PIDLManager.GetNextItem(item))
			{
				PIDLDATA data = PIDLManager.GetPIDLData(item);
				if (data != null && data.IsFolder && !FolderFlag.IsFolder(data.FolderFlag))
					flag = data.FolderFlag;
			}
			return flag;
		}
		#endregion

		#region Id lists of folders
		/// <summary>
		/// The fully qualified id list of a folder, built from the root down; IntPtr.Zero for none.
		/// </summary>
		public static IntPtr GetPidlFromFolderInfo(FolderInfo fInfo)
		{
			if (fInfo == null)
				return IntPtr.Zero;

			IntPtr pidl = PIDLManager.Copy(RootPIDL);
			ArrayList path = new ArrayList();
			for (FolderInfo fi = fInfo; fi != null && fi != FoldersInfo.Root; fi = fi.Parent)
				path.Insert(0, fi);

			foreach (FolderInfo fi in path)
			{
				IntPtr item = PIDLManager.CreateFolderPidl(fi);
				IntPtr next = PIDLManager.Concatinate(pidl, item);
				PIDLManager.Delete(item);
				PIDLManager.Delete(pidl);
				pidl = next;
			}
			return pidl;
		}

		/// <summary>
		/// Resolves a path written by FolderInfo.FullyQualifiedPath ("peer\trootFlag" then one
		/// "schemaID\tpropID\tchildName" line per level). Where a level is viewed by another
		/// property than saved, the walk stops there if stopOnDifferentViewBy, or sets the saved
		/// view-by first if setViewBy. IntPtr.Zero when the space is not found.
		/// </summary>
		public static IntPtr GetPidlFromFQPath(string fqPath, bool stopOnDifferentViewBy, bool setViewBy)
		{
			if (fqPath == null || fqPath.Length == 0)
				return IntPtr.Zero;

			string[] lines = fqPath.Split('\n');
			string[] head = lines[0].Split('\t');
			if (head.Length < 2)
				return IntPtr.Zero;

			FolderInfo folder = FoldersInfo.GetSpecialFolder(Convert.ToInt32(head[1]), head[0]);
			if (folder == null)
				return IntPtr.Zero;

			for (int i = 1; i < lines.Length; i++)
			{
				string[] level = lines[i].Split('\t');
				if (level.Length < 3 || level[2].Length == 0)
					break;

				EPeer peer = EPeers.GetPeer(folder.PeerIdx);
				int schemaIdx = level[0].Length == 0 ? -1 : peer.GetESchemaIdx(level[0]);
				int propIdx = schemaIdx == -1 || level[1].Length == 0 ? -1 : ((ESchema)peer.Schemas[schemaIdx]).GetPropIdx(level[1]);
				if (schemaIdx != folder.ViewBySchemaIdx || propIdx != folder.ViewByPropIdx)
				{
					if (stopOnDifferentViewBy || !setViewBy)
						break;
					folder.SetViewBy(schemaIdx, propIdx);
				}

				FoldersInfo.GetFolder(folder, FolderInfoFlag.Folders);
				FolderInfo found = null;
				foreach (FolderInfo child in folder.Childs)
				{
					if (string.Compare(child.Name, level[2], true) == 0)
					{
						found = child;
						break;
					}
				}
				if (found == null)
					break;
				folder = found;
			}

			return GetPidlFromFolderInfo(folder);
		}
		#endregion

		#region Notifications
		/// <summary>
		/// Tells the views of the given root flags about a changed document (Notifier runs it on
		/// its own thread).
		/// </summary>
		public static void UPDATE_VIEWS(int[] foldersFlag, SHCNE updateType, PIDLDATA data)
		{
			new Notifier(foldersFlag, updateType, data);
		}

		public static void UPDATE_VIEWS(int[] foldersFlag, SHCNE updateType, PIDLDATA data, Document doc)
		{
			ReservedData rd = null;
			if (doc != null)
			{
				rd = new ReservedData();
				rd.AccessLevel = doc.AccessLevel;
			}
			new Notifier(foldersFlag, updateType, data, rd);
		}

		/// <summary>
		/// Tells the shell and the open views that an item of the folder pidlParent changed;
		/// pidl1 and pidl2 are relative to it. With no parent every view is refreshed.
		/// </summary>
		public static void NOTIFY_VIEWS(IntPtr pidlParent, SHCNE eventId, IntPtr pidl1, IntPtr pidl2)
		{
			IntPtr full1 = pidlParent != IntPtr.Zero && pidl1 != IntPtr.Zero ? PIDLManager.Concatinate(pidlParent, pidl1) : pidl1;
			IntPtr full2 = pidlParent != IntPtr.Zero && pidl2 != IntPtr.Zero ? PIDLManager.Concatinate(pidlParent, pidl2) : pidl2;
			try
			{
				if (pidlParent != IntPtr.Zero)
					LansaRel.Win32.Shell.API.SHChangeNotify((int)eventId, SHCNF_IDLIST, full1 != IntPtr.Zero ? full1 : pidlParent, full2);
			}
			catch
			{
			}
			if (full1 != pidl1) PIDLManager.Delete(full1);
			if (full2 != pidl2) PIDLManager.Delete(full2);

			RefreshViews(pidlParent, false);
		}

		public void NotifyViews(SHCNE eventId, IntPtr pidl1, IntPtr pidl2)
		{
			NOTIFY_VIEWS(pidlFQ, eventId, pidl1, pidl2);
		}

		/// <summary>
		/// Reads the folder's children again and refreshes the views showing it (and, with
		/// subFolders, the views below it).
		/// </summary>
		public static void UPDATE_DIR(IntPtr pidlFQ, FolderInfo fInfo, bool subFolders)
		{
			if (fInfo != null)
			{
				try
				{
					fInfo.IsUpdate = false;
					FoldersInfo.GetFolder(fInfo, FolderInfoFlag.Folders);
				}
				catch
				{
				}
			}
			try
			{
				if (pidlFQ != IntPtr.Zero)
					LansaRel.Win32.Shell.API.SHChangeNotify((int)SHCNE.UPDATEDIR, SHCNF_IDLIST, pidlFQ, IntPtr.Zero);
			}
			catch
			{
			}
			RefreshViews(pidlFQ, subFolders);
		}

		private static void RefreshViews(IntPtr pidlFQ, bool subFolders)
		{
			string path = pidlFQ == IntPtr.Zero ? null : PIDLManager.GetFullPath(pidlFQ);
			ArrayList views;
			lock (Global.ViewList)
			{
				views = new ArrayList(Global.ViewList);
			}
			foreach (ShellView view in views)
			{
				string viewPath = PIDLManager.GetFullPath(view.sfFolder.pidlFQ);
				bool match = path == null || string.Compare(viewPath, path, true) == 0 ||
					subFolders && viewPath.StartsWith(path.Length == 0 ? "" : path + "\\", StringComparison.OrdinalIgnoreCase);
				if (!match || view.viewWindow == null || view.viewWindow.IsDisposed)
					continue;
				if (view.viewWindow.InvokeRequired)
					view.viewWindow.BeginInvoke(new MethodInvoker(view.Refresh));
				else
					view.Refresh();
			}
		}

		/// <summary>
		/// Reads the special folder of this flag (and peer name) again and refreshes its views.
		/// </summary>
		public static void UpdateSpecialFolder(int flag, string name)
		{
			FolderInfo fInfo = FoldersInfo.GetSpecialFolder(flag, name);
			if (fInfo == null)
				return;
			IntPtr pidl = GetPidlFromFolderInfo(fInfo);
			UPDATE_DIR(pidl, fInfo, true);
			PIDLManager.Delete(pidl);
		}

		/// <summary>
		/// Refreshes every view-by folder of the peer below folder, with its view-by data read
		/// again when updateViewBy.
		/// </summary>
		public static void UpdateAllViewByAbleFolders(FolderInfo folder, int peerIdx, bool updateViewBy)
		{
			if (folder == null || folder.Childs == null)
				return;
			foreach (FolderInfo child in new ArrayList(folder.Childs))
			{
				if (FolderFlag.IsViewByAbleRoot(child.Flag))
				{
					if (child.PeerIdx != peerIdx)
						continue;
					if (updateViewBy)
						child.UpdateViewByInfo();
					IntPtr pidl = GetPidlFromFolderInfo(child);
					UPDATE_DIR(pidl, child, true);
					PIDLManager.Delete(pidl);
				}
				else if (!FolderFlag.IsFolder(child.Flag))
				{
					UpdateAllViewByAbleFolders(child, peerIdx, updateViewBy);
				}
			}
		}

		/// <summary>
		/// After a document was added under fInfo, reads its folders again and announces the ones
		/// that are new. Returns the id list of the last new folder (the caller frees it), or
		/// IntPtr.Zero.
		/// </summary>
		public static IntPtr AddDocumentFolder(FolderInfo fInfo, Document doc)
		{
			return UpdateDocumentFolders(fInfo, SHCNE.MKDIR);
		}

		/// <summary>
		/// After a document was removed from under fInfo, reads its folders again and announces
		/// the ones that are gone. Returns the id list of the last removed folder, or IntPtr.Zero.
		/// </summary>
		public static IntPtr DeleteDocumentFolder(FolderInfo fInfo, Document doc)
		{
			return UpdateDocumentFolders(fInfo, SHCNE.RMDIR);
		}

		private static IntPtr UpdateDocumentFolders(FolderInfo fInfo, SHCNE eventId)
		{
			if (fInfo == null)
				return IntPtr.Zero;

			ArrayList before = new ArrayList();
			if (fInfo.Childs != null)
				foreach (FolderInfo child in fInfo.Childs)
					before.Add(child);

			fInfo.IsUpdate = false;
			FoldersInfo.GetFolder(fInfo, FolderInfoFlag.Folders);

			ArrayList after = fInfo.Childs == null ? new ArrayList() : new ArrayList(fInfo.Childs);
			ArrayList changed = new ArrayList();
			foreach (FolderInfo child in eventId == SHCNE.MKDIR ? after : before)
			{
				bool found = false;
				foreach (FolderInfo other in eventId == SHCNE.MKDIR ? before : after)
				{
					if (string.Compare(other.Name, child.Name, true) == 0)
					{
						found = true;
						break;
					}
				}
				if (!found)
					changed.Add(child);
			}
			// The folders already known stay as they are (a view and the tree below hold them);
			// only the new ones are added, or the gone ones taken away.
			if (eventId == SHCNE.MKDIR)
				before.AddRange(changed);
			else
				foreach (FolderInfo child in changed)
					before.Remove(child);
			fInfo.Childs = before;

			IntPtr pidlParent = GetPidlFromFolderInfo(fInfo);
			IntPtr ret = IntPtr.Zero;
			foreach (FolderInfo child in changed)
			{
				IntPtr item = PIDLManager.CreateFolderPidl(child);
				if (eventId == SHCNE.MKDIR)
					NOTIFY_VIEWS(pidlParent, eventId, IntPtr.Zero, item);
				else
					NOTIFY_VIEWS(pidlParent, eventId, item, IntPtr.Zero);
				if (ret != IntPtr.Zero)
					PIDLManager.Delete(ret);
				ret = PIDLManager.Concatinate(pidlParent, item);
				PIDLManager.Delete(item);
			}
			PIDLManager.Delete(pidlParent);
			return ret;
		}

		/// <summary>
		/// Opens the special folder of this flag in the open browser, or in a new one.
		/// </summary>
		public static void BrowseSpecialFolder(int flag, IntPtr hWnd)
		{
			FolderInfo fInfo = FoldersInfo.GetSpecialFolder(flag, null);
			if (fInfo == null)
				return;
			IntPtr pidl = GetPidlFromFolderInfo(fInfo);
			try
			{
				foreach (ShellView view in Global.ViewList)
				{
					if (view.shellBrowser != IntPtr.Zero)
					{
						Win32Wrapper.API.BrowseObject(view.shellBrowser, pidl, SBSP_SAMEBROWSER);
						return;
					}
				}
				Process.Start("explorer.exe", "/e,::" + guid + "\\" + PIDLManager.GetFullPath(pidl));
			}
			finally
			{
				PIDLManager.Delete(pidl);
			}
		}
		#endregion

		#region Comparing
		/// <summary>
		/// Compares two id lists item by item: folders before documents, special folders by flag,
		/// others by name.
		/// </summary>
		public static int COMPARE_IDS(int lParam, IntPtr pidl1, IntPtr pidl2)
		{
			IntPtr item1 = pidl1, item2 = pidl2;
			while (item1 != IntPtr.Zero && item2 != IntPtr.Zero)
			{
				int cmp = CompareItems(PIDLManager.GetPIDLData(item1), PIDLManager.GetPIDLData(item2));
				if (cmp != 0)
					return cmp;
				item1 = PIDLManager.GetNextItem(item1);
				item2 = PIDLManager.GetNextItem(item2);
			}
			if (item1 == item2)
				return 0;
			return item1 == IntPtr.Zero ? -1 : 1;
		}

		private static int CompareItems(PIDLDATA data1, PIDLDATA data2)
		{
			if (data1 == null || data2 == null)
				return data1 == data2 ? 0 : (data1 == null ? -1 : 1);
			if (data1.IsFolder != data2.IsFolder)
				return data1.IsFolder ? -1 : 1;
			if (data1.IsFolder && data1.FolderFlag != data2.FolderFlag &&
				!(FolderFlag.IsFolder(data1.FolderFlag) && FolderFlag.IsFolder(data2.FolderFlag)))
				return data1.FolderFlag < data2.FolderFlag ? -1 : 1;
			int cmp = string.Compare(data1.Name, data2.Name, true);
			if (cmp == 0 && !data1.IsFolder)
				cmp = data1.DocId.CompareTo(data2.DocId);
			return cmp;
		}
		#endregion

		#region IPersistFolder
		public void GetClassID(out Guid pClassID)
		{
			pClassID = new Guid(guid);
		}

		public uint Initialize(IntPtr pidl)
		{
			if (pidlSourceFQ != pidlFQ && pidlSourceFQ != IntPtr.Zero)
				PIDLManager.Delete(pidlSourceFQ);
			if (pidlFQ != IntPtr.Zero)
				PIDLManager.Delete(pidlFQ);
			pidlFQ = PIDLManager.Copy(pidl);
			pidlSourceFQ = pidlFQ;
			return S_OK;
		}
		#endregion

		#region IShellFolder
		public uint EnumObjects(IntPtr hwnd, uint grfFlags, out IEnumIDList ppenumIDList)
		{
			ppenumIDList = null;
			try
			{
				// A notifier's re-read (UpdateDocumentFolders) empties a folder's list before filling
				// it again, under this lock; the folder is looked up by its path once it is done.
				lock (FoldersInfo.DeleteDocumentLock)
				{
					// A folder taken away meanwhile (its last document gone) lists nothing.
					if (FoldersInfo.FindFolderInfo(PIDLManager.GetFullPath(pidlFQ, true)) == null)
						return E_FAIL;
					ppenumIDList = new EnumIDList(this, pidlFQ, grfFlags);
				}
			}
			catch
			{
				return E_FAIL;
			}
			return S_OK;
		}

		public uint BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv)
		{
			ppv = IntPtr.Zero;
			IntPtr pidlChild = PIDLManager.Concatinate(pidlFQ, pidl);
			ShellFolder child = new ShellFolder(pidlChild, pidl);
			PIDLManager.Delete(pidlChild);
			if (riid != typeof(IShellFolder).GUID)
				return E_NOINTERFACE;
			ppv = Marshal.GetComInterfaceForObject(child, typeof(IShellFolder));
			return S_OK;
		}

		public int CompareIDs(int lParam, IntPtr pidl1, IntPtr pidl2)
		{
			return COMPARE_IDS(lParam, pidl1, pidl2);
		}

		public uint CreateViewObject(IntPtr hwndOwner, ref Guid riid, out IntPtr ppv)
		{
			ppv = IntPtr.Zero;
			if (riid == typeof(IShellView).GUID)
			{
				ShlView = new ShellView(this);
				ppv = Marshal.GetComInterfaceForObject(ShlView, typeof(IShellView));
			}
			else if (riid == typeof(LansaRel.Win32.Shell.IDropTarget).GUID)
			{
				ppv = Marshal.GetComInterfaceForObject(new DropTarget(this), typeof(LansaRel.Win32.Shell.IDropTarget));
			}
			else if (riid == typeof(IContextMenu).GUID)
			{
				ppv = Marshal.GetComInterfaceForObject(new ContextMenu(this, null, 0), typeof(IContextMenu));
			}
			else
			{
				return E_NOINTERFACE;
			}
			return S_OK;
		}

		/// <summary>
		/// Clears from rgfInOut the attributes that one of the items lacks. Items may be given
		/// relative or fully qualified; the last item of each is read.
		/// </summary>
		public uint GetAttributesOf(uint cidl, IntPtr[] apidl, ref uint rgfInOut)
		{
			uint attributes = 0xFFFFFFFF;
			for (int i = 0; i < cidl && apidl != null && i < apidl.Length; i++)
			{
				PIDLDATA data = PIDLManager.GetPIDLData(PIDLManager.GetLastItem(apidl[i]));
				attributes &= GetAttributes(data);
			}
			rgfInOut &= attributes;
			return S_OK;
		}

		private static uint GetAttributes(PIDLDATA data)
		{
			if (data == null)
				return SFGAO_FOLDER | SFGAO_BROWSABLE | SFGAO_HASSUBFOLDER | SFGAO_HASPROPSHEET;
			if (!data.IsFolder)
				return SFGAO_CANCOPY | SFGAO_CANMOVE | SFGAO_CANRENAME | SFGAO_CANDELETE | SFGAO_HASPROPSHEET;

			uint attributes = SFGAO_FOLDER | SFGAO_BROWSABLE | SFGAO_HASPROPSHEET;
			if (FolderFlag.IsExpandAble(data.FolderFlag))
				attributes |= SFGAO_HASSUBFOLDER;
			if (FolderFlag.IsAddAbleRoot(data.FolderFlag) || FolderFlag.IsFolder(data.FolderFlag) || FolderFlag.IsUnderWorkSpace(data.FolderFlag))
				attributes |= SFGAO_DROPTARGET;
			if (FolderFlag.IsFolder(data.FolderFlag))
				attributes |= SFGAO_CANCOPY | SFGAO_CANMOVE;
			if (FolderFlag.IsPeerSpaceNoDocumentSpace(data.FolderFlag))
				attributes |= SFGAO_CANDELETE;
			return attributes;
		}

		public uint GetUIObjectOf(IntPtr hwndOwner, uint cidl, IntPtr[] apidl, ref Guid riid, IntPtr rgfReserved, out IntPtr ppv)
		{
			ppv = IntPtr.Zero;
			if (riid == typeof(IContextMenu).GUID)
			{
				ppv = Marshal.GetComInterfaceForObject(new ContextMenu(this, cidl == 0 ? null : apidl, (int)cidl), typeof(IContextMenu));
			}
			else if (riid == typeof(IExtractIcon).GUID && cidl == 1)
			{
				ppv = Marshal.GetComInterfaceForObject(new ExtractIcon(apidl[0]), typeof(IExtractIcon));
			}
			else if (riid == typeof(LansaRel.Win32.Shell.IDropTarget).GUID && cidl == 1)
			{
				IntPtr pidlChild = PIDLManager.Concatinate(pidlFQ, apidl[0]);
				ShellFolder child = new ShellFolder(pidlChild, apidl[0]);
				PIDLManager.Delete(pidlChild);
				ppv = Marshal.GetComInterfaceForObject(new DropTarget(child), typeof(LansaRel.Win32.Shell.IDropTarget));
			}
			else
			{
				return E_NOINTERFACE;
			}
			return S_OK;
		}

		public uint GetDisplayNameOf(IntPtr pidl, uint uFlags, ref STRRET pName)
		{
			PIDLDATA data = PIDLManager.GetPIDLData(PIDLManager.GetLastItem(pidl));
			string name;
			if (data == null)
				name = RC.MainLayout.LansaRel;
			else if ((uFlags & (uint)SHGNO.SHGDN_FORPARSING) != 0 && (uFlags & (uint)SHGNO.SHGDN_INFOLDER) == 0)
			{
				IntPtr full = PIDLManager.Concatinate(pidlFQ, pidl);
				name = PIDLManager.GetFullPath(full);
				PIDLManager.Delete(full);
			}
			else
				name = data.Name;

			pName.uType = (uint)UNINAMEFLAG.STRRET_OLESTR;
			pName.oleStr = Marshal.StringToCoTaskMemUni(name);
			return S_OK;
		}

		/// <summary>
		/// Renames a document; folders are named by their view-by values and can't be renamed
		/// here (GetAttributesOf gives them no CANRENAME).
		/// </summary>
		public uint SetNameOf(IntPtr hwnd, IntPtr pidl, string pszName, uint uFlags, ref IntPtr ppidlOut)
		{
			PIDLDATA data = PIDLManager.GetPIDLData(PIDLManager.GetLastItem(pidl));
			if (data == null || data.IsFolder)
				return E_NOTIMPL;
			try
			{
				Document doc = EPeers.GetPeer(data.PeerIdx).Peer.Documents.Get(data.DocId);
				doc.Rename(pszName);
				data.Name = pszName;
				ppidlOut = PIDLManager.CreateItemPidl(data);
				NOTIFY_VIEWS(pidlFQ, SHCNE.RENAMEITEM, pidl, ppidlOut);
			}
			catch (Exception e)
			{
				ExceptionWrapper.Show(e, null, RC.Exceptions.Rename, data.Name);
				return E_FAIL;
			}
			return S_OK;
		}
		#endregion
	}
}
