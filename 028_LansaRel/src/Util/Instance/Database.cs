#region Using Directives

using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Security.Cryptography;
using System.DirectoryServices;

using LansaRel.Core;
using Microsoft.Win32;
using Version = System.Version;

#endregion

namespace LansaRel.Util.Instance
{
	internal class Database
	{
		#region Initialize

		private static eDatabaseType type = eDatabaseType.MsSql;

		private class SQL
		{
			public class MsSql
			{
				public const string DropDb = "If Exists (Select Name From master.dbo.sysdatabases Where Name = N'{0}') Drop Database [{0}]";
				public const string CreateDb = "Create Database [{0}]";
				public const string ShowOption = "sp_configure 'show advanced option',1 \\n\\r reconfigure";
				public const string MaxMem = "SP_CONFIGURE 'max server memory',21";

				public const string InsertSchema = "Insert into RDF_Schema (Id, Body) Values ('{0}', '{1}')";

				// Connection Strings
				public const string WinAuthCnn = "Provider=SQLOLEDB;Data Source={0};Integrated Security=SSPI;Initial Catalog={1}";

				// Check Connection String
				public const string User = "select * from sysusers where name = '{0}'";
			}

			public class Oracle
			{
				public const string DropUser = "Drop user {0} CASCADE";
				public const string CreateUser = "CREATE USER {0} IDENTIFIED BY \"{1}\" DEFAULT TABLESPACE USERS TEMPORARY TABLESPACE TEMP PROFILE DEFAULT";
				public const string GrantUser = "GRANT DBA TO {0}\n/\nGRANT CONNECT TO {0}";
			}
		}

		// Procedures
		private static void ExecuteProcedure(string connectionString, string procedureName, 
			IDbDataParameter[] parameters)
		{
			// The connection is opened before the try, so a failed Open leaves nothing to close;
			// the command type follows the connection type, and the OleDb branch is taken only for
			// a connection that is neither Sql nor Oracle.
			IDbConnection cnn = GetDbConnection(connectionString);
			cnn.Open();
			try
			{
				IDbCommand cmd;
				if (cnn is SqlConnection)
				{
					cmd = new SqlCommand();
				}
				else if (cnn is OracleConnection)
				{
					cmd = new OracleCommand();
				}
				else
				{
					cmd = new OleDbCommand();
				}
				
				cmd.Connection = cnn;
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = procedureName;

				if (parameters != null)
				{
					foreach (IDbDataParameter param in parameters)
					{
						// SqlClient needs the "@" prefix on parameter names, while Oracle takes
						// the bare name; OleDb parameters are added as passed, so one
						// OleDbParameter instance can only belong to one command.
						if (cnn is SqlConnection)
						{
							((SqlCommand)cmd).Parameters.AddWithValue("@" + param.ParameterName, param.Value);
						}
						else if (cnn is OracleConnection)
						{
							((OracleCommand)cmd).Parameters.Add(param.ParameterName, param.Value);
						}
						else
						{
							((OleDbCommand)cmd).Parameters.Add(param);
						}
					}
				}

				cmd.ExecuteNonQuery();
			}
			finally
			{
				cnn.Close();
			}
		}

		// Sql
		private static void ExecuteSql(string connectionString, string sql)
		{
			ExecuteSql(connectionString, sql, null);
		}
		/// <summary>
		/// When delimiter is null the whole text runs as a single batch; otherwise it is split on
		/// every delimiter, blank pieces are skipped, and each piece runs in order on one open
		/// connection. Example: "A\n/\nB\n/\n" with "\n/\n" runs "A" then "B".
		/// </summary>
		private static void ExecuteSql(string connectionString, string sql, string delimiter)
		{
			IDbConnection cnn = GetDbConnection(connectionString);
			try
			{
				cnn.Open();

				IDbCommand cmd;
				if (cnn is SqlConnection)
				{
					cmd = new SqlCommand(sql);
				}
				else
				{
					cmd = new OracleCommand(sql);
				}
				cmd.Connection = cnn;

				// Parse sqls
				ArrayList sqls = new ArrayList();
				if (delimiter == null)
				{
					sqls.Add(sql.Trim());
				}
				else
				{
					int start = 0;
					int pos = 0;
					do
					{
						pos = sql.IndexOf(delimiter, start);
						if (pos == -1)
						{
							pos = sql.Length;
						}

						// Acquire one SQL
						string s = sql.Substring(start, pos - start).Trim();
						if (s.Length > 0)
						{
							sqls.Add(s);
						}
						// Stepping past the full delimiter length keeps its characters out of the
						// next statement; the loop ends once start reaches the end of the text.
						start = pos + delimiter.Length;
					} while (start < sql.Length);
				}

				// Execute sqls
				foreach (string s in sqls)
				{
					cmd.CommandText = s;
					cmd.ExecuteNonQuery();
				}
			}
			finally
			{
				cnn.Close();
			}
		}

