using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace LansaRel.Tests
{
    // The programs find their install root (the hotfix also the Windows product ID and the
    // installer's version) in the registry: here a registry of the test's own, for a made tree.
    public class ProgramsTests
    {
        /// <summary>
        /// This static root and its registry are shared by every test in the class and by whatever
        /// order they run in. The trailing "/" lets paths be joined by concatenation.
        /// </summary>
        static readonly string root = Path.Combine(Path.GetTempPath(), "programs-" + Guid.NewGuid().ToString("N")) + "/";
        const string pid = "55274-640-1234567-23456";

        static ProgramsTests()
        {
            // This is set before any Registry use in the process, so every key below is written
            // under root.
            System.Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", root + "registry");
            Directory.CreateDirectory(root + "Config");
            using (var k = Registry.LocalMachine.CreateSubKey(@"Software\TORTEZA\LansaRel\InstallRoot")) k.SetValue("Path", root);
        }

        static object Call(object target, string method, params object[] args)
        {
            // A Type as the target means a static method, which is invoked with no instance. Only
            // non-public members are searched, so a public name is not found.
            Type type = target as Type ?? target.GetType();
            return type.GetMethod(method, BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target is Type ? null : target, args);
        }

        static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        [Fact]
        public void HotfixBacksUpReencryptsAndInspects()
        {
            Type crypto = typeof(LansaRelHotfix.MainForm).Assembly.GetType("LansaRel.Cryptography");
            // The old key is the text of the product ID's hash code. After the fix, the value
            // decrypts with the product ID itself.
            Func<string, string> encryptOld = s => (string)crypto.GetMethod("Encrypt").Invoke(null, new object[] { s, pid.GetHashCode().ToString() });
            Directory.CreateDirectory(root + "bin");
            File.WriteAllText(root + "bin/LansaRel.Core.dll", "core");
            File.WriteAllText(root + "Config/Instance.config", "<configuration><ConnectionString>" + encryptOld("Server=127.0.0.1")
                + "</ConnectionString><FileStorageAccount>" + encryptOld("storage") + "</FileStorageAccount></configuration>");
            File.WriteAllText(root + "Config/NotificationServer.config", "<configuration/>");
            File.WriteAllText(root + "Config/FileStorageServer.config", "<configuration/>");
            using (var k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion")) k.SetValue("ProductId", pid);
            using (var k = Registry.ClassesRoot.CreateSubKey(@"Installer\UpgradeCodes\0A95CE9F474AD5946B3FAA2B775776A3")) k.SetValue("F9EC59A0A4744959B6F3AAB27757673A", "");
            // The fix reports this installed version as 1.3.189.
            using (var k = Registry.ClassesRoot.CreateSubKey(@"Installer\Products\F9EC59A0A4744959B6F3AAB27757673A")) k.SetValue("Version", 0x010300BD);
            using (var k = Registry.LocalMachine.CreateSubKey(@"Software\TORTEZA\LansaRel\InstallRoot")) k.SetValue("PID", encryptOld("PID"));

            var form = new LansaRelHotfix.MainForm();
            // Before the fix, the old encryption makes inspection fail.
            Assert.Equal("Inspected failed", Call(form, "fsfxnet20_inspect"));
            // The replacement binaries are not embedded: the files are backed up, then the fix stops.
            Assert.Equal("Unsupported version: 1.3.189", Call(form, "fsfxnet20_fix"));
            // The backup folder keeps the original core library.
            Assert.Equal("core", File.ReadAllText(root + "LansaRel .NET Framework v2.0 Hotfix/LansaRel.Core.dll"));
            // Running Main with these switches does the re-encryption. The form's own fix stops at
            // the version check.
            Call(typeof(LansaRelHotfix.MainForm), "Main", (object)new[] { "/q", "/u" });
            Assert.Equal("Inspected succeessfully", Call(form, "fsfxnet20_inspect"));
            Assert.Equal("Already fixed", Call(form, "fsfxnet20_fix"));
            using (var k = Registry.LocalMachine.OpenSubKey(@"Software\TORTEZA\LansaRel\InstallRoot"))
                Assert.Equal("PID", crypto.GetMethod("Decrypt").Invoke(null, new object[] { k.GetValue("PID"), pid }));
            // Read by the hotfix alone: through them the licence storage (the register test, same
            // process and registry) would start an evaluation.
            Registry.ClassesRoot.DeleteSubKeyTree("Installer");
        }

        [Fact]
        public void UpdaterChecksTheSourceFolder()
        {
            Directory.CreateDirectory(root + "UpdateSource");
            File.WriteAllText(root + "Config/LansaRel.Updater.config", "<configuration><UpdateURL>UpdateSource</UpdateURL></configuration>");
            Func<string> check = () =>
            {
                // CreateInstance with true allows a non-public constructor. The assembly-qualified
                // name loads fsupdater.
                var form = (Form)Activator.CreateInstance(Type.GetType("LansaRel.Updater.UpdateForm, fsupdater"), true);
                Call(form, "Check");
                // The result is both labels joined, so each expected text below covers the pair.
                return ((Label)Field(form, "labelResult")).Text + ((Label)Field(form, "labelDesc")).Text;
            };
            Func<string, string> manifest = version => "<configuration><Name>LansaRel</Name><Version>" + version + "</Version><Package>LansaRel.msi</Package></configuration>";

            // The relative UpdateURL is looked up under the install root. Without Update.xml it
            // reports an invalid URL.
            Assert.Equal("Error: Invalid update patch URL.", check());
            File.WriteAllText(root + "UpdateSource/Update.xml", manifest("4.2.0.0"));
            Assert.Equal("There is no new update available.", check());
            // A newer version is reported only when the named package is also present.
            File.WriteAllText(root + "UpdateSource/Update.xml", manifest("4.3.0.0"));
            File.WriteAllText(root + "UpdateSource/LansaRel.msi", "package");
            Assert.Equal("LansaRel is available for update.", check());
        }

        [Fact]
        public void RegisterRefusesEmptyAndInvalidKeys()
        {
            var dialog = (Form)Activator.CreateInstance(Type.GetType("LansaRel.Register.RegisterDialog, fsreg"), true);
            // Both a blank key and a well-formed but wrong key must be refused with the same
            // message.
            foreach (string key in new[] { " ", "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY-Z1234" })
            {
                ((TextBox)Field(dialog, "textKey")).Text = key;
                // Reflection writes the out parameter back into args.
                object[] args = { null };
                Assert.False((bool)dialog.GetType().GetMethod("Register", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, args));
                Assert.StartsWith("The Product Key you have entered is invalid.", (string)args[0]);
            }
            string regID;
            int expiration, remainedDays;
            // After the refused keys, the install must still count as unregistered.
            Assert.False(LansaRel.Core.Edition.IsRegistered(out regID, out expiration, out remainedDays));
        }

        [Fact]
        public void WebServerGivesFileToBasicLogonOnly()
        {
            Directory.CreateDirectory(root + "www");
            File.WriteAllText(root + "www/a.txt", "hello");
            File.WriteAllText(root + "users", "alice:secret\n");
            System.Environment.SetEnvironmentVariable("LANSAREL_USERS", root + "users");
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            // Port 0 makes the system pick a free port. It is released so the server can bind it.
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            new LansaRel.WebServer.Server(port, "/docs/", root + "www\\", "basic", false).Start();
            Func<string, string> get = password =>
            {
                var client = new WebClient();
                // Basic logon sends "user:password" in Base64.
                client.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("alice:" + password));
                return client.DownloadString("http://127.0.0.1:" + port + "/docs/a.txt");
            };

            Assert.Equal("hello", get("secret"));
            var refused = Assert.Throws<WebException>(() => get("wrong"));
            // WebClient throws on 401, and the status is read from the attached response.
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
        }
    }
}
