/*
 * Models one node of the explorer folder tree, linked to its Parent and Childs. It tracks the
 * schema/property pair (ViewBySchemaIdx, ViewByPropIdx; -1 means none) by which the folder's
 * contents are grouped. The constructor attaches the node to its parent, resolves the peer, takes
 * the view-by from vbItem, the root default or the remembered folder setting, and creates its view
 * settings. SetViewBy and ToggleViewBy change the grouping and keep the previous pair in the Old
 * fields, which also invalidate the cached FullyQualifiedPath. The capability properties derive
 * their answers from Flag, RootFlag, the current pair and the peer's schemas.
 */
namespace LansaRel.Explorer
{
	using System;
	using System.Collections;
	using LansaRel.Core;
	using static LansaRel.Core.Schema;
	using LansaRel.Util;

	public class FolderInfo
	{
		public string Name;
		public int Flag;
		public int ViewBySchemaIdx;
		/// <summary>
		/// The Old pair is the previous view-by, which ToggleViewBy restores; when it differs from
		/// the current pair, FullyQualifiedPath rebuilds its cache.
		/// </summary>
		public int OldViewBySchemaIdx = -1;
		public int ViewByPropIdx;
		public int OldViewByPropIdx = -1;
		public bool IsUpdate;
		public int PeerIdx;
		/// <summary>
		/// Holds the schema index when the folder was created under a parent grouped by document
		/// type, and -1 otherwise.
		/// </summary>
		public int BirthViewBySchemaIdx = -1;
		public FolderInfo Parent;
		public ArrayList Childs;
		public long DocsSize;
		public int DocsCount;
		public int AllDocsCount = -1;
		public bool IsContainNullFile;
		public FolderViewSettings Settings;
		public FolderViewSettings SubSettings;
		private string fullyQualifiedPath;
		public int GhostFolderState = -1;

		/// <summary>
		/// ViewBySchemaIdx of a folder that is not viewed by any property.
		/// </summary>
		public const int InvalidViewBy = -1;

		public string RealName
		{
			get
			{
				// Under a doc-type-grouped parent, Name holds the schema label, so the schema ID
				// is returned instead; under an access-level-grouped parent, the peer's access
				// level for Name is returned.
				if(Parent != null && Flag == FolderFlag.PRIVATE_SPACE_SEARCH_RESULTS)
				{
					EPeer ePeer = EPeers.GetPeer(PeerIdx);
					if(Parent.IsViewedByDocType && BirthViewBySchemaIdx != -1)
						return ((ESchema)ePeer.Schemas[BirthViewBySchemaIdx]).ID;
					else if(Parent.IsViewedByAccessLevel)
						return ePeer.GetAccessLevel(Name).ToString();
				}
				return Name;
			}
		}

		private int rootFlag = -1;
		public int RootFlag
		{
			get
			{
				// Computed on first use and cached: it walks up while FolderFlag.IsFolder holds
				// and takes the first non-folder ancestor's flag.
				if(rootFlag == -1)
				{
					FolderInfo fi = this;
					while(FolderFlag.IsFolder(fi.Flag))
						fi = fi.Parent;
					// fi is root
					rootFlag = fi.Flag;
				}
				return rootFlag;
			}
		}

