// Stand-in for Microsoft SQL Server: the T-SQL forms that the project's own SQL uses, rewritten for
// PostgreSQL. N'...' literals, [bracketed] names, the drop-database-if-exists form of the instance
// setup, @name parameters of sp_executesql, and LIKE patterns, which SQL Server reads with no escape
// character unless ESCAPE names one and with [_], [%] and [[] as the literal character. Everything
// else passes unchanged.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
	static class Translate
	{
		static readonly Regex DropDb = new Regex(
			@"^If Exists \(Select Name From master\.dbo\.sysdatabases Where Name = N'[^']*'\) Drop Database \[([^\]]+)\]$",
			RegexOptions.IgnoreCase);

		// A literal (skipped whole) or the pattern of a LIKE without ESCAPE, a literal or a parameter.
		static readonly Regex LikePattern = new Regex(
			@"'(?:[^']|'')*'|\b(LIKE\s+)((?>\$\d+|'(?:[^']|'')*'))(?!\s*ESCAPE\b)", RegexOptions.IgnoreCase);

		public static string Sql(string sql, IList<string> paramNames)
		{
			sql = sql.Trim();
			Match m = DropDb.Match(sql);
			if (m.Success)
				return "DROP DATABASE IF EXISTS \"" + m.Groups[1].Value.ToLowerInvariant() + "\" WITH (FORCE)";

			var sb = new StringBuilder();
			int i = 0;
			while (i < sql.Length)
			{
				char c = sql[i];
				if (c == '\'')
				{
					// N'...' is a plain literal; the N goes.
					if (sb.Length > 0 && (sb[^1] == 'N' || sb[^1] == 'n') && (sb.Length == 1 || !IsWord(sb[^2])))
						sb.Length--;
					int end = i + 1;
					while (end < sql.Length && !(sql[end] == '\'' && (end + 1 >= sql.Length || sql[end + 1] != '\'')))
						end += sql[end] == '\'' ? 2 : 1;
					sb.Append(sql, i, Math.Min(end + 1, sql.Length) - i);
					i = end + 1;
				}
				else if (c == '[')
				{
					int end = sql.IndexOf(']', i);
					string name = sql.Substring(i + 1, end - i - 1);
					sb.Append(name.All(IsWord) ? name : "\"" + name.ToLowerInvariant() + "\"");
					i = end + 1;
				}
				else if (c == '@' && paramNames != null && i + 1 < sql.Length && IsWord(sql[i + 1]))
				{
					int end = i + 1;
					while (end < sql.Length && IsWord(sql[end])) end++;
					string name = sql.Substring(i, end - i);
					int index = paramNames.ToList().FindIndex(p => p.Equals(name, StringComparison.OrdinalIgnoreCase));
					sb.Append(index >= 0 ? "$" + (index + 1) : name);
					i = end;
				}
				else
				{
					sb.Append(c);
					i++;
				}
			}
			// In PostgreSQL backslash is LIKE's escape: a backslash is doubled, and [c] becomes \c.
			return LikePattern.Replace(sb.ToString(), l => !l.Groups[1].Success ? l.Value
				: l.Groups[1].Value + "regexp_replace(" + l.Groups[2].Value + @", '(\\)|\[([_%[])\]', '\\\1\2', 'g')");
		}

		static bool IsWord(char c) => char.IsLetterOrDigit(c) || c == '_';
	}
}
