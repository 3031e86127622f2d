using System;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels;
using System.Threading;

namespace LansaRel.Events
{
    /// <summary>
    /// Derives from MarshalByRefObject, so delegates to its forwarding methods are marshaled by
    /// reference. The remote publisher can then call back into this instance instead of into a
    /// serialized copy.
    /// </summary>
    public class EventServer : MarshalByRefObject
    {
        /// <summary>
        /// Drives the health check and the retries. The constructor creates it disabled and Connect
        /// enables it; no member of this class disables it again.
        /// </summary>
        private System.Timers.Timer checkAliveTimer;
        /// <summary>
        /// Holds the ActivationTime read at the last successful ReConnect. The timer compares fresh
        /// readings against it, so a different value means another server instance. A failed read
        /// leaves 0, which also counts as different while this value is non-zero.
        /// </summary>
        private long activationTime;
        /// <summary>
        /// Paces retries: it cycles through the values 0 to startCheckRatio + 1 and is reset to 0
        /// when the link is found lost (see checkAliveTimer_Elapsed).
        /// </summary>
        private int counter;
        /// <summary>
        /// Holds the current proxy. It is null until a connect attempt assigns it, and each later
        /// attempt in which Activator.GetObject returns replaces it. The event accessors and On
        /// methods always use the most recent proxy, even one whose probe failed.
        /// </summary>
        private EventObject eventObject;
        /// <summary>
        /// Both are set only by Connect and are formatted into the URL on every connect attempt.
        /// </summary>
        private string server;
        /// <summary>
        /// The port is kept as text because it is only ever formatted into the URL string.
        /// </summary>
        private string port;
        /// <summary>
        /// Raw value; zero or negative means the IntervalCheck getter substitutes its 60,000
        /// default.
        /// </summary>
        private int intervalCheck;
        /// <summary>
        /// Raw value. The property turns zero or negative into 1, but the timer handler reads this
        /// field directly, so an unset ratio acts as 0 there.
        /// </summary>
        private int startCheckRatio;
        /// <summary>
        /// Only a ReConnect that got past its probe sets this to true. The timer sets it to false
        /// when the remote activation time changes or cannot be read.
        /// </summary>
        private bool connected;
        /// <summary>
        /// Belongs to the caller; no member of this class reads it.
        /// </summary>
        private object tag;

        /// <summary>
        /// Null until Connect has been called.
        /// </summary>
        public string Server
        {
            get { return this.server; }
        }

        /// <summary>
        /// Text form of the int passed to Connect; for example, 10171 is returned as "10171".
        /// </summary>
        public string Port
        {
            get { return this.port; }
        }

        /// <summary>
        /// this value indicates the check interval to connect LansaRel event server. This value will be 60,000 by default.
        /// </summary>
        public int IntervalCheck
        {
            // Only the getter applies the default. The constructor reads this getter once to size
            // the timer, so assigning a value later does not change how often the timer fires.
            get { if (intervalCheck <= 0) return 60000; return intervalCheck; }
            set { intervalCheck = value; }
        }

        /// <summary>
        /// this value indicates the ratio of event connect attempt to IntervalCheck. by default, this value will be 1.
        /// </summary>
        public int StartCheckRatio
        {
            // Setting 0 or less makes this getter return 1, but the retry schedule in
            // checkAliveTimer_Elapsed reads the backing field, not this getter.
            get { if (startCheckRatio <= 0) return 1; return startCheckRatio; }
            set { startCheckRatio = value; }
        }

        /// <summary>
        /// Changes only when a connect attempt succeeds or a timer tick finds the server changed or
        /// unreachable, so it can stay true for up to one interval after the server goes away.
        /// </summary>
        public bool Connected
        {
            get { return this.connected; }
        }

        public object Tag
        {
            get { return this.tag; } 
            set { this.tag = value; }
        }

        /// <summary>
        /// peer status changed event handler
        /// </summary>
        private event PeerStatusChangedEventHandler PeerStatusChangedEvent;
        /// <summary>
        /// The local subscriber is stored first, then a forwarding handler is attached on the
        /// remote object for the first subscriber. Before Connect has run the forwarder is left for
        /// Connect to attach.
        /// </summary>
        public event PeerStatusChangedEventHandler PeerStatusChanged
        {
            add {
                    // attach is computed before the +=, so only the change from no subscribers to
                    // one sends a forwarder to the remote object. Later subscribers join the local
                    // list only.
                    bool attach = this.PeerStatusChangedEvent == null;
                    this.PeerStatusChangedEvent += value;
                    // The test is on eventObject, not on Connected, so after a failed probe the
                    // forwarder is still registered on the stored proxy.
                    if (attach && this.eventObject != null)
                        this.eventObject.PeerStatusChanged += new PeerStatusChangedEventHandler(this.PeerStatusChangedEventHandler);
            }
            // Removal removes the local subscriber and detaches the forwarding delegate from the
            // remote object once no local subscriber remains. Delegates built from the same target
            // and method compare equal, so this removes one matching forwarder.
            remove {
                // Removing a delegate that was never added leaves the list unchanged, because
                // delegate removal ignores a missing entry.
                this.PeerStatusChangedEvent -= value;
                if (this.PeerStatusChangedEvent == null && this.eventObject != null)
                    this.eventObject.PeerStatusChanged -= new PeerStatusChangedEventHandler(this.PeerStatusChangedEventHandler);
            }
        }

        /// <summary>
        /// peer settings(name) changed event handler
        /// </summary>
        private event PeerSettingsChangedEventHandler PeerSettingsChangedEvent;
        /// <summary>
        /// Follows the same forwarding pattern as PeerStatusChanged, with
        /// PeerSettingsChangedEventHandler as the forwarder. Every public event below repeats this
        /// pattern with its own private field and forwarder.
        /// </summary>
        public event PeerSettingsChangedEventHandler PeerSettingsChanged
        {
            add
            {
                // Read before adding, so a second subscriber sees a non-null field and skips the
                // remote attach.
                bool attach = this.PeerSettingsChangedEvent == null;
                this.PeerSettingsChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.PeerSettingsChanged += new PeerSettingsChangedEventHandler(this.PeerSettingsChangedEventHandler);
            }
            remove
            {
                this.PeerSettingsChangedEvent -= value;
                // The forwarder is detached from the remote object only when the last local
                // subscriber leaves; earlier removals stay local.
                if (this.PeerSettingsChangedEvent == null && this.eventObject != null)
                    this.eventObject.PeerSettingsChanged -= new PeerSettingsChangedEventHandler(this.PeerSettingsChangedEventHandler);
            }
        }

