namespace LansaRel.MSOffice
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using Extensibility;
	using Microsoft.Office.Core;
	using Microsoft.Win32;
	using LansaRel.Core;
	using LansaRel.Explorer;
	using ComDlg32 = LansaRel.ComDlg32;
	using File = System.IO.File;
	using Path = System.IO.Path;

	/// <summary>
	/// The add-in the installer registers as Z.LansaRel.OfficeAddin. The host hands its application
	/// object to OnConnection; the add-in picks the IOfficeSupport wrapper for it, adds the LansaRel
	/// menu and handles its items: open from and save into the store, close and return, finalize,
	/// insert, compare, properties, help and the recent stored files.
	/// </summary>
	[Guid("5C7A3D2E-8B14-4F60-9E1D-2A6B0C9F4E17"), ProgId("Z.LansaRel.OfficeAddin")]
	public class Connect : Object, IDTExtensibility2
	{
		/// <summary>
		/// Set while Compare runs: the wrapper's OpenDocumentFromLocation then merges the file into
		/// the active document instead of opening it.
		/// </summary>
		public static bool InMerge = false;

		private const int RecentCount = 9;
		private const string RecentKey = @"Software\TORTEZA\LansaRel\Office\Recent";
		private const string CurrentFileUrn = "http://www.lansarel.example/schemas/CurrentFile#";

		private object applicationObject;
		private IOfficeSupport support;
		private CommandBarPopup lansaRelMenu;
		// The buttons are kept so that their Click handlers stay connected.
		private ArrayList buttons = new ArrayList();
		private Document savedDoc;
		private string savedPeerName;
		private string savedPath;

		#region IDTExtensibility2

		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			applicationObject = application;
			support = GetOfficeSupport(application);
			support.OnRefreshMenuItems = new RefreshMenuItemsHandler(RefreshMenuItems);
			support.OnDocumentOpen = new DocumentOpenHandler(DocumentOpen);
			support.DocumentBeforeSave = new DocumentBeforeSaveHandler(DocumentBeforeSave);
			support.InitializeEvents();

			// Loaded after the host has started: no OnStartupComplete follows.
			if(connectMode != ext_ConnectMode.ext_cm_Startup)
			{
				OnStartupComplete(ref custom);
			}
		}

		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
		{
			if(Global.RemoveMenuItemsOnExit && lansaRelMenu != null)
			{
				lansaRelMenu.Delete(false);
			}
			if(support is IDisposable)
			{
				((IDisposable)support).Dispose();
			}
		}

		public void OnAddInsUpdate(ref Array custom)
		{
		}

		public void OnStartupComplete(ref Array custom)
		{
			AddMenu();
			RefreshMenuItems(support.OpenDocList.Length > 0 ? WindowActivation.Active : WindowActivation.Deactive);
		}

		public void OnBeginShutdown(ref Array custom)
		{
			support.OnBeginShutdown();
		}

		#endregion

		/// <summary>
		/// The wrapper of the host: Word 2000 comes with the older Word interop, PowerPoint 2000
		/// reports version 9.
		/// </summary>
		private static IOfficeSupport GetOfficeSupport(object application)
		{
			if(application is Microsoft.Office.Interop.Word.Application)
				return new MsWord(application);
			if(application is Word.Application)
				return new MsWord2000(application);
			if(application is Excel.Application)
				return new MSExcel2000(application);
			if(application is Microsoft.Office.Interop.PowerPoint.Application)
			{
				if(((Microsoft.Office.Interop.PowerPoint.Application)application).Version.StartsWith("9."))
					return new MSPowerPoint2000(application);
				return new MSPowerPoint(application);
			}
			if(application is Visio.Application)
				return new MSVisio(application);
			if(application is global::MSProject.Application)
				return new MSProject(application);
			throw new NotSupportedException(application.GetType().FullName);
		}

		#region Menu

		private void AddMenu()
		{
			lansaRelMenu = (CommandBarPopup)support.LansaRelMenu;

			AddButton(OfficeRC.ContextMenu.Open, "OpenFromFS", false, new _CommandBarButtonEvents_ClickEventHandler(Open_Click));
			AddButton(OfficeRC.ContextMenu.Close, "CloseFS", false, new _CommandBarButtonEvents_ClickEventHandler(Close_Click));
			AddButton(OfficeRC.ContextMenu.Save, "SaveFS", false, new _CommandBarButtonEvents_ClickEventHandler(Save_Click));
			AddButton(OfficeRC.ContextMenu.SaveAS, "SaveInFS", false, new _CommandBarButtonEvents_ClickEventHandler(SaveAs_Click));
			AddButton(OfficeRC.ContextMenu.Finalize, "FinalizeFS", false, new _CommandBarButtonEvents_ClickEventHandler(Finalize_Click));
			AddButton(OfficeRC.ContextMenu.Insert, "InsertToFS", true, new _CommandBarButtonEvents_ClickEventHandler(Insert_Click));
			AddButton(OfficeRC.ContextMenu.Compare, "CompareFS", false, new _CommandBarButtonEvents_ClickEventHandler(Compare_Click));
			if(support is MsWord2000)
			{
				AddButton(OfficeRC.ContextMenu.Compare2000, "Compare2000FS", false, new _CommandBarButtonEvents_ClickEventHandler(Compare2000_Click));
			}
			AddButton(OfficeRC.ContextMenu.Properties, "PropertiesFS", false, new _CommandBarButtonEvents_ClickEventHandler(Properties_Click));
			AddButton(OfficeRC.ContextMenu.HelpTopics, "HelpFS", true, new _CommandBarButtonEvents_ClickEventHandler(Help_Click));
			AddButton(OfficeRC.ContextMenu.OnWeb, "WebFS", false, new _CommandBarButtonEvents_ClickEventHandler(Web_Click));

			for(int i = 0; i < RecentCount; i++)
			{
				CommandBarButton recent = AddButton("", "FSRecent" + i, i == 0, new _CommandBarButtonEvents_ClickEventHandler(Recent_Click));
				recent.Parameter = i.ToString();
			}
			RefreshRecents();
		}

		/// <summary>
		/// A button left by an earlier load (same tag) is taken over; otherwise a new one is added
		/// at the end of the LansaRel menu.
		/// </summary>
		private CommandBarButton AddButton(string caption, string tag, bool beginGroup, _CommandBarButtonEvents_ClickEventHandler click)
		{
			CommandBarButton button = (CommandBarButton)lansaRelMenu.CommandBar.FindControl(MsoControlType.msoControlButton, Type.Missing, tag, Type.Missing, false);
			if(button == null)
			{
				button = (CommandBarButton)lansaRelMenu.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, Global.RemoveMenuItemsOnExit);
			}
			button.Caption = caption;
			button.Tag = tag;
			button.BeginGroup = beginGroup;
			button.Click += click;
			buttons.Add(button);
			return button;
		}

		/// <summary>
		/// Items that work on the active document are enabled only while a document window is
		/// active.
		/// </summary>
		private void RefreshMenuItems(WindowActivation status)
		{
			foreach(CommandBarButton button in buttons)
			{
				switch(button.Tag)
				{
					case "CloseFS": case "SaveFS": case "SaveInFS": case "FinalizeFS":
					case "InsertToFS": case "CompareFS": case "Compare2000FS": case "PropertiesFS":
						button.Enabled = status == WindowActivation.Active;
						break;
				}
			}
		}

		#endregion

		#region Host events

		/// <summary>
		/// Fields of a Word document from the store are refreshed from its metadata.
		/// </summary>
		private void DocumentOpen(string docPath)
		{
			if(support is MsWord && LansaRel.MSOffice.Global.GetLansaRelOdi(docPath) != null)
			{
				new FieldUpdater(docPath, (Microsoft.Office.Interop.Word.Document)support.FindOpenDocument(docPath));
			}
		}

		/// <summary>
		/// A Save As of a document opened from the store saves it back: the document is written to
		/// its workspace copy and checked in as a new version. True tells the wrapper the save is
		/// done.
		/// </summary>
		private bool DocumentBeforeSave()
		{
			string path = support.ActiveDocumentFullName;
			try
			{
				MelsaZoDocumentProvider dp = new MelsaZoDocumentProvider(path);
				Document doc = dp.GetDocument(true);
				if(doc == null)
				{
					return false;
				}

				support.SaveDocumentInLocation(path);
				if(doc.Status != eDocumentStatus.CheckedOut)
				{
					doc.CheckOut();
				}
				doc.CheckIn(path);
				return true;
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message, LansaRel.Explorer.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
		}

		#endregion

		#region Open

		private void Open_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			ComDlg32.OpenDocumentDialog dialog = new ComDlg32.OpenDocumentDialog();
			dialog.Title = OfficeRC.Labels.OpenFormLansaRel;
			dialog.Filters = support.OpenDialogFilter;
			dialog.StartPosition = FormStartPosition.CenterScreen;
			dialog.MultiSelect = true;

			if(dialog.ShowDialog() == DialogResult.OK && dialog.SelItemPidls[0] != IntPtr.Zero)
			{
				foreach(IntPtr pidl in dialog.SelItemPidls)
				{
					PIDLDATA pidlData = PIDLManager.GetPIDLData(pidl);
					IntPtr pidlFQ = PIDLManager.Concatinate(dialog.FullPidl, pidl);
					string fullyQualifiedPath = PIDLManager.GetFullPath(pidlFQ);
					PIDLManager.Delete(pidlFQ);

					try
					{
						EPeer ePeer = EPeers.GetPeer(pidlData.PeerIdx);
						OpenStored(ePeer.Peer.Documents.Get(pidlData.DocId), ePeer.DisplayName, fullyQualifiedPath);
					}
					catch(Exception e)
					{
						MessageBox.Show(e.Message, LansaRel.Explorer.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
			}
		}

		/// <summary>
		/// Opens the document into the workspace (an open activity and its local copy), tracks it
		/// as an open document of this process and opens the copy in the host. The document goes
		/// to the top of the recent files.
		/// </summary>
		private void OpenStored(Document doc, string peerDisplayName, string fullyQualifiedPath)
		{
			OpenDocInfo odi = LansaRel.MSOffice.Global.GetLansaRelOdi(doc.ID, doc.Peer.IP);
			if(odi == null)
			{
				Activity openAct = Peers.LocalPeer.Activities.Get(doc.Open());
				odi = new OpenDocInfo(doc, openAct, true,
					System.Diagnostics.Process.GetCurrentProcess().Id,
					System.Diagnostics.Process.GetCurrentProcess().ProcessName,
					true, false, false);
				LansaRel.Explorer.Global.OpenDocs.Add(odi);
			}

			if(!LansaRel.MSOffice.Global.fsOpenedVersions.Contains(odi.LocalPath))
			{
				LansaRel.MSOffice.Global.fsOpenedVersions.Add(odi.LocalPath);
			}
			LansaRel.MSOffice.Global.fsOpenedDocs++;

			if(support.OpenDocumentFromLocation(odi.LocalPath, false))
			{
				support.RemoveFromRecentFiles(odi.LocalPath);
				AddRecent(new RecentFile(doc.ID, doc.Name, peerDisplayName, fullyQualifiedPath));
			}
		}

		#endregion

		#region Save

		private void Save_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			// A document of the store is saved to its workspace copy; it goes back into the store
			// with Close. Any other document is saved into the store.
			if(LansaRel.MSOffice.Global.GetLansaRelOdi(support.ActiveDocumentFullName) != null)
			{
				support.SaveActiveDocument();
			}
			else
			{
				SaveInStore();
			}
		}

		private void SaveAs_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			SaveInStore();
		}

		/// <summary>
		/// Saves the active document into a folder of the store chosen in the save dialog, under
		/// the chosen name, format and classification; the document's own properties are the
		/// proposed classification. The document is then reopened from the store.
		/// </summary>
		private bool SaveInStore()
		{
			Command cmd = new Command();
			cmd.Title = OfficeRC.Labels.SaveInLansaRel;
			cmd.Name = support.SaveAsFileName;
			cmd.Filters = support.SaveDialogFilter;
			cmd.FilterIndex = support.SaveAsFormatIdx;

			LansaRel.Rdf.RDF classification = new LansaRel.Rdf.RDF();
			foreach(DictionaryEntry entry in support.GetDocumentProperties())
			{
				if(entry.Value != null && entry.Value.ToString().Length > 0)
				{
					classification.SetStatement(0, CurrentFileUrn + entry.Key.ToString(),
						(entry.Value is DateTime) ? ((DateTime)entry.Value).ToFileTime().ToString() : entry.Value.ToString());
				}
			}
			cmd.Classification = classification;
			cmd.OnBeforeSave += new Command.BeforeSave(cmd_OnBeforeSave);
			cmd.OnAfterSave += new Command.AfterSave(cmd_OnAfterSave);

			savedDoc = null;
			if(cmd.Save() == "" || savedDoc == null)
			{
				return false;
			}

			// The host's document is now a temporary file: it is closed and the stored one opened.
			support.CloseActiveDocument();
			OpenStored(savedDoc, savedPeerName, savedPath);
			return true;
		}

		/// <summary>
		/// The document is written under the chosen name and format into a new temporary folder;
		/// that file is what the store takes.
		/// </summary>
		private string cmd_OnBeforeSave(object sender, int index, string name, int filterIndex)
		{
			string dir = Path.GetTempPath() + Guid.NewGuid().ToString();
			Directory.CreateDirectory(dir);
			string path = dir + "\\" + name;
			try { support.SaveDocumentInLocation(path, filterIndex); }
			catch(Exception e) { MessageBox.Show(e.Message, LansaRel.Explorer.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation); return null; }
			return path;
		}

		private void cmd_OnAfterSave(object sender, Command.SaveEventArgs e)
		{
			if(!e.Cancel && e.DocIds != null && e.DocIds.Length > 0)
			{
				savedDoc = e.Peer.Documents.Get(e.DocIds[0]);
				savedPeerName = e.DisplayName;
				savedPath = e.Path + "\\" + savedDoc.Name;
			}
		}

		#endregion

		#region Close, finalize

		/// <summary>
		/// Closes the active document (saving it) and returns a stored one: a changed workspace
		/// copy is checked in as a new version.
		/// </summary>
		private void Close_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			string path = support.ActiveDocumentFullName;
			OpenDocInfo odi = LansaRel.MSOffice.Global.GetLansaRelOdi(path);
			if(support.CloseActiveDocument() && odi != null)
			{
				try
				{
					MelsaZoDocumentProvider dp = new MelsaZoDocumentProvider(path);
					dp.GetDocument(false).Return(odi.OpenAct.ID, false);
					LansaRel.Explorer.Global.OpenDocs.Remove(odi);
					LansaRel.MSOffice.Global.fsOpenedVersions.Remove(path);
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message, LansaRel.Explorer.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// Finalizes the stored document that is open: the finalize dialog gives expiry, minor
		/// versions, comment and whether a PDF copy is made. The PDF is the host's export into
		/// %TEMP%\pdf\, which PDFExportHelper then adds to the store.
		/// </summary>
		private void Finalize_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			string path = support.ActiveDocumentFullName;
			MelsaZoDocumentProvider dp = new MelsaZoDocumentProvider(path);
			Document doc = null;
			try
			{
				doc = dp.GetDocument(true);
			}
			catch(Exception e)
			{
				MessageBox.Show(string.Format(OfficeRC.Messages.CanNotFinalize, Path.GetFileName(path)) + "\r\n\n" + e.Message,
					LansaRel.Explorer.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			if(doc == null)
			{
				MessageBox.Show(OfficeRC.Messages.CommandNotAvailable, LansaRel.Explorer.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			ComDlg32.FinalizeDocumentDialog fdd = new ComDlg32.FinalizeDocumentDialog();
			if(fdd.ShowDialog(doc, false, true, true) != DialogResult.OK)
			{
				return;
			}

			ComDlg32.FinalizeDocumentDialog.PdfExportInfo pei = fdd.Export2PdfInfo;
			bool pdf = pei != null;
			ComDlg32.FinalizeReportDialog frd = new ComDlg32.FinalizeReportDialog(null, pdf);
			string pdfPath = null;
			try
			{
				if(pdf)
				{
					pdfPath = System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.Machine) + @"\pdf\";
					Directory.CreateDirectory(pdfPath);
					pdfPath += Path.GetFileNameWithoutExtension(path) + ".pdf";
					support.SaveDocumentInLocation(pdfPath, Array.FindIndex(support.SaveDialogFilter, f => f.EndsWith("|*.pdf")));
					frd.Inc(ComDlg32.FinalizeReportDialog.Status.Success);
				}

				OpenDocInfo odi = dp.odi;
				support.CloseActiveDocument();
				frd.Inc(ComDlg32.FinalizeReportDialog.Status.Success);

				if(odi != null)
				{
					doc.Return(odi.OpenAct.ID, false);
					LansaRel.Explorer.Global.OpenDocs.Remove(odi);
					LansaRel.MSOffice.Global.fsOpenedVersions.Remove(path);
				}
				doc.Finalize(fdd.ExpiryDate, fdd.DeleteMinors, fdd.Comment);
				frd.Inc(ComDlg32.FinalizeReportDialog.Status.Success);

				if(pdf)
				{
					new PDFExportHelper(pdfPath, IntPtr.Zero, doc, pei, frd);
				}
			}
			catch(Exception e)
			{
				MessageBox.Show(frd, string.Format(OfficeRC.Messages.CanNotFinalize, Path.GetFileName(path)) + "\r\n\n" + e.Message,
					LansaRel.Explorer.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				frd.Inc(ComDlg32.FinalizeReportDialog.Status.Fail);
				frd.End();
			}
		}

		#endregion

		#region Insert, compare, properties

		private void Insert_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			string file = Command.GetDocumentFile(OfficeRC.Labels.InsertFile, false, null);
			if(file.Length > 0)
			{
				support.InsertFile(file, ",.bmp,.gif,.jpg,.jpeg,.png,.tif,.tiff,.wmf,.emf,".IndexOf("," + Path.GetExtension(file).ToLower() + ",") != -1
					? InsertFileType.Picture : InsertFileType.File);
			}
		}

		/// <summary>
		/// Merges a version taken from the store into the active document.
		/// </summary>
		private void Compare_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			string file = Command.GetDocumentFile(OfficeRC.Labels.Compare, false, support.OpenDialogFilter);
			if(file.Length > 0)
			{
				InMerge = true;
				try
				{
					support.OpenDocumentFromLocation(file, false);
				}
				finally
				{
					InMerge = false;
				}
			}
		}

		private void Compare2000_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			string file = Command.GetDocumentFile(OfficeRC.Labels.Compare2000, false, support.OpenDialogFilter);
			if(file.Length > 0)
			{
				support.CompareAndMerge(file, true);
			}
		}

		/// <summary>
		/// The properties of a stored document, shown by the explorer's Properties command on the
		/// document in its document space.
		/// </summary>
		private void Properties_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			MelsaZoDocumentProvider dp = new MelsaZoDocumentProvider(support.ActiveDocumentFullName);
			Document doc = dp.GetDocument(false, true);
			if(doc == null)
			{
				MessageBox.Show(OfficeRC.Messages.CommandNotAvailable, LansaRel.Explorer.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			IntPtr folder = ShellFolder.GetPidlFromFolderInfo(FoldersInfo.GetFolderInfo(LansaRel.Explorer.RC.MainLayout.DocumentSpace));
			IntPtr item = PIDLManager.CreateItemPidl(doc.ID, EPeers.FindPeer(dp.ePeer.DisplayName));
			string parameters = null;
			LansaRel.MSOffice.Global.FSInvokeCommand(folder, new IntPtr[] { item }, MenuItemID.Properties, ref parameters, null);
		}

		#endregion

		#region Help

		private void Help_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			LansaRel.Win32.ComCtl.API.HtmlHelp(IntPtr.Zero, LansaRel.Core.Environment.Path.Help + "LansaRel.chm", 0, 0);
		}

		private void Web_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			System.Diagnostics.Process.Start(@"http://www.docsuite.example");
		}

		#endregion

		#region Recent files

		/// <summary>
		/// The stored files opened last, newest first, kept in the registry as
		/// "docId|peer|fully qualified path|name" under the values 0 to 8.
		/// </summary>
		private static ArrayList ReadRecents()
		{
			ArrayList recents = new ArrayList();
			RegistryKey key = Registry.CurrentUser.OpenSubKey(RecentKey);
			if(key != null)
			{
				for(int i = 0; i < RecentCount; i++)
				{
					string value = (string)key.GetValue(i.ToString());
					if(value != null)
					{
						string[] parts = value.Split(new char[] { '|' }, 4);
						recents.Add(new RecentFile(Convert.ToInt32(parts[0]), parts[3], parts[1], parts[2]));
					}
				}
				key.Close();
			}
			return recents;
		}

		private void AddRecent(RecentFile recent)
		{
			ArrayList recents = ReadRecents();
			for(int i = recents.Count - 1; i >= 0; i--)
			{
				if(((RecentFile)recents[i]).DocId == recent.DocId && ((RecentFile)recents[i]).PeerDisplayName == recent.PeerDisplayName)
				{
					recents.RemoveAt(i);
				}
			}
			recents.Insert(0, recent);

			RegistryKey key = Registry.CurrentUser.CreateSubKey(RecentKey);
			for(int i = 0; i < RecentCount && i < recents.Count; i++)
			{
				RecentFile rf = (RecentFile)recents[i];
				key.SetValue(i.ToString(), rf.DocId + "|" + rf.PeerDisplayName + "|" + rf.FullyQualifiedPath + "|" + rf.Path);
			}
			key.Close();
			RefreshRecents();
		}

		private RecentFile FindRecent(int docId)
		{
			foreach(RecentFile rf in ReadRecents())
			{
				if(rf.DocId == docId)
				{
					return rf;
				}
			}
			return new RecentFile();
		}

		/// <summary>
		/// The recent buttons show "&amp;1 name" and so on; the unused ones are hidden.
		/// </summary>
		private void RefreshRecents()
		{
			ArrayList recents = ReadRecents();
			foreach(CommandBarButton button in buttons)
			{
				if(button.Tag.StartsWith("FSRecent"))
				{
					int i = Convert.ToInt32(button.Parameter);
					button.Visible = i < recents.Count;
					button.Caption = i < recents.Count ? "&" + (i + 1) + " " + ((RecentFile)recents[i]).Path : "";
				}
			}
		}

		private void Recent_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			RecentFile rf = (RecentFile)ReadRecents()[Convert.ToInt32(Ctrl.Parameter)];
			try
			{
				EPeer ePeer = EPeers.GetPeer(EPeers.GetPeer(rf.PeerDisplayName));
				OpenStored(ePeer.Peer.Documents.Get(rf.DocId), ePeer.DisplayName, rf.FullyQualifiedPath);
			}
			catch(Exception e)
			{
				MessageBox.Show(string.Format(OfficeRC.Messages.RecentOpenFailed, rf.Path) + "\r\n\n" + e.Message,
					LansaRel.Explorer.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		#endregion
	}
}
