using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Xunit;

namespace LansaRel.Database.Tests
{
	// Creates an instance database the way 028 Util.Instance.Database.Initial does (drop, create,
	// procedures split on "\n/\n", tables, constants, initial rows, Insert_Schema of each RDF schema)
	// once for the tests below.
	public class InstanceDatabase
	{
		/// <summary>
		/// The port can be set with LANSAREL_SQL_PORT, otherwise 1433; the comma is SqlClient's
		/// host,port form.
		/// </summary>
		public static readonly string Server = "127.0.0.1," + (Environment.GetEnvironmentVariable("LANSAREL_SQL_PORT") ?? "1433");
		public readonly string ConnectionString = Connect("LansaRelTest");

		public static string Connect(string db) => "Data Source=" + Server + ";User ID=sa;Password=LansaRel;Initial Catalog=" + db + ";";

		public InstanceDatabase()
		{
			// Pooled connections to LansaRelTest from an earlier run would keep the Drop Database
			// below from succeeding.
			SqlConnection.ClearAllPools();
			Run(Connect("master"), "If Exists (Select Name From master.dbo.sysdatabases Where Name = N'LansaRelTest') Drop Database [LansaRelTest]");
			Run(Connect("master"), "Create Database [LansaRelTest]");
			// Batches are separated by a line holding only "/"; only LF line ends match this
			// separator.
			Run(ConnectionString, Script("MsSql.Procedures.sql").Split(new[] { "\n/\n" }, StringSplitOptions.RemoveEmptyEntries));
			Run(ConnectionString, Script("MsSql.Tables.sql"));
			Run(ConnectionString, Script("InitialConsts.sql"));
			// Initials.sql is a string.Format template filled with these five values, so any
			// literal brace in it must be doubled.
			Run(ConnectionString, string.Format(Script("Initials.sql"), 4063231, 1, 127, 1023, 135));
			foreach (string resource in typeof(InstanceDatabase).Assembly.GetManifestResourceNames())
				if (resource.StartsWith("LansaRel.Util.Instance.Schemas."))
					using (var cnn = new SqlConnection(ConnectionString))
					{
						cnn.Open();
						var cmd = new SqlCommand("Insert_Schema", cnn) { CommandType = CommandType.StoredProcedure };
						// The schema id is the resource name without prefix and ".rdf", e.g.
						// LansaRel.Util.Instance.Schemas.EDMS.rdf gives EDMS.
						cmd.Parameters.AddWithValue("@schemaid_", resource.Replace("LansaRel.Util.Instance.Schemas.", "").Replace(".rdf", ""));
						cmd.Parameters.AddWithValue("@body_", Script(resource, ""));
						cmd.ExecuteNonQuery();
					}
		}

		/// <summary>
		/// Looks up the full manifest name; a missing resource gives a null stream and the
		/// StreamReader throws.
		/// </summary>
		static string Script(string name, string prefix = "LansaRel.Util.Instance.Database.")
		{
			using (var s = typeof(InstanceDatabase).Assembly.GetManifestResourceStream(prefix + name))
				return new StreamReader(s).ReadToEnd();
		}

		static void Run(string cnnStr, params string[] sqls)
		{
			using (var cnn = new SqlConnection(cnnStr))
			{
				cnn.Open();
				foreach (string sql in sqls)
					if (sql.Trim().Length > 0)
						new SqlCommand(sql.Trim(), cnn).ExecuteNonQuery();
			}
		}
	}

	public class DatabaseTests : IClassFixture<InstanceDatabase>
	{
		readonly string cnnStr;
		public DatabaseTests(InstanceDatabase db) { cnnStr = db.ConnectionString; }

		[Fact]
		public void QueryFillsDataTable()
		{
			// As DBCommand.ExecQuery: a SqlDataAdapter fills a DataSet.
			var ds = new DataSet();
			// Fill opens the closed connection itself and closes it again.
			new SqlDataAdapter(new SqlCommand("SELECT * FROM Document WHERE DID = 0", new SqlConnection(cnnStr))).Fill(ds);
			// The row with DID 0 comes from the initial scripts.
			DataRow row = ds.Tables[0].Rows[0];
			Assert.Equal("S-1-5-32-544", row["OwnerACRID"]);
			Assert.False(Convert.ToBoolean(row["InheritPermission"]));
			Assert.Equal(0, Convert.ToInt32(row["AccessLevel"]));
			ds = new DataSet();
			new SqlDataAdapter(new SqlCommand("SELECT ID ,Body FROM RDF_Schema Where ID = 'EDMS'", new SqlConnection(cnnStr))).Fill(ds);
			Assert.Contains("<rdf:Urn>http://www.lansarel.com/schemas/EDMS#</rdf:Urn>", (string)ds.Tables[0].Rows[0]["Body"]);
		}

