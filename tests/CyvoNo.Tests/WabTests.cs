using System;
using System.Collections;
using System.IO;
using Xunit;

namespace LansaRel.Tests
{
    public class WabTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "wab-" + Guid.NewGuid().ToString("N"));

        public WabTests()
        {
            Directory.CreateDirectory(dir);
            // Wab reads contacts.txt from this folder and sends mail into an outbox under it, so
            // each test starts empty and Dispose removes both.
            System.Environment.SetEnvironmentVariable("WAB_STANDIN", dir);
            System.Environment.SetEnvironmentVariable("MAPI_STANDIN", Path.Combine(dir, "outbox"));
        }

        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void ContactListMapsAddressToName()
        {
            File.WriteAllLines(Path.Combine(dir, "contacts.txt"), new[] { "Ann Lee\tAnn@Example.com", "Bob\tbob@example.com" });
            Hashtable contacts = new Hashtable();
            new CyvoNo.Wab().GetContactList(contacts);
            Assert.Equal(2, contacts.Count);
            Assert.Equal("Ann Lee", contacts["ann@example.com"]);
        }

        [Fact]
        public void SendToMailRecipientDeliversAttachments()
        {
            string file = Path.Combine(dir, "report.txt");
            File.WriteAllText(file, "hello");
            new CyvoNo.Wab().DoSendToMailRep("Ann Lee", "ann@example.com", new[] { file });

            // One send makes one outbox folder holding the attachment and message.eml, whose
            // subject is the attachment's file name.
            string mail = Assert.Single(Directory.GetDirectories(Path.Combine(dir, "outbox")));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(mail, "report.txt")));
            string eml = File.ReadAllText(Path.Combine(mail, "message.eml"));
            Assert.Contains("To: Ann Lee <ann@example.com>", eml);
            Assert.Contains("Subject: report.txt", eml);
        }
    }
}
