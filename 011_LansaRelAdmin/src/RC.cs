/*
 * Supplies the administration tool's display text from an XML resource file, with built-in English
 * fallbacks when the file, a section or an entry cannot be read. The static constructor calls
 * Initialize, which parses the file and stores the node of each top-level section under Root in a
 * private static field. Each nested static class reads one of those fields: every getter looks up
 * a child element by name and returns its InnerText, or returns its own literal when the lookup
 * throws. Only the section nodes are kept, so each read searches the section again, and a later
 * call to Initialize changes what all subsequent reads return.
 */
namespace LansaRel.Admin {

	using System;
	using System.Xml;
	using System.Windows.Forms;
	using System.Drawing;
	using LansaRel.Events;

	/// <summary>
	/// Resource Manager.
	/// </summary>
	internal class RC
	{
        /// <summary>
        /// Matches an http or https address: the scheme, "://", a host of letters, digits, hyphens
        /// and dots, an optional colon followed by letters or digits, an optional slash, then any
        /// run of the listed path characters. In the verbatim string "\:" is a literal colon and,
        /// inside the last class, "\\" is a backslash. Trace: for a host followed by ":8080/docs",
        /// the host part stops at the colon, ":8080" fills the optional group, "/?" takes the slash
        /// and the final repeat takes "docs". With no ^ or $ anchors, the pattern can match inside
        /// longer text.
        /// </summary>
        public const string UrlPattern = @"(http|https)\://[a-zA-Z0-9\-\.]+(:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\-\._\?\,\'/\\\+&%\$#\=~])*";
		/// <summary>
		/// Runs once, before the first access to any static member of RC. The nested classes'
		/// getters read RC's private section fields, so the first text lookup from any of them
		/// triggers the load without an explicit call.
		/// </summary>
		static RC()
		{
			// Initialize swallows its own exceptions, so this constructor does not end in a
			// TypeInitializationException, which would leave RC and every getter unusable for the
			// rest of the process; a failed load instead leaves the sections null and the getters
			// return their fallbacks.
			Initialize();
		}

		#region Variables d'Instances
		
		//Libelles
		static System.Xml.XmlNode mainLayout;
		/// <summary>
		/// Section nodes, one per top-level element under Root, assigned only by Initialize. A
		/// field stays null when the file could not be loaded or its element is absent, and every
		/// getter of the matching nested class then fails inside its try and returns the fallback.
		/// Each field is private and read by exactly one nested class.
		/// </summary>
		static System.Xml.XmlNode labels;
		/// <summary>
		/// Read by StatusBarText, whose fallbacks carry no access keys; three of its entries are
		/// format strings with a {0}.
		/// </summary>
		static System.Xml.XmlNode statusBarText;
		static System.Xml.XmlNode inputDialogEx;
		static System.Xml.XmlNode security_UserPropertiesDialog;
		static System.Xml.XmlNode version_PropertiesDialog;
		static System.Xml.XmlNode security_AccessLevelPropertiesDialog;
		static System.Xml.XmlNode schemaPropertiesDialog;
		static System.Xml.XmlNode viewOrderDialogs;
		static System.Xml.XmlNode displayOrderDialog;
		static System.Xml.XmlNode filterAuditDialog;
		static System.Xml.XmlNode schemaWizardDialogs;
		/// <summary>
		/// Holds the Messages section, whose entries include prompts with {0}, {1} and {2}
		/// placeholders.
		/// </summary>
		static System.Xml.XmlNode messages;
		static System.Xml.XmlNode setExpiryDialog;
		static System.Xml.XmlNode fileStoragePropDialog;
		static System.Xml.XmlNode webServerPropDialog;
		static System.Xml.XmlNode pickupFolderPropDialog;
		static System.Xml.XmlNode commonPropertiesDialog;
		/// <summary>
		/// Backs DatabasePropertiesDialog, which keeps SQL Server and Oracle labels side by side in
		/// one section.
		/// </summary>
		static System.Xml.XmlNode databasePropertiesDialog;

