/*
 * Holds metadata statements keyed by schema id and property id, both compared without regard to
 * case, and rejects duplicates. A new collection starts with six empty text properties under the
 * LansaRelRecord schema, each with category None, and is then marked unchanged.
 */
using System;

namespace LansaRel.Record
{
	public class StatementCollection : Collection
	{
		#region Constructors & Destructors____________________________
		public StatementCollection()
		{
			string[] propIds = 
				{
					"Title", "Subject", "Author", "Category", "Keywords", "Comments"
				};

			Statement statement;
			foreach(string propId in propIds)
			{
				statement = new Statement();
				statement.propertyId = propId;
				statement.schemaId = "LansaRelRecord";
				statement.type = Statement.eType.Text;
				// Because the category is None rather than Add, Remove reports these defaults to
				// ItemRemoveBase.
				statement.category = Statement.eStatementCategory.None;
				statement.value = "";

				// Add also calls ItemAddBase for each default, and it sets changed, which the
				// constructor clears afterwards.
				Add(statement);
			}

			//un-mark the collection as changed.
			changed = false;
		}
		#endregion

		#region Properties____________________________________________
		new public Statement this[int index]
		{
			get
			{
				// Unlike the index lookup in InfoCollection, an out-of-range index throws from the
				// list.
				Statement statement = (Statement)items[index];
				return statement;
			}
		}

		public Statement this[string schemaId, string propertyId]
		{
			get
			{
				foreach(Statement statement in items)
				{
					if(string.Compare(schemaId, statement.SchemaId, true) == 0
						&& string.Compare(propertyId, statement.PropertyId, true) == 0)
					{
						return statement;
					}
				}
				return null;
			}
		}
		#endregion

		#region Public methods________________________________________
		internal void Add(string schemaId, string propertyId, 
			string value, Statement.eType type, Statement.eStatementCategory category)
		{
			Add(new Statement(schemaId, propertyId, value, type, category));
		}

		public Statement Add(string schemaId, string propertyId, 
			string value, Statement.eType type)
		{
			return Add(new Statement(schemaId, propertyId, value, type));
		}

		public Statement Add(Statement statement)
		{
			// Null is rejected before the duplicate lookup, which reads its ids.
			if(statement == null)
			{
				throw new ArgumentNullException("Null element in matadata supplied", "statement");
			}
			//check if the name is not duplicated
			else if(this[statement.SchemaId, statement.PropertyId] != null)
			{
				throw new LansaRelRecordException(RC.Messages.DuplicateProperty, null);
			}

			items.Add(statement);
			changed = true;

			ItemAddBase(statement);

			return statement;
		}

		public void Remove(string schemaId, string propertyId)
		{
			Statement statement = this[schemaId, propertyId];

			if(statement == null)
			{
				throw new LansaRelRecordException(RC.Messages.ItemNotFound, null);
			}

			// Statements still pending as Add are dropped without calling ItemRemoveBase; all
			// others are reported first.
			if(statement.category != Statement.eStatementCategory.Add)
			{
				ItemRemoveBase(statement);
			}

			items.Remove(statement);

			changed = true;
		}
		#endregion
	}
}
