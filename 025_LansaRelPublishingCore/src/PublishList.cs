using System;
using System.Collections.Generic;

namespace LansaRel.Publishing.Core
{
    /// <summary>
    /// Publish List holds all information regarding a single publish list.
    /// </summary>
    [Serializable()]
    public class PublishList
    {
        /// <summary>
        /// The publish list Id.
        /// </summary>
        public int ID;
        /// <summary>
        /// The publish list name.
        /// </summary>
        public string Name;
        /// <summary>
        /// The LansaRel server where the files exist.
        /// </summary>
        public string FSServer;
        /// <summary>
        /// The LansaRel username that published the content.
        /// </summary>
        public string FSUser;
        /// <summary>
        /// Tells if the URL is password protected (true) or not (false).
        /// </summary>
        public bool IsSecure;
        /// <summary>
        /// The URL where the files can be accessed through. 
        /// </summary>
        public string Url;
        /// <summary>
        /// Date the publish list was published.
        /// </summary>
        public DateTime PublishDate;

        /// <summary>
        /// Users who can view items in this Publish List.
        /// </summary>
        public ExternalUser EveryoneUser = new ExternalUser();

        /// <summary>
        /// Exernal Users who can view items in thei Publish List.
        /// </summary>
        public List<ExternalUser> ExternalUsers = new List<ExternalUser>();

        /// <summary>
        /// Contains the Documents and metadata of the shared list.
        /// </summary>
        public List<PublishDocument> Documents = new List<PublishDocument>();

        /// <summary>
        /// Constructor
        /// </summary>
        public PublishList()
        { }
    }
}