        /// <summary>
        /// space security changed event handler
        /// </summary>
        private event SpaceSecurityChangedEventHandler SpaceSecurityChangedEvent;
        /// <summary>
        /// Forwarded by SpaceSecurityChangedEventHandler, which hands subscribers the sender and
        /// args exactly as the remote object passed them.
        /// </summary>
        public event SpaceSecurityChangedEventHandler SpaceSecurityChanged
        {
            add
            {
                bool attach = this.SpaceSecurityChangedEvent == null;
                this.SpaceSecurityChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.SpaceSecurityChanged += new SpaceSecurityChangedEventHandler(this.SpaceSecurityChangedEventHandler);
            }
            remove
            {
                this.SpaceSecurityChangedEvent -= value;
                if (this.SpaceSecurityChangedEvent == null && this.eventObject != null)
                    this.eventObject.SpaceSecurityChanged -= new SpaceSecurityChangedEventHandler(this.SpaceSecurityChangedEventHandler);
            }
        }

        /// <summary>
        /// Associated document type changed event handler
        /// </summary>
        private event AssociatedDocumentTypeChangedEventHandler AssociatedDocumentTypeChangedEvent;
        /// <summary>
        /// Forwarded by AssociatedDocumentTypeChangedEventHandler. ReConnect(true) attaches this
        /// forwarder only while the private field has a subscriber.
        /// </summary>
        public event AssociatedDocumentTypeChangedEventHandler AssociatedDocumentTypeChanged
        {
            add
            {
                bool attach = this.AssociatedDocumentTypeChangedEvent == null;
                this.AssociatedDocumentTypeChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.AssociatedDocumentTypeChanged += new AssociatedDocumentTypeChangedEventHandler(this.AssociatedDocumentTypeChangedEventHandler);
            }
            remove
            {
                this.AssociatedDocumentTypeChangedEvent -= value;
                if (this.AssociatedDocumentTypeChangedEvent == null && this.eventObject != null)
                    this.eventObject.AssociatedDocumentTypeChanged -= new AssociatedDocumentTypeChangedEventHandler(this.AssociatedDocumentTypeChangedEventHandler);
            }
        }

        /// <summary>
        /// associated driver changed event handler
        /// </summary>
        private event AssociatedDriverChangedEventHandler AssociatedDriverChangedEvent;
        /// <summary>
        /// Forwarded by AssociatedDriverChangedEventHandler, with the same first-subscriber and
        /// last-subscriber rules.
        /// </summary>
        public event AssociatedDriverChangedEventHandler AssociatedDriverChanged
        {
            add
            {
                bool attach = this.AssociatedDriverChangedEvent == null;
                this.AssociatedDriverChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.AssociatedDriverChanged += new AssociatedDriverChangedEventHandler(this.AssociatedDriverChangedEventHandler);
            }
            remove
            {
                this.AssociatedDriverChangedEvent -= value;
                if (this.AssociatedDriverChangedEvent == null && this.eventObject != null)
                    this.eventObject.AssociatedDriverChanged -= new AssociatedDriverChangedEventHandler(this.AssociatedDriverChangedEventHandler);
            }
        }

        /// <summary>
        /// Actor privillege changed event handler
        /// </summary>
        private event ActorPrivilegeChangedEventHandler ActorPrivilegeChangedEvent;
        /// <summary>
        /// The forwarder here is named without this., which binds the same instance method, so the
        /// delegates built in add and remove still compare equal.
        /// </summary>
        public event ActorPrivilegeChangedEventHandler ActorPrivilegeChanged
        {
            add
            {
                bool attach = this.ActorPrivilegeChangedEvent == null;
                this.ActorPrivilegeChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.ActorPrivilegeChanged += new ActorPrivilegeChangedEventHandler(ActorPrivilegeChangedEventHandler);
            }
            remove
            {
                this.ActorPrivilegeChangedEvent -= value;
                if (this.ActorPrivilegeChangedEvent == null && this.eventObject != null)
                    this.eventObject.ActorPrivilegeChanged -= new ActorPrivilegeChangedEventHandler(ActorPrivilegeChangedEventHandler);
            }
        }
        
        /// <summary>
        /// access level changed event handler
        /// </summary>
        private event AccessLevelChangedEventHandler AccessLevelChangedEvent;
        /// <summary>
        /// Forwarded by AccessLevelChangedEventHandler; the remote attach happens here only if a
        /// proxy already exists.
        /// </summary>
        public event AccessLevelChangedEventHandler AccessLevelChanged
        {
            add
            {
                bool attach = this.AccessLevelChangedEvent == null;
                this.AccessLevelChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.AccessLevelChanged += new AccessLevelChangedEventHandler(this.AccessLevelChangedEventHandler);
            }
            remove
            {
                this.AccessLevelChangedEvent -= value;
                if (this.AccessLevelChangedEvent == null && this.eventObject != null)
                    this.eventObject.AccessLevelChanged -= new AccessLevelChangedEventHandler(this.AccessLevelChangedEventHandler);
            }
        }

        /// <summary>
        /// access level actor changed event handler
        /// </summary>
        private event AccessLevelActorChangedEventHandler AccessLevelActorChangedEvent;
        /// <summary>
        /// Forwarded by AccessLevelActorChangedEventHandler, and attached by ReConnect(true) when
        /// subscribers exist before a reconnect.
        /// </summary>
        public event AccessLevelActorChangedEventHandler AccessLevelActorChanged
        {
            add
            {
                bool attach = this.AccessLevelActorChangedEvent == null;
                this.AccessLevelActorChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.AccessLevelActorChanged += new AccessLevelActorChangedEventHandler(this.AccessLevelActorChangedEventHandler);
            }
            remove
            {
                this.AccessLevelActorChangedEvent -= value;
                if (this.AccessLevelActorChangedEvent == null && this.eventObject != null)
                    this.eventObject.AccessLevelActorChanged -= new AccessLevelActorChangedEventHandler(this.AccessLevelActorChangedEventHandler);
            }
        }

        /// <summary>
        /// Document metadata changed event handler
        /// </summary>
        private event DocumentMetadataChangedEventHandler DocumentMetadataChangedEvent;
        /// <summary>
        /// Forwarded by DocumentMetadataChangedEventHandler.
        /// </summary>
        public event DocumentMetadataChangedEventHandler DocumentMetadataChanged
        {
            add
            {
                bool attach = this.DocumentMetadataChangedEvent == null;
                this.DocumentMetadataChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.DocumentMetadataChanged += new DocumentMetadataChangedEventHandler(this.DocumentMetadataChangedEventHandler);
            }
            remove
            {
                this.DocumentMetadataChangedEvent -= value;
                if (this.DocumentMetadataChangedEvent == null && this.eventObject != null)
                    this.eventObject.DocumentMetadataChanged -= new DocumentMetadataChangedEventHandler(this.DocumentMetadataChangedEventHandler);
            }
        }

