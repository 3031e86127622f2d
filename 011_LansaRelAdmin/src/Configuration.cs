/*
 * Shows an MMC result view of four services of the current instance (notifications, file storage,
 * web service, pickup folder) plus a database connection row, and lets the user start, stop,
 * restart and configure them. AddImage loads the row data through GetConfigurationsInfo before
 * Show inserts one list item per entry. Each list item's Tag holds its ConfigurationInfo, and its
 * one-letter ID picks the behaviour in DoCommand, AddMenuItems and Property. Service state comes
 * from an ApplicationInstances object reached over .NET Remoting. IsRunning is tri-state: 1 shows
 * Started, 0 shows Stopped, and -1 (unknown or not a service) shows an empty status.
 */
using System;
using System.Collections;
using LansaRel;
using LansaRel.Win32;
using LansaRel.Win32.MMC;
using MF = LansaRel.Win32.User.MF;
using System.Resources;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using LansaRel.Core;
using System.Threading;
using LansaRel.Admin.User_Interface;


namespace LansaRel.Admin
{
	internal class Configuration : ResultView
	{
		#region Service controller
		private ApplicationInstances	servicesController = null;
		/// <summary>
		/// Creates the remoting proxy on first use and reuses it afterwards. Activator.GetObject
		/// only builds a proxy to localhost on the configured port, so an unreachable server fails
		/// on the first method call, not here.
		/// </summary>
		public ApplicationInstances ServicesController
		{
			get
			{
                if (servicesController == null)
				{
					servicesController = 
						(ApplicationInstances)Activator.GetObject(typeof(ApplicationInstances),
						String.Format("tcp://{0}:{1}/ApplicationInstances", "localhost", LansaRel.Core.Environment.ApplicationInstancesPort) );
				}

				return servicesController;
			}
		}
		#endregion

		#region Internal components
		/// <summary>
		/// Holds ConfigurationInfo entries in display order. GetConfigurationsInfo clears and
		/// refills it, and Show reads it.
		/// </summary>
		private ArrayList	ConfigurationsInfo = new ArrayList();
		#endregion

		#region Constructor and Add Functions
		public Configuration(IConsole2 console) : base(console)
		{
		}

		public override void AddImage()
		{
			// Loads the row data here because Show, which inserts the rows, reads
			// ConfigurationsInfo and does not fill it itself.
			GetConfigurationsInfo();
			//	Small
			Icon	icon = new Icon(LansaRel.Core.Environment.Path.Icon + "Configuration.ico");
			// Index 1 is the image index that Show passes to InsertItem for every row.
			imgListResult.ImageListSetIcon(new Icon(icon, 16, 16).Handle, 1);

			//	Large
			imgListResult.ImageListSetIcon(icon.Handle, ILSIF_LEAVE.SMALL_ICON | 1);
			
			base.AddImage();
		}

		public override void Show()
		{
			headerCtrl2.InsertColumn(0, RC.Labels.Name, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 140);
			headerCtrl2.InsertColumn(1, RC.Labels.ConfigurationDescription, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 300);
			headerCtrl2.InsertColumn(2, RC.Labels.ConfigurationStatus, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 100);
			// Clears the shared item cache first so a repeated Show does not keep stale items
			// keyed by old item IDs.
			Component.resultItems.Clear();

			foreach (Configuration.ConfigurationInfo cfgInfo in ConfigurationsInfo)
			{
					InsertItem(cfgInfo, 1);
			}
			
			base.Show();
		}
		#endregion

		#region IExtendPropertySheet2 Implementation

		public override void QueryVerbScop(bool selectedShow)
		{
			base.QueryVerbScop(selectedShow);
			if(!selectedShow)
				return;

			// Clears the peer's rdataItems only when the view is being selected and the current
			// instance has an entry in PeerCache.
			if(GlobalDefinitions.PeerCache[GlobalDefinitions.currentInstanceName] != null)
				GlobalDefinitions.peerInfo.rdataItems.Clear();
		}
		#endregion

