using System;
using System.IO;
using File = System.IO.File;
using System.Collections;
using System.Threading;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;

using Microsoft.Win32;

using LansaRel.Core;
using LansaRel.Util;
using LansaRel.Events;
using LansaRel.Controls;
using LansaRel.Controls.Utility;
using LansaRel.Win32;
using LansaRel.Win32.Gdi;
using LansaRel.Win32.User;
using LansaRel.Win32.ComCtl;
using LansaRel.Win32.Winbase;
using LansaRel.Win32.Shell;


namespace LansaRel.Explorer
{
	public class Global
	{
		#region static objects

		static private string msnMsgrPath;
		internal static string MSNMsgrPath
		{
			get
			{
				// Resolved once: an empty string means no messenger server was found, and since it
				// is not null it is never looked up again.
				if(msnMsgrPath == null)
				{
					msnMsgrPath = "";
					RegistryKey sk = Registry.ClassesRoot.OpenSubKey(@"CLSID\{F4C30BB5-D7FC-4d60-9D49-7C6B67C3592D}\LocalServer32");
					if(sk != null)
					{
						// The default value may hold a quoted path; the quotes are trimmed so
						// File.Exists can check it.
						msnMsgrPath = sk.GetValue("").ToString().Trim('"');
						if(!File.Exists(msnMsgrPath))
						{
							msnMsgrPath = "";
						}
						sk.Close();
					}
					// The first CLSID is tried first and the second is used only when the first
					// gives no existing file.
					if(msnMsgrPath == "")
					{
						sk = Registry.ClassesRoot.OpenSubKey(@"CLSID\{FB7199AB-79BF-11d2-8D94-0000F875C541}\LocalServer32");
						if(sk != null)
						{
							msnMsgrPath = sk.GetValue("").ToString().Trim('"');
							if(!File.Exists(msnMsgrPath))
							{
								msnMsgrPath = "";
							}
							sk.Close();
						}
					}
				}

				return msnMsgrPath;
			}
		}

		static private string lastSentPath = null;
		internal static string LastSentPath
		{
			// Read lazily from the per-user SentDocuments key; stays null when the key is missing
			// or unreadable, so every later get retries the registry.
			get
			{
				if(lastSentPath == null)
				{
					try
					{
						RegistryKey sk = Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\SentDocuments");
						if(sk != null)
						{
							lastSentPath = (string)sk.GetValue("",@"");
							sk.Close();
						}
					}
					catch
					{
					}
				}

				return lastSentPath;
			}
			// The field is updated before the registry write, so the in-memory value changes even
			// when writing the key fails.
			set
			{
				try
				{
					RegistryKey sk = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\SentDocuments");
					lastSentPath = value;
					sk.SetValue("", lastSentPath);
					sk.Close();
				}
				catch
				{
				}

			}
		}

		#region Attributes
		public static ArrayList OpenDocs;
		public static ArrayList OpenPrcs;
		public static ArrayList ViewList;
		public static ArrayList NewAddedDocuments;
		public static string NewFolderName;
		/// <summary>
		/// Indexed by folder flag. FolderOpenExt and FolderHelp use the same positions, so all
		/// three arrays must keep the same order and length. The trailing null closes each list.
		/// </summary>
		public static string[] FolderExt = new string[]{
														   ".edms",
														   ".edmsWrk",
														   ".edmsDs",
														   ".edmsLs",
														   ".edmsRss",
														   ".edmsRs",
														   ".edmsTmpl",
														   ".edmsSrch",
														   ".edmsShrd",
														   ".edmsInt",
														   ".edmsIntF",
														   ".edmsOut",
														   ".edmsOutF",
														   ".edmsVf",
														   ".edmsRf",
														   ".edmsGf",
														   ".edmsFav",
														   ".edmsPub",
														   ".edmsPubr",
														   null
													   };

		/// <summary>
		/// Same order as FolderExt. Only the view, static and ghost folder entries differ, by the
		/// "_O" suffix used for the opened state.
		/// </summary>
		public static string [] FolderOpenExt = new string[]{
															 ".edms",
															 ".edmsWrk",
															 ".edmsDs",
															 ".edmsLs",
															 ".edmsRss",
															 ".edmsRs",
															 ".edmsTmpl",
															 ".edmsSrch",
															 ".edmsShrd",
															 ".edmsInt",
															 ".edmsIntF",
															 ".edmsOut",
															 ".edmsOutF",
															 ".edmsVf_O",
															 ".edmsRf_O",
															 ".edmsGf_O",
															 ".edmsFav",
															 ".edmsPub",
															 ".edmsPubr",
															 null
														 };

		/// <summary>
		/// Help page per folder flag, at the same index as FolderExt.
		/// </summary>
		public static string[] FolderHelp = new string[]{
															 "b4_lansarel_icon.htm",
															 "b6_myworkspace.htm",
															 "b5_docspace.htm",
															 "b5_docspace.htm",
															 "b5a_networkpeer.htm",
															 "b5a_networkpeer.htm",
															 "b6t_templates.htm",
															 "b10_search.htm",
															 "b11_shredder.htm",
															 "b7_intray.htm",
															 "b7_intray.htm",
															 "b8_outtray.htm",
															 "b8_outtray.htm",
															 "b9b_viewfolder.htm",
															 "b9s_staticfolder.htm",
															 "b9g_ghostfolder.htm",
															 "b6f_favorites.htm",
															 "b4_lansarel_icon.htm",
															 "b4_lansarel_icon.htm",
															 null
														 };

		public static IntPtr himlSmall;
		public static IntPtr himlLarge;

		public static Hashtable VersionsMap;
		public static Hashtable ExtensionMap;
		public static Hashtable TypeNameMap;
		public static Hashtable UserMap;
		public static Hashtable NetworkPeerMap;
		public static Hashtable NetworkPeerMapCache;
		public static Hashtable MailUserMap;
		public static Hashtable MSNUserMap;
		public static Hashtable OpenWithsMap;

		public static Thread threadGetNetPeer;
		public static Thread threadRefreshNetPeer;
		static public Thread threadAllPeerConnect;
		public static Thread threadCheckOpenedDocs;

		public static IntPtr DropOwnerHWnd = IntPtr.Zero;
		public static IntPtr SearchedPIDL = IntPtr.Zero;


		public static ArrayList AvailableNetworkPeerMap;
		internal static Hashtable CustomSendAppMap;
		internal static OpenWithList owl;
		public static Hashtable AssociatedProcNameMap;
		public static object FirstAssocProc;