        /// <summary>
        /// document renamed event handler
        /// </summary>
        private event DocumentRenamedEventHandler DocumentRenamedEvent;
        /// <summary>
        /// Forwarded by DocumentRenamedEventHandler; the attach check compares the private field
        /// against null before adding the new subscriber.
        /// </summary>
        public event DocumentRenamedEventHandler DocumentRenamed
        {
            add
            {
                bool attach = this.DocumentRenamedEvent == null;
                this.DocumentRenamedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.DocumentRenamed += new DocumentRenamedEventHandler(this.DocumentRenamedEventHandler);
            }
            remove
            {
                this.DocumentRenamedEvent -= value;
                if (this.DocumentRenamedEvent == null && this.eventObject != null)
                    this.eventObject.DocumentRenamed -= new DocumentRenamedEventHandler(this.DocumentRenamedEventHandler);
            }
        }

        /// <summary>
        /// document added event handler
        /// </summary>
        private event DocumentAddedEventHandler DocumentAddedEvent;
        /// <summary>
        /// Forwarded by DocumentAddedEventHandler.
        /// </summary>
        public event DocumentAddedEventHandler DocumentAdded
        {
            add
            {
                bool attach = this.DocumentAddedEvent == null;
                this.DocumentAddedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.DocumentAdded += new DocumentAddedEventHandler(this.DocumentAddedEventHandler);
            }
            remove
            {
                this.DocumentAddedEvent -= value;
                if (this.DocumentAddedEvent == null && this.eventObject != null)
                    this.eventObject.DocumentAdded -= new DocumentAddedEventHandler(this.DocumentAddedEventHandler);
            }
        }

        /// <summary>
        /// document status changed event handler
        /// </summary>
        private event DocumentStatusChangedEventHandler DocumentStatusChangedEvent;
        /// <summary>
        /// Forwarded by DocumentStatusChangedEventHandler.
        /// </summary>
        public event DocumentStatusChangedEventHandler DocumentStatusChanged
        {
            add
            {
                bool attach = this.DocumentStatusChangedEvent == null;
                this.DocumentStatusChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.DocumentStatusChanged += new DocumentStatusChangedEventHandler(this.DocumentStatusChangedEventHandler);
            }
            remove
            {
                this.DocumentStatusChangedEvent -= value;
                if (this.DocumentStatusChangedEvent == null && this.eventObject != null)
                    this.eventObject.DocumentStatusChanged -= new DocumentStatusChangedEventHandler(this.DocumentStatusChangedEventHandler);
            }
        }

        /// <summary>
        /// version count changed event handler
        /// </summary>
        private event DocumentVersionCountChangedEventHandler DocumentVersionCountChangedEvent;
        /// <summary>
        /// Forwarded by DocumentVersionCountChangedEventHandler.
        /// </summary>
        public event DocumentVersionCountChangedEventHandler DocumentVersionCountChanged
        {
            add
            {
                bool attach = this.DocumentVersionCountChangedEvent == null;
                this.DocumentVersionCountChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.DocumentVersionCountChanged += new DocumentVersionCountChangedEventHandler(this.DocumentVersionCountChangedEventHandler);
            }
            remove
            {
                this.DocumentVersionCountChangedEvent -= value;
                if (this.DocumentVersionCountChangedEvent == null && this.eventObject != null)
                    this.eventObject.DocumentVersionCountChanged -= new DocumentVersionCountChangedEventHandler(this.DocumentVersionCountChangedEventHandler);
            }
        }

        /// <summary>
        /// document deleted event handler
        /// </summary>
        private event DocumentDeletedChangedEventHandler DocumentDeletedChangedEvent;
        /// <summary>
        /// The public event, private field, remote event and forwarder all use the DeletedChanged
        /// name, and ReConnect relies on that same pairing.
        /// </summary>
        public event DocumentDeletedChangedEventHandler DocumentDeletedChanged
        {
            add
            {
                bool attach = this.DocumentDeletedChangedEvent == null;
                this.DocumentDeletedChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.DocumentDeletedChanged += new DocumentDeletedChangedEventHandler(this.DocumentDeletedChangedEventHandler);
            }
            remove
            {
                this.DocumentDeletedChangedEvent -= value;
                if (this.DocumentDeletedChangedEvent == null && this.eventObject != null)
                    this.eventObject.DocumentDeletedChanged -= new DocumentDeletedChangedEventHandler(this.DocumentDeletedChangedEventHandler);
            }
        }

        /// <summary>
        /// document opened event handler
        /// </summary>
        private event DocumentOpenedEventHandler DocumentOpenedEvent;
        /// <summary>
        /// Forwarded by DocumentOpenedEventHandler.
        /// </summary>
        public event DocumentOpenedEventHandler DocumentOpened
        {
            add
            {
                bool attach = this.DocumentOpenedEvent == null;
                this.DocumentOpenedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.DocumentOpened += new DocumentOpenedEventHandler(this.DocumentOpenedEventHandler);
            }

            remove
            {
                this.DocumentOpenedEvent -= value;
                if (this.DocumentOpenedEvent == null && this.eventObject != null)
                    this.eventObject.DocumentOpened -= new DocumentOpenedEventHandler(this.DocumentOpenedEventHandler);
            }
        }

        /// <summary>
        /// document returned event handler
        /// </summary>
        private event DocumentReturnedEventHandler DocumentReturnedEvent;
        /// <summary>
        /// Forwarded by DocumentReturnedEventHandler.
        /// </summary>
        public event DocumentReturnedEventHandler DocumentReturned
        {
            add
            {
                bool attach = this.DocumentReturnedEvent == null;
                this.DocumentReturnedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.DocumentReturned += new DocumentReturnedEventHandler(this.DocumentReturnedEventHandler);
            }
            remove
            {
                this.DocumentReturnedEvent -= value;
                if (this.DocumentReturnedEvent == null && this.eventObject != null)
                    this.eventObject.DocumentReturned -= new DocumentReturnedEventHandler(this.DocumentReturnedEventHandler);
            }
        }

        /// <summary>
        /// document expiry date changed event handler
        /// </summary>
        private event DocumentExpiryDateChangedEventHandler DocumentExpiryDateChangedEvent;
        /// <summary>
        /// Forwarded by DocumentExpiryDateChangedEventHandler.
        /// </summary>
        public event DocumentExpiryDateChangedEventHandler DocumentExpiryDateChanged
        {
            add
            {
                bool attach = this.DocumentExpiryDateChangedEvent == null;
                this.DocumentExpiryDateChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.DocumentExpiryDateChanged += new DocumentExpiryDateChangedEventHandler(this.DocumentExpiryDateChangedEventHandler);
            }
            remove
            {
                this.DocumentExpiryDateChangedEvent -= value;
                if (this.DocumentExpiryDateChangedEvent == null && this.eventObject != null)
                    this.eventObject.DocumentExpiryDateChanged -= new DocumentExpiryDateChangedEventHandler(this.DocumentExpiryDateChangedEventHandler);
            }
        }

