/*
 * One metadata property value: a schema id, a property id kept in the base id with its original in
 * oldId, a typed value with its original in oldValue, and a pending change category. The
 * PropertyId and Value setters pass real changes to ChangeItem and update the category unless the
 * statement is a pending Add.
 */
using System;

namespace LansaRel.Record
{
	public class Statement : BaseEntry
	{
		#region Variables_____________________________________________
		internal string schemaId;
		internal eType type;
		internal string value;
		/// <summary>
		/// Set only by the constructors, so it keeps the value the statement was created with.
		/// </summary>
		internal string oldValue;
		internal eStatementCategory category;

		public enum eType
		{
			Text,
			Number,
			DateTime,
			YesNo,
			TrueFalse,
			Memo
		}

		public enum eStatementCategory
		{
			None,
			Add,
			Rename, 
			Value, 
			Classification
		}
		#endregion

		#region Constructors & Destructors____________________________
		/// <summary>
		/// Leaves ids and value unset; StatementCollection fills the fields directly afterwards.
		/// </summary>
		public Statement()
		{
			category = eStatementCategory.Add;
		}

		public Statement(string schemaId, string propertyId, string value, eType type)
		{
			this.schemaId = schemaId;
			this.propertyId = oldPropId = propertyId;
			this.value = oldValue = value;
			this.type = type;
			category = eStatementCategory.Add;
		}

		internal Statement(string schemaId, string propertyId, string value, eType type, 
			eStatementCategory category)
		{
			this.schemaId = schemaId;
			this.propertyId = oldPropId = propertyId;
			this.value = oldValue = value;
			this.type = type;
			this.category = category;
		}
		#endregion

		#region Properties____________________________________________
		public string SchemaId
		{
			get{return schemaId;}
			set{schemaId = value;}
		}

		public eType Type
		{
			get{return type;}
		}

		internal string propertyId
		{
			get{ return id;}
			set{ id = value;}
		}

		public string PropertyId
		{
			get{return propertyId;}
			set {
				if(propertyId != value)
				{
					object oldValue = propertyId;
					propertyId = value;
					ChangeItem(this, eCategory.Rename, oldValue);

					if(category != eStatementCategory.Add)
					{
						category = eStatementCategory.Rename;
					}
				}
				propertyId = value;
			}
		}

		internal string oldPropId
		{
			get{ return oldId;}
			set{ oldId = value;}
		}

		public string OldPropId
		{
			get{return oldPropId;}
		}

		public string OldValue
		{
			get{return oldValue;}
		}

		public string Value
		{
			get{return value;}
			set{
				if(this.value != value)
				{
					object oldValue = this.value;

					this.value = value;
					ChangeItem(this, eCategory.Value, oldValue);

					if(category != eStatementCategory.Add)
					{
						// The category records Classification here, while ChangeItem is given
						// eCategory.Value.
						category = eStatementCategory.Classification;
					}
				}
				this.value = value;
			}
		}
		#endregion
	}
}
