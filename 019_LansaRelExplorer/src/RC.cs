/*
 * Supplies the explorer's interface text and two numeric settings, loaded from an XML file with
 * built-in English text to fall back on. The static constructor of RC runs two steps. First,
 * inside an explorer.exe process only, it copies machine-wide policy values from HKLM into the
 * per-user registry key. Then it loads the XML and keeps one node per top-level section in private
 * static fields. Each nested class has read-only static properties that, on every call, look up a
 * child element of its section node by name and return its InnerText. Any exception on the way,
 * such as a missing file, section or element, makes the getter return its literal fallback.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using LansaRel.Core;
using LansaRel.Explorer;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Static-only holder. Reading any private section field, directly or through a nested class
	/// getter, runs the static constructor first, so callers never need to call Initialize before
	/// reading text. Reading the const members does not run it, because C# compiles const values
	/// into the calling code.
	/// </summary>
	public class RC
	{
		/// <summary>
		/// The registry paths are relative to a hive and end in a backslash, so a subkey name can
		/// be appended directly. For example, LansaRelRegPath + "Peers" names the Peers subkey,
		/// which OverwritePolicies opens under HKEY_CURRENT_USER.
		/// </summary>
		public const String	LansaRelRegPath		= @"Software\TORTEZA\LansaRel\";
		/// <summary>
		/// Relative path with a trailing backslash, like the other registry constants; it names no
		/// hive of its own.
		/// </summary>
		public const String	FileExtsRegPath			= @"Software\TORTEZA\LansaRel\FileExts\";
		/// <summary>
		/// OverwritePolicies reads this path only under HKEY_LOCAL_MACHINE, appending "Options" and
		/// "RemotePeers" to reach the two policy subkeys it copies from.
		/// </summary>
		public const String	LansaRelPoliciesRegPath		= @"Software\Policies\LansaRel\";		
		/// <summary>
		/// Relative path ending in a backslash so that a value or subkey name can be concatenated
		/// straight onto it.
		/// </summary>
		public const String	LansaRelTypedValuesRegPath		= @"Software\TORTEZA\LansaRel\TypedValues\";

		/// <summary>
		/// One XmlNode per top-level section of the config file, set by Initialize. A field stays
		/// null when the file could not be loaded or the section element is absent. Any getter that
		/// indexes a null field throws inside its try block and returns its fallback.
		/// </summary>
		private static XmlNode settings;
		private static XmlNode mainLayout;
		private static XmlNode contextMenu;
		private static XmlNode messages;
		/// <summary>
		/// Besides the Labels getters, PropertiesDialog.InsertField also reads its text from this
		/// section.
		/// </summary>
		private static XmlNode labels;
		private static XmlNode progressDialog;
		/// <summary>
		/// AddPeerDialog reads this section, and so does UserPassDialog.ValidUsernamePrompt.
		/// </summary>
		private static XmlNode addPeerDialog;
		private static XmlNode userPassDialog;
		private static XmlNode generalDialog;
		private static XmlNode optionsDialog;
		private static XmlNode alertsDialog;
		private static XmlNode propertiesDialog;
		private static XmlNode newExtensionDialog;
		private static XmlNode advanceSecurityDialog;
		private static XmlNode changeInheritDialog;
		private static XmlNode permissionEntryDialog;
		private static XmlNode sendDocumentDialog;
		private static XmlNode docTypeDialog;
		private static XmlNode fileTypeDialog;
		private static XmlNode hintDialog;
		private static XmlNode searchDialog;
		/// <summary>
		/// FileStorageDialog reads this section, and so do the two "don't show again" captions of
		/// ConfirmDialog.
		/// </summary>
		private static XmlNode fileStorageDialog;
		private static XmlNode confirmDialog;
		private static XmlNode confirmReplaceDialog;
		/// <summary>
		/// SpaceWizard and its step classes read this section, and so does PublishWizard.Step8.
		/// </summary>
		private static XmlNode spaceWizard;
		private static XmlNode publishWizard;
		/// <summary>
		/// Backs the public Exceptions class, whose texts are mostly one-argument format strings
		/// for failure messages.
		/// </summary>
		private static XmlNode exceptions;

		/// <summary>
		/// Runs once per AppDomain, before the first access to any static field of RC. Policies are
		/// written to the user's registry before the XML text is loaded. Both steps catch all of
		/// their own exceptions, so neither can make the type initializer fail.
		/// </summary>
		static RC()
		{
			// Runs before Initialize. The two steps share no fields, so each works even when the
			// other has failed.
			OverwritePolicies();

			Initialize();
		}

		/// <summary>
		/// Copies machine-wide policy values from HKLM\Software\Policies\LansaRel into the per-user
		/// LansaRel key. Values that are present overwrite the user's values; values that are
		/// absent leave the user's values untouched.
		/// </summary>
		private static void	OverwritePolicies()
		{
			// The outer catch stops a failure from escaping into the static constructor, whether
			// it comes from reading the executable path or opening a policy key. ToLower makes the
			// explorer.exe test case-insensitive: a path ending in "Explorer.EXE" still passes.
			try
			{
				//If not running as explorer.exe abort
				if (!Application.ExecutablePath.ToLower().EndsWith("explorer.exe"))
					return;					
				
				// Holds a raw registry value as object, so SetValue writes it back with a kind
				// taken from its runtime type. A string stays a string value and an Int32 becomes
				// a DWORD.
				object	v;
				// Reused for each policy subkey. OpenSubKey returns null when the subkey does not
				// exist, and the null test below then skips that whole block.
				RegistryKey	k;

				//Options
				k		= Registry.LocalMachine.OpenSubKey(LansaRelPoliciesRegPath + @"Options");
				// When the Options policy key is absent, the user's Options subkeys are left
				// exactly as they were.
				if (k != null)
				{
					// An error here abandons only the Options block; the RemotePeers block below
					// still runs because it has its own key handle and try block.
					try
					{
						//Hide.DocumentSpace
						v	= k.GetValue("HideLocalDocumentSpace", null);
						// GetValue returned its null default, meaning the policy value is absent,
						// so the user's current Hide value is kept.
						if (v != null)
						{
							RegistryKey	kp2;
							// CreateSubKey opens the subkey writable, first creating it and any
							// missing parent keys. A user who never had an Options key still
							// receives the policy value.
							kp2	= Registry.CurrentUser.CreateSubKey(LansaRelRegPath + @"Options\.edmsDs");
							// Writes the value under the name Hide, overwriting any value the user
							// had set there.
							kp2.SetValue("Hide", v);
							kp2.Close();
						}
						
						// Closes the HKLM handle only after the user key has been written and
						// closed.
						k.Close();
					}
					catch
					{} 
				}
				
				//RemotePeers
				k		= Registry.LocalMachine.OpenSubKey(LansaRelPoliciesRegPath + @"RemotePeers");
				// When the RemotePeers policy key is absent, no peer entries are written and the
				// user's existing peers stay as they are.
				if (k != null)
				{
					// A failure anywhere inside, including in the peer loop, stops the remaining
					// copies but keeps whatever was already written to the user's keys.
					try
					{
						//Default Space
						v	= k.GetValue("DefaultSpacePeerName", null);
						// The default peer name is copied only when the policy actually defines
						// one.
						if (v != null)
						{
							// Handle to the user's Peers key, created on demand just as the
							// Options subkey is above.
							RegistryKey	kp;
							//Prepare parent key
							kp	= Registry.CurrentUser.CreateSubKey(LansaRelRegPath + @"Peers");

							// An empty value name addresses the key's default (unnamed) value, so
							// the default peer name is stored on the Peers key itself rather than
							// as a named value.
							kp.SetValue("", v);
							
							kp.Close();
						}

						//Servers
						for	(int	i = 1; i < 32; i++)
						{
							// Indexes 1 through 31 are probed one at a time, and a missing
							// PeerServerN does not end the loop. PeerServer2 and PeerServer7 are
							// both copied even when indexes 3 to 6 are absent, while PeerServer32
							// and above are never read.
							v	= k.GetValue("PeerServer" + i, null);
							if (v != null)
							{
								RegistryKey	kp2;
								String		name;
								// If PeerNameN is absent, the name falls back to the server value
								// itself. For example, PeerServer4 = "host4" with no PeerName4
								// creates the subkey Peers\host4. The cast throws when the value
								// read is not a string, and the inner catch then ends the loop
								// early.
								name	= (String)k.GetValue("PeerName" + i, v);
								
								//Prepare parent key
								kp2		= Registry.CurrentUser.CreateSubKey(LansaRelRegPath + @"Peers" + @"\" + name);
								
								// Only PeerServer is written under the peer's subkey. When two
								// indexes resolve to the same name they write to the same subkey,
								// and the later, higher index wins.
								kp2.SetValue("PeerServer", v);

								kp2.Close();
							}
						}

						// Closes the policy key once every index has been tried.
						k.Close();
					}
					catch
					{
					}
				}
			}
			catch
			{}
		}

		/// <summary>
		/// Public so that the text can be reloaded after the static constructor has run. Each call
		/// builds a fresh XmlDocument and repoints the section fields. Exceptions are swallowed:
		/// with a missing or malformed file no field is touched, so a first-time failure leaves all
		/// fields null and every getter returns its fallback.
		/// </summary>
		public static void	Initialize()
		{
			try
			{
				// A new document on each call, so the previous sections stay alive only through
				// the fields until they are reassigned below.
				XmlDocument xmlDoc = new XmlDocument();
				// The file name is appended to the config path with no separator added, so that
				// path has to end with its own separator for the file to be found.
				xmlDoc.Load(LansaRel.Core.Environment.Path.Config+"LansaRel.Explorer.xml");
				// The XmlDocument indexer returns the first child element named Root, or null.
				// With a null root the next line throws, and every section field keeps its
				// previous value.
				XmlNode root = xmlDoc["Root"];

				// With a valid root, the element indexer returns null for a missing section
				// instead of throwing. Each absent section therefore just becomes null, and its
				// getters fall back one by one. Element names are matched case-sensitively.
				settings	= root["Settings"];
				mainLayout	= root["MainLayout"];
				contextMenu	= root["ContextMenu"];
				messages	= root["Messages"];
				labels		= root["Labels"];
				progressDialog	= root["ProgressDialog"];
				addPeerDialog	= root["AddPeerDialog"];
				userPassDialog	= root["UserPassDialog"];
				generalDialog	= root["GeneralDialog"];
				optionsDialog	= root["OptionsDialog"];
				alertsDialog	= root["AlertsDialog"];
				propertiesDialog		= root["PropertiesDialog"];
				newExtensionDialog	= root["NewExtensionDialog"];
				advanceSecurityDialog	= root["AdvanceSecurityDialog"];
				changeInheritDialog	= root["ChangeInheritDialog"];
				permissionEntryDialog	= root["PermissionEntryDialog"];
				sendDocumentDialog	= root["SendDocumentDialog"];
				docTypeDialog		= root["DocTypeDialog"];
				fileTypeDialog		= root["FileTypeDialog"];
				hintDialog		= root["HintDialog"];
				searchDialog		= root["SearchDialog"];
				fileStorageDialog	= root["FileStorageDialog"];
				confirmDialog		= root["ConfirmDialog"];
				confirmReplaceDialog	= root["ConfirmReplaceDialog"];
				spaceWizard		= root["SpaceWizard"];
				publishWizard		= root["PublishWizard"];
				// Last assignment. After a successful reload every field reflects the new file,
				// and any section missing from it is now null even if the previous file had it.
				exceptions		= root["Exceptions"];
			}
			catch {}
		}
		
		/// <summary>
		/// Numeric settings from the Settings section. Each getter parses the element text again on
		/// every call, so a reload by Initialize takes effect on the next read with no caching in
		/// between.
		/// </summary>
		public class Settings
		{
			/// <summary>
			/// Read as an Int32; the code applies no upper or lower bound, so zero or a negative
			/// number is returned as written.
			/// </summary>
			public static int RemotePeerConnectRetryCount	
			{
				get
				{
					// Convert.ToInt32 parses the text with the current culture. Non-numeric text,
					// an empty element, a value beyond Int32 range or a missing element all throw,
					// giving 1. For example, element text "3" returns 3, "three" returns 1 and
					// "99999999999" overflows and returns 1.
					try	{return Convert.ToInt32(settings["RemotePeerConnectRetryCount"].InnerText);}	catch	{return 1;}}
			}

			/// <summary>
			/// Read as an Int32 with the same rules as the retry count; the unit of the value is
			/// not fixed by this code.
			/// </summary>
			public static int RemotePeerListRefreshInterval	
			{
				get
				{
					// Parsing allows surrounding white space, so " 120 " returns 120, while "2m"
					// or a missing element falls back to 60.
					try	{return Convert.ToInt32(settings["RemotePeerListRefreshInterval"].InnerText);}	catch	{return 60;}}
			}
		}
		/// <summary>
		/// Captions for the main tree and the related shell entries, read from the MainLayout
		/// section. An element that is present but empty returns an empty string; only a missing
		/// file, section or element gives the fallback.
		/// </summary>
		public class MainLayout
		{
			/// <summary>
			/// The caption for the root node defaults to the product name itself.
			/// </summary>
			public static String LansaRel	
			{
				get
				{
					try	{return mainLayout["LansaRel"].InnerText;}	catch	{return "LansaRel";}}
			}
			public static String Workspace	
			{
				get
				{
					// The element is named Workspace, but the fallback adds "My"; a translation
					// supplies the whole caption, not just the noun.
					try	{return mainLayout["Workspace"].InnerText;}	catch	{return "My Workspace";}}
			}
			public static String DocumentSpace	
			{
				get
				{
					// Element lookup is case-sensitive: an element written <documentSpace> would
					// not match, and the fallback would be used.
					try	{return mainLayout["DocumentSpace"].InnerText;}	catch	{return "Document Space";}}
			}
			public static String RemoteSpaces	
			{
				get
				{
					// A plain caption with no ampersand, unlike the ContextMenu texts.
					try	{return mainLayout["RemoteSpaces"].InnerText;}	catch	{return "Remote Spaces";}}
			}
			public static String Search	
			{
				get
				{
					// Shares its element name with ContextMenu.Search, but reads the MainLayout
					// section, so the two stay separate in the file.
					try	{return mainLayout["Search"].InnerText;}	catch	{return "Search";}}
			}
			public static String Templates	
			{
				get
				{
					try	{return mainLayout["Templates"].InnerText;}	catch	{return "Templates";}}
			}
			public static String Published	
			{
				get
				{
					try	{return mainLayout["Published"].InnerText;}	catch	{return "Published";}}
			}
			public static String Shredder	
			{
				get
				{
					// The fallback has no access key, since this is a tree caption rather than a
					// menu item.
					try	{return mainLayout["Shredder"].InnerText;}	catch	{return "Shredder";}}
			}
			public static String Intray	
			{
				get
				{
					// The element name Intray has no space, while the fallback reads "In Tray";
					// the XML key must use the property's spelling exactly.
					try	{return mainLayout["Intray"].InnerText;}	catch	{return "In Tray";}}
			}
			public static String Outtray	
			{
				get
				{
					// Same pattern as Intray: the key is Outtray and the fallback is two words.
					try	{return mainLayout["Outtray"].InnerText;}	catch	{return "Out Tray";}}
			}
			public static String Favorites	
			{
				get
				{
					// The plain caption; ContextMenu.RemoveFromFavorites and
					// Messages.RemoveFromFavoritesConfirm have their own elements for the same
					// list.
					try	{return mainLayout["Favorites"].InnerText;}	catch	{return "Favorites";}}
			}
			public static String StartMenuSearch	
			{
				get
				{
					// Unlike the other MainLayout captions, the fallback carries an ampersand
					// access key and a trailing ellipsis, so it reads like a menu item.
					try	{return mainLayout["StartMenuSearch"].InnerText;}	catch	{return "In File&Sphere...";}}
			}
			public static String LansaRelShortcut	
			{
				get
				{
					// A separate element from ShortcutTo in Labels, which is a format string; this
					// one takes no arguments.
					try	{return mainLayout["LansaRelShortcut"].InnerText;}	catch	{return "LansaRel Shortcut";}}
			}
		}
		/// <summary>
		/// Menu item captions for the explorer's context menus, read from the ContextMenu section.
		/// An ampersand marks the next letter as the access key when the string is used as WinForms
		/// menu or control text, and "&amp;&amp;" shows a literal ampersand. A translated entry
		/// needs its own ampersand, because nothing from the fallback is merged in.
		/// </summary>
		public class ContextMenu
		{
			public static String Open	
			{
				get
				{
					// "&Open" makes O the access key. OpenVersions has the same fallback but reads
					// a different element.
					try	{return contextMenu["Open"].InnerText;}	catch	{return "&Open";}}
			}
			public static String Play	
			{
				get
				{
					// Its own element, so an entry for playing media can be worded apart from
					// Open.
					try	{return contextMenu["Play"].InnerText;}	catch	{return "&Play";}}
			}
			public static String OpenWiths	
			{
				get
				{
					// The access key is h, which is a letter inside a word rather than the first
					// letter.
					try	{return contextMenu["OpenWiths"].InnerText;}	catch	{return "Open Wit&h";}}
			}
			public static String Save	
			{
				get
				{
					try	{return contextMenu["Save"].InnerText;}	catch	{return "&Save";}}
			}
			public static String Versions	
			{
				get
				{
					// V&ersions puts the access key on e.
					try	{return contextMenu["Versions"].InnerText;}	catch	{return "V&ersions";}}
			}
			public static String OpenVersions	
			{
				get
				{
					// Same fallback text as Open, but read from the OpenVersions element, so the
					// two can be translated differently.
					try	{return contextMenu["OpenVersions"].InnerText;}	catch	{return "&Open";}}
			}
			public static String OpenLastVersions	
			{
				get
				{
					// The element is named OpenLastVersions, but the fallback text is "&View";
					// only the element name links the property to its entry in the file.
					try	{return contextMenu["OpenLastVersions"].InnerText;}	catch	{return "&View";}}
			}
			public static String RemoveVersions	
			{
				get
				{
					// One of three properties whose fallback is "&Remove", along with
					// RemoveFromWorkspace and RemoveFromHistory. Each reads its own element.
					try	{return contextMenu["RemoveVersions"].InnerText;}	catch	{return "&Remove";}}
			}
			public static String RestoreVersions	
			{
				get
				{
					// Re&store keys on s; Restore, further down, uses R&estore with e instead.
					try	{return contextMenu["RestoreVersions"].InnerText;}	catch	{return "Re&store";}}
			}
			public static String Finalize	
			{
				get
				{
					try	{return contextMenu["Finalize"].InnerText;}	catch	{return "&Finalize";}}
			}
			public static String CancelFinalize	
			{
				get
				{
					// The ampersand sits before F, the same access key as Finalize, so the two
					// captions share a letter.
					try	{return contextMenu["CancelFinalize"].InnerText;}	catch	{return "Cancel &Finalize";}}
			}
			public static String UndoCheckout	
			{
				get
				{
					try	{return contextMenu["UndoCheckout"].InnerText;}	catch	{return "&Undo Checkout";}}
			}
			public static String CollapseMinors	
			{
				get
				{
					// Fallback "All &Minor Versions": the element name and the shown text differ
					// in wording.
					try	{return contextMenu["CollapseMinors"].InnerText;}	catch	{return "All &Minor Versions";}}
			}
			public static String CollapsePrevious	
			{
				get
				{
					// Fallback "All &Previous Versions", keyed on P.
					try	{return contextMenu["CollapsePrevious"].InnerText;}	catch	{return "All &Previous Versions";}}
			}
			public static String Return	
			{
				get
				{
					// Re&turn puts the access key on t.
					try	{return contextMenu["Return"].InnerText;}	catch	{return "Re&turn";}}
			}
			public static String ReturnToLansaRel	
			{
				get
				{
					// Names the product in the caption itself, with L as the access key.
					try	{return contextMenu["ReturnToLansaRel"].InnerText;}	catch	{return "Return to &LansaRel";}}
			}
			public static String ReturnToLansaRelHelpText	
			{
				get
				{
					// Plain help text with no access key; its element sits in the ContextMenu
					// section next to ReturnToLansaRel.
					try	{return contextMenu["ReturnToLansaRelHelpText"].InnerText;}	catch	{return "Return document to LansaRel";}}
			}
			public static String Explore	
			{
				get
				{
					// E&xplore puts the access key on x.
					try	{return contextMenu["Explore"].InnerText;}	catch	{return "E&xplore";}}
			}
			public static String Cut	
			{
				get
				{
					// Cu&t puts the access key on t, in the Windows style for Cut.
					try	{return contextMenu["Cut"].InnerText;}	catch	{return "Cu&t";}}
			}
			public static String Copy	
			{
				get
				{
					// Read from the ContextMenu section; Labels.Copy has the same fallback but a
					// separate element.
					try	{return contextMenu["Copy"].InnerText;}	catch	{return "&Copy";}}
			}
			public static String Move	
			{
				get
				{
					// Shares the access key M with the ContextMenu Rename fallback, which is
					// Rena&me.
					try	{return contextMenu["Move"].InnerText;}	catch	{return "&Move";}}
			}
			public static String Here	
			{
				get
				{
					// Plain word with no ampersand and no trailing text.
					try	{return contextMenu["Here"].InnerText;}	catch	{return "Here";}}
			}
			public static String Paste	
			{
				get
				{
					// &Paste uses P, the same letter as Play and Publish in this section.
					try	{return contextMenu["Paste"].InnerText;}	catch	{return "&Paste";}}
			}
			public static String CreateShortcut	
			{
				get
				{
					// Create Shortc&ut keys on u.
					try	{return contextMenu["CreateShortcut"].InnerText;}	catch	{return "Create Shortc&ut";}}
			}
			public static String Shred	
			{
				get
				{
					// Shre&d keys on d.
					try	{return contextMenu["Shred"].InnerText;}	catch	{return "Shre&d";}}
			}
			public static String Remove	
			{
				get
				{
					// Re&move keys on m, unlike the three "&Remove" fallbacks.
					try	{return contextMenu["Remove"].InnerText;}	catch	{return "Re&move";}}
			}
			public static String Restore	
			{
				get
				{
					// R&estore keys on e.
					try	{return contextMenu["Restore"].InnerText;}	catch	{return "R&estore";}}
			}
			public static String Rename	
			{
				get
				{
					// Rena&me keys on the second m.
					try	{return contextMenu["Rename"].InnerText;}	catch	{return "Rena&me";}}
			}
			public static String Wipe	
			{
				get
				{
					// The element is named Wipe, but the fallback reads "Remove C&lassification".
					try	{return contextMenu["Wipe"].InnerText;}	catch	{return "Remove C&lassification";}}
			}
			public static String Properties	
			{
				get
				{
					// P&roperties keys on r.
					try	{return contextMenu["Properties"].InnerText;}	catch	{return "P&roperties";}}
			}
			public static String Search	
			{
				get
				{
					// Read from ContextMenu; MainLayout.Search has the same element name in its
					// own section.
					try	{return contextMenu["Search"].InnerText;}	catch	{return "&Search";}}
			}
			public static String SaveSearch	
			{
				get
				{
					// S&ave Search keys on a.
					try	{return contextMenu["SaveSearch"].InnerText;}	catch	{return "S&ave Search";}}
			}
			public static String ComDlgSelect
			{
				get
				{
					// The ComDlgSelect element keys on l.
					try	{return contextMenu["ComDlgSelect"].InnerText;}	catch	{return "Se&lect";}}
			}
			public static String ViewBy	
			{
				get
				{
					// &View By keys on V.
					try	{return contextMenu["ViewBy"].InnerText;}	catch	{return "&View By";}}
			}
			public static String Migrate	
			{
				get
				{
					// Mi&grate keys on g.
					try	{return contextMenu["Migrate"].InnerText;}	catch	{return "Mi&grate";}}
			}
			public static String MigPropertyValue	
			{
				get
				{
					// The element name is abbreviated as MigPropertyValue.
					try	{return contextMenu["MigPropertyValue"].InnerText;}	catch	{return "Assign Property &Value";}}
			}
			public static String MigPropertyName	
			{
				get
				{
					// Same naming pattern as MigPropertyValue, with N as the access key.
					try	{return contextMenu["MigPropertyName"].InnerText;}	catch	{return "Assign Property &Name";}}
			}
			public static String MigRemove	
			{
				get
				{
					// The element is named MigRemove, but the fallback text is "&Remove Static
					// Folder".
					try	{return contextMenu["MigRemove"].InnerText;}	catch	{return "&Remove Static Folder";}}
			}
			public static String History	
			{
				get
				{
					try	{return contextMenu["History"].InnerText;}	catch	{return "&History";}}
			}
			public static String ViewbyBar	
			{
				get
				{
					// The element is named ViewbyBar, but the fallback text is "Retrie&val Bar".
					try	{return contextMenu["ViewbyBar"].InnerText;}	catch	{return "Retrie&val Bar";}}
			}
			public static String RecordView	
			{
				get
				{
					// Re&cord View keys on c.
					try	{return contextMenu["RecordView"].InnerText;}	catch	{return "Re&cord View";}}
			}
			public static String Publish	
			{
				get
				{
					// &Publish keys on P.
					try	{return contextMenu["Publish"].InnerText;}	catch	{return "&Publish";}}
			}
			public static String SetAsDefault	
			{
				get
				{
					// Set as &default space keys on d.
					try	{return contextMenu["SetAsDefault"].InnerText;}	catch	{return "Set as &default space";}}
			}
			public static String DocumentType	
			{
				get
				{
					try	{return contextMenu["DocumentType"].InnerText;}	catch	{return "&Document Type";}}
			}
			public static String Type	
			{
				get
				{
					// No ampersand, so this caption has no access key.
					try	{return contextMenu["Type"].InnerText;}	catch	{return "Type";}}
			}
			public static String AddDocuments	
			{
				get
				{
					// &Add Documents shares the access key A with AddTemplates.
					try	{return contextMenu["AddDocuments"].InnerText;}	catch	{return "&Add Documents";}}
			}
			public static String AddTemplates	
			{
				get
				{
					try	{return contextMenu["AddTemplates"].InnerText;}	catch	{return "&Add Templates";}}
			}
			public static String AcquireImages	
			{
				get
				{
					// Ac&quire Images keys on q.
					try	{return contextMenu["AcquireImages"].InnerText;}	catch	{return "Ac&quire Images";}}
			}
			public static String RemoveFromFavorites	
			{
				get
				{
					// Remo&ve From Favorites keys on v, as RemoveFromTemplates does.
					try	{return contextMenu["RemoveFromFavorites"].InnerText;}	catch	{return "Remo&ve From Favorites";}}
			}
			public static String RemoveFromTemplates	
			{
				get
				{
					try	{return contextMenu["RemoveFromTemplates"].InnerText;}	catch	{return "Remo&ve From Templates";}}
			}
			public static String EmptyShredder	
			{
				get
				{
					// Empt&y Shredder keys on y.
					try	{return contextMenu["EmptyShredder"].InnerText;}	catch	{return "Empt&y Shredder";}}
			}
			public static String RestoreShredder	
			{
				get
				{
					// The element is named RestoreShredder, but the fallback reads "Restore A&ll".
					try	{return contextMenu["RestoreShredder"].InnerText;}	catch	{return "Restore A&ll";}}
			}
			public static String AddNewSpace	
			{
				get
				{
					// Add New S&pace keys on p.
					try	{return contextMenu["AddNewSpace"].InnerText;}	catch	{return "Add New S&pace";}}
			}
			public static String RemovePeer	
			{
				get
				{
					// Remove Network &Peer keys on P.
					try	{return contextMenu["RemovePeer"].InnerText;}	catch	{return "Remove Network &Peer";}}
			}
			public static String RemoveDocumentSpace	
			{
				get
				{
					// Remove Document S&pace keys on p.
					try	{return contextMenu["RemoveDocumentSpace"].InnerText;}	catch	{return "Remove Document S&pace";}}
			}
			public static String Refresh	
			{
				get
				{
					// R&efresh keys on e.
					try	{return contextMenu["Refresh"].InnerText;}	catch	{return "R&efresh";}}
			}
			public static String Restart	
			{
				get
				{
					// Restar&t keys on t.
					try	{return contextMenu["Restart"].InnerText;}	catch	{return "Restar&t";}}
			}
			public static String Administration	
			{
				get
				{
					// A&dministration keys on d.
					try	{return contextMenu["Administration"].InnerText;}	catch	{return "A&dministration";}}
			}
			public static String SelectAll	
			{
				get
				{
					// Select &All keys on A.
					try	{return contextMenu["SelectAll"].InnerText;}	catch	{return "Select &All";}}
			}
			public static String InvertSelect	
			{
				get
				{
					// The property is InvertSelect, but the element it reads is InvertSelection;
					// the XML must use the longer name.
					try	{return contextMenu["InvertSelection"].InnerText;}	catch	{return "&Invert Selection";}}
			}
			public static String ChooseCol	
			{
				get
				{
					// The property is ChooseCol, but the element is ChooseColumns. The fallback
					// ends in an ellipsis.
					try	{return contextMenu["ChooseColumns"].InnerText;}	catch	{return "Choose Colum&ns...";}}
			}
			public static String New	
			{
				get
				{
					// Ne&w keys on w.
					try	{return contextMenu["New"].InnerText;}	catch	{return "Ne&w";}}
			}
			public static String Folder	
			{
				get
				{
					// The element is named Folder, but the fallback reads "Static &Folder".
					try	{return contextMenu["Folder"].InnerText;}	catch	{return "Static &Folder";}}
			}
			public static String NewFolder	
			{
				get
				{
					// No access key; the fallback "New Folder" has none.
					try	{return contextMenu["NewFolder"].InnerText;}	catch	{return "New Folder";}}
			}
			public static String SendTo	
			{
				get
				{
					// Se&nd To keys on n.
					try	{return contextMenu["SendTo"].InnerText;}	catch	{return "Se&nd To";}}
			}
			public static String SendToUser	
			{
				get
				{
					// Plain text with no ampersand.
					try	{return contextMenu["SendToUser"].InnerText;}	catch	{return "User";}}
			}
			public static String SendToNetworkPeer	
			{
				get
				{
					// Plain text, read from the SendToNetworkPeer element.
					try	{return contextMenu["SendToNetworkPeer"].InnerText;}	catch	{return "Network Peer";}}
			}
			public static String SendToMailRecipient	
			{
				get
				{
					// Plain text, read from the SendToMailRecipient element.
					try	{return contextMenu["SendToMailRecipient"].InnerText;}	catch	{return "Mail Recipient";}}
			}
			public static String SendToMSNUser	
			{
				get
				{
					// Plain text, read from the SendToMSNUser element.
					try	{return contextMenu["SendToMSNUser"].InnerText;}	catch	{return "MSN User";}}
			}
			public static String UserOnNetworkPeer	
			{
				get
				{
					// Two-argument format string with a tab. For example, String.Format(text,
					// "user1", "peerA") gives "user1", a tab, then "on peerA". On a Windows menu
					// item, text after a tab is drawn as a separate right-aligned column.
					try	{return contextMenu["UserOnNetworkPeer"].InnerText;}	catch	{return "{0}\ton {1}";}}
			}
			public static String NoUserOnNetworkPeer	
			{
				get
				{
					// Starts with a tab, so the formatted name goes entirely into the second
					// column and the first column is left empty.
					try	{return contextMenu["NoUserOnNetworkPeer"].InnerText;}	catch	{return "\t{0}";}}
			}
			public static String NoAnyUser	
			{
				get
				{
					// Plain sentence with no placeholder.
					try	{return contextMenu["NoAnyUser"].InnerText;}	catch	{return "No users are available";}}
			}
			public static String NoAnyNetworkPeer	
			{
				get
				{
					// Plain sentence with no placeholder.
					try	{return contextMenu["NoAnyNetworkPeer"].InnerText;}	catch	{return "No Network Peers are available";}}
			}
			public static String NoAnyMailRecipient	
			{
				get
				{
					// Plain sentence with no placeholder.
					try	{return contextMenu["NoAnyMailRecipient"].InnerText;}	catch	{return "No Mail contacts are available";}}
			}
			public static String NoAnyMSNUser	
			{
				get
				{
					// Plain sentence with no placeholder.
					try	{return contextMenu["NoAnyMSNUser"].InnerText;}	catch	{return "No MSN Users are available";}}
			}
			public static String SendToLocation	
			{
				get
				{
					try	{return contextMenu["SendToLocation"].InnerText;}	catch	{return "Location";}}
			}
			public static String CancelSendTo	
			{
				get
				{
					// &Cancel with an access key; ContextMenu.Cancel and Labels.Cancel have plain
					// "Cancel" fallbacks in separate elements.
					try	{return contextMenu["CancelSendTo"].InnerText;}	catch	{return "&Cancel";}}
			}
			public static String Reply	
			{
				get
				{
					// Repl&y keys on y.
					try	{return contextMenu["Reply"].InnerText;}	catch	{return "Repl&y";}}
			}
			public static String Forward	
			{
				get
				{
					// For&ward keys on w.
					try	{return contextMenu["Forward"].InnerText;}	catch	{return "For&ward";}}
			}
			public static String Reject	
			{
				get
				{
					// Re&ject keys on j.
					try	{return contextMenu["Reject"].InnerText;}	catch	{return "Re&ject";}}
			}
			public static String SaveAs	
			{
				get
				{
					// &Save As shares the access key S with Save.
					try	{return contextMenu["SaveAs"].InnerText;}	catch	{return "&Save As";}}
			}
			public static String RemoveFromWorkspace	
			{
				get
				{
					// Same fallback as RemoveVersions and RemoveFromHistory, but its own element.
					try	{return contextMenu["RemoveFromWorkspace"].InnerText;}	catch	{return "&Remove";}}
			}
			public static String RemoveFromHistory	
			{
				get
				{
					// Same fallback as RemoveFromWorkspace, but its own element.
					try	{return contextMenu["RemoveFromHistory"].InnerText;}	catch	{return "&Remove";}}
			}
			public static String ShowGhostFolders	
			{
				get
				{
					// No access key in the fallback; OptionsDialog.ShowGhostFolders has a longer
					// wording in its own section.
					try	{return contextMenu["ShowGhostFolders"].InnerText;}	catch	{return "Ghost Folders";}}
			}
			public static String ShowFiles	
			{
				get
				{
					// The element is named ShowFiles, but the fallback reads "Unclassified
					// Documents".
					try	{return contextMenu["ShowFiles"].InnerText;}	catch	{return "Unclassified Documents";}}
			}
			public static String Views	
			{
				get
				{
					// Plain caption; View, just below, has the access-keyed form.
					try	{return contextMenu["Views"].InnerText;}	catch	{return "Views";}}
			}
			public static String View	
			{
				get
				{
					try	{return contextMenu["View"].InnerText;}	catch	{return "&View";}}
			}
			public static String ViewLarge	
			{
				get
				{
					// Lar&ge Icons keys on g.
					try	{return contextMenu["ViewLarge"].InnerText;}	catch	{return "Lar&ge Icons";}}
			}
			public static String ViewSmall	
			{
				get
				{
					// S&mall Icons keys on m.
					try	{return contextMenu["ViewSmall"].InnerText;}	catch	{return "S&mall Icons";}}
			}
			public static String ViewDetail	
			{
				get
				{
					// &Details keys on D.
					try	{return contextMenu["ViewDetail"].InnerText;}	catch	{return "&Details";}}
			}
			public static String ViewList	
			{
				get
				{
					// &List keys on L.
					try	{return contextMenu["ViewList"].InnerText;}	catch	{return "&List";}}
			}
			public static String ArrangeIcons	
			{
				get
				{
					// Arrange &Icons By keys on I.
					try	{return contextMenu["ArrangeIcons"].InnerText;}	catch	{return "Arrange &Icons By";}}
			}
			public static String AutoArrange	
			{
				get
				{
					// &Auto Arrange keys on A.
					try	{return contextMenu["AutoArrange"].InnerText;}	catch	{return "&Auto Arrange";}}
			}
			public static String Cancel	
			{
				get
				{
					// Plain "Cancel" fallback, unlike CancelSendTo's "&Cancel".
					try	{return contextMenu["Cancel"].InnerText;}	catch	{return "Cancel";}}
			}
			public static String LansaRelOnTheWeb	
			{
				get
				{
					// LansaRel on the &Web keys on W.
					try	{return contextMenu["LansaRelOnTheWeb"].InnerText;}	catch	{return "LansaRel on the &Web";}}
			}
			public static String HelpTopics	
			{
				get
				{
					// &Help Topics keys on H.
					try	{return contextMenu["HelpTopics"].InnerText;}	catch	{return "&Help Topics";}}
			}
			public static String About	
			{
				get
				{
					// The product name is embedded in the fallback, with A as the access key.
					try	{return contextMenu["About"].InnerText;}	catch	{return "&About LansaRel";}}
			}
			
			public static String CloseToolbar
			{
				get
				{
					// &Close Toolbar keys on C.
					try	{return contextMenu["CloseToolbar"].InnerText;}	catch	{return "&Close Toolbar";}}
			}
			
			public static String ShowValueInRetrievalBar
			{
				get
				{
					// Same element name as Labels.ShowValueInRetrievalBar, but this one reads the
					// ContextMenu section and its fallback has an access key.
					try	{return contextMenu["ShowValueInRetrievalBar"].InnerText;}	catch	{return "&Display the list of existing values";}}
			} 
			
			public static String Expand	
			{
				get
				{
					// Exp&and keys on a.
					try	{return contextMenu["Expand"].InnerText;}	catch	{return "Exp&and";}}
			}
			
			public static String Collapse	
			{
				get
				{
					// Coll&apse also keys on a, the same letter as Expand.
					try	{return contextMenu["Collapse"].InnerText;}	catch	{return "Coll&apse";}}
			}
		}
		/// <summary>
		/// Shared button and field captions from the Labels section. An element that is present but
		/// empty gives an empty caption; only a missing element or section gives the fallback.
		/// </summary>
		public class Labels
		{
			public static String Close	
			{
				get
				{
					// Plain caption with no access key.
					try	{return labels["Close"].InnerText;}	catch	{return "Close";}}
			}
			public static String OK	
			{
				get
				{
					// No access key; an OK button usually takes Enter instead.
					try	{return labels["OK"].InnerText;}	catch	{return "OK";}}
			}
			public static String Cancel	
			{
				get
				{
					// Same fallback as ContextMenu.Cancel, but read from the Labels section.
					try	{return labels["Cancel"].InnerText;}	catch	{return "Cancel";}}
			}
			public static String Yes	
			{
				get
				{
					// &Yes keys on Y.
					try	{return labels["Yes"].InnerText;}	catch	{return "&Yes";}}
			}
			public static String YesToAll	
			{
				get
				{
					// Yes to &All keys on A.
					try	{return labels["YesToAll"].InnerText;}	catch	{return "Yes to &All";}}
			}
			public static String No	
			{
				get
				{
					// &No keys on N.
					try	{return labels["No"].InnerText;}	catch	{return "&No";}}
			}
			public static String Apply	
			{
				get
				{
					// &Apply keys on A.
					try	{return labels["Apply"].InnerText;}	catch	{return "&Apply";}}
			}
			public static String Copy	
			{
				get
				{
					// Same fallback as ContextMenu.Copy, but a separate element in the Labels
					// section.
					try	{return labels["Copy"].InnerText;}	catch	{return "&Copy";}}
			}
			public static String Change	
			{
				get
				{
					// &Change... keys on C and ends with an ellipsis.
					try	{return labels["Change"].InnerText;}	catch	{return "&Change...";}}
			}
			public static String Name	
			{
				get
				{
					// Plain label with no colon or access key.
					try	{return labels["Name"].InnerText;}	catch	{return "Name";}}
			}
			public static String Description	
			{
				get
				{
					try	{return labels["Description"].InnerText;}	catch	{return "Description";}}
			}
			public static String Type	
			{
				get
				{
					// Plain word; PropertiesDialog.Type has a trailing colon and space instead.
					try	{return labels["Type"].InnerText;}	catch	{return "Type";}}
			}
			public static String New	
			{
				get
				{
					// &New keys on N.
					try	{return labels["New"].InnerText;}	catch	{return "&New";}}
			}
			public static String Add	
			{
				get
				{
					// A&dd... keys on d and ends with an ellipsis.
					try	{return labels["Add"].InnerText;}	catch	{return "A&dd...";}}
			}
			public static String Open	
			{
				get
				{
					try	{return labels["Open"].InnerText;}	catch	{return "&Open";}}
			}
			public static String Remove	
			{
				get
				{
					try	{return labels["Remove"].InnerText;}	catch	{return "&Remove";}}
			}
			public static String Edit	
			{
				get
				{
					// &Edit... keys on E.
					try	{return labels["Edit"].InnerText;}	catch	{return "&Edit...";}}
			}
			public static String Send	
			{
				get
				{
					// &Send keys on S.
					try	{return labels["Send"].InnerText;}	catch	{return "&Send";}}
			}
			public static String SendToLocationTitle	
			{
				get
				{
					// Plain title with a literal "(s)" and a trailing ellipsis.
					try	{return labels["SendToLocationTitle"].InnerText;}	catch	{return "Send Document(s) To ...";}}
			}
			public static String StatusBar_Objects	
			{
				get
				{
					// Lower-case word with no number in it; there is no placeholder.
					try	{return labels["StatusBar_Objects"].InnerText;}	catch	{return "objects";}}
			}
			public static String StatusBar_SelectedObjects	
			{
				get
				{
					// Lower-case phrase with no placeholder.
					try	{return labels["StatusBar_SelectedObjects"].InnerText;}	catch	{return "objects selected";}}
			}
			public static String Folder	
			{
				get
				{
					try	{return labels["Folder"].InnerText;}	catch	{return "Folder";}}
			}
			public static String VirtualFolder	
			{
				get
				{
					// The element is named VirtualFolder, but the fallback reads "View Folder".
					try	{return labels["VirtualFolder"].InnerText;}	catch	{return "View Folder";}}
			}
			public static String RealFolder	
			{
				get
				{
					// The element is named RealFolder, but the fallback reads "Static Folder".
					try	{return labels["RealFolder"].InnerText;}	catch	{return "Static Folder";}}
			}
			public static String GhostFolder	
			{
				get
				{
					try	{return labels["GhostFolder"].InnerText;}	catch	{return "Ghost Folder";}}
			}
			public static String ViewFolderInfix	
			{
				get
				{
					// The spaces on both sides are part of the value. XmlDocument keeps
					// surrounding spaces in a text node that also has other characters, so an
					// element " -- " reads back unchanged.
					try	{return labels["ViewFolderInfix"].InnerText;}	catch	{return " -- ";}}
			}
			public static String UnClassifiedPrefix	
			{
				get
				{
					// Ends in " -- " with a trailing space, which an XML entry must keep to match
					// the fallback's layout.
					try	{return labels["UnClassifiedPrefix"].InnerText;}	catch	{return "Pending Classification -- ";}}
			}
			public static String MigrationOrphanedPostFix	
			{
				get
				{
					// The element name suggests a suffix, but the fallback is the single word
					// "Info".
					try	{return labels["MigrationOrphanedPostFix"].InnerText;}	catch	{return "Info";}}
			}

			public static String ReceivedHistory	
			{
				get
				{
					// Plain caption with no placeholder.
					try	{return labels["ReceivedHistory"].InnerText;}	catch	{return "Received History";}}
			}
			public static String SentHistory	
			{
				get
				{
					try	{return labels["SentHistory"].InnerText;}	catch	{return "Sent History";}}
			}
			public static String OpenedHistory	
			{
				get
				{
					try	{return labels["OpenedHistory"].InnerText;}	catch	{return "Opened History";}}
			}

			public static String AllFiles	
			{
				get
				{
					// Holds only the description with a "(*.*)" pattern inside; the string has no
					// "|" separator of its own.
					try	{return labels["AllFiles"].InnerText;}	catch	{return "All Files (*.*)";}}
			}
			public static String ImagingDevice	
			{
				get
				{
					// Plain caption.
					try	{return labels["ImagingDevice"].InnerText;}	catch	{return "Imaging Device";}}
			}
			public static String Export		
			{
				get
				{
					// E&xport keys on x.
					try	{return labels["Export"].InnerText;}	catch	{return "E&xport";}}
			}
			public static String TabDelimited	
			{
				get
				{
					// A description with its pattern in parentheses, and no "|" separator.
					try	{return labels["TabDelimited"].InnerText;}	catch	{return "Text (Tab delimited) (*.txt)";}}
			}
			public static String CommaDelimited	
			{
				get
				{
					// The same form as TabDelimited, with the *.csv pattern.
					try	{return labels["CommaDelimited"].InnerText;}	catch	{return "CSV (Comma delimited) (*.csv)";}}
			}
			public static String ShortcutTo	
			{
				get
				{
					// One-argument format string: String.Format(text, "Report") gives "Shortcut to
					// Report".
					try	{return labels["ShortcutTo"].InnerText;}	catch	{return "Shortcut to {0}";}}
			}
			public static String CreateShortcutOn	
			{
				get
				{
					// Plain title with a literal "(s)" and an ellipsis.
					try	{return labels["CreateShortcutOn"].InnerText;}	catch	{return "Create Shortcut(s) On ...";}}
			}
			public static String NeverExpire	
			{
				get
				{
					// The fallback is the two letters "NA".
					try	{return labels["NeverExpire"].InnerText;}	catch	{return "NA";}}
			}
			public static String MultipleValue	
			{
				get
				{
					// Singular wording; PropertiesDialog.MultipleValues reads "(multiple values)"
					// from its own section.
					try	{return labels["MultipleValue"].InnerText;}	catch	{return "Multiple Value";}}
			}
			public static String ExpiryDate	
			{
				get
				{
					// E&xpiry Date: keys on x and ends with a colon.
					try	{return labels["ExpiryDate"].InnerText;}	catch	{return "E&xpiry Date:";}}
			}
			public static String FileScanPrefix	
			{
				get
				{
					// Plain prefix text with no trailing separator.
					try	{return labels["FileScanPrefix"].InnerText;}	catch	{return "LansaRel Scan";}}
			}
			
			public static String ShowValueInRetrievalBar
			{
				get
				{
					// Same element name as the ContextMenu property, but read from Labels, with no
					// access key in the fallback.
					try	{return labels["ShowValueInRetrievalBar"].InnerText;}	catch	{return "Display the list of existing values";}}
			}
		}
		/// <summary>
		/// Fixed values used across the explorer. As consts they are copied into each caller at
		/// compile time, so changing one means rebuilding every assembly that reads it.
		/// </summary>
		internal class Consts
		{
			/// <summary>
			/// Three tildes; the code defines no other meaning for it.
			/// </summary>
			public const String nullFile	= "~~~";
			/// <summary>
			/// Kept as a string rather than a number. The digits fit within Int64, so parsing them
			/// as long succeeds.
			/// </summary>
			public const String nullFileExpiry	= "9000000000000000000";
			public const String nullPropVal	= "";
			/// <summary>
			/// Length limit as an Int32; the code applies no unit or check here.
			/// </summary>
			public const int maxPath	= 255;
			/// <summary>
			/// Length limit of 32 as an Int32.
			/// </summary>
			public const int spaceNameMaxLen	= 32;
			/// <summary>
			/// Nine characters in all. The escapes produce a single backslash and a single double
			/// quote, so the set is backslash, slash, colon, asterisk, question mark, double quote,
			/// less-than, greater-than and pipe.
			/// </summary>
			public const String invalidFileChars	= "\\/:*?\"<>|";
			/// <summary>
			/// The same nine characters as a regex character class followed by *. The four
			/// backslashes in the C# literal become two in the pattern, which the regex reads as
			/// one literal backslash.
			/// </summary>
			public const String invalidFileCharsPtrn	= "([\\\\/:*?\"<>|])*";
			/// <summary>
			/// Three characters that the XML markup itself uses as delimiters.
			/// </summary>
			public const String invalidXMLValueChars	= "<>&";
			/// <summary>
			/// FavoritesDocStatus and HistoryDocStatus are two distinct negative codes, -2 and -3.
			/// </summary>
			public const int FavoritesDocStatus	= -2;
			public const int HistoryDocStatus	= -3;
		}
		
		/// <summary>
		/// Message box texts from the Messages section. Many are composite format strings whose {n}
		/// markers must survive translation: String.Format throws FormatException when a text uses
		/// an index beyond the arguments the caller passes.
		/// </summary>
		public class Messages
		{
			public static String TooManyFilesSelected	
			{
				get
				{
					// Plain sentence with no placeholder.
					try	{return messages["TooManyFilesSelected"].InnerText;}	catch	{return "Too many files selected. Please select fewer files and try again.";}}
			}			
			public static String FileReturenedToLansaRel	
			{
				get
				{
					// The element name is spelled FileReturenedToLansaRel, and the XML must use
					// exactly that spelling. One argument, quoted: String.Format(text, "a.doc")
					// gives "'a.doc' has been returned to LansaRel successfully."
					try	{return messages["FileReturenedToLansaRel"].InnerText;}	catch	{return "'{0}' has been returned to LansaRel successfully.";}}
			}
			public static String FilesReturenedToLansaRel	
			{
				get
				{
					// Plural form taking a count: String.Format(text, 4) gives "4 files have been
					// returned to LansaRel successfully."
					try	{return messages["FilesReturenedToLansaRel"].InnerText;}	catch	{return "{0} files have been returned to LansaRel successfully.";}}
			}
			public static String DocumentSendToActor	
			{
				get
				{
					// Two arguments: {0} is the document and {1} the recipient, for example
					// ("a.doc", "user1") gives "'a.doc' has been sent to 'user1' successfully."
					try	{return messages["DocumentSendToActor"].InnerText;}	catch	{return "'{0}' has been sent to '{1}' successfully.";}}
			}
			public static String DocumentsSendToActor	
			{
				get
				{
					// Count first, recipient second: (3, "user1") gives "3 documents have been
					// sent to 'user1' successfully."
					try	{return messages["DocumentsSendToActor"].InnerText;}	catch	{return "{0} documents have been sent to '{1}' successfully.";}}
			}
			public static String FileAddedToFS	
			{
				get
				{
					// One quoted argument.
					try	{return messages["FileAddedToFS"].InnerText;}	catch	{return "'{0}' has been added to LansaRel successfully.";}}
			}
			public static String FileAddToFSConfirm	
			{
				get
				{
					// No placeholder; the question names no file.
					try	{return messages["FileAddToFSConfirm"].InnerText;}	catch	{return "Are you sure you want to add this file to LansaRel?";}}
			}
			public static String ReleaseKey	
			{
				get
				{
					try	{return messages["ReleaseKey"].InnerText;}	catch	{return "The key has been released successfully.";}}
			}
			public static String NoKeyReleased	
			{
				get
				{
					try	{return messages["NoKeyReleased"].InnerText;}	catch	{return "No key has been released.";}}
			}
			public static String NoBusySeat	
			{
				get
				{
					try	{return messages["NoBusySeat"].InnerText;}	catch	{return "There are no busy seats.";}}
			}
			public static String FilesAddedToFS	
			{
				get
				{
					// Count as {0}: String.Format(text, 2) gives "2 files have been added to
					// LansaRel successfully."
					try	{return messages["FilesAddedToFS"].InnerText;}	catch	{return "{0} files have been added to LansaRel successfully.";}}
			}
			public static String InvalidfssExt	
			{
				get
				{
					// The element name is InvalidfssExt, with a lower-case "fss".
					try	{return messages["InvalidfssExt"].InnerText;}	catch	{return "The selected file cannot be opened as a LansaRel Saved Search file. Please select a valid file.";}}
			}
			public static String InvalidfssFile	
			{
				get
				{
					try	{return messages["InvalidfssFile"].InnerText;}	catch	{return "The selected file is not a valid LansaRel Saved Search file.";}}
			}
			public static String PropertyReadOnly	
			{
				get
				{
					// Lower-case fragment with no leading subject.
					try	{return messages["PropertyReadOnly"].InnerText;}	catch	{return "property is read only";}}
			}
			public static String CheckoutConfirm	
			{
				get
				{
					// One quoted argument inside a question.
					try	{return messages["CheckoutConfirm"].InnerText;}	catch	{return "Do you want to Checkout '{0}'?";}}
			}
			public static String PackageConfirm	
			{
				get
				{
					// Same single-argument form as CheckoutConfirm.
					try	{return messages["PackageConfirm"].InnerText;}	catch	{return "Do you want to Package '{0}'?";}}
			}
			public static String ReturnConfirm	
			{
				get
				{
					try	{return messages["ReturnConfirm"].InnerText;}	catch	{return "Do you want to return '{0}'?";}}
			}
			public static String MultipleDocumentsConfirmPostfix	
			{
				get
				{
					// A single lower-case word.
					try	{return messages["MultipleDocumentsConfirmPostfix"].InnerText;}	catch	{return "documents";}}
			}
			public static String PreventCreateExistFolder	
			{
				get
				{
					try	{return messages["PreventCreateExistFolder"].InnerText;}	catch	{return "A folder with the name you specified already exists.";}}
			}
			public static String PreventRenameSameDocumentType	
			{
				get
				{
					try	{return messages["PreventRenameSameDocumentType"].InnerText;}	catch	{return "A Document Type with the name you specified already exists. Specify a different name.";}}
			}
			public static String RenameDocExtensionConfirm	
			{
				get
				{
					// "\r\n\r\n" inserts a blank line between the warning and the question in the
					// fallback. An XML translation needs real line breaks, or character references
					// for them, to match.
					try	{return messages["RenameDocExtensionConfirm"].InnerText;}	catch	{return "If you change the extension, the file may become unusable.\r\n\r\nAre you sure you want to change it?";}}
			}
			public static String PreventRenameSameAccessLevel	
			{
				get
				{
					try	{return messages["PreventRenameSameAccessLevel"].InnerText;}	catch	{return "An Access Level with the name you specified already exists. Specify a different name.";}}
			}
			public static String RemoveDocTypeConfirm	
			{
				get
				{
					// {0} sits where the association name goes, without quotes.
					try	{return messages["RemoveDocTypeConfirm"].InnerText;}	catch	{return "Are you sure you want to remove {0} association?";}}
			}
			public static String RemoveFileTypeConfirm	
			{
				get
				{
					// Its fallback is identical to RemoveUnsafeExtConfirm's, but the two read
					// separate elements.
					try	{return messages["RemoveFileTypeConfirm"].InnerText;}	catch	{return "Are you sure you want to remove {0} extension?";}}
			}
			public static String RemoveUnsafeExtConfirm	
			{
				get
				{
					// Same fallback as RemoveFileTypeConfirm, but its own element.
					try	{return messages["RemoveUnsafeExtConfirm"].InnerText;}	catch	{return "Are you sure you want to remove {0} extension?";}}
			}
			public static String PreventSourceSameDest	
			{
				get
				{
					try	{return messages["PreventSourceSameDest"].InnerText;}	catch	{return "The destination folder is the same as the source folder";}}
			}
			public static String PreventSourceChildDest	
			{
				get
				{
					try	{return messages["PreventSourceChildDest"].InnerText;}	catch	{return "The destination folder is a subfolder of the source folder";}}
			}
			public static String PreventChangeDocumentType	
			{
				get
				{
					// Long single sentence with no placeholder.
					try	{return messages["PreventChangeDocumentType"].InnerText;}	catch	{return "Unable to add document to the selected folder because your view contains a view by Document Type. Deselect the view by Document type or select the appropriate document type folder before adding document.";}}
			}
			public static String PromptDuplicatedDocumentType	
			{
				get
				{
					// Each of {0} and {1} appears twice, and String.Format fills both occurrences.
					// For example, (".txt", "Text") yields "Extension .txt is already associated
					// with Document Type Text. Do you want to un-associate .txt with Text and
					// create a new Document Type for it?"
					try	{return messages["PromptDuplicatedDocumentType"].InnerText;}	catch	{return "Extension {0} is already associated with Document Type {1}. Do you want to un-associate {0} with {1} and create a new Document Type for it?";}}
			}
			public static String AutoClassifyDocTypePrompt	
			{
				get
				{
					// One quoted argument.
					try	{return messages["AutoClassifyDocTypePrompt"].InnerText;}	catch	{return "Document '{0}' may appear in a different folder to the one selected because your view contains a view by Document Type. Do you want to continue?";}}
			}
			public static String AutoClassifyASPPrompt	
			{
				get
				{
					// Its fallback is word for word the same as AutoClassifyDocTypePrompt's; only
					// the element name differs.
					try	{return messages["AutoClassifyASPPrompt"].InnerText;}	catch	{return "Document '{0}' may appear in a different folder to the one selected because your view contains a view by Document Type. Do you want to continue?";}}
			}
			public static String TwiceOpenPrevent	
			{
				get
				{
					// One quoted argument.
					try	{return messages["TwiceOpenPrevent"].InnerText;}	catch	{return "You have already opened this file with '{0}'";}}
			}
			public static String ExplicitReturnPrevent	
			{
				get
				{
					// One quoted argument, followed by a second sentence.
					try	{return messages["ExplicitReturnPrevent"].InnerText;}	catch	{return "You have opened this file with '{0}'. To return it you must close the associated application first.";}}
			}
			public static String ExplicitRemovePrevent	
			{
				get
				{
					// Same form as ExplicitReturnPrevent, with "remove" instead of "return".
					try	{return messages["ExplicitRemovePrevent"].InnerText;}	catch	{return "You have opened this file with '{0}'. To remove it you must close the associated application first.";}}
			}
			public static String InuseFileReturnPrevent	
			{
				get
				{
					// One quoted argument.
					try	{return messages["InuseFileReturnPrevent"].InnerText;}	catch	{return "'{0}' is currently in use by another process.";}}
			}
			public static String NotExistFileReturnPrevent	
			{
				get
				{
					// One quoted argument, then a question.
					try	{return messages["NotExistFileReturnPrevent"].InnerText;}	catch	{return "'{0}' is not accessible. Do you want to remove document from My Workspace?";}}
			}
			public static String VersionChangeReturnPrompt	
			{
				get
				{
					// One quoted argument followed by two instructions.
					try	{return messages["VersionChangeReturnPrompt"].InnerText;}	catch	{return "'{0}' version has been changed. To save changes as a new document, click Yes. To return as new version anyway, click No.";}}
			}
			public static String NotPossibleReturnPrevent	
			{
				get
				{
					// Two arguments, with {1} set off by blank lines: ("a.doc", "Access denied")
					// puts "Access denied" on its own paragraph between the opening line and the
					// Yes/No instructions.
					try	{return messages["NotPossibleReturnPrevent"].InnerText;}	catch	{return "Cannot return '{0}'.\r\n\r\n{1}\r\n\r\nTo save changes as a new document, click Yes. To remove document from My Workspace, click No.";}}
			}
			public static String AnywayAddConfirm	
			{
				get
				{
					// No placeholder.
					try	{return messages["AnywayAddConfirm"].InnerText;}	catch	{return "Do you want to save it again?";}}
			}
			public static String AnywayDeleteConfirm	
			{
				get
				{
					// One unquoted argument inside a question.
					try	{return messages["AnywayDeleteConfirm"].InnerText;}	catch	{return "Do you want to {0} anyway?";}}
			}
			public static String AnywayCancelRejectConfirm	
			{
				get
				{
					// One unquoted argument.
					try	{return messages["AnywayCancelRejectConfirm"].InnerText;}	catch	{return "Do you want to remove from {0} anyway?";}}
			}
			public static String InprocessDocument	
			{
				get
				{
					// One quoted argument.
					try	{return messages["InprocessDocument"].InnerText;}	catch	{return "'{0}' already in process by another operation";}}
			}
			public static String NoProcessFileReturnConfirm	
			{
				get
				{
					// One quoted argument.
					try	{return messages["NoProcessFileReturnConfirm"].InnerText;}	catch	{return "The associated application is not accessible. Do you want remove '{0}' from My Workspace?"; }}
			}
			public static String SingleItemConfirmPostfix	
			{
				get
				{
					// Wraps one argument in single quotes: String.Format(text, "a.doc") gives
					// "'a.doc'".
					try	{return messages["SingleItemConfirmPostfix"].InnerText;}	catch	{return "'{0}'";}}
			}
			public static String MultipleItemsConfirmPostfix	
			{
				get
				{
					// Count plus noun: String.Format(text, 3) gives "3 items".
					try	{return messages["MultipleItemsConfirmPostfix"].InnerText;}	catch	{return "{0} items";}}
			}
			public static String FolderConfirmPostfix	
			{
				get
				{
					// One quoted folder name plus a trailing phrase: String.Format(text, "Docs")
					// gives "'Docs' folder and all its contents".
					try	{return messages["FolderConfirmPostfix"].InnerText;}	catch	{return "'{0}' folder and all its contents";}}
			}
			public static String ShredConfirm	
			{
				get
				{
					// {0} is inserted with no quotes of its own, so any quoting must already be in
					// the argument.
					try	{return messages["ShredConfirm"].InnerText;}	catch	{return "Are you sure you want to remove {0}?";}}
			}
			public static String SendToShredderConfirm	
			{
				get
				{
					// Same unquoted {0} form as ShredConfirm.
					try	{return messages["SendToShredderConfirm"].InnerText;}	catch	{return "Are you sure you want to send {0} to the Shredder?";}}
			}
			public static String EmptyShredderConfirm	
			{
				get
				{
					// No placeholder.
					try	{return messages["EmptyShredderConfirm"].InnerText;}	catch	{return "Are you sure you want to empty the Shredder?";}}
			}
			public static String RemovePeerConfirm	
			{
				get
				{
					// Same fallback sentence as ShredConfirm, but its own element.
					try	{return messages["RemovePeerConfirm"].InnerText;}	catch	{return "Are you sure you want to remove {0}?";}}
			}
			public static String RemoveDocumentSpaceConfirm	
			{
				get
				{
					// Same fallback sentence as ShredConfirm.
					try	{return messages["RemoveDocumentSpaceConfirm"].InnerText;}	catch	{return "Are you sure you want to remove {0}?";}}
			}
			public static String RemoveDocumentSpaceConfirm2	
			{
				get
				{
					// A stronger repeat of RemoveDocumentSpaceConfirm, with one unquoted argument.
					try	{return messages["RemoveDocumentSpaceConfirm2"].InnerText;}	catch	{return "Are you really sure you want to remove {0} and all contents?";}}
			}
			public static String RemoveFromFavoritesConfirm	
			{
				get
				{
					// One unquoted argument.
					try	{return messages["RemoveFromFavoritesConfirm"].InnerText;}	catch	{return "Are you sure you want to remove {0} from Favorites?";}}
			}
			public static String RemoveFromTemplatesConfirm	
			{
				get
				{
					// One unquoted argument.
					try	{return messages["RemoveFromTemplatesConfirm"].InnerText;}	catch	{return "Are you sure you want to remove {0} from Templates?";}}
			}
			public static String WipeConfirm	
			{
				get
				{
					// One unquoted argument in the singular.
					try	{return messages["WipeConfirm"].InnerText;}	catch	{return "Are you sure you want to remove the classification {0}?";}}
			}
			public static String WipesConfirm	
			{
				get
				{
					// Plural form: String.Format(text, 5) gives "Are you sure you want to remove 5
					// classifications?"
					try	{return messages["WipesConfirm"].InnerText;}	catch	{return "Are you sure you want to remove {0} classifications?";}}
			}
			public static String WipeConfirm2	
			{
				get
				{
					// Takes a count of documents as {0}.
					try	{return messages["WipeConfirm2"].InnerText;}	catch	{return "Classification will be removed from {0} documents. Do you want continue?";}}
			}
			public static String CancelConfirm	
			{
				get
				{
					// One unquoted argument.
					try	{return messages["CancelConfirm"].InnerText;}	catch	{return "Are you sure you want to cancel {0}?";}}
			}
			public static String RejectConfirm	
			{
				get
				{
					// One unquoted argument.
					try	{return messages["RejectConfirm"].InnerText;}	catch	{return "Are you sure you want to reject {0}?";}}
			}
			public static String CancelFinalizeConfirm	
			{
				get
				{
					// One unquoted argument.
					try	{return messages["CancelFinalizeConfirm"].InnerText;}	catch	{return "Are you sure you want to cancel finalize {0}?";}}
			}
			public static String UndoCheckoutConfirm	
			{
				get
				{
					// One unquoted argument.
					try	{return messages["UndoCheckoutConfirm"].InnerText;}	catch	{return "Are you sure you want to undo checkout {0}?";}}
			}
			public static String DeleteVersionConfirm	
			{
				get
				{
					// No placeholder; "(s)" covers one or more versions.
					try	{return messages["DeleteVersionConfirm"].InnerText;}	catch	{return "Are you sure you want to remove version(s) permanently?";}}
			}
			public static String InvalidCharInFileName	
			{
				get
				{
					// Ends in a colon and lists no characters itself.
					try	{return messages["InvalidCharInFileName"].InnerText;}	catch	{return "A filename cannot contain any of the following characters:";}}
			}
			public static String NotSupport	
			{
				get
				{
					// No placeholder.
					try	{return messages["NotSupport"].InnerText;}	catch	{return "Feature not supported in this version of LansaRel";}}
			}
			public static String AlreadyInWorkspase	
			{
				get
				{
					// The element name is spelled AlreadyInWorkspase. One quoted argument.
					try	{return messages["AlreadyInWorkspase"].InnerText;}	catch	{return "'{0}' is already in your Workspace.";}}
			}
			public static String OpenFromWorkspaseConfirm	
			{
				get
				{
					// The element name is spelled OpenFromWorkspaseConfirm. No placeholder.
					try	{return messages["OpenFromWorkspaseConfirm"].InnerText;}	catch	{return "Do you want to open it from your Workspace?";}}
			}
			public static String AlreadyCheckedOut	
			{
				get
				{
					// Two quoted arguments: ("a.doc", "user1") gives "'a.doc' has already been
					// checked out by 'user1'."
					try	{return messages["AlreadyCheckedOut"].InnerText;}	catch	{return "'{0}' has already been checked out by '{1}'.";}}
			}
			public static String OpenReadOnlyCopyConfirm	
			{
				get
				{
					// No placeholder.
					try	{return messages["OpenReadOnlyCopyConfirm"].InnerText;}	catch	{return "Do you want to open a Read Only copy?"; }}
			}
			public static String FileNoInWorkspace	
			{
				get
				{
					// No placeholder; the sentence begins with "However".
					try	{return messages["FileNoInWorkspace"].InnerText;}	catch	{return "However its physical file doesn't exist, please return the document from your Workspace and try again.";}}
			}
			public static String CheckedOutHelpText	
			{
				get
				{
					// Begins with a space so it can follow other text directly:
					// String.Format(text, "user1") gives " by user1".
					try	{return messages["CheckedOutHelpText"].InnerText;}	catch	{return " by {0}"; }}
			}
			public static String VersionListHelpText	
			{
				get
				{
					// Begins with a space and takes two arguments, user then time: ("user1",
					// "10:00") gives " by user1 at 10:00".
					try	{return messages["VersionListHelpText"].InnerText;}	catch	{return " by {0} at {1}"; }}
			}
			public static String PeerAlreadyAdded	
			{
				get
				{
					// One quoted argument.
					try	{return messages["PeerAlreadyAdded"].InnerText;}	catch	{return "'{0}' already exists as a LansaRel Network Peer"; }}
			}
			public static String NoSearchResult	
			{
				get
				{
					// No placeholder.
					try	{return messages["NoSearchResult"].InnerText;}	catch	{return "Search has found no results"; }}
			}
			public static String SearchCriteria	
			{
				get
				{
					try	{return messages["SearchCriteria"].InnerText;}	catch	{return "Enter your search criteria to begin.";}}
			}
			public static String Searching	
			{
				get
				{
					try	{return messages["Searching"].InnerText;}	catch	{return "Searching...";}}
			}
			public static String SearchIsUnAvailable	
			{
				get
				{
					// No placeholder.
					try	{return messages["SearchIsUnAvailable"].InnerText;}	catch	{return "Search folder is unavailable";}}
			}
			public static String EmptyNamePropmt	
			{
				get
				{
					// The element name is spelled EmptyNamePropmt.
					try	{return messages["EmptyNamePropmt"].InnerText;}	catch	{return "You must enter a name.";}}
			}
			public static String SameAsNamePropmt	
			{
				get
				{
					// The element name is spelled SameAsNamePropmt.
					try	{return messages["SameAsNamePropmt"].InnerText;}	catch	{return "Source and destination names are the same.";}}
			}
			public static String FolderNoAccessible	
			{
				get
				{
					try	{return messages["FolderNoAccessible"].InnerText;}	catch	{return "Folder is not accessible";}}
			}
			public static String PreventMigrateSameProp	
			{
				get
				{
					// Long sentence with no placeholder.
					try	{return messages["PreventMigrateSameProp"].InnerText;}	catch	{return "A property with the name you specified already exists. The specified static folder can be kept either as it is or it can be migrated a property value.";}}
			}
			public static String FolderValueMigrated	
			{
				get
				{
					// One quoted argument.
					try	{return messages["FolderValueMigrated"].InnerText;}	catch	{return "'{0}' and its content have been successfully migrated to a virtual folder.";}}
			}
			public static String FoldersValueMigrated	
			{
				get
				{
					// Count as {0}.
					try	{return messages["FoldersValueMigrated"].InnerText;}	catch	{return "{0} static folders and their contents have been successfully migrated to a virtual folder.";}}
			}
			public static String FolderNameMigrated	
			{
				get
				{
					// Two quoted arguments: the property name first, then the schema name.
					try	{return messages["FolderNameMigrated"].InnerText;}	catch	{return "The '{0}' property has been successfully added to '{1}' schema.";}}
			}
			public static String FoldersNameMigrated	
			{
				get
				{
					// Count first, then a quoted schema name.
					try	{return messages["FoldersNameMigrated"].InnerText;}	catch	{return "{0} properties has been successfully added to '{1}' schema.";}}
			}
			public static String ViewMigrated	
			{
				get
				{
					// One quoted argument.
					try	{return messages["ViewMigrated"].InnerText;}	catch	{return "You can select view by '{0}' to view this virtual folder.";}}
			}
			public static String OpenRunPrevent	
			{
				get
				{
					try	{return messages["OpenRunPrevent"].InnerText;}	catch	{return "Open/run is disabled for this Document Type.";}}
			}
			public static String OpenRunPrompt	
			{
				get
				{
					// One quoted argument.
					try	{return messages["OpenRunPrompt"].InnerText;}	catch	{return "Are you sure you want to open '{0}'?";}}
			}
			public static String OpenCannotBePerformed	
			{
				get
				{
					// No placeholder.
					try	{return messages["OpenCannotBePerformed"].InnerText;}	catch	{return "The command cannot be performed because a dialog box is open.";}}
			}
			public static String ImagingDeviceError	
			{
				get
				{
					try	{return messages["ImagingDeviceError"].InnerText;}	catch	{return "Cannot connect to imaging device.";}}
			}
			public static String DefaultSpaceNotAvailable	
			{
				get
				{
					// No placeholder.
					try	{return messages["DefaultSpaceNotAvailable"].InnerText;}	catch	{return "Default space is not available.";}}
			}
			public static String RemoveVersionConfirm	
			{
				get
				{
					// One quoted argument.
					try	{return messages["RemoveVersionConfirm"].InnerText;}	catch	{return "Are you sure you want to remove version '{0}'?";}}
			}
			public static String RemoveVersionsConfirm	
			{
				get
				{
					// Count as {0}.
					try	{return messages["RemoveVersionsConfirm"].InnerText;}	catch	{return "Are you sure you want to remove {0} versions?";}}
			}
			public static String RemoveAllMinorConfirm	
			{
				get
				{
					try	{return messages["RemoveAllMinorConfirm"].InnerText;}	catch	{return "Are you sure you want to remove all minor versions?";}}
			}
			public static String RemoveAllPreviousConfirm	
			{
				get
				{
					try	{return messages["RemoveAllPreviousConfirm"].InnerText;}	catch	{return "Are you sure you want to remove all previous versions?";}}
			}
			public static String EnterValidExpiryDate	
			{
				get
				{
					try	{return messages["EnterValidExpiryDate"].InnerText;}	catch	{return "Please select a valid expiry date.";}}
			}
			public static String NoItemsToView	
			{
				get
				{
					// No placeholder.
					try	{return messages["NoItemsToView"].InnerText;}	catch	{return "There are no items to show in this view.";}}
			}
			public static String SendTooManyDocuments	
			{
				get
				{
					// No placeholder.
					try	{return messages["SendTooManyDocuments"].InnerText;}	catch	{return "Too many documents selected. Please select fewer documents and try again.";}}
			}
			public static String SendIncorrectCommandFormat	
			{
				get
				{
					try	{return messages["SendIncorrectCommandFormat"].InnerText;}	catch	{return "Incorrect command format.";}}
			}
			public static String SendCannotFindPath	
			{
				get
				{
					// One quoted argument.
					try	{return messages["SendCannotFindPath"].InnerText;}	catch	{return "System cannot find '{0}'.";}}
			}
			public static String ShortcutRemoteSpaceGetFail	
			{
				get
				{
					// One quoted argument, followed by a fixed clause.
					try	{return messages["ShortcutRemoteSpaceGetFail"].InnerText;}	catch	{return "The shortcut refers to '{0}' remote space that is not in your remote spaces.";}}
			}
			public static String ShortcutSpaceAddConfirm	
			{
				get
				{
					// A question with no placeholder.
					try	{return messages["ShortcutSpaceAddConfirm"].InnerText;}	catch	{return "Do you want to add it as a new space now?";}}
			}
			public static String ShortcutLocalSpaceGetFail	
			{
				get
				{
					// One quoted argument.
					try	{return messages["ShortcutLocalSpaceGetFail"].InnerText;}	catch	{return "The shortcut refers to '{0}' local space that is not exist in your local spaces.";}}
			}
			public static String StopPublishConfirm	
			{
				get
				{
					// One quoted argument.
					try	{return messages["StopPublishConfirm"].InnerText;}	catch	{return "Are you sure you want to stop publishing of '{0}' from this publish list?";}}
			}
			public static String RepublishConfirm	
			{
				get
				{
					// One quoted argument.
					try	{return messages["RepublishConfirm"].InnerText;}	catch	{return "Are you sure you want to republish '{0}' to this publish list?";}}
			}
			public static String StopPublishConfirm2	
			{
				get
				{
					// Plural form with no placeholder, unlike StopPublishConfirm.
					try	{return messages["StopPublishConfirm2"].InnerText;}	catch	{return "Are you sure you want to stop publishing of selected item(s)?";}}
			}
			public static String RepublishConfirm2	
			{
				get
				{
					// Plural form with no placeholder.
					try	{return messages["RepublishConfirm2"].InnerText;}	catch	{return "Are you sure you want to republish selected item(s)?";}}
			}
		}

		/// <summary>
		/// Captions for the transfer progress dialog, read from the ProgressDialog section.
		/// </summary>
		public class ProgressDialog
		{
			public static String Title	
			{
				get
				{
					// The fallback ends in an ellipsis.
					try	{return progressDialog["Title"].InnerText;}	catch	{return "Transferring...";}}
			}
			public static String PreparingTo	
			{
				get
				{
					// Has no trailing space of its own.
					try	{return progressDialog["PreparingTo"].InnerText;}	catch	{return "Preparing to";}}
			}
			public static String From	
			{
				get
				{
					try	{return progressDialog["From"].InnerText;}	catch	{return "From";}}
			}
			public static String To
			{
				get
				{
					// The element is named To, and the fallback is lower-case "to".
					try	{return progressDialog["To"].InnerText;}	catch	{return "to";}}
			}
			public static String SecondsRemaining	
			{
				get
				{
					// String.Format(text, 12) gives "12 Seconds Remaining".
					try	{return progressDialog["SecondsRemaining"].InnerText;}	catch	{return "{0} Seconds Remaining";}}
			}
			public static String MinutesRemaining	
			{
				get
				{
					// String.Format(text, 3) gives "3 Minutes Remaining".
					try	{return progressDialog["MinutesRemaining"].InnerText;}	catch	{return "{0} Minutes Remaining";}}
			}
		}
		/// <summary>
		/// Captions and prompts for adding a network peer, from the AddPeerDialog section.
		/// Internal, so only code in the same assembly can read them.
		/// </summary>
		internal class AddPeerDialog
		{
			public static String Title	
			{
				get
				{
					try	{return addPeerDialog["Title"].InnerText;}	catch	{return "Add LansaRel Network Peer";}}
			}
			public static String AttempToConnect	
			{
				get
				{
					// One argument, then an ellipsis: String.Format(text, "peerA") gives
					// "Attempting to connect to peerA...".
					try	{return addPeerDialog["AttempToConnect"].InnerText;}	catch	{return "Attempting to connect to {0}...";}}
			}
			public static String Description	
			{
				get
				{
					// Long sentence with no placeholder.
					try	{return addPeerDialog["Description"].InnerText;}	catch	{return "Please select a LansaRel Network Peer. You can enter an alternative name as the Display Name if you wish.";}}
			}
			public static String PeerIP	
			{
				get
				{
					// The element is named PeerIP, but the fallback reads "LansaRel Network
					// &Peer:".
					try	{return addPeerDialog["PeerIP"].InnerText;}	catch	{return "LansaRel Network &Peer:";}}
			}
			public static String PeerName	
			{
				get
				{
					// The element is named PeerName, but the fallback reads "Display &Name:".
					try	{return addPeerDialog["PeerName"].InnerText;}	catch	{return "Display &Name:";}}
			}
			public static String Reconnect	
			{
				get
				{
					// &Reconnect at logon keys on R.
					try	{return addPeerDialog["Reconnect"].InnerText;}	catch	{return "&Reconnect at logon";}}
			}
			public static String Connect	
			{
				get
				{
					// Ends in a space, which XmlDocument keeps because the text node has other
					// characters.
					try	{return addPeerDialog["Connect"].InnerText;}	catch	{return "Connect using a ";}}
			}
			public static String DiffrentUserName	
			{
				get
				{
					// The element name is spelled DiffrentUserName.
					try	{return addPeerDialog["DiffrentUserName"].InnerText;}	catch	{return "different user name";}}
			}
			public static String CurrentUser	
			{
				get
				{
					try	{return addPeerDialog["CurrentUser"].InnerText;}	catch	{return "Current user";}}
			}
			
			public static String SameAsSpacesPrevent
			{
				get
				{
					// No placeholder.
					try	{return addPeerDialog["SameAsSpacesPrevent"].InnerText;}	catch	{return "This name already exists. Please specify a new name.";}}
			}
			public static String InvalidUrl
			{
				get
				{
					// No placeholder.
					try	{return addPeerDialog["InvalidUrl"].InnerText;}	catch	{return "The specified Url is invalid or incorrect.";}}
			}
			public static String InvalidCharInPeerName
			{
				get
				{
					// One quoted argument.
					try	{return addPeerDialog["InvalidCharInPeerName"].InnerText;}	catch	{return "You have used invalid characters in '{0}' , please re-enter the LansaRel Network Peer name";}}
			}
			public static String LongComputerName
			{
				get
				{
					// Takes a number as {0}: String.Format(text, 15) gives "Computer name has a
					// maximum length of 15 characters."
					try	{return addPeerDialog["LongComputerName"].InnerText;}	catch	{return "Computer name has a maximum length of {0} characters.";}}
			}
			public static String ForceAddPeerConfirm
			{
				get
				{
					// No placeholder.
					try	{return addPeerDialog["ForceAddPeerConfirm"].InnerText;}	catch	{return "Would you like to add the Network Peer anyway?";}}
			}
			public static String PreventDuplicateDocumentSpace
			{
				get
				{
					// The element read is Step1PreventDuplicateDocumentSpace, not
					// PreventDuplicateDocumentSpace, so the XML entry must carry the Step1 prefix.
					try	{return addPeerDialog["Step1PreventDuplicateDocumentSpace"].InnerText;}	catch	{return "A Document Space with the name you specified already exists. Specify a different name.";}}
			}
		}
		/// <summary>
		/// Captions for the credentials prompt, from the UserPassDialog section, plus
		/// ValidUsernamePrompt, which reads the AddPeerDialog section.
		/// </summary>
		internal class UserPassDialog
		{
			public static String Title1	
			{
				get
				{
					// The ellipsis is part of the fallback.
					try	{return userPassDialog["Title1"].InnerText;}	catch	{return "Connect As...";}}
			}
			public static String Title2	
			{
				get
				{
					// Ends without a trailing space or colon.
					try	{return userPassDialog["Title2"].InnerText;}	catch	{return "Connect to";}}
			}
			public static String Description1	
			{
				get
				{
					// One argument, the default account name.
					try	{return userPassDialog["Description1"].InnerText;}	catch	{return "By default, you will connect to the network peer as {0}. To connect as another user, enter their user name and password below.";}}
			}
			public static String Description2	
			{
				get
				{
					try	{return userPassDialog["Description2"].InnerText;}	catch	{return "Connecting to";}}
			}
			public static String UserName	
			{
				get
				{
					// &User name: keys on U.
					try	{return userPassDialog["UserName"].InnerText;}	catch	{return "&User name:";}}
			}
			public static String Password	
			{
				get
				{
					// &Password: keys on P.
					try	{return userPassDialog["Password"].InnerText;}	catch	{return "&Password:";}}
			}
			public static String RememberPassword	
			{
				get
				{
					// &Remember my password keys on R.
					try	{return userPassDialog["RememberPassword"].InnerText;}	catch	{return "&Remember my password";}}
			}
			
			public static String ValidUsernamePrompt
			{
				get
				{
					// Reads the AddPeerDialog section, not UserPassDialog, so the translated text
					// belongs under AddPeerDialog in the XML. In the fallback, "\n" breaks the
					// lines and "\\" yields a single backslash.
					try	{return addPeerDialog["ValidUsernamePrompt"].InnerText;}	catch	{return "Please enter a valid username. \nExamples:\nUser Name\nusername@domain\nDOMAIN\\username";}
				}
			}
		}
		/// <summary>
		/// Captions for the General tab with product and licence details, from the GeneralDialog
		/// section.
		/// </summary>
		internal class GeneralDialog
		{
			public static String Title	
			{
				get
				{
					try	{return generalDialog["Title"].InnerText;}	catch	{return "General";}}
			}
			public static String ProductName	
			{
				get
				{
					// Two arguments, the second in parentheses: String.Format(text, "A", "B")
					// gives "A (B)".
					try	{return generalDialog["ProductName"].InnerText;}	catch	{return "{0} ({1})";}}
			}
			public static String Licensed	
			{
				get
				{
					// Ends in a colon, with no placeholder.
					try	{return generalDialog["Licensed"].InnerText;}	catch	{return "This product is licensed to:";}}
			}
			public static String EvaluationExpiryDate	
			{
				get
				{
					// Two arguments, a day count and then a date text: (5, "date") gives "Your
					// LansaRel evaluation period will expire in 5 days (date)".
					try	{return generalDialog["EvaluationExpiryDate"].InnerText;}	catch	{return "Your LansaRel evaluation period will expire in {0} days ({1})";}}
			}
			public static String LicenseExpiryDate	
			{
				get
				{
					// Same day-count and date form as EvaluationExpiryDate.
					try	{return generalDialog["LicenseExpiryDate"].InnerText;}	catch	{return "Your annual license for LansaRel will expire in {0} days ({1})";}}
			}
			public static String LansaRelExpired	
			{
				get
				{
					try	{return generalDialog["LansaRelExpired"].InnerText;}	catch	{return "LansaRel license has expired.";}}
			}
			public static String Register	
			{
				get
				{
					// &Registration keys on R.
					try	{return generalDialog["Register"].InnerText;}	catch	{return "&Registration";}}
			}
			public static String ProdID	
			{
				get
				{
					// Ends in a space.
					try	{return generalDialog["ProdID"].InnerText;}	catch	{return "Product ID: ";}}
			}
			public static String Warning	
			{
				get
				{
					try	{return generalDialog["Warning"].InnerText;}	catch	{return "Warning: This computer program is protected by copyright laws. Duplication and redistribution of this program or any parts of this program is strictly prohibited and may result in severe civil and criminal penalties, and will be prosecuted.";}}
			}
			public static String CheckForUpdates	
			{
				get
				{
					// Ends in an ellipsis and has no access key.
					try	{return generalDialog["CheckForUpdates"].InnerText;}	catch	{return "Check for Updates...";}}
			}
		}
		/// <summary>
		/// Captions for the Options dialog, from the OptionsDialog section.
		/// </summary>
		internal class OptionsDialog
		{
			public static String Title	
			{
				get
				{
					try	{return optionsDialog["Title"].InnerText;}	catch	{return "Options";}}
			}
			public static String MainLayoutSettings	
			{
				get
				{
					// &Main layout settings: keys on M.
					try	{return optionsDialog["MainLayoutSettings"].InnerText;}	catch	{return "&Main layout settings:";}}
			}
			public static String AdvancedSettings	
			{
				get
				{
					// Ad&vanced settings: keys on v.
					try	{return optionsDialog["AdvancedSettings"].InnerText;}	catch	{return "Ad&vanced settings:";}}
			}
			public static String ShowGhostFolders	
			{
				get
				{
					try	{return optionsDialog["ShowGhostFolders"].InnerText;}	catch	{return "Display ghost folders";}}
			}
			public static String ShowFiles	
			{
				get
				{
					try	{return optionsDialog["ShowFiles"].InnerText;}	catch	{return "Display unclassified documents";}}
			}
			public static String ShowFullPathInViewByBar	
			{
				get
				{
					try	{return optionsDialog["ShowFullPathInViewByBar"].InnerText;}	catch	{return "Display the full path in the Retrieval bar";}}
			}
			public static String ShowRemotePeersUnderRoot	
			{
				get
				{
					try	{return optionsDialog["ShowRemotePeersUnderRoot"].InnerText;}	catch	{return "Display Network Peers under LansaRel root";}}
			}
			public static String ShowHint	
			{
				get
				{
					try	{return optionsDialog["ShowHint"].InnerText;}	catch	{return "Display hint for items";}}
			}
			public static String DisplayPreview	
			{
				get
				{
					try	{return optionsDialog["DisplayPreview"].InnerText;}	catch	{return "Display record preview pane automatically";}}
			}
			public static String ReturnConfirm	
			{
				get
				{
					try	{return optionsDialog["ReturnConfirm"].InnerText;}	catch	{return "Prompt to return open documents";}}
			}
			public static String FinalizeConfirm	
			{
				get
				{
					try	{return optionsDialog["FinalizeConfirm"].InnerText;}	catch	{return "Prompt to enter comment and finalize documents";}}
			}
			public static String ReadOnlyConfirm	
			{
				get
				{
					try	{return optionsDialog["ReadOnlyConfirm"].InnerText;}	catch	{return "Prompt when sending via network peer or email";}}
			}
			public static String PackageConfirm	
			{
				get
				{
					try	{return optionsDialog["PackageConfirm"].InnerText;}	catch	{return "Prompt to package send documents";}}
			}
			public static String CheckoutConfirm	
			{
				get
				{
					try	{return optionsDialog["CheckoutConfirm"].InnerText;}	catch	{return "Prompt to checkout and send documents";}}
			}
			public static String AddDuplicateEmailConfirm	
			{
				get
				{
					try	{return optionsDialog["AddDuplicateEmailConfirm"].InnerText;}	catch	{return "Prompt when identified emails are added";}}
			}
			public static String AutoClassifyConfirm	
			{
				get
				{
					try	{return optionsDialog["AutoClassifyConfirm"].InnerText;}	catch	{return "Prompt auto classify";}}
			}
			public static String NewDocumentInheritMyAccessLevel	
			{
				get
				{
					try	{return optionsDialog["NewDocumentInheritMyAccessLevel"].InnerText;}	catch	{return "Classify newly added documents according to my Access Level";}}
			}
			public static String StopAutoViewByMinReached	
			{
				get
				{
					// One number as {0}: String.Format(text, 500) gives "Stop automatic view by
					// when 500 documents reached".
					try	{return optionsDialog["StopAutoViewByMinReached"].InnerText;}	catch	{return "Stop automatic view by when {0} documents reached";}}
			}
		}
		/// <summary>
		/// Captions for the Alerts dialog, from the AlertsDialog section.
		/// </summary>
		internal class AlertsDialog
		{
			public static String Title	
			{
				get
				{
					try	{return alertsDialog["Title"].InnerText;}	catch	{return "Alerts";}}
			}
			public static String Status	
			{
				get
				{
					try	{return alertsDialog["Status"].InnerText;}	catch	{return "Status:";}}
			}
			public static String Started	
			{
				get
				{
					try	{return alertsDialog["Started"].InnerText;}	catch	{return "Started";}}
			}
			public static String Stopped	
			{
				get
				{
					try	{return alertsDialog["Stopped"].InnerText;}	catch	{return "Stopped";}}
			}
			public static String Start	
			{
				get
				{
					// &Start keys on S, and Stop uses S&top, so each button keeps its own access
					// key.
					try	{return alertsDialog["Start"].InnerText;}	catch	{return "&Start";}}
			}
			public static String Stop	
			{
				get
				{
					try	{return alertsDialog["Stop"].InnerText;}	catch	{return "S&top";}}
			}
			public static String ShowAlerts	
			{
				get
				{
					// Show &alerts keys on a.
					try	{return alertsDialog["ShowAlerts"].InnerText;}	catch	{return "Show &alerts";}}
			}
			public static String ShowReceiveAlert	
			{
				get
				{
					try	{return alertsDialog["ShowReceiveAlert"].InnerText;}	catch	{return "Display an alert when a document is &received";}}
			}
			public static String ShowSendAlert	
			{
				get
				{
					try	{return alertsDialog["ShowSendAlert"].InnerText;}	catch	{return "Display an alert when a document is s&ent";}}
			}
			public static String Settings	
			{
				get
				{
					try	{return alertsDialog["Settings"].InnerText;}	catch	{return "Settings";}}
			}
			public static String ShowHideTime	
			{
				get
				{
					// Sho&w/Hide alerts in: keys on w.
					try	{return alertsDialog["ShowHideTime"].InnerText;}	catch	{return "Sho&w/Hide alerts in:";}}
			}
			public static String StayTime	
			{
				get
				{
					// Dis&play alerts for: keys on p.
					try	{return alertsDialog["StayTime"].InnerText;}	catch	{return "Dis&play alerts for:";}}
			}
			public static String StayOnMouse	
			{
				get
				{
					// &Keep visible while mouse is over alert keys on K.
					try	{return alertsDialog["StayOnMouse"].InnerText;}	catch	{return "&Keep visible while mouse is over alert";}}
			}
			public static String MiliSecond	
			{
				get
				{
					// The element name is spelled MiliSecond.
					try	{return alertsDialog["MiliSecond"].InnerText;}	catch	{return "(ms)";}}
			}
			public static String StartError	
			{
				get
				{
					// No placeholder.
					try	{return alertsDialog["StartError"].InnerText;}	catch	{return "Cannot start alert service.";}}
			}
			public static String StopError	
			{
				get
				{
					try	{return alertsDialog["StopError"].InnerText;}	catch	{return "Cannot stop alert service.";}}
			}
		}
		/// <summary>
		/// Tab names, labels and prompts for the Properties sheet, from the PropertiesDialog
		/// section. InsertField is the exception and reads the Labels section.
		/// </summary>
		internal class PropertiesDialog
		{
			public static String Properties	
			{
				get
				{
					try	{return propertiesDialog["Properties"].InnerText;}	catch	{return "Properties";}}
			}
			public static String InsertField	
			{
				get
				{
					// Reads the Labels section, not PropertiesDialog, so its XML entry belongs
					// under Labels.
					try	{return labels["InsertField"].InnerText;}	catch	{return "Insert Field";}}
			}
			public static String General	
			{
				get
				{
					try	{return propertiesDialog["General"].InnerText;}	catch	{return "General";}}
			}
			public static String Options	
			{
				get
				{
					try	{return propertiesDialog["Options"].InnerText;}	catch	{return "Options";}}
			}
			public static String History	
			{
				get
				{
					try	{return propertiesDialog["History"].InnerText;}	catch	{return "History";}}
			}
			public static String Security	
			{
				get
				{
					try	{return propertiesDialog["Security"].InnerText;}	catch	{return "Security";}}
			}
			public static String Audit	
			{
				get
				{
					// The element is named Audit, but the fallback reads "Auditing".
					try	{return propertiesDialog["Audit"].InnerText;}	catch	{return "Auditing";}}
			}
			public static String Publish	
			{
				get
				{
					try	{return propertiesDialog["Publish"].InnerText;}	catch	{return "Publish";}}
			}
			public static String LansaRel	
			{
				get
				{
					try	{return propertiesDialog["LansaRel"].InnerText;}	catch	{return "LansaRel";}}
			}
			public static String Type	
			{
				get
				{
					// Ends with a colon and a space; the value keeps the space when it is followed
					// by other characters in the same text node.
					try	{return propertiesDialog["Type"].InnerText;}	catch	{return "Type: ";}}
			}
			public static String Description	
			{
				get
				{
					// &Description: keys on D and has a trailing space.
					try	{return propertiesDialog["Description"].InnerText;}	catch	{return "&Description: ";}}
			}
			public static String AllOfType	
			{
				get
				{
					// Ends with a space.
					try	{return propertiesDialog["AllOfType"].InnerText;}	catch	{return "All of type ";}}
			}
			public static String MultipleTypes	
			{
				get
				{
					try	{return propertiesDialog["MultipleTypes"].InnerText;}	catch	{return "Multiple Types";}}
			}
			public static String MultipleValues	
			{
				get
				{
					// The parentheses are part of the value.
					try	{return propertiesDialog["MultipleValues"].InnerText;}	catch	{return "(multiple values)";}}
			}
			public static String Location	
			{
				get
				{
					try	{return propertiesDialog["Location"].InnerText;}	catch	{return "Location: ";}}
			}
			public static String AllIn	
			{
				get
				{
					// Ends with a space.
					try	{return propertiesDialog["AllIn"].InnerText;}	catch	{return "All in ";}}
			}
			public static String Size	
			{
				get
				{
					try	{return propertiesDialog["Size"].InnerText;}	catch	{return "Size: ";}}
			}
			public static String TotalSize	
			{
				get
				{
					try	{return propertiesDialog["TotalSize"].InnerText;}	catch	{return "Total Size: ";}}
			}
			public static String Privileges	
			{
				get
				{
					try	{return propertiesDialog["Privileges"].InnerText;}	catch	{return "Privileges: ";}}
			}
			public static String VirtualFolderPath	
			{
				get
				{
					// The element is named VirtualFolderPath, but the fallback reads "&View Folder
					// Selection:".
					try	{return propertiesDialog["VirtualFolderPath"].InnerText;}	catch	{return "&View Folder Selection:";}}
			}
			public static String DocumentType	
			{
				get
				{
					try	{return propertiesDialog["DocumentType"].InnerText;}	catch	{return "Document Type: ";}}
			}
			public static String Versions	
			{
				get
				{
					try	{return propertiesDialog["Versions"].InnerText;}	catch	{return "Versions: ";}}
			}
			public static String Contains	
			{
				get
				{
					try	{return propertiesDialog["Contains"].InnerText;}	catch	{return "Contains: ";}}
			}
			public static String ContainsFilesPostfix	
			{
				get
				{
					// A single word with no leading space.
					try	{return propertiesDialog["ContainsFilesPostfix"].InnerText;}	catch	{return "Files";}}
			}
			public static String ContainsPeersPostfix	
			{
				get
				{
					try	{return propertiesDialog["ContainsPeersPostfix"].InnerText;}	catch	{return "Peers";}}
			}
			public static String ValueOf	
			{
				get
				{
					try	{return propertiesDialog["ValueOf"].InnerText;}	catch	{return "Value of: ";}}
			}
			public static String Version	
			{
				get
				{
					try	{return propertiesDialog["Version"].InnerText;}	catch	{return "Version: ";}}
			}
			public static String TypeOfFile	
			{
				get
				{
					try	{return propertiesDialog["TypeOfFile"].InnerText;}	catch	{return "Type of file:";}}
			}
			public static String OpensWith	
			{
				get
				{
					try	{return propertiesDialog["OpensWith"].InnerText;}	catch	{return "Opens with:";}}
			}
			public static String Created	
			{
				get
				{
					try	{return propertiesDialog["Created"].InnerText;}	catch	{return "Created:";}}
			}
			public static String Modified	
			{
				get
				{
					try	{return propertiesDialog["Modified"].InnerText;}	catch	{return "Modified:";}}
			}
			public static String Accessed	
			{
				get
				{
					try	{return propertiesDialog["Accessed"].InnerText;}	catch	{return "Accessed:";}}
			}
			public static String AccessLevel	
			{
				get
				{
					try	{return propertiesDialog["AccessLevel"].InnerText;}	catch	{return "Access Level:";}}
			}
			public static String IntraySecurity	
			{
				get
				{
					// The element is named IntraySecurity, but the fallback is just "Security".
					try	{return propertiesDialog["IntraySecurity"].InnerText;}	catch	{return "Security";}}
			}
			public static String UnsafeExts	
			{
				get
				{
					// Unsafe file &types: keys on t.
					try	{return propertiesDialog["UnsafeExts"].InnerText;}	catch	{return "Unsafe file &types:";}}
			}
			public static String AutoReject	
			{
				get
				{
					// Auto re&ject keys on j.
					try	{return propertiesDialog["AutoReject"].InnerText;}	catch	{return "Auto re&ject";}}
			}
			public static String Extensions	
			{
				get
				{
					try	{return propertiesDialog["Extensions"].InnerText;}	catch	{return "Extensions";}}
			}
			public static String FileTypes	
			{
				get
				{
					try	{return propertiesDialog["FileTypes"].InnerText;}	catch	{return "File Types";}}
			}
			public static String FetchingOptions	
			{
				get
				{
					try	{return propertiesDialog["FetchingOptions"].InnerText;}	catch	{return "Fetching Options";}}
			}
			public static String FetchOption	
			{
				get
				{
					// Long sentence with no placeholder.
					try	{return propertiesDialog["FetchOption"].InnerText;}	catch	{return "If you choose the auto fetch option documents that are sent to you will be automatically uploaded on your computer so that when you are no longer on the network you can still view / edit the documents";}}
			}
			public static String AutoFetch	
			{
				get
				{
					// Auto &fetch keys on f.
					try	{return propertiesDialog["AutoFetch"].InnerText;}	catch	{return "Auto &fetch";}}
			}
			public static String Status	
			{
				get
				{
					try	{return propertiesDialog["Status"].InnerText;}	catch	{return "Current Status: ";}}
			}
			public static String ExportHistoryName	
			{
				get
				{
					// Two arguments: String.Format(text, "a.doc", "X") gives "a.doc history X".
					try	{return propertiesDialog["ExportHistoryName"].InnerText;}	catch	{return "{0} history {1}";}}
			}
			public static String HistoryDate	
			{
				get
				{
					try	{return propertiesDialog["HistoryDate"].InnerText;}	catch	{return "Date";}}
			}
			public static String HistoryVersion	
			{
				get
				{
					try	{return propertiesDialog["HistoryVersion"].InnerText;}	catch	{return "Version";}}
			}
			public static String HistoryAction	
			{
				get
				{
					try	{return propertiesDialog["HistoryAction"].InnerText;}	catch	{return "Action";}}
			}
			public static String HistoryActor	
			{
				get
				{
					// The element is named HistoryActor, but the fallback reads "User".
					try	{return propertiesDialog["HistoryActor"].InnerText;}	catch	{return "User";}}
			}
			public static String Permissions	
			{
				get
				{
					try	{return propertiesDialog["Permissions"].InnerText;}	catch	{return "Permissions";}}
			}
			public static String PermissionsFor	
			{
				get
				{
					// One argument between the label and the colon: String.Format(text, "user1")
					// gives "&Permissions for user1:".
					try	{return propertiesDialog["PermissionsFor"].InnerText;}	catch	{return "&Permissions for {0}:";}}
			}
			public static String Audits	
			{
				get
				{
					try	{return propertiesDialog["Audits"].InnerText;}	catch	{return "Audits";}}
			}
			public static String AuditsFor	
			{
				get
				{
					// A&udits for {0}: keys on u.
					try	{return propertiesDialog["AuditsFor"].InnerText;}	catch	{return "A&udits for {0}:";}}
			}
			public static String Successful	
			{
				get
				{
					try	{return propertiesDialog["Successful"].InnerText;}	catch	{return "Successful";}}
			}
			public static String Failed	
			{
				get
				{
					try	{return propertiesDialog["Failed"].InnerText;}	catch	{return "Failed";}}
			}
			public static String ResetDifferentSecurityPrompt	
			{
				get
				{
					// Two arguments, then a literal ", ....", so only the first two selected names
					// appear.
					try	{return propertiesDialog["ResetDifferentSecurityPrompt"].InnerText;}	catch	{return "The permissions cannot be displayed because they are different between {0} and {1}, .... Do you wish to reset the permissions on all the selected items?";}}
			}
			public static String ResetDifferentAuditPrompt	
			{
				get
				{
					// Same two-name form as ResetDifferentSecurityPrompt.
					try	{return propertiesDialog["ResetDifferentAuditPrompt"].InnerText;}	catch	{return "The audits cannot be displayed because they are different between {0} and {1}, .... Do you wish to reset the audits on all the selected items?";}}
			}
			public static String GroupUserNames	
			{
				get
				{
					// &Group or user names: keys on G.
					try	{return propertiesDialog["GroupUserNames"].InnerText;}	catch	{return "&Group or user names:";}}
			}
			public static String Allow	
			{
				get
				{
					try	{return propertiesDialog["Allow"].InnerText;}	catch	{return "Allow";}}
			}
			public static String Deny	
			{
				get
				{
					try	{return propertiesDialog["Deny"].InnerText;}	catch	{return "Deny";}}
			}
			public static String SpecialPermissions	
			{
				get
				{
					try	{return propertiesDialog["SpecialPermissions"].InnerText;}	catch	{return "Special Permissions";}}
			}
			public static String ClickAdvanced	
			{
				get
				{
					try	{return propertiesDialog["ClickAdvanced"].InnerText;}	catch	{return "For special permissions or for advanced settings, click Advanced.";}}
			}
			public static String Advanced	
			{
				get
				{
					// Ad&vanced keys on v.
					try	{return propertiesDialog["Advanced"].InnerText;}	catch	{return "Ad&vanced";}}
			}
			public static String RemoveInheritPrevent	
			{
				get
				{
					// {0} appears three times inside escaped double quotes, and String.Format
					// fills every occurrence with the same argument.
					try	{return propertiesDialog["RemoveInheritPrevent"].InnerText;}	catch	{return "You cannot remove \"{0}\" because this object is inheriting permissions from its parent. To remove \"{0}\", you must prevent this object from inheriting permissions. Turn off the options for inheriting permissions, and then try removing \"{0}\" again.";}}
			}
			public static String OnlyTakeOwnership	
			{
				get
				{
					// No placeholder.
					try	{return propertiesDialog["OnlyTakeOwnership"].InnerText;}	catch	{return "You do not have permission to view or edit the current permission settings, but you can take ownership.";}}
			}
			public static String DifferentSourcePeers	
			{
				get
				{
					// No placeholder.
					try	{return propertiesDialog["DifferentSourcePeers"].InnerText;}	catch	{return "Selected documents are located in different source peers.";}}
			}
			public static String PublishList
			{
				get
				{
					// &Publish lists: keys on P.
					try	{return propertiesDialog["PublishList"].InnerText;}	catch	{return "&Publish lists:";}}
			}
			public static String PLPermissionComment
			{
				get
				{
					// &User permissions / comment: keys on U.
					try	{return propertiesDialog["PLPermissionComment"].InnerText;}	catch	{return "&User permissions / comment:";}}
			}
			public static String PublishServerConnecting
			{
				get
				{
					// Ends in an ellipsis.
					try	{return propertiesDialog["PublishServerConnecting"].InnerText;}	catch	{return "Connecting to publish server...";}}
			}
			public static String PublishServerConnectingFail
			{
				get
				{
					try	{return propertiesDialog["PublishServerConnectingFail"].InnerText;}	catch	{return "Unable to connect to publish server";}}
			}
			public static String PublishListNotFound
			{
				get
				{
					try	{return propertiesDialog["PublishListNotFound"].InnerText;}	catch	{return "Document not exist in any publish list.";}}
			}
			public static String Publisher
			{
				get
				{
					try	{return propertiesDialog["Publisher"].InnerText;}	catch	{return "Publisher";}}
			}
			public static String PublishUsername
			{
				get
				{
					try	{return propertiesDialog["PublishUsername"].InnerText;}	catch	{return "Username";}}
			}
			public static String PublishView
			{
				get
				{
					try	{return propertiesDialog["PublishView"].InnerText;}	catch	{return "View";}}
			}
			public static String PublishFinalize
			{
				get
				{
					try	{return propertiesDialog["PublishFinalize"].InnerText;}	catch	{return "Finalize";}}
			}
			public static String PublishComment
			{
				get
				{
					try	{return propertiesDialog["PublishComment"].InnerText;}	catch	{return "Comment";}}
			}
			public static String StopPublish
			{
				get
				{
					// &Stop Publish keys on S.
					try	{return propertiesDialog["StopPublish"].InnerText;}	catch	{return "&Stop Publish";}}
			}
			public static String Republish
			{
				get
				{
					// &Republish keys on R.
					try	{return propertiesDialog["Republish"].InnerText;}	catch	{return "&Republish";}}
			}
			public static String VersionsTitle
			{
				get
				{
					try	{return propertiesDialog["VersionsTitle"].InnerText;}	catch	{return "Versions";}}
			}
			public static String ALLVersions
			{
				get
				{
					// The element is named ALLVersions, but the fallback reads "All".
					try	{return propertiesDialog["ALLVersions"].InnerText;}	catch	{return "All";}}
			}
			public static String MajorVersions
			{
				get
				{
					try	{return propertiesDialog["MajorVersions"].InnerText;}	catch	{return "Majors";}}
			}
			public static String MinorVersions
			{
				get
				{
					try	{return propertiesDialog["MinorVersions"].InnerText;}	catch	{return "Minors";}}
			}
			public static String ExportVersionsName	
			{
				get
				{
					// Two arguments, in the same form as ExportHistoryName.
					try	{return propertiesDialog["ExportVersionsName"].InnerText;}	catch	{return "{0} versions {1}";}}
			}
			public static String VersionsVersion	
			{
				get
				{
					try	{return propertiesDialog["VersionsVersion"].InnerText;}	catch	{return "Version";}}
			}
			public static String VersionsDate	
			{
				get
				{
					try	{return propertiesDialog["VersionsDate"].InnerText;}	catch	{return "Date";}}
			}
			public static String VersionsActor	
			{
				get
				{
					// The element is named VersionsActor, but the fallback reads "User".
					try	{return propertiesDialog["VersionsActor"].InnerText;}	catch	{return "User";}}
			}
			public static String VersionsComment	
			{
				get
				{
					try	{return propertiesDialog["VersionsComment"].InnerText;}	catch	{return "Comment";}}
			}
			public static String PropertyName	
			{
				get
				{
					try	{return propertiesDialog["PropertyName"].InnerText;}	catch	{return "Property";}}
			}
			public static String PropertyValue	
			{
				get
				{
					try	{return propertiesDialog["PropertyValue"].InnerText;}	catch	{return "Value";}}
			}
			public static String PublishDate	
			{
				get
				{
					try	{return propertiesDialog["PublishDate"].InnerText;}	catch	{return "Date";}}
			}
		}
		/// <summary>
		/// Captions for the new-extension prompt, from the NewExtensionDialog section.
		/// </summary>
		internal class NewExtensionDialog
		{
			public static String Title	
			{
				get
				{
					try	{return newExtensionDialog["Title"].InnerText;}	catch	{return "New extension";}}
			}
			public static String Extension	
			{
				get
				{
					// Ends in a colon, with no access key.
					try	{return newExtensionDialog["Extension"].InnerText;}	catch	{return "Extension:";}}
			}
		}
		/// <summary>
		/// Captions for the advanced security editor, from the AdvanceSecurityDialog section.
		/// </summary>
		internal class AdvanceSecurityDialog
		{
			public static String Title	
			{
				get
				{
					// Ends in a space.
					try	{return advanceSecurityDialog["Title"].InnerText;}	catch	{return "Advanced Security Settings for ";}}
			}
			public static String Permissions	
			{
				get
				{
					try	{return advanceSecurityDialog["Permissions"].InnerText;}	catch	{return "Permissions";}}
			}
			public static String Permission	
			{
				get
				{
					try	{return advanceSecurityDialog["Permission"].InnerText;}	catch	{return "Permission";}}
			}
			public static String InheritedFrom	
			{
				get
				{
					try	{return advanceSecurityDialog["InheritedFrom"].InnerText;}	catch	{return "Inherited From";}}
			}
			public static String NotInherited	
			{
				get
				{
					// An XML entry has to escape the angle brackets as entities, since a raw "<"
					// would open a tag. InnerText returns them decoded as "<not inherited>".
					try	{return advanceSecurityDialog["NotInherited"].InnerText;}	catch	{return "<not inherited>";}}
			}
			public static String Special	
			{
				get
				{
					try	{return advanceSecurityDialog["Special"].InnerText;}	catch	{return "Special";}}
			}
			public static String ViewMoreOnformation
			{
				get
				{
					// The element name is spelled ViewMoreOnformation.
					try	{return advanceSecurityDialog["ViewMoreOnformation"].InnerText;}	catch	{return "To view more information about Special permissions, select a permission entry and then click Edit.";}}
			}
			public static String PermissionEntries	
			{
				get
				{
					// Permission en&tries: keys on t.
					try	{return advanceSecurityDialog["PermissionEntries"].InnerText;}	catch	{return "Permission en&tries:";}}
			}
			public static String InheritPermission	
			{
				get
				{
					// &Inherit keys on I, in a long sentence.
					try	{return advanceSecurityDialog["InheritPermission"].InnerText;}	catch	{return "&Inherit from parent the permission entries that apply to child objects. Include these with entries explicitly defined here.";}}
			}
			public static String InheritAudit	
			{
				get
				{
					// Allow &inheritable keys on i.
					try	{return advanceSecurityDialog["InheritAudit"].InnerText;}	catch	{return "Allow &inheritable auditing entries from parent to propagate to this object.";}}
			}
			public static String DeleteEveryOnePermission	
			{
				get
				{
					// {0} appears twice, and "\n\n" adds a blank line before the question.
					try	{return advanceSecurityDialog["DeleteEveryOnePermission"].InnerText;}	catch	{return "You have denied everyone access to {0}. No one will be able to access {0} and only the owner will be able to change the permissions.\n\nDo you wish to continue?";}}
			}
			public static String DeleteOtherPermission	
			{
				get
				{
					// A single "\n" breaks the line before the question.
					try	{return advanceSecurityDialog["DeleteOtherPermission"].InnerText;}	catch	{return "One or more of selected permission are inherited from parent. Inherited permission cannot be deleted at this object.\nDo you want to delete other selected permissions.";}}
			}
			public static String Owner	
			{
				get
				{
					try	{return advanceSecurityDialog["Owner"].InnerText;}	catch	{return "Owner";}}
			}
			public static String TakeOwnership	
			{
				get
				{
					try	{return advanceSecurityDialog["TakeOwnership"].InnerText;}	catch	{return "You can take ownership of an object if you have appropriate permissions.";}}
			}
			public static String CurrentOwner	
			{
				get
				{
					try	{return advanceSecurityDialog["CurrentOwner"].InnerText;}	catch	{return "Current owner of this item:";}}
			}
			public static String ChangeOwner	
			{
				get
				{
					// Change &owner to: keys on o.
					try	{return advanceSecurityDialog["ChangeOwner"].InnerText;}	catch	{return "Change &owner to:";}}
			}
			public static String UnableToDisplayOwner	
			{
				get
				{
					try	{return advanceSecurityDialog["UnableToDisplayOwner"].InnerText;}	catch	{return "Unable to display current owner.";}}
			}
			public static String OnlyViewOwner	
			{
				get
				{
					// One argument at the end of the sentence.
					try	{return advanceSecurityDialog["OnlyViewOwner"].InnerText;}	catch	{return "You only have permission to view the current owner on {0}";}}
			}
		}
		/// <summary>
		/// Captions for the permission entry editor, from the PermissionEntryDialog section.
		/// </summary>
		internal class PermissionEntryDialog
		{
			public static String Title	
			{
				get
				{
					// Ends in a space.
					try	{return permissionEntryDialog["Title"].InnerText;}	catch	{return "Permission Entry for ";}}
			}
			public static String Object	
			{
				get
				{
					try	{return permissionEntryDialog["Object"].InnerText;}	catch	{return "Object";}}
			}
			public static String Name	
			{
				get
				{
					try	{return permissionEntryDialog["Name"].InnerText;}	catch	{return "Name:";}}
			}
			public static String Permissions	
			{
				get
				{
					// &Permissions: keys on P.
					try	{return permissionEntryDialog["Permissions"].InnerText;}	catch	{return "&Permissions:";}}
			}
			public static String ClearAll	
			{
				get
				{
					// C&lear All keys on l.
					try	{return permissionEntryDialog["ClearAll"].InnerText;}	catch	{return "C&lear All";}}
			}
		}
		/// <summary>
		/// Prompts shown when inheritance is turned off, from the ChangeInheritDialog section.
		/// Three permission properties read shorter element names than their property names.
		/// </summary>
		internal class ChangeInheritDialog
		{
			public static String Title	
			{
				get
				{
					try	{return changeInheritDialog["Title"].InnerText;}	catch	{return "Security";}}
			}
			public static String NoInherit	
			{
				get
				{
					// Long sentence with no placeholder.
					try	{return changeInheritDialog["NoInherit"].InnerText;}	catch	{return "Selecting this option means that the parent permission entries that apply to child object will no longer be applied to this object.";}}
			}
			public static String ToCopyInheritPermission	
			{
				get
				{
					// Reads the element ToCopyInherit, not ToCopyInheritPermission.
					try	{return changeInheritDialog["ToCopyInherit"].InnerText;}	catch	{return "-To copy the permission entries that were periviously applied from the parent to this object, click Copy.";}}
			}
			public static String ToRemoveInheritPermission	
			{
				get
				{
					// Reads the element ToRemoveInherit.
					try	{return changeInheritDialog["ToRemoveInherit"].InnerText;}	catch	{return "-To remove the permission entries that were periviously applied from the parent and keep only those permissions expilicitly defined here, click Remove.";}}
			}
			public static String ToCancelInheritPermission	
			{
				get
				{
					// Reads the element ToCancelInherit.
					try	{return changeInheritDialog["ToCancelInherit"].InnerText;}	catch	{return "-To cancel this action, click Cancel.";}}
			}
			public static String PreventInheritAudit	
			{
				get
				{
					// Begins with a dash, as do the other instruction lines.
					try	{return changeInheritDialog["PreventInheritAudit"].InnerText;}	catch	{return "-You are preventing any inheritable auditing entries from propagating to this object. What do you want to do?";}}
			}
			public static String ToCopyInheritAudit	
			{
				get
				{
					try	{return changeInheritDialog["ToCopyInheritAudit"].InnerText;}	catch	{return "-To copy previously inherited auditing entries to this object, click Copy.";}}
			}
			public static String ToRemoveInheritAudit	
			{
				get
				{
					try	{return changeInheritDialog["ToRemoveInheritAudit"].InnerText;}	catch	{return "-To remove the inherited auditing entries and keep only the auditing entries explicitly specified on this object, click Remove.";}}
			}
			public static String ToCancelInheritAudit	
			{
				get
				{
					// Has no leading dash, unlike the other lines in this class.
					try	{return changeInheritDialog["ToCancelInheritAudit"].InnerText;}	catch	{return "To abort this operation, click Cancel.";}}
			}
		}
		/// <summary>
		/// Titles and option captions for the send dialog, from the SendDocumentDialog section.
		/// </summary>
		internal class SendDocumentDialog
		{
			public static String TitleUser	
			{
				get
				{
					try	{return sendDocumentDialog["TitleUser"].InnerText;}	catch	{return "Sending to a user";}}
			}
			public static String TitleNetworkPeer	
			{
				get
				{
					try	{return sendDocumentDialog["TitleNetworkPeer"].InnerText;}	catch	{return "Sending via Network Peer";}}
			}
			public static String TitleMailRecipient	
			{
				get
				{
					try	{return sendDocumentDialog["TitleMailRecipient"].InnerText;}	catch	{return "Sending via Mail Recipient";}}
			}
			public static String TitleMSNUser	
			{
				get
				{
					try	{return sendDocumentDialog["TitleMSNUser"].InnerText;}	catch	{return "Sending via MSN User";}}
			}
			public static String Description	
			{
				get
				{
					// Three arguments: document, recipient, then location. For example, ("a.doc",
					// "user1", "peerA") gives "You are sending 'a.doc' to user1 on peerA".
					try	{return sendDocumentDialog["Description"].InnerText;}	catch	{return "You are sending '{0}' to {1} on {2}";}}
			}
			public static String DescriptionMultiple	
			{
				get
				{
					// Same three arguments as Description, with ", ..." after the first document
					// name.
					try	{return sendDocumentDialog["DescriptionMultiple"].InnerText;}	catch	{return "You are sending '{0}', ... to {1} on {2}";}}
			}
			public static String DescriptionNoLogon	
			{
				get
				{
					// Two arguments with no location.
					try	{return sendDocumentDialog["DescriptionNoLogon"].InnerText;}	catch	{return "You are sending '{0}' to {1}";}}
			}
			public static String DescriptionNoLogonMultiple	
			{
				get
				{
					// Two arguments, with ", ..." after the first name.
					try	{return sendDocumentDialog["DescriptionNoLogonMultiple"].InnerText;}	catch	{return "You are sending '{0}', ... to {1}";}}
			}
			public static String Options	
			{
				get
				{
					try	{return sendDocumentDialog["Options"].InnerText;}	catch	{return "Options";}}
			}
			public static String ReadOnly	
			{
				get
				{
					// Make document &read only keys on r.
					try	{return sendDocumentDialog["ReadOnly"].InnerText;}	catch	{return "Make document &read only";}}
			}
			public static String Comment	
			{
				get
				{
					// Co&mment: keys on m.
					try	{return sendDocumentDialog["Comment"].InnerText;}	catch	{return "Co&mment:";}}
			}
			public static String ReplyPrefix	
			{
				get
				{
					// Ends in a space: "RE: " followed by a subject gives "RE: subject".
					try	{return sendDocumentDialog["ReplyPrefix"].InnerText;}	catch	{return "RE: ";}}
			}
			public static String ForwardPrefix	
			{
				get
				{
					// Ends in a space, like ReplyPrefix.
					try	{return sendDocumentDialog["ForwardPrefix"].InnerText;}	catch	{return "FW: ";}}
			}
			public static String CommentFromOn	
			{
				get
				{
					// Two arguments, sender then time: ("user1", "10:00") gives "Received from
					// user1 on 10:00".
					try	{return sendDocumentDialog["CommentFromOn"].InnerText;}	catch	{return "Received from {0} on {1}";}}
			}
			public static String CommentFrom	
			{
				get
				{
					// One argument.
					try	{return sendDocumentDialog["CommentFrom"].InnerText;}	catch	{return "Received from {0}";}}
			}
			public static String Package	
			{
				get
				{
					// Long label with its access key on L.
					try	{return sendDocumentDialog["Package"].InnerText;}	catch	{return "Send to &LansaRel user (Recipient must have LansaRel installed to access this document)";}}
			}
			public static String DocumentShortcut	
			{
				get
				{
					// Send Document S&hortcut keys on h.
					try	{return sendDocumentDialog["DocumentShortcut"].InnerText;}	catch	{return "Send Document S&hortcut";}}
			}
			public static String DocumentPackage	
			{
				get
				{
					try	{return sendDocumentDialog["DocumentPackage"].InnerText;}	catch	{return "Send F&ileSphere Document";}}
			}
			public static String ApplyToAll	
			{
				get
				{
					// &Always use these settings keys on A and has a parenthetical note.
					try	{return sendDocumentDialog["ApplyToAll"].InnerText;}	catch	{return "&Always use these settings (default comment will be used)";}}
			}
		}
		/// <summary>
		/// Captions for the hints dialog, from the HintDialog section.
		/// </summary>
		internal class HintDialog
		{
			public static String Title	
			{
				get
				{
					try	{return hintDialog["Title"].InnerText;}	catch	{return "Hints";}}
			}
			public static String ShowHint	
			{
				get
				{
					// &Display Hint keys on D and ends in a colon.
					try	{return hintDialog["ShowHint"].InnerText;}	catch	{return "&Display Hint for items as it is specified in the list:";}}
			}
		}
		/// <summary>
		/// Captions for the document type editor, from the DocTypeDialog section.
		/// </summary>
		internal class DocTypeDialog
		{
			public static String Title	
			{
				get
				{
					try	{return docTypeDialog["Title"].InnerText;}	catch	{return "Document Types";}}
			}
			public static String RegisterdDoc	
			{
				get
				{
					// The element name is spelled RegisterdDoc.
					try	{return docTypeDialog["RegisterdDoc"].InnerText;}	catch	{return "Registered document &types:";}}
			}
			public static String Extensions	
			{
				get
				{
					try	{return docTypeDialog["Extensions"].InnerText;}	catch	{return "Extensions";}}
			}
			public static String DocTypes	
			{
				get
				{
					try	{return docTypeDialog["DocTypes"].InnerText;}	catch	{return "Document Types";}}
			}
			public static String DocTypeDetail	
			{
				get
				{
					// One quoted argument: String.Format(text, ".txt") gives "Details for '.txt'
					// extension".
					try	{return docTypeDialog["DocTypeDetail"].InnerText;}	catch	{return "Details for '{0}' extension";}}
			}
			public static String FileExtension	
			{
				get
				{
					try	{return docTypeDialog["FileExtension"].InnerText;}	catch	{return "&File Extension:";}}
			}
			public static String AssociatedDocType	
			{
				get
				{
					// Associated Document &Type: keys on T.
					try	{return docTypeDialog["AssociatedDocType"].InnerText;}	catch	{return "Associated Document &Type:";}}
			}
			public static String Label	
			{
				get
				{
					try	{return docTypeDialog["Label"].InnerText;}	catch	{return "&Document Type:";}}
			}
			public static String AddDocType	
			{
				get
				{
					try	{return docTypeDialog["AddDocType"].InnerText;}	catch	{return "Add New Document Type";}}
			}
			public static String AddDocTypeAssociate	
			{
				get
				{
					try	{return docTypeDialog["AddDocTypeAssociate"].InnerText;}	catch	{return "Add New Document Type Association";}}
			}
			public static String Driver	
			{
				get
				{
					// Ends in a colon, with no access key.
					try	{return docTypeDialog["Driver"].InnerText;}	catch	{return "LansaRel Driver:";}}
			}
			public static String ChangeDocTypeAssociate	
			{
				get
				{
					try	{return docTypeDialog["ChangeDocTypeAssociate"].InnerText;}	catch	{return "Change Associated Document Type";}}
			}
			public static String DriverFiles	
			{
				get
				{
					// Holds only the description with its pattern and has no "|" separator.
					try	{return docTypeDialog["DriverFiles"].InnerText;}	catch	{return "Drivers (*.dll)";}}
			}
		}
		/// <summary>
		/// Captions for the file type editor, from the FileTypeDialog section.
		/// </summary>
		internal class FileTypeDialog
		{
			public static String Title	
			{
				get
				{
					try	{return fileTypeDialog["Title"].InnerText;}	catch	{return "File Types";}}
			}
			public static String SpecialExts	
			{
				get
				{
					// Special file &types: keys on t.
					try	{return fileTypeDialog["SpecialExts"].InnerText;}	catch	{return "Special file &types:";}}
			}
			public static String Extensions	
			{
				get
				{
					try	{return fileTypeDialog["Extensions"].InnerText;}	catch	{return "Extensions";}}
			}
			public static String FileTypes	
			{
				get
				{
					try	{return fileTypeDialog["FileTypes"].InnerText;}	catch	{return "File Types";}}
			}
			public static String FileTypeDetail	
			{
				get
				{
					// Same one-argument format as DocTypeDialog.DocTypeDetail, but read from its
					// own section.
					try	{return fileTypeDialog["FileTypeDetail"].InnerText;}	catch	{return "Details for '{0}' extension";}}
			}
			public static String ManualReturn	
			{
				get
				{
					// &Manual version management keys on M.
					try	{return fileTypeDialog["ManualReturn"].InnerText;}	catch	{return "&Manual version management";}}
			}
			public static String OpenRun	
			{
				get
				{
					// &Open/Run: keys on O.
					try	{return fileTypeDialog["OpenRun"].InnerText;}	catch	{return "&Open/Run:";}}
			}
			public static String RunEnable	
			{
				get
				{
					try	{return fileTypeDialog["RunEnable"].InnerText;}	catch	{return "Enable";}}
			}
			public static String RunDisable	
			{
				get
				{
					try	{return fileTypeDialog["RunDisable"].InnerText;}	catch	{return "Disable";}}
			}
			public static String RunPrompt	
			{
				get
				{
					try	{return fileTypeDialog["RunPrompt"].InnerText;}	catch	{return "Prompt";}}
			}
			public static String Template	
			{
				get
				{
					// Tem&plate keys on p.
					try	{return fileTypeDialog["Template"].InnerText;}	catch	{return "Tem&plate";}}
			}
		}
		/// <summary>
		/// Labels, condition words and result titles for the search pane, from the SearchDialog
		/// section.
		/// </summary>
		internal class SearchDialog
		{
			public static String Named	
			{
				get
				{
					// The element is named Named, but the fallback reads "&Look for:".
					try	{return searchDialog["Named"].InnerText;}	catch	{return "&Look for:";}}
			}
			public static String Containing	
			{
				get
				{
					// &Containing: keys on C.
					try	{return searchDialog["Containing"].InnerText;}	catch	{return "&Containing:";}}
			}
			public static String Located	
			{
				get
				{
					// The element is named Located, but the fallback reads "&In:".
					try	{return searchDialog["Located"].InnerText;}	catch	{return "&In:";}}
			}
			public static String Advanced	
			{
				get
				{
					try	{return searchDialog["Advanced"].InnerText;}	catch	{return "Advanced";}}
			}
			public static String AdvanceSearchTitle	
			{
				get
				{
					// Plain title with no access key.
					try	{return searchDialog["AdvanceSearchTitle"].InnerText;}	catch	{return "LansaRel Advanced Search";}}
			}
			public static String File	
			{
				get
				{
					try	{return searchDialog["File"].InnerText;}	catch	{return "&File";}}
			}
			public static String Open	
			{
				get
				{
					try	{return searchDialog["Open"].InnerText;}	catch	{return "&Open";}}
			}
			public static String Save	
			{
				get
				{
					try	{return searchDialog["Save"].InnerText;}	catch	{return "&Save";}}
			}
			public static String Exit	
			{
				get
				{
					try	{return searchDialog["Exit"].InnerText;}	catch	{return "E&xit";}}
			}
			public static String Help	
			{
				get
				{
					try	{return searchDialog["Help"].InnerText;}	catch	{return "&Help";}}
			}
			public static String General	
			{
				get
				{
					try	{return searchDialog["General"].InnerText;}	catch	{return "General";}}
			}
			public static String LansaRel	
			{
				get
				{
					try	{return searchDialog["LansaRel"].InnerText;}	catch	{return "LansaRel";}}
			}
			public static String MoreChoices	
			{
				get
				{
					try	{return searchDialog["MoreChoices"].InnerText;}	catch	{return "More Choices";}}
			}
			public static String SearchNow	
			{
				get
				{
					// &Search Now keys on S, as StopSearch does.
					try	{return searchDialog["SearchNow"].InnerText;}	catch	{return "&Search Now";}}
			}
			public static String StopSearch	
			{
				get
				{
					// The fallback is "&Stop", with the same access key as SearchNow.
					try	{return searchDialog["StopSearch"].InnerText;}	catch	{return "&Stop";}}
			}
			public static String NewSearch	
			{
				get
				{
					try	{return searchDialog["NewSearch"].InnerText;}	catch	{return "&New Search";}}
			}
			public static String OfType	
			{
				get
				{
					// Of t&ype: keys on y.
					try	{return searchDialog["OfType"].InnerText;}	catch	{return "Of t&ype:";}}
			}
			public static String AllTypes	
			{
				get
				{
					try	{return searchDialog["AllTypes"].InnerText;}	catch	{return "Any document type";}}
			}
			public static String Status	
			{
				get
				{
					try	{return searchDialog["Status"].InnerText;}	catch	{return "S&tatus:";}}
			}
			public static String AllStatus	
			{
				get
				{
					try	{return searchDialog["AllStatus"].InnerText;}	catch	{return "Any status";}}
			}
			public static String CritariaLabel	
			{
				get
				{
					// The element name is spelled CritariaLabel.
					try	{return searchDialog["CritariaLabel"].InnerText;}	catch	{return "Find items that &match these criteria:";}}
			}
			public static String AddCriteriaLabel	
			{
				get
				{
					// As with NotInherited, an XML entry must write the angle brackets as
					// entities.
					try	{return searchDialog["AddCriteriaLabel"].InnerText;}	catch	{return "<Add criteria from below to this list>";}}
			}
			public static String DefineMore	
			{
				get
				{
					try	{return searchDialog["DefineMore"].InnerText;}	catch	{return "Define More Criteria:";}}
			}
			public static String Attributes	
			{
				get
				{
					try	{return searchDialog["Attributes"].InnerText;}	catch	{return "&Attributes:";}}
			}
			public static String Condition	
			{
				get
				{
					try	{return searchDialog["Condition"].InnerText;}	catch	{return "&Condition:";}}
			}
			public static String Contains	
			{
				get
				{
					// Lower-case condition phrase.
					try	{return searchDialog["Contains"].InnerText;}	catch	{return "contains";}}
			}
			public static String Exactly	
			{
				get
				{
					try	{return searchDialog["Exactly"].InnerText;}	catch	{return "is (exactly)";}}
			}
			public static String NotContains	
			{
				get
				{
					// The apostrophe needs no escaping in XML element text.
					try	{return searchDialog["NotContains"].InnerText;}	catch	{return "doesn't contain";}}
			}
			public static String IsEmpty	
			{
				get
				{
					try	{return searchDialog["IsEmpty"].InnerText;}	catch	{return "is empty";}}
			}
			public static String IsYes	
			{
				get
				{
					try	{return searchDialog["IsYes"].InnerText;}	catch	{return "is yes";}}
			}
			public static String IsNo	
			{
				get
				{
					try	{return searchDialog["IsNo"].InnerText;}	catch	{return "is no";}}
			}
			public static String IsTrue	
			{
				get
				{
					try	{return searchDialog["IsTrue"].InnerText;}	catch	{return "is true";}}
			}
			public static String IsFalse	
			{
				get
				{
					try	{return searchDialog["IsFalse"].InnerText;}	catch	{return "is false";}}
			}
			public static String Equal	
			{
				get
				{
					try	{return searchDialog["Equal"].InnerText;}	catch	{return "equals";}}
			}
			public static String NotEqual	
			{
				get
				{
					try	{return searchDialog["NotEqual"].InnerText;}	catch	{return "not equal to";}}
			}
			public static String IsAtMost	
			{
				get
				{
					try	{return searchDialog["IsAtMost"].InnerText;}	catch	{return "is at most";}}
			}
			public static String IsAtLeast	
			{
				get
				{
					try	{return searchDialog["IsAtLeast"].InnerText;}	catch	{return "is at least";}}
			}
			public static String MoreThan	
			{
				get
				{
					try	{return searchDialog["MoreThan"].InnerText;}	catch	{return "is more than";}}
			}
			public static String LessThan	
			{
				get
				{
					try	{return searchDialog["LessThan"].InnerText;}	catch	{return "is less than";}}
			}
			public static String IsBetween	
			{
				get
				{
					try	{return searchDialog["IsBetween"].InnerText;}	catch	{return "is between";}}
			}
			public static String Yesterday	
			{
				get
				{
					try	{return searchDialog["Yesterday"].InnerText;}	catch	{return "yesterday";}}
			}
			public static String Today	
			{
				get
				{
					try	{return searchDialog["Today"].InnerText;}	catch	{return "today";}}
			}
			public static String Tomorrow	
			{
				get
				{
					try	{return searchDialog["Tomorrow"].InnerText;}	catch	{return "tomorrow";}}
			}
			public static String Last7Days	
			{
				get
				{
					// The number 7 is fixed in the text; there is no placeholder.
					try	{return searchDialog["Last7Days"].InnerText;}	catch	{return "in the last 7 days";}}
			}
			public static String Next7Days	
			{
				get
				{
					try	{return searchDialog["Next7Days"].InnerText;}	catch	{return "in the next 7 days";}}
			}
			public static String LastWeek	
			{
				get
				{
					try	{return searchDialog["LastWeek"].InnerText;}	catch	{return "last week";}}
			}
			public static String ThisWeek	
			{
				get
				{
					try	{return searchDialog["ThisWeek"].InnerText;}	catch	{return "this week";}}
			}
			public static String NextWeek	
			{
				get
				{
					try	{return searchDialog["NextWeek"].InnerText;}	catch	{return "next week";}}
			}
			public static String LastMonth	
			{
				get
				{
					try	{return searchDialog["LastMonth"].InnerText;}	catch	{return "last month";}}
			}
			public static String ThisMonth	
			{
				get
				{
					try	{return searchDialog["ThisMonth"].InnerText;}	catch	{return "this month";}}
			}
			public static String NextMonth	
			{
				get
				{
					try	{return searchDialog["NextMonth"].InnerText;}	catch	{return "next month";}}
			}
			public static String On	
			{
				get
				{
					try	{return searchDialog["On"].InnerText;}	catch	{return "on";}}
			}
			public static String OnOrAfter	
			{
				get
				{
					try	{return searchDialog["OnOrAfter"].InnerText;}	catch	{return "on or after";}}
			}
			public static String OnOrBefore	
			{
				get
				{
					try	{return searchDialog["OnOrBefore"].InnerText;}	catch	{return "on or before";}}
			}
			public static String Value	
			{
				get
				{
					// Val&ue: keys on u.
					try	{return searchDialog["Value"].InnerText;}	catch	{return "Val&ue:";}}
			}
			public static String ValueAnd	
			{
				get
				{
					// Same fallback as the And property, but a separate element.
					try	{return searchDialog["ValueAnd"].InnerText;}	catch	{return "and";}}
			}
			public static String AddToList	
			{
				get
				{
					// A&dd to list keys on d.
					try	{return searchDialog["AddToList"].InnerText;}	catch	{return "A&dd to list";}}
			}
			public static String Date	
			{
				get
				{
					// D&ate keys on a.
					try	{return searchDialog["Date"].InnerText;}	catch	{return "D&ate";}}
			}
			public static String Modified	
			{
				get
				{
					try	{return searchDialog["Modified"].InnerText;}	catch	{return "Modified";}}
			}
			public static String Created	
			{
				get
				{
					try	{return searchDialog["Created"].InnerText;}	catch	{return "Created";}}
			}
			public static String Accessed	
			{
				get
				{
					try	{return searchDialog["Accessed"].InnerText;}	catch	{return "Accessed";}}
			}
			public static String Between	
			{
				get
				{
					try	{return searchDialog["Between"].InnerText;}	catch	{return "between";}}
			}
			public static String And	
			{
				get
				{
					try	{return searchDialog["And"].InnerText;}	catch	{return "and";}}
			}
			public static String DuringPrevious	
			{
				get
				{
					try	{return searchDialog["DuringPrevious"].InnerText;}	catch	{return "during the previous";}}
			}
			public static String Month	
			{
				get
				{
					try	{return searchDialog["Month"].InnerText;}	catch	{return "month(s)";}}
			}
			public static String Day	
			{
				get
				{
					try	{return searchDialog["Day"].InnerText;}	catch	{return "day(s)";}}
			}
			public static String Size	
			{
				get
				{
					// Si&ze keys on z.
					try	{return searchDialog["Size"].InnerText;}	catch	{return "Si&ze";}}
			}
			public static String AtLeast	
			{
				get
				{
					try	{return searchDialog["AtLeast"].InnerText;}	catch	{return "at least";}}
			}
			public static String AtMost	
			{
				get
				{
					try	{return searchDialog["AtMost"].InnerText;}	catch	{return "at most";}}
			}
			public static String KiloByte	
			{
				get
				{
					// Unit label with no placeholder.
					try	{return searchDialog["KiloByte"].InnerText;}	catch	{return "KB";}}
			}
			public static String AllDocuments	
			{
				get
				{
					// One argument: String.Format(text, "peerA") gives "All documents on peerA".
					try	{return searchDialog["AllDocuments"].InnerText;}	catch	{return "All documents on {0}";}}
			}
			public static String DocumentsNamed	
			{
				get
				{
					// Two arguments, the search text then the location.
					try	{return searchDialog["DocumentsNamed"].InnerText;}	catch	{return "Documents named {0} on {1}";}}
			}
			public static String DocumentsContaining	
			{
				get
				{
					// Two arguments, in the same order as DocumentsNamed.
					try	{return searchDialog["DocumentsContaining"].InnerText;}	catch	{return "Documents containing {0} on {1}";}}
			}
			public static String NewSearchPrompt	
			{
				get
				{
					// No placeholder.
					try	{return searchDialog["NewSearchPrompt"].InnerText;}	catch	{return "This will clear your current search.";}}
			}
			public static String DocumentsNamedContaining	
			{
				get
				{
					// Three arguments: name, content text, then location.
					try	{return searchDialog["DocumentsNamedContaining"].InnerText;}	catch	{return "Documents named {0} containing {1} on {2}";}}
			}
		}
		/// <summary>
		/// Captions for the file storage settings, from the FileStorageDialog section.
		/// ConfirmDialog also reads two of its elements from here.
		/// </summary>
		internal class FileStorageDialog
		{
			public static String Title	
			{
				get
				{
					try	{return fileStorageDialog["Title"].InnerText;}	catch	{return "File Storage";}}
			}
			public static String TargetFLGroupTitle	
			{
				get
				{
					try	{return fileStorageDialog["TargetFLGroupTitle"].InnerText;}	catch	{return "Target folder location";}}
			}
			public static String TargetLabel	
			{
				get
				{
					// &Target: keys on T.
					try	{return fileStorageDialog["TargetLabel"].InnerText;}	catch	{return "&Target:";}}	
			}
			public static String RestoreDefault	
			{
				get
				{
					// &Restore Default keys on R.
					try	{return fileStorageDialog["RestoreDefault"].InnerText;}	catch	{return "&Restore Default";}}
			}
			public static String Move	
			{
				get
				{
					// &Move... keys on M and ends in an ellipsis.
					try	{return fileStorageDialog["Move"].InnerText;}	catch	{return "&Move...";}}
			}
			public static String SelectFolderLabel	
			{
				get
				{
					try	{return fileStorageDialog["SelectFolderLabel"].InnerText;}	catch	{return "Select the folder you want to save documents in";}}
			}
			public static String ChangeTargetPrompt	
			{
				get
				{
					// No placeholder.
					try	{return fileStorageDialog["ChangeTargetPrompt"].InnerText;}	catch	{return "Are you sure that you want to change the file storage target location?";}}
			}
			public static String FolderNotExistPrompt	
			{
				get
				{
					// One argument placed right after "folder" inside the quotes:
					// String.Format(text, "D:\\Docs") gives "The folder'D:\Docs' does not exist.
					// Would you like to create it?"
					try	{return fileStorageDialog["FolderNotExistPrompt"].InnerText;}	catch	{return "The folder'{0}' does not exist. Would you like to create it?";}}
			}
			public static String FolderIsInvalidPrompt	
			{
				get
				{
					// No placeholder.
					try	{return fileStorageDialog["FolderIsInvalidPrompt"].InnerText;}	catch	{return "The specified folder is invalid or incorrect.";}}
			}
		}
		/// <summary>
		/// Captions for the generic confirmation box. Title reads the ConfirmDialog section, while
		/// the two check-box texts read the FileStorageDialog section.
		/// </summary>
		internal class ConfirmDialog
		{
			public static String Title	
			{
				get
				{
					// The fallback title is the product name.
					try	{return confirmDialog["Title"].InnerText;}	catch	{return "LansaRel";}}
			}
			public static String DontShowNextTime	
			{
				get
				{
					// Reads the FileStorageDialog section, so its XML entry belongs there rather
					// than under ConfirmDialog.
					try	{return fileStorageDialog["DontShowNextTime"].InnerText;}	catch	{return "Don't show this dialog box again.";}}
			}
			public static String DontShowNextTimeForType	
			{
				get
				{
					// Also read from the FileStorageDialog section.
					try	{return fileStorageDialog["DontShowNextTimeForType"].InnerText;}	catch	{return "Don't show this dialog box again for this type of file.";}}
			}
		}
		/// <summary>
		/// Texts for the replace-file confirmation, from the ConfirmReplaceDialog section.
		/// </summary>
		internal class ConfirmReplaceDialog
		{
			public static String Title	
			{
				get
				{
					try	{return confirmReplaceDialog["Title"].InnerText;}	catch	{return "Confirm File Replace";}}
			}
			public static String AlreadyContains	
			{
				get
				{
					// One quoted argument: String.Format(text, "a.doc") gives "This folder already
					// contains a file named 'a.doc'."
					try	{return confirmReplaceDialog["AlreadyContains"].InnerText;}	catch	{return "This folder already contains a file named '{0}'.";}}
			}
			public static String WouldYouReplace	
			{
				get
				{
					// Has no closing punctuation.
					try	{return confirmReplaceDialog["WouldYouReplace"].InnerText;}	catch	{return "Would you like to replace the existing file";}}
			}
			public static String Modified	
			{
				get
				{
					// Lower-case with a trailing colon.
					try	{return confirmReplaceDialog["Modified"].InnerText;}	catch	{return "modified:";}}
			}
			public static String WithThis	
			{
				get
				{
					// A lower-case fragment ending in a question mark.
					try	{return confirmReplaceDialog["WithThis"].InnerText;}	catch	{return "with this one?";}	}

			}
		}
		/// <summary>
		/// Texts for the new space wizard. Every step class reads the same flat SpaceWizard
		/// section, with element names prefixed by the step, such as Step2Title, rather than from
		/// nested elements.
		/// </summary>
		internal class SpaceWizard
		{
			public static String Title	
			{
				get
				{
					// Plain title with no access key.
					try	{return spaceWizard["Title"].InnerText;}	catch	{return "LansaRel new space wizard";}}
			}
			public static String QuitPrompt	
			{
				get
				{
					// A question with no placeholder.
					try	{return spaceWizard["QuitPrompt"].InnerText;}	catch	{return "The new space wizard is not yet completed. Are you sure you want to stop it?";}}
			}

			/// <summary>
			/// Reads elements prefixed "Step0" from the SpaceWizard section.
			/// </summary>
			public class Step0
			{
				public static String Title	
				{
					get
					{
						try	{return spaceWizard["Step0Title"].InnerText;}	catch	{return "Welcome to the new space wizard";}}
				}
				public static String Description	
				{
					get
					{
						try	{return spaceWizard["Step0Description"].InnerText;}	catch	{return "This wizard guides you through the steps to create a new space.";}}
				}
				public static String ExistSpace	
				{
					get
					{
						// &Select from available spaces keys on S.
						try	{return spaceWizard["Step0ExistSpace"].InnerText;}	catch	{return "&Select from available spaces on your network";}}
				}
				public static String NewSpace	
				{
					get
					{
						// &Create a new space: keys on C.
						try	{return spaceWizard["Step0NewSpace"].InnerText;}	catch	{return "&Create a new space:";}}
				}
				public static String Continue	
				{
					get
					{
						try	{return spaceWizard["Step0Continue"].InnerText;}	catch	{return "To continue, click Next.";}}
				}
			}

			/// <summary>
			/// Reads "Step1" elements. Its Title and Description fallbacks match Step0's, but they
			/// are separate elements.
			/// </summary>
			public class Step1
			{
				public static String Title	
				{
					get
					{
						try	{return spaceWizard["Step1Title"].InnerText;}	catch	{return "Welcome to the new space wizard";}}
				}
				public static String Description	
				{
					get
					{
						try	{return spaceWizard["Step1Description"].InnerText;}	catch	{return "This wizard guides you through the steps to create a new space.";}}
				}
				public static String Name	
				{
					get
					{
						// &Document Space Name: keys on D.
						try	{return spaceWizard["Step1Name"].InnerText;}	catch	{return "&Document Space Name:";}}
				}
				public static String SpaceDesc	
				{
					get
					{
						// De&scription: keys on s.
						try	{return spaceWizard["Step1SpaceDesc"].InnerText;}	catch	{return "De&scription:";}}
				}
				
				public static String Continue	
				{
					get
					{
						try	{return spaceWizard["Step1Continue"].InnerText;}	catch	{return "To continue, click Next.";}}
				}
			}
			/// <summary>
			/// Reads "Step1_2" elements, with the underscore kept in the element names.
			/// </summary>
			public class	Step1_2
			{
				public static String Title	
				{
					get
					{
						// Ends in an ellipsis.
						try	{return spaceWizard["Step1_2Title"].InnerText;}	catch	{return "Looking for available spaces...";}}
				}
				public static String Label1	
				{
					get
					{
						try	{return spaceWizard["Step1_2Label1"].InnerText;}	catch	{return "Please wait...";}}
				}
			}
			/// <summary>
			/// Reads "Step2" elements for the storage and catalog folder page.
			/// </summary>
			public class Step2
			{
				public static String Title	
				{
					get
					{
						try	{return spaceWizard["Step2Title"].InnerText;}	catch	{return "Select Storage Folder";}}
				}
				public static String Description	
				{
					get
					{
						// Long sentence with no placeholder.
						try	{return spaceWizard["Step2Description"].InnerText;}	catch	{return "Your Document Space files are stored in the folder you specify. Accept the default folder shown, or enter a different folder.";}}
				}
				public static String StorageFolder	
				{
					get
					{
						try	{return spaceWizard["Step2StorageFolder"].InnerText;}	catch	{return "LansaRel file &storage folder:";}}
				}
				public static String Browse1	
				{
					get
					{
						// Browse1 and Browse2 fall back to "&Browse" and "B&rowse", so the two
						// buttons keep different access keys.
						try	{return spaceWizard["Step2Browse1"].InnerText;}	catch	{return "&Browse";}}
				}
				public static String CatalogFolder	
				{
					get
					{
						try	{return spaceWizard["Step2CatalogFolder"].InnerText;}	catch	{return "LansaRel &catalog index folder:";}}
				}
				public static String Browse2	
				{
					get
					{
						// B&rowse keys on r, not b.
						try	{return spaceWizard["Step2Browse2"].InnerText;}	catch	{return "B&rowse";}}
				}
				public static String SelectStorageFolder	
				{
					get
					{
						try	{return spaceWizard["Step2SelectStorageFolder"].InnerText;}	catch	{return "Select file storage folder:";}}
				}
				public static String SelectCatalogFolder	
				{
					get
					{
						try	{return spaceWizard["Step2SelectCatalogFolder"].InnerText;}	catch	{return "Select catalog index folder:";}}
				}
				public static String InvalidCatalogFolder	
				{
					get
					{
						// No placeholder.
						try	{return spaceWizard["Step2InvalidCatalogFolder"].InnerText;}	catch	{return "The folder you specified cannot be used as a catalog folder.";}}
				}
			}
			/// <summary>
			/// Reads "Step2_2" elements for the page that picks an existing space.
			/// </summary>
			public class Step2_2
			{
				public static String Title	
				{
					get
					{
						try	{return spaceWizard["Step2_2Title"].InnerText;}	catch	{return "Select space";}}
				}
				public static String Description	
				{
					get
					{
						// Contains escaped double quotes around a phrase; an XML entry can write
						// them literally in element text.
						try	{return spaceWizard["Step2_2Description"].InnerText;}	catch	{return "Please select a space name from the list you want to connect to. If the space name doesn’t appear in the list you can still connect to it by selecting \"Choose another space\" within the list and entering the space address.";}}
				}
				public static String Spaces	
				{
					get
					{
						try	{return spaceWizard["Step2_2Spaces"].InnerText;}	catch	{return "Available &spaces:";}}
				}
				public static String Version	
				{
					get
					{
						try	{return spaceWizard["Step2_2Version"].InnerText;}	catch	{return "Version";}}
				}
				public static String Space	
				{
					get
					{
						try	{return spaceWizard["Step2_2Space"].InnerText;}	catch	{return "Space:";}}
				}
				public static String AnotherSpace	
				{
					get
					{
						// Server &name or Url: keys on n.
						try	{return spaceWizard["Step2_2AnotherSpace"].InnerText;}	catch	{return "Server &name or Url:";}}
				}
				public static String ChooseAnotherSpace	
				{
					get
					{
						try	{return spaceWizard["Step2_2ChooseAnotherSpace"].InnerText;}	catch	{return "Choose another space";}}
				}
			}
			/// <summary>
			/// Reads "Step3" elements for the database configuration page.
			/// </summary>
			public class Step3
			{
				public static String Title	
				{
					get
					{
						try	{return spaceWizard["Step3Title"].InnerText;}	catch	{return "Database Configuration";}}
				}
				public static String Description	
				{
					get
					{
						try	{return spaceWizard["Step3Description"].InnerText;}	catch	{return "Please specify how LansaRel will connect to Database Server.";}}
				}
				public static String DatabaseServer	
				{
					get
					{
						// &Database Server: keys on D.
						try	{return spaceWizard["Step3DatabaseServer"].InnerText;}	catch	{return "&Database Server:";}}
				}
				public static String SQLConfiguration	
				{
					get
					{
						try	{return spaceWizard["Step3SQLConfiguration"].InnerText;}	catch	{return "SQL Server Configuration";}}
				}
				public static String OracleConfiguration	
				{
					get
					{
						try	{return spaceWizard["Step3OracleConfiguration"].InnerText;}	catch	{return "Oracle Configuration";}}
				}
				public static String SQLServer	
				{
					get
					{
						// &Server: keys on S.
						try	{return spaceWizard["Step3SQLServer"].InnerText;}	catch	{return "&Server:";}}
				}
				public static String SQLDatabase	
				{
					get
					{
						try	{return spaceWizard["Step3SQLDatabase"].InnerText;}	catch	{return "&Database Name:";}}
				}
				public static String SQLAuthentication	
				{
					get
					{
						// Ends in a colon and has no access key.
						try	{return spaceWizard["Step3SQLAuthentication"].InnerText;}	catch	{return "Connect using (SQL Server authentication):";}}
				}
				public static String SQLUserName	
				{
					get
					{
						try	{return spaceWizard["Step3SQLUserName"].InnerText;}	catch	{return "&Login name:";}}
				}
				public static String SQLPassword	
				{
					get
					{
						try	{return spaceWizard["Step3SQLPassword"].InnerText;}	catch	{return "&Password:";}}
				}
				public static String OraServer	
				{
					get
					{
						// The element is named Step3OraServer, but the fallback reads "&Service:".
						try	{return spaceWizard["Step3OraServer"].InnerText;}	catch	{return "&Service:";}}
				}
				public static String OraUser	
				{
					get
					{
						try	{return spaceWizard["Step3OraUser"].InnerText;}	catch	{return "&Username:";}}
				}
				public static String OraUserPassword	
				{
					get
					{
						try	{return spaceWizard["Step3OraUserPassword"].InnerText;}	catch	{return "&Password:";}}
				}
				public static String OraCreateUser	
				{
					get
					{
						// &Create if user does not exist keys on C.
						try	{return spaceWizard["Step3OraCreateUser"].InnerText;}	catch	{return "&Create if user does not exist";}}
				}
				public static String OraDba	
				{
					get
					{
						// Long label with a parenthetical note and no access key.
						try	{return spaceWizard["Step3OraDba"].InnerText;}	catch	{return "DBA User (This will be used to configure LansaRel user at the installation time):";}}
				}
				public static String OraDbaUser	
				{
					get
					{
						try	{return spaceWizard["Step3OraDbaUser"].InnerText;}	catch	{return "&Username:";}}
				}
				public static String OraDbaPassword	
				{
					get
					{
						try	{return spaceWizard["Step3OraDbaPassword"].InnerText;}	catch	{return "&Password:";}}
				}
				
				public static String ConnectionFail	
				{
					get
					{
						// No placeholder.
						try	{return spaceWizard["Step3ConnectionFail"].InnerText;}	catch	{return "Unable to connect to the specified database server.";}}
				}
                     /// <summary>
                     /// Ends in a colon and lists no characters itself.
                     /// </summary>
                     public static String InvalidCharInDatabaseName	
				{
					get
					{
						try	{return spaceWizard["Step3InvalidCharInDatabaseName"].InnerText;}	catch	{return "A database name cannot contain any of the following characters:";}}
				}
			}
			/// <summary>
			/// Reads "Step3_2" elements for the credentials page.
			/// </summary>
			public class Step3_2
			{
				public static String Title	
				{
					get
					{
						try	{return spaceWizard["Step3_2Title"].InnerText;}	catch	{return "Connect as...";}}
				}
				public static String Description	
				{
					get
					{
						try	{return spaceWizard["Step3_2Description"].InnerText;}	catch	{return "Please specify a user name and password to use for connecting to the space.";}}
				}
				public static String Different	
				{
					get
					{
						// Connect as &another user keys on a.
						try	{return spaceWizard["Step3_2Different"].InnerText;}	catch	{return "Connect as &another user";}}
				}
				public static String ConnectAs	
				{
					get
					{
						try	{return spaceWizard["Step3_2ConnectAs"].InnerText;}	catch	{return "Connect as:";}}
				}
				public static String UserName	
				{
					get
					{
						try	{return spaceWizard["Step3_2UserName"].InnerText;}	catch	{return "&User name:";}}
				}
				public static String Password	
				{
					get
					{
						try	{return spaceWizard["Step3_2Password"].InnerText;}	catch	{return "&Password:";}}
				}
				public static String RememberPassword	
				{
					get
					{
						try	{return spaceWizard["Step3_2RememberPassword"].InnerText;}	catch	{return "&Remember my password";}}
				}
				public static String Current	
				{
					get
					{
						// One argument after the access-keyed verb: String.Format(text, "user1")
						// gives "&Connect using user1".
						try	{return spaceWizard["Step3_2Current"].InnerText;}	catch	{return "&Connect using {0}";}}
				}
			}
			/// <summary>
			/// Reads "Step3a_2" elements for the space naming page.
			/// </summary>
			public class Step3a_2
			{
				public static String Title	
				{
					get
					{
						try	{return spaceWizard["Step3a_2Title"].InnerText;}	catch	{return "Space name";}}
				}
				public static String Description	
				{
					get
					{
						try	{return spaceWizard["Step3a_2Description"].InnerText;}	catch	{return "Please specify the name of the space that will help you easily identify it.";}}
				}
				public static String DisplayName	
				{
					get
					{
						// &Space name: keys on S.
						try	{return spaceWizard["Step3a_2DisplayName"].InnerText;}	catch	{return "&Space name:";}}
				}
				public static String Reconnect	
				{
					get
					{
						// Same fallback as AddPeerDialog.Reconnect, but read from SpaceWizard.
						try	{return spaceWizard["Step3a_2Reconnect"].InnerText;}	catch	{return "&Reconnect at logon";}}
				}
			}
			/// <summary>
			/// Reads "Step4" elements for the summary page.
			/// </summary>
			public class Step4
			{
				public static String Title	
				{
					get
					{
						try	{return spaceWizard["Step4Title"].InnerText;}	catch	{return "Start creating new space";}}
				}
				public static String Description	
				{
					get
					{
						try	{return spaceWizard["Step4Description"].InnerText;}	catch	{return "You have successfully specified the information required to create a new space. Please review the selections below and click on Next.";}}
				}
				public static String Summary	
				{
					get
					{
						// &Summary: keys on S.
						try	{return spaceWizard["Step4Summary"].InnerText;}	catch	{return "&Summary:";}}
				}
			}
			/// <summary>
			/// Reads "Step5" elements for the progress page.
			/// </summary>
			public class Step5
			{
				public static String Title	
				{
					get
					{
						try	{return spaceWizard["Step5Title"].InnerText;}	catch	{return "Creating New Space";}}
				}
				public static String Description	
				{
					get
					{
						// One argument at the start: String.Format(text, "Main") gives "Main space
						// is being created."
						try	{return spaceWizard["Step5Description"].InnerText;}	catch	{return "{0} space is being created.";}}
				}
			}
			/// <summary>
			/// Reads "Step6" elements for the final page.
			/// </summary>
			public class Step6
			{
				public static String Title	
				{
					get
					{
						try	{return spaceWizard["Step6Title"].InnerText;}	catch	{return "LansaRel new space wizard complete";}}
				}
				public static String Description	
				{
					get
					{
						try	{return spaceWizard["Step6Description"].InnerText;}	catch	{return "You have successfully completed the new space wizard.";}}
				}
				public static String ClickFinish	
				{
					get
					{
						try	{return spaceWizard["Step6ClickFinish"].InnerText;}	catch	{return "Click Finish to exit.";}}
				}
			}
		}
		/// <summary>
		/// Texts for the publishing wizard, from the PublishWizard section with step-prefixed
		/// element names. Step8 is the exception and reads its elements from the SpaceWizard
		/// section.
		/// </summary>
		internal class PublishWizard
		{
			public static String Title	
			{
				get
				{
					try	{return publishWizard["Title"].InnerText;}	catch	{return "LansaRel Publishing Wizard";}}
			}
			public static String QuitPrompt	
			{
				get
				{
					// A question with no placeholder.
					try	{return publishWizard["QuitPrompt"].InnerText;}	catch	{return "Publishing list creation is not complete. Are you sure you want to cancel it?";}}
			}
			public static String Everyone	
			{
				get
				{
					try	{return publishWizard["Everyone"].InnerText;}	catch	{return "Everyone";}}
			}
			public static String InvalidEmail	
			{
				get
				{
					// No placeholder.
					try	{return publishWizard["InvalidEmail"].InnerText;}	catch	{return "Invalid email format";}}
			}
			public static String EmailAlreadyExist	
			{
				get
				{
					// No placeholder.
					try	{return publishWizard["EmailAlreadyExist"].InnerText;}	catch	{return "Email already exists in the list";}}
			}
			public static String Size	
			{
				get
				{
					try	{return publishWizard["Size"].InnerText;}	catch	{return "Size";}}
			}
			public static String Username	
			{
				get
				{
					try	{return publishWizard["Username"].InnerText;}	catch	{return "Username";}}
			}
			public static String View	
			{
				get
				{
					try	{return publishWizard["View"].InnerText;}	catch	{return "View";}}
			}
			public static String Review	
			{
				get
				{
					try	{return publishWizard["Review"].InnerText;}	catch	{return "Review";}}
			}
			public static String Finalize	
			{
				get
				{
					try	{return publishWizard["Finalize"].InnerText;}	catch	{return "Finalize";}}
			}
			public static String Comment	
			{
				get
				{
					try	{return publishWizard["Comment"].InnerText;}	catch	{return "Comment";}}
			}
			public static String ViewDoc	
			{
				get
				{
					// &View keys on V; the View property just above reads a separate element with
					// no access key.
					try	{return publishWizard["ViewDoc"].InnerText;}	catch	{return "&View";}}
			}
			public static String AutoGenereted	
			{
				get
				{
					// The element name is spelled AutoGenereted, as is the fallback text.
					try	{return publishWizard["AutoGenereted"].InnerText;}	catch	{return "Auto Genereted";}}
			}
			public static String LastGenereted	
			{
				get
				{
					// The element name is spelled LastGenereted.
					try	{return publishWizard["LastGenereted"].InnerText;}	catch	{return "Last Genereted";}}
			}
			public static String ManualPassword	
			{
				get
				{
					// The element is named ManualPassword, but the fallback is just "Manual".
					try	{return publishWizard["ManualPassword"].InnerText;}	catch	{return "Manual";}}
			}
			public static String PublishListAlreadyExist	
			{
				get
				{
					// No placeholder.
					try	{return publishWizard["PublishListAlreadyExist"].InnerText;}	catch	{return "A publish list with the name you specified already exists.";}}
			}
			
			/// <summary>
			/// Reads "Step0" elements from the PublishWizard section, apart from SpaceWizard's own
			/// Step0 elements.
			/// </summary>
			public class Step0
			{
				public static String Title	
				{
					get
					{
						try	{return publishWizard["Step0Title"].InnerText;}	catch	{return "Connecting to publish server";}}
				}
				public static String PleaseWait	
				{
					get
					{
						// Same fallback as SpaceWizard.Step1_2.Label1, but a separate element in a
						// separate section.
						try	{return publishWizard["Step0PleaseWait"].InnerText;}	catch	{return "Please wait...";}}
				}
			}
			/// <summary>
			/// Reads "Step1" elements for the list-naming page.
			/// </summary>
			public class Step1
			{
				public static String Title	
				{
					get
					{
						try	{return publishWizard["Step1Title"].InnerText;}	catch	{return "Welcome to the Publishing Wizard";}}
				}
				public static String Description	
				{
					get
					{
						try	{return publishWizard["Step1Description"].InnerText;}	catch	{return "This wizard guides you through the steps to publishing a list of documents.";}}
				}

				public static String Name	
				{
					get
					{
						// &Publish list name: keys on P.
						try	{return publishWizard["Step1Name"].InnerText;}	catch	{return "&Publish list name:";}}
				}
				public static String PublishListName	
				{
					get
					{
						// One argument: String.Format(text, 2) gives "Publish List 2".
						try	{return publishWizard["Step1PublishListName"].InnerText;}	catch	{return "Publish List {0}";}}
				}
			}
			/// <summary>
			/// Reads "Step2" elements for the document selection page.
			/// </summary>
			public class Step2
			{
				public static String Title	
				{
					get
					{
						try	{return publishWizard["Step2Title"].InnerText;}	catch	{return "Select documents";}}
				}
				public static String Description	
				{
					get
					{
						try	{return publishWizard["Step2Description"].InnerText;}	catch	{return "Select the documents that you want to publish.";}}
				}
				
				public static String Documents	
				{
					get
					{
						// &Available documents: keys on A.
						try	{return publishWizard["Step2Documents"].InnerText;}	catch	{return "&Available documents:";}}
				}
				public static String CheckAll	
				{
					get
					{
						// &Select / deselect all keys on S.
						try	{return publishWizard["Step2CheckAll"].InnerText;}	catch	{return "&Select / deselect all";}}
				}
			}
			/// <summary>
			/// Reads "Step3" elements for the recipient selection page.
			/// </summary>
			public class Step3
			{
				public static String Title	
				{
					get
					{
						try	{return publishWizard["Step3Title"].InnerText;}	catch	{return "Select contacts";}}
				}
				public static String Description	
				{
					get
					{
						// "\r\n" splits the fallback into two lines.
						try	{return publishWizard["Step3Description"].InnerText;}	catch	{return "Select recipients for this list.\r\nChoose a contact and click Add to add to List Recipients";}}
				}

				public static String Contacts	
				{
					get
					{
						// &Contacts: keys on C.
						try	{return publishWizard["Step3Contacts"].InnerText;}	catch	{return "&Contacts:";}}
				}
				public static String ListRecipients	
				{
					get
					{
						// &List Recipients: keys on L.
						try	{return publishWizard["Step3ListRecipients"].InnerText;}	catch	{return "&List Recipients:";}}
				}
			}
			/// <summary>
			/// Reads "Step4" elements for the access and password page.
			/// </summary>
			public class Step4
			{
				public static String Title	
				{
					get
					{
						try	{return publishWizard["Step4Title"].InnerText;}	catch	{return "Publishing list security";}}
				}
				public static String Description	
				{
					get
					{
						// Long sentence with no placeholder.
						try	{return publishWizard["Step4Description"].InnerText;}	catch	{return "To password protect the document(s) you are sending, select the Restricted Access radio button and accept or change the automatically generated password. These username and password details will be included in the accompanying email message.";}}
				}
				
				public static String PublicAccess	
				{
					get
					{
						// &Public Access keys on P.
						try	{return publishWizard["Step4PublicAccess"].InnerText;}	catch	{return "&Public Access";}}
				}
				public static String RestrictedAccess	
				{
					get
					{
						// &Restricted Access keys on R.
						try	{return publishWizard["Step4RestrictedAccess"].InnerText;}	catch	{return "&Restricted Access";}}
				}
				public static String ContactPassword	
				{
					get
					{
						// &Contact Password: keys on C.
						try	{return publishWizard["Step4ContactPassword"].InnerText;}	catch	{return "&Contact Password:";}}
				}
				public static String Username	
				{
					get
					{
						try	{return publishWizard["Step4Username"].InnerText;}	catch	{return "Username";}}
				}
				public static String PasswordType	
				{
					get
					{
						// The fallback is the single word "PasswordType", with no space.
						try	{return publishWizard["Step4PasswordType"].InnerText;}	catch	{return "PasswordType";}}
				}
				public static String Password	
				{
					get
					{
						try	{return publishWizard["Step4Password"].InnerText;}	catch	{return "Password";}}
				}
			}
			/// <summary>
			/// Reads "Step5" elements for the per-recipient review page, except Comment.
			/// </summary>
			public class Step5
			{
				public static String Title	
				{
					get
					{
						try	{return publishWizard["Step5Title"].InnerText;}	catch	{return "Review settings";}}
				}
				public static String Description	
				{
					get
					{
						try	{return publishWizard["Step5Description"].InnerText;}	catch	{return "Specify actions and comment for each document for each user.";}}
				}
				
				public static String Documents	
				{
					get
					{
						try	{return publishWizard["Step5Documents"].InnerText;}	catch	{return "&Documents:";}}
				}
				public static String ExternalUsers	
				{
					get
					{
						// The element is named Step5ExternalUsers, but the fallback reads
						// "&Recipient action / comment:".
						try	{return publishWizard["Step5ExternalUsers"].InnerText;}	catch	{return "&Recipient action / comment:";}}
				}
				public static String Comment	
				{
					get
					{
						// Reads the unprefixed Comment element, the same one as
						// PublishWizard.Comment. When that element exists both properties return
						// the same text; when it is missing this one gives "Comment..." and the
						// outer one gives "Comment".
						try	{return publishWizard["Comment"].InnerText;}	catch	{return "Comment...";}}
				}
			}
			/// <summary>
			/// Reads "Step6" elements for the summary page.
			/// </summary>
			public class Step6
			{
				public static String Title	
				{
					get
					{
						try	{return publishWizard["Step6Title"].InnerText;}	catch	{return "Start creating publishing list";}}
				}
				public static String Description	
				{
					get
					{
						try	{return publishWizard["Step6Description"].InnerText;}	catch	{return "You have successfully specified the information required to create a publishing list. Please review the Summary and click Next > to continue.";}}
				}
				public static String Summary	
				{
					get
					{
						// &Summary: keys on S.
						try	{return publishWizard["Step6Summary"].InnerText;}	catch	{return "&Summary:";}}
				}
				public static String PublishListName	
				{
					get
					{
						// Ends in a colon, with no access key.
						try	{return publishWizard["Step6PublishListName"].InnerText;}	catch	{return "Publishing list name:";}}
				}
				public static String Access	
				{
					get
					{
						try	{return publishWizard["Step6Access"].InnerText;}	catch	{return "Access:";}}
				}
				public static String Public	
				{
					get
					{
						try	{return publishWizard["Step6Public"].InnerText;}	catch	{return "Public";}}
				}
				public static String Restricted	
				{
					get
					{
						try	{return publishWizard["Step6Restricted"].InnerText;}	catch	{return "Restricted";}}
				}
				public static String Recipients	
				{
					get
					{
						try	{return publishWizard["Step6Recipients"].InnerText;}	catch	{return "Recipients:";}}
				}
			}
			/// <summary>
			/// Reads "Step7" elements for the progress page.
			/// </summary>
			public class Step7
			{
				public static String Title	
				{
					get
					{
						try	{return publishWizard["Step7Title"].InnerText;}	catch	{return "Creating publish list";}}
				}
				public static String Description	
				{
					get
					{
						// One quoted argument: String.Format(text, "List1") gives "'List1' publish
						// list is being created."
						try	{return publishWizard["Step7Description"].InnerText;}	catch	{return "'{0}' publish list is being created.";}}
				}
			}
			/// <summary>
			/// All three properties here read Step8 elements from the SpaceWizard section, not from
			/// the PublishWizard section.
			/// </summary>
			public class Step8
			{
				public static String Title	
				{
					get
					{
						// Reads the SpaceWizard section, so the XML entry belongs there.
						try	{return spaceWizard["Step8Title"].InnerText;}	catch	{return "Publishing list created";}}
				}
				public static String Description	
				{
					get
					{
						// Ends in a colon.
						try	{return spaceWizard["Step8Description"].InnerText;}	catch	{return "You have successfully completed the publishing list wizard:";}}
				}
				public static String URL	
				{
					get
					{
						// Also read from the SpaceWizard section.
						try	{return spaceWizard["Step8URL"].InnerText;}	catch	{return "URL:";}}
				}
			}
		}
		/// <summary>
		/// Failure message texts from the Exceptions section. Most take the affected item's name as
		/// {0}, and a few are fixed sentences with no placeholder.
		/// </summary>
		public class Exceptions
		{
			public static String LansaRelExpired	
			{
				get
				{
					// A fixed two-line text with no placeholder.
					try	{return exceptions["LansaRelExpired"].InnerText;}	catch	{return "Your evaluation period has expired and you require a product key to continue using LansaRel.\n\rPlease visit the LansaRel web site www.vendor.example to purchase a product key.";}}
			}
			public static String GetPeer	
			{
				get
				{
					// One argument: String.Format(text, "peerA") gives "peerA is not accessible."
					try	{return exceptions["GetPeer"].InnerText;}	catch	{return "{0} is not accessible.";}}
			}
			public static String Open	
			{
				get
				{
					// One argument: String.Format(text, "a.doc") gives "Cannot open a.doc."
					try	{return exceptions["Open"].InnerText;}	catch	{return "Cannot open {0}.";}}
			}
			public static String Return	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Return"].InnerText;}	catch	{return "Cannot return {0}.";}}
			}
			public static String Finalize	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Finalize"].InnerText;}	catch	{return "Cannot finalize {0}.";}}
			}
			public static String CancelFinalize	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["CancelFinalize"].InnerText;}	catch	{return "Cannot cancel finalize {0}.";}}
			}
			public static String Checkout	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Checkout"].InnerText;}	catch	{return "Cannot checkout {0}.";}}
			}
			public static String UndoCheckout	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["UndoCheckout"].InnerText;}	catch	{return "Cannot undo checkout {0}.";}}
			}
			public static String CreateShortcut	
			{
				get
				{
					// No placeholder, unlike most texts here.
					try	{return exceptions["CreateShortcut"].InnerText;}	catch	{return "Cannot create shortcut.";}}
			}
			public static String Shred	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Shred"].InnerText;}	catch	{return "Cannot shred {0}.";}}
			}
			public static String Remove	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Remove"].InnerText;}	catch	{return "Cannot remove {0}.";}}
			}
			public static String Restore	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Restore"].InnerText;}	catch	{return "Cannot restore {0}.";}}
			}
			public static String RemoveVersions	
			{
				get
				{
					// One argument after "version(s) of".
					try	{return exceptions["RemoveVersions"].InnerText;}	catch	{return "Cannot remove version(s) of {0}.";}}
			}
			public static String RestoreVersions	
			{
				get
				{
					// One argument after "version(s) of".
					try	{return exceptions["RestoreVersions"].InnerText;}	catch	{return "Cannot restore version(s) of {0}.";}}
			}
			public static String Migrate	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Migrate"].InnerText;}	catch	{return "Cannot migrate {0}.";}}
			}
			public static String Add	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Add"].InnerText;}	catch	{return "Cannot add {0}.";}}
			}
			public static String Save	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Save"].InnerText;}	catch	{return "Cannot save {0}.";}}
			}
			public static String Move	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Move"].InnerText;}	catch	{return "Cannot move {0}.";}}
			}
			public static String Copy	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Copy"].InnerText;}	catch	{return "Cannot copy {0}.";}}
			}
			public static String Send	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Send"].InnerText;}	catch	{return "Cannot send {0}.";}}
			}
			public static String SendDocuments	
			{
				get
				{
					// No placeholder; "(s)" covers one or more documents.
					try	{return exceptions["SendDocuments"].InnerText;}	catch	{return "Cannot send document(s).";}}
			}
			public static String Cancel	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Cancel"].InnerText;}	catch	{return "Cannot cancel {0}.";}}
			}
			public static String Reject	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Reject"].InnerText;}	catch	{return "Cannot reject {0}.";}}
			}
			public static String CreateNewFolder	
			{
				get
				{
					// One argument after "the folder".
					try	{return exceptions["CreateNewFolder"].InnerText;}	catch	{return "Cannot create the folder {0}.";}}
			}
			public static String CreateNewFile	
			{
				get
				{
					// One argument after "the file".
					try	{return exceptions["CreateNewFile"].InnerText;}	catch	{return "Cannot create the file {0}.";}}
			}
			public static String Wipe
			{
				get
				{
					// The element is named Wipe, and the fallback speaks of removing
					// classification from {0}.
					try	{return exceptions["Wipe"].InnerText;}	catch	{return "Cannot remove classification from {0}.";}}
			}
			public static String SendToFavorites	
			{
				get
				{
					// One argument before "to Favorites".
					try	{return exceptions["SendToFavorites"].InnerText;}	catch	{return "Cannot send {0} to Favorites.";}}
			}
			public static String RemoveFromFavorites	
			{
				get
				{
					// One argument before "from Favorites".
					try	{return exceptions["RemoveFromFavorites"].InnerText;}	catch	{return "Cannot remove {0} from Favorites.";}}
			}
			public static String SendToTemplates	
			{
				get
				{
					// One argument before "to Templates".
					try	{return exceptions["SendToTemplates"].InnerText;}	catch	{return "Cannot send {0} to Templates.";}}
			}
			public static String RemoveFromTemplates	
			{
				get
				{
					// One argument before "from Templates".
					try	{return exceptions["RemoveFromTemplates"].InnerText;}	catch	{return "Cannot remove {0} from Templates.";}}
			}
			public static String Rename	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Rename"].InnerText;}	catch	{return "Cannot rename {0}.";}}
			}
			public static String Apply	
			{
				get
				{
					// One unquoted argument.
					try	{return exceptions["Apply"].InnerText;}	catch	{return "Cannot apply {0}.";}}
			}
			public static String ChangeStorage	
			{
				get
				{
					// No placeholder.
					try	{return exceptions["ChangeStorage"].InnerText;}	catch	{return "Cannot change storage.";}}
			}
		}
	}
}
