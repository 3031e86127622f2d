/*
 * Supplies the viewer's user-interface text from an XML resource file, with built-in English text
 * used whenever a string can't be read. The static constructor calls Initialize, which finds the
 * install folder through Root (read once from the local-machine registry and cached), loads
 * Config\LansaRel.Record.xml beneath it, and keeps one XmlNode per section in private static
 * fields. Each nested class exposes read-only properties that look up a child element of their
 * section by name on every access and return its inner text. Any exception in that lookup,
 * including a missing file, section or element, yields the hard-coded default instead.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using Microsoft.Win32;

namespace LansaRel.Record.Viewer
{
	//LansaRel Record Resources
	//=================================================================
	public class RC
	{
		/// <summary>
		/// Registry subkey prefix under HKEY_LOCAL_MACHINE; the trailing backslash lets Root append
		/// "InstallRoot" directly to form the full key path.
		/// </summary>
		public const string LansaRelRegPath = "Software\\TORTEZA\\LansaRel\\";

		// MainLayout strings
		//-----------------------------------------------------------------
		public class MainLayout
		{
			/// <summary>
			/// Every property follows one pattern: the section node's indexer returns the named
			/// child element, and its InnerText is returned. If the section node is null (load
			/// failed) or the element is absent, dereferencing null throws inside the try and the
			/// catch returns the literal default, so callers always get a string.
			/// </summary>
			static public string LansaRel
			{get{try{return (string)RC.mainLayout["LansaRel"].InnerText;}catch{return "LansaRel";}}}

			static public string RecordViewer
			{get{try{return (string)RC.mainLayout["RecordViewer"].InnerText;}catch{return "LansaRel Record Viewer";}}}

			static public string Record
			{get{try{return (string)RC.mainLayout["Record"].InnerText;}catch{return "Record";}}}

			static public string Documents
			{get{try{return (string)RC.mainLayout["Documents"].InnerText;}catch{return "Documents";}}}

			static public string Facts
			{get{try{return (string)RC.mainLayout["Facts"].InnerText;}catch{return "Facts";}}}

			static public string Classification
			{get{try{return (string)RC.mainLayout["Classification"].InnerText;}catch{return "Classification";}}}

			static public string Info
			{get{try{return (string)RC.mainLayout["Info"].InnerText;}catch{return "Info";}}}

			static public string Disposal
			{get{try{return (string)RC.mainLayout["Disposal"].InnerText;}catch{return "Disposal";}}}

			static public string History
			{get{try{return (string)RC.mainLayout["History"].InnerText;}catch{return "History";}}}
		}



		// ContextMenu strings
		//-----------------------------------------------------------------
		public class ContextMenu
		{
			/// <summary>
			/// Menu texts; an ampersand marks the following letter as the keyboard access key in
			/// Windows Forms menus, so translated entries in the XML should keep one where a
			/// mnemonic is wanted.
			/// </summary>
			static public string File
			{get{try{return	(string)RC.contextMenu["File"].InnerText;}catch{return "&File";}}}

			static public string New
			{get{try{return	(string)RC.contextMenu["New"].InnerText;}catch{return "&New";}}}

			static public string Open
			{get{try{return	(string)RC.contextMenu["Open"].InnerText;}catch{return "&Open";}}}

			static public string OpenForEdit
			{get{try{return	(string)RC.contextMenu["OpenForEdit"].InnerText;}catch{return "Open for edit";}}}

			static public string Save
			{get{try{return	(string)RC.contextMenu["Save"].InnerText;}catch{return "&Save";}}}

			static public string SaveAs
			{get{try{return	(string)RC.contextMenu["SaveAs"].InnerText;}catch{return "Save &As";}}}

			static public string Close
			{get{try{return	(string)RC.contextMenu["Close"].InnerText;}catch{return "&Close";}}}

			static public string Help
			{get{try{return	(string)RC.contextMenu["Help"].InnerText;}catch{return "&Help";}}}
			
			static public string LansaRelOnTheWeb
			{get{try{return	(string)RC.contextMenu["LansaRelOnTheWeb"].InnerText;}catch{return "LansaRel on the &Web";}}}
			
			static public string About
			{get{try{return (string)RC.contextMenu["About"].InnerText;}catch{return "&About";}}}


			static public string InsertFile
			{get{try{return	(string)RC.contextMenu["InsertFile"].InnerText;}catch{return "Insert F&ile";}}}

			static public string InsertFolder
			{get{try{return (string)RC.contextMenu["InsertFolder"].InnerText;}catch{return "Insert F&older";}}}

			static public string Folder
			{get{try{return	(string)RC.contextMenu["Folder"].InnerText;}catch{return "&Folder";}}}

			static public string NewFolder
			{get{try{return (string)RC.contextMenu["NewFolder"].InnerText;}catch{return "New Folder";}}}

			static public string Fact
			{get{try{return	(string)RC.contextMenu["Fact"].InnerText;}catch{return "&Fact";}}}
			
			static public string NewFact
			{get{try{return	(string)RC.contextMenu["NewFact"].InnerText;}catch{return "New Fact";}}}

			static public string NewProperty
			{get{try{return	(string)RC.contextMenu["NewProperty"].InnerText;}catch{return "New Property";}}}


			static public string Rename
			{get{try{return	(string)RC.contextMenu["Rename"].InnerText;}catch{return "Rena&me";}}}

			static public string Delete
			{get{try{return	(string)RC.contextMenu["Delete"].InnerText;}catch{return "&Delete";}}}

			static public string FindTarget
			{get{try{return	(string)RC.contextMenu["FindTarget"].InnerText;}catch{return "&Find Target";}}}


			static public string Cut
			{get{try{return	(string)RC.contextMenu["Cut"].InnerText;}catch{return "Cu&t";}}}

			static public string Copy
			{get{try{return	(string)RC.contextMenu["Copy"].InnerText;}catch{return "&Copy";}}}

			static public string Paste
			{get{try{return	(string)RC.contextMenu["Paste"].InnerText;}catch{return "&Paste";}}}

			static public string Clear
			{get{try{return	(string)RC.contextMenu["Clear"].InnerText;}catch{return "&Clear";}}}

			static public string SelectAll
			{get{try{return	(string)RC.contextMenu["SelectAll"].InnerText;}catch{return "Select &All";}}}

			static public string Properties
			{get{try{return	(string)RC.contextMenu["Properties"].InnerText;}catch{return "P&roperties";}}}
		}



		// Labels
		//-----------------------------------------------------------------
		public class Labels
		{
			/// <summary>
			/// General labels and file-dialog filter captions read from the Labels section.
			/// ExportHistoryName holds two format placeholders, {0} and {1}, for callers that fill
			/// it with String.Format, so a translated value must keep both.
			/// </summary>
			static public string Close
			{get{try{return (string)RC.labels["Close"].InnerText;}catch{return "Close";}}}

			static public string OK
			{get{try{return (string)RC.labels["OK"].InnerText;}catch{return "OK";}}}

			static public string Cancel
			{get{try{return (string)RC.labels["Cancel"].InnerText;}catch{return "Cancel";}}}

			static public string Untitled
			{get {try{return (string)RC.labels["Untitled"].InnerText;}catch{return "Untitled";}}}

			static public string Folders
			{get {try{return (string)RC.labels["Folders"].InnerText;}catch{return "Folders";}}}

			static public string UserDefined
			{get {try{return (string)RC.labels["UserDefined"].InnerText;}catch{return "User Defined";}}}

			static public string LinkToFile
			{get {try{return (string)RC.labels["LinkToFile"].InnerText;}catch{return "Lin&k to File";}}}


			//Properties - records
			//-------------------------------------------------------------
			
			static public string Name
			{get{try{return (string)RC.labels["Name"].InnerText;}catch{return "Name";}}}

			static public string Type
			{get{try{return (string)RC.labels["Type"].InnerText;}catch{return "Type";}}}

			static public string Size
			{get{try{return(string)RC.labels["Size"].InnerText;}catch{return "Size";}}}

			static public string DateModified
			{get{try{return	(string)RC.labels["DateModified"].InnerText;}catch{return "Date Modified";}}}
			
			static public string Comment
			{get{try{return (string)RC.labels["Comment"].InnerText;}catch{ return "Comment";}}}

			static public string Date
			{get{try{return (string)RC.labels["Date"].InnerText;}catch{ return "Date";}}}

			static public string Time
			{get{try{return (string)RC.labels["Time"].InnerText;}catch{ return "Time";}}}

			static public string Category
			{get{try{return (string)RC.labels["Category"].InnerText;}catch{ return "Category";}}}

			static public string Source
			{get{try{return (string)RC.labels["Source"].InnerText;}catch{ return "Source";}}}

			static public string User
			{get{try{return (string)RC.labels["User"].InnerText;}catch{ return "User";}}}


			static public string SelectFolderLabel
			{get{try{return (string)RC.labels["SelectFolderLabel"].InnerText;}catch{return "Select folder that you want to copy...";}}}
			
			static public string Fact
			{get{try{return (string)RC.labels["Fact"].InnerText;}catch{ return "Fact";}}}

			static public string FileFolder
			{get{try{return (string)RC.labels["FileFolder"].InnerText;}catch{return "File Folder";}}}

			static public string Export
			{get{try{return (string)RC.labels["Export"].InnerText;}catch{return "Export";}}}

			static public string ExportHistoryName
			{get {try{return (string)RC.labels["ExportHistoryName"].InnerText;}catch{return "{0} history {1}";}}}

			static public string AllFiles
			{get{try{return	(string)RC.labels["AllFiles"].InnerText;}catch{return "All Files (*.*)";}}}

			static public string LansaRelRecord
			{get{try{return (string)RC.labels["LansaRelRecord"].InnerText;}catch{return "LansaRel Record (*.fsrc)";}}}

			static public string TabDelimited
			{get{try{return (string)RC.labels["TabDelimited"].InnerText;}catch{return "Text (Tab delimited) (*.txt)";}}}

			static public string CommaDelimited
			{get{try{return (string)RC.labels["CommaDelimited"].InnerText;}catch{return "CSV (Comma delimited) (*.csv)";}}}


			//Properties - IndexDefs
			//-------------------------------------------------------------
			
			static public string Property
			{get{try{return (string)RC.labels["Property"].InnerText;}catch{return "Property";}}}

			static public string Value
			{get{try{return (string)RC.labels["Value"].InnerText;}catch{ return "Value";}}}

			static public string About
			{get{try{return (string)RC.labels["About"].InnerText;}catch{ return "About";}}}
		}



		// Messages
		//--------------------------------------------------------------
		public class Messages
		{
			/// <summary>
			/// Prompt and confirmation texts. SavePrompt, SingleItemConfirmPostfix,
			/// MultipleItemsConfirmPostfix and DeleteConfirm contain a {0} placeholder that callers
			/// fill, so replacements in the XML must keep it.
			/// </summary>
			static public string SaveNewPrompt
			{get{try{return (string)RC.messages["SaveNewPrompt"].InnerText;}catch{return "Do you want to save changes?";}}}
			
			static public string SavePrompt
			{get{try{return (string)RC.messages["SavePrompt"].InnerText;}catch{return "Do you want to save changes to '{0}'?";}}}
			
			static public string PreviewPrompt
			{get{try{return (string)RC.messages["PreviewPrompt"].InnerText;}catch{return "You can only view the record content.\r\n\r\nDo you want to open it for editing?";}}}
			
			static public string SingleItemConfirmPostfix
			{get{try{return (string)RC.messages["SingleItemConfirmPostfix"].InnerText;}catch{return "'{0}'";}}}

			static public string MultipleItemsConfirmPostfix
			{get{try{return (string)RC.messages["MultipleItemsConfirmPostfix"].InnerText;}catch{return "{0} items";}}}

			static public string DeleteConfirm
			{get{try{return (string)RC.messages["DeleteConfirm"].InnerText;}catch{return "Are you sure you want to delete {0}?";}}}

			static public string DeleteAllDocsConfirm
			{get{try{return (string)RC.messages["DeleteAllDocsConfirm"].InnerText;}catch{return "Are you sure you want to delete All Files and Folders?";}}}

			static public string TooManyFilesSelected
			{get{try{return (string)RC.messages["TooManyFilesSelected"].InnerText;}catch{return "Too many files selected. Please select fewer files and try again.";}}}
		}



		// Hardcoded...
		//--------------------------------------------------------------
		internal class Consts
		{
			/// <summary>
			/// Characters that Windows does not allow in file names; in the verbatim string the
			/// doubled quote stands for one double-quote character, giving nine characters in all.
			/// </summary>
			public const string invalidFileChars = @"\/:*?""<>|";
		}


		////  RecordPane object text
		internal class RecordPane
		{
			/// <summary>
			/// Texts for the record pane; several defaults end with a colon because they serve as
			/// field captions.
			/// </summary>
			static public string General
			{get {try {return (string)RC.recordPane["General"].InnerText;}catch{return "General";}}}

			static public string Contains
			{get {try {return (string)RC.recordPane["Contains"].InnerText;}catch{return "Contains";}}}

			static public string Size
			{get {try {return (string)RC.recordPane["Size"].InnerText;}catch{return "Size:";}}}

			static public string Created
			{get {try {return (string)RC.recordPane["Created"].InnerText;}catch{return "Created:";}}}

			static public string Modified
			{get {try {return (string)RC.recordPane["Modified"].InnerText;}catch{return "Modified:";}}}
		}


		/// <summary>
		/// Captions for the property dialog; Title2 takes the item name as {0}.
		/// </summary>
		internal class PropertyDialog
		{
			/// <summary>
			/// Each getter re-reads the node on every call, so a later call to Initialize changes
			/// what these return.
			/// </summary>
			static public string Title
			{get {try {return (string)RC.propertyDialog["Title"].InnerText;}catch{return "New Property";}}}

			static public string Title2
			{get {try {return (string)RC.propertyDialog["Title2"].InnerText;}catch{return "{0} Properties";}}}

			static public string Property
			{get {try {return (string)RC.propertyDialog["Property"].InnerText;}catch{return "&Property:";}}}

			static public string Value
			{get {try {return (string)RC.propertyDialog["Value"].InnerText;}catch{return "&Value:";}}}

			static public string Type
			{get {try {return (string)RC.propertyDialog["Type"].InnerText;}catch{return "&Type:";}}}
		}



		//RC Implementations
		//---------------------------------------------------------------
		static private XmlNode mainLayout, contextMenu, messages;
		/// <summary>
		/// Section nodes filled by Initialize; they stay null until a load succeeds, which is what
		/// sends every getter to its default.
		/// </summary>
		static private XmlNode labels, recordPane, propertyDialog;
		
		/// <summary>
		/// Runs once, on first use of RC or any of its nested classes that reads these fields, so
		/// the XML is loaded before the first string is requested.
		/// </summary>
		static RC ()
		{Initialize();}

		/// <summary>
		/// Public so it can be called again to reload the resource file. Because the fields are
		/// assigned only after Load and the Root lookup succeed, a failing reload leaves the
		/// previously loaded nodes in place.
		/// </summary>
		static public void Initialize ()
		{
			// Any failure here, whether reading the registry path, a missing or malformed file, or
			// a missing Root element, is swallowed, leaving the fields as they were.
			try
			{
				XmlDocument recordRC = new System.Xml.XmlDocument();
				// With no resolver set, the loader does not fetch DTDs or external entities
				// referenced by the file.
				recordRC.XmlResolver = null;
				// ConfigPath ends in a backslash, so with an install path of C:\LansaRel this
				// loads C:\LansaRel\Config\LansaRel.Record.xml.
				recordRC.Load(ConfigPath + @"LansaRel.Record.xml");
				// If the document element is not named Root, root is null and the next line
				// throws, which the catch absorbs before any field is set.
				XmlNode root = recordRC["Root"];

				// A missing section yields null here, and only that section's properties then fall
				// back to defaults.
				mainLayout = root["MainLayout"];
				contextMenu = root["ContextMenu"];
				messages = root["Messages"];

				labels = root["Labels"];
				recordPane = root["RecordPane"];
				propertyDialog = root["PropertyDialog"];
			}
			catch {}
		}


		/// <summary>
		/// Cached install folder, always stored with exactly one trailing backslash once set.
		/// </summary>
		private static string root;
		/// <summary>
		/// Lazily reads the install folder from the registry on first access and reuses it
		/// afterwards, so ConfigPath and IconPath stay consistent for the life of the process.
		/// </summary>
		public static string Root
		{
			get
			{
				if (root == null)
					using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(LansaRelRegPath + @"InstallRoot"))
				{
					// Reads the Path value, falling back to an empty string when the value is
					// missing in an existing key.
					root = rk.GetValue("Path", "").ToString();
					// Strips every trailing backslash and appends one, so C:\LansaRel and
					// C:\LansaRel\\ both become C:\LansaRel\.
					root = @root.TrimEnd(new Char[] {'\\'}) + @"\";
				}
				// Later calls skip the registry and return the cached value.
				return root;
			}
		}

		/// <summary>
		/// Root already ends in a backslash, so this yields for example C:\LansaRel\Config\ and
		/// file names can be appended directly.
		/// </summary>
		public static string ConfigPath
		{
			get{return Root + @"Config\";}
		}

		/// <summary>
		/// Folder for icon files, built the same way as ConfigPath, for example C:\LansaRel\ico\.
		/// </summary>
		public static string IconPath
		{
			get{return Root + @"ico\";}
		}
	}
}
