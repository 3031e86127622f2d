/*
 * Supplies every user-visible string of the recovery wizard from an XML resource file, with a
 * built-in English fallback for each. The static constructor loads the file once, on first use of
 * any RC member including the nested classes, and caches one XmlNode per section (Labels,
 * Messages, Wizard, Step1 to Step7, LogFile) in private static fields. Each nested class exposes
 * read-only properties that look up a child element of their section by name on every call and
 * return its InnerText. A failure anywhere on that path, whether the file is absent, a section is
 * missing or an element is missing, ends in an exception that the getter catches and replaces with
 * its hard-coded default.
 */
using System;
using System.Xml;

using LansaRel.Core;

namespace LansaRel.DocumentRecovery
{
	/// <summary>
	/// This static class wraps around the resource file for easy strong type access.
	/// </summary>
	internal class RC
	{
		// nodes
		static private XmlNode	labels;
		/// <summary>
		/// Section nodes stay null when the file could not be loaded or has no such element. The
		/// getters rely on that null to fall through to their defaults.
		/// </summary>
		static private XmlNode	messages;
		static private XmlNode	wizard;
		
		/// <summary>
		/// One node per wizard page section, each read only by the nested class of the same name.
		/// </summary>
		static private XmlNode	step1;
		static private XmlNode	step2;
		static private XmlNode	step3;
		static private XmlNode	step4;
		static private XmlNode	step5;
		static private XmlNode	step6;
		static private XmlNode	step7;

		/// <summary>
		/// Holds the LogFile section, read by the nested LogFile class.
		/// </summary>
		static private XmlNode logFile;

		// static constructor
		static RC()
		{
			// Exceptions are swallowed so that a missing or malformed resource file cannot stop
			// type initialization. A throwing static constructor would make every later RC access
			// raise TypeInitializationException instead of falling back to defaults.
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				// The path is a plain concatenation, so Environment.Path.Config must already end
				// with a directory separator for the file name to land inside that folder.
				xmlDoc.Load(LansaRel.Core.Environment.Path.Config+  "LansaRel.DocumentRecovery.xml");

				// The indexer returns the first child element named exactly Root (case-sensitive),
				// or null. With null, the next line throws, the catch swallows the exception and
				// every field stays null.
				XmlNode root	= xmlDoc["Root"];
				labels			= root["Labels"];
				messages		= root["Messages"];
				wizard			= root["Wizard"];

				// A missing step section does not throw here because the indexer just yields null.
				// Only that step's getters then fall back.
				step1	= root["Step1"];
				step2	= root["Step2"];
				step3	= root["Step3"];
				step4	= root["Step4"];
				step5	= root["Step5"];
				step6	= root["Step6"];
				step7	= root["Step7"];

				logFile = root["LogFile"];
			}
			catch{}
		}

		/// <summary>
		/// This static class wrappers around the Labels section in the resource file
		/// </summary>
		public class Labels
		{
			/// <summary>
			/// Every getter follows this pattern: a null section or a null element makes the
			/// InnerText access throw NullReferenceException, which the catch turns into the
			/// default. An element that exists but is empty returns an empty string, not the
			/// default.
			/// </summary>
			public static string	WizardTitle
			{
				get
				{
					try { return labels["WizardTitle"].InnerText;}
					catch {return "LansaRel Document Recovery Wizard";}
				}
			}

			/// <summary>
			/// The ampersand marks the access key in a Windows Forms caption (Alt+C here). In the
			/// XML file it must be written as &amp;amp; to survive parsing as a literal character.
			/// </summary>
			public static string	Close
			{
				get
				{
					try { return labels["Close"].InnerText;}
					catch {return "&Close";}
				}
			}

			public static string	Next
			{
				get
				{
					try { return labels["Next"].InnerText;}
					catch {return "&Next >";}
				}
			}

			public static string	Back
			{
				get
				{
					try { return labels["Back"].InnerText;}
					catch {return "< &Back";}
				}
			}

			public static string	Recovery
			{
				get
				{
					try { return labels["Recovery"].InnerText;}
					catch {return "&Recovery";}
				}
			}

			public static string	OK
			{
				get
				{
					try { return labels["OK"].InnerText;}
					catch {return "OK";}
				}
			}

			public static string	Cancel
			{
				get
				{
					try { return labels["Cancel"].InnerText;}
					catch {return "Cancel";}
				}
			}

			public static string	Name
			{
				get
				{
					try { return labels["Name"].InnerText;}
					catch {return "Na&me";}
				}
			}

			public static string	Date
			{
				get
				{
					try { return labels["Date"].InnerText;}
					catch {return "D&ate";}
				}
			}

