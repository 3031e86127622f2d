/*
 * Serves add-in user-interface text and one log switch from an XML file, with built-in English
 * text as a fallback. The static constructor loads the file once and keeps four sections in
 * private static fields. The nested classes then expose one static property per entry. Each
 * property reads the inner text of a named child element and falls back to its hard-coded string
 * if anything throws. The file also declares the callback delegates, enums and the internal host
 * contract used to drive an Office application, plus two late-bound interfaces for Word's
 * document-before-save event.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using LansaRel.Core;

namespace LansaRel.MSOffice
{
	/// <summary>
	/// Reading any of the private static section fields from a nested class runs the explicit
	/// static constructor first, so the file is always loaded before the first lookup.
	/// </summary>
	public class OfficeRC
	{
		/// <summary>
		/// Holds switches read from the settings section instead of display text.
		/// </summary>
		public class Settings
		{

			/// <summary>
			/// A missing file, section or element throws inside the try and yields false. The
			/// comparison ignores case, so "True" or "TRUE" enable logging, while "yes" or "1" do
			/// not.
			/// </summary>
			public static bool LogEnabled
			{
				get
				{
					try
					{
						return String.Compare(settings["LogEnabled"].InnerText,"true",true)==0;
					}
					catch
					{
						return false;
					}
				}
			}
		}

		/// <summary>
		/// Holds menu and toolbar captions. The ampersand in each fallback marks the next letter as
		/// the access key, so a replacement caption in the config file needs its own ampersand to
		/// keep a shortcut.
		/// </summary>
		public class ContextMenu
		{
			public static string Open
			{
				get
				{
					try
					{
						// A missing element makes the XmlNode indexer return null, and the
						// InnerText access then throws. The catch turns that throw, like a null
						// section, into the default caption.
						return contextMenu["Open"].InnerText;
					}
					catch
					{
						return "&Open...";
					}
				}
			}

			public static string Save
			{
				get
				{
					try
					{
						return contextMenu["Save"].InnerText;
					}
					catch
					{
						return "&Save";
					}
				}
			}

			/// <summary>
			/// The property name is spelled with a capital S but reads the element named SaveAs, so
			/// the config file must use that spelling.
			/// </summary>
			public static string SaveAS
			{
				get
				{
					try
					{
						return contextMenu["SaveAs"].InnerText;
					}
					catch
					{
						return "Save &As...";
					}
				}
			}
			public static string Close
			{
				get
				{
					try
					{
						return contextMenu["Close"].InnerText;
					}
					catch
					{
						return "&Close and Return";
					}
				}
			}
			public static string Send
			{
				get
				{
					try
					{
						return contextMenu["Send"].InnerText;
					}
					catch
					{
						return "S&end to LansaRel";
					}
				}
			}
			public static string InsertField
			{
				get
				{
					try
					{
						return contextMenu["InsertField"].InnerText;
					}
					catch
					{
						return "Insert Fiel&d";
					}
				}
			}
			public static string UpdateFields
			{
				get
				{
					try
					{
						return contextMenu["UpdateFields"].InnerText;
					}
					catch
					{
						return "&Update Fields";
					}
				}
			}
			public static string Insert
			{
				get
				{
					try
					{
						return contextMenu["Insert"].InnerText;
					}
					catch
					{
						return "Insert from Fi&leSphere";
					}
				}
			}
			public static string Finalize
			{
				get
				{
					try
					{
						return contextMenu["Finalize"].InnerText;
					}
					catch
					{
						return "&Finalize";
					}
				}
			}

			public static string HelpTopics
			{
				get
				{
					try
					{
						return contextMenu["HelpTopics"].InnerText;
					}
					catch
					{
						return "&Help Topics";
					}
				}
			}
			public static string OnWeb
			{
				get
				{
					try
					{
						return contextMenu["OnWeb"].InnerText;
					}
					catch
					{
						return "LansaRel on the &Web";
					}
				}
			}
			public static string Compare
			{
				get
				{
					try
					{
						return contextMenu["Compare"].InnerText;
					}
					catch
					{
						return "Compare and Merge &Documents...";
					}
				}
			}
			/// <summary>
			/// The Merge2000 and Compare2000 captions are separate entries from Compare and are
			/// looked up under their own element names.
			/// </summary>
			public static string Merge2000
			{
				get
				{
					try
					{
						return contextMenu["Merge2000"].InnerText;
					}
					catch
					{
						return "Merge &Documents...";
					}
				}
			}
			public static string Compare2000
			{
				get
				{
					try
					{
						return contextMenu["Compare2000"].InnerText;
					}
					catch
					{
						return "&Compare Documents...";
					}
				}
			}
			public static string Properties
			{
				get
				{
					try
					{
						return contextMenu["Properties"].InnerText;
					}
					catch
					{
						return "Propert&ies";
					}
				}
			}

			/// <summary>
			/// Returns a constant and never consults the config file, so the file cannot rename
			/// this menu.
			/// </summary>
			public static string LansaRelMenu
			{
				get
				{
					return "FileS&phere";
				}
			}
			/// <summary>
			/// Also a constant that the config file cannot override.
			/// </summary>
			public static string LansaRelToolbar
			{
				get
				{
					return "LansaRel";
				}
			}
		}
		
		/// <summary>
		/// Holds dialog titles and prompts. These come from the labels section, which is separate
		/// from the menu captions even where the names match, such as Compare.
		/// </summary>
		public class Labels
		{
			public static string SendToLansaRel
			{
				get
				{
					try
					{
						return labels["SendToLansaRel"].InnerText;
					}
					catch
					{
						return "Send to LansaRel";
					}
				}
			}
			public static string OpenFormLansaRel
			{
				get
				{
					try
					{
						return labels["OpenFormLansaRel"].InnerText;
					}
					catch
					{
						return "Select a document to open";
					}
				}
			}
			public static string SaveInLansaRel
			{
				get
				{
					try
					{
						return labels["SaveInLansaRel"].InnerText;
					}
					catch
					{
						return "Select a folder to save the document in";
					}
				}
			}			
			public static string SaveAs
			{
				get
				{
					try
					{
						return labels["SaveAs"].InnerText;
					}
					catch
					{
						return "Save As";
					}
				}
			}
			public static string InsertFile
			{
				get
				{
					try
					{
						return labels["InsertFile"].InnerText;
					}
					catch
					{
						return "Insert File";
					}
				}
			}
			public static string Compare
			{
				get
				{
					try
					{
						return labels["Compare"].InnerText;
					}
					catch
					{
						return "Compare and Merge Documents";
					}
				}
			}
			public static string Merge2000
			{
				get
				{
					try
					{
						return labels["Merge2000"].InnerText;
					}
					catch
					{
						return "Select File to Merge Into Current Document";
					}
				}
			}
			public static string Compare2000
			{
				get
				{
					try
					{
						return labels["Compare2000"].InnerText;
					}
					catch
					{
						return "Select File to Compare With Current Document";
					}
				}
			}

		}

		/// <summary>
		/// Holds message-box text from the messages section. Several fallbacks carry a {0}
		/// placeholder for a document name, and a replacement in the config file should keep it so
		/// the text stays interchangeable with the default.
		/// </summary>
		public class Messages
		{
			public static string FinalizeSavePrompt
			{
				get
				{
					try
					{
						return messages["FinalizeSavePrompt"].InnerText;
					}
					catch
					{
						return "LansaRel Add-in needs to save the Document before continuing.\r\nDo you want to save the Document and continue?";
					}
				}
			}
			public static string SaveAsClosePrompt
			{
				get
				{
					try
					{
						return messages["SaveAsClosePrompt"].InnerText;
					}
					catch
					{
						// For example, if a caller formats this default with "Report.doc", {0}
						// becomes 'Report.doc' inside the quotes.
						return "In order to save '{0}', LansaRel will now close and re-open this document.";
					}
				}
			}
			public static string SendToFSSuccess
			{
				get
				{
					try
					{
						return messages["SendToFSSuccess"].InnerText;
					}
					catch
					{
						return "'{0}' has been added to LansaRel successfully.";
					}
				}
			}
			public static string OpenedDocumentsPrompt
			{
				get
				{
					try
					{
						return messages["OpenedDocumentsPrompt"].InnerText;
					}
					catch
					{
                        return "Documents may not have been returned. Please refresh My Workspace and return documents if displayed.";
					}
				}
			}
			public static string NotDocumentOpen
			{
				get
				{
					try
					{
						return messages["NotDocumentOpen"].InnerText;
					}
					catch
					{
						return "This command is not available because no documents are open";
					}
				}
			}
			public static string CommandNotAvailable
			{
				get
				{
					try
					{
						return messages["CommandNotAvailable"].InnerText;
					}
					catch
					{
						return "This command is not available.";
					}
				}
			}
			public static string OpenFinalizedConfirm
			{
				get
				{
					try
					{
						return messages["OpenFinalizedConfirm"].InnerText;
					}
					catch
					{
						return "{0} has been finalized. Would you like to open it?";
					}
				}
			}
			public static string ReadOnlyPresentationPropmt
			{
				get
				{
					try
					{
						return messages["ReadOnlyPresentationPropmt"].InnerText;
					}
					catch
					{
						return "{0} is read-only.\n\rThis document was opened from LansaRel, if you want to save it as a new document in LansaRel, select Cancel and then Save in LansaRel via the File menu.\n\rDo you want to save changes to a different file name?";
					}
				}
			}
			public static string RecentOpenFailed
			{
				get
				{
					try
					{
						return messages["RecentOpenFailed"].InnerText;
					}
					catch
					{
						return "The document name is not valid.Try this suggestion.\n\r*Use the Open from LansaRel dialog box to locate the document.";
					}
				}
			}
			public static string OpenWorkbookFailEditMode
			{
				get
				{
					try
					{
						return messages["OpenWorkbookFailEditMode"].InnerText;
					}
					catch
					{
						return "LansaRel is unable to open workbook. Workbook may be in use.";
					}
				}
			}
			public static string SendWorkbookFailEditMode
			{
				get
				{
					try
					{
						return messages["SendWorkbookFailEditMode"].InnerText;
					}
					catch
					{
						return "LansaRel is unable to send workbook. Workbook may be in use.\r\nPlease deactivate the cell you are using before you select \"Send to LansaRel\".";
					}
				}
			}
			public static string InsertFailEditMode
			{
				get
				{
					try
					{
						return messages["InsertFailEditMode"].InnerText;
					}
					catch
					{
						return "LansaRel is unable to insert file. Workbook may be in use.";
					}
				}
			}
			public static string CommandFailEditMode
			{
				get
				{
					try
					{
						return messages["CommandFailEditMode"].InnerText;
					}
					catch
					{
						return "This command is not available because document is in edit mode.";
					}
				}
			}
			public static string HeaderFooterSendFail
			{
				get
				{
					try
					{
						return messages["HeaderFooterSendFail"].InnerText;
					}
					catch
					{
						return "LansaRel is unable to send document. Please save it and try again.";
					}
				}
			}
			public static string CanNotFinalize
			{
				get
				{
					try
					{
						return messages["CanNotFinalize"].InnerText;
					}
					catch
					{
						return "Cannot finalize '{0}'.";
					}
				}
			}
			public static string DocumentIsReadOnly
			{
				get
				{
					try
					{
						return messages["DocumentIsReadOnly"].InnerText;
					}
					catch
					{
						return "Document is read-only.";
					}
				}
			}
			public static string SlidesSaved
			{
				get
				{
					try
					{
						return messages["SlidesSaved"].InnerText;
					}
					catch
					{
						return "Each slide in your presentation has been saved as a separate file in the folder '{0}'.";
					}
				}
			}

			/// <summary>
			/// Messages for commands that cannot run yet. These entries share the messages section,
			/// so their element names are prefixed to avoid clashing with other keys.
			/// </summary>
			public class NotAvailable
			{
				public static string WordFinalize
				{
					get
					{
						try
						{
							// The element name is NotAvailable plus the property name, here
							// NotAvailableWordFinalize, and not just WordFinalize.
							return messages["NotAvailableWordFinalize"].InnerText;
						}
						catch
						{
							return "Please save the document in LansaRel before finalizing.";
						}
					}
				}
				public static string ExcelFinalize
				{
					get
					{
						try
						{
							return messages["NotAvailableExcelFinalize"].InnerText;
						}
						catch
						{
							return "Please save the workbook in LansaRel before finalizing.";
						}
					}
				}
				public static string PowerPointFinalize
				{
					get
					{
						try
						{
							return messages["NotAvailablePowerPointFinalize"].InnerText;
						}
						catch
						{
							return "Please save the presentation in LansaRel before finalizing.";
						}
					}
				}
				public static string WordSave
				{
					get
					{
						try
						{
							return messages["NotAvailableWordSave"].InnerText;
						}
						catch
						{
							return "The document is already saved in LansaRel.";
						}
					}
				}
				public static string ExcelSave
				{
					get
					{
						try
						{
							return messages["NotAvailableExcelSave"].InnerText;
						}
						catch
						{
							return "The workbook is already saved in LansaRel.";
						}
					}
				}
				public static string PowerPointSave
				{
					get
					{
						try
						{
							return messages["NotAvailablePowerPointSave"].InnerText;
						}
						catch
						{
							return "The presentation is already saved in LansaRel.";
						}
					}
				}
			}
		}

		/// <summary>
		/// These stay null if loading fails or a section is absent, and every getter then returns
		/// its default. Each is assigned only in the static constructor.
		/// </summary>
		static private System.Xml.XmlNode settings = null;
		static private System.Xml.XmlNode contextMenu = null;
		static private System.Xml.XmlNode messages = null;
		static private System.Xml.XmlNode labels = null;

		/// <summary>
		/// Any failure is swallowed: an unreadable file, malformed XML or a missing Root element
		/// leaves all four fields null. If the load succeeds but one section is missing, only that
		/// field is null and the others still work.
		/// </summary>
		static OfficeRC()
		{
			try
			{
				System.Xml.XmlDocument config = new System.Xml.XmlDocument();
				// The file name is appended to the config directory by plain concatenation, so no
				// path separator is inserted between them.
				config.Load(LansaRel.Core.Environment.Path.Config + "LansaRel.Office.xml");
				// If there is no Root element, root is null and the next line throws. Control then
				// jumps to the empty catch before any field is set.
				System.Xml.XmlNode root = config["Root"];
				settings = root["Settings"];
				contextMenu = root["ContextMenu"];
				messages = root["Messages"];
				labels = root["Labels"];
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Callback signatures that the host support object invokes: menu refresh with the window's
	/// activation state, document opened with its path, and a before-save hook that returns a bool.
	/// </summary>
	public delegate void RefreshMenuItemsHandler(WindowActivation Status);
	public delegate void DocumentOpenHandler(string docPath);
	public delegate bool DocumentBeforeSaveHandler();
	/// <summary>
	/// File is pinned to 0, so Picture and Object take 1 and 2.
	/// </summary>
	public enum InsertFileType { File = 0, Picture, Object };
	public enum WindowActivation { Active, Deactive };

	/// <summary>
	/// Contract for one Office host application. Properties expose the active document's state and
	/// the add-in's menu and toolbar objects, and methods open, save, close, insert and compare
	/// documents through that host.
	/// </summary>
	internal interface IOfficeSupport
	{
		int RecentsCount { get;}
		string[] OpenDocList { get;}


		string Name { get;}
		object LansaRelMenu { get;}
		object LansaRelBar { get;}
		string ActiveDocumentFullName { get;}
		string ActiveDocumentPath { get;}
		string ActiveDocumentName { get;}
        string SaveAsFileName { get;}
        int SaveAsFormatIdx { get;}
        bool ActiveDocumentReadOnly { get;}
        bool ActiveDocumentSaved { get; }
        bool ActiveDocumentEditMode { get; }

        /// <summary>
        /// Write-only handler properties. The owner assigns its callbacks here, and
        /// InitializeEvents wires the host's events to them.
        /// </summary>
        RefreshMenuItemsHandler OnRefreshMenuItems { set;}
		DocumentOpenHandler OnDocumentOpen { set;}
		DocumentBeforeSaveHandler DocumentBeforeSave { set;}
		string[] OpenDialogFilter { get; }
        string[] SaveDialogFilter { get; }
        void InitializeEvents();
		
		bool OpenDocumentFromLocation(string filepath, bool untitled);
		void SaveDocumentInLocation(string filepath);
		/// <summary>
		/// This overload adds an index that selects the save format, presumably alongside
		/// SaveAsFormatIdx and SaveDialogFilter.
		/// </summary>
		void SaveDocumentInLocation(string filepath, int typeIdx);
		void SaveActiveDocument();
		bool CloseActiveDocument();
        /// <summary>
        /// The path is passed by ref, so the implementer can hand back a different path than the
        /// one it was given, together with an int result.
        /// </summary>
        int SaveCopyAs(ref string filepath);
        void SaveAs();

		/// <summary>
		/// These return object because the underlying documents and command-bar controls are
		/// late-bound COM objects whose type depends on the host.
		/// </summary>
		object FindOpenDocument(string filepath);
		object FindControl(object index, object tag);
		object FindControl(object index, object tag, string parameter);
		object FindControls(object tag);
		
		void InsertFile(string filepath, InsertFileType filetype);
		void CompareAndMerge(string filepath, bool compare);
		void RemoveFromRecentFiles(string path);

		void OnBeginShutdown();

		/// <summary>
		/// Returns an untyped ArrayList, so callers must cast each element to whatever type the
		/// implementer stores.
		/// </summary>
		System.Collections.ArrayList  GetDocumentProperties();
		void SetDocumentProperty(object Name, object Value);
	}

    /// <summary>
    /// Dispatch-only event interface. The GUID and dispatch id must match the Word event interface
    /// for a sink built on it to receive the call.
    /// </summary>
    [System.Runtime.InteropServices.Guid("000209FE-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWordApplicationEvents9
    {
        [System.Runtime.InteropServices.DispId(0x8)]
        void DocumentBeforeSave(Word.Document doc, ref bool SaveAsUI, ref bool Cancel);
    }

    /// <summary>
    /// Same GUID and dispatch id as the interface above. The two differ only in the declared type
    /// of the document parameter, so a sink can be written against either document type.
    /// </summary>
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.Guid("000209FE-0000-0000-C000-000000000046")]
    public interface IWordApplicationEvents10
    {
        [System.Runtime.InteropServices.DispId(0x8)]
        void DocumentBeforeSave(Microsoft.Office.Interop.Word.Document doc, ref bool SaveAsUI, ref bool Cancel);
    }
}
