/*
 * Hosts the backup and restore tool: its entry point, its wizard window and its command-line mode.
 * Main requires the current user to be in the Administrators role. With no arguments it runs the
 * wizard form, whose steps are registered when the form loads. With any argument it parses
 * switches through ExtractArg into Global settings and runs Global.BR.Backup or Restore directly,
 * writing to the console. Both paths give Global.BR the same kinds of settings before starting.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using LansaRel.Controls;
using LansaRel.Win32.Shell;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.IO;

namespace LansaRel.BackupRestore
{
    public class Wizard : LansaRel.Controls.BaseWizard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        
        public Wizard()
        {
            InitializeComponent();

            Icon = System.Drawing.Icon.FromHandle(API.ExtractIcon(IntPtr.Zero, Application.ExecutablePath, 0));
            this.Text = RC.Wizard.Title;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			// 
			// wizardTop
			// 
			this.wizardTop.Name = "wizardTop";
			this.wizardTop.Size = new System.Drawing.Size(494, 64);
			// 
			// cancel
			// 
			this.cancel.Name = "cancel";
			// 
			// back
			// 
			this.back.Name = "back";
			// 
			// next
			// 
			this.next.Name = "next";
			// 
			// panelStep
			// 
			this.panelStep.BackColor = System.Drawing.SystemColors.Control;
			this.panelStep.DockPadding.All = 8;
			this.panelStep.Location = new System.Drawing.Point(0, 66);
			this.panelStep.Name = "panelStep";
			this.panelStep.Size = new System.Drawing.Size(494, 273);
			// 
			// Wizard
			// 
			this.AllowClose = LansaRel.Controls.AllowClose.Yes | LansaRel.Controls.AllowClose.Prompt;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(494, 379);
			this.FirstStepName = "Step1";
			this.Name = "Wizard";
            this.Text = "Form1";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Wizard_Closing);
            this.LoadSteps += new System.EventHandler(this.Form1_LoadSteps);
		}
		#endregion
        
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Tokens come from the raw Environment.CommandLine: a double-quoted run counts as one
            // token, otherwise each run of non-space characters does, and quotes are then
            // stripped. The first token is the program path, so ExtractArg starts at index 1.
            // Example: app.exe /backup /out "C:\My Backups\" gives four tokens, the last being
            // C:\My Backups\ with its trailing backslash.
            Regex rx = new Regex(@"""[^""]*""|\S+$?");
            MatchCollection list = rx.Matches(Environment.CommandLine);
            string[] CommandLine = new string[list.Count];
            int i = 0;
            foreach (Match m in list)
                CommandLine[i++] = m.Value.Replace("\"","");

       		// Both modes stop here with an error message unless the current Windows identity is in
       		// the built-in Administrators role.
       		WindowsPrincipal wp = new WindowsPrincipal(WindowsIdentity.GetCurrent());
			if ( wp.IsInRole(WindowsBuiltInRole.Administrator) == false ) 
			{
				MessageBox.Show(RC.Messages.MustbeAdmin, RC.Wizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error );
				return;
			}

            // args only decides which mode runs; the switches themselves are read from the regex
            // tokens.
            if (args != null && args.GetLength(0) > 0)
            {
                BackupRestore(CommandLine);
            }
            else
            {
                Application.Run(new Wizard());
            }

        }

        /// <summary>
        /// Step2 is registered twice, as Step2 with true and as Step2.5 with false; the wizard
        /// starts at Step1, and Step4 names Step5 as its next step.
        /// </summary>
        private void Form1_LoadSteps(object sender, System.EventArgs e)
        {
            AddStep("Step1", new LansaRel.BackupRestore.Step1());
            AddStep("Step2", new LansaRel.BackupRestore.Step2(true));
            AddStep("Step2.5", new LansaRel.BackupRestore.Step2(false));
            AddStep("Step3", new LansaRel.BackupRestore.Step3());
            AddStep("Step4", new LansaRel.BackupRestore.Step4());
            AddStep("Step5", new LansaRel.BackupRestore.Step5());
        }

        private void Wizard_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only a close with a Cancel result asks for confirmation; answering No keeps the
            // window open.
            if (this.DialogResult == DialogResult.Cancel)
            {
                if (MessageBox.Show(RC.Messages.QuitPrompt, RC.Wizard.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }
        
        /// <summary>
        /// Applies the switches to Global. It returns false, after printing the parameter error to
        /// the console, on an unknown switch or on a missing or refused value. Switches match
        /// without regard to case. Parsing stops at the first failure, but the instance-name step
        /// at the end still runs.
        /// </summary>
        private static bool ExtractArg(string[] args)
        {
            bool bSuccess = true;
            
            int i, n;
            int argc = args.GetLength(0);

            for (i = 1; i < argc; i++)
            {
                if ( args[i].ToLower() == "/space" )
                {
                    // /space takes an optional value; when it is last or is followed by another
                    // switch, the instance name becomes null.
                    if( i+1 >= argc || args[i+1][0] == '/' )
                    {
                        Global.sInstanceName = null;
                    }
                    else
                    {
                        Global.sInstanceName = args[++i];
                    }
                      
                }
                else if (args[i].ToLower() == "/in")
                {
                    // /in is refused while backup mode is set, and /out is refused below unless it
                    // is set. So when the mode must change, /backup or /restore has to come before
                    // the file switch.
                    if (i + 1 >= argc || args[i + 1][0] == '/' || Global.bDoBackup == true)
                    {
                        bSuccess = false;
                        break;
                    }
                    Global.sPackagedFile = args[++i];
                }
                else if (args[i].ToLower() == "/out")
                {
                    if (i + 1 >= argc || args[i + 1][0] == '/' || Global.bDoBackup == false)
                    {
                        bSuccess = false;
                        break;
                    }

                    Global.sPackagedFile = args[++i];

                    // Only a path ending in a separator has no file name; it is treated as a
                    // folder and a numbered file name for today is created in it. Example: with
                    // backup.<today>.1, .3 and .old present, .old does not parse, the highest
                    // number is 3, and the file becomes backup.<today>.4.
                    if (Path.GetFileName(Global.sPackagedFile) == "")
                    {
                        string pattern = "backup." + DateTime.Now.ToString("yyyy-MM-dd") + ".";
                        string[] files = Directory.GetFiles(Global.sPackagedFile, pattern+ "*");
                        int num = 0;
                        foreach (string file in files)
                        {
                            int iuse = file.LastIndexOf(".");
                            if (!int.TryParse(file.Substring(iuse + 1), out iuse)) continue;
                            if (iuse > num) num = iuse;
                        }
                        Global.sPackagedFile += pattern + (num + 1);
                    }

                }
                else if (args[i].ToLower() == "/backup")
                {
                    Global.bDoBackup = true;
                }
                else if (args[i].ToLower() == "/restore")
                {
                    Global.bDoBackup = false;
                }
                else if (args[i].ToLower() == "/ignoredb")
                {
                    Global.ignoreDbBackupFile = true;
                }
                else
                {
                    bSuccess = false;
                    break;
                }

            }
            if (!bSuccess)
            {
                Console.WriteLine(RC.Wizard.ParameterError);                
            }

            // A non-null name keeps only the text after its last backslash, with a dot in front; a
            // name with no backslash becomes empty. Example: HOST\INST gives .INST, and INST gives
            // an empty string.
            if (Global.sInstanceName != null)
            {
                n = Global.sInstanceName.LastIndexOf("\\");
                if (n >= 0)
                {
                    Global.sInstanceName = Global.sInstanceName.Remove(0, n + 1);
                    Global.sInstanceName = "." + Global.sInstanceName;
                }
                else
                {
                    Global.sInstanceName = "";
                }
            }
            return bSuccess;
        }
        
        private static void BackupRestore( string[] args )
        {
            // Any exception ends the console run with its message and a failure exit code.
            try
            {
                if (ExtractArg(args) == false)
                {
                    return;
                }

                // Console mode is flagged on Global.BR, and the unpackaged path comes from Step2's
                // installation path rather than from Global as in Step4.
                Global.BR.bConsoleMode = true;
                Global.BR.sPackagedFile = Global.sPackagedFile;
                Global.BR.sUnPakagedPath = Step2.GetInstallationPath();
                Global.BR.sInstanceName = Global.sInstanceName;
                Global.BR.ignoreDbBackupFile = Global.ignoreDbBackupFile;
                if (Global.bDoBackup)
                {
                    Global.BR.Backup();
                }
                else
                {
                    Global.BR.Restore();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Environment.ExitCode = 1;
            }

        }
    }
}
