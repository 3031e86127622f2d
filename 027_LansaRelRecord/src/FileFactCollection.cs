/*
 * Looks up FileFact entries by position or by case-insensitive id and renames them, raising Rename
 * change notifications through the inherited Updateable methods. A single entry is validated and
 * renamed at once through Rename and BaseRename. Renaming a folder takes two steps: RenameFolder
 * queues a new path for each entry under the old prefix in Entries, and CommitRenameFolder applies
 * them and clears the queue, so the commit must follow. Failures other than FileFactException are
 * wrapped in LansaRelRecordException.
 */
using System;
using System.Collections;

namespace LansaRel.Record
{
	public class FileFactCollection:Collection
	{
		#region indexers
		protected FileFact	this [int index]
		{
			get 
			{
				// An index past the end gives null instead of throwing.
				if(index > items.Count-1)
					return(null);

				FileFact fileFact = (FileFact)items[index];
				return (fileFact);
			}
		}

		protected FileFact	this [string Id]
		{
			get 
			{
				// search for the item in the collection
				foreach(FileFact fileFact in items)
				{
					// Ids are matched without regard to case, so "Docs/A.txt" finds "docs/a.txt",
					// and the first match wins.
					if(String.Compare(fileFact.Id, Id, true) == 0)
					{
						return(fileFact);
					}
				}
				return(null);
			}
		}
		#endregion

		#region protected methods

		protected string Rename(string oldPath, string newFolderName, string newName)
		{
			// Only the file name part is compared, case-sensitively and trimmed: oldPath
			// "docs/a.txt" with newName " a.txt " throws Cancel whatever newFolderName is.
			if (System.IO.Path.GetFileName(oldPath).Trim() == newName.Trim()) 
				throw new FileFactException(FileFactException.Type.Cancel);

			FileFact fileFact = this[oldPath];
			if (fileFact == null) throw new LansaRelRecordException(RC.Messages.ItemNotFound, null);
			return BaseRename(fileFact, newFolderName, newName);
		}

		protected string Rename(FileFact fileFact, string newFolderName, string newName)
		{
			if (System.IO.Path.GetFileName(fileFact.id).Trim() == newName.Trim()) 
				throw new FileFactException(FileFactException.Type.Cancel);
			
			if (this[fileFact.id] == null) throw new LansaRelRecordException(RC.Messages.ItemNotFound, null);
			return BaseRename(fileFact, newFolderName, newName);
		}

		private string BaseRename(FileFact fileFact, string newFolderName, string newName)
		{
			try
			{
				// An empty folder name means the root: "docs" and "b.txt" give "docs/b.txt", while
				// "" and "b.txt" give "b.txt".
				if (newFolderName.Length!=0 && !newFolderName.EndsWith("/")) newFolderName += "/";
				newName = newName.Trim();
				string newDestPath = newFolderName + newName;

				// An unchanged path returns without raising an event.
				if (fileFact.id == newDestPath) return newName;

				if (newName.Length==0) throw new FileFactException(FileFactException.Type.Cancel);

				if (newName.IndexOfAny ("\\/:*?\"<>|".ToCharArray ())!=-1)throw new FileFactException(FileFactException.Type.InvalidChar);
				
				FileFact found = this[newDestPath];
				// The lookup ignores case, so finding the entry itself, as in a case-only rename,
				// is not treated as a duplicate.
				if (found!=null &&found != fileFact)throw new FileFactException(FileFactException.Type.Duplicated);
				string oldDestPath = fileFact.id;
				fileFact.id = newDestPath.Replace("\\","/");
				
				// An entry still marked Add keeps that category and its oldId follows the new id;
				// any other entry becomes Rename and keeps its earlier oldId.
				if (fileFact.category != FileFact.eFileFactCategory.Add)
					fileFact.category = FileFact.eFileFactCategory.Rename;
				else
					fileFact.oldId = fileFact.id;

				ItemChangeBase(fileFact,BaseEntry.eCategory.Rename, oldDestPath);

				return newName;
			}
			catch (FileFactException) {throw;}
			catch (Exception ex) 
			{
				throw new LansaRelRecordException(ex.Message, ex);
			}
		}


