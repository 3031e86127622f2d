/*
 * Builds the item lists for the explorer's shell context menus (selected items, folder background,
 * drag-and-drop, versions, send-to, new, view-by and migrate). The class implements the shell
 * extension menu interfaces. The three-argument constructor takes owned copies of the selected
 * PIDLs and works out the fully qualified PIDL of the target folder. The GetMenuItemOf* builders
 * then return ArrayLists of MenuItem, and nested lists are attached through CreateSubMenu and
 * BuildMenu. Many builders also fill Global maps or viewbyMenuIDList, keyed by command id or list
 * index, so that a chosen command id can later be turned back into its program, version, extension
 * or property.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using System.Collections;
using System.Windows.Forms;
using System.Data;

using Microsoft.Win32;

using LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Win32.User;

using LansaRel.Core;
using static LansaRel.Core.Schema;
using LansaRel.Controls;
using LansaRel;
using CmdID = LansaRel.Explorer.MenuItemID;

namespace LansaRel.Explorer
{
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("12345678-1A4B-43AC-92C8-571410996B45")]
	public partial class ContextMenu: IShellExtInit, IContextMenu, IContextMenu2
	{
		/// <summary>
		/// Same value as the class's Guid attribute, written in braced string form.
		/// </summary>
		public const string guid = "{12345678-1A4B-43AC-92C8-571410996B45}";

		/// <summary>
		/// Command id being processed; ConfirmMessage reads it to choose the wipe wording.
		/// </summary>
		int				iCmd;
		uint			uRet;
		bool			noUI = false;
		bool			opDone = false;

		/// <summary>
		/// Chooses what CreateSubMenu returns: false gives native menu handles, true gives managed
		/// items from menuItemsEx.
		/// </summary>
		bool			forCSharp = false;
		bool			forSubView = false;
		bool			forCommDlg = false;
		/// <summary>
		/// Native menu handles made by CreateSubMenu, kept so the finalizer can destroy them.
		/// </summary>
		ArrayList		createdSubMenus = null;

		/// <summary>
		/// Selects the copy/move entries GetMenuItemOfDrop offers; None leaves only the separator
		/// and Cancel.
		/// </summary>
		public DropContextCmd	dropContextCmd = DropContextCmd.None;

		public object	SaveDocumentClassification = null;
		public bool		WipeMetadata = false;
		public bool		noPrgs = false;
		public ProgressDialog extPrgs = null;
		public Exception	extExp = null;

		/// <summary>
		/// PIDLs owned by this instance and freed in the finalizer; the parameterless constructor
		/// leaves one IntPtr.Zero slot.
		/// </summary>
		IntPtr[]	  pidls = null;
		ShellFolder   sfParent = null;
		IShellFolder  isfParent = null;
		IntPtr		  hWnd = IntPtr.Zero;
		/// <summary>
		/// Number of selected items as passed by the caller, not pidls.Length; it switches single
		/// and multiple wording in ConfirmMessage and the version menus.
		/// </summary>
		int			  count = 0;
		int			  largestIdCmd = 0;
		int			  idCmdFirst = 0;

		public MenuItemsEx menuItemsEx = null;
		/// <summary>
		/// Owned PIDL of the folder the menu acts on: the parent, or the parent joined with a
		/// selected folder.
		/// </summary>
		IntPtr		  pidlFQ = IntPtr.Zero;

		bool		  sendToLocationYesToAll = false;

		FolderInfo		_finfo0 = null;
		/// <summary>
		/// Resolved on first read by looking up the full path of pidlFQ, then cached for the life
		/// of the instance, so pidlFQ must already be set.
		/// </summary>
		public FolderInfo fInfo0
		{
			get
			{
				if (_finfo0 == null)
				{
					_finfo0 = FoldersInfo.FindFolderInfo(PIDLManager.GetFullPath(pidlFQ, true));
				}

				return _finfo0;
			}
		}

		FolderInfo		_finfo  = null;
		/// <summary>
		/// Resolved on first read straight from pidlFQ through GetFolderInfo and cached; unlike
		/// fInfo0 it does not go through the path string.
		/// </summary>
		public FolderInfo fInfo
		{
			get
			{
				if (_finfo == null)
				{
					_finfo = FoldersInfo.GetFolderInfo(pidlFQ);
				}

				return _finfo;
			}
		}

		/// <summary>
		/// Leaves sfParent and menuItemsEx null, so builders that read the parent folder or build
		/// managed submenus need the three-argument constructor.
		/// </summary>
		public ContextMenu()
		{
			pidls = new IntPtr[1];
			createdSubMenus = new ArrayList();
		}

		/// <summary>
		/// Runs on the finalizer thread and releases everything this instance owns: the PIDL
		/// copies, the target PIDL and the native submenus.
		/// </summary>
		~ContextMenu()
		{
			// Free allocated PIDL's
			if (pidls != null)
			{
				foreach(IntPtr pidl in pidls)
					PIDLManager.Delete(pidl);
			}

			// Delete the FQ PIDL
			if (pidlFQ != IntPtr.Zero)
				PIDLManager.Delete(pidlFQ);

			if (createdSubMenus != null)
			{
				foreach (IntPtr menu in createdSubMenus)
				{
					Win32.User.API.DestroyMenu(menu);
				}
			}
		}

		/// <summary>
		/// Copies each incoming PIDL, so the caller keeps ownership of its own array and may free
		/// it after the call.
		/// </summary>
		public ContextMenu(ShellFolder parent, IntPtr[] pidls, int itemCount)
		{
			sfParent = parent;
			isfParent = parent;
			count = itemCount;

			this.pidls = null;
			if (pidls != null)
			{
				this.pidls = new IntPtr[pidls.Length];

				for (int i = 0; i < pidls.Length; i++)
					this.pidls[i] = PIDLManager.Copy(pidls[i]);
			}

			// Save parent FQ PIDL
			pidlFQ = PIDLManager.Copy(sfParent.pidlFQ);

			// Concatinate parent FQ PIDL with folder item
			if (pidls != null && PIDLManager.GetPIDLData(pidls[0]).IsFolder && !sfParent.IsDropTarget)
			{
				// Free the parent PIDL since we're replacing it with the Child FQ PIDL
				PIDLManager.Delete(pidlFQ);
				// Only the first PIDL decides this: if it is a folder and the parent is not a drop
				// target, the menu acts on that child folder rather than the parent.
				pidlFQ = PIDLManager.Concatinate(sfParent.pidlFQ, pidls[0]);
			}

			// Routes click, measure, draw and popup events of managed menu items back to this
			// instance.
			menuItemsEx = new MenuItemsEx(new EventHandler(OnClick), new MeasureItemEventHandler(OnMeasureItem), new DrawItemEventHandler(OnDrawItem), new EventHandler(OnPopup));
			createdSubMenus = new ArrayList();
		}

		ArrayList viewColumns = null;
		public ArrayList ViewColumns
		{
			set{ viewColumns = value; }
			get{ return viewColumns; }
		}

		/// <summary>
		/// With forCSharp false it creates an empty native menu and records it for destruction;
		/// otherwise it returns the managed item for id and text.
		/// </summary>
		object CreateSubMenu(int id, string text, bool ownerDraw, bool popup)
		{
			if (forCSharp == false)
			{
				IntPtr menu = Win32.User.API.CreateMenu();
				createdSubMenus.Add(menu);
				return menu;
			}
			else
				return menuItemsEx.GetMenuItemEx(id, text, ownerDraw, popup);
		}

		bool ConfirmMessage(string msg)
		{
			return ConfirmMessage(msg, MessageBoxIcon.Question);
		}

		bool ConfirmMessage(string msg, MessageBoxIcon icon)
		{
			return ConfirmMessage(msg, icon, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// msg is a format string with one placeholder filled by postfix. For one folder (not a
		/// peer space, not Wipe) the folder wording is used, with trailing carriage returns trimmed
		/// from the name. For several items the count is used; with Wipe the message becomes
		/// WipesConfirm and the postfix is the bare count, e.g. 3 selected gives "3". Only a Yes
		/// answer returns true.
		/// </summary>
		bool ConfirmMessage(string msg, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			string postfix;
			PIDLDATA pidlData = PIDLManager.GetPIDLData(pidls[0]);
			if (count == 1)
			{
				if (pidlData.IsFolder && !FolderFlag.IsPeerSpace(pidlData.FolderFlag) && iCmd != CmdID.Wipe)
					postfix = string.Format(RC.Messages.FolderConfirmPostfix, pidlData.Name.TrimEnd(new char[]{'\r'}));
				else
					postfix = string.Format(RC.Messages.SingleItemConfirmPostfix, pidlData.Name);
			}
			else
			{
				postfix = string.Format(RC.Messages.MultipleItemsConfirmPostfix, count);
				if (iCmd == CmdID.Wipe)
				{
					msg = RC.Messages.WipesConfirm;
					postfix = count.ToString();
				}
			}

			if (MessageBox2.Show(string.Format(msg, postfix), RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, icon, defaultButton) != DialogResult.Yes)
				return false;

			return true;
		}

		/// <summary>
		/// True only when the activity exists (nonzero ID), its DocID is negative, and the local
		/// peer also has an Open activity for that DocID.
		/// </summary>
		bool ReceivedReadonly(int openActId)
		{
			Activity act = Peers.LocalPeer.Activities.Get(openActId);
			return (act.ID != 0 && act.DocID < 0 && Peers.LocalPeer.Activities.Get(eAction.Open, act.DocID).ID != 0);
		}

		/// <summary>
		/// The map is cleared first so ids from an earlier menu cannot resolve. Program i gets
		/// command id OpenWiths + i; e.g. the third program maps to OpenWiths + 2.
		/// </summary>
		ArrayList GetMenuItemOfOpenWiths()
		{
			ArrayList menuItems = new ArrayList();

			// Get list of OpenWith applications
			Global.OpenWithsMap.Clear();
			OpenWithList.AssociatedProgramInfo info;
			for (int i = 0; i < Global.owl.AssociatedPrograms.Length; i++)
			{
				info = Global.owl.AssociatedPrograms[i];
				Global.OpenWithsMap[(uint)(CmdID.OpenWiths + i)] = info;
				menuItems.Add(new MenuItem(CmdID.OpenWiths + i, info.title, 256u, null));
			}

			return menuItems;
		}

		/// <summary>
		/// Each section has its own try block, so a failure drops only that section and the rest of
		/// the menu is still built. The lookup maps for users, peers, mail and instant-message
		/// contacts are cleared at the start.
		/// </summary>
		ArrayList GetMenuItemOfSendTo(int peerIdx)
		{
			ArrayList menuItems = new ArrayList();
			ArrayList subItems = new ArrayList();

			try
			{
				Global.UserMap.Clear();
				Global.NetworkPeerMap.Clear();
				Global.MailUserMap.Clear();
				Global.MSNUserMap.Clear();
			}
			catch
			{
			}

			// Send to Folder
			try
			{
				// Folder targets are offered only outside activity-ID based roots. Favorites is
				// hidden inside Favorites, and Templates is offered only on the default peer and
				// not from within the template tree.
				if (!FolderFlag.IsActivityIDBased(sfParent.RootFlag))
				{
					if (Global.IsFolderAvailabel(FolderFlag.Workspace))
						menuItems.Add(new MenuItem(CmdID.SendToWorkspace, RC.MainLayout.Workspace, 256u, null));

					if (Global.IsFolderAvailabel(FolderFlag.Favorite) && sfParent.RootFlag != FolderFlag.Favorite)
						menuItems.Add(new MenuItem(CmdID.SendToFavorites, RC.MainLayout.Favorites, 256u, null));

					if (Global.IsFolderAvailabel(FolderFlag.Template) && sfParent.MainRootFlag != FolderFlag.Template && peerIdx == EPeers.FindPeer(EPeers.DefaultPeerName))
						menuItems.Add(new MenuItem(CmdID.SendToTemplates, RC.MainLayout.Templates, 256u, null));
				}
			}
			catch{}

			// Send to User
			try
			{
				if (Edition.Support(eFeature.SendTo))
				{
					// The user submenu appears when the system metric query returns nonzero or the
					// hide option is off. Like the other send-to submenus, it starts with a single
					// "no one available" placeholder.
					if (Win32.User.API.GetSystemMetrics(0x1000) != 0 || !Options.Get(eOption.HideSendToUser))
					{
						object subMenu = CreateSubMenu(CmdID.SendToUser, RC.ContextMenu.SendToUser, true, true);
						subItems.Clear();
						subItems.Add(new MenuItem(CmdID.NoUserAvailable, RC.ContextMenu.NoAnyUser));
						BuildMenu(subMenu, subItems);
						menuItems.Add(new MenuItem(CmdID.SendToUser, RC.ContextMenu.SendToUser, MenuItems.InsertMask, subMenu));
					}

					object networkSubMenu = CreateSubMenu(CmdID.SendToNetworkPeer, RC.ContextMenu.SendToNetworkPeer, true, true);
					subItems.Clear();
					subItems.Add(new MenuItem(CmdID.NoNetworkPeerAvailable, RC.ContextMenu.NoAnyNetworkPeer));
					BuildMenu(networkSubMenu, subItems);
					menuItems.Add(new MenuItem(CmdID.SendToNetworkPeer, RC.ContextMenu.SendToNetworkPeer, MenuItems.InsertMask, networkSubMenu));
				}
			}
			catch {}

			// Send to Mail Recipient
			try
			{
				// With no mail actors a plain item is added; otherwise a submenu is added that
				// starts with a placeholder entry.
				int arraySize = Actors.Enum(eActorType.Mail).GetArrayList().Count;

				if (arraySize == 0)
					menuItems.Add(new MenuItem(CmdID.SendToMailRecipient, RC.ContextMenu.SendToMailRecipient, 256u, null));
				else
				{
					object subMenu = CreateSubMenu(CmdID.SendToMailRecipient, RC.ContextMenu.SendToMailRecipient, true, true);
					subItems.Clear();
					subItems.Add(new MenuItem(CmdID.NoMailRecipientAvailable, RC.ContextMenu.NoAnyMailRecipient));
					BuildMenu(subMenu, subItems);
					menuItems.Add(new MenuItem(CmdID.SendToMailRecipient, RC.ContextMenu.SendToMailRecipient, MenuItems.InsertMask, subMenu));
				}
			}
			catch{}

			// Send to MSN User
			try
			{
				if (Edition.Support(eFeature.MSN) && Global.MSNMsgrPath != "")
				{
					object subMenu = CreateSubMenu(CmdID.SendToMSNUser, RC.ContextMenu.SendToMSNUser, true, true);
					subItems.Clear();
					subItems.Add(new MenuItem(CmdID.NoMSNUserAvailable, RC.ContextMenu.NoAnyMSNUser));
					BuildMenu(subMenu, subItems);
					menuItems.Add(new MenuItem(CmdID.SendToMSNUser, RC.ContextMenu.SendToMSNUser, MenuItems.InsertMask, subMenu));
				}
			}
			catch{}

			// Custom Programs
			try
			{
				// Activity-ID based roots return here, so they get neither custom programs nor
				// Send to Location.
				if (FolderFlag.IsActivityIDBased(sfParent.RootFlag))
					return menuItems;

				int i = 0;
				// Each subkey with a Command value becomes an entry. Its title is the subkey's
				// default value, or the subkey name when there is none. Ids are consecutive only
				// over subkeys that have a command: with subkeys A (no command), B and C, B gets
				// CustomSendApp + 0 and C gets CustomSendApp + 1.
				RegistryKey newKey = Registry.LocalMachine.OpenSubKey(@"Software\TORTEZA\LansaRel\SendTo");
				if (newKey != null)
				{
					foreach (string subKeyName in newKey.GetSubKeyNames())
					{
						RegistryKey subKey = newKey.OpenSubKey(subKeyName);
						string menuTitle = (string)subKey.GetValue("", subKeyName);
						string command = (string)subKey.GetValue("Command");
						string icon = (string)subKey.GetValue("DefaultIcon", "");

						if (command != null)
						{
							Global.CustomSendAppMap[CmdID.CustomSendApp + i] = new Global.CustomSendApp(subKeyName, menuTitle, command, icon);
							menuItems.Add(new MenuItem(CmdID.CustomSendApp + i, menuTitle, 256u, null));
							i++;
						}
					}
				}
			}
			catch{}

			// Send to Location
			try
			{
				if (FolderFlag.IsActivityIDBased(sfParent.RootFlag))
					return menuItems;

				menuItems.Add(new MenuItem(CmdID.SendToLocation, RC.ContextMenu.SendToLocation, 256u, null));
			}
			catch{}

			return menuItems;
		}

		/// <summary>
		/// All four view modes receive the same uItem value; the background menu passes -1.
		/// </summary>
		ArrayList GetMenuItemOfView(int uItem)
		{
			ArrayList menuItems = new ArrayList();

			menuItems.Add(new MenuItem(CmdID.ViewLarge, RC.ContextMenu.ViewLarge, uItem));
			menuItems.Add(new MenuItem(CmdID.ViewSmall, RC.ContextMenu.ViewSmall, uItem));
			menuItems.Add(new MenuItem(CmdID.ViewList, RC.ContextMenu.ViewList, uItem));
			menuItems.Add(new MenuItem(CmdID.ViewDetail, RC.ContextMenu.ViewDetail, uItem));

			return menuItems;
		}

		/// <summary>
		/// One item per column, numbered upward from ArrangeIcon, and columns stop once the id
		/// passes 4368. The separator and auto-arrange entry are added even when viewColumns is
		/// null.
		/// </summary>
		ArrayList GetMenuItemOfArrangeIcons()
		{
			ArrayList menuItems = new ArrayList();

			if (viewColumns != null)
			{
				int idcmd = CmdID.ArrangeIcon;
				foreach (FolderViewSettings.Column column in viewColumns)
				{
					if (idcmd > 4368)
						break;

					menuItems.Add(new MenuItem(idcmd++, column.Name, 0));
				}
			}

			menuItems.Add(MenuItems.Seperator);
			menuItems.Add(new MenuItem(CmdID.AutoArrangeIcons, RC.ContextMenu.AutoArrange));

			return menuItems;
		}

		/// <summary>
		/// Throws OperationCanceledException for a deleted or expired document, so callers must
		/// catch it. Submenus are built only when there is more than one version. Versions are
		/// walked newest first, and one index is shared by the open, remove and restore ids, with
		/// VersionsMap[idx] mapping it back to the version string; e.g. the newest version gets
		/// OpenVersions + 0 and RemoveVersions + 0.
		/// </summary>
		ArrayList GetMenuItemOfVersions(PIDLDATA data)
		{
			EPeer targetPeer = EPeers.GetPeer(data.PeerIdx);
			Document doc = targetPeer.Peer.Documents.Get(data.DocId);
			if (doc.Deleted != 0 || doc.Expired)
				throw new OperationCanceledException();

			ArrayList menuItems = new ArrayList();

			Enumerator enumVersions = null;

			enumVersions = doc.EnumVersions(eVersions.Noraml);

			if (enumVersions.GetArrayList().Count > 1)
			{
				ArrayList openItems = new ArrayList();
				ArrayList openItems2 = new ArrayList();
				ArrayList restoreItems = new ArrayList();

				Global.VersionsMap.Clear();

				int idx = 0;
				enumVersions.ResetToEnd();

				string label;

				// The extension is upper-cased before checking the disabled-run list; a match
				// suppresses the Open submenu.
				bool disabled = Global.SpecialExts.DisabledRun.Contains(Path.GetExtension(data.Name).ToUpper());

				Core.Version ver;
				while (enumVersions.MovePrev())
				{
					// The enumerator may yield a Version directly or a value whose string is
					// looked up as a version name.
					if (enumVersions.Current is Core.Version)
						ver = (Core.Version) enumVersions.Current;
					else
						ver = doc.GetVersion(enumVersions.Current.ToString());

					label = Core.Version.Trim(ver.DocumentVersion);
					try
					{
						label += string.Format(RC.Messages.VersionListHelpText, ver.ActorName, ver.Date.ToString("HH:mm:ss yyyy/MM/dd"));
					}
					catch {}

					// Removed versions are offered only for restore; live versions appear in both
					// the open list and the remove list.
					if (ver.IsRemoved)
						restoreItems.Add(new MenuItem(CmdID.RestoreVersions + idx, label));
					else
					{
						openItems.Add(new MenuItem(CmdID.OpenVersions + idx, label));
						openItems2.Add(new MenuItem(CmdID.RemoveVersions + idx, label));
					}

					Global.VersionsMap[idx++] = ver.DocumentVersion;
				}

				// One live version gives an empty remove list; otherwise a separator is appended
				// ahead of the collapse entries.
				if (openItems2.Count == 1)
					openItems2.Clear();
				else
					openItems2.Add(MenuItems.Seperator);

				if (restoreItems.Count != 0)
					restoreItems.Add(MenuItems.Seperator);

				// For several selected items, individual versions are replaced by a single "open
				// last versions" entry and the per-version remove entries are dropped.
				if (count != 1)
				{
					openItems.Clear();
					openItems.Add(new MenuItem(CmdID.OpenLastVersions, RC.ContextMenu.OpenLastVersions));

					openItems2.Clear();
				}

				// The collapse entries are added for multiple selections, or when a single item
				// still has remove candidates.
				if (count != 1 || openItems2.Count != 0)
				{
					openItems2.Add(new MenuItem(CmdID.CollapseMinorVer, RC.ContextMenu.CollapseMinors));
					openItems2.Add(new MenuItem(CmdID.CollapsePrevMajorVer, RC.ContextMenu.CollapsePrevious));
				}

				if (!disabled)
				{
					object subMenu = CreateSubMenu(0, RC.ContextMenu.OpenVersions, false, false);
					BuildMenu(subMenu, openItems);
					menuItems.Add(new MenuItem(RC.ContextMenu.OpenVersions, subMenu));
				}

				// The remove submenu needs Purge privilege on the document's peer. The restore
				// submenu needs Restore privilege, at least one removed version, and the
				// hide-restore option off.
				if (targetPeer.HasPrivilage(ePrivilege.Purge) && openItems2.Count != 0)
				{
					object subMenu = CreateSubMenu(0, RC.ContextMenu.RemoveVersions, false, false);
					BuildMenu(subMenu, openItems2);
					menuItems.Add(new MenuItem(RC.ContextMenu.RemoveVersions, subMenu));
				}

				if (targetPeer.HasPrivilage(ePrivilege.Restore) && restoreItems.Count != 0 && !Options.Get(eOption.HideVersionsRestore))
				{
					if (count != 1)
						restoreItems.Clear();
					restoreItems.Add(new MenuItem(27, RC.ContextMenu.CollapseMinors));
					restoreItems.Add(new MenuItem(28, RC.ContextMenu.CollapsePrevious));
					object subMenu = CreateSubMenu(0, RC.ContextMenu.RestoreVersions, false, false);
					BuildMenu(subMenu, restoreItems);
					menuItems.Add(new MenuItem(RC.ContextMenu.RestoreVersions, subMenu));
				}
			}

			return menuItems;
		}

		/// <summary>
		/// Offers a folder entry when the folder can contain static folders, and a view-by folder
		/// named after the viewing property (optionally prefixed by its schema label). It then
		/// lists the document types that can be created.
		/// </summary>
		ArrayList GetMenuItemOfNew()
		{
			int i = 0;
			ArrayList menuItems = new ArrayList();

			if (fInfo.IsStaticContainAble)
				menuItems.Add(new MenuItem(CmdID.NewFolder, RC.ContextMenu.Folder, 256u, null));

			if (fInfo.IsViewedBy && !fInfo.IsViewedByDocType && !fInfo.IsViewedByAccessLevel)
			{
				EPeer targetPeer = EPeers.GetPeer(fInfo.PeerIdx);
				ESchema targetSchema = (ESchema) targetPeer.Schemas[fInfo.ViewBySchemaIdx];
				string schemaPrefix = targetSchema.FullDisplayName ? targetSchema.Label + ":" : "";
				Global.NewFolderName = schemaPrefix + ((PropSpec) targetSchema.Properties[fInfo.ViewByPropIdx]).Label;
				menuItems.Add(new MenuItem(CmdID.NewViewByFolder, Global.NewFolderName, 256u, null));
			}

			menuItems.Add(MenuItems.Seperator);

			ArrayList extensions = null;

			ArrayList tmpExtensions = Utility.GetNewShellExtensions(true);
			// Newly found add-in types replace the list; otherwise the cached extension map is
			// checked against the registry and rebuilt only if it is empty or stale.
			if (tmpExtensions.Count > 0)				// If having new add-in type, rebuild menu
				extensions = tmpExtensions;
			else
			{
				if (Global.ExtensionMap.Count != 0)
				{
					bool valid = true;
					try
					{
						foreach (uint idCmd in Global.ExtensionMap.Keys)
						{
							RegistryKey ext = Registry.ClassesRoot.OpenSubKey(Global.ExtensionMap[idCmd].ToString());

							RegistryKey subKey = null;
							object value;

							// Since && binds tighter than ||, an entry is invalid when its
							// extension key is missing, or when the key names a class in its
							// default value and that class key is missing. A key with no default
							// value stays valid.
							if (ext == null || (value = ext.GetValue("", null)) != null && (subKey = Registry.ClassesRoot.OpenSubKey(value.ToString())) == null)
								valid = false;

							if (subKey != null)
								subKey.Close();

							if (ext != null)
								ext.Close();

							if (valid == false)
								break;
						}
					}
					catch
					{
						valid = false;
					}

					// Any invalid entry or registry exception clears both maps, which forces the
					// rescan below.
					if (valid == false)
					{
						Global.TypeNameMap.Clear();
						Global.ExtensionMap.Clear();
					}
				}

				if (Global.ExtensionMap.Count == 0)			// Only when Global.ExtensionMap is empty, scan for registration
				{
					extensions = Utility.GetNewShellExtensions(false);
				}
			}

			SHFILEINFO shinfo;
			if (extensions != null)
			{
				foreach (string ext in extensions)
				{
					shinfo = new SHFILEINFO();
					// With the use-file-attributes flag the shell reports a type name from the
					// extension alone, without needing a real file.
					Win32.Shell.API.SHGetFileInfo(ext, Win32.Shell.API.FILE_ATTRIBUTE_NORMAL, ref shinfo, Marshal.SizeOf(shinfo.GetType()), Win32.Shell.API.SHGFI_USEFILEATTRIBUTES | Win32.Shell.API.SHGFI_TYPENAME);

					// Extensions with no registered type name, and the three listed extensions,
					// are skipped.
					if (shinfo.szTypeName != "" && ext != ".lnk" && ext != ".bfc" && ext != ".fsrc")
					{
						Global.ExtensionMap[(uint)(CmdID.TypeOffset + i)] = ext;
						Global.TypeNameMap[(uint)(CmdID.TypeOffset + i)] = shinfo.szTypeName;
						i++;
					}
				}
			}

			// Reads the map back by consecutive ids starting at TypeOffset, so entries must have
			// been stored without gaps.
			for (i = 0; i < Global.TypeNameMap.Count; i++)
				menuItems.Add(new MenuItem(CmdID.TypeOffset + i, (string) Global.TypeNameMap[(uint)(CmdID.TypeOffset + i)], 256u, null));

			return menuItems;
		}

		ArrayList GetMenuItemOfEdit()
		{
			ArrayList menuItems = new ArrayList();

			menuItems.Add(new MenuItem(CmdID.Paste, RC.ContextMenu.Paste + "\tCtrl+V"));
			menuItems.Add(MenuItems.Seperator);
			menuItems.Add(new MenuItem(CmdID.SelectAll, RC.ContextMenu.SelectAll + "\tCtrl+A"));
			menuItems.Add(MenuItems.InvertSelect);

			return menuItems;
		}

		ArrayList GetMenuItemOfHelp()
		{
			ArrayList menuItems = new ArrayList();

			menuItems.Add(new MenuItem(CmdID.LansaRelOnTheWeb, RC.ContextMenu.LansaRelOnTheWeb, 0, 0, true));
			menuItems.Add(new MenuItem(CmdID.HelpTopics, RC.ContextMenu.HelpTopics, 0, 0, true));
			menuItems.Add(new MenuItem(0, "", 2048u, 2, true));

			return menuItems;
		}

		/// <summary>
		/// The default entry takes the DropContextCmd value itself as its command id, and the
		/// second choice uses DropMove or DropCopy. Cancel has id 0.
		/// </summary>
		ArrayList GetMenuItemOfDrop()
		{
			ArrayList menuItems = new ArrayList();
			MenuItem menuItem;

			switch (dropContextCmd)
			{
				case DropContextCmd.Copy:
					menuItem = new MenuItem((int) dropContextCmd, RC.ContextMenu.Copy + ' ' + RC.ContextMenu.Here);
					menuItem.State = MenuItems.MFS_DEFAULT;
					menuItems.Add(menuItem);
					break;

				case DropContextCmd.CopyMove:
					menuItem = new MenuItem((int) dropContextCmd, RC.ContextMenu.Copy + ' ' + RC.ContextMenu.Here);
					menuItem.State = MenuItems.MFS_DEFAULT;
					menuItems.Add(menuItem);

					menuItems.Add(new MenuItem(CmdID.DropMove, RC.ContextMenu.Move + ' ' + RC.ContextMenu.Here));
					break;

				case DropContextCmd.Move:
					menuItem = new MenuItem((int) dropContextCmd, RC.ContextMenu.Move + ' ' + RC.ContextMenu.Here);
					menuItem.State = MenuItems.MFS_DEFAULT;
					menuItems.Add(menuItem);
					break;

				case DropContextCmd.MoveCopy:
					menuItems.Add(new MenuItem(CmdID.DropCopy, RC.ContextMenu.Copy + ' ' + RC.ContextMenu.Here));

					menuItem = new MenuItem((int) dropContextCmd, RC.ContextMenu.Move + ' ' + RC.ContextMenu.Here);
					menuItem.State = MenuItems.MFS_DEFAULT;
					menuItems.Add(menuItem);
					break;
			}

			menuItems.Add(MenuItems.Seperator);
			menuItems.Add(new MenuItem(0, RC.ContextMenu.Cancel));

			return menuItems;
		}

		System.Collections.ArrayList GetMenuItemOfRoot()
		{
			ArrayList menuItems = new ArrayList();

			menuItems.Add(new MenuItem(CmdID.Restart, RC.ContextMenu.Restart));
			menuItems.Add(MenuItems.Seperator);
			// The add-space entry is added only when the edition supports peer or local
			// management.
			if (Edition.Support(eFeature.PeerMgr) || Edition.Support(eFeature.LocalMgr))
				menuItems.Add(MenuItems.AddNewSpace);
			menuItems.Add(new MenuItem(CmdID.Administration, RC.ContextMenu.Administration));

			return menuItems;
		}

		/// <summary>
		/// The desktop root always reports a property sheet. Other folders ask the parent
		/// IShellFolder about their own full PIDL, starting from property-sheet and drop-target
		/// flags.
		/// </summary>
		ArrayList GetMenuItemOfBackground()
		{
			uint attr = SFGAO.HASPROPSHEET | SFGAO.DROPTARGET;
			if (sfParent.RootFlag == FolderFlag.Desktop)						// Desktop folder
				attr = SFGAO.HASPROPSHEET;
			else
				isfParent.GetAttributesOf(1, new IntPtr[]{sfParent.pidlFQ}, ref attr);

			ArrayList menuItems = new ArrayList();
			object subView = CreateSubMenu(0, RC.ContextMenu.View, false, true);
			BuildMenu(subView, GetMenuItemOfView(-1));
			menuItems.Add(new MenuItem(RC.ContextMenu.View, subView));
			menuItems.Add(MenuItems.Seperator);
			subView = CreateSubMenu(0, RC.ContextMenu.ArrangeIcons, false, true);
			BuildMenu(subView, GetMenuItemOfArrangeIcons());
			menuItems.Add(new MenuItem(RC.ContextMenu.ArrangeIcons, subView));
			menuItems.Add(MenuItems.Refresh);

			if (sfParent.ShlView.fInfo.IsAddAble)
			{
				menuItems.Add(MenuItems.Seperator);

				MenuItem pasteMenuItem = MenuItems.Paste;
				// Paste starts grayed and disabled, and its state is reset to 0 only when the
				// clipboard holds content valid for this folder (template or not).
				pasteMenuItem.State |= (MenuItems.MFS_GRAYED | MenuItems.MFS_DISABLED);
				if (Utility.ClipboardIsValid(sfParent.RootFlag == FolderFlag.Template))
					pasteMenuItem.State = 0;

				menuItems.Add(pasteMenuItem);

				menuItems.Add(new MenuItem(CmdID.AddDocuments, sfParent.RootFlag == FolderFlag.Template ? RC.ContextMenu.AddTemplates : RC.ContextMenu.AddDocuments));
				menuItems.Add(new MenuItem(CmdID.AcquireImages, RC.ContextMenu.AcquireImages));
				menuItems.Add(MenuItems.Seperator);

				// New Folder
				try
				{
					object subNew = CreateSubMenu(39, RC.ContextMenu.New, false, true);
					ArrayList array = new ArrayList();
					array.Add(new MenuItem(39, RC.ContextMenu.New));
					BuildMenu(subNew, array);
					menuItems.Add(new MenuItem(39, RC.ContextMenu.New, 65536u, subNew));
				}
				catch{}
			}

			// Save Search appears only after the search has completed; the recycle folder gets the
			// shredder entries.
			switch (sfParent.Flag)
			{
				case FolderFlag.Searched:
					if (sfParent.ShlView.viewWindow.SearchDone)
					{
						menuItems.Add(MenuItems.Seperator);
						menuItems.Add(new MenuItem(CmdID.SaveSearch, RC.ContextMenu.SaveSearch));
					}
					break;

				case FolderFlag.Recycle:
					menuItems.Add(MenuItems.Seperator);
					menuItems.AddRange(GetMenuItemOfShredder());
					break;
			}

			// Properties appears only when the attribute query kept the property-sheet flag.
			if ((attr & SFGAO.HASPROPSHEET) != 0)
			{
				menuItems.Add(MenuItems.Seperator);
				menuItems.Add(MenuItems.Properties);
			}

			return menuItems;
		}

		ArrayList GetMenuItemOfShredder()
		{
			ArrayList menuItems = new ArrayList();

			// Starts as empty, so both shredder items stay disabled when the peer index is -1 or
			// the count lookup throws.
			bool empty = true;
			FolderInfo fi;
			try
			{
				if (fInfo0.PeerIdx != -1)
				{
					fi = FoldersInfo.GetFolder(pidlFQ, FolderInfoFlag.AllCount);
					empty = fi.AllDocsCount <= 0;
				}
			}
			catch{}

			MenuItem itemEx = MenuItems.EmptyShredder;
			if (empty)
				itemEx.State |= MenuItems.MFS_GRAYED | MenuItems.MFS_DISABLED;
			menuItems.Add(itemEx);

			itemEx = MenuItems.RestoreShredder;
			if (empty)
				itemEx.State |= MenuItems.MFS_GRAYED | MenuItems.MFS_DISABLED;
			menuItems.Add(itemEx);

			return menuItems;
		}
		
		static ReturnOpenedDocumentsEventHandler j;
		/// <summary>
		/// Rebuilds viewbyMenuIDList. Each entry packs the schema index into the high 16 bits and
		/// the property's view-by position into the low bits, and the command id is GroupByBase
		/// plus the entry's list index. For example, schema 2 at position 1 stores (2&lt;&lt;16)+1
		/// = 131073, and as the fifth entry it gets GroupByBase + 4.
		/// </summary>
		ArrayList GetMenuItemOfViewBy(bool includeDocumentType)
		{
			ArrayList menuItems = new ArrayList();

			viewbyMenuIDList.Clear();
			ArrayList viewby = FoldersInfo.GetViewByInfo(fInfo);

			ESchema eSchema;
			PropSpec ps;
			EPeer targetPeer = EPeers.GetPeer(fInfo.PeerIdx);
			ArrayList schemaArry = new ArrayList();
			// The schema order array ends at -1; the loop adds every index before it.
			for (int i = 0; targetPeer.SchemasViewByOrder[i] != -1; i++)
				schemaArry.Add(targetPeer.SchemasViewByOrder[i]);

			// The document-type schemas are added unless the folder is a ghost folder: the EDMS
			// schema only when the actor's access level is above zero, and the FILE schema always.
			if (includeDocumentType && fInfo.Flag != FolderFlag.GhostFolder)
			{
				if (targetPeer.Peer.Actor.AccessLevel > 0)
					schemaArry.Add(targetPeer.EDMSSchemaIdx);

				schemaArry.Add(targetPeer.FILESchemaIdx);
			}

			string addInSchemaLabel = FoldersInfo.GetAppSchema(fInfo);

			// The add-in schema is added only when it has at least one view-by property, i.e. its
			// first order entry is not -1.
			if (addInSchemaLabel != "" && targetPeer.GetESchema(addInSchemaLabel).PropertiesViewbyOrder[0] != -1)
				schemaArry.Add(targetPeer.GetESchema(addInSchemaLabel).Index);

			for (int i = 0; i < schemaArry.Count; i++)
			{
				int schemaIdx = (int) schemaArry[i];
				eSchema = (ESchema) targetPeer.Schemas[schemaIdx];
				string schemaPrefix = eSchema.FullDisplayName ? eSchema.Label + ":" : "";

				bool firsted = true;

				for (int j = 0; eSchema.PropertiesViewbyOrder[j] != -1; j++)
				{
					ps = (PropSpec) eSchema.Properties[eSchema.PropertiesViewbyOrder[j]];

					// A separator comes before each schema's first property, except when nothing
					// has been added yet.
					if (firsted)
					{
						firsted = false;
						if (menuItems.Count > 0)
							menuItems.Add(MenuItems.Seperator);
					}

					int id = (schemaIdx << 16) + j;
					viewbyMenuIDList.Add(id);

					MenuItem mi = new MenuItem(CmdID.GroupByBase + viewbyMenuIDList.Count - 1, schemaPrefix + ps.Label);

					// The folder's current view-by property is made default, and also checked when
					// document types are included; other view-bys already in use get state 1.
					if (fInfo.ViewBySchemaIdx == schemaIdx && fInfo.ViewByPropIdx == eSchema.PropertiesViewbyOrder[j])
					{
						mi.State = MenuItems.MFS_DEFAULT;
						if (includeDocumentType)
							mi.State |= MenuItems.MFS_CHECKED;
					}
					else if(viewby.Contains(new ViewByItem(schemaIdx, eSchema.PropertiesViewbyOrder[j])))
					{
						mi.State = 1u;
					}

					if (ps.IsMandatory)
						mi.Dispaly += " *";

					menuItems.Add(mi);
				}
			}

			return menuItems;
		}

		/// <summary>
		/// Shares viewbyMenuIDList encoding with GetMenuItemOfViewBy. Properties list every view-by
		/// property per schema, each group starting with a separator. Types add one entry per
		/// schema whose low 16 bits are 0xffff instead of a position. The add-in schema contributes
		/// properties only.
		/// </summary>
		ArrayList GetMenuItemOfMigrate()
		{
			ArrayList menuItems = new ArrayList();

			ArrayList properties = new ArrayList();
			ArrayList types = new ArrayList();
			viewbyMenuIDList.Clear();

			string addInSchemaLabel = FoldersInfo.GetAppSchema(fInfo);

			ESchema eSchema;
			PropSpec ps;
			EPeer targetPeer = EPeers.GetPeer(fInfo.PeerIdx);

			int schemaIdx;
			int i = 0;
			while ((schemaIdx = targetPeer.SchemasViewByOrder[i]) != -1)
			{
				eSchema = (ESchema) targetPeer.Schemas[schemaIdx];
				string schemaPrefix = eSchema.FullDisplayName ? eSchema.Label + ":" : "";

				properties.Add(MenuItems.Seperator);

				for (int j = 0; eSchema.PropertiesViewbyOrder[j] != -1; j++)
				{
					ps = (PropSpec) eSchema.Properties[eSchema.PropertiesViewbyOrder[j]];
					viewbyMenuIDList.Add((schemaIdx << 16) + j);
					properties.Add(new MenuItem(CmdID.GroupByBase + viewbyMenuIDList.Count - 1, schemaPrefix + ps.Label));
				}

				viewbyMenuIDList.Add((schemaIdx << 16) + 0xffff);
				types.Add(new MenuItem(CmdID.GroupByBase + viewbyMenuIDList.Count - 1, eSchema.Label));

				i++;
			}

			if (addInSchemaLabel != "")
			{
				eSchema = targetPeer.GetESchema(addInSchemaLabel);
				string schemaPrefix = eSchema.FullDisplayName ? eSchema.Label + ":" : "";

				properties.Add(MenuItems.Seperator);

				for (int j = 0; eSchema.PropertiesViewbyOrder[j] != -1; j++)
				{
					ps = (PropSpec) eSchema.Properties[eSchema.PropertiesViewbyOrder[j]];
					viewbyMenuIDList.Add((eSchema.Index << 16) + j);
					properties.Add(new MenuItem(CmdID.GroupByBase + viewbyMenuIDList.Count - 1, schemaPrefix + ps.Label));
				}
			}

			if (properties.Count > 0) 
			{
				object subMenu = CreateSubMenu(0, RC.ContextMenu.MigPropertyValue, false, false);
				BuildMenu(subMenu, properties);
				menuItems.Add(new MenuItem(RC.ContextMenu.MigPropertyValue, subMenu));
			}

			// The schema-name submenu needs ManageSchema privilege on the peer.
			if (targetPeer.HasPrivilage(ePrivilege.ManageSchema) && types.Count > 0) 
			{
				object subMenu = CreateSubMenu(0, RC.ContextMenu.MigPropertyName, false, false);
				BuildMenu(subMenu, types);
				menuItems.Add(new MenuItem(RC.ContextMenu.MigPropertyName, subMenu));
			}

			// The remove entry is appended last with a fixed packed value, so its command id is
			// GroupByBase plus the final list index.
			viewbyMenuIDList.Add(unchecked((int) 0xfffeffff));
			menuItems.Add(new MenuItem(CmdID.GroupByBase + viewbyMenuIDList.Count - 1, RC.ContextMenu.MigRemove));

			return menuItems;
		}

	}
}
