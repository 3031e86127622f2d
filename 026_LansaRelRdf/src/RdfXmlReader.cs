using System;
using System.Collections;
using System.Xml;

namespace LansaRel.Rdf
{
  /// <summary>
  /// RdfXmlReader - reads the statements of an RDF/XML document (the rdf:RDF element, found at any
  /// depth, so an XMP packet's x:xmpmeta wrapper is passed over).
  /// Subjects are integers: rdf:about or rdf:ID when it holds one, otherwise a negative number of
  /// a blank node. A property whose value is a node (a nested node element, parseType="Resource"
  /// or property attributes) has the object "http://edms_resource/" plus that node's subject,
  /// and that node's statements follow at once; rdf:li becomes rdf:_1, rdf:_2, ...
  /// The XmlReader members are those of the underlying reader.
  /// </summary>
  class RdfXmlReader : RdfReader
  {
    const string Resource = "http://edms_resource/";

    XmlReader reader;
    Queue statements;
    Statement current;
    int blank;

    public RdfXmlReader(XmlReader reader)
    {
      this.reader = reader;
    }

    #region RdfReader
    public override string DocumentURI { get { return reader.BaseURI; } }
    public override bool IsStatement { get { return current != null; } }
    public override Statement Statement
    {
      get
      {
        if (current == null)
          throw new RDFException(RC.Messages.CurrentIsNull);
        return current;
      }
    }
    public override int Subject { get { return Statement.Subject; } }
    public override string Predicate { get { return Statement.Predicate; } }
    public override string Object { get { return Statement.Object; } }

    /// <summary>
    /// Moves to the next statement; false after the last one.
    /// </summary>
    public override bool Read()
    {
      if (statements == null)
      {
        statements = new Queue();
        while (reader.Read())
          if (reader.NodeType == XmlNodeType.Element && IsRdf(RdfSyntax.RDF))
            ReadNodes();
      }
      current = statements.Count > 0 ? (Statement)statements.Dequeue() : null;
      return current != null;
    }

    /// <summary>
    /// True while a statement is current, false once reading has ended.
    /// </summary>
    public override bool CanResolveEntity { get { return current != null; } }
    #endregion

    #region RDF/XML
    bool IsRdf(string name)
    {
      return reader.NamespaceURI == RdfSyntax.URI && reader.LocalName == name;
    }

    void Add(int subject, string predicate, string obj)
    {
      statements.Enqueue(new Statement(subject, predicate, obj));
    }

    /// <summary>
    /// The node elements inside rdf:RDF.
    /// </summary>
    void ReadNodes()
    {
      if (reader.IsEmptyElement)
        return;
      while (reader.Read() && reader.NodeType != XmlNodeType.EndElement)
        if (reader.NodeType == XmlNodeType.Element)
          ReadNodeBody(NodeSubject());
    }

    /// <summary>
    /// The subject of the node element the reader is on.
    /// </summary>
    int NodeSubject()
    {
      string about = reader.GetAttribute(RdfSyntax.About, RdfSyntax.URI);
      string id = reader.GetAttribute(RdfSyntax.ID, RdfSyntax.URI);
      if (about != null && id != null)
        throw new RDFException(RC.Messages.TooManyIdentifiers);

      int subject;
      if (id != null)
      {
        if (!int.TryParse(id, out subject))
          throw new RDFException(string.Format(RC.Messages.BadIDAttribute, id));
        return subject;
      }
      if (about != null && int.TryParse(about, out subject))
        return subject;
      return --blank;
    }

    /// <summary>
    /// Property attributes, then property elements, of the node element the reader is on.
    /// </summary>
    void ReadNodeBody(int subject)
    {
      foreach (string[] attribute in PropertyAttributes())
        Add(subject, attribute[0], attribute[1]);
      if (reader.IsEmptyElement)
        return;

      int li = 0;
      while (reader.Read() && reader.NodeType != XmlNodeType.EndElement)
        if (reader.NodeType == XmlNodeType.Element)
          ReadProperty(subject, ref li);
    }

