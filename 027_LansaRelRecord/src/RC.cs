/*
 * Central place for install paths and user messages. The install root is read once from
 * HKEY_LOCAL_MACHINE in the registry and cached, and the config and log folders sit below it. The
 * static constructor loads a message XML file from the config folder. Each Messages property
 * returns the text of its named element, or built-in English text when the file or element is
 * missing.
 */
using System;
using System.Xml;

namespace LansaRel.Record
{
	public class RC
	{
		#region Variables_____________________________________________
		public const string LansaRelRegPath = @"Software\TORTEZA\LansaRel\";
		/// <summary>
		/// Stays null when loading failed, which sends every message property to its fallback text.
		/// </summary>
		static XmlNode messages;

		internal class Consts
		{
			/// <summary>
			/// Shown after InvalidCharInFileName when a rename fails on a bad character.
			/// </summary>
			public const string invalidFileChars = @"\/:*?""<>|";
		}
		#endregion

		#region Constructors & Destructors____________________________
		/// <summary>
		/// Runs Initialize before RC is first used, and Initialize reads Root and so the registry.
		/// </summary>
		static RC()
		{
			Initialize();
		}
		#endregion

		#region Public methods________________________________________
		/// <summary>
		/// Calling it again reloads the file; any failure is ignored and leaves messages as it was.
		/// </summary>
		public static void Initialize()
		{
			try
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.Load(ConfigPath + "LansaRel.Record.xml");
				XmlNode root = doc["Root"];
				messages = root["Messages"];
			}
			catch
			{
			}
		}

		public static string Root
		{
			get
			{
				// Cached after the first read. The Path value defaults to an empty string, and the
				// result always ends in exactly one backslash.
				if(root == null)
				{
					using(Microsoft.Win32.RegistryKey key = 
							  Microsoft.Win32.Registry.LocalMachine.OpenSubKey(LansaRelRegPath + "InstallRoot"))
					{
						root = key.GetValue("Path", "").ToString();
						root = root.TrimEnd('\\') + '\\';
					}
				}
				return root;
			}
		}

		public static string ConfigPath
		{
			get
			{
				return Root + @"Config\";
			}
		}

		public static string LogPath
		{
			get
			{
				return Root + @"Log\";
			}
		}
		#endregion

		#region Messages_______________________________________________
		/// <summary>
		/// Backing field for Root; it is null until the first read.
		/// </summary>
		static string root = null;

		public class Messages
		{
			public static string FileInvalid
			{
				get
				{
					try
					{
						// Any failure, including a null messages node or a missing element,
						// returns the fallback text; every property below follows this pattern.
						return messages["FileInvalid"].InnerText;
					}
					catch
					{
						return "File is invalid.";
					}
				}
			}

			public static string FileNotFound
			{
				get
				{
					try
					{
						return messages["FileNotFound"].InnerText;
					}
					catch
					{
						return "File not found.";
					}
				}
			}

			public static string PathNotFound
			{
				get
				{
					try
					{
						return messages["PathNotFound"].InnerText;
					}
					catch
					{
						return "Path not found.";
					}
				}
			}

			public static string ItemNotFound
			{
				get
				{
					try
					{
						return messages["ItemNotFound"].InnerText;
					}
					catch
					{
						return "Item not found";
					}
				}
			}
			
			public static string DuplicateFolder
			{
				get
				{
					try
					{
						return messages["DuplicateFolder"].InnerText;
					}
					catch
					{
						return "A folder with the name you specified already exists.";
					}
				}
			}

			public static string DuplicateFile
			{
				get
				{
					try
					{
						return messages["DuplicateFile"].InnerText;
					}
					catch
					{
						return "A file with the name you specified already exists.";
					}
				}
			}

			public static string DuplicateFact
			{
				get 
				{
					try
					{
						return messages["DuplicateFact"].InnerText;
					}
					catch
					{
						return "A fact with the name you specified already exists.";
					}
				}
			}

			public static string DuplicateInfo
			{
				get
				{
					try
					{
						return messages["DuplicateInfo"].InnerText;
					}
					catch
					{
						return "An info with the name you specified already exists.";
					}
				}
			}

			public static string DuplicateProperty
			{
				get
				{
					try
					{
						return messages["DuplicateProperty"].InnerText;
					}
					catch
					{
						return "A property with the name you specified already exists.";
					}
				}
			}

			public static string InvalidCharInFileName
			{
				get
				{
					try
					{
						return messages["InvalidCharInFileName"].InnerText;
					}
					catch
					{
						return "A filename cannot contain any of the following characters:";
					}
				}
			}

			public static string InvalidCharInFolderName
			{
				get
				{
					try
					{
						return messages["InvalidCharInFolderName"].InnerText;
					}
					catch
					{
						return "A folder name cannot contain any of the following characters:";
					}
				}
			}

			public static string InvalidCharInFactName
			{
				get
				{
					try
					{
						return messages["InvalidCharInFactName"].InnerText;
					}
					catch
					{
						return "A fact name cannot contain any of the following characters:";
					}
				}
			}

		}
		#endregion
	}
}
