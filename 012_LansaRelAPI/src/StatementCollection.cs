namespace LansaRel.API
{
	using System.IO;
	using System.Xml;
	using LansaRel.Record;

	/// <summary>
	/// Represents a collection of statements.
	/// </summary>
	public class StatementCollection : Collection
	{
		public StatementCollection()
		{
		}

		public StatementCollection(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// Appends a statement to the end of the collection.
		/// </summary>
		public Statement Add(Statement statement)
		{
			items.Add(statement);
			return statement;
		}

		/// <summary>
		/// Appends a statement to the end of the collection.
		/// </summary>
		public Statement Add(string schemaId, string propertyId, string value)
		{
			return Add(new Statement(schemaId, propertyId, value));
		}

		/// <summary>
		/// The statements as XML, for the web service.
		/// </summary>
		public string Serialize()
		{
			StringWriter sw = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(sw);
			writer.WriteStartElement("Statements");
			foreach (Statement statement in items)
			{
				writer.WriteStartElement("Statement");
				writer.WriteAttributeString("SchemaId", statement.SchemaId);
				writer.WriteAttributeString("PropertyId", statement.PropertyId);
				writer.WriteAttributeString("Value", statement.Value);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.Close();
			return sw.ToString();
		}
	}
}
