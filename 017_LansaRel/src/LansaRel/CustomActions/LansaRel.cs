using System;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Management;
using Microsoft.Win32;

namespace LansaRel.CustomActions
{
	/// <summary>
	/// The main class to install and uninstall LansaRel.
	/// </summary>
	internal class LansaRel
	{
		#region module level variables
		public const string LansaRelServiceName = "LansaRel Service";
		public const string IndexingServiceName = "cisvc";
		
		
		private string installationpath;
		private String	pcode;	// Product code
		#endregion

		#region UnmanagedFunctions
		/// <summary>
		/// Opens the service control manager
		/// </summary>
		[DllImport("Advapi32",EntryPoint="OpenSCManager")]
		extern static IntPtr OpenSCManager(
			IntPtr lpMachineName,             /* name of machine */
			IntPtr lpDatabaseName,            /* name of database */
			uint dwDesiredAccess              /* access required */
			);

		/// <summary>
		/// Opens a service
		/// </summary>
		[DllImport("Advapi32",EntryPoint="OpenService")]
		extern static IntPtr OpenService(
			IntPtr hSCManager,             /* handle to service control manager */ 
			string lpServiceName,          /* service name */
			uint dwDesiredAccess          /* type of access to service */
			);

		/// <summary>
		/// Deletes a service entry from the service control manager database.
		/// </summary>
		[DllImport("Advapi32",EntryPoint="DeleteService")]
		extern static bool DeleteService(
			IntPtr hService  /* handle to service */
			);

		/// <summary>
		/// Closes a service handle.
		/// </summary>
		[DllImport("Advapi32",EntryPoint="CloseServiceHandle")]
		extern static bool CloseServiceHandle(
			IntPtr handle
			);

		/// <summary>
		/// Updates the current user's view of the desktop icons
		/// </summary>
		[DllImport("user32",EntryPoint="InvalidateRect")]
		extern static bool InvalidateRect(
			int hWnd,              
			ref System.Drawing.Rectangle rect, 
			bool EraseBG               
			);

		/// <summary>
		/// Retrieves a handle to the desktop window. 
		/// </summary>
		[DllImport("user32",EntryPoint="GetDesktopWindow")]
		extern static int GetDesktopWindow();

		/// <summary>
		/// Retrieves the dimensions of a bounding rectangle for the specified window. 
		/// </summary>
		[DllImport("user32",EntryPoint="GetWindowRect")]
		extern static bool GetWindowRect(
			int hWnd,     // handle to window
			ref System.Drawing.Rectangle lpRect // bounding rectangle
			);
		#endregion UnmanagedFunctions

		#region properties
		public string TargetDir
		{
			get{ return this.installationpath; }
			set{ this.installationpath = value; }
			
		}
		
		public string ProductCode 
		{
			get {	return this.pcode;}
			set {   this.pcode=value;}
		}

		/// <summary>
		/// Indicates whether this installation is a repair operation.  
		/// </summary>
		public bool IsRepair
		{
			get
			{
				try
				{
					// The uninstall entry for this product code exists only once the product is
					// installed, so its presence is read as a repair. Any exception, such as
					// denied registry access, yields false.
					string regPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\"+this.ProductCode;
					RegistryKey rk = Registry.LocalMachine.OpenSubKey(regPath);
					if(rk!=null)
					{
						rk.Close();
						return true;
					}
				}
				catch{}
				return false;
			}
		}

		#endregion

		#region public methods
		public void RefreshDesktop()
		{
			try
			{
				// GetWindowRect fills rect with the desktop bounds, and InvalidateRect with erase
				// set then redraws the whole desktop, including its icons. Errors are ignored so
				// that a redraw never stops setup.
				System.Drawing.Rectangle rect=System.Drawing.Rectangle.Empty;
				int hWnd=GetDesktopWindow();
				GetWindowRect(hWnd,ref rect);
				InvalidateRect(hWnd,ref rect,true);
			}
			catch{}
		}

