/*
 * Dispatches the program's work by its first command-line argument, compared without regard to
 * case: run Windows Installer, unpack a file into the local peer and log it, start a single
 * background notifier, save documents, release or list seats, or otherwise open an Explorer window
 * on a fixed shell namespace. Every branch runs inside one try block, so any exception, including
 * one from reading a missing second argument, is shown in an error message box instead of ending
 * the process. Application.Exit is called after whichever branch ran.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;
using Microsoft.Win32;
using System.Threading;
using LansaRel.Win32;
using LansaRel;
using LansaRel.Core;
using LansaRel.Explorer;
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;
using System.Runtime.ConstrainedExecution;
using System.Net.Sockets;
using Environment = System.Environment;

namespace LansaRel
{
    class LansaRelApp
    {
        /// <summary>
        /// Held in a static field so the named mutex stays referenced for as long as the background
        /// message loop runs.
        /// </summary>
        static System.Threading.Mutex mutex;
        public LansaRelApp() { }

        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // With no arguments the option is the empty string, which matches no case and
                // falls to the default Explorer launch, as does any unrecognised word.
                string option = args.Length > 0 ? args[0].ToString().ToUpper() : "";
                switch (option)
                {
                    case "U":
                        // The second argument is passed unchanged as the Windows Installer command
                        // line; an empty string starts nothing.
                        if (args[1].Length > 0) System.Diagnostics.Process.Start("MsiExec.exe", args[1]);
                        break;
                    case "O":
                        // The file is unpacked only after the user answers Yes.
                        if (args[1].Length > 0 && DialogResult.Yes == MessageBox.Show(RC.Messages.FileAddToFSConfirm, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                        {
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                            // The unpack result message is kept and stored as the activity's
                            // comment below.
                            Document document = Packager.UnPackage(Peers.LocalPeer, args[1].ToString(), true, out string resultMessage);
                            // The activity records the local peer as both actor and receiver,
                            // while the source peer comes from the unpacked document's own peer.
                            Activity activity = new Activity(Peers.LocalPeer);
                            activity.Action = eAction.Add;
                            activity.PeerName = Environment.MachineName;
                            activity.ActorIP = Peers.LocalPeer.IP;
                            activity.ActorID = Peers.LocalPeer.Actor.ID;
                            activity.ActorName = Peers.LocalPeer.Actor.FullName;
                            activity.ActTime = DateTime.Now;
                            activity.Comment = resultMessage;
                            activity.DeAction = eAction.ENull;
                            activity.DeActTime = DateTime.Now;
                            activity.DIDTemp = document.ID;
                            activity.ID = 0;
                            activity.IsActive = true;
                            activity.ReciverACRID = Peers.LocalPeer.Actor.ID;
                            activity.ReciverActorName = Peers.LocalPeer.Actor.Name;
                            activity.ReciverPeerIP = Peers.LocalPeer.IP;
                            activity.ReciverPeerName = Environment.MachineName;
                            activity.CollaborationID = null;
                            activity.DocID = document.ID;
                            activity.DocName = document.Name;
                            activity.DocSize = document.Size;
                            activity.DocVersion = document.LastVersion;
                            activity.SourcePeerIP = document.Peer.IP;
                            activity.SourcePeerName = document.Peer.Name;
                            // The filled activity is added to the local peer's collaboration
                            // activities before the user is told the file was added.
                            Peers.LocalPeer.Activities.CollaborationAdd(activity);
                            MessageBox.Show(string.Format(RC.Messages.FileAddedToFS, document.Name), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        break;
                    case "BACKGROUND":
                        // Asking for initial ownership of an existing named mutex does not grant
                        // it, so in a second process the zero-timeout wait below returns false at
                        // once.
                        mutex = new System.Threading.Mutex(true, "SINGLELANSARELNOTIFIER");
                        if (mutex.WaitOne(0, false))
                        {
                            NotifierManagerForm notifierManagerForm = new NotifierManagerForm();
                            // CreateControl creates the form's handle without showing it, so the
                            // form can handle messages once the loop below starts.
                            notifierManagerForm.CreateControl();
                            // Runs a message loop with no main form, which lasts until something
                            // calls Application.Exit or ExitThread.
                            Application.Run();
                        }
                        else
                        {
                            // Another process already holds the mutex, so this one releases its
                            // handle and exits without starting a notifier.
                            mutex.Close();
                        }
                        break;
                    case "ADD":
                        Command.SaveDocuments(args[1]);
                        break;
                    case "SEAT":
                        if (args.Length == 3)
                        {
                            {
                                string key;
                                // The /DELETE switch may come either before or after the key, and
                                // the other argument is taken as the key: "SEAT /DELETE K1" and
                                // "SEAT K1 /DELETE" both give key "K1".
                                if (args[1].ToUpper() == "/DELETE")
                                    key = args[2];
                                else if (args[2].ToUpper() == "/DELETE")
                                    key = args[1];
                                else
                                    key = null;

                                if (key != null)
                                {
                                    bool result = Edition.RemoveKey(key);
                                    if (result)
                                        MessageBox.Show(RC.Messages.ReleaseKey, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    else
                                        MessageBox.Show(RC.Messages.NoKeyReleased, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                                else
                                {
                                    // When neither argument is /DELETE, no removal is attempted
                                    // and the same message as a failed removal is shown.
                                    MessageBox.Show(RC.Messages.NoKeyReleased, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                        }
                        else if (args.Length == 1)
                        {
                            ArrayList list = Edition.GetBusySeatList();
                            string message = "";
                            if (list != null && list.Count > 0)
                            {
                                // The header word is made plural from the count: two busy names
                                // give "Computers:" followed by each name on its own line.
                                message = string.Format("Computer{0}:                                      \r\n", list.Count > 1 ? "s" : "");
                                foreach (string name in list) message += name + "\r\n";
                            }
                            else
                                message = RC.Messages.NoBusySeat;

                            MessageBox.Show(message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }

                        break;
                    default:
                        // Major version 6 starts Explorer on the namespace directly, while every
                        // other version adds /root so that namespace becomes the root of the
                        // window.
                        if (Environment.OSVersion.Version.Major == 6)
                        {
                            System.Diagnostics.Process.Start("explorer.exe", "/e,::{12345678-1A4B-43AC-92C8-571410996B40}");
                        }
                        else
                        {
                            System.Diagnostics.Process.Start("explorer.exe", "/e,/root,::{12345678-1A4B-43AC-92C8-571410996B40}");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Runs after every branch and after any caught exception.
            Application.Exit();
        }
    } //Class
}//Namespace
