// Stand-in for the Windows Address Book (wab32.dll): WABOpen and the address book calls that CyvoNo.Wab
// makes to list the personal address book. Its entries are read from contacts.txt (one per line: display
// name, tab, e-mail address) in the folder named by WAB_STANDIN (default: <ApplicationData>/Wab).
using System;
using System.Collections;
using System.IO;

namespace Wab32
{
    public interface IAddrBook
    {
        void GetPAB(out byte[] entryID);
        object OpenEntry(byte[] entryID);
    }

    public interface IABContainer
    {
        IMAPITable GetContentsTable();
    }

    public interface IMAPITable
    {
        /// <summary>Up to rowCount rows, each a map of property tag to value; none when all were read.</summary>
        IDictionary[] QueryRows(int rowCount);
    }

    public class WAB
    {
        public const int PR_DISPLAY_NAME = 0x3001001E;
        public const int PR_EMAIL_ADDRESS = 0x3003001E;

        public static int WABOpen(out IAddrBook addrBook)
        {
            addrBook = new AddrBook();
            return 0;
        }

        static string File
        {
            get
            {
                string folder = System.Environment.GetEnvironmentVariable("WAB_STANDIN");
                if (folder == null || folder.Length == 0)
                    folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Wab");
                return Path.Combine(folder, "contacts.txt");
            }
        }

        class AddrBook : IAddrBook
        {
            public void GetPAB(out byte[] entryID) { entryID = new byte[] { 1 }; }
            public object OpenEntry(byte[] entryID) { return new Container(); }
        }

        class Container : IABContainer
        {
            public IMAPITable GetContentsTable() { return new Table(System.IO.File.Exists(File) ? System.IO.File.ReadAllLines(File) : new string[0]); }
        }

        class Table : IMAPITable
        {
            string[] lines;
            int next;
            public Table(string[] lines) { this.lines = lines; }
            public IDictionary[] QueryRows(int rowCount)
            {
                ArrayList rows = new ArrayList();
                for (; next < lines.Length && rows.Count < rowCount; next++)
                {
                    string[] fields = lines[next].Split('\t');
                    if (fields.Length < 2) continue;
                    Hashtable row = new Hashtable();
                    row[PR_DISPLAY_NAME] = fields[0];
                    row[PR_EMAIL_ADDRESS] = fields[1];
                    rows.Add(row);
                }
                return (IDictionary[])rows.ToArray(typeof(IDictionary));
            }
        }
    }
}