		/// <summary>
		/// Removes remain keys from registry
		/// </summary>
		public void RemoveRemainKeys()
		{
			// With throwOnMissingSubKey false, a key that is already gone is not an error.
			// DeleteSubKey still throws if the key has subkeys.
			Microsoft.Win32.Registry.LocalMachine.DeleteSubKey(@"SOFTWARE\TORTEZA\LansaRel\Upgrade",false);
		}
		/// <summary>
		/// Deletes the service from the service control manager if it is still registered.
		/// </summary>
		public void RemoveService(string srv_name)
		{
			bool remained=true;
			System.ServiceProcess.ServiceController s_controller=new System.ServiceProcess.ServiceController(srv_name);
			// Reading DisplayName throws when no service of that name exists, and that case counts
			// as already removed.
			try
			{
				if(s_controller.DisplayName!=null)
				{
					remained= true;
				}
			}
			catch(Exception)
			{
				remained= false;
			}
     
			if (remained)
			{
				LansaRelLog.Log(srv_name+" Service was not removed correctly", LansaRelLog.LogingType.Information);
				// DeleteService only marks the service for deletion. The SCM drops it once every
				// handle to it is closed, so both handles are closed below.
				IntPtr scm = OpenSCManager(IntPtr.Zero,IntPtr.Zero,2);
			
				IntPtr s =OpenService(scm,srv_name,0x10000);
				if(s!=IntPtr.Zero)
				{
					if(DeleteService(s))
					{
						LansaRelLog.Log(srv_name+" Service Removed");
					}
					else
					{
						LansaRelLog.Log(srv_name+" DeleteService FAILED",LansaRelLog.LogingType.Fail);
					}
							
				}
				else
				{
					LansaRelLog.Log(srv_name+" OpenService failed",LansaRelLog.LogingType.Fail);
				}
				CloseServiceHandle(s);
				CloseServiceHandle(scm);
			}
			else
			{
				LansaRelLog.Log(srv_name+" Service was removed successfully",LansaRelLog.LogingType.Information);
			}
		}

		public void StartService(string srv_name)
		{
			try
			{
				System.ServiceProcess.ServiceController s_controller=new System.ServiceProcess.ServiceController(srv_name);
				// Start is sent only from Stopped, so a running or pending service is left alone.
				// Errors, including an unknown name, are logged and not rethrown.
				if (s_controller.Status == ServiceControllerStatus.Stopped)
				{
					s_controller.Start();
				}	
			}
			catch(Exception ex)
			{
				LansaRelLog.Log("Exception in Starting Service "+ srv_name+ " " + ex.Message, ex);
			}
		}

		public void StopService(string srv_name)
		{
			try{
				ServiceController s_controller=new System.ServiceProcess.ServiceController(srv_name);
				// Stop is sent only from Running, and errors are logged in the same way.
				if(s_controller.Status == ServiceControllerStatus.Running)
				{
					s_controller.Stop();
				}
			}
			catch(Exception ex)
			{
				LansaRelLog.Log("Exception in Stop Service "+ srv_name +" " + ex.Message, ex);
			}
		}

		public int ChangeServiceStartMode(string svcName, ServiceStartMode startMode)
		{
			ManagementBaseObject inParams=null;
			ManagementObject displaySettings = null;
			displaySettings = new ManagementObject("Win32_Service=\"" + svcName +"\"");
			inParams = displaySettings.GetMethodParameters("Change");
			// The enum name is passed as text, so ServiceStartMode.Manual becomes "Manual".
			inParams.Properties["StartMode"].Value=startMode.ToString();
			ManagementBaseObject outParams = displaySettings.InvokeMethod("Change", inParams, null);
			
			// This is the Win32_Service.Change return code, where 0 means success. WMI errors,
			// such as an unknown service, reach the caller as exceptions.
			return Convert.ToInt32(outParams.Properties["ReturnValue"].Value);
		}
		#endregion
	}
}
