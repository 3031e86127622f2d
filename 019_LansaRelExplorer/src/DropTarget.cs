/*
 * Decides whether a drag over one of the explorer views may be dropped and with what effect, then
 * carries the drop out through a shell context menu. The constructor asks the shell folder once
 * whether its own pidl is a drop target. DragEnter finds out whether the data carries this
 * application's ID list format or a CF_HDROP file list, and QueryDrop maps the target control type
 * and source root to an effect and a drop command. DragOver repeats QueryDrop as keys change, and
 * Drop reads the data again, picks a menu verb, shows a popup on right drags and invokes the
 * command. The format flags, IsRefused, IsRightMouseButton and srcPidlFQ carry state from
 * DragEnter to Drop, and Drop clears the source pidl when it ends.
 */
using LansaRel.Util;
using System;

using LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Win32.Kernel;
using LansaRel.Win32.Ole;
using LansaRel.Win32.User;
using LansaRel.Win32.Winbase;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text;
using System.IO;
using Microsoft.Win32;

using LansaRel.Rdf;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data;

namespace LansaRel.Explorer
{
	#region DropTarget Class
	/// <summary>
	/// Drop Target class that handles IDropTarget interface
	/// </summary>
	public class DropTarget : LansaRel.Win32.Shell.IDropTarget
	{
		/// <summary>
		/// Set only in the constructor; when false, QueryDrop refuses every drop.
		/// </summary>
		private bool IsDropTarget=false;
		/// <summary>
		/// Reset at each DragEnter; true when the data holds the ID list format, whichever data
		/// object path read it.
		/// </summary>
		private bool IsFormLansaRel=false;
		private bool IsFileDrop=false;
		/// <summary>
		/// Taken from the key state at DragEnter, so the button held when the drag entered decides
		/// whether Drop shows a popup menu.
		/// </summary>
		private bool IsRightMouseButton=false;
		/// <summary>
		/// Whether DragEnter refused the drop. DragOver keeps it refused, since QueryDrop alone
		/// does not refuse a folder dropped onto itself or into a list view.
		/// </summary>
		private bool IsRefused=false;

		private ShellFolder sfParent;	//ShellFolder object of the owner object (Browser,TreeView etc..)
		/// <summary>
		/// Source folder read from the dragged ID list; while zero, QueryDrop uses the target's own
		/// pidl as the source.
		/// </summary>
		private IntPtr srcPidlFQ;

