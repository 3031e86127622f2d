using System;
using System.Data;
using System.Text;
using System.Collections;

using LansaRel.Rdf;

namespace LansaRel.Core
{
	/// <summary>
	/// The RDF statements of a peer, kept in its database: RDF_Predicate (ID, Predicate) numbers
	/// the predicates (full URIs) and RDF_Statement (Subject, PredicateID, Object) holds one row per
	/// statement; the subject is the document ID. RDQL queries are translated to SQL over these
	/// two tables, with every value passed as a parameter.
	/// </summary>
	internal class RdfDB
	{
		private Peer peer;

		internal RdfDB(Peer peer)
		{
			this.peer = peer;
		}

		private DBCommand NewCommand()
		{
			return new DBCommand(peer.Config.OleDBConnectionString);
		}

		#region Predicates

		/// <summary>
		/// The ID of the predicate namespace+name, or -1.
		/// </summary>
		internal int FindPredicateID(DBCommand dbCommand, string ns, string name)
		{
			DataTable table;
			dbCommand.ExecQuery("SELECT ID FROM RDF_Predicate WHERE Predicate = @p0", out table, ns + name);
			return table.Rows.Count == 0 ? -1 : Convert.ToInt32(table.Rows[0][0]);
		}

		/// <summary>
		/// The predicate (namespace+name) of an ID, or "".
		/// </summary>
		internal string FindPredicate(DBCommand dbCommand, int predicateID)
		{
			DataTable table;
			dbCommand.ExecQuery("SELECT Predicate FROM RDF_Predicate WHERE ID = @p0", out table, predicateID);
			return table.Rows.Count == 0 ? "" : table.Rows[0][0].ToString();
		}

		/// <summary>
		/// The ID of a predicate, added when new.
		/// </summary>
		private int GetPredicateID(DBCommand dbCommand, string predicate)
		{
			int id = FindPredicateID(dbCommand, predicate, "");
			if (id == -1)
			{
				dbCommand.ExecNonQuery("INSERT INTO RDF_Predicate (Predicate) VALUES (@p0)", predicate);
				id = FindPredicateID(dbCommand, predicate, "");
			}
			return id;
		}

		#endregion

		#region Statements

		internal void SetStatement(int subject, string predicate, string obj)
		{
			DBCommand dbCommand = NewCommand();
			dbCommand.BeginTransaction();
			try
			{
				SetStatement(dbCommand, subject, predicate, obj);
				dbCommand.Commit();
			}
			catch
			{
				dbCommand.RollBack();
				throw;
			}
		}

		/// <summary>
		/// Replaces the statements of subject and predicate by one with obj; a null obj removes
		/// them.
		/// </summary>
		internal void SetStatement(DBCommand dbCommand, int subject, string predicate, string obj)
		{
			int predicateID = GetPredicateID(dbCommand, predicate);
			dbCommand.ExecNonQuery("DELETE FROM RDF_Statement WHERE Subject = @p0 AND PredicateID = @p1", subject, predicateID);
			if (obj != null)
				dbCommand.ExecProcedure("Insert_RdfStatement", subject, predicate, obj);
		}

		/// <summary>
		/// Replaces the statement with oldValue by one with newValue; a null oldValue only adds,
		/// a null newValue only removes.
		/// </summary>
		internal void InsertStatement(int subject, string predicate, string oldValue, string newValue)
		{
			DBCommand dbCommand = NewCommand();
			dbCommand.BeginTransaction();
			try
			{
				int predicateID = GetPredicateID(dbCommand, predicate);
				if (oldValue != null)
					dbCommand.ExecNonQuery("DELETE FROM RDF_Statement WHERE Subject = @p0 AND PredicateID = @p1 AND Object = @p2", subject, predicateID, oldValue);
				if (newValue != null)
					dbCommand.ExecProcedure("Insert_RdfStatement", subject, predicate, newValue);
				dbCommand.Commit();
			}
			catch
			{
				dbCommand.RollBack();
				throw;
			}
		}