		// Connection
		private static IDbConnection GetDbConnection(string connectionString)
		{
			// Every connection built here sets the shared static type field, so the
			// Upgrade/Initial branches that read type afterwards follow the provider of the last
			// connection string opened.
			type = Configuration.GetDatabaseType(Configuration.GetConnectionStringValue(connectionString, "Provider"));

			// The Provider key is removed because SqlConnection and OracleConnection reject it;
			// any provider other than the SQL Server one is opened with OracleConnection.
			connectionString = Configuration.SetConnectionStringValue(connectionString, "Provider", null);

			if (type != eDatabaseType.MsSql)
			{
				IDbConnection cnn = new OracleConnection(connectionString);
				return cnn;
			}
			return new SqlConnection(connectionString);
		}

		// Verify connection string
		private static bool CheckConnectionString(string connectionString)
		{
			try
			{
				IDbConnection cnn = GetDbConnection(connectionString);

				cnn.Open();
				cnn.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}

		// Repair connection string
		private static string RepairConnectionString(string server, string productCode)
		{
			// Windows authentication on master
			string cnnStr = String.Format(SQL.MsSql.WinAuthCnn, server, "master");
				
			// Create a new sysadmin login
			string password = GetPassword(productCode);
			// Login names are tried as f!le$phe1e_1, f!le$phe1e_2, ... until AddUser succeeds;
			// AddUser only reports false when dropping an existing login fails, so any other
			// failure throws out of this loop instead of advancing.
			string loginName;
			int i = 0;
			do
			{
				i++;
				loginName = "f!le$phe1e_" + i;
			} while (!AddUser(cnnStr, loginName, password));

			// Return connection string
			return Configuration.MakeConnectionString(server, "master", loginName, password );
		}

		private static void ClearMSDESetting()
		{
			string registryPath = @"SOFTWARE\Microsoft\Microsoft SQL Server\LANSAREL\Setup";

			try
			{
				RegistryKey setupLM = Registry.LocalMachine.OpenSubKey(registryPath, true);
				if (setupLM != null)
				{
					setupLM.DeleteValue("LansaRel");
					setupLM.Close();
				}
			}
			catch
			{
			}
		}

		// Password Generator
		private static string GetPassword(string param)
		{
			if (param == "LansaRel")
			{
				return param;
			}

			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] keyBytes = md5.ComputeHash(Encoding.ASCII.GetBytes(param));
			string key = Convert.ToBase64String(keyBytes, 0, keyBytes.Length);
			byte[] instanceKeyBytes = md5.ComputeHash(Encoding.ASCII.GetBytes(InstanceManager.Key));
			string instanceKey = Convert.ToBase64String(instanceKeyBytes, 0, instanceKeyBytes.Length);

			return Cryptography.Encrypt(instanceKey, key);
		}

