/*
 * Connects COM connection-point events from the object given to the constructor to .NET delegates.
 * Each add_ accessor finds the connection point on first use, advises a new sink helper, and
 * stores the returned cookie and the delegate on that helper. Every subscribed delegate therefore
 * gets its own helper in m_aEventSinkHelpers and its own COM connection. Each remove_ accessor
 * unadvises the first helper whose field for that event equals the delegate. When that helper was
 * the last one, it releases the connection point and resets both fields to null, so the next add
 * starts over through Init. All accessors lock on the instance because they share
 * m_ConnectionPoint and the helper list.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
namespace MSProject
{
	[ClassInterface( ClassInterfaceType.None )]
	internal sealed partial class _EProjectApp2_EventProvider : _EProjectApp2_Event , IDisposable
	{
		#region Constructor

		/// <summary>
		/// Only casts the runtime-callable wrapper to the connection-point container; no connection
		/// point is looked up until the first add_ accessor calls Init. The cast throws
		/// InvalidCastException if the COM object does not expose that interface.
		/// </summary>
		public _EProjectApp2_EventProvider( Object RCWObject )
		{
			m_ConnectionPointContainer = (UCOMIConnectionPointContainer) RCWObject;
		}
		#endregion

		#region Handling of delegates and COM events

		/// <summary>
		/// Source of the connection point, set once in the constructor; nothing here clears it.
		/// </summary>
		private UCOMIConnectionPointContainer m_ConnectionPointContainer;
		/// <summary>
		/// Holds one sink helper per subscribed delegate, in subscription order, across all event
		/// kinds. It is null before the first add, and the last remove sets it back to null
		/// alongside m_ConnectionPoint.
		/// </summary>
		private ArrayList m_aEventSinkHelpers;
		/// <summary>
		/// Connection point for the event interface requested in Init; every helper is advised and
		/// unadvised through it, each under its own cookie.
		/// </summary>
		private UCOMIConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Called only from add_ accessors, inside the lock, when m_ConnectionPoint is null, so the
		/// lookup runs on the first subscription and again after the last helper has been removed.
		/// </summary>
		private void Init( )
		{
			UCOMIConnectionPoint pCP = null;
			// The byte array is the interface ID of the outgoing event interface;
			// FindConnectionPoint takes it by ref.
			Guid MSProject_UI = new Guid( new Byte[] { 196, 215, 102, 80, 215, 30, 196, 72, 172, 231, 41, 158, 16, 157, 54, 140 }) ;
			// FindConnectionPoint is declared void, so a failing HRESULT surfaces as an exception
			// before the assignment below; m_ConnectionPoint then stays null and the next add_
			// call tries Init again.
			m_ConnectionPointContainer.FindConnectionPoint( ref MSProject_UI , out pCP );
			m_ConnectionPoint = pCP;
			// Starts an empty helper list for the new connection point; helpers from an earlier
			// connection were all removed before the fields were cleared.
			m_aEventSinkHelpers = new ArrayList( );
		}

		/// <summary>
		/// Every call advises a new helper, even for a delegate that is already subscribed. Adding
		/// the same handler twice yields two helpers with two cookies, and each one needs its own
		/// remove_ call.
		/// </summary>
		public void add_ApplicationBeforeClose( _EProjectApp2_ApplicationBeforeCloseEventHandler NewDelegate )
		{
			// Locking the instance serialises every add and remove, so Init runs only once per
			// connection and the list stays in step with what has been advised on the connection
			// point.
			lock( this )
			{
				// Null before the first subscription, and again after the last helper was removed,
				// in which case Init looks the connection point up anew.
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				// Advise registers the helper with the COM source and returns the cookie that
				// Unadvise needs later. If Advise throws, the helper is never added to the list.
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ApplicationBeforeCloseDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Removes only the first helper whose ApplicationBeforeClose delegate equals OldDelegate,
		/// so a handler added twice needs two calls. A null list, a null OldDelegate or a delegate
		/// that was never added changes nothing.
		/// </summary>
		public void remove_ApplicationBeforeClose( _EProjectApp2_ApplicationBeforeCloseEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				// Count is read once, before the loop, and a null list gives zero iterations.
				// Because the loop breaks right after RemoveAt, the stale Count and the shifted
				// indices are never used again.
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					// Helpers created for other events are not given this field, so they do not
					// match. Delegate.Equals compares target and method, so a delegate built anew
					// for the same handler method also matches.
					if ( aEventSinkHelper.m_ApplicationBeforeCloseDelegate != null && aEventSinkHelper.m_ApplicationBeforeCloseDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						// The cookie saved at Advise time identifies exactly this helper's
						// connection, so other subscriptions on the same connection point stay
						// advised.
						m_ConnectionPoint.Unadvise( cookie );
						// Count is the list size before RemoveAt, so 1 means the list is now
						// empty. Example: with two handlers subscribed, the first removal sees
						// Count 2 and keeps the connection point, and the second sees Count 1 and
						// releases it.
						if ( Count == 1 )
						{
							// ReleaseComObject drops the wrapper's reference to the connection
							// point. Nulling both fields afterwards makes the next add_ call run
							// Init to get a fresh one.
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Only m_ProjectBeforeAssignmentNew2Delegate is assigned on the new helper. That single
		/// field is what remove_ProjectBeforeAssignmentNew2 later tests, which is how helpers for
		/// different events are told apart.
		/// </summary>
		public void add_ProjectBeforeAssignmentNew2( _EProjectApp2_ProjectBeforeAssignmentNew2EventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeAssignmentNew2Delegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// The Count test counts helpers of every event, not only this one. Example: with one
		/// ProjectBeforeAssignmentNew2 helper and one ProjectBeforeSave2 helper, removing this
		/// handler sees Count 2 and leaves the connection point open.
		/// </summary>
		public void remove_ProjectBeforeAssignmentNew2( _EProjectApp2_ProjectBeforeAssignmentNew2EventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeAssignmentNew2Delegate != null && aEventSinkHelper.m_ProjectBeforeAssignmentNew2Delegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same connection point as every other event. The helper's cookie, not the event
		/// kind, is what keeps this subscription separate when it is unadvised.
		/// </summary>
		public void add_ProjectBeforeResourceNew2( _EProjectApp2_ProjectBeforeResourceNew2EventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeResourceNew2Delegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Matching uses m_ProjectBeforeResourceNew2Delegate. A handler subscribed to a different
		/// event with the same method is stored in a different field and is not found here.
		/// </summary>
		public void remove_ProjectBeforeResourceNew2( _EProjectApp2_ProjectBeforeResourceNew2EventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeResourceNew2Delegate != null && aEventSinkHelper.m_ProjectBeforeResourceNew2Delegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// The cookie is stored on the helper only after Advise returns, so a cookie is never
		/// recorded for a failed registration.
		/// </summary>
		public void add_ProjectBeforeTaskNew2( _EProjectApp2_ProjectBeforeTaskNew2EventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeTaskNew2Delegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// When no helper holds an equal m_ProjectBeforeTaskNew2Delegate, the loop runs to Count
		/// and exits without calling Unadvise or touching the connection point.
		/// </summary>
		public void remove_ProjectBeforeTaskNew2( _EProjectApp2_ProjectBeforeTaskNew2EventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeTaskNew2Delegate != null && aEventSinkHelper.m_ProjectBeforeTaskNew2Delegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// The lock is taken on this instance, so any outside code that also locks the provider
		/// object blocks subscriptions until it releases the lock.
		/// </summary>
		public void add_ProjectBeforeAssignmentChange2( _EProjectApp2_ProjectBeforeAssignmentChange2EventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeAssignmentChange2Delegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// The matching helper is taken out of the list before its cookie is unadvised. The list
		/// then reflects the removal even before the COM call returns.
		/// </summary>
		public void remove_ProjectBeforeAssignmentChange2( _EProjectApp2_ProjectBeforeAssignmentChange2EventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeAssignmentChange2Delegate != null && aEventSinkHelper.m_ProjectBeforeAssignmentChange2Delegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Example: subscribing three handlers to this event makes three Advise calls on one
		/// connection point and adds three helpers, each with its own cookie.
		/// </summary>
		public void add_ProjectBeforeResourceChange2( _EProjectApp2_ProjectBeforeResourceChange2EventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeResourceChange2Delegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Continuing that example, each remove_ProjectBeforeResourceChange2 call drops one helper.
		/// Only the third call, which sees Count 1, releases the connection point.
		/// </summary>
		public void remove_ProjectBeforeResourceChange2( _EProjectApp2_ProjectBeforeResourceChange2EventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeResourceChange2Delegate != null && aEventSinkHelper.m_ProjectBeforeResourceChange2Delegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// The delegate is kept in m_ProjectBeforeTaskChange2Delegate, which later serves as the
		/// key that remove_ProjectBeforeTaskChange2 compares against.
		/// </summary>
		public void add_ProjectBeforeTaskChange2( _EProjectApp2_ProjectBeforeTaskChange2EventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeTaskChange2Delegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// The search scans from index 0, so among equal delegates the earliest subscription is the
		/// one unadvised.
		/// </summary>
		public void remove_ProjectBeforeTaskChange2( _EProjectApp2_ProjectBeforeTaskChange2EventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeTaskChange2Delegate != null && aEventSinkHelper.m_ProjectBeforeTaskChange2Delegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// When m_ConnectionPoint is already set, this skips Init and reuses the existing list, so
		/// helpers for all events share one list.
		/// </summary>
		public void add_ProjectBeforeAssignmentDelete2( _EProjectApp2_ProjectBeforeAssignmentDelete2EventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeAssignmentDelete2Delegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Calling this while the list is null, for example after every handler has been removed,
		/// is a no-op because Count evaluates to 0.
		/// </summary>
		public void remove_ProjectBeforeAssignmentDelete2( _EProjectApp2_ProjectBeforeAssignmentDelete2EventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeAssignmentDelete2Delegate != null && aEventSinkHelper.m_ProjectBeforeAssignmentDelete2Delegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Each helper carries a single cookie and, for this event, a single delegate in
		/// m_ProjectBeforeResourceDelete2Delegate; adding a multicast delegate stores it whole on
		/// one helper.
		/// </summary>
		public void add_ProjectBeforeResourceDelete2( _EProjectApp2_ProjectBeforeResourceDelete2EventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeResourceDelete2Delegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// A multicast delegate matches only an equal multicast delegate with the same invocation
		/// list, so removing one of its parts by itself finds no helper.
		/// </summary>
		public void remove_ProjectBeforeResourceDelete2( _EProjectApp2_ProjectBeforeResourceDelete2EventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeResourceDelete2Delegate != null && aEventSinkHelper.m_ProjectBeforeResourceDelete2Delegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Registration and bookkeeping happen inside one lock, so a concurrent remove_ cannot see
		/// a helper that is advised but not yet listed.
		/// </summary>
		public void add_ProjectBeforeTaskDelete2( _EProjectApp2_ProjectBeforeTaskDelete2EventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeTaskDelete2Delegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// After the release, m_ConnectionPoint and m_aEventSinkHelpers are both null, so a
		/// following remove_ finds nothing and a following add_ reconnects through Init.
		/// </summary>
		public void remove_ProjectBeforeTaskDelete2( _EProjectApp2_ProjectBeforeTaskDelete2EventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeTaskDelete2Delegate != null && aEventSinkHelper.m_ProjectBeforeTaskDelete2Delegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Follows the same advise-then-record sequence as the other accessors, placing the handler
		/// in m_ProjectBeforeSave2Delegate.
		/// </summary>
		public void add_ProjectBeforeSave2( _EProjectApp2_ProjectBeforeSave2EventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeSave2Delegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Only the helper with an equal m_ProjectBeforeSave2Delegate is unadvised. Other handlers
		/// for the same event stay connected under their own cookies.
		/// </summary>
		public void remove_ProjectBeforeSave2( _EProjectApp2_ProjectBeforeSave2EventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeSave2Delegate != null && aEventSinkHelper.m_ProjectBeforeSave2Delegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// The first subscription of any event kind creates the connection point, so this call may
		/// be the one that runs Init.
		/// </summary>
		public void add_ProjectBeforePrint2( _EProjectApp2_ProjectBeforePrint2EventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforePrint2Delegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// The break after a match means at most one helper is removed and at most one Unadvise
		/// call is made for each call.
		/// </summary>
		public void remove_ProjectBeforePrint2( _EProjectApp2_ProjectBeforePrint2EventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforePrint2Delegate != null && aEventSinkHelper.m_ProjectBeforePrint2Delegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Example: adding a handler here and another for ProjectBeforeClose gives two helpers,
		/// each with its own delegate field set, and the list has Count 2.
		/// </summary>
		public void add_ProjectBeforeClose2( _EProjectApp2_ProjectBeforeClose2EventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeClose2Delegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// In that example, removing the ProjectBeforeClose2 handler sees Count 2, unadvises only
		/// its cookie, and keeps the connection point for the other helper.
		/// </summary>
		public void remove_ProjectBeforeClose2( _EProjectApp2_ProjectBeforeClose2EventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeClose2Delegate != null && aEventSinkHelper.m_ProjectBeforeClose2Delegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// A new helper is created each time, so the cookie saved here belongs only to this
		/// subscription and never to a shared sink.
		/// </summary>
		public void add_ProjectBeforeClearBaseline( _EProjectApp2_ProjectBeforeClearBaselineEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeClearBaselineDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// The helper's m_ProjectBeforeClearBaselineDelegate is compared with Equals on the stored
		/// delegate, which is non-null after the check that precedes it.
		/// </summary>
		public void remove_ProjectBeforeClearBaseline( _EProjectApp2_ProjectBeforeClearBaselineEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeClearBaselineDelegate != null && aEventSinkHelper.m_ProjectBeforeClearBaselineDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Stores the handler in m_ProjectBeforeSaveBaselineDelegate after a successful Advise;
		/// nothing else on the helper is assigned here.
		/// </summary>
		public void add_ProjectBeforeSaveBaseline( _EProjectApp2_ProjectBeforeSaveBaselineEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeSaveBaselineDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// The Count snapshot equals the total number of helpers for all events. Only an empty list
		/// after this removal triggers ReleaseComObject.
		/// </summary>
		public void remove_ProjectBeforeSaveBaseline( _EProjectApp2_ProjectBeforeSaveBaselineEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeSaveBaselineDelegate != null && aEventSinkHelper.m_ProjectBeforeSaveBaselineDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same lazy connection and per-delegate helper as the other add_ accessors; the handler
		/// goes into m_ProjectAssignmentNewDelegate.
		/// </summary>
		public void add_ProjectAssignmentNew( _EProjectApp2_ProjectAssignmentNewEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectAssignmentNewDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Removing a handler that was subscribed through a different accessor finds no match,
		/// because only m_ProjectAssignmentNewDelegate is compared here.
		/// </summary>
		public void remove_ProjectAssignmentNew( _EProjectApp2_ProjectAssignmentNewEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectAssignmentNewDelegate != null && aEventSinkHelper.m_ProjectAssignmentNewDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Every subscription increases the helper list by one, and nothing else shrinks it except
		/// a matching remove_ call.
		/// </summary>
		public void add_ProjectResourceNew( _EProjectApp2_ProjectResourceNewEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectResourceNewDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Once the helper is unadvised, its cookie is no longer used; only the helpers still in
		/// the list keep cookies that can be unadvised later.
		/// </summary>
		public void remove_ProjectResourceNew( _EProjectApp2_ProjectResourceNewEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectResourceNewDelegate != null && aEventSinkHelper.m_ProjectResourceNewDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// The add path creates the helper before Init's outcome matters only if Init succeeds;
		/// when Init throws, the accessor exits before any helper is created or advised.
		/// </summary>
		public void add_ProjectTaskNew( _EProjectApp2_ProjectTaskNewEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectTaskNewDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Matching on m_ProjectTaskNewDelegate means the same handler subscribed to
		/// ProjectBeforeTaskNew or ProjectBeforeTaskNew2 is untouched here.
		/// </summary>
		public void remove_ProjectTaskNew( _EProjectApp2_ProjectTaskNewEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectTaskNewDelegate != null && aEventSinkHelper.m_ProjectTaskNewDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Assigns the handler to m_ProjectAfterSaveDelegate and appends the helper to the end of
		/// the shared list.
		/// </summary>
		public void add_ProjectAfterSave( _EProjectApp2_ProjectAfterSaveEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectAfterSaveDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Because helpers are appended, the earliest ProjectAfterSave subscription with an equal
		/// delegate is the one removed first.
		/// </summary>
		public void remove_ProjectAfterSave( _EProjectApp2_ProjectAfterSaveEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectAfterSaveDelegate != null && aEventSinkHelper.m_ProjectAfterSaveDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// As with every add_ accessor, there is no check for an existing equal delegate;
		/// duplicates become separate advised helpers.
		/// </summary>
		public void add_LoadWebPage( _EProjectApp2_LoadWebPageEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_LoadWebPageDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Everything runs under the instance lock, including Unadvise and ReleaseComObject, so no
		/// add_ can slip in between the release and the nulling of the fields.
		/// </summary>
		public void remove_LoadWebPage( _EProjectApp2_LoadWebPageEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_LoadWebPageDelegate != null && aEventSinkHelper.m_LoadWebPageDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// The helper keeps the delegate in m_WorkpaneDisplayChangeDelegate together with the
		/// cookie that Advise returned.
		/// </summary>
		public void add_WorkpaneDisplayChange( _EProjectApp2_WorkpaneDisplayChangeEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_WorkpaneDisplayChangeDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Example: the list holds one WorkpaneDisplayChange helper at index 0 and a WindowActivate
		/// helper at index 1; index 0 matches, RemoveAt(0) shifts the other helper down, and the
		/// loop stops before reading it again.
		/// </summary>
		public void remove_WorkpaneDisplayChange( _EProjectApp2_WorkpaneDisplayChangeEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_WorkpaneDisplayChangeDelegate != null && aEventSinkHelper.m_WorkpaneDisplayChangeDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// The connection point obtained by Init is reused for this event as well; no per-event
		/// connection point is requested.
		/// </summary>
		public void add_WindowSidepaneTaskChange( _EProjectApp2_WindowSidepaneTaskChangeEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_WindowSidepaneTaskChangeDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// If the list was created but holds no helpers, Count is 0 and the loop body is never
		/// entered.
		/// </summary>
		public void remove_WindowSidepaneTaskChange( _EProjectApp2_WindowSidepaneTaskChangeEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_WindowSidepaneTaskChangeDelegate != null && aEventSinkHelper.m_WindowSidepaneTaskChangeDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Each call leaves the list one element longer after a successful Advise, with
		/// m_WindowSidepaneDisplayChangeDelegate set on the new element.
		/// </summary>
		public void add_WindowSidepaneDisplayChange( _EProjectApp2_WindowSidepaneDisplayChangeEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_WindowSidepaneDisplayChangeDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Uses the cookie stored on the matched helper, not a value supplied by the caller, so the
		/// connection cut is always the one made at subscription time.
		/// </summary>
		public void remove_WindowSidepaneDisplayChange( _EProjectApp2_WindowSidepaneDisplayChangeEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_WindowSidepaneDisplayChangeDelegate != null && aEventSinkHelper.m_WindowSidepaneDisplayChangeDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Subscribes by advising a fresh helper whose m_WindowDeactivateDelegate holds the
		/// handler.
		/// </summary>
		public void add_WindowDeactivate( _EProjectApp2_WindowDeactivateEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_WindowDeactivateDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// The reset to null happens only when this removal empties the list; otherwise the
		/// connection point and the list are kept for the remaining helpers.
		/// </summary>
		public void remove_WindowDeactivate( _EProjectApp2_WindowDeactivateEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_WindowDeactivateDelegate != null && aEventSinkHelper.m_WindowDeactivateDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Lazily connects, advises a new helper and records the cookie, with the handler in
		/// m_WindowActivateDelegate.
		/// </summary>
		public void add_WindowActivate( _EProjectApp2_WindowActivateEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_WindowActivateDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Unsubscribes the earliest helper whose m_WindowActivateDelegate equals OldDelegate,
		/// releasing the connection point if it was the only helper left.
		/// </summary>
		public void remove_WindowActivate( _EProjectApp2_WindowActivateEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_WindowActivateDelegate != null && aEventSinkHelper.m_WindowActivateDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Adds one advised helper carrying the handler in m_WindowViewChangeDelegate; Init runs
		/// first if there is no connection point yet.
		/// </summary>
		public void add_WindowViewChange( _EProjectApp2_WindowViewChangeEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_WindowViewChangeDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Compares only m_WindowViewChangeDelegate. Example: one helper in total and it matches,
		/// so Count is 1, and Unadvise is followed by ReleaseComObject and both fields are cleared.
		/// </summary>
		public void remove_WindowViewChange( _EProjectApp2_WindowViewChangeEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_WindowViewChangeDelegate != null && aEventSinkHelper.m_WindowViewChangeDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// The handler goes into m_WindowBeforeViewChangeDelegate on a new helper, so it is kept
		/// apart from handlers for WindowViewChange.
		/// </summary>
		public void add_WindowBeforeViewChange( _EProjectApp2_WindowBeforeViewChangeEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_WindowBeforeViewChangeDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Finds and unadvises the first helper with an equal m_WindowBeforeViewChangeDelegate;
		/// unmatched calls change nothing.
		/// </summary>
		public void remove_WindowBeforeViewChange( _EProjectApp2_WindowBeforeViewChangeEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_WindowBeforeViewChangeDelegate != null && aEventSinkHelper.m_WindowBeforeViewChangeDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Creates and advises one helper per call, storing the handler in
		/// m_WindowSelectionChangeDelegate and the cookie beside it.
		/// </summary>
		public void add_WindowSelectionChange( _EProjectApp2_WindowSelectionChangeEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_WindowSelectionChangeDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// A successful match costs one Unadvise call; the release step adds a ReleaseComObject
		/// call only when Count was 1.
		/// </summary>
		public void remove_WindowSelectionChange( _EProjectApp2_WindowSelectionChangeEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_WindowSelectionChangeDelegate != null && aEventSinkHelper.m_WindowSelectionChangeDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same pattern for the m_WindowGoalAreaChangeDelegate field; the helper is listed only
		/// after Advise succeeds.
		/// </summary>
		public void add_WindowGoalAreaChange( _EProjectApp2_WindowGoalAreaChangeEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_WindowGoalAreaChangeDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Removal is by delegate equality on m_WindowGoalAreaChangeDelegate, so the caller must
		/// pass a delegate equal to the one it added.
		/// </summary>
		public void remove_WindowGoalAreaChange( _EProjectApp2_WindowGoalAreaChangeEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_WindowGoalAreaChangeDelegate != null && aEventSinkHelper.m_WindowGoalAreaChangeDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Stores the handler in m_ProjectCalculateDelegate on its own advised helper, sharing the
		/// single connection point.
		/// </summary>
		public void add_ProjectCalculate( _EProjectApp2_ProjectCalculateEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectCalculateDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Only the first helper whose m_ProjectCalculateDelegate matches is removed, even if later
		/// helpers hold equal delegates.
		/// </summary>
		public void remove_ProjectCalculate( _EProjectApp2_ProjectCalculateEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectCalculateDelegate != null && aEventSinkHelper.m_ProjectCalculateDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// The handler goes into m_ProjectBeforeSaveDelegate, a separate field from
		/// m_ProjectBeforeSave2Delegate, so each accessor pair manages its own subscriptions.
		/// </summary>
		public void add_ProjectBeforeSave( _EProjectApp2_ProjectBeforeSaveEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeSaveDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Looks only at m_ProjectBeforeSaveDelegate, so handlers added through
		/// add_ProjectBeforeSave2 are never removed here.
		/// </summary>
		public void remove_ProjectBeforeSave( _EProjectApp2_ProjectBeforeSaveEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeSaveDelegate != null && aEventSinkHelper.m_ProjectBeforeSaveDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Advises a new helper and keeps the handler in m_ProjectBeforePrintDelegate, separate
		/// from the ProjectBeforePrint2 field.
		/// </summary>
		public void add_ProjectBeforePrint( _EProjectApp2_ProjectBeforePrintEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforePrintDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Matches on m_ProjectBeforePrintDelegate only; when the list empties, the connection
		/// point is released for all events at once.
		/// </summary>
		public void remove_ProjectBeforePrint( _EProjectApp2_ProjectBeforePrintEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforePrintDelegate != null && aEventSinkHelper.m_ProjectBeforePrintDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Keeps the handler in m_ProjectBeforeCloseDelegate on a helper of its own, with the
		/// cookie needed to unadvise it.
		/// </summary>
		public void add_ProjectBeforeClose( _EProjectApp2_ProjectBeforeCloseEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeCloseDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// A handler registered with add_ProjectBeforeClose2 is stored in a different field and is
		/// not matched by this search.
		/// </summary>
		public void remove_ProjectBeforeClose( _EProjectApp2_ProjectBeforeCloseEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeCloseDelegate != null && aEventSinkHelper.m_ProjectBeforeCloseDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Registers the handler in m_ProjectBeforeAssignmentNewDelegate through a new Advise call,
		/// connecting first if needed.
		/// </summary>
		public void add_ProjectBeforeAssignmentNew( _EProjectApp2_ProjectBeforeAssignmentNewEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeAssignmentNewDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Matches on m_ProjectBeforeAssignmentNewDelegate; helpers for the similarly named ...New2
		/// event are skipped.
		/// </summary>
		public void remove_ProjectBeforeAssignmentNew( _EProjectApp2_ProjectBeforeAssignmentNewEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeAssignmentNewDelegate != null && aEventSinkHelper.m_ProjectBeforeAssignmentNewDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Each subscription made here adds a helper whose m_ProjectBeforeResourceNewDelegate is
		/// the given handler.
		/// </summary>
		public void add_ProjectBeforeResourceNew( _EProjectApp2_ProjectBeforeResourceNewEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeResourceNewDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Unadvises the earliest equal m_ProjectBeforeResourceNewDelegate entry, then releases the
		/// connection point if nothing else remains.
		/// </summary>
		public void remove_ProjectBeforeResourceNew( _EProjectApp2_ProjectBeforeResourceNewEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeResourceNewDelegate != null && aEventSinkHelper.m_ProjectBeforeResourceNewDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same lazy Init and per-delegate Advise, with the handler placed in
		/// m_ProjectBeforeTaskNewDelegate.
		/// </summary>
		public void add_ProjectBeforeTaskNew( _EProjectApp2_ProjectBeforeTaskNewEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeTaskNewDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Passing a delegate that was never added, or was already removed, leaves the list and the
		/// connection point untouched.
		/// </summary>
		public void remove_ProjectBeforeTaskNew( _EProjectApp2_ProjectBeforeTaskNewEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeTaskNewDelegate != null && aEventSinkHelper.m_ProjectBeforeTaskNewDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Advises a helper for this handler, recording it in
		/// m_ProjectBeforeAssignmentChangeDelegate together with its cookie.
		/// </summary>
		public void add_ProjectBeforeAssignmentChange( _EProjectApp2_ProjectBeforeAssignmentChangeEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeAssignmentChangeDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Compares m_ProjectBeforeAssignmentChangeDelegate. The Count snapshot covers helpers of
		/// every event kind when deciding whether to release.
		/// </summary>
		public void remove_ProjectBeforeAssignmentChange( _EProjectApp2_ProjectBeforeAssignmentChangeEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeAssignmentChangeDelegate != null && aEventSinkHelper.m_ProjectBeforeAssignmentChangeDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Keeps the handler in m_ProjectBeforeResourceChangeDelegate on a newly advised helper
		/// appended to the list.
		/// </summary>
		public void add_ProjectBeforeResourceChange( _EProjectApp2_ProjectBeforeResourceChangeEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeResourceChangeDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Stops at the first helper with an equal m_ProjectBeforeResourceChangeDelegate; at most
		/// one subscription is removed per call.
		/// </summary>
		public void remove_ProjectBeforeResourceChange( _EProjectApp2_ProjectBeforeResourceChangeEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeResourceChangeDelegate != null && aEventSinkHelper.m_ProjectBeforeResourceChangeDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Subscribing stores the handler in m_ProjectBeforeTaskChangeDelegate on a helper that
		/// owns its own cookie.
		/// </summary>
		public void add_ProjectBeforeTaskChange( _EProjectApp2_ProjectBeforeTaskChangeEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeTaskChangeDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Because the match is removed before Count is tested, a list that held only this helper
		/// ends up empty and its connection point is released.
		/// </summary>
		public void remove_ProjectBeforeTaskChange( _EProjectApp2_ProjectBeforeTaskChangeEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeTaskChangeDelegate != null && aEventSinkHelper.m_ProjectBeforeTaskChangeDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Advises a new helper with the handler in m_ProjectBeforeAssignmentDeleteDelegate; if
		/// Init or Advise throws, nothing is added.
		/// </summary>
		public void add_ProjectBeforeAssignmentDelete( _EProjectApp2_ProjectBeforeAssignmentDeleteEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeAssignmentDeleteDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Searches m_ProjectBeforeAssignmentDeleteDelegate only, unadvises the matching cookie,
		/// and releases the connection point if no helpers remain.
		/// </summary>
		public void remove_ProjectBeforeAssignmentDelete( _EProjectApp2_ProjectBeforeAssignmentDeleteEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeAssignmentDeleteDelegate != null && aEventSinkHelper.m_ProjectBeforeAssignmentDeleteDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// The handler goes into m_ProjectBeforeResourceDeleteDelegate; the cookie lets this helper
		/// be unadvised independently of others.
		/// </summary>
		public void add_ProjectBeforeResourceDelete( _EProjectApp2_ProjectBeforeResourceDeleteEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeResourceDeleteDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Matching and release follow the shared rule: the first equal
		/// m_ProjectBeforeResourceDeleteDelegate is removed, and the fields are reset only if Count
		/// was 1.
		/// </summary>
		public void remove_ProjectBeforeResourceDelete( _EProjectApp2_ProjectBeforeResourceDeleteEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeResourceDeleteDelegate != null && aEventSinkHelper.m_ProjectBeforeResourceDeleteDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Creates and advises one helper per call, with the handler stored in
		/// m_ProjectBeforeTaskDeleteDelegate.
		/// </summary>
		public void add_ProjectBeforeTaskDelete( _EProjectApp2_ProjectBeforeTaskDeleteEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_ProjectBeforeTaskDeleteDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Leaves helpers with equal delegates under other fields alone; only
		/// m_ProjectBeforeTaskDeleteDelegate is compared.
		/// </summary>
		public void remove_ProjectBeforeTaskDelete( _EProjectApp2_ProjectBeforeTaskDeleteEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_ProjectBeforeTaskDeleteDelegate != null && aEventSinkHelper.m_ProjectBeforeTaskDeleteDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Advises a helper for this handler and keeps it in m_NewProjectDelegate, connecting first
		/// through Init when m_ConnectionPoint is null.
		/// </summary>
		public void add_NewProject( _EProjectApp2_NewProjectEventHandler NewDelegate )
		{
			lock( this )
			{
				if ( m_ConnectionPoint == null )
				{
					Init( );
				}

				_EProjectApp2_SinkHelper aEventSinkHelper = new _EProjectApp2_SinkHelper( );

				Int32 dwCookie;
				m_ConnectionPoint.Advise( aEventSinkHelper , out dwCookie );
				aEventSinkHelper.m_dwCookie								= dwCookie;
				aEventSinkHelper.m_NewProjectDelegate				= NewDelegate;
				m_aEventSinkHelpers.Add( aEventSinkHelper );
			}
		}

		/// <summary>
		/// Unadvises the first helper whose m_NewProjectDelegate equals OldDelegate. If that was
		/// the last helper of any kind, the connection point is released and both fields are
		/// cleared.
		/// </summary>
		public void remove_NewProject( _EProjectApp2_NewProjectEventHandler OldDelegate )
		{
			lock( this )
			{
				Int32 cookie;
				for ( Int32 index = 0 , Count = ( m_aEventSinkHelpers == null ) ? 0 : m_aEventSinkHelpers.Count ; index < Count ; ++ index )
				{
					_EProjectApp2_SinkHelper aEventSinkHelper = (_EProjectApp2_SinkHelper) m_aEventSinkHelpers[ index ];
					if ( aEventSinkHelper.m_NewProjectDelegate != null && aEventSinkHelper.m_NewProjectDelegate.Equals( OldDelegate ))
					{
						m_aEventSinkHelpers.RemoveAt( index );
						cookie = aEventSinkHelper.m_dwCookie;
						m_ConnectionPoint.Unadvise( cookie );
						if ( Count == 1 )
						{
							Marshal.ReleaseComObject( m_ConnectionPoint );
							m_ConnectionPoint			= null;
							m_aEventSinkHelpers			= null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Runs the type's finalizer logic immediately by invoking its non-public Finalize method
		/// through reflection. GetMethod with Instance and NonPublic also finds a protected
		/// Finalize inherited from a base type.
		/// </summary>
		public void Dispose( )
		{
			GetType( ).GetMethod( "Finalize" , BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( this , null );
			// Once the finalizer logic has run here, SuppressFinalize stops the garbage collector
			// from running the same Finalize again later.
			GC.SuppressFinalize( this );
		}
		#endregion
	}
}
