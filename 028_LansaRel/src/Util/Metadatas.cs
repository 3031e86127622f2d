using System;
using System.IO;
using System.Collections;

using LansaRel.Core;
using LansaRel.Rdf;
using File = System.IO.File;

namespace LansaRel.Util{
	/// <summary>
	/// The values in use (the dictionary) of each property of the selected schemas, as RDF, one per
	/// "schema id.property id"; in a folder they are the files Metadata.schema.property.xml.
	/// </summary>
	public class Metadatas{
		Hashtable dictionaries=new Hashtable();

		internal void FillFromPeer(ImportExport importExport,Peer srcPeer){
			foreach(Schema schema in importExport.Schemas.SourceSchemas){
				if (!importExport.Schemas.SelectedSchemasContains(schema.ID)) continue;
				foreach(string propID in schema.EnumProps().GetArrayList()){
					try{
						dictionaries[schema.ID+"."+propID]=srcPeer.Documents.Search(string.Format(RC.Const.Criteria.Dictionary,schema.ID,propID,schema.Urn),null).Xml;
					}
					catch(Exception E){
						RC.Log(E);
					}
				}
			}
		}

		internal void FillFromPath(ImportExport importExport,string srcPath){
			DirectoryInfo dir=Directory.CreateDirectory(srcPath);
			foreach(FileInfo file in dir.GetFiles(string.Format("{0}.*.{1}",RC.Const.Format.Metadata,RC.Const.Format.Ext))){
				string key=Path.GetFileNameWithoutExtension(file.Name).Substring(RC.Const.Format.Metadata.Length+1);
				if (!importExport.Schemas.SelectedSchemasContains(key.Split('.')[0])) continue;
				using (TextReader tr=file.OpenText()){
					dictionaries[key]=tr.ReadToEnd();
				}
			}
		}

		// A peer keeps no dictionary of its own: its values come with the documents' metadata.
		internal void FillToPeer(Peer destPeer,Peer srcPeer){
		}

		internal void FillToPeer(Peer destPeer,string srcPath){
		}

		internal void FillToPath(string destPath,Peer srcPeer){
			FillToPath(destPath);
		}

		internal void FillToPath(string destPath,string srcPath){
			FillToPath(destPath);
		}

		private void FillToPath(string destPath){
			DirectoryInfo dir=Directory.CreateDirectory(destPath);
			foreach(DictionaryEntry entry in dictionaries){
				try{
					using (TextWriter tw=File.CreateText(string.Format(@"{0}\{1}.{2}.{3}",dir.FullName,RC.Const.Format.Metadata,entry.Key,RC.Const.Format.Ext))){
						tw.Write(entry.Value);
					}
				}
				catch(Exception E){
					RC.Log(E);
				}
			}
		}
	}
}