		#region Internal Functions

		#region Insert Result Item
		/// <summary>
		/// The control item is inserted first with lParam 0. lParam is then set to the itemID that
		/// MMC assigned, so lParam equals the key under which the ResultItem is cached and
		/// UpdateItem can find it later.
		/// </summary>
		private void InsertItem(ConfigurationInfo cfgInfo, int imgIndex)
		{
			//	Insert item in ResultView 
			RESULTDATAITEM	newResultDataItem = new RESULTDATAITEM();
			newResultDataItem.mask = RDI.TEXT | RDI.PARAM;
			// A str of -1 is MMC_CALLBACK, so the control asks for the text on demand instead of
			// storing it.
			newResultDataItem.str = (IntPtr)(-1);
			newResultDataItem.nCol = 0;
			newResultDataItem.lParam = 0;
			resultData.InsertItem(ref newResultDataItem);
			newResultDataItem.lParam = newResultDataItem.itemID;
			resultData.SetItem(ref newResultDataItem);

			//	Create ResultItem object and store in cache.
			ResultItem resultItem = new 
				ResultItem(newResultDataItem, imgIndex);
				
			resultItem.Columns[0] = new OriginalType(MyTypes.StringType, cfgInfo.Name);
			resultItem.Columns[1] = new OriginalType(MyTypes.StringType, cfgInfo.Description);
            // Maps IsRunning to status text: -1 gives an empty cell, 1 gives Started, and any
            // other value gives Stopped.
            resultItem.Columns[2] = new OriginalType(MyTypes.StringType, cfgInfo.IsRunning == -1 ? "" : (cfgInfo.IsRunning == 1 ? RC.Labels.Started : RC.Labels.Stopped));

			resultItem.Tag = cfgInfo;
			
			Component.resultItems.Add(newResultDataItem.itemID, resultItem);
		}
		#endregion