        /// <summary>
        /// document access level changed event handler
        /// </summary>
        private event DocumentAccessLevelChangedEventHandler DocumentAccessLevelChangedEvent;
        /// <summary>
        /// Forwarded by DocumentAccessLevelChangedEventHandler. This is separate from
        /// AccessLevelChanged, which has its own field and forwarder.
        /// </summary>
        public event DocumentAccessLevelChangedEventHandler DocumentAccessLevelChanged
        {
            add
            {
                bool attach = this.DocumentAccessLevelChangedEvent == null;
                this.DocumentAccessLevelChangedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.DocumentAccessLevelChanged += new DocumentAccessLevelChangedEventHandler(this.DocumentAccessLevelChangedEventHandler);
            }
            remove
            {
                this.DocumentAccessLevelChangedEvent -= value;
                if (this.DocumentAccessLevelChangedEvent == null && this.eventObject != null)
                    this.eventObject.DocumentAccessLevelChanged -= new DocumentAccessLevelChangedEventHandler(this.DocumentAccessLevelChangedEventHandler);
            }
        }

        /// <summary>
        /// collaboration received event handler
        /// </summary>
        private event CollaborationReceivedEventHandler CollaborationReceivedEvent;
        /// <summary>
        /// Forwarded by CollaborationReceivedEventHandler.
        /// </summary>
        public event CollaborationReceivedEventHandler CollaborationReceived
        {
            add
            {
                bool attach = this.CollaborationReceivedEvent == null;
                this.CollaborationReceivedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.CollaborationReceived += new CollaborationReceivedEventHandler(this.CollaborationReceivedEventHandler);
            }
            remove
            {
                this.CollaborationReceivedEvent -= value;
                if (this.CollaborationReceivedEvent == null && this.eventObject != null)
                    this.eventObject.CollaborationReceived -= new CollaborationReceivedEventHandler(this.CollaborationReceivedEventHandler);
            }
        }

        /// <summary>
        /// collaboratin received de active event handler
        /// </summary>
        private event CollaborationReceivedDeActiveEventHandler CollaborationReceivedDeActiveEvent;
        /// <summary>
        /// Forwarded by CollaborationReceivedDeActiveEventHandler.
        /// </summary>
        public event CollaborationReceivedDeActiveEventHandler CollaborationReceivedDeActive
        {
            add
            {
                bool attach = this.CollaborationReceivedDeActiveEvent == null;
                this.CollaborationReceivedDeActiveEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.CollaborationReceivedDeActive += new CollaborationReceivedDeActiveEventHandler(this.CollaborationReceivedDeActiveEventHandler);
            }
            remove
            {
                this.CollaborationReceivedDeActiveEvent -= value;
                if (this.CollaborationReceivedDeActiveEvent == null && this.eventObject != null)
                    this.eventObject.CollaborationReceivedDeActive -= new CollaborationReceivedDeActiveEventHandler(this.CollaborationReceivedDeActiveEventHandler);
            }
        }

        /// <summary>
        /// Collaboration sent event handler
        /// </summary>
        private event CollaborationSentEventHandler CollaborationSentEvent;
        /// <summary>
        /// Forwarded by CollaborationSentEventHandler.
        /// </summary>
        public event CollaborationSentEventHandler CollaborationSent
        {
            add
            {
                bool attach = this.CollaborationSentEvent == null;
                this.CollaborationSentEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.CollaborationSent += new CollaborationSentEventHandler(this.CollaborationSentEventHandler);
            }
            remove
            {
                this.CollaborationSentEvent -= value;
                if (this.CollaborationSentEvent == null && this.eventObject != null)
                    this.eventObject.CollaborationSent -= new CollaborationSentEventHandler(this.CollaborationSentEventHandler);
            }
        }

        /// <summary>
        /// Collaboratin sent de active event handler
        /// </summary>
        private event CollaborationSentDeActiveEventHandler CollaborationSentDeActiveEvent;
        /// <summary>
        /// Forwarded by CollaborationSentDeActiveEventHandler.
        /// </summary>
        public event CollaborationSentDeActiveEventHandler CollaborationSentDeActive
        {
            add
            {
                bool attach = this.CollaborationSentDeActiveEvent == null;
                this.CollaborationSentDeActiveEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.CollaborationSentDeActive += new CollaborationSentDeActiveEventHandler(this.CollaborationSentDeActiveEventHandler);
            }
            remove
            {
                this.CollaborationSentDeActiveEvent -= value;
                if (this.CollaborationSentDeActiveEvent == null && this.eventObject != null)
                    this.eventObject.CollaborationSentDeActive -= new CollaborationSentDeActiveEventHandler(this.CollaborationSentDeActiveEventHandler);
            }
        }

        /// <summary>
        /// Schema added event hadler
        /// </summary>
        private event SchemaAddedEventHandler SchemaAddedEvent;
        /// <summary>
        /// Forwarded by SchemaAddedEventHandler.
        /// </summary>
        public event SchemaAddedEventHandler SchemaAdded
        {
            add
            {
                bool attach = this.SchemaAddedEvent == null;
                this.SchemaAddedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.SchemaAdded += new SchemaAddedEventHandler(this.SchemaAddedEventHandler);
            }
            remove
            {
                this.SchemaAddedEvent -= value;
                if (this.SchemaAddedEvent == null && this.eventObject != null)
                    this.eventObject.SchemaAdded -= new SchemaAddedEventHandler(this.SchemaAddedEventHandler);
            }
        }

        /// <summary>
        /// Schema removed event handler
        /// </summary>
        private event SchemaRemovedEventHandler SchemaRemovedEvent;
        /// <summary>
        /// Forwarded by SchemaRemovedEventHandler.
        /// </summary>
        public event SchemaRemovedEventHandler SchemaRemoved
        {
            add
            {
                bool attach = this.SchemaRemovedEvent == null;
                this.SchemaRemovedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.SchemaRemoved += new SchemaRemovedEventHandler(this.SchemaRemovedEventHandler);
            }
            remove
            {
                this.SchemaRemovedEvent -= value;
                if (this.SchemaRemovedEvent == null && this.eventObject != null)
                    this.eventObject.SchemaRemoved -= new SchemaRemovedEventHandler(this.SchemaRemovedEventHandler);
            }
        }

