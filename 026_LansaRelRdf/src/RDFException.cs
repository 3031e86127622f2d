using System;

namespace LansaRel.Rdf
{
  /// <summary>
  /// Represents errors that occur during application execution of RDF operations.
  /// </summary>
  public class RDFException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the RDFException class with a specified error message.
    /// </summary>
    /// <param name="msg">The message that describes the error. </param>
    internal RDFException(string msg)
      : base(msg)
    {
    }
  }
}