			/// <summary>
			/// Access key E, placed inside the word rather than on its first letter.
			/// </summary>
			public static string	Between
			{
				get
				{
					try { return labels["Between"].InnerText;}
					catch {return "b&etween";}
				}
			}

			public static string	And
			{
				get
				{
					try { return labels["And"].InnerText;}
					catch {return "and";}
				}
			}

			public static string	DuringPrevious
			{
				get
				{
					try { return labels["DuringPrevious"].InnerText;}
					catch {return "d&uring the previous";}
				}
			}

			public static string	Month
			{
				get
				{
					try { return labels["Month"].InnerText;}
					catch {return "month(s)";}
				}
			}

			public static string	Day
			{
				get
				{
					try { return labels["Day"].InnerText;}
					catch {return "day(s)";}
				}
			}

			public static string	Modified
			{
				get
				{
					try { return labels["Modified"].InnerText;}
					catch {return "Modified";}
				}
			}

			public static string	Created
			{
				get
				{
					try { return labels["Created"].InnerText;}
					catch {return "Created";}
				}
			}

			public static string	Accessed
			{
				get
				{
					try { return labels["Accessed"].InnerText;}
					catch {return "Accessed";}
				}
			}

			/// <summary>
			/// The fallback ends with a space, and InnerText returns element text untrimmed, so a
			/// localized entry has to carry its own trailing space to keep the same spacing.
			/// </summary>
			public static string	SourceName
			{
				get
				{
					try { return labels["SourceName"].InnerText;}
					catch {return "Source: ";}
				}
			}
			public static string	DestinationPath
			{
				get
				{
					try { return labels["DestinationPath"].InnerText;}
					catch {return "Destination: ";}
				}
			}
			public static string	Using
			{
				get
				{
					try { return labels["Using"].InnerText;}
					catch { return "Using: ";}
				}
			}
			
			public static string	SelectFolderLabel
			{
				get
				{
					try { return labels["SelectFolderLabel"].InnerText;}
					catch{return "Select a folder to recover documents to";}
				}
			}
		}

		/// <summary> 
		///	This static class wrappers around the Messages section in the resource file
		/// </summary>
		public class Messages
		{
			/// <summary>
			/// Shown by Start.Main when the current user is not in the Administrators role, before
			/// any wizard page opens. The \r\n splits the fallback into two lines in the message
			/// box.
			/// </summary>
			public static string	MustbeAdmin
			{
				get
				{
					try { return messages["MustbeAdmin"].InnerText;}
					catch {return "You need to be logged on as an administrator or a member of the built-in Windows' administrators group.\r\nIf you do not have administrative privileges for your computer, please contact your system administrator.";}
				}
			}

			/// <summary>
			/// {0} is a composite format slot, so this text is meant to be passed to String.Format
			/// with one argument. A localized entry that adds a {1} slot would make that call throw
			/// FormatException.
			/// </summary>
			public static string	PeerNotAvailable
			{
				get
				{
					try { return messages["PeerNotAvailable"].InnerText;}
					catch {return "{0} is not accessible.";}
				}
			}

			public static string	QuitPrompt
			{
				get
				{
					try { return messages["QuitPrompt"].InnerText;}
					catch{return "The recovery is not yet completed. Are you sure you want to stop recovery?";}
				}
			}
			/// <summary>
			/// The text is split over separate lines, but it behaves like every other getter here:
			/// null section or element falls back.
			/// </summary>
			public static string	FolderIsInvalid
			{
				get
				{
					try
					{
						return messages["FolderIsInvalid"].InnerText;
					}
					catch{return "The folder you specified cannot be used as destination folder.";}
				}
			}

			/// <summary>
			/// This is also a one-slot format string, with a line break before the question.
			/// </summary>
			public static string	FolderNotExist
			{
				get
				{
					try { return messages["FolderNotExist"].InnerText;}
					catch {return "The folder '{0}' does not exist.\r\nWould you like to create it?";}
				}
			}
		}

		/// <summary>
		///This static class wrappers around the Step1 section in the resource file
		/// </summary>
		public class Step1
		{
			/// <summary>
			/// Step1's InitiateText reads this together with Description and ToContinue, replacing
			/// the designer placeholder texts set in its InitializeComponent.
			/// </summary>
			public static string		Title
			{
				get 
				{
					try { return step1["Title"].InnerText;}
					catch {return "Welcome to the LansaRel Document Recovery Wizard";}
				}
			}