		public string StaticPath
		{
			get
			{
				string path = "";
				FolderInfo fi = this;
				// Collects only PRIVATE_SPACE_STATICS ancestors up to ROOT. A statics folder "A"
				// under a statics folder "B" gives "B\A\".
				while(fi.Flag != FolderFlag.ROOT)
				{
					if(fi.Flag == FolderFlag.PRIVATE_SPACE_STATICS)
						path = path.Insert(0, fi.Name.TrimEnd('\r') + @"\");
					fi = fi.Parent;
				}
				return path;
			}
		}

		public string FullyQualifiedPath
		{
			get
			{
				try
				{
					// Rebuilt when there is no cache or the current view-by pair differs from the
					// Old pair.
					if(fullyQualifiedPath == null || OldViewBySchemaIdx != ViewBySchemaIdx || OldViewByPropIdx != ViewByPropIdx)
					{
						fullyQualifiedPath = "";
						string path = "";
						FolderInfo fi = this;
						// A peer-space folder with no resolved peer yields just
						// "Name\tRootFlag\n".
						if(fi.PeerIdx == -1 && FolderFlag.IsPeerSpaceNoDocumentSpace(fi.Flag))
						{
							fullyQualifiedPath = fi.Name + '\t' + RootFlag + '\n';
							return fullyQualifiedPath;
						}
						EPeer peer = EPeers.GetPeer(PeerIdx);

						while(fi.Flag != FolderFlag.ROOT && fi.Flag != FolderFlag.PUBLIC_SPACE_DRAFTS)
						{
							string viewBySchemaID = fi.ViewBySchemaIdx == -1 ? "" : ((ESchema)peer.Schemas[fi.ViewBySchemaIdx]).ID;
							string viewByPropID = fi.ViewBySchemaIdx == -1 || fi.ViewByPropIdx == -1 ? "" : ((PropSpec)((ESchema)peer.Schemas[fi.ViewBySchemaIdx]).Properties[fi.ViewByPropIdx]).ID;
							// Each line holds one ancestor's view-by schema ID and property ID and
							// the name of its child on the path. For a folder X under P, the lines
							// read "\nPschema\tPprop\tX" followed by "\nXschema\tXprop\t". The
							// walk stops at ROOT or PUBLIC_SPACE_DRAFTS.
							fullyQualifiedPath = '\n' + viewBySchemaID + '\t' + viewByPropID + '\t' + path + fullyQualifiedPath;
							path = fi.Name;
							fi = fi.Parent;
						}
						this.fullyQualifiedPath = peer.DisplayName + '\t' + RootFlag + fullyQualifiedPath;
					}
				}
				catch
				{
				}
				// On any exception, whatever value was built so far is returned.
				return fullyQualifiedPath;
			}
		}

		public FolderInfo(FolderInfo parent, string name, int flag, ViewByItem vbItem) : this(parent, name, flag, vbItem, 0)
		{
		}

		public FolderInfo(FolderInfo parent, string name, int flag, ViewByItem vbItem, int docsCount)
		{
			Parent = parent;
			Name = name;
			Flag = flag;
			DocsCount = docsCount;
			if(parent != null)
			{
				PeerIdx = parent.PeerIdx;
				// Requires parent.Childs to exist already; the parent's own constructor creates
				// it.
				parent.Childs.Add(this);
				// Under a doc-type-grouped parent, a name that matches a schema is shown as that
				// schema's label, and the schema index is recorded for RealName.
				if(flag != FolderFlag.PRIVATE_SPACE_STATICS && parent.IsViewedByDocType)
				{
					EPeer ePeer = EPeers.GetPeer(parent.PeerIdx);
					ESchema eSchema = ePeer.GetESchema(name);
					if(eSchema != null)
					{
						Name = eSchema.Label;
						BirthViewBySchemaIdx = eSchema.Index;
					}
				}
			}

			// PeerIdx must be resolved before UpdateViewByInfo and GetSavedViewBy look up the
			// peer.
			UpdatePeer(false);
			ViewBySchemaIdx = vbItem.SchemaIdx;
			ViewByPropIdx = vbItem.PropIdx;
			// With StopAutoViewByMinReached set, a search-results folder holding fewer than
			// AutoViewByMinDocuments documents starts ungrouped.
			if(flag == FolderFlag.PRIVATE_SPACE_SEARCH_RESULTS && Options.Get(eOption.StopAutoViewByMinReached) && DocsCount < Options.get(eOption.AutoViewByMinDocuments))
				ViewBySchemaIdx = ViewByPropIdx = -1;

			Childs = new ArrayList();

			// Settings must exist before GetSavedViewBy reads ViewBySchemaProp below.
			Settings = new FolderViewSettings(this);
			if(FolderFlag.IsHistoryAble(flag))
				SubSettings = new FolderViewSettings(this, false);

			// View-by-able roots take the peer's default, then any saved setting; other folders
			// can only be overridden by a saved setting.
			if(!UpdateViewByInfo())
				GetSavedViewBy();
		}

		internal void UpdatePeer(bool forceGet)
		{
			// Applies to view-by-able roots other than PRIVATE_SPACE, or to
			// GhostAppSchemaWithEDMS. Peer-space and ghost folders use their own Name as the peer
			// name; the rest use the default peer.
			if(FolderFlag.IsViewByAbleRoot(Flag) && Flag != FolderFlag.PRIVATE_SPACE || Flag == FolderFlag.GhostAppSchemaWithEDMS)
			{
				string peerName = FolderFlag.IsPeerSpaceNoDocumentSpace(Flag) || Flag == FolderFlag.GhostAppSchemaWithEDMS ? Name : EPeers.DefaultPeerName;
				PeerIdx = EPeers.FindPeer(peerName);
				if(PeerIdx == -1)
				{
					// Without forceGet an unknown peer leaves PeerIdx at -1; with it,
					// EPeers.GetPeer is asked to provide one.
					if(forceGet)
						PeerIdx = EPeers.GetPeer(peerName, true);
				}
			}
		}

		public bool UpdateViewByInfo()
		{
			if(FolderFlag.IsViewByAbleRoot(Flag) && PeerIdx != -1)
			{
				EPeer ePeer = EPeers.GetPeer(PeerIdx);
				// Takes the first schema in view-by order and that schema's first property. If no
				// property is found, it falls back to the FILE schema's extension property, which
				// is grouping by document type.
				int SchemaIdx = ePeer.SchemasViewByOrder[0];
				int PropIdx = SchemaIdx == -1 ? -1 : ((ESchema)ePeer.Schemas[SchemaIdx]).PropertiesViewbyOrder[0];
				ViewByItem vbi = PropIdx == -1 ? new ViewByItem(ePeer.FILESchemaIdx, ePeer.FILEExtensionIdx) : new ViewByItem(SchemaIdx, PropIdx);
				fullyQualifiedPath = null;
				// Setting the Old pair equal to the new one, together with the nulled cache, makes
				// FullyQualifiedPath rebuild once and then stay cached.
				OldViewBySchemaIdx = ViewBySchemaIdx = vbi.SchemaIdx;
				OldViewByPropIdx = ViewByPropIdx = vbi.PropIdx;
				GetSavedViewBy();
				return true;
			}
			return false;
		}

		private bool GetSavedViewBy()
		{
			if(Global.ShellSetting.RememberFolderViewSetting)
			{
				string schemaProp = Settings.ViewBySchemaProp;
				if(schemaProp != null && schemaProp != "")
				{
					try
					{
						int schemaIdx = -1;
						int propIdx = -1;
						// ":" is the stored form for "explicitly not grouped" and yields -1/-1 and
						// true; otherwise the format is "schemaID:propID".
						if(schemaProp != ":")
						{
							EPeer peer = EPeers.GetPeer(PeerIdx);
							string[] schemaProps = schemaProp.Split(':');
							schemaIdx = peer.GetESchemaIdx(schemaProps[0]);
							propIdx = ((ESchema)peer.Schemas[schemaIdx]).GetPropIdx(schemaProps[1]);
							ESchema eSchema = (ESchema)peer.Schemas[schemaIdx];
							PropSpec prSpec = (PropSpec)eSchema.Properties[propIdx];
							// A saved pair is rejected if the property has no view-by order, or
							// the schema is of type None with no view-by order.
							if(prSpec.ViewByOrder == -1)
								return false;
							else if(eSchema.Type == eSchemaType.None && eSchema.ViewByOrder == -1)
								return false;
						}
						ViewBySchemaIdx = schemaIdx;
						ViewByPropIdx = propIdx;
						return true;
					}
					catch
					{
						// Unknown IDs or indices throw here and count as "no usable saved
						// setting".
						return false;
					}
				}
			}
			return false;
		}

		public void SetViewBy(int viewBySchemaIdx, int viewByPropIdx)
		{
			OldViewBySchemaIdx = ViewBySchemaIdx;
			OldViewByPropIdx = ViewByPropIdx;
			ViewBySchemaIdx = viewBySchemaIdx;
			ViewByPropIdx = viewByPropIdx;
			if(Global.ShellSetting.RememberFolderViewSetting)
			{
				// Persists the new pair as "schemaID:propID", or ":" when the folder is now
				// ungrouped.
				string schemaProp = ":";
				if(IsViewedBy)
				{
					EPeer peer = EPeers.GetPeer(PeerIdx);
					ESchema eSchema = (ESchema)peer.Schemas[ViewBySchemaIdx];
					schemaProp = eSchema.ID + ':' + ((PropSpec)eSchema.Properties[ViewByPropIdx]).ID;
				}
				Settings.ViewBySchemaProp = schemaProp;
				Settings.SaveViewBySchemaProp();
			}
		}

		public bool ToggleViewBy()
		{
			bool viewBy = IsViewedBy;
			if(IsViewByAble)
			{                
				if(viewBy)
				{
					SetViewBy(-1, -1);
				}
				else
				{
					// Turning grouping on tries, in order: the previous pair, the root default,
					// the saved setting, and finally the next item chosen by
					// FoldersInfo.FindNextViewByItem.
					if(OldViewBySchemaIdx != -1 && OldViewByPropIdx != -1)
					{
						SetViewBy(OldViewBySchemaIdx, OldViewByPropIdx);
					}
					else if(!UpdateViewByInfo())
					{
						if(!(GetSavedViewBy() && IsViewedBy))
						{
							ViewByItem vbi = FoldersInfo.FindNextViewByItem(this.Parent, this.Parent.IsViewedByDocType ? this.RealName : null);
							SetViewBy(vbi.SchemaIdx, vbi.PropIdx);
						}
					}
				}
			}
			// Returns true only when the grouped/ungrouped state actually changed.
			return !(viewBy == IsViewedBy);
		}

		#region Folder flag properties
		public bool IsAddAble
		{
			get
			{
				return FolderFlag.IsAddAbleRoot(RootFlag);
			}
		}

		public bool IsStaticContainAble
		{
			get
			{
				return (FolderFlag.IsViewByAbleRoot(Flag) && !IsViewedBy || Flag == FolderFlag.PRIVATE_SPACE_STATICS);
			}
		}
	
		public bool IsSearchAble
		{
			get
			{
				return FolderFlag.IsSearchAble(Flag);
			}
		}

		public bool IsViewByAble
		{
			get
			{
				return FolderFlag.IsViewByAble(Flag);
			}
		}

		public bool IsViewedBy
		{
			get
			{
				// A folder counts as grouped only when both indices are set; a schema without a
				// property does not count.
				return ViewBySchemaIdx != -1 && ViewByPropIdx != -1;
			}
		}

		public bool IsShowHideAble
		{
			get
			{
				return FolderFlag.IsViewByAbleRoot(Flag) || Flag == FolderFlag.PRIVATE_SPACE_STATICS || (Flag == FolderFlag.PRIVATE_SPACE_SEARCH_RESULTS && IsViewedBy);
			}
		}

		public bool IsGhostAble
		{
			get
			{
				return (FolderFlag.IsViewByAble(Flag) && RootFlag != FolderFlag.META_SPACE && IsViewedBy && !IsViewedByDocType && !IsViewedByAccessLevel);
			}
		}

		public bool IsViewByBarAble
		{
			get
			{
				return FolderFlag.IsViewByAbleRoot(RootFlag);
			}
		}

		public bool IsPublishContainAble
		{
			get
			{
				return Flag == FolderFlag.PUBLIC_SPACE_LINKS || (Flag == FolderFlag.PUBLIC_SPACE_PROFILES && EPeers.DefaultPeer.HasPrivilage(ePrivilege.publish_profile));
			}
		}
		#endregion

		#region View by pairs info.
		public bool IsViewedByDocType
		{
			get
			{
				EPeer ePeer = EPeers.GetPeer(PeerIdx);
				// Grouping by the FILE schema's extension property is what this code treats as
				// grouping by document type.
				return (ViewBySchemaIdx == ePeer.FILESchemaIdx && ViewByPropIdx == ePeer.FILEExtensionIdx);
			}
		}

		public bool IsViewedByAccessLevel
		{
			get
			{
				EPeer ePeer = EPeers.GetPeer(PeerIdx);
				return (ViewBySchemaIdx == ePeer.EDMSSchemaIdx && ViewByPropIdx == ePeer.EDMSAccessLevelPropIdx);
			}
		}
		#endregion
	}
}
