/*
 * Delivers one event notification to one subscriber asynchronously, so the code raising the event
 * never waits on a handler or fails because of one. The static Invoke builds an instance that
 * keeps the event kind, sender, arguments and handler in fields. It then starts a dedicated
 * highest-priority thread whose entry method reads those fields back. That method picks the
 * delegate and argument types from the Event value and hands the call to the delegate's
 * BeginInvoke. If touching the subscriber or starting the call throws, the handler is unsubscribed
 * from the sender, which must be an EventObject, so later raises skip it.
 */
namespace LansaRel.Events
{
	using System;
	using System.Threading;

	/// <summary>
	/// Each instance serves exactly one handler call; once the constructor returns, only its worker
	/// thread holds a reference to it.
	/// </summary>
	internal class EventInvoker
	{

		/// <summary>
		/// Selects which switch case runs, and with it the delegate type that handler is cast to
		/// and the args type that args is cast to.
		/// </summary>
		Event evnt;
		/// <summary>
		/// Passed through unchanged to the handler, and cast to EventObject in the catch so the
		/// handler can be removed from it.
		/// </summary>
		object sender;
		/// <summary>
		/// Cast inside the try to the args class that matches evnt, so an args object of the wrong
		/// type ends in unsubscription rather than an escaping exception.
		/// </summary>
		System.EventArgs args;
		/// <summary>
		/// Held as object because its delegate type depends on evnt; each case casts it to the
		/// delegate type of its event before the try, so the caller must pair it with the matching
		/// Event value.
		/// </summary>
		object handler;
	
