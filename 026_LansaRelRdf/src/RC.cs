using System;
using System.IO;
using System.Xml;
using System.Reflection;

namespace LansaRel.Rdf
{
  /// <summary>
  /// RDF resources.
  /// </summary>
  internal class RC
  {
    public const string Null = "null";

    /// <summary>
    /// Cached after the first successful load; stays null if loading failed, so every later call
    /// retries the file and then throws.
    /// </summary>
    static XmlNode messageRow;

    static void load()
    {
      if (messageRow == null)
      {
        try
        {
          // CodeBase is a file URI; stripping the scheme gives a path, and going up two directory
          // levels puts the Config folder beside the assembly's parent directory.
          string dir = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase.Replace("file:///", ""))) + @"\";
          XmlDocument xdoc = new XmlDocument();
          xdoc.Load(dir + @"Config\LansaRel.Core.xml");

          XmlNode root = xdoc["Root"];
          messageRow = root["Messages"];
        }
        catch { }
      }
    }

    /// <summary>
    /// Returns the inner text of the child of Messages named Key.
    /// </summary>
    public static string GetMessage(string Key)
    {
      load();
      // Throws when the config could not be read or the key is absent; each message property
      // catches this and falls back to its built-in English text.
      return messageRow[Key].InnerText;
    }

    /// <summary>
    /// Messages resources.
    /// </summary>
    internal class Messages
    {
      /// <summary>
      /// Looks up a localized string similar to "Current is Null".
      /// </summary>
      public static string CurrentIsNull
      {
        get
        {
          try { return RC.GetMessage("CurrentIsNull"); }
          catch { return "Current is Null"; }
        }
      }
      /// <summary>
      /// Looks up a localized string similar to "Too many identifiers".
      /// </summary>
      public static string TooManyIdentifiers
      {
        get
        {
          try { return RC.GetMessage("TooManyIdentifiers"); }
          catch { return "Too many identifiers"; }
        }
      }
      /// <summary>
      /// Looks up a localized string similar to "Invalid ID attribute: {0}".
      /// </summary>
      public static string BadIDAttribute
      {
        get
        {
          try { return RC.GetMessage("BadIDAttribute"); }
          catch { return "Invalid ID attribute: {0}"; }
        }
      }
      /// <summary>
      /// Looks up a localized string similar to "Invalid member attribute".
      /// </summary>
      public static string BadMemberAttribute
      {
        get
        {
          try { return RC.GetMessage("BadMemberAttribute"); }
          catch { return "Invalid member attribute"; }
        }
      }
      /// <summary>
      /// Looks up a localized string similar to "Elements stack not empty".
      /// </summary>
      public static string ElementsStackNotEmpty
      {
        get
        {
          try { return RC.GetMessage("ElementsStackNotEmpty"); }
          catch { return "Elements stack not empty"; }
        }
      }
    }
  }
}
