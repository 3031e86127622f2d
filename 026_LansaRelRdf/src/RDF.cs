/*
 * Stores RDF triples in a DataTable with one row per subject and one column per predicate, so each
 * cell holds the object of one statement. Column 0 and the empty predicate at index 0 hold the
 * integer subject id, which keeps predicate index i equal to column i. A hashtable maps each
 * subject id to its row position. SetStatement creates columns and rows as needed, and GetObject
 * or GetStatements read them back. The Xml property writes and parses RDF/XML through an
 * RdfXmlReader, while the write-only Xmp property loads XMP metadata into subject 0 under remapped
 * namespaces.
 */
using System;
using System.Xml;
using System.Data;
using System.IO;
using System.Text;
using System.Collections;

namespace LansaRel.Rdf
{
  /// <summary>
  /// One triple: an integer subject id, a predicate written as namespace plus resource name, and
  /// the object kept as a string.
  /// </summary>
  public class Statement
  {
    public int Subject;
    public string Predicate;
    public string Object;

    public Statement(int subject, string predicate, string obj)
    {
      Subject = subject;
      Predicate = predicate;
      Object = obj;
    }
  }

  public class RDF
  {
    /// <summary>
    /// One row per subject and one column per predicate; column 0 holds the subject id.
    /// </summary>
    DataTable dataTable;
    /// <summary>
    /// Maps a subject id to its row index in dataTable; AcceptChanges rebuilds it because
    /// committing deletions shifts later rows.
    /// </summary>
    Hashtable subjectsHash;
    /// <summary>
    /// Predicate names in column order; entry 0 is the empty string paired with the subject-id
    /// column.
    /// </summary>
    ArrayList predicates;

    public DataTable DataTable { get { return dataTable; } }
    /// <summary>
    /// A new list of subject ids in hashtable order, not row order.
    /// </summary>
    public ArrayList Subjects { get { return new ArrayList(subjectsHash.Keys); } }
    public ArrayList Predicates { get { return predicates; } }

    /// <summary>
    /// Distinct non-empty predicate namespaces in first-seen order, used for the xmlns declarations
    /// when writing Xml.
    /// </summary>
    ArrayList Namespaces
    {
      get
      {
        ArrayList list = new ArrayList();
        string ns;
        foreach (string pred in predicates)
        {
          ns = Util.GetNamespace(pred);
          if (ns != "" && !list.Contains(ns))
            list.Add(ns);
        }

        return list;
      }
    }

    #region Constructors
    /// <summary>
    /// Starts with the placeholder predicate "" and a matching int column, so predicate index i
    /// always addresses column i.
    /// </summary>
    public RDF()
    {
      dataTable = new DataTable();
      subjectsHash = new Hashtable();
      predicates = new ArrayList();
      predicates.Add("");
      dataTable.Columns.Add("", typeof(int));
    }

    public RDF(string xml)
      : this()
    {
      Xml = xml;
    }

    /// <summary>
    /// Wraps an existing table: columns after the first are renamed to the given predicates, so the
    /// table needs at least predicates.Count columns, and the hash is rebuilt from column 0 of each
    /// row in order.
    /// </summary>
    public RDF(DataTable dataTable, ArrayList predicates)
      : this()
    {
      this.dataTable = dataTable;
      this.predicates = predicates;

      for (int i = 1; i < predicates.Count; i++)
        this.dataTable.Columns[i].ColumnName = predicates[i].ToString();

      int idx = 0;
      foreach (DataRow dataRow in dataTable.Rows)
        subjectsHash[Convert.ToInt32(dataRow[0])] = idx++;
    }
    #endregion

    /// <summary>
    /// Commits pending changes, which removes rows that RemoveStatements marked deleted, then
    /// reindexes every remaining subject; after deleting row 1 of three, the subject that was at
    /// row 2 maps to 1.
    /// </summary>
    public void AcceptChanges()
    {
      dataTable.AcceptChanges();

      int idx = 0;
      foreach (DataRow dataRow in dataTable.Rows)
        subjectsHash[Convert.ToInt32(dataRow[0])] = idx++;
    }

