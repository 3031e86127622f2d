/*
 * Copies schemas, metadata and documents from a source to a destination, where each side is either
 * a Peer or a folder path string. Do picks the overloads from the runtime types and always runs
 * schemas, then metadata, then documents. The Schemas, Metadatas and Documents helpers are created
 * on first access. ImportExportEventArgs carries each progress step from the helpers.
 */
using System;
using System.IO;

using LansaRel.Core;
using LansaRel.Rdf;

namespace LansaRel.Util{
	public class ImportExportEventArgs:EventArgs{
		public string Name=null;
		public int Current=-1;
		public int Total=-1;
		public int Cancel;
		public ImportExportEventArgs(string name,int current,int total){
			Name=name;
			Current=current;
			Total=total;
		}
	}

	public class ImportExport{
		private enum eType:int{none,Peer,Path};

		/// <summary>
		/// Anything other than a Peer or string gives none. With a destination of none, Do does
		/// nothing; with a source of none, only the schema step runs.
		/// </summary>
		private eType GetType(object io){
			if (io is Peer) return eType.Peer;
			if (io is string) return eType.Path;
			return eType.none;

		}

		object source=null;
		/// <summary>
		/// Changing Source clears the cached schemas and metadata so they are refilled from the new
		/// source. The documents cache is kept.
		/// </summary>
		public object Source{get{return source;} set{schemas=null;metadatas=null;source=value;}}

		object destination=null;
		public object Destination{get{return destination;} set{destination=value;}}

		Schemas schemas=null;
		public Schemas Schemas{
			get{
				if (schemas==null){
					schemas=new Schemas();
					switch(GetType(Source)){
						case eType.Peer:
							schemas.FillFromPeer((Peer)Source);
							break;
						case eType.Path:
							schemas.FillFromPath(Source.ToString());
							break;
					}
				}
				return schemas;
			}
		}

		Metadatas metadatas=null;
		public Metadatas Metadatas{
			get{
				if (metadatas==null){
					metadatas=new Metadatas();
					switch(GetType(Source)){
						case eType.Peer:
							metadatas.FillFromPeer(this,(Peer)Source);
							break;
						case eType.Path:
							metadatas.FillFromPath(this,Source.ToString());
							break;
					}
				}
				return metadatas;
			}
			set{metadatas=value;}
		}

		Documents documents=null;
		public Documents Documents{
			get{
				if (documents==null){
					// Criteria must be set on this object before Do runs, since Documents' fill
					// calls return at once when it is null.
					documents=new Documents();
					switch(GetType(Source)){
						case eType.Peer:
							documents.FillFromPeer((Peer)Source);
							break;
						case eType.Path:
							documents.FillFromPath(Source.ToString());
							break;
					}
				}
				return documents;
			}
			set{documents=value;}
		}

		public void Do(){
			switch(GetType(Destination)){
				case eType.Peer:
					this.Schemas.FillToPeer((Peer)Destination);
					switch(GetType(Source)){
						case eType.Peer:
							this.Metadatas.FillToPeer((Peer)Destination,(Peer)Source);
							this.Documents.FillToPeer((Peer)Destination,(Peer)Source);
							break;
						case eType.Path:
							this.Metadatas.FillToPeer((Peer)Destination,Source.ToString());
							this.Documents.FillToPeer((Peer)Destination,Source.ToString());
							break;
					}
					break;
				case eType.Path:
					this.Schemas.FillToPath(Destination.ToString());
					switch(GetType(Source)){
						case eType.Peer:
							this.Metadatas.FillToPath(Destination.ToString(),(Peer)Source);
							this.Documents.FillToPath(Destination.ToString(),(Peer)Source);
							break;
						case eType.Path:
							this.Metadatas.FillToPath(Destination.ToString(),Source.ToString());
							this.Documents.FillToPath(Destination.ToString(),Source.ToString());
							break;
					}
					break;
			}
		}
	}
}
