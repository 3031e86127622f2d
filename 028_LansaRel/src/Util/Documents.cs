/*
 * Copies documents and their versions between a peer and a folder, in any of four directions,
 * through the FillToPeer and FillToPath overloads. Peers are searched with Criteria and
 * ContainsText. Folders hold files named "<id>_<version>_<name>", for example
 * "12_1.000_report.doc", with an optional ".xml" metadata file. FilterVersion narrows each
 * document's versions according to the Version setting. OnDocumentExported reports progress, and
 * errors are passed to RC.Log so the loop can go on.
 */
using System;
using System.IO;
using System.Collections;

using LansaRel.Core;
using LansaRel.Rdf;
using File = System.IO.File;

namespace LansaRel.Util{
	public class Documents{
		public delegate bool DocumentExported(object sender,ImportExportEventArgs e);
		new public event DocumentExported OnDocumentExported;
		/// <summary>
		/// i counts raised events across calls and is never reset, while all is overwritten by each
		/// Fill call.
		/// </summary>
		int i=0;
		int all=0;

		string criteria;
		public string Criteria{get{return criteria;} set{criteria=value;}}

		string containsText;
		public string ContainsText{get{return containsText;} set{containsText=value;}}

		DocumentVersions version;
		public DocumentVersions Version{get{return version;} set{version=value;}}

		bool includeMetadata;
		public bool IncludeMetadata{get{return includeMetadata;} set{includeMetadata=value;}}

		/// <summary>
		/// Returns the part before the first underscore as a number, so "12_1.000_a.doc" gives 12.
		/// A non-numeric part gives -1.
		/// </summary>
		private int GetFileDocID(string fileName){
			try{
				return Convert.ToInt32(fileName.Split(new char[]{'_'})[0]);
			}
			catch{
				return -1;
			}
		}