		#region Get Configurations Information
		/// <summary>
		/// Each service query has its own try, so a failing remote call marks only that row -1 and
		/// the other rows are still added. Errors outside those blocks, such as the
		/// Core.Configuration constructor throwing, are shown in a message box and leave the list
		/// partly filled or empty.
		/// </summary>
		private void GetConfigurationsInfo()
		{
			ConfigurationsInfo.Clear();

			try
			{
				LansaRel.Core.Configuration		fsCfg		= new LansaRel.Core.Configuration(GlobalDefinitions.currentInstanceName);
				int isRunning;
				try
				{
					// Converts the remote bool into the tri-state IsRunning: true gives 1, false
					// gives 0.
					isRunning = ServicesController.IsRunning(ApplicationInstances.eServiceType.NotificationsServer, GlobalDefinitions.currentInstanceName) ? 1 : 0;
				}
				catch
				{
					isRunning = -1;
				}
				ConfigurationsInfo.Add(new Configuration.ConfigurationInfo("N", 
					 ApplicationInstances.eServiceType.NotificationsServer,
					 RC.Labels.NotificationName,
                     RC.Labels.NotificationDescription,
					isRunning));

				try
				{
                    isRunning = ServicesController.IsRunning(ApplicationInstances.eServiceType.FileStorageServer, GlobalDefinitions.currentInstanceName) ? 1 : 0;
				}
				catch
				{
					isRunning = -1;
				}
				ConfigurationsInfo.Add(new Configuration.ConfigurationInfo("S", 
					ApplicationInstances.eServiceType.FileStorageServer,
					RC.Labels.FileStorageName,
                    RC.Labels.FileStorageDescription,
					isRunning));

				try
				{
                    isRunning = ServicesController.IsRunning(ApplicationInstances.eServiceType.WebService, GlobalDefinitions.currentInstanceName) ? 1 : 0;
				}
				catch
				{
					isRunning = -1;
				}
				// The web row's description depends on the configured web server type. When the
				// type is IIS, AddMenuItems also offers no start or stop items for this row.
				ConfigurationsInfo.Add(new Configuration.ConfigurationInfo("W", 
					ApplicationInstances.eServiceType.WebService,
					RC.Labels.WebServiceName,
					fsCfg.WebServerType == eWebServerType.IIS ? RC.Labels.WebServerIISDescription :  RC.Labels.WebServiceDescription,
					isRunning));

				///	Peer Pickup
				try
				{
                    isRunning = ServicesController.IsRunning(ApplicationInstances.eServiceType.PickupFolder, GlobalDefinitions.currentInstanceName) ? 1 : 0;
				}
				catch
				{
					isRunning = -1;
				}
				ConfigurationsInfo.Add(new Configuration.ConfigurationInfo("P", 
					ApplicationInstances.eServiceType.PickupFolder,
					RC.Labels.PickupFolderName,
					RC.Labels.PickupFolderDescription,
					isRunning));

				///	Database Configuration
				string connectionString = "";
				try
				{
					connectionString = fsCfg.ConnectionString;
				}
				catch
				{
					// If the connection string cannot be read, the error message text is shown in
					// the description column.
					connectionString = RC.Messages.InvalidDBConnection;
				}
				// The database row uses the constructor without a service type, so Type keeps its
				// default enum value and IsRunning is -1. Any later code that checks for "D"
				// therefore never sends this row to the controller.
				ConfigurationsInfo.Add(new Configuration.ConfigurationInfo("D", 
					RC.Labels.DatabaseName,
					connectionString,					
					-1));
	
			}
			catch(Exception error)
			{
				MessageBox.Show(error.Message, RC.MainLayout.LansaRel, 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Row data stored in each ResultItem's Tag. ID is the one-letter code that the other
		/// methods switch on. DoCommand and Property update IsRunning in place.
		/// </summary>
		internal class ConfigurationInfo
		{
			public	ApplicationInstances.eServiceType Type;
			public	string											ID;
			public	string											Name;
			public	string											Description;
			public	int												IsRunning;

			public ConfigurationInfo(string id, string name, string description, int isRunning)
			{
				ID = id;
				Name = name;
				Description = description;
				IsRunning = isRunning;
			}
			public ConfigurationInfo(string id, ApplicationInstances.eServiceType type, string name, string description, int isRunning)
			{
				ID = id;
				Type = type;
				Name = name;
				Description = description;
				IsRunning = isRunning;
			}
		}
		#endregion

		#endregion

		#region Command Execution
		/// <summary>
		/// The database row is ignored because it is not a service. Any command other than Start or
		/// Stop is treated as Restart; Command forwards only those three. The remote calls here
		/// have no try, so an exception leaves the row unchanged and propagates.
		/// </summary>
		public void DoCommand(Win32.Shell.IDataObject ido, CommandID commandId)
		{
			Configuration.ConfigurationInfo		cfgInfo 
				= (Configuration.ConfigurationInfo)((DataObject)ido).m_ResultData.Tag;

			if( cfgInfo.ID != "D" )
			{
				if(commandId == CommandID.Start)
				{
					ServicesController.Start(cfgInfo.Type, GlobalDefinitions.currentInstanceName);
				}
				else if(commandId == CommandID.Stop)
				{
					ServicesController.Stop(cfgInfo.Type, GlobalDefinitions.currentInstanceName);
				}
				else
				{
					ServicesController.Restart(cfgInfo.Type, GlobalDefinitions.currentInstanceName);
				}

				if(cfgInfo.ID == "P")
				    Thread.Sleep(1000);
				cfgInfo.IsRunning = ServicesController.IsRunning(cfgInfo.Type, GlobalDefinitions.currentInstanceName) ? 1 : 0;
				UpdateItem(ido);
			}
		}
		
		/// <summary>
		/// Recomputes the status cell from the Tag's IsRunning using the same mapping as
		/// InsertItem. It then redraws the item through the lParam that InsertItem set to the item
		/// ID.
		/// </summary>
		public void UpdateItem(Win32.Shell.IDataObject ido)
		{
			ResultItem resultItem = ((DataObject)ido).m_ResultData;
			((OriginalType)resultItem.Columns[2]).Value = ((Configuration.ConfigurationInfo)resultItem.Tag).IsRunning == -1 ? "" : ((Configuration.ConfigurationInfo)resultItem.Tag).IsRunning == 1 ? RC.Labels.Started : RC.Labels.Stopped;
			
			resultData.UpdateItem((uint)resultItem.rDataItem.lParam);
		}
		#endregion

		#region Command & Menu Title Updating

		public override void QueryVerb(ResultItem item)
		{
			base.QueryVerb(item);

			// Enables the Refresh verb for every result item, whatever base.QueryVerb set.
			consVerb.SetVerbState(MMC_CONSOLE.MMC_VERB_REFRESH, ConstsMMC.ENABLED, 1);
		}

		public override void AddMenuItems(LansaRel.Win32.Shell.IDataObject piDataObject, IContextMenuCallback piCallback, 
			int pInsertionAllowed, bool multiSel)
		{
			// Builds nothing unless top-level insertion is allowed. In that case the base items
			// are always added, even for rows that get no service items.
			if ((pInsertionAllowed & (int)CCM_INSERTIONALLOWED.TOP) > 0)
			{	
				Configuration.ConfigurationInfo		cfgInfo = (Configuration.ConfigurationInfo)((DataObject)piDataObject).m_ResultData.Tag;
				LansaRel.Core.Configuration		fsCfg	= new LansaRel.Core.Configuration(GlobalDefinitions.currentInstanceName);

				// No service items are added for the database row, for a row whose state is
				// unknown (-1), or for the web row when the server type is IIS.
				if(cfgInfo.ID != "D")
				if(cfgInfo.IsRunning != -1)
				{
					if(!(cfgInfo.ID == "W" && fsCfg.WebServerType == eWebServerType.IIS))
					{
						bool isRunning = cfgInfo.IsRunning == 1;
						string name  = cfgInfo.Name;

						CONTEXTMENUITEM menuItem = new CONTEXTMENUITEM(RC.Labels.Start, string.Format(RC.StatusBarText.Start, name), (int)CommandID.Start);
						// When the service is running, Start is grayed. When it is stopped, Stop
						// and Restart are grayed.
						menuItem.Flags = isRunning ? (int)MF.GRAYED : 0;
						piCallback.AddItem(ref menuItem);
					
						menuItem = new CONTEXTMENUITEM(RC.Labels.Stop, string.Format(RC.StatusBarText.Stop, name), (int)CommandID.Stop);
						menuItem.Flags = isRunning ? 0 : (int)MF.GRAYED;
						piCallback.AddItem(ref menuItem);
					
						menuItem = new CONTEXTMENUITEM(RC.Labels.Restart, string.Format(RC.StatusBarText.Restart, name), (int)CommandID.Restart);
						menuItem.Flags = isRunning ? 0 : (int)MF.GRAYED;
						piCallback.AddItem(ref menuItem);
					
						// A blank item with flags 1 follows the service items, separating them
						// from the base menu items.
						menuItem = new CONTEXTMENUITEM("", "", 0);
						menuItem.SpecialFlags = menuItem.Flags = 1;
						piCallback.AddItem(ref menuItem);
					}
				}
				base.AddMenuItems(piDataObject, piCallback, pInsertionAllowed, multiSel);
			}
		}

		public override void AddMenuScopeItems(bool selectedShow, IContextMenuCallback piCallback, int pInsertionAllowed)
		{
			// Scope menu items are treated as shown only when the node is selected and the user
			// has privilege.
			selectedShow = selectedShow && hasPrivilege;
			base.AddMenuScopeItems (selectedShow, piCallback, pInsertionAllowed);
		}		
		#endregion

		#region Property
		public override void Property(LansaRel.Win32.Shell.IDataObject ido)
		{
			ResultItem resultItem = ((DataObject)ido).m_ResultData;
			Configuration.ConfigurationInfo	cfgInfo = (Configuration.ConfigurationInfo)resultItem.Tag;
			LansaRel.Core.Configuration fsCfg = new LansaRel.Core.Configuration(GlobalDefinitions.currentInstanceName);
			switch (cfgInfo.ID)
			{
				case "N":
					InputDialogEx inputDialog = new InputDialogEx();
					inputDialog.DialogTitle = RC.InputDialogEx.NotificationTitle;
					inputDialog.Description = RC.InputDialogEx.EventPort;
					inputDialog.Val = fsCfg.EventPort.ToString();
					inputDialog.inputType = InputDialogEx.InputType.NumBox;
					if(inputDialog.ShowDialog() == DialogResult.OK)
					{
						// Convert.ToInt32 throws on text that is not a valid integer, such as an
						// empty box, so the port is changed only for a parsable value.
						fsCfg.EventPort = Convert.ToInt32(inputDialog.Val);
					}
					break;
				case "S": //FileStorageServer
					FileStorageProperty frmStorage= new FileStorageProperty();
					// The file storage dialog's result is not examined here.
					frmStorage.ShowDialog();
					break;
				case "W": //WebService
					WebServerProp webProp = new WebServerProp();
					// The dialog is filled from the instance configuration, but only the port and
					// virtual root the user accepts are written, and they go to the current peer's
					// Config. The physical path is shown but not saved.
					webProp.Port = fsCfg.WebServerPort;
					webProp.VirtualRoot = fsCfg.WebServerVirtualRoot;
					webProp.PhysicalPath = fsCfg.WebServerPhysicalPath;
					if(webProp.ShowDialog() == DialogResult.OK)
					{
						GlobalDefinitions.peerInfo.Peer.Config.WebServerPort = webProp.Port;
						GlobalDefinitions.peerInfo.Peer.Config.WebServerVirtualRoot = webProp.VirtualRoot;
					}
					break;
				case "D":
					DatabaseProp DBProp = new DatabaseProp(cfgInfo.Description);
					if(DBProp.ShowDialog() == DialogResult.OK)
					{
						((OriginalType)resultItem.Columns[1]).Value = cfgInfo.Description = DBProp.ConnectionString;
						if(DialogResult.Yes == MessageBox.Show(RC.Messages.MustRestart, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation))
                            LansaRel.Explorer.Utility.ShutDown.ExitWindows((uint)eExitWindows.Reboot, 0);
						else
							return;

						resultData.UpdateItem((uint)resultItem.rDataItem.lParam);
					}
					break;
				case "P":
					PickupFolderProp PickupFolderProp = new PickupFolderProp(GlobalDefinitions.peerInfo.Peer);
					if(PickupFolderProp.ShowDialog() == DialogResult.OK)
					{
						// After the pickup folder dialog is accepted, waits one second, then
						// re-reads the service state and refreshes the status cell, as DoCommand
						// does for this row.
						Thread.Sleep(1000);
						cfgInfo.IsRunning = ServicesController.IsRunning(cfgInfo.Type, GlobalDefinitions.currentInstanceName) ? 1 : 0;
						UpdateItem(ido);						
					}
					break;
			}

			base.Property(ido);
		}
		#endregion

		#region Command Handler

		public override void  Command(int cmd, LansaRel.Win32.Shell.IDataObject ido, bool selected)
		{
			// The base handler runs first, for every command. Only Start, Stop and Restart are
			// then handled here.
			base.Command (cmd, ido, selected);

			switch ((CommandID)cmd)
			{
				case CommandID.Start:
				case CommandID.Stop:
				case CommandID.Restart:
					///	Execute the selected command for the service.
					DoCommand(ido, (CommandID)cmd);
					break;
				default:
					break;
			}
		}

		public override void Refresh()
		{
			base.Refresh ();
		}
		#endregion
	}
}