		/// <summary>
		/// Only applies to data sources naming a "\lansarel" instance; any other connection
		/// string is returned unchanged. The work runs on master with the old password.
		/// </summary>
		private static string ChangePassword(string cnnStr, string newPass, string oldPass)
		{
			// Changing...
			string server = Configuration.GetConnectionStringValue(cnnStr, "Data Source");
			if (server.ToLower().IndexOf("\\lansarel") != -1)
			{
				string masterCnnStr = Configuration.SetConnectionStringValue(cnnStr, "initial catalog", "master");
				masterCnnStr = Configuration.SetConnectionStringValue(masterCnnStr, "password", oldPass);

				OleDbParameter[] parameters;
				// With the "LansaRel" password the current login is moved to a random password,
				// and a f!le$phe1e sysadmin login is created with the old password; failures are
				// ignored so a rerun where the login already exists carries on.
				if (oldPass == "LansaRel")
				{
					string rand = Guid.NewGuid().ToString();
					try
					{
						#region sp_password
						parameters = new OleDbParameter[2];
						parameters[0] = new OleDbParameter("old", oldPass);
						parameters[1] = new OleDbParameter("new", rand);
						ExecuteProcedure(masterCnnStr, "sp_password", parameters);
						#endregion

						#region sp_addlogin
						string randCnnStr = Configuration.SetConnectionStringValue(masterCnnStr, "password", rand);

						parameters = new OleDbParameter[2];
						parameters[0] = new OleDbParameter("loginame", "f!le$phe1e");
						parameters[1] = new OleDbParameter("passwd", oldPass);
						ExecuteProcedure(randCnnStr, "sp_addlogin", parameters);
						#endregion

						#region sp_addsrvrolemember
						parameters = new OleDbParameter[2];
						parameters[0] = new OleDbParameter("loginame", "f!le$phe1e");
						parameters[1] = new OleDbParameter("rolename", "sysadmin");
						ExecuteProcedure(randCnnStr, "sp_addsrvrolemember", parameters);
						#endregion
					}
					catch
					{
					}
				}

				// From here both strings log in as f!le$phe1e, so the following sp_password
				// changes that login's password.
				masterCnnStr = Configuration.SetConnectionStringValue(masterCnnStr, "User ID", "f!le$phe1e");
				cnnStr = Configuration.SetConnectionStringValue(cnnStr, "User ID", "f!le$phe1e");

				if (newPass != oldPass)
				{
					//change password
					parameters = new OleDbParameter[2];
					parameters[0] = new OleDbParameter("old", oldPass);
					parameters[1] = new OleDbParameter("new", newPass);

					try
					{
						// After the password changes, the registry value holding the old password
						// is removed so the next run uses the product code password.
						ExecuteProcedure(masterCnnStr, "sp_password", parameters);
						ClearMSDESetting();
					}
					catch
					{
						throw new Exception("Instance error.");
					}
				}
				cnnStr = Configuration.SetConnectionStringValue(cnnStr, "password", newPass);
			}
			return cnnStr;
		}

		/// <summary>
		/// Looks the name up in sysusers of the database the connection string opens; any returned
		/// row counts as existing.
		/// </summary>
		private static bool UserExists(string connectionStr, string userName)
		{
			OleDbConnection cnn = new OleDbConnection(connectionStr);
			OleDbCommand cmd = new OleDbCommand(
				"select * from sysusers where name = ?", cnn);
			cmd.Parameters.AddWithValue("name", userName);
				
			cnn.Open();
			object value = cmd.ExecuteScalar();
			cnn.Close();

			return value != null;
		}

		private static bool LoginExists(string connectionStr, string loginName)
		{
			OleDbConnection cnn = new OleDbConnection(connectionStr);
			OleDbCommand cmd = new OleDbCommand(
				"select * from master.dbo.syslogins where name = ?", cnn);
			cmd.Parameters.AddWithValue("name", loginName);

			cnn.Open();
			object value = cmd.ExecuteScalar();
			cnn.Close();

			return value != null;
		}

