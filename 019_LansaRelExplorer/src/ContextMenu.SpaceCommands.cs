/*
 * Runs the shell context-menu commands for this namespace extension's folders and items. It covers
 * owner-drawn menu messages, COM registration, moving documents out of real folders into schema
 * properties, removing document spaces, switching the default space and clearing history. It also
 * covers exploring folders, opening document versions from temporary copies, and creating new
 * view-by folders, real folders and files. Most commands act on the selected item IDs in pidls
 * (count of them), relative to the parent folder sfParent and its folder info fInfo, and raise
 * uRet on success. Fully qualified item IDs built with PIDLManager.Concatinate are freed with
 * PIDLManager.Delete once the shell call that needs them returns.
 */
using System;
using System.IO;
using Environment = System.Environment;
using File = System.IO.File;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using LansaRel.Core;
using LansaRel.Controls;
using LansaRel.Win32;
using LansaRel.Win32.Shell;
using API = LansaRel.Win32.Shell.API;
using LansaRel.Win32.User;
using static LansaRel.Win32.Macros;
using LansaRel.Util;

namespace LansaRel.Explorer {
	public partial class ContextMenu : IShellExtInit,IContextMenu,IContextMenu2
	{
		/// <summary>
		/// Forwards the owner-draw menu messages to Global, passing idCmdFirst so Global can map
		/// shell command IDs to its own menu items; the method returns 0 for every message.
		/// </summary>
		uint IContextMenu2.HandleMenuMsg(uint uMsg,IntPtr wParam,IntPtr lParam)
		{
			switch (uMsg)
			{
				case WM_INITMENUPOPUP:
					Global.InitMenuPopUp(wParam,lParam,idCmdFirst);
					break;
				case WM_DRAWITEM:
					LansaRel.Win32.User.DRAWITEMSTRUCT DrawItem = new LansaRel.Win32.User.DRAWITEMSTRUCT();
					Marshal.PtrToStructure(lParam,DrawItem);
					// Command IDs arrive offset by idCmdFirst, so subtracting it gives the
					// zero-based item index: with idCmdFirst 100, itemID 103 becomes 3.
					DrawItem.itemID -= (uint)idCmdFirst;
					Global.DrawMenuItem(DrawItem);
					break;
				case WM_MEASUREITEM:
					Global.MeasureItem(lParam,idCmdFirst);
					break;
				default:
					break;
			}

			return 0;
		}
		
