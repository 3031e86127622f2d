/*
 * Describes one file or folder placed in the record: its source path on disk, its destination
 * path, whether subfolders are taken, whether content is embedded, and a comment. The destination
 * lives in the base id and its previous value in oldId. The internal constructor starts both at
 * the same destination and takes an explicit change category, while the public one always uses
 * Add.
 */
using System;

namespace LansaRel.Record
{
	public class FileSystemEntry : FileFact
	{
		#region Variables_____________________________________________
		internal string srcPath;
		internal bool addSubFolders;
		internal bool embeded;
		internal string comment;
		#endregion

		#region Id's__________________________________________________

		internal string oldDestPath
		{
			get{ return oldId;}
			set{ oldId = value;}
		}

		internal string destPath
		{
			get{ return id;}
			set{id = value;}
		}
		#endregion

		#region Constructors & Destructors____________________________
		public FileSystemEntry() : base()
		{
			category = eFileFactCategory.Add;
		}

		internal FileSystemEntry(string srcPath, bool addSubFolders, string destPath, bool embeded, 
			long size, DateTime modifiedDate, string comment, eFileFactCategory category) : base()
		{
			this.srcPath = srcPath;
			oldDestPath = this.destPath = destPath;
			this.addSubFolders = addSubFolders;
			this.embeded = embeded;
			this.size = size;
			this.modifiedDate = modifiedDate;
			this.comment = comment;
			this.category = category;
		}

		public FileSystemEntry(string srcPath, bool addSubFolders, string destPath, bool embeded, 
			long size, DateTime modifiedDate, string comment) : this(srcPath, addSubFolders, destPath, embeded, size, modifiedDate, comment, eFileFactCategory.Add)
		{
		}
		#endregion

		#region Properties____________________________________________
		public string SrcPath
		{
			get{return srcPath;}
		}

		public string DestPath
		{
			get{return destPath;}
		}

		public string OldDestPath
		{
			get{return oldDestPath;}
		}

		public bool AddSubFolders
		{
			get{return addSubFolders;}
			set{addSubFolders = value;}
		}

		public bool Embeded
		{
			get{return embeded;}
			set{embeded = value;}
		}

		public string Comment
		{
			get{return comment;}

			// Always marks the entry changed. An entry with no pending change gets SetComment, and
			// any other pending category, such as Add, is left as it is.
			set{
				changed = true;
				if(category == eFileFactCategory.None)
				{
					category = eFileFactCategory.SetComment;
				}
				comment = value;
			}
		}
		#endregion
	}
}