		private static bool AddUser(string connectionStr, string loginName, string password)
		{
			// Drop if user exists
			OleDbParameter[] parameters;
			// The database user has to be dropped before its login, or sp_droplogin fails.
			if (UserExists(connectionStr, loginName))
			{
				parameters = new OleDbParameter[1];
				parameters[0] = new OleDbParameter("name_in_db", loginName);
				ExecuteProcedure(connectionStr, "sp_dropuser", parameters);
			}

			// Drop if login exists
			try
			{
				// A failing sp_droplogin is also what happens when no such login exists, so a name
				// that was never used carries on to be created.
				parameters = new OleDbParameter[1];
				parameters[0] = new OleDbParameter("loginame", loginName);
				ExecuteProcedure(connectionStr, "sp_droplogin", parameters);
			}
			catch
			{
				if (LoginExists(connectionStr, loginName))
				{
					return false;
				}
			}

			// Login
			parameters = new OleDbParameter[3];
			parameters[0] = new OleDbParameter("loginame", loginName);
			parameters[1] = new OleDbParameter("passwd", password);
			parameters[2] = new OleDbParameter("defdb", "master");
			ExecuteProcedure(connectionStr, "sp_addlogin", parameters);

			// Server-role
			parameters = new OleDbParameter[2];
			parameters[0] = new OleDbParameter("loginame", loginName);
			parameters[1] = new OleDbParameter("rolename", "sysadmin");
			ExecuteProcedure(connectionStr, "sp_addsrvrolemember", parameters);

			// User
			parameters = new OleDbParameter[3];
			parameters[0] = new OleDbParameter("loginame", loginName);
			// A null name_in_db leaves the user name to sp_adduser.
			parameters[1] = new OleDbParameter("name_in_db", null);
			parameters[2] = new OleDbParameter("grpname", "db_owner");
			ExecuteProcedure(connectionStr, "sp_adduser", parameters);

			return true;
		}

		// Schema
		private static void UpdateSchema(string connectionString, string schemaID)
		{
			ExecuteProcedure(connectionString, "Update_Schema", 
				new SqlParameter[]
					{
						new SqlParameter("schemaid_", schemaID),
						new SqlParameter("body_", InstanceManager.GetContentString("Schemas." + schemaID + ".rdf"))
					});
		}
		private static void InsertSchema(string connectionString, string schemaID)
		{
			ExecuteProcedure(connectionString, "Insert_Schema", 
				new SqlParameter[]
					{
						new SqlParameter("schemaid_", schemaID),
						new SqlParameter("body_", InstanceManager.GetContentString("Schemas." + schemaID + ".rdf"))
					});
		}

		//-----Public static Functions---------------------------------------------
		public static bool VerifyConnection(ref string connectionString, bool decrypt)
		{
			// Database
			type = Configuration.GetDatabaseType(Configuration.GetConnectionStringValue(connectionString, "Provider"));

			// If is Oracle
			if (type == eDatabaseType.OracleNative)
			{
				return true;
			}

			bool cannotConnect = false;
			if (connectionString != null)
			{
				string cnnStr = connectionString;
				string productCode = "{F9EC59A0-A474-495D-B6F3-AAB27775673A}";
				if (decrypt)
				{
					try
					{
						cnnStr = InstanceManager.Decrypt(connectionString);
					}
					catch
					{
						return false;
					}
				}
				else
				{
					// Check if old registry key exist
					string oldPassword = "";
					string registryPath = @"SOFTWARE\Microsoft\Microsoft SQL Server\LANSAREL\Setup";

					try
					{
						RegistryKey setupLM = Registry.LocalMachine.OpenSubKey(registryPath, true);
						if (setupLM != null)
						{
							// A missing value throws here and falls to the catch, giving an empty
							// old password.
							oldPassword = setupLM.GetValue("LansaRel").ToString();
							setupLM.Close();
						}
					}
					catch
					{
						oldPassword = "";
					}

					// Any stored value other than "LansaRel" is treated as already moved to the
					// product code password.
					if (oldPassword != "LansaRel")
					{
						oldPassword = productCode;
					}

					cnnStr = ChangePassword(cnnStr, GetPassword(productCode), GetPassword(oldPassword));
				}

				string server = Configuration.GetConnectionStringValue(cnnStr, "Data Source");

				string masterCnnStr = Configuration.SetConnectionStringValue(cnnStr, "initial catalog", "master");
				if (!CheckConnectionString(masterCnnStr) && server.ToLower().IndexOf("\\lansarel") != -1)
				{
					// Change LansaRel data source into MachineName
					string localServer = System.Environment.MachineName + @"\LansaRel";
					masterCnnStr = Configuration.SetConnectionStringValue(masterCnnStr, "Data Source", localServer);
					if (!CheckConnectionString(masterCnnStr))
					{
						cannotConnect = true;
					}
					else
					{
						cnnStr = Configuration.SetConnectionStringValue(cnnStr, "Data Source", localServer);
					}

					if (cannotConnect)
					{
						string dbname = Configuration.GetConnectionStringValue(cnnStr, "Initial Catalog");
						// A new login is only made when the string names a database, so the
						// repaired string can point back to it.
						if (dbname != "")
						{
							cnnStr = RepairConnectionString(server, productCode);
							cnnStr = Configuration.SetConnectionStringValue(cnnStr, "Initial Catalog", dbname);
							cannotConnect = false;
						}
					}
				}
				connectionString = cnnStr;
			}

			return !cannotConnect;
		}

