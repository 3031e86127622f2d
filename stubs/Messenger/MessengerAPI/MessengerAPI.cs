// Stand-in for Windows Messenger's MessengerAPI type library (Interop.MessengerAPI.dll): the members
// LansaRel.Core calls, handed on to the MessengerUA stand-in, which reads the same contact and status files.
namespace MessengerAPI
{
    public interface IMessengerContacts
    {
        int Count { get; }
        object Item(int Index);
    }

    public interface IMessengerContact
    {
        MessengerUA.MISTATUS Status { get; }
        string SigninName { get; }
        string FriendlyName { get; }
    }

    public class Messenger
    {
        MessengerUA.IMessenger messenger = new MessengerUA.MessengerUIAutomation();

        public object MyContacts
        {
            get { return new Contacts((MessengerUA.IMessengerContacts)messenger.MyContacts); }
        }

        public object SendFile(object vContact, string bstrFileName)
        {
            return messenger.SendFile(vContact, bstrFileName);
        }

        class Contacts : IMessengerContacts
        {
            MessengerUA.IMessengerContacts contacts;
            public Contacts(MessengerUA.IMessengerContacts contacts) { this.contacts = contacts; }
            public int Count { get { return contacts.Count; } }
            public object Item(int Index) { return new Contact((MessengerUA.IMessengerContact)contacts.Item(Index)); }
        }

        class Contact : IMessengerContact
        {
            MessengerUA.IMessengerContact contact;
            public Contact(MessengerUA.IMessengerContact contact) { this.contact = contact; }
            public MessengerUA.MISTATUS Status { get { return contact.Status; } }
            public string SigninName { get { return contact.SigninName; } }
            public string FriendlyName { get { return contact.FriendlyName; } }
        }
    }
}
