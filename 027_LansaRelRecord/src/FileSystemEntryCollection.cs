/*
 * Keeps the files and folders of the record, keyed by destination paths written with forward
 * slashes. Add turns a folder source, one ending in a backslash, into one entry per file. With
 * subfolders it walks the tree through PutFolderContents, which reads the roots and result list
 * Add leaves in the fields. Removal asks MustRemainFolder whether an emptied parent should survive
 * as a bare folder entry whose destination ends in a slash. Every expanded entry is wired to
 * ItemChanged so its edits reach the base collection.
 */
using System;
using System.Collections;
using System.IO;

namespace LansaRel.Record
{
	/// <summary>
	/// File list.
	/// </summary>
	public class FileSystemEntryCollection : FileFactCollection
	{
		#region Variables_____________________________________________
		/// <summary>
		/// Destination and source roots of the folder being added; PutFolderContents swaps the
		/// srcDir prefix of each disk path for desDir.
		/// </summary>
		string desDir;
		string srcDir;
		/// <summary>
		/// Recreated by Add before each subfolder walk and filled by PutFolderContents.
		/// </summary>
		ArrayList pathsInFolders; //DataFileEntry
		/// <summary>
		/// Set by RemoveFolder once one matching entry has been re-pointed to the surviving parent,
		/// so no later match in that call is re-pointed too.
		/// </summary>
		bool reminFolder;
		#endregion

		#region Constructors & Destructors____________________________
		public FileSystemEntryCollection()
		{
		}
		#endregion

		#region Properties____________________________________________
		/// <summary>
		/// Gets the <see cref="LansaRel.Record.FileSystemEntry" /> from its index.
		/// </summary>
		/// <value>The <see cref="LansaRel.Record.FileSystemEntry" />.</value>
		new public FileSystemEntry this[int index]
		{
			get{return(FileSystemEntry)base[index];}
		}

		/// <summary>
		/// Gets the <see cref="LansaRel.Record.FileSystemEntry" /> from its name.
		/// </summary>
		/// <value>The <see cref="LansaRel.Record.FileSystemEntry" />.</value>
		new public FileSystemEntry this[string DesPath]
		{
			get{
					return  (FileSystemEntry) base[DesPath];
				}
		}
		#endregion

		#region Public methods________________________________________
		/// <summary>
		/// add a file to the collection
		/// </summary>
		/// <param name="srcPath">path on hard disk, ex: c:/"my documents"/file.txt </param>
		/// <param name="destPath">ex: cdsource/</param>
		/// <returns>the added entry</returns>
		public FileSystemEntry Add(string srcPath, string destPath, bool embeded, string comment)
		{
			return Add(srcPath, true, destPath, embeded, comment);
		}

		public FileSystemEntry Add(string srcPath, bool addSubFolders, string destPath, bool embeded, string comment)
		{
			try
			{
				// A non-empty destination gets a trailing slash so names can be appended; an empty
				// one stays empty.
				if(destPath.Length > 0 && !destPath.EndsWith("/"))
				{
					destPath += "/";
				}

				// For a folder source, the last folder name is appended to the destination.
				// Example: "C:\data\docs\" with "cd/" finds the backslash before "docs", giving
				// "cd/docs\" and then "cd/docs/".
				if(srcPath.EndsWith("\\") && srcPath.Length > 0)
				{
					int index = srcPath.LastIndexOf("\\", srcPath.Length -2);

					//create the destination directory
					destPath = (destPath + srcPath.Substring(index + 1)).Replace('\\', '/');
				}

				// Add(entry) uses this entry as a template for the entries it stores, and reads
				// real size and date from disk for embedded files.
				FileSystemEntry fileSystem = new FileSystemEntry(srcPath,
					addSubFolders,
					destPath,
					embeded,
					0, //default value
					DateTime.Now, //default value
					comment,
					FileFact.eFileFactCategory.Add);

				Add(fileSystem);
				return fileSystem;
			}
			catch(Exception e)
			{
				throw new LansaRelRecordException(e.Message, e);
			}
		}

