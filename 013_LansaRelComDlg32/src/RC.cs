/*
 * Supplies the display text for the file dialogs, and falls back to built-in English strings when
 * a localized value cannot be read. The install path comes from the local-machine registry and is
 * cached once it is found. The static constructor uses that path to load an XML file and keeps six
 * section nodes of its root element. Each nested class has read-only properties that look up one
 * child element of a section and return its text, so every lookup relies on that load having
 * already run.
 */
using System;
using System.Xml;
using Microsoft.Win32;

namespace LansaRel.ComDlg32
{
	public class RC
	{
		public RC()
		{
		}
		
		/// <summary>
		/// Reads the install folder lazily and caches it; while the lookup keeps failing the field
		/// stays null, so each later read tries the registry again.
		/// </summary>
		public static string LansaRelPath {
		get { 
			if (lansaRelPath == null) {
				try {
					// A missing key makes OpenSubKey return null, and a non-string value makes the
					// cast fail; both throw here and are swallowed, which leaves the path null.
					lansaRelPath = (string)Registry.LocalMachine.OpenSubKey( LansaRelRegPath + "InstallRoot" ).GetValue( "Path" );
				} catch ( Exception ) {
				}
			}
			return lansaRelPath;
		}
	}
	
	/// <summary>
	/// Relative to HKEY_LOCAL_MACHINE, and it ends with a backslash so subkey names such as
	/// InstallRoot can be appended directly.
	/// </summary>
	public const string LansaRelRegPath = @"Software\TORTEZA\LansaRel\";

	/// <summary>
	/// Section nodes under Root, set by the static constructor; a missing one stays null, and any
	/// property that reads it then throws inside its try and returns its default.
	/// </summary>
	static XmlNode mainLayout;
	static XmlNode labels;
	static XmlNode messages;
	static XmlNode contextMenu;
	static XmlNode finalizeDocumentDialog;
	static XmlNode finalizeReportDialog;
	static string lansaRelPath;

	
	/// <summary>
	/// Runs before the first access to any static member of RC, including the section fields the
	/// nested classes read, so the file is loaded only once.
	/// </summary>
	static RC() {
		try {
			XmlDocument doc = new XmlDocument();     
			// With no resolver, external DTDs or entities that the file references are not
			// fetched.
			doc.XmlResolver = null;
			// A null install path is concatenated as an empty string; any failure here or below is
			// swallowed and leaves the remaining sections null.
			doc.Load(LansaRelPath + @"\Config\LansaRel.ComDlg32.xml");   
			
			// The indexer returns the first child element with that name, or null; a missing Root
			// makes the next line throw, so no section gets set.
			XmlNode root = doc["Root"];
			
			mainLayout = root["MainLayout"];
			labels = root["Labels"];
			messages = root["Messages"];
			contextMenu = root["ContextMenu"];
			finalizeDocumentDialog = root["FinalizeDocumentDialog"];
			finalizeReportDialog = root["FinalizeReportDialog"];

		} catch {}
	}
	
	internal class Consts {
		/// <summary>
		/// Characters that Windows rejects in file names; the doubled quote inside the verbatim
		/// string is a single quote character.
		/// </summary>
		public const string invalidFileChars = @"\/:*?""<>|";
	}
	
	/// <summary>
	/// Each property returns the text of the element with the same name under Labels, or the
	/// default shown when the section or element is missing; an ampersand marks the next letter as
	/// the control's access key, so "&amp;Open" shows Open with O as its key.
	/// </summary>
	public class Labels {
		
		public static string OpenDlgTitle { 
			get {  
				try {
					return labels["OpenDlgTitle"].InnerText; 
				} catch {
					return "Open";
				}
			} 
		}
		
		public static string SaveDlgTitle	{ 
			get {  
				try {
					return labels["SaveDlgTitle"].InnerText; 
				} catch {
					return "Save";
				}
			} 
		}
		
		public static string Open { 
			get { 
				try {
					return labels["Open"].InnerText; 
				} catch {
					return "&Open";
				}
			} 
		}
		
		public static string Save { 
			get { 
				try {
					return labels["Save"].InnerText; 
				} catch {
					return "&Save";
				}
			} 
		}
		
