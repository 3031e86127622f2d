/*
 * Keeps a small XML settings file as a single-row table. The constructor writes a default file,
 * with AuditEnabled set to False and MachineName empty, when none exists, then loads it.
 * GetDefinition reads a column of row 0 from the cached table. SetDefinition reloads the file,
 * changes row 0, writes it back and replaces the cache, so later reads see the new value.
 */
using System;
using System.Data;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;

namespace LansaRel.BackupRestore
{
	public class XMLUtility
	{
		DataTable datatable;
		private string _ConfigFile;

		internal void Initialize()
		{
			DataSet dataset = new DataSet();
			dataset.ReadXml(_ConfigFile);
			DataView dataview = new DataView(dataset.Tables[0]);
			datatable = dataview.Table;
		}

		public string GetDefinition(string key)
		{
			return datatable.Rows[0][key].ToString();
		}

		public void SetDefinition(string key, string value)
		{
			DataSet set = new DataSet();
			set.ReadXml(_ConfigFile);
			set.Tables[0].Rows[0].BeginEdit();
			set.Tables[0].Rows[0][key] = value;
			set.Tables[0].Rows[0].EndEdit();
			set.WriteXml(_ConfigFile);
			this.datatable = set.Tables[0];
		}

		public XMLUtility(string ConfigFile) : base()
		{
			_ConfigFile = ConfigFile;
			CreateConfig();
			Initialize();
		}

		private void CreateConfig()
		{
			if (System.IO.File.Exists(_ConfigFile) == false)
			{

				DataSet ds = new DataSet();
				DataTable dt = new DataTable("configuration");

				dt.Columns.Add("AuditEnabled", typeof(System.String));
				dt.Columns.Add("MachineName", typeof(System.String));

				dt.Rows.Add(new object[] { "False", "" });

				ds.Tables.Add(dt);

				ds.WriteXml(_ConfigFile);

			}
		}
	}
}