		/// <summary>
		/// "12_1.000_a.doc" gives "1.000", and a name with no underscore gives an empty string.
		/// </summary>
		private string GetFileDocVersion(string fileName){
			try{
				return fileName.Split(new char[]{'_'})[1];
			}
			catch{
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns everything after the second underscore, so underscores inside the name survive:
		/// "12_1.000_my_file.doc" gives "my_file.doc".
		/// </summary>
		private string GetFileDocName(string fileName){
			try{
				int i=fileName.IndexOf('_');
				i=fileName.IndexOf('_',i+1);
				if (i!=-1){
					return fileName.Remove(0,i+1);
				}
			}
			catch{}
			return string.Empty;
		}

		/// <summary>
		/// Elements are either Version objects from a peer or file names from a folder. Major keeps
		/// IsMajor versions or names whose version ends in ".000". Last keeps one element, the one
		/// greatest by case-insensitive string comparison. Any other setting returns the list
		/// unchanged.
		/// </summary>
		private ArrayList FilterVersion(ArrayList allVersions,DocumentVersions documentVersion){
			if (documentVersion==DocumentVersions.Major){
				ArrayList major=new ArrayList();
				foreach(object o in allVersions){
					if (o is LansaRel.Core.Version && ((LansaRel.Core.Version)o).IsMajor){
						major.Add(o);
					}
					if (o is string && GetFileDocVersion(o.ToString()).EndsWith(".000")){
						major.Add(o);
					}
				}
				allVersions=major;
			}

			if (documentVersion==DocumentVersions.Last){
				ArrayList last=new ArrayList(1);
				foreach(object o in allVersions){
					if (last.Count==0){
						last.Add(o);
					}
					else{
						if (o is LansaRel.Core.Version && string.Compare(((LansaRel.Core.Version)o).DocumentVersion,((LansaRel.Core.Version)last[0]).DocumentVersion,true)>0){
							last.Clear();
							last.Add(o);
						}
						if (o is string && string.Compare(o.ToString(),last[0].ToString(),true)>0){
							last.Clear();
							last.Add(o);
						}
					}
				}
				allVersions=last;
			}

			return allVersions;
		}

		internal void FillFromPeer(Peer srcPeer){
		}

		internal void FillFromPath(string srcPath){
		}

		/// <summary>
		/// Each document found is rebuilt on the destination. The first selected version creates
		/// it, and each later version is checked out and checked in again. Major versions are
		/// finalized in turn.
		/// </summary>
		internal void FillToPeer(Peer destPeer,Peer srcPeer){
			if (Criteria==null) return;

			RDF result=srcPeer.Documents.Search(Criteria,ContainsText);

			all=result.Subjects.Count;
			Document newDoc=null;
			foreach (int srcDocID in result.Subjects){
				try{
					newDoc=null;
					Document srcDoc=srcPeer.Documents.Get(srcDocID);
					if (OnDocumentExported!=null){
						// The event fires before the ID check, so skipped documents still advance
						// the counter.
						OnDocumentExported(this,new ImportExportEventArgs(srcDoc.Name,i++,all));
					}
					// newDoc is reset for each document so that a failure rolls back only the
					// current copy.
					if (srcDoc.ID<1) continue;

					ArrayList versions=FilterVersion(srcDoc.EnumVersions(eVersions.Noraml).GetArrayList(),Version);
					if (versions.Count==0) continue;

					RDF metadata=null;
					if (IncludeMetadata) {
						metadata=srcDoc.Metadata;
					}

					foreach (LansaRel.Core.Version srcVersion in versions){
						string tmp=null;
						try{
							// The temp file carries the source document's name, so the new
							// document is added under that name.
							tmp=string.Format("{0}\\{1}",System.IO.Path.GetTempPath(),srcDoc.Name);
							srcVersion.File.CopyTo(tmp);
							if (newDoc==null){
								newDoc=destPeer.Documents.Add(tmp,metadata);
								newDoc.ExpiryDate=srcDoc.ExpiryDate;
							}
							else{
								newDoc.CheckOut();
								newDoc.CheckIn(tmp,true);
							}
							if (srcVersion.IsMajor){
								newDoc.Finalize("");
							}
						}
						catch(Exception E){
							RC.Log(E);
						}
						finally{
							if (tmp!=null){
								try{
									System.IO.File.Delete(tmp);
								}
								catch{}
							}
						}
					}
				}
				catch(Exception E){
					// A failure outside the per-version loop physically deletes the partly built
					// copy.
					if (newDoc!=null){
						try{
							newDoc.Delete(eDelete.Physical,true);
						}
						catch{}
					}
					RC.Log(E);
				}
			}
		}

		/// <summary>
		/// Each matching file starts a pass that gathers every file sharing its ID prefix. The
		/// docIDs list stops later files of the same document from importing it again.
		/// </summary>
		internal void FillToPeer(Peer destPeer,string srcPath){
			if (Criteria==null) return;
			ArrayList docIDs=new ArrayList();
			DirectoryInfo dir=Directory.CreateDirectory(srcPath);

			all=dir.GetFiles("*_*.*_*.*").Length;
			Document newDoc=null;
			foreach (FileInfo fileInfo in dir.GetFiles("*_*.*_*.*")){
				try{
					newDoc=null;
					if (OnDocumentExported!=null){
						// Raised once per file, not per document, to match all.
						OnDocumentExported(this,new ImportExportEventArgs(fileInfo.Name,i++,all));
					}

					ArrayList versions=new ArrayList();
					RDF metadata=new RDF();

					string id=GetFileDocID(fileInfo.Name).ToString();
					foreach(FileInfo di in dir.GetFiles(id+"_*.*_*.*")){
						try{
							if (di.Name.EndsWith(".xml")){
								// When a metadata file exists, its name replaces the numeric ID as
								// the duplicate key.
								id=di.Name;
								if (IncludeMetadata) {
									metadata.Xml=di.OpenText().ReadToEnd();
								}
							}
							else{
								versions.Add(di.Name);
							}

						}
						catch(Exception E){
							RC.Log(E);
						}
					}

					if (docIDs.Contains(id)) continue;
					docIDs.Add(id);

					versions=FilterVersion(versions,Version);
					if (versions.Count==0) continue;
					// String sorting puts versions in order, so the oldest creates the document
					// and later ones are checked in.
					if (versions.Count>1) versions.Sort();
					foreach(string version in versions){
						try{
							if (newDoc==null){
								string tmp=string.Format("{0}\\{1}",System.IO.Path.GetTempPath(),GetFileDocName(version));
								File.Copy(string.Format("{0}\\{1}",srcPath,version),tmp,true);
								try{
									newDoc=destPeer.Documents.Add(tmp,metadata);
								}
								finally{
									File.Delete(tmp);
								}
								try{
									// The expiry date is stored as a file-time number. A missing
									// value or empty metadata throws, and the catch skips it.
									newDoc.ExpiryDate=DateTime.FromFileTime(long.Parse(metadata.GetObject((int)metadata.Subjects[0],"http://www.lansarel.com/schemas/EDMS#ExpiryDate")));
								}
								catch{}
							}
							else{
								newDoc.CheckOut();
								newDoc.CheckIn(string.Format("{0}\\{1}",srcPath,version),true);
							}
							if (GetFileDocVersion(version).EndsWith(".000")){
								newDoc.Finalize("");
							}
						}
						catch(Exception E){
							RC.Log(E);
						}
					}
				}
				catch(Exception E){
					if (newDoc!=null){
						try{
							newDoc.Delete(eDelete.Physical,true);
						}
						catch{}
					}
					RC.Log(E);
				}
			}
		}

		/// <summary>
		/// Writes each selected version as "&lt;id&gt;_&lt;version&gt;_&lt;name&gt;", the layout
		/// that the folder readers parse. Metadata goes into
		/// "&lt;id&gt;_&lt;lastversion&gt;_&lt;name&gt;.xml".
		/// </summary>
		internal void FillToPath(string destPath,Peer srcPeer){
			if (Criteria==null) return;

			DirectoryInfo dir=Directory.CreateDirectory(destPath);
			RDF result=srcPeer.Documents.Search(Criteria,ContainsText);

			all=result.Subjects.Count;
			foreach (int id in result.Subjects){
				try{
					Document srcDoc=srcPeer.Documents.Get(id);
					if (OnDocumentExported!=null){
						OnDocumentExported(this,new ImportExportEventArgs(srcDoc.Name,i++,all));
					}
					if (srcDoc.ID<1) continue;

					ArrayList versions=FilterVersion(srcDoc.EnumVersions(eVersions.Noraml).GetArrayList(),Version);
					if (versions.Count==0) continue;

					foreach (LansaRel.Core.Version version in versions){
						try{
							version.File.CopyTo(string.Format(@"{0}\{1}_{2}_{3}",dir.FullName,srcDoc.ID,version.DocumentVersion,srcDoc.Name));
						}
						catch(Exception E){
							RC.Log(E);
						}
					}
					if (IncludeMetadata){
						using (TextWriter tw=File.CreateText(string.Format(@"{0}\{1}_{2}_{3}.{4}",dir.FullName,srcDoc.ID,srcDoc.LastVersion,srcDoc.Name,"xml"))){
							tw.Write(srcDoc.Metadata.Xml);
						}
					}
				}
				catch(Exception E){
					RC.Log(E);
				}
			}
		}

		/// <summary>
		/// With no duplicate list, every file of a document repeats the copy of all its files.
		/// File.Copy does not overwrite, so repeats throw and are logged.
		/// </summary>
		internal void FillToPath(string destPath,string srcPath){
			if (Criteria==null) return;

			DirectoryInfo dir1=Directory.CreateDirectory(srcPath);
			DirectoryInfo dir2=Directory.CreateDirectory(destPath);

			all=dir1.GetFiles("*_*.*_*.*").Length;
			foreach (FileInfo fileInfo in dir1.GetFiles("*_*.*_*.*")){
				try{
					if (OnDocumentExported!=null){
						OnDocumentExported(this,new ImportExportEventArgs(fileInfo.Name,i++,all));
					}

					ArrayList versions=new ArrayList();

					foreach(FileInfo di in dir1.GetFiles(GetFileDocID(fileInfo.Name)+"_*.*_*.*")){
						try{
							if (di.Name.EndsWith(".xml")){
								if (IncludeMetadata){
									File.Copy(string.Format(@"{0}\{1}",dir1.FullName,di.Name),string.Format(@"{0}\{1}",dir2.FullName,di.Name));
								}
							}
							else{
								versions.Add(di.Name);
							}
						}
						catch(Exception E){
							RC.Log(E);
						}
					}


					foreach (string version in FilterVersion(versions,Version)){
						try{
							File.Copy(string.Format(@"{0}\{1}",dir1.FullName,version),string.Format(@"{0}\{1}",dir2.FullName,version));
						}
						catch(Exception E){
							RC.Log(E);
						}
					}
				}
				catch(Exception E){
					RC.Log(E);
				}
			}
		}
	}
}
