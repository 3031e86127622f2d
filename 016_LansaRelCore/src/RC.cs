using System;
using System.Text;

namespace LansaRel.Core
{
	/// <summary>
	/// The texts of this library (English).
	/// </summary>
	internal class RC
	{
		/// <summary>
		/// Texts with {0}, {1} and so on are composite format strings. A caller must pass at least
		/// one argument more than the highest index, otherwise string.Format throws
		/// FormatException.
		/// </summary>
		internal class Messages
		{
			public const string AccessIsDenied = "Access is denied.";
			public const string AccessLevelAlreadyExist = "An access level with this level or name already exists.";
			public const string AccessLevelNotFound = "The access level was not found.";
			public const string Accountdisabled = "The account is disabled.";
			public const string AtLeastOneNormaleUser = "At least one user must keep the privilege to manage actors.";
			public const string AtLeastOneUserManageRoles = "At least one user must keep the privilege to manage roles.";
			/// <summary>
			/// The trailing space belongs to the text, because the prefix is joined straight to a
			/// following word. For example, "Backup of " + "Title" gives "Backup of Title".
			/// </summary>
			public const string BackupPropertyPrefix = "Backup of ";
			public const string CanNotListLanUsers = "The users of the network cannot be listed.";
			public const string CannotDeleteSchema = "The schema cannot be deleted.";
			public const string CannotFindSchema = "The schema cannot be found.";
			public const string CannotGetActivityID = "The activity ID cannot be obtained.";
			public const string CannotUpdateSchema = "The schema cannot be updated.";
			public const string ClientChannelPortConflicted = "The client channel port {0} is already in use.";
			public const string DatabaseConnectionFailed = "The connection to the database failed.";
			public const string DomainNotFound = "The domain {0} was not found.";
			public const string FileDriverNotFound = "No file driver is associated with the schema {0}.";
			public const string IncorrectFileType = "The file is not of the type of its document type.";
			public const string InstanceNotFound = "The instance {0} was not found.";
			public const string InvalidDBConnection = "The database connection setting is not valid.";
			public const string InvalidDatabaseName = "The database name {0} is not valid.";
			public const string InvalidDriver = "The driver is not valid.";
			public const string InvalidGlobalDef = "The global definitions are not valid.";
			public const string InvalidLansaRelDatabase = "The database is not a document space database.";
			public const string InvalidPackageFile = "The package file {0} is not valid.";
			public const string InvalidProductKey = "The product key is not valid.";
			public const string InvalidPropertyForSchema = "The property is not an automatic property of the schema.";
			public const string InvalidSchema = "The schema is not valid.";
			/// <summary>
			/// Takes two arguments: {0} comes before "does not have" and {1} after it.
			/// LessPermission and LessPrivilege take the same two.
			/// </summary>
			public const string LessAccessLevel = "{0} does not have the access level {1}.";
			public const string LessPermission = "{0} does not have the permission: {1}.";
			public const string LessPrivilege = "{0} does not have the privilege: {1}.";
			public const string LicenseExpired = "The licence has expired.";
			public const string LicenseReachedMaxSeat = "All seats of the licence servers are in use.";
			public const string LicenseServerNotFound = "No licence server was found.";
			/// <summary>
			/// Takes two arguments: {0} names the target of the logon and {1} follows "error".
			/// </summary>
			public const string LogonFailed = "The logon to {0} failed (error {1}).";
			public const string MailRecipient = "Mail recipient";
			/// <summary>
			/// The two parts are separated by a blank line, which is CR LF twice.
			/// </summary>
			public const string MailRecipientBody = "{0}\r\n\r\n{1}";
			public const string MailRecipientSubject = "Documents";
			public const string MustbeAdmin = "You need to be logged on as an administrator.";
			public const string OnlyOneVersion = "The document has only one version.";
			public const string OnlySendCopy = "Only a copy of this document can be sent.";
			public const string PasswordRequired = "A password is required.";
			public const string PropertyIsNotText = "The property is not a text property.";
			public const string PropertyIsReadOnly = "The property {0} is read-only.";
			public const string ReceivedReadOnly = "The document was received read-only.";
			public const string RemoteSessionEmpty = "Remote sessions are not allowed by the licence.";
			public const string RemoteSessionFull = "The licence's number of remote sessions is reached.";
			public const string RemoteSessionPrevent = "Remote sessions are not allowed by this edition.";
			public const string RequiredPrivilegeIsnotHeld = "A required privilege is not held by the client.";
			public const string Restrictedbypolicies = "The logon is restricted by account policies.";
			/// <summary>
			/// This sentence is built in pieces. SchemaExist + SchemaExistLabel gives "A schema
			/// with the same label already exists.", so the trailing space here and the lower-case
			/// start of the following parts must stay.
			/// </summary>
			public const string SchemaExist = "A schema with the same ";
			public const string SchemaExistLabel = "label already exists.";
			public const string SchemaExistUrn = "URN already exists.";
			public const string SchemaFileCannotAdd = "The schema file cannot be added.";
			public const string ServiceIsNotRunning = "The {0} service is not running.";
			public const string SessionExpired = "The session has expired.";
			/// <summary>
			/// There are fourteen tab-separated fields, {0} to {13}, one for each column of
			/// LogHeaders.Udp. Adding a column means adding a placeholder here and a name there.
			/// </summary>
			public const string UdpDumpFormat = "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}";
			public const string UdpInfoNotFound = "No peer answered for {0} ({1}).";
			public const string UnknownUsernamePassword = "Unknown user name or bad password.";
			public const string UserIDNotFound = "The user ID {0} was not found in {1}.";
			public const string UserNameNotFound = "The user {0} was not found in {1}.";
			public const string WebServiceSessionExpired = "The web service session of {0} has expired.";
			public const string WebSpecifiedPeerNotAccessible = "The specified peer is not accessible.";
			public const string WebUnauthorized = "Access to the peer is not authorized.";
			public const string WebUnderlyingConnectionClosed = "The connection to the peer was closed.";
			public const string PropertyIsNumber = "The value must be a number.";
			public const string PropertyIsDateTime = "The value must be a date.";
			public const string PropertyIsTrueFalse = "The value must be True or False.";
			public const string PropertyIsYesNo = "The value must be Yes or No.";
			public const string PropertyExist = "A property with this ID already exists.";
			/// <summary>
			/// {0} receives the list of rejected characters as a single text.
			/// </summary>
			public const string InvalidXMLValue = "The value cannot contain any of these characters: {0}";
			public const string InvalidUrnFormat = "The URN is not valid.";
			public const string CannotChangePropertyToAutonumber = "An existing property cannot be made an automatic number.";

