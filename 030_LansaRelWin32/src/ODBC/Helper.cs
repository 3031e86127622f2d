using System;
using System.Collections;
using System.Data;
using System.Data.Sql;
using Microsoft.Win32;

namespace LansaRel.Win32.ODBC
{
	/// <summary>
	/// Lists SQL Server instances for the server boxes of the database settings.
	/// </summary>
	public class Helper
	{
		/// <summary>
		/// The SQL Server instances that answer on the network, as server or server\instance.
		/// </summary>
		public static string[] EnumSQLServers()
		{
			ArrayList servers = new ArrayList();
			foreach (DataRow row in SqlDataSourceEnumerator.Instance.GetDataSources().Rows)
			{
				string server = row["ServerName"].ToString();
				string instance = row["InstanceName"].ToString();
				servers.Add(instance.Length > 0 ? server + @"\" + instance : server);
			}
			return (string[])servers.ToArray(typeof(string));
		}

		/// <summary>
		/// The SQL Server (MSDE) instances installed on this machine, as machine or machine\instance.
		/// </summary>
		public static string[] EnumMSDEInstances()
		{
			ArrayList instances = new ArrayList();
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server"))
			{
				string[] names = key == null ? null : key.GetValue("InstalledInstances") as string[];
				if (names != null)
					foreach (string name in names)
						instances.Add(name == "MSSQLSERVER" ? Environment.MachineName : Environment.MachineName + @"\" + name);
			}
			return (string[])instances.ToArray(typeof(string));
		}
	}
}