		[ComRegisterFunction]
		private static void RegisterServer(string registrationKey) 
		{
            try
            {
                // The handler key is written only when the major OS version is not 6 and the
                // platform is Win32NT; otherwise registration writes nothing.
                if ((System.Environment.OSVersion.Version.Major != 6) && (System.Environment.OSVersion.Platform == PlatformID.Win32NT))
                {
                    using (RegistryKey CommandKey = Registry.ClassesRoot.CreateSubKey(@"CLSID\{12345678-1A4B-43AC-92C8-571410996B40}\ShellEx\ContextMenuHandlers\{12345678-1A4B-43AC-92C8-571410996B45}"))
                    {
                        CommandKey.SetValue("", "LansaRel.Explorer.ContextMenu");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

		[ComUnregisterFunction]
		private static void UnregisterServer(string registrationKey) 
		{
			try
			{
				// Deletes the whole ContextMenuHandlers subtree with no version check; failures
				// such as a missing key are printed to the console and not rethrown.
				Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\{12345678-1A4B-43AC-92C8-571410996B40}\ShellEx\ContextMenuHandlers");
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		private void DoSelect()
		{
			// The pointer from GetComInterfaceForObject carries a reference, which is released
			// after OnDefaultCommand returns.
			IntPtr pIShellView = Marshal.GetComInterfaceForObject(sfParent.ShlView,typeof(IShellView));
			((ICommDlgBrowser)sfParent.ShlView.viewWindow.iFSCommDlgBrowser).OnDefaultCommand(ref pIShellView);
			Marshal.Release(pIShellView);
			uRet = 1;
		}

		/// <summary>
		/// For each selected real folder, finds its documents by a query on the EDMS path property
		/// and rewrites each path to the parent's static path. When schemaIdx is set, it also
		/// stores the folder's name in an existing property (propIdx &gt;= 0) or in a new property
		/// created once per distinct folder name. A folder counts toward uRet once all of its
		/// documents are written.
		/// </summary>
		private void DoMigration(int schemaIdx, int propIdx)
		{
			if (fInfo.IsAddAble)
			{
				ESchema schema = null;
				string SchemaID = "";
				string PropID = "";
				string OrphanedFolder = "";

				if (schemaIdx >= 0)
				{
					schema = (ESchema)EPeers.GetPeer(fInfo.PeerIdx).Schemas[schemaIdx];
					SchemaID = schema.ID;
					if (propIdx >= 0) PropID = ((Schema.PropSpec)schema.Properties[propIdx]).ID;
				}
				ProgressDialog pd = new ProgressDialog(RC.ContextMenu.Migrate,3,-1,13);
				try
				{
					FolderInfo fi = FoldersInfo.GetFolderInfo(sfParent.pidlFQ);
					EPeer ep = EPeers.GetPeer(fInfo.PeerIdx);

					ArrayList docs = new ArrayList();
					ArrayList props = new ArrayList();
					Hashtable counter = new Hashtable();
					Hashtable pidlmap = new Hashtable();
					Hashtable fimap = new Hashtable();

					// First pass: collects the document IDs of every selected real folder and
					// records which folder each ID came from and how many IDs each folder has.
					for(int i=0;i<count && pd.IsActive;i++)
					{
						PIDLDATA d = PIDLManager.GetPIDLData(pidls[i]);
						if (d.IsFolder && d.FolderFlag == FolderFlag.RealFolder)
						{
							RDQL rdql = new RDQL(fInfo.PeerIdx);
							rdql.AddStatement(ep.EDMSSchemaIdx,ep.EDMSPathPropIdx,RDQLStm.Select);

							IntPtr pidlFQ = PIDLManager.Concatinate(sfParent.pidlFQ,pidls[i]);
							// The folder info lookup is handed rdql before Search reads
							// rdql.Query, so the search runs only after that lookup.
							fimap[pidls[i]] = FoldersInfo.GetFolderInfo(pidlFQ,rdql);
							PIDLManager.Delete(pidlFQ);

							LansaRel.Rdf.RDF r = ep.Peer.Documents.Search(rdql.Query,"");

							docs.AddRange(r.Subjects);
							counter[pidls[i]] = r.Subjects.Count;
							foreach(int id in r.Subjects)
							{
								pidlmap[id] = pidls[i];
							}
						}
					}

					// Second pass: each document advances the progress dialog four times, and
					// cancelling is checked between steps.
					pd.Count = docs.Count;
					pd.From = fi.Name;
					string OldPath = fInfo.Parent.StaticPath;
					for(int i=0;i<docs.Count && pd.IsActive;i++)
					{
						int docID = (int)docs[i];
						Document doc = ep.Peer.Documents.Get(docID);
						pd.Current = doc.Name;
						pd.Inc();
						if (!pd.IsActive) break;

						string Path = doc.GetPropertyValue("EDMS","Path");
						// Drops the first path segment after OldPath. With OldPath "A\B\" (length
						// 4) and Path "A\B\C\D\", the backslash after index 4 is at 5, so SubPath
						// is "D\" and the new path is "A\B\D\".
						string SubPath = Path.Substring(Path.IndexOf('\\',OldPath.Length) + 1);
						Path = OldPath + SubPath;

						// The path is left alone only when the keep-static-folder option is on and
						// a schema was chosen.
						if (!Options.Get(eOption.MigrateKeepStaticFolder) || (schemaIdx < 0))
						{
							doc.SetPropertyValue("EDMS","Path",(Path==""?"":Path));
						}
					
						if (schemaIdx >= 0)
						{
							// Real folder names carry a trailing '\r' (DoNewRealFolder appends
							// one), which is removed before the name becomes a value or label.
							string MigrationValue = ((FolderInfo)fimap[pidlmap[docID]]).Name.TrimEnd('\r');
							if (propIdx >= 0)
							{
								doc.SetPropertyValue(SchemaID,PropID,MigrationValue);
							}
							else
							{
								// props holds folder names already turned into properties, so each
								// distinct name creates only one property.
								if (!props.Contains(MigrationValue))
								{
									Schema.PropSpec p = new Schema.PropSpec();
									p.Label = MigrationValue.Trim();
									int pos;
									// Strips '<', '>' and '&' and re-trims after each removal: "A
									// <B>" becomes "A B>" and then "A B".
									while((pos = p.Label.IndexOfAny(@"<>&".ToCharArray())) != -1)
									{
										p.Label = p.Label.Remove(pos,1).Trim();
									}
									// A label clash aborts the whole migration through the catch
									// below; documents processed earlier have already had their
									// metadata written.
									if (schema.GetPropIdxByLabel(p.Label) != -1)
									{
										throw new ExceptionEx(p.Label,RC.Messages.PreventMigrateSameProp);
									}
									while(schema.PropertiesViewbyOrder[p.ViewByOrder++]!=-1);
									p.DisplayOrder = schema.Properties.Count;
									p.AsColumnInView = true;
									// The new property's ID replaces PropID and is used for later
									// documents in this branch.
									PropID = schema.Schema.AddProp(p);
									props.Add(MigrationValue);
									ep.Peer.Schemas.Update(schema.Schema);
								}
								// In the new-property branch, a value is written only for
								// documents whose rewritten path equals the old static path, and
								// it gets the orphaned postfix.
								if (Path == OldPath)
								{
									doc.SetPropertyValue(SchemaID,PropID,MigrationValue + " " + RC.Labels.MigrationOrphanedPostFix);
								}
							}
						}

						pd.Inc();
						if (!pd.IsActive) break;
						doc.WriteMetadata();
						pd.Inc();
						IntPtr pidl = ((IntPtr)pidlmap[docID]);
						// Decrements the remaining-document count of this document's folder. At
						// zero the folder is counted in uRet, and its name is kept for the
						// single-folder message.
						if ((int)(counter[pidl] = (int)counter[pidl]-1) == 0)
						{
							if (PIDLManager.GetPIDLData(pidl).IsFolder)
							{
								uRet++;
								string n = ((FolderInfo)fimap[pidl]).Name;
								OrphanedFolder = n.TrimEnd('\r');
							}
						}
						pd.Inc();
					}
				}
				catch (Exception ex)
				{
					ExceptionWrapper.Show(ex,pd,RC.Exceptions.Migrate);
				}
				pd.End();

				if (uRet > 0)
				{
					if (schemaIdx >= 0)
					{
						// Picks the message by mode and count: with propIdx >= 0 and uRet 1 it
						// uses FolderValueMigrated with the folder name; with uRet 3 it uses
						// FoldersValueMigrated with "3".
						string s = propIdx >= 0?uRet==1?RC.Messages.FolderValueMigrated:RC.Messages.FoldersValueMigrated:uRet==1?RC.Messages.FolderNameMigrated:RC.Messages.FoldersNameMigrated;
						s = String.Format(s,uRet==1?OrphanedFolder:uRet.ToString(),schema.Label);

						if (uRet == 1)
						{
							s += ' ' + String.Format(RC.Messages.ViewMigrated,propIdx>=0?((Schema.PropSpec)schema.Properties[propIdx]).Label:OrphanedFolder);
						}

						MessageBox2.Show(s,RC.MainLayout.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
					}
					// The parent listing is refreshed only when document paths may have changed.
					if (schemaIdx < 0 || !Options.Get(eOption.MigrateKeepStaticFolder))
					{
						ShellFolder.UPDATE_DIR(sfParent.pidlFQ,fInfo.Parent,true);
					}
				}
			}
		}

		private void DoRestart()
		{
			Cursor.Current = Cursors.WaitCursor;
			// Resources are reloaded before the root view is refreshed and before the hint,
			// global, peer and folder caches are rebuilt.
			RC.Initialize();
			ShellFolder.UPDATE_DIR(ShellFolder.RootPIDL,FoldersInfo.Root,true);
			HintItems.Initialize();
			Global.Initialize();
			EPeers.Initialize();
			FoldersInfo.Initialize();
			Cursor.Current = Cursors.Default;
		}

		private void DoRemoveDocumentSpace()
		{
			// Both confirmations default to the second button, so pressing Enter cancels.
			if (ConfirmMessage(RC.Messages.RemoveDocumentSpaceConfirm,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button2))
			{
				if (ConfirmMessage(RC.Messages.RemoveDocumentSpaceConfirm2,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button2))
				{
					ProgressDialog pd = new ProgressDialog(count,1,RC.MainLayout.LansaRel,"",3,-2);
					for(int i=0;i<count;i++)
					{
						PIDLDATA data = PIDLManager.GetPIDLData(pidls[i]);
						bool IsDefaultPeer = (string.Compare(EPeers.DefaultPeerName,data.Name,true) == 0);
						// Only peer items that RemovePeer accepts are processed; other selected
						// items are skipped.
						if (data.FolderFlag == FolderFlag.Peer && EPeers.RemovePeer(data.Name))
						{
							// Removing the default store moves the default to the document space
							// first, so the shell never points at a removed one.
							if (IsDefaultPeer) { iCmd = (int)CidlSpecial.SetDefDocSpace; DoSetAsDefault(); }
							try
							{
								pd.Current = data.Name;
								// The service instance is named by machine name and peer name, as
								// in "HOST\name".
								string Instance = Environment.MachineName + '\\' + data.Name;
								InstanceManager im = new InstanceManager();
								im.Remove(Instance,true);
								Global.LansaRelServiceControler.Stop(Instance);
								FolderInfo xFolder = FoldersInfo.GetSpecialFolder(FolderFlag.Peer,data.Name);
								xFolder.Parent.Childs.Remove(xFolder);
								sfParent.NotifyViews(SHCNE.RMDIR,pidls[i],IntPtr.Zero);
								IntPtr xPidl = PIDLManager.Concatinate(sfParent.pidlFQ,pidls[i]);
								API.SHChangeNotify((int)SHCNE.RMDIR,(uint)SHCNF.FLUSH, xPidl, (IntPtr)0);
								PIDLManager.Delete(xPidl);
								uRet++;
							}
							catch(Exception ex) 
							{
								// The first failure shows an error and stops the loop, leaving any
								// remaining selected peers unprocessed.
								ExceptionWrapper.Show(ex,null,RC.Exceptions.Remove);
								break;
							}
						}
					}
					pd.End();
				}
			}
		}

		private void DoSetAsDefault()
		{
			try
			{
				// Only the first selected item is considered, and only if it is a peer space.
				PIDLDATA data = PIDLManager.GetPIDLData(pidls[0]); 
				if (FolderFlag.IsPeerSpace(data.FolderFlag))
				{
					string dPeer = EPeers.DefaultPeerName;
					// Peer index 0 maps to an empty name, the same value the document-space
					// command uses.
					string lPeer = ((data.PeerIdx != 0)?data.Name:"");
					if (iCmd == (int)CidlSpecial.SetDefDocSpace)
					{
						dPeer = RC.MainLayout.DocumentSpace;
						lPeer = "";
					}
					// Nothing changes when the current default already matches the target,
					// compared case-insensitively.
					if (string.Compare(dPeer,lPeer,true) != 0)
					{
						FolderInfo xFolder = FoldersInfo.GetSpecialFolder(FolderFlag.DefaultPeerSpace,null);

						EPeers.DefaultPeerName = lPeer;
						// Notifies the shell, and then this item's parent view, about the item
						// losing default status.
						API.SHChangeNotify((int)SHCNE.NETSHARE,(uint)SHCNF.FLUSH, pidlFQ ,(IntPtr)0);

						IntPtr epidlFQ,npidlFQ = PIDLManager.GetParentID(pidlFQ);
						epidlFQ = npidlFQ;
						ShellFolder.NOTIFY_VIEWS(npidlFQ,SHCNE.NETSHARE,IntPtr.Zero,PIDLManager.GetLastItem(pidlFQ));

						// The new default's folder is looked up by its root flag, or the root
						// folder when the target is the document space, so its entry can be
						// refreshed too.
						int flags = (lPeer!=""?FoldersInfo.GetFolderRootFlag(lPeer):FolderFlag.Root);
						IntPtr npidl,epidl = ShellFolder.GetPidlFromFolderInfo(FoldersInfo.GetSpecialFolder(flags,lPeer));
						API.SHChangeNotify((int)SHCNE.NETSHARE,(uint)SHCNF.FLUSH, epidl ,(IntPtr)0);
						IntPtr npidl2 = PIDLManager.GetParentID(epidl);
						npidl = npidl2;
						ShellFolder.NOTIFY_VIEWS(npidl2,SHCNE.NETSHARE,IntPtr.Zero,PIDLManager.GetLastItem(epidl));

						// epidlFQ and npidlFQ are the same parent pidl, so it is freed once; npidl
						// and npidl2 are likewise one allocation.
						PIDLManager.Delete(epidlFQ);
						PIDLManager.Delete(epidl);
						PIDLManager.Delete(npidl);

						ShellFolder.UpdateSpecialFolder(FolderFlag.DefaultPeerMetadata,null);
						ShellFolder.UpdateSpecialFolder(FolderFlag.DefaultPeerFavorites,null);

						bool Supports = EPeers.DefaultPeerSupports(Peer.eNewFeature.Checkouts);
						// The published folder is created when the new default supports checkouts
						// and none exists, refreshed when it exists and is supported, and removed
						// when checkouts are not supported.
						if (xFolder == null && Supports)
						{
							xFolder = new FolderInfo(FoldersInfo.Root,RC.MainLayout.Published,FolderFlag.DefaultPeerSpace,FoldersInfo.NoViewByItem);
							IntPtr xPidl = PIDLManager.CreateFolderPidl(xFolder);
							sfParent.NotifyViews(SHCNE.CREATE,IntPtr.Zero,xPidl);
							IntPtr nxPidl = PIDLManager.Concatinate(sfParent.pidlFQ,xPidl);
							API.SHChangeNotify((int)SHCNE.MKDIR,(uint)SHCNF.FLUSH, nxPidl,(IntPtr)0);
							PIDLManager.Delete(nxPidl);
							PIDLManager.Delete(xPidl);
						}
						else if (Supports)
						{
							ShellFolder.UpdateSpecialFolder(FolderFlag.DefaultPeerSpace,null);
						}
						else
						{
							xFolder.Parent.Childs.Remove(xFolder);
							epidl = ShellFolder.GetPidlFromFolderInfo(xFolder);
							sfParent.NotifyViews(SHCNE.RMDIR,epidl,IntPtr.Zero);
							API.SHChangeNotify((int)SHCNE.RMDIR,(uint)SHCNF.FLUSH, epidl,(IntPtr)0);
							PIDLManager.Delete(epidl);
						}
					}
				}
			}
			catch(Exception){}
		}

		private void DoRemoveFromHistory()
		{
			if (pidls != null)
			{
				if (ConfirmMessage(RC.Messages.ShredConfirm,MessageBoxIcon.Question))
				{
					try
					{
						foreach(IntPtr p in pidls)
						{
							PIDLDATA d = PIDLManager.GetPIDLData(p);
							// Each selected item clears the local activity history by its
							// DocVersionCount and is then removed from views of this folder kind;
							// the first failure stops the rest.
							Peers.LocalPeer.Activities.Clear(d.DocVersionCount);
							ShellFolder.UPDATE_VIEWS(new int[]{sfParent.Flag},SHCNE.DELETE,d);
						}
					}
					catch (Exception ex)
					{
						ExceptionWrapper.Show(ex,null,RC.Exceptions.Remove);
					}
				}
			}
		}
		private string GetShellExecuteVerb(string verb)
		{
			try
			{
				// On major version 6 with no common-dialog browser, if the browser returns a
				// control window, the verb is swapped: "open" becomes "explore" and anything else
				// becomes "open". Errors return the verb unchanged.
				if (System.Environment.OSVersion.Version.Major==6) {
					if (sfParent.ShlView.iFSCommDlgBrowser == null) {
						IntPtr hwnd = IntPtr.Zero;
						Win32Wrapper.API.GetControlWindow(sfParent.ShlView.shellBrowser,3,out hwnd);
						if (hwnd != IntPtr.Zero) {
							verb = (string.Compare(verb,"open",true) == 0)?"explore":"open";
						}
					}
				}
			}
			catch {}
			return verb;
		}

		private void DoExplore()
		{
			SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
			info.cbSize = Marshal.SizeOf(info);
			info.fMask = SEE_MASK_IDLIST | SEE_MASK_CLASSNAME;
			info.lpClass = "folder";
			info.hwnd = hWnd;
			info.nShow = SW_SHOWNORMAL;
			info.lpVerb = GetShellExecuteVerb("explore");

			// Only folder items are launched, each through its own ShellExecuteEx call using the
			// folder class and the chosen verb.
			for(int i=0;i<count;i++)
			{
				if (PIDLManager.GetPIDLData(pidls[i]).IsFolder)
				{
					Global.LastFocusInBar = false;
					info.lpIDList = PIDLManager.Concatinate(sfParent.pidlFQ,pidls[i]);
					API.ShellExecuteEx(ref info);
					PIDLManager.Delete(info.lpIDList);
				}
			}
		}
		
		/////////////////
		// Open opertions
		/////////////////
		private static string GetUniqueTempPath()
		{
			string path;
			Random r = new Random();
			do
			{
				// Tries random numeric names under the temp path until one is not an existing
				// directory; the directory itself is not created here, and the result ends in a
				// backslash.
				path = Path.GetTempPath() + r.Next(int.MaxValue);
			}
			while(Directory.Exists(path));
			return path + @"\";
		}

		private void DoOpenVersion(string version)
		{
			try
			{
				for(int i=0;i<count;i++)
				{
					PIDLDATA data = PIDLManager.GetPIDLData(pidls[i]);
					if (!data.IsFolder)
					{
						Document doc = EPeers.GetPeer(data.PeerIdx).Peer.Documents.Get(data.DocId);
						// Stops at the first item whose open returns null. An empty result from a
						// declined prompt still counts toward uRet.
						if (DoOpenVersion(data, doc.GetVersion(version), fInfo.FullyQualifiedPath, 1024) == null) break;
						uRet++;
					}
				}
			}
			catch(Exception ex)
			{
				ExceptionWrapper.Show(ex,null,RC.Exceptions.Open);
			}
		}

		internal static string DoOpenVersion(PIDLDATA data, LansaRel.Core.Version ver, string fullyQualifiedPath, int cmd)
		{
			try
			{
				string tempDir = Path.GetFullPath(GetUniqueTempPath());
				// The normalized target must lie strictly inside the temp directory, so a name
				// resolving outside it through "..\" or to the directory itself is rejected.
				string path= Path.GetFullPath(tempDir + data.Name);
				if (path.Length <= tempDir.Length || !path.StartsWith(tempDir, StringComparison.OrdinalIgnoreCase))
				{
					throw new Exception(RC.Messages.OpenCannotBePerformed);
				}
				// Extension checks run only for cmd 1024. Disabled extensions throw, prompted ones
				// need a Yes, and a No returns an empty string instead of null.
				if (cmd == 1024)
				{
					if (Global.SpecialExts.DisabledRun.Contains(Path.GetExtension(data.Name).ToUpper()))
					{
						throw new Exception(RC.Messages.OpenRunPrevent);
					}
					if (Global.SpecialExts.PromptedRun.Contains(Path.GetExtension(data.Name).ToUpper()))
					{
						if (MessageBox2.Show(String.Format(RC.Messages.OpenRunPrompt,data.Name),RC.MainLayout.LansaRel,MessageBoxButtons.YesNo,MessageBoxIcon.Question) != DialogResult.Yes)
						{
							return "";
						}
					}
				}
				ver.File.CopyTo(path);
				// The copy is marked read-only before it is handed to any application.
				File.SetAttributes(path,FileAttributes.ReadOnly);

				StringBuilder buffer = new StringBuilder(4096);
				API.FindExecutable(path,"",buffer);
				// Refuses to open when the file's associated executable is the running application
				// itself.
				if (string.Compare(Application.ExecutablePath,buffer.ToString(),true) == 0)
				{
					throw new Exception(RC.Messages.OpenCannotBePerformed);
				}

				MRO.Add(path,"",data.DocId,true,"",fullyQualifiedPath);
				// The copy is always recorded in the recent list; cmd 38 skips launching it, and
				// the path is returned in both cases.
				if (cmd != 38)
				{
					Process p = new Process();
					p.StartInfo = new ProcessStartInfo(path);
					p.Start();
				}
				return path;
			}
			catch(Exception ex)
			{
				ExceptionWrapper.Show(ex,null,RC.Exceptions.Open,data.Name);
			}
			return null;
		}

		/////////////////
		// New opertions
		/////////////////
		private string DoNewVirtualFolder()
		{
			string name = "";
			// Works only in view-by folders that are not grouped by document type or access level.
			if (fInfo.IsViewedBy && !fInfo.IsViewedByDocType && !fInfo.IsViewedByAccessLevel)
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;

					EPeer peer = EPeers.GetPeer(fInfo.PeerIdx);
					ESchema schema = (ESchema)peer.Schemas[fInfo.ViewBySchemaIdx];
					string schemaLabel = schema.FullDisplayName?schema.Label+":":"";
					Schema.PropSpec prop = (Schema.PropSpec)schema.Properties[fInfo.ViewByPropIdx];

					int lastNum = 1;
					// Starting names: text uses "New" plus the optional schema label and the
					// property label; Number uses "1", YesNo "Yes", TrueFalse "True"; auto
					// non-number properties use the current year.
					name = RC.ContextMenu.New.Replace("&","") +' '+ schemaLabel + prop.Label;
					switch(prop.Type)
					{
						case eSchemaPropSpecType.Number:	name = "1";break;
						case eSchemaPropSpecType.Text:		break;
						case eSchemaPropSpecType.YesNo:		name = "Yes";break;
						case eSchemaPropSpecType.TrueFalse:name = "True";break;
					}
					if (prop.IsAuto && prop.Type != eSchemaPropSpecType.Number) {lastNum = DateTime.Now.Year;name = Convert.ToString(lastNum);}
					string baseName = name;

					bool exist = false;
					// Restarts the scan after every clash. Numbers and auto values count up ("1"
					// becomes "2"), "Yes" becomes "No", "True" becomes "False", and text gets "
					// (2)", " (3)" and so on; a clash on "No" or "False" throws.
					while(!exist)
					{
						exist = true;
						foreach(FolderInfo f in fInfo.Childs)
						{
							if (string.Compare(f.Name,name,true) == 0)
							{
								if (prop.IsAuto || prop.Type == eSchemaPropSpecType.Number) 
									name = Convert.ToString(++lastNum);
								else
								{
									if (prop.Type == eSchemaPropSpecType.TrueFalse || prop.Type == eSchemaPropSpecType.YesNo)
									{
										if (name == "Yes")
											name = "No";
										else if (name == "True")
											name = "False";
										else
										{
											throw new Exception(RC.Messages.PreventCreateExistFolder);
										}
									}
									else
										name = string.Format(baseName+" ({0})",++lastNum);
								}
								exist = false;
								break;
							}
						}
					}

					// The chosen value is stored on the document-space property before the folder
					// node is created and announced to the shell.
					peer.Peer.DocumentSpace.SetPropertyValue(schema.ID,prop.ID,name);

					FolderInfo fi = new FolderInfo(fInfo,name,FolderFlag.ViewBy,FoldersInfo.FindNextViewByItem(fInfo,null));
					IntPtr epidl = PIDLManager.CreateFolderPidl(fi);
					sfParent.NotifyViews(SHCNE.CREATE,IntPtr.Zero,epidl);
					IntPtr nepidl = PIDLManager.Concatinate(sfParent.pidlFQ,epidl);
					API.SHChangeNotify((int)SHCNE.MKDIR,(uint)SHCNF.FLUSH, nepidl ,(IntPtr)0);
					PIDLManager.Delete(nepidl);
					PIDLManager.Delete(epidl);
					uRet = 1;
				}
				catch(Exception ex)
				{
					ExceptionWrapper.Show(
						new ExceptionEx(name,ex.Message),
						null,
						RC.Exceptions.CreateNewFolder);
				}
			}
			// Returns the attempted name even when creation failed, or an empty string if the
			// folder does not allow it.
			return name;
		}

		private string DoNewRealFolder()
		{
			string name = "";
			if (fInfo.IsStaticContainAble)
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;

					string s = RC.ContextMenu.New + ' ' + RC.ContextMenu.Folder;
					s = s.Replace("&","");
					name = s;
					// Clashes are checked against names with their trailing '\r' removed: "New
					// Folder" becomes "New Folder (2)", then "(3)".
					int lastNum = 2;
					bool exist = false;
					while(!exist)
					{
						exist = true;
						foreach(FolderInfo f in fInfo.Childs)
						{
							if (string.Compare(f.Name.TrimEnd('\r'),name,true) == 0)
							{
								name = string.Format(s+" ({0})",lastNum++);
								exist = false;
								break;
							}
						}
					}

					// The folder is built in the temp path with a placeholder file "~~~" so
					// AddFiles has something to add. Splitting on '|' yields one path, and the
					// temp copy is deleted afterwards.
					string lpszPath = System.IO.Path.GetTempPath() + name;
					Directory.CreateDirectory(lpszPath);

					EPeer ep = EPeers.GetPeer(fInfo.PeerIdx);

					File.Create(lpszPath + @"\~~~").Close();
					AddFiles(lpszPath.Split("|".ToCharArray()),false,"");
					System.IO.Directory.Delete(lpszPath,true);

					// The trailing '\r' matches the convention that real folder names end with it.
					name += '\r';
					uRet = 1;
				}
				catch(Exception ex)
				{
					ExceptionWrapper.Show(
						new ExceptionEx(name,ex.Message),
						null,
						RC.Exceptions.CreateNewFolder);
				}
			}

			return name;
		}

		private string DoNewFile(int Cmd)
		{
			string name = "";

			// Cmd keys both the type-name map and the extension map, giving a name such as "New "
			// plus type plus extension.
			string type = Global.TypeNameMap[(uint)Cmd].ToString();
			string ext = Global.ExtensionMap[(uint)Cmd].ToString();
			string n = RC.ContextMenu.New.Replace("&","") + ' ' + type + ext;

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				string lpszPath = Path.GetTempPath() + n;
				long retVal;
				retVal=Utility.SHCreateNewFile(lpszPath);
				// A result of -1 from SHCreateNewFile is turned into an exception so the error
				// path reports it.
				if (retVal == -1) throw new FileNotFoundException();

				ArrayList names = AddFiles(lpszPath.Split("|".ToCharArray()), false, "");
				// The name returned is the first one AddFiles reports; if it reports none, the
				// name stays empty and uRet is unchanged.
				if (names.Count>0)
				{
					name = names[0].ToString();
					uRet = 1;
				}
			}
			catch(Exception ex)
			{
				ExceptionWrapper.Show(
					new ExceptionEx(n,ex.Message),
					null,
					RC.Exceptions.CreateNewFile);
			}

			return name;
		}
	}
}
