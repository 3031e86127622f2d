namespace LansaRel.Publishing.Core
{
    /// <summary>
    /// The publishing texts (English).
    /// </summary>
    internal class Resource
    {
        /// <summary>
        /// These texts are fixed in code and read from no file, unlike the Outlook add-in's texts.
        /// </summary>
        internal static string ConnectionStringError { get { return "The connection string 'PublishingConnectionString' is missing from the configuration file."; } }
        internal static string Everyone { get { return "Everyone"; } }
        internal static string ForView { get { return "for view"; } }
        internal static string ForReview { get { return "for review"; } }
        internal static string ForViewAndFinalize { get { return "for view and finalize"; } }
        internal static string ForReviewAndFinalize { get { return "for review and finalize"; } }
        /// <summary>
        /// Takes three placeholders, while the republish text below takes two. string.Format throws
        /// when fewer arguments than that are passed.
        /// </summary>
        internal static string EmailDescription { get { return "{0} of {1} has published documents to you {2}."; } }
        internal static string EmailRepublishDescription { get { return "{0} of {1} has republished documents to you."; } }
        internal static string URL { get { return "URL"; } }
        internal static string Username { get { return "Username"; } }
        internal static string Password { get { return "Password"; } }
        internal static string LansaRelPublishing { get { return "LansaRel Publishing"; } }
        internal static string PublishingMailSubject { get { return "Published documents: {0}"; } }
        internal static string RepublishingMailSubject { get { return "Republished documents: {0}"; } }
    }
}