		internal void RemoveStatements(DBCommand dbCommand, int subject)
		{
			dbCommand.ExecNonQuery("DELETE FROM RDF_Statement WHERE Subject = @p0", subject);
		}

		internal void InsertRDF(RDF rdf, bool update)
		{
			DBCommand dbCommand = NewCommand();
			dbCommand.BeginTransaction();
			try
			{
				InsertRDF(dbCommand, rdf, update);
				dbCommand.Commit();
			}
			catch
			{
				dbCommand.RollBack();
				throw;
			}
		}

		/// <summary>
		/// Stores every statement of rdf. With update, a subject's statements of the same
		/// predicate are replaced and a removed (null) object deletes them.
		/// </summary>
		internal void InsertRDF(DBCommand dbCommand, RDF rdf, bool update)
		{
			foreach (int subject in rdf.Subjects)
			{
				DataRow row = rdf.GetObjects(subject);
				for (int i = 1; i < rdf.Predicates.Count; i++)
				{
					object obj = row[i];
					if (obj == DBNull.Value && !update)
						continue;
					string predicate = rdf.Predicates[i].ToString();
					if (update)
						dbCommand.ExecNonQuery("DELETE FROM RDF_Statement WHERE Subject = @p0 AND PredicateID = @p1", subject, GetPredicateID(dbCommand, predicate));
					if (obj != DBNull.Value)
						dbCommand.ExecProcedure("Insert_RdfStatement", subject, predicate, obj.ToString());
				}
			}
		}

		/// <summary>
		/// All statements of a subject.
		/// </summary>
		internal RDF GetRdf(int subject)
		{
			DataTable table;
			NewCommand().ExecQuery("SELECT p.Predicate, s.Object FROM RDF_Statement s INNER JOIN RDF_Predicate p ON p.ID = s.PredicateID WHERE s.Subject = @p0", out table, subject);
			RDF rdf = new RDF();
			foreach (DataRow row in table.Rows)
				rdf.SetStatement(subject, row[0].ToString(), row[1] == DBNull.Value ? null : row[1].ToString());
			return rdf;
		}

		/// <summary>
		/// The first subject holding predicate with obj, or 0.
		/// </summary>
		internal int GetSubject(string predicate, string obj)
		{
			DataTable table;
			NewCommand().ExecQuery("SELECT s.Subject FROM RDF_Statement s INNER JOIN RDF_Predicate p ON p.ID = s.PredicateID WHERE p.Predicate = @p0 AND s.Object = @p1",
				out table, predicate, obj);
			return table.Rows.Count == 0 ? 0 : Convert.ToInt32(table.Rows[0][0]);
		}

		/// <summary>
		/// Gives the documents without a value of a new automatic property one: the next number of
		/// the sequence, or autoTextValue for an automatic text.
		/// </summary>
		internal void InsertAutoLiterals(string schemaID, string predicate, string autoTextValue, bool isApplication)
		{
			DBCommand dbCommand = NewCommand();
			dbCommand.BeginTransaction();
			try
			{
				int predicateID = GetPredicateID(dbCommand, predicate);
				if (autoTextValue == null)
					dbCommand.ExecProcedure("Add_AutoLiterals", predicateID, schemaID, Util.GetResourceName(predicate), isApplication ? 1 : 0);
				else
					dbCommand.ExecProcedure("Add_YearAutoLiterals", predicateID, schemaID, autoTextValue, isApplication ? 1 : 0);
				dbCommand.Commit();
			}
			catch
			{
				dbCommand.RollBack();
				throw;
			}
		}

		/// <summary>
		/// Appends each subject's value of fromPredicate to its value of toPredicate, after the
		/// separator.
		/// </summary>
		internal void JoinPredicates(string fromPredicate, string toPredicate, string separator)
		{
			DBCommand dbCommand = NewCommand();
			dbCommand.BeginTransaction();
			try
			{
				int fromID = GetPredicateID(dbCommand, fromPredicate);
				int toID = GetPredicateID(dbCommand, toPredicate);
				dbCommand.ExecProcedure("Jion_Predicates", fromID, toID, separator);
				dbCommand.Commit();
			}
			catch
			{
				dbCommand.RollBack();
				throw;
			}
		}