        /// <summary>
        /// Parses the resource file and rebinds all section fields. It is public and can run again
        /// after the static constructor; a repeat call that loads a file replaces every section
        /// from it, and each getter returns the new text on its next read. Every exception is
        /// caught and dropped, so the caller gets no sign that loading failed; the only visible
        /// effect is getters returning their fallbacks.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                // A new document on every call, so the section nodes stored by a reload all come
                // from one parsed file.
                System.Xml.XmlDocument resourceDoc = new System.Xml.XmlDocument();
                // The file name is appended with no separator, so Path.Config must already end in
                // one. Load throws on a missing file or malformed XML before any field is
                // assigned, leaving every section as it was: null on the first run, the previous
                // file's nodes on a reload. Because a single bare '&' or '<' in any entry makes
                // the whole file malformed, every access-key ampersand must be written as "&amp;"
                // and a less-than sign as "&lt;".
                resourceDoc.Load(Core.Environment.Path.Config + @"LansaRel.Admin.xml");
                // The document element must be named Root. Otherwise root is null, the next line
                // throws, and the catch leaves every section field unchanged.
                System.Xml.XmlNode root = resourceDoc["Root"];
                // The XmlNode indexer returns the first child element with that name, or null when
                // there is none, so a missing section leaves only its own field null and the
                // remaining assignments still run; if a section appears twice, the later copy is
                // ignored.
                mainLayout = root["MainLayout"];
                labels = root["Labels"];
                statusBarText = root["StatusBarText"];
                inputDialogEx = root["InputDialogEx"];
                // The access-level section is read before the version section although the fields
                // are declared the other way round; each assignment indexes Root on its own, so
                // the order has no effect.
                security_UserPropertiesDialog = root["Security_UserPropertiesDialog"];
                security_AccessLevelPropertiesDialog = root["Security_AccessLevelPropertiesDialog"];
                version_PropertiesDialog = root["Version_PropertiesDialog"];
                schemaPropertiesDialog = root["SchemaPropertiesDialog"];
                viewOrderDialogs = root["ViewOrderDialogs"];
                displayOrderDialog = root["DisplayOrderDialog"];
                filterAuditDialog = root["FilterAuditDialog"];
                schemaWizardDialogs = root["SchemaWizardDialogs"];
                messages = root["Messages"];
                setExpiryDialog = root["SetExpiryDialog"];
                fileStoragePropDialog = root["FileStoragePropDialog"];
                webServerPropDialog = root["WebServerPropDialog"];
                pickupFolderPropDialog = root["PickupFolderPropDialog"];
                commonPropertiesDialog = root["CommonPropertiesDialog"];
                databasePropertiesDialog = root["DatabasePropertiesDialog"];
            }
            catch
            {
            }
        }

        #endregion

        #region Classe Statics Interne des Libellés

        /// <summary>
        /// Captions read from the MainLayout section; every element name here equals its property
        /// name.
        /// </summary>
        internal class MainLayout
		{
			//Libellés
			public static string Root
			{
				// Every getter in the file follows this shape. A null section fails on the indexer
				// call and a missing element fails on InnerText; both throw
				// NullReferenceException, which the bare catch turns into the English fallback. An
				// element that is present is returned as it stands, even with no text, so only an
				// absent entry brings the fallback. Root's fallback is the only one in this class
				// that adds a word beyond its element name.
				get
				{
					try
					{
						return RC.mainLayout["Root"].InnerText;
					}
					catch{return "My LansaRel";};
				}
			}

			public static string LansaRel
			{
				get
				{
					try
					{
						return RC.mainLayout["LansaRel"].InnerText;
					}
					catch{return "LansaRel";};
				}
			}

			public static string Security
			{
				get
				{
					try
					{
						return RC.mainLayout["Security"].InnerText;
					}
					catch{return "Security";};
				}
			}

			public static string Audit
			{
				get
				{
					try
					{
						return RC.mainLayout["Audit"].InnerText;
					}
					catch{return "Audit";};
				}
			}

			public static string Collaboration
			{
				get
				{
					try
					{
						return RC.mainLayout["Collaboration"].InnerText;
					}
					catch{return "Collaboration";};
				}
			}

			public static string Activity
			{
				get
				{
					try
					{
						return RC.mainLayout["Activity"].InnerText;
					}
					catch{return "Activity";};
				}
			}

			public static string Email
			{
				get
				{
					try
					{
						return RC.mainLayout["Email"].InnerText;
					}
					catch{return "Email";};
				}
			}

			public static string Classification
			{
				get
				{
					try
					{
						return RC.mainLayout["Classification"].InnerText;
					}
					catch{return "Classification";};
				}
			}

			public static string Shredder
			{
				get
				{
					try
					{
						return RC.mainLayout["Shredder"].InnerText;
					}
					catch{return "Shredder";};
				}
			}

			public static string Versions
			{
				get
				{
					try
					{
						return RC.mainLayout["Versions"].InnerText;
					}
					catch{return "Versions";};
				}
			}

			public static string Expired
			{
				get
				{
					try
					{
						return RC.mainLayout["Expired"].InnerText;
					}
					catch{return "Expired";};
				}
			}

			public static string Configuration
			{
				get
				{
					try
					{
						return RC.mainLayout["Configuration"].InnerText;
					}
					catch{return "Configuration";};
				}
			}

			public static string Users
			{
				get
				{
					try
					{
						return RC.mainLayout["Users"].InnerText;
					}
					catch{return "Users";};
				}
			}

			public static string Roles
			{
				get
				{
					try
					{
						return RC.mainLayout["Roles"].InnerText;
					}
					catch{return "Roles";};
				}
			}

			/// <summary>
			/// Element names cannot contain spaces, so the spaced form "Access Levels" exists only
			/// in the element text or in this fallback; the same holds for AuditLog, AllSchemas and
			/// the other joined names.
			/// </summary>
			public static string AccessLevels
			{
				get
				{
					try
					{
						return RC.mainLayout["AccessLevels"].InnerText;
					}
					catch{return "Access Levels";};
				}
			}

			public static string AuditLog
			{
				get
				{
					try
					{
						return RC.mainLayout["AuditLog"].InnerText;
					}
					catch{return "Audit Log";};
				}
			}

			public static string CollaborationLog
			{
				get
				{
					try
					{
						return RC.mainLayout["CollaborationLog"].InnerText;
					}
					catch{return "Collaboration Log";};
				}
			}

			public static string ActivityLog
			{
				get
				{
					try
					{
						return RC.mainLayout["ActivityLog"].InnerText;
					}
					catch{return "Activity Log";};
				}
			}

			public static string EmailLog
			{
				get
				{
					try
					{
						return RC.mainLayout["EmailLog"].InnerText;
					}
					catch{return "Email Log";};
				}
			}


			/// <summary>
			/// Inside MainLayout the simple name System refers to this property, which shadows the
			/// System namespace from the using directive; code added to this class that needs the
			/// namespace must write global::System.
			/// </summary>
			public static string System
			{
				get
				{
					try
					{
						return RC.mainLayout["System"].InnerText;
					}
					catch{return "System";};
				}
			}

			/// <summary>
			/// Within this class, Application names this string property rather than the Windows
			/// Forms Application class brought in by the using directive, so a call such as
			/// Application.DoEvents added here would need the full type name.
			/// </summary>
			public static string Application
			{
				get
				{
					try
					{
						return RC.mainLayout["Application"].InnerText;
					}
					catch{return "Application";};
				}
			}

			public static string Business
			{
				get
				{
					try
					{
						return RC.mainLayout["Business"].InnerText;
					}
					catch{return "Business";};
				}
			}

			public static string Common
			{
				get
				{
					try
					{
						return RC.mainLayout["Common"].InnerText;
					}
					catch{return "Common";};
				}
			}

			public static string AllSchemas
			{
				get
				{
					try
					{
						return RC.mainLayout["AllSchemas"].InnerText;
					}
					catch{return "All Schemas";};
				}
			}

			public static string SchemaWizard
			{
				get
				{
					try
					{
						return RC.mainLayout["SchemaWizard"].InnerText;
					}
					catch{return "Schema Wizard";};
				}
			}




		}

		/// <summary>
		/// General captions read from the Labels section. Each getter looks up the element named
		/// after its property, with one exception, Manual. Many fallbacks carry an '&amp;' that
		/// marks the next character as the keyboard access key in Windows Forms controls that show
		/// mnemonics. Several keys repeat names found in other sections; each section is looked up
		/// on its own, so the same key can be translated differently in each.
		/// </summary>
		internal class Labels
		{
			//Libellés
			public static string AutoNumber
			{
				get
				{
					try
					{
						return RC.labels["AutoNumber"].InnerText;
					}
					catch{return "Auto Number";};
				}
			}

			public static string AutoYear
			{
				get
				{
					try
					{
						return RC.labels["AutoYear"].InnerText;
					}
					catch{return "Auto Year";};
				}
			}

			/// <summary>
			/// The fallback marks r, giving Alt+R. In the resource file the same text must read
			/// "P&amp;amp;roperties"; to show a literal ampersand in a control that uses mnemonics,
			/// the text needs a doubled ampersand, written "&amp;amp;&amp;amp;" in the file.
			/// </summary>
			public static string Properties
			{
				get
				{
					try
					{
						return RC.labels["Properties"].InnerText;
					}
					catch{return "P&roperties";};
				}
			}

			public static string AuditEvents
			{
				get
				{
					try
					{
						return RC.labels["AuditEvents"].InnerText;
					}
					catch{return "Audit events";};
				}
			}

			/// <summary>
			/// Enabled and Disabled are state words, while Enable and Disable below are the
			/// matching verbs; each has its own element, so a language that inflects them
			/// differently can do so.
			/// </summary>
			public static string Enabled
			{
				get
				{
					try
					{
						return RC.labels["Enabled"].InnerText;
					}
					catch{return "Enabled";};
				}
			}

            public static string Enable
            {
                get
                {
                    try
                    {
                        return RC.labels["Enable"].InnerText;
                    }
                    catch { return "Enable"; };
                }
            }

			public static string Disabled
			{
				get
				{
					try
					{
						return RC.labels["Disabled"].InnerText;
					}
					catch{return "Disabled";};
				}
			}

            public static string Disable
            {
                get
                {
                    try
                    {
                        return RC.labels["Disable"].InnerText;
                    }
                    catch { return "Disable"; };
                }
            }

			public static string WebServicePortNumber
			{
				get
				{
					try
					{
						return RC.labels["WebServicePortNumber"].InnerText;
					}
					catch{return "Web Service Port Number";};
				}
			}

			public static string WebServerLog
			{
				get
				{
					try
					{
						return RC.labels["WebServerLog"].InnerText;
					}
					catch{return "Web Server Log";};
				}
			}

			public static string ClientTimeOut
			{
				get
				{
					try
					{
						return RC.labels["ClientTimeOut"].InnerText;
					}
					catch{return "Client TimeOut";};
				}
			}

			public static string DatabaseConnection
			{
				get
				{
					try
					{
						return RC.labels["DatabaseConnection"].InnerText;
					}
					catch{return "Database Connection";};
				}
			}

			public static string LogErrors
			{
				get
				{
					try
					{
						return RC.labels["LogErrors"].InnerText;
					}
					catch{return "Log errors";};
				}
			}

			public static string Source
			{
				get
				{
					try
					{
						return RC.labels["Source"].InnerText;
					}
					catch{return "Source";};
				}
			}

			public static string Module
			{
				get
				{
					try
					{
						return RC.labels["Module"].InnerText;
					}
					catch{return "Module";};
				}
			}

			/// <summary>
			/// Inside Labels this property shadows the System.Version type for the simple name
			/// Version; code added here that needs the type must qualify it as System.Version.
			/// </summary>
			public static string Version
			{
				get
				{
					try
					{
						return RC.labels["Version"].InnerText;
					}
					catch{return "Version";};
				}
			}

			public static string User
			{
				get
				{
					try
					{
						return RC.labels["User"].InnerText;
					}
					catch{return "User";};
				}
			}

			public static string Category
			{
				get
				{
					try
					{
						return RC.labels["Category"].InnerText;
					}
					catch{return "Category";};
				}
			}

			public static string Successful
			{
				get
				{
					try
					{
						return RC.labels["Successful"].InnerText;
					}
					catch{return "Successful";};
				}
			}

			public static string Description
			{
				get
				{
					try
					{
						return RC.labels["Description"].InnerText;
					}
					catch{return "Description";};
				}
			}

			public static string Date
			{
				get
				{
					try
					{
						return RC.labels["Date"].InnerText;
					}
					catch{return "Date";};
				}
			}

			public static string Time
			{
				get
				{
					try
					{
						return RC.labels["Time"].InnerText;
					}
					catch{return "Time";};
				}
			}

			public static string Space
			{
				get
				{
					try
					{
						return RC.labels["Space"].InnerText;
					}
					catch{return "Space";};
				}
			}

			public static string AuditProperties
			{
				get
				{
					try
					{
						return RC.labels["AuditProperties"].InnerText;
					}
					catch{return "Audit Properties";};
				}
			}

			public static string CollaborationProperties
			{
				get
				{
					try
					{
						return RC.labels["CollaborationProperties"].InnerText;
					}
					catch{return "Collaboration Properties";};
				}
			}	

			/// <summary>
			/// The element is ActivityLogProperties but the fallback drops "Log" and reads
			/// "Activity Properties".
			/// </summary>
			public static string ActivityLogProperties
			{
				get
				{
					try
					{
						return RC.labels["ActivityLogProperties"].InnerText;
					}
					catch{return "Activity Properties";};
				}
			}	

			public static string EmailProperties
			{
				get
				{
					try
					{
						return RC.labels["EmailProperties"].InnerText;
					}
					catch{return "Email Properties";};
				}
			}	

			public static string OK
			{
				get
				{
					try
					{
						return RC.labels["OK"].InnerText;
					}
					catch{return "OK";};
				}
			}

			public static string Cancel
			{
				get
				{
					try
					{
						return RC.labels["Cancel"].InnerText;
					}
					catch{return "Cancel";};
				}
			}

			public static string Help
			{
				get
				{
					try
					{
						return RC.labels["Help"].InnerText;
					}
					catch{return "Help";};
				}
			}

			public static string Yes
			{
				get
				{
					try
					{
						return RC.labels["Yes"].InnerText;
					}
					catch{return "Yes";};
				}
			}		

			public static string No
			{
				get
				{
					try
					{
						return RC.labels["No"].InnerText;
					}
					catch{return "No";};
				}
			}

			/// <summary>
			/// Access key x (Alt+X), since the '&amp;' sits before the x; written "E&amp;amp;xport"
			/// in the file.
			/// </summary>
			public static string Export
			{
				get
				{
					try
					{
						return RC.labels["Export"].InnerText;
					}
					catch{return "E&xport";};
				}
			}	

			/// <summary>
			/// Fallback "N/A"; NeverExpire further down uses "NA" instead, and the two are separate
			/// elements.
			/// </summary>
			public static string NotAvailable
			{
				get
				{
					try
					{
						return RC.labels["NotAvailable"].InnerText;
					}
					catch{return "N/A";};
				}
			}

			public static string Browse
			{
				get
				{
					try
					{
						return RC.labels["Browse"].InnerText;
					}
					catch{return "&Browse";};
				}
			}

			/// <summary>
			/// The '&amp;' precedes the first dot, so the dot itself becomes the access key; the
			/// companion Browse label marks B.
			/// </summary>
			public static string BrowseDot
			{
				get
				{
					try
					{
						return RC.labels["BrowseDot"].InnerText;
					}
					catch{return "&...";};
				}
			}
			
			public static string LevelNumber
			{
				get
				{
					try
					{
						return RC.labels["LevelNumber"].InnerText;
					}
					catch{return "Level Number";};
				}
			}			

			public static string Name
			{
				get
				{
					try
					{
						return RC.labels["Name"].InnerText;
					}
					catch{return "Name";};
				}
			}			

			public static string General
			{
				get
				{
					try
					{
						return RC.labels["General"].InnerText;
					}
					catch{return "General";};
				}
			}	

			public static string Remove
			{
				get
				{
					try
					{
						return RC.labels["Remove"].InnerText;
					}
					catch{return "&Remove";};
				}
			}	

			public static string Add
			{
				get
				{
					try
					{
						return RC.labels["Add"].InnerText;
					}
					catch{return "&Add";};
				}
			}			

			public static string New
			{
				get
				{
					try
					{
						return RC.labels["New"].InnerText;
					}
					catch{return "&New";};
				}
			}			

			public static string Extensions
			{
				get
				{
					try
					{
						return RC.labels["Extensions"].InnerText;
					}
					catch{return "&Extensions";};
				}
			}	

			/// <summary>
			/// The ellipsis is part of the stored text, so a translation must include it to keep
			/// the same look.
			/// </summary>
			public static string Change
			{
				get
				{
					try
					{
						return RC.labels["Change"].InnerText;
					}
					catch{return "&Change...";};
				}
			}	

			public static string OpenWith
			{
				get
				{
					try
					{
						return RC.labels["OpenWith"].InnerText;
					}
					catch{return "Open with";};
				}
			}	

			public static string GeneralProperties
			{
				get
				{
					try
					{
						return RC.labels["GeneralProperties"].InnerText;
					}
					catch{return "&General Properties";};
				}
			}			

			/// <summary>
			/// Within Labels, the simple name Type refers to this property and hides System.Type;
			/// typeof(...) is unaffected, but a declaration such as "Type t" added here fails to
			/// compile.
			/// </summary>
			public static string Type
			{
				get
				{
					try
					{
						return RC.labels["Type"].InnerText;
					}
					catch{return "Type";};
				}
			}		
	
			public static string URN
			{
				get
				{
					try
					{
						return RC.labels["URN"].InnerText;
					}
					catch{return "URN";};
				}
			}	

			public static string URL
			{
				get
				{
					try
					{
						return RC.labels["URL"].InnerText;
					}
					catch{return "URL";};
				}
			}		

			/// <summary>
			/// The element is called XML but the fallback reads "View XML" with no access key,
			/// while SchemaPropertiesDialog.ViewXML's fallback marks X.
			/// </summary>
			public static string XML
			{
				get
				{
					try
					{
						return RC.labels["XML"].InnerText;
					}
					catch{return "View XML";};
				}
			}					

			public static string SchemaTreeView
			{
				get
				{
					try
					{
						return RC.labels["SchemaTreeView"].InnerText;
					}
					catch{return "Schema Tree View";};
				}
			}					

			/// <summary>
			/// Move Up and Move Down mark U and D; the shorter Up and Down labels further down use
			/// the same letters.
			/// </summary>
			public static string MoveUp
			{
				get
				{
					try
					{
						return RC.labels["MoveUp"].InnerText;
					}
					catch{return "Move &Up";};
				}
			}				

			public static string MoveDown
			{
				get
				{
					try
					{
						return RC.labels["MoveDown"].InnerText;
					}
					catch{return "Move &Down";};
				}
			}			
			
			public static string AddToList
			{
				get
				{
					try
					{
						// The text is "&>>": the '&' underlines the first '>'. A translated value
						// keeps the arrows only if it writes them as "&gt;&gt;" in the XML.
						return RC.labels["AddToList"].InnerText;
					}
					catch{return "&>>";};
				}
			}			

			/// <summary>
			/// The fallback "&amp;&lt;&lt;" makes the first '&lt;' the access key. A '&lt;' cannot
			/// appear bare in XML text, so the translated entry must write
			/// "&amp;amp;&amp;lt;&amp;lt;".
			/// </summary>
			public static string RemoveFromList
			{
				get
				{
					try
					{
						return RC.labels["RemoveFromList"].InnerText;
					}
					catch{return "&<<";};
				}
			}			

			public static string Roles
			{
				get
				{
					try
					{
						return RC.labels["Roles"].InnerText;
					}
					catch{return "Roles";};
				}
			}			

			public static string AccessLevel
			{
				get
				{
					try
					{
						return RC.labels["AccessLevel"].InnerText;
					}
					catch{return "Access Level";};
				}
			}		

			/// <summary>
			/// Inside Labels, Size names this property and hides System.Drawing.Size from the using
			/// directive; code added here must qualify the struct.
			/// </summary>
			public static string Size
			{
				get
				{
					try
					{
						return RC.labels["Size"].InnerText;
					}
					catch{return "Size";};
				}
			}		

			public static string Modified
			{
				get
				{
					try
					{
						return RC.labels["Modified"].InnerText;
					}
					catch{return "Modified";};
				}
			}		

			/// <summary>
			/// Reads the Labels section, independent of MainLayout.Expired, which has the same
			/// element name and fallback but lives in the MainLayout section.
			/// </summary>
			public static string Expired
			{
				get
				{
					try
					{
						return RC.labels["Expired"].InnerText;
					}
					catch{return "Expired";};
				}
			}
	
			public static string Value
			{
				get
				{
					try
					{
						return RC.labels["Value"].InnerText;
					}
					catch{return "Value";};
				}
			}

			/// <summary>
			/// Access key B from "View &amp;By"; StatusBarText.SetSchemaViewOrder holds the same
			/// words without the '&amp;'.
			/// </summary>
			public static string SetSchemaViewOrder
			{
				get
				{
					try
					{
						return RC.labels["SetSchemaViewOrder"].InnerText;
					}
					catch{return "Set View &By Order for Schemas";};
				}
			}

			public static string SetSchemaDisplayOrder
			{
				get
				{
					try
					{
						return RC.labels["SetSchemaDisplayOrder"].InnerText;
					}
					catch{return "Set &Display Order for Schemas";};
				}
			}

			/// <summary>
			/// Start, Stop and Restart mark S, o and e ("&amp;Start", "St&amp;op", "R&amp;estart"),
			/// so no two of the three share an access key.
			/// </summary>
			public static string Start
			{
				get
				{
					try
					{
						return RC.labels["Start"].InnerText;
					}
					catch{return "&Start";};
				}
			}			

			public static string Stop
			{
				get
				{
					try
					{
						return RC.labels["Stop"].InnerText;
					}
					catch{return "St&op";};
				}
			}		

			public static string Restart
			{
				get
				{
					try
					{
						return RC.labels["Restart"].InnerText;
					}
					catch{return "R&estart";};
				}
			}		

			/// <summary>
			/// NewUser, NewRole and NewAccessLevel all mark N; the StatusBarText entries of the
			/// same names carry the same words without '&amp;'.
			/// </summary>
			public static string NewUser
			{
				get
				{
					try
					{
						return RC.labels["NewUser"].InnerText;
					}
					catch{return "&New User";};
				}
			}		

			public static string NewRole
			{
				get
				{
					try
					{
						return RC.labels["NewRole"].InnerText;
					}
					catch{return "&New Role";};
				}
			}		

			public static string NewAccessLevel
			{
				get
				{
					try
					{
						return RC.labels["NewAccessLevel"].InnerText;
					}
					catch{return "&New Access Level";};
				}
			}		

			/// <summary>
			/// Access key t, from "Fil&amp;ter".
			/// </summary>
			public static string Filter
			{
				get
				{
					try
					{
						return RC.labels["Filter"].InnerText;
					}
					catch{return "Fil&ter";};
				}
			}				

			public static string Open
			{
				get
				{
					try
					{
						return RC.labels["Open"].InnerText;
					}
					catch{return "&Open";};
				}
			}	

			public static string Clear
			{
				get
				{
					try
					{
						return RC.labels["Clear"].InnerText;
					}
					catch{return "&Clear";};
				}
			}	
		
			public static string Policy
			{
				get
				{
					try
					{
						return RC.labels["Policy"].InnerText;
					}
					catch{return "&Policy";};
				}
			}	

			/// <summary>
			/// Allow and Deny are the verbs; Allowed and Denied below are the past forms, each with
			/// its own element.
			/// </summary>
			public static string Allow
			{
				get
				{
					try
					{
						return RC.labels["Allow"].InnerText;
					}
					catch{return "Allow";};
				}
			}					

			public static string Deny
			{
				get
				{
					try
					{
						return RC.labels["Deny"].InnerText;
					}
					catch{return "Deny";};
				}
			}		

			public static string Allowed
			{
				get
				{
					try
					{
						return RC.labels["Allowed"].InnerText;
					}
					catch{return "Allowed";};
				}
			}			

			public static string Denied
			{
				get
				{
					try
					{
						return RC.labels["Denied"].InnerText;
					}
					catch{return "Denied";};
				}
			}			

			/// <summary>
			/// NewApplicationSchema and NewBusinessSchema both mark N, as do the other New labels.
			/// </summary>
			public static string NewApplicationSchema
			{
				get
				{
					try
					{
						return RC.labels["NewApplicationSchema"].InnerText;
					}
					catch{return "&New Application Schema";};
				}
			}

			public static string NewBusinessSchema
			{
				get
				{
					try
					{
						return RC.labels["NewBusinessSchema"].InnerText;
					}
					catch{return "&New Business Schema";};
				}
			}

			public static string LoadFromFile
			{
				get
				{
					try
					{
						return RC.labels["LoadFromFile"].InnerText;
					}
					catch{return "&Load From File";};
				}
			}

			/// <summary>
			/// The property is Manual, but the lookup is by the element name CreateNewSchema, so a
			/// translation for this caption must go under CreateNewSchema; the fallback is
			/// "&amp;Manual".
			/// </summary>
			public static string Manual
			{
				get
				{
					try
					{
						return RC.labels["CreateNewSchema"].InnerText;
					}
					catch{return "&Manual";};
				}
			}

			public static string Extension
			{
				get
				{
					try
					{
						return RC.labels["Extension"].InnerText;
					}
					catch{return "Extension";};
				}
			}

			public static string FileType
			{
				get
				{
					try
					{
						return RC.labels["FileType"].InnerText;
					}
					catch{return "File Type";};
				}
			}

			/// <summary>
			/// The element name LTBack spells out the "&lt;" that leads the fallback; in the
			/// resource file the text has to be written "&amp;lt; Back", since a bare '&lt;' breaks
			/// parsing of the whole file.
			/// </summary>
			public static string LTBack
			{
				get
				{
					try
					{
						return RC.labels["LTBack"].InnerText;
					}
					catch{return "< Back";};
				}
			}

			/// <summary>
			/// Counterpart of LTBack; the fallback ends in " &gt;" and has no access key, like
			/// Finish below.
			/// </summary>
			public static string NextGT
			{
				get
				{
					try
					{
						return RC.labels["NextGT"].InnerText;
					}
					catch{return "Next >";};
				}
			}

			public static string Finish
			{
				get
				{
					try
					{
						return RC.labels["Finish"].InnerText;
					}
					catch{return "Finish";};
				}
			}

			/// <summary>
			/// Restore and RestoreAll both mark R, and ResetExpiry and ResetExpiryAll both mark E.
			/// </summary>
			public static string Restore
			{
				get
				{
					try
					{
						return RC.labels["Restore"].InnerText;
					}
					catch{return "&Restore";};
				}
			}

			public static string ResetExpiry
			{
				get
				{
					try
					{
						return RC.labels["ResetExpiry"].InnerText;
					}
					catch{return "Reset &Expiry Date";};
				}
			}

            public static string RestoreAll
			{
				get
				{
					try
					{
						return RC.labels["RestoreAll"].InnerText;
					}
					catch{return "&Restore All";};
				}
			}

			public static string ResetExpiryAll
			{
				get
				{
					try
					{
						return RC.labels["ResetExpiryAll"].InnerText;
					}
					catch{return "Reset All &Expiry Dates";};
				}
			}
			
			public static string Delete
			{
				get
				{
					try
					{
						return RC.labels["Delete"].InnerText;
					}
					catch{return "&Delete";};
				}
			}

			public static string DeleteAll
			{
				get
				{
					try
					{
						return RC.labels["DeleteAll"].InnerText;
					}
					catch{return "&Delete All";};
				}
			}

			public static string VirtualFolder
			{
				get
				{
					try
					{
						return RC.labels["VirtualFolder"].InnerText;
					}
					catch{return "Virtual Folder";};
				}
			}

			/// <summary>
			/// Element RealFolder, fallback "Static Folder": the displayed wording differs from the
			/// element name.
			/// </summary>
			public static string RealFolder
			{
				get
				{
					try
					{
						return RC.labels["RealFolder"].InnerText;
					}
					catch{return "Static Folder";};
				}
			}

			public static string NetworkPeer
			{
				get
				{
					try
					{
						return RC.labels["NetworkPeer"].InnerText;
					}
					catch{return "Network Peer";};
				}
			}

			public static string Comment
			{
				get
				{
					try
					{
						return RC.labels["Comment"].InnerText;
					}
					catch{return "Comment";};
				}
			}

			public static string From
			{
				get
				{
					try
					{
						return RC.labels["From"].InnerText;
					}
					catch{return "From";};
				}
			}

			public static string To
			{
				get
				{
					try
					{
						return RC.labels["To"].InnerText;
					}
					catch{return "To";};
				}
			}

			/// <summary>
			/// Within Labels, Action names this string property and hides the System.Action
			/// delegate type; a declaration of that type added here must write System.Action.
			/// </summary>
			public static string Action
			{
				get
				{
					try
					{
						return RC.labels["Action"].InnerText;
					}
					catch{return "Action";};
				}
			}

			public static string Up
			{
				get
				{
					try
					{
						return RC.labels["Up"].InnerText;
					}
					catch{return "&Up";};
				}
			}

			public static string Down
			{
				get
				{
					try
					{
						return RC.labels["Down"].InnerText;
					}
					catch{return "&Down";};
				}
			}

			public static string File
			{
				get
				{
					try
					{
						return RC.labels["File"].InnerText;
					}
					catch{return "File";};
				}
			}

			/// <summary>
			/// The colon belongs to the stored text, together with the access key U; Password marks
			/// P the same way.
			/// </summary>
			public static string Username
			{
				get
				{
					try
					{
						return RC.labels["Username"].InnerText;
					}
					catch{return "&Username:";};
				}
			}

			public static string Password
			{
				get
				{
					try
					{
						return RC.labels["Password"].InnerText;
					}
					catch{return "&Password:";};
				}
			}

			public static string SQLServers
			{
				get
				{
					try
					{
						return RC.labels["SQLServers"].InnerText;
					}
					catch{return "&SQL Servers:";};
				}
			}

			/// <summary>
			/// EnableSchema marks E and DisableSchema marks a ("Dis&amp;able"), so the two have
			/// distinct access keys.
			/// </summary>
			public static string EnableSchema
			{
				get
				{
					try
					{
						return RC.labels["EnableSchema"].InnerText;
					}
					catch{return "&Enable";};
				}
			}

			public static string DisableSchema
			{
				get
				{
					try
					{
						return RC.labels["DisableSchema"].InnerText;
					}
					catch{return "Dis&able";};
				}
			}

			/// <summary>
			/// The fallback begins with a space, so text placed straight after a count reads
			/// naturally: 5 followed by it gives "5 objects". A translated entry must keep that
			/// leading space inside the element text.
			/// </summary>
			public static string Objects
			{
				get
				{
					try
					{
						return RC.labels["Objects"].InnerText;
					}
					catch{return " objects";};
				}
			}

			public static string NeverExpire
			{
				get
				{
					try
					{
						return RC.labels["NeverExpire"].InnerText;
					}
					catch{return "NA";};
				}
			}

			public static string MultipleValue
			{
				get
				{
					try
					{
						return RC.labels["MultipleValue"].InnerText;
					}
					catch{return "Multiple Value";};
				}
			}

			/// <summary>
			/// ConfigurationStatus and ConfigurationDescription fall back to the bare words Status
			/// and Description; the prefix exists only in the element names, which keeps them apart
			/// from Labels.Description.
			/// </summary>
			public static string ConfigurationStatus
			{
				get
				{
					try
					{
						return RC.labels["ConfigurationStatus"].InnerText;
					}
					catch{return "Status";};
				}
			}

			public static string ConfigurationDescription
			{
				get
				{
					try
					{
						return RC.labels["ConfigurationDescription"].InnerText;
					}
					catch{return "Description";};
				}
			}

			/// <summary>
			/// Service names, each paired with a Description entry further down except
			/// DatabaseName.
			/// </summary>
			public static string NotificationName
			{
				get
				{
					try
					{
						return RC.labels["NotificationName"].InnerText;
					}
					catch{return "Notification";};
				}
			}

			public static string FileStorageName
			{
				get
				{
					try
					{
						return RC.labels["FileStorageName"].InnerText;
					}
					catch{return "File Storage";};
				}

			}

			public static string WebServiceName
			{
				get
				{
					try
					{
						return RC.labels["WebServiceName"].InnerText;
					}
					catch{return "Web Service";};
				}
			}

			public static string DatabaseName
			{
				get
				{
					try
					{
						return RC.labels["DatabaseName"].InnerText;
					}
					catch{return "Database";};
				}
			}

			public static string PickupFolderName
			{
				get
				{
					try
					{
						return RC.labels["PickupFolderName"].InnerText;
					}
					catch{return "Pickup Folder";};
				}
			}

			/// <summary>
			/// Description fallbacks are full sentences ending in a period and carry no
			/// placeholders, so they can be shown as they are.
			/// </summary>
			public static string NotificationDescription
			{
				get
				{
					try
					{
						return RC.labels["NotificationDescription"].InnerText;
					}
					catch{return "LansaRel notification service to handle remote events.";};
				}
			}

			public static string FileStorageDescription
			{
				get
				{
					try
					{
						return RC.labels["FileStorageDescription"].InnerText;
					}
					catch{return "LansaRel file storage service.";};
				}

			}

			public static string WebServiceDescription
			{
				get
				{
					try
					{
						return RC.labels["WebServiceDescription"].InnerText;
					}
					catch{return "Enables LansaRel to communicate with other peers across a local Network.";};
				}
			}

			/// <summary>
			/// A description with no matching Name entry; its fallback refers to the World Wide Web
			/// Publishing Service.
			/// </summary>
			public static string WebServerIISDescription
			{
				get
				{
					try
					{
						return RC.labels["WebServerIISDescription"].InnerText;
					}
					catch{return "Using World Wide Web Publishing Service.";};
				}
			}

			public static string PickupFolderDescription
			{
				get
				{
					try
					{
						return RC.labels["PickupFolderDescription"].InnerText;
					}
					catch{return "LansaRel pickup folder service.";};
				}
			}

			public static string Stopped
			{
				get
				{
					try
					{
						return RC.labels["Stopped"].InnerText;
					}
					catch{return "Stopped";};
				}
			}

			public static string Started
			{
				get
				{
					try
					{
						return RC.labels["Started"].InnerText;
					}
					catch{return "Started";};
				}
			}

			public static string ImportExport
			{
				get
				{
					try
					{
						return RC.labels["ImportExport"].InnerText;
					}
					catch{return "&Import/Export";};
				}
			}

			public static string BackupRestore
			{
				get
				{
					try
					{
						return RC.labels["BackupRestore"].InnerText;
					}
					catch{return "&Backup/Restore";};
				}
			}

			/// <summary>
			/// CommonSchema and CommonMapping fall back to the single words Schema and Mapping;
			/// CommonMappingDescription reuses the wording of CommonPropertiesDialog.Title's
			/// fallback from a separate element.
			/// </summary>
			public static string CommonSchema
			{
				get
				{
					try
					{
						return RC.labels["CommonSchema"].InnerText;
					}
					catch{return "Schema";};
				}
			}

			public static string CommonMapping
			{
				get
				{
					try
					{
						return RC.labels["CommonMapping"].InnerText;
					}
					catch{return "Mapping";};
				}
			}

			public static string CommonMappingDescription
			{
				get
				{
					try
					{
						return RC.labels["CommonMappingDescription"].InnerText;
					}
					catch{return "Set Common Properties for Schemas";};
				}
			}

			public static string CurrentUserAccessLevel
			{
				get
				{
					try
					{
						return RC.labels["CurrentUserAccessLevel"].InnerText;
					}
					catch{return "Current User Access Level";};
				}
			}
		}
		#endregion

		#region Classe Statics Interne des StatusBarText

		/// <summary>
		/// Key-free wording read from the StatusBarText section. Several keys match Labels keys
		/// (NewUser, Start, ImportExport and others) but resolve in this section only, so changing
		/// a Labels entry leaves these untouched.
		/// </summary>
		internal class StatusBarText
		{

			//User
			public static string NewUser
			{
				get
				{
					try
					{
						return RC.statusBarText["NewUser"].InnerText;
					}
					catch{return "New User";};
				}
			}

			public static string NewRole
			{
				get
				{
					try
					{
						return RC.statusBarText["NewRole"].InnerText;
					}
					catch{return "New Role";};
				}
			}

			public static string NewAccessLevel
			{
				get
				{
					try
					{
						return RC.statusBarText["NewAccessLevel"].InnerText;
					}
					catch{return "New Access Level";};
				}
			}

			/// <summary>
			/// A composite format string: if passed to string.Format with a service name, {0} takes
			/// that name, so "Notification" gives "Stop Notification Service". A translation may
			/// move {0} but must not use an index above the arguments supplied, or string.Format
			/// throws FormatException; a literal brace has to be doubled.
			/// </summary>
			public static string Stop
			{
				get
				{
					try
					{
						return RC.statusBarText["Stop"].InnerText;
					}
					catch{return "Stop {0} Service";};
				}
			}

			public static string Start
			{
				get
				{
					try
					{
						return RC.statusBarText["Start"].InnerText;
					}
					catch{return "Start {0} Service";};
				}
			}

			public static string Restart
			{
				get
				{
					try
					{
						return RC.statusBarText["Restart"].InnerText;
					}
					catch{return "Restart {0} Service";};
				}
			}

			public static string SetSchemaViewOrder
			{
				get
				{
					try
					{
						return RC.statusBarText["SetSchemaViewOrder"].InnerText;
					}
					catch{return "Set View By Order for Schemas";};
				}
			}

			public static string SetSchemaDisplayOrder
			{
				get
				{
					try
					{
						return RC.statusBarText["SetSchemaDisplayOrder"].InnerText;
					}
					catch{return "Set Display Order for Schemas";};
				}
			}

			/// <summary>
			/// FilterAudit, FilterCollaboration, FilterActivity and FilterEmail share the fallback
			/// "Filter" but are separate elements, so each can be worded differently; the same goes
			/// for the Open and Clear families.
			/// </summary>
			public static string FilterAudit
			{
				get
				{
					try
					{
						return RC.statusBarText["FilterAudit"].InnerText;
					}
					catch{return "Filter";};
				}
			}

			public static string OpenAudit
			{
				get
				{
					try
					{
						return RC.statusBarText["OpenAudit"].InnerText;
					}
					catch{return "Open";};
				}
			}

			public static string ClearAudit
			{
				get
				{
					try
					{
						return RC.statusBarText["ClearAudit"].InnerText;
					}
					catch{return "Clear";};
				}
			}

			public static string PolicyAudit
			{
				get
				{
					try
					{
						return RC.statusBarText["PolicyAudit"].InnerText;
					}
					catch{return "Policy";};
				}
			}

			public static string FilterCollaboration
			{
				get
				{
					try
					{
						return RC.statusBarText["FilterCollaboration"].InnerText;
					}
					catch{return "Filter";};
				}
			}

			public static string ClearCollaboration
			{
				get
				{
					try
					{
						return RC.statusBarText["ClearCollaboration"].InnerText;
					}
					catch{return "Clear";};
				}
			}

			public static string OpenCollaboration
			{
				get
				{
					try
					{
						return RC.statusBarText["OpenCollaboration"].InnerText;
					}
					catch{return "Open";};
				}
			}

			public static string FilterActivity
			{
				get
				{
					try
					{
						return RC.statusBarText["FilterActivity"].InnerText;
					}
					catch{return "Filter";};
				}
			}

			public static string ClearActivity
			{
				get
				{
					try
					{
						return RC.statusBarText["ClearActivity"].InnerText;
					}
					catch{return "Clear";};
				}
			}

			public static string OpenActivity
			{
				get
				{
					try
					{
						return RC.statusBarText["OpenActivity"].InnerText;
					}
					catch{return "Open";};
				}
			}

			public static string FilterEmail
			{
				get
				{
					try
					{
						return RC.statusBarText["FilterEmail"].InnerText;
					}
					catch{return "Filter";};
				}
			}

			public static string ClearEmail
			{
				get
				{
					try
					{
						return RC.statusBarText["ClearEmail"].InnerText;
					}
					catch{return "Clear";};
				}
			}

			public static string OpenEmail
			{
				get
				{
					try
					{
						return RC.statusBarText["OpenEmail"].InnerText;
					}
					catch{return "Open";};
				}
			}

			/// <summary>
			/// Phrased as a description of the action rather than a bare command word.
			/// </summary>
			public static string Properties
			{
				get
				{
					try
					{
						return RC.statusBarText["Properties"].InnerText;
					}
					catch{return "Displays the properties of the selected item";};
				}
			}

			public static string NewApplicationSchema
			{
				get
				{
					try
					{
						return RC.statusBarText["NewApplicationSchema"].InnerText;
					}
					catch{return "New Application Schema";};
				}
			}

			public static string NewBusinessSchema
			{
				get
				{
					try
					{
						return RC.statusBarText["NewBusinessSchema"].InnerText;
					}
					catch{return "New Business Schema";};
				}
			}

			public static string RestoreShr
			{
				get
				{
					try
					{
						return RC.statusBarText["RestoreShr"].InnerText;
					}
					catch{return "Restore";};
				}
			}

			public static string ResetExpiry
			{
				get
				{
					try
					{
						return RC.statusBarText["ResetExpiry"].InnerText;
					}
					catch{return "Reset Expiry Date";};
				}
			}

			public static string RestoreAll
			{
				get
				{
					try
					{
						return RC.statusBarText["RestoreAll"].InnerText;
					}
					catch{return "Restore All";};
				}
			}

			public static string ResetExpiryAll
			{
				get
				{
					try
					{
						return RC.statusBarText["ResetExpiryAll"].InnerText;
					}
					catch{return "Reset All Expiry Dates";};
				}
			}
			public static string DeleteAll
			{
				get
				{
					try
					{
						return RC.statusBarText["DeleteAll"].InnerText;
					}
					catch{return "Delete All";};
				}
			}

			public static string EnableSchema
			{
				get
				{
					try
					{
						return RC.statusBarText["EnableSchema"].InnerText;
					}
					catch{return "Enable Schema";};
				}
			}

			public static string DisableSchema
			{
				get
				{
					try
					{
						return RC.statusBarText["DisableSchema"].InnerText;
					}
					catch{return "Disable Schema";};
				}
			}

			/// <summary>
			/// ImportExport and BackupRestore end in a period and name a wizard, unlike the Labels
			/// captions of the same names.
			/// </summary>
			public static string ImportExport
			{
				get
				{
					try
					{
						return RC.statusBarText["ImportExport"].InnerText;
					}
					catch{return "Launch Import/Export wizard.";};
				}
			}

			public static string BackupRestore
			{
				get
				{
					try
					{
						return RC.statusBarText["BackupRestore"].InnerText;
					}
					catch{return "Launch Backup/Restore wizard.";};
				}
			}
		}

		#endregion

		#region Classe Statics Interne des InputDialogEx


		/// <summary>
		/// Captions and prompts read from the InputDialogEx section, mixing titles, one field label
		/// with an access key and a format string.
		/// </summary>
		internal class InputDialogEx
		{
			public static string AuditSettingTitle
			{
				get
				{
					try
					{
						return RC.inputDialogEx["AuditSettingTitle"].InnerText;
					}
					catch{return "Audit Setting";};
				}

			}

			public static string NotificationTitle
			{
				get
				{
					try
					{
						return RC.inputDialogEx["NotificationTitle"].InnerText;
					}
					catch{return "Notification Properties";};
				}
			}

			public static string EventPort
			{
				get
				{
					try
					{
						return RC.inputDialogEx["EventPort"].InnerText;
					}
					catch{return "Event Port";};
				}
			}

			public static string DocumentTypeTitle
			{
				get
				{
					try
					{
						return RC.inputDialogEx["DocumentTypeTitle"].InnerText;
					}
					catch{return "Document Type";};
				}
			}

			public static string EnterNewExtension
			{
				get
				{
					try
					{
						return RC.inputDialogEx["EnterNewExtension"].InnerText;
					}
					catch{return "Enter new Extension";};
				}
			}

			public static string LocalPolicySetting
			{
				get
				{
					try
					{
						return RC.inputDialogEx["LocalPolicySetting"].InnerText;
					}
					catch{return "Local policy setting";};
				}
			}

			public static string FolderIsInvalid
			{
				get
				{
					try
					{
						return RC.inputDialogEx["FolderIsInvalid"].InnerText;
					}
					catch{return "Invalid target folder";};
				}
			}

			/// <summary>
			/// If used as a format string, {0} takes the folder: "Archive" gives "The
			/// folder'Archive' does not exist. Would you like to create it?". The same fallback
			/// wording appears as FileStoragePropDialog.FolderNotExistPrompt under a different
			/// section and element.
			/// </summary>
			public static string FolderNotExistQuestion
			{
				get
				{
					try
					{
						return RC.inputDialogEx["FolderNotExistQuestion"].InnerText;
					}
					catch{return "The folder'{0}' does not exist. Would you like to create it?";};
				}
			}

			/// <summary>
			/// Same element name as Labels.DatabaseName but a different section, so here the
			/// fallback is the field label "&amp;Database:" with access key D.
			/// </summary>
			public static string DatabaseName
			{
				get
				{
					try
					{
						return RC.inputDialogEx["DatabaseName"].InnerText;
					}
					catch{return "&Database:";};
				}
			}
		}

		#endregion

		#region Classe Statics Interne des Security UserPropertiesDialog
		/// <summary>
		/// Texts read from the Security_UserPropertiesDialog section; Title and the two
		/// AlreadyExist messages are format strings.
		/// </summary>
		internal class Security_UserPropertiesDialog
		{
			//Libellés
			public static string Title
			{
				// {0} takes the item name, so "guest" gives "guest Properties"; TitleNewUser has
				// no placeholder.
				get
				{
					try
					{
						return RC.security_UserPropertiesDialog["Title"].InnerText;
					}
					catch{return "{0} Properties";};
				}
			}

			public static string TitleNewUser
			{
				get
				{
					try
					{
						return RC.security_UserPropertiesDialog["TitleNewUser"].InnerText;
					}
					catch{return "New User";};
				}
			}

			public static string AccessLevel
			{
				get
				{
					try
					{
						return RC.security_UserPropertiesDialog["AccessLevel"].InnerText;
					}
					catch{return "Access Level:";};
				}
			}

			public static string RoleMembership
			{
				get
				{
					try
					{
						return RC.security_UserPropertiesDialog["RoleMembership"].InnerText;
					}
					catch{return "&Roles:";};
				}
			}

			public static string PermitRole
			{
				get
				{
					try
					{
						return RC.security_UserPropertiesDialog["PermitRole"].InnerText;
					}
					catch{return "Permit in LansaRel Role";};
				}
			}

			/// <summary>
			/// Single quotes around {0} are plain characters in a composite format, so "guest"
			/// gives "User 'guest' already exists."; GroupAlreadyExist has the same shape for a
			/// group name.
			/// </summary>
			public static string UserAlreadyExist
			{
				get
				{
					try
					{
						return RC.security_UserPropertiesDialog["UserAlreadyExist"].InnerText;
					}
					catch{return "User '{0}' already exists.";};
				}
			}

			public static string GroupAlreadyExist
			{
				get
				{
					try
					{
						return RC.security_UserPropertiesDialog["GroupAlreadyExist"].InnerText;
					}
					catch{return "Group '{0}' already exist.";};
				}
			}
		}
		#endregion

		#region Classe Statics Interne des Security AccessLevelPropertiesDialog
		/// <summary>
		/// Texts read from the Security_AccessLevelPropertiesDialog section.
		/// </summary>
		internal class Security_AccessLevelPropertiesDialog
		{
			//Libellés
			public static string Title
			{
				// Same fallback as Security_UserPropertiesDialog.Title but a separate element, so
				// the two titles can be translated apart.
				get
				{
					try
					{
						return RC.security_AccessLevelPropertiesDialog["Title"].InnerText;
					}
					catch{return "{0} Properties";};
				}
			}

			public static string TitleNew
			{
				get
				{
					try
					{
						return RC.security_AccessLevelPropertiesDialog["TitleNew"].InnerText;
					}
					catch{return "New Access Level";};
				}
			}

			public static string General
			{
				get
				{
					try
					{
						return RC.security_AccessLevelPropertiesDialog["General"].InnerText;
					}
					catch{return "General";};
				}
			}



			/// <summary>
			/// AccessLevelsHierarchy has no access key or colon, unlike Name, Description and
			/// GroupUserNames, whose fallbacks mark N, D and G and end in a colon.
			/// </summary>
			public static string AccessLevelsHierarchy
			{
				get
				{
					try
					{
						return RC.security_AccessLevelPropertiesDialog["AccessLevelsHierarchy"].InnerText;
					}
					catch{return "Access Levels Hierarchy";};
				}
			}


			public static string Name
			{
				get
				{
					try
					{
						return RC.security_AccessLevelPropertiesDialog["Name"].InnerText;
					}
					catch{return "&Name:";};
				}
			}

			public static string Description
			{
				get
				{
					try
					{
						return RC.security_AccessLevelPropertiesDialog["Description"].InnerText;
					}
					catch{return "&Description:";};
				}
			}

			public static string GroupUserNames
			{
				get
				{
					try
					{
						return RC.security_AccessLevelPropertiesDialog["GroupUserNames"].InnerText;
					}
					catch{return "&Group or user names:";};
				}
			}

			public static string AccessLevels
			{
				get
				{
					try
					{
						return RC.security_AccessLevelPropertiesDialog["AccessLevels"].InnerText;
					}
					catch{return "Access Levels:";};
				}
			}

			public static string NewAccessLevel
			{
				get
				{
					try
					{
						return RC.security_AccessLevelPropertiesDialog["NewAccessLevel"].InnerText;
					}
					catch{return "New Access Level";};
				}
			}

			public static string AccessLevelFormat
			{
				get
				{
					try
					{
						// Formats one list row as the level number in brackets, a tab, then the
						// name. For example, 3 and "Manager" give "(3)\tManager". The tab lines up
						// the names in a list that uses tab stops. A translated value cannot
						// express the tab as the characters "\t", because InnerText does not
						// interpret escape sequences. It needs a real tab character, or "&#9;" in
						// the XML.
						return RC.security_AccessLevelPropertiesDialog["AccessLevelFormat"].InnerText;
					}
					catch{return "({0})\t{1}";};
				}
			}
		}
		#endregion

		#region Classe Statics Interne des Version PropertiesDialog
		/// <summary>
		/// Labels read from the Version_PropertiesDialog section, including All, Major and Minor;
		/// none of the fallbacks carries an access key.
		/// </summary>
		internal class Version_PropertiesDialog
		{

			public static string Title
			{
				get
				{
					try
					{
						return RC.version_PropertiesDialog["Title"].InnerText;
					}
					catch{return "Properties";};
				}
			}

			public static string Versions
			{
				get
				{
					try
					{
						return RC.version_PropertiesDialog["Versions"].InnerText;
					}
					catch{return "Versions";};
				}
			}

			/// <summary>
			/// Inside this class Version shadows the System.Version type; new code here that needs
			/// the type must write System.Version.
			/// </summary>
			public static string Version
			{
				get
				{
					try
					{
						return RC.version_PropertiesDialog["Version"].InnerText;
					}
					catch{return "Version";};
				}
			}

			public static string Date
			{
				get
				{
					try
					{
						return RC.version_PropertiesDialog["Date"].InnerText;
					}
					catch{return "Date";};
				}
			}

			public static string User
			{
				get
				{
					try
					{
						return RC.version_PropertiesDialog["User"].InnerText;
					}
					catch{return "User";};
				}
			}

			public static string Comment
			{
				get
				{
					try
					{
						return RC.version_PropertiesDialog["Comment"].InnerText;
					}
					catch{return "Comment";};
				}
			}
			public static string All
			{
				get
				{
					try
					{
						return RC.version_PropertiesDialog["All"].InnerText;
					}
					catch{return "All";};
				}
			}

			public static string Major
			{
				get
				{
					try
					{
						return RC.version_PropertiesDialog["Major"].InnerText;
					}
					catch{return "Major";};
				}
			}
			public static string Minor
			{
				get
				{
					try
					{
						return RC.version_PropertiesDialog["Minor"].InnerText;
					}
					catch{return "Minor";};
				}
			}
		}
		#endregion

		#region Classe Statics Interne des SetExpiryDialog
		/// <summary>
		/// Two texts read from the SetExpiryDialog section: the title repeats Labels.ResetExpiry's
		/// words without the '&amp;', and ExpiryDate marks x.
		/// </summary>
		internal class SetExpiryDialog
		{
			public static string Title
			{
				get
				{
					try
					{
						return RC.setExpiryDialog["Title"].InnerText;
					}
					catch{return "Reset Expiry Date";};
				}
			}

			public static string ExpiryDate
			{
				get
				{
					try
					{
						return RC.setExpiryDialog["ExpiryDate"].InnerText;
					}
					catch{return "E&xpiry Date:";};
				}
			}
		}
		#endregion

		#region Classe Statics Interne des FileStoragePropDialog

		/// <summary>
		/// Texts read from the FileStoragePropDialog section: field labels with access keys,
		/// prompts, and one format string.
		/// </summary>
		internal class FileStoragePropDialog
		{

			public static string Title
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["Title"].InnerText;
					}
					catch{return "File Storage Properties";};
				}
			}

			public static string General
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["General"].InnerText;
					}
					catch{return "General";};
				}
			}

			public static string IndexingService
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["IndexingService"].InnerText;
					}
					catch{return "Indexing Service";};
				}
			}

			public static string Target
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["Target"].InnerText;
					}
					catch{return "Target";};
				}
			}

			public static string Path
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["Path"].InnerText;
					}
					catch{return "&Path:";};
				}
			}

			public static string Browse
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["Browse"].InnerText;
					}
					catch{return "&Browse...";};
				}
			}

			/// <summary>
			/// Path, Port and Password all begin with P, so their fallbacks mark P, o and a
			/// ("&amp;Path:", "P&amp;ort:", "P&amp;assword:"); Username takes U.
			/// </summary>
			public static string Port
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["Port"].InnerText;
					}
					catch{return "P&ort:";};
				}
			}

			public static string LogOnAs
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["LogOnAs"].InnerText;
					}
					catch{return "Log on as:";};
				}
			}

			public static string LocalSystem
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["LocalSystem"].InnerText;
					}
					catch{return "Lo&cal System account";};
				}
			}

			public static string ThisAccount
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["ThisAccount"].InnerText;
					}
					catch{return "&This account:";};
				}
			}

			public static string Username
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["Username"].InnerText;
					}
					catch{return "&Username:";};
				}
			}

			public static string Password
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["Password"].InnerText;
					}
					catch{return "P&assword:";};
				}
			}

			public static string Catalog
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["Catalog"].InnerText;
					}
					catch{return "Catalog";};
				}
			}

			public static string CatalogName
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["CatalogName"].InnerText;
					}
					catch{return "&Name:";};
				}
			}

			/// <summary>
			/// CatalogPath's fallback is identical to Path's; the elements differ, so each can be
			/// translated on its own.
			/// </summary>
			public static string CatalogPath
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["CatalogPath"].InnerText;
					}
					catch{return "&Path:";};
				}
			}


			public static string ChangeTargetPrompt
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["ChangeTargetPrompt"].InnerText;
					}
					catch{return "Are you sure that you want to change the file storage target location?";};
				}
			}

			/// <summary>
			/// Lower-case "move..." with no access key; the ellipsis is part of the stored text.
			/// </summary>
			public static string Move
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["Move"].InnerText;
					}
					catch{return "move...";};
				}
			}

			public static string FolderIsInvalidPrompt
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["FolderIsInvalidPrompt"].InnerText;
					}
					catch{return "The specified folder is invalid or incorrect.";};
				}
			}

			public static string SelectFolderLabel
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["SelectFolderLabel"].InnerText;
					}
					catch{return "Select the folder you want to save documents in";};
				}
			}

			/// <summary>
			/// Same wording and {0} as InputDialogEx.FolderNotExistQuestion, but read from this
			/// section's FolderNotExistPrompt element.
			/// </summary>
			public static string FolderNotExistPrompt
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["FolderNotExistPrompt"].InnerText;
					}
					catch{return "The folder'{0}' does not exist. Would you like to create it?";};
				}
			}

			/// <summary>
			/// Same fallback as PickupFolderPropDialog.EnterUserPassPrompt; separate elements in
			/// separate sections.
			/// </summary>
			public static string EnterUserPassPrompt
			{
				get
				{
					try
					{
						return RC.fileStoragePropDialog["EnterUserPassPrompt"].InnerText;
					}
					catch{return "You must enter username/password to connect to network path.";};
				}
			}

		}

		#endregion

		#region Classe Statics Internz des WebServerPropDialog

		/// <summary>
		/// A title and three field labels read from the WebServerPropDialog section; PhysicalPath
		/// marks h ("P&amp;hysical Path:"), leaving P to Port and V to VirtualRoot.
		/// </summary>
		internal class WebServerPropDialog
		{
			public static string Title
			{
				get
				{
					try
					{
						return RC.webServerPropDialog["Title"].InnerText;
					}
					catch{return "Web Service Properties";};
				}
			}

			public static string Port
			{
				get
				{
					try
					{
						return RC.webServerPropDialog["Port"].InnerText;
					}
					catch{return "&Port:";};
				}
			}

			public static string VirtualRoot
			{
				get
				{
					try
					{
						return RC.webServerPropDialog["VirtualRoot"].InnerText;
					}
					catch{return "&Virtual Root:";};
				}
			}

            public static string PhysicalPath
			{
				get
				{
					try
					{
						return RC.webServerPropDialog["PhysicalPath"].InnerText;
					}
					catch{return "P&hysical Path:";};
				}
			}
		}

		#endregion

		#region Classe Statics Interne des PickupFolderPropDialog

		/// <summary>
		/// Texts read from the PickupFolderPropDialog section; Enabled, Disabled, LogOnAs and
		/// several others repeat names found in other sections but resolve only here.
		/// </summary>
		internal class PickupFolderPropDialog
		{
			public static string Title
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["Title"].InnerText;
					}
					catch{return "Pickup Folder Properties";};
				}
			}

			public static string Folder
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["Folder"].InnerText;
					}
					catch{return "&Folder:";};
				}
			}

			public static string Settings
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["Settings"].InnerText;
					}
					catch{return "Settings";};
				}
			}

			public static string Status
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["Status"].InnerText;
					}
					catch{return "&Status:";};
				}
			}

			public static string Enabled
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["Enabled"].InnerText;
					}
					catch{return "Enabled";};
				}
			}

			public static string Disabled
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["Disabled"].InnerText;
					}
					catch{return "Disabled";};
				}
			}

			public static string LogOnAs
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["LogOnAs"].InnerText;
					}
					catch{return "Log on as:";};
				}
			}

			public static string LocalSystem
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["LocalSystem"].InnerText;
					}
					catch{return "Lo&cal System account";};
				}
			}

			public static string ThisAccount
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["ThisAccount"].InnerText;
					}
					catch{return "&This account:";};
				}
			}

			public static string Username
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["Username"].InnerText;
					}
					catch{return "&Username:";};
				}
			}

			public static string Password
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["Password"].InnerText;
					}
					catch{return "&Password:";};
				}
			}

			/// <summary>
			/// Add marks A, while Active takes c ("A&amp;ctive"), RemoveSource takes v
			/// ("Remo&amp;ve") and WipeMetadata takes W.
			/// </summary>
			public static string Add
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["Add"].InnerText;
					}
					catch{return "&Add...";};
				}
			}

			public static string AddFolderTitle
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["AddFolderTitle"].InnerText;
					}
					catch{return "Select the folder you want to pick documents up from.";};
				}
			}

			public static string Active
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["Active"].InnerText;
					}
					catch{return "A&ctive";};
				}
			}

			public static string Classification
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["Classification"].InnerText;
					}
					catch{return "Classification";};
				}
			}

			public static string PropertyName
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["PropertyName"].InnerText;
					}
					catch{return "Property";};
				}
			}
			
			public static string PropertyValue
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["PropertyValue"].InnerText;
					}
					catch{return "Value";};
				}
			}

			public static string WipeMetadata
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["WipeMetadata"].InnerText;
					}
					catch{return "&Wipe Metadata";};
				}
			}

			public static string RemoveSource
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["RemoveSource"].InnerText;
					}
					catch{return "Remo&ve source after pickup";};
				}
			}

			public static string EnterUserPassPrompt
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["EnterUserPassPrompt"].InnerText;
					}
					catch{return "You must enter username/password to connect to network path.";};
				}
			}

			/// <summary>
			/// If used as a format string, {0} takes the connection target. The "\r\n" is a C#
			/// escape that puts a real line break into the fallback; a translated entry gets a
			/// break only from an actual line break or character references in the XML, not from
			/// the letters \r\n.
			/// </summary>
			public static string RemoveConnectionPrompt
			{
				get
				{
					try
					{
						return RC.pickupFolderPropDialog["RemoveConnectionPrompt"].InnerText;
					}
					catch{return "You have already has connection to '{0}'.\r\nDo you want to remove it and make a new connection with your entered account?";};
				}
			}
		}

		#endregion

		#region Classe Statics Internes des Common PropertiesDialog

		/// <summary>
		/// Texts read from the CommonPropertiesDialog section.
		/// </summary>
		internal class CommonPropertiesDialog
		{

			public static string Title
			{
				get
				{
					try
					{
						return RC.commonPropertiesDialog["Title"].InnerText;
					}
					catch{return "Set Common Properties for Schemas";};
				}
			}

			public static string AvailableSchemas
			{
				get
				{
					try
					{
						return RC.commonPropertiesDialog["AvailableSchemas"].InnerText;
					}
					catch{return "&Available Schemas:";};
				}
			}

			public static string CommonProperties
			{
				get
				{
					try
					{
						return RC.commonPropertiesDialog["CommonProperties"].InnerText;
					}
					catch{return "&Common Properties:";};
				}
			}

			public static string SchemaProperty
			{
				get
				{
					try
					{
						return RC.commonPropertiesDialog["SchemaProperty"].InnerText;
					}
					catch{return "Property";};
				}
			}

			public static string CommonProperty
			{
				get
				{
					try
					{
						return RC.commonPropertiesDialog["CommonProperty"].InnerText;
					}
					catch{return "Common";};
				}
			}

			public static string Schema
			{
				get
				{
					try
					{
						return RC.commonPropertiesDialog["Schema"].InnerText;
					}
					catch{return "Schema";};
				}
			}

			/// <summary>
			/// SchemaRemove marks R and CommonRemove marks v ("Remo&amp;ve"), so the two Remove
			/// captions have distinct access keys.
			/// </summary>
			public static string SchemaRemove
			{
				get
				{
					try
					{
						return RC.commonPropertiesDialog["SchemaRemove"].InnerText;
					}
					catch{return "&Remove";};
				}
			}

			public static string CommonRemove
			{
				get
				{
					try
					{
						return RC.commonPropertiesDialog["CommonRemove"].InnerText;
					}
					catch{return "Remo&ve";};
				}
			}
		}

		#endregion

		#region Classe Statics Internz des DatabasePropertiesDialog
		/// <summary>
		/// Texts read from the DatabasePropertiesDialog section: SQL entries for SQL Server and Ora
		/// entries for Oracle, each group with its own server, user and password labels.
		/// </summary>
		internal class DatabasePropertiesDialog
		{

			public static string Title
			{
				get
				{
					try
					{
						return RC.databasePropertiesDialog["Title"].InnerText;
					}
					catch{return "Database Properties";};
				}
			}

			public static string DatabaseServer
			{
				get
				{
					try
					{
						return RC.databasePropertiesDialog["DatabaseServer"].InnerText;
					}
					catch{return "&Database Server:";};
				}
			}

		    public static string SQLConfiguration
			{
				get
				{
					try
					{
						return RC.databasePropertiesDialog["SQLConfiguration"].InnerText;
					}
					catch{return "SQL Server Configuration";};
				}
			}

            public static string OracleConfiguration
			{
				get
				{
					try
					{
						return RC.databasePropertiesDialog["OracleConfiguration"].InnerText;
					}
					catch{return "Oracle Configuration";};
				}
			}

			public static string SQLServer
			{
				get
				{
					try
					{
						return RC.databasePropertiesDialog["SQLServer"].InnerText;
					}
					catch{return "&Server:";};
				}
			}

			public static string SQLDatabase
			{
				get
				{
					try
					{
						return RC.databasePropertiesDialog["SQLDatabase"].InnerText;
					}
					catch{return "&Database Name:";};
				}
			}

			/// <summary>
			/// The SQL login label reads "&amp;Login name:" (L), while OraUser falls back to
			/// "&amp;Username:" (U); both password labels mark P.
			/// </summary>
			public static string SQLUserName
			{
				get
				{
					try
					{
						return RC.databasePropertiesDialog["SQLUserName"].InnerText;
					}
					catch{return "&Login name:";};
				}
			}

			public static string SQLPassword
			{
				get
				{
					try
					{
						return RC.databasePropertiesDialog["SQLPassword"].InnerText;
					}
					catch{return "&Password:";};
				}
			}

			/// <summary>
			/// Element OraServer, fallback "&amp;Service:"; the displayed word differs from the
			/// element name.
			/// </summary>
			public static string OraServer
			{
				get
				{
					try
					{
                        return RC.databasePropertiesDialog["OraServer"].InnerText;
					}
					catch{return "&Service:";};
				}
			}

			public static string OraUser
			{
				get
				{
					try
					{
						return RC.databasePropertiesDialog["OraUser"].InnerText;
					}
					catch{return "&Username:";};
				}
			}

			public static string OraUserPassword
			{
				get
				{
					try
					{
						return RC.databasePropertiesDialog["OraUserPassword"].InnerText;
					}
					catch{return "&Password:";};
				}
			}
		}
		#endregion

		#region Classe Statics Interne des SchemaPropertiesDialog

		/// <summary>
		/// Texts read from the SchemaPropertiesDialog section. Entries ending in Label have
		/// fallbacks with an access key and a colon, while the matching Col entries hold the bare
		/// words.
		/// </summary>
		internal class SchemaPropertiesDialog
		{
			//Libellés
			public static string Title
			{
				// {0} takes the schema name if used as a format string; "Invoice" gives "Invoice
				// Properties".
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["Title"].InnerText;
					}
					catch{return "{0} Properties";};
				}
			}

			public static string EditPropTitle
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["EditPropTitle"].InnerText;
					}
					catch {return "Edit Properties";};
				}
			}

			public static string ColumnViewLabel
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["ColumnViewLabel"].InnerText;
					}
					catch{return "Column &View:";};
				}
			}

			public static string ColumnViewCol
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["ColumnViewCol"].InnerText;
					}
					catch{return "Column View";};
				}
			}
		
			public static string ValueLabel
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["ValueLabel"].InnerText;
					}
					catch{return "V&alue:";};
				}
			}

			public static string TypeLabel
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["TypeLabel"].InnerText;
					}
					catch{return "&Type:";};
				}
			}

			public static string MandatoryFlagCol
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["MandatoryFlagCol"].InnerText;
					}
					catch{return "Mandatory";};
				}
			}

			public static string MandatoryFlagLabel
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["MandatoryFlagLabel"].InnerText;
					}
					catch{return "&Mandatory:";};
				}
			}

			public static string ReadonlyFlagCol
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["ReadonlyFlagCol"].InnerText;
					}
					catch{return "Read Only";};
				}
			}

			public static string ReadonlyFlagLabel
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["ReadonlyFlagLabel"].InnerText;
					}
					catch{return "&Read Only:";};
				}
			}

			public static string ViewByOrder
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["ViewByOrder"].InnerText;
					}
					catch{return "&View By Order";};
				}
			}

			public static string DisplayOrder
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["DisplayOrder"].InnerText;
					}
					catch{return "&Display Order";};
				}
			}

			public static string ViewXML
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["ViewXML"].InnerText;
					}
					catch{return "View &XML";};
				}
			
			}

			public static string TreeView
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["TreeView"].InnerText;
					}
					catch{return "&Tree View";};
				}
			}

			public static string Status
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["Status"].InnerText;
					}
					catch{return "&Status:";};
				}
			}

			public static string Enabled
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["Enabled"].InnerText;
					}
					catch{return "Enabled";};
				}
			}

			public static string Disabled
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["Disabled"].InnerText;
					}
					catch{return "Disabled";};
				}
			}	

			/// <summary>
			/// The fallback spells out an option that joins the schema name to the property name;
			/// its access key is C.
			/// </summary>
			public static string FullDisplayName
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["FullDisplayName"].InnerText;
					}
					catch{return "&Concatenate schema name to property name";};
				}
			}	

			public static string YouCanSeeXMLViewTreeView
			{
				get
				{
					try
					{
						return RC.schemaPropertiesDialog["YouCanSeeXMLViewTreeView"].InnerText;
					}
					catch{return "You can see XML view and Tree view of these Schema Propperties:";};
				}
			}	

		}

		#endregion

		#region Classe Statics Interne des ViewOrderDialogs

		/// <summary>
		/// Titles and list captions read from the ViewOrderDialogs section, one title for
		/// properties and one for schemas.
		/// </summary>
		internal class ViewOrderDialogs
		{
			public static string PropertyViewOrderTitle
			{
				get
				{
					try
					{
						return RC.viewOrderDialogs["PropertyViewOrderTitle"].InnerText;
					}
					catch{return "Set View By Order for Properties";};
				}
			}

			public static string SchemaViewOrderTitle
			{
				get
				{
					try
					{
						return RC.viewOrderDialogs["SchemaViewOrderTitle"].InnerText;
					}
					catch{return "Set View By Order for Schemas";};
				}
			}

			/// <summary>
			/// The Available lists mark A and the Viewable lists mark V, for both properties and
			/// schemas.
			/// </summary>
			public static string AvailableProps
			{
				get
				{
					try
					{
						return RC.viewOrderDialogs["AvailableProps"].InnerText;
					}
					catch{return "&Available Properties:";};
				}
			}

			public static string ViewableProps
			{
				get
				{
					try
					{
						return RC.viewOrderDialogs["ViewableProps"].InnerText;
					}
					catch{return "&Viewable Properties:";};
				}
			}

			public static string AvailableSchemas
			{
				get
				{
					try
					{
						return RC.viewOrderDialogs["AvailableSchemas"].InnerText;
					}
					catch{return "&Available Schemas:";};
				}
			}

			public static string ViewableSchemas
			{
				get
				{
					try
					{
						return RC.viewOrderDialogs["ViewableSchemas"].InnerText;
					}
					catch{return "&Viewable Schemas:";};
				}
			}
		}

		#endregion

		#region Classe Statics Interne des DisplayOrderDialog

		/// <summary>
		/// Two titles and two captions read from the DisplayOrderDialog section; Schemas marks S
		/// and SchemaProperties marks P.
		/// </summary>
		internal class DisplayOrderDialog
		{
			public static string PropertyDisplayOrderTitle
			{
				get
				{
					try
					{
						return RC.displayOrderDialog["PropertyDisplayOrderTitle"].InnerText;
					}
					catch{return "Set Display Order for Properties";};
				}
			}

			/// <summary>
			/// The lookup uses SchemaDisplayOrdersTitle exactly as written; an entry spelt
			/// otherwise is not found and the fallback is shown.
			/// </summary>
			public static string SchemaDisplayOrdersTitle
			{
				get
				{
					try
					{
						return RC.displayOrderDialog["SchemaDisplayOrdersTitle"].InnerText;
					}
					catch{return "Set Display Order for Schemas";};
				}
			}

			public static string Schemas
			{
				get
				{
					try
					{
						return RC.displayOrderDialog["Schemas"].InnerText;
					}
					catch{return "&Schemas";};
				}
			}

			public static string SchemaProperties
			{
				get
				{
					try
					{
						return RC.displayOrderDialog["SchemaProperties"].InnerText;
					}
					catch{return "Schema &Properties";};
				}
			}
		}
		#endregion

		#region Classe Statics Interne des FilterAuditDialog
		
		/// <summary>
		/// Texts read from the FilterAuditDialog section.
		/// </summary>
		internal class FilterAuditDialog
		{
			public static string Title
			{
				get
				{
					try
					{
						return RC.filterAuditDialog["Title"].InnerText;
					}
					catch{return "Filter";};
				}
			}

			public static string Filters
			{
				get
				{
					try
					{
						return RC.filterAuditDialog["Filters"].InnerText;
					}
					catch{return "Filters";};
				}
			}

			public static string Duration
			{
				get
				{
					try
					{
						return RC.filterAuditDialog["Duration"].InnerText;
					}
					catch{return "&Duration";};
				}
			}

			/// <summary>
			/// Despite the element names From and To, the fallbacks are "&amp;between" and
			/// "&amp;and", marking b and a; they read as connectives between two values rather than
			/// as From and To captions.
			/// </summary>
			public static string From
			{
				get
				{
					try
					{
						return RC.filterAuditDialog["From"].InnerText;
					}
					catch{return "&between";};
				}
			}

			public static string To
			{
				get
				{
					try
					{
						return RC.filterAuditDialog["To"].InnerText;
					}
					catch{return "&and";};
				}
			}	
		}

		#endregion

		#region Classe Statics Interne des SchemaWizardDialogs

		/// <summary>
		/// Titles and descriptions for the four wizard pages, read from the SchemaWizardDialogs
		/// section; page 3 also has a label, and Page2Description is a format string.
		/// </summary>
		internal class SchemaWizardDialogs
		{
			public static string Title
			{
				get
				{
					try
					{
						return RC.schemaWizardDialogs["Title"].InnerText;
					}
					catch{return "Schema Creation Wizard";};
				}
			}

			public static string Page1StepTitle
			{
				get
				{
					try
					{
						return RC.schemaWizardDialogs["Page1StepTitle"].InnerText;
					}
					catch{return "Welcome to the Schema Wizard";};
				}
			}

			public static string Page1Description
			{
				get
				{
					try
					{
						return RC.schemaWizardDialogs["Page1Description"].InnerText;
					}
					catch{return "A new schema can be created manually or by loading it from a file or a URL.";};
				}
			}

			public static string Page2StepTitle
			{
				get
				{
					try
					{
						return RC.schemaWizardDialogs["Page2StepTitle"].InnerText;
					}
					catch{return "Schema Details";};
				}
			}

			/// <summary>
			/// {0} takes the word that precedes "Schema" if used as a format string; "Business"
			/// gives "Please enter details for the Business Schema".
			/// </summary>
			public static string Page2Description
			{
				get
				{
					try
					{
						return RC.schemaWizardDialogs["Page2Description"].InnerText;
					}
					catch{return "Please enter details for the {0} Schema";};
				}
			}

			public static string Page3StepTitle
			{
				get
				{
					try
					{
						return RC.schemaWizardDialogs["Page3StepTitle"].InnerText;
					}
					catch{return "XML View";};
				}
			}

			public static string Page3Description
			{
				get
				{
					try
					{
						return RC.schemaWizardDialogs["Page3Description"].InnerText;
					}
					catch{return "Schema Content:";};
				}
			}

			public static string Page3Label1
			{
				get
				{
					try
					{
						return RC.schemaWizardDialogs["Page3Label1"].InnerText;
					}
					catch{return "Select Format:";};
				}
			}

			public static string Page4StepTitle
			{
				get
				{
					try
					{
						return RC.schemaWizardDialogs["Page4StepTitle"].InnerText;
					}
					catch{return "Done";};
				}
			}

			/// <summary>
			/// Same fallback as Page3Description under a separate element.
			/// </summary>
			public static string Page4Description
			{
				get
				{
					try
					{
						return RC.schemaWizardDialogs["Page4Description"].InnerText;
					}
					catch{return "Schema Content:";};
				}
			}

		}

		#endregion

		#region Classe Statics Interne des Statics Messages
		/// <summary>
		/// Statics Messages.
		/// </summary>
		internal class Messages
		{
			/// <summary>
			/// Prompts and error messages. For this one, string.Format fills placeholders by index,
			/// not by position in the text: with arguments "Title" and "Caption", {0} is Title and
			/// {1} is Caption, giving "...join 'Caption' to 'Title'?". A translation can reorder
			/// {0} and {1} freely as long as the indices stay the same.
			/// </summary>
			public static string JoinExistingSchemaPropertyConfirm
			{
				get
				{
					try
					{
						return RC.messages["JoinExistingSchemaPropertyConfirm"].InnerText;
					}
					catch{return "The property name already exist. Would you like to join '{1}' to '{0}'?";};
				}
			}

			/// <summary>
			/// ReachedBeginningPrompt and ReachedEndPrompt are yes/no questions about wrapping
			/// around the log; neither has a placeholder.
			/// </summary>
			public static string ReachedBeginningPrompt
			{
				get
				{
					try
					{
						return RC.messages["ReachedBeginningPrompt"].InnerText;
					}
					catch{return "You have reached the beginning of the log. Do you want to continue from the end?";};
				}
			}

			public static string ReachedEndPrompt
			{
				get
				{
					try
					{
						return RC.messages["ReachedEndPrompt"].InnerText;
					}
					catch{return "You have reached the end of the log. Do you want to continue from the beginning?";};
				}
			}

			public static string ViewableTypeLimit
			{
				get
				{
					try
					{
						return RC.messages["ViewableTypeLimit"].InnerText;
					}
					catch{return "You cannot use a Date/Time property in the View By menu.";};
				}
			}

			public static string InvalidURL
			{
				get
				{
					try
					{
						return RC.messages["InvalidURL"].InnerText;
					}
					catch{return "Please enter a valid URL.";};
				}
			}

			public static string InvalidNameorDomain
			{
				get
				{
					try
					{
						return RC.messages["InvalidNameorDomain"].InnerText;
					}
					catch{return "Invalid Name or Domain";};
				}
			}

			/// <summary>
			/// WithoutManageRoles and WithoutManageSettings put {0} in single quotes, which a
			/// composite format prints as they are.
			/// </summary>
			public static string WithoutManageRoles
			{
				get
				{
					try
					{
						return RC.messages["WithoutManageRoles"].InnerText;
					}
					catch{return "'{0}' is not allowed to manage role and access levels.";};
				}
			}

			public static string WithoutManageSettings
			{
				get
				{
					try
					{
						return RC.messages["WithoutManageSettings"].InnerText;
					}
					catch{return "'{0}' is not allowed to manage Settings.";};
				}
			}

			/// <summary>
			/// {0} is unquoted here, so "guest" gives "guest will no longer have access to
			/// LansaRel. Do you wish to continue?".
			/// </summary>
			public static string DeniedNormalUser
			{
				get
				{
					try
					{
						return RC.messages["DeniedNormalUser"].InnerText;
					}
					catch{return "{0} will no longer have access to LansaRel. Do you wish to continue?";};
				}
			}

			public static string DeleteProp
			{
				get
				{
					try
					{
						return RC.messages["DeleteProp"].InnerText;
					}
					catch{return "Corresponding values will be deleted. Do you wish to continue?";};
				}
			}
			public static string ExistRoleName
			{
				get
				{
					try
					{
						return RC.messages["ExistRoleName"].InnerText;
					}
					catch{return "Role name already exists. Please enter a different name.";};
				}
			}

			public static string ChangePropType
			{
				get
				{
					try
					{
						return RC.messages["ChangePropType"].InnerText;
					}
					catch{return "Some data might be lost if the information cannot be converted to the new type. Do you wish to continue?";};
				}
			}

			/// <summary>
			/// The number 8 is written into both the element name and the fallback text; a
			/// translated entry has to carry the number itself, since nothing is substituted.
			/// </summary>
			public static string YouCanSelect8SchemasAtTop
			{
				get
				{
					try
					{
						return RC.messages["YouCanSelect8SchemasAtTop"].InnerText;
					}
					catch{return "You can select 8 schemas at top.";};
				}
			}

			public static string CantRemoveCurrentUser
			{
				get
				{
					try
					{
						return RC.messages["CantRemoveCurrentUser"].InnerText;
					}
					catch{return "User is the only Technical Administrator and cannot be deleted.";};
				}
			}
		
			public static string DoesLogSaveBeforeClearing
			{
				get
				{
					try
					{
						return RC.messages["DoesLogSaveBeforeClearing"].InnerText;
					}
					catch{return "Do you want to save log before clearing it?";};
				}
			}

			public static string PeerStopped
			{
				get
				{
					try
					{
						return RC.messages["PeerStopped"].InnerText;
					}
					catch{return "Peer successfully stopped";};
				}
			}

			public static string PeerStarted
			{
				get
				{
					try
					{
						return RC.messages["PeerStarted"].InnerText;
					}
					catch{return "Peer successfully started";};
				}
			}

			public static string PeerRestarted
			{
				get
				{
					try
					{
						return RC.messages["PeerRestarted"].InnerText;
					}
					catch{return "Peer successfully restarted";};
				}
			}

            public static string NotFoundNode
			{
				get
				{
					try
					{
						return RC.messages["NotFoundNode"].InnerText;
					}
					catch{return "Not found Node with This Cookie: {0}";};
				}
			}

			public static string EnterExtension
			{
				get
				{
					try
					{
						return RC.messages["EnterExtension"].InnerText;
					}
					catch{return "Please enter the Extension.";};
				}
			}

			public static string ExistExtension
			{
				get
				{
					try
					{
						return RC.messages["ExistExtension"].InnerText;
					}
					catch {return "This extension already exists. Please enter a different extension.";};
				}
			}

			public static string SocketError
			{
				get
				{
					try
					{
						return RC.messages["SocketError"].InnerText;
					}
					catch{return "Socket Error";};
				}
			}

			public static string InputFileInvalidSchema
			{
				get
				{
					try
					{
						return RC.messages["InputFileInvalidSchema"].InnerText;
					}
					catch{return "Input file is an invalid schema.";};
				}
			}

			public static string InvalidInput
			{
				get
				{
					try
					{
						return RC.messages["InvalidInput"].InnerText;
					}
					catch{return "Invalid Input";};
				}
			}

			public static string StepIsNullEmpty
			{
				get
				{
					try
					{
						return RC.messages["StepIsNullEmpty"].InnerText;
					}
					catch {return "This Step is not complete";};
				}
			}

			public static string StepNameNotFoundInWizard
			{
				get
				{
					try
					{
						return RC.messages["StepNameNotFoundInWizard"].InnerText;
					}
					catch{return "Unable to find next Step";};
				}
			}

			public static string QuitWizard
			{
				get
				{
					try
					{
						return RC.messages["QuitWizard"].InnerText;
					}
					catch{return "Changes will not be saved.Do you wish to quit the Wizard now?";};
				}
			}

			public static string InvalidInputLogFile
			{
				get
				{
					try
					{
						return RC.messages["InvalidInputLogFile"].InnerText;
					}
					catch{return "Invalid input log File.";};
				}
			}

			public static string AnywayDeleteConfirm
			{
				get
				{
					try
					{
						return RC.messages["AnywayDeleteConfirm"].InnerText;
					}
					catch{return "Do you want to delete anyway?";};
				}
			}

			/// <summary>
			/// Single messages quote {0} as an item name, while Multiple messages use {0} for a
			/// count without quotes: 3 gives "Are you sure you want to permanently delete 3
			/// items?".
			/// </summary>
			public static string SingleItemDeleteConfirm
			{
				get
				{
					try
					{
						return RC.messages["SingleItemDeleteConfirm"].InnerText;
					}
					catch{return "Are you sure you want to permanently delete '{0}'?";};
				}
			}

			public static string SingleItemVersionDeleteConfirm
			{
				get
				{
					try
					{
						return RC.messages["SingleItemVersionDeleteConfirm"].InnerText;
					}
					catch{return "Are you sure you want to permanently delete versions of '{0}'?";};
				}
			}

			public static string MultipleItemDeleteConfirm
			{
				get
				{
					try
					{
						return RC.messages["MultipleItemDeleteConfirm"].InnerText;
					}
					catch{return "Are you sure you want to permanently delete {0} items?";};
				}
			}

			public static string MultipleItemVersionDeleteConfirm
			{
				get
				{
					try
					{
						return RC.messages["MultipleItemVersionDeleteConfirm"].InnerText;
					}
					catch{return "Are you sure you want to permanently delete versions of {0} items?";};
				}
			}

			/// <summary>
			/// The three AreYouSure messages ending in All have no placeholder; they ask about all
			/// deleted documents, all expired documents or all deleted versions.
			/// </summary>
			public static string AreYouSureDeleteAll
			{
				get
				{
					try
					{
						return RC.messages["AreYouSureDeleteAll"].InnerText;
					}
					catch{return "Are you sure you want to permanently delete all deleted documents?";};
				}
			}

			public static string AreYouSureDeleteAllExpired
			{
				get
				{
					try
					{
						return RC.messages["AreYouSureDeleteAllExpired"].InnerText;
					}
					catch{return "Are you sure you want to permanently delete all expired documents?";};
				}
			}

			public static string AreYouSureDeleteVersionAll
			{
				get
				{
					try
					{
						return RC.messages["AreYouSureDeleteVersionAll"].InnerText;
					}
					catch{return "Are you sure you want to permanently delete all deleted versions?";};
				}
			}

			public static string SingleItemRestoreConfirm
			{
				get
				{
					try
					{
						return RC.messages["SingleItemRestoreConfirm"].InnerText;
					}
					catch{return "Are you sure you want to restore '{0}'?";};
				}
			}

			public static string SingleItemVersionRestoreConfirm
			{
				get
				{
					try
					{
						return RC.messages["SingleItemVersionRestoreConfirm"].InnerText;
					}
					catch{return "Are you sure you want to restore versions of '{0}'?";};
				}
			}

			public static string MultipleItemRestoreConfirm
			{
				get
				{
					try
					{
						return RC.messages["MultipleItemRestoreConfirm"].InnerText;
					}
					catch{return "Are you sure you want to restore {0} items?";};
				}
			}

			public static string MultipleItemVersionRestoreConfirm
			{
				get
				{
					try
					{
						return RC.messages["MultipleItemVersionRestoreConfirm"].InnerText;
					}
					catch{return "Are you sure you want to restore versions of {0} items?";};
				}
			}

			public static string AreYouSureRestoreAll
			{
				get
				{
					try
					{
						return RC.messages["AreYouSureRestoreAll"].InnerText;
					}
					catch{return "Are you sure you want to restore all deleted documents?";};
				}
			}

			public static string AreYouSureRestoreVersionAll
			{
				get
				{
					try
					{
						return RC.messages["AreYouSureRestoreVersionAll"].InnerText;
					}
					catch{return "Are you sure you want to restore all deleted versions?";};
				}
			}

			/// <summary>
			/// Needs three arguments: {0} and {1} each appear twice and {2} once. With ".txt",
			/// "Report" and "Letter" the text reads "Extension .txt is already associated with
			/// Document Type Report. Do you want to un-associate .txt with Report and associate
			/// with Letter?". Supplying fewer than three makes string.Format throw FormatException.
			/// </summary>
			public static string PromptDuplicatedDocumentType
			{
				get
				{
					try
					{
						return RC.messages["PromptDuplicatedDocumentType"].InnerText;
					}
					catch{return "Extension {0} is already associated with Document Type {1}. Do you want to un-associate {0} with {1} and associate with {2}?";};
				}
			}

			public static string AreYouSureRemoveExtension
			{
				get
				{
					try
					{
						return RC.messages["AreYouSureRemoveExtension"].InnerText;
					}
					catch{return "Are you sure you want to remove {0} association?";};
				}
			}

			/// <summary>
			/// UnableChangeRole and UnableChangeSettings split into two lines with "\r\n"; the
			/// second line, on local Administrator rights, is the same in both.
			/// </summary>
			public static string UnableChangeRole
			{
				get
				{
					try
					{
						return RC.messages["UnableChangeRole"].InnerText;
					}
					catch{return "Unable to change Roles.\r\nYou must be a local system Administrator to be able to perform this action.";};
				}
			}

			public static string UnableChangeSettings
			{
				get
				{
					try
					{
						return RC.messages["UnableChangeSettings"].InnerText;
					}
					catch{return "Unable to change Settings.\r\nYou must be a local system Administrator to be able to perform this action.";};
				}
			}

			public static string SetDBConnectionConfirm
			{
				get
				{
					try
					{
						return RC.messages["SetDBConnectionConfirm"].InnerText;
					}
					catch{return "Are you sure you want to change Database Connection?";};
				}
			}

			/// <summary>
			/// Two lines joined by "\r\n": the notice, then the yes/no question.
			/// </summary>
			public static string MustRestart
			{
				get
				{
					try
					{
						return RC.messages["MustRestart"].InnerText;
					}
					catch{return "You must restart the system for the new configuration to take effect.\r\nWould you like to restart it now?";};
				}
			}

			public static string InvalidDBConnection
			{
				get
				{
					try
					{
						return RC.messages["InvalidDBConnection"].InnerText;
					}
					catch{return "Invalid Database Connection";};
				}
			}

			public static string SaveBeforeDelete
			{
				get
				{
					try
					{
						return RC.messages["SaveBeforeDelete"].InnerText;
					}
					catch{return "Do you want to save before deleting?";};
				}
			}

			public static string RecoveryNotComplete
			{
				get
				{
					try
					{
						return RC.messages["RecoveryNotComplete"].InnerText;
					}
					catch{return "Document Recovery was not completed successfully. Do you wish to continue?";};
				}
			}

			public static string NotFoundGUID
			{
				get
				{
					try
					{
						return RC.messages["NotFoundGUID"].InnerText;
					}
					catch{return "Not Found GUID";};
				}
			}

			/// <summary>
			/// DeleteVersionConfirm quotes {0} as a single version, while DeleteVersionsConfirm
			/// uses {0} for a count: 4 gives "Are you sure you want to delete 4 versions?".
			/// </summary>
			public static string DeleteVersionConfirm
			{
				get
				{
					try
					{
						return RC.messages["DeleteVersionConfirm"].InnerText;
					}
					catch{return "Are you sure you want to delete version '{0}'?";};
				}
			}

			public static string DeleteVersionsConfirm
			{
				get
				{
					try
					{
						return RC.messages["DeleteVersionsConfirm"].InnerText;
					}
					catch{return "Are you sure you want to delete {0} versions?";};
				}
			}

			public static string EnterValidExpiryDate
			{
				get
				{
					try
					{
						return RC.messages["EnterValidExpiryDate"].InnerText;
					}
					catch{return "Please select a valid expiry date.";};
				}
			}

			/// <summary>
			/// {0} is quoted, so "Scans" gives "Are you sure you want to delete 'Scans' pickup
			/// folder?".
			/// </summary>
			public static string DeletePickupFolderConfirm
			{
				get
				{
					try
					{
						return RC.messages["DeletePickupFolderConfirm"].InnerText;
					}
					catch{return "Are you sure you want to delete '{0}' pickup folder?";};
				}
			}
			
			/// <summary>
			/// Breaks its two lines with "\n" alone, unlike the "\r\n" used by MustRestart and the
			/// Unable messages.
			/// </summary>
			public static string RestartPickupService
			{
				get
				{
					try
					{
						return RC.messages["RestartPickupService"].InnerText;
					}
					catch{return "Your changes will not take effect until you restart pickup folder service.\nDo you want to restart it now?";};
				}
			}

			/// <summary>
			/// {0} is quoted, so "Inbox" gives "'Inbox' is already a pickup folder.".
			/// </summary>
			public static string AlreadyPickup
			{
				get
				{
					try
					{
						return RC.messages["AlreadyPickup"].InnerText;
					}
					catch{return "'{0}' is already a pickup folder.";};
				}
			}

			/// <summary>
			/// A plain yes/no confirmation with no placeholder.
			/// </summary>
			public static string AccessLevelChangeConfirm
			{
				get
				{
					try
					{
						return RC.messages["AccessLevelChangeConfirm"].InnerText;
					}
					catch{return "Are you sure you want to change access levels hierarchy?";};
				}
			}
		}
		#endregion
	}
}