		static LansaRel.Core.ApplicationInstances lansaRelServiceControler;
		static public LansaRel.Core.ApplicationInstances LansaRelServiceControler
		{
			get
			{
				if(lansaRelServiceControler == null)
				{
					// Remoting proxy to the local service, created on first use. No call is made
					// here, so a service that is not running only shows up on the first member
					// call.
					lansaRelServiceControler = 
						(LansaRel.Core.ApplicationInstances) 
						Activator.GetObject(
						typeof(LansaRel.Core.ApplicationInstances),
						string.Format("tcp://localhost:{0}/ApplicationInstances",LansaRel.Core.Environment.ApplicationInstancesPort) );
					}
				return lansaRelServiceControler;
			}
		}

		static LansaRel.Core.NameValueCache accountNameValue;
		static public LansaRel.Core.NameValueCache AccountNameValue
		{
			get
			{
				if(accountNameValue == null)
				{
					accountNameValue = 
						(LansaRel.Core.NameValueCache) 
						Activator.GetObject(
						typeof(LansaRel.Core.NameValueCache),
						string.Format("tcp://localhost:{0}/NameValueCache",LansaRel.Core.Environment.ApplicationInstancesPort) );
				}
				return accountNameValue;
			}
		}	

		static public bool LastFocusInBar = true;
		static public string SearchString = "";

		internal static bool SortLogical;
		public static ImageList toolbarImageList;

		#endregion

		#region background threads