		#endregion

		#region RDQL

		/// <summary>
		/// Runs an RDQL Select:
		/// Select ?A1, DISTINCT ?A2, Sum ?A3, Count From * | id, id Where (?X, &lt;prefix:prop&gt;, ?A1), ...
		/// And ?A1 = N'v', ?A2 Like N'v%', ?A3 IN (N'a', N'b'), ?A4 Not IN (...), ?A5 &lt; L'7' ...
		/// IsNull ?A1, ?A2 (or ?A1 | ?A2) OrderBy ?A1 Asc, ... Using prefix for &lt;urn&gt;, ...
		/// The result holds, per subject, the selected variables under their full predicates;
		/// DISTINCT numbers its rows 1, 2, ... (with Count, each row's subjects counted under
		/// EDMS#Count) and Count or Sum alone give one row (subject 0) under "Count" or "Sum".
		/// </summary>
		internal RDF ExecQuery(string rdql)
		{
			RdqlQuery query = new RdqlQuery(rdql);
			DBCommand dbCommand = NewCommand();
			ArrayList args = new ArrayList();
			string from = query.FromSql(this, dbCommand, args);

			RDF rdf = new RDF();
			rdf.OnAddingPredicate += new RDF.AddingPredicate(peer.rdf_OnAddingPredicate);
			DataTable table;
			if (query.IsCount && !query.IsDistinct || query.SumVar != null)
			{
				string select = query.IsCount ? "COUNT(DISTINCT d.Subject)" : "SUM(CAST(" + query.Column(query.SumVar) + " AS DECIMAL(38,4)))";
				dbCommand.ExecQuery("SELECT " + select + from, out table, args.ToArray());
				object value = table.Rows.Count == 0 ? null : table.Rows[0][0];
				rdf.SetStatement(0, query.IsCount ? "Count" : "Sum", value == null || value == DBNull.Value ? "0" : value.ToString());
				return rdf;
			}

			StringBuilder sql = new StringBuilder("SELECT ");
			if (query.IsDistinct)
				sql.Append("DISTINCT ");
			else
				sql.Append("d.Subject, ");
			string columns = "";
			for (int i = 0; i < query.SelectVars.Count; i++)
				columns += (i == 0 ? "" : ", ") + query.Column((string)query.SelectVars[i]);
			sql.Append(columns + (query.IsCount ? ", COUNT(DISTINCT d.Subject)" : ""));
			sql.Append(from + (query.IsCount ? " GROUP BY " + columns : ""));
			sql.Append(query.OrderBySql());
			dbCommand.ExecQuery(sql.ToString(), out table, args.ToArray());

			int offset = query.IsDistinct ? 0 : 1;
			int rowNumber = 0;
			foreach (DataRow row in table.Rows)
			{
				int subject = query.IsDistinct ? ++rowNumber : Convert.ToInt32(row[0]);
				for (int i = 0; i < query.SelectVars.Count; i++)
				{
					object value = row[i + offset];
					rdf.SetStatement(subject, query.Predicate((string)query.SelectVars[i]), value == DBNull.Value ? null : value.ToString());
				}
				if (query.IsCount)
					rdf.SetStatement(subject, "http://www.lansarel.com/schemas/EDMS#Count", row[query.SelectVars.Count].ToString());
			}
			rdf.AcceptChanges();
			return rdf;
		}

		/// <summary>
		/// Runs an RDQL Update: Update * Set ?A0 = 'v', ... Where (?X, &lt;prefix:prop&gt;, ?A0), ...
		/// Using prefix for &lt;urn&gt;. The statements of the matching subjects get the new values.
		/// </summary>
		internal void ExecNonQuery(string rdql)
		{
			RdqlQuery query = new RdqlQuery(rdql);
			DBCommand dbCommand = NewCommand();
			dbCommand.BeginTransaction();
			try
			{
				foreach (DictionaryEntry set in query.SetValues)
				{
					ArrayList args = new ArrayList();
					string from = query.FromSql(this, dbCommand, args);
					int predicateID = GetPredicateID(dbCommand, query.Predicate((string)set.Key));
					args.Add(set.Value);
					args.Add(predicateID);
					dbCommand.ExecNonQuery("UPDATE RDF_Statement SET Object = @p" + (args.Count - 2) + " WHERE PredicateID = @p" + (args.Count - 1)
						+ " AND Subject IN (SELECT d.Subject" + from + ")", args.ToArray());
				}
				dbCommand.Commit();
			}
			catch
			{
				dbCommand.RollBack();
				throw;
			}
		}

