/*
 * Names the RDF syntax namespace and the local names of its elements and attributes, such as RDF,
 * Description and about, along with parseType values and container names. RDF.Xml writes the root,
 * Description and about through these constants.
 */
namespace LansaRel.Rdf
{
  /// <summary>
  /// RDF syntax
  /// 5.1.3 RDF/XML Examples
  /// </summary>
  public class RdfSyntax
  {
    /// <summary>
    /// Namespace of RDF/XML syntax; RDF.Xmp matches container member predicates by this value
    /// followed by '_'.
    /// </summary>
    public const string URI = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
    public const string RDF = "RDF";
    public const string Description = "Description";
    public const string ID = "ID";
    public const string About = "about";
    public const string AboutEach = "aboutEach";
    public const string AboutEachPrefix = "aboutEachPrefix";
    public const string BagID = "bagID";
    public const string Resource = "resource";
    public const string Type = "type";
    public const string Value = "value";
    public const string ParseType = "parseType";
    public const string ParseTypeLiteral = "Literal";
    public const string ParseTypeResource = "Resource";
    public const string Bag = "Bag";
    public const string Seq = "Seq";
    public const string Alt = "Alt";
    public const string Li = "li";
    public const string Subject = "subject";
    public const string Predicate = "predicate";
    public const string Object = "object";
  }
}
