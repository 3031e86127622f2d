/*
 * Declares exception types that derive from LansaRelException, each passing a message and inner
 * exception to the base. Two are public; one is internal and cannot be named outside this
 * assembly.
 */
using System;
using System.Web.Services;

namespace LansaRel.API {
    #region Public Exceptions



    public class DocumentAlreadyOpenException : LansaRelException {

        /// <summary>
        /// The constructor is internal, so outside code can catch this type but cannot create it.
        /// </summary>
        internal DocumentAlreadyOpenException(string msg, Exception innerException) : base(msg, innerException) { }

    }

    public class AlreadyDoneException : LansaRelException {

        internal AlreadyDoneException(string msg, Exception innerException) : base(msg, innerException) { }

    }

    #endregion

    #region Internal Exceptions

    //these exceptions are not seen by the end user, they are used internally.

    internal class WebMethodNotFoundException : LansaRelException {

        /// <summary>
        /// The constructor is public, but the class is internal, so only this assembly can call it.
        /// </summary>
        public WebMethodNotFoundException(string msg, Exception innerException) : base(msg, innerException) { }
        
    }

    #endregion

}
