/*
 * Groups fixed identifiers for the built-in schemas as nested classes of constants, one class per
 * schema under Constants.Schemas. Each schema class holds its ID and its URN namespace. Most also
 * hold bare property names, and most of those have a matching Prdt constant that joins the URN and
 * the property name into a full predicate string. Because every value is const, it is compiled
 * into the calling code, so changing one means rebuilding the callers.
 */
namespace LansaRel.API
{
  /// <summary>
  /// Holds no state; it serves only as the outer container for the nested schema constant classes.
  /// </summary>
  public class Constants
  {
    public Constants()
    {
    }

    /// <summary>
    /// Constants defined for the system.
    /// </summary>
    public class Schemas
    {
      /// <summary>
      /// Empty public constructor; the class is used only for the nested types it declares.
      /// </summary>
      public Schemas()
      {
      }

      /// <summary>
      /// Constants for the schema "EDMS".
      /// </summary>
      public class EDMS
      {
        /// <summary>
        /// Short identifier of the schema, kept separate from its URN below.
        /// </summary>
        public const string ID = "EDMS";

        /// <summary>
        /// Namespace prefix ending in '#'. Each Prdt constant in this class is this value with the
        /// property name appended, so StatusPrdt equals URN followed by Status.
        /// </summary>
        public const string URN = "http://www.lansarel.com/schemas/EDMS#";

        public const string Status = "Status";

        public const string Deleted = "Deleted";

        public const string VersionCount = "VersionCount";

        public const string Path = "Path";

        public const string Template = "Template";

        public const string LastVersion = "LastVersion";

        public const string LastEditedBy = "LastEditedBy";

        public const string ExpiryDate = "ExpiryDate";

        public const string AccessLevel = "AccessLevel";

        public const string StatusPrdt = URN + "Status";

        public const string DeletedPrdt = URN + "Deleted";

        public const string VersionCountPrdt = URN + "VersionCount";

        public const string PathPrdt = URN + "Path";

        public const string TemplatePrdt = URN + "Template";

        public const string LastVersionPrdt = URN + "LastVersion";

        public const string LastEditedByPrdt = URN + "LastEditedBy";

        public const string ExpiryDatePrdt = URN + "ExpiryDate";

        public const string AccessLevelPrdt = URN + "AccessLevel";

        /// <summary>
        /// CountPrdt has no matching bare-name constant in this class, unlike the other Prdt
        /// entries.
        /// </summary>
        public const string CountPrdt = URN + "Count";

        public EDMS()
        {
        }
      }

      /// <summary>
      /// Constants for the schema "File".
      /// </summary>
      public class File
      {
        public const string ID = "File";

        /// <summary>
        /// Follows the same URN-plus-name pattern as EDMS, so NamePrdt is this URN followed by
        /// Name.
        /// </summary>
        public const string URN = "http://www.lansarel.com/schemas/File#";

        public const string Name = "Name";

        public const string Extension = "Extension";

        public const string Size = "Size";

        public const string CreationTime = "CreationTime";

        public const string LastWriteTime = "LastWriteTime";

        public const string LastAccessTime = "LastAccessTime";

        public const string NamePrdt = URN + "Name";

        public const string ExtensionPrdt = URN + "Extension";

        public const string SizePrdt = URN + "Size";

        public const string CreationTimePrdt = URN + "CreationTime";

        public const string LastWriteTimePrdt = URN + "LastWriteTime";

        public const string LastAccessTimePrdt = URN + "LastAccessTime";

        public File()
        {
        }
      }

      /// <summary>
      /// Constants for the schema "Activity".
      /// </summary>
      public class Activity
      {
        public const string ID = "Activity";

        public const string URN = "http://www.lansarel.com/schemas/Activity#";

        /// <summary>
        /// Several Activity constants differ from their C# member names: Action holds ActionID,
        /// DocID holds DID and Name holds DocName. Use the constant's value, not the member name,
        /// as the actual string.
        /// </summary>
        public const string Action = "ActionID";

        public const string IsActive = "IsActive";

        public const string DocID = "DID";

        public const string Name = "DocName";

        public const string Extension = "DocExtension";

        public const string Size = "DocSize";

        public const string Version = "DocVersion";

        public const string ReciverPeerName = "ReciverPeerName";

        public const string SourcePeerName = "SourcePeerName";

        public const string ActTime = "ActTime";

        public const string Comment = "Comment";

        public const string ActorName = "ActorName";

        public const string ReciverActorName = "ReciverActorName";

        public const string DeAction = "DeActionID";

        public const string DeActTime = "DeActTime";

        /// <summary>
        /// The Prdt values reuse the mapped strings, so ActionPrdt ends in ActionID, not Action.
        /// </summary>
        public const string ActionPrdt = URN + "ActionID";

        public const string IsActivePrdt = URN + "IsActive";

        public const string DocIDPrdt = URN + "DID";

        public const string NamePrdt = URN + "DocName";

        public const string ExtensionPrdt = URN + "DocExtension";

        public const string SizePrdt = URN + "DocSize";

        public const string VersionPrdt = URN + "DocVersion";

        public const string ReciverPeerNamePrdt = URN + "ReciverPeerName";

        public const string SourcePeerNamePrdt = URN + "SourcePeerName";

        public const string ActTimePrdt = URN + "ActTime";

        public const string CommentPrdt = URN + "Comment";

        public const string ActorNamePrdt = URN + "ActorName";

        public const string ReciverActorNamePrdt = URN + "ReciverActorName";

        public const string DeActionPrdt = URN + "DeActionID";

        public const string DeActTimePrdt = URN + "DeActTime";

        public Activity()
        {
        }
      }

      /// <summary>
      /// Constants for the schema "Common".
      /// </summary>
      public class Common
      {
        /// <summary>
        /// Common defines only an ID and a URN, with no property constants.
        /// </summary>
        public const string ID = "Common";

        public const string URN = "http://www.lansarel.com/schemas/Common#";

        public Common()
        {
        }
      }
    }
  }
}
