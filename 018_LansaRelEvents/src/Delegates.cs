/*
 * Declares the delegate types for the events in this namespace, one for each kind of change. Each
 * takes the raising object as sender and an argument class specific to that event as e, so a
 * handler is any void method that accepts an object and the matching argument type. The
 * declarations are grouped into peer, access and association changes, document interaction,
 * schemas and collaboration. Each delegate name has a counterpart in the Event enumeration.
 */
namespace LansaRel.Events
{
	/// <summary>
	/// The argument type is part of each delegate's signature, so changing one of these argument
	/// classes changes what every subscriber to that event must accept.
	/// </summary>
	public delegate void PeerStatusChangedEventHandler(object sender, PeerStatusChangedEventArgs e);
	public delegate void PeerSettingsChangedEventHandler(object sender, PeerSettingsChangedEventArgs e);
	public delegate void ActorPrivilegeChangedEventHandler(object sender, ActorPrivilegeChangedEventArgs e);
	public delegate void AccessLevelChangedEventHandler(object sender, AccessLevelChangedEventArgs e);
	public delegate void AccessLevelActorChangedEventHandler(object sender, AccessLevelActorChangedEventArgs e);
	public delegate void SpaceSecurityChangedEventHandler(object sender, SpaceSecurityChangedEventArgs e);
	public delegate void AssociatedDocumentTypeChangedEventHandler(object sender, AssociatedDocumentTypeChangedEventArgs e);
	public delegate void AssociatedDriverChangedEventHandler(object sender, AssociatedDriverChangedEventArgs e);
	//Document Interaction Events
	public delegate void DocumentRenamedEventHandler(object sender, DocumentRenamedEventArgs e);
	public delegate void DocumentAddedEventHandler(object sender, DocumentAddedEventArgs e);
	public delegate void DocumentStatusChangedEventHandler(object sender, DocumentStatusChangedEventArgs e);
	/// <summary>
	/// The argument class name repeats the delegate name, including its Changed suffix. A rename
	/// has to change the delegate, the argument class and the matching Event member together.
	/// </summary>
	public delegate void DocumentDeletedChangedEventHandler(object sender, DocumentDeletedChangedEventArgs e);
	public delegate void DocumentOpenedEventHandler(object sender, DocumentOpenedEventArgs e);
	public delegate void DocumentReturnedEventHandler(object sender, DocumentReturnedEventArgs e);
	public delegate void DocumentMetadataChangedEventHandler(object sender, DocumentMetadataChangedEventArgs e);
	public delegate void DocumentVersionCountChangedEventHandler(object sender, DocumentVersionCountChangedEventArgs e);
	public delegate void DocumentExpiryDateChangedEventHandler(object sender, DocumentExpiryDateChangedEventArgs e);
	public delegate void DocumentAccessLevelChangedEventHandler(object sender, DocumentAccessLevelChangedEventArgs e);
	//Schema Events
	public delegate void SchemaAddedEventHandler(object sender, SchemaAddedEventArgs e);
	public delegate void SchemaRemovedEventHandler(object sender, SchemaRemovedEventArgs e);
	public delegate void SchemaUpdatedEventHandler(object sender, SchemaUpdatedEventArgs e);
	//Collaboration Events
	public delegate void CollaborationSentEventHandler(object sender, CollaborationSentEventArgs e);
	public delegate void CollaborationReceivedEventHandler(object sender, CollaborationReceivedEventArgs e);
	public delegate void CollaborationSentDeActiveEventHandler(object sender, CollaborationSentDeActiveEventArgs e);
	public delegate void CollaborationReceivedDeActiveEventHandler(object sender, CollaborationReceivedDeActiveEventArgs e);
}