		public void Add(FileSystemEntry entry)
		{
			try
			{
				entry.destPath = entry.destPath.Replace('\\', '/');

				desDir = entry.destPath;
				srcDir = entry.srcPath;

				// An entry with category None is stored as given, with no expansion, duplicate
				// check, event wiring or change flag.
				if(entry.category == FileFact.eFileFactCategory.None)
				{
					items.Add(entry);
				}
				else
				{
					//folder
					if(entry.srcPath.EndsWith("\\"))
					{
						//check if the destination is duplicate with another folder
						foreach(FileSystemEntry fileSystem in items)
						{
							// Case-insensitive prefix test. Adding "cd/docs/" fails if
							// "cd/docs/a.txt" exists, but "cd/docs2/x" does not clash because the
							// slash is part of the prefix.
							if(fileSystem.destPath.ToLower().StartsWith(entry.destPath.ToLower()))
							{
								throw new Exception(RC.Messages.DuplicateFolder);
							}
						}
						// Without subfolders, only files directly in the folder are added, each at
						// the folder destination plus its file name.
						if(!entry.addSubFolders)
						{
							string[] paths = Directory.GetFiles(entry.srcPath);
							foreach(string path in paths)
							{
								string newDestPath = entry.destPath + Path.GetFileName(path);

								//check if the destination file path is not duplicate
								if(this[newDestPath] != null)
								{
									throw new Exception(RC.Messages.DuplicateFile);
								}

								FileSystemEntry fileSystem;
								// Only embedded entries read length and last write time from disk;
								// the others get size 0 and the current time.
								if(entry.embeded)
								{
									FileInfo fileInfo = new FileInfo(path);
									fileSystem = new FileSystemEntry(path, 
										false,
										newDestPath,
										entry.embeded,
										fileInfo.Length, 
										fileInfo.LastWriteTime,
										entry.comment);
								}
								else
								{
									fileSystem = new FileSystemEntry(path,
										false,
										newDestPath,
										entry.embeded,
										0, //default value
										DateTime.Now, //default value
										entry.comment);
								}
								fileSystem.ItemChanged += new BaseEntry.ItemChangeEventHandler(ItemChanged);
								items.Add(fileSystem);
							}
						}
						else
						{
							// PutFolderContents appends every file and empty folder under the root
							// to this fresh list.
							pathsInFolders = new ArrayList();
							PutFolderContents(entry.srcPath);

							foreach(DataFileEntry dataFileEntry in pathsInFolders)
							{
								FileSystemEntry fileSystem;
								// Empty-folder entries end in a backslash and are never measured,
								// even when embedded.
								if(entry.embeded && !dataFileEntry.SrcPath.EndsWith("\\"))
								{
									FileInfo fileInfo = new FileInfo(dataFileEntry.SrcPath);
									fileSystem = new FileSystemEntry(dataFileEntry.SrcPath, 
										true,
										dataFileEntry.DestPath,
										entry.embeded,
										fileInfo.Length, 
										fileInfo.LastWriteTime,
										entry.comment);
								}
								else
								{
									fileSystem = new FileSystemEntry(dataFileEntry.SrcPath,
										true,
										dataFileEntry.DestPath,
										entry.embeded,
										0, //default value
										DateTime.Now, //default value
										entry.comment);
								}
								fileSystem.ItemChanged += new BaseEntry.ItemChangeEventHandler(ItemChanged);
								items.Add(fileSystem);
							}
						}
					}
					//file
					else
					{
						// A single file goes under the destination by its own name, so
						// "C:\a\b.txt" with "cd/" becomes "cd/b.txt".
						string newDestPath = entry.destPath + Path.GetFileName(entry.srcPath);

						//check if the destination file path is duplicate
						if(this[newDestPath] != null)
						{
							throw new Exception(RC.Messages.DuplicateFile);
						}

						FileSystemEntry fileSystem;
						if(entry.srcPath.Length != 0 && entry.embeded)
						{
							FileInfo fileInfo = new FileInfo(entry.srcPath);
							fileSystem = new FileSystemEntry(entry.srcPath, entry.addSubFolders, 
								newDestPath, 
								entry.embeded,
								fileInfo.Length,
								fileInfo.LastWriteTime,
								entry.comment);
						}
						else
						{
							fileSystem = new FileSystemEntry(entry.srcPath, entry.addSubFolders,
								newDestPath,
								entry.embeded,
								0, //default value
								DateTime.Now, //default value
								entry.comment);
						}
						fileSystem.ItemChanged += new BaseEntry.ItemChangeEventHandler(ItemChanged);
						items.Add(fileSystem);
					}
					changed = true;
				}
			}
			catch(Exception e)
			{
				throw new LansaRelRecordException(e.Message, e);
			}
		}

