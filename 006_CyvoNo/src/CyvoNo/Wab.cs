using System;
using System.Collections;
using Wab32;

namespace CyvoNo {
    public class Wab
    {
        /// <summary>
        /// Holds no state; construction performs no registry access or library loading.
        /// </summary>
        public Wab()
        {
        }

        /// <summary>
        /// Fills contacts with the personal address book's entries: e-mail address in lower case to
        /// display name.
        /// </summary>
        public void GetContactList(Hashtable contacts)
        {
            IAddrBook addrBook;
            if (WAB.WABOpen(out addrBook) != 0)
                throw new Exception("The address book could not be opened.");
            byte[] entryID;
            addrBook.GetPAB(out entryID);
            IMAPITable table = ((IABContainer)addrBook.OpenEntry(entryID)).GetContentsTable();
            IDictionary[] rows;
            while ((rows = table.QueryRows(100)).Length > 0)
                foreach (IDictionary row in rows)
                    contacts[row[WAB.PR_EMAIL_ADDRESS].ToString().ToLower()] = row[WAB.PR_DISPLAY_NAME];
        }

        /// <summary>
        /// Sends the files as attachments of one mail to the recipient, through the mail client's
        /// Simple MAPI dialog. A null name leaves the display name to the mail client.
        /// </summary>
        public void DoSendToMailRep(string name, string address, string[] paths)
        {
            LansaRel.Win32.Mapi.Helper mail = new LansaRel.Win32.Mapi.Helper();
            string names = "";
            foreach (string path in paths)
            {
                mail.Attach(path);
                names += (names.Length > 0 ? ", " : "") + System.IO.Path.GetFileName(path);
            }
            mail.AddRecip(name, address, false);
            mail.Send(names, "");
        }
    }
}
