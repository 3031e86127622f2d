/*
 * Supplies installer text that can be replaced per installation. The static constructor reads the
 * install root path from the LansaRel InstallRoot registry key and loads
 * config\LansaRel.CustomActions.xml under it. It keeps the Root/Exceptions and Root/Messages nodes
 * in static fields. Each property looks up a child element by name and returns its inner text. If
 * the key, file, section or element is missing, the lookup throws, and the catch returns a
 * built-in English default instead.
 */
using System.Xml;
using Microsoft.Win32;
using System.IO;

namespace LansaRel.CustomActions
{
	public class RC
	{
		public static string LansaRel {get{return "LansaRel";}}
		/// <summary>
		/// These stay null if loading fails, which sends every lookup below into its default text.
		/// </summary>
		static XmlNode exceptions, messages;
		static RC()
		{
            try
            {
                XmlDocument doc = new XmlDocument();
                string rootPath = (string)Registry.LocalMachine.OpenSubKey(@"Software\TORTEZA\LansaRel\InstallRoot").GetValue("Path");
                doc.Load(rootPath + @"\config\LansaRel.CustomActions.xml");
                XmlNode root = doc["Root"];
                exceptions = root["Exceptions"];
                messages = root["Messages"];
            }
            catch { }
		}

		public class Exceptions
		{
			public static string CanNotContinue
			{
				get
				{
					try{return RC.exceptions["CanNotContinue"].InnerText;}
					catch{return "An error has occurred during the installation. Setup is unable to continue.";}
				}
			}

			public static string InstanceError
			{
				get
				{
					try{return RC.exceptions["InstanceError"].InnerText;}
					catch{return "A LansaRel instance of Microsoft SQL Server Desktop Engine has already been installed on your computer. \nPlease restart your computer and try again.";}
				}
			}

			public static string SQLServerError
			{
				get
				{
                    try { return RC.exceptions["SQLServerError"].InnerText; }
                    catch { return "Setup cannot proceed because it is unable to connect to \"{0}\". \nPlease verify the database connection information and try again."; }
				}
			}

			public static string InvalidParameter
			{
				get
				{
					try{return RC.exceptions["InvalidParameter"].InnerText;}
					catch{return "Invalid Parameter.";}
				}
			}

			public static string CanNotAddTables
			{
				get
				{
					try{return RC.exceptions["CanNotAddTables"].InnerText;}
					catch{return "Could not add tables.";}
				}
			}
			public static string CanNotUpdateTables
			{
				get
				{
					try{return RC.exceptions["CanNotUpdateTables"].InnerText;}
					catch{return "Could not update database.";}
				}
			}

			public static string FillConfigError
			{
				get
				{
					try{return RC.exceptions["FillConfigError"].InnerText;}
					catch{return "Fill LansaRel configuration data error.";}
				}
			}

			public static string SetUserPrivilagesFail
			{
				get
				{
					try{return RC.exceptions["SetUserPrivilagesFail"].InnerText;}
					catch{return "Setting LansaRel users privilege failed.";}
				}
			}

			public static string CorporateFailed
			{
				get
				{
					try{return RC.exceptions["CorporateFailed"].InnerText;}
					catch{return "Corporate installation Failed.";}
				}
			}

			public static string UnableAccessToStorage
			{
				get
				{
					try{return RC.exceptions["UnableAccessToStorage"].InnerText;}
					catch{return "Setup was unable to access file storage.";}
				}
			}


		}

		public class Messages
		{
			public static string RemoveDocuments
			{
				get
				{
					try{return RC.messages["RemoveDocuments"].InnerText;}
					catch{return "You can recover your documents after uninstallation by simply running Document Recovery Wizard. \nWould you like to keep your LansaRel documents for later recovery?";}
				}
			}

			public static string UnableGetLicense
			{
				get
				{
					// This is read from the Exceptions node, not Messages, so an XML override for
					// this text has to sit under Root/Exceptions.
					try{return RC.exceptions["UnableGetLicense"].InnerText;}
					catch{return "Setup was unable to get license key from server. Click Retry to try again or Cancel to exit installation.";}
				}
			}
		}
	}
}