        /// <summary>
        /// Schema updated event handler
        /// </summary>
        private event SchemaUpdatedEventHandler SchemaUpdatedEvent;
        /// <summary>
        /// Forwarded by SchemaUpdatedEventHandler; this is the last of the forwarded events,
        /// matching the last check in ReConnect.
        /// </summary>
        public event SchemaUpdatedEventHandler SchemaUpdated
        {
            add
            {
                bool attach = this.SchemaUpdatedEvent == null;
                this.SchemaUpdatedEvent += value;
                if (attach && this.eventObject != null)
                    this.eventObject.SchemaUpdated += new SchemaUpdatedEventHandler(this.SchemaUpdatedEventHandler);
            }
            remove
            {
                this.SchemaUpdatedEvent -= value;
                if (this.SchemaUpdatedEvent == null && this.eventObject != null)
                    this.eventObject.SchemaUpdated -= new SchemaUpdatedEventHandler(this.SchemaUpdatedEventHandler);
            }
        }

        /// <summary>
        /// Initializes a new instance of the EventServer class.
        /// </summary>
        public EventServer()
        {
            this.connected = false;
            this.tag = null;
            // IntervalCheck is read while the field is still 0, so the timer is built with 60,000
            // ms. System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler runs
            // on a different thread from the code that calls Connect or subscribes.
            checkAliveTimer = new System.Timers.Timer(IntervalCheck);
            checkAliveTimer.Elapsed += new System.Timers.ElapsedEventHandler(checkAliveTimer_Elapsed);
            // Stays off until Connect has set a host and port, so no probe is made with null
            // values.
            checkAliveTimer.Enabled = false;
        }

        /// <summary>
        /// Connect LansaRel event server
        /// </summary>
        /// <param name="server">server(host) to connect (e.g., localhost)</param>
        /// <param name="port">port to connect (e.g., 10171)</param>
        /// <returns>true if connected successfully, false otherwise</returns>
        public bool Connect(string server, int port)
        {
            // Stored first because ReConnect and the timer both build the URL from these fields.
            this.server = server;
            this.port = port.ToString();
    		try
    		{
	            // With assign set to true, forwarders are attached for every event that already
	            // has local subscribers, which covers handlers added before Connect. ReConnect
	            // catches its own exceptions and returns false, so connection failures never reach
	            // the catch here.
	            this.ReConnect(true);
    	        // Enabled whether or not the first attempt got through, so the timer goes on
    	        // retrying after a failed Connect.
    	        checkAliveTimer.Enabled = true;
    		}
            catch
            {
            }
            // Returns the field rather than ReConnect's result. On failure the field keeps its
            // earlier value, which is false for a new instance.
            return this.connected;
        }

        /// <summary>
        /// Runs once per interval. While connected, it checks that the remote ActivationTime still
        /// matches the stored one, and any difference, including a failed read, clears Connected.
        /// While disconnected, it contacts the server only on ticks where counter equals the ratio
        /// field. After a successful probe it calls ReConnect, asking it to reattach forwarders
        /// only if the activation time changed.
        /// </summary>
        private void checkAliveTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        	// counter climbs from 0 to startCheckRatio + 1 and then wraps to 0, a cycle of
        	// startCheckRatio + 2 ticks. With the field at 0 (never set), it goes 1, 0, 1, 0, so a
        	// retry comes every 2nd tick. With 2, it goes 1, 2, 3, 0, 1, 2, so the retry comes on
        	// tick 2 and then every 4th tick.
        	counter = counter > startCheckRatio ? 0 : counter + 1;
            // 0 stands for "no reading". Both branches leave it at 0 when the remote call throws.
            long newActivationTime = 0;
            if (this.connected)
            {
                // A remoting failure is swallowed here. The 0 left behind then differs from the
                // stored time and marks the link as lost.
                try { newActivationTime = this.eventObject.ActivationTime; }
                catch{}
                // This catches both a restarted server, which returns a new time, and an
                // unreachable one, which leaves 0.
                if (this.activationTime != newActivationTime)
                {
                    // Resetting the counter restarts the retry cycle. With a ratio of 3 the first
                    // retry comes 3 ticks later (values 1, 2, 3); with the field at 0 it comes 2
                    // ticks later.
                    counter = 0;
                    this.connected = false;
                }
            } 
            else
            { 
                // Only one tick in each cycle contacts the server; the other ticks return without
                // any remote call.
                if (counter == startCheckRatio)
                {
                    try
                    {
                        // The proxy is replaced before the probe, so even when the probe throws,
                        // eventObject is left holding this new proxy.
                        this.eventObject = (EventObject)Activator.GetObject(typeof(EventObject), string.Format("tcp://{0}:{1}/LansaRelEvents", this.server, this.port));
                        newActivationTime = this.eventObject.ActivationTime;
                    }
                    catch{}
		            // A reading of 0 counts as unreachable and skips ReConnect. If the time
		            // matches the stored one, nothing here detached the forwarders from that
		            // instance, so ReConnect(false) only refreshes the state. A different time
		            // means another instance, so ReConnect(true) attaches the forwarders again.
		            // For example, with 500 stored, a reading of 500 gives assign false and a
		            // reading of 700 gives assign true.
		            if (newActivationTime != 0) ReConnect(newActivationTime != activationTime);
                }
            }
        }

