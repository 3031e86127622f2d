/*
 * Argument classes, one per event kind, that EventInvoker casts args to according to the Event
 * value before passing them to that kind's handler. Each is marked Serializable, exposes its data
 * as public fields, and only copies its constructor parameters into them with no checks, so null
 * strings and any integer values pass through unchanged. Every class ends with a Reserved string
 * that nothing shown reads. Classes with identical fields stay separate types because the dispatch
 * casts to the exact class, so an instance of a look-alike type fails that cast.
 */
namespace LansaRel.Events
{
	using System;

	#region PeerStatusChanged
	/// <summary>
	/// Serializable lets the runtime formatters copy instances, as happens when they are passed by
	/// value across AppDomain or remoting boundaries; it requires every field to be serializable
	/// too, which string, int, long and bool all are.
	/// </summary>
	[Serializable]
	public class PeerStatusChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Field names differ from the parameters only by case, so this. is optional here, unlike
		/// in the schema classes.
		/// </summary>
		public string PeerIP;
		/// <summary>
		/// Taken as given; no range is checked, and its meaning is set by the code that raises the
		/// event.
		/// </summary>
		public int NewStatus;
        public string Reserved;

        public PeerStatusChangedEventArgs( string peerIP, int newStatus, string reserved )
		{
			this.PeerIP = peerIP;
			this.NewStatus = newStatus;
            this.Reserved = reserved;
		}
	}
	#endregion

	#region PeerSettingsChanged
	[Serializable]
	public class PeerSettingsChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// The only field, so handlers learn that settings changed but get no details of what
		/// changed.
		/// </summary>
		public string Reserved;

		public PeerSettingsChangedEventArgs( string reserved )
		{
			this.Reserved = reserved;
		}
	}
	#endregion

	#region SpaceSecurityChanged
	[Serializable]
	public class SpaceSecurityChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// An int identifier, unlike the string IDs used by the actor and schema classes.
		/// </summary>
		public int SpaceID;
		public string Reserved;

		public SpaceSecurityChangedEventArgs( int spaceID, string reserved )
		{
			this.SpaceID = spaceID;
			this.Reserved = reserved;
		}
	}
	#endregion

	#region AssociatedDocumentTypeChanged
	[Serializable]
	public class AssociatedDocumentTypeChangedEventArgs : System.EventArgs
	{
		public string Extension;
		/// <summary>
		/// The previous and new values travel together as plain strings with no check, so either
		/// may be null.
		/// </summary>
		public string OldSchameID;
		public string NewSchameID;
		public string Reserved;

		public AssociatedDocumentTypeChangedEventArgs( string extension, string oldSchameID, string newSchameID, string reserved )
		{
			Extension = extension;
			OldSchameID = oldSchameID;
			NewSchameID = newSchameID;
			Reserved = reserved;
		}
	}
	#endregion

	#region AssociatedDriverChanged
	[Serializable]
	public class AssociatedDriverChangedEventArgs : System.EventArgs
	{
		public string SchemaID;
		public string Driver;
		public string Reserved;

		public AssociatedDriverChangedEventArgs( string schemaID, string driver, string reserved )
		{
			SchemaID = schemaID;
			Driver = driver;
			Reserved = reserved;
		}
	}
	#endregion


	#region ActorPrivilegeChanged
	[Serializable]
	public class ActorPrivilegeChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// A string key, while the privilege values are ints; both old and new are given so a
		/// handler can compare them without a lookup.
		/// </summary>
		public string ActorId;
		public int OldPrivilege;
		public int NewPrivilege;
		public string Reserved;

		public ActorPrivilegeChangedEventArgs( string actorId, int oldPrivilege, int newPrivilege, string reserved )
		{
			ActorId = actorId;
			OldPrivilege = oldPrivilege;
			NewPrivilege = newPrivilege;
			Reserved = reserved;
		}
	}
	#endregion

	#region AccessLevelChanged
	[Serializable]
	public class AccessLevelChangedEventArgs : System.EventArgs
	{
		public int OldAccessLevel;
		public int NewAccessLevel;
		public string Reserved;

		public AccessLevelChangedEventArgs( int oldAccessLevel, int newAccessLevel, string reserved )
		{
			OldAccessLevel = oldAccessLevel;
			NewAccessLevel = newAccessLevel;
			Reserved = reserved;
		}
	}
	#endregion

	#region AccessLevelActorsChanged
	[Serializable]
	public class AccessLevelActorChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Added and Allowed are independent flags, so all four true/false combinations can be
		/// constructed.
		/// </summary>
		public int AccessLevel;
		public string ActorId;
		public bool Added;
		public bool Allowed;
		public string Reserved;

		public AccessLevelActorChangedEventArgs( int accessLevel, string actorId, bool added, bool allowed, string reserved )
		{
			AccessLevel = accessLevel;
			ActorId = actorId;
			Added = added;
			Allowed = allowed;
			Reserved = reserved;
		}
	}
	#endregion

	#region DocumentMetadataChanged
	[Serializable]
	public class DocumentMetadataChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// From and To hold the values before and after the change as strings.
		/// </summary>
		public int DocId;
		public string From;
		public string To;
		public string Reserved;

		public DocumentMetadataChangedEventArgs( int docId, string from, string to, string reserved )
		{
			DocId = docId;
			From = from;
			To = to;
			Reserved = reserved;
		}
	}
	#endregion

	#region DocumentRenamed
	[Serializable]
	public class DocumentRenamedEventArgs : System.EventArgs
	{
		public int DocId;
		public string OldName;
		public string NewName;
		public string Reserved;

		public DocumentRenamedEventArgs( int docId, string oldName, string newName, string reserved )
		{
			DocId = docId;
			OldName = oldName;
			NewName = newName;
			Reserved = reserved;
		}
	}
	#endregion

	#region DocumentAdded
	[Serializable]
	public class DocumentAddedEventArgs : System.EventArgs
	{
		public int DocId;
		public string Reserved;

		public DocumentAddedEventArgs( int docId, string reserved )
		{
			DocId = docId;
			Reserved = reserved;
		}
	}
	#endregion

	#region DocumentStatusChanged
	[Serializable]
	public class DocumentStatusChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Besides the status pair, NewLastVersion and By travel with the event, the same two extra
		/// fields the version-count args carry.
		/// </summary>
		public int DocId;
		public int OldStatus;
		public int NewStatus;
		public string NewLastVersion;
		public string By;
		public string Reserved;
				
		public DocumentStatusChangedEventArgs( int docId, int oldStatus, int newStatus, string newLastVersion, string by, string reserved )
		{
			DocId = docId;
			OldStatus = oldStatus;
			NewStatus = newStatus;
			NewLastVersion = newLastVersion;
			By = by;
			Reserved = reserved;
		}
	}
	#endregion

	#region DocumentVersionCountChanged
	[Serializable]
	public class DocumentVersionCountChangedEventArgs : System.EventArgs
	{
		public int DocId;
		public int OldVersionCount;
		public int NewVersionCount;
		public string NewLastVersion;
		public string By;
		public string Reserved;
				
		public DocumentVersionCountChangedEventArgs( int docId, int oldVersionCount, int newVersionCount, string newLastVersion, string by, string reserved )
		{
			DocId = docId;
			OldVersionCount = oldVersionCount;
			NewVersionCount = newVersionCount;
			NewLastVersion = newLastVersion;
			By = by;
			Reserved = reserved;
		}
	}
	#endregion

	#region DocumentDeletedChanged
	[Serializable]
	public class DocumentDeletedChangedEventArgs : System.EventArgs
	{
		public int DocId;
		public int OldDeleteStatus;
		public int NewDeleteStatus;
		public string Reserved;

		public DocumentDeletedChangedEventArgs( int docId, int oldDeleteStatus, int newDeleteStatus, string reserved )
		{
			DocId = docId;
			OldDeleteStatus = oldDeleteStatus;
			NewDeleteStatus = newDeleteStatus;
			Reserved = reserved;
		}
	}
	#endregion

	#region DocumentOpened
	[Serializable]
	public class DocumentOpenedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Keyed by an open activity rather than a document ID, as is DocumentReturnedEventArgs.
		/// </summary>
		public int OpenActivityId;
		public string Reserved;

		public DocumentOpenedEventArgs( int openActivityId, string reserved )
		{
			OpenActivityId  = openActivityId;
			Reserved = reserved;
		}
	}
	#endregion

	#region DocumentReturned
	[Serializable]
	public class DocumentReturnedEventArgs : System.EventArgs
	{
		public int OpenActivityId;
		public string Reserved;

		public DocumentReturnedEventArgs( int openActivityId, string reserved )
		{
			OpenActivityId  = openActivityId;
			Reserved = reserved;
		}
	}
	#endregion

	#region DocumentExpiryDateChanged
	[Serializable]
	public class DocumentExpiryDateChangedEventArgs : System.EventArgs
	{
		public int DocId;
		/// <summary>
		/// Expiry dates are longs; their unit and epoch are set by the code that raises the event,
		/// not here.
		/// </summary>
		public long OldExpiryDate;
		public long NewExpiryDate;
		public string Reserved;

		public DocumentExpiryDateChangedEventArgs( int docId, long oldExpiryDate, long newExpiryDate, string reserved )
		{
			DocId = docId;
			OldExpiryDate = oldExpiryDate;
			NewExpiryDate = newExpiryDate;
			Reserved = reserved;
		}
	}
	#endregion

	#region DocumentAccessLevelChanged
	[Serializable]
	public class DocumentAccessLevelChangedEventArgs : System.EventArgs
	{
		public int DocId;
		public int OldAccessLevel;
		public int NewAccessLevel;
		public string Reserved;

		public DocumentAccessLevelChangedEventArgs( int docId, int oldAccessLevel, int newAccessLevel, string reserved )
		{
			DocId = docId;
			OldAccessLevel = oldAccessLevel;
			NewAccessLevel = newAccessLevel;
			Reserved = reserved;
		}
	}
	#endregion

	#region CollaborationReceived
	[Serializable]
	public class CollaborationReceivedEventArgs : System.EventArgs
	{
		public int ActivityId;
		/// <summary>
		/// Spelled ReciverACRID as declared; renaming this public field would break every reader of
		/// it.
		/// </summary>
		public string ReciverACRID;
		public string Reserved;

		public CollaborationReceivedEventArgs( int activityId, string reciverACRID, string reserved )
		{
			ActivityId = activityId;
			ReciverACRID = reciverACRID;
			Reserved = reserved;
		}
	}
	#endregion

	#region CollaborationSent
	[Serializable]
	public class CollaborationSentEventArgs : System.EventArgs
	{
		public int ActivityId;
		public string ActorID;
		public string PeerName;
		public string Reserved;

		public CollaborationSentEventArgs( int activityId, string actorID, string peerName, string reserved )
		{
			ActivityId = activityId;
			ActorID = actorID;
			PeerName = peerName;
			Reserved = reserved;
		}
	}
	#endregion

	#region CollaborationSentDeActive
	/// <summary>
	/// Same fields and constructor as CollaborationSentEventArgs but a distinct type: passing one
	/// where the other is expected fails the cast in the dispatcher and unsubscribes that handler.
	/// </summary>
	[Serializable]
	public class CollaborationSentDeActiveEventArgs : System.EventArgs
	{
		public int ActivityId;
		public string ActorID;
		public string PeerName;
		public string Reserved;

		public CollaborationSentDeActiveEventArgs( int activityId, string actorID, string peerName, string reserved )
		{
			ActivityId = activityId;
			ActorID = actorID;
			PeerName = peerName;
			Reserved = reserved;
		}
	}
	#endregion

	#region CollaborationReceivedDeActive
	/// <summary>
	/// Same fields as CollaborationReceivedEventArgs, kept distinct for the same reason as the sent
	/// pair.
	/// </summary>
	[Serializable]
	public class CollaborationReceivedDeActiveEventArgs : System.EventArgs
	{
		public int ActivityId;
		public string ReciverACRID;
		public string Reserved;

		public CollaborationReceivedDeActiveEventArgs( int activityId, string reciverACRID, string reserved )
		{
			ActivityId = activityId;
			ReciverACRID = reciverACRID;
			Reserved = reserved;
		}
	}
	#endregion

	#region newEvents

    #region SchemaAdded
    [Serializable]
    public class SchemaAddedEventArgs : System.EventArgs
    {
        /// <summary>
        /// A lower-case public field, unlike the other classes, so readers must use schemaId as
        /// spelled.
        /// </summary>
        public string schemaId;
        public string Reserved;

        public SchemaAddedEventArgs( string schemaId, string reserved )
        {
            // this. is required because the parameter has the field's exact name; without it the
            // parameter would be assigned to itself and the field would stay null.
            this.schemaId = schemaId;
            Reserved = reserved;
        }
    }
    #endregion

    #region SchemaRemoved
    [Serializable]
    public class SchemaRemovedEventArgs : System.EventArgs
    {
        public string schemaId;
        public string Reserved;

        public SchemaRemovedEventArgs( string schemaId, string reserved )
        {
            // Same this. rule as in SchemaAddedEventArgs.
            this.schemaId = schemaId;
            Reserved = reserved;
        }
    }
    #endregion

    #region SchemaUpdated
    [Serializable]
    public class SchemaUpdatedEventArgs : System.EventArgs
    {
        public string schemaId;
        public string Reserved;

        public SchemaUpdatedEventArgs( string schemaId, string reserved )
        {
            // Same this. rule; dropping it would leave schemaId null for every update event.
            this.schemaId = schemaId;
            Reserved = reserved;
        }
    }
    #endregion

	#endregion
}
