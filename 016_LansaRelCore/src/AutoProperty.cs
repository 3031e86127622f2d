/*
 * Maintains the AutoProperty table, which records which schema properties get automatic values and
 * in what format. Add registers a schema's new auto properties and seeds their RDF literal, and
 * Remove deletes rows for removed properties. GetNew produces the next value: an empty or "<NULL>"
 * format calls the GetNext_AutoProperty procedure, while "YEAR" returns the current year.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using LansaRel.Win32;

namespace LansaRel.Core
{
	internal class AutoProperty
	{
		private Peer peer = null;
		public AutoProperty(Peer peer)
		{
			this.peer = peer;
		}

		private static string Escape(object value)
		{
			return Convert.ToString(value).Replace("'", "''");
		}

		public ArrayList GetSchemaIDs(DBCommand dbCommand)
		{
			string sql = string.Format("Select Distinct SchemaID From {0}", "AutoProperty");
			DataRow[] records;
			dbCommand.ExecQuery(sql, out records);
			ArrayList ret = new ArrayList();
			foreach (DataRow record in records)
				ret.Add(record[0]);
			return ret;
		}

		public ArrayList GetPropIDs(DBCommand dbCommand, string schemaID)
		{
			string sql = string.Format("Select PropID From {0} Where SchemaID = '{1}'", "AutoProperty", Escape(schemaID));
			DataRow[] records;
			dbCommand.ExecQuery(sql, out records);
			ArrayList ret = new ArrayList();
			foreach (DataRow record in records)
				ret.Add(record[0]);
			return ret;
		}

		private string GetNewAutoTextValue(string format)
		{
			switch (format)
			{
				case "YEAR": return DateTime.Now.Year.ToString();
			}
			return null;
		}

		public string GetNew(DBCommand dbCommand, string schemaID, string propID)
		{
			string sql = string.Format("Select Format From {0} Where SchemaID = '{1}' And PropID = '{2}' ", "AutoProperty", Escape(schemaID), Escape(propID));
			DataRow[] records;
			dbCommand.ExecQuery(sql, out records);
			// A null cell switches on null, matches no case, and ends in the exception below.
			switch (records[0][0]==null? null : records[0][0].ToString())
			{
				case "":
				case "<NULL>":
					return dbCommand.ExecProcedure(
						"GetNext_AutoProperty", schemaID, propID)[0].ToString();
				case "YEAR": // auto text property
					return GetNewAutoTextValue("YEAR");
			}
			// Any other stored format is reported as an invalid property for the schema.
			throw new LansaRelException(RC.Messages.InvalidPropertyForSchema, null);
		}
		public void Add(Schema schema)
		{
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			Enumerator enumerator = schema.EnumProps();
			while(enumerator.MoveNext())
			{
				Schema.PropSpec prop = schema.GetProp(enumerator.Current.ToString());
				// Only properties not already registered are inserted. Text properties get the
				// "YEAR" format, and every other type gets an empty format, which means the
				// counter path in GetNew. For an empty format the seeded literal is null.
				if (prop.IsAuto && !GetPropIDs(dbCommand, schema.ID).Contains(prop.ID))
				{
					string format = "";
					switch (prop.Type)
					{
						case eSchemaPropSpecType.Text:
							format = "YEAR"; break;
					}
					dbCommand.ExecProcedure("Insert_AutoProperty", schema.ID, prop.ID, format);
					peer.RdfDB.InsertAutoLiterals(schema.ID, schema.Urn + prop.ID, GetNewAutoTextValue(format), schema.Type == eSchemaType.Application);
				}
			}
		}
		public void Remove(Schema schema, bool removeAll)
		{
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			if (schema == null)
				return;
			// With removeAll, every current property is treated as removed.
			if (removeAll) schema.RemovedProperties = schema.EnumProps().GetArrayList();
			if (schema.RemovedProperties != null)
			{
				foreach (string sp in schema.RemovedProperties)
					if (GetPropIDs(dbCommand, schema.ID).Contains(sp))
						try
						{
							// Each deletion runs in its own transaction, so a failure rolls back
							// only that property and the loop continues.
							dbCommand.BeginTransaction();
							string sql = string.Format("Delete From {0} Where SchemaID = '{1}' And PropID = '{2}'", "AutoProperty", Escape(schema.ID), Escape(sp));
							dbCommand.ExecQuery(sql);
							dbCommand.Commit();
						}
						catch
						{
							dbCommand.RollBack();
						}
			}
		}
	}
}