        /// <summary>
        /// Builds a fresh proxy, probes it with one ActivationTime read, optionally attaches
        /// forwarders, and then records success. Every exception is swallowed. The state fields are
        /// set only after all steps succeed, so a failure leaves activationTime and connected
        /// unchanged, though eventObject may already hold the new proxy.
        /// </summary>
        private bool ReConnect(bool assign)
        {
            // This local shadows the field of the same name. It is the return value, while the
            // field is set separately below.
            bool connected = false;
            try
            {
                this.eventObject = (EventObject) Activator.GetObject(typeof(EventObject), string.Format("tcp://{0}:{1}/LansaRelEvents", this.server, this.port));
                // The first real remote call. With the server down it throws, and nothing below it
                // runs.
                long newActivationTime = this.eventObject.ActivationTime;
                // Only events with at least one local subscriber get a forwarder here. Events
                // subscribed later attach theirs through their add accessor, which now finds a
                // non-null eventObject.
                if (assign)
                {
                    // If an exception occurs partway through these checks, the forwarders already
                    // attached stay on the remote object while activationTime and connected keep
                    // their previous values.
                    if (this.PeerStatusChangedEvent != null)
                        eventObject.PeerStatusChanged += new PeerStatusChangedEventHandler(PeerStatusChangedEventHandler);

                    if (this.PeerSettingsChangedEvent != null)
                        eventObject.PeerSettingsChanged += new PeerSettingsChangedEventHandler(PeerSettingsChangedEventHandler);

                    if (this.SpaceSecurityChangedEvent != null)
                        eventObject.SpaceSecurityChanged += new SpaceSecurityChangedEventHandler(SpaceSecurityChangedEventHandler);

                    if (this.AssociatedDocumentTypeChangedEvent != null)
                        eventObject.AssociatedDocumentTypeChanged += new AssociatedDocumentTypeChangedEventHandler(AssociatedDocumentTypeChangedEventHandler);

                    if (this.AssociatedDriverChangedEvent != null)
                        eventObject.AssociatedDriverChanged += new AssociatedDriverChangedEventHandler(AssociatedDriverChangedEventHandler);

                    if (this.ActorPrivilegeChangedEvent != null)
                        eventObject.ActorPrivilegeChanged += new ActorPrivilegeChangedEventHandler(ActorPrivilegeChangedEventHandler);

                    if (this.AccessLevelChangedEvent != null)
                        eventObject.AccessLevelChanged += new AccessLevelChangedEventHandler(AccessLevelChangedEventHandler);

                    if (this.AccessLevelActorChangedEvent != null)
                        eventObject.AccessLevelActorChanged += new AccessLevelActorChangedEventHandler(AccessLevelActorChangedEventHandler);

                    if (this.DocumentMetadataChangedEvent != null)
                        eventObject.DocumentMetadataChanged += new DocumentMetadataChangedEventHandler(DocumentMetadataChangedEventHandler);

                    if (this.DocumentRenamedEvent != null)
                        eventObject.DocumentRenamed += new DocumentRenamedEventHandler(DocumentRenamedEventHandler);

                    if (this.DocumentAddedEvent != null)
                        eventObject.DocumentAdded += new DocumentAddedEventHandler(DocumentAddedEventHandler);

                    if (this.DocumentStatusChangedEvent != null)
                        eventObject.DocumentStatusChanged += new DocumentStatusChangedEventHandler(DocumentStatusChangedEventHandler);

                    if (this.DocumentVersionCountChangedEvent != null)
                        eventObject.DocumentVersionCountChanged += new DocumentVersionCountChangedEventHandler(DocumentVersionCountChangedEventHandler);

                    if (this.DocumentDeletedChangedEvent != null)
                        eventObject.DocumentDeletedChanged += new DocumentDeletedChangedEventHandler(DocumentDeletedChangedEventHandler);

                    if (this.DocumentOpenedEvent != null)
                        eventObject.DocumentOpened += new DocumentOpenedEventHandler(DocumentOpenedEventHandler);

                    if (this.DocumentReturnedEvent != null)
                        eventObject.DocumentReturned += new DocumentReturnedEventHandler(DocumentReturnedEventHandler);

                    if (this.DocumentExpiryDateChangedEvent != null)
                        eventObject.DocumentExpiryDateChanged += new DocumentExpiryDateChangedEventHandler(DocumentExpiryDateChangedEventHandler);

                    if (this.DocumentAccessLevelChangedEvent != null)
                        eventObject.DocumentAccessLevelChanged += new DocumentAccessLevelChangedEventHandler(DocumentAccessLevelChangedEventHandler);

                    if (this.CollaborationReceivedEvent != null)
                        eventObject.CollaborationReceived += new CollaborationReceivedEventHandler(CollaborationReceivedEventHandler);

                    if (this.CollaborationReceivedDeActiveEvent != null)
                        eventObject.CollaborationReceivedDeActive += new CollaborationReceivedDeActiveEventHandler(CollaborationReceivedDeActiveEventHandler);

                    if (this.CollaborationSentEvent != null)
                        eventObject.CollaborationSent += new CollaborationSentEventHandler(CollaborationSentEventHandler);

                    if (this.CollaborationSentDeActiveEvent != null)
                        eventObject.CollaborationSentDeActive += new CollaborationSentDeActiveEventHandler(CollaborationSentDeActiveEventHandler);

                    if (this.SchemaAddedEvent != null)
                        eventObject.SchemaAdded += new SchemaAddedEventHandler(SchemaAddedEventHandler);

                    if (this.SchemaRemovedEvent != null)
                        eventObject.SchemaRemoved += new SchemaRemovedEventHandler(SchemaRemovedEventHandler);

                    if (this.SchemaUpdatedEvent != null)
                        eventObject.SchemaUpdated += new SchemaUpdatedEventHandler(SchemaUpdatedEventHandler);
                }
                // Stored only after the probe and every attach have succeeded, so the timer's next
                // comparison is against this instance's time.
                this.activationTime = newActivationTime;
                this.connected = true;
                connected = true;
            }
            catch{}
            // true only when the whole try block completed; false says nothing about the connected
            // field, which keeps its previous value.
            return connected;
        }

