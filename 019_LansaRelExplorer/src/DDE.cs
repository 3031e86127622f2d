using System;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Win32.Kernel;
using LansaRel.Win32.User;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;

namespace LansaRel.Explorer
{
	/// <summary>
	/// DDE a simple wrapper to the original dde routines
	/// </summary>
	public class DDE : System.ComponentModel.Component, IDisposable
	{
		/// <summary>
		/// Holds designer-added components; Dispose(true) disposes it along with this component.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#region Members
		protected bool isInitiated;
		protected bool isRemoteDDERunning;
		protected UInt16 atom1;
		protected UInt16 atom2;

		/// <summary>
		/// Created when the field is initialised, so every constructor, the designer ones included,
		/// makes the hidden window. Its handle is the wParam in every DDE message this class sends.
		/// </summary>
		protected DummyWindowWithMessages  m_Window= new DummyWindowWithMessages();
		protected string m_AppName;
		protected string m_ActionName;

		//Variables for remote server
		protected IntPtr remoteDDEserver = (IntPtr)0;
		protected IntPtr remoteServerHWND = (IntPtr)0;
		// The command posted to the server, freed when the server acknowledges it.
		protected IntPtr hCommands = (IntPtr)0;
		#endregion 
		#region Construtors
		public DDE(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
			m_AppName="Not Initialized";
			m_ActionName="Not Initialized";
			// This constructor always subscribes, whereas the parameterless one checks DesignMode
			// first.
			m_Window.ProcessMessage +=new MessageEventHandler(MessageEvent);
		}

