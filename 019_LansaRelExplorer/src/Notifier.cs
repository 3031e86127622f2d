/*
 * Refreshes open shell views or peer schemas on a background thread after a change. Each
 * constructor stores its inputs and starts a thread at once. The folder-flags form runs
 * UPDATE_VIEWS, which loads the affected document under a lock on Global.ViewList and dispatches
 * to DoCreate, DoDelete or DoUpdate. The peer-and-event form runs UPDATE_SCHEMAS, which adds,
 * removes or updates a schema under a lock on the peer. The doc and pidlFolder fields are shared
 * state across the Do methods for a single notification.
 */
using System;
using System.Threading;
using LansaRel.Core;
using LansaRel.Util;
using LansaRel.Win32.Shell;
using LansaRel.Events;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Extra data sent with a view notification. Its AccessLevel is compared with the peer actor's
	/// level before the document is loaded, and a missing instance counts as level 0.
	/// </summary>
	public class ReservedData
	{
		public int AccessLevel;

		public ReservedData(){}
	}

	class Notifier
	{
		private int[] foldersFlag;
		private SHCNE updateType;
		private PIDLDATA td;
		private ReservedData rd;

		EPeer ePeer;
		EventArgs e;

		private Document doc = null;
		private IntPtr pidlFolder = IntPtr.Zero;
        
		/// <summary>
		/// The result starts true and is narrowed only for CREATE, and for DELETE only when fInfo
		/// is non-null. A null doc, or any other notification, returns true. DoCreate and DoDelete
		/// here both pass null fInfo.
		/// </summary>
		public static bool IsNotificationValid( SHCNE notification, Document doc, FolderInfo fInfo, int folderFlag )
		{
            bool ret = true;
			if( doc != null )
			{
				if( notification == SHCNE.CREATE )
				{
                    // Each clause reads "if the folder is of this kind, the document must be in
                    // this state". For example, a Templates folder accepts only template
                    // documents.
                    ret &= !FolderFlag.IsAddAbleRoot( folderFlag ) || doc.Deleted == eDelete.NULL;
                    ret &= folderFlag != FolderFlag.Shredder || doc.Deleted == eDelete.Logical;
                    ret &= folderFlag != FolderFlag.Templates || doc.IsTemplate;
					string foldersAL = fInfo == null? null : FoldersInfo.GetAccessLevel( fInfo );
                    // A folder with no access level accepts any document. Otherwise the folder's
                    // level text must equal the document's level.
                    ret &= foldersAL == null || foldersAL == doc.AccessLevel.ToString();
                    ret &= !( doc.ExpiryDate < DateTime.Now );
				}
				else if( notification == SHCNE.DELETE && fInfo != null )
				{
					// These clauses allow removal only where the document no longer fits. For
					// example, a Shredder folder removes a document unless it is logically
					// deleted.
					ret &= !FolderFlag.IsPeerSpace( folderFlag ) || !( doc.Deleted == eDelete.NULL );
					ret &= folderFlag != FolderFlag.Shredder || !( doc.Deleted == eDelete.Logical );
					ret &= !( folderFlag == FolderFlag.Templates && doc.Deleted == eDelete.NULL && doc.IsTemplate == true );
					string foldersAL = FoldersInfo.GetAccessLevel( fInfo );
					// The |= lines force true when the access level differs or the document has
					// expired, whatever the clauses above decided.
					ret |= foldersAL != null && foldersAL != doc.AccessLevel.ToString();
					ret |= ( doc.ExpiryDate < DateTime.Now );
				}
			}
            return ret;
		}

		private void UPDATE_VIEWS()
		{	
			// Each notification runs on its own thread, so holding Global.ViewList serializes the
			// runs that reach this lock.
			lock( Global.ViewList )
			{
				try
				{
					// These are reset on each run so a document or pidl from an earlier run is not
					// reused.
					doc = null;
					pidlFolder = IntPtr.Zero;

					ePeer = EPeers.GetPeer( td.PeerIdx );

					if( updateType == SHCNE.CREATE || updateType == SHCNE.DELETE || updateType == SHCNE.ALLEVENTS )
					{
                        // Only the first flag decides whether the document is loaded at all.
                        if( FolderFlag.IsViewByAbleRoot( foldersFlag[0] ) )
						{
							try
							{
								// The document is fetched only when the notification's level does
								// not exceed the actor's. Otherwise doc stays null, and create and
								// delete only refresh the views.
								int dataAL = (rd == null ) ? 0 : rd.AccessLevel;
                                if ( dataAL <= ePeer.Peer.Actor.AccessLevel )
								{
									doc = ePeer.Peer.Documents.Get( td.DocId );
								}
							}
							catch{}
						}
					}

					if( updateType == SHCNE.CREATE )
					{
						DoCreate();
					}
					else if( updateType == SHCNE.DELETE )
					{
						DoDelete();
					}
					else if( updateType == SHCNE.UPDATEITEM )
					{
						DoUpdate();
					}
					else if( updateType == SHCNE.ALLEVENTS )
					{
						// ALLEVENTS replays update, delete and create in that order. updateType is
						// switched before each step because DoUpdate passes it to the views.
						// pidlFolder is cleared so one pass's pidl is not reused by the next.
						updateType = SHCNE.UPDATEITEM;
						DoUpdate();
						updateType = SHCNE.DELETE;
						pidlFolder = IntPtr.Zero;
						DoDelete();
						updateType = SHCNE.CREATE;
						pidlFolder = IntPtr.Zero;
						DoCreate();
					}
				}
				catch
				{
				}
			}
		}

        /// <summary>
        /// Adds the document to each viewable special folder in foldersFlag that accepts it,
        /// keeping the last added folder's pidl in pidlFolder.
        /// </summary>
        private void DoCreate()
        {
            if (doc != null)
            {
                foreach (int flag in foldersFlag)
                {
                    if (FolderFlag.IsViewByAbleRoot(flag) && IsNotificationValid(SHCNE.CREATE, doc, null, flag))
                    {
                        FolderInfo fInfo = FoldersInfo.GetSpecialFolder(flag, ePeer.DisplayName);
                        // A flag with no folder of its own (LocalSpace) finds the root, which is not re-read.
                        if (fInfo != null && fInfo.PeerIdx == td.PeerIdx && fInfo.Flag == flag)
                        {
                            pidlFolder = ShellFolder.AddDocumentFolder(fInfo, doc);
                        }
                    }
                }
            }
            // This runs even when doc is null, so the views still refresh.
            DoUpdate();
        }

        /// <summary>
        /// A view is told to update when its main root matches a flag and it belongs to the
        /// notifying peer, or when the flag is under the workspace. Tray handling runs once per
        /// view and flag, so with two open views and an Intray flag the rename notification is sent
        /// twice.
        /// </summary>
        private void DoUpdate()
		{
			IntPtr pidlRecycled, pidlCurrReading;
			FolderInfo nFInfo;

			for( int i = 0; i < Global.ViewList.Count; i++ )
			{
				ShellView view = (ShellView)Global.ViewList[i];

				foreach( int flag in foldersFlag )
				{
					if( view.sfFolder.MainRootFlag == flag )
					{
						if( view.fInfo.PeerIdx == td.PeerIdx || FolderFlag.IsUnderWorkSpace( flag ) )
						{
							view.viewWindow.UpdateViewItems(updateType,td,doc,pidlFolder);
						}
					}

					if( flag == FolderFlag.Intray || flag == FolderFlag.OutTray )
					{
						nFInfo = FoldersInfo.GetSpecialFolder( flag, null );
						// The tray folder is re-read with FolderInfoFlag.Count, and a RENAMEFOLDER
						// flush is sent so the shell redraws it.
						pidlRecycled = ShellFolder.GetPidlFromFolderInfo( nFInfo );
						if( pidlRecycled != IntPtr.Zero )
						{
							nFInfo = FoldersInfo.GetFolder( pidlRecycled, FolderInfoFlag.Count );
							pidlCurrReading = PIDLManager.CreateFolderPidl( nFInfo );
							// A separate copy serves as the second pidl and is freed straight
							// after the call.
							IntPtr pidlmy = PIDLManager.Copy( pidlRecycled );
							API.SHChangeNotify((int)SHCNE.RENAMEFOLDER,(uint)SHCNF.FLUSH,pidlRecycled,pidlmy);
							PIDLManager.Delete( pidlmy );

							// Only workspace-rooted views also get a RENAMEITEM from the old last
							// item to the new folder pidl.
							if(view.sfFolder.RootFlag == FolderFlag.Workspace )
							{
								ShellFolder.NOTIFY_VIEWS( IntPtr.Zero, SHCNE.RENAMEITEM, PIDLManager.GetLastItem( pidlRecycled ), pidlCurrReading);
							}
							PIDLManager.Delete( pidlCurrReading );
							PIDLManager.Delete( pidlRecycled );
						}
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the views first, then removes the document from each matching special folder.
		/// At the end it frees whichever pidl pidlFolder holds.
		/// </summary>
		private void DoDelete()
		{
			DoUpdate();
			if( doc != null )
			{
				foreach( int flag in foldersFlag )
				{
					if( FolderFlag.IsViewByAbleRoot(flag) && IsNotificationValid(SHCNE.DELETE,doc,null,flag) )
					{
						FolderInfo fInfo = FoldersInfo.GetSpecialFolder( flag, ePeer.DisplayName );
						if( fInfo != null && fInfo.PeerIdx == td.PeerIdx && fInfo.Flag == flag )
						{
							pidlFolder = ShellFolder.DeleteDocumentFolder(fInfo, doc);
						}
					}
				}
			}

			if( pidlFolder != IntPtr.Zero ) 
			{
				PIDLManager.Delete(pidlFolder);
			}
		}

		private void UPDATE_SCHEMAS()
		{
			lock( ePeer )
			{
				// The type test is exact. Any argument that is neither the added nor the removed
				// type reaches the cast to SchemaUpdatedEventArgs.
				if( e.GetType() == typeof( SchemaAddedEventArgs ) )
				{
					ePeer.AddESchema( (SchemaAddedEventArgs)e );
				}
				else if( e.GetType() == typeof( SchemaRemovedEventArgs ) )
				{
					ePeer.RemoveESchema( (SchemaRemovedEventArgs)e );
				}
				else
				{
					ePeer.UpdateESchema( (SchemaUpdatedEventArgs)e );
				}
			}
		}

		/// <summary>
		/// Without reserved data, the access check treats the notification as level 0.
		/// </summary>
		public Notifier( int[] foldersFlag, SHCNE updateType, PIDLDATA data )
			: this( foldersFlag, updateType, data, null ){}

		public Notifier( int[] foldersFlag, SHCNE updateType, PIDLDATA data, ReservedData rd )
		{
			this.foldersFlag = foldersFlag;
			this.updateType = updateType;
			this.td = data;			
			this.rd = rd;

			// Every field is set before the thread starts, because UPDATE_VIEWS reads them on that
			// thread.
			Thread th = new Thread( new ThreadStart( UPDATE_VIEWS ) );
			th.Start();
		}

		public Notifier( EPeer ePeer, System.EventArgs e )
		{
			this.ePeer = ePeer;
			this.e = e;

			Thread th = new Thread( new ThreadStart( UPDATE_SCHEMAS ) );
			th.Start();
		}
	}
}