		public static string Cancel { 
			get { 
				try {
					return labels["Cancel"].InnerText; 
				} catch {
					return "Cancel";
				}
			} 
		}
		
		public static string Lookin { 
			get {
				try {
					return labels["Lookin"].InnerText; 
				} catch {
					return "Look &in:";
				}
			} 
		}
		
		public static string Savein { 
			get { 
				try {
					return labels["Savein"].InnerText; 
				} catch {
					return "Save &in:";
				}
			} 
		}
		
		public static string FileName { 
			get { 
				try {
					return labels["FileName"].InnerText; 
				} catch {
					return "File &name:";
				}
			} 
		}
		
		public static string FolderName { 
			get { 
				try {
					return labels["FolderName"].InnerText; 
				} catch {
					return "Folder &name:";
				}
			} 
		}
		
		public static string OpenFileType {
			get { 
				try {
					return labels["OpenFileType"].InnerText; 
				} catch {
					return "Files of &type:";
				}
			}
		}
		
		public static string SaveFileType {
			get { 
				try {
					return labels["SaveFileType"].InnerText; 
				} catch {
					return "Save as &type:";
				}
			}
		}
		
		/// <summary>
		/// Uses the filter format of a description, a bar and a pattern, so "All Files|*.*" matches
		/// every file.
		/// </summary>
		public static string AllFiles {
			get { 
				try {
					return labels["AllFiles"].InnerText; 
				} catch {
					return "All Files|*.*";
				}
			}
		}
		
		public static string PropertyName {
			get {
				try {
					return labels["PropertyName"].InnerText; 
				} catch {
					return "Property";
				}
			}
		}
		
		public static string PropertyValue {
			get {
				try {
					return labels["PropertyValue"].InnerText; 
				} catch {
					return "Value";
				}
			}
		}
		
		public static string WipeMetadata {
			get {
				try {
					return labels["WipeMetadata"].InnerText; 
				} catch {
					return "&Wipe metadata";
				}
			}
		}
		
		public static string CurrentUserAccessLevel {
			get {
				try {
					return labels["CurrentUserAccessLevel"].InnerText; 
				} catch {
					return "Current User Access Level";
				}
			}
		}

		public static string Finalize {
			get {
				try {
					return labels["Finalize"].InnerText; 
				} catch {
					return "&Finalize";
				}
			}
		}
		
		public static string Close {
			get {
				try {
					return labels["Close"].InnerText; 
				} catch {
					return "Close";
				}
			}
		}
	}
	
	/// <summary>
	/// Templates where {0} is a composite format placeholder; for example,
	/// string.Format(DocNotFound, "Plan.doc") gives "Plan.doc document not found." followed by a
	/// second line.
	/// </summary>
	public class Messages {
			
		public static string DocNotFound {
			get { 
				try {
					return messages["DocNotFound"].InnerText;
				} catch {
					return "{0} document not found.\r\nPlease verify the correct document name was given.";
				}
			}
		}
		
		public static string DocExist {
			get { 
				try {
					return messages["DocExist"].InnerText;
				} catch {
					return "{0} already exists.\r\nDo you want to create another document with the same name in this folder?";
				}
			}
		}
		
		public static string InvalidFileName {
			get {
				try {
					return messages["InvalidFileName"].InnerText;
				} catch {
					return "The file name '{0}' is not valid. Type the file name in the correct format.";
				}
			}
		}
		
		public static string UnFilledMandatory {
			get {
				try {
					return messages["UnFilledMandatory"].InnerText;
				} catch {
					return "Are you sure you want to save document without filling all mandatory properties?.";
				}
			}
		}
		
		public static string EnterValidExpiryDate {
			get {
				try {
					return messages["EnterValidExpiryDate"].InnerText;
				} catch {
					return "Please select a valid expiry date.";
				}
			}
		}
			
	}
	