		/// <summary>
		/// Runs forever. It waits 5 s and then re-enumerates peers every
		/// RemotePeerListRefreshInterval seconds, so 30 gives one refresh per 30 s. Failures are
		/// ignored so the loop keeps going.
		/// </summary>
		static public void RefreshNetworkPeer()
		{
			Thread.Sleep(5000);
			while(true)
			{
				Thread.Sleep(RC.Settings.RemotePeerListRefreshInterval*1000);
				try
				{
					LansaRel.Core.Actors.Enum(eActorType.Peer);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Connects each running instance's peer, taking the part after the backslash of
		/// "machine\name". It then retries every known peer RemotePeerConnectRetryCount times, with
		/// no pause between rounds.
		/// </summary>
		static private void AllPeerConnect()
		{
			Thread.Sleep(5000);
			foreach(string svr in ApplicationInstances.Enum())
			{
				try
				{
					// Throws when an entry has no backslash. The catch skips that entry.
					EPeers.GetPeer(svr.Split('\\')[1]);
				}
				catch
				{
				}
			}
			for(int i=0; i<RC.Settings.RemotePeerConnectRetryCount; i++)
			{
				foreach(string peer in EPeers.EnumPeers())
				{
					try
					{
						EPeers.GetPeer(peer);
					}
					catch
					{
					}
				}
			}
		}
		
		#endregion

		#region Types

		public class ShellSetting
		{
			internal const string SmallIconsSection = @"Software\Microsoft\Windows\CurrentVersion\Explorer\SmallIcons";

			/// <summary>
			/// SHGetSettings mask bit, and the state bit tested in the returned value.
			/// </summary>
			const uint SSF_DOUBLECLICKINWEBVIEW = 0x80;
			const uint DoubleClickInWebViewState = 0x20;

			static bool doubleClickInWebView = false;
			static public bool DoubleClickInWebView
			{
				get
				{
					// A cached value of 0 means "not yet read", so a setting that really reads
					// back 0 is fetched again on every call until Refresh.
					if(webViewState == 0)
					{
						LansaRel.Win32.Shell.API.SHGetSettings(out webViewState, SSF_DOUBLECLICKINWEBVIEW);
						doubleClickInWebView = ((webViewState & DoubleClickInWebViewState) != 0);
					}
					return doubleClickInWebView;
				}
			}

			static bool showExtensions;
			static public bool ShowExtensions
			{
				get
				{
					if(extensionsState == 0)
					{
						LansaRel.Win32.Shell.API.SHGetSettings(out extensionsState, (uint)LansaRel.Win32.Shell.Flags.SHELLSTATE_SHOWEXTENSIONS);
						showExtensions = ((extensionsState & (uint)LansaRel.Win32.Shell.Flags.SHELLSTATE_SHOWEXTENSIONS) != 0);
					}
					return showExtensions;
				}
			}

			static int remember = -1;
			static public bool RememberFolderViewSetting
			{
				get
				{
					if(remember == -1)
					{
						RegistryKey sk = Registry.CurrentUser.OpenSubKey (@"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced");
						if(sk != null)
						{
							remember = Convert.ToInt32(sk.GetValue("ClassicViewState",0));
							sk.Close();
						}

					}
					// Remembering is on unless ClassicViewState is exactly 1. A missing key leaves
					// the -1 cache in place, so it is read again next time.
					return remember != 1;
				}
			}

			static int managePair = -1;
			static public bool ManagePair
			{
				get
				{
					if(managePair == -1)
					{
						RegistryKey sk = Registry.CurrentUser.OpenSubKey (@"Software\Microsoft\Windows\CurrentVersion\Explorer");
						if(sk != null)
						{
							managePair = Convert.ToInt32(sk.GetValue("NoFileFolderConnection",0));
							sk.Close();
						}

					}
					// File and folder pairs are managed unless NoFileFolderConnection is exactly
					// 1.
					return managePair != 1;
				}
			}

			public static bool smallIcons;
			/// <summary>
			/// Read from the registry on every access, with no caching. On XP only an explicit
			/// yes/true/1 turns small icons on; on later systems anything but no/false/0 does,
			/// including a missing value.
			/// </summary>
			public static bool SmallIcons
			{
				get
				{

					string smallIconsValue = "";
					RegistryKey sk = Registry.CurrentUser.OpenSubKey (SmallIconsSection);
					if(sk != null)
					{
						smallIconsValue = Convert.ToString(sk.GetValue("SmallIcons")).ToLower();
						sk.Close();
					}

					bool value =  (SystemEnvironment.OSIsXP ? smallIconsValue == "yes" || smallIconsValue == "true" || smallIconsValue == "1" :
						!(smallIconsValue == "no" || smallIconsValue == "false" || smallIconsValue == "0") );

					// The last value read is kept so ToolbarImageList can tell whether the setting
					// changed since its list was built.
					smallIcons = value;

					return value;
				}
			}

			static uint webViewState=0;
			static uint extensionsState=0;

			/// <summary>
			/// Clears the cached shell and registry settings so the next access reads them again.
			/// SmallIcons is always live, so it needs no reset.
			/// </summary>
			public static void Refresh()
			{
				webViewState = 0;
				extensionsState = 0;

				remember = -1;
				managePair = -1;
			}

		}

		internal class SpecialExts
		{

			static System.Collections.Hashtable specs = new System.Collections.Hashtable();

			internal static ArrayList Template
			{
				get
				{
					return Get("Template");
				}
				set
				{
					Set("Template", value);
				}
			}

			internal static ArrayList ManualReturn
			{
				get
				{
					return Get("ManualReturn");
				}
				set
				{
					Set("ManualReturn", value);
				}
			}

			internal static ArrayList DisabledRun
			{
				get
				{
					return Get("DisabledRun");
				}
				set
				{
					Set("DisabledRun", value);
				}
			}

			internal static ArrayList PromptedRun
			{
				get
				{
					return Get("PromptedRun");
				}
				set
				{
					Set("PromptedRun", value);
				}
			}

			internal static ArrayList UnSafe
			{
				get
				{
					return Get("UnSafe");
				}
				set
				{
					Set("UnSafe", value);
				}
			}

			/// <summary>
			/// Lazily builds the uppercase extension list for a category and caches it. It starts
			/// from the built-in default, and a registry value, when present, replaces the default
			/// completely. The list is cached even when reading fails partway, so an empty or
			/// partial list sticks.
			/// </summary>
			static private ArrayList Get(string spec)
			{
				ArrayList value = (ArrayList)specs[spec];

				if(value == null)
				{
					value = new ArrayList();
					try
					{
						string defValue = "";
						switch(spec)
						{
							case "Template":
								defValue = ".DOT|.XLT|.POT|.OFT|.MPT|.VST";
								break;

							case "ManualReturn":
								defValue = ".DAT|.WM|.WMX|.WMP|.WMA|.WAX|.WMV|.WVX|.AVI|.WAV"
									+"|.MPEG|.MPG|.MPE|.M1V|.MP2|.MPV2|.MP2V|.MPA|.MP3|.M3U|.MID"
									+"|.MIDI|.RMI|.IVF|.AIF|.AIFC|.AIFF|.AU|.SND";
								defValue+= "|"+".DOT|.XLT|.POT|.OFT|.MPT|.VST";
								break;

							case "DisabledRun":
								defValue = ".DLL|.SYS|.BAT|.BIN|.LIB|.LNK|.PIF";
								break;
							case "PromptedRun":
								defValue = ".ASP|.ASPX|.SLN|.CSPROJ|.DSW|.INF|.DSP|.DPR";
								break;
							case "UnSafe":
								defValue = ".ADE|.ADP|.BAS|.BAT|.CHM|.CMD|.COM|.CPL|.CRT|.EXE|.HLP"
									+"|.HTA|.INF|.INS|.ISP|.JS|.JSE|.LNK|.MDA|.MDB|.MDE|.MDZ"
									+"|.MSC|.MSI|.MSP|.MST|.PCD|.PIF|.REG|.SCR|.SCT|.SHS|.URL|.VB|.VBE"
									+"|.VBS|.WSC|.WSF|.WSH";
								break;
						}

						RegistryKey sk = Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\\SpecialExts");
						if(sk != null)
						{
							defValue = sk.GetValue(spec, defValue).ToString();
							sk.Close();
						}

						// Uppercased so callers can compare with Path.GetExtension(...).ToUpper().
						// An empty stored value yields a single empty entry.
						value.AddRange(defValue.ToUpper().Split('|'));
					}
					catch
					{
					}
					specs[spec] = value;
				}

				return value;
			}

			/// <summary>
			/// Requires Get to have run first for this category. Otherwise the cached list is null,
			/// the resulting exception is swallowed, and nothing is saved.
			/// </summary>
			static private void Set(string spec, ArrayList value)
			{
				try
				{
					ArrayList arrValue = (ArrayList)specs[spec];
					arrValue.Clear();
					string strValue = "";
					foreach(string ext in value)
					{
						arrValue.Add(ext);
						// Stored pipe-joined, for example ".A|.B", after the trailing pipe is
						// trimmed.
						strValue+= ext + "|";
					}
					RegistryKey sk = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\\SpecialExts");
					sk.SetValue(spec, strValue.TrimEnd('|'));
					sk.Close();
				}
				catch
				{
				}
			}
		}

		static public bool IsDocumentReceivable(string name)
		{
			// A document is refused only when auto-reject is on and its extension is in the unsafe
			// list.
			return  !Options.Get(eOption.AutoReject) || !SpecialExts.UnSafe.Contains(Path.GetExtension(name).ToUpper());
		}

		internal class CustomSendApp
		{
			public string App;
			public string Name;
			public string Command;
			public string Icon;
			public CustomSendApp(string app, string name, string command, string icon)
			{
				App = app; 
				Name = name;
				Command = command;
				Icon = icon;
			}
		}

		internal enum FileStatus
		{
			NotExist = 0,
			Lock = 1,
			Free = 2,
		}

		/// <summary>
		/// Overlay slots registered in InitLansaRelImageLists and returned by
		/// GetIconOverlayIndex; the two must agree.
		/// </summary>
		struct OverlayStateIndex
		{
			public const int CO = 8;
			public const int MV = 9;
			public const int COMV = 10;
			public const int FN = 11;
			public const int FNMV = 12;
			public const int PA = 13;
		}

		#endregion

		#region init

		/// <summary>
		/// Any failure during initialization is swallowed, which can leave the static maps null for
		/// later callers.
		/// </summary>
		static Global()
		{
			try
			{
				Application.ThreadExit += new EventHandler(Application_ThreadExit);
				Initialize();
			}
			catch
			{
			}
		}

		static public void Initialize()
		{
			Options.Initialize();
			SortLogical = Options.Get(eOption.SortLogical);

			OpenDocs = new ArrayList();
			OpenPrcs = new ArrayList();
			VersionsMap = new Hashtable();
			ExtensionMap = new Hashtable();
			TypeNameMap = new Hashtable();

			UserMap = new Hashtable();
			NetworkPeerMap = new Hashtable();
			NetworkPeerMapCache = new Hashtable();
			MailUserMap = new Hashtable();
			MSNUserMap = new Hashtable();

			OpenWithsMap = new Hashtable();
			CustomSendAppMap = new Hashtable();

			AssociatedProcNameMap = new Hashtable();
			FirstAssocProc = new object();

			AvailableNetworkPeerMap = new ArrayList();
			owl = new OpenWithList();

			ViewList = new ArrayList();
			NewAddedDocuments = new ArrayList();
			// Starts with a single null entry, so the list is never empty.
			NewAddedDocuments.Add(null);

			InitLansaRelImageLists();
			InitBackgroundThreads();
			toolbarImageList = null;
		}

		/// <summary>
		/// Gets the system image list handles through a dummy ".dll" lookup with USEFILEATTRIBUTES,
		/// so no real file is needed. The icons registered for the custom extensions are then bound
		/// to fixed overlay slots in both lists.
		/// </summary>
		static internal void InitLansaRelImageLists()
		{
			SHFILEINFO shFileInfo = new SHFILEINFO();

			himlSmall = Win32.Shell.API.SHGetFileInfo(".dll", 128, ref shFileInfo, 
				Marshal.SizeOf(shFileInfo.GetType()), (uint)(Flags.SHGFI_SYSICONINDEX | Flags.SHGFI_SMALLICON | Flags.SHGFI_USEFILEATTRIBUTES));
			himlLarge = Win32.Shell.API.SHGetFileInfo(".dll", 128, ref shFileInfo, 
				Marshal.SizeOf(shFileInfo.GetType()), (uint)(Flags.SHGFI_SYSICONINDEX | Flags.SHGFI_LARGEICON | Flags.SHGFI_USEFILEATTRIBUTES));

			Win32.Shell.API.SHGetFileInfo(".edmsCO", 128, ref shFileInfo, 
				Marshal.SizeOf(shFileInfo.GetType()), (uint)(Flags.SHGFI_SYSICONINDEX | Flags.SHGFI_SMALLICON | Flags.SHGFI_USEFILEATTRIBUTES));
			int edmsCO = shFileInfo.iIcon;

			Win32.Shell.API.SHGetFileInfo(".edmsMV", 128, ref shFileInfo, 
				Marshal.SizeOf(shFileInfo.GetType()), (uint)(Flags.SHGFI_SYSICONINDEX | Flags.SHGFI_SMALLICON | Flags.SHGFI_USEFILEATTRIBUTES));
			int edmsMV = shFileInfo.iIcon;

			Win32.Shell.API.SHGetFileInfo(".edmsCOMV", 128, ref shFileInfo, 
				Marshal.SizeOf(shFileInfo.GetType()), (uint)(Flags.SHGFI_SYSICONINDEX | Flags.SHGFI_SMALLICON | Flags.SHGFI_USEFILEATTRIBUTES));
			int edmsCOMV = shFileInfo.iIcon;

			Win32.Shell.API.SHGetFileInfo(".edmsFN", 128, ref shFileInfo, 
				Marshal.SizeOf(shFileInfo.GetType()), (uint)(Flags.SHGFI_SYSICONINDEX | Flags.SHGFI_SMALLICON | Flags.SHGFI_USEFILEATTRIBUTES));
			int edmsFN = shFileInfo.iIcon;

			Win32.Shell.API.SHGetFileInfo(".edmsFNMV", 128, ref shFileInfo, 
				Marshal.SizeOf(shFileInfo.GetType()), (uint)(Flags.SHGFI_SYSICONINDEX | Flags.SHGFI_SMALLICON | Flags.SHGFI_USEFILEATTRIBUTES));
			int edmsFNMV = shFileInfo.iIcon;

			Win32.ComCtl.API.ImageList_SetOverlayImage(himlLarge,edmsCO,OverlayStateIndex.CO);
			Win32.ComCtl.API.ImageList_SetOverlayImage(himlSmall,edmsCO,OverlayStateIndex.CO);
			
			Win32.ComCtl.API.ImageList_SetOverlayImage(himlLarge,edmsMV,OverlayStateIndex.MV);
			Win32.ComCtl.API.ImageList_SetOverlayImage(himlSmall,edmsMV,OverlayStateIndex.MV);
			
			Win32.ComCtl.API.ImageList_SetOverlayImage(himlLarge,edmsCOMV,OverlayStateIndex.COMV);
			Win32.ComCtl.API.ImageList_SetOverlayImage(himlSmall,edmsCOMV,OverlayStateIndex.COMV);

			Win32.ComCtl.API.ImageList_SetOverlayImage(himlLarge,edmsFN,OverlayStateIndex.FN);
			Win32.ComCtl.API.ImageList_SetOverlayImage(himlSmall,edmsFN,OverlayStateIndex.FN);
			
			Win32.ComCtl.API.ImageList_SetOverlayImage(himlLarge,edmsFNMV,OverlayStateIndex.FNMV);
			Win32.ComCtl.API.ImageList_SetOverlayImage(himlSmall,edmsFNMV,OverlayStateIndex.FNMV);
		}

		/// <summary>
		/// Aborts any previous watcher before starting a new one, so repeated Initialize calls do
		/// not leave duplicate loops. The peer-connect thread is only started when the edition
		/// supports network peers.
		/// </summary>
		static internal void InitBackgroundThreads()
		{

			if(threadCheckOpenedDocs!=null)
			{
				threadCheckOpenedDocs.Abort();
			}
			threadCheckOpenedDocs = new Thread(new ThreadStart(CkeckOpenedDocs));
			threadCheckOpenedDocs.IsBackground = true;
			threadCheckOpenedDocs.Start();

			if(!LansaRel.Core.Edition.Support(eFeature.NetworkPeer))
			{
				return;
			}

			if(threadAllPeerConnect!=null)
			{
				threadAllPeerConnect.Abort();
			}
			threadAllPeerConnect = new Thread(new ThreadStart(AllPeerConnect));
			threadAllPeerConnect.Start();
		}

		#endregion

		/// <summary>
		/// Rebuilt whenever the small-icons setting changes, or on first use. The images are added
		/// in a fixed order, and the toolbar indexes depend on it. Icons are 16 px when small icons
		/// are on or before XP, otherwise 24 px.
		/// </summary>
		static internal ImageList ToolbarImageList
		{
			get
			{
				// Reading SmallIcons here also refreshes ShellSetting.smallIcons, which is then
				// used for the size below.
				if(ShellSetting.smallIcons == ShellSetting.SmallIcons && toolbarImageList != null)
				{
					return toolbarImageList;
				}

				int iconSize = ShellSetting.smallIcons || !LansaRel.Controls.Utility.SystemEnvironment.OSIsXPOrLater ? 16 : 24;

				toolbarImageList = new ImageList();

				toolbarImageList.ColorDepth = ColorDepth.Depth32Bit;

				toolbarImageList.ImageSize = new Size(iconSize, iconSize);

				Icon icon2 = new Icon(LansaRel.Core.Environment.Path.Icon + "History.ico");
				toolbarImageList.Images.Add(icon2);
				Icon icon3 = new Icon(LansaRel.Core.Environment.Path.Icon + "Search.ico");
				toolbarImageList.Images.Add(icon3);
				Icon icon4 = new Icon(LansaRel.Core.Environment.Path.Icon + "RetrievalBar.ico");
				toolbarImageList.Images.Add(icon4);

				Icon icon5 = new Icon(LansaRel.Core.Environment.Path.Icon + "NewFolder.ico");
				toolbarImageList.Images.Add(icon5);
				Icon icon6 = new Icon(LansaRel.Core.Environment.Path.Icon + "Add.ico");
				toolbarImageList.Images.Add(icon6);
				Icon icon7 = new Icon(LansaRel.Core.Environment.Path.Icon + "GhostFolder.ico");
				toolbarImageList.Images.Add(icon7);
				Icon icon8 = new Icon(LansaRel.Core.Environment.Path.Icon + "Files.ico");
				toolbarImageList.Images.Add(icon8);
				Icon icon9 = new Icon(LansaRel.Core.Environment.Path.Icon + "ViewBy.ico");
				toolbarImageList.Images.Add(icon9);

				return toolbarImageList;
			}
		}

		/// <summary>
		/// Polls every 500 ms after a 3 s start delay and walks each open document through its
		/// states. Opened + locked becomes CheckingOut (a lock is requested), or CheckedOut when
		/// the document is already checked out. CheckedOut + free becomes UnLocking. UnLocking
		/// stays only if the file is still free on the next pass, and then becomes Retuning and is
		/// returned. The two-pass free check keeps a brief unlock from triggering a return.
		/// </summary>
		static private void CkeckOpenedDocs()
		{
			Thread.Sleep(3000);
			while(true)
			{
				Thread.Sleep(500);
				
				OpenDocInfo d;
				ArrayList requestedLock = new ArrayList();
				ArrayList returningLock = new ArrayList();

				try
				{
					for(int i=0; i<OpenDocs.Count; ++i)
					{
						d = (OpenDocInfo)OpenDocs[i];
						
						#region "switch (d.Status)"

						switch (d.Status)
						{
							//User modify docment , then unlock it.
							case OpenDocInfo.OpenDocStatus.UnLocking:
								if( GetFileStatus(d.LocalPath) == FileStatus.Free)
								{
									d.Status = OpenDocInfo.OpenDocStatus.Retuning;
									returningLock.Add(d);
								}
								else
								{
									d.Status = OpenDocInfo.OpenDocStatus.CheckedOut;
								}
								break;

							//File Checked Out
							case OpenDocInfo.OpenDocStatus.CheckedOut:
								if(GetFileStatus(d.LocalPath) == FileStatus.Free)
								{
									d.Status = OpenDocInfo.OpenDocStatus.UnLocking;
								}
								break;

								//File Opened
							case OpenDocInfo.OpenDocStatus.Opened:
							{		
                                switch(GetFileStatus(d.LocalPath))
								{
									case FileStatus.Lock:
										// Extensions marked for manual return stay in Opened while
										// locked, so they are never auto checked out here.
										if(d.ManualReturn && SpecialExts.ManualReturn.Contains(Path.GetExtension(d.LocalPath).ToUpper()))
										{
											break;
										}
										if(d.Doc !=null && d.Doc.Status == eDocumentStatus.CheckedOut)
										{
											d.Status = OpenDocInfo.OpenDocStatus.CheckedOut;
										}
										else
										{
											d.Status = OpenDocInfo.OpenDocStatus.CheckingOut;
											requestedLock.Add(d);
										}
										break;

									case FileStatus.NotExist:
										// Removing during the index loop skips the next entry
										// until the following pass.
										OpenDocs.Remove(d);
										break;
								}
							}
								break;
						}
						#endregion
					}

				}
				catch(Exception ex)
				{
					MakeLog(ex);
				}
				// Runs every pass, even when both lists are empty or an exception occurred.
				new InOutChecker(requestedLock, returningLock);
			}
		}

		/// <summary>
		/// Matches by both document id and source peer. When a prompt format is given, the user is
		/// told which process holds the document, or that it is being returned.
		/// </summary>
		static internal bool IsOpenedByProcess(ProgressDialog prgs, long docId, string peerName, string strPropmt)
		{
			for(int i=0; i<OpenDocs.Count; ++i)
			{
				OpenDocInfo d = (OpenDocInfo)OpenDocs[i];
				if(docId == d.OpenAct.DocID && peerName == d.OpenAct.SourcePeerName)
				{
					if(strPropmt != null)
					{
						string msg;
						if(d.Status == OpenDocInfo.OpenDocStatus.Retuning)
						{
							msg = string.Format(RC.Messages.InprocessDocument,d.OpenAct.DocName);
						}
						else
						{
							msg = string.Format(strPropmt,d.ProcessName);
						}
						if(prgs == null)
						{
							MessageBox2.Show(msg, RC.MainLayout.LansaRel,
								MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
						else
						{
							prgs.MessageBox(msg, RC.MainLayout.LansaRel,
								MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// "Free" means the file can be opened for read while allowing only other writers. A failed
		/// open for any reason counts as Lock.
		/// </summary>
		static internal FileStatus GetFileStatus(string filePath)
		{
			FileStatus result;
			if(File.Exists(filePath))
			{
				try
				{
					FileStream fs = new FileStream(filePath,FileMode.Open,FileAccess.Read,FileShare.Write);
					fs.Close();
					result = FileStatus.Free;
				}
				catch
				{
					result = FileStatus.Lock;
				}
			}
			else
			{
				result = FileStatus.NotExist;
			}
			return result;
		}

		#region settings for ShellServices

		/// <summary>
		/// Returns 0 when the key or value is missing, or when the value is not an int.
		/// </summary>
		static internal int GetOption(string ext, string process)
		{
			int iValue = 0;
			try
			{
				RegistryKey sk = Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\SpecialExts\"+ext);
				iValue = (int)sk.GetValue(process,0);
				sk.Close();
			}
			catch
			{
			}
			return iValue;
		}

		static internal void SetOption(string ext, string process, int value)
		{
			try
			{
				RegistryKey sk = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\SpecialExts\"+ext);
				sk.SetValue(process, value);
				sk.Close();
			}
			catch
			{
			}
		}

		static internal object GetViewSettings(string setting, object defaultValue)
		{
			object value = defaultValue;
			try
			{
				RegistryKey sk = Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\ViewSettings");
				if(sk != null)
				{
					value = sk.GetValue(setting, defaultValue);
					sk.Close();
				}
			}
			catch
			{
			}
			return value;
		}

		static internal void SetViewSettings(string setting, object value)
		{
			try
			{
				RegistryKey sk = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\ViewSettings");
				sk.SetValue(setting, value);
				sk.Close();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes Hide=0 or Hide=1 under the folder's extension key.
		/// </summary>
		static internal bool AvailabelFolder(int folderFlag, bool availabel)
		{
			try
			{
				RegistryKey sk = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\Options\"+FolderExt[folderFlag]);
				sk.SetValue("Hide", ( availabel ? 0 : 1 ));
				sk.Close();
				return true;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Edition checks come first: an unsupported feature hides the folder regardless of the
		/// registry. Folders under the workspace other than the workspace itself are hidden when
		/// the workspace is hidden. With no key, or on error, the folder counts as available.
		/// </summary>
		static internal bool IsFolderAvailabel(int folderFlag)
		{
			int iValue = 0;

			try
			{
				switch(folderFlag)
				{
					case FolderFlag.Intray:
					case FolderFlag.Outtray:
						if(!LansaRel.Core.Edition.Support(eFeature.RemoteExchange))
						{
							return false;
						}
						break;

					case FolderFlag.NetworkPeer:
					case FolderFlag.Remote:
						if(!LansaRel.Core.Edition.Support(eFeature.NetworkPeer))
						{
							return false;
						}
						break;

					case FolderFlag.Templates:
						if(!LansaRel.Core.Edition.Support(eFeature.Template))
						{
							return false;
						}
						break;

					case FolderFlag.AvailablePeer:
						if(!EPeers.DefaultPeerSupports(LansaRel.Core.Peer.eNewFeature.AvailabelActors))
						{
							return false;
						}
						break;
				}

				RegistryKey sk = Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\Options\"+FolderExt[folderFlag]);
				if(sk != null)
				{
					int hide = (int)sk.GetValue("Hide",iValue);
					sk.Close();
					if(hide != 0)
					{
						return false;
					}
					if(FolderFlag.IsUnderWorkSpace(folderFlag) && folderFlag != FolderFlag.Workspace)
					{
						return IsFolderAvailabel(FolderFlag.Workspace);
					}
					return true;
				}
			}
			catch
			{
			}
			if(iValue != 1)
			{
				return true;	//availabel
			}
			return false;		//hide
		}

		/// <summary>
		/// Names that match no known folder count as available.
		/// </summary>
		static internal bool IsFolderAvailabel(string folderName)
		{
			if(folderName == RC.MainLayout.DocumentSpace)
			{
				return IsFolderAvailabel(FolderFlag.DocSpace);
			}
			else if(folderName == RC.MainLayout.Workspace)
			{
				return IsFolderAvailabel(FolderFlag.Workspace);
			}
			else if(folderName == RC.MainLayout.Intray)
			{
				return IsFolderAvailabel(FolderFlag.Intray);
			}
			else if(folderName == RC.MainLayout.Outtray)
			{
				return IsFolderAvailabel(FolderFlag.Outtray);
			}
			else if(folderName == RC.MainLayout.RemoteSpaces)
			{
				return IsFolderAvailabel(FolderFlag.NetworkPeer);
			}
			else if(folderName == RC.MainLayout.Shredder)
			{
				return IsFolderAvailabel(FolderFlag.Shredder);
			}
			else if(folderName == RC.MainLayout.Search)
			{
				return IsFolderAvailabel(FolderFlag.Search);
			}
			else if(folderName == RC.MainLayout.Templates)
			{
				return IsFolderAvailabel(FolderFlag.Templates);
			}

			return true;
		}

		#endregion

		public static void MenuChar(IntPtr wParam, IntPtr lParam)
		{
			int lwParam = wParam.ToInt32();
			int w = (int)(lwParam & 0xFFFF0000);	
			w /= 0x10000;
		}

		#region ContextMenuExt

		/// <summary>
		/// Command ids are offsets from idCmdFirst. Each send list gets 256 ids starting at its
		/// base, for example users 1793 to 2048 and peers 2049 to 2304. The holder ids mark the
		/// placeholder item of each submenu.
		/// </summary>
		const int UserItemBase = 1793;
		const int PeerItemBase = 2049;
		const int MailItemBase = 2305;
		const int MSNItemBase = 2561;

		const uint UserMenuHolder = 2818;
		const uint PeerMenuHolder = 2819;
		const uint MailMenuHolder = 2820;
		const uint MSNMenuHolder = 2821;

		/// <summary>
		/// Fills a send-to submenu. The actor map is enumerated only once, while it is empty;
		/// actors are keyed id+0, id+1 and so on. When any exist, the placeholder at position 0 is
		/// removed. Items are added sorted by display text.
		/// </summary>
		static private void AddMenuItemOfSendTo(IntPtr hMenu, int id, int idCmdFirst)
		{
			try
			{
				MENUITEMINFO  mii = new MENUITEMINFO();
				mii.cbSize = (uint)Marshal.SizeOf(mii);
				mii.fMask = (uint)MenuItemInfoIndex.MIIM_STATE | (uint)MenuItemInfoIndex.MIIM_ID | (uint)MenuItemInfoIndex.MIIM_TYPE;

				int flag = 0;
				Hashtable actorMap = null;
				eActorType actorType = eActorType.User;

				Cursor.Current = Cursors.WaitCursor;

				switch(id)
				{
					case UserItemBase:
						actorMap = UserMap;
						actorType = eActorType.User;
						break;

					case PeerItemBase:
						lock(NetworkPeerMap)
						{
							// Menus work on a snapshot so the peer map can be changed by other
							// threads meanwhile.
							NetworkPeerMapCache = (Hashtable)NetworkPeerMap.Clone();
						}
						actorMap = NetworkPeerMapCache;
						actorType = eActorType.Peer;
						break;

					case MailItemBase:
						actorMap = MailUserMap;
						actorType = eActorType.Mail;
						break;

					case MSNItemBase:
						actorMap = MSNUserMap;
						actorType = eActorType.MSN;
						break;
				}

				// A case not listed above leaves actorMap null, which throws here; the catch
				// swallows it.
				if(actorMap.Count == 0)
				{
					Enumerator  itr = LansaRel.Core.Actors.Enum(System.Environment.UserDomainName, actorType);
					int i = 0;
					while(itr.MoveNext())
					{
						actorMap[id + (i++)] =  (string)itr.Current;
					}
				}
				Cursor.Current = Cursors.Default;

				if(actorMap.Count != 0)
				{
					Win32.User.API.DeleteMenu(hMenu, 0, (uint)MenuItemFlags.MF_BYPOSITION);
				}

				string[] ids = new string[actorMap.Count];
				int[] mapIndexes = new int[actorMap.Count];
				int index = 0;
				foreach(int key in actorMap.Keys)
				{
					Actor actor = Peers.LocalPeer.Actors.GetInfo( (string)actorMap[key] );
					if(actorType == eActorType.Peer)
					{
						// Peer ids containing a backslash get a null label and are left out of the
						// menu. Array.Sort puts those nulls first.
						if(actor.ID.IndexOf('\\') != -1)
						{
							ids[index] = null;
						}
						else if(actor.CurrentUserName != null && actor.CurrentUserName != "")
						{
							ids[index] = string.Format(RC.ContextMenu.UserOnNetworkPeer,actor.CurrentUserName,actor.Name);
						}
						else
						{
							ids[index] = string.Format(RC.ContextMenu.NoUserOnNetworkPeer,actor.Name);
						}
					}
					else
					{
						ids[index] = actor.Name;
					}
					mapIndexes[index++] = key;
				}
				Array.Sort(ids, mapIndexes);

				for(int i=0; i<actorMap.Count; ++i)
				{
					if(ids[i] != null)
					{
						mii.wID = mapIndexes[i] + idCmdFirst + flag;
						mii.dwTypeData = ids[i];
						Win32.User.API.InsertMenuItem(hMenu, -1, false, ref mii);
					}
				}
			}
			catch
			{
			}
		}

		static public void InitMenuPopUp(IntPtr wParam, IntPtr lParam, int idCmdFirst)
		{
			try
			{
				if(wParam != IntPtr.Zero && lParam != IntPtr.Zero)
				{
					// A popup is identified by its first item's id, which is the placeholder
					// item's id minus idCmdFirst.
					uint ID = Win32.User.API.GetMenuItemID(wParam, 0) - (uint)idCmdFirst;

					switch(ID)
					{
						case UserMenuHolder:
							AddMenuItemOfSendTo(wParam, UserItemBase, idCmdFirst);
							break;
							
						case PeerMenuHolder:
							AddMenuItemOfSendTo(wParam, PeerItemBase, idCmdFirst);
							break;
							
						case MailMenuHolder:
							AddMenuItemOfSendTo(wParam, MailItemBase, idCmdFirst);
							break;
							
						case MSNMenuHolder:
							AddMenuItemOfSendTo(wParam, MSNItemBase, idCmdFirst);
							break;
					}
				}
			}
			catch(Exception ex)
			{
				MakeLog(ex);
			}
		}

		

		/// <summary>
		/// Width is estimated as one point per character, one point less for lowercase, for example
		/// "Ab" at 9 pt gives 9 + 8 = 17. An empty label gets 100. Offsets 12 and 16 are itemWidth
		/// and itemHeight in MEASUREITEMSTRUCT.
		/// </summary>
		static public void MeasureItem(IntPtr mi, int idCmdFirst)
		{
			try
			{
				const int WIDTH = 100;

				int height = SystemInformation.MenuHeight;
				float sizeInPoints = SystemInformation.MenuFont.SizeInPoints;

				MEASUREITEMSTRUCT measure = new MEASUREITEMSTRUCT();
				Marshal.PtrToStructure(mi, measure);
				string s = MenuItemID.Get((int)measure.itemID - idCmdFirst);
				int width = WIDTH;

				if(s != "")
				{
					width = 0;
					foreach(char c in s)
					{
						width += (int)((char.IsLower(c)) ? sizeInPoints - 1 : sizeInPoints);
					}
				}

				Marshal.WriteInt32(mi, 12, width);
				Marshal.WriteInt32(mi, 16, height);
			}
			catch(Exception ex)
			{
				MakeLog(ex);
			}
		}

		/// <summary>
		/// Packs the color as a Win32 COLORREF 0x00BBGGRR, for example R=1, G=2, B=3 gives
		/// 0x030201.
		/// </summary>
		static internal uint GetRGBFromColor(Color color)
		{
			return (uint)(color.R+ color.G * 0x100 + color.B * 0x10000);
		}

		/// <summary>
		/// Owner-draws a menu item. The icon comes either from the system image list through a file
		/// extension, or from an explicit icon handle, which is destroyed after drawing. Text is
		/// drawn after the icon, centered vertically.
		/// </summary>
		static public void DrawMenuItem(DRAWITEMSTRUCT dis)
		{
			try
			{
				const int ILD_TRANSPARENT = 1;
				int MENU_ICON_SIZE = SystemInformation.MenuHeight - 4;
				int OFFSET_X = 4;

      
				if(dis.ctlType == (uint)DrawItemType.ODT_MENU)
				{
					//Menu
					Graphics g = Graphics.FromHdc(dis.hDC);
					string menuText;
					string Ext = null;
					IntPtr hIcon =	IntPtr.Zero;


					menuText = MenuItemID.Get((int)dis.itemID);
      
					// Ampersand mnemonics are removed, since DrawText here would otherwise show
					// them or treat them as underscores.
					menuText = menuText.Replace("&","");

					switch(dis.itemID)
					{
						case (int)MenuID.Documents:
							Ext = FolderExt[FolderFlag.Workspace];
							break;

						case (int)MenuID.NewFolder:
							Ext = FolderExt[FolderFlag.Shared];
							break;

						case (int)MenuID.TemplatesFolder:
							Ext = FolderExt[FolderFlag.Templates];
							break;

						case (int)MenuID.GroupFolder:
							hIcon = new Icon(new Icon(LansaRel.Core.Environment.Path.Icon + "Group.ico"), 16,16).Handle;
							break;

						case (int)MenuID.ShareFolder:
							Ext = FolderExt[FolderFlag.Remote];
							break;

						case (int)MenuID.MailMenu:
							Ext = ".MAPIMail";
							break;

						case (int)MenuID.MSNMenu:
							hIcon = Win32.Shell.API.ExtractIcon(IntPtr.Zero, MSNMsgrPath,0);
							break;

						case (int)MenuID.Folder:
							Ext = ".FLDR";
							break;

						case (int)MenuID.ViewFolder:
							Ext = FolderExt[FolderFlag.View];
							break;

						case (int)MenuID.GhostFolder:
							Ext = FolderExt[FolderFlag.GhostFolder];
							break;

						default:	//open with
						{
							// Open-with items take their extension from ExtensionMap, send items
							// take a copied icon of the associated program, and custom send items
							// use the icon string as the extension.
							if(dis.itemID >= (int)MenuID.ExtMenuBegin && dis.itemID < (UInt32)(MenuID.ExtMenuEnd))
							{
								Ext = ExtensionMap[dis.itemID].ToString();
							}
							else if(dis.itemID >= (int)MenuID.SendMenuBegin && dis.itemID <= (UInt32)(MenuID.SendMenuEnd))
							{
								OpenWithList.AssociatedProgramInfo aip = (OpenWithList.AssociatedProgramInfo)OpenWithsMap[dis.itemID];
								hIcon = Win32.User.API.CopyIcon(aip.hIcon);
							}
							else if(dis.itemID >= (int)MenuID.CustomSendBegin && dis.itemID <= (UInt32)(MenuID.CustomSendEnd))
							{
								Ext = ((CustomSendApp)CustomSendAppMap[((int)dis.itemID)]).Icon;
							}
						}
						break;
					}
            
            
					if( (dis.itemAction & (uint)(DrawingStates.ODA_DRAWENTIRE | DrawingStates.ODA_SELECT)) != 0)
					{
						int x;
						int y;
						
						RECT rect = dis.rcItem;
						
						Font menuFont = SystemInformation.MenuFont;
						
						Win32.Gdi.API.SetTextColor(dis.hDC, GetRGBFromColor(SystemColors.MenuText));
						Win32.Gdi.API.SetBkMode(dis.hDC, (int)BkMode.TRANSPARENT);

						//Draw Background
						if( (dis.itemState & (uint)DrawingStates.ODS_SELECTED)!=0)
						{
							if( ( dis.itemState & (uint)DrawingStates.ODS_GRAYED)!=0)
							{
								Win32.Gdi.API.SetTextColor(dis.hDC, GetRGBFromColor(SystemColors.GrayText));
							}
							else
							{
								Win32.Gdi.API.SetTextColor(dis.hDC, GetRGBFromColor(SystemColors.HighlightText));
							}
							IntPtr foreBrush2 = Win32.Gdi.API.CreateSolidBrush(GetRGBFromColor(SystemColors.Highlight));
							Win32.User.API.FillRect(dis.hDC, ref rect, foreBrush2);
							Win32.Gdi.API.DeleteObject(foreBrush2);

						}
						else
						{
							IntPtr foreBrush2 = Win32.Gdi.API.CreateSolidBrush(GetRGBFromColor(SystemColors.Menu));
							Win32.User.API.FillRect(dis.hDC,ref rect,foreBrush2);
							Win32.Gdi.API.DeleteObject(foreBrush2);
							Win32.Gdi.API.SetTextColor(dis.hDC, GetRGBFromColor(SystemColors.MenuText));
						}

						x = dis.rcItem.left + OFFSET_X;
						y = dis.rcItem.top + 2;

						// Draw Icon
						if(Ext != null)
						{
							SHFILEINFO sfi = new SHFILEINFO();
							Win32.Shell.API.SHGetFileInfo(Ext,0,ref sfi,Marshal.SizeOf(sfi),(uint)(Flags.SHGFI_SYSICONINDEX | Flags.SHGFI_SMALLICON | Flags.SHGFI_USEFILEATTRIBUTES));
						
							int iLoState = (int)Win32.ComCtl.API.ILD_TRANSPARENT;
							Win32.ComCtl.API.ImageList_Draw(himlSmall,sfi.iIcon,dis.hDC,x,y,iLoState);
						}
						else
						{
							IntPtr hDC = dis.hDC;
							Win32.User.API.DrawIconEx(hDC, x,y,hIcon, MENU_ICON_SIZE, MENU_ICON_SIZE, 0,IntPtr.Zero, (int)Flags.DI_NORMAL);
							Win32.User.API.DestroyIcon(hIcon);
						}

		      
						// Draw Text
						x = dis.rcItem.left + MENU_ICON_SIZE + OFFSET_X + 4;
						SizeF textSize;
						
						textSize = g.MeasureString(menuText, menuFont);
						// Vertical centering, for example a 22 px item with 14 px text gives a 4
						// px top offset. It is clamped to 0 when the text is taller than the item.
						y = Convert.ToInt32((dis.rcItem.bottom - dis.rcItem.top - textSize.Height) / 2);
						y = dis.rcItem.top + ((y >=0 ) ? y : 0);

						StringBuilder menuItemText = new StringBuilder(260);
						menuItemText.Append(menuText);

						int flags = (int)(TextFlags.DT_LEFT | TextFlags.DT_EXPANDTABS);
						RECT drawItemRect = new RECT();
						
						drawItemRect.left = x;
						drawItemRect.top = y;
						drawItemRect.right = dis.rcItem.right;
						drawItemRect.bottom = dis.rcItem.bottom;

						Win32.User.API.DrawText(dis.hDC, menuItemText, menuItemText.Length, ref drawItemRect, (uint)flags);
					} 
				}
			}
			catch(Exception ex)
			{
				MakeLog(ex);
			}
		}
		#endregion

		#region AsmFileVersion
		static string asmFileVersion;
		static internal string AsmFileVersion
		{
			get
			{
				if(asmFileVersion == null)
				{
					FileVersionInfo fvInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
					asmFileVersion = fvInfo.FileVersion;
				}
				return asmFileVersion;
			}
		}

		#endregion

		#region overlayIcon

		/// <summary>
		/// Returns an overlay slot, or 0 for none. The FN overlay marks the default peer's own
		/// space: DocSpace only when no default peer is set, and view or remote folders named after
		/// the default peer. Documents add the multi-version variant when they have more than one
		/// version.
		/// </summary>
		static internal int GetIconOverlayIndex(PIDLDATA data)
		{
			int iconIndex = 0;

			if(data != null)
			{
				if(data.IsFolder)
				{
					switch(data.FolderFlag)
					{
						case FolderFlag.DocSpace:
							if(EPeers.DefaultPeerName == "")
							{
								iconIndex = OverlayStateIndex.FN;
							}
							break;

						case FolderFlag.ViewFolder:
						case FolderFlag.Remote:
							if(string.Compare(data.Name,EPeers.DefaultPeerName,true) == 0)
							{
								iconIndex = OverlayStateIndex.FN;
							}
							break;
					}
				}
				else
				{
					switch(data.DocStatus)
					{
						case (int)eDocumentStatus.CheckedIn:
							if(data.DocVersionCount > 1)
							{
								iconIndex = OverlayStateIndex.MV;
							}
							break;

						case (int)eDocumentStatus.CheckedOut:
							iconIndex = OverlayStateIndex.CO;
							if(data.DocVersionCount > 1)
							{
								iconIndex = OverlayStateIndex.COMV;
							}
							break;

						case (int)eDocumentStatus.Finalized:
							iconIndex = OverlayStateIndex.FN;
							if(data.DocVersionCount > 1)
							{
								iconIndex = OverlayStateIndex.FNMV;
							}
							break;

						case Status.PublishApproval:
							iconIndex = OverlayStateIndex.PA;
							break;

						case Status.PublishLocked:
							iconIndex = 2;
							break;
					}
				}
			}

			return iconIndex;
		}
		#endregion

		#region log

		static public void MakeLog(Exception exp)
		{
			AssemblyName nameObj = Assembly.GetExecutingAssembly().GetName();
			Core.Log.Add(exp, nameObj.Name, AsmFileVersion);
		}
		#endregion
	
		#region others

		static public void CheckExpiry()
		{ 
			try
			{
				Edition.Verify();
			}
			catch(Exception ex)
			{
				MessageBox2.Show(ex.Message, RC.MainLayout.LansaRel,
					MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// Aborts the background threads when a UI thread exits. threadRefreshNetPeer is aborted
		/// only if it was assigned elsewhere.
		/// </summary>
		static private void Application_ThreadExit(object sender, EventArgs e)
		{
			if(threadCheckOpenedDocs!=null)
			{
				threadCheckOpenedDocs.Abort();
			}
			if(threadAllPeerConnect!=null)
			{
				threadAllPeerConnect.Abort();
			}
			if(threadRefreshNetPeer!=null)
			{
				threadRefreshNetPeer.Abort();
			}
		}

		#endregion

	}
	#endregion
}
