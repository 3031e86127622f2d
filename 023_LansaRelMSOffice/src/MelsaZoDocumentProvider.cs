/*
 * Resolves the stored Document and its peer for a file path open in Office. The constructor looks
 * up an open-document record for the path. With a record, GetDocument loads the document through
 * the record's open activity. Without one, it parses an ODMA path or the fsOpenedDocuments entry
 * for the path. An optional BeforeGetDocument handler can cancel the lookup. GetOpenAct finds the
 * activity behind the same path. Results are kept in public fields that later calls reuse.
 */
namespace LansaRel.MSOffice
{
	using System;
	using System.IO;
	using LansaRel.Core;
	using LansaRel.Explorer;

	internal class MelsaZoDocumentProvider
	{
		public delegate bool BeforeGetDocumentEventHandler();

		public string		ActiveDocumentPath;
		/// <summary>
		/// Holds a document id, or an activity id for workspace files until the loop in GetDocument
		/// resolves it.
		/// </summary>
		public int			docId;
		public Document		doc;
		public OpenDocInfo	odi;
		public EPeer		ePeer;
		public bool			IsOdmaDocument;
		public bool			isWorkspace;

		private BeforeGetDocumentEventHandler beforeGetDocument;

		public MelsaZoDocumentProvider(string path)
		{
			ActiveDocumentPath = path;
			odi = Global.GetLansaRelOdi(ActiveDocumentPath);
		}

		public bool HasOdi
		{
			get
			{
				return (odi != null);
			}
		}

		public event BeforeGetDocumentEventHandler BeforeGetDocument
		{
			// Synchronized locks on the instance around add and remove.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				beforeGetDocument += value;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				beforeGetDocument -= value;
			}
		}

		private void GetSentDocInfo(int openActDocId, bool preventReceiveReadonly)
		{
			Activity openAct = Peers.LocalPeer.Activities.Get(eAction.Receive, openActDocId);
			// ID 0 means no Receive activity exists for that document id, so a CheckOut activity
			// is used unless read-only receipt is refused.
			if(openAct.ID == 0)
			{
				if(preventReceiveReadonly)
				{
					throw new Exception(OfficeRC.Messages.DocumentIsReadOnly);
				}

				openAct = Peers.LocalPeer.Activities.Get(eAction.CheckOut, openActDocId);
			}

			this.docId = openAct.DocID;
			ePeer = EPeers.GetPeer(EPeers.AddPeer(openAct.SourcePeerName, openAct.ReciverACRID));
		}


		public Document GetDocument(bool preventReceiveReadonly)
		{
			return GetDocument(preventReceiveReadonly, false);
		}

		public Document GetDocument(bool preventReceiveReadonly, bool forceGetDocument)
		{
			if(odi != null)
			{
				// A handler that returns false cancels with OperationCanceledException. It is
				// raised only for paths that can be resolved.
				if(beforeGetDocument != null &&	!beforeGetDocument())
				{
					throw new OperationCanceledException();
				}

				// A cached document is reused unless forceGetDocument asks for a reload.
				if(forceGetDocument || odi.Doc == null)
				{
					ePeer = EPeers.GetPeer(EPeers.AddPeer(odi.OpenAct.SourcePeerName, odi.OpenAct.ReciverACRID));
					odi.Doc = ePeer.Peer.Documents.Get(odi.OpenAct.DocID);
				}

				if(odi.Doc.ID > 0)
				{
					doc = odi.Doc;
				}
				else
				{
					// A nonpositive ID is resolved through the local Receive or CheckOut activity,
					// which sets docId and ePeer.
					GetSentDocInfo(odi.Doc.ID, preventReceiveReadonly);
					doc = ePeer.Peer.Documents.Get(docId);
				}
			}
			else
			{
				IsOdmaDocument = ActiveDocumentPath.ToUpper().StartsWith(LansaRel.MSOffice.Global.DMS_ID);
				
				if(LansaRel.MSOffice.Global.fsOpenedDocuments.Contains(ActiveDocumentPath) || IsOdmaDocument)
				{
					if(beforeGetDocument != null &&	!beforeGetDocument())
					{
						throw new OperationCanceledException();
					}

					string peerName;

					if(IsOdmaDocument)
					{
						string odmaArgs = ActiveDocumentPath.Substring(LansaRel.MSOffice.Global.DMS_ID.Length, ActiveDocumentPath.Length - LansaRel.MSOffice.Global.DMS_ID.Length);
						char[] sep = {'\\'};
						string[] arrArgs = odmaArgs.Split(sep);

						peerName = arrArgs[1];
						docId = System.Convert.ToInt32(arrArgs[0]);
					}
					else
					{
						char[] sep = {'\\'};
						// The stored value splits into at most three parts. For example
						// "Srv\17\Folder\Sub" gives peer "Srv", id 17 and folder "Folder\Sub".
						string[] recentFileInfo = LansaRel.MSOffice.Global.fsOpenedDocuments[ActiveDocumentPath].ToString().Split(sep, 3);

						peerName = recentFileInfo[0];
						docId = System.Convert.ToInt32(recentFileInfo[1]);
						isWorkspace = FolderFlag.IsActivityIDBased(FoldersInfo.GetFolderRootFlag(recentFileInfo[2]));
					}

					// Runs at most twice. A failed ODMA lookup is retried once with the id treated
					// as an activity id, and any other failure is rethrown.
					while(true)
					{
						try
						{
							if(isWorkspace)
							{
								Activity act = Peers.LocalPeer.Activities.Get(docId);
								this.docId = act.DocID;

								// A negative DocID on the activity is resolved through
								// GetSentDocInfo instead of the activity's own peer.
								if(act.DocID < 0)
								{
									GetSentDocInfo(this.docId, preventReceiveReadonly);
								}
								else
								{
									ePeer = EPeers.GetPeer(EPeers.AddPeer(act.SourcePeerName, act.ReciverACRID));
								}
							}
							else
							{
								ePeer = EPeers.GetPeer(EPeers.GetPeer(peerName));
							}

							doc = ePeer.Peer.Documents.Get(docId);
						}
						catch
						{
							if(IsOdmaDocument && !isWorkspace)
							{
								isWorkspace = true;
							}
							else
							{
								throw;
							}

							continue;
						}

						break;
					}
				}
			}

			// Stays null when the path is neither open nor an ODMA path, unless an earlier call on
			// this instance already set doc.
			return doc;
		}

		public Activity GetOpenAct()
		{
			if(odi != null)
			{
				return odi.OpenAct;
			}
			else if(LansaRel.MSOffice.Global.fsOpenedDocuments.Contains(ActiveDocumentPath))
			{
				string dir = Path.GetDirectoryName(ActiveDocumentPath);
				// The parent folder name is the activity id. For example "C:\ws\123\a.doc" gives
				// 123, and a non-numeric name throws.
				int actId = System.Convert.ToInt32(dir.Substring(dir.LastIndexOf('\\') + 1));

				return Peers.LocalPeer.Activities.Get(actId);
			}
			return null;
		}
	}
}
