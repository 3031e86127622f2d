using System;
using LansaRel.Record;

namespace LansaRel.API
{
	/// <summary>
	/// A metadata query: the properties to select and the conditions on properties. Query writes
	/// it out through eRDQL.
	/// </summary>
	public class RDQL
	{
		/// <summary>
		/// Each value equals its RDQLStm counterpart, so Query can cast straight across. A new
		/// member needs the matching RDQLStm value.
		/// </summary>
		public enum SelectStatementType
		{
			Select = (int)RDQLStm.Select,
			Distinct = (int)RDQLStm.Distinct,
			IsNull = (int)RDQLStm.IsNull,
		}

		/// <summary>
		/// Each value likewise equals its RDQLCond counterpart, and GraterThan maps to GT.
		/// </summary>
		public enum Operation
		{
			Equal = (int)RDQLCond.Equal,
			NotEqual = (int)RDQLCond.NotEqual,
			GraterThan = (int)RDQLCond.GT,
		}

		public class SelectStatement
		{
			public string SchemaId;
			public string PropertyId;
			public SelectStatementType Type;
		}

		public class WhereStatement
		{
			public string SchemaId;
			public string PropertyId;
			public Operation Operation;
			public string Value;
		}

		public class SelectStatementCollection : Collection
		{
			public SelectStatement Add(string schemaId, string propertyId)
			{
				// A select added without a type is a plain Select.
				return Add(schemaId, propertyId, SelectStatementType.Select);
			}

			public SelectStatement Add(string schemaId, string propertyId, SelectStatementType type)
			{
				SelectStatement stm = new SelectStatement();
				stm.SchemaId = schemaId;
				stm.PropertyId = propertyId;
				stm.Type = type;
				items.Add(stm);
				return stm;
			}
		}

		public class WhereStatementCollection : Collection
		{
			/// <summary>
			/// The first condition on the property, or null.
			/// </summary>
			public WhereStatement this[string schemaId, string propertyId]
			{
				get
				{
					foreach (WhereStatement stm in items)
					{
						// Both IDs are compared ignoring case. When a property has several
						// conditions, the one added first is returned.
						if (string.Compare(schemaId, stm.SchemaId, true) == 0 && string.Compare(propertyId, stm.PropertyId, true) == 0)
							return stm;
					}
					return null;
				}
			}

			public WhereStatement Add(string schemaId, string propertyId, string value)
			{
				// A condition added without an operation is an Equal condition.
				return Add(schemaId, propertyId, Operation.Equal, value);
			}

			public WhereStatement Add(string schemaId, string propertyId, Operation operation, string value)
			{
				WhereStatement stm = new WhereStatement();
				stm.SchemaId = schemaId;
				stm.PropertyId = propertyId;
				stm.Operation = operation;
				stm.Value = value;
				items.Add(stm);
				return stm;
			}
		}

		private Peer peer;
		private SelectStatementCollection selectStatements = new SelectStatementCollection();
		private WhereStatementCollection whereStatements = new WhereStatementCollection();

		public RDQL(Peer peer)
		{
			this.peer = peer;
		}

		public SelectStatementCollection SelectStatements
		{
			get { return selectStatements; }
		}

		public WhereStatementCollection WhereStatements
		{
			get { return whereStatements; }
		}

		/// <summary>
		/// The query text: the selects first, then the conditions.
		/// </summary>
		public string Query
		{
			get
			{
				// A new eRDQL is built on every read, so the text always reflects the collections
				// as they are now.
				eRDQL rdql = new eRDQL(peer);
				foreach (SelectStatement stm in selectStatements)
					rdql.AddStatement(stm.SchemaId, stm.PropertyId, (RDQLStm)stm.Type);
				foreach (WhereStatement stm in whereStatements)
					rdql.AddStatement(stm.SchemaId, stm.PropertyId, stm.Value, (RDQLCond)stm.Operation);
				return rdql.Query;
			}
		}
	}
}