		/// <summary>
		/// Uses the type left by the last connection string handled, so that string has to have
		/// been processed first. SQL Server: the database is dropped and created again; Oracle: the
		/// user can be created and all sequences and tables are dropped. After that procedures,
		/// tables, constants, initial rows and schemas are loaded.
		/// </summary>
		public static void Initial(ref string connectionString, string name)
		{
			string dbName;
			if (type == eDatabaseType.MsSql)
			{
				// Get DBName from configure file
				if (connectionString == null)
				{
					string cnnStr = InstanceManager.Decrypt(
						InstanceManager.DefaultInstanceConfig.RawConnectionString);

					if (cnnStr == "" || 
						cnnStr.ToUpper().IndexOf("INITIAL CATALOG") == -1 ||
						cnnStr.ToUpper().IndexOf("DATA SOURCE") == -1 ||
						cnnStr.ToUpper().IndexOf("PASSWORD") == -1)
					{
						throw new ArgumentException();
					}

					dbName = Configuration.GetConnectionStringValue(cnnStr, "Initial Catalog");
					// A named instance other than the local machine gets its own database, for
					// example catalog "Docs" and name "HOST\Sales" give "Docs_Sales".
					if (name != null && name != "" && String.Compare(name, System.Environment.MachineName, true) != 0)
					{
						dbName = dbName + "_" + 
							((name.IndexOf('\\') != -1) ? name.Split('\\')[1] : name);
					}
					connectionString = Configuration.SetConnectionStringValue(
						cnnStr, "Initial Catalog", dbName);
				}
				else
				{
					dbName = Configuration.GetConnectionStringValue(connectionString, "Initial Catalog");
				}

				string masterCnnStr = Configuration.SetConnectionStringValue(connectionString, "Initial Catalog", "master");

				// Mssql - Drop database first
				ExecuteSql(masterCnnStr, String.Format(SQL.MsSql.DropDb, dbName));

				// Mssql - Create database
				ExecuteSql(masterCnnStr, String.Format(SQL.MsSql.CreateDb, dbName));

				// Mssql - Set MS SQL Server max memory to 21MB
				try
				{
					// These run on the new database, and any failure is ignored so the install
					// continues.
					ExecuteSql(connectionString, SQL.MsSql.ShowOption);
					ExecuteSql(connectionString, SQL.MsSql.MaxMem);
				}
				catch
				{
				}
			}
			else
			{
				// Get DBName from configure file
				if (connectionString == null)
				{
					string cnnStr = InstanceManager.Decrypt(
						InstanceManager.DefaultInstanceConfig.RawConnectionString);

					if (cnnStr == "" || 
						cnnStr.ToUpper().IndexOf("DATA SOURCE") == -1 ||
						cnnStr.ToUpper().IndexOf("PASSWORD") == -1)
					{
						throw new ArgumentException();
					}

					connectionString = cnnStr;
				}

				string newUser = Configuration.GetConnectionStringValue(connectionString, "NewUsername");
				string newPass = Configuration.GetConnectionStringValue(connectionString, "NewPassword");
				string createUser = Configuration.GetConnectionStringValue(connectionString, "CreateUser");

				// These keys are only instructions for this method and would be rejected by the
				// Oracle client, so they are removed before any connection is opened.
				connectionString = Configuration.SetConnectionStringValue(connectionString, "NewUsername", null);
				connectionString = Configuration.SetConnectionStringValue(connectionString, "NewPassword", null);
				connectionString = Configuration.SetConnectionStringValue(connectionString, "CreateUser", null);

				// Create User
				if (String.Compare(createUser, "true", true) == 0)
				{
					try
					{
						ExecuteSql(connectionString, String.Format(SQL.Oracle.CreateUser, newUser, newPass));
						ExecuteSql(connectionString, String.Format(SQL.Oracle.GrantUser, newUser), "\n/\n");
					}
					catch
					{
					}
				}

				// Oracle - Change connection string
				connectionString = Configuration.SetConnectionStringValue(connectionString, "User ID", newUser);
				// Everything after this point runs as the new Oracle user.
				connectionString = Configuration.SetConnectionStringValue(connectionString, "Password", newPass);

				// Oracle - Drop all sequences and tables
				try
				{
					ExecuteProcedure(connectionString, "DROP_ALL_SEQ_AND_TABLE", null);
				}
				catch
				{
				}
			}

			// Create Procedures
			ExecuteSql(connectionString, 
				InstanceManager.GetContentString("Database." + type.ToString() + ".Procedures.sql"), "\n/\n");

			// Create Tables
			ExecuteSql(connectionString, 
				InstanceManager.GetContentString("Database." + type.ToString() + ".Tables.sql"), (type == eDatabaseType.MsSql) ? null : "\n/\n");

			// Create Const Tables
			ExecuteSql(connectionString, 
				InstanceManager.GetContentString("Database.InitialConsts.sql"), (type == eDatabaseType.MsSql) ? null : "\n");

			ExecuteSql(connectionString, 
				String.Format(InstanceManager.GetContentString("Database.Initials.sql"), 
					4063231, 1, 
					127, 1023, 
					135),
				(type == eDatabaseType.MsSql) ? null : "\n");

			// Create Schema data
			Assembly asm = Assembly.GetExecutingAssembly();	
			string[] resources = asm.GetManifestResourceNames();
			foreach (string resourceName in resources)
			{
				if (resourceName.StartsWith("LansaRel.Util.Instance.Schemas."))
				{
					string schemaID = resourceName.Replace("LansaRel.Util.Instance.Schemas.", "").Replace(".rdf", "");
					// This edition leaves out the DC, Legal and Accounting schemas.
					if (Edition.Get() == eEdition.ePDE)
					{
						switch (schemaID)
						{
							case "DC":
							case "Legal":
							case "Accounting":
								continue;
						}
					}

					InsertSchema(connectionString, schemaID);
				}
			}
		}