		/// <summary>
		/// Returns once the worker thread has been started; the new instance is discarded here
		/// because the thread itself keeps it alive. Any exception raised while constructing is
		/// dropped, so the raising code never sees a failure.
		/// </summary>
		public static void Invoke( Event evnt, object sender, System.EventArgs args, object handler )
		{
			try
			{
				new EventInvoker( evnt, sender, args, handler );
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Private, so instances come only from the static Invoke.
		/// </summary>
		private EventInvoker( Event evnt, object sender, System.EventArgs args, object handler )
		{
			// All four fields are set before the thread starts because the parameterless thread
			// entry has no other way to receive them; calling Start before these assignments could
			// let it read nulls.
			this.evnt = evnt;
			this.sender = sender;
			this.args = args;
			this.handler = handler;

			try
			{
				// Each call gets its own new thread rather than a pool thread; it is a foreground
				// thread by default and lives only until the switch has queued the handler.
				Thread objThread = new Thread(new ThreadStart(Invoke));
				// Highest priority makes the scheduler favour this dispatch step; the handler
				// itself later runs on another thread through BeginInvoke, not on this one.
				objThread.Priority = ThreadPriority.Highest;
				// If Start fails, for example for lack of memory, the exception is dropped and the
				// handler is never called.
				objThread.Start();
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Thread entry that runs once per instance, reads the fields set by the constructor, and
		/// returns right after queuing the handler, so it never waits for the handler to finish.
		/// </summary>
		private void Invoke() 
		{
			switch( evnt )
			{
				// Every case follows the same pattern. First Target, when present, is touched, then BeginInvoke
				// is called, and on any exception the handler is removed from the sender's event.
				// Adding a new event needs a matching case, or the default branch drops it
				// silently.
				case Event.PeerStatusChanged:
					// The delegate type follows from evnt alone, so a PeerStatusChanged request
					// must come with a PeerStatusChangedEventHandler.
					PeerStatusChangedEventHandler pscEvent = ( PeerStatusChangedEventHandler ) handler;
					try
					{
						// Target is null for a static method, which has no instance to touch,
						// so the touch is skipped and such handlers are called like any other.
						if ( pscEvent.Target != null ) pscEvent.Target.ToString();
						// BeginInvoke with no callback and no state returns as soon as the call is
						// queued. An exception thrown inside the handler body is stored for
						// EndInvoke rather than raised here, so only the Target touch, the args
						// cast or the queuing itself can reach the catch.
						pscEvent.BeginInvoke( sender, ( PeerStatusChangedEventArgs ) args, null, null );
					}
					catch
					{
						( ( EventObject ) sender ).PeerStatusChanged -= pscEvent;
					}
					break;
				
				// Same steps as the case above with the settings types; the -= in the catch must
				// name this case's own event, or it would remove the handler from the wrong list
				// and leave it subscribed here.
				case Event.PeerSettingsChanged:
					PeerSettingsChangedEventHandler peerSettingsEvent = ( PeerSettingsChangedEventHandler ) handler;
					try
					{
						if ( peerSettingsEvent.Target != null ) peerSettingsEvent.Target.ToString();
						peerSettingsEvent.BeginInvoke( sender , ( PeerSettingsChangedEventArgs ) args , null , null);
					}
					catch
					{
						( ( EventObject ) sender ).PeerSettingsChanged -= peerSettingsEvent;
					}
					break;
				
				case Event.ActorPrivilegeChanged:
					ActorPrivilegeChangedEventHandler actorPrivilegeEvent =  ( ActorPrivilegeChangedEventHandler ) handler;
					try
					{
						if ( actorPrivilegeEvent.Target != null ) actorPrivilegeEvent.Target.ToString();
						actorPrivilegeEvent.BeginInvoke( sender , ( ActorPrivilegeChangedEventArgs ) args , null , null);
					}
					catch
					{
						( ( EventObject ) sender ).ActorPrivilegeChanged -= actorPrivilegeEvent;
					}
					break;
				
				case Event.AccessLevelChanged:
					AccessLevelChangedEventHandler accessLevelEvent =  ( AccessLevelChangedEventHandler ) handler;
					try
					{
						if ( accessLevelEvent.Target != null ) accessLevelEvent.Target.ToString();
						accessLevelEvent.BeginInvoke( sender , ( AccessLevelChangedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).AccessLevelChanged -= accessLevelEvent;
					}
					break;
				
				case Event.AccessLevelActorChanged:
					AccessLevelActorChangedEventHandler accessLevelActorEvent =  ( AccessLevelActorChangedEventHandler ) handler;
					try
					{
						if ( accessLevelActorEvent.Target != null ) accessLevelActorEvent.Target.ToString();
						accessLevelActorEvent.BeginInvoke( sender, ( AccessLevelActorChangedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).AccessLevelActorChanged -= accessLevelActorEvent;
					}
					break;

				case Event.DocumentMetadataChanged:
					DocumentMetadataChangedEventHandler docMetaEvent = ( DocumentMetadataChangedEventHandler ) handler;
					try
					{
						if ( docMetaEvent.Target != null ) docMetaEvent.Target.ToString();
						docMetaEvent.BeginInvoke( sender , ( DocumentMetadataChangedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).DocumentMetadataChanged -= docMetaEvent;
					}
					break;
				
				case Event.DocumentRenamed:
					DocumentRenamedEventHandler rnEvent =  ( DocumentRenamedEventHandler ) handler;
					try
					{
						if ( rnEvent.Target != null ) rnEvent.Target.ToString();
						rnEvent.BeginInvoke( sender , ( DocumentRenamedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).DocumentRenamed -= rnEvent;
					}
					break;
				
				case Event.DocumentAdded:
					DocumentAddedEventHandler docAddEvent = ( DocumentAddedEventHandler ) handler;
					try
					{
						if ( docAddEvent.Target != null ) docAddEvent.Target.ToString();
						docAddEvent.BeginInvoke( sender , ( DocumentAddedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).DocumentAdded -= docAddEvent;
					}
					break;

				case Event.DocumentStatusChanged:
					DocumentStatusChangedEventHandler docStatEvent = ( DocumentStatusChangedEventHandler ) handler;
					try
					{
						if ( docStatEvent.Target != null ) docStatEvent.Target.ToString();
						docStatEvent.BeginInvoke( sender , ( DocumentStatusChangedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).DocumentStatusChanged -= docStatEvent;
					}
					break;

				// Opened and Returned carry args of the same shape but still need separate cases,
				// because each casts to its own delegate and args types and removes the handler
				// from its own event.
				case Event.DocumentOpened:
					DocumentOpenedEventHandler docOpenEvent = ( DocumentOpenedEventHandler ) handler;
					try
					{
						if ( docOpenEvent.Target != null ) docOpenEvent.Target.ToString();
						docOpenEvent.BeginInvoke( sender , ( DocumentOpenedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).DocumentOpened -= docOpenEvent;
					}
					break;
				
				case Event.DocumentReturned:
					DocumentReturnedEventHandler retEvent =  ( DocumentReturnedEventHandler ) handler;
					try
					{
						if ( retEvent.Target != null ) retEvent.Target.ToString();
						retEvent.BeginInvoke( sender , ( DocumentReturnedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).DocumentReturned -= retEvent;
					}
					break;
				
				case Event.DocumentDeletedChanged:
					DocumentDeletedChangedEventHandler delEvent =  ( DocumentDeletedChangedEventHandler ) handler;
					try
					{
						if ( delEvent.Target != null ) delEvent.Target.ToString();
						delEvent.BeginInvoke( sender , ( DocumentDeletedChangedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).DocumentDeletedChanged -= delEvent;
					}
					break;
				
				case Event.DocumentVersionCountChanged:
					DocumentVersionCountChangedEventHandler vcEvent =  ( DocumentVersionCountChangedEventHandler ) handler;
					try
					{
						if ( vcEvent.Target != null ) vcEvent.Target.ToString();
						vcEvent.BeginInvoke( sender , ( DocumentVersionCountChangedEventArgs ) args , null , null);
					}
					catch
					{
						( ( EventObject ) sender ).DocumentVersionCountChanged -= vcEvent;
					}
					break;
				
				case Event.DocumentExpiryDateChanged:
					DocumentExpiryDateChangedEventHandler expiryEvent =  ( DocumentExpiryDateChangedEventHandler ) handler;
					try
					{
						if ( expiryEvent.Target != null ) expiryEvent.Target.ToString();
						expiryEvent.BeginInvoke( sender , ( DocumentExpiryDateChangedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).DocumentExpiryDateChanged -= expiryEvent;
					}
					break;
				
				case Event.DocumentAccessLevelChanged:
					DocumentAccessLevelChangedEventHandler accessEvent =  ( DocumentAccessLevelChangedEventHandler ) handler;
					try
					{
						if ( accessEvent.Target != null ) accessEvent.Target.ToString();
						accessEvent.BeginInvoke( sender , ( DocumentAccessLevelChangedEventArgs ) args , null , null);
					}
					catch
					{
						( ( EventObject ) sender ).DocumentAccessLevelChanged -= accessEvent;
					}
					break;
                
                // The schema cases follow the same steps; their args carry only a schemaId and
                // Reserved.
                case Event.SchemaAdded:
                    SchemaAddedEventHandler schemaAddedEvent =  ( SchemaAddedEventHandler ) handler;
                    try
                    {
                        if ( schemaAddedEvent.Target != null ) schemaAddedEvent.Target.ToString();
                        schemaAddedEvent.BeginInvoke( sender , ( SchemaAddedEventArgs ) args , null , null);
                    }
                    catch
                    {
                        ( ( EventObject ) sender ).SchemaAdded -= schemaAddedEvent;
                    }
                    break;

                case Event.SchemaRemoved:
                    SchemaRemovedEventHandler schemaRemovedEvent =  ( SchemaRemovedEventHandler ) handler;
                    try
                    {
                        if ( schemaRemovedEvent.Target != null ) schemaRemovedEvent.Target.ToString();
                        schemaRemovedEvent.BeginInvoke( sender , ( SchemaRemovedEventArgs ) args , null , null);
                    }
                    catch
                    {
                        ( ( EventObject ) sender ).SchemaRemoved -= schemaRemovedEvent;
                    }
                    break;

                case Event.SchemaUpdated:
                    SchemaUpdatedEventHandler schemaUpdatedEvent =  ( SchemaUpdatedEventHandler ) handler;
                    try
                    {
                        if ( schemaUpdatedEvent.Target != null ) schemaUpdatedEvent.Target.ToString();
                        schemaUpdatedEvent.BeginInvoke( sender , ( SchemaUpdatedEventArgs ) args , null , null);
                    }
                    catch
                    {
                        ( ( EventObject ) sender ).SchemaUpdated -= schemaUpdatedEvent;
                    }
                    break;
                
                case Event.CollaborationReceived:
                    CollaborationReceivedEventHandler collaborationReceivedEvent =  ( CollaborationReceivedEventHandler ) handler;
                    try
                    {
                        if ( collaborationReceivedEvent.Target != null ) collaborationReceivedEvent.Target.ToString();
                        collaborationReceivedEvent.BeginInvoke( sender , ( CollaborationReceivedEventArgs ) args , null , null);
                    }
                    catch
                    {
                        ( ( EventObject ) sender ).CollaborationReceived -= collaborationReceivedEvent;
                    }
                    break;

                // A handler built for CollaborationReceived cannot pass this cast even with the
                // same signature, because C# delegate types with matching signatures are still
                // distinct types.
                case Event.CollaborationReceivedDeActive:
                    CollaborationReceivedDeActiveEventHandler collaborationReceivedDeActiveEvent =  ( CollaborationReceivedDeActiveEventHandler ) handler;
                    try
                    {
                        if ( collaborationReceivedDeActiveEvent.Target != null ) collaborationReceivedDeActiveEvent.Target.ToString();
                        collaborationReceivedDeActiveEvent.BeginInvoke( sender , ( CollaborationReceivedDeActiveEventArgs ) args , null , null);
                    }
                    catch
                    {
                        ( ( EventObject ) sender ).CollaborationReceivedDeActive -= collaborationReceivedDeActiveEvent;
                    }
                    break;

                case Event.CollaborationSent:
                    CollaborationSentEventHandler collaborationSentEvent =  ( CollaborationSentEventHandler ) handler;
                    try
                    {
                        if ( collaborationSentEvent.Target != null ) collaborationSentEvent.Target.ToString();
                        collaborationSentEvent.BeginInvoke( sender , ( CollaborationSentEventArgs ) args , null , null);
                    }
                    catch
                    {
                        ( ( EventObject ) sender ).CollaborationSent -= collaborationSentEvent;
                    }
                    break;

                case Event.CollaborationSentDeActive:
                    CollaborationSentDeActiveEventHandler collaborationSentDeActiveEvent =  ( CollaborationSentDeActiveEventHandler ) handler;
                    try
                    {
                        if ( collaborationSentDeActiveEvent.Target != null ) collaborationSentDeActiveEvent.Target.ToString();
                        collaborationSentDeActiveEvent.BeginInvoke( sender , ( CollaborationSentDeActiveEventArgs ) args , null , null);
                    }
                    catch
                    {
                        ( ( EventObject ) sender ).CollaborationSentDeActive -= collaborationSentDeActiveEvent;
                    }
                    break;

				case Event.SpaceSecurityChanged:
					SpaceSecurityChangedEventHandler spaceSecurityEvent = (SpaceSecurityChangedEventHandler) handler;
					try
					{
						if ( spaceSecurityEvent.Target != null ) spaceSecurityEvent.Target.ToString();
						spaceSecurityEvent.BeginInvoke( sender , (SpaceSecurityChangedEventArgs) args , null , null );
					}
					catch
					{
						((EventObject) sender).SpaceSecurityChanged -= spaceSecurityEvent;
					}
					break;

				case Event.AssociatedDocumentTypeChanged:
					AssociatedDocumentTypeChangedEventHandler associatedTypeEvent = (AssociatedDocumentTypeChangedEventHandler) handler;
					try
					{
						if ( associatedTypeEvent.Target != null ) associatedTypeEvent.Target.ToString();
						associatedTypeEvent.BeginInvoke( sender , (AssociatedDocumentTypeChangedEventArgs) args , null , null );
					}
					catch
					{
						((EventObject) sender).AssociatedDocumentTypeChanged -= associatedTypeEvent;
					}
					break;

				case Event.AssociatedDriverChanged:
					AssociatedDriverChangedEventHandler associatedDriverEvent = (AssociatedDriverChangedEventHandler) handler;
					try
					{
						if ( associatedDriverEvent.Target != null ) associatedDriverEvent.Target.ToString();
						associatedDriverEvent.BeginInvoke( sender , (AssociatedDriverChangedEventArgs) args , null , null );
					}
					catch
					{
						((EventObject) sender).AssociatedDriverChanged -= associatedDriverEvent;
					}
					break;

				// Also reached for integers cast into the enum that name no member; the thread
				// then ends with no handler called and no unsubscription.
				default:
					break;
			}
		}
	}
}
