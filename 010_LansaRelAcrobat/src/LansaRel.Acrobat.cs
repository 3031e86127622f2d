/*
 * Exposes a COM-registered object through IAcrobat that lets callers open documents from the
 * LansaRel store with an Explorer-style dialog, save copies back with classification metadata, and
 * finalize and close them. Open documents live in the shared Global.OpenDocs list, and three
 * Hashtables keyed by the path's hash code add local state: docPaths and versionPaths cache what
 * IsInLansaRel found, and removedOdi holds entries set aside during finalizing. Finalizing needs
 * the calls in the order RemoveOdi, LansaRelFinalizeConfirm, LansaRelFinalize, because the last
 * one uses the dialog and document the confirm step leaves in fields. Documents missing from the
 * open list are found through per-path values under an MRO registry key for the current user. RC
 * supplies UI text read once from an XML config file, with a built-in default for each entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;

using LansaRel.Core;
using LansaRel.Explorer;
using LansaRel.Rdf;
using LansaRel.ComDlg32;
using LansaRel.Win32;
using ComCtl = LansaRel.Win32.ComCtl.API;
using Microsoft.Win32;

namespace LansaRel.Acrobat
{
    #region adobe interface

    /// <summary>
    /// COM clients bind to this interface ID, and the DispIds give each member a fixed dispatch
    /// number for late-bound calls, so changing either breaks existing callers.
    /// </summary>
    [Guid("40D05052-3372-4eb1-A267-9756EBBBEBCE")]
    public interface IAcrobat
    {
        [DispId(1)]
        bool IsInLansaRel(string path);
        [DispId(2)]
        bool IsOpenVersion(string path);
        [DispId(3)]
        string LansaRelOpen();
        [DispId(4)]
        string LansaRelSave(string path, string orginalPath, string metadata);
        [DispId(5)]
        void LansaRelFinalize(string path, bool cancel);
        [DispId(6)]
        void LansaRelClose(string path);
        [DispId(7)]
        void LansaRelCloseAll();
        [DispId(8)]
        void RemoveOdi(String path);
        [DispId(9)]
        void ShowLansaRelHelp(string section);
        [DispId(10)]
        void ShowLansaRelOnWeb();
        [DispId(11)]
        string GetRCText(string className, string fieldName);
        [DispId(12)]
        bool LansaRelFinalizeConfirm(String path);
    }

    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach the class only through IAcrobat, so a public
    /// member that is not declared there cannot be called over COM.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("1D0A8F0B-36E3-4b43-B21F-E4778716F4F6")]
    public class LansaRelAcrobat : IAcrobat
    {
        /// <summary>
        /// LansaRelSave sets this to the file being saved. cmd_OnBeforeSave updates it when it
        /// renames the file, and cmd_OnAfterSave replaces it with the reopened document's local
        /// path, so LansaRelSave returns whatever the callbacks leave here.
        /// </summary>
        private string savedPath = "";

        /// <summary>
        /// Keys are path.GetHashCode() values, not the paths themselves, and values are boxed bools
        /// written by IsInLansaRel.
        /// </summary>
        private Hashtable docPaths = new Hashtable();
        /// <summary>
        /// Filled in step with docPaths, under the same hash-code key.
        /// </summary>
        private Hashtable versionPaths = new Hashtable();
        /// <summary>
        /// Each value is either the OpenDocInfo taken out of Global.OpenDocs or, when nothing was
        /// open for the path, the path string itself. Later code tells the two apart with "as" and
        /// "is OpenDocInfo".
        /// </summary>
        private Hashtable removedOdi = new Hashtable();

        #region IsInLansaRel

        /// <summary>
        /// Checks the open list first, then the MRO registry value. When the value's third field is
        /// not "0", the path counts as a version, otherwise as an open document. For example,
        /// fields {peer, "42", "3", flag} mark a version and {peer, "42", "0", flag} an open
        /// document. Either kind returns true.
        /// </summary>
        public bool IsInLansaRel(string path)
        {
            int key = path.GetHashCode();
            // A cached answer is returned without rechecking, so a path keeps its first result
            // until LansaRelClose removes both entries.
            if (docPaths.Contains(key))
                return (bool)docPaths[key];
            if (versionPaths.Contains(key))
                return (bool)versionPaths[key];

            bool isVersion = false;
            // fromMro is false, so only Global.OpenDocs is searched and no new OpenDocInfo is
            // built.
            bool isOpenDoc = GetLansaRelOdi(path, false) != null;

            if (!isOpenDoc) //GetLansaRelOdiMro
            {
                string[] strs = GetLansaRelOdiMro(path);
                if (strs != null)
                {
                    // A registry value with fewer than three fields is treated as an open
                    // document, not a version.
                    if (strs.Length > 2 && strs[2] != "0")
                        isVersion = true;
                    else
                        isOpenDoc = true;
                }
            }

            // Both tables are written together, so IsOpenVersion and LansaRelClose see one
            // consistent pair for each key.
            docPaths[key] = isOpenDoc;
            versionPaths[key] = isVersion;
            if (isOpenDoc)
                return true;
            return isVersion;
        }

        /// <summary>
        /// This only reads the cache that IsInLansaRel fills. A path never checked there reports
        /// false.
        /// </summary>
        public bool IsOpenVersion(string path)
        {
            int key = path.GetHashCode();
            return versionPaths.Contains(key) && (bool)versionPaths[key];
        }

        #endregion

        #region LansaRelOpen

        /// <summary>
        /// Returns the local path of each opened item followed by '\n'. For example, two opened
        /// files give "a.pdf\nb.pdf\n". Cancelling, selecting nothing, or an exception before the
        /// first item gives an empty string.
        /// </summary>
        public string LansaRelOpen()
        {
            string paths = string.Empty;
            ProgressDialog progress = null;

            try
            {
                string[] filters = { RC.Labels.PDFFilter, RC.Labels.AllFilter };

                LansaRel.ComDlg32.OpenDocumentDialog dialog = new OpenDocumentDialog();
                dialog.Title = RC.Labels.Open;
                dialog.Filters = filters;
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.MultiSelect = true;

                // A zero first item pidl is treated as nothing selected, even when the dialog
                // returned OK.
                if (dialog.ShowDialog() == DialogResult.OK && dialog.SelItemPidls[0] != IntPtr.Zero)
                {
                    PIDLDATA pdoPFolder = PIDLManager.GetPIDLData(
                        PIDLManager.GetLastItem(dialog.FullPidl));
                    // The progress dialog is sized by the number of selected items and titled from
                    // the folder's last pidl item.
                    progress = new ProgressDialog(dialog.SelItemPidls.Length, 3, pdoPFolder.Name,
                        LansaRel.Explorer.RC.MainLayout.Workspace, pdoPFolder.FolderFlag, 1);

                    bool isOpen = true;
                    // The user can stop the loop between items by closing the progress dialog,
                    // which clears IsActive.
                    for (int i = 0; i < dialog.SelItemPidls.Length && progress.IsActive && isOpen != false; i++)
                    {
                        // Each item goes to the context menu alone, as a one-element pidl array.
                        IntPtr[] pidls = { dialog.SelItemPidls[i] };
                        PIDLDATA pdo = PIDLManager.GetPIDLData(dialog.SelItemPidls[i]);
                        // The fully qualified pidl is needed only to get the full path for the
                        // folder root-flag lookup, so it is freed right away.
                        IntPtr pidlFQ = PIDLManager.Concatinate(dialog.FullPidl, dialog.SelItemPidls[i]);
                        string recentPath = PIDLManager.GetFullPath(pidlFQ);
                        PIDLManager.Delete(pidlFQ);


                        string path = FSExplorerOpen(pdo.PeerIdx, pdo.DocId, dialog.FullPidl, pidls, recentPath, progress);

                        // Items that yield an empty path are left out of the result. These are
                        // items that did not open or are held by another process.
                        if (path.Length > 0)
                        {
                            paths += path + '\n';
                        }
                    }
                }
            }
            catch
            {
            }

            // The progress dialog is ended on every path, because the catch above swallows all
            // exceptions.
            if (progress != null)
                progress.End();

            return paths;
        }

        /// <summary>
        /// First looks for the document among those already open. In activity-ID based folders it
        /// matches iDocId as an open activity ID. Elsewhere it matches the document ID plus the
        /// peer's IP. If nothing is open, it invokes the context-menu command with verb 38. That
        /// command returns either an existing file path, which is returned as is, or an open
        /// activity ID, which is looked up in the refreshed open list.
        /// </summary>
        private string FSExplorerOpen(int iPeerIdx, int iDocId,
            IntPtr pidlFQ, IntPtr[] pidls, string recentPath, ProgressDialog prgs)
        {
            string path = string.Empty;

            #region Find OpenDocInfo

            // The root flag of the item's own full path decides which of the two matching rules
            // applies.
            bool bActIDBased = FolderFlag.IsActivityIDBased(
                FoldersInfo.GetFolderRootFlag(recentPath));
            string sPeerIP = null;
            if (!bActIDBased)
            {
                try
                {
                    // If the peer cannot be resolved from its index, the item is skipped with an
                    // empty path.
                    sPeerIP = LansaRel.Explorer.EPeers.GetPeer(iPeerIdx).Peer.IP;
                }
                catch
                {
                    return string.Empty;
                }
            }

            OpenDocInfo odi = bActIDBased ? GetLansaRelOdi(iDocId) : GetLansaRelOdi(iDocId, sPeerIP);
            #endregion

            #region Return existing path or execute explorer command to open document

            if (odi == null)
            {
                string parameters = null;
                // parameters starts as null and is filled through ref by the command. Any result
                // above zero counts as success.
                if (FSInvokeCommand(pidlFQ, pidls, 38, ref parameters, prgs) > 0)
                {
                    if (System.IO.File.Exists(parameters))
                        return parameters;

                    // parameters contains the open activity id
                    odi = GetLansaRelOdi(Convert.ToInt32(parameters));
                    path = odi.LocalPath;
                }
            }
            else if (System.Diagnostics.Process.GetCurrentProcess().Id == odi.ProcessID)
            {
                path = odi.LocalPath;
            }

            #endregion

            return path;
        }

        /// <summary>
        /// cbSize must hold the marshalled size of the struct before the call. parameters goes in
        /// and is copied back from the struct afterwards, so the caller sees whatever the command
        /// wrote.
        /// </summary>
        private static uint FSInvokeCommand(IntPtr pidlFQ, IntPtr[] pidls, int verb,
            ref string parameters, ProgressDialog prgs)
        {
            LansaRel.Win32.Shell.CMINVOKECOMMANDINFO coi = new LansaRel.Win32.Shell.CMINVOKECOMMANDINFO();
            coi.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(coi);
            coi.verb = verb;
            coi.parameters = parameters;

            // The source folder is built from the fully qualified pidl and its last item, and the
            // menu is built over the given child pidls.
            LansaRel.Explorer.ShellFolder fromFolder = new LansaRel.Explorer.ShellFolder(
                pidlFQ, PIDLManager.GetLastItem(pidlFQ));

            LansaRel.Explorer.ContextMenu cm = new LansaRel.Explorer.ContextMenu(fromFolder, pidls, 1);
            // Passing the progress dialog lets the invoked command report into the dialog
            // LansaRelOpen created.
            cm.extPrgs = prgs;

            uint res = cm.InvokeCommand(ref coi);
            parameters = coi.parameters;

            return res;
        }

        #endregion

        #region GetOpenDocInfo

        /// <summary>
        /// Matches Global.OpenDocs by exact LocalPath. With fromMro set, it builds a new
        /// OpenDocInfo from the MRO fields instead: peer IP, document or activity ID, and root
        /// flag. This new entry is not added to Global.OpenDocs, so the caller decides what to do
        /// with it.
        /// </summary>
        private OpenDocInfo GetLansaRelOdi(string path, bool fromMro)
        {
            foreach (OpenDocInfo odi in Global.OpenDocs)
            {
                if (odi.LocalPath == path)
                    return odi;
            }

            if (fromMro)
            {
                EPeer peer = null; // from mro
                string[] odiMro = GetLansaRelOdiMro(path);
                if (odiMro != null)
                {
                    string sPeerIP = odiMro[0];
                    int iDocId = Convert.ToInt32(odiMro[1]);

                    bool bActIDBased = FolderFlag.IsActivityIDBased(
                        FoldersInfo.GetFolderRootFlag(odiMro[3]));

                    // The activity is fetched by the registry ID in both branches and passed to
                    // the new OpenDocInfo, even in the peer-IP branch.
                    Activity act = LansaRel.Core.Peers.LocalPeer.Activities.Get(iDocId);
                    if (bActIDBased)
                    {
                        // A negative DocID on an activity-based entry is resolved through the
                        // matching Receive activity. An ID of 0 means there is none, and null is
                        // returned.
                        if (act.DocID < 0)
                        {
                            act = LansaRel.Core.Peers.LocalPeer.Activities.Get(eAction.Receive, act.DocID);
                            if (act.ID == 0)
                                return null;
                        }

                        // AddPeer returns an index for the activity's source peer name and
                        // receiver ACRID. GetPeer turns that index into the peer object.
                        peer = LansaRel.Explorer.EPeers.GetPeer(
                            LansaRel.Explorer.EPeers.AddPeer(act.SourcePeerName, act.ReciverACRID));

                        iDocId = act.DocID;
                    }
                    else
                    {
                        // Outside activity-ID folders, the peer is found by the IP from the
                        // registry, and the registry ID is used as the document ID.
                        peer = LansaRel.Explorer.EPeers.GetPeer(
                            LansaRel.Explorer.EPeers.GetPeer(sPeerIP));
                    }

                    Document doc = peer.Peer.Documents.Get(iDocId);
                    // Records the current process ID, the value FSExplorerOpen compares when it
                    // decides whether a document is this process's own.
                    OpenDocInfo odi = new OpenDocInfo(doc, act, true,
                        System.Diagnostics.Process.GetCurrentProcess().Id,
                        System.Diagnostics.Process.GetCurrentProcess().ProcessName,
                        true, false, false);

                    return odi;
                }
            }

            return null;
        }

        /// <summary>
        /// An entry matches only when both the open activity's DocID and its source peer IP match,
        /// so the same document ID from two peers gives two separate entries.
        /// </summary>
        private OpenDocInfo GetLansaRelOdi(int docId, string peerIP)
        {
            foreach (OpenDocInfo odi in Global.OpenDocs)
            {
                if (odi.OpenAct.DocID == docId && odi.OpenAct.SourcePeerIP == peerIP)
                    return odi;
            }

            return null;
        }

        /// <summary>
        /// Matches by the open activity's own ID, not by document ID.
        /// </summary>
        private OpenDocInfo GetLansaRelOdi(int openActId)
        {
            foreach (OpenDocInfo odi in Global.OpenDocs)
            {
                if (odi.OpenAct.ID == openActId)
                    return odi;
            }

            return null;
        }

        /// <summary>
        /// Reads the string value named after the full document path. Splitting with a count of 4
        /// keeps any backslashes after the third one in the last field, so "a\b\c\d\e" gives
        /// {"a","b","c","d\e"}. A missing key gives null. A missing value makes Split throw, and
        /// the catch turns that into null.
        /// </summary>
        private string[] GetLansaRelOdiMro(string docPath)
        {
            // returns peerIP, docId, dlVersionsCounter, RootFlag from MRO
            try
            {
                RegistryKey mroKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\TORTEZA\\LansaRel\\MRO");
                if (mroKey != null)
                {
                    string mroValue = (string)mroKey.GetValue(docPath);
                    mroKey.Close();

                    return mroValue.Split(new char[] { '\\' }, 4);
                }
            }
            catch
            {
            }

            return null;
        }

        #endregion

        #region LansaRelSave

        /// <summary>
        /// Each line has the form Name:Value and is split at the first colon only, so values may
        /// contain colons. Lines without a colon are ignored. A line that fails to parse is dropped
        /// by the catch, and the other lines are still kept.
        /// </summary>
        private Rdf.RDF StringToClassification(string classification, int id)
        {
            Rdf.RDF rdf = new Rdf.RDF();

            // stmt list
            foreach (string strStmt in classification.Split('\n'))
            {
                try
                {
                    // parse and set statement
                    string[] stmt = strStmt.Split(new char[] { ':' }, 2);
                    if (stmt.Length == 2)
                    {
                        string value = stmt[1];
                        if (string.Compare(stmt[0], "CreationDate") == 0 ||
                            string.Compare(stmt[0], "ModDate") == 0)
                        {
                            // Date values skip their first two characters and read fixed
                            // positions: year from 2–5, month 6–7, day 8–9, hour 10–11, minute
                            // 12–13, second 14–15. The DateTime has unspecified kind, so
                            // ToFileTime treats it as local time. The stored value is the
                            // file-time number as text.
                            value = new DateTime(
                                Convert.ToInt32(value.Substring(2, 4)),
                                Convert.ToInt32(value.Substring(6, 2)),
                                Convert.ToInt32(value.Substring(8, 2)),
                                Convert.ToInt32(value.Substring(10, 2)),
                                Convert.ToInt32(value.Substring(12, 2)),
                                Convert.ToInt32(value.Substring(14, 2))).ToFileTime().ToString();
                        }

                        // Each statement is stored under the given document ID, with the name
                        // added to a fixed schema prefix.
                        rdf.SetStatement(id, "http://www.lansarel.example/schemas/CurrentFile#" +
                            stmt[0], value);
                    }
                }
                catch
                {
                }
            }

            return rdf;
        }

        /// <summary>
        /// Returns "" when Save returns "", otherwise savedPath as the callbacks left it. If an
        /// exception is thrown, savedPath is returned as it stood at that point.
        /// </summary>
        public string LansaRelSave(string path, string orginalPath, string classification)
        {
            try
            {
                string name = System.IO.Path.GetFileName(path);
                string[] filters = { RC.Labels.PDFFilter };

                Command cmd = new Command();
                cmd.OnBeforeSave += new Command.BeforeSave(cmd_OnBeforeSave);
                cmd.OnAfterSave += new Command.AfterSave(cmd_OnAfterSave);
                cmd.Title = RC.Labels.SaveAs;
                cmd.Name = name;
                cmd.Filters = filters;

                // This must be set before Save, because cmd_OnBeforeSave renames the file starting
                // from this path.
                savedPath = path;

                // fromMro is true, so a document that is no longer in the open list can still
                // supply its metadata through the registry.
                OpenDocInfo odi = GetLansaRelOdi(orginalPath, true);
                Rdf.RDF rdf = new Rdf.RDF();
                if (odi != null)
                {
                    // The document's existing metadata is merged under ID -1, and the
                    // classification follows under the document's own ID.
                    rdf.Merge(-1, (Rdf.RDF)odi.Doc.Metadata);
                }
                // With no document found, the classification statements are stored under ID 0.
                int id = odi == null ? 0 : odi.Doc.ID;

                if (classification != null && classification.Length > 0)
                    rdf.Merge(id, StringToClassification(classification, id));

                cmd.Classification = rdf;
                if (cmd.Save() == "")
                    return "";
                else
                    return savedPath;
            }
            catch
            {
            }

            return savedPath;
        }

        /// <summary>
        /// Returns null when the user cancels the prompt. If the chosen name differs from the
        /// current file name, ignoring case, the file is moved within its folder and savedPath is
        /// updated in the same expression. For example, C:\t\a.pdf saved as b.pdf becomes
        /// C:\t\b.pdf, and that path is returned.
        /// </summary>
        private string cmd_OnBeforeSave(object sender, int index, string name, int filterIndex)
        {
            if (MessageBox.Show(
                string.Format(RC.Messages.SaveAsClosePrompt, name), LansaRel.Explorer.RC.MainLayout.LansaRel,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
            {
                return null;
            }

            if (string.Compare(System.IO.Path.GetFileName(savedPath), name, true) != 0)
                System.IO.File.Move(savedPath, savedPath = System.IO.Path.GetDirectoryName(savedPath) + "\\" + name);
            return savedPath;
        }

        /// <summary>
        /// Does nothing when the save was cancelled or the target is a directory. Otherwise it
        /// opens, checks out and registers each saved document ID, so savedPath ends as the local
        /// path of the last ID. Errors are swallowed, so documents added before a failure stay in
        /// Global.OpenDocs.
        /// </summary>
        private void cmd_OnAfterSave(object sender, Command.SaveEventArgs e)
        {
            try
            {
                if (!e.Cancel && !System.IO.Directory.Exists(e.File))
                {
                    foreach (int id in e.DocIds)
                    {
                        OpenDocInfo odi = CreateOdi(id, e.Peer);
                        savedPath = odi.LocalPath;
                        Global.OpenDocs.Add(odi);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Open returns the ID of the open activity, which is then read back from the local peer.
        /// CheckOut follows Open, and the entry is marked with the current process.
        /// </summary>
        private OpenDocInfo CreateOdi(int docId, Peer peer)
        {
            Document doc = peer.Documents.Get(docId);
            int iActId = doc.Open();
            doc.CheckOut();

            Activity act = LansaRel.Core.Peers.LocalPeer.Activities.Get(iActId);

            OpenDocInfo odi = new OpenDocInfo(doc, act, true,
                System.Diagnostics.Process.GetCurrentProcess().Id,
                System.Diagnostics.Process.GetCurrentProcess().ProcessName,
                true, false, false);

            return odi;
        }

        #endregion

        #region LansaRelFinalize

        /// <summary>
        /// Takes the path's entry out of Global.OpenDocs and parks it in removedOdi. When nothing
        /// is open for the path, it parks the path string instead, which later sends
        /// LansaRelFinalize down its registry retry route. Hashtable.Add throws on an existing key
        /// and the catch hides this, so a second call before the key is cleared changes nothing.
        /// </summary>
        public void RemoveOdi(String path)
        {
            int key = path.GetHashCode();

            try
            {
                OpenDocInfo odi = GetLansaRelOdi(path, false);
                if (odi == null)
                {
                    removedOdi.Add(key, path);
                }
                else
                {
                    removedOdi.Add(key, odi);
                    Global.OpenDocs.Remove(odi);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// These hold one finalize operation at a time. A new LansaRelFinalizeConfirm replaces what
        /// an earlier one left.
        /// </summary>
        private FinalizeDocumentDialog fdd;
        private FinalizeReportDialog frd;
        private Document fdoc;

        /// <summary>
        /// Shows the finalize dialog for the document set aside by RemoveOdi, or for one found
        /// through the MRO. It returns true only when the dialog is confirmed. Otherwise the entry
        /// is put back and the key cleared. On true the entry stays for LansaRelFinalize.
        /// </summary>
        public bool LansaRelFinalizeConfirm(String path)
        {
            int key = path.GetHashCode();

            try
            {
                fdd = new FinalizeDocumentDialog();
                // "as" gives null both when there is no entry and when a path string was parked.
                // Both cases take the registry route below.
                OpenDocInfo odi = removedOdi[key] as OpenDocInfo;
                fdoc = null;

                if (odi != null)
                {
                    // A parked entry without a loaded document gets it again from the peer named
                    // by its open activity.
                    if (odi.Doc == null)
                    {
                        int peerId = LansaRel.Explorer.EPeers.AddPeer(
                            odi.OpenAct.SourcePeerName, odi.OpenAct.ReciverACRID);
                        Peer peer = LansaRel.Explorer.EPeers.GetPeer(peerId).Peer;
                        odi.Doc = peer.Documents.Get(odi.OpenAct.DocID);
                    }

                    // A positive ID is a document that can be finalized directly. Otherwise the
                    // matching Receive activity gives the real document, and a missing one means
                    // the document is read-only.
                    if (odi.Doc.ID > 0)
                    {
                        fdoc = odi.Doc;
                    }
                    else
                    {
                        Activity act = LansaRel.Core.Peers.LocalPeer.Activities.Get(
                            eAction.Receive, odi.Doc.ID);

                        if (act.ID == 0)
                            throw new Exception(RC.Messages.DocumentIsReadOnly);

                        EPeer peer = LansaRel.Explorer.EPeers.GetPeer(
                            LansaRel.Explorer.EPeers.AddPeer(act.SourcePeerName, act.ReciverACRID));
                        fdoc = peer.Peer.Documents.Get(act.DocID);
                    }
                }
                else
                {
                    // If the registry lookup also finds nothing, odi is null and reading Doc
                    // throws, which ends up in the error message below.
                    odi = GetLansaRelOdi(path, true);
                    fdoc = odi.Doc;
                }

                // Only an OK result leaves the parked entry in place for LansaRelFinalize.
                if (fdd.ShowDialog(fdoc, false, true, false) == DialogResult.OK)
                    return true;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(
                    string.Format(RC.Messages.CanNotFinalize, System.IO.Path.GetFileName(path))
                        + "\r\n\n" + e.Message,
                    LansaRel.Explorer.RC.MainLayout.LansaRel,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            // put them back so that LansaRelClose can be called
            if (removedOdi.Contains(key) && removedOdi[key] is OpenDocInfo)
                Global.OpenDocs.Add(removedOdi[key]);
            // Clearing the key lets a later RemoveOdi for the same path succeed with Add.
            removedOdi.Remove(key);

            return false;
        }

        /// <summary>
        /// Relies on fdd and fdoc left behind by LansaRelFinalizeConfirm for the same path. The
        /// key is removed from removedOdi whatever happens.
        /// </summary>
        public void LansaRelFinalize(String path, bool cancel)
        {
            int key = path.GetHashCode();

            if (!cancel)
            {
                // The report dialog is owned by whichever window is active, wrapped so WinForms
                // can use it as an owner.
                IntPtr hwnd = LansaRel.Win32.User.API.GetActiveWindow();
                frd = new FinalizeReportDialog(new Win32Window(hwnd), false);
                frd.Inc(FinalizeReportDialog.Status.Success);

                try
                {
                    OpenDocInfo odi = removedOdi[key] as OpenDocInfo;
                    if (odi != null)
                    {
                        // The document is returned under its open activity before finalizing.
                        // Finalize uses the expiry date, minor-version choice and comment gathered
                        // by fdd.
                        fdoc.Return(odi.OpenAct.ID, false);
                        fdoc.Finalize(fdd.ExpiryDate, fdd.DeleteMinors, fdd.Comment);
                        frd.Inc(FinalizeReportDialog.Status.Success);
                    }
                    else
                    {
                        // Retries every 3 seconds, waiting before the first try, until the
                        // registry lookup and Finalize succeed. An AlreadyDoneException ends the
                        // loop with a message. Any other error ends it when the report dialog has
                        // been closed or the user picks Cancel.
                        while (true)
                        {
                            try
                            {
                                System.Threading.Thread.Sleep(3000);

                                // Each try rebuilds the document from the registry value, so a
                                // value that appears during the wait is picked up.
                                fdoc = GetLansaRelOdi(path, true).Doc;
                                fdoc.Finalize(fdd.ExpiryDate, fdd.DeleteMinors, fdd.Comment);
                                frd.Inc(FinalizeReportDialog.Status.Success);
                                break;
                            }
                            catch (AlreadyDoneException e)
                            {
                                MessageBox.Show(
                                    frd,
                                    string.Format(RC.Messages.CanNotFinalize,
                                    System.IO.Path.GetFileName(path)) + "\r\n\n" + e.Message,
                                    LansaRel.Explorer.RC.MainLayout.LansaRel,
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                break;
                            }
                            catch (Exception e)
                            {
                                if (!frd.IsActive)
                                    break;

                                if (MessageBox.Show(
                                    frd,
                                    string.Format(RC.Messages.CanNotFinalize,
                                        System.IO.Path.GetFileName(path)) + "\r\n\n" + e.Message,
                                        LansaRel.Explorer.RC.MainLayout.LansaRel,
                                        MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation)
                                            == DialogResult.Cancel)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(
                        frd,
                        string.Format(RC.Messages.CanNotFinalize, System.IO.Path.GetFileName(path))
                            + "\r\n\n" + e.Message,
                        LansaRel.Explorer.RC.MainLayout.LansaRel,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }

                // Reached after both routes, including after errors that were reported.
                frd.End();
            }
            else // put odi back so that return document can be called
            {
                // The path-string case is never put back into Global.OpenDocs, because it was
                // never taken out.
                if (removedOdi.Contains(key) && removedOdi[key] is OpenDocInfo)
                    Global.OpenDocs.Add(removedOdi[key]);
            }

            // The key is cleared whether the user finalized or cancelled.
            removedOdi.Remove(key);
        }

        #endregion

        #region LansaRelClose

        /// <summary>
        /// Only clears the cached answers, so the next IsInLansaRel recomputes them.
        /// Global.OpenDocs and removedOdi are left unchanged.
        /// </summary>
        public void LansaRelClose(String path)
        {
            int key = path.GetHashCode();

            if (docPaths.ContainsKey(key))
                docPaths.Remove(key);

            if (versionPaths.ContainsKey(key))
                versionPaths.Remove(key);
        }

        public void LansaRelCloseAll()
        {
            try
            {
                // Waits in 500 ms steps while documents are still open. Each check finds
                // checked-out documents and raises the limit by one per document. The loop ends
                // once the count reaches the limit or 120, so the wait lasts at most about 60
                // seconds of polling.
                for (int endWait = 60, waitingCount = 0; waitingCount < endWait && waitingCount < 120; ++waitingCount)
                {
                    // Returns as soon as no documents are open. With none checked out, the loop
                    // stops after 60 passes, about 30 seconds. With two checked out, the limit
                    // grows by two per pass, so only the cap of 120 passes stops it.
                    if (Global.OpenDocs.Count == 0)
                        return;

                    foreach (OpenDocInfo odi in Global.OpenDocs)
                    {
                        if (odi.Status == OpenDocInfo.OpenDocStatus.CheckedOut)
                            ++endWait;
                    }

                    System.Threading.Thread.Sleep(500);
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Rest

        /// <summary>
        /// Opens the compiled help file at the given section path. No owner window is given.
        /// </summary>
        public void ShowLansaRelHelp(string section)
        {
            ComCtl.HtmlHelp(IntPtr.Zero,
                LansaRel.Core.Environment.Path.Help + @"LansaRel.chm::/" + section, 0, 0);
        }

        /// <summary>
        /// Starts the fixed web address through the shell, which hands it to the default handler.
        /// </summary>
        public void ShowLansaRelOnWeb()
        {
            System.Diagnostics.Process.Start(@"http://www.docsuite.example");
        }

        #endregion

        /// <summary>
        /// Finds a public nested class of RC by name and reads its public property by name. For
        /// example, ("Labels", "Open") returns RC.Labels.Open. The properties are static, so the
        /// created instance is ignored by GetValue. Unknown names, or a non-string property such as
        /// Settings.LogEnabled, throw, and the method returns "".
        /// </summary>
        public string GetRCText(string className, string fieldName)
        {
            try
            {
                Assembly dll = Assembly.GetExecutingAssembly();

                Type rcType = dll.GetType("LansaRel.Acrobat.RC");
                Type nestedType = rcType.GetNestedType(className);
                object classObject =
                    dll.CreateInstance(nestedType.FullName);

                PropertyInfo proInfo = nestedType.GetProperty(fieldName);

                return (string)proInfo.GetValue(classObject, null);
            }
            catch
            {
            }

            return "";
        }
    }

    #endregion

    #region Win32Window

    /// <summary>
    /// Lets a raw window handle serve as the owner for WinForms dialogs. The handle is stored as
    /// given and not checked.
    /// </summary>
    class Win32Window : IWin32Window
    {
        private IntPtr hwnd = IntPtr.Zero;

        public Win32Window(IntPtr hwnd)
        {
            this.hwnd = hwnd;
        }

        public IntPtr Handle
        {
            get
            {
                return hwnd;
            }
        }
    }

    #endregion

    #region RC

    /// <summary>
    /// The static constructor loads the XML file once. With XmlResolver set to null, external
    /// resources referenced by the file are not fetched. If loading fails, or an element is
    /// missing, the node stays null. Each getter then catches the resulting exception and returns
    /// its built-in default.
    /// </summary>
    public class RC
    {
        private static System.Xml.XmlNode settings;
        private static System.Xml.XmlNode contextMenu;
        private static System.Xml.XmlNode messages;
        private static System.Xml.XmlNode labels;

        static RC()
        {
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                doc.Load(LansaRel.Core.Environment.Path.Config + "LansaRel.Acrobat.xml");
                System.Xml.XmlNode root = doc["Root"];

                settings = root["Settings"];
                contextMenu = root["ContextMenu"];
                messages = root["Messages"];
                labels = root["Labels"];
            }
            catch
            {
            }
        }

        /// <summary>
        /// True only when the element's text is "true", ignoring case. Any other text, or no
        /// element, gives false.
        /// </summary>
        public class Settings
        {
            public static bool LogEnabled
            {
                get
                {
                    try
                    {
                        return string.Compare(settings["LogEnabled"].InnerText, "true", true) == 0;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Menu texts use '&amp;' to mark the access key, as Windows menus do. Configured text
        /// should keep that marker to keep the shortcut.
        /// </summary>
        public class ContextMenu
        {
            public static string Open
            {
                get
                {
                    try
                    {
                        return contextMenu["Open"].InnerText;
                    }
                    catch
                    {
                        return "&Open...";
                    }
                }
            }

            public static string Save
            {
                get
                {
                    try
                    {
                        return contextMenu["Save"].InnerText;
                    }
                    catch
                    {
                        return "&Save";
                    }
                }
            }

            public static string SaveAS
            {
                get
                {
                    try
                    {
                        return contextMenu["SaveAS"].InnerText;
                    }
                    catch
                    {
                        return "Save &As...";
                    }
                }
            }

            public static string Close
            {
                get
                {
                    try
                    {
                        return contextMenu["Close"].InnerText;
                    }
                    catch
                    {
                        return "&Close and Return";
                    }
                }
            }

            public static string Finalize
            {
                get
                {
                    try
                    {
                        return contextMenu["Finalize"].InnerText;
                    }
                    catch
                    {
                        return "&Finalize";
                    }
                }
            }

            public static string HelpTopics
            {
                get
                {
                    try
                    {
                        return contextMenu["HelpTopics"].InnerText;
                    }
                    catch
                    {
                        return "&Help Topics";
                    }
                }
            }

            public static string OnWeb
            {
                get
                {
                    try
                    {
                        return contextMenu["OnWeb"].InnerText;
                    }
                    catch
                    {
                        return "LansaRel on the &Web";
                    }
                }
            }

            public static string LansaRel
            {
                get
                {
                    try
                    {
                        return contextMenu["LansaRel"].InnerText;
                    }
                    catch
                    {
                        return "FileS&phere";
                    }
                }
            }
        }

        /// <summary>
        /// Filters use the "description|pattern" form that the file dialogs take.
        /// </summary>
        public class Labels
        {
            public static string LansaRel
            {
                get
                {
                    try
                    {
                        return labels["LansaRel"].InnerText;
                    }
                    catch
                    {
                        return "LansaRel";
                    }
                }
            }

            public static string Open
            {
                get
                {
                    try
                    {
                        return labels["Open"].InnerText;
                    }
                    catch
                    {
                        return "Open";
                    }
                }
            }

            public static string Save
            {
                get
                {
                    try
                    {
                        return labels["Save"].InnerText;
                    }
                    catch
                    {
                        return "Save";
                    }
                }
            }

            public static string Finalize
            {
                get
                {
                    try
                    {
                        return labels["Finalize"].InnerText;
                    }
                    catch
                    {
                        return "Finalize";
                    }
                }
            }

            public static string SaveAs
            {
                get
                {
                    try
                    {
                        return labels["SaveAs"].InnerText;
                    }
                    catch
                    {
                        return "Save As";
                    }
                }
            }

            public static string PDFFilter
            {
                get
                {
                    try
                    {
                        return labels["PDFFilter"].InnerText;
                    }
                    catch
                    {
                        return "Adobe PDF Files|*.pdf";
                    }
                }
            }

            public static string AllFilter
            {
                get
                {
                    try
                    {
                        return labels["AllFilter"].InnerText;
                    }
                    catch
                    {
                        return "All Files|*.*";
                    }
                }
            }
        }

        /// <summary>
        /// CanNotFinalize and SaveAsClosePrompt go through string.Format with the file name as {0}.
        /// Configured text with stray braces would make that call throw.
        /// </summary>
        public class Messages
        {
            public static string FinalizeClosePrompt
            {
                get
                {
                    try
                    {
                        return messages["FinalizeClosePrompt"].InnerText;
                    }
                    catch
                    {
                        return "This document will be closed before it can be finalized. Do you wish to continue?";
                    }
                }
            }

            public static string SaveAsClosePrompt
            {
                get
                {
                    try
                    {
                        return messages["SaveAsClosePrompt"].InnerText;
                    }
                    catch
                    {
                        return "In order to save '{0}', LansaRel will now close and re-open this document.";
                    }
                }
            }

            public static string CanNotFinalize
            {
                get
                {
                    try
                    {
                        return messages["CanNotFinalize"].InnerText;
                    }
                    catch
                    {
                        return "Cannot finalize '{0}'.";
                    }
                }
            }

            public static string DocumentIsReadOnly
            {
                get
                {
                    try
                    {
                        return messages["DocumentIsReadOnly"].InnerText;
                    }
                    catch
                    {
                        return "Document is read-only.";
                    }
                }
            }
        }
    }

    #endregion
}
