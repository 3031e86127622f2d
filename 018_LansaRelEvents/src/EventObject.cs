/*
 * Delivers notifications about peers, spaces, access levels, documents, collaborations and schemas
 * to subscribers through a remotable event hub. A producer calls EventRaiser.Raise with an
 * EventObject, an Event value and an untyped parameter array. Raise starts a new highest-priority
 * thread, where the instance Raise converts each array element to the type the matching On method
 * expects and calls that method. Each On method wraps the values in its event-args object, takes a
 * snapshot of its subscriber list and hands each subscriber in turn to EventInvoker.Invoke.
 * Subscription changes are serialized by locking the EventObject, and exceptions on the threaded
 * raising path are swallowed.
 */
using System;
using System.Threading;

namespace LansaRel.Events
{
    /// <summary>
    /// Holds one private multicast delegate per event. Each one is exposed through an event with
    /// explicit add and remove accessors and through a public On method that fires it. Deriving
    /// from MarshalByRefObject makes remoting hand out a proxy to this instance rather than a
    /// serialized copy, so subscriptions made through a proxy land on this one object and its
    /// handler fields.
    /// </summary>
    public class EventObject : MarshalByRefObject
    {
        #region members.
        #region declaration.
        /// <summary>
        /// Moment of construction as a Windows file time, a count of 100-nanosecond ticks, taken
        /// from local time. It is a public writable field, so callers can read or overwrite it.
        /// </summary>
        public long ActivationTime;
        /// <summary>
        /// Backing delegates for the events below, each starting null. Null means no subscriber,
        /// and the matching On method tests for it before dispatching. Only the add and remove
        /// accessors assign these fields, and they do so while holding the lock on this object.
        /// </summary>
        PeerStatusChangedEventHandler PeerStatusChangedHandler = null;
        PeerSettingsChangedEventHandler PeerSettingsChangedHandler = null;
        SpaceSecurityChangedEventHandler SpaceSecurityChangedHandler = null;
        AssociatedDocumentTypeChangedEventHandler AssociatedDocumentTypeChangedHandler = null;
        AssociatedDriverChangedEventHandler AssociatedDriverChangedHandler = null;
        ActorPrivilegeChangedEventHandler ActorPrivilegeChangedHandler = null;
        AccessLevelChangedEventHandler AccessLevelChangedHandler = null;
        AccessLevelActorChangedEventHandler AccessLevelActorChangedHandler = null;

        /// <summary>
        /// Document events. Each of their On methods takes an int document id or open activity id
        /// as its first argument.
        /// </summary>
        DocumentMetadataChangedEventHandler DocumentMetadataChangedHandler = null;
        DocumentRenamedEventHandler DocumentRenamedHandler = null;
        DocumentAddedEventHandler DocumentAddedHandler = null;
        DocumentAccessLevelChangedEventHandler DocumentAccessLevelChangedHandler = null;
        DocumentStatusChangedEventHandler DocumentStatusChangedHandler = null;
        DocumentVersionCountChangedEventHandler DocumentVersionCountChangedHandler = null;
        DocumentDeletedChangedEventHandler DocumentDeletedChangedHandler = null;
        DocumentOpenedEventHandler DocumentOpenedHandler = null;
        DocumentReturnedEventHandler DocumentReturnedHandler = null;
        DocumentExpiryDateChangedEventHandler DocumentExpiryDateChangedHandler = null;

        /// <summary>
        /// Collaboration events. Each of their On methods takes an int activity id first and a
        /// reserved string last.
        /// </summary>
        CollaborationReceivedEventHandler CollaborationReceivedHandler = null;
        CollaborationSentEventHandler CollaborationSentHandler = null;
        CollaborationSentDeActiveEventHandler CollaborationSentDeActiveHandler = null;
        CollaborationReceivedDeActiveEventHandler CollaborationReceivedDeActiveHandler = null;

        /// <summary>
        /// Schema events. Each carries only a schema id string and a reserved string.
        /// </summary>
        SchemaAddedEventHandler SchemaAddedHandler = null;
        SchemaRemovedEventHandler SchemaRemovedHandler = null;
        SchemaUpdatedEventHandler SchemaUpdatedHandler = null;
        #endregion declaration

        #region constructors.
        /// <summary>
        /// Only ActivationTime is set. The handler fields keep their null initializers, so a new
        /// object has no subscribers, and raising any event on it only builds the args object.
        /// </summary>
        public EventObject()
        {
            this.ActivationTime = DateTime.Now.ToFileTime();
        }
        #endregion constructors

