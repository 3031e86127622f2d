/*
 * Adds, searches, fetches and picks up documents for one peer, covering both a local store and a
 * remote web service. Each public operation checks whether the peer is remote: if so, it forwards
 * the call to the service and rebuilds the result from returned XML; otherwise it works on local
 * storage and the RDF database. Adding merges file-driver properties and caller metadata into one
 * RDF graph before creating the Document. Fetch and PickUpReceived work together: a received
 * activity is copied into a local temporary document once, then opened and its collaboration
 * entries deactivated.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Threading;
using Environment = LansaRel.Core.Environment;
using LansaRel.FileStorage;
using LansaRel.Rdf;
using System.Runtime.InteropServices;
using System.Web.Services;
using LansaRel.Core.LansaRelService;
using System.Xml;

namespace LansaRel.Core
{
	// Do not enumerate the whole Documents table.
	// Provide only queryies with where-clauses.
	public class Documents
	{
		/// <summary>
		/// Owning peer that every operation goes through; its IsRemote flag picks between the
		/// web-service path and the local path.
		/// </summary>
		public Peer peer;

		#region Constructor
		internal Documents()
		{
		}
		internal Documents(Peer peer)
		{
			this.peer = peer;
		}
		internal Documents(Peer peer, string SerXml)
		{
			this.peer = peer;
			DeSerialize(SerXml);
		}

		#endregion

		#region Document Add
		public Document Add(string filepath)
		{
			return Add(filepath, null);
		}
		public Document Add(string filepath, RDF businessRDF)
		{
			return Add(filepath, businessRDF, eAddDocumentOption.None);
		}
		public Document Add(string filepath, RDF businessRDF, eAddDocumentOption addOption)
		{
			return Add((object)filepath, Path.GetFileName(filepath), businessRDF, addOption);
		}
		public Document Add(Stream stream, string name, RDF businessRDF, eAddDocumentOption addOption)
		{
			return Add((object)stream, name, businessRDF, addOption);
		}
		/// <summary>
		/// Takes either a path string or a Stream as file. Driver properties are read only for
		/// rooted paths when WipeMetadata is not set, and any failure while reading them is ignored
		/// so the add still goes ahead. Business RDF is merged afterwards, so it is applied on top
		/// of the driver values.
		/// </summary>
		internal Document Add(object file, string name, RDF businessRDF, eAddDocumentOption addOption)
		{
			Document document = null;
			try
			{
				RDF rdf = new RDF();
				string filepath = file as string;
				try
				{
					// A Stream argument gives a null filepath here. IsPathRooted returns false for
					// null, so streams skip driver metadata.
					if ((addOption & eAddDocumentOption.WipeMetadata) == 0 && Path.IsPathRooted(filepath))
					{
						string extension = this.peer.DocumentsType.Get(Path.GetExtension(filepath));
						if ((extension != null) && (extension != string.Empty))
						{
							string driver = this.peer.DocumentsType.GetDriver(extension);

							if (driver != null && driver.ToLower().IndexOf("ntfsdriver.dll") > 0)
							{
								FileDriver fileDriver = new FileDriver(Environment.Path.Drivers + "NTFSDriver.dll", filepath);
								Schema schema = this.peer.Schemas.Get(extension);
								foreach (string propName in schema.EnumProps().GetArrayList())
								{
									string propertyValue = fileDriver.GetProperty(propName);
									if ((propertyValue != null) && (propertyValue != ""))
									{
										rdf.SetStatement(0, schema.Urn + propName, propertyValue);
									}
								}
							}
						}
					}
				}
				catch { }
				if (businessRDF != null)
					rdf.Merge(0, businessRDF);
				#region Grid
				if (this.peer.IsRemote)
				{
					// The GUID prefix keeps uploaded names unique on the remote side; the service
					// receives the file ID rather than the content.
					File remoteFile = new File(this.peer, Guid.NewGuid().ToString() + '_' + name);
					if (file is string)
					{
						remoteFile.Write(filepath);
						rdf.SetStatement(0, "http://www.lansarel.com/schemas/File#LastWriteTime", System.IO.File.GetLastWriteTime(filepath).ToFileTime().ToString());
					}
					else
					{
						remoteFile.Write((Stream)file);
					}
					// Permissions can only be taken from the source path after the service has
					// returned the new document.
					document = this.Web_Add(remoteFile.ID, rdf, addOption);
					if (file is string)
					{
						document.GetDefaultPermission(filepath);
					}
					return document;
				}
				#endregion
				if (file is string)
				{
					string actualName = null;
					try
					{
						// A relative path in the form "<guid>_<name>" is treated as a staged file,
						// such as one uploaded by Web_Add. For "<guid>_a.txt", strs becomes
						// ["<guid>", "a.txt"] and actualName is "a.txt". If the prefix does not
						// parse as a Guid, the exception is swallowed and actualName stays null,
						// so the path is opened as an ordinary file.
						if (!System.IO.Path.IsPathRooted(filepath))
						{
							string[] strs = filepath.Split(new char[] { '_' }, 2);
							Guid g = new Guid(strs[0]);
							actualName = strs[1];
						}
					}
					catch { }

					if (actualName == null)
					{
						rdf.SetStatement(0, "http://www.lansarel.com/schemas/File#LastWriteTime", System.IO.File.GetLastWriteTime(filepath).ToFileTime().ToString());
						using (FileStream stream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						{
							document = new Document(this.peer, stream, System.IO.Path.GetFileName(stream.Name), rdf, false, addOption);
						}
						document.GetDefaultPermission(filepath);
					}
					else
					{
						File temp = new File(this.peer, filepath);
						try
						{
							using (FileStream stream = temp.Open())
							{
								document = new Document(this.peer, stream, actualName, rdf, false, addOption);
							}
						}
						finally
						{
							// The staged file is removed whether or not document creation
							// succeeded, and errors from the delete are ignored.
							try { temp.Delete(); }
							catch { }
						}
					}
				}
				else
				{
					// The caller's stream is disposed here, so it cannot be reused after Add
					// returns.
					using (Stream stream = ((Stream)file))
					{
						document = new Document(this.peer, stream, name, rdf, false, addOption);
					}
				}
				// The added event is raised only on the local path; the remote branch returns
				// earlier.
				this.peer.EventServer.OnDocumentAdded(document.ID, string.Format("<ReservedData><AccessLevel>{0}</AccessLevel></ReservedData>", document.AccessLevel));
			}
			catch (Exception ex)
			{
				// Library exceptions are assumed to be reported already; anything else is logged
				// once and rethrown with its stack intact.
				if (!(ex is LansaRelException))
					Log.MakeLog(ex);
				throw;
			}

			return document;
		}
		private Document Web_Add(string fileGuid, RDF businessRDF, eAddDocumentOption addOption)
		{
			string docXml = string.Empty;
			try
			{
				docXml = this.peer.lansarelService.Documents_Add(
					fileGuid,
					businessRDF.Xml,
					addOption
					);
			}
			catch (Exception e)
			{
				ExceptionWrapper.HandleWebException(this.peer, e);
				// After the handler returns, the call is retried recursively, so it repeats for as
				// long as the handler keeps returning instead of throwing.
				return Web_Add(fileGuid, businessRDF, addOption);
			}
			return new Document(this.peer, docXml);
		}
		/// <summary>
		/// Copies a document, possibly from another peer, into this peer. Existing metadata is
		/// carried over only when both peers share a name. The source LastWriteTime always
		/// overrides any value from businessRDF, and every permission entry is copied onto the new
		/// document after it is created.
		/// </summary>
		public Document Add(Document document, RDF businessRDF, eAddDocumentOption addOption)
		{
			Document re = null;
			try
			{
				RDF rdf = new RDF();
				if (this.peer.Name == document.Peer.Name)
				{
					rdf.Merge(0, document.Metadata);
				}
				if (businessRDF != null)
				{
					rdf.Merge(0, businessRDF);
				}
				rdf.SetStatement(0, "http://www.lansarel.com/schemas/File#LastWriteTime",
					document.Metadata.GetPropertyValue("File", "LastWriteTime"));
				re = this.Add(document.GetVersion(null).File.Open(), document.Name, rdf, addOption);

				Enumerator enumAuthorized = document.EnumPermissions();
				int authLevel = 0;
				int denyLevel = 0;
				while (enumAuthorized.MoveNext())
				{
					// authLevel and denyLevel are reused and filled by ref on each pass.
					document.GetPermission((string)enumAuthorized.Current, ref authLevel, ref denyLevel);
					re.SetPermission((string)enumAuthorized.Current, authLevel, denyLevel);
				}
			}
			catch (Exception ex)
			{
				if (!(ex is LansaRelException))
					Log.MakeLog(ex);
				throw;
			}

			return re;
		}

		#endregion

		#region Document Search
		/// <summary>
		/// Runs the RDQL query first, then narrows the result with the full-text search when
		/// contains is non-empty. Subjects are document IDs, compared as strings against the
		/// content-search hits.
		/// </summary>
		public RDF Search(string rdql, string contains)
		{
			if (this.peer.IsRemote)
			{
				return this.Web_Search(rdql, contains);
			}
			this.peer.Actor.CheckPrivilege(ePrivilege.NormalUser);
			RDF re = null;
			try
			{
				re = this.peer.RdfDB.ExecQuery(rdql);
			}
			catch (Exception ex)
			{
				throw new LansaRelException(ex.Message, ex);
			}

			// Apart from the not-running code, every COM error leaves docIDs empty. That removes
			// every subject from the result instead of failing. Other exception types propagate.
			if (contains != null && !contains.Equals(string.Empty))
			{
				ArrayList docIDs = new ArrayList();
				try
				{
					docIDs = this.peer.FileStorage.ContenetSearch(contains);
				}
				catch (COMException ex)
				{
					switch (ex.ErrorCode)
					{
						case -2147215867: // no records to return
							docIDs.Clear();
							break;
						case -2147215328: // QPM not running
							throw new LansaRelException(string.Format(RC.Messages.ServiceIsNotRunning, "Indexing"), ex);
						default:
							docIDs.Clear();
							break;
					}
				}
				bool changed = false;
				foreach (int docID in re.Subjects)
				{
					if (!docIDs.Contains(docID.ToString()))
					{
						re.RemoveStatements(docID);
						changed = true;
					}
				}
				// AcceptChanges is called only when at least one document was filtered out.
				if (changed)
					re.AcceptChanges();
			}
			return re;
		}
		private RDF Web_Search(string rdql, string contains)
		{
			string serXml;
			try
			{
				serXml = this.peer.lansarelService.Documents_Search(LansaRel.Core.LansaRelService.LansaRel.StringGetBytes(rdql),
					LansaRel.Core.LansaRelService.LansaRel.StringGetBytes(contains));
			}
			catch (Exception e)
			{
				ExceptionWrapper.HandleWebException(this.peer, e);
				return Web_Search(rdql, contains);
			}
			RDF rdf = new RDF();
			// The predicate handler must be attached before Xml is assigned, so it sees the
			// predicates added during parsing.
			rdf.OnAddingPredicate += new RDF.AddingPredicate(this.peer.rdf_OnAddingPredicate);
			rdf.Xml = serXml;
			return rdf;
		}

		#endregion
		public Document Get(int docID)
		{
			if (this.peer.IsRemote)
			{
				return this.Web_Get(docID);
			}
			// Locally the Document is built from its ID; remotely it is built from serialized XML.
			Document doc = new Document(this.peer, docID);
			return doc;
		}
		private Document Web_Get(int docID)
		{
			string serXml;
			try
			{
				serXml = this.peer.lansarelService.Documents_Get(docID);
			}
			catch (Exception e)
			{
				ExceptionWrapper.HandleWebException(this.peer, e);
				return Web_Get(docID);
			}
			Document doc = new Document(this.peer, serXml);
			return doc;
		}

		public Document Get(string SerXml)
		{
			Document doc = new Document(this.peer, SerXml);
			return doc;
		}

		#region SendToActor
		/// <summary>
		/// Only MSN and Mail actors receive the documents themselves. MSN sends also record a
		/// collaboration activity, Mail sends do not, and any other actor type only gets the
		/// collaboration record.
		/// </summary>
		public void SendToActor(string ReciverActorID, ArrayList documents, string comment, bool checkout, bool package)
		{
			Actor actor = this.peer.Actors.GetInfo(ReciverActorID);
			switch (actor.Type)
			{
				case eActorType.MSN:
					ActorMSN.SendDocument(actor, documents, comment, checkout, package);
					Activities.CollaborationAdd(actor, documents, comment);
					break;
				case eActorType.Mail:
					ActorMail.SendDocument(actor, documents, comment, checkout, package);
					break;
				default:
					Activities.CollaborationAdd(actor, documents, comment);
					break;
			}
		}
		#endregion

		public string Serialize()
		{
			return string.Empty;
		}

		internal void DeSerialize(string SerXml)
		{
		}

		#region Fetch
		public Document Fetch(int ACVID)
		{
			Peer sourcePeer;
			Activity activity;
			return Fetch(null, ACVID, out activity, out sourcePeer);
		}

		/// <summary>
		/// The named mutex is keyed by activity ID, so concurrent fetches of the same activity, in
		/// any process, run one at a time and see the DIDTemp written by the first one.
		/// </summary>
		internal Document Fetch(string actorId, int ACVID, out Activity activity, out Peer sourcePeer)
		{
			activity = null;
			// 两个Receiver=Bob的VOD需要Fetch，Fetch逻辑应该序列化
			Mutex fetchMutex = new Mutex(false, "Fetch" + ACVID);
			fetchMutex.WaitOne();
			try
			{
				sourcePeer = Peers.LocalPeer;
				activity = Peers.LocalPeer.Activities.Get(ACVID);
				if (!activity.Action.Equals(eAction.Receive) && !activity.Action.Equals(eAction.ReceiveReadOnly))
					throw new LansaRelException(RC.Messages.CannotGetActivityID, null);

				Document document;
				// A negative DIDTemp is taken to mean the temporary local copy already exists and
				// is returned as is; otherwise the file is copied from the source peer.
				if (activity.DIDTemp < 0)
				{
					document = Peers.LocalPeer.Documents.Get(activity.DIDTemp);
				}
				else
				{
					sourcePeer = Peers.GuestGet(activity.SourcePeerName, actorId == null ? activity.ReciverACRID : actorId);
					// the document not only in peer but also checkouted but not picked by current actor
					// throw a exception, and should ReCheckOut
					Document sourceDocument = sourcePeer.Documents.Get(activity.DocID);
					using (FileStream stream = sourceDocument.GetVersion(null).File.Open())
					{
						Peer localActorPeer = Peers.GuestGet(Peers.LocalPeer.Name, sourcePeer.Actor.ID);
						document = new Document(localActorPeer, stream, sourceDocument.Name, null, true, eAddDocumentOption.None);
					}
					// Only a full Receive re-checks out the source document; ReceiveReadOnly
					// leaves the checkout untouched.
					if (activity.Action.Equals(eAction.Receive))
						sourceDocument.ReCheckout(sourcePeer.Actor.ID, sourcePeer.Actor.FullName);
					activity.DIDTemp = document.ID;
					// Storing the new ID both in memory and in the activity table lets later
					// fetches take the existing-copy branch.
					Peers.LocalPeer.Activities.Update(ACVID, "DIDTemp = " + document.ID);

					// Log this Action
					ActivityLog.Add(this.peer, eAction.Fetch, activity, eLogType.Success);
				}
				return document;
			}
			catch (Exception ex)
			{
				// Failures are logged only while DIDTemp is still zero, that is, before a
				// temporary copy was recorded.
				if (activity != null && activity.DIDTemp == 0)
					// Log this Action
					ActivityLog.Add(this.peer, eAction.Fetch, activity, ex);
				throw ex;
			}
			finally
			{
				fetchMutex.ReleaseMutex();
			}
		}
		#endregion

		/// <summary>
		/// Fetches the received document, reassigns the activity to the receiving actor, and opens
		/// the document. openActId is the new activity created by Open.
		/// </summary>
		public Document PickUpReceived(string actorId, int ACVID, out int openActId)
		{
			Peer sourcePeer;
			Peer sourcePeerProxy = null;
			Peer peerProxy = null;
			Activity activity;
			Document document = Fetch(actorId, ACVID, out activity, out sourcePeer);
			activity.ReciverACRID = sourcePeer.Actor.ID;
			activity.ReciverActorName = sourcePeer.Actor.FullName;
			activity.DeAction = eAction.Fetch;
			activity.DeActTime = System.DateTime.Now;

			peerProxy = Peers.LocalPeer;
			try
			{
				// Failure to reach the original peer is ignored; in that case its proxy entry is
				// simply not deactivated.
				sourcePeerProxy = Peers.GuestGet(activity.PeerName, null);
			}
			catch { }

			// New ActivityID to showing in ClientAssistent
			openActId = document.Open();
			// Single quotes are doubled so actor names and comments can be embedded in the
			// SQL-style update string.
			Peers.LocalPeer.Activities.Update(openActId, string.Format(
				"ReciverACRID = '{0}', ReciverActorName='{1}', {2} = N'{3}'",
				 (sourcePeer.Actor.ID ?? string.Empty).Replace("'", "''"), (sourcePeer.Actor.FullName ?? string.Empty).Replace("'", "''"), peer.Config.SpecialFieldComment, activity.Comment.Replace("'", "''")));

			// One activity object is reused for every deactivation, with Action switched to match
			// each side: Receive on the local peer, Send on the source peer and on a distinct
			// proxy peer. It is left as Send afterwards.
			activity.Action = eAction.Receive;
			peerProxy.Activities.CollaborationDeActive(activity);
			activity.Action = eAction.Send;
			sourcePeer.Activities.CollaborationDeActive(activity);
			activity.Action = eAction.Send;
			if (sourcePeerProxy != null && sourcePeerProxy.Name != sourcePeer.Name)
				sourcePeerProxy.Activities.CollaborationDeActive(activity);

			return document;
		}

		/// <summary>
		/// Returns the distinct document IDs that have at least one removed version, or null rather
		/// than an empty enumerator when there are none. Callers must check for null.
		/// </summary>
		public Enumerator EnumHasRemovedVersion()
		{
			try
			{
				DataRow[] rows;
				DBCommand cmd = new DBCommand(this.peer.Config.OleDBConnectionString);
				string sql = string.Format("SELECT Distinct DID FROM {0} WHERE IsRemoved=1", "DocumentVersion");
				cmd.ExecQuery(sql, out rows);
				if (rows.Length > 0)
				{
					Enumerator enumerator = new Enumerator();
					for (int i = 0; i < rows.Length; i++)
					{
						enumerator.Add(rows[i][0]);
					}
					return enumerator;
				}
			}
			catch (Exception e)
			{
				throw new LansaRelException(e.Message, e);
			}
			return null;
		}
	}
}