			public static string		Description
			{
				get
				{
					try { return step1["Description"].InnerText;}
					catch{return "This wizard copies documents from the LansaRel storage location to a specified location on your computer.";}
				}
			}

			public static string		ToContinue
			{
				get
				{
					try { return step1["ToContinue"].InnerText;}
					catch {return "To continue, click Next.";}
				}
			}
		}

		/// <summary>
		///This static class wrappers around the Step2 section in the resource file
		/// </summary>
		public class Step2
		{
			public static string	Title
			{
				get
				{
					try { return step2["Title"].InnerText;}
					catch {return "Select LansaRel Documents";}
				}
			}

			public static string	Description
			{
				get
				{
					try { return step2["Description"].InnerText;}
					catch {return "You can recover all or selected documents";}
				}
			}

			/// <summary>
			/// Lookup keys in Step2 are matched against child elements of the Step2 section only,
			/// so the same key name in another section does not interfere.
			/// </summary>
			public static string	SelectSpace
			{
				get
				{
					try { return step2["SelectSpace"].InnerText;}
					catch {return "Select S&pace:";}
				}
			}

			public static string	DocumentSpace
			{
				get
				{
					try { return step2["DocumentSpace"].InnerText;}
					catch {return "&Document Space";}
				}
			}

			public static string	Shredder
			{
				get
				{
					try { return step2["Shredder"].InnerText;}
					catch {return "&Shredder";}
				}
			}

			public static string	MyWorkspace
			{
				get
				{
					try{return step2["MyWorkspace"].InnerText;}
					catch {return "&My Workspace";}
				}
			}

			public static string	InTray
			{
				get
				{
					try {return step2["InTray"].InnerText;}
					catch {return "&In Tray";}
				}
			}

			public static string	Schemas
			{
				get
				{
					try {return step2["Schemas"].InnerText;}
					catch {return "S&chemas";}
				}
			}

			public static string	Advanced
			{
				get
				{
					try { return step2["Advanced"].InnerText;}
					catch {return "&Advanced...";}
				}
			}
		}  

		/// <summary>
		/// This static class wrappers around the Step3 section in the resource file
		/// </summary>
		public class Step3
		{
			public static string	Title
			{
				get
				{
					try{return step3["Title"].InnerText;}
					catch {return "Select Recovery Destination";}
				}
			}

			public static string	Description
			{
				get
				{
					try {return step3["Description"].InnerText;}
					catch {return "Please select a folder to recover documents to";}
				}
			}

			public static string	DestinationLabel
			{
				get
				{
					try {return step3["DestinationLabel"].InnerText;}
					catch {return "&Destination:";}
				}
			}

			public static string	Browse
			{
				get
				{
					try {return step3["Browse"].InnerText;}
					catch {return "B&rowse";}
				}
			}
		}

		/// <summary>
		/// This static class wrappers around the Step4 section in the resource file
		/// </summary>
		public class Step4
		{
			/// <summary>
			/// Step sections may reuse the key names Title and Description because each class reads
			/// from its own cached section node.
			/// </summary>
			public static string	Title
			{
				get
				{
					try {return step4["Title"].InnerText;}
					catch {return "Select Recovery Destination Folder Hierarchy";}
				}
			}

			public static string	Description
			{
				get
				{
					try {return step4["Description"].InnerText;}
					catch {return "Please select a folder structure for the recovered documents";}
				}
			}

			public static string	BasedOn
			{
				get
				{
					try {return step4["BasedOn"].InnerText;}
					catch {return "Create folders based on:";}
				}
			}

			public static string	FileType
			{
				get
				{
					try {return step4["FileType"].InnerText;}
					catch {return "&File Type";}
				}
			}

			public static string	DefaultViewby
			{
				get
				{
					try {return step4["DefaultViewby"].InnerText;}
					catch {return "&Default LansaRel View";}
				}
			}
		}

		/// <summary>
		/// This static class wrappers around the Step5 section in the resource file
		/// </summary>
		public class Step5
		{
			public static string	Title
			{
				get
				{
					try {return step5["Title"].InnerText;}
					catch {return "Start Recovery";}
				}
			}

			public static string	Description
			{
				get
				{
					try {return step5["Description"].InnerText;}
					catch {return "Please click Recover to start the recovery";}
				}
			}

			public static string	SummaryLabel
			{
				get
				{
					try {return step5["SummaryLabel"].InnerText;}
					catch {return "You specified the following settings:";}
				}
			}
		}

		/// <summary>
		/// This static class wrappers around the Step6 section in the resource file
		/// </summary>
		public class Step6
		{
			public static string	Title
			{
				get
				{
					try {return step6["Title"].InnerText;}
					catch {return "Performing Recovery";}
				}
			}