		/// <summary>
		/// Compares the peer reached through each pidl: PeerIdx must match, and then either side
		/// inheriting the default space is enough, or else the names must match case-insensitively.
		/// Any exception yields false.
		/// </summary>
		private bool IsSamePeer(IntPtr pidlFQ1, IntPtr pidlFQ2)  
		{
			bool result=false;
			try
			{
				// Steps past the first item id; a pidl with no next item is used as it is.
				IntPtr pidlFQTmp1=PIDLManager.GetNextItem(pidlFQ1);	
				if(pidlFQTmp1==IntPtr.Zero)pidlFQTmp1=pidlFQ1;
				IntPtr pidlFQTmp2=PIDLManager.GetNextItem(pidlFQ2);	
				if(pidlFQTmp2==IntPtr.Zero)pidlFQTmp2=pidlFQ2;

				PIDLDATA pd1=PIDLManager.GetPIDLData(pidlFQTmp1);
				// A favorites menu item is skipped so the peer behind it is compared.
				if(pd1.FolderFlag==(int)SpecialPeer.FavoriteMenu)
				{
					pidlFQTmp1=PIDLManager.GetNextItem(pidlFQTmp1);
					pd1=PIDLManager.GetPIDLData(pidlFQTmp1);
				}

				PIDLDATA pd2=PIDLManager.GetPIDLData(pidlFQTmp2);
				if(pd2.FolderFlag==(int)SpecialPeer.FavoriteMenu)
				{
					pidlFQTmp2=PIDLManager.GetNextItem(pidlFQTmp2);
					pd2=PIDLManager.GetPIDLData(pidlFQTmp2);
				}

				if(pd1.PeerIdx==pd2.PeerIdx)
				{
					if(FolderFlag.IsInheritDefaultSpace(pd1.FolderFlag)||FolderFlag.IsInheritDefaultSpace(pd2.FolderFlag))
					{
						result=true;
					}
					else
					{
						result=(string.Compare(pd1.Name,pd2.Name,true)==0);
					}
				}
			}
			catch
			{
			}

			return result;
		}
		/// <summary>
		/// Picks the default effect and lets one modifier flip it. With move true and grfKeyState 9
		/// (left button plus Ctrl) the result is Copy with CopyMove; with move false and
		/// grfKeyState 5 (left button plus Shift) it is Move with MoveCopy.
		/// </summary>
		private void GetEffectCmd(bool move,int grfKeyState,ref int pdwEffect,ref DropContextCmd dcCmd)
		{
			if(move)
			{
				pdwEffect=(int)DragDropEffects.Move;
				dcCmd=DropContextCmd.MoveCopy;	
				if((grfKeyState&8)!=0) //MK_CONTROL
				{
					pdwEffect=(int)DragDropEffects.Copy;
					dcCmd=DropContextCmd.CopyMove;	
				}
			}
			else
			{
				pdwEffect=(int)DragDropEffects.Copy;
				dcCmd=DropContextCmd.CopyMove;	
				if((grfKeyState&4)!=0) //MK_SHIFT
				{
					pdwEffect=(int)DragDropEffects.Move;
					dcCmd=DropContextCmd.MoveCopy;	
				}
			}
		}
		/// <summary>
		/// Returns the drop command and sets pdwEffect, where 0 means refused. Own data is judged
		/// by the target control type and the root flag of the source; file drops only by whether
		/// the target root accepts additions.
		/// </summary>
		private DropContextCmd QueryDrop(int grfKeyState,ref int pdwEffect)
		{
			DropContextCmd dcCmd=DropContextCmd.None;
			pdwEffect=0;
			if(IsDropTarget)
			{
				if(IsFormLansaRel)
				{
					// The command starts as Move even on the refusing paths below, so callers must
					// test pdwEffect, not the command, for refusal.
					dcCmd=DropContextCmd.Move;
					IntPtr srcPidl=(this.srcPidlFQ==IntPtr.Zero?sfParent.pidlFQ:this.srcPidlFQ);
					int srcSpecialFlag=ShellFolder.GetRootFlag(srcPidl);
					// A drop into the folder it came from, or from a source with no root flag,
					// keeps the effect at 0.
					if(((IShellFolder)sfParent).CompareIDs(0,sfParent.pidlFQ,srcPidl)==0 || srcSpecialFlag==0)
					{
						return(dcCmd);
					}
					switch(sfParent.Flag)
					{
						// List views accept a move from any root except desktop, control panel,
						// recycle bin and favorites.
						case (int)CtrlType.ListView: //Listview of folder node
							switch(srcSpecialFlag)
							{
								case (int)SpecialPeer.Desktop:
								case (int)SpecialPeer.ControlPanel:
								case (int)SpecialPeer.RecycleBin:
								case (int)SpecialPeer.Favorites:
									break;
								default:
									pdwEffect=(int)DragDropEffects.Move;
									break;
							}
							break;
						// Tree views exclude the desk document root instead of the recycle bin.
						case (int)CtrlType.TreeView: //All treeviews
							switch(srcSpecialFlag)
							{
								case (int)SpecialPeer.Desktop:
								case (int)SpecialPeer.DeskDocument:
								case (int)SpecialPeer.ControlPanel:
								case (int)SpecialPeer.Favorites:
									break;
								default:
									pdwEffect=(int)DragDropEffects.Move;
									break;
							}
							break;
						// Sources not listed here leave the effect at 0, as in the other inner
						// switches.
						case (int)CtrlType.SearchResult:
							switch(srcSpecialFlag)
							{
								case (int)SpecialPeer.Desktop:
								case (int)SpecialPeer.ControlPanel:
									pdwEffect=(int)DragDropEffects.Move;
									break;
								case (int)SpecialPeer.LansaRel:
									GetEffectCmd(true,grfKeyState,ref pdwEffect,ref dcCmd);
									break;
								case (int)SpecialPeer.MyComputer:
								case (int)SpecialPeer.JobDesk:
									dcCmd=DropContextCmd.Copy;
									pdwEffect=(int)DragDropEffects.Copy;
									break;
							}
							break;
						case (int)CtrlType.Recyclebin:
						case (int)CtrlType.RecyclebinTree:
							switch(srcSpecialFlag)
							{
								case (int)SpecialPeer.LansaRel:
								case (int)SpecialPeer.MyComputer:
								case (int)SpecialPeer.JobDesk:
									if(IsSamePeer(sfParent.pidlFQ,srcPidl))
									{
										// GetEffectCmd overwrites this effect at once, so the
										// result depends on Ctrl.
										pdwEffect=(int)DragDropEffects.Move;
										GetEffectCmd(true,grfKeyState,ref pdwEffect,ref dcCmd);
									}
									else
									{
										dcCmd=DropContextCmd.Copy;
										pdwEffect=(int)DragDropEffects.Copy;
									}
									break;
							}
							break;
						case (int)CtrlType.CommonOrPersonalEtc: //CommonOrPersonalDocument, Document, Email, Favorite, History, Trash
						case (int)CtrlType.Query: //Query, Adhoc, MultiClass, Template
						case (int)CtrlType.Adhoc:
							switch(srcSpecialFlag)
							{
								case (int)SpecialPeer.LansaRel:
								case (int)SpecialPeer.MyComputer:
								case (int)SpecialPeer.JobDesk:
									// A target whose root is the trash refuses these sources.
									if(sfParent.RootFlag==(int)FolderFlag.Trash)break;
									if(IsSamePeer(sfParent.pidlFQ,srcPidl))
									{
										pdwEffect=(int)DragDropEffects.Move;
										GetEffectCmd(true,grfKeyState,ref pdwEffect,ref dcCmd);
									}
									else
									{
										dcCmd=DropContextCmd.Copy;
										pdwEffect=(int)DragDropEffects.Copy;
									}
									break;
							}
							break;
						// Accepts only a copy within the same peer; any other source is refused.
						case (int)CtrlType.CommonOrPersonalDocuments:
							if(IsSamePeer(sfParent.pidlFQ,srcPidl))
							{
								dcCmd=DropContextCmd.Copy;
								pdwEffect=(int)DragDropEffects.Copy;
							}
							break;
						case (int)CtrlType.Favorites: //Favorite folder node
							switch(srcSpecialFlag)
							{
								case (int)SpecialPeer.LansaRel:
								case (int)SpecialPeer.MyComputer:
								case (int)SpecialPeer.JobDesk:
									dcCmd=DropContextCmd.Copy;
									pdwEffect=(int)DragDropEffects.Copy;
									break;
							}
							break;
					}

				}
				else if (IsFileDrop)
				{
					// Files from outside default to a copy, or a move when Shift is held.
					if( FolderFlag.IsAddAbleRoot(sfParent.RootFlag))
					{
						GetEffectCmd(false,grfKeyState,ref pdwEffect,ref dcCmd);
					}
				}
			}
			return(dcCmd);
		}

