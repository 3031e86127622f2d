using System;
using System.IO;
using System.Xml;

namespace LansaRel.MSOutlook
{
	/// <summary>
	/// The add-in's texts. Each one is read from its section of Config\LansaRel.MSOutlook.xml and
	/// falls back to its built-in English text when the file, section or element is missing.
	/// </summary>
	internal class RC
	{
		/// <summary>
		/// Read once, when the type is first used, and never changed afterwards.
		/// </summary>
		public static readonly string TempPath = Path.GetTempPath();
		// Marks the user a rule's space is reached as: "Space connect as user".
		public const string connectas = " connect as ";

		/// <summary>
		/// Stays null when loading fails, so every Get then returns its built-in text.
		/// </summary>
		static XmlNode root;

		/// <summary>
		/// Any failure here is swallowed, whether the file is missing, unreadable or malformed. The
		/// add-in then runs on the English texts instead of failing to load.
		/// </summary>
		static RC()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, external DTDs and entities are not fetched while the file
				// loads.
				doc.XmlResolver = null;
				// The file name is appended to Config as it stands, with no separator added here.
				doc.Load(LansaRel.Core.Environment.Path.Config + "LansaRel.MSOutlook.xml");
				// Null when the document has no Root element; every text then falls back.
				root = doc["Root"];
			}
			catch {}
		}

		/// <summary>
		/// The file is loaded once, but the lookup runs again on every property read. An element
		/// that is present but empty gives an empty text, not the fallback.
		/// </summary>
		static string Get(string section, string key, string text)
		{
			try
			{
				// A missing section or key makes the indexer return null, and the dereference
				// throws into the catch. Element names are case-sensitive, so they must match the
				// keys exactly as spelled here.
				return root[section][key].InnerText;
			}
			catch
			{
				return text;
			}
		}

		internal class MainLayout
		{
			public static string LansaRel { get { return Get("MainLayout", "LansaRel", "LansaRel"); } }
			/// <summary>
			/// The '&amp;' comes before the access-key letter of a menu item or label, so a
			/// translated text needs its own '&amp;'.
			/// </summary>
			public static string LansaRelMenu { get { return Get("MainLayout", "LansaRelMenu", "Lansa&Rel"); } }
			public static string DocumentSpace { get { return Get("MainLayout", "DocumentSpace", "Document Space"); } }
			public static string AddMailToLansaRel { get { return Get("MainLayout", "AddMailToLansaRel", "Add &Message to LansaRel..."); } }
			public static string AddAttachmentToLansaRel { get { return Get("MainLayout", "AddAttachmentToLansaRel", "Add &Attachment to LansaRel..."); } }
			public static string InsertAttachmentToMail { get { return Get("MainLayout", "InsertAttachmentToMail", "&Insert Attachment from LansaRel..."); } }
			public static string Options { get { return Get("MainLayout", "Options", "&Options..."); } }
			public static string HelpTopics { get { return Get("MainLayout", "HelpTopics", "&Help Topics"); } }
			public static string OnWeb { get { return Get("MainLayout", "OnWeb", "LansaRel on the &Web"); } }
		}

		internal class Labels
		{
			public static string OK { get { return Get("Labels", "OK", "OK"); } }
			public static string Cancel { get { return Get("Labels", "Cancel", "Cancel"); } }
			public static string Apply { get { return Get("Labels", "Apply", "&Apply"); } }
			public static string Add { get { return Get("Labels", "Add", "A&dd"); } }
			public static string Remove { get { return Get("Labels", "Remove", "&Remove"); } }
			public static string UserName { get { return Get("Labels", "UserName", "&User name:"); } }
			public static string Password { get { return Get("Labels", "Password", "&Password:"); } }
			public static string Space { get { return Get("Labels", "Space", "&Space:"); } }
			public static string Properties { get { return Get("Labels", "Properties", "P&roperties (schema:property:value, one a line):"); } }
		}

		internal class Messages
		{
			/// <summary>
			/// The {0} and {1} markers are placeholders, and a translated text keeps the same ones.
			/// A text with a higher index than the arguments supplied makes string.Format throw.
			/// </summary>
			public static string MailAddedToLansaRel { get { return Get("Messages", "MailAddedToLansaRel", "The message \"{0}\" was added to LansaRel."); } }
			public static string MailsAddedToLansaRel { get { return Get("Messages", "MailsAddedToLansaRel", "{0} item(s) were added to LansaRel."); } }
			public static string FileCannotCopy { get { return Get("Messages", "FileCannotCopy", "The item could not be copied to LansaRel."); } }
			public static string AttatchmentCannotCopy { get { return Get("Messages", "AttatchmentCannotCopy", "The attachment {0} could not be copied to LansaRel."); } }
			public static string AttImported { get { return Get("Messages", "AttImported", "The {0} of this item was already added to LansaRel. Add it again?"); } }
			public static string AddMailConfirm { get { return Get("Messages", "AddMailConfirm", "The document {0} sent by {1} arrived. Add it to LansaRel?"); } }
			public static string AddMailsConfirm { get { return Get("Messages", "AddMailsConfirm", "The documents {0} sent by {1} arrived. Add them to LansaRel?"); } }
		}

		internal class Exceptions
		{
			public static string AddMenu { get { return Get("Exceptions", "AddMenu", "The LansaRel menu could not be added: {0}"); } }
			public static string AddNewMailFailed { get { return Get("Exceptions", "AddNewMailFailed", "The documents of the arrived message could not be added to LansaRel."); } }
		}

		internal class Resources
		{
			public static string SaveAs { get { return Get("Resources", "SaveAs", "Add to LansaRel"); } }
			public static string InsertFile { get { return Get("Resources", "InsertFile", "Insert File from LansaRel"); } }
			public static string Attachment { get { return Get("Resources", "Attachment", "attachment"); } }
			public static string LansaRelUntitledSubject { get { return Get("Resources", "LansaRelUntitledSubject", "Untitled"); } }
			public static string LansaRelFieldImported { get { return Get("Resources", "LansaRelFieldImported", "Imported"); } }
			public static string LansaRelFieldNotImported { get { return Get("Resources", "LansaRelFieldNotImported", "Not Imported"); } }
			public static string LansaRelFieldAttImported { get { return Get("Resources", "LansaRelFieldAttImported", "Att Imported"); } }
			public static string LansaRelFieldAttNotImported { get { return Get("Resources", "LansaRelFieldAttNotImported", "Att Not Imported"); } }
		}

		internal class Log
		{
			/// <summary>
			/// Eight column names, each separated by a comma and a tab.
			/// </summary>
			public static string InfoHeader { get { return Get("Log", "InfoHeader", "Name,\tCategory,\tSubject,\tModule,\tUser,\tSpace,\tType,\tDescription"); } }
			/// <summary>
			/// Six fields separated by '|', filled from {0} through {5} in this order.
			/// </summary>
			public static string MessageDescription { get { return Get("Log", "MessageDescription", "Subject: {0}|From: {1}|To: {2}|Received: {3}|Folder: {4}|Message ID: {5}"); } }
			public static string ActionDescription { get { return Get("Log", "ActionDescription", "Properties: {0}"); } }
			public static string ErrorDesc { get { return Get("Log", "ErrorDesc", "Error"); } }
			public static string AddMessage { get { return Get("Log", "AddMessage", "Add message"); } }
			public static string AddAttachment { get { return Get("Log", "AddAttachment", "Add attachment"); } }
			public static string DeleteMessage { get { return Get("Log", "DeleteMessage", "Delete message"); } }
			public static string ModuleManual { get { return Get("Log", "ModuleManual", "Manual"); } }
			public static string ModuleRule { get { return Get("Log", "ModuleRule", "Rule"); } }
			public static string ExtractDocument { get { return Get("Log", "ExtractDocument", "Extract document"); } }
			public static string NotAvailable { get { return Get("Log", "NotAvailable", "N/A"); } }
		}

		internal class OptionsDialog
		{
			public static string Title { get { return Get("OptionsDialog", "Title", "LansaRel Options"); } }
			public static string ExchangeTitle { get { return Get("OptionsDialog", "ExchangeTitle", "Exchange Document"); } }
			/// <summary>
			/// A translation replaces the whole sentence, including the file type it names.
			/// </summary>
			public static string ExchangeBody { get { return Get("OptionsDialog", "ExchangeBody", "When an email with fsdx file attachments is received:"); } }
			public static string AutoExtract { get { return Get("OptionsDialog", "AutoExtract", "Allow LansaRel to automatically extract"); } }
			public static string DeleteMail { get { return Get("OptionsDialog", "DeleteMail", "Remove email message after extracting"); } }
			public static string ManualExtract { get { return Get("OptionsDialog", "ManualExtract", "I would like to manage extracting myself"); } }
			public static string DisplayConfirmation { get { return Get("OptionsDialog", "DisplayConfirmation", "Display adding to LansaRel prompt"); } }
			public static string FolderRulesTitle { get { return Get("OptionsDialog", "FolderRulesTitle", "Folder Rules"); } }
			public static string FolderRulesBody { get { return Get("OptionsDialog", "FolderRulesBody", "&Select folder and specify action related to this folder"); } }
		}

		internal class FolderOption
		{
			public static string Title { get { return Get("FolderOption", "Title", "LansaRel"); } }
			public static string Actions { get { return Get("FolderOption", "Actions", "Apply the following a&ctions when mail arrives in this folder"); } }
			public static string Description { get { return Get("FolderOption", "Description", "Edit the rule description (click an underlined value)"); } }
			public static string AfterMessageArrive { get { return Get("FolderOption", "AfterMessageArrive", "Apply this rule after the message arrives"); } }
			public static string SendMessage { get { return Get("FolderOption", "SendMessage", "send the message to {0}"); } }
			public static string SendAttachment { get { return Get("FolderOption", "SendAttachment", "send the attachments to {0}"); } }
			public static string DeleteMessage { get { return Get("FolderOption", "DeleteMessage", "delete the message"); } }
			public static string UnAssignedCriteria { get { return Get("FolderOption", "UnAssignedCriteria", "Choose the spaces of every selected action first."); } }
			public static string Run { get { return Get("FolderOption", "Run", "&Run Now"); } }
		}

		internal class ClassificationDialog
		{
			public static string Title { get { return Get("ClassificationDialog", "Title", "Choose Spaces"); } }
		}
	}
}
