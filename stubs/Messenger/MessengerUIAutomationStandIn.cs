// Stand-in for Windows Messenger's MessengerUIAutomation COM object (the coclass behind MessengerUA's
// MessengerUIAutomation), built into Interop.MessengerUA because there is no COM here.
// The signed-in user's status is read from status.txt, the contacts from contacts.txt (one per line:
// sign-in name, tab, friendly name, tab, status name such as MISTATUS_ONLINE), both in the folder named
// by MESSENGER_STANDIN (default: <ApplicationData>/Messenger). SendFile copies the file into
// <folder>/Received/<sign-in name>/.
using System;
using System.Collections;
using System.IO;

namespace MessengerUA
{
    public class MessengerUIAutomationStandIn : MessengerUIAutomation
    {
        public static string Folder
        {
            get
            {
                string folder = System.Environment.GetEnvironmentVariable("MESSENGER_STANDIN");
                return folder != null && folder.Length > 0 ? folder : Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Messenger");
            }
        }

        public MISTATUS MyStatus
        {
            get
            {
                string file = Path.Combine(Folder, "status.txt");
                return File.Exists(file) ? (MISTATUS)Enum.Parse(typeof(MISTATUS), File.ReadAllText(file).Trim()) : MISTATUS.MISTATUS_OFFLINE;
            }
        }

        public object MyContacts
        {
            get
            {
                ArrayList contacts = new ArrayList();
                string file = Path.Combine(Folder, "contacts.txt");
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                        if (line.Trim().Length > 0)
                            contacts.Add(new Contact(line.Split('\t')));
                return new Contacts(contacts);
            }
        }

        public object SendFile(object vContact, string bstrFileName)
        {
            string folder = Path.Combine(Path.Combine(Folder, "Received"), Convert.ToString(vContact));
            Directory.CreateDirectory(folder);
            // The file is copied at once and null is returned, unlike Messenger, which offers the
            // transfer to the contact, who may decline it.
            File.Copy(bstrFileName, Path.Combine(folder, Path.GetFileName(bstrFileName)), true);
            return null;
        }

        class Contacts : IMessengerContacts
        {
            ArrayList list;
            public Contacts(ArrayList list) { this.list = list; }
            public int Count { get { return list.Count; } }
            public object Item(int Index) { return list[Index]; }
            public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
            /// <summary>
            /// Throws here, unlike Messenger, which removes the contact from the list.
            /// </summary>
            public void Remove(object pMContact) { throw new NotSupportedException(); }
        }

        class Contact : IMessengerContact
        {
            string[] fields;
            public Contact(string[] fields) { this.fields = fields; }
            public string SigninName { get { return fields[0]; } }
            public string FriendlyName { get { return fields[1]; } }
            public MISTATUS Status { get { return (MISTATUS)Enum.Parse(typeof(MISTATUS), fields[2]); } }
            // Not called by the project.
            public string ServiceName { get { throw new NotSupportedException(); } }
            public bool Blocked { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public bool CanPage { get { throw new NotSupportedException(); } }
            public string this[MPHONE_TYPE PhoneType] { get { throw new NotSupportedException(); } }
            public bool IsSelf { get { throw new NotSupportedException(); } }
            public object get_Property(MCONTACTPROPERTY ePropType) { throw new NotSupportedException(); }
            public void set_Property(MCONTACTPROPERTY ePropType, object pvPropVal) { throw new NotSupportedException(); }
            public string ServiceId { get { throw new NotSupportedException(); } }
        }

        // Not called by the project.
        public void ViewProfile(object vContact) { throw new NotSupportedException(); }
        public object StartVoice(object vContact) { throw new NotSupportedException(); }
        public object InviteApp(object vContact, string bstrAppID) { throw new NotSupportedException(); }
        public void SendMail(object vContact) { throw new NotSupportedException(); }
        public void OpenInbox() { throw new NotSupportedException(); }
        public void Signout() { throw new NotSupportedException(); }
        public void Signin(int hwndParent, string bstrSigninName, string bstrPassword) { throw new NotSupportedException(); }
        public object GetContact(string bstrSigninName, string bstrServiceId) { throw new NotSupportedException(); }
        public void OptionsPages(int hwndParent, MOPTIONPAGE MOPTIONPAGE) { throw new NotSupportedException(); }
        public void AddContact(int hwndParent, string bstrEMail) { throw new NotSupportedException(); }
        public void FindContact(int hwndParent, string bstrFirstName, string bstrLastName, object vbstrCity, object vbstrState, object vbstrCountry) { throw new NotSupportedException(); }
        public object InstantMessage(object vContact) { throw new NotSupportedException(); }
        public object Phone(object vContact, MPHONE_TYPE ePhoneNumber, string bstrNumber) { throw new NotSupportedException(); }
        public void MediaWizard(int hwndParent) { throw new NotSupportedException(); }
        public object Page(object vContact) { throw new NotSupportedException(); }
        public void AutoSignin() { throw new NotSupportedException(); }
        public string get_MyPhoneNumber(MPHONE_TYPE PhoneType) { throw new NotSupportedException(); }
        public object get_MyProperty(MCONTACTPROPERTY ePropType) { throw new NotSupportedException(); }
        public void set_MyProperty(MCONTACTPROPERTY ePropType, object pvPropVal) { throw new NotSupportedException(); }
    }
}
