using System;

namespace LansaRel.Publishing.Core
{
    /// <summary>
    /// Represents an external user (eg. Customer) who can access a <see cref="PublishList" />.
    /// </summary>
    [Serializable()]
    public class ExternalUser
    {
        /// <summary>
        /// External user Id
        /// </summary>
        public int ID;
        /// <summary>
        /// External user's email address. Used for login
        /// </summary>
        public string Email;
        /// <summary>
        /// Hashed and salted external user's password.
        /// </summary>
        public string Password;
        /// <summary>
        /// The last date the user viewed the publish list.
        /// </summary>
        public DateTime? ViewDate;

        /// <summary>
        /// Parameterless constructor needed for serialization
        /// </summary>
        public ExternalUser()
        { }


        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="email">User's email address</param>
        /// <param name="password">Hashed and salted user's password.</param>
        public ExternalUser(int id, string email, string password)
        {
            // ViewDate is not set here and stays null, meaning the user has no recorded view of
            // the publish list.
            ID = id;
            Email = email;
            // The password is stored exactly as passed; this class does no hashing or salting
            // itself, so the caller must supply an already hashed and salted value.
            Password = password;
        }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="email">User's email address</param>
        /// <param name="password">Hashed and salted user's password.</param>
        /// <param name="viewDate">Last date the content was viewed.</param>
        public ExternalUser(int id, string email, string password, DateTime? viewDate)
        {
            // A null viewDate has the same result as the three-argument constructor, leaving no
            // recorded view.
            ID = id;
            Email = email;
            Password = password;
            ViewDate = viewDate;
        }
    }
}
