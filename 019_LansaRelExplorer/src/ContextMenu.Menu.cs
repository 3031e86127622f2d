/*
 * Builds the shell context menus for items and folder backgrounds of this namespace and runs the
 * command the user picks. QueryContextMenu reads its private high flag bits into forCSharp,
 * forCommDlg and forSubView and stores idCmdFirst. It then asks GetMenuItemsOf for an ordered
 * ArrayList of MenuItem descriptions, and BuildMenu turns that list into Windows Forms items or
 * native menu items while tracking largestIdCmd. InvokeCommand later turns the verb into a command
 * id, reads the selection's attributes through isfParent and dispatches to the Do handlers, some
 * of which leave result strings in ici.parameters. GetCommandString returns verb names as ANSI or
 * UTF-16. Both interface views forward to the public methods, so they share fields such as pidls,
 * sfParent, fInfo and the mode flags set by the last query.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using Microsoft.Win32;
using Diagnostics = System.Diagnostics;

using LansaRel.Core;
using LansaRel.Explorer;
using LansaRel.Util;
using LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Win32.User;
using LansaRel.Events;
using LansaRel.Controls;
using LansaRel.Rdf;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Class Implements IContextMenu2 interface, handles context menu of shell default namespace.
	/// It has two main functions : 1. Add actions of LansaRel<SUP>TM</SUP> to context menu.
	/// 2. Handle each new actions.
	/// </summary>
	public partial class ContextMenu: IShellExtInit, IContextMenu, IContextMenu2
	{
		/// <summary>
		/// Chooses the menu entries for pidl and returns them in display order. A zero pidl means
		/// the folder background, and the byte of uFlags under 0x00FF0000 can select a special menu
		/// instead of the item menu. Runs of separators are left in and collapsed later by
		/// BuildMenu.
		/// </summary>
		private ArrayList GetMenuItemsOf(IntPtr pidl, uint uFlags)
		{
			// Starts as the full set of attributes the menu cares about. GetAttributesOf clears
			// the ones the selection lacks, and the single-bit tests near the end of this method
			// read what remains.
			uint dwAttributes = (uint)(SFGAO.CanCopy | SFGAO.CanRename | SFGAO.CanDelete | SFGAO.HasPropSheet | SFGAO.DropTarget);
			PIDLDATA pidlData;			
			MenuItem item;

			// With CMF_DEFAULTONLY set only the default command is wanted, so several branches
			// below return as soon as they have added it.
			bool menuOnItem = ((uFlags & (long)CMF.CMF_DEFAULTONLY) != 0);
			ArrayList itemList = new ArrayList();
			
			// With neither an item nor a parent folder the menu belongs to the namespace root.
			if(pidl == IntPtr.Zero && sfParent == null)
				return GetMenuItemOfRoot();
				
			// The && binds tighter than ||, so the test reads (item with a peer index) or
			// (background). In either case, if no folder info exists or its peer is not loaded, an
			// empty list is returned and no commands are added.
			if(pidl != IntPtr.Zero && PIDLManager.GetPIDLData(pidl).PeerIdx != -1 || pidl == IntPtr.Zero)
				if(this.fInfo == null || EPeers.GetPeer(this.fInfo.PeerIdx).Peer == null)
					return itemList;

			int flag = sfParent.RootFlag;

			// Each case value of this masked byte selects a whole special menu. The default case
			// builds the normal item or background menu.
			switch(uFlags&0x00FF0000)
			{
				case 0x00080000:
					return GetMenuItemOfHelp();
				
				// Every entry in this menu carries uItem 0x8081, which BuildMenu passes as the
				// insert place. Because its uItem is not -1, BuildMenu never drops the leading
				// separator.
				case 0x00040000:
					item = MenuItems.Seperator;
					item.uItem = 0x8081;
					itemList.Add(item);
					if(flag == FolderFlag.FSEARCH)
						itemList.Add(new MenuItem(MenuItemID.Search, RC.ContextMenu.Search, 0x8081));
					else if(FolderFlag.IsViewByAble(flag))
						itemList.Add(new MenuItem(MenuItemID.ViewbyBar, RC.ContextMenu.ViewbyBar, 0x8081));
					else if(FolderFlag.IsHistoryAble(flag))
						itemList.Add(new MenuItem(MenuItemID.History, RC.ContextMenu.History, 0x8081));
					// RecordView is offered for roots that accept added documents and for the root
					// folder itself, on top of the one mode chosen just above.
					if(FolderFlag.IsAddAbleRoot(flag) || sfParent.Flag == FolderFlag.ROOT)
						itemList.Add(new MenuItem(MenuItemID.RecordView, RC.ContextMenu.RecordView, 0x8081));

					// The separator struct is added a second time only when a mode command
					// followed the first one. Count 1 means only the leading separator is in the
					// list, and a second separator would sit next to it.
					if(itemList.Count > 1)
						itemList.Add(item);
					itemList.AddRange(GetMenuItemOfView(0x8081));
					
					item = MenuItems.Seperator;
					item.uItem = 0x8081;
					itemList.Add(item);

					// The Arrange Icons submenu is filled before it is wrapped, so the wrapping
					// MenuItem carries a complete submenu.
					object arrangeSubMenu = CreateSubMenu(0, RC.ContextMenu.ArrangeIcons, false, false);
					BuildMenu(arrangeSubMenu, GetMenuItemOfArrangeIcons());
					item = new MenuItem(RC.ContextMenu.ArrangeIcons, arrangeSubMenu);
					item.uItem = 0x8081;
					itemList.Add(item);
					
					return itemList;
				
				case 0x00020000:
					return GetMenuItemOfEdit();
				
				case 0x00010000: //CMF_QueryInfo
					return itemList;
				
				case 0x00100000: //CMF_VIEWBY
					return GetMenuItemOfViewBy(true);
					
				case 0x00200000: //CMF_VIEWBYNONE
					return GetMenuItemOfViewBy(false);
					
				case 0x00400000:
					return GetMenuItemOfDrop();
					
				default:
					// A zero pidl under a known parent folder is a click on the folder background.
					if(pidl.ToInt64() == 0 && sfParent != null)
						return GetMenuItemOfBackground();
					
					// From here on flag is the main root flag, the special area the item sits
					// under (Favorites, Templates, the Shredder...), which the checks against
					// HISROOT, TEMPLATEROOT, FAVROOT and the others compare.
					flag = sfParent.MainRootFlag;

					// Attributes are read for the first selected pidl in the pidls field, not for
					// the pidl parameter.
					isfParent.GetAttributesOf(1, pidls, ref dwAttributes);
				
					pidlData = PIDLManager.GetPIDLData(pidl);
					// An unsafe document is a file under the received root whose extension is on
					// the UnSafe list. GetExtension returns it with its dot, for example ".doc",
					// and it is upper-cased to ".DOC" before the lookup, so the list is matched in
					// that form.
					bool unsafeDoc = 
						!pidlData.IsFolder
						&& flag==FolderFlag.RECEIVEDROOT
						&& Global.SpecialExts.UnSafe.Contains(System.IO.Path.GetExtension(pidlData.Name).ToUpper());

					// Unlike unsafeDoc this check applies under any root. It hides the plain Open
					// command, the Open With submenu and Open Last Versions.
					bool disabledCmdDoc =
						!pidlData.IsFolder
						&& Global.SpecialExts.DisabledRun.Contains(System.IO.Path.GetExtension(pidlData.Name).ToUpper());

					// In a common file dialog Select comes first and is the default. A
					// default-only query stops here.
					if(forCommDlg)
					{
						item = MenuItems.ComDlgSelect;
						item.State |= (uint)MF.MF_DEFAULT;
						itemList.Add(item);
						if(menuOnItem)
							return itemList;

						itemList.Add(MenuItems.Seperator);
					}

					if(pidlData.IsFolder)
					{
						// View By, Migrate and Set As Default are built only for the full menu and
						// only when the folder belongs to a peer.
						if(!menuOnItem && fInfo0.PeerIdx != -1)
						{
							if(FolderFlag.IsViewByAble(pidlData.FolderFlag))
							{
								object viewbySubMenu = CreateSubMenu(0, RC.ContextMenu.ViewBy, false, false);
								BuildMenu(viewbySubMenu, GetMenuItemOfViewBy(true));
										
								itemList.Add(new MenuItem(RC.ContextMenu.ViewBy, viewbySubMenu));
								itemList.Add(MenuItems.Seperator);
							}
							else if(pidlData.FolderFlag == FolderFlag.MIGRATEROOT && fInfo.IsAddAble)
							{
								object migrateSubMenu = CreateSubMenu(0, RC.ContextMenu.Migrate, false, false);
								BuildMenu(migrateSubMenu, GetMenuItemOfMigrate());
										
								itemList.Add(new MenuItem(RC.ContextMenu.Migrate, migrateSubMenu));
								itemList.Add(MenuItems.Seperator);
							}
							if(FolderFlag.IsPeerSpace(pidlData.FolderFlag) && Edition.Support(eFeature.MultiplePeers))
							{
								item = new MenuItem(MenuItemID.SetAsDefault, RC.ContextMenu.SetAsDefault);

								// The entry is checked when this folder's peer is the one named as
								// the default peer.
								if(this.fInfo0.PeerIdx == EPeers.FindPeer(EPeers.DefaultPeerName))
									item.State |= (uint)MF.MF_CHECKED;

								itemList.Add(item);
								itemList.Add(MenuItems.Seperator);
							}
						}
						// With bit 0x4 of uFlags clear, Open is the default and follows Explore.
						// With it set, Explore is the default and Open comes after it. In both
						// cases a default-only query outside a common dialog returns once the
						// default is in the list.
						if((uFlags&0x00000004) == 0)
						{
							itemList.Add(MenuItems.Explore);
							item = MenuItems.Open;
							if(!forCommDlg)
								item.State |= (uint)MF.MF_DEFAULT;
							
							itemList.Add(item);
							if(!forCommDlg)
								if(menuOnItem)
									return itemList;
						}
						else
						{
							item = MenuItems.Explore;
							
							if(!forCommDlg)
								item.State |= (uint)MF.MF_DEFAULT;

							itemList.Add(item);
							if(!forCommDlg)
								if(menuOnItem)
									return itemList;

							itemList.Add(MenuItems.Open);
						}						
						switch(pidlData.FolderFlag)
						{
							case FolderFlag.PEERSPACE:
								itemList.Add(MenuItems.AddNewSpace);
								break;
							case FolderFlag.HISROOT:
								itemList.Add(MenuItems.Search);
								itemList.Add(MenuItems.Seperator);
								itemList.AddRange(GetMenuItemOfShredder());
								break;
							default:
								// Search needs a searchable folder. Inside a common dialog it also
								// needs the dialog browser to report the item as shown.
								if(fInfo0.IsSearchAble)
									if(!forCommDlg || sfParent.ShlView.viewWindow.iFSCommDlgBrowser.IncludeMenuItem(MenuItemID.Search) == Options.eCommDlgMenu.show)
										itemList.Add(MenuItems.Search);
								if(flag == FolderFlag.HISROOT)
								{
									itemList.Add(MenuItems.Seperator);
									itemList.Add(MenuItems.Restore);
								}
								break;
						}
					}
					else
					{
						// Documents under the history root get Restore and no open command. Unsafe
						// documents and roots that cannot open documents get neither.
						if(flag == FolderFlag.HISROOT)
							itemList.Add(MenuItems.Restore);
						else if(!unsafeDoc && FolderFlag.IsOpenAbleRoot(flag))
						{
							// The default open command is chosen by extension. A ManualReturn
							// extension gives Play. A Template extension gives New and wins over
							// Play. Under the template root, any other document keeps Open but is
							// relabelled New and runs OpenLastVersion.
							item = MenuItems.Open;

							if(Global.SpecialExts.ManualReturn.Contains(System.IO.Path.GetExtension(pidlData.Name).ToUpper()))
								item = MenuItems.Play;
							if(Global.SpecialExts.Template.Contains(System.IO.Path.GetExtension(pidlData.Name).ToUpper()))
								item = MenuItems.New;
							else if(flag == FolderFlag.TEMPLATEROOT)
							{
								item.Dispaly = RC.ContextMenu.New;
								item.ID = MenuItemID.OpenLastVersion;
							}
							
							if(!forCommDlg)
								item.State |= (uint)MF.MF_DEFAULT;

							// A disabled-run document loses only the plain Open item. Play, New or
							// the relabelled entry is still added.
							if(!disabledCmdDoc || item.ID != MenuItemID.Open)
								itemList.Add(item);
							
							if(!forCommDlg)
								if(menuOnItem)
									return itemList;

							// When the default is not plain Open, plain Open is offered as well,
							// after the default.
							if((!disabledCmdDoc && item.ID == MenuItemID.New) || item.ID == MenuItemID.OpenLastVersion)
								itemList.Add(MenuItems.Open);
							if(!disabledCmdDoc)
								if(forSubView || !FolderFlag.IsHistoryAble(flag))
									itemList.Add(new MenuItem(MenuItemID.OpenLastVersion, RC.ContextMenu.OpenLastVersions));
						}

						if(!forSubView)
						{
							switch(flag)
							{
								case FolderFlag.INBOXROOT:
								case FolderFlag.RECEIVEDROOT:
									// The received root offers Reject. The inbox offers Remove
									// From Workspace for read-only received documents and Return
									// otherwise.
									if(flag == FolderFlag.RECEIVEDROOT)
										itemList.Add(MenuItems.Reject);
									else if(ReceivedReadonly(pidlData.DocId))
										itemList.Add(new MenuItem(MenuItemID.RemoveFromWorkspace, RC.ContextMenu.RemoveFromWorkspace));
									else
										itemList.Add(MenuItems.Return);
									if(Edition.Support(eFeature.ActivityID))
									{
										// Reply and Forward are hidden only when the activity has
										// a document id of 0 or more and the root is not the
										// received root. For example, in the inbox with DocID 5
										// the test is !(true && true), so both are left out. Under
										// the received root they always appear.
										Activity activity = Peers.LocalPeer.Activities.Get(pidlData.DocId);
								
										if(!(activity.DocID >= 0 && flag != FolderFlag.RECEIVEDROOT))
										{
											itemList.Add(MenuItems.Reply);

											//SendTo
											object forwardSubMenu = CreateSubMenu(0, RC.ContextMenu.Forward, false, false);
											BuildMenu(forwardSubMenu, GetMenuItemOfSendTo(pidlData.PeerIdx));
											itemList.Add(new MenuItem(RC.ContextMenu.Forward, forwardSubMenu));
										}
									}
									break;

								case FolderFlag.SENTROOT:
									itemList.Add(MenuItems.CancelSendTo);
									break;
							}
						}

						// One command per check-in state; any other status adds nothing.
						if(FolderFlag.IsAddAbleRoot(flag))
							switch(pidlData.DocStatus)
							{
								case Status.SCF:
									itemList.Add(MenuItems.Finalize);
									break;
								case Status.SCC:
									itemList.Add(MenuItems.UndoCheckout);
									break;
								case Status.SCT:
									itemList.Add(MenuItems.CancelFinalize);
									break;
								default:
									break;
							}
					
						// Bit 0x00010000 is the value the earlier case treats as the info query.
						// Only without it does the menu build the slower Versions, Open With and
						// Send To parts, under a wait cursor.
						if(((uFlags&0x00010000) == 0) && FolderFlag.IsOpenAbleRoot(flag))
						{
							Cursor.Current = Cursors.WaitCursor;

							if((!FolderFlag.IsActivityIDBased(flag) || forSubView) && Options.Get(eOption.ShowVersionsMenu))
							{
								try
								{
									// If GetMenuItemsOfVersions raises OperationCanceledException,
									// the first Open Last Versions entry is taken out of the list.
									// Any other exception is swallowed, and the menu is simply
									// left without a Versions submenu.
									ArrayList viList = GetMenuItemOfVersions(pidlData);
										
									if(viList.Count > 0)
									{
										#region Construct Version Submenu
										object subMenu = CreateSubMenu(0, RC.ContextMenu.Versions, false, false);
										BuildMenu(subMenu, viList);
										itemList.Add(new MenuItem(RC.ContextMenu.Versions, subMenu));
										#endregion
									}
								}
								//In case of partial version copying.
								catch(OperationCanceledException)
								{
									//Remove Open-Last-Version menu.
									for(int i=0;i<itemList.Count;i++)
										if(((MenuItem)itemList[i]).ID == MenuItemID.OpenLastVersion)
										{
											// Only the first match is removed. The break also
											// stops the loop before the index shift caused by
											// RemoveAt could skip an item.
											itemList.RemoveAt(i);
											break;
										}
								}
								catch{}
							}

							if(!unsafeDoc && !disabledCmdDoc)
							{
								// The lookup uses the extension as it stands, not upper-cased. The
								// submenu appears only when more than one associated program is
								// found.
								Global.owl.Read(System.IO.Path.GetExtension(pidlData.Name));
								
								if(Global.owl.AssociatedPrograms.Length > 1)
								{
									ArrayList oList = GetMenuItemOfOpenWiths();
										
									#region Add Associated-by-Extention & Template Programs
									object subMenu = CreateSubMenu(0, RC.ContextMenu.OpenWiths, false, false);
									
									BuildMenu(subMenu, oList);
									
									itemList.Add(new MenuItem(RC.ContextMenu.OpenWiths, subMenu));
									#endregion
								}
							}
							
							itemList.Add(MenuItems.Seperator);

							// Send To is offered for roots not based on activity ids. In the main
							// view, activity-based roots other than the sent root offer Save As
							// instead.
							if(!FolderFlag.IsActivityIDBased(flag))
							{
								object subMenu = CreateSubMenu(0, RC.ContextMenu.SendTo, false, false);
								BuildMenu(subMenu, GetMenuItemOfSendTo(pidlData.PeerIdx));

								itemList.Add(new MenuItem(RC.ContextMenu.SendTo, subMenu));
								itemList.Add(MenuItems.Seperator);
							}
							else if(!forSubView)
								if(flag != FolderFlag.SENTROOT)
									itemList.Add(new MenuItem(MenuItemID.SaveAs, RC.ContextMenu.SaveAs));

							Cursor.Current = Cursors.Default;
						}
					}
				
					#region Globals menu
					// Publish appears only for roots that accept added documents, in a folder with
					// a peer whose peer object supports publishing.
					if(FolderFlag.IsAddAbleRoot(flag) && this.fInfo0.PeerIdx != -1)
					{
						EPeer ep = EPeers.GetPeer(fInfo0.PeerIdx);
						if(ep.Peer.Supports(Peer.eNewFeature.Publish))
						{
							itemList.Add(MenuItems.Seperator);
							itemList.Add(new MenuItem(MenuItemID.Publish, RC.ContextMenu.Publish));
						}
					}

					#region Add Common Commands
					itemList.Add(MenuItems.Seperator);

					// Cut and Copy both depend on the same single attribute bit.
					if((dwAttributes&0x01) != 0) 
					{
						itemList.Add(MenuItems.Cut);
						itemList.Add(MenuItems.Copy);
					}
					
					//Check bit 0x00000100 for paste.
					bool isMW5ID = false;
					if(((dwAttributes&0x00000100) != 0) && this.fInfo0.IsAddAble && this.fInfo0.PeerIdx != -1 )
					{
						if(Utility.ClipboardIsValid(isMW5ID))
							itemList.Add(MenuItems.Paste);

						itemList.Add(new MenuItem(MenuItemID.Add, isMW5ID?RC.ContextMenu.AddTemplates:RC.ContextMenu.AddDocuments));
					}
				
					itemList.Add(MenuItems.Seperator);
				
					// Create Shortcut is offered for folders and for documents under roots that
					// accept added documents.
					if(pidlData.IsFolder || FolderFlag.IsAddAbleRoot(flag))
						itemList.Add(new MenuItem(MenuItemID.CreateShortcut, RC.ContextMenu.CreateShortcut));
					
					// Only one Remove label is added, chosen in this order: peer folder, document
					// space folder, history root, template root, favorites root, history entries
					// in a sub view. Anything else gets Shred.
					if((dwAttributes&0x20) != (uint)0)
						if(pidlData.IsFolder && pidlData.FolderFlag == FolderFlag.PEER)
							itemList.Add(new MenuItem(MenuItemID.Remove, RC.ContextMenu.RemovePeer));
						else if(pidlData.IsFolder && pidlData.FolderFlag == FolderFlag.DOCSPACE)
							itemList.Add(new MenuItem(MenuItemID.Remove, RC.ContextMenu.RemoveDocumentSpace));
						else if(flag == FolderFlag.HISROOT)
							itemList.Add(new MenuItem(MenuItemID.Remove, RC.ContextMenu.Remove));
						else if(flag == FolderFlag.TEMPLATEROOT)
							itemList.Add(new MenuItem(MenuItemID.Remove, RC.ContextMenu.RemoveFromTemplates));
						else if(flag == FolderFlag.FAVROOT)
							itemList.Add(new MenuItem(MenuItemID.Remove, RC.ContextMenu.RemoveFromFavorites));
						else if(forSubView && pidlData.DocStatus == Status.SHS)
							itemList.Add(new MenuItem(MenuItemID.Remove, RC.ContextMenu.RemoveFromHistory));
						else
							itemList.Add(MenuItems.Shred);
					//end of attribute 0x00000020

					if(pidlData.IsFolder && fInfo0.Parent.IsGhostAble)
						itemList.Add(MenuItems.Wipe);
					
					// Rename depends on its own attribute bit.
					if((dwAttributes&0x10) != (uint)0)
						itemList.Add(MenuItems.Rename);

					#endregion
					#endregion
				
					itemList.Add(MenuItems.Seperator);

					if(pidlData.IsFolder)
						itemList.Add(MenuItems.Refresh);
					
					// History documents and unsafe documents have no open default, so Properties
					// becomes the default for them outside a common dialog.
					if((dwAttributes&0x40) != 0)
					{
						if(!pidlData.IsFolder && (flag == FolderFlag.HISROOT || unsafeDoc))
						{
							item = MenuItems.Properties;

							if(!forCommDlg)
								item.State |= (uint)MF.MF_DEFAULT;

							itemList.Add(item);
						}
						else
							itemList.Add(MenuItems.Properties);
					}
					return itemList;
			}
		}
		
		/// <summary>
		/// Turns the descriptions into real menu entries. With forCSharp, menu is a Windows Forms
		/// ContextMenu or MenuItem. Otherwise it is a native menu handle and each entry is inserted
		/// with InsertMenuItem.
		/// </summary>
		private void BuildMenu(object menu, ArrayList items)
		{
			// Starts true, so separators with uItem -1 are dropped at the head of the list and
			// when they follow another separator. For example [Sep, Open, Sep, Sep, Copy] all with
			// uItem -1 gives Open, Sep, Copy. A trailing separator is not dropped.
			bool separated = true;
			System.Windows.Forms.MenuItem subMenu = null;
			MENUITEMINFO mii = new MENUITEMINFO();
						
			mii.cbSize = (uint)Marshal.SizeOf(mii);
			mii.fMask = (uint)(MIIM.fMask_State | MIIM.fMask_ID | MIIM.fMask_Type);
			
			foreach(MenuItem item in items)
			{
				if(item.Type == (uint)MF.MF_SEPARATOR)
				{
					if(separated && item.uItem == -1)
						continue;
					else
						separated = true;
				}
				else
					separated = false;

				if(forCSharp)
				{
					if(item.SubMenu != null)
						subMenu = (MenuItemEx)item.SubMenu;
					else
					{
						// Type bits are reused as flags for GetMenuItemEx: the owner-draw bit is
						// passed as visible and bit 0x00010000 as selected.
						bool visible = ((item.Type & (uint)MF.MF_OWNERDRAW) != 0);
						bool selected = ((item.Type & 0x00010000)!= 0);
						
						// separated is true here only for a separator, whose "-" text Windows
						// Forms draws as a separator line.
						subMenu = menuItemsEx.GetMenuItemEx(item.ID, separated?"-":item.Dispaly, visible, selected);

						subMenu.Checked = ((item.State&(uint)MF.MF_CHECKED) != 0);
						subMenu.Enabled = ((item.State&(uint)MF.MF_GRAYED) == 0);
						subMenu.DefaultItem = ((item.State&(uint)MF.MF_DEFAULT) != 0);
						
						// Entries that carry an insert place use the radio-button check style.
						if(item.uItem != -1)
							subMenu.RadioCheck = true;
					}
					
					if(menu is System.Windows.Forms.ContextMenu)
						((System.Windows.Forms.ContextMenu)menu).MenuItems.Add( subMenu);
					else
						((System.Windows.Forms.MenuItem)menu).MenuItems.Add( subMenu);
				}
				else
				{
					mii.fType = item.Type;
					mii.fMask = item.Mask;
					mii.fState = item.State;
					// Native ids are offset by idCmdFirst. InvokeCommand compares the verb against
					// the bare MenuItemID values.
					mii.wID = item.ID + idCmdFirst;
					mii.dwTypeData = item.Dispaly;
					mii.hSubMenu = IntPtr.Zero;
					if( item.SubMenu != null)
						mii.hSubMenu = (IntPtr)item.SubMenu;
				
					// Without a parent folder every entry goes in by position 4. Otherwise each
					// entry uses its own uItem and its ByPosition setting.
					if(sfParent == null)
						Win32.User.API.InsertMenuItem((IntPtr)menu, 4, true, ref mii);
					else
						Win32.User.API.InsertMenuItem((IntPtr)menu, item.uItem, item.ByPosition, ref mii);
				}

				// Keeps the largest un-offset id. Nothing here lowers it, so repeated queries on
				// one instance keep the highest value seen so far.
				largestIdCmd = largestIdCmd>item.ID?largestIdCmd:item.ID;
			}
		}
		
		/// <summary>
		/// Joins the ToString text of each item with ";". For example ["a","b"] builds ";a;b", and
		/// the leading ";" is removed to give "a;b". A null or empty list gives "".
		/// </summary>
		private string ConcateItems(ArrayList items)
		{
			string stuff = "";

			if(items != null)
				foreach(object str in items)
					stuff += ";" + str.ToString();

			stuff = (stuff.Length == 0)?stuff:stuff.Remove(0, 1);
			return stuff;
		}
		
		#region IContextMenu Implementation
		/// <summary>
		/// The top three flag bits are private markers for a Windows Forms menu, a common dialog
		/// and a sub view. They must be stored before GetMenuItemsOf and BuildMenu run, because
		/// both read them.
		/// </summary>
		public int QueryContextMenu(object menu, uint iMenu, int idCmdFirst, int idCmdLast, uint uFlags)
		{
			this.forCSharp = (uFlags&0x10000000) != 0;
			this.forCommDlg = (uFlags&0x20000000) != 0;
			this.forSubView = (uFlags&0x40000000) != 0;

			// Only the first selected item decides the menu. With no selection the background menu
			// is built.
			IntPtr itemIDList = pidls != null? pidls[0]:(IntPtr)0;
			
			this.idCmdFirst = idCmdFirst;
			BuildMenu(menu, GetMenuItemsOf(itemIDList, uFlags));
			
			// The shell reads this as the span of command ids used, counted from idCmdFirst. Here
			// that is the largest item id plus one.
			return  largestIdCmd+1;
		}
	
		#endregion //IContextMenu Implementation

		#region IShellExtInit Implementation
		/// <summary>
		/// Does nothing; the fields that the menu methods read are not set here.
		/// </summary>
		void IShellExtInit.Initialize(IntPtr pidlFolder, IntPtr lpdobj, uint hKeyProgID)
		{
		}
		#endregion //IShellExtInit
		
		#region IContextMenu Members

		int IContextMenu.QueryContextMenu(IntPtr hmenu, uint iMenu, int idCmdFirst, int idCmdLast, uint uFlags)
		{
			return QueryContextMenu(hmenu, iMenu, idCmdFirst, idCmdLast, uFlags);
		}

		uint IContextMenu.InvokeCommand(ref CMINVOKECOMMANDINFO ici)
		{
			return InvokeCommand(ref ici);
		}

		/// <summary>
		/// Only GCS_VERBW (4) and GCS_VERBA (0) write to pszName. Any other request leaves the
		/// buffer untouched, and 0 is always returned.
		/// </summary>
		uint IContextMenu.GetCommandString(int idcmd, uint uflags, IntPtr reserved, IntPtr pszName, int cch)
		{
			uint errCode = 0;
			
			switch(uflags)
			{
				case 4: //GCS_VERBW
					// The verb name is turned into bytes and then widened from ASCII to UTF-16 for
					// GCS_VERBW. At most cch-1 characters are copied and a terminator follows them.
					byte[] buffer = Utility.String.ToByteArray(MenuItemID.Get(idcmd));
					byte[] intBuffer = Encoding.Convert(Encoding.ASCII, Encoding.Unicode, buffer, 0, buffer.Length);
					// The count is capped at cch-1 characters, counted in bytes. For example,
					// "open" widens to 8 bytes; with cch 3 the cap is 4 bytes, so "op" is copied
					// and the terminator goes at byte 4. With cch 0 the cap is -2 and nothing is
					// written.
					int byteCount = Math.Min(intBuffer.Length, (cch - 1) * 2);
					if(byteCount >= 0)
					{
						Marshal.Copy(intBuffer, 0, pszName, byteCount);
						Marshal.WriteInt16(pszName, byteCount, 0);
					}
					break;
				
				case 0: //GCS_VERBA
					byte[] buffer2 = Utility.String.ToByteArray(MenuItemID.Get(idcmd));
					// Copy the ansi string pointer values in to the COM unsigned char * 
					int ansiCount = Math.Min(buffer2.Length, cch - 1);
					// The same cap applies in bytes: at most cch-1 bytes plus a zero byte are
					// written, and with cch 0 the count is -1 and nothing is written.
					if(ansiCount >= 0)
					{
						Marshal.Copy(buffer2, 0, pszName, ansiCount);
						Marshal.WriteByte(pszName, ansiCount, 0);
					}
					break;
			}

			return errCode;
		}

		#endregion

		#region IContextMenu2 Members

		/// <summary>
		/// Each IContextMenu2 member calls its IContextMenu counterpart, which calls the public
		/// method, so both interfaces behave the same way.
		/// </summary>
		int IContextMenu2.QueryContextMenu(IntPtr hmenu, uint iMenu, int idCmdFirst, int idCmdLast, uint uFlags)
		{
			return ((IContextMenu)this).QueryContextMenu(hmenu, iMenu, idCmdFirst, idCmdLast, uFlags);
		}

		uint IContextMenu2.InvokeCommand(ref CMINVOKECOMMANDINFO ici)
		{
			return ((IContextMenu)this).InvokeCommand(ref ici);
		}

		uint IContextMenu2.GetCommandString(int idcmd, uint uflags, IntPtr reserved, IntPtr pszName, int cch)
		{
			return ((IContextMenu)this).GetCommandString(idcmd, uflags, reserved, pszName, cch);
		}
		#endregion

		/// <summary>
		/// Returns uRet, which starts at 0. The outer catch swallows every exception from the
		/// handlers, so a failing command still returns normally.
		/// </summary>
		public unsafe uint InvokeCommand(ref CMINVOKECOMMANDINFO ici)
		{
			uRet = 0;

			try
			{
				// Bit 0x400 of fMask sets noUI, and the owner window is kept in hWnd; both are
				// stored here for the handlers to read.
				noUI = (ici.fMask&0x00000400) != 0;
				hWnd = ici.hWnd;
		
				IntPtr idl = pidls != null? pidls[0]:(IntPtr)0;
				opDone = false;
				
				// This is the same access check as in GetMenuItemsOf, except that a background
				// click also needs a parent folder. Here a failure shows an error box instead of
				// yielding an empty menu.
				if(idl != IntPtr.Zero && PIDLManager.GetPIDLData(idl).PeerIdx != -1 || sfParent != null && idl == IntPtr.Zero)
					if(this.fInfo == null || EPeers.GetPeer(this.fInfo.PeerIdx).Peer == null)
					{
						MessageBox2.Show(RC.Messages.FolderNoAccessible, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return 0;
					}
				
				// A verb with any bit set above its low 16 is a pointer to an ANSI verb string; otherwise
				// it is the command offset itself. An unknown string runs no command.
				if((ici.verb & ~0xFFFFL) != 0)
					try
					{
						iCmd = MenuItemID.Get(Marshal.PtrToStringAnsi((IntPtr)ici.verb));
					}
					catch{ return uRet; }
				else
					iCmd = (int)ici.verb;

				#region Get file or folder attributes
				// With no parent folder the mask becomes 0, so every command gated by an attribute
				// bit does nothing. Find reads the attributes of the folder's own pidl. Other
				// commands read the selection, or the folder pidl when nothing is selected.
				uint attribs = (uint)(SFGAO.CanCopy | SFGAO.CanRename | SFGAO.CanDelete | SFGAO.HasPropSheet | SFGAO.DropTarget);
				if(sfParent == null)
					attribs = 0;
				else if(iCmd == (int)CidlSpecial.Find)
					isfParent.GetAttributesOf(1, new IntPtr[]{pidlFQ}, ref attribs);
				else
				{
					isfParent.GetAttributesOf(1, pidls!=null?pidls:new IntPtr[1]{pidlFQ}, ref attribs);
				}
														
				#endregion //Get file or folder attributes

				// Runs before every command, whichever branch follows.
				Global.CheckExpiry();
				switch(iCmd)
				{
					case MenuItemID.Refresh:
						Cursor.Current = Cursors.WaitCursor;
						ShellFolder.UPDATE_DIR(pidlFQ, fInfo, true);
						Cursor.Current = Cursors.Default;
						break;
				
					case MenuItemID.Open:
					case MenuItemID.OfficeOpen:
					case (int)CidlSpecial.Open: //DefaultItem
					case (int)CidlSpecial.OpenByVersion: //By Version.
						// Whatever DoOpen returns is joined with ";" and handed back through
						// ici.parameters.
						ici.parameters = ConcateItems(DoOpen(null));//Manual Return
						break;
					
					case MenuItemID.Explore:
						DoExplore();
						break;

					case MenuItemID.ViewLarge:
					case MenuItemID.ViewSmall:
					case MenuItemID.ViewList:
					case MenuItemID.ViewDetail:
						// The view applies its modes: the command goes to its window as WM_COMMAND,
						// as the common dialog's Views menu sends it.
						System.Windows.Forms.Message viewMode = System.Windows.Forms.Message.Create(sfParent.ShlView.viewWindow.Handle, (int)WM.WM_COMMAND, (IntPtr)iCmd, IntPtr.Zero);
						sfParent.ShlView.viewWindow.WindowTarget.OnMessage(ref viewMode);
						break;
						
					case MenuItemID.Add:
						if(this.fInfo.IsAddAble)
							ici.parameters = ConcateItems(DoAddDocuments());
						break;
						
					case MenuItemID.Cut:
						// The copy bit is checked again at invoke time, because a verb can arrive
						// without the menu having been shown.
						if((attribs&0x00000001) != 0)
							DoCutCopy(true);
						break;
						
					case MenuItemID.Copy:
						if((attribs&0x00000001) != 0)
							DoCutCopy(false);
						break;
					
					case MenuItemID.Paste:
						if(this.fInfo.IsAddAble)
							ici.parameters = ConcateItems(DoPaste(ici.parameters));
						break;

					case MenuItemID.Remove:
						// The Remove action depends on the root. History-capable roots remove from
						// history. The template main root removes from templates, and favorites
						// removes the favorite. Holding Shift, or a history main root that is not
						// a drop target, shreds. Everything else is a logical delete.
						if((attribs&0x00000020) != 0)
						{
							if(FolderFlag.IsHistoryAble(sfParent.RootFlag))
								DoRemoveFromHistory();
							else if(sfParent.MainRootFlag == FolderFlag.TEMPLATEROOT)
								DoTemplates(true); //Remove
							else if(sfParent.RootFlag == FolderFlag.FAVROOT)
								DoFavorites();
							else if((Win32.User.API.GetKeyState((int)Keys.ShiftKey)&0x8000) != 0 || (sfParent.MainRootFlag == FolderFlag.HISROOT && !sfParent.IsDropTarget))
								DoDelete(eDelete.Shred);
							else
								DoDelete(eDelete.Logical);
						}
						break;
						
					case MenuItemID.UndoCheckout:
						DoUndoCheckout();
						break;
						
					case MenuItemID.Shred:
						DoDelete(eDelete.Shred);
						break;
						
					case MenuItemID.Properties:
						if((attribs&0x00000040) != 0)
							ici.parameters = DoProperties();
						break;
						
					case MenuItemID.ComDlgSelect:
						DoSelect();
						break;
						
					case MenuItemID.Return:
						DoReturn();
						break;
						
					case MenuItemID.Finalize:
						DoFinalize();
						break;
						
					case MenuItemID.CancelFinalize:
						DoCancelFinalize();
						break;
						
					case MenuItemID.Wipe:
						DoDelete(eDelete.Shred);
						break;
						
					case MenuItemID.Remove2:
						DoDelete(eDelete.Shred);
						break;

					// The shredder's commands: with no selection DoDelete takes the shredder
					// folder itself; emptying it removes its documents as Remove there does.
					case MenuItemID.Restore:
					case MenuItemID.RestoreShredder:
						DoDelete(eDelete.UnShred);
						break;

					case MenuItemID.EmptyShredder:
						DoDelete(eDelete.Shred);
						break;
						
					case MenuItemID.AddNewSpace:
						DoAddNewSpace(ici.parameters);
						break;

					case MenuItemID.Search:
						if(!fInfo0.IsSearchAble || sfParent.ShlView != null && sfParent.ShlView.viewWindow.iFSCommDlgBrowser != null && sfParent.ShlView.viewWindow.iFSCommDlgBrowser.IncludeMenuItem(MenuItemID.Search) != Options.eCommDlgMenu.show)
							break;

						if(Global.IsFolderAvailabel(FolderFlag.FSEARCH))
						{
							Global.SearchedPIDL = pidlFQ;
							ShellFolder.BrowseSpecialFolder(FolderFlag.FSEARCH, hWnd);
						}
						else
							MessageBox2.Show(RC.Messages.SearchIsUnAvailable, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;

					case MenuItemID.RemoveAllVersion:
						DoRemoveVersion(eCollaps.Minors.ToString());
						break;
					
					case MenuItemID.RemoveAllVersionExpand:
						DoRemoveVersion(eCollaps.Previous.ToString());
						break;
						
					case MenuItemID.RestoreVersion:
						DoRestoreVersion(eCollaps.Minors.ToString());
						break;
					
					case MenuItemID.RestoreVersionExpand:
						DoRestoreVersion(eCollaps.Previous.ToString());
						break;

					case MenuItemID.OpenCurrentVersion:
						DoOpen(null);
						break;

					case MenuItemID.SendToLocation:
						// The same key 2305 that is added to MailUserMap here is then passed as
						// the actor id.
						Global.MailUserMap.Add(2305, "4|");
						DoSendToActor(2305);
						break;

					case MenuItemID.Send:
						DoSendToLocation();
						break;
						
					case MenuItemID.SaveAs:
						DoSaveAs();
						break;

					case MenuItemID.RemoveFromWorkspace:
						DoWorkspace();
						break;

					case MenuItemID.CancelReceive:
						DoCollaborationDeActive(eAction.Reject);
						break;

					case MenuItemID.CancelSendTo:
						DoCollaborationDeActive(eAction.Cancel);
						break;

					case MenuItemID.Restart:
						DoRestart();
						break;

					case MenuItemID.AdminTools:
						Diagnostics.Process proc;
						proc = new Diagnostics.Process();
						// Starts the administration console file found in the program's bin path.
						proc.StartInfo = new Diagnostics.ProcessStartInfo(Core.Environment.Path.Bin+@"LansaRel Administration.msc");
						proc.Start();
						break;

					case MenuItemID.Play:
						ici.parameters = ConcateItems(this.DoOpen(null));
						break;

					case MenuItemID.NewVirtualFolder:
						if(this.fInfo.IsAddAble)
							ici.parameters = DoNewVirtualFolder();
						break;
				
					case MenuItemID.NewRealFolder:
						if(this.fInfo.IsAddAble)
							ici.parameters = DoNewRealFolder();
						break;

					case MenuItemID.ToggleViewby:
						if(!fInfo.ToggleViewBy())
							break;

						ShellFolder.UPDATE_DIR(pidlFQ, fInfo, true);

						break;
					
					case MenuItemID.OpenVersionCompressed:
					case MenuItemID.OpenVersionExpanded:
					case MenuItemID.OpenVersionNamesOnly:
					case MenuItemID.OpenVersionCollapsed:
					case MenuItemID.ToggleHistory:
					case MenuItemID.ToggleViewbyBar:
					case MenuItemID.ArrangeIconType:
					case MenuItemID.ArrangeIconGroups:
					case MenuItemID.SaveAs2:
						// These ids are accepted but run nothing here.
						break;

					case MenuItemID.ViewByMultipleVersion:
						break;

					case MenuItemID.SetAsDefault:
						DoSetAsDefault();
						break;

					case MenuItemID.SendToEvery:
						//AnyActor
						DoSendToActor(-1);
						break;

					case MenuItemID.Templates:
						DoTemplates(false);
						break;

					case MenuItemID.WipeGhosts:
						DoWipe();
						break;

					case MenuItemID.Favorites:
						DoFavorites();
						break;

					case MenuItemID.CreateShortcut:
						DoCreateShortcut();
						break;

					case MenuItemID.Publish:
						DoPublish();
						break;

					case MenuItemID.OpenLastVersion:
						DoOpenVersion((string)null);
						break;

					default:
						// Ids 80 to 1023 index viewbyMenuIDList at iCmd-80. Each entry packs the
						// schema index in its high 16 bits and a signed property index in its low
						// 16 bits. For example, 0x0002FFFF gives schema 2 and property -1, which
						// skips the remap through PropertiesViewbyOrder.
						if(iCmd>=80 && iCmd<1024)
						{
							EPeer ep = EPeers.GetPeer(fInfo.PeerIdx);
							int viewbyId = (int)viewbyMenuIDList[iCmd-80];
							int schemaIdx = viewbyId >> 16;
							int propIdx = (short)viewbyId;

							if(propIdx >= 0)
								propIdx = ((ESchema)ep.Schemas[schemaIdx]).PropertiesViewbyOrder[propIdx];

							if(fInfo.Flag == FolderFlag.MIGRATEROOT)
								DoMigration(schemaIdx, propIdx);
							else
							{
								// Choosing the current view-by again clears it to (-1, -1), so the
								// entry works as a toggle.
								if(fInfo.ViewByPropIdx == propIdx && fInfo.ViewBySchemaIdx == schemaIdx)
									fInfo.SetViewBy(-1, -1);
								else
									fInfo.SetViewBy(schemaIdx, propIdx);

								ShellFolder.UPDATE_DIR(pidlFQ, fInfo, true);
							}
						}
						else if(iCmd>=MenuItemID.OpenVersionStart && iCmd<MenuItemID.OpenVersionEnd)
							DoOpenVersion(Global.VersionsMap[iCmd-MenuItemID.OpenVersionStart].ToString());
						else if(iCmd>=MenuItemID.RemoveVersionStart && iCmd<MenuItemID.RemoveVersionEnd)
							DoRemoveVersion(Global.VersionsMap[iCmd-MenuItemID.RemoveVersionStart].ToString());
						else if(iCmd>=MenuItemID.RestoreVersionStart && iCmd<MenuItemID.RestoreVersionEnd)
							DoRestoreVersion(Global.VersionsMap[iCmd-MenuItemID.RestoreVersionStart].ToString());
						else if(iCmd>=MenuItemID.NewStart && iCmd < MenuItemID.NewEnd)
						{
							// The version ranges and the New range exclude their End id. The Send
							// To actor, Open With and custom app ranges below include theirs.
							if(this.fInfo.IsAddAble)
								ici.parameters = DoNewFile(iCmd);
						}
						else if(iCmd>=MenuItemID.SendToActorStart && iCmd <= MenuItemID.SendToActorEnd)
						{
							DoSendToActor(iCmd);
						}
						else if(iCmd>=MenuItemID.OpenWithStart && iCmd <= MenuItemID.OpenWithEnd)
						{
							// Global.OpenWithsMap is looked up by the command id cast to uint, the
							// key the Open With entries are expected to be stored under.
							count = 1;	
							DoOpen((OpenWithList.AssociatedProgramInfo)Global.OpenWithsMap[(uint)iCmd]);
						}
						else if(iCmd>=MenuItemID.SendToCustomAppStart && iCmd <= MenuItemID.SendToCustomAppEnd)
							DoSendToCustomApp(iCmd);
						break;
				}//End of Switch				
			}
			catch {}
			
			// Returns uRet, which is 0 unless a handler changed it.
			return uRet;
		}
	}
}
