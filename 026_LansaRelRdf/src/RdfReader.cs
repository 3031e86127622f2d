/*
 * Abstract XmlReader that also reports RDF parse state: the document URI, and whether the current
 * position is a statement, with its subject, predicate and object.
 */
using System;
using System.Xml;

namespace LansaRel.Rdf
{
  /// <summary>
  /// RdfReader - abstract class to parse RDF
  /// </summary>
  abstract class RdfReader : XmlReader
  {
    public abstract string DocumentURI { get; }
    public abstract bool IsStatement { get; }
    public abstract Statement Statement { get; }
    public abstract int Subject { get; }
    public abstract string Predicate { get; }
    public abstract string Object { get; }
  }
}