    /// <summary>
    /// Predicate and value of each attribute of the current element outside the rdf, xml and
    /// xmlns namespaces.
    /// </summary>
    ArrayList PropertyAttributes()
    {
      ArrayList attributes = new ArrayList();
      for (bool more = reader.MoveToFirstAttribute(); more; more = reader.MoveToNextAttribute())
      {
        if (IsRdf(RdfSyntax.Li))
          throw new RDFException(RC.Messages.BadMemberAttribute);
        if (reader.NamespaceURI == RdfSyntax.URI || reader.NamespaceURI == "http://www.w3.org/2000/xmlns/"
          || reader.NamespaceURI == "http://www.w3.org/XML/1998/namespace" || reader.NamespaceURI == "")
          continue;
        attributes.Add(new string[] { reader.NamespaceURI + reader.LocalName, reader.Value });
      }
      reader.MoveToElement();
      return attributes;
    }

    /// <summary>
    /// The property element the reader is on; leaves the reader on its end.
    /// </summary>
    void ReadProperty(int subject, ref int li)
    {
      string predicate = IsRdf(RdfSyntax.Li) ? RdfSyntax.URI + "_" + ++li : reader.NamespaceURI + reader.LocalName;
      string resource = reader.GetAttribute(RdfSyntax.Resource, RdfSyntax.URI);
      string parseType = reader.GetAttribute(RdfSyntax.ParseType, RdfSyntax.URI);
      int depth = reader.Depth;
      int node;

      if (parseType == RdfSyntax.ParseTypeLiteral)
      {
        XmlReader literal = reader.ReadSubtree();
        literal.Read();
        Add(subject, predicate, literal.ReadInnerXml());
        literal.Close();
      }
      else if (resource != null)
      {
        Add(subject, predicate, resource);
        if (!reader.IsEmptyElement)
          while (reader.Read() && reader.Depth > depth) ;
      }
      else if (parseType == RdfSyntax.ParseTypeResource)
      {
        Add(subject, predicate, Resource + (node = --blank));
        ReadNodeBody(node);
      }
      else if (reader.IsEmptyElement)
      {
        // Property attributes on an empty property element describe a blank node.
        ArrayList attributes = PropertyAttributes();
        if (attributes.Count == 0)
          Add(subject, predicate, "");
        else
        {
          Add(subject, predicate, Resource + (node = --blank));
          foreach (string[] attribute in attributes)
            Add(node, attribute[0], attribute[1]);
        }
      }
      else
      {
        string text = "";
        bool nested = false;
        while (reader.Read() && reader.NodeType != XmlNodeType.EndElement)
        {
          if (reader.NodeType == XmlNodeType.Element)
          {
            nested = true;
            node = NodeSubject();
            Add(subject, predicate, Resource + node);
            ReadNodeBody(node);
          }
          else if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA
            || reader.NodeType == XmlNodeType.Whitespace || reader.NodeType == XmlNodeType.SignificantWhitespace)
            text += reader.Value;
        }
        if (!nested)
          Add(subject, predicate, text);
      }
    }
    #endregion

    #region XmlReader
    public override int AttributeCount { get { return reader.AttributeCount; } }
    public override string BaseURI { get { return reader.BaseURI; } }
    public override int Depth { get { return reader.Depth; } }
    public override bool EOF { get { return reader.EOF; } }
    public override bool IsEmptyElement { get { return reader.IsEmptyElement; } }
    public override string LocalName { get { return reader.LocalName; } }
    public override string NamespaceURI { get { return reader.NamespaceURI; } }
    public override XmlNameTable NameTable { get { return reader.NameTable; } }
    public override XmlNodeType NodeType { get { return reader.NodeType; } }
    public override string Prefix { get { return reader.Prefix; } }
    public override ReadState ReadState { get { return reader.ReadState; } }
    public override string Value { get { return reader.Value; } }
    public override string GetAttribute(int i) { return reader.GetAttribute(i); }
    public override string GetAttribute(string name) { return reader.GetAttribute(name); }
    public override string GetAttribute(string name, string namespaceURI) { return reader.GetAttribute(name, namespaceURI); }
    public override string LookupNamespace(string prefix) { return reader.LookupNamespace(prefix); }
    public override bool MoveToAttribute(string name) { return reader.MoveToAttribute(name); }
    public override bool MoveToAttribute(string name, string ns) { return reader.MoveToAttribute(name, ns); }
    public override bool MoveToElement() { return reader.MoveToElement(); }
    public override bool MoveToFirstAttribute() { return reader.MoveToFirstAttribute(); }
    public override bool MoveToNextAttribute() { return reader.MoveToNextAttribute(); }
    public override bool ReadAttributeValue() { return reader.ReadAttributeValue(); }
    public override void ResolveEntity() { reader.ResolveEntity(); }
    #endregion
  }
}