	/// <summary>
	/// Context menu item texts, read from the ContextMenu section with built-in defaults.
	/// </summary>
	public class ContextMenu {
		public static string UpOneLevel {
			get {
				try {
					return contextMenu["UpOneLevel"].InnerText;
				} catch {
					return "Up One Level";
				}
			}
		}
		public static string Classification {
			get {
				try {
					return contextMenu["Classification"].InnerText;
				} catch {
					return "&Classification";					
				}
			}
		}
	}

	public class MainLayout {
		public static string LansaRel {
			get {
				try {
					return mainLayout["LansaRel"].InnerText;
				} catch {
					return "LansaRel";
				}
			}
		}
	}
	
	/// <summary>
	/// Description and DescriptionMultiple take a name as their {0} argument.
	/// </summary>
	internal class FinalizeDocumentDialog {
		public static string Title {
			get {
				try {
					return finalizeDocumentDialog["Title"].InnerText;
				} catch {
					return "Finalize options";
				}
			}
		}
		
		public static string Description {
			get {
				try {
					return finalizeDocumentDialog["Description"].InnerText;
				} catch {
					return "You are finalizing '{0}'";
				}
			}
		}
		
		public static string DescriptionMultiple {
			get {
				try {
					return finalizeDocumentDialog["DescriptionMultiple"].InnerText;
				} catch {
					return "You are finalizing '{0}', ...";
				}
			}
		}
		
		/// <summary>
		/// Read from the Messages section rather than FinalizeDocumentDialog, so a translated file
		/// must put ClosePrompt and Options there.
		/// </summary>
		public static string ClosePrompt {
			get {
				try {
					return messages["ClosePrompt"].InnerText;
				} catch {
					return "The document will be closed before it can be finalized.";
				}
			}
		}
		
		public static string Options {
			get {
				try {
					return messages["Options"].InnerText;
				} catch {
					return "Options";
				}
			}
		}
		
		public static string Comment {
			get {
				try {
					return finalizeDocumentDialog["Comment"].InnerText;
				} catch {
					return "Please insert your &comment:";
				}
			}
		}
		
		public static string RemoveMinors {
			get {
				try {
					return finalizeDocumentDialog["RemoveMinors"].InnerText;
				} catch {
					return "&Remove minor versions after finalizing";
				}
			}
		}
		
		public static string ExportToPdf {
			get {
				try {
					return finalizeDocumentDialog["ExportToPdf"].InnerText;
				} catch {
					return "&Export to PDF after finalizing";
				}
			}
		}
		
		public static string Browse {
			get {
				try {
					return finalizeDocumentDialog["Browse"].InnerText;
				} catch {
					return "&Browse";
				}
			}
		}
		
		public static string Expiry {
			get {
				try {
					return finalizeDocumentDialog["Expiry"].InnerText;
				} catch {
					return "Document must exp&ire at:";
				}
			}
		}
		
		public static string DontShowNextTime {
			get {
				try {
					return finalizeDocumentDialog["DontShowNextTime"].InnerText;
				} catch {
					return "Don't &show this dialog box again.";
				}
			}
		}
	}
	
	/// <summary>
	/// Texts read from the FinalizeReportDialog section, each with a built-in default.
	/// </summary>
	internal class FinalizeReportDialog {
		public static string Title {
			get {
				try {
					return finalizeReportDialog["Title"].InnerText;
				} catch {
					return "Finalize Report";
				}
			}
		}
			
		public static string Options {
			get {
				try {
					return finalizeReportDialog["Options"].InnerText;
				} catch {
					return "Finalize options";
				}
			}
		}
		
		public static string CreatePDF {
			get {
				try {
					return finalizeReportDialog["CreatePDF"].InnerText;
				} catch {
					return "Create PDF format of the document";
				}
			}
		}
		
		public static string ClosingDocument {
			get {
				try {
					return finalizeReportDialog["ClosingDocument"].InnerText;
				} catch {
					return "Closing the document";
				}
			}
		}
		
		public static string Finalizing {
			get {
				try {
					return finalizeReportDialog["Finalizing"].InnerText;
				} catch {
					return "Finalizing";
				}
			}
		}
		
		public static string SavingPDF {
			get {
				try {
					return finalizeReportDialog["SavingPDF"].InnerText;
				} catch {
					return "Saving the PDF document";
				}
			}
		}
	}

	}
}
