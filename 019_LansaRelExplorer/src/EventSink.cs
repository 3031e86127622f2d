/*
 * Receives change events for one named peer and turns them into shell refreshes and change
 * notifications for the explorer views. Most handlers scan every EPeers entry and keep the
 * non-guest ones whose Peer.Name equals PeerName. For each match they build a PIDLDATA carrying
 * that entry's index and pass it to a Notifier, ShellFolder.UPDATE_VIEWS or
 * ShellFolder.UpdateAllViewByAbleFolders. Handlers that get a Reserved XML payload deserialize it
 * once before the loop and hand the same ReservedData to every notifier. The collaboration
 * handlers test the event against LocalPeer's actor instead, and the open and return handlers
 * notify without any peer filter.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using LansaRel.Core;
using static LansaRel.Core.Peers;
using LansaRel.Events;
using LansaRel.Win32.Shell;

namespace LansaRel.Explorer
{
    /// <summary>
    /// Derives from MarshalByRefObject, so a remote publisher calls these handlers through a proxy;
    /// the OneWay handlers let that caller continue without waiting for a return.
    /// </summary>
    internal class EventSink : MarshalByRefObject
    {
        /// <summary>
        /// Peer name that the handlers compare with Peer.Name to choose which EPeers entries an
        /// event concerns; it is set once, in the constructor.
        /// </summary>
        string PeerName;
        public EventSink(string peerName)
        {
            PeerName = peerName;
        }

        /// <summary>
        /// Returns null when the payload is null, and otherwise the ReservedData that XmlSerializer
        /// reads from the XML text; text that does not deserialize throws InvalidOperationException
        /// out of the calling handler before any notification is sent.
        /// </summary>
        private ReservedData GetReservedData(string reservedData)
        {
            ReservedData rdata;
            if (reservedData != null)
            {
                using (StringReader reader = new StringReader(reservedData))
                {
                    rdata = (ReservedData)(new XmlSerializer(typeof(ReservedData)).Deserialize(reader));
                }
            }
            else return null;
            return rdata;
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnPeerStatusChanged(object sender, PeerStatusChangedEventArgs e)
        {

        }

        /// <summary>
        /// Ignores the event's content and refreshes the view-by folders under the root for each
        /// matching non-guest entry, passing false where OnAssociatedDocumentTypeChanged passes
        /// true.
        /// </summary>
        internal void OnAccessLevelChanged(object sender, AccessLevelChangedEventArgs e)
        {
            for (int peerIdx = 0; peerIdx < EPeers.Peers.Count; peerIdx++)
            {
                EPeer peer = EPeers.GetPeer(peerIdx);
                if (!peer.IsGuest && peer.Peer.Name == PeerName)
                {
                    ShellFolder.UpdateAllViewByAbleFolders(FoldersInfo.Root, peerIdx, false);
                }
            }
        }

        internal void OnAccessLevelActorChanged(object sender, AccessLevelActorChangedEventArgs e)
        {
            for (int peerIdx = 0; peerIdx < EPeers.Peers.Count; peerIdx++)
            {
                EPeer peer = EPeers.GetPeer(peerIdx);
                if (!peer.IsGuest && peer.Peer.Name == PeerName)
                {
                    // Refreshes only when the changed actor is this entry's own actor or one of
                    // the groups listed in its userGroups.
                    if (e.ActorId == peer.Peer.Actor.ID || peer.Peer.Actor.userGroups.Contains(e.ActorId))
                    {
                        ShellFolder.UpdateAllViewByAbleFolders(FoldersInfo.Root, peerIdx, false);
                    }
                }
            }
        }

        internal void OnActorPrivilegeChanged(object sender, ActorPrivilegeChangedEventArgs e)
        {

            // Acts only when bit 0x1 of NewPrivilege is clear: 6 (binary 110) passes and 7 does
            // not. The same actor-or-group test as in OnAccessLevelActorChanged then selects the
            // entries.
            if ((e.NewPrivilege & 0x1) == 0)
            {
                for (int peerIdx = 0; peerIdx < EPeers.Peers.Count; peerIdx++)
                {
                    EPeer peer = EPeers.GetPeer(peerIdx);
                    if (!peer.IsGuest && peer.Peer.Name == PeerName)
                    {
                        if (e.ActorId == peer.Peer.Actor.ID || peer.Peer.Actor.userGroups.Contains(e.ActorId))
                        {
                            // Every open view on this entry is sent back to the root PIDL in the
                            // same browser before the folders are refreshed; a view with a
                            // common-dialog browser is navigated through its IShellBrowser, any
                            // other through Win32Wrapper with its shellBrowser.
                            foreach (ShellView view in Global.ViewList)
                            {
                                if (view.fInfo.PeerIdx == peerIdx)
                                {
                                    if (view.iFSCommDlgBrowser != null)
                                    {
                                        ((IShellBrowser)view.iFSCommDlgBrowser).BrowseObject(ShellFolder.RootPIDL, (uint)SBSP.SBSP_SAMEBROWSER);
                                    }
                                    else
                                    {
                                        Win32Wrapper.API.BrowseObject(view.shellBrowser, ShellFolder.RootPIDL, (uint)SBSP.SBSP_SAMEBROWSER);
                                    }
                                }
                            }
                            // DisplayName is cleared before UpdateAllViewByAbleFolders runs for
                            // this index.
                            peer.DisplayName = "";
                            ShellFolder.UpdateAllViewByAbleFolders(FoldersInfo.Root, peerIdx, false);
                        }
                    }
                }
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnAssociatedDocumentTypeChanged(object sender, AssociatedDocumentTypeChangedEventArgs e)
        {

            // First pass: refresh each open view whose entry has this peer name and that is either
            // viewed by document type or has a non-empty schema id equal to the old or new schema
            // id. This pass does not skip guest entries.
            foreach (ShellView view in Global.ViewList)
            {
                // view.fInfo.PeerIdx is used directly as an index into EPeers.Peers, so it must be
                // within range.
                if (((EPeer)EPeers.Peers[view.fInfo.PeerIdx]).Peer.Name == PeerName)
                {
                    string schemaId = FoldersInfo.GetAppSchema(view.fInfo);
                    if (view.fInfo.IsViewedByDocType || (schemaId != "" && (schemaId == e.OldSchameID || schemaId == e.NewSchameID)))
                        view.Refresh();
                }
            }

            // Second pass: refresh the view-by folders of every matching non-guest entry, with
            // true as the last argument.
            for (int peerIdx = 0; peerIdx < EPeers.Peers.Count; peerIdx++)
            {
                if (!((EPeer)EPeers.Peers[peerIdx]).IsGuest && ((EPeer)EPeers.Peers[peerIdx]).Peer.Name == PeerName)
                {
                    ShellFolder.UpdateAllViewByAbleFolders(FoldersInfo.Root, peerIdx, true);
                }
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnAssociatedDriverChanged(object sender, AssociatedDriverChangedEventArgs e)
        {

        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnDocumentRenamed(object sender, DocumentRenamedEventArgs e)
        {
            for (int peerIdx = 0; peerIdx < EPeers.Peers.Count; peerIdx++)
            {
                if (!((EPeer)EPeers.Peers[peerIdx]).IsGuest && ((EPeer)EPeers.Peers[peerIdx]).Peer.Name == PeerName)
                {
                    // Sends the update straight through UPDATE_VIEWS rather than a Notifier; the
                    // PIDLDATA carries the new name and the document id, with access level, status
                    // and version count all -1.
                    ShellFolder.UPDATE_VIEWS(FolderFlag.AddAbleRoots, SHCNE.SHCNE_UPDATEITEM, new PIDLDATA(e.NewName, e.DocId, -1, -1, -1, peerIdx));
                }
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnDocumentAdded(object sender, DocumentAddedEventArgs e)
        {
            // Deserialized once before the loop, so every matching entry's Notifier gets the same
            // ReservedData, or null when Reserved is null.
            ReservedData rdata = GetReservedData(e.Reserved);
            for (int peerIdx = 0; peerIdx < EPeers.Peers.Count; peerIdx++)
            {
                if (!((EPeer)EPeers.Peers[peerIdx]).IsGuest && ((EPeer)EPeers.Peers[peerIdx]).Peer.Name == PeerName)
                {
                    // The Notifier is constructed only for its effect and is not kept.
                    new Notifier(FolderFlag.AddAbleRoots, SHCNE.SHCNE_CREATE,
                            new PIDLDATA(e.DocId, peerIdx), rdata);
                }
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnDocumentStatusChanged(object sender, DocumentStatusChangedEventArgs e)
        {
            for (int peerIdx = 0; peerIdx < EPeers.Peers.Count; peerIdx++)
            {
                if (!((EPeer)EPeers.Peers[peerIdx]).IsGuest && ((EPeer)EPeers.Peers[peerIdx]).Peer.Name == PeerName)
                {
                    // Name here carries By and NewLastVersion joined by a bar, so By "A" with
                    // version 3 gives "A|3". Status carries NewStatus, and access level and
                    // version count stay -1.
                    new Notifier(FolderFlag.AddAbleRoots, SHCNE.SHCNE_UPDATEITEM,
                            new PIDLDATA(e.By + "|" + e.NewLastVersion, e.DocId, -1, e.NewStatus, -1, peerIdx));
                }
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnDocumentDeletedChanged(object sender, DocumentDeletedChangedEventArgs e)
        {
            ReservedData rdata = GetReservedData(e.Reserved);
            for (int peerIdx = 0; peerIdx < EPeers.Peers.Count; peerIdx++)
            {
                if (!((EPeer)EPeers.Peers[peerIdx]).IsGuest && ((EPeer)EPeers.Peers[peerIdx]).Peer.Name == PeerName)
                {
                    // Convert.ToInt32 narrows DocId before it reaches the long Id field, so a
                    // value outside the int range throws.
                    PIDLDATA pidlData = new PIDLDATA(Convert.ToInt32(e.DocId), peerIdx);
                    // A new delete status of 0 or 1 raises a general change on the view-by roots.
                    // A status of 2 or 3 raises a delete whose target depends on the old status:
                    // from 1 it goes to folder set {8}, from 0 to the add-able roots, and from any
                    // other old status nothing is sent. Other new statuses send nothing.
                    switch (e.NewDeleteStatus)
                    {
                        case 0:
                        case 1:
                            new Notifier(FolderFlag.ViewbyAbleRoots, SHCNE.SHCNE_ALLEVENTS, pidlData, rdata);
                            break;

                        case 2:
                        case 3:
                            if (e.OldDeleteStatus == 1)
                            {
                                new Notifier(new int[] { 8 }, SHCNE.SHCNE_DELETE, pidlData, rdata);
                            }
                            else if (e.OldDeleteStatus == 0)
                            {
                                new Notifier(FolderFlag.AddAbleRoots, SHCNE.SHCNE_DELETE, pidlData, rdata);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike most handlers here it is not marked OneWay, so a remote caller waits for it to
        /// finish.
        /// </summary>
        public void OnDocumentAccessLevelChanged(object sender, DocumentAccessLevelChangedEventArgs e)
        {
            ReservedData rdata = GetReservedData(e.Reserved);
            for (int peerIdx = 0; peerIdx < EPeers.Peers.Count; peerIdx++)
            {
                EPeer peer = EPeers.GetPeer(peerIdx);
                if (!peer.IsGuest && peer.Peer.Name == PeerName)
                {
                    PIDLDATA pidlData = new PIDLDATA(Convert.ToInt32(e.DocId), peerIdx);
                    // The notice depends on how the entry actor's level compares with each
                    // document level. With myLevel 4: old 5 to new 3 creates the item, old 3 to
                    // new 5 deletes it, old 2 to new 3 updates it, and old 5 to new 6 sends
                    // nothing.
                    int myLevel = peer.Peer.Actor.AccessLevel;
                    if (myLevel < e.OldAccessLevel && myLevel >= e.NewAccessLevel)
                    {
                        new Notifier(FolderFlag.ViewbyAbleRoots, SHCNE.SHCNE_CREATE, pidlData, rdata);
                    }
                    else if (myLevel >= e.OldAccessLevel && myLevel < e.NewAccessLevel)
                    {
                        new Notifier(FolderFlag.ViewbyAbleRoots, SHCNE.SHCNE_DELETE, pidlData, rdata);
                    }
                    else if (myLevel >= e.OldAccessLevel && myLevel >= e.NewAccessLevel)
                    {
                        // When myLevel is at least both levels, only the new access level is
                        // passed, with a null name and with status and version count at -1.
                        new Notifier(FolderFlag.ViewbyAbleRoots, SHCNE.SHCNE_ALLEVENTS,
                            new PIDLDATA(null, e.DocId, e.NewAccessLevel, -1, -1, peerIdx), rdata);
                    }
                }
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnDocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            // Not filtered by peer name: the open activity goes to folder set {1}, with 0 as the
            // peer index.
            new Notifier(new int[] { 1 }, SHCNE.SHCNE_CREATE,
                    new PIDLDATA(e.OpenActivityId, 0));
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnDocumentReturned(object sender, DocumentReturnedEventArgs e)
        {
            // Removal of the returned activity goes through UPDATE_VIEWS directly rather than a
            // Notifier, on the same folder set {1} that OnDocumentOpened uses.
            ShellFolder.UPDATE_VIEWS(new int[] { 1 }, SHCNE.SHCNE_DELETE,
                    new PIDLDATA(e.OpenActivityId, 0));
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnDocumentVirsionCountChanged(object sender, DocumentVersionCountChangedEventArgs e)
        {
            for (int peerIdx = 0; peerIdx < EPeers.Peers.Count; peerIdx++)
            {
                if (!((EPeer)EPeers.Peers[peerIdx]).IsGuest && ((EPeer)EPeers.Peers[peerIdx]).Peer.Name == PeerName)
                {
                    // Uses the same Name packing as OnDocumentStatusChanged, but the fifth value
                    // carries NewVersionCount and status stays -1.
                    new Notifier(FolderFlag.AddAbleRoots, SHCNE.SHCNE_UPDATEITEM,
                            new PIDLDATA(e.By + "|" + e.NewLastVersion, e.DocId, -1, -1, e.NewVersionCount, peerIdx));
                }
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnDocumentExpiryDateChanged(object sender, DocumentExpiryDateChangedEventArgs e)
        {
            ReservedData rdata = GetReservedData(e.Reserved);
            // Today's local midnight as a FILETIME, computed once so every entry compares against
            // the same instant.
            long curDate = DateTime.Today.ToFileTime();
            for (int peerIdx = 0; peerIdx < EPeers.Peers.Count; peerIdx++)
            {
                if (!((EPeer)EPeers.Peers[peerIdx]).IsGuest && ((EPeer)EPeers.Peers[peerIdx]).Peer.Name == PeerName)
                {
                    PIDLDATA pidlData = new PIDLDATA(Convert.ToInt32(e.DocId), peerIdx);
                    // Only moves across today's midnight send a notice. An old date at or before
                    // it moving past it creates the item, and the reverse deletes it; a change
                    // from yesterday to next week creates, and a change between two future dates
                    // sends nothing.
                    if (e.OldExpiryDate <= curDate && e.NewExpiryDate > curDate)
                    {
                        new Notifier(FolderFlag.ViewbyAbleRoots, SHCNE.SHCNE_CREATE, pidlData, rdata);
                    }
                    else if (e.OldExpiryDate > curDate && e.NewExpiryDate <= curDate)
                    {
                        new Notifier(FolderFlag.ViewbyAbleRoots, SHCNE.SHCNE_DELETE, pidlData, rdata);
                    }
                }
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnCollaborationReceived(object sender, CollaborationReceivedEventArgs e)
        {
            if (e.ReciverACRID == LocalPeer.Actor.ID)
            {
                // The received item is announced in folder set {9} before the receivability check,
                // so an item whose document is then refused has already been announced.
                new Notifier(new int[] { 9 }, SHCNE.SHCNE_CREATE,
                       new PIDLDATA(e.ActivityId, 0));
                Activity act = LocalPeer.Activities.Get(e.ActivityId);
                // A document that Global.IsDocumentReceivable rejects has its collaboration
                // deactivated, and the handler returns before any auto-fetch.
                if (!Global.IsDocumentReceivable(act.DocName))
                {
                    LocalPeer.Activities.CollaborationDeActive(act.CollaborationID, eAction.Send, true);
                    return;
                }

                // With AutoFetch on, the activity is fetched through entry 0 of EPeers.
                if (Options.Get(eOption.AutoFetch))
                    EPeers.GetPeer(0).Peer.Documents.Fetch(e.ActivityId);
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnCollaborationReceivedDeActive(object sender, CollaborationReceivedDeActiveEventArgs e)
        {
            if (e.ReciverACRID == LocalPeer.Actor.ID)
            {
                new Notifier(new int[] { 9 }, SHCNE.SHCNE_DELETE,
                            new PIDLDATA(e.ActivityId, 0));
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnCollaborationSent(object sender, CollaborationSentEventArgs e)
        {
            // Both the actor id and the peer name must match LocalPeer; the sent item goes to
            // folder set {11}.
            if (e.ActorID == LocalPeer.Actor.ID && e.PeerName == LocalPeer.Name)
            {
                new Notifier(new int[] { 11 }, SHCNE.SHCNE_CREATE,
                       new PIDLDATA(e.ActivityId, 0));
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnCollaborationSentDeActive(object sender, CollaborationSentDeActiveEventArgs e)
        {
            if (e.ActorID == LocalPeer.Actor.ID && e.PeerName == LocalPeer.Name)
            {
                new Notifier(new int[] { 11 }, SHCNE.SHCNE_DELETE,
                            new PIDLDATA(e.ActivityId, 0));
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnSchemaAdded(object sender, SchemaAddedEventArgs e)
        {
            // The schema handlers match on name alone, guest entries included, and pass the whole
            // event to the Notifier.
            foreach (EPeer peer in EPeers.Peers)
            {
                if (peer.Peer.Name == PeerName)
                    new Notifier(peer, e);
            }
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnSchemaRemoved(object sender, SchemaRemovedEventArgs e)
        {
            foreach (EPeer peer in EPeers.Peers)
            {
                if (peer.Peer.Name == PeerName)
                    new Notifier(peer, e);
            }

        }

        [System.Runtime.Remoting.Messaging.OneWay]
        public void OnSchemaUpdated(object sender, SchemaUpdatedEventArgs e)
        {
            foreach (EPeer peer in EPeers.Peers)
            {
                if (peer.Peer.Name == PeerName)
                    new Notifier(peer, e);
            }

        }

        /// <summary>
        /// Returning null gives the remoting lease no expiry, so the lease manager never
        /// disconnects this sink.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