		public DDE()
		{
			///
			/// This call is required by the Windows.Forms Designer.
			///
			InitializeComponent();
			m_AppName="Not Initialized";
			m_ActionName="Not Initialized";
			if(!DesignMode)
			{
				m_Window.ProcessMessage +=new MessageEventHandler(MessageEvent);
			}
		}
		/// <summary>
		/// These names are the application and topic atoms a client's WM_DDE_INITIATE must match
		/// before this instance acknowledges it.
		/// </summary>
		public DDE(string AppName,string ActionName):this()
		{
			m_AppName=AppName;
			m_ActionName=ActionName;
		}
		#endregion 
		#region IDisposable Member
		/// <summary>
		/// Clean up any resources being used
		/// </summary>
		protected override void Dispose( bool disposing)
		{
			// Runs on both dispose paths, so the hidden window stops forwarding messages to a
			// disposed instance.
			m_Window.ProcessMessage -= new MessageEventHandler(MessageEvent);
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Delegates and Events
		/// <summary>
		/// Commands are the pieces of the execute string split on '[' and ']'. For example,
		/// "[Open(a)][Close]" gives "", "Open(a)", "", "Close", "".
		/// </summary>
		public delegate void DDEExecuteEventHandler(object Sender,string []Commands);
		public event DDEExecuteEventHandler OnDDEExecute;
		#endregion
		#region Properties
		public string AppName
		{
			get{ return ( m_AppName); }
			set{ m_AppName=value;}
		}
		public string ActionName
		{
			get { return(m_ActionName);}
			set { m_ActionName=value;}
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
		#region Methods
		/// <summary>
		/// Server side handles initiate, execute and terminate; client side handles ack. Handled is
		/// set only for messages this class consumed; anything else reaches the default window
		/// procedure.
		/// </summary>
		protected  void MessageEvent(object sender, ref Message m, ref bool Handled)
		{

			// If a remote client requests initiation
			if (m.Msg == LansaRel.Win32.Const.WM_DDE_INITIATE)
			{
				// Create atoms for the app and topic names
				IntPtr pszAppName = Marshal.StringToHGlobalAnsi(this.m_AppName);
				IntPtr pszTopic = Marshal.StringToHGlobalAnsi(this.m_ActionName);
				// GlobalAddAtom returns the existing atom for an equal string, so these can be
				// compared directly with the client's atoms. Each add is paired with a delete
				// below.
				UInt16 atomAppName = LansaRel.Win32.Kernel.API.GlobalAddAtom(pszAppName);
				UInt16 atomTopic = LansaRel.Win32.Kernel.API.GlobalAddAtom(pszTopic);

				// Get the atoms from the LParam
				UInt16 requestedAtomAppName = (UInt16) ((m.LParam.ToInt64() ) & 0xffff);
				UInt16 requestedAtomTopic = (UInt16) ((m.LParam.ToInt64() >> 16) & 0xffff);

				// If the atoms are not equal, exit
				if ((atomAppName != requestedAtomAppName) ||
						(atomTopic != requestedAtomTopic))
					return;

				// Else, create an lparam with the atoms and send
				// a WM_DDE_ACK message to the client
				// The reply atoms are added once more; the client deletes them on receipt.
				UInt16 ackAtomAppName = LansaRel.Win32.Kernel.API.GlobalAddAtom(pszAppName);
				UInt16 ackAtomTopic = LansaRel.Win32.Kernel.API.GlobalAddAtom(pszTopic);
				IntPtr remoteAtoms = (IntPtr) unchecked((int)((uint)ackAtomAppName | ((uint)ackAtomTopic << 16)));
				// The ack is sent rather than posted, so the client has it before its own initiate
				// call returns.
				LansaRel.Win32.User.API.SendMessage(m.WParam, Win32.Const.WM_DDE_ACK, m_Window.Handle,remoteAtoms);
                 
				//Free the atoms in the client and free atoms in the ansi pointers
				LansaRel.Win32.Kernel.API.GlobalDeleteAtom(atomAppName);
				LansaRel.Win32.Kernel.API.GlobalDeleteAtom(atomTopic);
				Marshal.FreeHGlobal(pszAppName);
				Marshal.FreeHGlobal(pszTopic);

				// Initiation was successful
				this.isInitiated = true;
				Handled=true;
			}

			// If a client wants to execute a command 
			if (m.Msg == LansaRel.Win32.Const.WM_DDE_EXECUTE)
			{
				// If the server has not been inititiated by the client, ignore it
				if (!this.isInitiated)
					return;

				// Else get the szCommandString from the LParam
				IntPtr pszCommandString = LansaRel.Win32.Kernel.API.GlobalLock(m.LParam);
				// The string is copied and the handle unlocked before the ack goes out, because
				// the client may free the command memory once acknowledged.
				string szCommandString = Marshal.PtrToStringAuto(pszCommandString);
				LansaRel.Win32.Kernel.API.GlobalUnlock(m.LParam);

				// Construct an LParam with the below WM_DDE_XXX constant and
				// LOW(Processed = TRUE) and HIGH(m.LParam)
				IntPtr lParam = LansaRel.Win32.User.API.PackDDElParam(  LansaRel.Win32.Const.WM_DDE_ACK, (System.IntPtr)1, m.LParam);

				// Post the message back to the client app
				LansaRel.Win32.User.API.PostMessage(m.WParam, Win32.Const.WM_DDE_ACK, m_Window.Handle, lParam);

				// Now use the szCommandString as per your needs
				string[] Commands=szCommandString.Split(new char[]{'[',']'});
				// Split always returns at least one element, so the event fires whenever there is
				// a subscriber, even for an empty command.
				if(Commands.GetUpperBound(0)>-1 && OnDDEExecute!=null)
					OnDDEExecute(this,Commands);

				//Lots of responsiblity to clean up memory,so handle the condition
				Handled=true;
			}

			// Client wants to terminate connection
			if (m.Msg == LansaRel.Win32.Const.WM_DDE_TERMINATE)
			{
				if (!this.isInitiated)
					return;
                
				// After answering the terminate, isInitiated is cleared, so later executes are
				// ignored until a new initiate succeeds.
				LansaRel.Win32.User.API.PostMessage(m.WParam, Win32.Const.WM_DDE_TERMINATE, m_Window.Handle, (System.IntPtr)0);
				Handled=true;
				this.isInitiated = false;
			}

			// Any DDE Ack messages from client apps
			if (m.Msg == LansaRel.Win32.Const.WM_DDE_ACK)
			{
				// The ack of our command gives its memory back: the server has read it.
				IntPtr status, acked;
				if (this.hCommands != (IntPtr)0 && LansaRel.Win32.User.API.UnpackDDElParam(Win32.Const.WM_DDE_ACK, m.LParam, out status, out acked) && acked == this.hCommands)
				{
					LansaRel.Win32.User.API.FreeDDElParam(Win32.Const.WM_DDE_ACK, m.LParam);
					LansaRel.Win32.Kernel.API.GlobalFree(this.hCommands);
					this.hCommands = (IntPtr)0;
				}
				// Seperate the atoms from the l-param
				int atomApp = unchecked((int) m.LParam.ToInt64());
				int atomTopic = unchecked((int) m.LParam.ToInt64());	// Defined for completeness, but not required

				// Set flag
				this.remoteDDEserver = m.WParam;
				// A server acks inside our SendMessage of the initiate, so this flag is already
				// set when MyEnumWindowsProc checks it after the send.
				this.isRemoteDDERunning = true;
				Handled=true;
			}


		}
		/// <summary>
		/// RunDDE : this method will take the action asked and return an object. If dde is used to open a file the it returns
		/// a handle to the server that is hosting the file (window handle to word for example) if any other actions are required than it
		/// returns a System.Diagnostic.Process element if it is returned
		/// </summary>
		/// <param Name="runCommand">Command to run the dde enabled app if it is not running Eg. "c:\\winword.exe /dde" </param>
		/// <param Name="appName">Name of the application eg: "WinWord" </param>
		/// <param Name="actionName">Name of the action provided by the msofice app like Word.Document.8</param>
		/// <param Name="ddeCommand">command to use eg on a doc file is ddeCommand="[Open("%1")]";</param>
		/// <param Name="param">param to use in the above command</param>
		/// <returns>returns either a handle to the document (IntPtr type)  or else the process  return</returns>
		public  object RunDDE(string runCommand, string appName,string actionName, string ddeCommand, string param)
		{
			System.Diagnostics.Process pr=null; //precreate the var for returning
			// A null or empty ddeCommand means only the program is started and no windows are
			// enumerated.
			bool fDDEenabled=ddeCommand!=null && ddeCommand.Length>0; /*check to see if dde communication is required  , if command is not empty*/
			IntPtr pszAppName=(IntPtr)0,pszTopic=(IntPtr)0; //create and set the var to null

			//Set some variables to null
			this.remoteServerHWND=this.remoteDDEserver=(IntPtr)0;

			// Note : Enumerating windows is an expensive process.
			// Enumerate windows only if dde based communication is required

			if (fDDEenabled)
			{

				// Create the atoms for the IPCServer application and the action name
				pszAppName=Marshal.StringToHGlobalAnsi(appName);
				pszTopic=Marshal.StringToHGlobalAnsi(actionName);

				// Create Atoms for them
				this.atom1 = LansaRel.Win32.Kernel.API.GlobalAddAtom(pszAppName);
				// Kept in fields because MyEnumWindowsProc packs them for every enumerated window.
				// They are deleted only after the last enumeration.
				this.atom2 = LansaRel.Win32.Kernel.API.GlobalAddAtom(pszTopic);

				// Say we haven't got a remote dde server running
				this.isRemoteDDERunning = false;

				// OK, find if a remote dde server running. If it so,
				// It will be stored into this.remoteDDEserver
				LansaRel.Win32.User.API.EnumWindows( new LansaRel.Win32.User.API.EnumWindowsProc(MyEnumWindowsProc), new IntPtr(0));
			}


			// If we havent got a remote dde server running start
			// a new one.
			if (this.isRemoteDDERunning == false || fDDEenabled==false)
			{
				//Split the runcommand into exe and command line
				// start with analyze the strings

				string program=runCommand.Trim();
				// "\"C:\\A B\\x.exe\" /dde %1" splits into program C:\A B\x.exe and arguments
				// "/dde %1". "x.exe /dde" splits into x.exe and "/dde". Without a space the whole
				// string is the program.
				string param1="";
				int indx=0;

				//If the structure is with special char start from here
				pr=new Process();

				//Parse the string *************************************
				if(program.StartsWith("\""))
				{
					indx=program.IndexOf('"',1); 
					if(indx<0)
					{
						// With no closing quote, parsing falls back to the first space. If there
						// is no space either, program keeps its leading quote and param1 stays
						// empty.
						indx=program.IndexOf(' ');
					}
					if(indx>=0)
					{
						param1=program.Substring(indx+1);
					}
					if(indx>=0)
					{
						program=program.Substring(1,indx-1);
					}
					param1=param1.Trim();
				}
				else
				{
					indx=program.IndexOf(' ');
					if(indx>=0)
					{
						param1=program.Substring(indx+1);
					}
					if(indx>=0)
					{
						program=program.Substring(0,indx);
					}
					param1=param1.Trim();
				}
				//Check to see if the param requires a %1 file to be opened if so then 
				param1=param1.Replace("%1",param); //%1 will be replaced with the param string only once

				//Create the process info
				ProcessStartInfo sFile=new ProcessStartInfo(program,param1);
				
				pr.StartInfo=sFile;
				// Start the other dde server. Since our apps aren't running we will be set
				// as the remote dde server when we recieve the wm_dde_initiate from the remote
				// dde server
				if(!pr.Start())return(null);

				//try to enumerate the block again to see if a wm_dde message is generated
				//Now if this is  dde based block then chances are it should be FOUND
				//If not then the finding of handle(wm_dde_receiver) will fail
				if (fDDEenabled)LansaRel.Win32.User.API.EnumWindows(new LansaRel.Win32.User.API.EnumWindowsProc(MyEnumWindowsProc), new IntPtr(0));
				//Try 3 times or 1.2 seconds to get the dde handle
				for(int tryidx=0;tryidx<3;tryidx++)
				{
					// After the post-start enumeration, up to three more are tried 400 ms apart
					// (at most 1.2 s), stopping as soon as a server has acked.
					if(fDDEenabled && !isRemoteDDERunning)
					{
						Thread.Sleep(400);
						LansaRel.Win32.User.API.EnumWindows(new LansaRel.Win32.User.API.EnumWindowsProc(MyEnumWindowsProc), new IntPtr(0));
					}
					else
					{
						break;
					}
				}
			}
			// Execute the command
			// If dde is not request than return the handle in processinfo
			if(fDDEenabled==false) return(pr);
			
			//Space for DDE code
			{	
				// Enumerations are over, free the memory for atoms since we don't need them
				LansaRel.Win32.Kernel.API.GlobalDeleteAtom(this.atom1);
				LansaRel.Win32.Kernel.API.GlobalDeleteAtom(this.atom2);
				Marshal.FreeHGlobal(pszAppName);
				Marshal.FreeHGlobal(pszTopic);
				IntPtr gMemLocal,gMemLock,gMem2;
				if (this.isRemoteDDERunning == true)
				{
					LansaRel.Win32.User.API.SetActiveWindow(this.remoteServerHWND);
					//Replace the ddeCommand with the infomation with the param
					ddeCommand=ddeCommand.Replace("%1",param); //%1 will be replaced with the param string only once

					// Create a global memory with the magic ddeCommand
					//GMEM_MOVEABLE
					gMemLocal=LansaRel.Win32.Kernel.API.GlobalAlloc(0x0002,(ddeCommand.Length+1)*2); 

					// Lock our allocated memory to get the address to it
					gMemLock=LansaRel.Win32.Kernel.API.GlobalLock(gMemLocal);

					// Convert the ddeCommand into a pointer usable by unmanaged
					// function
					gMem2=Marshal.StringToHGlobalAnsi(ddeCommand);
					
					//Copy the command into shared memory
					LansaRel.Win32.Kernel.API.lstrcpy( gMemLock, gMem2 );

					// Release shared global memory
					LansaRel.Win32.Kernel.API.GlobalUnlock( gMemLocal);

					// Post a message to the dde server, with a pointer to our magical ddeCommand;
					// the server reads it until it acks, and the ack frees it (here if the post fails)
					if(LansaRel.Win32.User.API.PostMessage(this.remoteDDEserver,Win32.Const.WM_DDE_EXECUTE,m_Window.Handle,gMemLocal))
						this.hCommands=gMemLocal;
					else
						LansaRel.Win32.Kernel.API.GlobalFree( gMemLocal) ;
					Marshal.FreeHGlobal( gMem2) ;
					
					// Our ddeCommand has been executed, so terminate conversation with
					// the dde server.
					LansaRel.Win32.User.API.PostMessage(this.remoteDDEserver,Win32.Const.WM_DDE_TERMINATE,m_Window.Handle,(System.IntPtr)0);
				}
				//reset to 0
				this.remoteDDEserver =((System.IntPtr)0);
				// Returns the server's top-level window when an already-running server answered.
				// Returns null when a process was started but no server answered. Returns the
				// Process when both a process was started and a server answered.
				if( (pr == null) && this.isRemoteDDERunning == true)
				{
					this.isRemoteDDERunning = false; // Resetting this flag so that we
					// dont have any influence on next call
					return(remoteServerHWND);
				}
				else if (this.isRemoteDDERunning == false && pr !=null)
					return (null); //the process is started
				this.isRemoteDDERunning = false;
				return pr;
			}

		}

		/// <summary>
		/// MyEnumWindowsProc : This proc get called back for each window that is enumerated.
		/// </summary>
		/// <param Name="hwnd">Handle to the window</param>
		/// <param Name="lParam">(System.Int32 ) value passed to the EnumWindows</param>
		/// <returns>True allow enum to continue, false to stop</returns>
		protected bool MyEnumWindowsProc(IntPtr hwnd, IntPtr lParam)
		{
			// Get the ASCII value of the atoms assosciated with the above two strings.
			// The hex value of the lParam consists of lower & upper words = ipcServerApp , ipcServerTopic

			IntPtr Lparam = LansaRel.Win32.User.API.PackDDElParam(Win32.Const.WM_DDE_INITIATE,(System.IntPtr)atom1,(System.IntPtr)atom2);
	
			// Send an initiate message to top level windows that "may" be dde servers.
			// ignore the sendmessage return. Only Ipc servers respond.

			LansaRel.Win32.User.API.SendMessage(hwnd, Win32.Const.WM_DDE_INITIATE, m_Window.Handle, Lparam);

			// If dde server is enabled because of atleast one ddeserverapp running, skip rest of the windows
			if(isRemoteDDERunning==true) 
			{
				// This is the window the initiate was sent to, which may differ from
				// remoteDDEserver (the ack's wParam). Returning false stops at the first
				// responder.
				remoteServerHWND=hwnd;
				return false;
			}
			else return(true);
		}
		#endregion		
	}
	#region NativeWindowWithMessages Class
	/// <summary>
	/// NativeWindowWithMessages  this allows to easily call WndProc by
	/// using the delegate and allow different libraries to 
	/// coexist
	/// </summary>
	public class NativeWindowWithMessages : System.Windows.Forms.NativeWindow
	{
		//Event variable 
		public event LansaRel.Explorer.MessageEventHandler ProcessMessage;
		/// <summary>
		/// The default window procedure is skipped only when a subscriber sets Handled; with no
		/// subscriber every message goes straight through.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if(ProcessMessage!=null)
			{
				bool Handled=false;
				ProcessMessage( this,ref m, ref Handled);
				if(!Handled)base.WndProc( ref m);
			}
			else
			{
				base.WndProc( ref m);
			}
		}
	}
	#endregion
	#region DummyWindowWithMessages class
	public class DummyWindowWithMessages:NativeWindowWithMessages,IDisposable
	{
		#region Constructor
		public DummyWindowWithMessages()
		{
			// Default CreateParams give a hidden, parentless top-level window, which other
			// programs' initiate broadcasts can reach.
			System.Windows.Forms.CreateParams cp=new CreateParams();
			CreateHandle(cp);
		}
		#endregion
		#region IDisposable Member
		public void Dispose() 
		{
			// Destroys the handle only while one exists, so repeated calls do nothing.
			if (Handle!=(IntPtr)0)
				DestroyHandle();
		}
		#endregion
	}				 
	#endregion

}