		/// <summary>
		/// A parsed RDQL query and its translation into SQL over RDF_Statement.
		/// </summary>
		private class RdqlQuery
		{
			internal ArrayList SelectVars = new ArrayList();
			internal bool IsDistinct;
			internal bool IsCount;
			internal string SumVar;
			internal ArrayList Subjects = new ArrayList();
			/// <summary>Variable to "prefix:prop", in Where order.</summary>
			internal ArrayList Vars = new ArrayList();
			internal Hashtable VarPredicates = new Hashtable();
			/// <summary>Conditions: object[] {variable, operator, value or ArrayList of values, numeric}.</summary>
			internal ArrayList Conditions = new ArrayList();
			internal ArrayList NullVars = new ArrayList();
			internal bool NullOr;
			internal ArrayList Orders = new ArrayList();
			internal Hashtable Namespaces = new Hashtable();
			internal ArrayList SetValues = new ArrayList();

			private ArrayList tokens;
			private int pos;

			internal RdqlQuery(string rdql)
			{
				tokens = Tokenize(rdql);
				pos = 0;
				string first = Next();
				if (Is(first, "Select"))
					ParseSelect();
				else if (Is(first, "Update"))
					ParseUpdate();
				else
					throw new FormatException("RDQL: Select or Update expected.");
			}

			#region Parsing

			private static bool Is(string token, string keyword)
			{
				return token != null && string.Compare(token, keyword, true) == 0;
			}

			private string Peek()
			{
				return pos < tokens.Count ? (string)tokens[pos] : null;
			}

			private string Next()
			{
				return pos < tokens.Count ? (string)tokens[pos++] : null;
			}

			private void Expect(string token)
			{
				string t = Next();
				if (!Is(t, token))
					throw new FormatException("RDQL: '" + token + "' expected instead of '" + t + "'.");
			}

			private string Variable()
			{
				string t = Next();
				if (t == null || t[0] != '?')
					throw new FormatException("RDQL: variable expected instead of '" + t + "'.");
				return t.Substring(1);
			}

			private void ParseSelect()
			{
				do
				{
					string t = Peek();
					if (Is(t, "Count"))
					{
						Next();
						IsCount = true;
					}
					else if (Is(t, "DISTINCT"))
					{
						Next();
						IsDistinct = true;
						SelectVars.Add(Variable());
					}
					else if (Is(t, "Sum"))
					{
						Next();
						SumVar = Variable();
					}
					else
						SelectVars.Add(Variable());
				}
				while (Comma());
				Expect("From");
				if (Peek() == "*")
					Next();
				else
					do
						Subjects.Add(Convert.ToInt32(Next()));
					while (Comma());
				ParseClauses();
			}

			private void ParseUpdate()
			{
				if (Peek() == "*")
					Next();
				Expect("Set");
				do
				{
					string var = Variable();
					Expect("=");
					SetValues.Add(new DictionaryEntry(var, Literal(out bool numeric)));
				}
				while (Comma());
				ParseClauses();
			}

			private bool Comma()
			{
				if (Peek() == ",")
				{
					Next();
					return true;
				}
				return false;
			}

