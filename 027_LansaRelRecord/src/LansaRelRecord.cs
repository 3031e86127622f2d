/*
 * Reads and writes a record kept as a zip archive whose first four entries must be meta.xml,
 * settings.xml, content.xml and history.xml, in that order, followed by entries under Files/. Load
 * parses the four XML entries into collections. GetContentFile and GetDescriptionFact later rescan
 * the source archive, either the file at filePath or the buffered streamBuffer, for single
 * entries. Save uses SetLastChanges to decide which XML entries to copy unchanged and which to
 * rebuild with history items, and SaveToZip copies every stored entry into the new archive.
 * MakeFile then replaces the source, and removal events wait in historyBin until a save.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;

using LansaRel.Packaging.Zip;
using LansaRel.Record.XML;
using LansaRel.Record;
using LansaRel.Packaging;

namespace LansaRel.Record
{
	/// <summary>
	/// Lansarel file record
	/// </summary>
	public class LansaRelRecord
	{
		// <root name="Files">
		private const string rootName = "Files";
		// </root>
		public enum eStatus { Normal, Locked, Finalized }
		/// <summary>
		/// Meta makes Load parse only meta.xml and settings.xml, so files, infos, facts and history
		/// stay as the empty collections RefreshData created.
		/// </summary>
		public enum RecordAccess { All, Meta }
		#region Variables
		// <fileinfo>
		private string filePath = "";

		/// <summary>
		/// Set only by Load, from the finalize flag in settings.xml; Finalized makes both Save
		/// overloads return without writing anything.
		/// </summary>
		private eStatus status;
		private DisposalData disposal;

		private FactCollection facts;
		private InfoCollection infos;
		private HistoryItemCollection history;
		
		private StatementCollection metadata;
		private FileSystemEntryCollection files;

		private DateTime creationDate;
		private DateTime modifiedDate;
		/// <summary>
		/// Guid-named folder under the system temp path, renamed on every Load; RefreshData deletes
		/// it recursively when it exists.
		/// </summary>
		public string tempFolder;

		/// <summary>
		/// Holds history items raised by remove and classification-removal events between saves;
		/// Save appends them to history.xml and clears it, and Load replaces it with an empty
		/// collection.
		/// </summary>
		private HistoryItemCollection historyBin;
		private RecordAccess access;
		// <files>
		public Hashtable ExportedFiles = new Hashtable();
		/// <summary>
		/// True from construction until the first RefreshData; while true, Save builds the four XML
		/// entries from default documents instead of reading a source archive.
		/// </summary>
		private bool fileIsNew;
		/// <summary>
		/// Source stream kept when the record was loaded from a stream, which is when filePath is
		/// empty; later reads rewind it, and MakeFile can write a new archive back into it.
		/// </summary>
		private Stream streamBuffer;
		/// <summary>
		/// Path of the temp archive created by Save(string); MakeFile only moves or copies the new
		/// archive when this is set.
		/// </summary>
		private string tempPath;

		/// <summary>
		/// Output archive of the current save; SaveToZip, PutFileEntry and PutInZip all write
		/// through it, so Save must assign it before they run.
		/// </summary>
		private ZipOutputStream oStream;
		/// <summary>
		/// Source archive opened by Save; after the four XML entries are read, PutFileEntry and
		/// PutFactEntry keep reading forward from the same position.
		/// </summary>
		private ZipInputStream iStream;

		/// <summary>
		/// Base64 SHA-1 digest of each embedded file's bytes as GetContentFile extracted them,
		/// keyed by oldDestPath, for SetLastChanges to compare against the exported copy.
		/// </summary>
		private Hashtable openFilesID = new Hashtable();
		/// <summary>
		/// Entries passed over while PutFileEntry and PutFactEntry scan forward through iStream,
		/// buffered by slash-normalized name so an entry stored earlier can still be found later.
		/// </summary>
		private Hashtable tempSource;
		/// <summary>
		/// Maps oldDestPath to the exported file path for files whose digest differs; Save then
		/// takes their bytes, size and write time from that exported copy.
		/// </summary>
		private Hashtable changeContentFiles = new Hashtable();

		private ArrayList pathsInFolders = new ArrayList();
		/// <summary>
		/// Fact entries queued by Save for SaveToZip, which writes and then clears them.
		/// </summary>
		private ArrayList changedFacts = new ArrayList();

		/// <summary>
		/// Set by Finalize; it makes every later save count as changed and write the finalize mark
		/// with finComment into settings.xml.
		/// </summary>
		private bool finilize = false;
		private string finComment = "";
		// </files>
		// </fileinfo>
		#endregion

		#region Properties
		public eStatus Status{ get{ return this.status; }}
		public DisposalData Disposal{ get{ return this.disposal;}}
		/// <summary>
		/// Load and RefreshData replace these collection instances, so references fetched before a
		/// Load or Close point to the old collections.
		/// </summary>
		public FactCollection Facts{ get{ return this.facts;}}
		public InfoCollection Infos{ get{ return this.infos;}}
		public HistoryItemCollection History{ get{ return this.history;}}
		public StatementCollection Metadata{ get{ return this.metadata;}}
		public FileSystemEntryCollection Files{ get{ return this.files; }}
		public DateTime Created{ get{ return this.creationDate;}}
		public DateTime Modified{ get{ return this.modifiedDate;}}
		public string FilePath{ get{ return this.filePath; }}
		#endregion

		#region LansaRelRecord() : constructor
		/// <summary>
		/// A new record has empty collections and fileIsNew set, so the first Save starts from
		/// default XML entries. Only facts gets an ItemChanged handler here; the removal handlers
		/// are attached when Load reads content.xml.
		/// </summary>
		public LansaRelRecord()
		{
			try
			{
				this.files = new FileSystemEntryCollection();
				
				this.infos = new InfoCollection();
				
				this.facts = new FactCollection();
				this.facts.ItemChanged += new Updateable.ItemChangeEventHandler(facts_ItemChanged);
				this.metadata = new StatementCollection();

				this.history = new HistoryItemCollection();
				this.historyBin = new HistoryItemCollection();

				this.disposal = new DisposalData();

				this.tempFolder = Path.GetTempPath() + Guid.NewGuid().ToString() + "\\";

				this.fileIsNew = true;
				this.creationDate = DateTime.Now;
				this.modifiedDate = DateTime.Now;
			}
			catch(Exception ex)
			{
				throw new LansaRelRecordException(ex.Message, ex);
			}
		}
		#endregion

		#region Load() Methods

		#region Load(file)
		public void Load(string file)
		{
			this.Load(file, RecordAccess.All);
		}
		#endregion

		#region Load(file, access)
		/// <summary>
		/// filePath is set before parsing so the stream overload does not keep the file stream as
		/// streamBuffer; the file stays the source for later reads and saves, and its stream is
		/// closed when this returns.
		/// </summary>
		public void Load(string file, RecordAccess access)
		{
			using(FileStream stream = File.OpenRead(file))
			{
				filePath = file;

				this.Load(stream, access);
			}
		}
		#endregion

		#region Load(stream)
		/// <summary>
		/// Clearing filePath makes the given stream become streamBuffer, so the caller's stream
		/// must stay open and seekable for later reads and saves.
		/// </summary>
		public void Load(System.IO.Stream stream)
		{
			filePath = "";
			this.Load(stream, RecordAccess.All);
		}
		#endregion

		#region Load(stream, access)
		/// <summary>
		/// Entries are checked by position: meta.xml must be entry 0, settings.xml 1, content.xml 2
		/// and history.xml 3, otherwise the exception is wrapped as FileInvalid. Files/ entries are
		/// not read here; they are fetched on demand later.
		/// </summary>
		public void Load(System.IO.Stream stream, RecordAccess access)
		{
			try
			{
				this.access = access;

				// Besides resetting every collection and deleting the old temp folder, RefreshData
				// clears fileIsNew, so later saves read this source.
				this.RefreshData(true);
				
				this.tempFolder = Path.GetTempPath() + Guid.NewGuid().ToString() + "\\";

				// Requires a seekable stream; the zip reader always starts at the first entry.
				stream.Position = 0;
				if(filePath.Length == 0)
				{
					streamBuffer = stream;
				}
				
				ZipInputStream zipStream = new ZipInputStream(stream);
				// Not owning the stream means closing zipStream below leaves the caller's stream
				// open for use as streamBuffer.
				zipStream.IsStreamOwner = false;

				int i=0;
				historyBin = new HistoryItemCollection();
				ZipEntry ze;
				// The counter i advances for every entry, matched or not. For example, an unknown
				// entry first pushes meta.xml to index 1, where its i != 0 check throws.
				while((ze = zipStream.GetNextEntry()) != null)
				{	
					switch(ze.Name)
					{
						case "meta.xml":
						
							if(i != 0)
							{
								// <error>
								throw new Exception();
								// </error>
							}
							metadata = new MetadataXML(StreamCopy(zipStream)).GetProperties();
							// Removing a statement that came from the archive then queues a
							// Classification Removed history item via metadata_ItemRemoved.
							metadata.ItemRemoved += new Updateable.ItemRemoveEventHandler(metadata_ItemRemoved);
							break;
						

						case "settings.xml":
						
							if(i != 1)
							{
								// <error>
								throw new Exception();
								// </error>
							}
							SettingXML settings = new SettingXML(StreamCopy(zipStream));
							disposal = settings.GetDisposal();
							modifiedDate = settings.GetModifiedDate();
							creationDate = settings.GetCreateDate();
							if(settings.Finilize.isFinilize)
							{
								status = eStatus.Finalized;
							}
							else
							{
								status = eStatus.Normal;
							}
							break;
						

						case "content.xml":
						
							if(i != 2)
							{
								// <error>
								throw new Exception();
								// </error>
							}
							// for metadata mode read action stop and leave
							if(access == RecordAccess.Meta)
							{
								// In Meta mode content is skipped but i still advances, so
								// history.xml is still checked for position 3.
								break;
							}
							ContentXML content = new ContentXML(StreamCopy(zipStream));
							files = content.GetFiles();
							infos = content.GetInfos();
							facts = content.GetFacts();
							// The handlers go on the collections built from content.xml; the empty
							// ones from RefreshData are dropped together with their handlers.
							this.files.ItemRemoved += new Updateable.ItemRemoveEventHandler(ItemRemoved);
							this.infos.ItemRemoved += new Updateable.ItemRemoveEventHandler(ItemRemoved);
							this.facts.ItemRemoved += new Updateable.ItemRemoveEventHandler(ItemRemoved);
							this.facts.ItemChanged += new Updateable.ItemChangeEventHandler(facts_ItemChanged);
							break;
						

						case "history.xml":
							if(i != 3)
							{
								// <error>
								throw new Exception();
								// </error>
							}
							
							// for metadata mode read action stop and leave
							if(access == RecordAccess.Meta)
							{
								break;
							}

							history = new HistoryXML(StreamCopy(zipStream)).GetHistories();
							break;
					}
					// end of reading files
					if(i == 3)
					{
						// Stopping at index 3 leaves the Files/ entries unread.
						break;
					}
					i++;
				}
				zipStream.Close();
				// <error>
				if(i < 3)
				{
					throw new Exception();
				}
				// </error>
			}
			catch(Exception ex)
			{
				// After a failed load filePath is empty, so the record no longer refers to that
				// file and any partly parsed collections remain.
				filePath = "";
				throw new LansaRelRecordException(RC.Messages.FileInvalid, ex);
			}
		}
		#endregion

		#endregion

		#region CalculateDisposalDate()
		/// <summary>
		/// A Specified base returns the stored date, using now while it is still MinValue;
		/// otherwise the creation or modified date is shifted by the offset in days, months or
		/// years. The result is also stored back into disposal. A base on the 31st with a one-month
		/// offset gives the last day of the next month, since AddMonths clamps the day.
		/// </summary>
		public DateTime CalculateDisposalDate()
		{
			try
			{
				DateTime calc;

				if(disposal.baseDate == DisposalData.eBaseDate.Specified)
				{
					if(disposal.Date == DateTime.MinValue)
					{
						disposal.date = DateTime.Now;
					}
					// The Date property's value is written back into the date field before being
					// returned.
					return disposal.date = disposal.Date;
				}

				if(disposal.baseDate == DisposalData.eBaseDate.Creation)
				{
					calc = creationDate;
				}
				else
				{
					calc = modifiedDate;
				}

				// An offsetType outside these three cases returns the base date unchanged.
				switch(disposal.offsetType)
				{
					case DisposalData.eOffsetType.Day:
						calc = calc.AddDays(disposal.offset);
						break;

					case DisposalData.eOffsetType.Month:
						calc = calc.AddMonths(disposal.offset);
						break;

					case DisposalData.eOffsetType.Year:
						calc = calc.AddYears(disposal.offset);
						break;
				}
				return disposal.Date = calc;
			
			}
			catch(Exception ex)
			{
				throw new LansaRelRecordException(ex.Message, ex);
			}
		}
		#endregion

		#region GetContentFile(path)
		/// <summary>
		/// Returned by GetContentFile: a path with a null stream when the bytes live outside the
		/// archive, or a path with an in-memory copy of the embedded bytes.
		/// </summary>
		public class FileDetailes
		{
			public System.IO.Stream stream;
			public string realPath;
			public FileDetailes(string realPath, System.IO.Stream stream)
			{
				this.realPath = realPath;
				this.stream = stream;
			}
		}
		/// <summary>
		/// Non-embedded or newly added files return their srcPath without reading anything.
		/// Embedded files are found by rescanning the source archive from its first entry for
		/// Files/ plus oldDestPath. The digest of the extracted bytes is stored so SetLastChanges
		/// can detect edits to an exported copy, and the entry is marked Open.
		/// </summary>
		public FileDetailes GetContentFile(string path)
		{
			try
			{
				path = path.Trim();
				FileSystemEntry fse = files[path];
				if(fse != null)
				{
					if(!fse.embeded || fse.category == FileFact.eFileFactCategory.Add)
					{
						return new FileDetailes(fse.srcPath, null);
					}
					
					ZipInputStream zipStream;
					if(filePath.Length == 0)
					{
						// The shared buffer may have been left anywhere by an earlier read, so it
						// is rewound first.
						streamBuffer.Position = 0;
						zipStream = new ZipInputStream(streamBuffer);
						zipStream.IsStreamOwner = false;
					}
					else
					{
						zipStream = new ZipInputStream(File.OpenRead(filePath));
						// The reader owns the FileStream, so closing the reader also closes the
						// file.
						zipStream.IsStreamOwner = true;
					}
					
					path = fse.oldDestPath;
					ZipEntry ze;
					while((ze = zipStream.GetNextEntry()) != null)
					{						
						// Remove strips rootName plus the slash, six characters, and the
						// comparison ignores case and slash direction. For example, entry
						// 'Files/Docs/A.txt' becomes 'docs/a.txt' and matches oldDestPath
						// 'Docs\A.txt'.
						if(ze.Name.Remove(0, rootName.Length+"/".Length).ToLower() == path.ToLower().Replace('\\', '/') )
						{
							MemoryStream desStream = StreamCopy(zipStream);
							this.openFilesID[fse.oldDestPath] = Digest(desStream);
							// Digest reads the copy to its end, so it is rewound before it is
							// handed out.
							desStream.Position = 0;
							zipStream.Close();
							FileDetailes fileDetailes;
							if(fse.category == FileFact.eFileFactCategory.Rename)
							{
								fileDetailes = new FileDetailes(fse.oldDestPath, desStream);
							}
							else
							{
								fileDetailes = new FileDetailes(path, desStream);
							}

							// Marking the entry Open makes SetLastChanges and Save check its
							// exported copy for edits.
							fse.category = FileFact.eFileFactCategory.Open;
							
							return fileDetailes;
						}
					}
					// file not fount
					zipStream.Close();
					throw new Exception("File Error");
				}
				// fileEntry not found
				throw new Exception(RC.Messages.FileNotFound);
			}
			catch(Exception ex)
			{
				throw new LansaRelRecordException(ex.Message, ex);
			}
		}
		#endregion

		#region GetDescriptionFact(path)
		/// <summary>
		/// Added facts return the description held in memory. Other facts read Files/ plus the
		/// name, or plus oldDestPath when renamed, from the source archive and cache the copy in
		/// fact.description. Returns null when no fact has that path.
		/// </summary>
		public MemoryStream GetDescriptionFact(string path)
		{
			try
			{
				path = path.Trim();
				Fact fact = facts[path];
				if(fact != null)
				{
					if(fact.category == FileFact.eFileFactCategory.Add)
					{
						return fact.description;
					}

					ZipInputStream zipStream;
					if(filePath.Length == 0)
					{
						streamBuffer.Position = 0;
						zipStream = new ZipInputStream(streamBuffer);
						zipStream.IsStreamOwner = false;
					}
					else
					{
						zipStream = new ZipInputStream(File.OpenRead(filePath));
						zipStream.IsStreamOwner = true;
					}

					// A renamed fact is still stored under its old name until the next save writes
					// it under the new one.
					if(fact.category == FileFact.eFileFactCategory.Rename)
					{
						path = fact.oldDestPath;
					}
					ZipEntry ze;
					while((ze = zipStream.GetNextEntry()) != null)
					{						
						if(ze.Name.Remove(0, rootName.Length+"/".Length).ToLower() == path.ToLower().Replace('\\', '/') )
						{
							MemoryStream mStream = StreamCopy(zipStream);
							mStream.Position = 0;
							zipStream.Close();
							fact.description = mStream;
							return fact.description;
						}
					}
					// file not fount
					zipStream.Close();
					throw new Exception("File Error");
					
				}
				// fileEntry not found
				return null;
			}
			catch(Exception ex)
			{
				throw new LansaRelRecordException(ex.Message, ex);
			}
		}
		#endregion

		#region GetPreview()
		/// <summary>
		/// Writes only the four XML entries plus a one-byte marker into memory and leaves the
		/// returned stream positioned at its end. It skips history and resets, but SetLastChanges
		/// still sets the changed flags. A Finalized record yields an empty stream.
		/// </summary>
		public Stream GetPreview()
		{
			MemoryStream mStream = new MemoryStream();
			this.Save(mStream, true);
			return mStream;
		}
		#endregion

		#region StreamCopy(stream)
		/// <summary>
		/// Copies from the current position to the end into a new rewound MemoryStream; this
		/// detaches a zip entry's bytes from the archive reader.
		/// </summary>
		private MemoryStream StreamCopy(Stream stream)
		{
			MemoryStream mStream = new MemoryStream();
			byte[] buffer = new byte[2048];
			int bRead;
			int totalRead = 0;
			while(true)
			{				
				bRead = stream.Read(buffer, 0 ,buffer.Length);
				totalRead += bRead;
				if(bRead == 0)
				{
					break;	
				}
				mStream.Write(buffer, 0, bRead);
			}
			mStream.Position = 0;
			return mStream;
		}
		/// <summary>
		/// Copies the whole source from position 0 and rewinds it afterwards, so the same
		/// MemoryStream can be written again.
		/// </summary>
		private void StreamCopy(Stream srcStream, Stream desStream)
		{
			srcStream.Position = 0;
			byte[] buffer = new byte[2048];

			while(true)
			{
				int bRead = srcStream.Read(buffer,0, buffer.Length);
				if(bRead == 0)
				{
					break;
				}
				desStream.Write(buffer, 0, bRead);
			}
			srcStream.Position = 0;
		}
		#endregion

		#region IsChange Methods

		/// <summary>
		/// Reading this is not side-effect free: SetLastChanges sets the changed flags and fills
		/// changeContentFiles.
		/// </summary>
		public bool IsChange
		{
			get{
				return this.SetLastChanges();
			}
		}

		/// <summary>
		/// Sets each collection's changed flag from its items' categories and returns whether
		/// anything, including disposal or a pending finalize, needs saving. A flag that is already
		/// true stays true until Save clears it.
		/// </summary>
		private bool SetLastChanges()
		{
			foreach(FileSystemEntry fse in files)
			{
				// for modified secenario
				if(fse.category == FileFact.eFileFactCategory.Open ||
					fse.category == FileFact.eFileFactCategory.Add ||
					fse.category == FileFact.eFileFactCategory.Rename)
				{					
					// ExportedFiles is public and is only read and cleared in this class; a digest
					// that differs from the one taken at extraction means the exported copy was
					// edited.
					string filename = (string)this.ExportedFiles[fse.oldDestPath];
					if(filename != null && File.Exists(filename))
					{
						// An Add entry has no stored digest, so any existing exported copy
						// compares unequal and is recorded as changed.
						if( (string)openFilesID[fse.oldDestPath] != Digest(filename) )
						{
							changeContentFiles[fse.oldDestPath] = filename;

							files.changed = true;
						}
					}
					if(fse.category == FileFact.eFileFactCategory.Add || fse.category == FileFact.eFileFactCategory.Rename)
					{
						files.changed = true;
					}
					else if(fse.changed)
					{
						files.changed = true;
					}
				}
				// for another secenario
				else if(fse.category != FileFact.eFileFactCategory.None)
				{
					// Any other category that is not None, such as SetComment, also marks files
					// changed.
					files.changed = true;
				}
			}
			
			// Each of these scans runs only while its flag is still false and stops at the first
			// changed item found.
			if(!this.infos.changed)
			{
				foreach(Info info in infos)
				{
					// for info collection
					if(info.category != Info.eInfoCategory.None)
					{
						infos.changed = true;
						break;
					}
					// for disposal date changes
					else if(info.disposal.changed)
					{
						infos.changed = true;
						break;
					}
				}
			}

			if(!this.facts.changed)
			{
				foreach(Fact fact in facts)
				{
					// for fact collection
					if(fact.category != FileFact.eFileFactCategory.None)
					{
						facts.changed = true;
						break;
					}
					// for statement collection
					else if(fact.statementCollection.changed)
					{
						facts.changed = true;
						break;
					}
					else
					{
						foreach(Statement statement in fact.statementCollection)
						{
							if(statement.category != Statement.eStatementCategory.None)
							{
								facts.changed = true;
								break;
							}
						}
					}
				}
				
			}
			
			if(!this.metadata.changed)
			{
				foreach(Statement statement in metadata)
				{
					if(statement.category != Statement.eStatementCategory.None)
					{
						metadata.changed = true;
						break;
					}
				}
			}
			return files.changed || infos.changed || facts.changed || metadata.changed || disposal.changed || this.finilize;
		}

		#endregion

		/// <summary>
		/// Opening with FileShare.Read lets other readers keep the file open, but the open fails
		/// while another handle has it open for writing.
		/// </summary>
		private string Digest(string filePath)
		{
			using(FileStream fStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return Digest(fStream);
			}
		}
		/// <summary>
		/// Hashes from the stream's current position to its end; a 20-byte SHA-1 gives a
		/// 28-character Base64 string.
		/// </summary>
		private string Digest(Stream fileStream)
		{
			return Convert.ToBase64String(new SHA1CryptoServiceProvider().ComputeHash(fileStream));
		}

		#region Save() Methods

		#region Save()
		/// <summary>
		/// An empty destination saves back over the current source.
		/// </summary>
		public void Save()
		{
			this.Save("");
		}
		#endregion
		#region Save(desFilePath)
		/// <summary>
		/// Writes the new archive to a temp file named after the current file, or temp.zip, inside
		/// a fresh Guid folder; MakeFile then moves it over filePath or copies it into
		/// streamBuffer. A Finalized record returns without doing anything.
		/// </summary>
		public void Save(string desFilePath)
		{
			try
			{
				if(this.status == eStatus.Finalized)
				{
					return;
				}
				string zipFileName;
				if(filePath.Length != 0)
				{
					zipFileName = Path.GetFileName(filePath);
				}
				else
				{
					zipFileName = "temp.zip";
				}
	
				string tempFolder = Path.GetTempPath() + Guid.NewGuid();
				Directory.CreateDirectory(tempFolder);
				tempPath = tempFolder + "\\" + zipFileName;
				using(FileStream archive = File.Create(tempPath))
				{
					if(desFilePath != null && desFilePath.Length > 0)
					{
						// The source archive is copied to the destination first, because the save
						// reads it back from filePath.
						if(!fileIsNew && filePath.Length == 0)
						{
							// A stream-loaded record has no source file, so its buffered bytes
							// become the destination file that the save then reads.
							using(FileStream copy = File.Create(desFilePath))
							{
								StreamCopy(streamBuffer, copy);
							}
						}
						else if(!fileIsNew && string.Compare(Path.GetFullPath(filePath), Path.GetFullPath(desFilePath), true) != 0)
						{
							// Copying is skipped when both paths name the same file, compared
							// case-insensitively.
							File.Copy(filePath, desFilePath, true);
						}
						// The destination becomes both the source read during this save and the
						// file MakeFile replaces.
						filePath = desFilePath;							
					}
					Save(archive);
				}
				tempPath = null;
				if(Directory.Exists(tempFolder))
				{
					// The delete is not recursive, so it succeeds only when the folder is already
					// empty.
					Directory.Delete(tempFolder);
				}
			}
			catch(Exception ex)
			{
				throw new LansaRelRecordException(ex.Message, ex);
			}
		}
		#endregion

		#region Save(stream)
		/// <summary>
		/// Save into a caller's stream; tempPath is not set by this overload.
		/// </summary>
		public void Save(Stream desStream)
		{
			this.Save(desStream, false);
		}
		#endregion

		#region Save(stream, preview)
		/// <summary>
		/// Each XML entry is either copied from the source archive or rebuilt from memory, then
		/// SaveToZip writes them and every Files/ entry. History items are added for each change,
		/// and categories and flags are reset so the next save starts clean. In preview mode only
		/// the XML entries and a marker are written.
		/// </summary>
		public void Save(Stream desStream, bool preview)
		{
			try
			{
				if(this.status == eStatus.Finalized)
				{
					return;
				}
				// The flags must be refreshed first because every decision below reads them.
				this.SetLastChanges();

				//<updated>
				bool contentChanged = files.changed || infos.changed ||  facts.changed;
				bool metadataChanged = metadata.changed;
				bool anyChanged = contentChanged || metadataChanged || this.disposal.changed || this.finilize;
				//</updated>
		
				Hashtable entries = new Hashtable();
				ArrayList addFilePaths = new ArrayList();
				
				HistoryXML hXml;

				ZipEntry ze;
				
				// if try change record
				if(!fileIsNew)
				{
					// if need to be buffer a file than other file was open
					if(filePath.Length == 0)
					{
						streamBuffer.Position = 0;
						iStream = new ZipInputStream(streamBuffer);
						iStream.IsStreamOwner = false;
					}
					else
					{						
						iStream = new ZipInputStream(File.OpenRead(filePath));
						iStream.IsStreamOwner = true;
					}
					
					// first open
					int i = 0; // main var for counter loop
					// Entries that will be rebuilt are not copied; settings.xml and history.xml
					// are always copied because they are amended rather than rebuilt.
					while((ze = iStream.GetNextEntry()) != null)
					{	
						switch(ze.Name)
						{
							case "meta.xml":
							
								if(i != 0)
								{
									//<error>
									throw new Exception(RC.Messages.FileInvalid);
									//</error>
								}
								// A preview copies the stored bytes even when the entry has
								// changed.
								if(metadataChanged && !preview)
								{
									break;
								}
								entries["meta.xml"] = StreamCopy(iStream);
								break;
							

							case "settings.xml":
							
								if(i != 1)
								{
									//<error>
									throw new Exception(RC.Messages.FileInvalid);
									//</error>
								}
								entries["settings.xml"] = StreamCopy(iStream);
								break;
							

							case "content.xml":
							
								if(i != 2)
								{
									//<error>
									throw new Exception(RC.Messages.FileInvalid);
									//</error>
								}

								if(contentChanged && !preview)
								{
									break;
								}
								entries["content.xml"] = StreamCopy(iStream);
								break;
							

							case "history.xml":
								if(i != 3)
								{
									//<error>
									throw new Exception(RC.Messages.FileInvalid);
									//</error>
								}
								entries["history.xml"] = StreamCopy(iStream);
								break;
						}
					
						// end of reading files
						if(i == 3)
						{
							break;
						}
						i++;
					}
					// <error>
					if(i < 3)
					{
						throw new Exception(RC.Messages.FileInvalid);
					}
					// </error>
				}
				// is new file
				else
				{
					// A new record has no source archive, so each entry starts from its class's
					// default document.
					entries["history.xml"] = new HistoryXML().Stream;
					entries["settings.xml"] = new SettingXML().Stream;
					entries["content.xml"] = new ContentXML().Stream;
					entries["meta.xml"] = new MetadataXML().Stream;
				}
				
				// write on the stream
				oStream = new ZipOutputStream(desStream);
				
				if(preview)
				{
					// The one-byte TempEnd entry follows the four XML entries; ZipFileIndex runs 0
					// to 4 in this order.
					entries["TempEnd"] = (new MemoryStream(new byte[]{1}));
					foreach(string name in new string[]{"meta.xml","settings.xml","content.xml","history.xml", "TempEnd"})
					{
						ze = new ZipEntry(name);
						ze.ZipFileIndex = Array.IndexOf(new string[]{"meta.xml","settings.xml","content.xml","history.xml", "TempEnd"}, name);
						oStream.PutNextEntry(ze);
						this.StreamCopy((MemoryStream)entries[name], oStream);
					}
					if(iStream != null)
					{
						iStream.Close();
					}
					
					// Preview returns before history, MakeFile and any flag reset, so a later real
					// save still sees every change.
					return;
				}

				hXml = new HistoryXML((MemoryStream)entries["history.xml"]);
				history = hXml.GetHistories();


				// if is new record
				if(history.Count == 0)
				{
					// Empty history means the archive was never saved: a Record Add history item
					// is written, and settings get the creation date and current disposal.
					string creator = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
					hXml.SetHistory(new HistoryItem("Record", BaseEntry.eCategory.Add.ToString(), creator, DateTime.Now, "Record", "", true));
					history = hXml.GetHistories();
					
					SettingXML sXml = new SettingXML((MemoryStream)entries["settings.xml"]);
					sXml.SetCreateDate(DateTime.Now);
					sXml.SetDisposal(this.disposal);
					entries["settings.xml"] = sXml.Stream;
				}
				// nothing changed, rewrite the archive as it is
				if(!contentChanged && !metadataChanged && !anyChanged)
				{
					// Even with nothing changed the archive is rewritten, carrying every embedded
					// file and every fact entry over from the source under its current path.
					entries["history.xml"] = hXml.Stream;

					foreach(FileSystemEntry fse in files)
					{
						if(fse.embeded)
						{
							addFilePaths.Add(new DataFileEntry("", fse.destPath));
						}
					}

					foreach(Fact fact in facts)
					{
						changedFacts.Add(new DataFactEntry(fact.oldDestPath, fact.name, null));
					}

					SaveToZip(entries, addFilePaths);
					if(!fileIsNew)
					{
						iStream.Close();
					}

					oStream.Close();
					this.MakeFile();
					
					// RefreshData(false) clears exports, digests and changed-file paths and
					// deletes the temp folder and archive, so exported files have to be extracted
					// again to be tracked.
					this.RefreshData(false);
					return;
				}
				
				//<content_change>
				if(contentChanged)
				{	
					// content.xml is rebuilt from the collections; each file is written according
					// to its category and then reset to None.
					ContentXML content = new ContentXML();
					foreach(FileSystemEntry fse in this.Files)
					{
						string category = "File";
						// Paths ending in a slash are folders.
						if(fse.oldDestPath.EndsWith("/"))
						{
							category = "Folder";
						}

						switch(fse.category)
						{
								
							// Bytes come from the edited export when its digest changed, otherwise
							// from the old path in the source archive; either way they are written
							// under the new destPath.
							case FileFact.eFileFactCategory.Rename:
								string realSrcPath = "";
								if(changeContentFiles.ContainsKey(fse.oldDestPath))
								{
									FileInfo info = new FileInfo((string)this.ExportedFiles[fse.oldDestPath]);
									fse.size = info.Length;
									fse.modifiedDate = info.LastWriteTime;
									if(fse.embeded)
									{
										realSrcPath = (string)this.ExportedFiles[fse.oldDestPath];
									}
								}
								else if(fse.embeded)
								{
									realSrcPath = fse.oldDestPath;
								}
								hXml.SetHistory(new HistoryItem(fse.oldDestPath, fse.category.ToString(), Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, category, string.Format("Rename to {0}", fse.destPath), true)); 
								content.SetFile(fse);
								if(fse.embeded)
								{
									addFilePaths.Add(new DataFileEntry(realSrcPath, fse.destPath));
								}
								// From now on the stored path equals destPath, so the next save
								// finds the entry under its new name.
								fse.oldDestPath = fse.destPath;
								fse.srcPath = "";
								break;
								

							// An opened file is rewritten from its export, with a Modified history
							// item, only when the digest differed; otherwise it is copied from the
							// source.
							case FileFact.eFileFactCategory.Open:
									
								realSrcPath = "";
								if(changeContentFiles.ContainsKey(fse.oldDestPath))
								{
									FileInfo info = new FileInfo((string)this.ExportedFiles[fse.oldDestPath]);
									fse.size = info.Length;
									fse.modifiedDate = info.LastWriteTime;
									hXml.SetHistory(new HistoryItem(fse.destPath, FileFact.eFileFactCategory.Modified.ToString(), Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, "File", "File Modified", true)); 
									if(fse.embeded)
									{
										realSrcPath = (string)this.ExportedFiles[fse.oldDestPath];
									}
								}
								else if(fse.embeded)
								{
									realSrcPath = fse.oldDestPath;
								}
								content.SetFile(fse);
								if(fse.embeded)
								{
									addFilePaths.Add(new DataFileEntry(realSrcPath, fse.destPath));
								}

								fse.oldDestPath = fse.destPath;
								fse.srcPath = "";
								break;
								

							// An empty source path makes PutFileEntry copy the entry from the
							// source archive under the same destPath.
							case FileFact.eFileFactCategory.None:
							case FileFact.eFileFactCategory.SetComment:
								content.SetFile(fse);
								if(fse.embeded)
								{
									addFilePaths.Add(new DataFileEntry("", fse.destPath));
								}
								break;
								

							// An embedded add reads from srcPath, or from the edited export, and
							// records an empty source in content.xml; a non-embedded add records
							// its external srcPath and writes no bytes.
							case FileFact.eFileFactCategory.Add:

								realSrcPath = "";
								if(changeContentFiles.ContainsKey(fse.oldDestPath))
								{
									FileInfo info = new FileInfo((string)this.ExportedFiles[fse.oldDestPath]);
									fse.size = info.Length;
									fse.modifiedDate = info.LastWriteTime;

									if(fse.embeded)
									{
										realSrcPath = (string)this.ExportedFiles[fse.oldDestPath];
									}
								}
								else if(fse.embeded)
								{
									realSrcPath = fse.srcPath;
								}
								
								// write file entry 
								string historyName;
								if(fse.embeded)
								{
									addFilePaths.Add(new DataFileEntry(realSrcPath, fse.destPath));
									// write a xml entry in to a file
									content.SetFile("", fse.addSubFolders, fse.destPath, fse.embeded, fse.size, fse.modifiedDate, fse.comment);
									historyName = fse.destPath;
								}
								else
								{
									// write a xml entry in to a file
									content.SetFile( fse.srcPath, fse.addSubFolders, fse.destPath, fse.embeded, fse.size, fse.modifiedDate, fse.comment);
									historyName = fse.srcPath;
								}
								
								// write history entry
								if(fse.destPath.EndsWith("/"))
								{
									category = "Folder";
								}
								else
								{
									category = "File";
								}
								// A trailing slash is dropped from the history name, so folder
								// 'Docs/' is logged as 'Docs'.
								hXml.SetHistory(new HistoryItem(historyName.TrimEnd('/'), fse.category.ToString(), Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, category, fse.srcPath, true));


								fse.oldDestPath = fse.destPath;
								fse.srcPath = "";
								
								break;
						} //<end_switch>
							
						// Resetting to None makes the next save treat the entry as unchanged.
						fse.category = FileFact.eFileFactCategory.None;
					} //<end_loop_foreach_files>
						
					// reset change mode on file
					files.changed = false;

					// for entry.xml
					foreach(Fact fact in facts)
					{
						// An added fact is written from its in-memory description. Modified and
						// renamed facts use their description, or copy Files/oldDestPath when it
						// is null. Unchanged facts are copied from the source.
						switch((Fact.eFactCategory)fact.category)
						{
							// for Add source
							case Fact.eFactCategory.Add:

								changedFacts.Add(new DataFactEntry("", fact.name, fact.description));
								
								hXml.SetHistory(new HistoryItem(fact.name, fact.category.ToString(), Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, "Fact", "", true));
								fact.modifiedDate = System.DateTime.Now;
								break;
							
							// for Modified Source
							case Fact.eFactCategory.Modified:

								changedFacts.Add(new DataFactEntry(fact.oldDestPath, fact.name, fact.description));

								hXml.SetHistory(new HistoryItem(fact.name, fact.category.ToString(), Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, "Fact", "", true));

								// oldDestPath follows the name so the next save looks the entry up
								// under the name written now.
								fact.oldDestPath = fact.name;
								fact.modifiedDate = System.DateTime.Now;
								break;

							// for Rename Source
							case Fact.eFactCategory.Rename:

								changedFacts.Add(new DataFactEntry(fact.oldDestPath, fact.name, fact.description));
								
								hXml.SetHistory(new HistoryItem(fact.oldDestPath, fact.category.ToString(), Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, "Fact", string.Format("Rename to {0}", fact.name), true));

								fact.oldDestPath = fact.name;
								fact.modifiedDate = System.DateTime.Now;
								break;
						
							// for None Source
							case Fact.eFactCategory.None:

								changedFacts.Add(new DataFactEntry(fact.oldDestPath, fact.name, null));
								break;

						}
						fact.category = FileFact.eFileFactCategory.None;
						
						// Only statements whose category is not None produce history;
						// SetStmInHistory also resets them.
						foreach(Statement statement in fact.statementCollection)
						{
							if(statement.category != Statement.eStatementCategory.None)
							{
								SetStmInHistory(hXml, fact.name, statement, "Fact");
							}
						}
						fact.statementCollection.changed = false;

						// writing xml entry
						content.SetFact(fact.name, fact.creationDate, fact.modifiedDate, fact.size, fact.StatementCollection);
					}
					// reset change on collection
					facts.changed = false;

					//for Info
					foreach(Info info in infos)
					{
						// for history
						switch(info.category)
						{
							// Add, Rename and any other non-None category each write one history
							// item; a rename logs the old name with the new one in the target.
							case Info.eInfoCategory.Add:
								hXml.SetHistory(new HistoryItem(info.name, info.category.ToString(), Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, "Info", "", true));
								info.creationDate = System.DateTime.Now;
								info.modifiedDate = System.DateTime.Now;
								info.oldName = info.name;
								break;
								
							case Info.eInfoCategory.Rename:
								hXml.SetHistory(new HistoryItem(info.oldName, info.category.ToString(), Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, "Info", string.Format("Rename to {0}", info.name), true));
								info.modifiedDate = System.DateTime.Now;
								info.oldName = info.name;
								break;
								
							case Info.eInfoCategory.None:
								break;
								
							default:
								hXml.SetHistory(new HistoryItem(info.name, info.category.ToString(), Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, "Info", "", true));
								info.modifiedDate = System.DateTime.Now;
								break;
						}
						// for disposal
						if(info.disposal.changed)
						{
							hXml.SetHistory(new HistoryItem(info.name, Info.eInfoCategory.DisposalDate.ToString(), Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, "Info", "", true));
							info.disposal.changed = false;
						}
						// for inherit metadata
						if(info.IsDisposalInherited)
						{
							// An inherited disposal is replaced by an empty DisposalData, so the
							// info is written with default disposal values.
							info.disposal = new DisposalData();
						}

						content.SetInfo(info);
						info.category = Info.eInfoCategory.None;
					}
					entries["content.xml"] = content.Stream;
					infos.changed = false;
				}
				else 
				{
					// content.xml was copied, but every embedded file and fact still has to be
					// copied into the new archive from the source.
					foreach(FileSystemEntry fse in files)
					{
						if(fse.embeded)
						{
							addFilePaths.Add(new DataFileEntry("", fse.destPath));
						}
					}

					foreach(Fact fact in facts)
					{
						changedFacts.Add(new DataFactEntry(fact.oldDestPath, fact.name, null));
					}
				}
				//</content_change>
				
				//<meta_change>
				if(metadataChanged)
				{
					// meta.xml is rebuilt from every statement, and only statements whose category
					// is not None get history entries.
					MetadataXML mXml = new MetadataXML();
					foreach(Statement statement in metadata)
					{
						mXml.SetProperty(statement.SchemaId, statement.PropertyId, statement.Type, statement.Value);
						SetStmInHistory(hXml, "Record", statement, "Record");
					}
					entries["meta.xml"] = mXml.Stream;
					metadata.changed = false;

				}
				//</meta_change>
				
				// for settings.xml
				if(anyChanged)
				{
					// settings.xml is amended rather than rebuilt, so values not set here keep
					// their stored ones. A Specified base stores only the date; the other bases
					// also store the offset, its type and the base.
					SettingXML sXml = new SettingXML((MemoryStream)entries["settings.xml"]);
					if(this.disposal.baseDate == DisposalData.eBaseDate.Specified)
					{
						sXml.SetDisposal(disposal.Date, this.disposal.disposalManager);
					}
					else
					{
						sXml.SetDisposal(disposal.Date, disposal.offset, disposal.offsetType, disposal.baseDate, this.disposal.disposalManager);
					}

					if(this.disposal.changed)
					{
						hXml.SetHistory(new HistoryItem("Record", "Set", Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, "Record", "Record disposal changed", true));
					}

					// The status field is not changed here; the record reads as Finalized only
					// after the archive is loaded again.
					if(finilize)
					{
						sXml.Finilize = new SettingXML.FinilizeClass(true, this.finComment);
					}
					//<modified_date>
					sXml.SetModifiedDate(System.DateTime.Now);
					//</modified_date>
					entries["settings.xml"] = sXml.Stream;

					this.disposal.changed = false;
				}

				// Queued removal and classification-removal events are written after this save's
				// change items and then cleared.
				if(historyBin != null)
				{
					foreach(HistoryItem item in historyBin)
					{
						hXml.SetHistory(item);
					}
					historyBin.Clear();
				}

				// for history.xml
				entries["history.xml"] = hXml.Stream;
				

				// save content to a zip file & make a nwe file in a path
				SaveToZip(entries, addFilePaths);
				// Re-reading from the XML makes History include the items added by this save.
				history = hXml.GetHistories();
				
				entries.Clear();
				if(iStream != null)
				{
					iStream.Close();
				}

				oStream.Close();
				// MakeFile runs after the output stream is closed, so the archive is complete
				// before it replaces the source.
				this.MakeFile();
				
				this.RefreshData(false);
			}
			#region Catch_Part
			catch(Exception ex)
			{
				throw new LansaRelRecordException(ex.Message, ex);
			}
			#endregion
		}
		#endregion

		#region SaveToZip(entries, addPaths)
		/// <summary>
		/// The four XML entries are written in the fixed order that Load checks: meta and settings
		/// uncompressed at level 0, content and history at level 6. Every queued file and fact
		/// entry follows. tempSource starts empty for each save because iStream is newly opened.
		/// </summary>
		private void SaveToZip(Hashtable entries, ArrayList addPaths)
		{
			try
			{	
				MemoryStream mStream;
				ZipEntry ze;

				// for level 0
				oStream.SetLevel(0);
				
				//<meta.xml>
				mStream = (MemoryStream)entries["meta.xml"];
				ze = new ZipEntry("meta.xml");
				ze.ZipFileIndex = 0;
				oStream.PutNextEntry(ze);
				this.StreamCopy(mStream, oStream);
				//</meta.xml>

				// for settings.xml
				mStream = (MemoryStream)entries["settings.xml"];
				ze = new ZipEntry("settings.xml");
				ze.ZipFileIndex = 1;
				oStream.PutNextEntry(ze);
				this.StreamCopy(mStream, oStream);

				// for content.xml
				oStream.SetLevel(6);
				mStream = (MemoryStream)entries["content.xml"];
				ze = new ZipEntry("content.xml");
				ze.ZipFileIndex = 2;
				oStream.PutNextEntry(ze);
				this.StreamCopy(mStream, oStream);
				//</content.xml>

				// for history.xml
				mStream = (MemoryStream)entries["history.xml"];
				ze = new ZipEntry("history.xml");
				ze.ZipFileIndex = 3;
				oStream.PutNextEntry(ze);
				this.StreamCopy(mStream, oStream);
				//</history.xml>
				
				tempSource = new Hashtable();


				foreach(DataFileEntry item in addPaths)
				{	
					
					PutFileEntry(item.SrcPath, item.DestPath);
				}
				// Clearing lets a caller's list be reused; changedFacts is cleared the same way.
				addPaths.Clear();
				
				foreach(DataFactEntry item in changedFacts)
				{
					PutFactEntry(item.oldName, item.currentName, item.description);
				}
				changedFacts.Clear();
			}
			catch
			{
				// close output stream
				oStream.Close();
				// On failure the partly written temp archive is discarded and filePath is left as it was.
				if(tempPath != null && File.Exists(tempPath))
				{
					File.Delete(tempPath);
				}
				// RefreshData(false) also drops exported-file tracking, so edits to exported files
				// are no longer detected after a failed save.
				RefreshData(false);
				throw;
			}
		}
		#endregion
		
		#region MakeFile()
		private void MakeFile()
		{
			// Save(Stream) called directly leaves tempPath null, and the file at filePath is then
			// left as it is. Only Save(string) sets tempPath.
			if(filePath.Length != 0 && tempPath != null)
			{
				// The old file is deleted first because File.Move does not overwrite an existing
				// file.
				if(File.Exists(filePath))
				{
					File.Delete(filePath);
				}
				
				File.Move(tempPath, filePath);
			}
			else 
			{
				// For a record loaded from a stream, the new archive is copied back into the
				// buffered stream. Bytes past the new length are not truncated.
				if(tempPath != null)
				{
					// Reached from Save("") on a record loaded from a stream: filePath stays
					// empty, so the temp archive is written over streamBuffer starting at position
					// 0.
					Stream fs = streamBuffer;
					using(FileStream fs2 = new FileStream(tempPath, FileMode.Open))
					{
						byte[] buffer = new byte[2048];
						int bRead;
						int totalRead = 0;
						fs.Position = 0;
						while(true)
						{
							bRead = fs2.Read(buffer, 0 ,buffer.Length);
							totalRead += bRead;
							if(bRead == 0)
							{
								break;	
							}
							fs.Write(buffer, 0, bRead);
						}
					}
				}
			}
		}
		#endregion

		#region SetStmInHistory(hXml, source, statement, type)
		/// <summary>
		/// The target is schemaId:propertyId, a tab, then '=' and the value. For example, schema S,
		/// property P and value X give 'S:P\t=X' on an add, and an empty value gives 'S:P\t'. Any
		/// other non-None category throws; otherwise the statement's category ends as None.
		/// </summary>
		private void SetStmInHistory(HistoryXML hXml, string source, Statement statement, string type)
		{
			if(statement.category != Statement.eStatementCategory.None)
			{
				string target = null;
				string action = null;
				switch(statement.category)
				{
					case Statement.eStatementCategory.Add:
						if(statement.value.Length == 0)
						{
							target = string.Format("{0}:{1}\t", statement.schemaId, statement.propertyId);
						}
						else
						{
							target = string.Format("{0}:{1}\t={2}", statement.schemaId, statement.propertyId, statement.value);
						}
						
						action = "Classification Add";
						break;
						
					case Statement.eStatementCategory.Classification:
						target = string.Format("{0}:{1}\t={2}", statement.schemaId, statement.propertyId, statement.Value);
						action = "Classification Changed";
						break;
						
					case Statement.eStatementCategory.Rename:
						target = string.Format("{0}:{1} rename to\t={2}", statement.schemaId, statement.OldPropId, statement.propertyId);
						action = "Classification Rename";
						break;

					default:
						throw new Exception("Change is invalid");
				}
				
				hXml.SetHistory(new HistoryItem(source, action, Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, type, target, true));
			}
			statement.category = Statement.eStatementCategory.None;
		}
		#endregion

		#endregion
		
		#region RefreshData(withCollections)
		/// <summary>
		/// Loading dataset part again.
		/// </summary>
		private void RefreshData(bool withCollections)
		{
			// With collections, every collection and disposal is replaced by an empty one, while
			// historyBin, filePath and streamBuffer are left untouched.
			if(withCollections)
			{
				files = new FileSystemEntryCollection();
				infos = new InfoCollection();
				facts = new FactCollection();
				facts.ItemChanged += new Updateable.ItemChangeEventHandler(facts_ItemChanged);
				metadata = new StatementCollection();
				history = new HistoryItemCollection();
				disposal = new DisposalData();
				
			}
			ExportedFiles.Clear();
			openFilesID.Clear();
			changeContentFiles.Clear();

			if(tempFolder != null && Directory.Exists(tempFolder))
			{
				Directory.Delete(tempFolder, true);
			}

			// when write file with errors this line will clean it
			if(File.Exists(tempPath))
			{
				// The attributes are set to Normal first so a read-only temp file can still be
				// deleted.
				File.SetAttributes(tempPath, FileAttributes.Normal);
				File.Delete(tempPath);
			}
			
			// After any refresh, including Close, saves read the source archive instead of
			// starting from defaults.
			fileIsNew = false;
		}
		#endregion
		
		#region facts_ItemChanged(item, category, oldValue)
		/// <summary>
		/// Only RemoveClassification is recorded: oldValue is the removed statement, queued in
		/// historyBin as schemaId:propertyId until the next save.
		/// </summary>
		private void facts_ItemChanged(object item, BaseEntry.eCategory category, object oldValue)
		{
			Fact fact = (Fact)item;
			Fact.eFactCategory stmCategory = (Fact.eFactCategory)category;
			switch(stmCategory)
			{
				case Fact.eFactCategory.RemoveClassification:
					Statement statement = (Statement)oldValue;

					string changes = string.Format("{0}:{1}", statement.schemaId, statement.propertyId);
					
					historyBin.Add(fact.Name, "Classification Changed", Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, "Fact", changes, true);
					break;
			}
		}
		#endregion

		#region Private_Utilities

		#region PutFactEntry(oldName, currentName, stream)
		/// <summary>
		/// Writes one fact entry under Files/currentName. An empty oldName means a new fact written
		/// from its description; a null description copies the stored entry Files/oldName from the
		/// source; otherwise the given description is written.
		/// </summary>
		private void PutFactEntry(string oldName, string currentName, Stream description)
		{
			try
			{
				string path;
				// for add
				if(oldName.Length == 0)
				{
					path = currentName;
					if(description != null)
					{
						description.Position = 0;
					}
				}
				else if(description == null)
				{
					path = currentName;
					
					ZipEntry ze;
					bool isFind = false;
					string name = "Files/" + oldName;
					if(iStream.CanRead)
					{
						// iStream only moves forward, so entries passed over are buffered in
						// tempSource. For example, with facts stored as A then B but requested B
						// first, A is buffered on the way to B and the later request for A is
						// served from tempSource.
						while((ze = iStream.GetNextEntry()) != null)
						{
							if(name == ze.Name.Replace('\\', '/'))
							{
								isFind = true;
								// The matched entry is streamed straight from iStream without
								// buffering.
								description = iStream;
								break;
							}
							tempSource.Add(ze.Name.Replace('\\', '/'), StreamCopy(iStream));
						}
					}
					
					if(!isFind)
					{
						if(tempSource.ContainsKey(name))
						{
							description = (Stream)tempSource[name];
						}
						else
						{
							throw new Exception(RC.Messages.ItemNotFound);
						}
					}
				}
				// for modified
				else
				{
					path = currentName;
					description.Position = 0;
				}
				path = "Files/" + path;
				
				PutInZip(path, description);
			}
			catch
			{
				iStream.Close();
				throw;
			}
		}
		#endregion
		
		#region PutFileEntry(destPath)
		
		/// <summary>
		/// Insert path in to Stream.
		/// </summary>
		/// <param name="srcPath">gets source path</param>
		/// <param name="destPath">gets the destination path</param>
		private void PutFileEntry(string srcPath, string destPath)
		{
			ZipEntry ze;
			Stream desStream = null;
			// Entry names are Files/ plus destPath with backslashes turned into slashes; a
			// trailing slash gives a folder entry with no data.
			destPath = "Files\\" + destPath;
			destPath = destPath.Replace('\\', '/');
			
			//<folders>
			if(destPath.EndsWith("/"))
			{
				ze = new ZipEntry(destPath);
				oStream.PutNextEntry(ze);
			}
			//</folders>
				
				//<files>
			else 
			{
				// for add file
				if(srcPath != "" && Path.GetPathRoot(srcPath) != "" )
				{
					// A rooted srcPath is a file on disk, new or exported, and is opened directly
					// and closed after copying.
					desStream = File.OpenRead(srcPath);
				}
				else  // for none support vars & for rename support vars
				{
					bool success = false;
					string name;
					if(srcPath != "" && Path.GetPathRoot(srcPath) == "")
					{
						// A relative srcPath is an old path inside the archive, so 'Docs\A.txt'
						// becomes 'Files/Docs/A.txt'; an empty srcPath looks the entry up under
						// its own destPath.
						srcPath = "Files\\" + srcPath;
						srcPath = srcPath.Replace('\\', '/');
						name = srcPath;
					}
					else
					{
						name = destPath;
					}

					if(iStream.CanRead)
					{
						while((ze = iStream.GetNextEntry()) != null)
						{
							if(name == ze.Name.Replace('\\', '/'))
							{
								success = true;
								desStream = iStream;
								break;
							}
							tempSource.Add(ze.Name.Replace('\\', '/'), StreamCopy(iStream));
						}
					}
					
					if(!success)
					{
						if(tempSource.ContainsKey(name))
						{
							desStream = (Stream)tempSource[name];
						}
						else
						{
							throw new Exception(RC.Messages.ItemNotFound);
						}
					}
				}
				PutInZip(destPath, desStream);
				// Streams taken from iStream or tempSource are left open here; Save closes iStream
				// at the end.
				if(srcPath != "" && Path.GetPathRoot(srcPath) != "")
				{
					desStream.Close();
				}
		
			}
			//</files>
		}
		#endregion

		#region PutInZip(destPath, streamReader)
		/// <summary>
		/// Insert file or path into the zip file.
		/// </summary>
		/// <param name="destPath">gets string</param>
		/// <param name="streamReader">gets the stream file</param>
		private void PutInZip(string destPath, Stream streamReader)
		{
			ZipEntry ze = new ZipEntry(destPath);
			oStream.PutNextEntry(ze);
				
			// A null stream gives an entry with no data.
			if(streamReader != null)
			{
				byte[] buffer = new byte[1024];
				int readLen = 0;
				// The last Write runs with readLen 0 and writes nothing.
				do
				{
					readLen = streamReader.Read(buffer, 0, buffer.Length);
					oStream.Write(buffer, 0, readLen);
				}while(readLen > 0);
			}
		}
		#endregion

		#region ItemRemoved(item)
		/// <summary>
		/// Queues a Remove history item for a removed file, folder, fact or info; items added since
		/// the last save were never stored and are dropped silently. Folder names lose their
		/// trailing slash.
		/// </summary>
		private void ItemRemoved(object item)
		{
			string path = null;
			string action = null;
			if(item is FileSystemEntry)
			{
				FileSystemEntry fse = (FileSystemEntry)item;
				if(fse.category == FileFact.eFileFactCategory.Add)
				{
					return;
				}

				if(!fse.DestPath.EndsWith("/"))
				{
					path = fse.DestPath;
					action = "File";
				}
				else
				{
					path = fse.DestPath.TrimEnd('/');
					action = "Folder";
				}
			}
			else if(item is Fact)
			{
				Fact fact = (Fact)item;
				if(fact.category == FileFact.eFileFactCategory.Add)
				{
					return;
				}
				path = fact.Name;
				action = "Fact";
			}
			else if(item is Info)
			{
				Info info = (Info)item;
				if(info.category == Info.eInfoCategory.Add)
				{
					return;
				}
				path = info.Name;
				action = "Info";
			}
			
			historyBin.Add(path, "Remove", Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, action, "", true);
		}
		#endregion

		#region metadata_ItemRemoved(item)
		/// <summary>
		/// Statements added since the last save are ignored; others are queued as
		/// schemaId:propertyId under Record.
		/// </summary>
		private void metadata_ItemRemoved(object item)
		{
			Statement stm = (Statement)item;
			if(stm.category == Statement.eStatementCategory.Add)
			{
				return;
			}
			string changes = string.Format("{0}:{1}", stm.schemaId, stm.propertyId);
			
			historyBin.Add("Record", "Classification Removed", Environment.UserDomainName + "\\" + Environment.UserName, DateTime.Now, "Record", changes, true);
		}
		#endregion

		#endregion

		/// <summary>
		/// Resets the record to empty collections and deletes temp files; filePath and streamBuffer
		/// are kept.
		/// </summary>
		public void Close()
		{
			try
			{
				this.RefreshData(true);
			}
			catch(Exception ex)
			{
				throw new LansaRelRecordException(ex.Message, ex);
			}
		}
		
		/// <summary>
		/// Only sets flags; the next Save writes the finalize mark and comment into settings.xml,
		/// and after a reload Save returns without writing.
		/// </summary>
		public void Finalize(string comment)
		{
			this.finilize = true;
			this.finComment = comment;
		}
	}
}
