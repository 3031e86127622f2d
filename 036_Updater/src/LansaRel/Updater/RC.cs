/*
 * Supplies the updater's user-interface strings. The static constructor calls Initialize, which
 * finds the install folder through the registry and loads the Messages and Labels sections of an
 * XML file in its Config folder. Each property returns the text of the element with its own name,
 * and any failure on that path falls back to built-in English text. Failures include a missing
 * registry key, file, section or element.
 */
using System;
using System.Xml;

namespace LansaRel.Updater
{
	class RC
	{
	
		public const string TechnicalLogFile = "LansaRel Setup Detail.log";

		/// <summary>
		/// These stay null when Initialize fails, and reading InnerText through null throws, so
		/// each property's catch block returns its fallback text.
		/// </summary>
		private static XmlNode messages;
		private static XmlNode labels;
	
		static RC() 
		{
			Initialize();
		}

		/// <summary>
		/// Null means not yet computed; once set, even to an empty string, the registry is not read
		/// again.
		/// </summary>
		private static string installpath = null;
		public static string InstallPath
		{
			get
			{
				if(installpath==null)
				{
					try
					{
						// The temp folder is assigned first, so it remains the result if the
						// registry key is absent or opening it throws.
						installpath = System.IO.Path.GetTempPath();
						using(Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot"))
						{
							// A key with no Path value yields an empty string, so Initialize then
							// loads "\Config\LansaRel.Updater.xml" from the root of the current
							// drive.
							if(rk!=null)
								installpath = rk.GetValue("Path", "").ToString();
						}
					}
					catch {}
				}

				return installpath;
			}
		}

		public static string TechnicalLogFilePath
		{
			// GetTempPath ends with a directory separator, so plain concatenation forms a valid
			// file path.
			get	{ return System.IO.Path.GetTempPath() + TechnicalLogFile; }
		}

		/// <summary>
		/// Public, so it can be called again to reload the strings; if the file then cannot be
		/// loaded, the sections loaded earlier stay in place.
		/// </summary>
		public static void Initialize()
		{
			try 
			{
				XmlDocument xd = new XmlDocument();
				xd.XmlResolver = null;
				// This runs inside the static constructor, so swallowing every exception keeps a
				// bad or missing file from raising a type initialization error on first use of RC.
				xd.Load(InstallPath + "\\Config\\LansaRel.Updater.xml");
				XmlNode root = xd["Root"];
				messages = root["Messages"];
				labels = root["Labels"];
			}
			catch {}
		}

		public class Messages
		{

			public static string Successfull
			{ 
				// The fallback holds {0} and {1} format placeholders, and a replacement element
				// should keep both.
				get	{ try { return messages["Successfull"].InnerText; } catch { return "{0} ({1}) installed successfully."; } }
			}

			public static string RestartRequired
			{ 
				get	{ try { return messages["RestartRequired"].InnerText; } catch { return "(Restart required to applying changes.)"; } }
			}

			public static string NoUpdateAvailable
			{ 
				get	{ try { return messages["NoUpdateAvailable"].InnerText; } catch { return "There is no new update available."; } }
			}

			public static string InvalidUpdateURL
			{ 
				get	{ try { return messages["InvalidUpdateURL"].InnerText; } catch { return "Error: Invalid update patch URL."; } }
			}

			public static string DownloadFailed
			{ 
				get	{ try { return messages["DownloadFailed"].InnerText; } catch { return "Error: Download package failed."; } }
			}

			public static string UpdateFailed
			{ 
				get	{ try { return messages["UpdateFailed"].InnerText; } catch { return "Update installation failed.(error: {0})"; } }
			}

			public static string CancelCheck
			{ 
				// CancelCheck, CancelDownload and CancelUpdate share one fallback question, but
				// each can be worded differently in the XML.
				get	{ try { return messages["CancelCheck"].InnerText; } catch { return "Are you sure you want to cancel update?"; } }				
			}

			public static string CancelDownload
			{ 
				get	{ try { return messages["CancelDownload"].InnerText; } catch { return "Are you sure you want to cancel update?"; } }
			}

			public static string CancelDownloading
			{ 
				get	{ try { return messages["CancelDownloading"].InnerText; } catch { return "Are you sure you want to stop downloading and cancel update?"; } }
			}

			public static string CancelUpdate
			{ 
				get	{ try { return messages["CancelUpdate"].InnerText; } catch { return "Are you sure you want to cancel update?"; } }
			}
		}

		/// <summary>
		/// Each property looks up the same-named element under the Labels section, with the same
		/// fallback rule as Messages.
		/// </summary>
		public class Labels
		{
			public static string Title
			{ 
				get	{ try { return labels["Title"].InnerText; } catch { return "LansaRel Update Manager"; } }
			}

			public static string Cancel
			{ 
				// An ampersand marks the next letter as the keyboard access key when the text is
				// shown on a Windows Forms control.
				get	{ try { return labels["Cancel"].InnerText; } catch { return "&Cancel"; } }
			}

			public static string Download
			{ 
				get	{ try { return labels["Download"].InnerText; } catch { return "&Download"; } }
			}

			public static string Downloading
			{ 
				get	{ try { return labels["Downloading"].InnerText; } catch { return "Downloading"; } }
			}

			public static string DownloadComplete
			{ 
				get	{ try { return labels["DownloadComplete"].InnerText; } catch { return "Download Complete"; } }
			}

			public static string Update
			{ 
				get	{ try { return labels["Update"].InnerText; } catch { return "&Update"; } }
			}

			public static string Finish
			{ 
				get	{ try { return labels["Finish"].InnerText; } catch { return "&Finish"; } }
			}

			public static string Open
			{ 
				get	{ try { return labels["Open"].InnerText; } catch { return "&Open"; } }
			}
	
			public static string Exit
			{ 
				get	{ try { return labels["Exit"].InnerText; } catch { return "E&xit"; } }
			}

			public static string Updating
			{ 
				get	{ try { return labels["Updating"].InnerText; } catch { return "Updating"; } }
			}

			public static string Location
			{ 
				get	{ try { return labels["Location"].InnerText; } catch { return "Location:"; } }
			}

			public static string Percent
			{ 
				get	{ try { return labels["Percent"].InnerText; } catch { return "Size/Percent:"; } }
			}

			public static string Size
			{ 
				get	{ try { return labels["Size"].InnerText; } catch { return "Size:"; } }
			}

			public static string Version
			{ 
				get	{ try { return labels["Version"].InnerText; } catch { return "Version:"; } }
			}

			public static string DescCheck
			{ 
				get	{ try { return labels["DescCheck"].InnerText; } catch { return "LansaRel is checking for updates..."; } }
			}

			public static string DescDownload
			{ 
				get	{ try { return labels["DescDownload"].InnerText; } catch { return "{0} is available for update."; } }
			}

			public static string DescDownloading
			{ 
				get	{ try { return labels["DescDownloading"].InnerText; } catch { return "Downloading {0} ({1})..."; } }
			}

			public static string Desc1Update
			{ 
				get	{ try { return labels["Desc1Update"].InnerText; } catch { return "{0} ({1}) is ready to install."; } }
			}

			public static string Desc2Update
			{ 
				get	{ try { return labels["Desc2Update"].InnerText; } catch { return "To continue click \"Update\"."; } }
			}

			public static string Desc1Updating
			{ 
				get	{ try { return labels["Desc1Updating"].InnerText; } catch { return "Updating {0} ({1})..."; } }
			}

			public static string Desc2Updating
			{ 
				get	{ try { return labels["Desc2Updating"].InnerText; } catch { return "It may take a few minutes."; } }
			}
		}
	}
}
