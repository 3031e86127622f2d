/*
 * Implements context-menu commands that act on the selected shell items (`pidls`, `count`) and the
 * current folder (`fInfo`). These commands import files as documents, create a new space, remove
 * remote peers, undo received documents, save copies out, copy documents to a path, toggle
 * favorites and templates, and send documents to a custom application. The instance fields are
 * shared across calls: `uRet` counts items handled, `extExp` keeps the last import exception, and
 * `sendToLocationYesToAll` persists across `CopyDocToPath` calls. `AddFiles` relies on
 * `GetFilesArray` to flatten folders into "fullPath|relativeDir" entries. `DoSaveAs` drives a
 * command object loaded by reflection, which calls back into `cmd_OnBeforeSave` for each item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using File = System.IO.File;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using LansaRel.Core;
using static LansaRel.Core.Schema;
using LansaRel.Rdf;
using LansaRel.Events;
using LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Win32.User;
using LansaRel.Util;
using LansaRel.Controls;
using LansaRel.Explorer.SpaceWizard;

namespace LansaRel.Explorer
{
	/// <summary>
	/// COM interface to communicate with the Windows Shell
	/// </summary>
	public partial class ContextMenu : IShellExtInit, IContextMenu, IContextMenu2
	{
		#region My Methods

		/// <summary>
		/// Imports every file found under `paths` into the current folder's peer. It builds one RDF
		/// metadata set from the folder's view-by classification and reuses it for each file,
		/// adding Path and Template statements before each `AddDocument` and removing them after.
		/// It returns the IDs of the added documents, or an empty list when `paths` is null or
		/// nothing was added.
		/// </summary>
		ArrayList AddFiles(string[] paths, bool moveSource, string curViewByNewVal)
		{
			ArrayList docIDs = new ArrayList();

			if(paths != null)
			{
				bool autoASP = false, isToEmail = false, isToEDI = false;

				// `isToEmail` holds for `iCmd` values 1537 through 1791, and `isToEDI` for 40 or
				// 41. In these modes the progress count is passed as -1, and per-file errors are
				// rethrown instead of shown.
				isToEmail = (iCmd >= 1537) && (iCmd < 1792);
				isToEDI = (iCmd == 40) || (iCmd == 41);

				// An external dialog in `extPrgs` is reused and not ended here. A dialog created
				// here is ended at the bottom of the method.
				ProgressDialog prgs = this.extPrgs != null ? extPrgs : new ProgressDialog
					(RC.ContextMenu.Copy, this.noPrgs || isToEmail || isToEDI ? -1 : 1, -1, 13);

				try
				{
					// Each entry looks like "C:\in\a\b.txt|a\" for a dropped folder C:\in\a, with
					// the relative directory after the bar.
					ArrayList file_Paths = GetFilesArray(prgs, paths, null, "");

					if(prgs.IsActive && file_Paths != null && file_Paths.Count > 0)
					{
						// Only a dialog owned by this method gets its total set, so a caller's
						// totals are left as they are.
						if(this.extPrgs == null)
							prgs.Count = file_Paths.Count;

						prgs.To = this.fInfo.Name;

						EPeer ePeer = EPeers.GetPeer(fInfo.PeerIdx);
						Peer peer = ePeer.Peer;
						string basePath = "";
						string classification = null;
						ArrayList classifications = FoldersInfo.GetViewByAndAppSchema(this.fInfo, ref classification);
						
						if(this.fInfo.ViewBySchemaIdx != -1 && fInfo.ViewByPropIdx != -1)
						{
							// Folders viewed by document type use "" as the classification, which
							// triggers the per-file type check below. For EDI, null is used, which
							// skips that check.
							if(fInfo.IsViewedByDocType)
							{
								classification = isToEDI ? null : "";
							}
							else
							{
								// For a plain copy into a Business-schema view, each file is
								// confirmed later through `autoASP`, and the view-by value is not
								// stored. For email or EDI, or when `curViewByNewVal` is
								// non-empty, the current view-by value is added as a
								// classification.
								bool IsAppendable = ((ESchema)ePeer.Schemas[fInfo.ViewBySchemaIdx]).Type == eSchemaType.Business;

								if(IsAppendable && !isToEDI && !isToEmail)
									autoASP = true;
								else if(IsAppendable || curViewByNewVal != "")
									classifications.Add(new ViewByItem(fInfo.ViewBySchemaIdx, fInfo.ViewByPropIdx, curViewByNewVal));
							}

							if(fInfo.IsViewedByAccessLevel)
								classifications.Add(new ViewByItem(fInfo.ViewBySchemaIdx, fInfo.ViewByPropIdx, "0"));
						}

						// For EDI with a known document type, the first extension registered for
						// that type is written as the FILE extension property.
						if(isToEDI && classification != null)
						{
							ArrayList docTypeExts = ePeer.Peer.DocumentsType.GetTypeExtensions(classification);
							if(docTypeExts != null)
								classifications.Add(new ViewByItem(ePeer.FILESchemaIdx, ePeer.FILEExtensionIdx, (string)docTypeExts[0]));
						}

						RDF rdf = new RDF();
						
						if(!Options.Get(eOption.NewDocumentInheritMyAccessLevel))
							rdf.SetStatement(0, "http://www.lansarel.com/schemas/EDMS#AccessLevel", "0");

						ViewByItem viewByInfo;ESchema schema;PropSpec prop;

						foreach(object o in classifications)
						{
							viewByInfo = (ViewByItem)o;

							schema = (ESchema)ePeer.Schemas[viewByInfo.SchemaIdx];
							prop = (PropSpec)schema.Properties[viewByInfo.PropIdx];

							// A read-only property aborts the whole import: the outer catch stores
							// `extExp`, ends the dialog and rethrows.
							if(prop.IsReadonly)
								throw new Exception(schema.Label + ":" + prop.Label + ' ' + RC.Messages.PropertyReadOnly);

							rdf.SetStatement(0, schema.Urn + prop.ID, viewByInfo.PropValue);

							// The EDMS Path property is matched case-insensitively. Its value
							// becomes the prefix of every file's relative directory.
							if(String.Compare(schema.Urn + prop.ID, "http://www.lansarel.com/schemas/EDMS#Path", true) == 0)
								basePath = viewByInfo.PropValue;
						}

						// Extra metadata from `SaveDocumentClassification`, when it is an RDF, is
						// merged after the view-by statements so it is applied to each file too.
						if(SaveDocumentClassification is RDF)
							rdf.Merge(0, (RDF)SaveDocumentClassification);

						string[] p;
						string fPath;
						string rPath;
						string docType;
						string curDocType;
						Document document;

						foreach(string path in file_Paths)
						{
							if(!prgs.IsActive) break;

							// `p[0]` is the full file path and `p[1]` the relative directory,
							// which may be empty.
							p = path.Split('|');
							fPath = p[0];
							rPath = p[1];

							// Entries whose file does not exist are skipped without a message.
							if(File.Exists(fPath))
							{
								try
								{
									prgs.Current = Path.GetFileName(fPath);
									prgs.From = Directory.GetParent(fPath).Name;

									docType = Path.GetExtension(fPath);

									if(!isToEDI && classification != null)
									{
										curDocType = peer.DocumentsType.Get(docType);

										if(String.Compare(curDocType == null ? "" : curDocType, classification, true) != 0)
										{
											// With an empty classification, the user confirms the
											// reclassification unless `noUI` is set. Declining
											// stops the whole loop, not only this file. A
											// non-empty mismatch throws instead and is handled by
											// the per-file catch.
											if(classification == "")
											{
												if(this.noUI || prgs.ConfirmForm(string.Format(RC.Messages.AutoClassifyDocTypePrompt,
													Path.GetFileName(fPath)), eOption.AutoClassifyConfirm) == DialogResult.Yes)
												{}
												else
													break;
											}
											else
												throw new ExceptionEx(Path.GetFileName(fPath), RC.Messages.PreventChangeDocumentType);
										}
									}

									if(!this.noUI)
									{
										// Each file in a Business view must be confirmed. Any
										// answer other than Yes stops all remaining files.
										if(autoASP && prgs.ConfirmForm(string.Format(RC.Messages.AutoClassifyASPPrompt,
											Path.GetFileName(fPath)), eOption.AutoClassifyConfirm) != DialogResult.Yes)
											break;
									}

									// The Path value is `basePath + rPath`; for example, "Proj\"
									// plus "a\" gives "Proj\a\".
									if(basePath != "" || rPath != "")
										rdf.SetStatement(0, "http://www.lansarel.com/schemas/EDMS#Path", basePath + rPath);

									if(this.fInfo.RootFlag == FolderFlag.Templates)
										rdf.SetStatement(0, "http://www.lansarel.com/schemas/EDMS#Template", "1");

									// A No from `AddDocument` moves on to the next file without
									// counting it.
									if(DialogResult.No == EPeers.AddDocument(prgs, peer, fPath, rdf, eAddDocumentOption.None, out document))
										continue;

									if(!prgs.IsActive) break;

									docIDs.Add(document.ID);

									// These statements are removed so one file's Path and Template
									// values do not carry into the next file's metadata.
									if(basePath != "" || rPath != "")
										rdf.RemoveStatement(0, "http://www.lansarel.com/schemas/EDMS#Path");

									if(this.fInfo.RootFlag == FolderFlag.Templates)
										rdf.RemoveStatement(0, "http://www.lansarel.com/schemas/EDMS#Template");

									uRet++;
									this.opDone = true;

									// A moved source file is deleted only after its document was
									// added.
									if(moveSource)
										File.Delete(fPath);
								}
								catch(Exception e)
								{
									extExp = e;

									// In email or EDI mode the error reaches the outer catch,
									// which ends the dialog and rethrows to the caller. Otherwise
									// the error is shown and the import stops.
									if(isToEmail || isToEDI)
										throw(e);
									else
									{
										ExceptionWrapper.Show(e, prgs, RC.Exceptions.Add);
										prgs.End();
										break;
									}
								}
							}
						}
					}

					// Source directories are deleted recursively only while the dialog is still
					// active, that is, when it was not cancelled or ended by an error.
					if(moveSource && prgs.IsActive)
						foreach(string path in paths)
							if(Directory.Exists(path))
								Directory.Delete(path, true);
				}
				catch(Exception e)
				{
					this.extExp = e;
					prgs.End();
					throw(e);
				}

				if(this.extPrgs == null)
					prgs.End();
			}

			return docIDs;
		}

		/// <summary>
		/// Both overloads test membership case-insensitively, so "A.HTM" matches "a.htm".
		/// </summary>
		bool ArrayContains(string[] items, string item)
		{
			foreach(string s in items)
				if (String.Compare(s, item, true) == 0)
					return true;

			return false;
		}

		bool ArrayContains(ArrayList items, string item)
		{
			foreach(string s in items)
				if (String.Compare(s, item, true) == 0)
					return true;

			return false;
		}

		/// <summary>
		/// Recursively appends "path|relativeDir" entries to `files`, creating the list on the
		/// first call. `relativeDir` is `startDir` plus the names of the directories descended.
		/// When `ManagePair` is set, an HTML page and its "_files" folder are collected together.
		/// Collection stops once the dialog is inactive.
		/// </summary>
		internal ArrayList GetFilesArray(ProgressDialog prgs, string[] paths, ArrayList files, string startDir)
		{
			if(paths != null && prgs.IsActive)
			{
				if(files == null) files = new ArrayList();

				DirectoryInfo dInfo;
				string newStartDir, htmPath, htmlPath, filesPath;
				string[] filePaths, dirPaths;

				foreach(string path in paths)
				{
					if(!prgs.IsActive) break;

					if(Directory.Exists(path))
					{
						dInfo = new DirectoryInfo(path);
						// For example, `startDir` "" and folder "a" give "a\", and its subfolder
						// "b" gives "a\b\".
						newStartDir = startDir + dInfo.Name + @"\";

						if(Global.ShellSetting.ManagePair == true && 
							dInfo.Name.EndsWith("_files"))
						{
							// "C:\x\page_files" loses its 6-character "_files" suffix to give
							// "C:\x\page.htm" and "C:\x\page.html". The page is added under the
							// folder's own `startDir` unless it was already collected or is itself
							// in `paths`.
							htmPath = path.TrimEnd('\\');
							htmPath = htmPath.Substring(0, htmPath.Length - 6) + ".htm";
							htmlPath = htmPath + "l";

							if((!ArrayContains(files, htmPath + '|' + startDir) &&
								!ArrayContains(files, htmlPath + '|' + startDir)) &&
								!ArrayContains(paths, htmPath) && !ArrayContains(paths, htmlPath))
							{
								if(File.Exists(htmPath))
									files.Add(htmPath + '|' + startDir);
								else if(File.Exists(htmlPath))
									files.Add(htmlPath + '|' + startDir);
							}
						}

						filePaths = Directory.GetFiles(path);
						foreach(string filePath in filePaths)
							files.Add(filePath + '|' + newStartDir);

						dirPaths = Directory.GetDirectories(path);
						GetFilesArray(prgs, dirPaths, files, newStartDir);

						// An empty folder is represented by a placeholder temp file, so that it
						// still gets an entry with its relative directory.
						if(filePaths.Length == 0 && dirPaths.Length == 0 &&
							Options.Get(eOption.ImportEmptyStaticFolders))
						{
							string tempFile = Path.GetTempPath() + "~~~";
							if(!File.Exists(tempFile))
								File.Create(tempFile).Close();
							files.Add(tempFile + '|' + newStartDir);
						}
					}
					else
					{
						files.Add(path + '|' + startDir);

						if(Global.ShellSetting.ManagePair == true)
						{
							string docType = Path.GetExtension(path);
							if(String.Compare(docType, ".htm", true) == 0 ||
								String.Compare(docType, ".html", true) == 0)
							{
								// This gives the other variant of the page name: "page.htm"
								// becomes "page.html", and "page.html" becomes "page.htm". If that
								// variant was already collected, its "_files" folder is already in
								// the list and is not walked again.
								string htmFile = String.Compare(docType, ".htm", true) == 0 ? path + 'l' : path.Substring(0, path.Length - 1);
								if(!ArrayContains(files, htmFile + '|' + startDir))
								{
									filesPath = Path.GetDirectoryName(path).TrimEnd('\\') +
										'\\' + Path.GetFileNameWithoutExtension(path) + "_files";

									// A "_files" folder that is itself in `paths` is left for the
									// directory branch to handle.
									if(!ArrayContains(paths, filesPath) && Directory.Exists(filesPath))
										GetFilesArray(prgs, new string[]{filesPath}, files, startDir);
								}
							}
						}
					}
				}
			}

			return files;
		}

		/// <summary>
		/// Initializes the local peer under a wait cursor and returns silently if that fails, if
		/// peer 0 has no Peer, or if the edition allows neither local nor remote space creation.
		/// When the wizard ends with OK, it adds the new space folder and notifies the shell.
		/// </summary>
		void DoAddNewSpace(string param)
		{
			// Step Zero : Initialize Local Peer
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				EPeers.InitLocalPeer();
				Cursor.Current = Cursors.Default;
			}
			catch
			{
				return;
			}

			if(EPeers.GetPeer(0).Peer == null)
				return;
			
			if(!Edition.Support(eFeature.CreateNewLocalSpace) &&
				!Edition.Support(eFeature.CreateNewRemoteSpace))
				return;

			SpaceWizard.Wizard w = new SpaceWizard.Wizard();

			if(!Edition.Support(eFeature.CreateNewRemoteSpace))
				w.StartStep = eStartStep.RemoteSpace;
			else if(!Edition.Support(eFeature.CreateNewLocalSpace))
				w.StartStep = eStartStep.LocalSpace;

			if(this.fInfo.Flag == FolderFlag.RemoteSpaces)
				w.StartStep = eStartStep.RemoteSpace;
			
			// The parameter has the form "peer;name" and needs at least two parts. For example,
			// "srv;Docs" sets `proposedPeer` "srv" and `proposedName` "Docs", and the wizard
			// starts at the remote step.
			if(param != null && param.Length != 0)
			{
				string[] npi = param.Split(';');
				w.proposedPeer = npi[0];
				w.proposedName = npi[1];
				w.StartStep = eStartStep.RemoteSpace;
			}

			if(w.ShowDialog() == DialogResult.OK)
			{
				FolderInfo parentFolder = FoldersInfo.Root;

				// Remote spaces go under the special RemoteSpaces folder unless the
				// `RemotePeersUnderRoot` option is set.
				if(w.SpaceIsRemote && !Options.Get(eOption.RemotePeersUnderRoot) && parentFolder.Flag != FolderFlag.RemoteSpaces)
					parentFolder = FoldersInfo.GetSpecialFolder(FolderFlag.RemoteSpaces, null);

				FolderInfo newFolder = new FolderInfo(parentFolder, w.SpaceName,
					w.SpaceIsRemote ? FolderFlag.RemoteSpace :
					FolderFlag.LocalSpace, FoldersInfo.NoViewByItem);

				newFolder.PeerIdx = -1;

				// Each PIDL built here is freed with `PIDLManager.Delete` after the notifications.
				// `idlParent` is used and freed only when it is non-zero.
				IntPtr idlSub = PIDLManager.CreateFolderPidl(newFolder);
				IntPtr idlParent = ShellFolder.GetPidlFromFolderInfo(parentFolder);
				
				if(idlParent != IntPtr.Zero)
				{
					ShellFolder.NOTIFY_VIEWS(idlParent, SHCNE.MKDIR, IntPtr.Zero, idlSub);

					IntPtr idlFull = PIDLManager.Concatinate(idlParent, idlSub);
					LansaRel.Win32.Shell.API.SHChangeNotify(SHCNE.ASSOCCHANGED, SHCNF.FLUSH, idlFull, IntPtr.Zero);
					PIDLManager.Delete(idlFull);

					PIDLManager.Delete(idlParent);
				}

				PIDLManager.Delete(idlSub);

				uRet++;
			}
		}

		/// <summary>
		/// After a single confirmation, whose default button is the second one, the peer of each
		/// selected remote-space item is removed. Items with other flags are ignored.
		/// </summary>
		void DoRemovePeer()
		{
			if(this.ConfirmMessage(RC.Messages.RemovePeerConfirm, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2))
				for(int i=0;i < count;i++)
				{
					PIDLDATA pd = PIDLManager.GetPIDLData(pidls[i]);

					bool wasDefault = string.Compare(EPeers.DefaultPeerName, pd.Name, true) == 0;

					if(pd.FolderFlag == FolderFlag.RemoteSpace)
					{
						if(LansaRel.Explorer.EPeers.RemovePeer(pd.Name))
						{
							if(wasDefault)
							{
								// The default moves to the document space, not to the first selected item.
								iCmd = (int)CidlSpecial.SetDefDocSpace;
								DoSetAsDefault();
							}

							// The folder is dropped from its parent's children, and the views are
							// told with RMDIR plus ASSOCCHANGED on the fully qualified PIDL, which
							// is then freed.
							FolderInfo fi = FoldersInfo.GetSpecialFolder(FolderFlag.RemoteSpace, pd.Name);
							fi.Parent.Childs.Remove(fi);

							this.sfParent.NotifyViews(SHCNE.RMDIR, pidls[i], IntPtr.Zero);
							IntPtr pidlFull = PIDLManager.Concatinate(this.sfParent.pidlFQ, pidls[i]);
							LansaRel.Win32.Shell.API.SHChangeNotify(SHCNE.ASSOCCHANGED, SHCNF.FLUSH, pidlFull, IntPtr.Zero);
							PIDLManager.Delete(pidlFull);

							uRet++;
						}
					}
				}
		}

		/// <summary>
		/// After confirmation, each selected non-folder item is checked with `ReceivedReadonly`,
		/// and those documents are undone. If a process still has one open, the loop stops. `uRet`
		/// counts every non-folder item processed, whether it was received read-only or not.
		/// </summary>
		void DoWorkspace()
		{			
			if(ConfirmMessage(RC.Messages.ShredConfirm))
			{
				ProgressDialog prgs = new ProgressDialog(count, 2, fInfo.Name, "", fInfo.RootFlag, -2);

				try
				{
					// Each document advances the dialog twice.
					for(int i=0;i < count && prgs.IsActive;i++)
					{
						PIDLDATA pd = PIDLManager.GetPIDLData(pidls[i]);
						
						if(!pd.IsFolder)
						{
							prgs.Current = pd.Name;
							prgs.Inc();

							if(ReceivedReadonly(pd.DocId))
							{
								Activity act = Peers.LocalPeer.Activities.Get(pd.DocId);

								if(Global.IsOpenedByProcess(prgs, act.DocID, Peers.LocalPeer.Name, RC.Messages.ExplicitRemovePrevent))
									break;

								UndoOpenedDocument(Peers.LocalPeer.Documents.Get(act.DocID), act);
							}
							
							prgs.Inc();
							uRet++;
						}
					}
				}
				catch(Exception e)
				{
					ExceptionWrapper.Show(e, prgs, RC.Exceptions.Remove);
				}

				prgs.End();
			}
		}

		/// <summary>
		/// Called back by the reflection-loaded command for the item at `index`. It returns the
		/// local file to save, or "" for folders. In any folder other than Intray or Workspace it
		/// returns the temp subfolder path itself.
		/// </summary>
		string cmd_OnBeforeSave(object sender, int index, string name, int filterIndex)
		{
			string path = "";
			PIDLDATA pd = PIDLManager.GetPIDLData(pidls[index]);

			if(!pd.IsFolder)
			{
				Activity act = Peers.LocalPeer.Activities.Get(pd.DocId);
				path = Path.GetTempPath() + fInfo.Name + '\\';

				switch(fInfo.Flag)
				{
					// The Intray file is copied into temp\<folder name>\ only when a different
					// name is requested. Otherwise the opened document's local path is returned
					// directly.
					case FolderFlag.Intray:
						if(name != null && name != "" && string.Compare(name, Path.GetFileName(act.DocName), true) != 0)
						{
							Directory.CreateDirectory(path);
							path += name;
							File.Copy(OpenDocInfo.GetLocalPath(act), path, true);
						}
						else
							path = OpenDocInfo.GetLocalPath(act);
						break;
					case FolderFlag.Workspace:
						Document doc;
						// A negative `DIDTemp` is used as the document id itself. Otherwise the
						// document is fetched by the activity ID.
						if(act.DIDTemp < 0)
							doc = Peers.LocalPeer.Documents.Get(act.DIDTemp);
						else
							doc = Peers.LocalPeer.Documents.Fetch(act.ID);
						Directory.CreateDirectory(path);
						path += name == null || name == "" ? pd.Name : name;
						doc.GetVersion(null).File.CopyTo(path);
						break;
				}
			}

			return path;
		}

		/// <summary>
		/// Loads LansaRel.Command.dll from the Bin folder. It sets Title (with '&amp;' accelerators
		/// removed), Count, and Name when one item is selected, and wires the nested BeforeSave
		/// delegate to `cmd_OnBeforeSave` before calling Save.
		/// </summary>
		void DoSaveAs()
		{
			Assembly a = Assembly.LoadFrom(LansaRel.Core.Environment.Path.Bin + "LansaRel.Command.dll");

			object o = a.CreateInstance("LansaRel.Command");
			PropertyInfo pi = o.GetType().GetProperty("Title");
			pi.SetValue(o, RC.ContextMenu.SaveAs.Replace("&", ""), null);

			pi = o.GetType().GetProperty("Count");
			pi.SetValue(o, count, null);

			EventInfo ei = o.GetType().GetEvent("OnBeforeSave");
			ei.AddEventHandler(o, Delegate.CreateDelegate(a.GetType("LansaRel.Command+BeforeSave"), this, "cmd_OnBeforeSave"));

			if(count == 1)
			{
				pi = o.GetType().GetProperty("Name");
				pi.SetValue(o, PIDLManager.GetPIDLData(pidls[0]).Name, null);
			}

			try
			{
				string res = (string)o.GetType().InvokeMember("Save", BindingFlags.InvokeMethod, Type.DefaultBinder, o, null);
				if(res != "")
				{
					// Save returns ';'-separated results; for example, "a;b;c" sets `uRet` to 3
					// and shows the plural message.
					uRet = (uint)res.Split(';').Length;
					LansaRel.Win32.User.API.MessageBox(hWnd, uRet == 1 ? 
						string.Format(RC.Messages.FileAddedToFS, PIDLManager.GetPIDLData(pidls[0]).Name) :
						string.Format(RC.Messages.FilesAddedToFS, uRet), RC.MainLayout.LansaRel, 64);
				}
			}
			catch(Exception e)
			{
				// Exceptions thrown inside Save arrive wrapped by `InvokeMember`, so the inner
				// exception is shown.
				e = e.InnerException == null ? e : e.InnerException;
				ExceptionWrapper.Show(e, null, RC.Exceptions.Add);
			}

			try
			{
				// Removes the temp\<folder name> directory that `cmd_OnBeforeSave` may have
				// created. Failures, such as the directory never having been made, are ignored.
				Directory.Delete(Path.GetTempPath() + fInfo.Name, true);
			}
			catch{}
		}

		/// <summary>
		/// With `ManagePair` set and an .htm or .html name, returns the child RealFolder named
		/// after the file's base name plus "_files" and a trailing carriage return, compared
		/// case-insensitively. Otherwise it returns null.
		/// </summary>
		FolderInfo Get_filesFolder(string fileName)
		{
			string docType, filesFolderName;

			if(Global.ShellSetting.ManagePair == true)
			{
				docType = Path.GetExtension(fileName);
				if(String.Compare(docType, ".htm", true) == 0 ||
					String.Compare(docType, ".html", true) == 0)
				{
					filesFolderName = Path.GetFileNameWithoutExtension(fileName) + "_files\r";
					foreach(FolderInfo fi in fInfo.Childs)
						if(fi.Flag == FolderFlag.RealFolder && 
							String.Compare(fi.Name, filesFolderName, true) == 0)
							return fi;
				}
			}

			return null;
		}

		/// <summary>
		/// Copies the current version to path\doc.Name. It returns false when the dialog is
		/// cancelled or the user declines the replacement, and true after the copy. Once "yes to
		/// all" (OK) is chosen, `sendToLocationYesToAll` suppresses later overwrite prompts on this
		/// instance.
		/// </summary>
		bool CopyDocToPath(int docID, int peerIdx, string path, bool checkOut, ProgressDialog prgs)
		{
			Document doc = EPeers.GetPeer(peerIdx).Peer.Documents.Get(docID);
			string fileName = doc.Name;

			prgs.Inc();
			if(!prgs.IsActive) return false;

			string filePath = Path.GetFullPath(path.ToString() + "\\" + fileName);

			
			if(!this.sendToLocationYesToAll && File.Exists(filePath))
			{
				prgs.Stop();
				ConfirmReplaceForm confirmer = new ConfirmReplaceForm(filePath, prgs.Count > 1);

				FileInfo fi = new FileInfo(filePath);
				DialogResult res = confirmer.Show(fi.Length, fi.LastWriteTime, doc.Size,
						DateTime.FromFileTime(Convert.ToInt64(doc.GetPropertyValue("File", "LastWriteTime"))));
				
				// Cancel ends the whole dialog so the caller's loop stops. No skips only this
				// document. Other results fall through to overwrite.
				switch(res)
				{
					case (DialogResult.Cancel):
						prgs.End();
						return false;
					case (DialogResult.No):
						return false;
					case (DialogResult.OK):
						this.sendToLocationYesToAll = true;
						break;
				}

				prgs.Start();
			}
			
			// Creating the file first truncates any existing target before the version is copied
			// over it.
			File.Create(filePath).Close();

			doc.GetVersion(null).File.CopyTo(filePath);

			if(checkOut)
			{
				doc.CheckOut();

				// The registry value is keyed by the file path; for example, document 42 from peer
				// "Main" is stored as "42\Main".
				string checkOutInfo = docID + "\\" + EPeers.GetPeer(peerIdx).DisplayName;
				RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\SentDocuments");
				key.SetValue(filePath, checkOutInfo);
				key.Close();

				FileInfo fi = new FileInfo(filePath);
				// The extension is lower-cased and followed by ',' for the lookup, so ".XLS"
				// matches ".xls," while ".xlsx," matches nothing.
				if(".xls,.xla,.xlt,.xlm,.xlc,.xlw,".IndexOf(fi.Extension.ToLower() + ',') != -1)
					fi.LastWriteTime = fi.CreationTime;
			}
			
			prgs.Inc();

			return true;
		}

		/// <summary>
		/// Removes from favorites when the source root is Favorites (after confirmation); otherwise
		/// it adds to favorites. Removal passes `pd.DocVersionCount` to `RemoveFavorite`. Adding
		/// records an AddToFavorites activity and replaces `pd.DocId` with the returned id before
		/// the views are updated. The first error stops the loop.
		/// </summary>
		void DoFavorites()
		{
			bool isRemove = sfParent.SourceRootFlag == FolderFlag.Favorites;

			if(isRemove && !ConfirmMessage(RC.Messages.RemoveFromFavoritesConfirm))
				return;

			FolderInfo parentFolderInfo = FoldersInfo.GetFolderInfo(sfParent.pidlSourceFQ);

			ProgressDialog prgs = new ProgressDialog(count, 3, parentFolderInfo.Name,
				isRemove ? fInfo.Name : RC.MainLayout.Favorites, parentFolderInfo.Flag,
				isRemove ? sfParent.RootFlag : FolderFlag.Favorites);

			for(int i=0;i < count && prgs.IsActive;i++)
			{
				PIDLDATA pd = PIDLManager.GetPIDLData(pidls[i]);
				prgs.Current = pd.Name;

				if(!pd.IsFolder)
				{
					try
					{
						prgs.Inc();

						if(!prgs.IsActive) break;

						if(isRemove)
							Peers.LocalPeer.Activities.RemoveFavorite(pd.DocVersionCount);
						else
						{
							EPeer ep = EPeers.GetPeer(pd.PeerIdx);
							SHFILEINFO shfi = new SHFILEINFO();
							// With `USEFILEATTRIBUTES`, the display name is derived from the name
							// alone, without needing the file on disk. It is used in the shortcut
							// comment.
							LansaRel.Win32.Shell.API.SHGetFileInfo(pd.Name, 
								(int)FileAttributes.Normal, ref shfi,
								Marshal.SizeOf(shfi), (uint)(SHGFI.DISPLAYNAME | SHGFI.USEFILEATTRIBUTES));

							Activity act = new Activity(Peers.LocalPeer);

							act.Action = eAction.AddToFavorites;
							act.IsActive = true;
							act.DocID = pd.DocId;
							act.DocName = pd.Name;
							act.Comment = string.Format(RC.Labels.ShortcutTo, shfi.szDisplayName, ep.Peer.Name);
							act.DocVersion = "000.000";
							act.ActorID = Peers.LocalPeer.Actor.ID;
							act.ActorName = Peers.LocalPeer.Actor.FullName;
							act.ReciverACRID = ep.Peer.Actor.ID;
							act.ReciverActorName = ep.Peer.Actor.FullName;
							act.SourcePeerName = ep.Peer.Name;
							act.ActTime = DateTime.Now;
							act.DeActTime = DateTime.Now;

							pd.DocId = Peers.LocalPeer.Activities.AddFavorite(act);
						}

						ShellFolder.UPDATE_VIEWS(new int[]{FolderFlag.Favorites},
							isRemove ? SHCNE.DELETE : SHCNE.CREATE, pd, null);

						uRet++;
					}
					catch(Exception e)
					{
						ExceptionWrapper.Show(e, prgs, isRemove ?
							RC.Exceptions.RemoveFromFavorites :
							RC.Exceptions.SendToFavorites, pd.Name);
						break;
					}
				}
			}

			prgs.End();
		}

		/// <summary>
		/// Sets the EDMS Template property to "1" or, when removing, to "0", then writes the
		/// metadata. Removal is forced when the source root is Templates. Each document advances
		/// the dialog three times, and the first error stops the loop.
		/// </summary>
		void DoTemplates(bool ensureRemove)
		{
			ensureRemove = ensureRemove || sfParent.SourceRootFlag == FolderFlag.Templates;

			if(ensureRemove && !ConfirmMessage(RC.Messages.RemoveFromTemplatesConfirm))
				return;

			FolderInfo parentFolderInfo = FoldersInfo.GetFolderInfo(sfParent.pidlSourceFQ);

			ProgressDialog prgs = new ProgressDialog(count, 3, parentFolderInfo.Name,
				ensureRemove ? fInfo.Name : RC.MainLayout.Templates, parentFolderInfo.Flag,
				ensureRemove ? sfParent.RootFlag : FolderFlag.Templates);

			for(int i=0;i < count && prgs.IsActive;i++)
			{
				PIDLDATA pd = PIDLManager.GetPIDLData(pidls[i]);
				prgs.Current = pd.Name;

				if(!pd.IsFolder)
				{
					try
					{
						Document doc = EPeers.GetPeer(pd.PeerIdx).Peer.Documents.Get(pd.DocId);

						prgs.Inc();

						if(!prgs.IsActive) break;

						doc.SetPropertyValue("EDMS", "Template", ensureRemove ? "0" : "1");

						prgs.Inc();
						
						doc.WriteMetadata();

						prgs.Inc();
						
						// `AddDocumentFolder` returns a PIDL that is freed right away. On removal,
						// the document folder is deleted only after the views were notified.
						if(!ensureRemove)
							PIDLManager.Delete(ShellFolder.AddDocumentFolder(FoldersInfo.GetFolderInfo(
								RC.MainLayout.Templates), doc));

						ShellFolder.UPDATE_VIEWS(new int[]{FolderFlag.Templates},
							ensureRemove ? SHCNE.DELETE : SHCNE.CREATE, pd, doc);

						if(ensureRemove)
							ShellFolder.DeleteDocumentFolder(FoldersInfo.GetFolderInfo(
								RC.MainLayout.Templates), doc);

						uRet++;
					}
					catch(Exception e)
					{
						ExceptionWrapper.Show(e, prgs, ensureRemove ?
							RC.Exceptions.RemoveFromTemplates :
							RC.Exceptions.SendToTemplates, pd.Name);
						break;
					}
				}
			}

			prgs.End();
		}
		
		/// <summary>
		/// Checks the selection size and the command format before copying anything. It then copies
		/// each document to a unique temp path and starts the application once, after the last
		/// copy.
		/// </summary>
		void DoSendToCustomApp(int iCmd)
		{
			Global.CustomSendApp csa = (Global.CustomSendApp)Global.CustomSendAppMap[iCmd];
			ArrayList docInfos = new ArrayList();
			int len = 0, timeLen = System.IO.Path.GetTempPath().Length;
			string appPath = csa.Command;

			string appArgs;
			
			try
			{	
				for(int i=0;i < count;i++)
				{
					PIDLDATA pd = PIDLManager.GetPIDLData(pidls[i]);
					
					if(!pd.IsFolder)
					{
						docInfos.Add(pd);
						// Each document adds the temp path length plus 12 plus its name length.
						// For example, a 30-character temp path and 20-character names give 62
						// each, so 33 documents total 2046 and are refused.
						len += timeLen + 2 + 8 + 2 + pd.Name.Length;

						if(len > 2000)
							throw new Exception(RC.Messages.SendTooManyDocuments);
					}
				}
				
				// The command must start with a quoted executable. For example, "\"C:\App\x.exe\"
				// /p %1" gives `appPath` C:\App\x.exe and `appArgs` "/p %1".
				int sep = appPath == null || appPath == "" ? -1 : appPath.IndexOf('"',1);

				if(sep == -1 || appPath[0] != '"' || appPath.Length < (sep+1))
					throw new Exception(RC.Messages.SendIncorrectCommandFormat);

				appArgs = appPath.Substring(sep+1).Trim();
				appPath = appPath.Substring(1, sep-1);

				if(!System.IO.File.Exists(appPath))
					throw new Exception(string.Format(RC.Messages.SendCannotFindPath, System.IO.Path.GetFileName(appPath)));
			}
			catch(Exception e)
			{
				ExceptionWrapper.Show(e, null, RC.Exceptions.SendDocuments);
				return;
			}

			ProgressDialog prgs = new ProgressDialog(docInfos.Count, 2, fInfo.Name, csa.Name, fInfo.Flag, -1);
			string docs = "";

			for(int i=0;i < docInfos.Count && prgs.IsActive;i++)
			{
				PIDLDATA pd = (PIDLDATA)docInfos[i];
				prgs.Current = pd.Name;
				
				try
				{
					Document doc = EPeers.GetPeer(pd.PeerIdx).Peer.Documents.Get(pd.DocId);
					
					prgs.Inc();
					
					string tempPath = GetUniqueTempPath() + pd.Name;
					doc.GetVersion(null).File.CopyTo(tempPath);
					docs += "\"" + tempPath + "\" ";

					prgs.Inc();
					uRet++;

					// The application starts only after the last document. An earlier failure
					// breaks the loop, so it never starts. "%1" is replaced by all the quoted
					// paths; without "%1", the paths are appended.
					if(i == docInfos.Count-1)
					{
						docs = docs.TrimEnd();
						
						if(appArgs.IndexOf("%1") == -1)
							appArgs += ' ' + docs;
						else
							appArgs = appArgs.Replace("%1", docs);

						Process p = new Process();
						p.StartInfo = new ProcessStartInfo(appPath, appArgs);
						p.Start();
					}
				}
				catch(Exception e)
				{
					ExceptionWrapper.Show(e, prgs, RC.Exceptions.Send, pd.Name);
					break;
				}
			}
			
			prgs.End();
		}
		
		#endregion
	}
}