		[Fact]
		public void ProcedureReturnsOutputParameter()
		{
			// As DBCommand.ExecProcedure("Insert_AccessLevel", -1, name, description).
			using (var cnn = new SqlConnection(cnnStr))
			{
				cnn.Open();
				var cmd = new SqlCommand("Insert_AccessLevel", cnn) { CommandType = CommandType.StoredProcedure };
				// @lvl_ is InputOutput: -1 goes in and the procedure writes back the new level, 1
				// on a fresh database.
				cmd.Parameters.AddWithValue("@lvl_", -1).Direction = ParameterDirection.InputOutput;
				cmd.Parameters.AddWithValue("@name_", "Secret");
				cmd.Parameters.AddWithValue("@description_", "Test level");
				cmd.ExecuteNonQuery();
				Assert.Equal(1, (int)cmd.Parameters["@lvl_"].Value);
			}
		}

		[Fact]
		public void RolledBackTransactionLeavesNoRow()
		{
			using (var cnn = new SqlConnection(cnnStr))
			{
				cnn.Open();
				SqlTransaction tx = cnn.BeginTransaction();
				new SqlCommand("Insert Into Actor (ACRID, Name, Type, GID, Allowed, Denied) Values('S-1-5-21-7', 'Tester', 0, 'S-1-5-21-7', 1, 0)", cnn, tx).ExecuteNonQuery();
				// A failing statement inside the transaction does not end it.
				Assert.Throws<SqlException>(() => new SqlCommand("INSERT INTO DocumentPermission (DID, ACRID, Allow, DisAllow) VALUES (0, 'S-1-1-0', 1, 0)", cnn, tx).ExecuteNonQuery());
				// The Actor insert is still visible inside the open transaction.
				Assert.Equal(1, Convert.ToInt32(new SqlCommand("SELECT COUNT(*) FROM Actor WHERE ACRID = 'S-1-5-21-7'", cnn, tx).ExecuteScalar()));
				tx.Rollback();
				// Queried without tx: after Rollback the connection is no longer in a transaction.
				Assert.Equal(0, Convert.ToInt32(new SqlCommand("SELECT COUNT(*) FROM Actor WHERE ACRID = 'S-1-5-21-7'", cnn).ExecuteScalar()));
			}
		}

		[Fact]
		public void LikeReadsPatternAsSqlServer()
		{
			// As RdfDB runs a Like of 019 RDQL.GetLikeFormat: a backslash is no escape character, and
			// [_] is a literal _.
			using (var cnn = new SqlConnection(cnnStr))
			{
				cnn.Open();
				SqlTransaction tx = cnn.BeginTransaction();
				new SqlCommand("INSERT INTO RDF_Predicate (Predicate) VALUES (N'http://www.lansarel.com/schemas/EDMS#Path')", cnn, tx).ExecuteNonQuery();
				foreach (string path in new[] { @"Static Folder\a.txt", @"Static Folder\b_c.txt", @"Static Folder\bxc.txt" })
				{
					// MIN(ID) takes a predicate id without reading it back; Subject -1 keeps these
					// rows apart.
					var insert = new SqlCommand("INSERT INTO RDF_Statement (Subject, PredicateID, Object) SELECT -1, MIN(ID), @p0 FROM RDF_Predicate", cnn, tx);
					insert.Parameters.AddWithValue("@p0", path);
					insert.ExecuteNonQuery();
				}
				var count = new SqlCommand("SELECT COUNT(*) FROM RDF_Statement WHERE Subject = -1 AND Object LIKE @p0", cnn, tx);
				// The backslash is literal, so all three paths match.
				count.Parameters.AddWithValue("@p0", @"Static Folder\%");
				Assert.Equal(3, Convert.ToInt32(count.ExecuteScalar()));
				// An unbracketed _ would match any character and also count bxc.txt.
				count.Parameters["@p0"].Value = "%b[_]c%";
				Assert.Equal(1, Convert.ToInt32(count.ExecuteScalar()));
				// Rollback removes the predicate and statements again.
				tx.Rollback();
			}
		}

		[Fact]
		public void MissingDatabaseFailsLogin()
		{
			// Without ConnectRetryCount=0 SqlClient retries error 4060 once after 10 seconds.
			var ex = Assert.Throws<SqlException>(() => new SqlConnection(InstanceDatabase.Connect("NoSuchSpace") + "ConnectRetryCount=0;").Open());
			// 4060 is the login error for a database that cannot be opened.
			Assert.Equal(4060, ex.Number);
		}
	}
}
