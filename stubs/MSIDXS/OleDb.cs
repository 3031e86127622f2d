// Stand-in for System.Data.OleDb with the Indexing Service's OLE DB provider (MSIDXS), which Mono
// lacks: the OleDbConnection, OleDbCommand and OleDbDataReader members that LansaRel.FileStorage
// calls for its content search. Only "Provider=MSIDXS" and the query form
// SELECT FILENAME FROM SCOPE('"<folder>"') WHERE CONTAINS('"*<term>*"') ORDER BY RANK DESC
// are answered: the files under the folder are read and those holding the term (any case) are
// returned by their file names. Any other provider or SQL is refused.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
	public class OleDbConnection : IDisposable
	{
		readonly string provider;
		internal bool IsOpen;

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
			object value;
			provider = builder.TryGetValue("Provider", out value) ? value.ToString() : "";
		}

		public void Open()
		{
			if (!provider.Equals("MSIDXS", StringComparison.OrdinalIgnoreCase))
				throw new InvalidOperationException("The '" + provider + "' provider is not registered on the local machine.");
			IsOpen = true;
		}

		public void Dispose()
		{
			IsOpen = false;
		}
	}

	public class OleDbCommand
	{
		static readonly Regex Query = new Regex(@"^SELECT FILENAME FROM SCOPE\('""(?<scope>[^""]+)""'\) WHERE CONTAINS\('""\*?(?<term>([^']|'')*?)\*?""'\) ORDER BY RANK DESC$", RegexOptions.IgnoreCase);

		public OleDbConnection Connection { get; set; }

		public string CommandText { get; set; }

		public OleDbDataReader ExecuteReader()
		{
			if (Connection == null || !Connection.IsOpen)
				throw new InvalidOperationException("ExecuteReader requires an open connection.");
			Match match = Query.Match(CommandText ?? "");
			if (!match.Success)
				throw new NotSupportedException("Query not supported by the Indexing Service stand-in: " + CommandText);
			string scope = match.Groups["scope"].Value.Replace('\\', Path.DirectorySeparatorChar);
			string term = match.Groups["term"].Value.Replace("''", "'");
			List<string> names = new List<string>();
			foreach (string file in Directory.GetFiles(scope, "*", SearchOption.AllDirectories))
				if (File.ReadAllText(file).IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)
					names.Add(Path.GetFileName(file));
			return new OleDbDataReader(names);
		}
	}

	public class OleDbDataReader : IDisposable
	{
		readonly List<string> rows;
		int row = -1;

		internal OleDbDataReader(List<string> rows)
		{
			this.rows = rows;
		}

		public bool Read()
		{
			return ++row < rows.Count;
		}

		public string GetString(int ordinal)
		{
			if (ordinal != 0 || row < 0 || row >= rows.Count)
				throw new IndexOutOfRangeException();
			return rows[row];
		}

		public void Dispose()
		{
		}
	}
}