		/// <summary>
		/// Recursive walk that records every file, and every folder with neither files nor
		/// subfolders, and maps each to a destination. It depends on Add having set srcDir, desDir
		/// and pathsInFolders first.
		/// </summary>
		private void PutFolderContents(string path)
		{
			string[] fileNames = Directory.GetFiles(path);
			foreach(string fileName in fileNames)
			{
                // With srcDir "C:\data\docs\" and desDir "cd/docs/", "C:\data\docs\sub\a.txt"
                // becomes "cd/docs/sub\a.txt" and then "cd/docs/sub/a.txt".
                string destPath = desDir + fileName.Remove(0, srcDir.Length);

				destPath = destPath.Replace('\\', '/');
				pathsInFolders.Add(new DataFileEntry(fileName, destPath));

			}

			string[] directoryNames = Directory.GetDirectories(path);
			foreach(string directory in directoryNames)
			{
				PutFolderContents(directory);
			}

			// A folder with no content is kept as its own entry so it still appears in the record.
			if(directoryNames.Length == 0 && fileNames.Length == 0)
			{
				string newFileName = path.Remove(0, srcDir.Length);

				string destPath;
				// An empty relative part means the root folder itself is empty, so desDir is used
				// unchanged. Otherwise "C:\data\docs\empty" maps to "cd/docs/empty/".
				if(newFileName.Length == 0)
				{
					destPath = desDir;
				}
				else
				{
					destPath = desDir + newFileName + "/";
				}
				destPath = destPath.Replace('\\', '/');
				// The trailing backslash is what Add uses to tell folders from files.
				if(!path.EndsWith("\\"))
				{
                    path += "\\";
				}

				pathsInFolders.Add(new DataFileEntry(path, destPath));
			}
		}

		/// <summary>
		/// Remove a file
		/// </summary>
		/// <param name="zipPath">(ex: "/compilations/ukcd_145x/files/picture.jpg")</param>
		/// <returns></returns>
		public bool RemoveFile(string zipPath)
		{
			// A folder path returns false instead of throwing; an unknown file path throws.
			if(zipPath.EndsWith("/"))
			{
				return false;
			}

			FileSystemEntry fileSystem = this[zipPath];
			if(fileSystem == null)
			{
				throw new LansaRelRecordException(RC.Messages.PathNotFound, null);
			}

			return RemoveFile(fileSystem);
		}

		/// <summary>
		/// Remove a file 
		/// </summary>
		/// <param name="file">any file in the collection</param>
		/// <returns></returns>
		public bool RemoveFile(FileSystemEntry file)
		{
			try
			{
				if(file.destPath.EndsWith("/"))
				{
					return false;
				}

				// If no other entry shares the file's folder, the entry is kept as a bare folder
				// entry. Example: removing "cd/docs/a.txt" with nothing else under "cd/docs/" sets
				// its destination to "cd/docs/". Otherwise the entry is dropped.
				string newPath = MustRemainFolder(file.destPath);
				if(newPath.Length == 0)
				{
					items.Remove(file);
				}
				else
				{
					file.destPath = newPath;
				}

				ItemRemoveBase(file);
				return true;
			}
			catch(Exception e)
			{
				throw new LansaRelRecordException(e.Message, e);
			}
		}

