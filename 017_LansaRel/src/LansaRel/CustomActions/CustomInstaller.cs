/*
 * Installer custom actions that the Windows Installer host runs to set up, finalize, remove and
 * roll back the product on a machine. Install reads the MSI context parameters and chooses what to
 * do from the edition, which it takes from the registry, and from the FsCheck flag. It creates or
 * upgrades application instances through Core.Wrapper, registers COM components, opens firewall
 * ports, and writes the Office, ODMA and licence registry keys. It also stores FsCheck and EcCheck
 * in savedState, so Commit, Uninstall and Rollback read them back and recompute the edition to act
 * on the same choice. Uninstall and Rollback undo the registry, firewall, COM and SMTP event-sink
 * changes; Uninstall can instead keep the data and write recovery information that a later
 * Recovery install reads.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SEO;
using NetFwTypeLib;
using System.ServiceProcess;
using System.Configuration.Install;

namespace LansaRel.CustomActions
{
   /// <summary>
   /// RunInstaller(true) lets the installer host find this class and call its Install, Commit,
   /// Uninstall and Rollback overrides.
   /// </summary>
   [RunInstaller(true)]
    public class CustomInstaller : Installer
    {
        /// <summary>
        /// Looks up a top-level window by class and title and returns IntPtr.Zero when none
        /// matches. Install and Uninstall use it to find the setup dialog so that their own dialogs
        /// can be owned by it.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Native self-unregistration entry points of two bundled DLLs. Only Rollback calls them,
        /// each inside its own empty catch, so a DLL that cannot be loaded does not stop the
        /// rollback.
        /// </summary>
        [DllImport("LansaRel.Office.Shim.dll", EntryPoint = "DllUnregisterServer")]
        static extern int UnRegisterOfficeShim();
        [DllImport("Redemption.dll", EntryPoint = "DllUnregisterServer")]
        static extern int UnRegisterRedemption();
        /// <summary>
        /// Assembly file name of the SMTP event sink. Install registers it for COM from the bin
        /// folder, but only for edition 2 with EcCheck "1".
        /// </summary>
        private const string SinkName = "LansaRel.EmailCapture.SMTPSink.dll";
        /// <summary>
        /// Catalog id passed to get_Bindings when Exist, RegisterSink, UnregisterSink and
        /// GetNextPrio look up, add or remove on-arrival bindings.
        /// </summary>
        private const string GUIDComCatOnArrival = @"{ff3caa23-00b9-11d2-9dfb-00C04FA322BA}";
        /// <summary>
        /// Event source type whose sources are searched for the one named "smtpsvc " followed by
        /// the instance number.
        /// </summary>
        private const string GUIDSourceType = @"{FB65C4DC-E468-11D1-AA67-00C04FA345F6}";
        private const string GUIDCat = @"{871736c0-fd85-11d0-869a-00c04fd65616}";
        private const string GUIDSources = @"{DBC71A31-1F4B-11d0-869D-80C04FD65616}";
        private const string szService = "smtpsvc";
        /// <summary>
        /// Client assembly that Install registers for COM from TargetDir + "bin\" and that
        /// Uninstall and Rollback unregister.
        /// </summary>
        private string ClientName = "LansaRel.Explorer.dll";
        private string ProductName = "LansaRel";
        /// <summary>
        /// Key used when no licence key is given. When this key is the one set, Install also calls
        /// Verify and only logs a failure.
        /// </summary>
        private string CorporateKey = "YOUR_CORPORATE_LICENSE_KEY";

        /// <summary>
        /// Connection string from the CONSTR parameter. An empty value skips instance setup and the
        /// whole licence block in Install.
        /// </summary>
        private string ConnectionStrRaw;
        private string StoragePath;
        /// <summary>
        /// Version being upgraded from, taken from OLDVER. It names the temp folder that holds
        /// saved config files and is passed to every instance upgrade and to UpgradeOldVersion.
        /// </summary>
        private string OldVersion;

        /// <summary>
        /// Install sets this from the Upgrade parameter. Uninstall and Rollback set it instead from
        /// whether the Upgrade registry key exists.
        /// </summary>
        private bool Upgrade = false;
        private bool Reinstall = false;

        /// <summary>
        /// "1" selects the IIS web server type for the default instance; for editions 2 and 3 it
        /// also creates the IIS virtual directory.
        /// </summary>
        private string UseIIS;

        /// <summary>
        /// Shared helper that holds TargetDir and ProductCode and runs the service, desktop and
        /// registry operations. Every phase must set TargetDir from InstallDir before it builds any
        /// path from it.
        /// </summary>
        private LansaRel lansarel;

        public CustomInstaller()
        {
            lansarel = new LansaRel();
        }

        /// <summary>
        /// Runs the install steps in a fixed order: read the parameters, set up the server part,
        /// then the licence, then the SMTP sink for edition 2, then the event source. The server
        /// part runs for editions 0 and 1, and for editions 2 and 3 only when FsCheck is "1".
        /// Context.Parameters returns null for a missing key, so each .ToString() on a missing
        /// parameter throws. The empty catches around optional parameters therefore keep their
        /// defaults, while a missing InstallDir, CONSTR or add-in option aborts the install.
        /// </summary>
        public override void Install(IDictionary savedState)
        {

            lansarel.TargetDir = Context.Parameters["InstallDir"].ToString().Trim();

            // LicenseKey starts empty so that, when no LicenseKey parameter arrives, editions 0
            // and 1 fall back to CorporateKey further down.
            string LicenseKey = "";
            string FsCheck = "";
            string EcCheck = "";

            try
            {
                FsCheck = Context.Parameters["FsCheck"].ToString();
                EcCheck = Context.Parameters["EcCheck"].ToString();
            }
            catch
            {
            }

            // Stored so that Commit, Uninstall and Rollback, which read these flags from
            // savedState rather than from Context.Parameters, act on the same choice. The values
            // are empty strings when the parameters were missing.
            savedState["FsCheck"] = FsCheck;
            savedState["EcCheck"] = EcCheck;
            // The edition comes from the registry, not from a parameter. Editions 2 and 3 make the
            // server part optional.
            int Edition = GetEdition();
            bool AdvanceEdition = ((Edition == 2) || (Edition == 3));
            ConnectionStrRaw = Context.Parameters["CONSTR"].ToString();

            try
            {
                // "1" means upgrade and "2" means reinstall. Any other value, or a missing
                // parameter, leaves both false.
                string strUpgrade = Context.Parameters["Upgrade"].ToString();
                Upgrade = (strUpgrade == "1");
                Reinstall = (strUpgrade == "2");

            }
            catch
            {
            }

            // Created once with the bin folder and the upgrade flag. Install uses it for
            // instances, the client port range and the product id.
            Core.Wrapper w = new Core.Wrapper(lansarel.TargetDir + "\\bin", Upgrade);

            // Example: edition 0 or 1 always installs the server part. Edition 2 with FsCheck "0"
            // or "" skips it and runs only the licence, sink and event-source steps.
            bool bInstallServer = (!AdvanceEdition || FsCheck == "1");
            if (bInstallServer)
            {
                // These three reads are outside any try, so a missing option aborts Install. Empty
                // strings are allowed and are resolved later by SetAddInsRegistryOptions.
                string OfficeCheckOption = Context.Parameters["Othercheck"].ToString();
                string OutlookCheckOption = Context.Parameters["OutCheck"].ToString();
                string AdobeCheckOption = Context.Parameters["AdobeCheck"].ToString();



                bool Recovery = false;

                string DbCode = "";


                // Holds the process id of the first explorer process, not a window handle. It
                // stays -1 when the connection string is empty or no explorer process is found,
                // and -1 disables the later reset step.
                int hWnd = -1;
                if (ConnectionStrRaw != "")
                {
                    Process[] p = Process.GetProcessesByName("explorer");
                    if (p.Length > 0)
                        hWnd = p[0].Id;

                    IntPtr hw = IntPtr.Zero;

                    try
                    {
                        ProductName = Context.Parameters["ProductName"].ToString();
                        // Handle of the setup dialog titled with the product name, used as owner
                        // of the in-use dialog. It is IntPtr.Zero when no such dialog is found.
                        hw = FindWindow("MsiDialogCloseClass", ProductName);

                        // On a fresh install the in-use dialog is shown again each time it closes
                        // with anything other than Cancel, for as long as the check still reports
                        // the assembly in use. Cancel continues the install regardless.
                        if (!Upgrade)
                        {
                            AssemblyInUse f = new AssemblyInUse();
                            f.Title = ProductName + " Assembly In Use";

                            while (f.IsFSExploreeInUse())
                            {
                                if (f.ShowDialog(new Win32Helper(hw)) == DialogResult.Cancel)
                                    break;
                            }
                        }

                    }
                    catch
                    {
                    }
                    try
                    {
                        // A backslash is appended here, so an empty StorageDIR becomes "\" and is
                        // replaced by the default folder below.
                        StoragePath = Context.Parameters["StorageDIR"].ToString().Trim() + "\\";
                        lansarel.ProductCode = Context.Parameters["PCode"].ToString();
                        DbCode = Context.Parameters["DBCODE"].ToString();

                        // Any database code other than "LansaRel" is replaced by the product
                        // code.
                        if (DbCode != "LansaRel")
                            DbCode = lansarel.ProductCode;

                        OldVersion = Context.Parameters["OLDVER"].ToString().Trim();

                        UseIIS = Context.Parameters["UseIIS"].ToString();

                        // Recovery is true only for "1". It makes the default instance be upgraded
                        // rather than created, and it restores folders recorded by an earlier
                        // Uninstall.
                        Recovery = Context.Parameters["Recovery"].ToString() == "1";
                    }
                    catch
                    {
                        // A missing parameter in this block is fatal on a fresh install but only
                        // logged on upgrade. On upgrade, fields not yet read keep their earlier
                        // values, such as null for StoragePath.
                        if (!Upgrade) throw new Exception(RC.Exceptions.InvalidParameter);
                        else LansaRelLog.Log(RC.Exceptions.InvalidParameter, LansaRelLog.LogingType.Warning);
                    }




                    // Example: with OldVersion "2.1.5" the saved configs are looked for in
                    // Config~2.1.5 under the temp path. Each *.config file there overwrites the
                    // file of the same name in the new Config folder.
                    string OldConfigPath = System.IO.Path.GetTempPath() + "\\Config~" + OldVersion + "\\";
                    if (Upgrade && System.IO.Directory.Exists(OldConfigPath))
                    {
                        try
                        {
                            LansaRelLog.Log("Upgrade: restore old config files", LansaRelLog.LogingType.Information);
                            string ConfigFolder = lansarel.TargetDir + "\\Config\\";
                            string[] files = System.IO.Directory.GetFiles(OldConfigPath, "*.config");
                            foreach (string F in files)
                                System.IO.File.Copy(F, ConfigFolder + System.IO.Path.GetFileName(F), true);
                        }
                        catch (Exception ex) { LansaRelLog.Log(ex.Message, LansaRelLog.LogingType.Warning); }
                    }

                    string catalogpath = "";
                    string user = "";
                    string password = "";

                    string catalogdefpath = lansarel.TargetDir + "CatalogIndex\\";
                    try
                    {
                        // CatalogDIR also gets a trailing backslash, so an empty value becomes "\"
                        // and is replaced by the CatalogIndex default. A missing parameter leaves
                        // catalogpath empty.
                        catalogpath = Context.Parameters["CatalogDIR"].ToString().Trim() + "\\";
                        user = Context.Parameters["StorageUser"].ToString().Trim();
                        password = Context.Parameters["StoragePswd"].ToString();
                        // On upgrade with no storage user, the password is taken from StorageData
                        // instead of StoragePswd.
                        if (user == "" && Upgrade)
                            password = Context.Parameters["StorageData"].ToString();

                    }
                    catch
                    {
                    }


                    // Null covers a StorageDIR that was never read; "\" covers an empty one. Both
                    // get the Document Storage folder under TargetDir.
                    if (StoragePath == null || StoragePath == "\\")
                        StoragePath = lansarel.TargetDir + "Document Storage\\";

                    if (catalogpath == "\\")
                        catalogpath = lansarel.TargetDir + "CatalogIndex\\";





                    // Example: "\server\share\" with a single leading backslash becomes
                    // "\\server\share\". A value that already starts with two backslashes, or with
                    // a drive letter, is left unchanged.
                    if (StoragePath[0] == '\\' && StoragePath[1] != '\\')
                        StoragePath = "\\" + StoragePath;

                    try
                    { //Stop and remove old service
                        // The existing service is stopped and removed before any instance is
                        // created or upgraded, and any failure here is ignored.
                        lansarel.StopService("LansaRel Service");
                        lansarel.RemoveService("LansaRel Service");
                    }
                    catch
                    {
                    }
                    string str = ConnectionStrRaw;

                    try
                    {  //Start SQL 
                        // The local LansaRel SQL instance is set to start automatically and
                        // started only when the connection string names a "\lansarel" server.
                        if (str.ToLower().IndexOf(@"\lansarel") != -1)
                        {

                            lansarel.ChangeServiceStartMode("MSSQL$LANSAREL", ServiceStartMode.Automatic);
                            lansarel.StartService("MSSQL$LANSAREL");
                        }
                    }
                    catch
                    {
                    }


                    try
                    {
                        // A fresh install creates the default instance named after the machine. An
                        // upgrade or a recovery upgrades that instance instead and then every
                        // enumerated instance.
                        if (!Upgrade && !Recovery)
                        {
                            LansaRelLog.Log("Install :Create default Instance.", LansaRelLog.LogingType.Information);

                            // An empty storage user passes null for both user and password, so a
                            // password given without a user is not passed on.
                            w.AddInstance(System.Environment.MachineName, "Default Instance", str, StoragePath, (user == "") ? null : user, (user == "") ? null : password, catalogpath, (UseIIS == "1") ? Core.eWebServerType.IIS : Core.eWebServerType.LansaRelInternal);

                            if (AdvanceEdition && UseIIS == "1")
                            {
                                WebServer.IISGetDefaultWebSitePort();
                                WebServer.IISCreateVirtualDirectory("LansaRel Remoting Service", lansarel.TargetDir + "Inetpub\\LansaRel Remoting Service\\", true);
                            }

                        }
                        else
                        {
                            LansaRelLog.Log("Upgrade :upgrade default Instance.", LansaRelLog.LogingType.Information);
                            // Here user and password are nulled independently, so an empty
                            // password is passed as null even when a user is given.
                            w.UpgradeInstance(System.Environment.MachineName, "Default Instance", str, StoragePath, (user == "") ? null : user, (password == "") ? null : password, catalogpath, (UseIIS == "1") ? Core.eWebServerType.IIS : Core.eWebServerType.LansaRelInternal);




                            if (Recovery)
                            {


                                // Uninstall writes Path1 when data is kept. Each Config* folder
                                // under that old root is moved into TargetDir under the same name;
                                // a failed move is logged and the loop goes on.
                                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot");
                                if (rk != null)
                                {
                                    try
                                    {
                                        object res = rk.GetValue("Path1");
                                        if (res != null)
                                        {
                                            string path = (string)res;
                                            LansaRelLog.Log("Recover old spaces from " + path);
                                            string[] dirs = Directory.GetDirectories(path, "Config*");
                                            foreach (string d in dirs)
                                            {
                                                try
                                                {

                                                    // Example: d = "C:\Old\ConfigA" has a parent of
                                                    // length 6. The substring from index 7, of length 14
                                                    // - 6 - 1 = 7, is "ConfigA", so the folder moves to
                                                    // TargetDir\ConfigA.
                                                    int length = Path.GetDirectoryName(d).Length;
                                                    Directory.Move(d, lansarel.TargetDir + "\\" + d.Substring(length + 1, d.Length - length - 1));
                                                }
                                                catch (Exception ex)
                                                {
                                                    LansaRelLog.Log(ex.Message);
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    rk.Close();
                                }






                            }
                            // Each instance is upgraded with OldVersion after the default one.
                            // UpgradeOldVersion then patches the roles file once for the whole
                            // install.
                            ArrayList instances = w.EnumApplicationInstances();
                            for (int i = 0; i < instances.Count; i++)
                                w.UpgradeInstance(instances[i].ToString(), OldVersion);
                            UpgradeOldVersion(OldVersion, lansarel.TargetDir);

                        }
                    }
                    catch (Exception e)
                    {
                        // On a fresh install the error leaves Install, so the installer host rolls
                        // back. On upgrade the error is shown in a message box and the remaining
                        // steps still run.
                        LansaRelLog.Log("Install :Installation was not successful.\r\n" + e.Message, e);
                        if (!Upgrade)
                            throw new Exception(RC.Exceptions.CanNotContinue + "\r\n" + e.Message);
                        else
                            System.Windows.Forms.MessageBox.Show(e.Message, RC.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }

                    if (Upgrade)
                    {
                        // Runs only on upgrade, after all instances have been processed.
                        lansarel.RemoveRemainKeys();
                    }
                }

                try
                {
                    // The client assembly is registered each time the server part is installed,
                    // whether or not a connection string was given.
                    string ModulePath = lansarel.TargetDir + "bin\\" + ClientName;
                    RegAsm(ModulePath);
                    LansaRelLog.Log("Install :Registered LansaRel components.", LansaRelLog.LogingType.Information);
                }
                catch
                {
                }
                try
                {
                    lansarel.ChangeServiceStartMode("CiSvc", ServiceStartMode.Automatic);
                    lansarel.StartService("CiSvc");
                }
                catch
                {
                }
                // Must run before the next line. When any of the three options arrived empty, all
                // three are replaced through ref by the values an earlier run stored, so the
                // add-in keys below follow the stored choices.
                SetAddInsRegistryOptions(ref OfficeCheckOption, ref OutlookCheckOption, ref AdobeCheckOption);
                // The Outlook add-in and the other Office add-ins are each registered only when
                // their option is "1", and are removed otherwise.
                SetOfficeAddInsRegistryKeys((OutlookCheckOption == "1"), (OfficeCheckOption == "1"));


                try
                {
                    // Puts LansaRel.Events.DLL into the global assembly cache. Any failure here is
                    // ignored.
                    string archiveExplorerModulePath = lansarel.TargetDir + "\\bin\\LansaRel.Events.DLL";
                    string errorMessage;
                    ComReg.FusionInstall.AddAssemblyToCache(archiveExplorerModulePath, out errorMessage);
                }
                catch
                {
                }

                try
                {

                    // Example: a range of {9000, 9002} is written back and opens three TCP rules
                    // named "LansaRel TCP Port 9000" to "LansaRel TCP Port 9002". UDP 11000 and
                    // fshost.exe are added after that, and a failure anywhere skips the rest of
                    // this block.
                    int[] Range = w.ClientChanelPortRange();
                    w.SetClientChanelPortRange(Range);
                    for (int I = Range[0]; I <= Range[1]; I++)
                        AddPort("LansaRel TCP Port " + I.ToString(), I, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, true);

                    AddPort("LansaRel UDP Port 11000", 11000, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP, true);

                    AddToPermissionsList("fshost.exe", lansarel.TargetDir + "bin\\fshost.exe", true);
                }
                catch
                {
                }
                // ODMA registration is written for editions 0, 2 and 3 and skipped for edition 1.
                if (Edition != 1)
                    SetODMARegistryKeys(false);

                bool ResetApp = false;

                try
                {
                    // When ResetRequired is "1" and an explorer process was found earlier, that
                    // process is killed and Install waits for it to exit before going on.
                    ResetApp=Context.Parameters["ResetRequired"].ToString()=="1";

                    if (ResetApp && hWnd != -1)
                    {
                        try
                        {
                            Process p = Process.GetProcessById(hWnd);
                            p.Kill();
                            p.WaitForExit();
                        }
                        catch
                        {
                        }
                    }


               
                }
                catch
                {
                }

            }

            // Runs for every edition whenever a connection string was given, even if the server
            // part was skipped.
            if (ConnectionStrRaw.Length > 0)
            {
                try
                {
                    LicenseKey = Context.Parameters["LicenseKey"].ToString();
                    // These two reads only check that the parameters exist; their values are read
                    // again below.
                    Context.Parameters["User"].ToString();
                    Context.Parameters["Company"].ToString();
                }
                catch
                {
                }

                // Editions 2 and 3 need a key. A rooted path is replaced by the first line of that
                // file, or by " " if the file cannot be read. An empty key aborts a fresh install
                // and becomes " " on upgrade. Other editions keep whatever was passed.
                if (AdvanceEdition)
                {
                    if (LicenseKey.Trim() != "")
                    {
                        if (Path.IsPathRooted(LicenseKey))
                        {
                            try
                            {
                                StreamReader sr = new StreamReader(LicenseKey);
                                string line = sr.ReadLine();
                                sr.Close();
                                LicenseKey = line;
                            }
                            catch
                            {
                                LicenseKey = " ";
                            }
                        }
                    }
                    else
                    {
                        if (!Upgrade)
                            throw new Exception(RC.Exceptions.CanNotContinue);
                        LicenseKey = " ";
                    }
                }

                // Only an exactly empty key falls back to CorporateKey. A key set to " " above is
                // not empty, so it does not fall back.
                if (LicenseKey == "")
                    LicenseKey = CorporateKey;

                try
                {
                    string User = Context.Parameters["User"].ToString();
                    string Company = Context.Parameters["Company"].ToString();
                    RegistryKey RegKey = Registry.LocalMachine.CreateSubKey(@"Software\TORTEZA\LansaRel\1.0\Registration\");
                    if (RegKey != null)
                    {
                        // The key is stored trimmed, while the untrimmed value goes to
                        // SetProductId below.
                        RegKey.SetValue("Product ID", LicenseKey.Trim());
                        RegKey.SetValue("User", User);
                        RegKey.SetValue("Organization", Company);
                        RegKey.Close();
                    }
                }
                catch (Exception ex)
                {
                    LansaRelLog.Log("Install :Could not set user information.", ex);
                }

                try
                {
                    // A custom key is set as given. The fallback key is set and then verified, and
                    // a failed verification is only logged.
                    if (LicenseKey != "" && LicenseKey != CorporateKey)
                    {
                        w.SetProductId(LicenseKey);
                    }
                    else
                    {
                        w.SetProductId(CorporateKey);
                        try
                        {
                            w.Verify();
                        }
                        catch
                        {
                            LansaRelLog.Log("Install :Could not set corporate license key.", LansaRelLog.LogingType.Warning);
                        }
                    }
                }
                catch
                {
                    LansaRelLog.Log("Install :Could not set Product Id.", LansaRelLog.LogingType.Warning);
                }
            }

            // The SMTP sink is handled only for edition 2. EcCheck "1" registers the sink assembly
            // and adds the CatchallSink binding on SMTP instance 1 if it is absent; any other
            // value removes an existing binding.
            if (Edition == 2)
            {
                if (EcCheck == "1")
                {
                    string SinkPath = lansarel.TargetDir + "bin\\" + SinkName;
                    RegAsm(SinkPath);
                    try
                    {
                        if (!Exist("1", "onarrival", "CatchallSink"))
                            RegisterSink("1", "onarrival", "CatchallSink", "LansaRel.EmailCapture.SMTPSink.Catchall", "EHLO=*");
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        if (Exist("1", "onarrival", "CatchallSink"))
                            UnregisterSink("1", "onarrival", "CatchallSink");
                    }
                    catch
                    {
                    }
                }
            }

            try
            {
                // The event source is created in the Application log only when it does not already
                // exist.
                if (!System.Diagnostics.EventLog.SourceExists("LansaRel"))
                    System.Diagnostics.EventLog.CreateEventSource("LansaRel", "Application");
            }
            catch
            {
            }

            // Called last, so the base installer and any nested installers run after all the steps
            // above.
            base.Install(savedState);
        }

        /// <summary>
        /// Reads FsCheck and EcCheck from the savedState that Install wrote. When the server part
        /// was installed, it refreshes the desktop, starts the service and hides the storage and
        /// catalog folders, and for edition 0 only it launches LansaRel.exe with the argument
        /// "background". The service start and the launch swallow their own errors. A failure in
        /// base.Commit is logged and rethrown with the error text appended.
        /// </summary>
        public override void Commit(IDictionary savedState)
        {



            lansarel.TargetDir = Context.Parameters["InstallDir"].ToString();

            string FsCheck = "";
            string EcCheck = "";

            try
            {
                FsCheck = savedState["FsCheck"].ToString();
                EcCheck = savedState["EcCheck"].ToString();
            }
            catch
            {
            }
            int Edition = GetEdition();
            bool AdvanceEdition = ((Edition == 2) || (Edition == 3));

            bool bInstallServer = (!AdvanceEdition || FsCheck == "1");
            if (bInstallServer)
            {
                lansarel.RefreshDesktop();
                LansaRelLog.Log("Commit :Updated Desktop.", LansaRelLog.LogingType.Information);
                try
                {
                    LansaRelLog.Log("Commit :Start LansaRel service.", LansaRelLog.LogingType.Information);
                    lansarel.StartService("LansaRel Service");
                }
                catch
                {
                }

                // The folders are hidden here and made visible again by Uninstall and Rollback.
                SetLansaRelFoldersAttribute(true);

                try
                {
                    if (GetEdition() == 0)
                    {
                        ProcessStartInfo info = new ProcessStartInfo(lansarel.TargetDir + "\\bin\\LansaRel.exe", "background");
                        // The process is started without waiting for it.
                        Process.Start(info);
                    }
                }
                catch
                {
                }


            }


            try
            {
                base.Commit(savedState);

            }
            catch (Exception e)
            {
                LansaRelLog.Log("Commit :Could not commit.\r\n" + e.Message, e);
                throw new Exception(RC.Exceptions.CanNotContinue + "\r\n" + e.Message);
            }

        }

        /// <summary>
        /// Reverses Install. It kills running LansaRel processes and removes the add-in, ODMA, COM,
        /// service, firewall and folder-attribute changes. Then it uses the Upgrade registry key
        /// and a Yes/No prompt to decide whether to delete the instances and data, or keep them and
        /// write recovery data into InstallRoot. The SMTP binding and the event source are removed
        /// last, before base.Uninstall.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {

            string FsCheck = "";
            string EcCheck = "";

            try
            {
                FsCheck = savedState["FsCheck"].ToString();
                EcCheck = savedState["EcCheck"].ToString();
            }
            catch
            {
            }

            int Edition = GetEdition();
            bool AdvanceEdition = ((Edition == 2) || (Edition == 3)); ;
            try
            {
                // Every process named LansaRel is killed. An exception on any one of them ends the
                // loop for the rest.
                foreach (Process p in Process.GetProcessesByName("LansaRel"))
                    p.Kill();
            }
            catch
            {
            }

            // Both kinds of add-in are removed first. Then the stored OfficeAddin and OutlookAddin
            // values are removed, so a later install given empty options cannot read those choices
            // back.
            SetOfficeAddInsRegistryKeys(false, false);
            RemoveAddInsRegistryOptions();

            SetODMARegistryKeys(true);

            try
            {
                lansarel.TargetDir = Context.Parameters["InstallDir"].ToString();
                string ModulePath = lansarel.TargetDir + "bin\\" + ClientName;
                UnRegAsm(ModulePath);
                LansaRelLog.Log("Uninstall :Unregistered LansaRel components.", LansaRelLog.LogingType.Information);

            }
            catch
            {
            }
            LansaRelLog.Log("Uninstall :Stop LansaRel service.", LansaRelLog.LogingType.Information);
            // This call is not inside a try, so an exception here leaves Uninstall.
            lansarel.StopService("LansaRel Service");

            // The range values are unboxed from the returned array, and the inclusive loop mirrors
            // the one Install used to open the ports.
            Core.Wrapper w = new Core.Wrapper(lansarel.TargetDir + "\\bin", false);

            try
            {
                Array Range = w.ClientChanelPortRange();
                for (int I = (int)Range.GetValue(0); I <= (int)Range.GetValue(1); I++)
                    RemovePort(I, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);

                RemovePort(11000, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP);

                RemoveFromPermissionsList(lansarel.TargetDir + "bin\\fshost.exe");
            }
            catch
            {
            }

            SetLansaRelFoldersAttribute(false);



            try
            {
                // An existing Upgrade key marks this run as part of an upgrade. The key is deleted
                // once it is found, so only the first phase that sees it treats the run as an
                // upgrade.
                string UpgradeKeyRaw = @"SOFTWARE\TORTEZA\LansaRel\Upgrade";
                RegistryKey UpgradeKey = Registry.LocalMachine.OpenSubKey(UpgradeKeyRaw);
                if (UpgradeKey != null)
                {
                    Upgrade = true;
                    UpgradeKey.Close();
                    Registry.LocalMachine.DeleteSubKey(UpgradeKeyRaw);
                }
            }
            catch
            {
                Upgrade = false;
            }
            // Starts true, and only a No answer to the prompt leaves it true. An upgrade, or
            // edition 2 or 3 without FsCheck, never shows the prompt, so RemoveData stays true.
            bool RemoveData = true;
            string InstallRootKey = @"SOFTWARE\TORTEZA\LansaRel\InstallRoot";
            if (!Upgrade)
            {
                if (!AdvanceEdition || (FsCheck == "1"))
                {

                    try
                    {
                        // The prompt is owned by the setup dialog when one is found under either
                        // window class; otherwise it has no owner.
                        IntPtr hWnd = FindWindow("MsiDialogCloseClass", Context.Parameters["ProductName"].ToString());
                        if (hWnd == IntPtr.Zero)
                            hWnd = FindWindow("#32770", Context.Parameters["ProductName"].ToString());

                        DialogResult r = MessageBox.Show(hWnd == IntPtr.Zero ? null : new Win32Helper(hWnd), RC.Messages.RemoveDocuments, RC.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        // RemoveData is true only for a No answer. In that case every enumerated
                        // instance is removed together with its data, and for editions 2 and 3 the
                        // IIS virtual directory is also removed. A Yes answer keeps the instances.
                        RemoveData = (r == DialogResult.No);

                        if (RemoveData)
                        {
                            ArrayList instances = w.EnumApplicationInstances();
                            for (int i = 0; i < instances.Count; i++)
                                w.RemoveInstance(instances[i].ToString(), RemoveData);

                            if (AdvanceEdition)
                            {
                                try
                                {
                                    WebServer.IISRemoveVirtualDirectory("LansaRel Remoting Service");
                                }
                                catch
                                {
                                }
                            }


                        }

                    }
                    catch (Exception e)
                    {
                        LansaRelLog.Log("LansaRel.Remove :Remove failed.\r\n" + e.Message, e);
                    }

                }
                try
                {
                    // Per-user settings are removed on every uninstall that is not an upgrade,
                    // whatever the prompt answer.
                    Registry.CurrentUser.DeleteSubKeyTree(@"Software\TORTEZA\LansaRel");
                }
                catch
                {
                }

                try
                {
                    // The parent key is deleted only when no other subkeys remain under it.
                    using (Microsoft.Win32.RegistryKey rkWSS = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA"))
                    {
                        if (rkWSS != null && rkWSS.SubKeyCount == 0)
                        {
                            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\TORTEZA");
                        }
                    }
                }
                catch { }


            }




            try
            {// delete temp files

                // Temporary *.tmp files in bin are deleted in every case; a failure on one file
                // stops the rest.
                string[] files = System.IO.Directory.GetFiles(lansarel.TargetDir + "bin", "*.tmp");
                foreach (string file in files)
                    System.IO.File.Delete(file);
            }
            catch
            {
            }


            if (!AdvanceEdition || (FsCheck == "1"))
            {
                // When data is removed, Log and Config are deleted unless this is an upgrade, and
                // InstallRoot is deleted with no error if it is absent. When data is kept,
                // InstallRoot gets Path1 and RecoveryData for a later Recovery install.
                if (RemoveData)
                {
                    if (!Upgrade)
                    {
                        try
                        {
                            Directory.Delete(lansarel.TargetDir + "Log", true);
                        }
                        catch
                        {
                        }
                        try
                        {
                            Directory.Delete(lansarel.TargetDir + "Config", true);
                        }
                        catch
                        {
                        }
                    }

                    Registry.LocalMachine.DeleteSubKey(InstallRootKey, false);

                }
                else
                {
                    try
                    {
                        RegistryKey fsr = Registry.LocalMachine.OpenSubKey(InstallRootKey, true);
                        if (fsr != null)
                        {
                            fsr.SetValue("Path1", lansarel.TargetDir);
                            string InstancePath = "";
                            string InstanceConnectionString = "";
                            // FileStoragePath and ConnectionString come from the first row of the
                            // first table in Instance.config. Both stay empty if the file is
                            // missing or has no rows.
                            if (System.IO.File.Exists(lansarel.TargetDir + @"Config\Instance.config"))
                            {
                                System.Data.DataSet ds = new System.Data.DataSet();
                                ds.ReadXml(lansarel.TargetDir + @"Config\Instance.config");
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    InstancePath = ds.Tables[0].Rows[0]["FileStoragePath"].ToString();
                                    InstanceConnectionString = ds.Tables[0].Rows[0]["ConnectionString"].ToString();
                                }

                            }
                            // unicode is always 0 here and fills the second field of the record.
                            int unicode = 0;
                            string ver = "";
                            try
                            {
                                ver = Context.Parameters["ProductVersion"].ToString();
                            }
                            catch
                            {
                            }
                            // Example: InstancePath "D:\S\", connection "x" and version "2.0" give
                            // "D:\S\|0|x|2.0". Each character is stored as its code plus one, so
                            // '0' (48) becomes byte 49. A character with code 255 or higher makes
                            // Convert.ToByte throw; the catch below logs it, after Path1 has
                            // already been written.
                            string st = InstancePath + "|" + unicode.ToString() + "|" + InstanceConnectionString + "|" + ver;
                            byte[] b = new byte[st.Length];
                            for (int i = 0; i < st.Length; i++)
                                b[i] = Convert.ToByte(st[i] + 1);


                            // Stored as a binary registry value of the same length as the record
                            // string.
                            fsr.SetValue("RecoveryData", b);
                            fsr.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        LansaRelLog.Log("LansaRel.Remove :Recovery data failed.\r\n" + e.Message, e);
                    }

                }
            }
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree("Software\\Redemption\u0007\u0007");
            }
            catch
            {
            }

            try
            {
                Registry.LocalMachine.DeleteSubKeyTree("Software\\Redemption\u0007\u0007");
            }
            catch
            {
            }

            lansarel.RefreshDesktop();


            // The binding is removed for editions 2 and 3 when EcCheck was "1", although Install
            // adds it only for edition 2.
            if (AdvanceEdition && (EcCheck == "1"))
            {
                try
                {
                    if (Exist("1", "onarrival", "CatchallSink"))
                        UnregisterSink("1", "onarrival", "CatchallSink");
                }

                catch
                {
                }


            }
            try
            {
                // Removes the event source that Install created.
                System.Diagnostics.EventLog.DeleteEventSource("LansaRel");
            }
            catch
            {
            }
            base.Uninstall(savedState);

        }

        /// <summary>
        /// Undoes a failed install. For the server part it makes the same removals as Uninstall,
        /// but removes instances without asking. It also unregisters the two native DLLs through
        /// their DllUnregisterServer entry points, and deletes Log and Config unless the Upgrade
        /// key was present. The SMTP binding and the event source are handled outside the
        /// server-part condition. A failure in base.Rollback is only logged.
        /// </summary>
        public override void Rollback(IDictionary savedState)
        {
            string FsCheck = "";
            string EcCheck = "";

            try
            {
                FsCheck = savedState["FsCheck"].ToString();
                EcCheck = savedState["EcCheck"].ToString();
            }
            catch { }

            int Edition = GetEdition();
            bool AdvanceEdition = ((Edition == 2) || (Edition == 3));
            if (!AdvanceEdition || (FsCheck == "1"))
            {
                try
                {
                    foreach (Process p in Process.GetProcessesByName("LansaRel"))
                        p.Kill();
                }
                catch
                {
                }

                try
                {
                    lansarel.TargetDir = Context.Parameters["InstallDir"].ToString();
                    String ModulePath = lansarel.TargetDir + "bin\\" + ClientName;
                    UnRegAsm(ModulePath);
                    LansaRelLog.Log("Rollback :Unregistered LansaRel components.", LansaRelLog.LogingType.Information);

                }
                catch
                {
                }
                LansaRelLog.Log("Rollback :Stop LansaRel service.", LansaRelLog.LogingType.Information);
               
                // This call is not inside a try, so an exception here leaves Rollback.
                lansarel.StopService("LansaRel Service");

                SetOfficeAddInsRegistryKeys(false, false);                
                                
                SetLansaRelFoldersAttribute(false);

                SetODMARegistryKeys(true);

                lansarel.RefreshDesktop();
                try
                {
                    string UpgradeKeyRaw = @"SOFTWARE\TORTEZA\LansaRel\Upgrade";
                    RegistryKey UpgradeKey = Registry.LocalMachine.OpenSubKey(UpgradeKeyRaw);
                    if (UpgradeKey != null)
                    {
                        Upgrade = true;
                        UpgradeKey.Close();
                        Registry.LocalMachine.DeleteSubKey(UpgradeKeyRaw);
                    }
                }
                catch
                {
                    Upgrade = false;
                }

                if (!Upgrade)
                {
                    Core.Wrapper w = new Core.Wrapper(lansarel.TargetDir + "\\bin", false);


                    try
                    {
                        // Every instance is removed with its data, because removal passes true.
                        ArrayList instances = w.EnumApplicationInstances();
                        for (int i = 0; i < instances.Count; i++)
                            w.RemoveInstance(instances[i].ToString(), true);

                        if (AdvanceEdition)
                        {
                            try
                            {
                                WebServer.IISRemoveVirtualDirectory("LansaRel Remoting Service");
                            }
                            catch
                            {
                            }

                        }

                    }

                    catch (Exception e)
                    {
                        LansaRelLog.Log("LansaRel.Remove :Remove failed.\r\n" + e.Message, e);
                    }

                    try
                    {
                        Array Range = w.ClientChanelPortRange();
                        for (int I = (int)Range.GetValue(0); I <= (int)Range.GetValue(1); I++)
                            RemovePort(I, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);

                        RemovePort(11000, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP);

                        RemoveFromPermissionsList(lansarel.TargetDir + "bin\\fshost.exe");
                    }
                    catch
                    {
                    }

                    try
                    {
                        Registry.CurrentUser.DeleteSubKeyTree(@"Software\TORTEZA\LansaRel");
                    }
                    catch
                    {
                    }

                    try
                    {
                        using (Microsoft.Win32.RegistryKey rkWSS = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA"))
                        {
                            if (rkWSS != null && rkWSS.SubKeyCount == 0)
                            {
                                // DeleteSubKey is enough here because SubKeyCount was 0, so the
                                // key has no subkeys.
                                Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(@"Software\TORTEZA");
                            }
                        }
                    }
                    catch { }

                }

                try
                {
                    string[] files = System.IO.Directory.GetFiles(lansarel.TargetDir + "bin", "*.tmp");
                    foreach (string file in files)
                        System.IO.File.Delete(file);
                }
                catch
                {
                }


                if (!Upgrade)
                {
                    try
                    {
                        Directory.Delete(lansarel.TargetDir + "Log", true);
                    }
                    catch
                    {
                    }
                    try
                    {
                        Directory.Delete(lansarel.TargetDir + "Config", true);
                    }
                    catch
                    {
                    }
                }
                // InstallRoot is deleted even when the Upgrade key was found, with no error if it
                // is absent.
                Registry.LocalMachine.DeleteSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot", false);

                try
                {
                    Registry.CurrentUser.DeleteSubKeyTree("Software\\Redemption\u0007\u0007");
                }
                catch
                {
                }

                try
                {
                    Registry.LocalMachine.DeleteSubKeyTree("Software\\Redemption\u0007\u0007");
                }
                catch
                {
                }

                #region UnRegisterOfficeShim
                try
                {
                    UnRegisterOfficeShim();
                }
                catch
                {
                }
                try
                {
                    UnRegisterRedemption();
                }
                catch
                {
                }
                #endregion

            }
            if (AdvanceEdition && (EcCheck == "1"))
            {
                try
                {
                    if (Exist("1", "onarrival", "CatchallSink"))
                        UnregisterSink("1", "onarrival", "CatchallSink");
                }

                catch
                {
                }


            }

            try
            {
                System.Diagnostics.EventLog.DeleteEventSource("LansaRel");
            }
            catch
            {
            }

            try
            {

                base.Rollback(savedState);
            }
            catch (Exception e)
            {
                LansaRelLog.Log("Rollback :" + e.Message, LansaRelLog.LogingType.Warning);
            }
        }

       

        /// <summary>
        /// Maps the default value of a fixed CLSID key under HKEY_CLASSES_ROOT to an edition
        /// number: CLSID_COMP gives 0, CLSID_COMP01 gives 1, CLSID_COMP10 gives 2 and CLSID_COMP11
        /// gives 3. A missing key, a missing value, any other text, a non-string value whose cast
        /// throws, or any registry error all give 0. Each phase calls it again, so the result
        /// follows the registry at the time of the call.
        /// </summary>
        private int GetEdition()
        {
            RegistryKey rk = null;
            int iEdition = 0;
            try
            {
                rk = Registry.ClassesRoot.OpenSubKey(@"CLSID\{97F5B473-43AC-4E6C-8F53-FF6663CDE1CA}");

                if (rk != null)
                {

                    switch ((string)rk.GetValue(null))
                    {
                        case "CLSID_COMP":
                            iEdition = 0;
                            break;
                        case "CLSID_COMP01":
                            iEdition = 1;
                            break;
                        case "CLSID_COMP10":
                            iEdition = 2;
                            break;
                        case "CLSID_COMP11":
                            iEdition = 3;
                            break;
                        default:
                            iEdition = 0;
                            break;
                    }
                }
            }
            catch
            {
            }

            finally
            {
                if (rk != null)
                    rk.Close();
            }

            return iEdition;


        }





        /// <summary>
        /// Registers an assembly for COM with its code base, first in process through
        /// RegistrationServices. If loading or registering throws, it runs Regasm.exe with
        /// /codebase from the framework InstallRoot folder plus this assembly's runtime version
        /// folder, and waits for it to exit. When InstallRoot is an empty string, no process is
        /// started.
        /// </summary>
        private void RegAsm(string ModulePath)
        {
            try
            {

                System.Reflection.Assembly Server = System.Reflection.Assembly.LoadFrom(ModulePath);
                System.Runtime.InteropServices.RegistrationServices regSvc = new System.Runtime.InteropServices.RegistrationServices();
                regSvc.RegisterAssembly(Server, AssemblyRegistrationFlags.SetCodeBase);
                return;
            
            }
            catch
            {
                string framework = "";
                RegistryKey FramworkRoot = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework");
                if (FramworkRoot != null)
                {
                    // InstallRoot is read as a string, and the runtime folder name and Regasm.exe
                    // are appended to it.
                    framework = (string)FramworkRoot.GetValue("InstallRoot");
                    FramworkRoot.Close();

                }
                if (framework.Length > 0)
                {
                    framework += System.Reflection.Assembly.GetExecutingAssembly().ImageRuntimeVersion + @"\Regasm.exe";
                    // The module path is quoted so that a path with spaces reaches Regasm as a
                    // single argument, and /codebase matches the SetCodeBase flag of the
                    // in-process attempt.
                    ProcessStartInfo procInfo = new ProcessStartInfo(framework, "\"" + ModulePath + "\" /codebase");
                    procInfo.CreateNoWindow = true;
                    procInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    Process p = Process.Start(procInfo);
                    p.WaitForExit();
                }
            }


        }

        /// <summary>
        /// Unregisters in process only, with no Regasm fallback. Any load or unregistration error
        /// goes to the caller, and every caller ignores it.
        /// </summary>
        private void UnRegAsm(string ModulePath)
        {
            System.Reflection.Assembly Server = System.Reflection.Assembly.LoadFrom(ModulePath);
            System.Runtime.InteropServices.RegistrationServices regSvc = new System.Runtime.InteropServices.RegistrationServices();
            regSvc.UnregisterAssembly(Server);
        }

        /// <summary>
        /// With Remove true it deletes the ODMA32 FSphere tree under HKEY_CLASSES_ROOT; that call
        /// throws when the key is absent, and the error is logged. With Remove false it creates
        /// that key with a default value pointing at bin\fsodma.dll and a FullName subkey, and
        /// makes sure the ODMA32 ANSIonNT key exists under HKEY_LOCAL_MACHINE. Every error is
        /// logged as a warning.
        /// </summary>
        private void SetODMARegistryKeys(bool Remove)
        {
            try
            {
                if (Remove)
                {
                    Registry.ClassesRoot.DeleteSubKeyTree(@"ODMA32\FSphere");
                }
                else
                {
#region ODMA32
                    RegistryKey ODMA32 = Registry.ClassesRoot.CreateSubKey(@"ODMA32\\FSphere");
                    if (ODMA32 != null)
                    {
                        RegistryKey tmp;
                        tmp = ODMA32.CreateSubKey(@"DEFAULT");
                        ODMA32.SetValue("", lansarel.TargetDir + "\\bin\\fsodma.dll");
                        tmp = ODMA32.CreateSubKey("FullName");
                        if (tmp != null)
                        {
                            tmp.SetValue("", "LansaRel DMS (32 bit)");
                            tmp.Close();
                        }
                        ODMA32.Close();
                    }

                    RegistryKey tmpKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\ODMA32\ANSIonNT");
                    tmpKey.Close();
#endregion
                }
            }
            catch (Exception e)
            {
                LansaRelLog.Log(e.Message, LansaRelLog.LogingType.Warning);
            }
        }

        /// <summary>
        /// Creates or deletes add-in keys under HKEY_LOCAL_MACHINE: the Outlook key when outlook is
        /// true, and the Z.LansaRel.OfficeAddin key under each of the five host paths when others
        /// is true. Each created key gets FriendlyName, Description and LoadBehavior 3, and
        /// deletion passes false so absent keys are not errors. The two parts have separate try
        /// blocks, so a failure in the Outlook part does not stop the Office part.
        /// </summary>
        private void SetOfficeAddInsRegistryKeys(bool outlook, bool others)
        {
            try
            {
                if (outlook)
                {
                    #region OutlookAddin
                    RegistryKey outlookAddin = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Office\Outlook\Addins\LansaRelOutlook.Connect");
                    if (outlookAddin != null)
                    {
                        outlookAddin.SetValue("FriendlyName", "LansaRel.Outlook");
                        outlookAddin.SetValue("Description", "LansaRel Outlook Addin");
                        outlookAddin.SetValue("LoadBehavior", 3);
                        outlookAddin.Close();
                    }
                    #endregion
                }
                else
                {
                    #region Remove OutlookAddin
                    RegistryKey rk = Registry.LocalMachine;
                    rk.DeleteSubKey(@"SOFTWARE\Microsoft\Office\Outlook\Addins\LansaRelOutlook.Connect", false);

                    rk.Close();          
                    #endregion
                }
            }
            catch (Exception e)
            {
                LansaRelLog.Log(e.Message, LansaRelLog.LogingType.Warning);
            }
            try
            {
                int I = 0;
                string[] OfficeAddins = new string[] { @"Office\Word", @"Office\Excel", @"Office\PowerPoint", @"Visio", @"Office\MS Project" };


                if (others)
                {
                    #region Office Addins
                    for (I = 0; I < OfficeAddins.Length; I++)
                    {
                        RegistryKey OfficeAddIn = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\" + OfficeAddins[I] + @"\Addins\Z.LansaRel.OfficeAddin");
                        if (OfficeAddIn != null)
                        {
                            OfficeAddIn.SetValue("FriendlyName", "LansaRel.Office");
                            OfficeAddIn.SetValue("Description", "LansaRel Office Addin");
                            OfficeAddIn.SetValue("LoadBehavior", 3);
                            OfficeAddIn.Close();
                        }

                    }
                    #endregion
                }
                else
                {
                    #region Remove Office Addins
                    RegistryKey OfficeAddIns = Registry.LocalMachine;

                    for (I = 0; I < OfficeAddins.Length; I++)
                    {
                        OfficeAddIns.DeleteSubKey(@"SOFTWARE\Microsoft\" + OfficeAddins[I] + @"\Addins\Z.LansaRel.OfficeAddin", false);
                    }

                    OfficeAddIns.Close();
                    #endregion
                }
            }
            catch (Exception e)
            {
                LansaRelLog.Log(e.Message, LansaRelLog.LogingType.Warning);
            }
        }

        /// <summary>
        /// When all three options are non-empty, they are saved as OfficeAddin, OutlookAddin and
        /// AdobePlugin under InstallRoot. Otherwise all three are overwritten through ref with the
        /// saved values; for example, Othercheck "" with OutCheck "1" and AdobeCheck "0" are all
        /// replaced by what an earlier run stored. The reads stop at the first missing value, so
        /// options before it take the saved value and later ones keep what was passed.
        /// </summary>
        private void SetAddInsRegistryOptions(ref string OfficeCheckOption, ref string OutlookCheckOption, ref string AdobeCheckOption)
        {            
            try
            {
                if (OfficeCheckOption != "" && OutlookCheckOption != ""  && AdobeCheckOption != "" ) 
                {
                    RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot");
                    if (rk != null)
                    {                        
                        try
                        {
                            rk.SetValue("OfficeAddin", OfficeCheckOption);
                            rk.SetValue("OutlookAddin", OutlookCheckOption);
                            rk.SetValue("AdobePlugin", AdobeCheckOption);
                        }
                        catch
                        {
                        }
                        rk.Close();
                    }
                }
                else
                {
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot");
                    if (rk != null)
                    {
                        try
                        {
                            OfficeCheckOption = rk.GetValue("OfficeAddin").ToString();
                            OutlookCheckOption = rk.GetValue("OutlookAddin").ToString();
                            AdobeCheckOption = rk.GetValue("AdobePlugin").ToString();
                        }
                        catch
                        {
                        }
                        rk.Close();
                    }
                }
            }
            catch (Exception e)
            {
                LansaRelLog.Log(e.Message, LansaRelLog.LogingType.Warning);
            }

        }


        /// <summary>
        /// Deletes the OfficeAddin and OutlookAddin values, with no error if either is absent, and
        /// skips the work when InstallRoot does not exist. It has no try, so a registry error goes
        /// to Uninstall.
        /// </summary>
        private void RemoveAddInsRegistryOptions()
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TORTEZA\LansaRel\InstallRoot", true);
            if (rk != null)
            {
                rk.DeleteValue("OfficeAddin", false);
                rk.DeleteValue("OutlookAddin", false);
                rk.Close();

            }
        }

       

        /// <summary>
        /// Sets the attributes of the Document Storage and CatalogIndex folders under TargetDir
        /// either to Hidden or to Normal, which replaces any other attributes they had. Each folder
        /// is handled on its own, so a missing folder does not stop the other.
        /// </summary>
        private void SetLansaRelFoldersAttribute(bool hidden)
        {
           FileAttributes dwAttributes = FileAttributes.Normal;

            if (hidden)
                dwAttributes = FileAttributes.Hidden;

            string[] LansaRelHiddenFold = new string[] { "Document Storage", "CatalogIndex" };
            DirectoryInfo dInfo = null;
            int I = 0;
            for (I = 0; I < LansaRelHiddenFold.Length; I++)
            {
                try
                {
                    dInfo = new DirectoryInfo(lansarel.TargetDir + "\\" + LansaRelHiddenFold[I]);
                    dInfo.Attributes = dwAttributes;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Applies version-dependent changes after an upgrade. An empty OldVersion is treated as
        /// 1.0.120. For versions below 2.2.134, the Privileges value in the second row of the first
        /// table in config\LansaRel.Roles.xml is replaced and the file is rewritten; for example,
        /// 2.1.9 is patched but 2.2.134 and 3.0 are not. A read or write error is logged, and the
        /// version is logged either way.
        /// </summary>
        private void UpgradeOldVersion(string OldVersion, string installpath)
        {
            if (OldVersion == "")
                OldVersion = "1.0.120";

            Version currentVersion = new Version(OldVersion);
            Version rolesFixVersion = new Version("2.2.134");

            try
            {
                if (currentVersion < rolesFixVersion)
                {
                    DataSet roles = new DataSet();
                    roles.ReadXml(installpath + @"\config\LansaRel.Roles.xml");
                    roles.Tables[0].Rows[1]["Privileges"] = "3677113";
                    roles.WriteXml(installpath + @"\config\LansaRel.Roles.xml");

                }
            }
            catch (Exception Ex)
            {
                LansaRelLog.Log("Upgrade old version : " + Ex.Message, Ex);
            }


            LansaRelLog.Log("Upgrade old version : version " + OldVersion + ".");

        }




        // Windows refuses a class that is not registered with a COMException (REGDB_E_CLASSNOTREG).
        // Mono, which has no COM activation, aborts the process in CreateInstance instead, so the
        // registration is looked up first.
        private static Type RegisteredClass(string clsid)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid))
                if (key == null) throw new COMException(null, unchecked((int)0x80040154));
            // The key is only checked for existence and is closed before the type is resolved from
            // the CLSID.
            return Type.GetTypeFromCLSID(new Guid(clsid));
        }

        /// <summary>
        /// Creates the firewall manager through RegisteredClass, so an unregistered class arrives
        /// as a COMException. The four methods below catch it and return false.
        /// </summary>
        private INetFwMgr NetFwV4Mgr()
        {
            Type comType = RegisteredClass("{304CE942-6E39-40D8-943A-B913C40C9CD4}");
            return Activator.CreateInstance(comType) as INetFwMgr;
        }

        /// <summary>
        /// A failure creating this object is not caught inside AddPort and goes to its caller.
        /// </summary>
        private INetFwOpenPort NetFwV4OpenPort()
        {
            Type comType = RegisteredClass("{0CA545C6-37AD-4A6C-BF92-9F7610067EF5}");
            return Activator.CreateInstance(comType) as INetFwOpenPort;
        }

        private INetFwAuthorizedApplication NetFwV4AuthorizedApplication()
        {
            Type comType = RegisteredClass("{EC9846B3-2762-4A6B-A214-6ACB603462D2}");
            return Activator.CreateInstance(comType) as INetFwAuthorizedApplication;
        }

        /// <summary>
        /// Returns false only when the firewall manager cannot be created; any later COM error
        /// propagates. On success it opens the port for all scopes in the current profile and
        /// allows unicast responses to multicast or broadcast on that profile.
        /// </summary>
        private bool AddPort(string name, int port, NET_FW_IP_PROTOCOL_ protocol, bool enabled)
        {
            INetFwMgr mgr = null;
            try
            {
                mgr = NetFwV4Mgr();

            }
            catch
            {
                return false;
            }

            INetFwOpenPort fwport = NetFwV4OpenPort();
            fwport.Enabled = enabled;
            fwport.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
            fwport.Name = name;
            fwport.Port = port;
            fwport.Protocol = protocol;

            INetFwProfile profile = mgr.LocalPolicy.CurrentProfile;
            profile.GloballyOpenPorts.Add(fwport);
            profile.UnicastResponsesToMulticastBroadcastDisabled = false;
            return true;
        }

        /// <summary>
        /// Removes the entry for this port and protocol from the current profile's globally open
        /// ports. Returns false only when the manager cannot be created.
        /// </summary>
        private bool RemovePort(int port, NET_FW_IP_PROTOCOL_ protocol)
        {
            INetFwMgr mgr = null;
            try
            {
                mgr = NetFwV4Mgr();

            }
            catch
            {
                return false;
            }


            INetFwProfile profile = mgr.LocalPolicy.CurrentProfile;
            profile.GloballyOpenPorts.Remove(port, protocol);
            return true;
        }

        /// <summary>
        /// Adds the executable at imageName as an authorized application for all scopes in the
        /// current profile; name is used only as its display name. Returns false only when the
        /// manager cannot be created.
        /// </summary>
        private bool AddToPermissionsList(string name, string imageName, bool enabled)
        {
            INetFwMgr mgr = null;
            try
            {
                mgr = NetFwV4Mgr();

            }
            catch
            {
                return false;
            }

            INetFwAuthorizedApplication authorizedApp = NetFwV4AuthorizedApplication();
            authorizedApp.Enabled = enabled;
            authorizedApp.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
            authorizedApp.Name = name;
            authorizedApp.ProcessImageFileName = imageName;

            INetFwProfile profile = mgr.LocalPolicy.CurrentProfile;
            profile.AuthorizedApplications.Add(authorizedApp);

            return true;
        }

        /// <summary>
        /// Removes the authorized application with this image path from the current profile.
        /// Returns false only when the manager cannot be created.
        /// </summary>
        private bool RemoveFromPermissionsList(string imageName)
        {
            INetFwMgr mgr = null;
            try
            {
                mgr = NetFwV4Mgr();

            }
            catch
            {
                return false;
            }

            INetFwProfile profile = mgr.LocalPolicy.CurrentProfile;
            profile.AuthorizedApplications.Remove(imageName);
            return true;
        }

        /// <summary>
        /// Searches the sources of the SMTP source type for the one named "smtpsvc " plus
        /// iInstance, for example "smtpsvc 1". Returns true as soon as one of its on-arrival
        /// bindings has the display name szDisplayName, and false when no source or binding
        /// matches.
        /// </summary>
        private bool Exist(string iInstance, string szEvent, string szDisplayName)
        {
            CEventManager oMgr = new CEventManager();
            IEventSourceType oSourceType = (IEventSourceType)oMgr.SourceTypes.Item(GUIDSourceType);
            string szDisplaySource = (@"smtpsvc " + iInstance);

            foreach (IEventSource oSource in oSourceType.Sources)
            {

                if (oSource.DisplayName == szDisplaySource)
                {
                    IEventBindings oBindings = (IEventBindings)((IEventBindingManager)oSource.GetBindingManager()).get_Bindings(GUIDComCatOnArrival);

                    foreach (IEventBinding oBinding in oBindings)
                    {
                        if (oBinding.DisplayName == szDisplayName)
                            return true;
                    }

                }

            }

            return false;


        }

        /// <summary>
        /// Adds a new on-arrival binding to each source named "smtpsvc " plus iInstance. It sets
        /// the display name, the sink class and Rule, then a Priority from GetNextPrio, and saves
        /// the binding. A negative priority is replaced by 24575. When no source has that name,
        /// nothing is added.
        /// </summary>
        private void RegisterSink(string iInstance, string szEvent, string szDisplayName, string szProgID, object szRule)
        {

            CEventManager oMgr = new CEventManager();
            IEventSourceType oSourceType = (IEventSourceType)oMgr.SourceTypes.Item(GUIDSourceType);
            string szDisplaySource = (@"smtpsvc " + iInstance);
            foreach (IEventSource oSource in oSourceType.Sources)
            {

                if (oSource.DisplayName == szDisplaySource)
                {
                    IEventBinding oBinding = ((IEventBindings)((IEventBindingManager)oSource.GetBindingManager()).get_Bindings(GUIDComCatOnArrival)).Add("");
                    oBinding.let_DisplayName(szDisplayName);
                    oBinding.let_SinkClass(szProgID);
                    oBinding.SourceProperties.Add("Rule", ref szRule);
                    object szPrio = GetNextPrio(oSource, GUIDComCatOnArrival);
                    if ((int)szPrio < 0)
                    {
                        szPrio = 24575;
                        oBinding.SourceProperties.Add("Priority", ref szPrio);
                    }
                    else
                        oBinding.SourceProperties.Add("Priority", ref szPrio);
                    oBinding.Save();


                }

            }


        }

        /// <summary>
        /// Returns 0 when the catalog has no bindings. Otherwise it finds the lowest Priority among
        /// the bindings, with the search starting at 0, and adds 10. Example: priorities 24575 and
        /// 5 leave the minimum at 0 and give 10; priorities 100 and -3 give 7. The result -1 is
        /// reserved for a sum above Int16.MaxValue (32767).
        /// </summary>
        private int GetNextPrio(IEventSource oSource, string GUIDComCat)
        {
            int i, retval = 0, prio = 0;

            IEventBindings oBindings = (IEventBindings)((IEventBindingManager)oSource.GetBindingManager()).get_Bindings(GUIDComCat);
            if (oBindings.Count != 0)
            {
                prio = 0;
                foreach (IEventBinding oBinding in oBindings)
                {
                    object szPro = "Priority";
                    i = Convert.ToInt32(oBinding.SourceProperties.Item(ref szPro));
                    if (i <= prio)
                        prio = i;
                }

                if (prio + 10 > System.Int16.MaxValue) retval = -1;
                else retval = prio + 10;
            }

            return retval;



        }

        /// <summary>
        /// Removes, by its ID, each on-arrival binding named szDisplayName on each source named
        /// "smtpsvc " plus iInstance. Nothing happens when no source or binding matches.
        /// </summary>
        private void UnregisterSink(string iInstance, string szEvent, string szDisplayName)
        {
            CEventManager oMgr = new CEventManager();
            IEventSourceType oSourceType = (IEventSourceType)oMgr.SourceTypes.Item(GUIDSourceType);
            string szDisplaySource = (@"smtpsvc " + iInstance);
            foreach (IEventSource oSource in oSourceType.Sources)
            {

                if (oSource.DisplayName == szDisplaySource)
                {
                    IEventBindings oBindings = (IEventBindings)((IEventBindingManager)oSource.GetBindingManager()).get_Bindings(GUIDComCatOnArrival);

                    foreach (IEventBinding oBinding in oBindings)
                    {



                        if (oBinding.DisplayName == szDisplayName)
                        {
                            object ID = oBinding.ID;
                            oBindings.Remove(ref ID);
                        }
                    }

                }

            }
        }



    }

}