        /// <summary>
        /// Runs when the remote object raises PeerStatusChanged through the forwarder attached by
        /// the accessor or by ReConnect. It passes the original sender and args on unchanged and
        /// does nothing if no local subscriber remains. An exception thrown by a subscriber
        /// propagates out of this method.
        /// </summary>
        public void PeerStatusChangedEventHandler(object sender, PeerStatusChangedEventArgs e)
        {
            if (this.PeerStatusChangedEvent != null)
            {
                this.PeerStatusChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Remote PeerSettingsChanged ends up here and is relayed to the private event, or dropped
        /// if it has no subscribers.
        /// </summary>
        public void PeerSettingsChangedEventHandler(object sender, PeerSettingsChangedEventArgs e)
        {
            if (this.PeerSettingsChangedEvent != null)
            {
                this.PeerSettingsChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote SpaceSecurityChanged to local subscribers. The null check covers the
        /// case where the last subscriber left but detaching has not yet taken effect.
        /// </summary>
        public void SpaceSecurityChangedEventHandler(object sender, SpaceSecurityChangedEventArgs e)
        {
            if (this.SpaceSecurityChangedEvent != null)
            {
                this.SpaceSecurityChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote AssociatedDocumentTypeChanged. The args type is unchanged, so
        /// subscribers see the remote object's values.
        /// </summary>
        public void AssociatedDocumentTypeChangedEventHandler(object sender,
            AssociatedDocumentTypeChangedEventArgs e)
        {
            if (this.AssociatedDocumentTypeChangedEvent != null)
            {
                this.AssociatedDocumentTypeChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote AssociatedDriverChanged to local subscribers.
        /// </summary>
        public void AssociatedDriverChangedEventHandler(object sender, AssociatedDriverChangedEventArgs e)
        {
            if (this.AssociatedDriverChangedEvent != null)
            {
                this.AssociatedDriverChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote ActorPrivilegeChanged. Its add and remove accessors bind this method
        /// without this., which gives the same delegate.
        /// </summary>
        public void ActorPrivilegeChangedEventHandler(object sender, ActorPrivilegeChangedEventArgs e)
        {
            if (this.ActorPrivilegeChangedEvent != null)
            {
                this.ActorPrivilegeChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote AccessLevelChanged to local subscribers.
        /// </summary>
        public void AccessLevelChangedEventHandler(object sender, AccessLevelChangedEventArgs e)
        {
            if (this.AccessLevelChangedEvent != null)
            {
                this.AccessLevelChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote AccessLevelActorChanged to local subscribers.
        /// </summary>
        public void AccessLevelActorChangedEventHandler(object sender, AccessLevelActorChangedEventArgs e)
        {
            if (this.AccessLevelActorChangedEvent != null)
            {
                this.AccessLevelActorChangedEvent(sender, e);
            }
        }
       
        /// <summary>
        /// Relays the remote DocumentMetadataChanged to local subscribers.
        /// </summary>
        public void DocumentMetadataChangedEventHandler(object sender, DocumentMetadataChangedEventArgs e)
        {
            if (this.DocumentMetadataChangedEvent != null)
            {
                this.DocumentMetadataChangedEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Relays the remote DocumentRenamed to local subscribers.
        /// </summary>
        public void DocumentRenamedEventHandler(object sender, DocumentRenamedEventArgs e)
        {
            if (this.DocumentRenamedEvent != null)
            {
                this.DocumentRenamedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote DocumentAdded to local subscribers.
        /// </summary>
        public void DocumentAddedEventHandler(object sender, DocumentAddedEventArgs e)
        {
            if (this.DocumentAddedEvent != null)
            {
                this.DocumentAddedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote DocumentStatusChanged to local subscribers.
        /// </summary>
        public void DocumentStatusChangedEventHandler(object sender, DocumentStatusChangedEventArgs e)
        {
            if (this.DocumentStatusChangedEvent != null)
            {
                this.DocumentStatusChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote DocumentVersionCountChanged to local subscribers.
        /// </summary>
        public void DocumentVersionCountChangedEventHandler(object sender, DocumentVersionCountChangedEventArgs e)
        {
            if (this.DocumentVersionCountChangedEvent != null)
            {
                this.DocumentVersionCountChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote DocumentDeletedChanged to local subscribers.
        /// </summary>
        public void DocumentDeletedChangedEventHandler(object sender, DocumentDeletedChangedEventArgs e)
        {
            if (this.DocumentDeletedChangedEvent != null)
            {
                this.DocumentDeletedChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote DocumentOpened to local subscribers.
        /// </summary>
        public void DocumentOpenedEventHandler(object sender, DocumentOpenedEventArgs e)
        {
            if (this.DocumentOpenedEvent != null)
            {
                this.DocumentOpenedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote DocumentReturned to local subscribers.
        /// </summary>
        public void DocumentReturnedEventHandler(object sender, DocumentReturnedEventArgs e)
        {
            if (this.DocumentReturnedEvent != null)
            {
                this.DocumentReturnedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote DocumentExpiryDateChanged to local subscribers.
        /// </summary>
        public void DocumentExpiryDateChangedEventHandler(object sender, DocumentExpiryDateChangedEventArgs e)
        {
            if (this.DocumentExpiryDateChangedEvent != null)
            {
                this.DocumentExpiryDateChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote DocumentAccessLevelChanged to local subscribers.
        /// </summary>
        public void DocumentAccessLevelChangedEventHandler(object sender, DocumentAccessLevelChangedEventArgs e)
        {
            if (this.DocumentAccessLevelChangedEvent != null)
            {
                this.DocumentAccessLevelChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote CollaborationReceived to local subscribers.
        /// </summary>
        public void CollaborationReceivedEventHandler(object sender, CollaborationReceivedEventArgs e)
        {
            if (this.CollaborationReceivedEvent != null)
            {
                this.CollaborationReceivedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote CollaborationReceivedDeActive to local subscribers.
        /// </summary>
        public void CollaborationReceivedDeActiveEventHandler(object sender, CollaborationReceivedDeActiveEventArgs e)
        {
            if (this.CollaborationReceivedDeActiveEvent != null)
            {
                this.CollaborationReceivedDeActiveEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote CollaborationSent to local subscribers.
        /// </summary>
        public void CollaborationSentEventHandler(object sender, CollaborationSentEventArgs e)
        {
            if (this.CollaborationSentEvent != null)
            {
                this.CollaborationSentEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote CollaborationSentDeActive to local subscribers.
        /// </summary>
        public void CollaborationSentDeActiveEventHandler(object sender, CollaborationSentDeActiveEventArgs e)
        {
            if (this.CollaborationSentDeActiveEvent != null)
            {
                this.CollaborationSentDeActiveEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote SchemaAdded to local subscribers.
        /// </summary>
        public void SchemaAddedEventHandler(object sender, SchemaAddedEventArgs e)
        {
            if (this.SchemaAddedEvent != null)
            {
                this.SchemaAddedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote SchemaRemoved to local subscribers.
        /// </summary>
        public void SchemaRemovedEventHandler(object sender, SchemaRemovedEventArgs e)
        {
            if (this.SchemaRemovedEvent != null)
            {
                this.SchemaRemovedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays the remote SchemaUpdated to local subscribers.
        /// </summary>
        public void SchemaUpdatedEventHandler(object sender, SchemaUpdatedEventArgs e)
        {
            if (this.SchemaUpdatedEvent != null)
            {
                this.SchemaUpdatedEvent(sender, e);
            }
        }

        /// <summary>
        /// Passes the current proxy, the matching Event member, and the parameters boxed in
        /// declaration order to EventRaiser.Raise. The proxy is whatever the last attempt stored,
        /// which is null before Connect and possibly a proxy whose probe failed. Connected is not
        /// checked first.
        /// </summary>
        public void OnPeerStatusChanged(string peerIP, int newStatus, string reserved)
        {
            EventRaiser.Raise(this.eventObject, 
                Event.PeerStatusChanged, 
                new object[] { peerIP, newStatus, reserved });
        }
        
        /// <summary>
        /// Sends a one-element array holding only the reserved string.
        /// </summary>
        public void OnPeerSettingsChanged(string reserved)
        {
            EventRaiser.Raise(this.eventObject, 
                Event.PeerSettingsChanged, 
				new object[] { reserved });
        }

        /// <summary>
        /// spaceID is boxed as an int at index 0, and the reserved string follows it.
        /// </summary>
        public void OnSpaceSecurityChanged(int spaceID, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.SpaceSecurityChanged, new object[] { spaceID, reserved });
        }

        /// <summary>
        /// Four strings in parameter order: the extension, the old and new IDs, and then reserved.
        /// </summary>
        public void OnAssociatedDocumentTypeChanged(string extension, string oldSchameID, string newSchameID, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.AssociatedDocumentTypeChanged, new object[] { extension, oldSchameID, newSchameID, reserved });
        }

        /// <summary>
        /// Three strings in parameter order, with reserved last.
        /// </summary>
        public void OnAssociatedDriverChanged(string schemaID, string driver, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.AssociatedDriverChanged, new object[] { schemaID, driver, reserved });
        }

        /// <summary>
        /// The two privilege ints are boxed between the actor string and reserved.
        /// </summary>
        public void OnActorPrivilegeChanged(string actorId, int oldPrivilege, int newPrivilege, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.ActorPrivilegeChanged, new object[] { actorId, oldPrivilege, newPrivilege, reserved });
        }

        /// <summary>
        /// Both access levels are boxed ints, followed by reserved.
        /// </summary>
        public void OnAccessLevelChanged(int oldAccessLevel, int newAccessLevel, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.AccessLevelChanged, new object[] { oldAccessLevel, newAccessLevel, reserved });
        }

        /// <summary>
        /// The two bools are boxed after the access level and actor string, and reserved comes last
        /// in the five-element array.
        /// </summary>
        public void OnAccessLevelActorChanged(int accessLevel, string actorId, bool added, bool allowed, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.AccessLevelActorChanged, new object[] { accessLevel, actorId, added, allowed, reserved });
        }

        /// <summary>
        /// docId is boxed at index 0, followed by the from and to strings and reserved.
        /// </summary>
        public void OnDocumentMetadataChanged(int docId, string from, string to, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.DocumentMetadataChanged, new object[] { docId, from, to, reserved });
        }

        /// <summary>
        /// docId, then the old and new names, and then reserved.
        /// </summary>
        public void OnDocumentRenamed(int docId, string oldName, string newName, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.DocumentRenamed, new object[] { docId, oldName, newName, reserved });
        }

        /// <summary>
        /// A two-element array: the boxed docId and reserved.
        /// </summary>
        public void OnDocumentAdded(int docId, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.DocumentAdded, new object[] { docId, reserved});
        }

        /// <summary>
        /// This is one of the two six-element arrays. The three ints come first, then
        /// newLastVersion, by and reserved.
        /// </summary>
        public void OnDocumentStatusChanged(int docId, int oldStatus, int newStatus, string newLastVersion, string by, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.DocumentStatusChanged, new object[] { docId, oldStatus, newStatus, newLastVersion, by, reserved });
        }

        /// <summary>
        /// The same six-element layout as OnDocumentStatusChanged, with the version counts in place
        /// of the statuses.
        /// </summary>
        public void OnDocumentVersionCountChanged(int docId, int oldVersionCount, int newVersionCount, string newLastVersion, string by, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.DocumentVersionCountChanged, new object[] { docId, oldVersionCount, newVersionCount, newLastVersion, by, reserved });
        }

        /// <summary>
        /// docId, the old and new delete-status ints, and then reserved.
        /// </summary>
        public void OnDocumentDeletedChanged(int docId, int oldDeleteStatus, int newDeleteStatus, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.DocumentDeletedChanged, new object[] { docId, oldDeleteStatus, newDeleteStatus, reserved });
        }

        /// <summary>
        /// Sends the open activity id rather than a document id, followed by reserved.
        /// </summary>
        public void OnDocumentOpened(int openActivityId, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.DocumentOpened, new object[] { openActivityId, reserved });
        }

        /// <summary>
        /// docId and the two access-level ints are boxed, followed by reserved.
        /// </summary>
        public void OnDocumentAccessLevelChanged(int docId, int oldAccessLevel, int newAccessLevel, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.DocumentAccessLevelChanged, new object[] { docId, oldAccessLevel, newAccessLevel, reserved });
        }

        /// <summary>
        /// Like OnDocumentOpened, this sends an open activity id and reserved.
        /// </summary>
        public void OnDocumentReturned(int openActivityId, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.DocumentReturned, new object[] { openActivityId, reserved });
        }

        /// <summary>
        /// The expiry dates are passed as boxed longs, unlike the int-valued fields of the other
        /// document events.
        /// </summary>
        public void OnDocumentExpiryDateChanged(int docId, long oldExpiryDate, long newExpiryDate, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.DocumentExpiryDateChanged, new object[] { docId, oldExpiryDate, newExpiryDate, reserved });
        }

        /// <summary>
        /// activityId is boxed, followed by the receiver string and reserved.
        /// </summary>
        public void OnCollaborationReceived(int activityId, string reciverACRID, string reserved)
        {
            EventRaiser.Raise(this.eventObject, 
                Event.CollaborationReceived, 
                new object[] { activityId, reciverACRID, reserved });
        }

        /// <summary>
        /// activityId, the actor and peer-name strings, and then reserved.
        /// </summary>
        public void OnCollaborationSent(int activityId, string ActorID, string PeerName, string reserved)
        {
            EventRaiser.Raise(this.eventObject, 
                Event.CollaborationSent,
                new object[] { activityId, ActorID, PeerName, reserved });
        }

        /// <summary>
        /// The same four-element layout as OnCollaborationSent, raised under the DeActive event
        /// member.
        /// </summary>
        public void OnCollaborationSentDeActive(int activityId, string ActorID, string PeerName, string reserved)
        {
            EventRaiser.Raise(this.eventObject,
                Event.CollaborationSentDeActive,
                new object[] { activityId, ActorID, PeerName, reserved });
        }

        /// <summary>
        /// The same three-element layout as OnCollaborationReceived, raised under the DeActive
        /// event member.
        /// </summary>
        public void OnCollaborationReceivedDeActive(int activityId, string reciverACRID, string reserved)
        {
            EventRaiser.Raise(this.eventObject,
                Event.CollaborationReceivedDeActive,
                new object[] { activityId, reciverACRID, reserved });
        }

        /// <summary>
        /// A two-element array of schema id and reserved.
        /// </summary>
        public void OnSchemaAdded(string schemaId, string reserved)
        {
            EventRaiser.Raise(this.eventObject, 
                Event.SchemaAdded, 
                new object[] { schemaId, reserved });
        }

        /// <summary>
        /// A two-element array of schema id and reserved, raised under SchemaRemoved.
        /// </summary>
        public void OnSchemaRemoved(string schemaId, string reserved)
        {
            EventRaiser.Raise(this.eventObject, 
                Event.SchemaRemoved, 
                new object[] { schemaId, reserved });
        }

        /// <summary>
        /// A two-element array of schema id and reserved, raised under SchemaUpdated.
        /// </summary>
        public void OnSchemaUpdated(string schemaId, string reserved)
        {
            EventRaiser.Raise(this.eventObject, Event.SchemaUpdated, new object[] { schemaId, reserved });
        }

        /// <summary>
        /// This method is required to keep infinite lifetime service of the EventServer object
        /// </summary>
        /// <returns>null always</returns>
        public override object InitializeLifetimeService()
        {
            // A null lease means the remoting runtime does not disconnect this object for
            // inactivity. The remote publisher holds delegates to the forwarding methods above,
            // and those must stay callable for as long as this subscription lasts.
            return null;
        }
	}
}
