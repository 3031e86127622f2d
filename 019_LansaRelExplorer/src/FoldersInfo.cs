/*
 * Builds and queries a static in-memory tree of FolderInfo nodes rooted at Root, and turns a
 * node's position in that tree into RDQL conditions run against a peer's document store. The
 * static constructor creates the two locks and then calls Initialize, which creates the root's
 * first level and the Workspace children. GetFolderInfo walks a backslash-separated path down the
 * Childs lists, resolving peers lazily and appending one set of conditions per segment to an RDQL.
 * GetFolder then takes three locks and, depending on FolderInfoFlag bits, creates children once,
 * fills the file listing and UnClassified, and computes size and counts. The remaining helpers
 * walk Parent links upward to collect the grouping choices made along a path.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using LansaRel.Win32;
using LansaRel.Rdf;
using LansaRel.Util;
using LansaRel.Events;
using LansaRel.Core;
using static LansaRel.Core.Schema;

namespace LansaRel.Explorer
{
	public class FoldersInfo
	{
		/// <summary>
		/// Top of the tree; every upward walk in this class stops when it reaches this node.
		/// </summary>
		public static FolderInfo	Root;
		/// <summary>
		/// Replaced on each Files request that searches documents: an empty list, or the subjects
		/// of documents that have a null in at least one mandatory property of the system schemas
		/// or of the folder's application schema.
		/// </summary>
		public static ArrayList		UnClassified;
		/// <summary>
		/// Sentinel (-1,-1) meaning "no grouping". Special folders are created with it, and
		/// FindNextViewByItem returns it when nothing is left to group by.
		/// </summary>
		public static ViewByItem	NoViewByItem;
		/// <summary>
		/// GetFolder takes DeleteDocumentLock, then AddDocumentLock, then the type lock. Other code
		/// that takes these locks must use the same order or it can deadlock against GetFolder.
		/// </summary>
		public static object	    AddDocumentLock;
		public static object	    DeleteDocumentLock;
		
		/// <summary>
		/// Any exception here is swallowed. Root can therefore exist with no children, or with
		/// Workspace not yet expanded, if a peer is unreachable.
		/// </summary>
		public static void Initialize()
		{	
			NoViewByItem = new ViewByItem(-1,-1);
			
			try 
			{	
				Root = new FolderInfo(null, RC.MainLayout.LansaRel , FolderFlag.Root,NoViewByItem);
				// Root's branch of GetFolder does not read rdql, so passing null is allowed here.
				FoldersInfo.GetFolder(Root, FolderInfoFlag.Folders, null, null);
				// Workspace is looked up through GetFolderInfo(string), which also resolves its
				// peer, and then expanded so that Favorites, InTray and Outtray exist from the
				// start.
				if ( Global.IsFolderAvailabel(FolderFlag.Workspace) )
					FoldersInfo.GetFolder(FoldersInfo.GetFolderInfo(RC.MainLayout.Workspace), FolderInfoFlag.Folders, null, null);
			} 
			catch
			{
			}
		}
		
		/// <summary>
		/// The locks must be created before Initialize runs, because Initialize reaches GetFolder,
		/// which locks them.
		/// </summary>
		static FoldersInfo()
		{
			AddDocumentLock    = new object();
			DeleteDocumentLock = new object();
			FoldersInfo.Initialize();
		}
				
		/// <summary>
		/// Chooses the grouping for a new child of fParent, in this precedence: the document type
		/// schema's first view-by property (when fParent groups by document type and docTypeId is
		/// given); then unused properties of fParent's own schema; then unused properties of the
		/// other schemas in SchemasViewByOrder; then file extension; otherwise NoViewByItem.
		/// "Unused" means not in the ancestry list from GetViewByInfo. Each order array must end
		/// with -1.
		/// </summary>
		static public ViewByItem FindNextViewByItem(FolderInfo fParent, string docTypeId)
		{		
			EPeer    peer;
			ESchema  schema	     = null;
			int      peerSchemaIdx;
			ViewByItem curViewBy;
			ArrayList  ignoreList;
			
			// ArrayList.Contains compares with Equals, so this depends on how ViewByItem defines
			// equality.
			ignoreList = FoldersInfo.GetViewByInfo(fParent);
			curViewBy = FoldersInfo.NoViewByItem;
				
			peer = EPeers.GetPeer(fParent.PeerIdx);
			// This branch returns without checking ignoreList, so the type schema's first property
			// is used even if an ancestor already uses it.
			if (fParent.IsViewedByDocType && docTypeId != null)
			{				
				schema = peer.GetESchema(docTypeId);
				if (schema != null && schema.PropertiesViewbyOrder[0]!=-1)
				{
					curViewBy = new ViewByItem(schema.Index, schema.PropertiesViewbyOrder[0]);
					return curViewBy;
				}
			}
			
			schema = (ESchema)peer.Schemas[fParent.ViewBySchemaIdx];
			// The loop stops at the -1 terminator; fParent's own schema is tried before any other.
			for (int i=0; schema.PropertiesViewbyOrder[i]!=-1; i++)
			{
				curViewBy = new ViewByItem ( fParent.ViewBySchemaIdx,schema.PropertiesViewbyOrder[i]);
				if (ignoreList.Contains(curViewBy) == false)
					return curViewBy;
			}
						
			for (int j=0; (peerSchemaIdx = peer.SchemasViewByOrder[j])!=-1; j++)
			{
				schema  = (ESchema)peer.Schemas[peerSchemaIdx];
				// The parent's schema was already searched above, so it is skipped here.
				if (peerSchemaIdx != fParent.ViewBySchemaIdx)
				{
					for (int i=0; schema.PropertiesViewbyOrder[i]!=-1; i++)
					{
						curViewBy = new ViewByItem ( peerSchemaIdx,schema.PropertiesViewbyOrder[i]);
						if (ignoreList.Contains(curViewBy) == false)
							return curViewBy;
					}
				}
			}
			
			// Grouping by file extension is the last choice before giving up.
			curViewBy = new ViewByItem ( peer.FILESchemaIdx,peer.FILEExtensionIdx);
			if (ignoreList.Contains(curViewBy) == false)
				return curViewBy;
			
			return FoldersInfo.NoViewByItem;
		}
		
		/// <summary>
		/// Walks from fldrInfo up to Root. For every grouping ancestor it records the value chosen
		/// by the node one level below it, deepest first. For a document-type ancestor the value is
		/// the child's RealName, or "" if the child is not a ChildFolder. For other ancestors the
		/// child's Name is recorded only when the child is a ChildFolder, or a GhostRealFolder when
		/// includeGhostFolders is set.
		/// </summary>
		static public ArrayList GetViewByIncludeAppSchema(FolderInfo fldrInfo, bool includeGhostFolders)
		{		
			ArrayList  viewBys		= new ArrayList();
			FolderInfo folderBefore = null;
			FolderInfo curFolder    = null;
			
			EPeers.GetPeer(fldrInfo.PeerIdx);
			curFolder = fldrInfo;
			folderBefore = curFolder.Parent;
			while (folderBefore != FoldersInfo.Root)
			{
				if (folderBefore.IsViewedBy)
				{
					if (folderBefore.IsViewedByDocType)
					{
						string appSchemaId="";
	
						if (curFolder.Flag == FolderFlag.ChildFolder)
							appSchemaId = curFolder.RealName;
						
						viewBys.Add(new ViewByItem( folderBefore.ViewBySchemaIdx, folderBefore.ViewByPropIdx, appSchemaId));
					}
					else if ( curFolder.Flag == FolderFlag.ChildFolder || 
						(includeGhostFolders && curFolder.Flag == FolderFlag.GhostRealFolder) )
						viewBys.Add(new ViewByItem( folderBefore.ViewBySchemaIdx, folderBefore.ViewByPropIdx, curFolder.Name));
				}
				curFolder = folderBefore;
				folderBefore = curFolder.Parent;
			}
			
			return viewBys;
		}

		/// <summary>
		/// Like GetViewByIncludeAppSchema, but a document-type ancestor sets appSchemaId instead of
		/// adding an item. Access-level ancestors add the child's RealName, and other grouping
		/// ancestors add the child's Name or "". Names of static Folder nodes are collected into
		/// dir in root-first order; for example, nodes A and B give "A\B\". That dir becomes the
		/// first item, as an EDMS path condition.
		/// </summary>
		static public ArrayList GetViewByAndAppSchema(FolderInfo fldrInfo, ref string appSchemaId)
		{
			ArrayList  viewBys		= new ArrayList();
			FolderInfo folderBefore = null;
			FolderInfo curFolder    = null;
			EPeer      currentPeer;
			string     dir = "";
			
			currentPeer = EPeers.GetPeer(fldrInfo.PeerIdx);
			curFolder = fldrInfo;
			folderBefore = curFolder.Parent;
			
			while (folderBefore != null && folderBefore != FoldersInfo.Root )
			{
				if (curFolder.Flag == FolderFlag.Folder)  
					dir = dir.Insert(0, curFolder.Name.TrimEnd(new char[1]{'\r'}) + "\\" );
								
				if (folderBefore.IsViewedBy )		
				{
					if (folderBefore.IsViewedByDocType)
					{
						// appSchemaId is overwritten only when a document-type ancestor exists, so
						// the caller's value stays otherwise. Because the walk goes upward, the
						// ancestor nearest Root is the last to assign it.
						if(curFolder.Flag == FolderFlag.ChildFolder ||
							curFolder.Flag == FolderFlag.GhostRealFolder  ) 
								appSchemaId = curFolder.RealName;
						else
							appSchemaId = "";
					}
					else if (folderBefore.IsViewedByAccessLevel)
						viewBys.Add(new ViewByItem( folderBefore.ViewBySchemaIdx, folderBefore.ViewByPropIdx, curFolder.RealName));
					else if(curFolder.Flag == FolderFlag.ChildFolder ||
						    curFolder.Flag == FolderFlag.GhostRealFolder)  
						viewBys.Add(new ViewByItem( folderBefore.ViewBySchemaIdx, folderBefore.ViewByPropIdx, curFolder.Name));
					else
						viewBys.Add(new ViewByItem( folderBefore.ViewBySchemaIdx, folderBefore.ViewByPropIdx, ""));
				}
				
				curFolder = folderBefore;
				folderBefore = curFolder.Parent;
			}

			// Inserting at index 0 puts the path condition ahead of the grouping items.
			if (dir != "")
				viewBys.Insert(0,new ViewByItem( currentPeer.EDMSSchemaIdx, currentPeer.EDMSPathPropIdx, dir));
			
			return viewBys;
		}

		/// <summary>
		/// Returns the RealName of the ChildFolder directly under the nearest document-type
		/// ancestor, or "" when there is none. Ghost folders do not count here, unlike in
		/// GetViewByAndAppSchema.
		/// </summary>
		static public string GetAppSchema(FolderInfo fldrInfo)
		{
			FolderInfo folderBefore = null;
			FolderInfo curFolder    = null;
			
			curFolder = fldrInfo;
			folderBefore = curFolder.Parent;
			while (folderBefore != null && folderBefore != FoldersInfo.Root)
			{
				if (folderBefore.IsViewedByDocType && curFolder.Flag == FolderFlag.ChildFolder)
					return curFolder.RealName;
				
				curFolder = folderBefore;
				folderBefore = curFolder.Parent;
			}
			
			return "";
		}
		
		/// <summary>
		/// Returns "0" when the folder itself groups by access level. Otherwise it returns the
		/// RealName of the ChildFolder under the nearest access-level ancestor, or null when there
		/// is none.
		/// </summary>
		static public string GetAccessLevel(FolderInfo fldrInfo)
		{	
			FolderInfo folderBefore = null;
			FolderInfo curFolder    = null;
					
			curFolder = fldrInfo;
			folderBefore = curFolder.Parent;
			
			if (fldrInfo.IsViewedByAccessLevel)
				return "0";
			
			while (folderBefore != null && folderBefore != FoldersInfo.Root)
			{
				if (folderBefore.IsViewedByAccessLevel && curFolder.Flag == FolderFlag.ChildFolder)
					return curFolder.RealName;
				
				curFolder = folderBefore;
				folderBefore = curFolder.Parent;
			}
			
			return null;
		}
		
		/// <summary>
		/// Collects the (schema, property) grouping of the folder and of each ancestor below the
		/// Root-flagged node. Inserting at 0 gives root-first order. The walk relies on the chain
		/// ending at a node whose Flag is Root.
		/// </summary>
		static public ArrayList GetViewByInfo(FolderInfo folder)
		{
			ArrayList viewByItems = new ArrayList();
			while (folder.Flag != FolderFlag.Root)
			{
				ViewByItem viewByItem;
				viewByItem = new ViewByItem(folder.ViewBySchemaIdx, folder.ViewByPropIdx);
				viewByItems.Insert(0, viewByItem);
				folder = folder.Parent;
			}
			return viewByItems;
		}
		
		/// <summary>
		/// Classifies a path by its first segment, compared case-insensitively against the layout
		/// names. Exceptions are swallowed and the flag reached so far is returned. For example, a
		/// bare Workspace name sets Workspace, then subDirs[1] throws, so Workspace is returned.
		/// </summary>
		static public int GetFolderRootFlag(string path)
		{
			int flag = FolderFlag.Root;
			string [] subDirs;			
			
			try 
			{
				subDirs = path.Split(new char[1]{'\\'});
				if ( String.Compare(subDirs[0] , RC.MainLayout.Workspace, true) == 0 )
				{
					flag =  FolderFlag.Workspace;
					if ( String.Compare(subDirs[1] , RC.MainLayout.Intray, true) == 0 )
						flag = FolderFlag.InTray;
					else if( String.Compare(subDirs[1] , RC.MainLayout.Outtray, true) == 0  )
						flag = FolderFlag.Outtray;
					else if( String.Compare(subDirs[1] , RC.MainLayout.Favorites, true) == 0 )
						flag = FolderFlag.Favorites;
				}
				else if( String.Compare(subDirs[0] , RC.MainLayout.DocumentSpace, true) == 0  )
					flag = FolderFlag.Space;
				else if( String.Compare(subDirs[0] , RC.MainLayout.Templates, true) == 0  )
					flag =  FolderFlag.Templates;
				else if( String.Compare(subDirs[0] , RC.MainLayout.Published, true) == 0  )
					flag =  FolderFlag.PublishedFolders;
				else if( String.Compare(subDirs[0] , RC.MainLayout.Search, true) == 0  )
					flag =  FolderFlag.Search;
				else if( String.Compare(subDirs[0] , RC.MainLayout.Shredder, true) == 0 )
					flag =  FolderFlag.Shredder;
				else
				{
					// A segment matching an application instance, either whole or as its part
					// after a backslash, returns immediately.
					ArrayList Apps = LansaRel.Core.ApplicationInstances.Enum();
					foreach (string app in Apps)
					{
						if (String.Compare(subDirs[0] , app, true) == 0  || 
							app.EndsWith("\\" + subDirs[0]))
						{
							return FolderFlag.GhostAppSchemaWithEDMS;
						}
					}
					// Under RemoteSpaces the peer name is the second segment; otherwise the first
					// segment is tried as a peer name.
					string peerName = subDirs[0];
					if( String.Compare(subDirs[0] , RC.MainLayout.RemoteSpaces , true) == 0  )
					{
						flag =  FolderFlag.RemoteSpaces;
						peerName = subDirs[1];
					}

					
					// A matching peer overrides RemoteSpaces with Peer. With no match, the result
					// stays Root or RemoteSpaces.
					ArrayList Peers = EPeers.EnumPeers();
					foreach(string peer in Peers)
					{
						if(String.Compare(peer, peerName, true) == 0)
						{
							flag = FolderFlag.Peer;
							break;
						}
					}


				}
			} 
			catch 
			{
			}

			return flag;
		}

		/// <summary>
		/// Builds the display path for a special folder flag, for use with FindFolderInfo; an
		/// unknown flag gives "". Peers go under RemoteSpaces unless the RemotePeersUnderRoot
		/// option is set, matching where GetFolder's Root branch creates them. For example, with
		/// the option off, peer "P" gives "RemoteSpaces\P" (using the layout's name).
		/// </summary>
		static public string GetSpecialFolderPath(int flag, string name)
		{
			string path = "";

			switch (flag)
			{
				case FolderFlag.Workspace:
					path = RC.MainLayout.Workspace; break;
				case FolderFlag.InTray:
					path = RC.MainLayout.Workspace + "\\" + RC.MainLayout.Intray; break;
				case FolderFlag.Outtray:
					path = RC.MainLayout.Workspace + "\\" + RC.MainLayout.Outtray; break;
					
				case FolderFlag.Favorites:
					path = RC.MainLayout.Workspace + "\\" + RC.MainLayout.Favorites; break;
				case FolderFlag.Space:
					path = RC.MainLayout.DocumentSpace; break;
				case FolderFlag.GhostAppSchemaWithEDMS:
					path += name; break;
				case FolderFlag.Templates:
					path = RC.MainLayout.Templates; break;
				case FolderFlag.PublishedFolders:
					path = RC.MainLayout.Published; break;
				case FolderFlag.RemoteSpaces:
					if (!Options.Get(eOption.RemotePeersUnderRoot))
						path = RC.MainLayout.RemoteSpaces;  break;
				case FolderFlag.Peer:
					if (!Options.Get(eOption.RemotePeersUnderRoot))
						path = RC.MainLayout.RemoteSpaces + "\\"; 
					path += name; break;
				case FolderFlag.Search:
					path = RC.MainLayout.Search; break;
				case FolderFlag.Shredder:
					path = RC.MainLayout.Shredder; break;
			}
			return path;
		}
		
		/// <summary>
		/// Returns null when the flag's folder is not available, or when its path does not resolve.
		/// Peer information is not loaded.
		/// </summary>
		static public FolderInfo GetSpecialFolder(int flag, string name)
		{
			FolderInfo folder = null;
			if(Global.IsFolderAvailabel(flag))
				folder = FoldersInfo.FindFolderInfo(GetSpecialFolderPath(flag, name));
			
			return folder;
		}
		
		static private void AddChildFolders(FolderInfo folder, RDQL rdql, int flag)
		{
			AddChildFolders(folder, rdql, flag, 0);
		}

		/// <summary>
		/// Reads the per-row count from the count column. Any exception, from a bad index or a
		/// non-numeric value, yields 1, so each row counts at least once.
		/// </summary>
		static private int  GetDistinctCount(System.Data.DataRow dr, int countPrdIdx)
		{
			try 
			{
				return Convert.ToInt32(dr[countPrdIdx]);
			} 
			catch 
			{
			}

			return 1;
		}

		/// <summary>
		/// Runs rdql on the folder's peer and creates child nodes from column values. ChildFolder
		/// mode creates grouping values with counts, GhostRealFolder mode creates values not
		/// already present as real children, and Folder mode creates the next static path segment
		/// after dirLength characters. In document-type mode, children are created only after all
		/// rows are merged.
		/// </summary>
		static private void AddChildFolders(FolderInfo folder, RDQL rdql, int flag, int dirLength)
		{
			bool		viewedByDocType = folder.IsViewedByDocType;
			bool		viewedByAccessLevel = folder.IsViewedByAccessLevel;
			ViewByItem	viewById = FoldersInfo.NoViewByItem;
			
			// Children created from grouping values get the next unused grouping; static folders
			// keep NoViewByItem.
			if ( flag == FolderFlag.ChildFolder || flag== FolderFlag.GhostRealFolder)
				viewById = FoldersInfo.FindNextViewByItem(folder, null);

			
			Hashtable childs = new Hashtable();
			// In ghost mode the names of existing real children are seeded in lower case, so the
			// same value is not added twice.
			if (flag == FolderFlag.GhostRealFolder)
			{
				foreach(FolderInfo fld in folder.Childs)
				{
					if (fld.Flag == FolderFlag.ChildFolder)
						childs[fld.Name.ToLower()] = 0;
				}
			}

			int count;

			EPeer peer = EPeers.GetPeer(folder.PeerIdx);
			LansaRel.Rdf.RDF reader = peer.Peer.Documents.Search(rdql.Query, "");
							
			// The distinct value is in column 2 when the count column is column 1, and in column 1
			// otherwise.
			int countPrdIdx = reader.GetPredicateIdx( "http://www.lansarel.com/schemas/EDMS#Count" );
			int distinctPrdIdx;

			if (countPrdIdx == 1) 
				distinctPrdIdx = 2;
			else 
				distinctPrdIdx = 1;
			
			foreach (System.Data.DataRow dr in reader.DataTable.Rows)
			{
				string data = dr[distinctPrdIdx].ToString();
				
				// Empty values are skipped; a DBNull cell converts to "".
				if (data.Length != 0)
				{
					// Several type ids can map to the same type name, so their counts are summed
					// under that name. Ids with no type name are dropped.
					if (viewedByDocType)
					{					
						data = peer.Peer.DocumentsType.Get(data);
						if (data != null) 
						{
							if (!childs.Contains(data))
								childs[data] = 0;
							
							childs[data] = ((int)childs[data] + GetDistinctCount(dr, countPrdIdx));
						}
					} 
					else 
					{
						if (!(flag==FolderFlag.GhostRealFolder && childs.Contains( data.ToLower() )))
						{
							// Example: dirLength 2 for path "A\" and data "A\B\C\". The next
							// backslash is at 3, so Substring(2,1) is "B" and the child is "B\r".
							// Rows with no backslash at or after dirLength are skipped, and so are
							// lower-cased names already added.
							if (flag == FolderFlag.Folder)
							{
								if (data.IndexOf(@"\", dirLength) < 1) continue;
								int subEnd = data.IndexOf(@"\", dirLength);

								data = data.Substring( dirLength , subEnd - dirLength ) + '\r';
								
								if (childs.Contains(data.ToLower()))
									continue;

								childs[data.ToLower()] = 0;
							}
							// Level "0" is not shown as a child. Other values are parsed as
							// integers and mapped to the peer's level names; unmapped levels are
							// skipped.
							if (viewedByAccessLevel)
							{	
								if (data == "0")
									continue;
								
								data = peer.GetAccessLevel(Convert.ToInt32(data));
								if (data == null)
									continue;
							}
							// Only ChildFolder nodes carry a document count; ghost and static
							// folders get 0.
							count = flag==FolderFlag.ChildFolder?GetDistinctCount(dr, countPrdIdx):0;
							new FolderInfo(folder, data, flag, viewById, count);
						}
						
						
					}
				}
			}
			
			// Each type folder gets its own next grouping, computed with its type name, so that
			// type schema's first property can be used.
			if (viewedByDocType)
			{				
				foreach(string typeName in childs.Keys)
				{
					new FolderInfo(folder,typeName,flag,FoldersInfo.FindNextViewByItem(folder, typeName), (int)childs[typeName]);
				}
			}
		}
				
		static private FolderInfo GetFolder(FolderInfo folder ,FolderInfoFlag flags, RDQL rdql, string contains)
		{
			LansaRel.Rdf.RDF viewRDF = null;
			return GetFolder(folder,flags, rdql, contains, ref viewRDF);
		}

		/// <summary>
		/// Core loader. Children are created only when the Folders bit is set and IsUpdate is
		/// false. The Files bit sets viewRdf and UnClassified, while Size, Count and AllCount set
		/// DocsSize, DocsCount and AllDocsCount. rdql must hold the path conditions built by
		/// GetFolderInfo for the grouped and default branches.
		/// </summary>
		static private FolderInfo GetFolder(FolderInfo folder ,FolderInfoFlag flags, RDQL rdql, string contains, ref LansaRel.Rdf.RDF viewRdf)
		{
			lock(FoldersInfo.DeleteDocumentLock)
			{
				lock(FoldersInfo.AddDocumentLock)
				{
					lock (typeof(FoldersInfo)) 
					{
						EPeer	peer;
						string pth;
						
						peer = EPeers.GetPeer(folder.PeerIdx);
						// A peer with no connection object cannot be queried, so the call fails
						// with PeerNotAccessibleException instead.
						if (peer.Peer == null)
						{
							throw new PeerNotAccessibleException(String.Format(RC.Exceptions.GetPeer,"'" + folder.Name + "'"), null);
						}
						
						pth = folder.StaticPath;

						// IsUpdate makes child creation happen once. Childs is replaced with a new
						// list before repopulating, and rebuilding requires IsUpdate to be cleared
						// first.
						if ((flags & FolderInfoFlag.Folders) != 0 && !folder.IsUpdate)
						{
							folder.IsUpdate = true;
							folder.Childs = new ArrayList();

							switch( folder.Flag )
							{
								case FolderFlag.Search:break;
								case FolderFlag.PublisherFolder:break;
								
								
								case FolderFlag.Root:
									if(Global.IsFolderAvailabel(FolderFlag.Workspace))
										new FolderInfo(folder,RC.MainLayout.Workspace,FolderFlag.Workspace,FoldersInfo.NoViewByItem);

									if(Global.IsFolderAvailabel(FolderFlag.Space))
										new FolderInfo(folder,RC.MainLayout.DocumentSpace,FolderFlag.Space,FoldersInfo.NoViewByItem);

									ArrayList ghostApps; 
									ghostApps = ApplicationInstances.Enum();

									// Non-default application instances appear under Root named by
									// the part after the first backslash. A name with no backslash
									// would make Split()[1] throw.
									foreach (string appSchemaName in ghostApps )
									{
										if (!Peers.IsDefaultInstance(appSchemaName))
											new FolderInfo(folder,appSchemaName.Split(new char[1]{'\\'})[1],FolderFlag.GhostAppSchemaWithEDMS,FoldersInfo.NoViewByItem);
									}
									
									// Peers sit directly under Root only when the Workgroup
									// feature is supported and the option is set; otherwise one
									// RemoteSpaces container holds them.
									if (Edition.Support(eFeature.Workgroup) && 
										Options.Get(eOption.RemotePeersUnderRoot))
									{
										ArrayList peers = EPeers.EnumPeers();
										foreach(string peerName in peers)
											new FolderInfo(folder,peerName,FolderFlag.Peer,FoldersInfo.NoViewByItem);
									}									
									else if(Global.IsFolderAvailabel(FolderFlag.RemoteSpaces))
										new FolderInfo(folder,RC.MainLayout.RemoteSpaces,FolderFlag.RemoteSpaces,FoldersInfo.NoViewByItem);
										

									if(Global.IsFolderAvailabel(FolderFlag.Templates))
										new FolderInfo(folder,RC.MainLayout.Templates,FolderFlag.Templates,FoldersInfo.NoViewByItem);
									
									if(Global.IsFolderAvailabel(FolderFlag.PublishedFolders))
										new FolderInfo(folder,RC.MainLayout.Published,FolderFlag.PublishedFolders,FoldersInfo.NoViewByItem);
									
									if(Global.IsFolderAvailabel(FolderFlag.Search))
										new FolderInfo(folder,RC.MainLayout.Search,FolderFlag.Search,FoldersInfo.NoViewByItem);

									if(Global.IsFolderAvailabel(FolderFlag.Shredder))
										new FolderInfo(folder,RC.MainLayout.Shredder,FolderFlag.Shredder,FoldersInfo.NoViewByItem);

									break;

								case FolderFlag.RemoteSpaces:
									ArrayList peerss = EPeers.EnumPeers();
									foreach(string peerName in peerss)
										new FolderInfo(folder, peerName, FolderFlag.Peer, FoldersInfo.NoViewByItem);
									break;

								case FolderFlag.Workspace:
									if(Global.IsFolderAvailabel(FolderFlag.Favorites))
										new FolderInfo(folder,RC.MainLayout.Favorites,FolderFlag.Favorites,FoldersInfo.NoViewByItem);
									if(Global.IsFolderAvailabel(FolderFlag.InTray))
										new FolderInfo(folder, RC.MainLayout.Intray, FolderFlag.InTray, FoldersInfo.NoViewByItem);
									if(Global.IsFolderAvailabel(FolderFlag.Outtray))
										new FolderInfo(folder, RC.MainLayout.Outtray, FolderFlag.Outtray, FoldersInfo.NoViewByItem);
									break;

								case FolderFlag.InTray: 
									folder.DocsCount = Peers.LocalPeer.Activities.Search(eAction.Receive, eActivityType.ActiveOnly).Subjects.Count;
									break;

								case FolderFlag.Outtray: 
									folder.DocsCount = Peers.LocalPeer.Activities.Search(eAction.Send, eActivityType.ActiveOnly).Subjects.Count;
									break;
									
								case FolderFlag.PublishedFolders:
									if(EPeers.DefaultPeer.HasPrivilage(ePrivilege.Publish))
									{
										foreach(string publisherName in EPeers.DefaultPeer.Peer.PublishServer.Publishers)
											new FolderInfo(folder, publisherName, FolderFlag.PublisherFolder, FoldersInfo.NoViewByItem);
									}
									break;
								// For ordinary and grouped folders, vbQuery copies the path
								// conditions in rdql and adds DISTINCT on the grouping property,
								// plus COUNT when the peer supports it. It also adds a not-equal
								// filter whose property depends on MultiClient support.
								default:
									if (folder.IsViewedBy)
									{
										RDQL vbQuery  = new RDQL(rdql);
										vbQuery.AddStatement(folder.ViewBySchemaIdx,folder.ViewByPropIdx,RDQLStm.Distinct);
										
										if (peer.Peer.Supports(Core.Peer.eNewFeature.Count) )
											vbQuery.AddStatement(folder.ViewBySchemaIdx,folder.ViewByPropIdx,RDQLStm.Count);
										
										if (peer.Peer.Supports(Core.Peer.eNewFeature.MultiClient) )
											vbQuery.AddStatement(peer.EDMSSchemaIdx, peer.EDMSExpiryDatePropIdx, "9000000000000000000",RDQLCond.NotEqual);
										else
											vbQuery.AddStatement(peer.FILESchemaIdx, peer.FILENamePropIdx, "~~~",RDQLCond.NotEqual);
										

										try 
										{
											AddChildFolders(folder,vbQuery,FolderFlag.ChildFolder);
											// Ghost values come from a fresh RDQL with none of the
											// path conditions, so values existing anywhere on the
											// peer are listed. This happens only when the ghost
											// state says display, or is undefined and the folder
											// settings show ghosts.
											if ( folder.IsGhostAble )
											{
												if ( folder.GhostFolderState == FolderFlag.GhostState.DisplayGhost || 
													(folder.GhostFolderState == FolderFlag.GhostState.DontDefined && folder.Settings.ShowGhostFolders ))
												{
													vbQuery = new RDQL(folder.PeerIdx);
													vbQuery.AddStatement(folder.ViewBySchemaIdx,folder.ViewByPropIdx,RDQLStm.Distinct);
													AddChildFolders( folder, vbQuery, FolderFlag.GhostRealFolder);
												}
											}
										} 
										catch (Exception e)
										{
											Global.MakeLog(e);
											throw;
										}
									}

									// Static subfolders are listed only when no global search is
									// active. The query takes documents whose grouping property is
									// null and whose path is LIKE pth, and AddChildFolders cuts
									// pth.Length characters from each path.
									if ( folder.IsStaticContainAble && Global.SearchString == "")
									{
										RDQL pathQuery  = new RDQL(rdql);
										
										
										pathQuery.AddStatement(folder.ViewBySchemaIdx,folder.ViewByPropIdx,RDQLStm.IsNull);
										pathQuery.AddStatement(peer.EDMSSchemaIdx, peer.EDMSPathPropIdx, pth, RDQLCond.Like);
										pathQuery.AddStatement(peer.EDMSSchemaIdx, peer.EDMSPathPropIdx, RDQLStm.Distinct);

										try 
										{
											AddChildFolders(folder, pathQuery, FolderFlag.Folder, pth.Length);
										} 
										catch (Exception e)
										{
											Global.MakeLog(e);
											throw;
										}
									}

									break;
							}
							
						}
									
						if((flags & FolderInfoFlag.Files)!= 0)
						{
							try 
							{
								string sort="DocName ASC";
								// actHist is true when the ActHistory bit is absent; active
								// activities and Settings are then used, otherwise inactive ones
								// and SubSettings.
								bool actHist = ((flags & FolderInfoFlag.ActHistory) == 0);
								bool searchDocuments = false;

								// "DocName ASC" is used unless AdvSort is set on a folder under
								// the workspace.
								if((flags & FolderInfoFlag.AdvSort) != 0 && FolderFlag.IsUnderWorkSpace(folder.Flag))
									sort = actHist?folder.Settings.SortExpression:folder.SubSettings.SortExpression;

								switch (folder.Flag)
								{
									// Workspace, tray and favorites listings come from local
									// activities, not documents. Root and RemoteSpaces leave
									// viewRdf unchanged.
									case FolderFlag.Workspace:
										viewRdf = Peers.LocalPeer.Activities.Search(eAction.Open   , actHist ? eActivityType.ActiveOnly : eActivityType.Inactive , sort); break;
									case FolderFlag.InTray:
										viewRdf = Peers.LocalPeer.Activities.Search(eAction.Receive      , actHist ? eActivityType.ActiveOnly : eActivityType.Inactive , sort); break;
									case FolderFlag.Outtray:
										viewRdf = Peers.LocalPeer.Activities.Search(eAction.Send     , actHist ? eActivityType.ActiveOnly : eActivityType.Inactive , sort); break;
									case FolderFlag.Favorites:
										viewRdf = Peers.LocalPeer.Activities.Search(eAction.AddToFavorites   , eActivityType.ActiveOnly,sort); break;
									case FolderFlag.Root:
									case FolderFlag.RemoteSpaces:
										break;
									default:
										searchDocuments = true; break;
								}

								if (searchDocuments)
								{
									// These statements are added to the caller's rdql itself, so
									// they also appear in the Size, Count and AllCount copies when
									// those bits are requested with Files.
									if (peer.Peer.Supports(Core.Peer.eNewFeature.MultiClient) )
										rdql.AddStatement(peer.EDMSSchemaIdx, peer.EDMSExpiryDatePropIdx, "9000000000000000000",RDQLCond.NotEqual);
									else
										rdql.AddStatement(peer.FILESchemaIdx, peer.FILENamePropIdx, "~~~",RDQLCond.NotEqual);

									if (folder.Flag != FolderFlag.Search && Global.SearchString == "")
									{
										// Outside a search the listing holds only documents stored
										// exactly at pth. A static-capable folder with an empty
										// pth lists documents whose path is null.
										if (pth!="")
											rdql.AddStatement(peer.EDMSSchemaIdx,peer.EDMSPathPropIdx,pth,RDQLCond.Equal);	
										else if(folder.IsStaticContainAble)
											rdql.AddStatement(peer.EDMSSchemaIdx,peer.EDMSPathPropIdx,RDQLStm.IsNull);	
									}

									// Copied before the select columns are added, so the
									// unclassified query carries only the filters.
									RDQL sqlForUnClassify = new RDQL(rdql);
									foreach(FolderViewSettings.Column column in folder.Settings.Columns)
										rdql.AddStatement(column.SchemaIdx,column.PropIdx,RDQLStm.Select);


									// File name, size, status and version count are always
									// selected, even when they are not visible columns.
									if (!folder.Settings.Contains(peer.FILESchemaIdx,peer.FILENamePropIdx))
										rdql.AddStatement(peer.FILESchemaIdx,peer.FILENamePropIdx,RDQLStm.Select);

									if (!folder.Settings.Contains(peer.FILESchemaIdx,peer.FILESizePropIdx))
										rdql.AddStatement(peer.FILESchemaIdx,peer.FILESizePropIdx,RDQLStm.Select);

									if (!folder.Settings.Contains(peer.EDMSSchemaIdx,peer.EDMSStatusPropIdx))
										rdql.AddStatement(peer.EDMSSchemaIdx,peer.EDMSStatusPropIdx,RDQLStm.Select);


									if (!folder.Settings.Contains(peer.EDMSSchemaIdx,peer.EDMSVersionCountPropIdx))
										rdql.AddStatement(peer.EDMSSchemaIdx,peer.EDMSVersionCountPropIdx,RDQLStm.Select);


									RDQL viewByQuery = new RDQL(rdql);
									// Only documents with a null value for this folder's grouping
									// property are listed; the grouped ones appear under child
									// folders instead.
									viewByQuery.AddStatement(folder.ViewBySchemaIdx, folder.ViewByPropIdx, RDQLStm.IsNull);
									
									// Ordering is requested only from peers supporting
									// AdvancedRDQL, and only for FILE or EDMS columns. File name
									// is added as a second key unless it is already the sort
									// column; for example, size descending gives size DESC, then
									// name DESC.
									if (peer.Peer.Supports(Core.Peer.eNewFeature.AdvancedRDQL))
									{
										// add sortexp query
										if((flags & FolderInfoFlag.AdvSort) != 0)
										{	
											FolderViewSettings.Column sortColumn = (FolderViewSettings.Column)folder.Settings.Columns[folder.Settings.SortColumnIndex];
											if (sortColumn.SchemaIdx == peer.FILESchemaIdx || sortColumn.SchemaIdx == peer.EDMSSchemaIdx)
											{
												RDQLStm SortOrder = (RDQLStm)(folder.Settings.SortOrder == (int)System.Windows.Forms.SortOrder.Ascending ? RDQLStm.OrderByAsc : RDQLStm.OrderByDesc);
												viewByQuery.AddStatement(sortColumn.SchemaIdx, sortColumn.PropIdx, SortOrder);
												if (sortColumn.SchemaIdx != peer.FILESchemaIdx || sortColumn.PropIdx != peer.FILENamePropIdx)
												viewByQuery.AddStatement(peer.FILESchemaIdx, peer.FILENamePropIdx, SortOrder);
											}

										}
										else
											viewByQuery.AddStatement(peer.FILESchemaIdx, peer.FILENamePropIdx, RDQLStm.OrderByAsc);
										
									}

									if (Global.SearchString != "")
									{
										// Single quotes are trimmed from the search string before
										// it is used in the LIKE match on file name.
										viewByQuery.AddStatement(peer.FILESchemaIdx, peer.FILENamePropIdx, Global.SearchString.Trim(new char[1]{'\''}), RDQLCond.Like);
									}

									viewRdf = peer.Peer.Documents.Search(viewByQuery.Query, contains);
																	
									UnClassified = new ArrayList();
									bool needsWhereUnClassify = false;
									string appSchemaName  = FoldersInfo.GetAppSchema(folder);
									
									// When the folder has a birth schema, that schema's ID
									// replaces the application schema found from the ancestry.
									if (folder.BirthViewBySchemaIdx != -1)
										appSchemaName = ((ESchema)peer.Schemas[folder.BirthViewBySchemaIdx]).ID;

									foreach(ESchema schema in peer.Schemas)
									{
										// Each mandatory property adds an IsNullOR statement; the
										// query runs only if at least one was added.
										if (schema.Type == eSchemaType.System || (schema.Type == eSchemaType.Application && schema.ID == appSchemaName))
										{
											for (int i=0; i<schema.Properties.Count; i++)
											{
												PropSpec propSpec = (PropSpec) schema.Properties[i];
												if (propSpec.IsMandatory == true)
												{
													needsWhereUnClassify = true;
													sqlForUnClassify.AddStatement( schema.Index, i, RDQLStm.IsNullOR);
													
												}
											}
										}
									}
									
									if (needsWhereUnClassify)
									{
										sqlForUnClassify.AddStatement (peer.EDMSSchemaIdx, peer.EDMSDeletedPropIdx, RDQLStm.Select);

										LansaRel.Rdf.RDF collectingReader = peer.Peer.Documents.Search(sqlForUnClassify.Query, null);
										UnClassified  = collectingReader.Subjects;
									}
								}

								
							}
							catch (Exception e)
							{						
								Global.MakeLog(e);
								throw;
							}
						}


						if((flags & FolderInfoFlag.Size)!= 0)
						{
							// Activity folders sum the DocSize column over active activities.
							// Other folders ask for SUM of file size under pth, read from row 0,
							// column 1; RemoteSpaces, Search and Favorites are left unchanged.
							switch (folder.Flag)
							{
								case FolderFlag.RemoteSpaces: break;
								case FolderFlag.Search: break;
								case FolderFlag.Favorites: break;
								
								case FolderFlag.InTray:
								case FolderFlag.Outtray:
								case FolderFlag.Workspace:	
									folder.DocsSize = 0;
									LansaRel.Rdf.RDF actDataTable;
	
									if (folder.Flag == FolderFlag.Workspace)
										actDataTable = peer.Peer.Activities.Search(eAction.Open, eActivityType.ActiveOnly);
									else if (folder.Flag == FolderFlag.InTray)
										actDataTable = peer.Peer.Activities.Search(eAction.Receive, eActivityType.ActiveOnly);
									else
										actDataTable = peer.Peer.Activities.Search(eAction.Send, eActivityType.ActiveOnly);
										
									int docSizeIdx = actDataTable.GetPredicateIdx("http://www.lansarel.com/schemas/Activity#DocSize");
									foreach(System.Data.DataRow dr in actDataTable.DataTable.Rows)
										folder.DocsSize += Convert.ToInt64(dr[docSizeIdx]);
									break;
								default:
									RDQL sizeQuery = new RDQL(rdql);
									folder.DocsSize = 0;


									if (pth != "")
										sizeQuery.AddStatement(peer.EDMSSchemaIdx,peer.EDMSPathPropIdx,pth,RDQLCond.Like);	

									sizeQuery.AddStatement(peer.FILESchemaIdx,peer.FILESizePropIdx,RDQLStm.Sum);

									try 
									{
										LansaRel.Rdf.RDF spaceReader = peer.Peer.Documents.Search(sizeQuery.Query, null);
										folder.DocsSize = Convert.ToInt64(spaceReader.GetObject(0,1));
									} 
									catch (Exception e)
									{
										Global.MakeLog(e);
										throw;
									}
									break;
							}
						}
						
						if((flags & FolderInfoFlag.Count)!= 0)
						{
							// Activity folders count active activities. Others run COUNT with the
							// same not-equal filter used for listings and with path LIKE pth.
							switch (folder.Flag)
							{
								case FolderFlag.RemoteSpaces: break;
								case FolderFlag.Search: break;
								case FolderFlag.InTray:
									folder.DocsCount = peer.Peer.Activities.Search(eAction.Receive, eActivityType.ActiveOnly).Subjects.Count;
									break;

								case FolderFlag.Outtray:
									folder.DocsCount = peer.Peer.Activities.Search(eAction.Send, eActivityType.ActiveOnly).Subjects.Count;
									break;

								case FolderFlag.Workspace:
									folder.DocsCount = peer.Peer.Activities.Search(eAction.Open, eActivityType.ActiveOnly).Subjects.Count;
									break;

								case FolderFlag.Favorites:
									folder.DocsCount = peer.Peer.Activities.Search(eAction.AddToFavorites, eActivityType.ActiveOnly).Subjects.Count;
									break;

								default:
									RDQL spaceQuery = new RDQL(rdql);

									if (peer.Peer.Supports(Core.Peer.eNewFeature.MultiClient) )
										spaceQuery.AddStatement(peer.EDMSSchemaIdx, peer.EDMSExpiryDatePropIdx, "9000000000000000000",RDQLCond.NotEqual);
									else
										spaceQuery.AddStatement(peer.FILESchemaIdx, peer.FILENamePropIdx, "~~~",RDQLCond.NotEqual);

									spaceQuery.AddStatement(peer.FILESchemaIdx,peer.FILESizePropIdx,RDQLStm.Count);

									if (pth != "")
										spaceQuery.AddStatement(peer.EDMSSchemaIdx,peer.EDMSPathPropIdx,pth,RDQLCond.Like);		
								
									try 
									{
										LansaRel.Rdf.RDF spaceReader = peer.Peer.Documents.Search(spaceQuery.Query, null);
										folder.DocsCount = Convert.ToInt32(spaceReader.GetObject(0,1));
									} 
									catch (Exception e)
									{
										Global.MakeLog(e);
										throw;
									}
									break;
							}
						}

						// The default branch has no not-equal filter, so AllDocsCount can include
						// rows that DocsCount excludes. Favorites copies DocsCount, which is
						// current only if Count ran earlier in this call or before it.
						if((flags & FolderInfoFlag.AllCount)!= 0)
						{
							switch (folder.Flag)
							{
								case FolderFlag.RemoteSpaces: break;
								case FolderFlag.Search: break;

								case FolderFlag.InTray:
									folder.AllDocsCount = peer.Peer.Activities.Search(eAction.Receive, eActivityType.ActiveOnly).Subjects.Count;
									break;

								case FolderFlag.Outtray:
									folder.AllDocsCount = peer.Peer.Activities.Search(eAction.Send, eActivityType.ActiveOnly).Subjects.Count;
									break;

								case FolderFlag.Workspace:
									folder.AllDocsCount = peer.Peer.Activities.Search(eAction.Open, eActivityType.ActiveOnly).Subjects.Count;
									break;
								case FolderFlag.Favorites:
									folder.AllDocsCount = folder.DocsCount;
									break;
								default:
									RDQL allQuery = new RDQL(rdql);
									allQuery.AddStatement(peer.FILESchemaIdx,peer.FILESizePropIdx,RDQLStm.Count);

									if (pth != "")
										allQuery.AddStatement(peer.EDMSSchemaIdx,peer.EDMSPathPropIdx,pth,RDQLCond.Like);		
								
									try 
									{
										LansaRel.Rdf.RDF allReader = peer.Peer.Documents.Search(allQuery.Query, null);
										folder.AllDocsCount = Convert.ToInt32(allReader.GetObject(0,1));
									} 
									catch (Exception e)
									{
										Global.MakeLog(e);
										throw;
									}
									break;
							}
						}
					}
				}
			}
			return folder;
		}

		static public FolderInfo GetFolder(System.IntPtr pidl, FolderInfoFlag flags)
		{
			LansaRel.Rdf.RDF viewRDF = null;
			return GetFolder(pidl, flags, ref viewRDF);
		}

		/// <summary>
		/// The shell id is resolved to a path. rdql starts on peer 0, and GetFolderInfo switches it
		/// to the peer of each view-by-able node on the path. NOGETUP suppresses peer resolution.
		/// </summary>
		static public FolderInfo GetFolder(System.IntPtr pidl, FolderInfoFlag flags, ref LansaRel.Rdf.RDF viewRdf)
		{
			RDQL rdql=null;
			if (pidl != IntPtr.Zero)
				rdql = new RDQL(0);

			FolderInfo folder = FoldersInfo.GetFolderInfo(PIDLManager.GetFullPath(pidl, true), rdql,((flags & FolderInfoFlag.NOGETUP)==0)?true:false,false);
			return FoldersInfo.GetFolder(folder, flags, rdql, null, ref viewRdf);
		}

		static public FolderInfo GetFolder(FolderInfo folder ,FolderInfoFlag flags)
		{
			LansaRel.Rdf.RDF viewRDF = null;
			return FoldersInfo.GetFolder(folder, flags , ref viewRDF);
		}

		/// <summary>
		/// Rebuilds the node's path from Names and re-resolves it, so the fresh rdql receives all
		/// conditions again. Backslashes inside names become char 1 so Split keeps them whole.
		/// Example: X under Space gives "\X\", then "\Space\X\", then "Space\X\". The trailing
		/// empty segment is ignored.
		/// </summary>
		static public FolderInfo GetFolder(FolderInfo folder ,FolderInfoFlag flags, ref LansaRel.Rdf.RDF viewRdf)
		{
			RDQL rdql=null;
			if (folder != null)
				rdql = new RDQL(folder.PeerIdx);
		
			string path="\\";
			
			for(;folder != FoldersInfo.Root; folder = folder.Parent)
				path = path.Insert(0, "\\" + folder.Name.Replace( '\\', (char)1 ));// clear child name 
			
			path = path.Remove(0,1);//extract first '\\'
			
			folder = FoldersInfo.GetFolderInfo(path, rdql, true, false);

			return FoldersInfo.GetFolder(folder, flags, rdql, null, ref viewRdf);
		}
		
		/// <summary>
		/// Fetches only the file listing, using the caller's conditions and contains text.
		/// </summary>
		static public void GetFolder(FolderInfo folder, RDQL rdql, string contains, ref LansaRel.Rdf.RDF viewRdf)
		{
			FoldersInfo.GetFolder(folder,FolderInfoFlag.Files, rdql, contains, ref viewRdf);
		}
		
		static public FolderInfo GetFolderInfo(System.IntPtr pidl)
		{
			if(pidl == IntPtr.Zero)
				return FoldersInfo.Root;
			return FoldersInfo.GetFolderInfo(PIDLManager.GetFullPath(pidl, true), null,true, false);
		}

		static public FolderInfo GetFolderInfo(string path)
		{
			return FoldersInfo.GetFolderInfo(path,null,true, false);
		}

		static public FolderInfo GetFolderInfo(System.IntPtr pidl, RDQL rdql)
		{
			if(pidl == IntPtr.Zero)
				return FoldersInfo.Root;
			return FoldersInfo.GetFolderInfo(PIDLManager.GetFullPath(pidl, true), rdql , true, true);
		}
		
		
		/// <summary>
		/// Lookup only: no peer resolution and no query conditions.
		/// </summary>
		static public FolderInfo FindFolderInfo(string path)
		{
			return FoldersInfo.GetFolderInfo(path, null, false, false);
		}
		
		/// <summary>
		/// Matches each segment case-insensitively against the current node's Childs. An unmatched
		/// non-empty segment returns null, and an empty segment keeps the current node. When rdql
		/// is given, each matched node appends its conditions, so the finished rdql describes the
		/// whole path.
		/// </summary>
		internal static FolderInfo GetFolderInfo(string path, RDQL rdql, bool getPeerInf, bool addStaticPathCond)
		{
			FolderInfo folder=FoldersInfo.Root;
			EPeer peer;
			
			peer = EPeers.GetPeer(0);
			
			string[] pathDir	= path.Split(new char[]{'\\'});
			string pathForPeer="";
			if (pathDir != null)
			{
				foreach(string realName in pathDir)
				{
					string name = realName.Replace((char)1,'\\');
					
					bool find = false;
					foreach(FolderInfo child in folder.Childs)
					{
						if (String.Compare(child.Name, name, true) == 0)
						{
							// A PeerIdx of -1 means the peer was never resolved, so UpdatePeer and
							// UpdateViewByInfo run at most once per successful node. The error is
							// shown and then rethrown as PeerNotAccessibleException.
							if ((child.PeerIdx == -1) && (FolderFlag.IsViewByAbleRoot(child.Flag) || child.Flag == FolderFlag.GhostAppSchemaWithEDMS))
							{
								if (getPeerInf)
								{
									try 
									{
										child.UpdatePeer(true);
										
										child.UpdateViewByInfo();		
									} 
									catch (Exception e)
									{
										ExceptionWrapper.Show(e, null, RC.Exceptions.GetPeer, child.Name);
										throw new PeerNotAccessibleException(String.Format(RC.Exceptions.GetPeer , "'" + child.Name + "'"),e);
									}
								}
							}
							
							if (rdql != null)
							{
								// Later statements must use the indexes of this node's peer, so
								// both rdql and peer switch to it.
								if (FolderFlag.IsViewByAbleRoot(child.Flag) || child.Flag == FolderFlag.GhostAppSchemaWithEDMS)
								{
									rdql.PeerIdx = child.PeerIdx;
									peer = EPeers.GetPeer( child.PeerIdx);
								}
								
								switch (child.Flag)
								{
									case FolderFlag.Workspace:break;
									case FolderFlag.RemoteSpaces:break;
									case FolderFlag.Search:break;
									case FolderFlag.InTray:break;
									case FolderFlag.Outtray:break;
									case FolderFlag.Favorites:break;
									case FolderFlag.PublishedFolders:break;
									case FolderFlag.PublisherFolder:break;
									
									// Conditions: Space, Peer and ghost application nodes keep
									// documents not deleted with an expiry after today's file
									// time. Templates also require the template flag, and Shredder
									// requires the deleted flag instead.
									case FolderFlag.Space:
										rdql.AddStatement(peer.EDMSSchemaIdx, peer.EDMSDeletedPropIdx, "0", RDQLCond.Equal);
										rdql.AddStatement(peer.EDMSSchemaIdx, peer.EDMSExpiryDatePropIdx, DateTime.Today.ToFileTime().ToString(), RDQLCond.GT);
										break;

									case FolderFlag.Templates:
										rdql.AddStatement(peer.EDMSSchemaIdx, peer.EDMSDeletedPropIdx, "0", RDQLCond.Equal);
										rdql.AddStatement(peer.EDMSSchemaIdx, peer.EDMSTemplatePropIdx, "1", RDQLCond.Equal);
										rdql.AddStatement(peer.EDMSSchemaIdx, peer.EDMSExpiryDatePropIdx, DateTime.Today.ToFileTime().ToString(), RDQLCond.GT);
										break;

									case FolderFlag.Shredder:
										rdql.AddStatement(peer.EDMSSchemaIdx, peer.EDMSDeletedPropIdx, "1", RDQLCond.Equal);
										rdql.AddStatement(peer.EDMSSchemaIdx, peer.EDMSExpiryDatePropIdx, DateTime.Today.ToFileTime().ToString(), RDQLCond.GT);
										break;


									case FolderFlag.Peer:
									case FolderFlag.GhostAppSchemaWithEDMS:
										rdql.AddStatement(peer.EDMSSchemaIdx, peer.EDMSDeletedPropIdx, "0", RDQLCond.Equal);
										rdql.AddStatement(peer.EDMSSchemaIdx, peer.EDMSExpiryDatePropIdx, DateTime.Today.ToFileTime().ToString(), RDQLCond.GT);
										break;

									default:
										// A grouping child limits documents to its value of the
										// parent's grouping property.
										rdql.AddStatement(child.Parent.ViewBySchemaIdx, child.Parent.ViewByPropIdx,child.RealName, RDQLCond.Equal);
										break;
								
									case FolderFlag.Folder:

										// A static folder contributes its name without '\r' to the
										// path, and requires the parent's grouping property to be
										// null.
										pathForPeer +=child.Name.TrimEnd(new char[1]{'\r'}) + "\\";

										rdql.AddStatement(child.Parent.ViewBySchemaIdx, child.Parent.ViewByPropIdx, RDQLStm.IsNull);

										break;
								}
								
							}
							find = true;
							folder = child;
							break;
						}
					}
					if(!find && name != "")
						return null;
				}

				
			
				if (rdql != null) 
				{
					if (addStaticPathCond)
					{
						// Example: static nodes "A\r" and "B\r" give pathForPeer "A\B\", which is
						// used in a LIKE condition only when addStaticPathCond is set.
						if (pathForPeer != "")
							rdql.AddStatement(peer.EDMSSchemaIdx, peer.EDMSPathPropIdx, pathForPeer, RDQLCond.Like);		
					}
				}
			}
						
			return folder;
		}

	}
}
