using System;
using System.Collections.Generic;
using System.IO;

namespace LansaRel.Publishing.Core
{
    /// <summary>
    /// Store's a single file's information.
    /// </summary>
    [Serializable()]
    public class PublishDocument
    {
        /// <summary>
        /// Published document's Id.
        /// </summary>
        public int ID;
        /// <summary>
        /// LansaRel document Id.
        /// </summary>
        public int DocID;
        /// <summary>
        /// Document name (i.e. filename.txt).
        /// </summary>
        public string Name;
        /// <summary>
        /// File size in bytes.
        /// </summary>
        public long Size;
        /// <summary>
        /// Stream of the content.
        /// <remarks>Might NOT be populated.</remarks>
        /// </summary>
        public Stream Content;
        /// <summary>
        /// Document metadata that describes the file.
        /// </summary>
        public string Metadata;
        /// <summary>
        /// Document access privledges for everyone.
        /// </summary>
        public ExternalUserAccess EveryoneAccess = new ExternalUserAccess();
        /// <summary>
        /// List of external users authorized to access this document.
        /// </summary>
        public List<ExternalUserAccess> ExternalUserAccesses = new List<ExternalUserAccess>();

        /// <summary>
        /// Parameterless constructor available for serlization.
        /// </summary>
        public PublishDocument()
        { }

        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        /// <param name="docID">LansaRel document Id.</param>
        /// <param name="name">Document name.</param>
        /// <param name="size">Document size in bytes.</param>
        public PublishDocument(int docID, string name, long size)
        {
            // ID is not set here and stays 0, as do EveryoneAccess and ExternalUserAccesses, which
            // keep their field defaults.
            DocID = docID;
            Name = name;
            // Size is stored as given and is not checked against Content, which may be null when
            // the stream is not populated.
            Size = size;
        }
    }

    /// <summary>
    /// Stores the Permission level for a single file for a particular external user.
    /// </summary>
    [Serializable()]
    public struct ExternalUserAccess
    {
        /// <summary>
        /// External User Id.
        /// </summary>
        public int EUID;
        /// <summary>
        /// User's access level.
        /// </summary>
        public int Permission;
        /// <summary>
        /// Comment supplied by LansaRel user describing the permission level.
        /// </summary>
        public string Comment;

        /// <summary>
        /// Construct without a permission or comment.
        /// </summary>
        /// <param name="id">External User Id.</param>
        public ExternalUserAccess(int id)
        {
            // Permission and Comment are set explicitly because a struct constructor must assign
            // every field before it returns.
            EUID = id;
            Permission = 0;
            Comment = null;
        }

        /// <summary>
        /// Constructor that takes a permission, comment, and ExternalUser Id.
        /// </summary>
        /// <param name="id">External User Id</param>
        /// <param name="permission">Permission level.</param>
        /// <param name="comment">Additional text comment.</param>
        public ExternalUserAccess(int id, int permission, string comment)
        {
            // The permission is stored as given; no range is checked here, so any int, including
            // negative values, is accepted.
            EUID = id;
            Permission = permission;
            Comment = comment;
        }

        /// <summary>
        /// Constructor that takes a permission and comment.
        /// </summary>
        /// <param name="permission">Permission level.</param>
        /// <param name="comment">Additional text comment.</param>
        public ExternalUserAccess(int permission, string comment)
        {
            // EUID is left at 0, so this value is not tied to any particular external user;
            // EveryoneAccess is the place such an entry fits.
            EUID = 0;
            Permission = permission;
            Comment = comment;
        }
    }
}
