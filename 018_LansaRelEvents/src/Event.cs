/*
 * Names one internal identifier for each event kind declared in Delegates.cs, in the same order as
 * the delegates.
 */
namespace LansaRel.Events
{
	internal enum Event
	{
		/// <summary>
		/// Values are implicit and start at zero, so inserting or reordering members shifts the
		/// number of every later member.
		/// </summary>
		PeerStatusChanged,
		PeerSettingsChanged,
		ActorPrivilegeChanged,
		AccessLevelChanged,
		AccessLevelActorChanged,
		SpaceSecurityChanged,
		AssociatedDocumentTypeChanged,
		AssociatedDriverChanged,
		DocumentRenamed,
		DocumentAdded,
		DocumentStatusChanged,
		DocumentDeletedChanged,
		DocumentOpened,
		DocumentReturned,
		DocumentMetadataChanged,
		DocumentVersionCountChanged,
		DocumentExpiryDateChanged,
		DocumentAccessLevelChanged,
		SchemaAdded,
		SchemaRemoved,
		SchemaUpdated,
		CollaborationSent,
		CollaborationReceived,
		CollaborationSentDeActive,
		CollaborationReceivedDeActive

	}
}
