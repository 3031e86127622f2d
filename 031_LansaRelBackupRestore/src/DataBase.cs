/*
 * Backs up and restores a SQL Server database over OLE DB, reading the provider, server and
 * catalog from the connection string with the static parsers. The constructor appends a long
 * connect timeout and picks an unused random backup file name. BeforeBackup writes BACKUP DATABASE
 * to that file and AfterBackup deletes it. AfterRestore restores a named backup over the catalog,
 * rewrites Activity peer names when MachineName differs, trims DocumentsTypeDriver paths for one
 * version value, then deletes the file. Oracle providers are refused both ways, and failures in
 * BeforeBackup and AfterRestore are logged, then rethrown.
 */
using System;
using System.Data.OleDb;
using System.IO;

namespace LansaRel.BackupRestore
{
	public class DataBase
	{
		private const int MAX_TIMEOUT = 3600 * 12;
		private string sPackagedPath;
		private string sUnPakagedPath;
		public string sDatabaseFile;
		private string sConnectionString;

		public static string GetConnectionStringValue(string connectionString, string name)
		{
			return GetConnectionStringValue(connectionString, name, out bool notNeed);
		}
		/// <summary>
		/// Splits on ';', matches the text before the first '=' against name ignoring case and
		/// surrounding spaces, and returns everything after that '=' trimmed, so values containing
		/// '=' stay whole. For "Provider=SQLOLEDB; Data Source = srv1" and "data source" it returns
		/// "srv1" with succeeded true; a null string or no match returns "LansaRel" with succeeded
		/// false.
		/// </summary>
		public static string GetConnectionStringValue(string connectionString, string name, out bool succeeded)
		{
			succeeded = false;
			if (connectionString != null)
			{
				foreach (string parameter in connectionString.Split(new char[] { ';' }))
				{
					string parameterName = (parameter.Split(new char[] { '=' })[0]).Trim();
					if (string.Compare(parameterName, name, true) == 0)
					{
						succeeded = true;
						return parameter.Substring(parameter.IndexOf('=') + 1).Trim();
					}
				}
			}

			return "LansaRel";
		}
		public enum eDatabaseType
		{
			MsSql,
			Oracle
		}
		/// <summary>
		/// Only the two Oracle provider names, in any case, give Oracle; null, a missing Provider
		/// (parsed as "LansaRel") or any other name count as MsSql.
		/// </summary>
		public static eDatabaseType GetDatabaseType(string provider)
		{
			if (provider != null)
			{
				switch (provider.ToUpper()) 
				{
					case "ORAOLEDB.ORACLE.1":
					case "MSDAORA":
						return eDatabaseType.Oracle;
				}
			}
			return eDatabaseType.MsSql;
		}
		/// <summary>
		/// Compared with the current machine name in UpdateActivity, so Activity rows are rewritten
		/// only after a caller sets a different name here.
		/// </summary>
		public string MachineName = System.Environment.MachineName;

		public DataBase( string vsPackagedPath, string vsUnPakagedPath, string vsConnectionString )
		{
			vsConnectionString += string.Format(";Connect Timeout={0};", MAX_TIMEOUT);
			sPackagedPath = vsPackagedPath;
			sUnPakagedPath = vsUnPakagedPath;
			sConnectionString = vsConnectionString;
			sDatabaseFile = GenerateBackupName(vsPackagedPath);
		}

		/// <summary>
		/// Draws numbers from 0 to 999,999,999 until File.Exists is false for sPath followed
		/// directly by the candidate; the loop runs at least once, so the initial value is never
		/// returned.
		/// </summary>
		private string GenerateBackupName(string sPath)
		{
			string _sBackupName = "_FSDBBkTmp0.bak";
			Random _random = new Random();

			do
			{
				_sBackupName = "_FSDBBkTmp" + _random.Next(1000000000).ToString() + ".bak";
			}
			while (System.IO.File.Exists(sPath + _sBackupName));

			return _sBackupName;
		}

		#region Backup
		public void BeforeBackup()
		{
			try
			{
				BackupDatabase();
			}
			catch (Exception e)
			{
				Log.Add(e.Message);
				throw;
			}
		}

