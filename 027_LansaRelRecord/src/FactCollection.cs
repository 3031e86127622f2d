using System;
using System.IO;


namespace LansaRel.Record
{
	/// <summary>
	/// A collection of Facts
	/// </summary>
	public class FactCollection:FileFactCollection
	{
		#region public accessors 
		/// <summary>
		/// Gets a fact by index.
		/// </summary>
		public Fact	this [int index]
		{
			get 
			{
				return ((Fact)base[index]);
			}
		}

		/// <summary>
		/// Gets a fact by name.
		/// </summary>
		public Fact	this [string name]
		{
			get {return ((Fact)base[name]);}
		}
		
		#endregion

		#region public methods
		
		/// <summary>
		/// Created only inside this assembly.
		/// </summary>
		internal FactCollection()
		{
		}

		/// <summary>
		/// Add a new Fact to the collection.
		/// </summary>
		/// <param name="name">
		/// The fully qualified name of the Fact from the root folder. Must include the file's extension.
		/// For example: /me/myimage.jpg
		/// </param>
		/// <param name="description">The file</param>
		/// <param name="statementCollection"></param>
		/// <returns>Returns the newly created Fact</returns>
		public Fact Add(string name, MemoryStream description, StatementCollection statementCollection)
		{
			// New facts start as Add with both dates now; a null description throws here.
			Fact newFact = new Fact(name, description, statementCollection, DateTime.Now, DateTime.Now, description.Length, Fact.eFactCategory.Add);
			this.Add(newFact);
			return newFact;
		}

		/// <summary>
		/// internal usage only!
		/// </summary>
		/// <param name="name"></param>
		/// <param name="description"></param>
		/// <param name="statementCollection"></param>
		/// <param name="creationDate"></param>
		/// <param name="modifiedDate"></param>
		/// <param name="size"></param>
		/// <param name="category"></param>
		/// <returns></returns>
		internal Fact Add(string name,
			MemoryStream description, 
			StatementCollection statementCollection,
			DateTime creationDate, 
			DateTime modifiedDate, 
			long size, 
			Fact.eFactCategory category)
		{
			Fact newFact = new Fact(name, description, statementCollection, 
				creationDate, modifiedDate, size, category);

			this.Add(newFact);
			return newFact;
		}

		/// <summary>
		/// Add an existing(already constructed) fact.
		/// </summary>
		/// <param name="fact">a fact that is either previously removed from this collection
		/// or is a new fact...</param>
		/// <returns></returns>
		public int Add (Fact fact)
		{
			// The change handler is attached after the duplicate check, and only once per fact.
			// Names are compared without regard to case.
			if (this[fact.name] != null) throw new LansaRelRecordException(RC.Messages.DuplicateFact,null);
			fact.ItemChanged-=new BaseEntry.ItemChangeEventHandler (fact_ItemChanged);
			fact.ItemChanged+=new BaseEntry.ItemChangeEventHandler (fact_ItemChanged);
			int addResult;
			addResult = items.Add(fact);
			ItemAddBase(fact);
			return addResult;
		}
		
		
		/// <summary>
		/// Remove a Fact.
		/// </summary>
		/// <param name="zipPath">the fully qualified name of the fact inside the root folder.</param>
		/// <returns>true if successful.</returns>
		public bool RemoveFact (string zipPath)
		{
			// Folder paths, ending in "/", are refused with false instead of an exception.
			if (zipPath.EndsWith("/")) return false;
			Fact fact = this[zipPath];
			if (fact == null) throw new LansaRelRecordException(RC.Messages.PathNotFound,null);
			return RemoveFact(fact);
		}
		
		/// <summary>
		/// Remove a Fact.
		/// </summary>
		/// <param name="fact">the Fact to be removed</param>
		/// <returns>true if successfull (i.e. false if a folder path is to be deleted via this method</returns>
		public bool RemoveFact (Fact fact)
		{
			if (fact.name.EndsWith("/")) return	false;
			// The item is removed before ItemRemoved is raised.
			items.Remove(fact);
			ItemRemoveBase(fact);
			return true;
		}

		/// <summary>
		/// Remove all facts contained in a specified folder path (including facts
		/// contained in sub-folders.
		/// </summary>
		/// <param name="path">The folder path name to remove.</param>
		public void RemoveFolder (string path)
		{
			try
			{
				// A trailing "/" keeps "a" from also matching "ab/...". An empty path matches
				// every fact.
				if (path.Length!=0 && !path.EndsWith("/")) path += "/";
				for(int i=0; i<items.Count;i++)
				{
					Fact fact = (Fact)items[i];
					if (fact.Name.ToLower().StartsWith (path.ToLower())) 
					{
						// Here ItemRemoved is raised before removal, so handlers still find the
						// fact in the collection.
						ItemRemoveBase(fact);
						items.Remove(fact);
						// Steps back after removal so the item that moved into this slot is not
						// skipped.
						i--;
					}
				}
			}
			catch(Exception ex)
			{
				throw new LansaRelRecordException(ex.Message, ex);
			}

		}

		/// <summary>
		/// Renames a Fact.
		/// </summary>
		/// <param name="fact">The item to be renamed</param>
		/// <param name="newFolderName">the new folder location (root folder == "")</param>
		/// <param name="newName">new name to be assigned to the Fact</param>
		/// <returns>the validated new name</returns>
		public string RenameFact(Fact fact, string newFolderName, string newName)
		{
			try 
			{
				return Rename(fact, newFolderName, newName);
			}
			catch (FileFactException ex)
			{
				switch(ex.type)
				{
					case FileFactException.Type.InvalidChar:
						throw new LansaRelRecordException(RC.Messages.InvalidCharInFactName + "\n\\/:*?\"<>|", null);
					case FileFactException.Type.Duplicated:
						throw new LansaRelRecordException(RC.Messages.DuplicateFact, null);
					case FileFactException.Type.Cancel:
						// A cancelled rename returns "" instead of throwing.
						return "";
					default:
						throw new LansaRelRecordException(ex.Message, ex);
				}
			}
			catch(Exception ex)
			{
				throw new LansaRelRecordException(ex.Message,ex);
			} 
		}

		/// <summary>
		/// Rename a folder (a.k.a. prefix path and all facts which the path 
		/// begins wtih.
		/// </summary>
		/// <param name="oldFolderName">current folder name</param>
		/// <param name="newRootFolderName">path to new location (root or parent folder).</param>
		/// <param name="newName">the new name of the folder.</param>
		/// <returns></returns>
		public string RenameFolder(string oldFolderName, string newRootFolderName, string newName)
		{
			return base.RenameFolder (oldFolderName, newRootFolderName, newName);
		}

		/// <summary>
		/// Commit folder renaming.
		/// </summary>
		public void CommitRenameFolder()
		{
			base.CommitRenameFolder ();
		}
		
		#endregion

		#region event handlers
		private void fact_ItemChanged(object item, BaseEntry.eCategory category, object oldValue)
		{
			ItemChangeBase(item, category, oldValue);
		}

		#endregion
	}

}