        #region events
        #region PeerStatusChanged.
        /// <summary>
        /// Every event in this class follows this shape. Add and remove combine or detach a
        /// delegate on the private field under lock (this), and the On method reads the field to
        /// fire it. Removing a delegate that was never added leaves the field unchanged, and
        /// removing the last one sets the field back to null.
        /// </summary>
        public event PeerStatusChangedEventHandler PeerStatusChanged
        {
            add
            {
                // Delegate += builds a new combined delegate and writes it back, which is a read
                // followed by a write. The lock stops two concurrent subscribers from both reading
                // the old value, which would lose one of them.
                lock (this)
                {
                    PeerStatusChangedHandler += value;
                }
            }
            remove
            {
                // Uses the same lock as add, so a removal cannot interleave with an addition and
                // resurrect or drop the wrong delegate.
                lock (this)
                {
                    PeerStatusChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Packs peerIP, newStatus and reserved into PeerStatusChangedEventArgs. If anyone has
        /// subscribed, it passes each subscriber, with Event.PeerStatusChanged, this object and the
        /// args, to EventInvoker.Invoke. Because it is public it can be called directly as well as
        /// from EventRaiser, and a direct call runs on the caller's thread.
        /// </summary>
        public void OnPeerStatusChanged(string peerIP, int newStatus, string reserved)
        {
            // The args object is created before the subscriber check, so it is built even when
            // nobody listens. All subscribers in one call share this single instance.
            PeerStatusChangedEventArgs args = new PeerStatusChangedEventArgs(peerIP, newStatus, reserved);
            // Null means no subscriber has been added, or every one has been removed again.
            if (PeerStatusChangedHandler != null)
            {
                // GetInvocationList returns a new array of the single-cast delegates in
                // subscription order. Delegates are immutable, so subscribers added or removed
                // during the loop do not change which ones this call reaches. For example, after
                // A, B and A were added the array is [A, B, A], and A is handed over twice.
                Delegate[] delegates = this.PeerStatusChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    // Each subscriber goes to EventInvoker.Invoke as a plain object together with
                    // the Event value, which tells the invoker which event it is dispatching. The
                    // loop waits for each call to return before taking the next subscriber.
                    EventInvoker.Invoke(Event.PeerStatusChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion PeerStatusChanged.

        #region PeerSettingsChanged.
        public event PeerSettingsChangedEventHandler PeerSettingsChanged
        {
            add
            {
                lock (this)
                {
                    PeerSettingsChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    PeerSettingsChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries only the reserved string. Dispatch is the same snapshot-and-loop as in
        /// OnPeerStatusChanged.
        /// </summary>
        public void OnPeerSettingsChanged(string reserved)
        {
            PeerSettingsChangedEventArgs args = new PeerSettingsChangedEventArgs(reserved);
            if (PeerSettingsChangedHandler != null)
            {
                Delegate[] delegates = this.PeerSettingsChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.PeerSettingsChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion PeerSettingsChanged.

        #region SpaceSecurityChanged.
        public event SpaceSecurityChangedEventHandler SpaceSecurityChanged
        {
            add
            {
                lock (this)
                {
                    SpaceSecurityChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    SpaceSecurityChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries a space id and a reserved string. EventRaiser supplies the id from element 0
        /// through Convert.ToInt32.
        /// </summary>
        public void OnSpaceSecurityChanged(int spaceID, string reserved)
        {
            SpaceSecurityChangedEventArgs args = new SpaceSecurityChangedEventArgs(spaceID, reserved);
            if (SpaceSecurityChangedHandler != null)
            {
                Delegate[] delegates = this.SpaceSecurityChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.SpaceSecurityChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion SpaceSecurityChanged.

        #region AssociatedDocumentTypeChanged.
        public event AssociatedDocumentTypeChangedEventHandler AssociatedDocumentTypeChanged
        {
            add
            {
                lock (this)
                {
                    AssociatedDocumentTypeChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    AssociatedDocumentTypeChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries the extension, then the old and new schema ids, all as strings and in that
        /// order. EventRaiser fills all four with Convert.ToString.
        /// </summary>
        public void OnAssociatedDocumentTypeChanged(string extension, string oldSchameID, string newSchameID, string reserved)
        {
            AssociatedDocumentTypeChangedEventArgs args = new AssociatedDocumentTypeChangedEventArgs(extension, oldSchameID, newSchameID, reserved);
            if (AssociatedDocumentTypeChangedHandler != null)
            {
                Delegate[] delegates = this.AssociatedDocumentTypeChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.AssociatedDocumentTypeChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion AssociatedDocumentTypeChanged.

        #region AssociatedDriverChanged.
        public event AssociatedDriverChangedEventHandler AssociatedDriverChanged
        {
            add
            {
                lock (this)
                {
                    AssociatedDriverChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    AssociatedDriverChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries a schema id and a driver string, plus reserved. Dispatch matches
        /// OnPeerStatusChanged.
        /// </summary>
        public void OnAssociatedDriverChanged(string schemaID, string driver, string reserved)
        {
            AssociatedDriverChangedEventArgs args = new AssociatedDriverChangedEventArgs(schemaID, driver, reserved);
            if (AssociatedDriverChangedHandler != null)
            {
                Delegate[] delegates = this.AssociatedDriverChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.AssociatedDriverChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion AssociatedDriverChanged.

        #region ActorPrivilegeChanged.
        public event ActorPrivilegeChangedEventHandler ActorPrivilegeChanged
        {
            add
            {
                lock (this)
                {
                    ActorPrivilegeChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    ActorPrivilegeChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries an actor id with its old and new privilege as ints. The args object receives
        /// them in the same order.
        /// </summary>
        public void OnActorPrivilegeChanged(string actorId, int oldPrivilege, int newPrivilege, string reserved)
        {
            ActorPrivilegeChangedEventArgs args = new ActorPrivilegeChangedEventArgs(actorId, oldPrivilege, newPrivilege, reserved);
            if (ActorPrivilegeChangedHandler != null)
            {
                Delegate[] delegates = this.ActorPrivilegeChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.ActorPrivilegeChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion ActorPrivilegeChanged.

        #region AccessLevelChanged.
        public event AccessLevelChangedEventHandler AccessLevelChanged
        {
            add
            {
                lock (this)
                {
                    AccessLevelChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    AccessLevelChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries the old and new access level as ints and a reserved string. No id says which
        /// item's level changed.
        /// </summary>
        public void OnAccessLevelChanged(int oldAccessLevel, int newAccessLevel, string reserved)
        {
            AccessLevelChangedEventArgs args = new AccessLevelChangedEventArgs(oldAccessLevel, newAccessLevel, reserved);
            if (AccessLevelChangedHandler != null)
            {
                Delegate[] delegates = this.AccessLevelChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.AccessLevelChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion AccessLevelChanged.

        #region AccessLevelActorChanged.
        public event AccessLevelActorChangedEventHandler AccessLevelActorChanged
        {
            add
            {
                lock (this)
                {
                    AccessLevelActorChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    AccessLevelActorChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries an access level, an actor id and two flags, added and allowd, in that order.
        /// EventRaiser converts elements 2 and 3 with Convert.ToBoolean.
        /// </summary>
        public void OnAccessLevelActorChanged(int accessLevel, string actorId, bool added, bool allowd, string reserved)
        {
            AccessLevelActorChangedEventArgs args = new AccessLevelActorChangedEventArgs(accessLevel, actorId, added, allowd, reserved);
            if (AccessLevelActorChangedHandler != null)
            {
                Delegate[] delegates = this.AccessLevelActorChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.AccessLevelActorChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion AccessLevelActorChanged.

        #region DocumentMetadataChanged
        public event DocumentMetadataChangedEventHandler DocumentMetadataChanged
        {
            add
            {
                lock (this)
                {
                    DocumentMetadataChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    DocumentMetadataChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries a document id with from and to strings. The argument order here matches the
        /// parameter layout written above this event's case in EventRaiser.Raise.
        /// </summary>
        public void OnDocumentMetadataChanged(int docId, string from, string to, string reserved)
        {
            DocumentMetadataChangedEventArgs args = new DocumentMetadataChangedEventArgs(docId, from, to, reserved);
            if (DocumentMetadataChangedHandler != null)
            {
                Delegate[] delegates = this.DocumentMetadataChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.DocumentMetadataChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion DocumentMetadataChanged

        #region DocumentRenamed
        public event DocumentRenamedEventHandler DocumentRenamed
        {
            add
            {
                lock (this)
                {
                    DocumentRenamedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    DocumentRenamedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries a document id, the old name and the new name. Dispatch matches
        /// OnPeerStatusChanged.
        /// </summary>
        public void OnDocumentRenamed(int docId, string oldName, string newName, string reserved)
        {
            DocumentRenamedEventArgs args = new DocumentRenamedEventArgs(docId, oldName, newName, reserved);
            if (DocumentRenamedHandler != null)
            {
                Delegate[] delegates = this.DocumentRenamedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.DocumentRenamed, this, args, iEnum.Current);
                }
            }
        }
        #endregion DocumentRenamed

        #region DocumentAdded.
        public event DocumentAddedEventHandler DocumentAdded
        {
            add
            {
                lock (this)
                {
                    DocumentAddedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    DocumentAddedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries only a document id and reserved.
        /// </summary>
        public void OnDocumentAdded(int docId, string reserved)
        {
            DocumentAddedEventArgs args = new DocumentAddedEventArgs(docId, reserved);
            if (DocumentAddedHandler != null)
            {
                Delegate[] delegates = this.DocumentAddedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.DocumentAdded, this, args, iEnum.Current);
                }
            }
        }
        #endregion DocumentAdded.

        #region DocumentAccessLevelChanged
        public event DocumentAccessLevelChangedEventHandler DocumentAccessLevelChanged
        {
            add
            {
                lock (this)
                {
                    DocumentAccessLevelChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    DocumentAccessLevelChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries a document id with the old and new access level as ints. Unlike
        /// OnAccessLevelChanged, it names the document whose level changed.
        /// </summary>
        public void OnDocumentAccessLevelChanged(int docId, int oldAccessLevel, int newAccessLevel, string reserved)
        {
            DocumentAccessLevelChangedEventArgs args = new DocumentAccessLevelChangedEventArgs(docId, oldAccessLevel, newAccessLevel, reserved);
            if (DocumentAccessLevelChangedHandler != null)
            {
                Delegate[] delegates = this.DocumentAccessLevelChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.DocumentAccessLevelChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion DocumentAccessLevelChanged

        #region DocumentStatusChanged.
        public event DocumentStatusChangedEventHandler DocumentStatusChanged
        {
            add
            {
                lock (this)
                {
                    DocumentStatusChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    DocumentStatusChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries six values: the document id, old and new status as ints, newLastVersion and by
        /// as strings, and reserved. OnDocumentVersionCountChanged has the same shape, with version
        /// counts in place of statuses.
        /// </summary>
        public void OnDocumentStatusChanged(int docId, int oldStatus, int newStatus, string newLastVersion, string by, string reserved)
        {
            DocumentStatusChangedEventArgs args = new DocumentStatusChangedEventArgs(docId, oldStatus, newStatus, newLastVersion, by, reserved);
            if (DocumentStatusChangedHandler != null)
            {
                Delegate[] delegates = this.DocumentStatusChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.DocumentStatusChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion DocumentStatusChanged.

        #region DocumentVersionCountChanged.
        public event DocumentVersionCountChangedEventHandler DocumentVersionCountChanged
        {
            add
            {
                lock (this)
                {
                    DocumentVersionCountChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    DocumentVersionCountChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Dispatches like the others. Only the meaning of the two ints differs from
        /// OnDocumentStatusChanged.
        /// </summary>
        public void OnDocumentVersionCountChanged(int docId, int oldVersionCount, int newVersionCount, string newLastVersion, string by, string reserved)
        {
            DocumentVersionCountChangedEventArgs args = new DocumentVersionCountChangedEventArgs(docId, oldVersionCount, newVersionCount, newLastVersion, by, reserved);
            if (DocumentVersionCountChangedHandler != null)
            {
                Delegate[] delegates = this.DocumentVersionCountChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.DocumentVersionCountChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion DocumentVersionCountChanged.

        #region DocumentDeletedChanged.
        public event DocumentDeletedChangedEventHandler DocumentDeletedChanged
        {
            add
            {
                lock (this)
                {
                    DocumentDeletedChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    DocumentDeletedChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries a document id with the old and new delete status as ints, not as a bool.
        /// </summary>
        public void OnDocumentDeletedChanged(int docId, int oldDeleteStatus, int newDeleteStatus, string reserved)
        {
            DocumentDeletedChangedEventArgs args = new DocumentDeletedChangedEventArgs(docId, oldDeleteStatus, newDeleteStatus, reserved);
            if (DocumentDeletedChangedHandler != null)
            {
                Delegate[] delegates = this.DocumentDeletedChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.DocumentDeletedChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion DocumentDeletedChanged.

        #region DocumentOpened.
        public event DocumentOpenedEventHandler DocumentOpened
        {
            add
            {
                lock (this)
                {
                    DocumentOpenedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    DocumentOpenedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Takes an open activity id rather than a document id. OnDocumentReturned has the same two
        /// parameters.
        /// </summary>
        public void OnDocumentOpened(int openActivityId, string reserved)
        {
            DocumentOpenedEventArgs args = new DocumentOpenedEventArgs(openActivityId, reserved);
            if (DocumentOpenedHandler != null)
            {
                Delegate[] delegates = this.DocumentOpenedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.DocumentOpened, this, args, iEnum.Current);
                }
            }
        }
        #endregion DocumentOpened.

        #region DocumentReturned.
        public event DocumentReturnedEventHandler DocumentReturned
        {
            add
            {
                lock (this)
                {
                    DocumentReturnedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    DocumentReturnedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Mirrors OnDocumentOpened, using the same open activity id to identify the document's
        /// return.
        /// </summary>
        public void OnDocumentReturned(int openActivityId, string reserved)
        {
            DocumentReturnedEventArgs args = new DocumentReturnedEventArgs(openActivityId, reserved);
            if (DocumentReturnedHandler != null)
            {
                Delegate[] delegates = this.DocumentReturnedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.DocumentReturned, this, args, iEnum.Current);
                }
            }
        }
        #endregion DocumentReturned.

        #region DocumentExpiryDateChanged.
        public event DocumentExpiryDateChangedEventHandler DocumentExpiryDateChanged
        {
            add
            {
                lock (this)
                {
                    DocumentExpiryDateChangedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    DocumentExpiryDateChangedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Expiry dates arrive as longs, the only 64-bit values among these events. EventRaiser
        /// reads them with Convert.ToInt64, so they are not limited to int range.
        /// </summary>
        public void OnDocumentExpiryDateChanged(int docId, long oldExpiryDate, long newExpiryDate, string reserved)
        {
            DocumentExpiryDateChangedEventArgs args = new DocumentExpiryDateChangedEventArgs(docId, oldExpiryDate, newExpiryDate, reserved);
            if (DocumentExpiryDateChangedHandler != null)
            {
                Delegate[] delegates = this.DocumentExpiryDateChangedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.DocumentExpiryDateChanged, this, args, iEnum.Current);
                }
            }
        }
        #endregion DocumentExpiryDateChanged.

        #region CollaborationReceived.
        public event CollaborationReceivedEventHandler CollaborationReceived
        {
            add
            {
                lock (this)
                {
                    CollaborationReceivedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    CollaborationReceivedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries an activity id and reciverACRID. OnCollaborationReceivedDeActive has the same
        /// parameters.
        /// </summary>
        public void OnCollaborationReceived(int activityId, string reciverACRID, string reserved)
        {
            CollaborationReceivedEventArgs args = new CollaborationReceivedEventArgs(activityId, reciverACRID, reserved);
            if (CollaborationReceivedHandler != null)
            {
                Delegate[] delegates = this.CollaborationReceivedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.CollaborationReceived, this, args, iEnum.Current);
                }
            }
        }
        #endregion CollaborationReceived.

        #region CollaborationSent.
        public event CollaborationSentEventHandler CollaborationSent
        {
            add
            {
                lock (this)
                {
                    CollaborationSentHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    CollaborationSentHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries an activity id, ActorID and PeerName. OnCollaborationSentDeActive takes the same
        /// four parameters.
        /// </summary>
        public void OnCollaborationSent(int activityId, string ActorID, string PeerName, string reserved)
        {
            CollaborationSentEventArgs args = new CollaborationSentEventArgs(activityId, ActorID, PeerName, reserved);
            if (CollaborationSentHandler != null)
            {
                Delegate[] delegates = this.CollaborationSentHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.CollaborationSent, this, args, iEnum.Current);
                }
            }
        }
        #endregion CollaborationSent.

        #region CollaborationSentDeActive.
        public event CollaborationSentDeActiveEventHandler CollaborationSentDeActive
        {
            add
            {
                lock (this)
                {
                    CollaborationSentDeActiveHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    CollaborationSentDeActiveHandler -= value;
                }
            }
        }
        /// <summary>
        /// Same shape and dispatch as OnCollaborationSent, but it fires the separate DeActive
        /// event, so subscribers to one do not hear the other.
        /// </summary>
        public void OnCollaborationSentDeActive(int activityId, string ActorID, string PeerName, string reserved)
        {
            CollaborationSentDeActiveEventArgs args = new CollaborationSentDeActiveEventArgs(activityId, ActorID, PeerName, reserved);
            if (CollaborationSentDeActiveHandler != null)
            {
                Delegate[] delegates = this.CollaborationSentDeActiveHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.CollaborationSentDeActive, this, args, iEnum.Current);
                }
            }
        }
        #endregion CollaborationSentDeActive.

        #region CollaborationReceivedDeActive.
        public event CollaborationReceivedDeActiveEventHandler CollaborationReceivedDeActive
        {
            add
            {
                lock (this)
                {
                    CollaborationReceivedDeActiveHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    CollaborationReceivedDeActiveHandler -= value;
                }
            }
        }
        /// <summary>
        /// Same parameters as OnCollaborationReceived, but it fires its own DeActive event.
        /// </summary>
        public void OnCollaborationReceivedDeActive(int activityId, string reciverACRID, string reserved)
        {
            CollaborationReceivedDeActiveEventArgs args = new CollaborationReceivedDeActiveEventArgs(activityId, reciverACRID, reserved);
            if (CollaborationReceivedDeActiveHandler != null)
            {
                Delegate[] delegates = this.CollaborationReceivedDeActiveHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.CollaborationReceivedDeActive, this, args, iEnum.Current);
                }
            }
        }
        #endregion CollaborationReceivedDeActive.

        #region SchemaAdded.
        public event SchemaAddedEventHandler SchemaAdded
        {
            add
            {
                lock (this)
                {
                    SchemaAddedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    SchemaAddedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Carries a schema id string. OnSchemaRemoved and OnSchemaUpdated have the same shape and
        /// dispatch.
        /// </summary>
        public void OnSchemaAdded(string schemaId, string reserved)
        {
            SchemaAddedEventArgs args = new SchemaAddedEventArgs(schemaId, reserved);
            if (SchemaAddedHandler != null)
            {
                Delegate[] delegates = this.SchemaAddedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.SchemaAdded, this, args, iEnum.Current);
                }
            }
        }
        #endregion SchemaAdded.

        #region SchemaRemoved.
        public event SchemaRemovedEventHandler SchemaRemoved
        {
            add
            {
                lock (this)
                {
                    SchemaRemovedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    SchemaRemovedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Same two strings as OnSchemaAdded, dispatched to the SchemaRemoved subscribers only.
        /// </summary>
        public void OnSchemaRemoved(string schemaId, string reserved)
        {
            SchemaRemovedEventArgs args = new SchemaRemovedEventArgs(schemaId, reserved);
            if (SchemaRemovedHandler != null)
            {
                Delegate[] delegates = this.SchemaRemovedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.SchemaRemoved, this, args, iEnum.Current);
                }
            }
        }
        #endregion SchemaRemoved.

        #region SchemaUpdated.
        public event SchemaUpdatedEventHandler SchemaUpdated
        {
            add
            {
                lock (this)
                {
                    SchemaUpdatedHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    SchemaUpdatedHandler -= value;
                }
            }
        }
        /// <summary>
        /// Same two strings as OnSchemaAdded, dispatched to the SchemaUpdated subscribers only.
        /// </summary>
        public void OnSchemaUpdated(string schemaId, string reserved)
        {
            SchemaUpdatedEventArgs args = new SchemaUpdatedEventArgs(schemaId, reserved);
            if (SchemaUpdatedHandler != null)
            {
                Delegate[] delegates = this.SchemaUpdatedHandler.GetInvocationList();
                System.Collections.IEnumerator iEnum = delegates.GetEnumerator();
                while (iEnum.MoveNext())
                {
                    EventInvoker.Invoke(Event.SchemaUpdated, this, args, iEnum.Current);
                }
            }
        }
        #endregion SchemaUpdated.
        #endregion events

        /// <summary>
        /// Returning null gives this remotable object an infinite lease. Remoting therefore never
        /// disconnects it for being idle, and client proxies and their subscriptions stay valid as
        /// long as the hosting domain runs.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        #endregion members
    }

    /// <summary>
    /// Moves the raising of an event off the caller's thread. Each Raise call builds one
    /// EventRaiser that stores the target, the event and the raw parameters, then starts its own
    /// thread to process them. The class has no access modifier, so it is internal and usable only
    /// inside this assembly.
    /// </summary>
    class EventRaiser
    {
        #region members.
        #region declaration.
        /// <summary>
        /// Raw values as the producer passed them. The instance Raise converts them by position for
        /// the chosen event, so their order must match that event's On method.
        /// </summary>
        object[] parameters;
        /// <summary>
        /// Selects which On method the instance Raise calls.
        /// </summary>
        Event evnt;
        /// <summary>
        /// The object whose On method is called. The static Raise filters out null before
        /// construction, so this is never null.
        /// </summary>
        EventObject eventObject;
        #endregion declaration

        #region constructors.
        /// <summary>
        /// The constructor is private, so instances come only from the static Raise. The
        /// constructor itself starts the thread, which means the fields must be assigned before the
        /// thread starts, because the new thread reads them as soon as it runs.
        /// </summary>
        EventRaiser(EventObject eventObject, Event evnt, object[] parameters)
        {
            this.eventObject = eventObject;
            this.evnt = evnt;
            this.parameters = parameters;
            // If the thread cannot be created or started, the exception is swallowed and the event
            // is not raised. The caller gets no sign of this.
            try
            {
                // Each event gets a fresh foreground thread. Foreground threads keep the process
                // alive until they finish. Two events raised in a row run on separate threads, so
                // their handlers may run in either order or at the same time.
                Thread th = new Thread(new ThreadStart(Raise));
                // Highest priority asks the operating system scheduler to favour this dispatch
                // thread over normal-priority threads.
                th.Priority = ThreadPriority.Highest;
                th.Start();
            }
            catch { }
        }
        #endregion constructors

        #region methods.
        /// <summary>
        /// create a new thread and raise the event in it.
        /// </summary>
        /// <param name="eventObject">Instance of Event object that contains event declration</param>
        /// <param name="evnt">Event to raise</param>
        /// <param name="parameters">parameters of event</param>
        public static void Raise(EventObject eventObject, Event evnt, object[] parameters)
        {
            // The call returns once the thread has been started, before any handler runs. Callers
            // cannot tell whether delivery later succeeded or failed.
            try {
            // A null target makes the call a no-op, and no thread is started.
            if(eventObject!= null)
            {

                    // The new object is not stored. The started thread's ThreadStart delegate
                    // references it, which keeps it reachable until the instance Raise finishes.
                    new EventRaiser(eventObject, evnt, parameters);
            }
            }
            catch {}
        }

        /// <summary>
        /// Runs on the new thread. It maps evnt to its On method and converts each parameter by
        /// position with Convert.
        /// </summary>
        void Raise()
        {
            // Failures in this method end here and are dropped, and the thread simply exits.
            // Examples are a null or too-short parameters array, a value Convert cannot handle, or
            // an exception escaping the On method.
            try
            {
                // An Event value with no case here falls out of the switch and raises nothing.
                // Convert turns null elements into 0, false or an empty string instead of
                // throwing, and it parses strings, so "42" and 42 both become 42 for an int slot.
                switch (evnt)
                {
                    // Element 0 is the peer IP, element 1 the status and element 2 reserved.
                    // Convert.ToInt32 rounds a fractional number to the nearest integer, with ties
                    // going to the even one, so 2.5 becomes 2 and 3.5 becomes 4. A string such as
                    // "2.5" throws instead, and the event is dropped.
                    case Event.PeerStatusChanged:
                        eventObject.OnPeerStatusChanged
                            (
                            Convert.ToString(parameters[0]),
                            Convert.ToInt32(parameters[1]),
                            Convert.ToString(parameters[2])
                            );
                        break;

                    // Only element 0 is read, and any further elements are ignored.
                    case Event.PeerSettingsChanged:
                        eventObject.OnPeerSettingsChanged
                            (
                            Convert.ToString(parameters[0])
                            );
                        break;
                    // Elements 1 and 2 are the old and new privilege. A value outside int range,
                    // for example 3000000000L, throws OverflowException and the event is lost.
                    case Event.ActorPrivilegeChanged:
                        eventObject.OnActorPrivilegeChanged
                            (
                            Convert.ToString(parameters[0]),
                            Convert.ToInt32(parameters[1]),
                            Convert.ToInt32(parameters[2]),
                            Convert.ToString(parameters[3])
                            );
                        break;
                    // The old and new levels come from elements 0 and 1, and element 2 is
                    // reserved.
                    case Event.AccessLevelChanged:
                        eventObject.OnAccessLevelChanged
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToInt32(parameters[1]),
                            Convert.ToString(parameters[2])
                            );
                        break;
                    // Elements 2 and 3 become the added and allowd flags. Numbers map to true when
                    // nonzero, so 1 gives true and 0 gives false. Strings must read true or false,
                    // with case ignored, or the conversion throws.
                    case Event.AccessLevelActorChanged:
                        eventObject.OnAccessLevelActorChanged
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToString(parameters[1]),
                            Convert.ToBoolean(parameters[2]),
                            Convert.ToBoolean(parameters[3]),
                            Convert.ToString(parameters[4])
                            );
                        break;
                    // Here the space id comes first as an int, unlike the string-first peer
                    // events.
                    case Event.SpaceSecurityChanged:
                        eventObject.OnSpaceSecurityChanged
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToString(parameters[1])
                            );
                        break;
                    // All four elements go through Convert.ToString, so a numeric element is
                    // accepted as its text form, with 7 becoming "7".
                    case Event.AssociatedDocumentTypeChanged:
                        eventObject.OnAssociatedDocumentTypeChanged
                            (
                            Convert.ToString(parameters[0]),
                            Convert.ToString(parameters[1]),
                            Convert.ToString(parameters[2]),
                            Convert.ToString(parameters[3])
                            );
                        break;
                    // Element 0 is the schema id, element 1 the driver and element 2 reserved.
                    case Event.AssociatedDriverChanged:
                        eventObject.OnAssociatedDriverChanged(
                            Convert.ToString(parameters[0]),
                            Convert.ToString(parameters[1]),
                            Convert.ToString(parameters[2])
                            );
                        break;
                    // Parameters are [0] document id, [1] from, [2] to, [3] reserved.
                    case Event.DocumentMetadataChanged:
                        eventObject.OnDocumentMetadataChanged
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToString(parameters[1]),
                            Convert.ToString(parameters[2]),
                            Convert.ToString(parameters[3])
                            );
                        break;
                    // Element 0 is the document id, element 1 the old name, element 2 the new name
                    // and element 3 reserved.
                    case Event.DocumentRenamed:
                        eventObject.OnDocumentRenamed
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToString(parameters[1]),
                            Convert.ToString(parameters[2]),
                            Convert.ToString(parameters[3])
                            );
                        break;
                    // Element 0 is the document id and element 1 reserved.
                    case Event.DocumentAdded:
                        eventObject.OnDocumentAdded
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToString(parameters[1])
                            );
                        break;
                    // Six elements are required. With only five, reading parameters[5] throws, and
                    // no subscriber hears of the change.
                    case Event.DocumentStatusChanged:
                        eventObject.OnDocumentStatusChanged
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToInt32(parameters[1]),
                            Convert.ToInt32(parameters[2]),
                            Convert.ToString(parameters[3]),
                            Convert.ToString(parameters[4]),
                            Convert.ToString(parameters[5])
                            );
                        break;
                    // Element 0 is the open activity id, the same slot that DocumentReturned uses
                    // below.
                    case Event.DocumentOpened:
                        eventObject.OnDocumentOpened
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToString(parameters[1])
                            );
                        break;
                    case Event.DocumentReturned:
                        eventObject.OnDocumentReturned
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToString(parameters[1])
                            );
                        break;
                    // The old and new delete statuses are ints in elements 1 and 2.
                    case Event.DocumentDeletedChanged:
                        eventObject.OnDocumentDeletedChanged
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToInt32(parameters[1]),
                            Convert.ToInt32(parameters[2]),
                            Convert.ToString(parameters[3])
                            );
                        break;

                    // Same six-element layout as DocumentStatusChanged, with the version counts in
                    // elements 1 and 2.
                    case Event.DocumentVersionCountChanged:
                        eventObject.OnDocumentVersionCountChanged
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToInt32(parameters[1]),
                            Convert.ToInt32(parameters[2]),
                            Convert.ToString(parameters[3]),
                            Convert.ToString(parameters[4]),
                            Convert.ToString(parameters[5])
                            );
                        break;
                    // Elements 1 and 2 use Convert.ToInt64, so a value beyond int range, such as
                    // 5000000000, survives. The document id in element 0 still goes through
                    // Convert.ToInt32.
                    case Event.DocumentExpiryDateChanged:
                        eventObject.OnDocumentExpiryDateChanged
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToInt64(parameters[1]),
                            Convert.ToInt64(parameters[2]),
                            Convert.ToString(parameters[3])
                            );
                        break;
                        // Element 0 is the document id, element 1 the old level, element 2 the new
                        // level and element 3 reserved.
                        case Event.DocumentAccessLevelChanged:
                        eventObject.OnDocumentAccessLevelChanged
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToInt32(parameters[1]),
                            Convert.ToInt32(parameters[2]),
                            Convert.ToString(parameters[3])
                            );
                        break;


                    // All three schema events share this layout: element 0 is the schema id and
                    // element 1 reserved.
                    case Event.SchemaAdded:
                        eventObject.OnSchemaAdded
                            (
                            Convert.ToString(parameters[0]),
                            Convert.ToString(parameters[1])
                            );
                        break;
                    case Event.SchemaRemoved:
                        eventObject.OnSchemaRemoved
                            (
                            Convert.ToString(parameters[0]),
                            Convert.ToString(parameters[1])
                            );
                        break;
                    case Event.SchemaUpdated:
                        eventObject.OnSchemaUpdated
                            (
                            Convert.ToString(parameters[0]),
                            Convert.ToString(parameters[1])
                            );
                        break;
                    // Element 0 is the activity id, element 1 reciverACRID and element 2 reserved.
                    // The DeActive case below reads the same layout.
                    case Event.CollaborationReceived:
                        eventObject.OnCollaborationReceived
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToString(parameters[1]),
                            Convert.ToString(parameters[2])
                            );
                        break;
                    case Event.CollaborationReceivedDeActive:
                        eventObject.OnCollaborationReceivedDeActive
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToString(parameters[1]),
                            Convert.ToString(parameters[2])
                            );
                        break;

                    // Four elements: the activity id, ActorID, PeerName and reserved.
                    // CollaborationSentDeActive below uses the same layout.
                    case Event.CollaborationSent:
                        eventObject.OnCollaborationSent
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToString(parameters[1]),
                            Convert.ToString(parameters[2]),
                            Convert.ToString(parameters[3])
                            );
                        break;
                    // Reads the same four elements as CollaborationSent, but fires the DeActive
                    // event instead.
                    case Event.CollaborationSentDeActive:
                        eventObject.OnCollaborationSentDeActive
                            (
                            Convert.ToInt32(parameters[0]),
                            Convert.ToString(parameters[1]),
                            Convert.ToString(parameters[2]),
                            Convert.ToString(parameters[3])
                            );
                        break;

                }
            }
            catch { }

        }
        #endregion methods
        #endregion members
    }
}