		/// <summary>
		/// Remove a folder
		/// </summary>
		/// <param name="path">(ex: "/compilations/ukcd_145x/files/")</param>
		public void RemoveFolder(string path)
		{
			try
			{
				// The trailing slash keeps the prefix test to this folder and what lies below it.
				if(path.Length > 0 && !path.EndsWith("/"))
				{
					path += "/";
				}
				
				reminFolder = false;
				// After a removal, i steps back so the item shifted into slot i is not skipped.
				for(int i = 0;i < items.Count;++i)
				{
					FileSystemEntry entry = (FileSystemEntry)items[i];

					//item is the folder or a sub folder
					if(entry.destPath.ToLower().StartsWith(path.ToLower()))
					{
						ItemRemoveBase(entry);

						// Removing "cd/docs/" when nothing else is under "cd/" gives "cd/", and
						// the first matching entry is re-pointed there. A top-level folder such as
						// "cd/" gives an empty string, so every match is dropped.
						string newPath = MustRemainFolder(path);

						if(newPath.Length == 0)
						{
							items.Remove(entry);
							--i;
						}
						else if(!reminFolder)
						{
							entry.id = newPath;
                            reminFolder = true;
						}
					}
				}
			}
			catch(Exception e)
			{
				throw new LansaRelRecordException(e.Message, e);
			}
		}

		/// <summary>
		/// Returns the parent folder, ending in a slash, that would be left with no entries once
		/// path is gone. It returns an empty string when that parent still holds other entries, or
		/// when path has no parent. A file's parent is everything up to its last slash; a folder is
		/// first trimmed of trailing slashes.
		/// </summary>
		private string MustRemainFolder(string path)
		{
			string temp = path;
			
			if(path.Length > 0 && !path.EndsWith("/"))
			{
				path = path.Remove(path.LastIndexOf('/') + 1);
			}
			else //folder
			{
	 			path = path.TrimEnd('/');
				if(path.Length == 0)
				{
					return "";
				}

				path = path.Remove(path.LastIndexOf('/') + 1);
				if(path.Length == 0)
				{
					return "";
				}
			}

			bool found = false;

			foreach(FileFact fileSystem in items)
			{
				// Unlike the checks in Add, this prefix test is case-sensitive, and the path
				// itself, or for a folder everything under it, is excluded.
				if(fileSystem.Id.StartsWith(path) && temp != fileSystem.id &&
					!(temp.EndsWith("/") && fileSystem.Id.ToLower().StartsWith(temp.ToLower())))
				{
					found = true;
					break;
				}
			}

			if(!found)
			{
				return path;
			}
			return "";
		}

		/// <summary>
		/// Rename a file
		/// </summary>
		/// <param name="file">any file in the collection</param>
		/// <param name="newFolderName">ex:"/compilations/ukcd/files/"</param>
		/// <param name="newName">ex:"new_file_name.xx"</param>
		/// <remarks>newFolderName must be ended with slash</remarks>
		public string RenameFile(FileSystemEntry file, string newFolderName, string newName)
		{
			// Maps the FileFactException types thrown by Rename to messages; a cancelled rename
			// returns an empty string.
			try
			{
				return Rename(file, newFolderName, newName);
			}
			catch(FileFactException fe)
			{
				switch(fe.type)
				{
					case(FileFactException.Type.InvalidChar):
						throw new LansaRelRecordException(RC.Messages.InvalidCharInFileName + "\n" + 
							RC.Consts.invalidFileChars, fe);
					case(FileFactException.Type.Duplicated):
						throw new LansaRelRecordException(RC.Messages.DuplicateFile, fe);

					case (FileFactException.Type.Cancel):
						return "";

					default:
						throw new LansaRelRecordException(fe.Message, fe);
				}
			}
			catch(Exception e)
			{
				throw new LansaRelRecordException(e.Message, e);
			}
		}

		/// <summary>
		/// Rename a folder
		/// </summary>
		/// <param name="oldFolderName">ex:"/compilations/ukcd/files/"</param>
		/// <param name="newRootFolderName">ex:"/compilations/ukcd/"</param>
		/// <param name="newName">ex:"music"</param>
		/// <remarks>both old and new root folder name must be ended with slash</remarks>
		new public string RenameFolder(string oldFolderName, string newRootFolderName, string newName)
		{
			return base.RenameFolder(oldFolderName, newRootFolderName, newName);
		}

		new public void CommitRenameFolder()
		{
			base.CommitRenameFolder();
		}
		#endregion

		#region Internal methods______________________________________
		/// <summary>
		/// Forwards the entry, change kind and old value from each expanded entry to
		/// ItemChangeBase.
		/// </summary>
		private void ItemChanged(object item, BaseEntry.eCategory category, object oldValue)
		{
			ItemChangeBase(item, category, oldValue);
		}
		#endregion
	}
}
