using System;

namespace LansaRel.Rdf
{
  /// <summary>
  /// Splits a predicate URI into its namespace and its resource name, after the last '#' or '/'.
  /// </summary>
  public class Util
  {
    /// <summary>
    /// The namespace part, up to and including the last '#' or '/'; "" when there is none.
    /// </summary>
    public static string GetNamespace(string uri)
    {
      return uri.Substring(0, uri.LastIndexOfAny(new char[] { '#', '/' }) + 1);
    }

    /// <summary>
    /// The name after the last '#' or '/'; the whole text when there is none.
    /// </summary>
    public static string GetResourceName(string uri)
    {
      return uri.Substring(uri.LastIndexOfAny(new char[] { '#', '/' }) + 1);
    }
  }
}
