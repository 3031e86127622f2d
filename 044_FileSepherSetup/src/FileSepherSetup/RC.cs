/*
 * Supplies the setup wizard's user-visible text from a Setup.xml file in the executable's folder,
 * with built-in text used when the file or an entry is missing. The static constructor loads the
 * file once and caches one XmlNode per wizard section in private static fields. Each nested class
 * exposes static string properties that look up a child element of its section on every read. A
 * missing file, section or element makes the getter throw inside its own try, and the catch
 * returns the hard-coded default, so callers get text instead of an exception. A few members are
 * fixed values that the XML never affects.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace FileSepherSetup
{
	/// <summary>
	/// Has no instance state. All access goes through static members of the nested classes, which
	/// share the section nodes cached by the static constructor below.
	/// </summary>
	public class RC
	{
		/// <summary>
		/// Holds values that do not come from Setup.xml and cannot be changed by editing it.
		/// </summary>
		internal class Consts
		{
			/* File System Constants */
			public const string invalidFileChars = "\\/:*?\"<>|";	// Invalid chars according to Microsoft
		}

		/// <summary>
		/// This field and the ones below hold the section nodes under Root, one per nested class.
		/// Each stays null if loading failed or its section is absent, and the getters of the
		/// matching class then fall back to their defaults.
		/// </summary>
		static XmlNode globals;
		static XmlNode wizard;
		static XmlNode step1;
		static XmlNode step2;
		static XmlNode steplicense;
		static XmlNode step3;
		static XmlNode step4;
		static XmlNode step5;
		static XmlNode stepschema;
		static XmlNode step7;
		static XmlNode stepfeature;
		static XmlNode stepcheck;
		static XmlNode stepdb;
		static XmlNode pathnetworkpassword;
		/// <summary>
		/// Runs once, the first time any nested getter touches one of these private fields, so the
		/// file is read at most once per process. Edits made to Setup.xml after that point are not
		/// seen until the program restarts.
		/// </summary>
		static RC()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				// The path is the executable's directory plus a literal backslash and the file
				// name. XmlDocument.Load throws on a missing file or malformed XML, and the catch
				// below swallows it, leaving every section field null.
				doc.Load (Path.GetDirectoryName(Application.ExecutablePath) + @"\Setup.xml");
				// The element indexer returns the first child element with that name, or null. If
				// Root is absent, the next line throws a NullReferenceException, which is caught,
				// so all sections stay null.
				XmlNode Root = doc["Root"];
				// A missing section makes its indexer return null without throwing. One absent
				// section therefore affects only its own nested class, and the assignments after
				// it still run.
				globals = Root["Globals"];
				wizard = Root["Wizard"];
				step1 = Root["Step1"];
				step2 = Root["Step2"];
				step3 = Root["Step3"];
				steplicense = Root["StepLicense"];
				step4 = Root["Step4"];
				step5 = Root["Step5"];
				stepschema = Root["StepSchema"];
				step7 = Root["Step7"];
				stepfeature = Root["StepFeature"];
				stepcheck = Root["StepCheck"];
				stepdb = Root["StepDb"];
				pathnetworkpassword = Root["PathNetworkPassword"];
			}
			catch
			{}
		}

		/// <summary>
		/// Globals.
		/// </summary>
		public class Globals
		{
			public static string LansaRel
			{
				// Shared pattern of the XML-backed getters: section[name].InnerText is read on
				// every call. A null section or a null element makes the dereference throw, and
				// the catch returns the default. An element that exists but is empty yields an
				// empty string, not the default. InnerText joins all text nodes beneath the
				// element, so nested markup is flattened.
				get {try{return globals["LansaRel"].InnerText;}catch{return "LansaRel";}}
			}
			public static string ProductName
			{                   
				get {try{return globals["ProductName"].InnerText;}catch{return "LansaRel Professional 2008";}}
			}
			public static string Version
			{
				get {string s = typeof(RC).Assembly.GetName().Version.ToString(); return s.Substring(0, s.LastIndexOf("."));}
			}
			public static string InstanceName
			{
				// Fixed value with no XML lookup, unlike the neighbouring text properties.
				get {return "LansaRel"; }
			}
			public static string productId
			{
				// Fixed identifier returned as a literal. It is not read from Setup.xml.
				get {return "{1915BE68-EA5D-44B4-A92C-DE098F87B284}";}
			}
			public static string UpgradeRegistryPath
			{
				// The trailing backslash lets a caller append a key name directly, for example
				// UpgradeRegistryPath + UpgradeCode.
				get {return "Installer\\UpgradeCodes\\";} 
			}
			public static string UpgradeRegistryPathLocalMachine
			{
				// Same key path as UpgradeRegistryPath but prefixed with Software\Microsoft, again
				// ending in a backslash so a key name can be appended.
				get {return "Software\\Microsoft\\Installer\\UpgradeCodes\\";}
			}
			public static string UpgradeCode
			{
				// Fixed value with no XML lookup. It pairs with the two registry paths above when
				// appended to them.
				get {return "0A95CE9F474AD5946B3FAA2B775776A3";}
			}
			public static string RemoteRun
			{
				get {try{return globals["RemoteRun"].InnerText;}catch{return "You can not run this program remotly.";}}
			}
			public static string NewerVersionInstalled
			{
				get {try{return globals["NewerVersionInstalled"].InnerText;}catch{return "A newer version of this program is already installed.";}}
			}

			public static string OlderVersionInstalled
			{
				get {try{return globals["OlderVersionInstalled"].InnerText;}catch{return "An older version of this program is already installed.\r\nThis version can not upgrade\r\nPlease Remove last version and try again." ;}}
			}
			public static string NotSupportedUpgrade
			{
				get {try{return globals["NotSupportedUpgrade"].InnerText;}catch{return "Please remove the current version of LansaRel using Add/Remove Programs in Control Panel, before continuing with the new installation." ;}}
			}
			public static string InvalidEditionUpgrade
			{
				// The default text has two format placeholders, {0} and {1}. A replacement in
				// Setup.xml needs the same placeholders so that string.Format can fill both. If it
				// has fewer, extra arguments are ignored. If it has a higher index than the
				// arguments supplied, string.Format throws at the caller.
				get {try{return globals["InvalidEditionUpgrade"].InnerText;}catch{return "The LansaRel {0} edition can't be upgraded to a {1} edition.";}}
			}
			public static string PrivillageMessage
			{
				get {try{return globals["PrivillageMessage"].InnerText;}catch{return "You do not have sufficient privileges to complete this installation. \r\nPlease log on as an Administrator and try again." ;}}
			}
			public static string InvalidPath
			{
				get {try{return globals["InvalidPath"].InnerText;}catch{return "The specified path is not valid.";}}
			}
			public static string ServerDetected
			{
				// Contains one placeholder, {0}, so a replacement entry in Setup.xml must keep it
				// for formatting to insert its value.
				get {try{return globals["ServerDetected"].InnerText;}catch{return "LansaRel Professional 2008 cannot be installed on Windows {0}" ;}}
			}
		}
		/// <summary>
		/// Wizard.
		/// </summary>
		public class Wizard
		{
			public static string QuitWizard
			{
				// Read from the Wizard section rather than a step section, so one entry serves the
				// whole wizard.
				get {try{return wizard["QuitWizard"].InnerText;}catch{return "The installation not yet complete. Are you sure you want to exit the LansaRel Professional 2008 installation wizard now?";}}
			}
		}

		/// <summary>
		/// Step1.
		/// </summary>
		public class Step1
		{
			public static string Wellcome
			{
				// The key name is used exactly as spelled. The Setup.xml element must be named
				// Wellcome for the lookup to succeed.
				get {try{return step1["Wellcome"].InnerText;}catch{return "Welcome to the LansaRel Setup Wizard";}}
			}
			public static string Description
			{
				get {try{return step1["Description"].InnerText;}catch{return "This wizard will guide you through the steps required to install LansaRel Professional 2008 on your computer. Please close all applications currently running before you begin the installation.";}}
			}
			public static string Warning
			{
				get {try{return step1["Warning"].InnerText;}catch{return "WARNING: This computer program is protected by copyright law and international treaties. Unauthorized duplication or distribution of this program, or any portion of it, may result in severe civil or criminal penalties, and will be prosecuted to the maximum extent possible under the law.";}}
			}
		}

		/// <summary>
		/// Step2.
		/// </summary>
		public class Step2
		{
			public static string Title
			{
				get {try{return step2["Title"].InnerText;}catch{return "License Agreement";}}
			}
			public static string Description
			{
				get {try{return step2["Description"].InnerText;}catch{return "Please take a moment to read the license agreement.";}}
			}
			public static string Agree
			{
				// The & before a letter marks the keyboard access key when the text is placed on a
				// Windows Forms control, so "&accept" underlines the a. Replacement text in
				// Setup.xml can use the same marker.
				get {try{return step2["Agree"].InnerText;}catch{return "I &accept the terms of the license agreement";}}
			}
			public static string NotAgree
			{
				get {try{return step2["NotAgree"].InnerText;}catch{return "I &do not accept the terms of the license agreement";}}
			}
		}

		/// <summary>
		/// StepLicense.
		/// </summary>
		public class StepLicense
		{
			public static string Title
			{
				get {try{return steplicense["Title"].InnerText;}catch{return "User Information";}}
			}
			public static string Description
			{
				get {try{return steplicense["Description"].InnerText;}catch{return "If you have purchased LansaRel enter the 30 digit Product Key, alternatively you can install a 30 day evaluation version.";}}
			}
			public static string EvaluationVersion
			{
				get {try{return steplicense["EvaluationVersion"].InnerText;}catch{return "Install an &evaluation version";}}
			}
			public static string LicenseNumberRadio
			{
				get {try{return steplicense["LicenseNumberRadio"].InnerText;}catch{return "Specify product &key";}}
			}
			public static string CorporateRadio
			{
				get {try{return steplicense["CorporateRadio"].InnerText;}catch{return "&Managed by LansaRel enterprise server";}}
			}
			public static string labelLicenseNumber
			{
				get {try{return steplicense["labelLicenseNumber"].InnerText;}catch{return "Product &Key:";}}
			}
			public static string InvalidLicenseNumber
			{
				// Kept as the literal default text. Only a StepLicense/InvalidLicenseNumber
				// element in Setup.xml replaces it.
				get {try{return steplicense["InvalidLicenseNumber"].InnerText;}catch{return "The Product Key you have entered is invalid.\n\rPlease check your Product Key and try again.";}}
			}
			public static string InvalidLicenseVersion
			{
				get {try{return steplicense["InvalidLicenseVersion"].InnerText;}catch{return "Please enter a valid LansaRel 2008 Product Key.";}}
			}
			public static string LicenseExpiryDate
			{
				// Takes two values: with string.Format(text, 12, "x") the default becomes "...will
				// expire in 12 days (x)".
				get {try{return steplicense["LicenseExpiryDate"].InnerText;}catch{return "Your annual license for LansaRel will expire in {0} days ({1})";}}
			}
		}

		/// <summary>
		/// Step3.
		/// </summary>
		public class Step3
		{
			public static string Title
			{
				get {try{return step3["Title"].InnerText;}catch{return "Select Installation Folder";}}
			}
			public static string Description
			{
				get {try{return step3["Description"].InnerText;}catch{return "LansaRel is installed to the folder you specify.\nAccept the default folder shown, or enter a different folder.";}}
			}
			public static string Label_EveryBody_Justme
			{
				get {try{return step3["Label_EveryBody_Justme"].InnerText;}catch{return "Choose to install LansaRel for the user currently logged on or anyone who uses this computer.";}}
			}
			public static string Folder
			{
				get {try{return step3["Folder"].InnerText;}catch{return "LansaRel &Folder:";}}
			}
			public static string Browse
			{
				get {try{return step3["Browse"].InnerText;}catch{return "B&rowse...";}}
			}
			public static string DiskCost
			{
				get {try{return step3["DiskCost"].InnerText;}catch{return "&Disk Cost...";}}
			}
			public static string RadioEveryBody
			{
				get {try{return step3["RadioEveryBody"].InnerText;}catch{return "&Everyone";}}
			}
			public static string RadioJustMe
			{
				get {try{return step3["RadioJustMe"].InnerText;}catch{return "Just &me";}}
			}
			public static string InvalidPath
			{
				get {try{return step3["InvalidPath"].InnerText;}catch{return "The path name is not valid.";}}
			}
			public static string DirtyPath
			{
				// {0} receives the path. For example, formatting with C:\Data gives "The path
				// C:\Data does not exist. " followed by a line break and the question.
				get {try{return step3["DirtyPath"].InnerText;}catch{return "The path {0} does not exist. \nDo you want to create it?";}}
			}

			public static string InstallMode
			{
				get {try{return step3["InstallMode"].InnerText;}catch{return "Select Installation Mode";}}
			}
			public static string RecoveryFolderDetected
			{
				// Asks a yes/no question, so the text fits a message box with Yes and No answers.
				get {try{return step3["RecoveryFolderDetected"].InnerText;}catch{return "Installation detects that folder you select contain last data that can be recovered. Do you want to continue installation in recovery mode?";}}
			}
		}

		/// <summary>
		/// Step4.
		/// </summary>
		public class Step4
		{
			public static string Title
			{
				get {try{return step4["Title"].InnerText;}catch{return "Select Storage Folder";}}
			}
			public static string Header
			{
				get {try{return step4["Header"].InnerText;}catch{return "Your LansaRel files are stored in the folder you specify. Accept the default folder shown, or enter a different folder.";}}
			}
			public static string Description
			{
				get {try{return step4["Description"].InnerText;}catch{return "LansaRel will store your documents in this folder.";}}
			}
			public static string Information
			{
				get {try{return step4["Information"].InnerText;}catch{return "You may enter a different path if you wish.";}}
			}
			public static string StorageFolder
			{
				get {try{return step4["StorageFolder"].InnerText;}catch{return "LansaRel file &storage folder:";}}
			}
			public static string CatalogFolder
			{
				get {try{return step4["CatalogFolder"].InnerText;}catch{return "LansaRel &catalog index folder:";}}
			}
			public static string SelectCatalogFolder
			{
				get {try{return step4["SelectCatalogFolder"].InnerText;}catch{return "Select catalog index folder";}}
			}
			public static string DirtyPath
			{
				// Same default as Step3.DirtyPath but looked up in the Step4 section, so Setup.xml
				// can give the two steps different wording.
				get {try{return step4["DirtyPath"].InnerText;}catch{return "The path {0} does not exist. \nDo you want to create it?";}}
			}
			public static string InvalidCatalogPath
			{
				get {try{return step4["InvalidCatalogPath"].InnerText;}catch{return "LansaRel catalog index path is not valid.";}}
			}
			public static string InvalidStoragePath
			{
				get {try{return step4["InvalidStoragePath"].InnerText;}catch{return "LansaRel file storage path is not valid.";}}
			}
			public static string RecoveryStorageNotExist
			{
				// Like the next property, this text is phrased as a yes/no question about
				// continuing without recovery.
				get {try{return step4["RecoveryStorageNotExist"].InnerText;}catch{return "Document storage folder does not exist. Documents to be recovered from your last installation is not accessible. Are you sure you want to create it and continue without recovery?";}}
			}
			public static string RecoveryDataMayUnaccessable
			{
				get {try{return step4["RecoveryDataMayUnaccessable"].InnerText;}catch{return "Your last installation documents that selected to recover may be unaccessable if you change last storage path. Are you sure you want to continue without recovery?";}}
			}
		}

		/// <summary>
		/// Step5.
		/// </summary>
		public class Step5
		{
			public static string Title
			{
				get {try{return step5["Title"].InnerText;}catch{return "Select Add Ins";}}
			}
			public static string Title_Repair
			{
				// Returns a fixed literal with no lookup, so Setup.xml cannot change it.
				// Step7.Title_Repair, by contrast, does read from its section.
				get {return "Add/Remove Components";}
			}
			public static string Description
			{
				get {try{return step5["Description"].InnerText;}catch{return "Please select which LansaRel Add In(s) you want to install.";}}
			}
			public static string Description_Repair
			{
				// Also fixed text with no XML lookup, unlike Description above it.
				get {return "Please select which LansaRel Add In(s) you want to add/remove.";}
			}
			public static string AddInOutlook
			{
				// {0} is left open for a value to be inserted by string.Format. The same applies
				// to AddInOffice below.
				get {try{return step5["AddInOutlook"].InnerText;}catch{return "Microsoft &Outlook ({0}) Add In";}}
			}
			public static string AddInOffice
			{
				get {try{return step5["AddInOffice"].InnerText;}catch{return "Other Microsoft O&ffice ({0}) Add Ins (Excel, PowerPoint and Word)";}}
			}
			public static string AddInAdobe
			{
				get {try{return step5["AddInAdobe"].InnerText;}catch{return "&Adobe Acrobat Professional Add In";}}
			}
		}

		/// <summary>
		/// StepFeature.
		/// </summary>
		public class StepFeature
		{
			public static string Title
			{
				get {try{return stepfeature["Title"].InnerText;}catch{return "Select Features";}}
			}
			public static string Description
			{
				get {try{return stepfeature["Description"].InnerText;}catch{return "Please select which LansaRel Feature(s) you want to install.";}}
			}
			public static string DefaultFeature
			{
				// Not marked with &, unlike the other option texts here.
				get {try{return stepfeature["DefaultFeature"].InnerText;}catch{return "LansaRel Enterprise 2008";}}
			}
			public static string EmailCapture
			{
				get {try{return stepfeature["EmailCapture"].InnerText;}catch{return "LansaRel &Email Capture";}}
			}
		}

		/// <summary>
		/// StepSchema.
		/// </summary>
		public class StepSchema
		{
			public static string Title
			{
				get {try{return stepschema["Title"].InnerText;}catch{return "Select Classification Schemas";}}
			}
			public static string Description
			{
				get {try{return stepschema["Description"].InnerText;}catch{return "In addition to system and application attribute schemas, you can also classify files based on business/personal attribute schemas.\n\nTo install available business/personal schemas highlight the schemas you want to install and press Next to continue installation.";}}
			}
			public static string RadioDefaults
			{
				get {try{return stepschema["RadioDefaults"].InnerText;}catch{return "Install &default";}}
			}
			public static string RadioSelect
			{
				get {try{return stepschema["RadioSelect"].InnerText;}catch{return "Install &selected";}}
			}
			public static string labelDesc
			{
				get {try{return stepschema["labelDesc"].InnerText;}catch{return "Note: You can use LansaRel Administration later to customize your business/personal schemas.";}}
			}


			/// <summary>
			/// Schemas and Schemas_Desc are parallel arrays: Schemas_Desc[i] describes Schemas[i],
			/// and both hold two entries. Neither array comes from Setup.xml. Both are public
			/// mutable fields, so changing one array's length or order requires the same change to
			/// the other.
			/// </summary>
			public static String[] Schemas = new string[] {"Dublin Core", "Legal"};
			public static String[] Schemas_Desc = new string[] {"The Dublin Core Element Set", "RDF Description for Legal sector"};

		}

		/// <summary>
		/// Step7.
		/// </summary>
		public class Step7
		{
			public static string Title
			{
				get {try{return step7["Title"].InnerText;}catch{return "Start Installation";}}
			}
			public static string Title_Repair
			{
				// Reads its own Step7 entry, separate from Step5's fixed Title_Repair text.
				get {try{return step7["Title_Repair"].InnerText;}catch{return "Add/Remove Components";}}
			}
			public static string Description
			{
				get {try{return step7["Description"].InnerText;}catch{return "You are ready to install LansaRel Professional 2008.";}}
			}
			public static string Description_Repair
			{
				get {try{return step7["Description_Repair"].InnerText;}catch{return "You are ready to add/remove component from LansaRel Professional 2008.";}}
			}
			public static string Continue
			{
				// Also feeds Label below, so an XML value here changes the button name shown
				// inside that sentence.
				get {try{return step7["Continue"].InnerText;}catch{return "Install";}}
			}
			public static string Label
			{
				// Formats the Label entry with Continue as {0}. For example, a Label entry "Press
				// {0} now." and the default Continue give "Press Install now.". If the entry is
				// missing, or its text has a placeholder above {0}, the exception is caught, and
				// the fallback sentence still uses the current Continue value, giving "Click
				// Install to start the installation.". Continue is evaluated again on the fallback
				// path.
				get {try{return string.Format(step7["Label"].InnerText,Continue);}catch{return "Click " + Continue + " to start the installation.";}}
               
			}
		}
		/// <summary>
		/// StepCheck.
		/// </summary>
		public class StepCheck
		{
			public static string Title
			{
				get {try{return stepcheck["Title"].InnerText;}catch{return "LansaRel Products and Components";}}
			}
			public static string Description
			{
				get {try{return stepcheck["Description"].InnerText;}catch{return "Please wait ...";}}
			}
			public static string labelProgress
			{
				get {try{return stepcheck["labelProgress"].InnerText;}catch{return "Checking in progress...";}}
			}
			public static string RadioNo
			{
				// RadioNo and RadioYes carry their own & markers, so N and Y act as access keys
				// when placed on radio buttons.
				get {try{return stepcheck["RadioNo"].InnerText;}catch{return "&No";}}
			}
			public static string RadioYes
			{
				get {try{return stepcheck["RadioYes"].InnerText;}catch{return "&Yes";}}
			}
			public static string LansaRelInstanceExist
			{
				// Each of the following texts is read from the StepCheck section, with a literal
				// fallback.
				get {try{return stepcheck["LansaRelInstanceExist"].InnerText;}catch{return "All required components have been detected.";}}
			}
			public static string LansaRelInstanceNew
			{
				get {try{return stepcheck["LansaRelInstanceNew"].InnerText;}catch{return "LansaRel requires Microsoft SQL Server Destop Engine to be installed.";}}
			}
			public static string LansaRelOldVersionExist
			{
				get {try{return stepcheck["LansaRelOldVersionExist"].InnerText;}catch{return "A previous version of LansaRel has been detected.";}}
			}
			public static string RecoveryModeDetected
			{
				get {try{return stepcheck["RecoveryModeDetected"].InnerText;}catch{return "Your last installation in recovery mode detected.";}}
			}
			public static string WantToRecover
			{
				get {try{return stepcheck["WantToRecover"].InnerText;}catch{return "To continue and restore last documents, click Next.";}}
			}
			public static string ConnectionToRecoveryDataFail
			{
				get {try{return stepcheck["ConnectionToRecoveryDataFail"].InnerText;}catch{return "Unable to find documents from previous installation. The previous database is damaged or inaccessible. Please click Next if you wish to continue installation.";}}
			}
			public static string WantToInstall
			{
				get {try{return stepcheck["WantToInstall"].InnerText;}catch{return "Do you want to install it now?";}}
			}
			public static string WantToUpgrade
			{
				get {try{return stepcheck["WantToUpgrade"].InnerText;}catch{return "If you want to upgrade to LansaRel Professional 2008 click Next to continue.";}}
			}
			
			public static string ClickNext
			{
				get {try{return stepcheck["ClickNext"].InnerText;}catch{return "Click Next, to continue.";}}
			}
			
			public static string Note1
			{
				get {try{return stepcheck["Note1"].InnerText;}catch{return "Note: If you select No, you will need to use an existing instance on your computer or network.";}}
			}

			public static string MDACNotInstalled
			{
				// The default text embeds line breaks as \n\r, so it displays over several lines.
				get {try{return stepcheck["MDACNotInstalled"].InnerText;}catch{return "Microsoft Data Access Components (MDAC) 2.7 Service Pack 1 Refresh rquired.\n\rTo download the MDAC 2.7 SP1 Refresh (2.71.9040.2), visit the following MSDN Web site:\n\rhttp://msdn.microsoft.com/data/downloads/updates/default.aspx";}}
			}
		}
		/// <summary>
		/// StepDb.
		/// </summary>
		public class StepDb
		{
			public static string Title
			{
				get {try{return stepdb["Title"].InnerText;}catch{return "Database Configuration";}}
			}
			public static string Description
			{
				get {try{return stepdb["Description"].InnerText;}catch{return "Please specify how LansaRel will connect to Database Server.";}}
			}
			public static string DatabaseServer
			{
				get {try{return stepdb["DatabaseServer"].InnerText;}catch{return "&Database Server:";}}
			}
			/// <summary>
			/// MsSql and the next property give the display names of the two database choices
			/// offered by this step.
			/// </summary>
			public static string MsSql
			{
				get {try{return stepdb["MsSql"].InnerText;}catch{return "SQL Server";}}
			}
			public static string Oracle
			{
				get {try{return stepdb["Oracle"].InnerText;}catch{return "Oracle";}}
			}

			/// <summary>
			/// Headings for the two configuration groups. The field labels that follow are split
			/// into an SQL set and an Ora set.
			/// </summary>
			public static string SQLConfiguration
			{
				get {try{return stepdb["SQLConfiguration"].InnerText;}catch{return "SQL Server Configuration";}}
			}
			
			public static string OracleConfiguration
			{
				get {try{return stepdb["OracleConfiguration"].InnerText;}catch{return "Oracle Configuration";}}
			}
			public static string SQLServer
			{
				// SQLServer, SQLDatabase, SQLUserName and SQLPassword each have their own key, so
				// the labels can be translated independently.
				get {try{return stepdb["SQLServer"].InnerText;}catch{return "&Server:";}}
			}
			public static string SQLDatabase
			{
				get {try{return stepdb["SQLDatabase"].InnerText;}catch{return "&Database Name:";}}
			}
			public static string SQLAuthentication
			{
				get {try{return stepdb["SQLAuthentication"].InnerText;}catch{return "Connect using (SQL Server authentication):";}}
			}
			public static string SQLUserName
			{
				get {try{return stepdb["SQLUserName"].InnerText;}catch{return "&Login name:";}}
			}
			public static string SQLPassword
			{
				get {try{return stepdb["SQLPassword"].InnerText;}catch{return "&Password:";}}
			}

			public static string OraServer
			{
				// This and the next three properties label the fields of the second database
				// option. OraUserPassword and OraDbaPassword share the default "&Password:" but
				// have separate keys.
				get {try{return stepdb["OraServer"].InnerText;}catch{return "&Service:";}}
			}
			public static string OraUser
			{
				get {try{return stepdb["OraUser"].InnerText;}catch{return "&Username:";}}
			}
			public static string OraUserPassword
			{
				get {try{return stepdb["OraUserPassword"].InnerText;}catch{return "&Password:";}}
			}
			public static string OraCreateUser
			{
				get {try{return stepdb["OraCreateUser"].InnerText;}catch{return "&Create if user does not exist";}}
			}

			public static string OraDba
			{
				// Heading for a second account, separate from the OraUser credentials above. It
				// has its own username and password labels below.
				get {try{return stepdb["OraDba"].InnerText;}catch{return "DBA User (This will be used to configure LansaRel user at the installation time):";}}
			}
			public static string OraDbaUser
			{
				get {try{return stepdb["OraDbaUser"].InnerText;}catch{return "&Username:";}}
			}
			public static string OraDbaPassword
			{
				get {try{return stepdb["OraDbaPassword"].InnerText;}catch{return "&Password:";}}
			}

			public static string ConnectionFail
			{
				get {try{return stepdb["ConnectionFail"].InnerText;}catch{return "Unable to connect to the specified database server.";}}
			}
			public static string InvalidCharInDatabaseName
			{
				// The default text ends with a colon, so it reads as an introduction to whatever
				// follows it.
				get {try{return stepdb["InvalidCharInDatabaseName"].InnerText;}catch{return "A database name cannot contain any of the following characters:";}}
			}
		}

		/// <summary>
		/// PathNetworkPassword.
		/// </summary>
		public class PathNetworkPassword
		{
			public static string Title
			{
				get {try{return pathnetworkpassword["Title"].InnerText;}catch{return "Enter Network Password";}}
			}
			public static string Desc1
			{
				get {try{return pathnetworkpassword["Desc1"].InnerText;}catch{return "Please enter an account that  have access to:";}}
			}
			public static string ContactAs
			{
				get {try{return pathnetworkpassword["ContactAs"].InnerText;}catch{return "Contact as:";}}
			}
			public static string Password
			{
				get {try{return pathnetworkpassword["Password"].InnerText;}catch{return "Password:";}}
			}
			public static string OK
			{
				get {try{return pathnetworkpassword["OK"].InnerText;}catch{return "OK";}}
			}
			public static string Cancel
			{
				get {try{return pathnetworkpassword["Cancel"].InnerText;}catch{return "Cancel";}}
			}
			public static string InvalidAccount
			{
				// Looked up in the node of the Step4 section, not in the PathNetworkPassword
				// section. An InvalidAccount entry therefore takes effect only when placed under
				// Step4 in Setup.xml.
				get {try{return step4["InvalidAccount"].InnerText;}catch{return "The account is invalid or does not exist, or is not member of local users and groups.";}}
			}
		}
	    
	    
	    /// <summary>
	    /// All Logs texts are fixed literals with no try/catch and no XML lookup, so they stay the
	    /// same whatever Setup.xml contains.
	    /// </summary>
	    public class Logs
		{
			public static string SetupInitiates
			{
				// Each Logs property returns a new reference to the same interned literal on every
				// call. No state is kept between calls.
				get {return "LansaRel Setup initiates.";}
			}
			public static string MSDEDirectoryNotExist
			{
				get {return "MSDE Directory not exist.";}
			}
			public static string NewInstance
			{
				get {return "New instance will be installed.";}
			}
			public static string ExistingInstance
			{
				get {return "Existing Instance was found.";}
			}
			public static string OldVersion
			{
				get {return "Existing LansaRel was found.";}
			}
			public static string SQLInstanceInstalled
			{
				// The text is a fixed literal like the other Logs entries. Changing it means
				// changing this code, not Setup.xml.
				get {return "Installation of SQL Instance succeded.";}
			}
		}
	
	}
}