		public bool AfterBackup()
		{
			bool succeeded = true;
			try
			{
				File.Delete(sPackagedPath + @"\" + sDatabaseFile);
			}
			catch
			{
				succeeded = false;
			}

			return succeeded;
		}
		#endregion
		
		#region Restore
		public void AfterRestore(string vsDatabaseFile,string lansaRelVersion)
		{
			try
			{
				sDatabaseFile = vsDatabaseFile;
				RestoreDatabase();

				UpdateActivity();
				if( lansaRelVersion== RC.Consts.VersionBefore188 )
				{
					UpdateDocumentsTypeDriver();
				}
				File.Delete(sPackagedPath + @"\" + sDatabaseFile);
			}
			catch (Exception e)
			{
				Log.Add(e.Message);
				throw;
			}
		}

		#endregion Restore

		private void BackupDatabase()
		{
			
				if (GetDatabaseType(GetConnectionStringValue(sConnectionString, "Provider")) != eDatabaseType.MsSql)
				{
					throw (new Exception(RC.Messages.UnableToBackupOracleDatabase));
				}
			
			
			// The old file is deleted first because BACKUP DATABASE appends a new backup set to an
			// existing disk file rather than replacing it.
			string sPath = sPackagedPath + @"\" + sDatabaseFile;
			if (System.IO.File.Exists(sPath))
			{
				System.IO.File.Delete(sPath);
			}

			string sCatalogName = GetConnectionStringValue(sConnectionString, "Initial Catalog");

			string sServer = GetConnectionStringValue(sConnectionString, "Data Source");

			// Unless Data Source is exactly this machine's name, the path goes through
			// Utility.GetUncPath; a named instance such as HOST\SQLEXPRESS or "(local)" also takes
			// this branch.
			if (sServer.ToUpper().Trim() != System.Environment.MachineName.ToUpper())
			{
				sPath = Utility.GetUncPath(sPath);
			}
			OleDbConnection conn = new OleDbConnection(sConnectionString);
			OleDbCommand cmd = new OleDbCommand("BACKUP DATABASE [" + sCatalogName.Replace("]", "]]") + "] TO DISK='" + sPath.Replace("'", "''") + "'", conn);
			cmd.CommandTimeout = MAX_TIMEOUT;
			cmd.Connection.Open();
			cmd.ExecuteNonQuery();
		}

		private void UpdateActivity()
		{
			if (MachineName != System.Environment.MachineName)
			{
				OleDbConnection conn = new OleDbConnection(sConnectionString);

				// OLE DB binds '?' markers by position, so the first parameter is the new value
				// (this machine) and the second the old one (MachineName); the receiver update
				// reuses both.
				string s = "Update Activity set sourcepeername=? where sourcepeername=?";
				OleDbCommand cmd = new OleDbCommand(s, conn);

				cmd.Parameters.Add("@SourcePeer", OleDbType.VarWChar, 255);
				cmd.Parameters.Add("@DestinationPeer", OleDbType.VarWChar, 255);
				cmd.Parameters[0].Value = System.Environment.MachineName;
				cmd.Parameters[1].Value = MachineName;
				cmd.CommandTimeout = MAX_TIMEOUT;
				cmd.Connection.Open();
				cmd.ExecuteNonQuery();

				cmd.CommandText = "Update Activity set ReciverPeerName=? where ReciverPeerName=?";
				cmd.ExecuteNonQuery();

			}
		}

		private void RestoreDatabase()
		{
				if (GetDatabaseType(GetConnectionStringValue(sConnectionString, "Provider")) != eDatabaseType.MsSql)
				{
					throw (new Exception(RC.Messages.UnableToRestoreOracleDatabase));
				}
			
			if (sDatabaseFile == null || sDatabaseFile.Length == 0)
			{
				throw (new Exception(RC.Messages.DatabaseBackupFileNotExist));
			}
			// Unlike backup, restore always converts the path to UNC form, whatever the server
			// name.
			string sPath = sPackagedPath + sDatabaseFile;
			sPath = Utility.GetUncPath(sPath);

			string sName = GetConnectionStringValue(sConnectionString, "Initial Catalog");

			#region SQL Server

			OleDbConnection conn = new OleDbConnection(sConnectionString);

			// Lists the backup's files into a FileList table, reads the SQL Server data root from
			// the registry, points the data file at data\catalog and the log at data\catalog_Log
			// under it, forces single-user mode with rollback so open connections cannot block,
			// restores WITH REPLACE, then reopens to all users.
			string scr = "if exists (select * from dbo.sysobjects where id = object_id(N'[FileList]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)" +
					"DROP table FileList;" +
					"CREATE TABLE FileList(LogicalName nvarchar(128),PhysicalName nvarchar(260),type char,FileGroupName nvarchar(128)," +
					"[Size] numeric(20,0),[MaxSize] numeric(20,0));" +
					"INSERT INTO FileList EXEC ('RESTORE FILELISTONLY from disk=''{2}''');" +
					"DECLARE @PhysicalNameNewD nvarchar(260), @PhysicalNameNewL nvarchar(260);" +
					"DECLARE @LogicalNameOldD nvarchar(128), @LogicalNameOldL nvarchar(128);" +
					"DECLARE @retcode int, @data_path varchar(500) " +
					"EXECUTE @retcode = master.dbo.xp_instance_regread 'HKEY_LOCAL_MACHINE', 'SOFTWARE\\Microsoft\\MSSQLServer\\Setup', 'SQLDataRoot', @param = @data_path OUTPUT " +
					"SELECT @PhysicalNameNewD=@data_path + '\\data\\{3}' , " +
					"@LogicalNameOldD=LogicalName from FileList where type='D';" +
					"SELECT @PhysicalNameNewL=@data_path + '\\data\\{3}' + '_Log' , " +
					"@LogicalNameOldL=LogicalName from FileList where type='L';" +
					"use master;alter database [{1}] set single_user with rollback immediate;" +
					"restore database [{1}] from disk='{0}' WITH REPLACE,Move  @LogicalNameOldD to @PhysicalNameNewD,Move  @LogicalNameOldL to @PhysicalNameNewL;" +
					"alter database [{1}] set multi_user;";

			// {2} sits in a literal nested inside the EXEC string, so each quote becomes four; {0}
			// and {3} are in plain literals, {1} inside brackets.
			scr = string.Format(scr, sPath.Replace("'", "''"), sName.Replace("]", "]]"), sPath.Replace("'", "''''"), sName.Replace("'", "''"));

			OleDbCommand cmd = new OleDbCommand(scr, conn);
			cmd.CommandTimeout = MAX_TIMEOUT;
			cmd.Connection.Open();
			cmd.ExecuteNonQuery();
			cmd.Connection.Close();

			#endregion SQL Server
		}

		public void UpdateDocumentsTypeDriver()
		{
			OleDbConnection conn = new OleDbConnection(sConnectionString);
			// Keeps only the text after the last backslash of each Driver: for C:\d\x.dll the
			// reversed string has '\' at 6, idx is 5 and right gives x.dll; with no backslash idx
			// is -1, becomes len+1, and the value stays whole.
			string cmdString = "declare @_driver nvarchar(255), @idx int "
							   + "declare DocumentsTypeDriver_cursor cursor for "
							   + "select Driver from DocumentsTypeDriver "
							   + "open DocumentsTypeDriver_cursor "
							   + "fetch next from DocumentsTypeDriver_cursor into @_driver "
							   + "while @@fetch_status = 0 "
							   + "begin "
							   + "set @idx = CharIndex('\\', Reverse(@_driver))-1 "
							   + "if (@idx=-1) "
							   + "set @idx = len(@_driver)-@idx "
							   + "update DocumentsTypeDriver set Driver = right(@_driver, @idx) "
							   + "where Driver = @_driver "
							   + "fetch next from DocumentsTypeDriver_cursor into @_driver "
							   + "end close DocumentsTypeDriver_cursor deallocate DocumentsTypeDriver_cursor";
			OleDbCommand cmd = new OleDbCommand(cmdString, conn);
			cmd.CommandTimeout = MAX_TIMEOUT;
			cmd.Connection.Open();
			cmd.ExecuteNonQuery();
		}
	}
}