			/// <summary>
			/// In CheckIn, CheckOut, Delete, Finalize and Open, {0} is the item and {1} follows
			/// "by". Exist, Expired and VersionChanged take only {0}.
			/// </summary>
			internal class Already
			{
				public const string CheckIn = "{0} is already checked in by {1}.";
				public const string CheckOut = "{0} is already checked out by {1}.";
				public const string Delete = "{0} is already deleted by {1}.";
				public const string Exist = "{0} already exists.";
				public const string Expired = "{0} has expired.";
				public const string Finalize = "{0} is already finalized by {1}.";
				public const string Open = "{0} is already open by {1}.";
				public const string VersionChanged = "The version of {0} has already changed.";
			}

			/// <summary>
			/// None of these texts takes arguments, so they are used as they stand.
			/// </summary>
			internal class IsNot
			{
				public const string Found = "The document was not found.";
				public const string InWorkspace = "The document is not in the workspace.";
				public const string NameExist = "The name does not exist.";
				public const string Open = "The document is not open.";
				public const string VersionFound = "The version was not found.";
			}

			internal class Unable
			{
				public const string AddVersion = "Unable to add the version.";
				public const string CancelFinalize = "Unable to cancel the finalization.";
				public const string Finalize = "Unable to finalize the document.";
			}

			internal class Status
			{
				/// <summary>
				/// The display name is lower-cased as a whole. A constant named CheckedOut would
				/// read "The document is checked out."
				/// </summary>
				public static string Get(eDocumentStatus status)
				{
					return "The document is " + eEnums.Get(status).ToLower() + ".";
				}
			}
		}

