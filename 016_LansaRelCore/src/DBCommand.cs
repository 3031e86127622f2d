/*
 * Wraps one ADO.NET connection to either SQL Server or Oracle, picked from the connection string's
 * Provider value, and runs plain SQL, parameterized SQL and a fixed set of stored procedures over
 * it. A caller may start a transaction with BeginTransaction. While it is held, commands are
 * attached to it and the connection stays open until Commit or RollBack clears it and closes the
 * connection. Without a transaction, the methods that open the connection themselves close it
 * again in their finally blocks. Failures are rethrown wrapped in LansaRelException, except
 * through ExecQuery(sql, false).
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Data.OracleClient;

namespace LansaRel.Core
{
	class DBCommand
	{
		/// <summary>
		/// Single connection used by the commands this instance builds; opened on demand.
		/// </summary>
		IDbConnection dbConnection;
		/// <summary>
		/// Current transaction or null; when set it is attached to each command and keeps the
		/// connection open between calls.
		/// </summary>
		IDbTransaction dbTransaction;
		/// <summary>
		/// Chooses between the Sql and Oracle classes everywhere below; any value other than MsSql
		/// is handled as Oracle.
		/// </summary>
		eDatabaseType type;

		//Mapping from DB procedure to its params
		static System.Collections.Hashtable proceduresParams;
		/// <summary>
		/// Runs once before first use. ExecProcedure binds arguments to these names by position, so
		/// each array's order must match the order callers pass values.
		/// </summary>
		static DBCommand()
		{
			proceduresParams = new System.Collections.Hashtable();

			proceduresParams["Set_AccessLevel"] = new string[] { "newlvl_", "oldlvl_", "name_" };
			proceduresParams["Insert_AccessLevel"] = new string[] { "lvl_", "name_", "description_" };
			proceduresParams["Insert_ActivityLog"] = new string[] { "actionid_", "sourceid_", "sourcename_", "sourceversion_",
																	"acrid_", "actorname_", "logtime_", "comment_", "type_", "description_" };
			proceduresParams["Insert_Activity"] = new string[] { "iscollab", "acvid_", "collaborationid_", "action", "actorip_", "peername_", "actorid_",
																	"actorname_", "reciverpeerip_", "reciverpeername_", "reciveracrid_", "reciveractorname_",
																	"sourcepeerip_", "sourcepeername_", "docid", "docidtemp", "docversion_", "docname_",
																	"docsize_", "acttime_", "isactive_", "deaction", "deacttime_", "comment_" };

			proceduresParams["Insert_AutoProperty"] = new string[] { "schemaid_", "propid_", "format_" };
			proceduresParams["GetNext_AutoProperty"] = new string[] { "schemaid_", "propid_", "current_" };
			proceduresParams["Add_AutoLiterals"] = new string[] { "predid", "schemaid_", "propid_", "isapplication" };
			proceduresParams["Add_YearAutoLiterals"] = new string[] { "predid", "schemaid_", "autotextvalue", "isapplication" };

			// Keys are matched exactly and case-sensitively against the procedure name callers
			// pass.
			proceduresParams["Jion_Predicates"] = new string[] { "frompredid", "topredid", "joinseparator" };

			proceduresParams["Insert_RdfStatement"] = new string[] { "subject_", "predicate_", "object_" };

			proceduresParams["Insert_Schema"] = new string[] { "schemaid_", "body_" };
			proceduresParams["Update_Schema"] = new string[] { "schemaid_", "body_" };
		}

		//Verifies if db is present for this connectionString
		public static bool Verify(string connectionString)
		{
			// Never returns false: a bad provider fails in the constructor, and a failed Open
			// throws straight out of this method.
			DBCommand dbCommand = new DBCommand(connectionString);
			dbCommand.dbConnection.Open();
			dbCommand.dbConnection.Close();

			return true;
		}

		public DBCommand(string connectionString)
		{
			try
			{
				// The Provider entry picks the database type and is then cleared, because
				// SqlConnection and OracleConnection reject that keyword.
				type = Configuration.GetDatabaseType(Configuration.GetConnectionStringValue(connectionString, "Provider"));
				connectionString = Configuration.SetConnectionStringValue(connectionString, "Provider", null);

				dbConnection = (type == eDatabaseType.MsSql ? (IDbConnection)new SqlConnection(connectionString) : (IDbConnection)new OracleConnection(connectionString));
			}
			catch (Exception ex)
			{
				throw new LansaRelException(RC.Messages.DatabaseConnectionFailed, ex);
			}
		}

		public void BeginTransaction()
		{
			try
			{
				// Opens only from Closed, so a second BeginTransaction on an open connection skips
				// this step.
				if (dbConnection.State == ConnectionState.Closed)
				{
					dbConnection.Open();
				}

				dbTransaction = dbConnection.BeginTransaction();
			}
			catch (Exception ex)
			{
				throw new LansaRelException(RC.Messages.DatabaseConnectionFailed, ex);
			}
		}

		public void Commit()
		{
			try
			{
				// A transaction that has already completed reports a null Connection and is
				// skipped rather than committed again.
				if (dbTransaction != null && dbTransaction.Connection != null)
				{
					dbTransaction.Commit();
				}
				// Cleared before closing so later calls close the connection themselves. If Commit
				// throws, the field stays set and the connection stays open.
				dbTransaction = null;

				dbConnection.Close();
			}
			catch (Exception ex)
			{
				throw new LansaRelException(RC.Messages.DatabaseConnectionFailed, ex);
			}
		}

		public void RollBack()
		{
			try
			{
				if (dbTransaction != null && dbTransaction.Connection != null)
				{
					dbTransaction.Rollback();
				}
				dbTransaction = null;

				dbConnection.Close();
			}
			catch (Exception ex)
			{
				throw new LansaRelException(RC.Messages.DatabaseConnectionFailed, ex);
			}
		}

		/// <summary>
		/// Returns every row of the first result table, or none when the query produced no result
		/// set.
		/// </summary>
		public void ExecQuery(string sql, out DataRow[] dataRows)
		{
			DataTable dataTable;

			ExecQuery(sql, out dataTable);

			dataRows = dataTable.Select();
		}

		public void ExecQuery(string sql, out DataTable dataTable)
		{
			IDbConnection connection;
			IDbDataAdapter dataAdapter = null;

			try
			{
				ConnectionState state = dbConnection.State;
				// While the shared connection is busy executing or fetching, the query runs on a
				// second connection built from the same string.
				if (state == ConnectionState.Executing || state == ConnectionState.Fetching)
				{
					connection = type == eDatabaseType.MsSql ?
						(IDbConnection)new SqlConnection(dbConnection.ConnectionString)
						: (IDbConnection)new OracleConnection(dbConnection.ConnectionString);
				}
				else
				{
					connection = dbConnection;
				}

				dataAdapter = type == eDatabaseType.MsSql ? (IDbDataAdapter)new SqlDataAdapter() : (IDbDataAdapter)new OracleDataAdapter();

				if (Environment.DebugMode)
				{
					Log.Add("LansaRel.Query.log", RC.LogHeaders.Query, sql);
				}

				dataAdapter.SelectCommand = type == eDatabaseType.MsSql ? (IDbCommand)new SqlCommand(sql) : (IDbCommand)new OracleCommand(sql);
				dataAdapter.SelectCommand.Connection = connection;
				dataAdapter.SelectCommand.CommandTimeout = Environment.QueryTimeout;
				dataAdapter.SelectCommand.Transaction = dbTransaction;
				DataSet dataSet = new DataSet();
				// Fill opens a closed connection itself and restores its prior state, so this
				// overload leaves the connection as it found it.
				dataAdapter.Fill(dataSet);

				// A statement with no result set yields an empty table rather than null.
				if (dataSet.Tables.Count > 0)
					dataTable = dataSet.Tables[0];
				else
					dataTable = new DataTable();
			}
			catch (Exception ex)
			{
				throw new LansaRelException(RC.Messages.DatabaseConnectionFailed, ex);
			}
			finally
			{
				if (dataAdapter != null)
				{
					((IDisposable)dataAdapter).Dispose();
				}
			}
		}

		public void ExecQuery(string sql)
		{
			// Always wraps failures in LansaRelException.
			ExecQuery(sql, true);
		}

		/// <summary>
		/// With logException false, the provider's own exception is rethrown unchanged.
		/// </summary>
		internal void ExecQuery(string sql, bool logException)
		{
			try
			{
				if (dbConnection.State != ConnectionState.Open)
				{
					dbConnection.Open();
				}

				IDbCommand dbCommand = type == eDatabaseType.MsSql ? (IDbCommand)new SqlCommand() : (IDbCommand)new OracleCommand();
				dbCommand.Connection = dbConnection;
				dbCommand.Transaction = dbTransaction;
				if (Environment.DebugMode)
				{
					Log.Add("LansaRel.Query.log", RC.LogHeaders.Query, sql);
				}
				dbCommand.CommandText = sql;
				dbCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				if (logException)
				{
					throw new LansaRelException(RC.Messages.DatabaseConnectionFailed, ex);
				}
				else
				{
					throw;
				}
			}
			finally
			{
				// Without a transaction, the connection is closed after every statement, whether
				// or not it succeeded.
				if (dbTransaction == null && dbConnection != null)
				{
					dbConnection.Close();
				}
			}
		}

		/// <summary>
		/// Command over the shared connection and transaction with the values bound as parameters
		/// p0, p1, ... (written @p0 in sql; Oracle takes them as :p0).
		/// </summary>
		private IDbCommand CreateCommand(string sql, object[] args)
		{
			// Every occurrence of @p is rewritten, so other text in the statement that contains @p
			// changes too.
			if (type != eDatabaseType.MsSql)
				sql = sql.Replace("@p", ":p");
			IDbCommand dbCommand = type == eDatabaseType.MsSql ? (IDbCommand)new SqlCommand(sql) : (IDbCommand)new OracleCommand(sql);
			dbCommand.Connection = dbConnection;
			dbCommand.Transaction = dbTransaction;
			dbCommand.CommandTimeout = Environment.QueryTimeout;
			for (int i = 0; i < args.Length; i++)
			{
				IDbDataParameter dataParam = dbCommand.CreateParameter();
				// Oracle parameter names carry no prefix. For example, args {5, null} on MsSql
				// bind @p0 = 5 and @p1 = DBNull.
				dataParam.ParameterName = (type == eDatabaseType.MsSql ? "@p" : "p") + i;
				// Null is sent as DBNull, because a parameter whose Value is null counts as not
				// supplied.
				dataParam.Value = args[i] == null ? DBNull.Value : args[i];
				dbCommand.Parameters.Add(dataParam);
			}
			if (Environment.DebugMode)
			{
				// Logs the statement text after any rewrite; parameter values are not logged.
				Log.Add("LansaRel.Query.log", RC.LogHeaders.Query, sql);
			}
			return dbCommand;
		}

		/// <summary>
		/// Runs a query with parameters (see CreateCommand).
		/// </summary>
		internal void ExecQuery(string sql, out DataTable dataTable, params object[] args)
		{
			try
			{
				if (dbConnection.State != ConnectionState.Open)
				{
					dbConnection.Open();
				}
				IDbDataAdapter dataAdapter = type == eDatabaseType.MsSql ? (IDbDataAdapter)new SqlDataAdapter() : (IDbDataAdapter)new OracleDataAdapter();
				dataAdapter.SelectCommand = CreateCommand(sql, args);
				DataSet dataSet = new DataSet();
				dataAdapter.Fill(dataSet);
				// An empty table stands in when no result set comes back.
				dataTable = dataSet.Tables.Count > 0 ? dataSet.Tables[0] : new DataTable();
			}
			catch (Exception ex)
			{
				throw new LansaRelException(RC.Messages.DatabaseConnectionFailed, ex);
			}
			finally
			{
				if (dbTransaction == null && dbConnection != null)
				{
					dbConnection.Close();
				}
			}
		}

		/// <summary>
		/// Runs a statement with parameters (see CreateCommand).
		/// </summary>
		internal void ExecNonQuery(string sql, params object[] args)
		{
			try
			{
				if (dbConnection.State != ConnectionState.Open)
				{
					dbConnection.Open();
				}
				// The command is built after the connection is opened and runs in the current
				// transaction, if there is one.
				CreateCommand(sql, args).ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				throw new LansaRelException(RC.Messages.DatabaseConnectionFailed, ex);
			}
			finally
			{
				if (dbTransaction == null && dbConnection != null)
				{
					dbConnection.Close();
				}
			}
		}

		//Execute procedure
		public object[] ExecProcedure(string procedureName, params object[] args)
		{
			object[] result = null;

			try
			{
				if (dbConnection.State != ConnectionState.Open)
				{
					dbConnection.Open();
				}

				IDbCommand dbCommand = type == eDatabaseType.MsSql ? (IDbCommand)new SqlCommand() : (IDbCommand)new OracleCommand();
				dbCommand.Connection = dbConnection;
				dbCommand.Transaction = dbTransaction;
				dbCommand.CommandType = CommandType.StoredProcedure;
				dbCommand.CommandText = procedureName;

				// SqlClient procedure parameters carry an @ prefix; Oracle ones do not.
				string charParam = type == eDatabaseType.MsSql ? "@" : "";
				int index = 0;
				// An unknown procedure name gives a null lookup, and the resulting
				// NullReferenceException is wrapped below.
				foreach (string param in (string[])proceduresParams[procedureName])
				{
					object paramValue = null;
					try
					{
						// Missing trailing arguments are bound as null because the index error is
						// swallowed; extra arguments are ignored.
						paramValue = args[index++];
					}
					catch { }

					IDbDataParameter dataParam;
					if (type == eDatabaseType.MsSql)
					{
						dataParam = ((SqlCommand)dbCommand).Parameters.AddWithValue(charParam + param, paramValue);
					}
					else
					{
						// Empty strings are sent to Oracle as null.
						if (paramValue != null && paramValue.GetType() == typeof(string) && paramValue.ToString().Length == 0)
							paramValue = null;
						dataParam = ((OracleCommand)dbCommand).Parameters.Add(new OracleParameter(charParam + param, paramValue));
					}

					// Adjusts direction, size or type for specific parameters. Each continue moves
					// on to the next parameter name.
					switch (procedureName)
					{
						case "Insert_AccessLevel":
							{
								switch (param)
								{
									case "lvl_":
										// lvl_ is both sent and read back; its post-execution
										// value becomes the result.
										dataParam.Direction = ParameterDirection.InputOutput;
										continue;
								}

								continue;
							}
						case "Set_AccessLevel":
							{
								if (param == "oldlvl_")
									dataParam.Direction = ParameterDirection.InputOutput;
								continue;
							}
						case "GetNext_AutoProperty":
							{
								switch (param)
								{
									case "current_":
										dataParam.Direction = ParameterDirection.Output;
										// A size is needed for a variable-length output value.
										dataParam.Size = 20;
										continue;
								}
								continue;
							}
						case "Insert_Activity":
							{
								switch (param)
								{
									case "acvid_":
										// acvid_ is output-only and read back as an Int32.
										dataParam.DbType = DbType.Int32;
										dataParam.Direction = ParameterDirection.Output;
										continue;
									case "collaborationid_":
										// collaborationid_ is sent and its updated value is
										// returned as the second result.
										dataParam.Direction = ParameterDirection.InputOutput;
										dataParam.Size = 20;
										continue;
									case "docversion_":
										dataParam.Direction = ParameterDirection.InputOutput;
										dataParam.Size = 20;
										continue;
									case "docsize_":
										// On Oracle the Number type is set through the
										// provider-specific property, since the shared DbType path
										// is used only for MsSql.
										if (type == eDatabaseType.MsSql)
											dataParam.DbType = DbType.Int64;
										else
											((OracleParameter)dataParam).OracleType = OracleType.Number;

										continue;
								}
								continue;
							}
					}
				}

				dbCommand.ExecuteNonQuery();

				// Only the four procedures listed here return values; all other procedures return
				// null.
				switch (procedureName)
				{
					case "Insert_AccessLevel":
						{
							result = new object[] { ((IDbDataParameter)dbCommand.Parameters[charParam + "lvl_"]).Value };
							break;
						}
					case "Set_AccessLevel":
						{
							result = new object[] { ((IDbDataParameter)dbCommand.Parameters[charParam + "oldlvl_"]).Value };
							break;
						}
					case "GetNext_AutoProperty":
						{
							result = new object[] { ((IDbDataParameter)dbCommand.Parameters[charParam + "current_"]).Value };
							break;
						}
					case "Insert_Activity":
						{
							// Returns two values: the new acvid_ converted to int, and the
							// collaborationid_ value as the provider returned it.
							result = new object[] { Convert.ToInt32(((IDbDataParameter)dbCommand.Parameters[charParam + "acvid_"]).Value), ((IDbDataParameter)dbCommand.Parameters[charParam + "collaborationid_"]).Value };
							break;
						}
				}
			}
			catch (Exception ex)
			{
				throw new LansaRelException(RC.Messages.DatabaseConnectionFailed, ex);
			}
			finally
			{
				// Close only when no transaction is pending, so work inside a transaction shares
				// one open connection.
				if (dbTransaction == null && dbConnection != null)
				{
					dbConnection.Close();
				}
			}

			// Null for procedures that have no output mapping.
			return result;
		}
	}
}
