namespace LansaRel.Record
{
	/// <summary>
	/// Holds the file category and byte size shared by the Fact entries.
	/// </summary>
	public class FileFact:BaseEntry
	{
		#region definitions
		/// <summary>
		/// The first three values match BaseEntry.eCategory and eFactCategory.
		/// </summary>
		public enum eFileFactCategory
		{
			None				=0,
			Add					,
			Rename				,
			Open				,			
			Modified			,
			SetComment			,
		}
		#endregion
		#region internal variables

		internal eFileFactCategory	category;		// entry category
		internal long				size;			// the OrigSize of the entry
		#endregion		

		#region public properties
		
		/// <summary>
		/// Size of the file in bytes.
		/// </summary>
		public long Size 
		{
			get { return size; }
		}
		#endregion
		
		#region constructor
		public FileFact()
		{
		}
		
			#endregion

	}
}
