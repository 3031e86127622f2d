/*
 * Lists a shell folder's child items for the Windows shell's IEnumIDList interface. The
 * constructor builds the whole list at once from the SHCONTF flags: folder pidls come from the
 * FolderInfo children, and file pidls come either from workspace activities or from the rows of
 * the fetched RDF data. Next hands out copies of the stored pidls from a cursor that Skip moves
 * forward and Reset sets back to zero. The finalizer frees the stored originals. A
 * PeerNotAccessibleException leaves the list empty, while other errors are rethrown.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.InteropServices;
using LansaRel.Core;
using LansaRel.Rdf;
using LansaRel.Win32.Shell;
using LansaRel.Util;

namespace LansaRel.Explorer
{
	public class EnumIDList : IEnumIDList
	{
		private ArrayList itemList;
		private int index;

		ShellFolder folder;
		uint flags;
		public EnumIDList( ShellFolder folder, nint pidl , uint flags)
		{
			this.folder = folder;
			this.flags = flags;

			index = 0;
			itemList = new ArrayList();
			// CreateEnumList fills itemList, so an unreachable peer still yields a valid
			// enumerator with no items.
			try
			{
				CreateEnumList( pidl);
			}
			catch( PeerNotAccessibleException )
			{
			}
			catch( Exception exp )
			{
				// The error is shown to the user only when files were requested, and it is
				// rethrown in every case.
				if( ( flags & (uint)SHCONTF.NONFOLDERS ) == (uint)SHCONTF.NONFOLDERS )
				{
					ExceptionWrapper.Show( exp, null, null);
				}

				throw exp;
			}
		}

		/// <summary>
		/// Only the originals kept in itemList are freed here; the copies returned by Next belong
		/// to the caller.
		/// </summary>
		~EnumIDList()
		{
			foreach( nint pidl in itemList )
			{
				PIDLManager.Delete( pidl);
			}
			itemList.Clear();
		}

		#region Private Methods
		/// <summary>
		/// By default the item uses the activity ID as its id, with status -1 and activity id -1.
		/// Receiver documents and inactive activities switch to the DocID, and an inactive sender
		/// document with a negative DocID falls back to DIDTemp and the receiver peer. For example,
		/// an inactive activity with DocID -1 and DIDTemp 42 under WSSENDERDOCS gives id 42, status
		/// Received and the receiver's peer index.
		/// </summary>
		internal static nint CreateWorkspaceItemPidl( Activity activity, int flag)
		{
			int did = activity.ID;
			int peerIdx = EPeers.AddPeer( activity.SourcePeerName, (eAction)activity.Action == eAction.Open ? activity.ActorID : activity.ReciverACRID);
			int status = -1;
			int activityId = -1;
			if( flag == FolderFlag.WSRECEIVERDOCS || !activity.IsActive )
			{
				did = activity.DocID;
				activityId = activity.ID;
				if( activity.IsActive )
				{
					status = Status.Send;
				}
				else
				{
					status = Status.Received;
					if( did < 0 && flag == FolderFlag.WSSENDERDOCS && activity.DIDTemp > 0 )
					{
						did = activity.DIDTemp;
						peerIdx = EPeers.AddPeer( activity.ReciverPeerName, activity.ReciverACRID);
					}
				}
			}
			return PIDLManager.CreateItemPidl( activity.DocName, did, activity.DocSize, status, activityId, peerIdx);
		}

		/// <summary>
		/// Under activity-ID-based roots, items not yet Received carry an activity id in DocId, and
		/// this replaces it with the activity's DocID. A Receive activity with a negative DocID has
		/// that value used as the key of a second lookup: first as Receive, then as ReceiveReadOnly
		/// when the first lookup gives ID 0. Returns true only when data was rewritten.
		/// </summary>
		internal static bool FillRealData( int rootFlag, ref  PIDLDATA data)
		{
			if( FolderFlag.IsActivityIDBased( rootFlag) && data.DocStatus != Status.Received )
			{
				Activity activity = Peers.LocalPeer.Activities.Get( data.DocId);
				if( activity.Action == eAction.Receive && activity.DocID < 0)
				{
					int activityId = activity.DocID;
					activity = Peers.LocalPeer.Activities.Get( eAction.Receive, activityId);
					if( activity.ID == 0)
					{
						activity = Peers.LocalPeer.Activities.Get( eAction.ReceiveReadOnly, activityId);
					}

					data.PeerIdx = EPeers.AddPeer( activity.SourcePeerName, (eAction)activity.Action == eAction.Open ? activity.ActorID : activity.ReciverACRID);
				}
				data.DocId = activity.DocID;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Creates the Enum list.
		/// </summary>
		private bool CreateEnumList( nint pidl)
		{
			itemList.Clear();
			nint createdPidl;
			
			RDF allData = null;
			// Navigation enumeration looks up cached folder info by path and never fills allData,
			// so only folder items can be added.
			bool isUseFolderInfo = ( flags & (uint)SHCONTF.NAVIGATION_ENUM ) != 0;
			FolderInfoFlag requestedFlags = FolderInfoFlag.None;

			if( ( flags & (uint)SHCONTF.FOLDERS ) != 0)
			{
				// A folders-only enumeration of the root first initializes the local peer.
				if( ( flags & (uint)SHCONTF.NONFOLDERS ) == 0 && folder.Flag == FolderFlag.Root)
				{
					EPeers.InitLocalPeer();
				}
				requestedFlags |= FolderInfoFlag.Folders;
				requestedFlags |= FolderInfoFlag.NOGETUP;
			}
			if( ( flags & (uint)SHCONTF.NONFOLDERS ) != 0 && !FolderFlag.IsNoSpace( folder.RootFlag))
			{
				requestedFlags |= FolderInfoFlag.Files;
				requestedFlags &= ~FolderInfoFlag.GetUnClassified;
			}
			FolderInfo folder2;
			if( isUseFolderInfo)
			{
				// A zero pidl is passed as is; any other value is replaced by the folder's fully
				// qualified pidl.
				folder2 = FoldersInfo.FindFolderInfo( PIDLManager.GetFullPath( pidl == 0 ? pidl : this.folder.pidlFQ, true) );
			}
			else
			{
				folder2 = FoldersInfo.GetFolder( pidl == 0 ? pidl : this.folder.pidlFQ, requestedFlags, ref allData);
			}
			
			if( ( requestedFlags & FolderInfoFlag.Folders) != 0)
			{
				foreach( FolderInfo fi in folder2.Childs)
				{
					createdPidl = PIDLManager.CreateFolderPidl( fi);
					AddToEnumList( createdPidl);
				}
			}

			if( ( requestedFlags & FolderInfoFlag.Files) != 0 && allData != null)
			{
				EPeers.GetPeer( folder2.PeerIdx);
				if( FolderFlag.IsUnderWorkSpace( folder.RootFlag))
				{
					foreach( DataRow row in allData.DataTable.Rows)
					{
						// The first column of each row is the key used to load the activity.
						AddToEnumList( CreateWorkspaceItemPidl( ( Peers.LocalPeer.Activities.Get( allData, Convert.ToInt32( row[0]))), folder.RootFlag));
					}
				}

				else
				{
					int nameIndex = allData.GetPredicateIdx( "http://www.lansarel.com/schemas/File#Name");
					int sizeIndex = allData.GetPredicateIdx( "http://www.lansarel.com/schemas/File#Size");
					int statusIndex = allData.GetPredicateIdx( "http://www.lansarel.com/schemas/EDMS#Status");
					int versionIndex = allData.GetPredicateIdx( "http://www.lansarel.com/schemas/EDMS#VersionCount");

					foreach( DataRow row in allData.DataTable.Rows)
					{
						int did = Convert.ToInt32( row[0]);
						// Rows with id 0 are skipped, and a row named "~~~" only flags the folder
						// through IsContainNullFile and adds no item.
						if( did != 0)
						{
							string name = row[nameIndex].ToString();
							if( name == "~~~")
							{
								folder2.IsContainNullFile = true;
							}
							else
							{
								createdPidl = PIDLManager.CreateItemPidl( name, did, Convert.ToInt64( row[sizeIndex]), Convert.ToInt32( row[statusIndex]), Convert.ToInt32( row[versionIndex]), folder2.PeerIdx, FoldersInfo.UnClassified.Contains( did));

								AddToEnumList( createdPidl);
							}
						}
					}
				}
			}
			return true;
		}
		#endregion

		#region IEnumIDList Members

		/// <summary>
		/// Each returned pidl is a copy, so the list keeps its originals. For example, with 5
		/// items, index at 3 and celt 4, Next fills 2 entries, sets pceltFetched to 2 and returns
		/// S_FALSE.
		/// </summary>
		public uint Next(int celt, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] nint[] rgelt, out int pceltFetched)
		{
			pceltFetched = 0;

			int i;
			for( i=0; i < celt; i++)
			{
				// Running out of items returns S_FALSE with pceltFetched set to the number of
				// entries of rgelt already filled.
				if( index >= itemList.Count)
				{
					pceltFetched = i;
					return (uint)HRESULT.S_FALSE;
				}
				nint pidl = (nint)itemList[index];
				rgelt[i] = PIDLManager.Copy( pidl);
				index++;
			}

			pceltFetched = i;

			return (uint)HRESULT.S_OK;
		}

		public uint Skip(int celt)
		{
			// The index is not bounded, so skipping past the end makes the next Next return
			// S_FALSE with 0 fetched.
			index += celt;

			return (uint)HRESULT.S_OK;
		}

		public uint Reset()
		{
			index = 0;

			return (uint)HRESULT.S_OK;
		}

		public uint Clone(out IEnumIDList ppenum)
		{
			// Cloning always fails, returning a null enumerator and E_OUTOFMEMORY.
			ppenum = null;
			return (uint)HRESULT.E_OUTOFMEMORY;
		}

		#endregion

		public bool AddToEnumList( nint pidl )
		{
			itemList.Add( pidl);
			return true;
		}
	}
}