		/// <summary>
		/// Renames queued by RenameFolder and consumed by CommitRenameFolder.
		/// </summary>
		ArrayList Entries = new ArrayList();

		private class EntryDetailes
		{
			public string NewName;
			public string id;
			public BaseEntry.eCategory category;
			public EntryDetailes(string newName, string id, BaseEntry.eCategory category)
			{
				NewName = newName;
				this.id = id;
				this.category = category;
			}
		}

		protected void CommitRenameFolder()
		{
			try 
			{
			
				foreach(EntryDetailes ent in Entries)
				{
					
					// Each entry is found by the id captured when it was queued.
					FileFact fileFact = this[ent.id];
					
					// The category stored here was cast from eFileFactCategory, so Add is 1 in
					// both enums.
					if (ent.category != BaseEntry.eCategory.Add)
						fileFact.category = FileFact.eFileFactCategory.Rename;
					else
						fileFact.oldId = ent.NewName;
					
					string oldDestPath = fileFact.id;
					
					fileFact.id = ent.NewName.Replace("\\","/");
					ItemChangeBase(fileFact,BaseEntry.eCategory.Rename, oldDestPath);
					
				}
			
				if (Entries.Count>0) this.changed = true;
				Entries.Clear();
			}
			catch(Exception ex)
			{
				throw new LansaRelRecordException(ex.Message, ex);
			}

		}

		protected string RenameFolder(string oldFolderName, string newRootFolderName, string newName)
		{
			try 
			{
				bool checkForDuplication = true;
				// The last path segment is used: "docs/old/" gives "old".
				string oldName = System.IO.Path.GetFileName(oldFolderName.TrimEnd('/')).Trim();
				newName = newName.Trim();
				if (oldName == newName) return "";
				// A rename that changes only case skips the duplicate check, because the folder's
				// own entries would match the new prefix.
				if (oldName.ToLower() == newName.ToLower()) checkForDuplication = false;
				if (newName.Length==0) return "";
				
				// This plain Exception is caught below and wrapped in LansaRelRecordException.
				if (newName.IndexOfAny ("\\/:*?\"<>|".ToCharArray ())!=-1) throw new Exception (RC.Messages.InvalidCharInFolderName + "\n\\/:*?\"<>|");
				
				if (oldFolderName.Length!=0 && !oldFolderName.EndsWith("/")) oldFolderName += "/";
				if (newRootFolderName.Length!=0 && !newRootFolderName.EndsWith("/")) newRootFolderName += "/";
				if (newName.Length!=0 && !newName.EndsWith("/")) newName += "/";

				// Any id that begins with the new prefix, ignoring case, counts as a clash:
				// newRootFolderName "" and newName "New/" reject any id that starts with "new/".
				if (checkForDuplication)	foreach(FileFact fact in items) 
												if (fact.Id.ToLower().StartsWith((newRootFolderName + newName).ToLower()))
													throw new Exception (RC.Messages.DuplicateFolder);
				
				foreach(FileFact fact in items) 
					if (fact.Id.ToLower().StartsWith(oldFolderName.ToLower()))
					{
						
						// With oldFolderName "docs/", id "docs/sub/a.txt", newRootFolderName ""
						// and newName "papers/", this gives "papers/sub/a.txt".
						string newFullName = fact.Id.Remove(0,oldFolderName.Length);
						newFullName = newRootFolderName + newName + newFullName;
						Entries.Add (new EntryDetailes (newFullName, fact.id, (BaseEntry.eCategory)fact.category));

					}

				// The changed flag is set even when no entry was queued. The trailing slash added
				// above is removed from the returned name.
				this.changed = true;
				return newName.TrimEnd('/');
			}
			catch(Exception ex)
			{
				throw new LansaRelRecordException(ex.Message, ex);
			}
		}
		#endregion
	}

}
