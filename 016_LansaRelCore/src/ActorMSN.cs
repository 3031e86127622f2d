/*
 * Works with Messenger contacts through two COM libraries: MessengerUA automation when
 * Environment.IsWinXP is true, and MessengerAPI otherwise. Enum lists online contacts as "<MSN
 * type>|signin name", GetName finds a contact's friendly name, and SendDocument places documents
 * under the user's My Documents folder before sending each file to the actor's sign-in name. Enum
 * and GetName return nothing from contacts while the local status is offline.
 */
using System;
using System.IO;
using MessengerAPI;
using MessengerUA;

namespace LansaRel.Core
{
    internal class ActorMSN
    {
        /// <summary>
        /// Both COM objects are created on every call, even though only one of them is used,
        /// depending on the platform check.
        /// </summary>
        internal static Enumerator Enum()
        {
            Enumerator aMSNs = new Enumerator();

            MessengerUIAutomation messengerUIAutomation =  new MessengerUIAutomation();
            Messenger messenger = new Messenger();
            try
            {
                string strStstus = "";
                strStstus = messengerUIAutomation.MyStatus.ToString();
                // While the local user is offline, the result is an empty list.
                if (strStstus != "MISTATUS_OFFLINE")
                {
                    if (Environment.IsWinXP)
                    {
                        MessengerUA.IMessengerContacts aMessengerContacts = messengerUIAutomation.MyContacts as MessengerUA.IMessengerContacts;
                        // Only contacts whose status is not offline are added.
                        for (int i = 0; i < aMessengerContacts.Count; i++)
                        {
                            MessengerUA.IMessengerContact aMessengerContact = aMessengerContacts.Item(i) as MessengerUA.IMessengerContact;
                            if (aMessengerContact.Status.ToString() != "MISTATUS_OFFLINE")
                            {
                                aMSNs.Add((int)eActorType.MSN + "|" + aMessengerContact.SigninName.ToString());
                            }
                        }
                    }
                    else
                    {
                        MessengerAPI.IMessengerContacts aMessengerContacts = messenger.MyContacts as MessengerAPI.IMessengerContacts;
                        for (int i = 0; i < aMessengerContacts.Count; i++)
                        {
                            MessengerAPI.IMessengerContact aMessengerContact = aMessengerContacts.Item(i) as MessengerAPI.IMessengerContact;
                            if (aMessengerContact.Status.ToString() != "MISTATUS_OFFLINE")
                            {
                                aMSNs.Add((int)eActorType.MSN + "|" + aMessengerContact.SigninName.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new LansaRelException(ex.Message, ex);
            }
            return aMSNs;
        }

        /// <summary>
        /// Returns the friendly name of an online contact whose sign-in name equals globalID. If
        /// more than one matches, the last match wins. It returns "" when nothing matches or the
        /// user is offline, and any COM error is wrapped in LansaRelException.
        /// </summary>
        internal static string GetName(string globalID)
        {
            MessengerUA.MessengerUIAutomation messengerUIAutomation = new MessengerUA.MessengerUIAutomation();
            MessengerAPI.Messenger messenger = new MessengerAPI.Messenger();
            try
            {
                string strStstus = "";
                string strName = "";
                strStstus = messengerUIAutomation.MyStatus.ToString();
                if (strStstus != "MISTATUS_OFFLINE")
                {
                    if (Environment.IsWinXP)
                    {
                        MessengerUA.IMessengerContacts aMessengerContacts = messengerUIAutomation.MyContacts as MessengerUA.IMessengerContacts;
                        for (int i = 0; i < aMessengerContacts.Count; i++)
                        {
                            MessengerUA.IMessengerContact aMessengerContact = aMessengerContacts.Item(i) as MessengerUA.IMessengerContact;
                            if (aMessengerContact.Status.ToString() != "MISTATUS_OFFLINE" && aMessengerContact.SigninName.ToString() == globalID)
                            {
                                strName = aMessengerContact.FriendlyName.ToString();
                            }
                        }
                    }
                    else
                    {
                        MessengerAPI.IMessengerContacts aMessengerContacts = messenger.MyContacts as MessengerAPI.IMessengerContacts;
                        for (int i = 0; i < aMessengerContacts.Count; i++)
                        {
                            MessengerAPI.IMessengerContact aMessengerContact = aMessengerContacts.Item(i) as MessengerAPI.IMessengerContact;
                            if (aMessengerContact.Status.ToString() != "MISTATUS_OFFLINE" && aMessengerContact.SigninName.ToString() == globalID)
                            {
                                strName = aMessengerContact.FriendlyName.ToString();
                            }
                        }
                    }
                }
                return strName;
            }
            catch (Exception ex)
            {
                throw new LansaRelException(ex.Message, ex);
            }
        }

        /// <summary>
        /// For each document, optionally checks it out, writes either a package or a copy of its
        /// current version under My Documents\&lt;doc ID&gt;, and sends that file to the actor.
        /// </summary>
        internal static void SendDocument(Actor actor, System.Collections.ArrayList documents, string comment, bool checkout, bool package)
        {
            string path; 
            string username; 

            char cSeparator = Path.DirectorySeparatorChar;

            username = Path.GetTempPath();

            string[] dirs = username.Split(cSeparator);
            username = "";
            for (int i = 0; i < dirs.GetLength(0) - 3; i++)
                username = username + dirs[i] + cSeparator;
            username = username + "My Documents" + cSeparator;

            foreach (Document doc in documents)
            {
                if (checkout)
                    doc.CheckOut();
                // A packaged document is written as "<Name>.fsdx".
                if (package)
                {
                    path = username + doc.ID;
                    Directory.CreateDirectory(path);
                    path = path + cSeparator + doc.Name;
                    path = path + ".fsdx";
                    Packager.Package(doc, path, comment);
                }
                else
                {
                    path = username + doc.ID;
                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                    path = path + cSeparator + doc.Name;
                    // When the copy reports failure, this document is skipped and no file is sent
                    // for it.
                    if (!doc.GetVersion().File.CopyTo(path))
                        continue;
                }
                // A new Messenger object is created for every file that is sent.
                if (Environment.IsWinXP)
                {
                    MessengerUIAutomation messengerUIAutomation = new MessengerUA.MessengerUIAutomation();
                    messengerUIAutomation.SendFile(actor.GlobalID, path);

                }
                else
                {
                    Messenger messenger = new MessengerAPI.Messenger();
                    messenger.SendFile(actor.GlobalID, path);
                }

            }
        }
    }
}
