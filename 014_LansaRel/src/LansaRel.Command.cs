/*
 * Wraps the custom open and save document dialogs so callers can pick, open, fetch or store
 * documents held by peers. The static helpers show an OpenDocumentDialog or SaveDocumentDialog and
 * resolve the selected PIDLs to peers and documents. They then either copy versions to temp files
 * or hand a path to a shell ContextMenu through InvokeCommand, with CMINVOKECOMMANDINFO.parameters
 * carrying data in and results out. The instance Save method takes its dialog settings from
 * properties, then loops Count times, asking OnBeforeSave for each source file and reporting each
 * outcome through OnAfterSave. A static constructor hooks AssemblyResolve so referenced assemblies
 * load from an install folder read from the registry.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Reflection;
using LansaRel.Core;
using File = System.IO.File;

namespace LansaRel
{
  public class Command
  {
    /// <summary>
    /// Returns the file path to save for item index; Save skips the item when the result is null or
    /// empty.
    /// </summary>
    public delegate string BeforeSave(object sender, int index, string name, int FilterIndex);
    public delegate void AfterSave(object sender, SaveEventArgs e);
    /// <summary>
    /// Carries the outcome of one Save iteration to OnAfterSave handlers.
    /// </summary>
    public class SaveEventArgs : EventArgs
    {
      private bool cancel = false;
      /// <summary>
      /// Canceled is set only through the Cancel setter, never by the constructor, so a failed item
      /// alone does not stop Save; only a handler setting Cancel does.
      /// </summary>
      internal bool Canceled = false;
      public Exception Exception;
      public int Index;
      public string File;
      public Peer Peer;
      public string DisplayName;
      public string Path;
      public int[] DocIds;
      public int FilterIndex;
      public bool Cancel { get { return this.cancel; } set { this.cancel = this.Canceled = value; } }
      internal SaveEventArgs(int index, bool cancel, Exception exp, string file, Peer peer, string displayName, string path, string[] docIds, int filterIndex)
      {
        this.Index = index;
        this.cancel = cancel;
        this.Exception = exp;
        this.File = file;
        this.Peer = peer;
        this.DisplayName = displayName;
        this.Path = path;
        // docIds is null for a canceled item, leaving DocIds null; otherwise each id string is
        // parsed, e.g. {"12","15"} gives [12, 15].
        if (docIds != null)
        {
          this.DocIds = new int[docIds.Length];
          for (int i = 0; i < docIds.Length; i++)
            this.DocIds[i] = Convert.ToInt32(docIds[i]);
        }
        this.FilterIndex = filterIndex;
      }
    }
    public event BeforeSave OnBeforeSave;
    public event AfterSave OnAfterSave;
    private bool topmost;
    public bool TopMost { get { return this.topmost; } set { this.topmost = value; } }
    private string title;
    public string Title { get { return this.title; } set { this.title = value; } }
    private string[] filters;
    public string[] Filters { get { return this.filters; } set { this.filters = value; } }
    private int filterIndex;
    public int FilterIndex { get { return this.filterIndex; } set { this.filterIndex = value; } }
    private bool selectFolder;
    public bool SelectFolder { get { return this.selectFolder; } set { this.selectFolder = value; } }
    private string name;
    public string Name { get { return this.name; } set { this.name = value; } }
    private string fullyQualifiedPath;
    public string FullyQualifiedPath { get { return this.fullyQualifiedPath; } set { this.fullyQualifiedPath = value; } }
    private object classification;
    public object Classification { get { return this.classification; } set { this.classification = value; } }
    private int count = 1;
    /// <summary>
    /// Setting Count also sets SelectFolder, true for values above 1, e.g. Count = 3 turns it on;
    /// setting SelectFolder afterwards overrides this.
    /// </summary>
    public int Count { get { return this.count; } set { this.count = value; this.SelectFolder = this.count > 1; } }

    /// <summary>
    /// Appends random numbers to the temp path until no folder of that name exists; it only returns
    /// the name with a trailing backslash and does not create the folder.
    /// </summary>
    private static string GetUniqueTempPath()
    {
      Random rdm = new Random();
      string tempPath;
      do
      {
        tempPath = System.IO.Path.GetTempPath() + rdm.Next(int.MaxValue);
      } while (System.IO.Directory.Exists(tempPath));
      return tempPath + '\\';
    }

    /// <summary>
    /// Returns the ID of the single selected document and sets path to the local copy of the
    /// version that Open returned, or returns -1 when the dialog is not confirmed.
    /// </summary>
    public static int OpenDocument(ref string path)
    {
      LansaRel.ComDlg32.OpenDocumentDialog od = new ComDlg32.OpenDocumentDialog();
      if (od.ShowDialog() == System.Windows.Forms.DialogResult.OK && od.SelItemPidls[0] != System.IntPtr.Zero)
      {
        IntPtr[] pidls = { od.SelItemPidls[0] };
        Explorer.PIDLDATA pidldata = Explorer.PIDLManager.GetPIDLData(od.SelItemPidls[0]);
        Document docu = Explorer.EPeers.GetPeer(pidldata.PeerIdx).Peer.Documents.Get(pidldata.DocId);
        int ver = docu.Open();
        path = docu.GetLocalPath(ver);
        return docu.ID;
      }
      return -1;
    }

    /// <summary>
    /// Runs context menu command verb 3 on the selected item inside the folder shown by the dialog.
    /// </summary>
    public static void OpenDocument()
    {
      LansaRel.ComDlg32.OpenDocumentDialog od = new ComDlg32.OpenDocumentDialog();
      if (od.ShowDialog() == System.Windows.Forms.DialogResult.OK && od.SelItemPidls[0] != System.IntPtr.Zero)
      {
        IntPtr[] pidls = { od.SelItemPidls[0] };
        Win32.Shell.CMINVOKECOMMANDINFO invoke = new Win32.Shell.CMINVOKECOMMANDINFO();
        // cbSize must hold the structure size, as Win32 callers expect for CMINVOKECOMMANDINFO.
        invoke.cbSize = (uint)Marshal.SizeOf(invoke);
        invoke.verb = 3;
        Explorer.ShellFolder shellFolder = new Explorer.ShellFolder(od.FullPidl, Explorer.PIDLManager.GetLastItem(od.FullPidl));
        Explorer.ContextMenu contextMenu = new Explorer.ContextMenu(shellFolder, pidls, 1);
        contextMenu.InvokeCommand(ref invoke);
      }
    }

    public static string GetDocumentFile(string title)
    {
      return GetDocumentFile(title, true, null);
    }

    /// <summary>
    /// Defaults the filter index to 0 and discards the index the dialog returns.
    /// </summary>
    public static string GetDocumentFile(string title, bool multiple, string[] filters)
    {
      int fi = 0;
      return GetDocumentFile(title, multiple, filters, ref fi);
    }

    /// <summary>
    /// Returns local paths of all selected documents joined by '|', e.g. "a.doc|b.doc" as full temp
    /// paths, or "" when not confirmed; filterIndex is written back only on OK.
    /// </summary>
    public static string GetDocumentFile(string title, bool multiple, string[] filters, ref int filterIndex)
    {
      string files = "";
      LansaRel.ComDlg32.OpenDocumentDialog od = new ComDlg32.OpenDocumentDialog();
      // A blank or whitespace title keeps the dialog's own title.
      if (title != null && title.Trim() != "") od.Title = title;
      if (filters != null && filters.Length > 0) od.Filters = filters;
      od.FilterIndex = filterIndex;
      od.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      od.MultiSelect = multiple;
      if (od.ShowDialog() == System.Windows.Forms.DialogResult.OK && od.SelItemPidls[0] != System.IntPtr.Zero)
      {
        filterIndex = od.FilterIndex;
        string dir = System.IO.Path.GetTempPath();
        for (int i = 0; i < od.SelItemPidls.Length; i++)
        {
          IntPtr[] pidls = { od.SelItemPidls[i] };
          Explorer.PIDLDATA pidldata = Explorer.PIDLManager.GetPIDLData(od.SelItemPidls[i]);
          Document doc = null;
          string path = null;
          // The folder shown in the dialog decides the source: the workspace, its Intray
          // subfolder, or any other peer folder.
          string parentFolder = Explorer.PIDLManager.GetFullPath(od.FullPidl);
          if (parentFolder == Explorer.RC.MainLayout.Workspace) {
            // Workspace items resolve to an existing local path, so doc stays null and nothing is
            // copied.
            path = Explorer.OpenDocInfo.GetLocalPath(Core.Peers.LocalPeer.Activities.Get(pidldata.DocId));
          } else if (parentFolder == Explorer.RC.MainLayout.Workspace + '\\' + Explorer.RC.MainLayout.Intray) {
            doc = Core.Peers.LocalPeer.Documents.Fetch(pidldata.DocId);
          } else {
            doc = Explorer.EPeers.GetPeer(pidldata.PeerIdx).Peer.Documents.Get(pidldata.DocId);
          }
          if (doc != null)
          {
            // Copies into the temp folder; on a name clash it switches to a fresh random folder,
            // and dir stays switched for the remaining items.
            path = dir + doc.Name;
            if (File.Exists(path))
            {
              dir = GetUniqueTempPath();
              path = dir + doc.Name;
            }
            doc.GetVersion(null).File.CopyTo(path);
          }
          files += path + '|';
        }
      }
      // Removes the trailing separator left by the loop.
      return files.TrimEnd('|');
    }

    public static int SaveDocument(string path)
    {
      return SaveDocument(path, false);
    }
    /// <summary>
    /// Returns 0 when the result is not a single number, e.g. an empty result or "12;15".
    /// </summary>
    public static int SaveDocument(string path, bool moveSource)
    {
      string files = SaveDocuments(path, moveSource);
      try { return Convert.ToInt32(files); }
      catch { }
      return 0;
    }

    public static string SaveDocuments(string path)
    {
      return SaveDocuments(path, false);
    }
    /// <summary>
    /// path may be one file, a folder, or a '|'-separated list; lists and folders make the dialog
    /// pick a destination folder.
    /// </summary>
    public static string SaveDocuments(string path, bool moveSource)
    {
      // Determine if the path is a folder or File
      bool isFile = path.IndexOf('|') == -1 && !Directory.Exists(path);
      // A single file must exist before the dialog is shown.
      if (isFile && !File.Exists(path))
        throw new FileNotFoundException("", path);

      LansaRel.ComDlg32.SaveDocumentDialog sd = new ComDlg32.SaveDocumentDialog();
      if (isFile) sd.DocumentName = Path.GetFileName(path); else sd.SelectFolder = true;
      if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK && sd.FullPidl != System.IntPtr.Zero)
      {
        // When the user renamed the document, the file is copied to the temp folder under the new
        // name, overwriting any file there, so the command receives a file with the chosen name.
        if (isFile && sd.DocumentName != Path.GetFileName(path))
        {
          string tempPath = Path.GetTempPath() + sd.DocumentName;
          File.Copy(path, tempPath, true);
          path = tempPath;
        }
        string fullPath = Explorer.PIDLManager.GetFullPath(sd.FullPidl);

        Win32.Shell.CMINVOKECOMMANDINFO invoke = new Win32.Shell.CMINVOKECOMMANDINFO();
        invoke.cbSize = (uint)Marshal.SizeOf(invoke);
        invoke.verb = 8;
        invoke.fMask = 1024u;
        // parameters carries the source path into InvokeCommand and holds the command's result
        // afterwards.
        invoke.parameters = path;
        Explorer.ShellFolder shellFolder = new Explorer.ShellFolder(sd.FullPidl, Explorer.PIDLManager.GetLastItem(sd.FullPidl));
        Explorer.ContextMenu contextMenu = new Explorer.ContextMenu(shellFolder, null, 0);
        // moveSource chooses between moving and adding the source document.
        contextMenu.dropContextCmd = moveSource ? Explorer.DropContextCmd.MoveDocument : Explorer.DropContextCmd.AddDocument;
        contextMenu.SaveDocumentClassification = sd.Classification;
        contextMenu.WipeMetadata = sd.WipeMetadata;
        uint ret = contextMenu.InvokeCommand(ref invoke);

        // A zero return counts as failure and yields "".
        if (ret != 0) return invoke.parameters; else return "";
      }
      return "";
    }

    public static void CheckOutDocument(int docID)
    {
      Document doc = Core.Peers.LocalPeer.Documents.Get(docID);
      doc.CheckOut();
    }

    public static void ReturnDocument(int docID)
    {
      Document doc = Core.Peers.LocalPeer.Documents.Get(docID);
      doc.Return(0, false);
    }

    /// <summary>
    /// Shows the save dialog and saves Count files, returning the saved results joined by ';', or
    /// "" if nothing was saved or the dialog was not confirmed.
    /// </summary>
    public string Save()
    {
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
      string saveFilePaths = "";
      int actualCount = 0;
      LansaRel.ComDlg32.SaveDocumentDialog sd = new ComDlg32.SaveDocumentDialog(this.fullyQualifiedPath);
      sd.Title = this.Title;
      sd.Filters = this.Filters;
      sd.FilterIndex = this.FilterIndex;
      sd.SelectFolder = this.SelectFolder;
      sd.DocumentName = this.Name;
      sd.Classification = this.Classification;
      sd.TopMost = this.TopMost;
      if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK && sd.FullPidl != System.IntPtr.Zero)
      {
        // The chosen name and filter are written back so a later call starts with them.
        this.Name = sd.DocumentName;
        this.FilterIndex = sd.FilterIndex;

        string fullPath = Explorer.PIDLManager.GetFullPath(sd.FullPidl);
        IntPtr destIdl = Explorer.PIDLManager.GetLastItem(sd.FullPidl);
        // The peer is resolved from the destination's last PIDL item and passed to every
        // OnAfterSave call.
        Explorer.PIDLDATA pidldata = Explorer.PIDLManager.GetPIDLData(destIdl);
        Explorer.EPeer epeer = Explorer.EPeers.GetPeer(pidldata.PeerIdx);
        Explorer.ProgressDialog pd = new LansaRel.Explorer.ProgressDialog(Explorer.RC.ContextMenu.Copy, 1, -1, 13);
        Win32.Shell.CMINVOKECOMMANDINFO invoke = new Win32.Shell.CMINVOKECOMMANDINFO();
        invoke.cbSize = (uint)Marshal.SizeOf(invoke);
        invoke.verb = 8;
        invoke.fMask = 1024u;
        Explorer.ShellFolder shellFolder = new Explorer.ShellFolder(sd.FullPidl, Explorer.PIDLManager.GetLastItem(sd.FullPidl));
        Explorer.ContextMenu contextMenu = new Explorer.ContextMenu(shellFolder, null, 0);
        // The classification chosen in the dialog is stored back on this instance.
        this.classification = contextMenu.SaveDocumentClassification = sd.Classification;
        contextMenu.WipeMetadata = sd.WipeMetadata;
        contextMenu.extPrgs = pd;
        pd.Count = this.Count;
        {
          try
          {
            // The loop also stops once the progress dialog is no longer active, for example after
            // pd.End().
            for (int i = 0; i < Count && pd.IsActive; ++i)
            {
              string file = "";
              // Without a handler, whatever invoke.parameters holds is used unchanged as the file.
              if (OnBeforeSave == null) file = invoke.parameters;
              else file = invoke.parameters = OnBeforeSave(this, i, sd.DocumentName, sd.FilterIndex);
              // Skipped items are neither counted nor reported to OnAfterSave.
              if (file == null || file == "") continue;
              uint check = contextMenu.InvokeCommand(ref invoke);
              // An item counts as failed when the command returns 0 or leaves no result.
              bool cancel = check == 0 || invoke.parameters == "";
              if (!cancel) { actualCount++; saveFilePaths += invoke.parameters + ';'; }
              if (this.OnAfterSave != null)
              {
                SaveEventArgs e = new SaveEventArgs(i, cancel, contextMenu.extExp, file,
                  epeer.Peer, epeer.DisplayName, fullPath, cancel ? null : invoke.parameters.Split(';'), sd.FilterIndex);
                this.OnAfterSave(this, e);
                // A handler setting Cancel ends the progress dialog, which stops further
                // iterations.
                if (e.Canceled) pd.End();
              }
            }
          }
          catch
          {
            // The progress dialog is closed before the exception is rethrown to the caller.
            pd.End();
            throw;
          }
          pd.End();
        }
      }
      // The field is set directly, so SelectFolder keeps its value; e.g. Count 3 with one item
      // skipped leaves 2.
      this.count = actualCount;
      return saveFilePaths.Trim(';');
    }

    /// <summary>
    /// Registers the resolver once, before any member of Command is used.
    /// </summary>
    static Command()
    {
      AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
    }
    /// <summary>Resolves external assemblies that are used by LansaRel</summary>
    /// <returns>An assembly that was previously unknown</returns>
    private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
      Assembly asm = null;
      AssemblyName[] names = Assembly.GetExecutingAssembly().GetReferencedAssemblies();
      foreach (AssemblyName name in names)
      {
        // Matches on the simple name before the first comma, ignoring case, and only for
        // assemblies this assembly references.
        if (string.Compare(name.FullName.Split(',')[0], args.Name.Split(',')[0], true) == 0)
        {
          try
          {
            // A missing key, unreadable value or failed load is caught, and the next referenced
            // name is tried.
            RegistryKey installRoot = Registry.LocalMachine.OpenSubKey(@"Software\TORTEZA\LansaRel\InstallRoot");
            string installFilePath = installRoot.GetValue("Path", "").ToString(); installRoot.Close();
            // The DLL is loaded from the bin subfolder under the registry's Path value, e.g.
            // "C:\App\" gives "C:\App\bin\Name.dll".
            installFilePath = installFilePath.TrimEnd('\\') + @"\bin\"; // Careful, this is installed in bin
            asm = Assembly.LoadFrom(installFilePath + args.Name.Split(',')[0] + ".dll");
            break;
          }
          catch
          {
            continue;
          }
        }
      }
      // Returning null lets the runtime's normal load failure proceed.
      if (asm == null) return null;
      return asm;
    }
  }
}