    /// <summary>
    /// Linear, case-insensitive search that returns -1 when the predicate is unknown; "" matches
    /// the placeholder at index 0.
    /// </summary>
    public int GetPredicateIdx(string predicate)
    {
      int i = -1;
      foreach (string pred in predicates)
      {
        i++;

        if (string.Compare(pred, predicate, true) == 0)
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Lets a handler choose the column type for a new predicate; the type stays string when no
    /// handler is attached.
    /// </summary>
    public delegate void AddingPredicate(object sender, string predicate, out Type type);
    AddingPredicate onAddingPredicate;
    public event AddingPredicate OnAddingPredicate
    {
      // Synchronized accessors lock the instance while the handler list changes.
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add
      {
        onAddingPredicate += value;
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove
      {
        onAddingPredicate -= value;
      }
    }

    /// <summary>
    /// Returns the existing index when the predicate is already known, ignoring case. Otherwise it
    /// appends the predicate with double quotes removed and adds a column typed by
    /// OnAddingPredicate; the list position it returns matches the new column.
    /// </summary>
    public int AddPredicate(string predicate)
    {
      int predicateIdx = GetPredicateIdx(predicate);
      if (predicateIdx == -1)
      {
        predicateIdx = predicates.Add(predicate.Replace("\"", ""));

        Type type = typeof(string);
        if (onAddingPredicate != null)
          onAddingPredicate(this, predicate, out type);

        dataTable.Columns.Add(predicate, type);
      }
      return predicateIdx;
    }

    public string GetObject(int subject, string predicate)
    {
      return GetObject(subject, GetPredicateIdx(predicate));
    }

    /// <summary>
    /// Returns "" for an unknown predicate or subject, for index 0 (the subject column) and for an
    /// index past the last column; a DBNull cell also gives "" through ToString.
    /// </summary>
    public string GetObject(int subject, int predicateIdx)
    {
      if (predicateIdx != -1)
      {
        DataRow dataRow = GetObjects(subject);
        if (dataRow != null && predicateIdx > 0 && predicateIdx < dataTable.Columns.Count)
          return dataRow[predicateIdx].ToString();
      }
      return "";
    }

    /// <summary>
    /// Finds the subject's row through the hash; returns null when the subject is absent or its
    /// stored index is past the end.
    /// </summary>
    public DataRow GetObjects(int subject)
    {
      object idx = subjectsHash[subject];
      if (idx != null && (int)idx < dataTable.Rows.Count)
        return dataTable.Rows[(int)idx];
      else
        return null;
    }

    /// <summary>
    /// Builds one Statement for each predicate after the placeholder, reading each value through
    /// GetObject.
    /// </summary>
    public ArrayList GetStatements(int subject)
    {
      ArrayList statements = new ArrayList();
      for (int i = 1; i < predicates.Count; i++)
      {
        string obj = GetObject(subject, i);
        if (obj != null)
          statements.Add(new Statement(subject, predicates[i] as string, obj));
      }
      return statements;
    }

    public void SetStatement(Statement statement)
    {
      SetStatement(statement.Subject, statement.Predicate, statement.Object);
    }

    public void SetStatement(int subject, string predicate, string obj)
    {
      SetStatement(subject, AddPredicate(predicate), obj);
    }

    /// <summary>
    /// On first use of a subject, adds a row, writes the id into column 0 and records the row's
    /// position. If a value can't be assigned, for example because it won't convert to a typed
    /// column, the exception is swallowed and the cell keeps its old value.
    /// </summary>
    public void SetStatement(int subject, int predicateIdx, string obj)
    {
      DataRow dataRow = GetObjects(subject);
      if (dataRow == null)
      {
        dataTable.Rows.Add(dataRow = dataTable.NewRow());
        dataRow[0] = subject;
        // index of row
        subjectsHash[subject] = dataTable.Rows.Count - 1;
      }
      try
      {
        dataRow[predicateIdx] = obj;
      }
      catch { }
    }

    public void RemoveStatement(Statement statement)
    {
      RemoveStatement(statement.Subject, statement.Predicate);
    }

    public void RemoveStatement(int subject, string predicate)
    {
      RemoveStatement(subject, GetPredicateIdx(predicate));
    }

    /// <summary>
    /// Clears one cell; unknown subjects and index 0 are ignored.
    /// </summary>
    public void RemoveStatement(int subject, int predicateIdx)
    {
      DataRow dataRow = GetObjects(subject);
      if (dataRow != null && predicateIdx > 0 && predicateIdx < dataTable.Columns.Count)
        dataRow[predicateIdx] = null;
    }

    /// <summary>
    /// Marks the subject's row deleted and drops the subject from the hash; the row stays in the
    /// table until AcceptChanges reindexes. An unknown subject throws when its null hash entry is
    /// unboxed.
    /// </summary>
    public void RemoveStatements(int subject)
    {
      int idx = (int)subjectsHash[subject];
      subjectsHash.Remove(subject);

      dataTable.Rows[idx].Delete();
    }

    /// <summary>
    /// Copies every non-null cell of another RDF into this one. With newSubject -1 each row keeps
    /// its own subject id; otherwise all rows fold onto newSubject, and later rows overwrite
    /// earlier ones for the same predicate. Predicates are registered first so their columns exist
    /// before values are set.
    /// </summary>
    public void Merge(int newSubject, RDF rdf)
    {
      if (rdf != null)
      {
        foreach (string pred in rdf.Predicates)
          AddPredicate(pred);

        // In this case the other instance's table, hash and predicate list are adopted by
        // reference instead of being copied cell by cell.
        if (newSubject == -1 && dataTable.Columns.Count == 0)
        {
          dataTable = rdf.dataTable;
          subjectsHash = rdf.subjectsHash;
          predicates = rdf.predicates;
          return;
        }

        DataRow dataRow;
        int subject, col;
        for (int i = 0; i < rdf.dataTable.Rows.Count; i++)
        {
          dataRow = rdf.dataTable.Rows[i];
          subject = newSubject == -1 ? (int)dataRow[0] : newSubject;
          for (col = 1; col < rdf.dataTable.Columns.Count; col++)
            if (dataRow[col] != null && dataRow[col] != DBNull.Value)
              SetStatement(subject, rdf.predicates[col] as string, dataRow[col].ToString());
        }
      }
    }

    /// <summary>
    /// RDF/XML format
    /// </summary>
    public string Xml
    {
      get
      {
        // An empty table still produces a valid, empty rdf:RDF element.
        if (dataTable.Rows.Count == 0)
          return "<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\"></rdf:RDF>";

        StringBuilder sb = new StringBuilder();
        using (StringWriter sw = new StringWriter(sb))
        {
          XmlTextWriter w = new XmlTextWriter(sw);
          w.Formatting = Formatting.Indented;

          w.WriteStartElement("rdf", RdfSyntax.RDF, RdfSyntax.URI);

          int i = 0;
          string res;
          // Namespaces without '#' get generated prefixes NS0, NS1 and so on; others get
          // Util.GetResourceName of the namespace with its trailing '#' trimmed. The RDF namespace
          // is skipped because the root element already declares it.
          foreach (string ns in Namespaces)
          {
            if (ns.IndexOf('#') == -1)
              res = "NS" + i++;
            else
              res = Util.GetResourceName(ns.TrimEnd('#'));

            if (ns != RdfSyntax.URI)
              w.WriteAttributeString("xmlns", res, null, ns);
          }

          // Precomputes each predicate's local name (row 0) and namespace (row 1) so they are not
          // split again for every cell.
          string[,] predicate = new string[2, predicates.Count];
          for (i = 0; i < predicates.Count; i++)
          {
            predicate[0, i] = Util.GetResourceName(predicates[i] as string);
            predicate[1, i] = Util.GetNamespace(predicates[i] as string);
          }

          DataRow dataRow;
          int row, col;
          string value;
          for (row = 0; row < dataTable.Rows.Count; row++)
          {
            dataRow = dataTable.Rows[row];
            // Rows that are deleted but not yet accepted are skipped, because reading their
            // current values would throw.
            if (dataRow.RowState == DataRowState.Deleted)
              continue;

            w.WriteStartElement(RdfSyntax.Description, RdfSyntax.URI);
            // rdf:about carries the integer subject id.
            w.WriteAttributeString(RdfSyntax.About, RdfSyntax.URI, dataRow[0].ToString());

            for (col = 1; col < dataTable.Columns.Count; col++)
            {
              if (dataRow[col] != null)
              {
                value = dataRow[col].ToString();

                w.WriteStartElement(predicate[0, col], predicate[1, col]);
                w.WriteString(value);
                w.WriteEndElement();
              }
            }

            w.WriteEndElement();
          }

          w.WriteEndElement();
          w.Close();
        }

        // Every carriage return in the output, including those in the indentation, becomes a
        // character reference, which an XML parser reads back as a carriage return instead of
        // normalizing it.
        return sb.ToString().Replace("\r", "&#xD;");
      }
      set
      {
        // Resets the instance to the empty state first; a null or empty value leaves it empty, and
        // anything else is parsed as an element fragment.
        dataTable = new DataTable();
        subjectsHash = new Hashtable();
        predicates = new ArrayList();
        predicates.Add("");
        dataTable.Columns.Add("", typeof(int));

        if (value == null || value == "")
          return;

        NameTable nt = new NameTable();
        XmlNamespaceManager nsmgr = new XmlNamespaceManager(nt);
        XmlParserContext context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);
        XmlTextReader reader = new XmlTextReader(value, XmlNodeType.Element, context);

        RdfReader rdfReader = new RdfXmlReader(reader);
        // Each statement from the reader goes through SetStatement, so predicates and rows are
        // created as they appear.
        while (rdfReader.Read())
          SetStatement(rdfReader.Statement);

        // Marks all loaded rows as unchanged.
        dataTable.AcceptChanges();
      }
    }

    /// <summary>
    /// Extensible Metadata Platform format
    /// </summary>
    public string Xmp
    {
      // Keeps only statements whose predicate namespace is one of the five mapped XMP namespaces,
      // all stored under subject 0 with the namespace replaced by its mapped schema. Parse errors
      // are swallowed, and anything stored before an error is kept.
      set
      {
        dataTable = new DataTable();
        subjectsHash = new Hashtable();
        predicates = new ArrayList();
        predicates.Add("");
        dataTable.Columns.Add("", typeof(int));

        if (value == null || value.Length == 0)
          return;

        // Maps an XMP namespace to the schema prefix its stored predicates get; the rights and mm
        // entries are built from the xap entry by appending Rights and MM.
        Hashtable hashtable = new Hashtable();
        hashtable["http://purl.org/dc/elements/1.1/"] = "http://purl.org/dc/elements/1.1/" + '#';
        hashtable["http://ns.adobe.com/pdf/1.3/"] = "http://www.lansarel.example/schemas/PDF#";
        hashtable["http://ns.adobe.com/xap/1.0/"] = "http://ns.adobe.com/xap/1.0/XMP#";
        hashtable["http://ns.adobe.com/xap/1.0/rights/"] = (string)hashtable["http://ns.adobe.com/xap/1.0/"] + "Rights";
        hashtable["http://ns.adobe.com/xap/1.0/mm/"] = (string)hashtable["http://ns.adobe.com/xap/1.0/"] + "MM";
        try
        {
          NameTable nt = new NameTable();
          XmlNamespaceManager nsmgr = new XmlNamespaceManager(nt);
          XmlParserContext context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);
          RdfReader rdfReader = new RdfXmlReader(new XmlTextReader(value, XmlNodeType.Element, context));

          string ns, res, obj;
          while (rdfReader.Read())
          {
            ns = Util.GetNamespace(rdfReader.Statement.Predicate);
            if (hashtable.Contains(ns))
            {
              res = Util.GetResourceName(rdfReader.Statement.Predicate);
              obj = rdfReader.Statement.Object;
              // An object that points at an edms_resource node stands for a container. The
              // following statements whose predicate starts with the RDF namespace plus '_' are
              // joined into one value; members a and b give "a, b, ", which the trims reduce to
              // "a, b".
              if (obj.ToLower().StartsWith("http://edms_resource/"))
              {
                obj = "";
                while (rdfReader.Read() && rdfReader.Statement.Predicate.StartsWith(RdfSyntax.URI + "_"))
                  obj += rdfReader.Statement.Object + ", ";
                SetStatement(0, hashtable[ns].ToString() + res, obj.TrimEnd().TrimEnd(','));

                // When CanResolveEntity is true, the statement that ended the member loop becomes
                // the current one, as long as its namespace is mapped, so the next Read does not
                // skip it.
                if (!rdfReader.CanResolveEntity)
                  continue;
                ns = Util.GetNamespace(rdfReader.Statement.Predicate);
                if (!hashtable.Contains(ns))
                  continue;

                res = Util.GetResourceName(rdfReader.Statement.Predicate);
                obj = rdfReader.Statement.Object;
              }

              //PDF Date fields should have no relation with the ones defined in XMP.
              if (hashtable[ns] as string != "http://www.lansarel.example/schemas/PDF#" || res.IndexOf("Date") == -1)
                SetStatement(0, hashtable[ns].ToString() + res, obj);
            }
          }
        }
        catch { }
        finally
        {
          // Runs even after a parse error, so the rows stored up to that point are committed.
          dataTable.AcceptChanges();
        }
      }
    }
  }
}
