namespace LansaRel.Events
{
	using System;
	using System.Threading;

	/// <summary>
	/// Dispatches one notification to one subscriber. Each call starts its own thread, so the
	/// raising code never waits on a subscriber and two notifications have no guaranteed delivery
	/// order.
	/// </summary>
	internal class EventInvoker
	{

		Event evnt;
		object sender;
		System.EventArgs args;
		object handler;
	
		/// <summary>
		/// Entry point for raising a notification. Any failure while setting up the dispatch is
		/// swallowed, so the caller always returns normally and never learns whether delivery was
		/// attempted.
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
		/// The fields must be assigned before the thread starts, because the thread reads them as
		/// soon as it runs. Each instance serves exactly one delivery and is reachable only through
		/// its thread.
		/// </summary>
		private EventInvoker( Event evnt, object sender, System.EventArgs args, object handler )
		{
			this.evnt = evnt;
			this.sender = sender;
			this.args = args;
			this.handler = handler;

			try
			{
				// The instance method Invoke (no arguments) is the thread body, not the static
				// Invoke of the same name.
				Thread objThread = new Thread(new ThreadStart(Invoke));
				// Highest priority lets the dispatch thread run ahead of ordinary work. It only
				// hands the call on through BeginInvoke, so it holds the raised priority only
				// briefly.
				objThread.Priority = ThreadPriority.Highest;
				objThread.Start();
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Casts the handler and args to the delegate and args types that match evnt. A mismatched
		/// pair raises InvalidCastException from the handler cast, which is outside every try
		/// below, so it ends this thread unhandled. A mismatch on the args cast falls inside the
		/// try and unsubscribes the handler.
		/// </summary>
		private void Invoke() 
		{
			switch( evnt )
			{
				// Every case follows the same pattern. First Target is touched, then BeginInvoke
				// is called, and on any exception the handler is removed from the sender's event.
				// Adding a new event needs a matching case, or the default branch drops it
				// silently.
				case Event.PeerStatusChanged:
					PeerStatusChangedEventHandler pscEvent = ( PeerStatusChangedEventHandler ) handler;
					try
					{
						// Throws NullReferenceException when Target is null, for example for a
						// static method. That sends the handler to the catch block, so such
						// handlers get unsubscribed instead of called.
						pscEvent.Target.ToString();
						// BeginInvoke queues the call to the thread pool and returns at once.
						// Exceptions thrown by the subscriber itself surface only through
						// EndInvoke, which is never called, so they do not trigger removal here.
						// BeginInvoke also needs a single-target delegate, so a multicast handler
						// throws and is unsubscribed.
						pscEvent.BeginInvoke( sender, ( PeerStatusChangedEventArgs ) args, null, null );
					}
					catch
					{
						( ( EventObject ) sender ).PeerStatusChanged -= pscEvent;
					}
					break;
				
				// Same pattern: PeerSettingsChangedEventArgs paired with
				// PeerSettingsChangedEventHandler.
				case Event.PeerSettingsChanged:
					PeerSettingsChangedEventHandler psefEvent = ( PeerSettingsChangedEventHandler ) handler;
					try
					{
						psefEvent.Target.ToString();
						psefEvent.BeginInvoke( sender , ( PeerSettingsChangedEventArgs ) args , null , null);
					}
					catch
					{
						( ( EventObject ) sender ).PeerSettingsChanged -= psefEvent;
					}
					break;
				
				// Same pattern. ActorPrivilegeChangedEventArgs carries both the old and new
				// privilege values.
				case Event.ActorPrivilegeChanged:
					ActorPrivilegeChangedEventHandler accpfEvent =  ( ActorPrivilegeChangedEventHandler ) handler;
					try
					{
						accpfEvent.Target.ToString();
						accpfEvent.BeginInvoke( sender , ( ActorPrivilegeChangedEventArgs ) args , null , null);
					}
					catch
					{
						( ( EventObject ) sender ).ActorPrivilegeChanged -= accpfEvent;
					}
					break;
				
				case Event.AccessLevelChanged:
					AccessLevelChangedEventHandler accfEvent =  ( AccessLevelChangedEventHandler ) handler;
					try
					{
						accfEvent.Target.ToString();
						accfEvent.BeginInvoke( sender , ( AccessLevelChangedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).AccessLevelChanged -= accfEvent;
					}
					break;
				
				// AccessLevelActorChanged is a different event from AccessLevelChanged, with its
				// own args type. Keep the two cases distinct.
				case Event.AccessLevelActorChanged:
					AccessLevelActorChangedEventHandler accfaEvent =  ( AccessLevelActorChangedEventHandler ) handler;
					try
					{
						accfaEvent.Target.ToString();
						accfaEvent.BeginInvoke( sender, ( AccessLevelActorChangedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).AccessLevelActorChanged -= accfaEvent;
					}
					break;

				// From here on the document notifications follow the identical pattern. Only the
				// delegate type, the args type and the event removed from EventObject change.
				case Event.DocumentMetadataChanged:
					DocumentMetadataChangedEventHandler docMetaEvent = ( DocumentMetadataChangedEventHandler ) handler;
					try
					{
						docMetaEvent.Target.ToString();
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
						rnEvent.Target.ToString();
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
						docAddEvent.Target.ToString();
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
						docStatEvent.Target.ToString();
						docStatEvent.BeginInvoke( sender , ( DocumentStatusChangedEventArgs ) args , null , null );
					}
					catch
					{
						( ( EventObject ) sender ).DocumentStatusChanged -= docStatEvent;
					}
					break;

				// DocumentOpened and DocumentReturned carry an OpenActivityId, not a DocId.
				case Event.DocumentOpened:
					DocumentOpenedEventHandler docOpenEvent = ( DocumentOpenedEventHandler ) handler;
					try
					{
						docOpenEvent.Target.ToString();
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
						retEvent.Target.ToString();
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
						delEvent.Target.ToString();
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
						vcEvent.Target.ToString();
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
						expiryEvent.Target.ToString();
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
						accessEvent.Target.ToString();
						accessEvent.BeginInvoke( sender , ( DocumentAccessLevelChangedEventArgs ) args , null , null);
					}
					catch
					{
						( ( EventObject ) sender ).DocumentAccessLevelChanged -= accessEvent;
					}
					break;
                
                // Schema notifications use the same delivery and removal rule as the rest.
                case Event.SchemaAdded:
                    SchemaAddedEventHandler schemaAddedEvent =  ( SchemaAddedEventHandler ) handler;
                    try
                    {
                        schemaAddedEvent.Target.ToString();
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
                        schemaRemovedEvent.Target.ToString();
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
                        schemaUpdatedEvent.Target.ToString();
                        schemaUpdatedEvent.BeginInvoke( sender , ( SchemaUpdatedEventArgs ) args , null , null);
                    }
                    catch
                    {
                        ( ( EventObject ) sender ).SchemaUpdated -= schemaUpdatedEvent;
                    }
                    break;
                
                // The DeActive variants are separate events. Removing a handler from
                // CollaborationReceived leaves it subscribed to CollaborationReceivedDeActive.
                case Event.CollaborationReceived:
                    CollaborationReceivedEventHandler collaborationReceivedEvent =  ( CollaborationReceivedEventHandler ) handler;
                    try
                    {
                        collaborationReceivedEvent.Target.ToString();
                        collaborationReceivedEvent.BeginInvoke( sender , ( CollaborationReceivedEventArgs ) args , null , null);
                    }
                    catch
                    {
                        ( ( EventObject ) sender ).CollaborationReceived -= collaborationReceivedEvent;
                    }
                    break;

                case Event.CollaborationReceivedDeActive:
                    CollaborationReceivedDeActiveEventHandler collaborationReceivedDeActiveEvent =  ( CollaborationReceivedDeActiveEventHandler ) handler;
                    try
                    {
                        collaborationReceivedDeActiveEvent.Target.ToString();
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
                        collaborationSentEvent.Target.ToString();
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
                        collaborationSentDeActiveEvent.Target.ToString();
                        collaborationSentDeActiveEvent.BeginInvoke( sender , ( CollaborationSentDeActiveEventArgs ) args , null , null);
                    }
                    catch
                    {
                        ( ( EventObject ) sender ).CollaborationSentDeActive -= collaborationSentDeActiveEvent;
                    }
                    break;

				// The sender must be an EventObject for the removal in catch to work. Any other
				// sender type makes the cast in catch throw, and that exception leaves this thread
				// unhandled.
				case Event.SpaceSecurityChanged:
					SpaceSecurityChangedEventHandler spaceSecurityEvent = (SpaceSecurityChangedEventHandler) handler;
					try
					{
						spaceSecurityEvent.Target.ToString();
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
						associatedTypeEvent.Target.ToString();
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
						associatedDriverEvent.Target.ToString();
						associatedDriverEvent.BeginInvoke( sender , (AssociatedDriverChangedEventArgs) args , null , null );
					}
					catch
					{
						((EventObject) sender).AssociatedDriverChanged -= associatedDriverEvent;
					}
					break;

				// Event values with no case here are ignored, and nothing is delivered for them.
				default:
					break;
			}
		}
	}
}