		internal class Descriptions
		{
			public const string AccessLevel = "Access level changed from {0} to {1}.";
			public const string AccessLevelActorAllowed = "Allowed access level {0}.";
			public const string AccessLevelActorDenied = "Denied access level {0}.";
			public const string AccessLevelActorRemove = "Removed from access level {0}.";
			public const string AccessLevelLevelChange = "Level changed to {0}.";
			public const string AccessLevelRemove = "Access level removed.";
			public const string AccessLevelUpdate = "Name: {0}, description: {1}.";
			public const string AccessLevelsActorRemove = "Removed from all access levels.";
			public const string AllUsers = "All users";
			public const string AuditFailed = "{0}: audit failure of {1}.";
			public const string AuditRemove = "{0}: audit removed for {1}.";
			public const string AuditSucceed = "{0}: audit success of {1}.";
			public const string AuditsRemove = "{0}: all audits removed.";
			/// <summary>
			/// Takes six arguments, {0} to {5}. OfflineCollaboration takes the same six, but puts
			/// the last one in parentheses instead of after "on".
			/// </summary>
			public const string Collaboration = "{0} by {1} on {2} from {3} to {4} on {5}.";
			public const string ExpiryDate = "Expiry date changed from {0} to {1}.";
			public const string ImportMetadata = "Metadata imported.";
			public const string InheritAudit = "Inherit audit changed from {0} to {1}.";
			public const string InheritPermission = "Inherit permission changed from {0} to {1}.";
			public const string NotAvailable = "N/A";
			public const string OfflineCollaboration = "{0} by {1} on {2} from {3} to {4} ({5}).";
			public const string PermissionAllowed = "{0}: allowed {1}.";
			public const string PermissionDenied = "{0}: denied {1}.";
			public const string PermissionRemove = "{0}: removed allowed {1}.";
			public const string PermissionRemoveDeny = "{0}: removed denied {1}.";
			public const string PermissionsRemove = "{0}: all permissions removed.";
			public const string Rename = "Renamed to {0}.";
			public const string RoleActorAllowed = "Allowed {0}.";
			public const string RoleActorDenied = "Denied {0}.";
			public const string RoleActorRemove = "Removed {0}.";
			public const string RoleActorRemoveDeny = "Removed denied {0}.";
			public const string RolesActorRemove = "All privileges removed.";
			/// <summary>
			/// Takes three arguments, and the first two are joined by a colon with no space.
			/// </summary>
			public const string SetPropertyValue = "Property {0}:{1} set to {2}.";
			public const string SetVersionComment = "Comment changed from {0} to {1}.";
			public const string TakeOwnership = "Owner changed from {0} to {1}.";
		}

		internal class Labels
		{
			public const string Unclassified = "Unclassified";
		}

		internal class LogHeaders
		{
			public const string ExtraLine = "-------------------------------------------------------------";
			/// <summary>
			/// Header columns are separated by a comma and a tab. UdpDumpFormat separates its
			/// values by a tab alone, so the dump lines up with its header by tab only.
			/// </summary>
			public const string General = "Time,\tAssembly,\tVersion";
			public const string Query = "Query";
			public const string Udp = "Instance,\tIP,\tVersion,\tDescription,\tUser,\tSID,\tStatus,\tWeb server type,\tWeb root,\tPort,\tProtocol,\tSeats,\tLicence root,\tProduct ID hash";
			public const string WebService = "Web service,\tMessage";
		}

		/// <summary>
		/// Display names of the enum constants: the constant name with its words spaced.
		/// </summary>
		internal class eEnums
		{
			public static string Get(eDocumentStatus value) { return Words(value.ToString()); }
			public static string Get(eAction value) { return Words(value.ToString()); }
			public static string Get(eAudit value) { return Words(value.ToString()); }
			public static string Get(ePermission value) { return Words(value.ToString()); }
			public static string Get(eGeneralPermission value) { return Words(value.ToString()); }
			public static string Get(ePrivilege value) { return Words(value.ToString()); }
			public static string Get(eSchemaType value) { return Words(value.ToString()); }
			public static string Get(eSchemaPropSpecType value) { return Words(value.ToString()); }
			public static string Get(eLogType value) { return Words(value.ToString()); }
			/// <summary>
			/// Only MsSql is tested, so every other member of eDatabaseType displays as "Oracle".
			/// </summary>
			public static string Get(eDatabaseType value)
			{
				return value == eDatabaseType.MsSql ? "Microsoft SQL Server" : "Oracle";
			}
			/// <summary>
			/// This gives the same text as Get(ePrivilege), because there is no separate
			/// description text.
			/// </summary>
			public static string GetDescription(ePrivilege value) { return Words(value.ToString()); }

			/// <summary>
			/// "ReadPermissions" gives "Read Permissions"; a flags list keeps its commas.
			/// </summary>
			private static string Words(string name)
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < name.Length; i++)
				{
					// A space goes only where a lower-case letter meets an upper-case one. "MsSql"
					// gives "Ms Sql", while runs of capitals or digits stay joined, as in
					// "SQLServer" or "Level2Read".
					if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
						sb.Append(' ');
					// An underscore becomes a space and does not count as lower case, so
					// "Read_Only" gives "Read Only" with a single space. In a flags list such as
					// "A, B", the space after the comma adds no second space.
					sb.Append(name[i] == '_' ? ' ' : name[i]);
				}
				return sb.ToString();
			}
		}
	}
}