		#region IDropTarget Member

		#region constructor
		/// <summary>
		/// constructor
		/// </summary>
		/// <param Name="sfParent">ShellFolder value</param>
		public DropTarget(ShellFolder sfParent)
		{
			// Any exception here leaves IsDropTarget false, so the view refuses all drops.
			try
			{
				this.sfParent=sfParent;
				
				// The attribute is both the query mask passed in and the result read back; a zero
				// pidl skips the query and counts as no drop target.
				uint attr=Const.SFGAO_DROPTARGET;
				if(sfParent.pidlFQ.ToInt64()==0){
					attr=0;
				}
				else
				{
					((IShellFolder)sfParent).GetAttributesOf(1, new IntPtr[]{sfParent.pidlFQ}, ref attr);
				}
				IsDropTarget=(attr&Const.SFGAO_DROPTARGET)!=0;
			}
			catch
			{
			}
		}
		#endregion

		/// <see cref="LansaRel.Win32.Shell.IDropTarget.DragEnter "> LansaRel.Win32.Shell.IDropTarget.DragEnter </see>
		uint LansaRel.Win32.Shell.IDropTarget.DragEnter(System.IntPtr pDataObject, int grfKeyState, POINT pt, ref int pdwEffect)
		{

			string sIDs="";
			// Each drag starts with neither format, whatever an earlier drag found.
			IsFormLansaRel=IsFileDrop=false;

			//Identify the dropped formats
			//first try for IDataObject then COM Object
			try
			{
				// The native data object interface is tried first; if the cast or a call throws,
				// the catch block reads the same pointer as a Windows Forms data object.
				LansaRel.Win32.Shell.IDataObject dataObject=(LansaRel.Win32.Shell.IDataObject)Marshal.GetObjectForIUnknown(pDataObject);
				FORMATETC formatetcIn=new FORMATETC();
				STGMEDIUM medium=new STGMEDIUM();
				formatetcIn.cfFormat=(CF)LansaRelDataFormat.ShellIDListArrayFormat.Id;
				int hResult=(int)dataObject.GetData(ref formatetcIn,ref medium);
				if(hResult==0)// Drop From LansaRel
				{
					IsFormLansaRel=true;
					// The ID list string is copied out before the medium is released.
					sIDs=Marshal.PtrToStringAnsi(medium.hGlobal);
					Win32.Ole.API.ReleaseStgMedium(ref medium);
				}
				else //Drop from Explorer
				{
					//CF_HDROP    15
					formatetcIn.cfFormat=(CF)15;
					formatetcIn.dwAspect=DVASPECT.DVASPECT_CONTENT;
					formatetcIn.tymed=TYMED.TYMED_HGLOBAL;
					hResult=(int)dataObject.QueryGetData(ref formatetcIn);
					if(hResult==0)
					{
						IsFileDrop=true;
					}
				}
				Marshal.ReleaseComObject(dataObject); //release 
			}
			catch // .net managed dataobject
			{
				System.Windows.Forms.IDataObject dataObject=
					(System.Windows.Forms.IDataObject)Marshal.GetObjectForIUnknown(pDataObject);
				if(dataObject.GetDataPresent(LansaRelDataFormat.ShellIDListArrayFormat.Name))
				{
					IsFormLansaRel=true;
					MemoryStream ms=(MemoryStream)dataObject.GetData(LansaRelDataFormat.ShellIDListArrayFormat.Name);
					sIDs=Utility.String.FromMemoryStream(ms);
					ms.Close();
				}
				else if (dataObject.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
				{
					IsFileDrop=true;
				}
			}

			LansaRelDataFormat lansarelData=null; 

			if(IsFormLansaRel) 
			{
				lansarelData=new LansaRelDataFormat(sIDs);
				if(lansarelData!=null)
				{
					this.srcPidlFQ=lansarelData.PidlFQ;
				}
			}

			// Keys.RButton has the same value as the right button bit in the key state mask.
			IsRightMouseButton=(grfKeyState&(int)Keys.RButton)==(int)Keys.RButton;
			QueryDrop(grfKeyState,ref pdwEffect);
			// Two more refusals for own data: a folder dropped into a list view (only the first
			// dragged item is checked), and any dragged folder whose full pidl equals the target,
			// i.e. a folder dropped onto itself.
			if(pdwEffect!=0 && lansarelData!=null)
			{
				if(sfParent.Flag==(int)CtrlType.ListView && PIDLManager.GetPIDLData(lansarelData.Pidls[0]).IsFolder)
				{
					pdwEffect=0;
				}
				foreach(IntPtr tmpPidl in lansarelData.Pidls)
				{
					if(PIDLManager.GetPIDLData(tmpPidl).IsFolder)
					{
						IntPtr pidlFQ=PIDLManager.Concatinate(lansarelData.PidlFQ,tmpPidl);
						if(((IShellFolder)sfParent).CompareIDs(0,sfParent.pidlFQ,pidlFQ)==0)
						{
							// The joined pidl is freed on both the matching and the non-matching
							// path.
							PIDLManager.Delete(pidlFQ);
							pdwEffect=0;
							break;
						}
						PIDLManager.Delete(pidlFQ);
					}
				}
			}
			// Kept for DragOver, since QueryDrop alone would accept these refused cases again.
			IsRefused=pdwEffect==0;
			return 0;
		}


		/// <see cref="LansaRel.Win32.Shell.IDropTarget.Drop "/>
		uint LansaRel.Win32.Shell.IDropTarget.Drop(System.IntPtr pDataObject, int grfKeyState, POINT pt, ref int pdwEffect)
		{	
			// Hands the source folder to the target folder before the command runs.
			sfParent.pidlSourceFQ=this.srcPidlFQ;
			try
			{
				IntPtr[] allpidls=null;
				int cnt=0;
				CMINVOKECOMMANDINFO commandInfo=new CMINVOKECOMMANDINFO();
				commandInfo.cbSize=(uint)Marshal.SizeOf(commandInfo);
				commandInfo.hWnd=IntPtr.Zero;
				commandInfo.verb=(int)PopupMenu.DEFAULT_DROP;

				// The effect is computed again with the key state at release time; IsDrop records
				// whether it came out as a move.
				DropContextCmd dcCmd=QueryDrop(grfKeyState,ref pdwEffect);
				bool IsDrop=pdwEffect==(int)DragDropEffects.Move;
				string param="";

				//Query IDataObject
				try 
				{
					LansaRel.Win32.Shell.IDataObject dataObject=(LansaRel.Win32.Shell.IDataObject)
						Marshal.GetObjectForIUnknown(pDataObject);
					FORMATETC formatetcIn=new FORMATETC();
					STGMEDIUM medium=new STGMEDIUM();
					formatetcIn.cfFormat=(CF)LansaRelDataFormat.ShellIDListArrayFormat.Id;
					formatetcIn.dwAspect=DVASPECT.DVASPECT_CONTENT;
					formatetcIn.tymed=TYMED.TYMED_HGLOBAL;
					// Own data yields pidls for the context menu and a null parameter; the
					// optional document format adds the dropped document to them.
					if(dataObject.QueryGetData(ref formatetcIn)==0)// Drop From LansaRel
					{
						if(dataObject.GetData(ref formatetcIn,ref medium) ==0)
						{
							string sIDs=Marshal.PtrToStringAnsi(medium.hGlobal);
							Win32.Ole.API.ReleaseStgMedium(ref medium);
							string doc="";
							formatetcIn.cfFormat=(CF)LansaRelDataFormat.DocumentDropFormat.Id;
							if(dataObject.GetData(ref formatetcIn,ref medium)==0)
							{
								doc=Marshal.PtrToStringAnsi(medium.hGlobal);
								Win32.Ole.API.ReleaseStgMedium(ref medium);
							}
							LansaRelDataFormat lansarelData=new LansaRelDataFormat(doc,sIDs);
							allpidls=lansarelData.Pidls;
							cnt=allpidls.Length;
							param=null;
						}
					}
					else //Drop from Explorer
					{
						//CF_HDROP    15
						formatetcIn.cfFormat=(CF)15;
						formatetcIn.ptd=0;
						formatetcIn.dwAspect=DVASPECT.DVASPECT_CONTENT;
						formatetcIn.lindex=-1;
						formatetcIn.tymed=TYMED.TYMED_HGLOBAL;
						if(dataObject.GetData(ref formatetcIn,ref medium) ==0)
						{
							//first get the total paths
							int cpath=(int)Win32.Shell.API.DragQueryFile(medium.hGlobal,uint.MaxValue,(System.Text.StringBuilder)null,0);
							// This throw goes to the inner catch, which then reads the data
							// through the Windows Forms interface.
							if(cpath==-1)throw new Exception("From LansaRel in 1 explorer to another");
							for(int i=0;i<cpath;i++)
							{
								//Get the necessary length 
								int fileLen=(int)Win32.Shell.API.DragQueryFile(medium.hGlobal,(uint)i,(System.Text.StringBuilder)null,0);
								//create a buffer 
								System.Text.StringBuilder fileName=new System.Text.StringBuilder(fileLen+2);
								// Each buffer gets the queried length plus 2, so the name and its
								// terminator fit. Paths are joined with '|', so two files give
								// "a.txt|b.txt".
								Win32.Shell.API.DragQueryFile(medium.hGlobal,(uint)i,fileName,(uint)fileLen+2);
								//add to the param list 
								param+=(param.Length==0?"":"|")+fileName.ToString();
							}
							Win32.Ole.API.ReleaseStgMedium(ref medium);
						}
					}

					Marshal.ReleaseComObject(dataObject); //release 
				}
				catch
				{
					// The fallback path fills param from a file list first and only otherwise
					// reads the ID list.
					System.Windows.Forms.IDataObject dataObject=
						(System.Windows.Forms.IDataObject)Marshal.GetObjectForIUnknown(pDataObject);
					//Drop
					if(dataObject.GetDataPresent(DataFormats.FileDrop))
					{
						string[] files=(string[])dataObject.GetData(DataFormats.FileDrop);
						foreach(string file in files)
						{
							param+=(param.Length==0?"":"|")+file;
						}
					}
					else if(dataObject.GetDataPresent(LansaRelDataFormat.ShellIDListArrayFormat.Name))
					{
						MemoryStream ms=(MemoryStream)dataObject.GetData(LansaRelDataFormat.ShellIDListArrayFormat.Name);
						LansaRelDataFormat lansarelData=new LansaRelDataFormat(Utility.String.FromMemoryStream(ms));
						ms.Close();
						allpidls=lansarelData.Pidls;
						cnt=allpidls.Length;
						param=null;
					}
				}

				// Own data chooses the menu verb from the target control type; the job desk,
				// document, email, history and multiclass targets keep the default drop verb.
				if(IsFormLansaRel)
				{
					switch(sfParent.Flag)
					{
						case (int)CtrlType.Jobdesk:
						case (int)CtrlType.Document:	
						case (int)CtrlType.Email:										
						case (int)CtrlType.History:		
						case (int)CtrlType.Multiclass:	
							break;

						case (int)CtrlType.ListView: //ListView
							commandInfo.verb=(int)PopupMenu.LV_FOLDER_DROP;
							break;
						
						case (int)CtrlType.Favorites: //FavoriteFolder
							commandInfo.verb=(int)PopupMenu.DOCUMENT_DROP;
							break;

						case (int)CtrlType.CommonOrPersonalDocuments: //CommonOrPersonalDocument
							commandInfo.verb=(int)PopupMenu.FOLDER_DROP;
							break;
						
						case (int)CtrlType.TreeView:
							// For tree views the verb follows the root flag of the source.
							switch(sfParent.SourceRootFlag)
							{
								case (int)FolderFlag.Trash:
									commandInfo.verb=(int)PopupMenu.FOLDER_DROP;
									break;
								case (int)FolderFlag.Query:
									commandInfo.verb=(int)PopupMenu.DOCUMENT_DROP;
									break;
								default:
									commandInfo.verb=(int)PopupMenu.EXPLORE;
									break;
							}
							break;
						
						case (int)CtrlType.SearchResult: //Drop to SearchResult view
						case (int)CtrlType.CommonOrPersonalEtc:
						case (int)CtrlType.Query:
						case (int)CtrlType.Adhoc:
							switch(sfParent.SourceRootFlag)
							{
								case (int)FolderFlag.Document:	
									// The document and email verbs apply only to search results;
									// the other targets fall out of the switch with the default
									// drop verb.
									if(sfParent.Flag!=(int)CtrlType.SearchResult)break;
									commandInfo.verb=(int)PopupMenu.SEARCH_DOCUMENT_DROP;
									break;
								case (int)FolderFlag.Email: 	
									if(sfParent.Flag!=(int)CtrlType.SearchResult)break;
									commandInfo.verb=(int)PopupMenu.SEARCH_EMAIL_DROP;
									break;
								default:	
									commandInfo.verb=(int)PopupMenu.DEFAULT_DROP;
									break;
							}
							break;
					}
				}

				//Create ContextMenu
				ContextMenu contextMenu=new ContextMenu(sfParent,allpidls,cnt);
				// A right-button drag lets the user pick the command from a popup built by the
				// context menu itself.
				if(IsRightMouseButton)
				{
					contextMenu.dropContextCmd=dcCmd;
					IntPtr menuHandle=Win32.User.API.CreatePopupMenu();
					contextMenu.QueryContextMenu(menuHandle,0,0,100,(uint)0x400000);
					// The owner window is brought to the foreground first so the popup closes when
					// the user clicks outside it.
					Win32.User.API.SetForegroundWindow(Global.DropOwnerHWnd);
					int cmd=Win32.User.API.TrackPopupMenu(menuHandle,
																								(uint)(Win32.User.TPM.LEFTALIGN|Win32.User.TPM.LEFTBUTTON|
																								Win32.User.TPM.RIGHTBUTTON|
																								Win32.User.TPM.RETURNCMD),
																								pt.x,
																								pt.y,
																								0,Global.DropOwnerHWnd,
																								IntPtr.Zero);
					// A cancelled menu returns 0, and verb 0 is then passed to InvokeCommand.
					if(cmd==0)
					{
						commandInfo.verb=0;
					}
					else if((int)dcCmd!=cmd)
					{
						// Choosing any other entry than the computed command inverts the move
						// decision: a computed move becomes a copy, and the reverse.
						IsDrop=pdwEffect!=(int)DragDropEffects.Move;
					}
					Win32.User.API.DestroyMenu(menuHandle);
				}
				// The context menu receives only Move or Copy, whatever finer command QueryDrop
				// chose.
				contextMenu.dropContextCmd=(IsDrop?DropContextCmd.Move:DropContextCmd.Copy);
				commandInfo.parameters=param;
				contextMenu.InvokeCommand(ref commandInfo);
			}catch{}
			// Runs on every path, so the next drag starts with no source folder unless its data
			// provides one.
			sfParent.pidlSourceFQ=srcPidlFQ=IntPtr.Zero;
			return 0;
		}

		/// <see cref="LansaRel.Win32.Shell.IDropTarget.DragOver "/>
		uint LansaRel.Win32.Shell.IDropTarget.DragOver(int grfKeyState, POINT pt, ref int pdwEffect)
		{
			// Recomputed on every move so Ctrl or Shift changes show in the cursor at once; a drop
			// that DragEnter refused stays refused.
			QueryDrop(grfKeyState,ref pdwEffect);
			// IsRefused is set only by DragEnter, so it holds for the whole drag.
			if(IsRefused)pdwEffect=0;
			return 0;
		}


		/// <see cref="LansaRel.Win32.Shell.IDropTarget.DragLeave "/>
		uint LansaRel.Win32.Shell.IDropTarget.DragLeave()
		{	
			// Nothing is reset on leaving; the next DragEnter sets the flags again.
			return 0;
		}
		#endregion
	}
	#endregion
}
