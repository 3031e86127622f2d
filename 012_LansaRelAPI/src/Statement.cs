namespace LansaRel.API
{
	/// <summary>
	/// A metadata value keyed by schema and property id; the record's statement, as a text.
	/// </summary>
	public class Statement : LansaRel.Record.Statement
	{
		public Statement(string schemaId, string propertyId, string value)
			: base(schemaId, propertyId, value, eType.Text)
		{
		}

		/// <summary>
		/// Whether the value differs from the one the statement was made with.
		/// </summary>
		public bool Changed
		{
			get { return Value != OldValue; }
		}
	}
}