			private void ParseClauses()
			{
				string t;
				while ((t = Next()) != null)
				{
					if (Is(t, "Where"))
						do
						{
							Expect("(");
							Variable();
							Expect(",");
							string predicate = Next();
							Expect(",");
							string var = Variable();
							Expect(")");
							Vars.Add(var);
							VarPredicates[var] = predicate.Trim('<', '>');
						}
						while (Comma());
					else if (Is(t, "And"))
						do
							ParseCondition();
						while (Comma());
					else if (Is(t, "IsNull"))
					{
						NullVars.Add(Variable());
						while (Peek() == "," || Peek() == "|")
						{
							NullOr = Next() == "|";
							NullVars.Add(Variable());
						}
					}
					else if (Is(t, "OrderBy"))
						do
						{
							string var = Variable();
							string dir = "ASC";
							if (Is(Peek(), "Asc") || Is(Peek(), "Desc"))
								dir = Next().ToUpper();
							Orders.Add(new DictionaryEntry(var, dir));
						}
						while (Comma());
					else if (Is(t, "Using"))
						do
						{
							string prefix = Next();
							Expect("for");
							Namespaces[prefix] = Next().Trim('<', '>');
						}
						while (Comma());
					else
						throw new FormatException("RDQL: unexpected '" + t + "'.");
				}
			}

			private void ParseCondition()
			{
				string var = Variable();
				string op = Next();
				bool numeric;
				if (Is(op, "Not"))
					op = "NOT " + Next().ToUpper();
				else if (Is(op, "Like") || Is(op, "IN"))
					op = op.ToUpper();
				if (op.EndsWith("IN"))
				{
					Expect("(");
					ArrayList values = new ArrayList();
					numeric = false;
					do
						values.Add(Literal(out numeric));
					while (Comma());
					Expect(")");
					Conditions.Add(new object[] { var, op, values, numeric });
				}
				else
				{
					if (op != "=" && op != "<>" && op != "<" && op != ">" && op != "<=" && op != ">=" && op != "LIKE" && op != "NOT LIKE")
						throw new FormatException("RDQL: unknown operator '" + op + "'.");
					string value = Literal(out numeric);
					Conditions.Add(new object[] { var, op, value, numeric });
				}
			}

			/// <summary>
			/// A literal token is kept as "N'text'", "L'text'" or "'text'" by the tokenizer; L marks
			/// a number.
			/// </summary>
			private string Literal(out bool numeric)
			{
				string t = Next();
				numeric = false;
				if (t == null)
					throw new FormatException("RDQL: value expected.");
				int quote = t.IndexOf('\'');
				if (quote == -1)
				{
					numeric = true;
					return t;
				}
				numeric = quote > 0 && (t[0] == 'L' || t[0] == 'l');
				return t.Substring(quote + 1, t.Length - quote - 2).Replace("''", "'");
			}

			private static ArrayList Tokenize(string rdql)
			{
				ArrayList list = new ArrayList();
				int i = 0;
				while (i < rdql.Length)
				{
					char c = rdql[i];
					if (char.IsWhiteSpace(c))
					{
						i++;
						continue;
					}
					int start = i;
					string last = list.Count == 0 ? null : (string)list[list.Count - 1];
					// A URI follows the comma of a triple or the "for" of Using; any other '<' is
					// an operator.
					if (c == '<' && (last == "," || Is(last, "for")) && rdql.IndexOf('>', i) != -1)
					{
						i = rdql.IndexOf('>', i) + 1;
					}
					else if (c == '<' || c == '>')
					{
						i++;
						if (i < rdql.Length && (rdql[i] == '=' || (c == '<' && rdql[i] == '>')))
							i++;
					}
					else if (c == '\'' || ((c == 'N' || c == 'L' || c == 'n' || c == 'l') && i + 1 < rdql.Length && rdql[i + 1] == '\''))
					{
						i = rdql.IndexOf('\'', i) + 1;
						while (i < rdql.Length)
						{
							if (rdql[i] == '\'')
							{
								if (i + 1 < rdql.Length && rdql[i + 1] == '\'')
									i += 2;
								else
									break;
							}
							else
								i++;
						}
						i++;
					}
					else if (char.IsLetterOrDigit(c) || c == '?' || c == '_' || c == '-' || c == '.')
					{
						i++;
						while (i < rdql.Length && (char.IsLetterOrDigit(rdql[i]) || rdql[i] == '_' || rdql[i] == '.' || rdql[i] == '-'))
							i++;
					}
					else
						i++;
					list.Add(rdql.Substring(start, Math.Min(i, rdql.Length) - start));
				}
				return list;
			}