		/// <summary>
		/// Errors are swallowed so that uninstalling goes on even when the database cannot be
		/// reached. Pools are cleared first because pooled connections would keep the SQL Server
		/// database in use and block the drop.
		/// </summary>
		public static void UnInitial(Configuration cfg)
		{
			try
			{
				string connectionString = InstanceManager.Decrypt(cfg.RawConnectionString);

				type = Configuration.GetDatabaseType(Configuration.GetConnectionStringValue(connectionString, "Provider"));

				if (type == eDatabaseType.MsSql)
				{
					SqlConnection.ClearAllPools();

					// Mssql - Drop database
					ExecuteSql(Configuration.SetConnectionStringValue(connectionString, "Initial Catalog", "master"), 
						String.Format(SQL.MsSql.DropDb, Configuration.GetConnectionStringValue(connectionString, "Initial Catalog")));
				}
				else
				{
					new Action(() => OracleConnection.ClearAllPools())();

					// Oracle - Drop all sequences and tables
					ExecuteProcedure(connectionString, "DROP_ALL_SEQ_AND_TABLE", null);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Each step runs when version is below its threshold: a lower Major, or the same Major
		/// with a lower Build, and Minor is ignored. Steps run in ascending order and each logs its
		/// own failure, so a failed step does not stop later ones.
		/// </summary>
		public static void Upgrade(Configuration cfg, Version version)
		{
			AssemblyName asmName = Assembly.GetExecutingAssembly().GetName();
			string ver = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

			try
			{
				string connectionString = InstanceManager.Decrypt(cfg.RawConnectionString);

				Version version1010 = new Version("1.0.124");
				Version version2111 = new Version("2.2.134");
				Version version2112 = new Version("2.2.144");
				Version version2113 = new Version("2.2.155");
				Version version2114 = new Version("2.2.158");
				Version version2115 = new Version("2.2.159");
				Version version2116 = new Version("2.2.166");
				Version version2117 = new Version("2.2.173");
				Version version2118 = new Version("2.2.177");
				Version version2119 = new Version("2.2.182");
				Version version2120 = new Version("2.2.186");
				Version version2121 = new Version("2.2.187");
				Version version3122 = new Version("3.2.192");
				Version version3123 = new Version("3.2.198");
				Version version3124 = new Version("3.2.209");

				try
				{
					// This stored procedure refresh runs before all other steps, so the scripts
					// that come after can call the procedures it replaces.
					if ((version.Major < version2118.Major) || 
						((version.Major == version2118.Major) && (version.Build < version2118.Build)))
					{
						#region Upgrade Version 2.2.177(2.2.177)
						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.Usproc.sql"), "\n/\n");
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (Uusproc)");
				}

				#region version 2.2.122 (1.0.124)
				try
				{
					if ((version.Major < version1010.Major) || 
						((version.Major == version1010.Major) && (version.Build < version1010.Build)))
					{
						#region Upgrade Version 2.2.122(1.0.124)
						UpdateSchema(connectionString, "EDMS");

						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U10124.sql"));
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U10124)");
				}
				#endregion

				#region version 2.2.134 (2.1.1)
				try
				{
					if ((version.Major < version2111.Major) || 
						((version.Major == version2111.Major) && (version.Build < version2111.Build)))
					{
						#region Upgrade Version 2.1.1(2.2.134)
						UpdateSchema(connectionString, "EDMS");

						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U22134.sql"));
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U22134)");
				}
				#endregion

				#region version 2.2.144 (2.1.2)
				try
				{
					if ((version.Major < version2112.Major) || 
						((version.Major == version2112.Major) && (version.Build < version2112.Build)))
					{
						#region Upgrade Version 2.1.2(2.2.144)
						InsertSchema(connectionString, "Common");

						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U22144.sql"));
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U22144)");
				}
				#endregion

				// Save schemas
				#region version 2.2.155 (2.1.3)
				try
				{
					if ((version.Major < version2113.Major) || 
						((version.Major == version2113.Major) && (version.Build < version2113.Build)))
					{
						#region Upgrade Version 2.1.3(2.2.155)
						UpdateSchema(connectionString, "Common");
						UpdateSchema(connectionString, "EMail");
						UpdateSchema(connectionString, "Image");
						UpdateSchema(connectionString, "MP3");
						UpdateSchema(connectionString, "MPEG");
						UpdateSchema(connectionString, "MsExcel");
						UpdateSchema(connectionString, "MsPowerPoint");
						UpdateSchema(connectionString, "MsProject");
						UpdateSchema(connectionString, "MsTemplate");
						UpdateSchema(connectionString, "MsVisio");
						UpdateSchema(connectionString, "MsWord");
						UpdateSchema(connectionString, "PDF");
						UpdateSchema(connectionString, "RAR");
						UpdateSchema(connectionString, "RTF");
						UpdateSchema(connectionString, "Text");
						UpdateSchema(connectionString, "ZIP");

						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U22155.sql"));
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U22155)");
				}
				#endregion

				#region version 2.2.158 (2.1.4)
				try
				{
					if ((version.Major < version2114.Major) || 
						((version.Major == version2114.Major) && (version.Build < version2114.Build)))
					{
						#region Upgrade Version 2.1.4(2.2.158)
						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U22158.sql"));
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U22158)");
				}

				#endregion

				#region version 2.2.159 (2.1.5,2.2.5,2.3.1)
				try
				{
					if ((version.Major < version2115.Major) || 
						((version.Major == version2115.Major) && (version.Build < version2115.Build)))
					{
						#region Upgrade Version 2.1.5,2.2.5,2.3.1(2.2.159)
						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U22159Alter.sql"));

						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U22159Fill.sql"));
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U22159)");
				}

				#endregion

				#region version 2.2.166 (2.3.2)
				try
				{
					// Unlike the others, this check uses <=, so a database exactly at build 166
					// runs this step again.
					if ((version.Major < version2116.Major) || 
						((version.Major == version2116.Major) && (version.Build <= version2116.Build)))
					{
						#region Upgrade Version 2.3.2(2.2.166)
						UpdateSchema(connectionString, "Activity");

						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U22166.sql"));
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U22166)");
				}
				#endregion

				#region version 2.2.173 (2.3.3)
				try
				{
					if ((version.Major < version2117.Major) || 
						((version.Major == version2117.Major) && (version.Build < version2117.Build)))
					{
						#region Upgrade Version 2.3.3(2.2.173)
						UpdateSchema(connectionString, "EMail");
						UpdateSchema(connectionString, "PDF");
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U22173)");
				}
				#endregion

				#region version 2.2.177 (2.3.5)
				try
				{
					if ((version.Major < version2118.Major) || 
						((version.Major == version2118.Major) && (version.Build < version2118.Build)))
					{
						#region Upgrade Version 2.2.177(2.3.5)
						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U22177.sql"), "\n/\n");
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U22177)");
				}
				#endregion

				#region version 2.2.182 (2.3.6,3.0.1)
				try
				{
					if ((version.Major < version2119.Major) || 
						((version.Major == version2119.Major) && (version.Build < version2119.Build)))
					{
						#region Upgrade Version 2.2.182(2.3.6,3.0.1)
						UpdateSchema(connectionString, "DC");
						UpdateSchema(connectionString, "PDF");
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U22182)");
				}
				#endregion

				#region version 2.2.186 (3.0.2,3.1.1)
				try
				{
					if ((version.Major < version2120.Major) || 
						((version.Major == version2120.Major) && (version.Build < version2120.Build)))
					{
						#region Upgrade Version 2.2.186(3.0.2,3.1.1)
						InsertSchema(connectionString, "XMP");
						UpdateSchema(connectionString, "PDF");
						UpdateSchema(connectionString, "EMail");

						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U22186.sql"));
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U22186)");
				}
				#endregion

				#region version 2.2.187 (3.2.1)
				try
				{
					if ((version.Major < version2121.Major) || 
						((version.Major == version2121.Major) && (version.Build < version2121.Build)))
					{
						#region Upgrade Version 2.2.187(3.2.1)
						UpdateSchema(connectionString, "MP3");
						UpdateSchema(connectionString, "MPEG");
						UpdateSchema(connectionString, "MsExcel");
						UpdateSchema(connectionString, "MsPowerPoint");
						UpdateSchema(connectionString, "MsTemplate");
						UpdateSchema(connectionString, "MsVisio");
						UpdateSchema(connectionString, "MsWord");
						UpdateSchema(connectionString, "PDF");
						UpdateSchema(connectionString, "RTF");
						InsertSchema(connectionString, "CAD");
						InsertSchema(connectionString, "Web");

						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U22187.sql"));
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U22187)");
				}
				#endregion

				#region version 3.2.192 (3.2.2,3.2.3)
				try
				{
					if ((version.Major < version3122.Major) || 
						((version.Major == version3122.Major) && (version.Build < version3122.Build)))
					{
						#region Upgrade Version 3.2.192(3.2.2)
						UpdateSchema(connectionString, "EDMS");

						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U32192.sql"), "\n/\n");
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U32192)");
				}
				#endregion

				#region version 3.2.198 (4.0)
				try
				{
					if ((version.Major < version3123.Major) || 
						((version.Major == version3123.Major) && (version.Build < version3123.Build)))
					{
						#region Upgrade Version 3.2.198(4.0)
						InsertSchema(connectionString, "OpenDocument");

						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U32198.sql"));
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U32198)");
				}
				#endregion

				#region version 3.2.209 (4.2)
				try
				{
					if ((version.Major < version3124.Major) || 
						((version.Major == version3124.Major) && (version.Build < version3124.Build)))
					{
						#region Upgrade Version 3.2.209(4.2)
						InsertSchema(connectionString, "LansaRelRecord");

						ExecuteSql(connectionString, 
							InstanceManager.GetContentString("Database.MsSql.U32209.sql"));
						#endregion
					}
				}
				catch (Exception e)
				{
					Log.Add(e, asmName.Name, ver + " (U32209)");
				}
				#endregion

				// Install root
				RegistryKey root = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot");
				string rootPath = "";
				try
				{
					if (root != null)
					{
						rootPath = root.GetValue("Path").ToString();
						root.Close();
					}
				}
				catch
				{
				}
			}
			catch (Exception e)
			{
				Log.Add(e, asmName.Name, ver);
			}
		}
		#endregion
	}
}