			public static string	Description
			{
				get
				{
					try {return step6["Description"].InnerText;}
					catch {return "Copying files to destination folder. It may take a few minutes.";}
				}
			}

			/// <summary>
			/// The element name is matched case-sensitively and exactly as spelled here, so the XML
			/// file must use the same spelling for the localized text to be found.
			/// </summary>
			public static string	Connectting
			{
				get
				{
					try{return step6["Connectting"].InnerText;}
					catch {return "Connectting to LansaRel: ";}
				}
			}

			public static string	Copying
			{
				get
				{
					try {return step6["Copying"].InnerText;}
					catch {return "Copying: ";}
				}
			}

			/// <summary>
			/// The fallback begins with a space, so it can be appended directly after a number. A
			/// localized entry needs the same leading space because InnerText keeps it unchanged.
			/// </summary>
			public static string	Documents
			{
				get
				{
					try
					{
						return step6["Documents"].InnerText;
					}
					catch{return " Document(s)";}
				}
			}

			public static string	Files
			{
				get
				{
					try
					{
						return step6["Files"].InnerText;
					}
					catch{return " File(s)";}
				}
			}		
		}

		/// <summary>
		/// This static class wrappers around the Step7 section in the resource file
		/// </summary>
		public class Step7
		{
			public static string	Title
			{
				get
				{
					try {return step7["Title"].InnerText;}
					catch {return "Recovery Complete";}
				}
			}

			public static string	Description
			{
				get
				{
					try {return step7["Description"].InnerText;}
					catch {return "You have successfully completed the LansaRel Document Recovery wizard.";}
				}
			}

			/// <summary>
			/// The runs of trailing spaces in this class's fallbacks pad the caption before
			/// whatever follows. InnerText keeps such padding only if it is written into the XML
			/// entry.
			/// </summary>
			public static string	TotalTime
			{
				get
				{
					try {return step7["TotalTime"].InnerText;}
					catch {return "Elapsed Time:   ";}
				}
			}

			public static string	TotalDocumentsRecovered
			{
				get
				{
					try {return step7["TotalDocumentsRecovered"].InnerText;}
					catch {return "Total Recovered Documents:   ";}
				}
			}

			public static string	TotalSchemas
			{
				get
				{
					try {return step7["TotalSchemas"].InnerText;}
					catch {return "Total Recovered Schema:   ";}
				}
			}		

			public static string	RecoveredLocation
			{
				get
				{
					try {return step7["RecoveredLocation"].InnerText;}
					catch {return "Recovered Location:";}
				}
			}
			
			public static string	ToExit
			{
				get
				{
					try {return step7["ToExit"].InnerText;}
					catch {return "Click Close to exit";}
				}
			}
		}

		/// <summary>
		///This static class wrappers around the LogFile section in the resource file
		/// </summary>		
		public class LogFile
		{
			public static string	DRStart
			{
				get
				{
					try{return logFile["DRStart"].InnerText;}
					catch {return "Recovery Started";}
				}
			}
			/// <summary>
			/// One-slot format string. FullPath and TruncatedTO below are plain prefixes without
			/// slots.
			/// </summary>
			public static string	TruncateNotify
			{
				get
				{
					try{return logFile["TruncateNotify"].InnerText;}
					catch {return "Path of '{0}' was truncated.";}
				}
			}
			
			public static string	FullPath
			{
				get
				{
					try{return logFile["FullPath"].InnerText;}
					catch {return "FullPath    : ";}
				}
			}

			public static string	TruncatedTO
			{
				get
				{
					try{return logFile["TruncatedTO"].InnerText;}
					catch {return "Truncated to: ";}
				}
			}
			public static string	Message
			{
				get
				{
					try{return logFile["Message"].InnerText;}
					catch {return "Message: ";}
				}
			}
			public static string	Date
			{
				get
				{
					try{return logFile["Date"].InnerText;}
					catch {return "Date: ";}
				}
			}
			/// <summary>
			/// One-slot format string; the fallback reads the argument as a count.
			/// </summary>
			public static string	FailedInstances
			{
				get
				{
					try{return logFile["FailedInstances"].InnerText;}
					catch {return "{0} instance(s) failed";}
				}
			}
			/// <summary>
			/// The file is read only once per process, so edits to any entry made while the wizard
			/// runs take effect only on the next start.
			/// </summary>
			public static string	DRFinished
			{
				get
				{
					try{return logFile["DRFinished"].InnerText;}
					catch {return "Recovery Completed";}
				}
			}
		}
	}
}