			#endregion

			#region SQL

			/// <summary>
			/// The full predicate of a variable: its prefix's namespace and the property.
			/// </summary>
			internal string Predicate(string var)
			{
				string prefixed = (string)VarPredicates[var];
				if (prefixed == null)
					throw new FormatException("RDQL: variable ?" + var + " is not in Where.");
				int colon = prefixed.IndexOf(':');
				string ns = colon == -1 ? null : (string)Namespaces[prefixed.Substring(0, colon)];
				return ns == null ? prefixed : ns + prefixed.Substring(colon + 1);
			}

			internal string Column(string var)
			{
				int index = Vars.IndexOf(var);
				if (index == -1)
					throw new FormatException("RDQL: variable ?" + var + " is not in Where.");
				return "v" + index + ".Object";
			}

			private static string Param(ArrayList args, object value)
			{
				args.Add(value);
				return "@p" + (args.Count - 1);
			}

			/// <summary>
			/// " FROM ... WHERE ..." over the subjects (alias d) with one outer join of RDF_Statement
			/// per variable (v0, v1, ...).
			/// </summary>
			internal string FromSql(RdfDB db, DBCommand dbCommand, ArrayList args)
			{
				StringBuilder sql = new StringBuilder(" FROM (SELECT DISTINCT Subject FROM RDF_Statement");
				if (Subjects.Count > 0)
				{
					sql.Append(" WHERE Subject IN (");
					for (int i = 0; i < Subjects.Count; i++)
						sql.Append((i == 0 ? "" : ", ") + Param(args, Subjects[i]));
					sql.Append(")");
				}
				sql.Append(") d");
				for (int i = 0; i < Vars.Count; i++)
				{
					string predicate = Predicate((string)Vars[i]);
					int predicateID = db.FindPredicateID(dbCommand, Util.GetNamespace(predicate), Util.GetResourceName(predicate));
					// A subject lacking the property still counts: its variable is NULL, which
					// IsNull tests and every other condition fails.
					sql.Append(" LEFT OUTER JOIN");
					sql.AppendFormat(" RDF_Statement v{0} ON v{0}.Subject = d.Subject AND v{0}.PredicateID = {1}", i, Param(args, predicateID));
				}

				ArrayList where = new ArrayList();
				foreach (object[] condition in Conditions)
				{
					string column = Column((string)condition[0]);
					string op = (string)condition[1];
					bool numeric = (bool)condition[3];
					if (numeric)
						column = "CAST(" + column + " AS DECIMAL(38,4))";
					if (condition[2] is ArrayList)
					{
						string list = "";
						foreach (string value in (ArrayList)condition[2])
							list += (list.Length == 0 ? "" : ", ") + (numeric ? "CAST(" + Param(args, value) + " AS DECIMAL(38,4))" : Param(args, value));
						where.Add(op == "NOT IN" ? "(" + column + " IS NULL OR " + column + " NOT IN (" + list + "))" : column + " IN (" + list + ")");
					}
					else
					{
						string value = numeric ? "CAST(" + Param(args, condition[2]) + " AS DECIMAL(38,4))" : Param(args, condition[2]);
						where.Add(column + " " + op + " " + value);
					}
				}
				if (NullVars.Count > 0)
				{
					string nulls = "";
					foreach (string var in NullVars)
						nulls += (nulls.Length == 0 ? "" : NullOr ? " OR " : " AND ") + Column(var) + " IS NULL";
					where.Add("(" + nulls + ")");
				}
				for (int i = 0; i < where.Count; i++)
					sql.Append((i == 0 ? " WHERE " : " AND ") + where[i]);
				return sql.ToString();
			}

			internal string OrderBySql()
			{
				string sql = "";
				foreach (DictionaryEntry order in Orders)
					sql += (sql.Length == 0 ? " ORDER BY " : ", ") + Column((string)order.Key) + " " + order.Value;
				return sql;
			}

			#endregion
		}

		#endregion
	}
}
