/*
 * Lists address-book e-mail addresses as actor IDs and sends documents or files to an address as
 * MAPI attachments on a background thread. Enum fills the static emaileMap, which GetName reads
 * later, so names resolve only after Enum has run. Sending stages copies or packages in a fresh
 * temp folder, records the collaboration when MAPI reports success, and then deletes the folder.
 */
using System;
using System.IO;
using System.Collections;
using System.Threading;

using CyvoNo;

namespace LansaRel.Core
{
    internal class ActorMail
    {
        /// <summary>
        /// Maps addresses to display names. It is replaced on every Enum call and stays null until
        /// the first one.
        /// </summary>
        static Hashtable emaileMap;

        internal static Enumerator Enum()
        {
            Enumerator aMails = new Enumerator();
            emaileMap = new Hashtable();

            Wab wab = new Wab();
            try
            {
                // A failure is only logged, and whatever emaileMap holds is still listed.
                wab.GetContactList(emaileMap);
            }
            catch(Exception ex)
            {
                Log.MakeLog(ex);
            }

            foreach(string mailAddr in emaileMap.Keys)
            {
                aMails.Add((int)eActorType.Mail + "|" + mailAddr);
            }
            return aMails;
        }

        /// <summary>
        /// Returns the mapped display name for the lower-cased address, the address itself when it
        /// is not mapped, or the generic recipient text for an empty or null ID or any error,
        /// including a null map.
        /// </summary>
        internal static string GetName(string globalID)
        {
            try
            {
                if (globalID == "" || globalID == null)
                    return RC.Messages.MailRecipient;

                return emaileMap.Contains(globalID.ToLower()) ? emaileMap[globalID.ToLower()].ToString()
                    : globalID;
            }
            catch { return RC.Messages.MailRecipient; }
        }

        /// <summary>
        /// Returns at once. Sending continues on the thread that SendMail starts.
        /// </summary>
        internal static void SendDocument(Actor actor, System.Collections.ArrayList documents, string comment, bool checkout, bool package)
        {
            new SendMail(actor, documents, comment, checkout, package);
        }

        private class SendMail
        {
            Actor actor;
            ArrayList documents;
            string comment;
            bool checkout;
            bool package;

            public SendMail(Actor actor, ArrayList documents, string comment, bool checkout, bool package)
            {
                this.actor = actor;
                this.documents = documents;
                // An empty or null comment is replaced by the subject text.
                this.comment = comment != null && comment.Length > 0 ? comment : RC.Messages.MailRecipientSubject;
                this.checkout = checkout;
                this.package = package;

                // The constructor starts the send, so creating the object is all a caller needs to
                // do.
                Thread thr = new Thread(new ThreadStart(Send));
                // Set before the thread starts: Mono refuses it on a running thread.
                thr.SetApartmentState(ApartmentState.Unknown);
                thr.Start();
            }

            /// <summary>
            /// Attaches every Document (staged under folder\&lt;ID&gt;\&lt;Name&gt;) and every
            /// existing file or directory path given as a string, then sends a single mail to the
            /// actor.
            /// </summary>
            private void Send()
            {
                //work folder
                string folder = Path.GetTempPath() + System.Guid.NewGuid() + @"\";

                string path;
                string filelist = "";

                LansaRel.Win32.Mapi.Helper MapiSession = new LansaRel.Win32.Mapi.Helper();
                Document doc;
                foreach (object o in documents)
                {
                    if (o is Document)
                    {
                        doc = (o as Document);
                        // Each document gets its own subfolder under the GUID folder, so documents
                        // with the same name don't overwrite each other.
                        path = folder + doc.ID;
                        
                        Directory.CreateDirectory(path);
                        
                        path = path + @"\" + doc.Name;

                        if(checkout)
                            doc.CheckOut();

                        if (package)
                        {
                            path = path + ".fsdx";
                            Packager.Package(doc, path, comment);
                        }
                        else
                        {
                            doc.GetVersion().File.CopyTo(path);
                        }

                        MapiSession.Attach(path);

                        filelist += Path.GetFileName(path) + "\r\n";
                    }
                    else if (o is string)
                    {
                        // A directory contributes its top-level files only. Paths that don't exist
                        // are ignored.
                        path = o as string;

                        if (Directory.Exists(path))
                        {
                            folder = path;
                            
                            string[] files = Directory.GetFiles(folder);
                            foreach(string file in files)
                            {
                                MapiSession.Attach(file);
                                filelist += Path.GetFileName(file) + "\r\n";
                            }
                        }
                        else if (System.IO.File.Exists(path))
                        {
                            MapiSession.Attach(path);
                            filelist += Path.GetFileName(path) + "\r\n";
                        }
                    }
                }
                
                // The placeholder recipient name is replaced by a single space, while the address
                // comes from GlobalID.
                MapiSession.AddRecip(actor.Name == RC.Messages.MailRecipient ? " " : actor.Name,actor.GlobalID, false);

                    // send mail
                    string strComment = filelist.Trim().Replace("\r\n",", ");

                    // The subject lists the file names joined by ", ", so "a.txt\r\nb.fsdx\r\n"
                    // becomes "a.txt, b.fsdx". The collaboration is recorded only when Send
                    // returns true.
                    if (MapiSession.Send(String.Format(RC.Messages.MailRecipientSubject, strComment),
                            String.Format(RC.Messages.MailRecipientBody, comment, filelist)))
                        Activities.CollaborationAdd(actor, documents, comment);

                    try
                    {
                        // Cleanup errors are ignored, so a failed delete doesn't end the thread
                        // with an exception.
                        Directory.Delete(folder, true);
                    }
                    catch
                    {
                    }
            }
        }
    }
}
