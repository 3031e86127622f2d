/*
 * Keeps, per peer, which properties of each schema are shown as hints, and holds the command IDs,
 * menu item records and ready-made menu entries that context menus are built from. HintItems
 * caches one table per peer display name. Contains loads that table from the peer's HintItems
 * registry key on first use, falling back to File and EDMS defaults; Add extends it in memory;
 * Flush rewrites the registry key from it. MenuItemID numbers every command, partly with fixed
 * values and partly with ranges derived from each other, and maps shell verbs to and from those
 * numbers. MenuItem records the fields of one Win32 menu item, and MenuItems builds one for each
 * fixed command when the type is first used, keyed by command ID.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using LansaRel.Win32.User;

namespace LansaRel.Explorer
{
	/// <summary>
	/// All members are static and share the one hintItems table. Flush needs a table for the peer,
	/// and only Contains or Add creates one.
	/// </summary>
	public class HintItems
	{
		
		/// <summary>
		/// Maps a peer's DisplayName either to null (not yet loaded) or to a Hashtable of schema ID
		/// to an ArrayList of property ID strings. Peers with the same DisplayName share one entry.
		/// </summary>
		private static Hashtable hintItems;

		static HintItems()
		{
			Initialize();
		}

		/// <summary>
		/// Initialize the cache
		/// </summary>
		public static void Initialize()
		{
			// Replacing the table drops every peer's cached hints, including additions not yet
			// flushed, so each peer reloads from the registry on its next Contains.
			hintItems = new Hashtable();
		}
		/// <summary>
		/// Initialize a specific peer in the cache to be filled later
		/// </summary>
		/// <param name="peerIdx">The index of the peer whose cache to init</param>
		public static void Init(int peerIdx)
		{
			// Setting the entry to null has the same effect on Contains as a missing key: the next
			// call rereads the registry, and additions for this peer that were never flushed are
			// lost.
			hintItems[EPeers.GetPeer(peerIdx).DisplayName] = null;
		}
		/// <summary>
		/// Check if a specific hint item is in the cache
		/// </summary>
		/// <param name="peerIdx">Index of peer</param>
		/// <param name="schemaID">Schema ID of the item</param>
		/// <param name="propID">Property ID of the item</param>
		public static bool Contains(int peerIdx, string schemaID, string propID)
		{
			string peer = EPeers.GetPeer(peerIdx).DisplayName;
			// A Hashtable returns null for a missing key too, so the first Contains for any peer
			// loads it here. Once a table exists, even an empty one created by Add, the registry
			// is not read again until Init or Initialize.
			if (hintItems[peer] == null)
			{
				// The table is stored before the registry is read, so a failure below leaves an
				// empty table that gets the defaults, rather than a retry on every call.
				hintItems[peer] = new Hashtable();

				try
				{
					// This is the same path that Flush writes. A missing key returns null and
					// leaves the table empty.
					RegistryKey k = Registry.CurrentUser.OpenSubKey(EPeers.GetPeerRegKey(peerIdx) + "HintItems");
					if(k != null)
					{
						// Each value name is a schema ID, and its data is the property IDs joined
						// by backslashes, as Flush writes them. For example, "Name\Extension"
						// under "File" becomes the list Name, Extension.
						foreach(string valueName in k.GetValueNames())
					{
						try
						{
							// Non-string data makes the cast throw, and an empty string yields a
							// one-element list holding "". The inner catch skips only the failing
							// value, so the remaining values still load.
							string value = (string)k.GetValue(valueName);
							string[] propIDs = value.Split('\\');
							if (propIDs != null)
							{
								ArrayList vals = new ArrayList();
								foreach(string val in propIDs)
									vals.Add(val);
								((Hashtable)hintItems[peer]).Add(valueName, vals);
							}
						}
						catch{}
					}
						k.Close();
					}
				}
				catch {}
				// Defaults apply only when nothing was loaded, so a key holding even one schema
				// suppresses both the File and EDMS defaults.
				if (((Hashtable)hintItems[peer]).Count == 0)
				{
					if (!((Hashtable)hintItems[peer]).Contains("File"))
					{
						ArrayList fileItems = new ArrayList();
						fileItems.Add("Name");
						fileItems.Add("Extension");
						fileItems.Add("Size");
						((Hashtable)hintItems[peer]).Add("File", fileItems);
					}
					if (!((Hashtable)hintItems[peer]).Contains("EDMS"))
					{
						ArrayList edmsItems = new ArrayList();
						edmsItems.Add("Status");
						edmsItems.Add("VersionCount");
						((Hashtable)hintItems[peer]).Add("EDMS", edmsItems);
					}
				}
			}
			// Both the schema and the property must be present, and both compare case-sensitively.
			// With the defaults, ("File", "Size") is true, while ("file", "Size") and ("EDMS",
			// "Name") are false.
			return (((Hashtable)hintItems[peer]).Contains(schemaID) && 
				((ArrayList)((Hashtable)hintItems[peer])[schemaID]).Contains(propID));
		}
		/// <summary>
		/// Add a hint item to the cache
		/// </summary>
		/// <param name="peerIdx">Index of the peer</param>
		/// <param name="schemaID">Schema ID of the item</param>
		/// <param name="propID">Property ID of the item</param>
		public static void Add(int peerIdx, string schemaID, string propID)
		{
			// Unlike Contains, this never reads the registry. If the peer has no table yet, it
			// starts an empty one, and later Contains calls see only what Add put there.
			string peer = 	EPeers.GetPeer(peerIdx).DisplayName;

			if (hintItems[peer] == null)
			{
				hintItems[peer] = new Hashtable();
			}
			// A schema not yet in the table gives null, so a new list is created and stored under
			// that schema ID.
			ArrayList hintItemsForUser = (ArrayList)((Hashtable)hintItems[peer])[schemaID];
			if (hintItemsForUser == null)
				((Hashtable)hintItems[peer])[schemaID] = hintItemsForUser = new ArrayList();
			// Duplicates are dropped, so Flush writes each property once, in the order it was
			// first added.
			if (!hintItemsForUser.Contains(propID))
			{
				hintItemsForUser.Add(propID);
			}
		}
		/// <summary>
		/// Update the registry from the cache
		/// </summary>
		/// <param name="peerIdx">Index of the peer</param>
		public static void Flush(int peerIdx)
		{
			// Any exception is swallowed, so a failed Flush is silent to the caller.
			try
			{
				string peer = EPeers.GetPeer(peerIdx).DisplayName;

				// CreateSubKey opens or creates the key. Every named value is then deleted, so
				// schemas no longer in the cache disappear from the registry.
				RegistryKey k = Registry.CurrentUser.CreateSubKey(EPeers.GetPeerRegKey(peerIdx) + "HintItems");
				foreach(string val in k.GetValueNames())
				{
					// The key's unnamed default value has the name "" and is left in place.
					if (val != "")
						k.DeleteValue(val);
				}
				if (((Hashtable)hintItems[peer]).Keys != null)
				{
					foreach(string key in ((Hashtable)hintItems[peer]).Keys)
					{
						string val = "";
						// Each item is appended with a leading backslash, and the first one is
						// stripped at SetValue: Name, Extension becomes "\Name\Extension" and then
						// "Name\Extension". An empty list writes "", which Contains later reads
						// back as one empty property ID.
						foreach(string propID in ((ArrayList)((Hashtable)hintItems[peer])[key]))
						{
							val += "\\" + propID;
						}
						k.SetValue(key, val.Length == 0 ? "" : val.Remove(0, 1));
					}
				}
				k.Close();
			}
			catch {}
		}
	}

	/// <summary>
	/// Menu item ids.
	/// </summary>
	public struct MenuItemID
	{
		/// <summary>
		/// Seperator and Cancel share 0. The MenuItems entry under 0 is the separator, and
		/// Get(string) returns 0 for a verb it does not know.
		/// </summary>
		public const int Seperator = 0;
		public const int Cancel = 0;
		public const int View = 1;
		public const int Refresh= 2;
		public const int Open= 3;
		public const int Explore= 4;
		public const int AddDocuments= 5;
		public const int Cut= 6;
		public const int Copy= 7;
		public const int Paste= 8;
		public const int Shred= 9;
		public const int UndoCheckout= 10;
		public const int Restore= 11;
		public const int Rename= 12;
		public const int Properties= 13;
		public const int ComDlgSelect= 14;
		public const int Return= 15;
		public const int Finalize= 16;
		public const int CancelFinalize= 17;
		public const int EmptyShredder= 18;
		public const int RestoreShredder= 19;
		public const int AddNewSpace= 20;
		public const int SelectAll= 21;
		public const int InvertSelect= 22;
		public const int ChooseCol= 23;
		public const int Search = 24;
		public const int CollapseMinors = 25;
		public const int CollapsePrevious = 26;
		public const int RestoreMinors = 27;
		public const int RestorePrevious = 28;
		public const int SendToWorkspace = 29;
		public const int SendToNetworkPeer = 30;
		public const int SendToMailRecipient = 31;
		public const int SendToMSNUser = 32;
		public const int SendToLocation = 33;
		public const int CancelSendTo = 34;
		public const int Reject = 35;
		public const int Restart = 36;
		public const int Administration = 37;
		public const int OfficeOpen = 38;
		public const int New = 39;
		public const int NewVirtualFolder = 40;
		public const int NewRealFolder = 41;
		public const int ViewBy = 42;
		public const int SendToUser = 43;
		public const int History = 44;
		public const int ViewbyBar = 45;
		public const int LansaRelOnTheWeb = 46;
		public const int HelpTopics = 47;
		public const int About = 48;
		public const int DeSelectAll = 49;
		public const int SaveAs = 50;
		public const int RemoveFormWorkspace = 51;
		public const int ShowGhostFolders = 52;
		public const int ShowFiles = 53;
		public const int SaveSearch = 54;
		public const int Play = 56;
		public const int SendToTemplates = 57;
		public const int SetAsDefault = 58;
		public const int Reply = 59;
		public const int AcquireImages = 60;
		public const int Wipe = 61;
		public const int SendToFavorites = 62;
		public const int CreateShortcut = 63;
		public const int RecordView = 64;
		public const int Publish = 65;
		/// <summary>
		/// View-by items occupy 80 up to LastViewBy, which is 1024.
		/// </summary>
		public const int FirstViewBy = 80;
		public const int LastViewBy = 1024;
		public const int OpenLastVersions = 1024;
		public const int FirstOpenVersion = 1025;
		/// <summary>
		/// Each range begins one past the previous end: open-version 1025–1136, remove-version
		/// 1137–1344, restore-version 1345–1536 and new-document 1537–1792. Changing one offset
		/// shifts every range after it.
		/// </summary>
		public const int LastOpenVersion = OpenLastVersions + 112;
		public const int FirstRemoveVersion = LastOpenVersion + 1;
		public const int LastRemoveVersion = FirstRemoveVersion + 207;
		public const int FirstRestoreVersion = LastRemoveVersion + 1;
		public const int LastRestoreVersion = FirstRestoreVersion + 191;
		public const int FirstNew = LastRestoreVersion + 1;
		public const int LastNew = FirstNew + 255;
		/// <summary>
		/// Send-to IDs form four blocks of 256 starting at 1793: users at 1793, network peers at
		/// 2049, mail recipients at 2305 and MSN users at 2561, ending at LastSendTo, 2817.
		/// </summary>
		public const int FirstSendTo = LastNew + 1;
		public const int FirstSendToUser = FirstSendTo;
		public const int FirstSendToNetworkPeer = FirstSendToUser + 256;
		public const int FirstSendToMailRecipient = FirstSendToNetworkPeer + 256;
		public const int FirstSendToMSNUser = FirstSendToMailRecipient + 256;
		public const int LastSendTo = FirstSendToMSNUser + 256;
		/// <summary>
		/// The entries shown for an empty send-to list follow as 2818 to 2821.
		/// </summary>
		public const int NoUser = LastSendTo + 1;
		public const int NoNetworkPeer = NoUser + 1;
		public const int NoMailRecipient = NoNetworkPeer + 1;
		public const int NoMSNUser = NoMailRecipient + 1;
		/// <summary>
		/// Open-with programs start at 2832 and end at 2848, and Get(int) matches 2832–2847.
		/// </summary>
		public const int FirstOpenWith = NoMSNUser + 11;
		public const int LastOpenWith = FirstOpenWith + 16;
		/// <summary>
		/// Custom send applications take the fixed block 3072–3087, and Get(int) matches both ends.
		/// </summary>
		public const int FirstSendToCustomApp = 3072;
		public const int LastSendToCustomApp = FirstSendToCustomApp + 15;
		/// <summary>
		/// View modes (4096–4099) and arrange-by IDs (4112–4368, then 4385) lie above every derived
		/// range.
		/// </summary>
		public const int ViewLarge = 4096;
		public const int ViewSmall = 4097;
		public const int ViewList = 4098;
		public const int ViewDetail = 4099;
		public const int ArrangeByFirst = 4112;
		public const int ArrangeByLast = 4368;
		public const int AutoArrange = 4385;

		/// <summary>
		/// Names the commands and menus use for the IDs above. Commands of their own take the
		/// free IDs 55 and 66 to 79, below the view-by range that starts at 80.
		/// </summary>
		public const int Add = AddDocuments;
		public const int AdminTools = Administration;
		public const int Favorites = SendToFavorites;
		public const int Templates = SendToTemplates;
		public const int RemoveFromWorkspace = RemoveFormWorkspace;
		public const int ToggleHistory = History;
		public const int ToggleViewby = ViewBy;
		public const int ToggleViewbyBar = ViewbyBar;
		public const int RemoveAllVersion = CollapseMinors;
		public const int RemoveAllVersionExpand = CollapsePrevious;
		public const int RestoreVersion = RestoreMinors;
		public const int RestoreVersionExpand = RestorePrevious;
		public const int CollapseMinorVer = CollapseMinors;
		public const int CollapsePrevMajorVer = CollapsePrevious;
		public const int NewFolder = NewRealFolder;
		public const int NewViewByFolder = NewVirtualFolder;
		public const int OpenLastVersion = OpenLastVersions;
		public const int OpenVersions = FirstOpenVersion;
		public const int OpenVersionStart = FirstOpenVersion;
		public const int OpenVersionEnd = LastOpenVersion;
		public const int RemoveVersions = FirstRemoveVersion;
		public const int RemoveVersionStart = FirstRemoveVersion;
		public const int RemoveVersionEnd = LastRemoveVersion;
		public const int RestoreVersions = FirstRestoreVersion;
		public const int RestoreVersionStart = FirstRestoreVersion;
		public const int RestoreVersionEnd = LastRestoreVersion;
		public const int TypeOffset = FirstNew;
		public const int NewStart = FirstNew;
		public const int NewEnd = LastNew;
		public const int SendToActorStart = FirstSendTo;
		public const int SendToActorEnd = LastSendTo;
		public const int NoUserAvailable = NoUser;
		public const int NoNetworkPeerAvailable = NoNetworkPeer;
		public const int NoMailRecipientAvailable = NoMailRecipient;
		public const int NoMSNUserAvailable = NoMSNUser;
		public const int OpenWiths = FirstOpenWith;
		public const int OpenWithStart = FirstOpenWith;
		public const int OpenWithEnd = LastOpenWith;
		public const int CustomSendApp = FirstSendToCustomApp;
		public const int SendToCustomAppStart = FirstSendToCustomApp;
		public const int SendToCustomAppEnd = LastSendToCustomApp;
		public const int GroupByBase = FirstViewBy;
		public const int ArrangeIcon = ArrangeByFirst;
		public const int AutoArrangeIcons = AutoArrange;
		/// <summary>
		/// The drop menu's items carry the DropContextCmd values.
		/// </summary>
		public const int DropMove = (int)DropContextCmd.Move;
		public const int DropCopy = (int)DropContextCmd.Copy;
		public const int WipeGhosts = 55;
		public const int Remove = 66;
		public const int Remove2 = 67;
		public const int ArrangeIconGroups = 68;
		public const int ArrangeIconType = 69;
		public const int CancelReceive = 70;
		public const int OpenCurrentVersion = 71;
		public const int OpenVersionCollapsed = 72;
		public const int OpenVersionCompressed = 73;
		public const int OpenVersionExpanded = 74;
		public const int OpenVersionNamesOnly = 75;
		public const int SaveAs2 = 76;
		public const int Send = 77;
		public const int SendToEvery = 78;
		public const int ViewByMultipleVersion = 79;

		/// <summary>
		/// Translates a shell verb into its command ID, with "delete" mapping to Shred. The match
		/// is exact and case-sensitive, so "Open" or a null verb returns Cancel (0).
		/// </summary>
		public static int Get(string verb)
		{
			switch (verb)
			{
				case "explore":
					return MenuItemID.Explore;
				case "open":
					return MenuItemID.Open;
				case "delete":
					return MenuItemID.Shred;
				case "rename":
					return MenuItemID.Rename;
				case "copy":
					return MenuItemID.Copy;
				case "cut":
					return MenuItemID.Cut;
				case "paste":
					return MenuItemID.Paste;
				case "properties":
					return MenuItemID.Properties;
				case "restart":
					return MenuItemID.Restart;
				default:
					return MenuItemID.Cancel;
			}
		}
		
		/// <summary>
		/// Reverses Get(string) for its nine verbs, so Get(Get("rename")) returns "rename". Send-to
		/// and new-folder commands return display text from RC or Global instead, range commands
		/// look up their text in Global's maps, and anything else returns "".
		/// </summary>
		public static string Get(int iCmd)
		{
			switch (iCmd)
			{
				case MenuItemID.Explore:
					return "explore";
				case MenuItemID.Open:
					return "open";
				case MenuItemID.Shred:
					return "delete";
				case MenuItemID.Rename:
					return "rename";
				case MenuItemID.Copy:
					return "copy";
				case MenuItemID.Cut:
					return "cut";
				case MenuItemID.Paste:
					return "paste";
				case MenuItemID.Properties:
					return "properties";
				case MenuItemID.Restart:
					return "restart";
				case MenuItemID.SendToWorkspace:
					return RC.MainLayout.Workspace;
				case MenuItemID.SendToFavorites:
					return RC.MainLayout.Favorites;
				case MenuItemID.SendToTemplates:
					return RC.MainLayout.Templates;
				case MenuItemID.SendToUser:
					return RC.ContextMenu.SendToUser;
				case MenuItemID.SendToNetworkPeer:
					return RC.ContextMenu.SendToNetworkPeer;
				case MenuItemID.SendToMailRecipient:
					return RC.ContextMenu.SendToMailRecipient;
				case MenuItemID.SendToMSNUser:
					return RC.ContextMenu.SendToMSNUser;
				case MenuItemID.SendToLocation:
					return RC.ContextMenu.SendToLocation;
				case MenuItemID.NewVirtualFolder:
					return Global.NewFolderName;
				case MenuItemID.NewRealFolder:
					return RC.ContextMenu.Folder;
				default:
					if(iCmd >= MenuItemID.FirstNew && iCmd < MenuItemID.LastNew)
					{
						// New-document commands map to a type name stored in Global.TypeNameMap
						// under the ID cast to uint. The upper bound is exclusive, so 1537 through
						// 1791 match and 1792 returns "".
						return Global.TypeNameMap[(uint)iCmd].ToString();
					}
					else if (iCmd >= MenuItemID.FirstOpenWith && iCmd < MenuItemID.LastOpenWith)
					{
						// Open-with entries are keyed by the ID cast to uint and hold an
						// AssociatedProgramInfo, whose title is returned.
						return ((OpenWithList.AssociatedProgramInfo)Global.OpenWithsMap[(uint)iCmd]).title;
					}
					else if (iCmd >= MenuItemID.FirstSendToCustomApp && iCmd <= MenuItemID.LastSendToCustomApp)
					{
						// This map is read with an int key, while the two maps above use uint
						// keys. A boxed int and a boxed uint never match each other as Hashtable
						// keys.
						return ((Global.CustomSendApp)Global.CustomSendAppMap[iCmd]).Name;
					}
					return "";
			}
		}
	}

	/// <summary>
	/// Mask selects which of Type, State, ID and SubMenu are meaningful. uItem stays -1 and
	/// ByPosition stays false unless a constructor taking uItem sets them.
	/// </summary>
	public struct MenuItem
	{
		public int ID;
		public string Dispaly;
		public uint Type;
		public uint State;
		public uint Mask;
		public object SubMenu;
		public int uItem;
		public bool ByPosition;

		/// <summary>
		/// Builds an item from its type alone, such as a separator. ID is 0, there is no text, and
		/// the mask carries only type and ID.
		/// </summary>
		public MenuItem(uint type)
		{
			ID = MenuItemID.Seperator;
			Dispaly = null;
			Type = type;
			Mask = (uint)MF_Mask.MIIM_TYPE | (uint)MF_Mask.MIIM_ID;
			State = 0;
			SubMenu = null;
			uItem = -1;
			ByPosition = false;
		}

		/// <summary>
		/// Builds a submenu parent with ID 0. MIIM_SUBMENU in the mask makes SubMenu apply.
		/// </summary>
		public MenuItem(string name, Object subMenu)
		{
			ID = MenuItemID.Cancel;
			Mask = (uint)MF_Mask.MIIM_TYPE | (uint)MF_Mask.MIIM_ID | (uint)MF_Mask.MIIM_SUBMENU | (uint)MF_Mask.MIIM_STATE;
			State = 0;
			Dispaly = name;
			Type = MFT_Type.MFT_STRING;
			SubMenu = subMenu;
			uItem = -1;
			ByPosition = false;
		}
		/// <summary>
		/// Every MenuItems entry except the separator uses this constructor. Type takes
		/// MenuItemID.Cancel, whose value 0 is the Win32 value of MFT_STRING, so the item is a text
		/// item.
		/// </summary>
		public MenuItem(int id, string display)
		{
			ID = id;
			Mask = (uint)MF_Mask.MIIM_TYPE | (uint)MF_Mask.MIIM_ID | (uint)MF_Mask.MIIM_STATE;
			State = 0;
			Dispaly = display;
			Type = MenuItemID.Cancel;
			SubMenu = null;
			uItem = -1;
			ByPosition = false;
		}

		/// <summary>
		/// Like the submenu constructor, but with an explicit ID and type.
		/// </summary>
		public MenuItem(int id, string display, uint type, object subMenu)
		{
			ID = id;
			Mask = (uint)MF_Mask.MIIM_TYPE | (uint)MF_Mask.MIIM_ID | (uint)MF_Mask.MIIM_SUBMENU | (uint)MF_Mask.MIIM_STATE;
			State = 0;
			Dispaly = display;
			Type = type;
			SubMenu = subMenu;
			uItem = -1;
			ByPosition = false;
		}

		/// <summary>
		/// Builds an item with no submenu, taking uItem and ByPosition from the caller.
		/// </summary>
		public MenuItem(int id, string display, uint type, int uItem, bool byPosition)
		{
			ID = id;
			Mask = (uint)MF_Mask.MIIM_TYPE | (uint)MF_Mask.MIIM_ID | (uint)MF_Mask.MIIM_STATE;
			State = 0;
			Dispaly = display;
			Type = type;
			SubMenu = null;
			this.uItem = uItem;
			ByPosition = byPosition;
		}
		/// <summary>
		/// Builds a text item with an explicit uItem, while ByPosition stays false.
		/// </summary>
		public MenuItem(int id, string display, int uItem)
		{
			ID = id;
			Mask = (uint)MF_Mask.MIIM_TYPE | (uint)MF_Mask.MIIM_ID | (uint)MF_Mask.MIIM_STATE;
			State = 0;
			Dispaly = display;
			Type = MFT_Type.MFT_STRING;
			SubMenu = null;
			this.uItem = uItem;
			ByPosition = false;
		}
	}

	/// <summary>
	/// The commands Global.DrawMenuItem draws with an icon (by command ID), and the ID ranges
	/// whose items take the icon of their extension, program or custom application.
	/// </summary>
	public enum MenuID
	{
		/// <summary>
		/// Each member reuses a MenuItemID value, so a command ID cast to MenuID compares directly.
		/// </summary>
		Documents = MenuItemID.SendToWorkspace,
		ShareFolder = MenuItemID.SendToNetworkPeer,
		MailMenu = MenuItemID.SendToMailRecipient,
		MSNMenu = MenuItemID.SendToMSNUser,
		GroupFolder = MenuItemID.SendToUser,
		TemplatesFolder = MenuItemID.SendToTemplates,
		NewFolder = MenuItemID.New,
		ViewFolder = MenuItemID.NewVirtualFolder,
		Folder = MenuItemID.NewRealFolder,
		GhostFolder = MenuItemID.ShowGhostFolders,
		ExtMenuBegin = MenuItemID.FirstNew,
		ExtMenuEnd = MenuItemID.LastNew,
		SendMenuBegin = MenuItemID.FirstOpenWith,
		SendMenuEnd = MenuItemID.LastOpenWith,
		CustomSendBegin = MenuItemID.FirstSendToCustomApp,
		CustomSendEnd = MenuItemID.LastSendToCustomApp
	}

	/// <summary>
	/// Commands given by the caller rather than chosen from the menu: the default (open) item,
	/// open by version and find. They lie above every menu command ID.
	/// </summary>
	public enum CidlSpecial
	{
		Open = 0x7FF0,
		OpenByVersion = 0x7FF1,
		Find = 0x7FF2,
		SetDefDocSpace = 0x7FF3
	}

	/// <summary>
	/// Ways DoOpen opens the documents, by command: Explore checks the document out into the
	/// workspace; ToOpen (the Office/Acrobat open) only records it as opened by the calling
	/// process, which opens the file itself; Embed and Print open a copy for the caller to embed
	/// or print.
	/// </summary>
	public class OpenCommandID
	{
		public const int CI_EXPLORE = MenuItemID.Explore;
		public const int CI_TOOPEN = MenuItemID.OfficeOpen;
		/// <summary>
		/// At 0x7FF5 and 0x7FF6, these lie above the CidlSpecial values 0x7FF0–0x7FF3 and above
		/// every MenuItemID value, so they collide with neither.
		/// </summary>
		public const int CI_EMBED = 0x7FF5;
		public const int CI_PRINT = 0x7FF6;
	}

	public class MenuItems
	{
		/// <summary>
		/// Item states (MENUITEMINFO.fState) and the type of the send-to parent entries.
		/// </summary>
		public const uint MFS_GRAYED = 0x00000003;
		/// <summary>
		/// Its value equals MFS_GRAYED, as in Win32, so both names set and test the same bits.
		/// </summary>
		public const uint MFS_DISABLED = 0x00000003;
		public const uint MFS_CHECKED = 0x00000008;
		public const uint MFS_DEFAULT = 0x00001000;
		public const uint InsertMask = 0x00000100;

		/// <summary>
		/// Maps a boxed int command ID to a boxed MenuItem. Each property below unboxes a copy, so
		/// changing a returned item's State or Dispaly leaves the stored entry unchanged. A
		/// property whose ID has no entry would throw at its cast.
		/// </summary>
		public static Hashtable Items;

		public static MenuItem ComDlgSelect
		{
			get
			{
				return (MenuItem)Items[MenuItemID.ComDlgSelect];
			}
		}
		public static MenuItem ChooseCol
		{
			get
			{
				return (MenuItem)Items[MenuItemID.ChooseCol];
			}
		}
		public static MenuItem InvertSelect
		{
			get
			{
				return (MenuItem)Items[MenuItemID.InvertSelect];
			}
		}
		public static MenuItem SelectAll
		{
			get
			{
				return (MenuItem)Items[MenuItemID.SelectAll];
			}
		}
		public static MenuItem ViewLarge
		{
			get
			{
				return (MenuItem)Items[MenuItemID.ViewLarge];
			}
		}
		public static MenuItem ViewSmall
		{
			get
			{
				return (MenuItem)Items[MenuItemID.ViewSmall];
			}
		}
		public static MenuItem ViewList
		{
			get
			{
				return (MenuItem)Items[MenuItemID.ViewList];
			}
		}
		public static MenuItem ViewDetail
		{
			get
			{
				return (MenuItem)Items[MenuItemID.ViewDetail];
			}
		}
		public static MenuItem Seperator
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Seperator];
			}
		}
		public static MenuItem Refresh
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Refresh];
			}
		}
		public static MenuItem Open
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Open];
			}
		}
		public static MenuItem New
		{
			get
			{
				return (MenuItem)Items[MenuItemID.New];
			}
		}
		public static MenuItem Play
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Play];
			}
		}

		public static MenuItem Return
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Return];
			}
		}
		public static MenuItem Finalize
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Finalize];
			}
		}
		public static MenuItem CancelFinalize
		{
			get
			{
				return (MenuItem)Items[MenuItemID.CancelFinalize];
			}
		}
		public static MenuItem UndoCheckout
		{
			get
			{
				return (MenuItem)Items[MenuItemID.UndoCheckout];
			}
		}
		public static MenuItem CancelSendTo
		{
			get
			{
				return (MenuItem)Items[MenuItemID.CancelSendTo];
			}
		}
		public static MenuItem Reject
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Reject];
			}
		}
		public static MenuItem Explore
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Explore];
			}
		}
		public static MenuItem Shred
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Shred];
			}
		}
		public static MenuItem Restore
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Restore];
			}
		}
		public static MenuItem Wipe
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Wipe];
			}
		}
		public static MenuItem Rename
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Rename];
			}
		}
		public static MenuItem Copy
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Copy];
			}
		}
		public static MenuItem Cut
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Cut];
			}
		}
		public static MenuItem Paste
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Paste];
			}
		}
		public static MenuItem Properties
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Properties];
			}
		}
		public static MenuItem Search
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Search];
			}
		}

		public static MenuItem AddDocuments
		{
			get
			{
				return (MenuItem)Items[MenuItemID.AddDocuments];
			}
		}

		public static MenuItem EmptyShredder
		{
			get
			{
				return (MenuItem)Items[MenuItemID.EmptyShredder];
			}
		}

		public static MenuItem RestoreShredder
		{
			get
			{
				return (MenuItem)Items[MenuItemID.RestoreShredder];
			}
		}

		public static MenuItem AddNewSpace
		{
			get
			{
				return (MenuItem)Items[MenuItemID.AddNewSpace];
			}
		}

		public static MenuItem Reply
		{
			get
			{
				return (MenuItem)Items[MenuItemID.Reply];
			}
		}

		/// <summary>
		/// Runs on the first use of MenuItems and reads every text from RC.ContextMenu at that
		/// moment. An exception here, such as a duplicate key in Hashtable.Add, surfaces as
		/// TypeInitializationException on every later access.
		/// </summary>
		static MenuItems()
		{
			Items = new Hashtable();
			// Key 0 is also MenuItemID.Cancel, so no other item can be added under Cancel.
			Items.Add(MenuItemID.Seperator, new MenuItem(MFT_Type.MFT_SEPARATOR));
			// View has an entry but no property, so it is reached only through Items.
			Items.Add(MenuItemID.View, 
				new MenuItem(MenuItemID.View, RC.ContextMenu.View));
			Items.Add(MenuItemID.Refresh, 
				new MenuItem(MenuItemID.Refresh, RC.ContextMenu.Refresh));
			Items.Add(MenuItemID.Open, 
				new MenuItem(MenuItemID.Open, RC.ContextMenu.Open));
			Items.Add(MenuItemID.New, 
				new MenuItem(MenuItemID.New, RC.ContextMenu.New));
			Items.Add(MenuItemID.Play, 
				new MenuItem(MenuItemID.Play, RC.ContextMenu.Play));
			Items.Add(MenuItemID.Explore, 
				new MenuItem(MenuItemID.Explore, RC.ContextMenu.Explore));
			Items.Add(MenuItemID.AddDocuments, 
				new MenuItem(MenuItemID.AddDocuments, RC.ContextMenu.AddDocuments));
			Items.Add(MenuItemID.Cut, 
				new MenuItem(MenuItemID.Cut, RC.ContextMenu.Cut));
			Items.Add(MenuItemID.Copy, 
				new MenuItem(MenuItemID.Copy, RC.ContextMenu.Copy));
			Items.Add(MenuItemID.Paste, 
				new MenuItem(MenuItemID.Paste, RC.ContextMenu.Paste));
			Items.Add(MenuItemID.Shred, 
				new MenuItem(MenuItemID.Shred, RC.ContextMenu.Shred));
			Items.Add(MenuItemID.Restore, 
				new MenuItem(MenuItemID.Restore, RC.ContextMenu.Restore));
			Items.Add(MenuItemID.Rename, 
				new MenuItem(MenuItemID.Rename, RC.ContextMenu.Rename));
			Items.Add(MenuItemID.Wipe, 
				new MenuItem(MenuItemID.Wipe, RC.ContextMenu.Wipe));
			Items.Add(MenuItemID.Properties, 
				new MenuItem(MenuItemID.Properties, RC.ContextMenu.Properties));
			Items.Add(MenuItemID.Search, 
				new MenuItem(MenuItemID.Search, RC.ContextMenu.Search));
			Items.Add(MenuItemID.ComDlgSelect, 
				new MenuItem(MenuItemID.ComDlgSelect, RC.ContextMenu.ComDlgSelect));
			Items.Add(MenuItemID.Return, 
				new MenuItem(MenuItemID.Return, RC.ContextMenu.Return));
			Items.Add(MenuItemID.Finalize, 
				new MenuItem(MenuItemID.Finalize, RC.ContextMenu.Finalize));
			Items.Add(MenuItemID.CancelFinalize, 
				new MenuItem(MenuItemID.CancelFinalize, RC.ContextMenu.CancelFinalize));
			Items.Add(MenuItemID.UndoCheckout, 
				new MenuItem(MenuItemID.UndoCheckout, RC.ContextMenu.UndoCheckout));
			Items.Add(MenuItemID.CancelSendTo, 
				new MenuItem(MenuItemID.CancelSendTo, RC.ContextMenu.CancelSendTo));
			Items.Add(MenuItemID.Reject, 
				new MenuItem(MenuItemID.Reject, RC.ContextMenu.Reject));
			Items.Add(MenuItemID.EmptyShredder, 
				new MenuItem(MenuItemID.EmptyShredder, RC.ContextMenu.EmptyShredder));
			Items.Add(MenuItemID.RestoreShredder, 
				new MenuItem(MenuItemID.RestoreShredder, RC.ContextMenu.RestoreShredder));
			Items.Add(MenuItemID.AddNewSpace, 
				new MenuItem(MenuItemID.AddNewSpace, RC.ContextMenu.AddNewSpace));
			Items.Add(MenuItemID.SelectAll, 
				new MenuItem(MenuItemID.SelectAll, RC.ContextMenu.SelectAll));
			Items.Add(MenuItemID.InvertSelect, 
				new MenuItem(MenuItemID.InvertSelect, RC.ContextMenu.InvertSelect));
			Items.Add(MenuItemID.ChooseCol, 
				new MenuItem(MenuItemID.ChooseCol, RC.ContextMenu.ChooseCol));
			Items.Add(MenuItemID.ViewLarge, 
				new MenuItem(MenuItemID.ViewLarge, RC.ContextMenu.ViewLarge));
			Items.Add(MenuItemID.ViewSmall, 
				new MenuItem(MenuItemID.ViewSmall, RC.ContextMenu.ViewSmall));
			Items.Add(MenuItemID.ViewDetail, 
				new MenuItem(MenuItemID.ViewDetail, RC.ContextMenu.ViewDetail));
			Items.Add(MenuItemID.ViewList, 
				new MenuItem(MenuItemID.ViewList, RC.ContextMenu.ViewList));
			Items.Add(MenuItemID.Reply, 
				new MenuItem(MenuItemID.Reply, RC.ContextMenu.Reply));
		}
	}
}
