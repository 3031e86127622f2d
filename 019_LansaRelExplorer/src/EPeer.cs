/*
 * Wraps a Peer and keeps an ESchema for each of its enabled schemas, along with the positions of
 * the File, EDMS and Activity schemas and of their known properties. It also keeps a list of
 * schema positions sorted by each schema's ViewByOrder. When a schema is added, updated or
 * removed, it adjusts those positions and re-sorts the list. It then walks the FoldersInfo tree so
 * folders grouped by the changed schema regroup or get renamed, and finally posts SHCNE.UPDATEDIR
 * with a marshalled SchemaUpdateInfo so open shell views refresh. The constructor builds the
 * schema list first, then the view-by order, and only then registers peer events.
 */
namespace LansaRel.Explorer
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using LansaRel;
	using LansaRel.Rdf;
	using LansaRel.Core;
	using LansaRel.Events;
	using LansaRel.Win32;
	using Shell = LansaRel.Win32.Shell;
	using Hwnd = System.IntPtr;
	using System.Diagnostics;

	public class EPeer 
	{
		/// <summary>
		/// ESchema objects in peer enumeration order; each one's Index is meant to equal its
		/// position here, which RemoveESchema keeps true by decrementing later indexes.
		/// </summary>
		public ArrayList Schemas;
		public Peer Peer;

		/// <summary>
		/// Schema indexes are positions in Schemas and property indexes are positions in that
		/// ESchema's Properties; a field stays at its initial value when the schema is disabled or
		/// lacks the property.
		/// </summary>
		public int EDMSSchemaIdx;
		public int EDMSStatusPropIdx;
		public int EDMSDeletedPropIdx;
		public int EDMSVersionCountPropIdx;
		public int EDMSPathPropIdx;
		public int EDMSTemplatePropIdx;
		public int EDMSLastVersionPropIdx;
		public int EDMSLastEditedByPropIdx;
		/// <summary>
		/// Only these two start at -1, so callers can tell an EDMS schema without the property
		/// apart from one having it at position 0.
		/// </summary>
		public int EDMSExpiryDatePropIdx = -1;
		public int EDMSAccessLevelPropIdx = -1;

		public int FILESchemaIdx;
		public int FILENamePropIdx;
		public int FILEExtensionIdx;
		public int FILESizePropIdx;
		public int FILECreationTimePropIdx;
		public int FILELastWriteTimePropIdx;
		public int FILELastAccessTimePropIdx;

		public int ActSchemaIdx;
		public int ActNamePropIdx;
		public int ActExtensionPropIdx;
		public int ActSizePropIdx;
		public int ActVersionPropIdx;
		public int ActReciverPeerNamePropIdx;
		public int ActSourcePeerNamePropIdx;
		public int ActActTimePropIdx;
		public int ActCommentPropIdx;
		public int ActActorNamePropIdx;
		public int ActReciverActorNamePropIdx;
		
		private string displayName;
		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value;}
		}

		private bool isGuest;
		public bool IsGuest
		{
			get { return isGuest; }
		}

		/// <summary>
		/// Positions in Schemas sorted by ascending ViewByOrder, followed by -1 in every unused
		/// slot of the 100.
		/// </summary>
		private int[] schemasViewByOrder;

		public int[] SchemasViewByOrder
		{
			get { return schemasViewByOrder; }
		}

		/// <summary>
		/// With a null peer it returns early, leaving Schemas and the view-by array null. Schema
		/// and property IDs are matched case-sensitively here, unlike GetESchemaIdx.
		/// </summary>
		public EPeer(Peer peer, string displayName, bool isGuest) 
		{
			Peer = peer;
			this.displayName = displayName;
			this.isGuest = isGuest;
			
			if(peer == null)
				return;
			
			Schemas = new ArrayList();
			schemasViewByOrder = new int[100];

			ESchema eSchema;
			string id;
			int i;

			LansaRel.Core.Enumerator e = peer.Schemas.Enum();
			while(e.MoveNext()) 
			{
				Schema schema = (Schema)e.Current;
				id = schema.ID;
				if(schema.Enable) 
				{
					// Schemas.Count is read before Add, so the index given to the ESchema equals
					// its final position.
					eSchema = new ESchema(this, schema, Schemas.Count);
					switch(id) 
					{
						case "File":
							FILESchemaIdx = Schemas.Count;
							for(i = 0; i < eSchema.Properties.Count; i++) 
							{
								switch(((Schema.PropSpec)eSchema.Properties[i]).ID) 
								{
									case "Name": 
										FILENamePropIdx = i;
										break; 
									case "Extension": 
										FILEExtensionIdx = i;
										break; 
									case "Size": 
										FILESizePropIdx = i;
										break; 
									case "CreationTime": 
										FILECreationTimePropIdx = i;
										break; 
									case "LastWriteTime": 
										FILELastWriteTimePropIdx = i;
										break; 
									case "LastAccessTime": 
										FILELastAccessTimePropIdx = i;
										break; 
								}
							}
							break;
						case "EDMS":
							EDMSSchemaIdx = Schemas.Count;
							for(i = 0; i < eSchema.Properties.Count; i++) 
							{
								switch(((Schema.PropSpec)eSchema.Properties[i]).ID) 
								{
									case "Status": 
										EDMSStatusPropIdx = i;
										break; 
									case "Deleted": 
										EDMSDeletedPropIdx = i;
										break; 
									case "VersionCount": 
										EDMSVersionCountPropIdx = i;
										break; 
									case "Path": 
										EDMSPathPropIdx = i;
										break; 
									case "Template": 
										EDMSTemplatePropIdx = i;
										break; 
									case "LastVersion": 
										EDMSLastVersionPropIdx = i;
										break; 
									case "LastEditedBy": 
										EDMSLastEditedByPropIdx = i;
										break;
									case "ExpiryDate":
										EDMSExpiryDatePropIdx = i;
										break;
									case "AccessLevel":
										EDMSAccessLevelPropIdx = i;
										break;
								}
							}
							break;
						case "Activity":
							ActSchemaIdx = Schemas.Count;
							for(i = 0; i < eSchema.Properties.Count; i++) 
							{
								switch(((Schema.PropSpec)eSchema.Properties[i]).ID) 
								{
									case "DocName": 
										ActNamePropIdx = i;
										break; 
									case "DocExtension": 
										ActExtensionPropIdx = i;
										break; 
									case "DocSize": 
										ActSizePropIdx = i;
										break; 
									case "DocVersion": 
										ActVersionPropIdx = i;
										break; 
									case "ReciverPeerName": 
										ActReciverPeerNamePropIdx = i;
										break; 
									case "SourcePeerName": 
										ActSourcePeerNamePropIdx = i;
										break; 
									case "ActTime": 
										ActActTimePropIdx = i;
										break; 
									case "Comment": 
										ActCommentPropIdx = i;
										break; 
									case "ActorName": 
										ActActorNamePropIdx = i;
										break; 
									case "ReciverActorName": 
										ActReciverActorNamePropIdx = i;
										break; 
								}
							}
							break;
					}
					Schemas.Add(eSchema);					
				}				
			}

			// The order can only be computed once every schema has been added, and events are
			// hooked only after the object is fully set up.
			SetSchemasViewbyOrder();
			EPeers.SetPeerEvent(peer);
		}

		public void RefreshSchemasViewbyOrder() 
		{
			SetSchemasViewbyOrder();
		}

		/// <summary>
		/// Collects (ViewByOrder, position) pairs for enabled schemas with an order other than -1,
		/// then sorts the first n keys and carries the positions along. Example: positions 0, 1 and
		/// 2 with orders 5, -1 and 2 give keys [5,2] and positions [0,2]; after sorting the result
		/// is [2,0,-1,...].
		/// </summary>
		private void SetSchemasViewbyOrder() 
		{
			int i, j = 0, n = 0;

			int[] sortKeys = new int[100];
			int[] schemasOrder = new int[100];
			for(i = 0; i < 100; i++) 
			{
				schemasViewByOrder[i] = -1;
				sortKeys[i] = schemasOrder[i] = int.MaxValue;
			}

			foreach(ESchema eSchema in Schemas) 
			{
				if(eSchema.Enable && eSchema.Schema.ViewByOrder !=-1) 
				{
					sortKeys[n] = eSchema.Schema.ViewByOrder;
					schemasOrder[n++] = j;
				}
				// j counts every entry in Schemas, including skipped ones, so it stays the real
				// position.
				j++;
			}
			Array.Sort(sortKeys, schemasOrder, 0, n);
			for(i = 0; i < n; i++) 
			{
				schemasViewByOrder[i] = schemasOrder[i];
			}
		}

		/// <summary>
		/// Returns 259 minus the storage path length, the digit count of docId and 10, and also
		/// minus the extension length when the shell display name differs from docName. Example: a
		/// path of 20 characters and docId 1234 give 34; a differing display name with ".docx" adds
		/// 5, so the result is 220.
		/// </summary>
		internal int GetDocNameMaxLength(int docId, string docName) 
		{
			int indx = Peer.Config.FileStoragePath.Length 
				+ docId.ToString().Length 
				+ 10;
			Shell.SHFILEINFO shfi = new Shell.SHFILEINFO();
			
			// USEFILEATTRIBUTES makes the shell answer from the name and attributes alone, so
			// docName need not exist on disk.
			Shell.API.SHGetFileInfo(docName, (int)Shell.FILE_ATTRIBUTE.NORMAL, ref shfi, 
				Marshal.SizeOf(shfi.GetType()),
				Shell.SHGetFileInfoConstants.USEFILEATTRIBUTES |
				Shell.SHGetFileInfoConstants.DISPLAYNAME);			
			// The names differ, for example, when the shell's display name leaves the extension
			// out.
			if(shfi.szDisplayName != docName) 
			{
				indx += Path.GetExtension(docName).Length;
			}
			return 259 - indx;
		}

		/// <summary>
		/// Any exception from the privilege check is treated as lacking the privilege.
		/// </summary>
		public bool HasPrivilage(ePrivilege prvg) 
		{
			try 
			{
				return Peer.Actor.CheckPrivilege(prvg);
			} 
			catch(Exception) 
			{
			}
			return false;
		}
		public string GetAccessLevel(int accessLevel) 
		{
			// An unknown level gives null.
			AccessLevel accLevelSpec = Peer.AccessLevels.Get(accessLevel);
			if(accLevelSpec != null) 
			{
				return accLevelSpec.Name;
			}
			return null;
		}

		public int GetAccessLevel(string accessLevel) 
		{
			// An unknown name gives level 0.
			AccessLevel accLevelSpec = Peer.AccessLevels.Get(accessLevel);
			if(accLevelSpec != null) 
			{
				return accLevelSpec.Level;
			}
			return 0;
		}

		/// <summary>
		/// The old index and ESchema are captured before anything changes, because they are
		/// compared with the rebuilt schema later. A change to Common re-sorts the properties of
		/// every other schema. A now-disabled schema is removed, and an unknown one is handed to
		/// AddESchema, which ignores it if disabled.
		/// </summary>
		public void UpdateESchema(SchemaUpdatedEventArgs e) 
		{
			int idx = GetESchemaIdx(e.schemaId);
			ESchema lESchema = GetESchema(e.schemaId);
			if(e.schemaId == "Common") 
			{
				foreach(ESchema es in Schemas) 
				{
					if(es.ID != "Common") 
					{
						es.RefreshPropertiesViewbyOrder();
					}
				}
			}
			Schema lSchema = Peer.Schemas.GetEx(e.schemaId);
			if(!lSchema.Enable && idx != -1) 
			{
				RemoveESchema(new SchemaRemovedEventArgs(e.schemaId, e.Reserved));
				return;
			}
			if(idx == -1) 
			{
				AddESchema(new SchemaAddedEventArgs(e.schemaId, e.Reserved), false);
				return;
			}

			if(!lSchema.Enable)
				return;

			// The rebuilt ESchema takes the same position, so no other index shifts.
			ESchema newESchema = new ESchema(this, lSchema, idx);
			this.Schemas[idx] = newESchema;

			if(lESchema.Type == eSchemaType.Business && 
				lESchema.Label != ((ESchema)this.Schemas[idx]).Label) 
			{
				UpdateSchemaLabel(FoldersInfo.Root, EPeers.GetPeer(displayName), e.schemaId);
			}
			
			if(lESchema.ViewByOrder != newESchema.ViewByOrder) {
				RefreshSchemasViewbyOrder();
			}
			
			UpdateFoldersInfo(FoldersInfo.Root, EPeers.GetPeer(displayName), lESchema, newESchema); 

			// The block is freed right after NOTIFY_VIEWS, so it is only valid during that call.
			IntPtr svcChInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(SchemaUpdateInfo)));

			Marshal.StructureToPtr(new SchemaUpdateInfo(displayName, 
				e.schemaId, SchemaUpdateInfo.UpdateType.Update), svcChInfo, false);

			ShellFolder.NOTIFY_VIEWS(IntPtr.Zero,					
				LansaRel.Win32.Shell.SHCNE.UPDATEDIR, 
				svcChInfo, IntPtr.Zero);
			Marshal.FreeCoTaskMem(svcChInfo);
		}
		
		/// <summary>
		/// Recursively visits the folder tree and stops at folders that can be grouped but belong
		/// to another peer or are not grouped. It returns whether this folder had its grouping
		/// changed. Children are visited only when it did not, and their results are not used.
		/// </summary>
		public bool UpdateFoldersInfo(FolderInfo fInfo, int peerIdx, ESchema oldESchema, ESchema newESchema) 
		{
			if(fInfo == null || 
				(fInfo.IsViewByAble && 
				(fInfo.PeerIdx != peerIdx || !fInfo.IsViewedBy)))
				return false;

			bool updateInfo = false;

			// Grouping by the new schema ends when the schema is gone or disabled, or when it has
			// type None and no view-by order.
			bool disableViewBy = (newESchema == null || !newESchema.Enable || 
				(newESchema.Type == eSchemaType.None && newESchema.ViewByOrder == -1));

			bool viewedByOld = oldESchema != null && fInfo.ViewBySchemaIdx == oldESchema.Index;

			// On removal, oldESchema must be non-null. Stored indexes above the removed one drop
			// by one to match Schemas.RemoveAt. Example: removing position 2 turns a stored 4 into
			// 3.
			if(newESchema == null || !newESchema.Enable) 
			{
				if(fInfo.ViewBySchemaIdx > oldESchema.Index) 
				{
					fInfo.ViewBySchemaIdx--;
				}
				if(fInfo.BirthViewBySchemaIdx > oldESchema.Index) 
				{
					fInfo.BirthViewBySchemaIdx--;
				}
			}

			if(viewedByOld) 
			{
				if(disableViewBy)
				{
					updateInfo = true;
				}
				
				else 
				{				
					// The grouped property is found in the new schema by its ID, because its
					// position may have moved.
					Schema.PropSpec oProp = (Schema.PropSpec)oldESchema.Properties[fInfo.ViewByPropIdx];
					Schema.PropSpec nProp = newESchema.Schema.GetProp(oProp.ID);

					int oPropIdx = fInfo.ViewByPropIdx;
					int nPropIdx = newESchema.GetPropIdx(oProp.ID);
					
					if(nProp.ID == null || nProp.ViewByOrder == -1) 
					{
						updateInfo = true;
					} 						
					else if(oPropIdx != nPropIdx)  
					{
						fInfo.ViewByPropIdx = nPropIdx;
					}
				}				
			} 
			else if(fInfo.IsViewedBy) 
			{
				// A Common change only matters to folders grouped by a property that has a common
				// assignment.
				if(oldESchema != null && oldESchema.ID == "Common" || 
					newESchema != null && newESchema.ID == "Common") 
				{						
					ESchema tESchema = (ESchema)this.Schemas[fInfo.ViewBySchemaIdx];
					if(Peer.Schemas.Common.FindAssignedCommon(tESchema.ID, ((Schema.PropSpec)tESchema.Properties[fInfo.ViewByPropIdx]).ID) != null)
						updateInfo = true;
				}
			}
			if(updateInfo) 
			{						
				if(fInfo.Flag == FolderFlag.VirtualFolder || 
					fInfo.Flag == FolderFlag.GhostFolder) 
				{
					// Virtual and ghost folders take the parent's next grouping choice. The parent
					// gets the folder's RealName when it groups by document type.
					ViewByItem item = FoldersInfo.FindNextViewByItem(fInfo.Parent, fInfo.Parent.IsViewedByDocType?fInfo.RealName:null);
					fInfo.SetViewBy(item.SchemaIdx, item.PropIdx);
				} 
				else 
				{
					fInfo.UpdateViewByInfo();
				}
	
				// The full PIDL is used to refresh the shell folder and is released after use.
				IntPtr pidlFull = ShellFolder.GetPidlFromFolderInfo(fInfo);
				if(pidlFull != IntPtr.Zero)
				{
					ShellFolder.UPDATE_DIR(pidlFull, fInfo, true);
					PIDLManager.Delete(pidlFull);
				}
			} 
			else 
			{ 
				foreach(FolderInfo cFInfo in fInfo.Childs) 
				{
					UpdateFoldersInfo(cFInfo, peerIdx, oldESchema, newESchema);
				}
			}
			return updateInfo;
		}
		
		/// <summary>
		/// Renames folders that sit under a document-type parent and whose RealName matches
		/// schemaID, giving them the schema's current label. Folders of other peers that can be
		/// grouped are skipped. Only folders with IsUpdate are descended into, and a renamed
		/// folder's children are not visited.
		/// </summary>
		private void UpdateSchemaLabel(FolderInfo fInfo, int peerIdx, string schemaID) 
		{
			if(fInfo == null || (fInfo.PeerIdx != peerIdx && fInfo.IsViewByAble)) 
			{
				return;
			}
			if(fInfo.Parent != null && fInfo.Parent.IsViewedByDocType && 
				fInfo.RealName == schemaID) 
			{
				IntPtr pidlFull = ShellFolder.GetPidlFromFolderInfo(fInfo);
				IntPtr parentPidlFull = PIDLManager.GetParentID(pidlFull);
				
				// One folder PIDL is built before Name changes and one after, giving the old and
				// new forms for the rename notices. All five PIDLs are deleted afterwards.
				IntPtr pidlFolder = PIDLManager.CreateFolderPidl(fInfo);
				fInfo.Name = GetESchema(schemaID).Label;
				IntPtr pidlFolderEx = PIDLManager.CreateFolderPidl(fInfo);
				
				IntPtr pidlFullEx = PIDLManager.Concatinate(parentPidlFull, pidlFolderEx);

				ShellFolder.NOTIFY_VIEWS(parentPidlFull, 
					LansaRel.Win32.Shell.SHCNE.RENAMEFOLDER, 
					pidlFolder, pidlFolderEx);
				Shell.API.SHChangeNotify((int)Shell.SHCNE.RENAMEFOLDER, 
					(uint)Shell.SHCNF.FLUSH, 
					pidlFull, 
					pidlFullEx);

				PIDLManager.Delete(pidlFull);
				PIDLManager.Delete(parentPidlFull);
				PIDLManager.Delete(pidlFolder);
				PIDLManager.Delete(pidlFolderEx);
				PIDLManager.Delete(pidlFullEx);
			} 
			else
			if(fInfo.IsUpdate) { 
			
				foreach(FolderInfo cFInfo in fInfo.Childs) 
				{
					UpdateSchemaLabel(cFInfo, peerIdx, schemaID);
				}
			}
		}
		
		/// <summary>
		/// An unknown ID does nothing.
		/// </summary>
		public void  RemoveESchema(SchemaRemovedEventArgs e) 
		{
			int idx = GetESchemaIdx(e.schemaId);
			if(idx != -1) 
			{
				int i;
				for(i = 0; SchemasViewByOrder[i] != -1 && 
					SchemasViewByOrder[i] != idx; i++);

				ESchema eSchema = (ESchema)Schemas[idx];
				Schemas.RemoveAt(idx);
				// Later schemas shift down by one, and so do the three tracked schema positions,
				// keeping every stored index equal to its list position.
				foreach (ESchema es in Schemas) 
				{
					if (es.Index > idx)
					es.Index--;
				}

				if (FILESchemaIdx > idx)
					FILESchemaIdx--;
				if (EDMSSchemaIdx > idx)
					EDMSSchemaIdx--;
				if (ActSchemaIdx > idx)
					ActSchemaIdx--;

				RefreshSchemasViewbyOrder();

				// Passing null as the new schema makes every folder grouped by the removed schema
				// regroup, and shifts higher indexes throughout the tree.
				UpdateFoldersInfo(FoldersInfo.Root, EPeers.GetPeer(displayName), eSchema, null); 

				IntPtr svcChInfo = Marshal.AllocCoTaskMem(
					Marshal.SizeOf(typeof(SchemaUpdateInfo)));

				Marshal.StructureToPtr(
					new SchemaUpdateInfo(displayName, 
					e.schemaId, 
					SchemaUpdateInfo.UpdateType.Remove), 
					svcChInfo, false);

				ShellFolder.NOTIFY_VIEWS(IntPtr.Zero,
					LansaRel.Win32.Shell.SHCNE.UPDATEDIR, 
					svcChInfo, 
					IntPtr.Zero);
				Marshal.FreeCoTaskMem(svcChInfo);
			}		
			
		}

		/// <summary>
		/// Used for newly created schemas; UpdateESchema uses the private overload with isNew
		/// false, which reads the schema with Get instead of GetEx.
		/// </summary>
		public void AddESchema(SchemaAddedEventArgs e) 
		{
			AddESchema(e, true);			
		}

		private void AddESchema(SchemaAddedEventArgs e, bool isNew) 
		{	
			Schema schema = (isNew) ? Peer.Schemas.GetEx(e.schemaId) : Peer.Schemas.Get(e.schemaId);
			if(schema.Enable) 
			{
				ESchema eSchema = new ESchema(this, schema, Schemas.Count);
				// Appending at the end shifts no existing index. A disabled schema is ignored and
				// no notice is sent.
				Schemas.Add(eSchema);

				if(schema.ViewByOrder != -1) 
				{
					RefreshSchemasViewbyOrder();
				}

				// Only a new Common schema can change existing groupings, through common-assigned
				// properties.
				if(e.schemaId == "Common") 
				{
					UpdateFoldersInfo(FoldersInfo.Root, EPeers.GetPeer(displayName), null, eSchema);
				}

				IntPtr svcChInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(SchemaUpdateInfo)));

				Marshal.StructureToPtr(new SchemaUpdateInfo(displayName, 
					e.schemaId, SchemaUpdateInfo.UpdateType.Add), 
					svcChInfo, false);

				ShellFolder.NOTIFY_VIEWS(IntPtr.Zero,					
					LansaRel.Win32.Shell.SHCNE.UPDATEDIR, 
					svcChInfo, IntPtr.Zero);
				Marshal.FreeCoTaskMem(svcChInfo);
			}
		}
	
		/// <summary>
		/// Matches IDs ignoring case and returns the list position, or -1 when no schema matches.
		/// </summary>
		public int GetESchemaIdx(string schemaID) 
		{
			int i = 0;
			foreach(ESchema eSchema in Schemas) 
			{
				if(string.Compare(eSchema.ID, schemaID, true) == 0) {
					return i;
				}
				i++;
			}
			return -1;
		}

		/// <summary>
		/// Returns the first match by label, ignoring case, or null.
		/// </summary>
		public ESchema GetESchemaByLabel(string label) 
		{
			foreach(ESchema eSchema in Schemas) 
			{
				if(String.Compare(eSchema.Label, label, true) == 0)
					return eSchema;
			}
			return null;
		}

		public ESchema GetESchemaByUrn(string urn) 
		{
			foreach(ESchema eSchema in Schemas) 
			{
				if(String.Compare(eSchema.Urn, urn, true) == 0)
					return eSchema;
			}
			return null;
		}

		/// <summary>
		/// Same case-insensitive ID match as GetESchemaIdx, but it returns the ESchema or null.
		/// </summary>
		public ESchema GetESchema(string schemaID) 
		{
			foreach(ESchema eSchema in Schemas) 
			{
				if(string.Compare(eSchema.ID, schemaID, true) == 0) 
				{
					return eSchema;
				}
			}
			return null;
		}
	}
}
