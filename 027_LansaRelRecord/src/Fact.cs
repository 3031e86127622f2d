using System;
using System.IO;
using System.Security.Cryptography;

namespace LansaRel.Record
{
	/// <summary>
	/// LansaRel data item. Can hold a file along with metadata, including comment and metadata.
	/// </summary>
	public class Fact:FileFact
	{
	/// <summary>
	/// Cast into BaseEntry.eCategory and eFileFactCategory; values from AddClassification on have
	/// no counterpart in either of those.
	/// </summary>
	public enum eFactCategory
		{
			None				=0,
			Add					,
			Rename				,
			Open				,			
			Modified			,
            AddClassification   ,
			RemoveClassification,
		}

		#region internal variables

		/// <summary>
		/// The name is the entry id, so renaming the id renames the fact.
		/// </summary>
		internal string					name{get{return id;}set{id = value;}}
		/// <summary>
		/// Path the fact had before a pending rename; same as name while the fact is still in the
		/// Add state.
		/// </summary>
		internal string					oldDestPath					{get {return oldId;} set {oldId = value;}}
		internal MemoryStream			description;
		internal StatementCollection	statementCollection;
		#endregion

		#region public properties

		/// <summary>
		/// The fully qualifies path of the entry from the root folder.
		/// </summary>
		public string Name 
		{
			get { return name;}
		}

		public string  OldName
		{
			get {return oldDestPath;}
		}

		/// <summary>
		/// The file data itself. 
		/// </summary>
		public MemoryStream Description 
		{
			get { return description; }
			// The new stream is taken only when its SHA-1 hash differs from the current one; an
			// identical payload raises no change.
			set 
			{
				try
				{

					// Hashing reads to the end, so both streams are rewound first; afterwards they
					// are left at their end.
					if (description != null) description.Position = 0;
					// A null value throws here and comes back wrapped as LansaRelRecordException.
					value.Position = 0;

					if (Digest(description) != Digest(value)) 
					{
						object oldValue = description;
						this.size			 = value.Length;
						description	 = value;
						ChangeItem(this, (eCategory)eFactCategory.Modified, oldValue);
						// A fact still awaiting its first add stays Add; only an existing fact
						// becomes Modified and gets a new modified date.
						if (category != eFileFactCategory.Add) 
						{
							category = eFileFactCategory.Modified;
							this.modifiedDate = DateTime.Now;
						}
					}
				}
				catch(Exception ex)
				{
					throw new LansaRelRecordException(ex.Message, ex);
				}
			}
		}

		public StatementCollection StatementCollection 
		{
			get { return statementCollection; }
		}

		#endregion

		#region public methods
		/// <summary>
		/// Constructs a new empty Fact. 
		/// </summary>
		public Fact()
		{
			statementCollection = new StatementCollection();

			// A new fact starts as Add with both dates at construction time.
			category		= eFileFactCategory.Add; 
			this.modifiedDate		= DateTime.Now;
			this.creationDate		= DateTime.Now;

			// Statement add, change and remove are forwarded as changes of this fact.
			statementCollection.ItemAdded			+= new Updateable.ItemAddEventHandler(statementCollection_ItemAdded);
			statementCollection.ItemChanged			+= new Updateable.ItemChangeEventHandler(statementCollection_ItemChanged);
			statementCollection.ItemRemoved			+= new Updateable.ItemRemoveEventHandler(statementCollection_ItemRemoved);
		}

		/// <summary>
		/// Constructs a new Fact with the attached data. For internal use only!
		/// </summary>
		/// <param name="name">the fully qualified name from the root folder. Must include the file's extension.</param>
		/// <param name="description">The file itself.</param>
		/// <param name="statementCollection">All the satements related to the file.</param>
		public Fact (string name, MemoryStream description, StatementCollection statementCollection)
		{
			// Name and old path start equal, marking no pending rename.
			this.name					= oldDestPath		= name;
			this.description			= description;
			this.modifiedDate			= DateTime.Now;
			this.creationDate			= DateTime.Now;
			this.category				= eFileFactCategory.Add;
			// A null description throws here, before the statement handlers are attached.
			this.size					= description.Length;
			this.statementCollection	= statementCollection;
			this.statementCollection.ItemAdded			+= new Updateable.ItemAddEventHandler(statementCollection_ItemAdded);
			this.statementCollection.ItemChanged		+= new Updateable.ItemChangeEventHandler(statementCollection_ItemChanged);
			this.statementCollection.ItemRemoved		+= new Updateable.ItemRemoveEventHandler(statementCollection_ItemRemoved);
		}

		/// <summary>
		/// Constructs a new Fact with the attached data. For internal use only!
		/// </summary>
		/// <param name="name">the fully qualified name from the root folder. Must include the file's extension.</param>
		/// <param name="description">The file itself.</param>
		/// <param name="statementCollection">All the satements related to the file.</param>
		internal Fact(string name,
			MemoryStream description, 
			StatementCollection statementCollection,
			DateTime creationDate, 
			DateTime modifiedDate, 
			long size, 
			eFactCategory category)
		{
			this.name					= oldDestPath		= name;
			// Unlike the public constructor, a null description is allowed here and size comes
			// from the caller.
			if (description == null) this.description = null;
			
			else this.description			= description;
			
			this.statementCollection	= statementCollection;
			this.modifiedDate			= modifiedDate;
			this.creationDate			= creationDate;
			this.size					= size;
			// Cast by numeric value between the two category enums.
			this.category				= (eFileFactCategory)category;
			
			this.statementCollection.ItemAdded			+= new Updateable.ItemAddEventHandler(statementCollection_ItemAdded);
			this.statementCollection.ItemChanged		+= new Updateable.ItemChangeEventHandler(statementCollection_ItemChanged);
			this.statementCollection.ItemRemoved		+= new Updateable.ItemRemoveEventHandler(statementCollection_ItemRemoved);
		}


		private void statementCollection_ItemChanged(object item, BaseEntry.eCategory category, object oldValue)
		{
			ChangeItem(this,category, item);
		}
		private void statementCollection_ItemRemoved(object item)
		{
			// Forwarded with the statement removed as oldValue.
			ChangeItem(this,(eCategory)eFactCategory.RemoveClassification, item);
		}
		private void statementCollection_ItemAdded(object item)
		{
			ChangeItem(this,(eCategory)eFactCategory.AddClassification, item);
		}
		#endregion

		#region private methods
		/// <summary>
		/// Returns the Base64 SHA-1 of the stream from its current position, or "" for null, so
		/// null and any stream always differ.
		/// </summary>
		private string Digest(Stream fileStream)
		{
			if (fileStream != null) 
			{
				SHA1CryptoServiceProvider sha1cry = new SHA1CryptoServiceProvider();
				return Convert.ToBase64String(sha1cry.ComputeHash(fileStream));
			}
			return "";
		}
		#endregion
	}

}
