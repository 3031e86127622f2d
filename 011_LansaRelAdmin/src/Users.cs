/*
 * Lists the current peer's actors (users, groups and unknown actors) in a console result view,
 * with name, access level and roles columns. Actors are cached in a static table per instance
 * name. LoginsHashtable fills that cache lazily, Refresh drops it so the next read reloads it, and
 * event-server notifications rebuild it. The property and new-user dialogs write the re-fetched
 * actor back into the cache and the row. Any group change forces a full refresh. Delete removes
 * the actor on the server and then from the view, the selection list and the cache.
 */
namespace LansaRel.Admin
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;

	using LansaRel.Win32;
	using LansaRel.Win32.MMC;
	using LansaRel.Win32.Shell;
	using LansaRel.Core;
	using LansaRel.Util;
	using LansaRel.Rdf;
	using LansaRel.Explorer;
	using LansaRel.Events;
	using IDataObject = LansaRel.Win32.Shell.IDataObject;

	public class Users : ResultView
	{
		#region variables and properties
		/// <summary>
		/// Maps instance name to a Hashtable of actor ID to Actor. It is static, so every Users
		/// view of the same instance shares one cache.
		/// </summary>
		private static Hashtable PeersActors = new Hashtable();
		private EventServer eventServer;
		#endregion

		#region events
		public void SetEvents()
		{
			try
			{
				// A new EventServer is created on every call, even when no peer is connected. Any
				// connect or subscribe failure is swallowed, so the view still works without live
				// updates.
				this.eventServer = new EventServer();

				if(GlobalDefinitions.peerInfo.Peer == null)
					return;
				this.eventServer.Connect(GlobalDefinitions.peerInfo.Peer.IP, GlobalDefinitions.peerInfo.Peer.Config.EventPort);
				this.eventServer.AccessLevelChanged +=new AccessLevelChangedEventHandler(eventServer_AccessLevelChanged);
				this.eventServer.AccessLevelActorChanged +=new AccessLevelActorChangedEventHandler(eventServer_AccessLevelActorChanged);
			}
			catch {}
		}

		public object ObjectLocker = new Object();

		#endregion

		#region constructors
		public Users(IConsole2 console) : base(console)
		{
			this.SetEvents();
		}
		#endregion

		#region Properties
		/// <summary>
		/// On a cache miss it enumerates the peer's actors into a new table and stores it under the
		/// current instance name. When no peer is connected it returns null and caches nothing, so
		/// the next read tries again.
		/// </summary>
		public static Hashtable LoginsHashtable
		{
			get
			{
				if(Users.PeersActors[GlobalDefinitions.currentInstanceName] == null)
				{
					Hashtable PeerActors = new Hashtable();
					Cursor current = Cursor.Current;

					Cursor.Current = Cursors.WaitCursor; 
				
					if(GlobalDefinitions.peerInfo.Peer == null)
						return null;
				

					foreach(Actor actor in GlobalDefinitions.peerInfo.Peer.Actors.Enum()) 
						PeerActors[actor.ID] = actor;

					Cursor.Current = current;  
				
					Users.PeersActors[GlobalDefinitions.currentInstanceName] = PeerActors;
				}
				return (Hashtable)Users.PeersActors[GlobalDefinitions.currentInstanceName];
			}
		}
		#endregion

		#region Overrides
		public override void AddImage()
		{
			Icon icon;

			// Each icon goes in twice: a 16x16 copy at the small index and the full icon at the
			// large index. A zero handle returns at once, which skips the remaining icons and
			// base.AddImage.
			icon= new Icon(Core.Environment.Path.Icon + "User.ico");
			if(icon.Handle == IntPtr.Zero)
				return;
			this.imgListResult.ImageListSetIcon(new Icon(icon, 16, 16).Handle, (int)Images.IMAGE_USER);		
			this.imgListResult.ImageListSetIcon(icon.Handle, (int)Images.IMAGE_USER_LG);		

			icon= new Icon(Core.Environment.Path.Icon + "Group.ico");
			if(icon.Handle == IntPtr.Zero)
				return;
			this.imgListResult.ImageListSetIcon(new Icon(icon, 16, 16).Handle, (int)Images.IMAGE_GROUP);		
			this.imgListResult.ImageListSetIcon(icon.Handle, (int)Images.IMAGE_GROUP_LG);
		
			icon= new Icon(Core.Environment.Path.Icon + "UnknownUser.ico");
			if(icon.Handle == IntPtr.Zero)
				return;
			this.imgListResult.ImageListSetIcon(new Icon(icon, 16, 16).Handle, (int)Images.IMAGE_USERUNKNOWN);		
			this.imgListResult.ImageListSetIcon(icon.Handle, (int)Images.IMAGE_USERUNKNOWN_LG);		
		
			base.AddImage();
		}
		
		public override void Show()
		{
			try
			{
				if(GlobalDefinitions.peerInfo.Peer == null)
					return;
				Cursor.Current = Cursors.WaitCursor;   

				headerCtrl2.InsertColumn(0, RC.Labels.Name, 0, 200);		 
				headerCtrl2.InsertColumn(1, RC.Labels.AccessLevel, 0, 80);		
				headerCtrl2.InsertColumn(2, RC.Labels.Roles, 0, 400);		

				// Clears the previous rows before reading LoginsHashtable, which may reload the
				// cache from the server. Errors are shown in a message box, and base.Show still
				// runs.
				Component.resultItems.Clear();

				foreach(string ID in Users.LoginsHashtable.Keys)
				{
					Actor curActor = (Actor)Users.LoginsHashtable[ID];

					InsertItem(curActor);
				}
				Cursor.Current = Cursors.Default; 
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			base.Show();
		}

		public override void Property(IDataObject ido)
		{
			// The row's Tag holds the Actor set by InsertItem. A group change can affect other
			// rows, so it triggers a full refresh. For a user, the actor is re-fetched by ID and
			// written into the cache and the row, and the row is redrawn through its lParam.
			ResultItem item = ((DataObject)ido).m_ResultData;

			UserProperty dlg = new UserProperty();
			dlg.actor = (Actor)item.Tag; 
		
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				if(dlg.actor.Type == eActorType.Group)
				{
					this.Refresh();
				}
				else
				{
					// Casts the cached table directly, so the cache for this instance must already
					// be filled, as it is after Show.
					Actor currActor = GlobalDefinitions.peerInfo.Peer.Actors.Get(dlg.actor.ID);
					((Hashtable)Users.PeersActors[GlobalDefinitions.currentInstanceName])[currActor.ID] = currActor;

					item.Tag = currActor;
					item.Columns[2] = eEnums.Get((ePrivilege)currActor.Privilege);
					resultData.UpdateItem((uint)item.rDataItem.lParam);
				}
				
			}
			base.Property(ido);
		}

		public override void Delete(IDataObject ido)
		{
			ArrayList Items = new ArrayList();
			string message;

			// With more than one row selected it acts on the whole selection; otherwise it acts
			// only on the row in the data object. The confirmation defaults to No.
			if(GlobalDefinitions.peerInfo.rdataItems.Count > 1)
			{
				Items.AddRange(GlobalDefinitions.peerInfo.rdataItems);
				message = string.Format(RC.Messages.MultipleItemDeleteConfirm, Items.Count);
			}
			else
			{
				ResultItem item = ((DataObject)ido).m_ResultData; 
				Items.Add(item);
				Actor actor = (Actor)item.Tag;
				message = string.Format(RC.Messages.SingleItemDeleteConfirm, actor.Name);
			}
			
			if(DialogResult.Yes == MessageBox.Show(message, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
			{
				bool isRefresh = false;
				foreach(ResultItem item in Items)
				{
					Cursor current = Cursor.Current;
					Cursor.Current = Cursors.WaitCursor; 		

					Actor actor = (Actor)item.Tag; 
					try 
					{
						// Privileges are removed first, then access levels. On any failure the
						// method returns at once: rows already processed stay deleted, the rest
						// are untouched, and no group refresh happens.
						GlobalDefinitions.peerInfo.Peer.Actors.RemovePrivilege(actor.ID, (ePrivilege)0x3DFFFF);
						GlobalDefinitions.peerInfo.Peer.AccessLevels.RemoveActor(-1, actor.ID);
					}
					catch(LessPrivilegeException le)
					{
						MessageBox.Show(string.Format(RC.Messages.WithoutManageRoles, le.Actor.Name), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					catch (Exception e)
					{
						MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					// Each deleted actor is dropped from the console, the row map, the selection
					// list and the cache, so later passes over any of these no longer see it.
					resultData.DeleteItem((uint)item.rDataItem.lParam, 0);
					Component.resultItems.Remove(item.rDataItem.lParam);
					GlobalDefinitions.peerInfo.rdataItems.Remove(item);
					Users.LoginsHashtable.Remove(actor.ID);

					if(actor.Type == eActorType.Group)
						isRefresh = true;
					
					Cursor.Current = current; 		
				}
				if(isRefresh)
					Refresh();
			}
			else
				base.Delete(ido);
		}

		public override void Refresh()
		{
			// Drops only the cache for the current instance, so the next LoginsHashtable read
			// reloads from the server.
			Users.PeersActors[GlobalDefinitions.currentInstanceName] = null;
			base.Refresh();
		}

		public override void Command(int cmd, IDataObject ido, bool selected)
		{
			switch(cmd)
			{
				case (int)CommandID.NewUser:
					OnNewUser(selected);
					break;
			}
			base.Command(cmd, ido, selected);
		}

		public override void QueryVerb(ResultItem item)
		{
			base.QueryVerb(item);

			this.consVerb.SetVerbState(MMCConsoleVerb.MMC_VERB_PROPERTIES, (int)MMC_BUTTON_STATE.ENABLED, (int)MMC_BUTTON_STATE.ENABLED);
			this.consVerb.SetVerbState(MMCConsoleVerb.MMC_VERB_RENAME, (int)MMC_BUTTON_STATE.ENABLED, (int)MMC_BUTTON_STATE.ENABLED);
		}
		#endregion

		#region Functions
		public override void AddMenuScopeItems(bool selectedShow, IContextMenuCallback piCallback, int pInsertionAllowed)
		{
			// New User is offered only when the node is selected and the user has the privilege.
			// The combined flag is also what the base receives.
			selectedShow = selectedShow && this.hasPrivilege;
			if ((pInsertionAllowed & (int)CCM_INSERTIONALLOWED.TOP) > 0)
			{
				if(selectedShow)
				{
					CONTEXTMENUITEM   menuItem = new CONTEXTMENUITEM(RC.Labels.NewUser, RC.StatusBarText.NewUser, (int)CommandID.NewUser);			
					piCallback.AddItem(ref menuItem);		
				}
			}
			base.AddMenuScopeItems(selectedShow, piCallback, pInsertionAllowed);
		}
		
		private void InsertItem(Actor actor)
		{
			RESULTDATAITEM resultDataItem = new RESULTDATAITEM();

			// The display text is a callback, so the console asks for it later. The item is
			// inserted with lParam 0, then its assigned itemID is written back as lParam.
			// UpdateItem, DeleteItem and resultItems all find the row by that value.
			resultDataItem.mask = (int)(RDI.STR | RDI.PARAM);
			resultDataItem.str = (IntPtr)MMCC.STR_CALLBACK;
			resultDataItem.nCol = 0;

			resultDataItem.lParam = 0;
			resultData.InsertItem(ref resultDataItem);
			resultDataItem.lParam = resultDataItem.itemID;
			resultData.SetItem(ref resultDataItem);

			// Any actor type not listed keeps the user image.
			int image = (int)Images.IMAGE_USER;
			switch(actor.Type)
			{
				case eActorType.User:
					image = (int)Images.IMAGE_USER;
					break;
				case eActorType.Group:
					image = (int)Images.IMAGE_GROUP;
					break;
				case eActorType.Unknown:
					image = (int)Images.IMAGE_USERUNKNOWN;
					break;
			}

			ResultItem item = new ResultItem(resultDataItem, image);
			
			item.Columns[0] = new OriginalType(MyTypes.StringType, actor.FullName);
			// An access level of 0 is shown as an empty cell instead of being looked up.
			item.Columns[1] = new OriginalType(MyTypes.StringType, actor.AccessLevel == 0 ? "" : GlobalDefinitions.peerInfo.GetAccessLevel(actor.AccessLevel));
			item.Columns[2] = eEnums.Get((ePrivilege)actor.Privilege);

			item.Tag = actor;

			Component.resultItems.Add(resultDataItem.itemID , item);
		}

		private void OnNewUser(bool Selected)
		{
			// A null actor opens the dialog in create mode. After OK, the new actor is re-fetched
			// by ID and cached. It is added to the list only when the node is showing: a new group
			// refreshes the whole view, and a new user gets one inserted row.
			UserProperty dlg = new UserProperty();
			dlg.actor = null;
		
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				Actor newActor = dlg.actor;
				newActor = GlobalDefinitions.peerInfo.Peer.Actors.Get(newActor.ID);
				((Hashtable)Users.PeersActors[GlobalDefinitions.currentInstanceName])[dlg.actor.ID] = newActor;

				if(Selected)
				{
					if(newActor.Type == eActorType.Group)
						Refresh();
					else
						InsertItem(newActor)	;
				}
			}
		}
		#endregion


		#region Event handlers
		private void eventServer_AccessLevelChanged(object sender, AccessLevelChangedEventArgs e)
		{
			Refresh(null);
		}

		private void eventServer_AccessLevelActorChanged(object sender, AccessLevelActorChangedEventArgs e)
		{
			Refresh(e.ActorId);
		}

		
		private void Refresh(string actorId)
		{
			// Rebuilds this instance's cache from the peer under ObjectLocker. The rows on screen
			// are not changed here.
			lock(this.ObjectLocker)
			{
				Hashtable PeerActors = new Hashtable();

				foreach(Actor actor in GlobalDefinitions.peerInfo.Peer.Actors.Enum()) 
					PeerActors[actor.ID] = actor;

				Users.PeersActors[GlobalDefinitions.currentInstanceName] = PeerActors;
			}
		}
		#endregion

	}
}
