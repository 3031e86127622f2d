using System;
using LansaRel.Core;
using System.Windows.Forms;
using LansaRel.DocumentRecovery.Wizard;
using System.IO;
using File = System.IO.File;

using System.Security.Principal;

namespace LansaRel.DocumentRecovery
{
	/// <summary>
	/// This class starts the document recovery application.
	/// </summary>
	class Start
	{
		/// <summary>
		/// The main program for the LansaRel Document Recovery Wizard
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// Non-administrators only see the error box; the wizard never opens for them.
			if(IsAdmin())
			{
				if(args.Length>0)
				{
					// Expected order is peer name, selector switch, selector value, then optional
					// source and version; the selector switch is only read when its value is
					// also present.
					GlobalDefinition.PeerDisplayName = args[0];
					switch(args.Length>2 ? args[1] : null)
					{
						case "/DocID":
							GlobalDefinition.docIDs.Add(args[2]);
							break;

						case "/DocIDsFile":
							TextReader t = File.OpenText(args[2]);
							// Only the first line of the file is read, as a semicolon-separated id
							// list; an empty line adds a single empty id, and an empty file makes
							// ReadLine return null and throw.
							GlobalDefinition.docIDs.AddRange(t.ReadLine().Split(';'));
							t.Close();
							break;

						case "/RDQL":
							TextReader tr = File.OpenText(args[2]);
							// Only the first line is taken as the query; later lines are ignored.
							GlobalDefinition.rdqlQuery = tr.ReadLine();
							tr.Close();
							break;

						default:
							break;
					}

					if(args.Length>3)
					{
						GlobalDefinition.source = args[3];
					}
					
					if(args.Length>4)
					{
						switch(args[4])
						{
							// Matching is exact and case-sensitive, so only this spelling selects
							// the current version; any other value leaves eVersion unchanged.
							case "Noraml":
								GlobalDefinition.eVersion = eVersions.Noraml;
								break;
							
							case "Removed":
								GlobalDefinition.eVersion = eVersions.Removed;
								break;

							default:
								break;
						}
					}
					// Set for any argument count above zero, even when the switch was
					// unrecognised, and Step1 then skips the document selection page.
					GlobalDefinition.callFormCmd = true;
				}

				DRWizard drw = new DRWizard();
				drw.ShowDialog();
			}
			else
			{
				MessageBox.Show(RC.Messages.MustbeAdmin, RC.Labels.WizardTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		/// <summary>
		/// Get the user to see if the user is in the Administrators group
		/// </summary>
		private static bool IsAdmin()
		{
			WindowsIdentity id = WindowsIdentity.GetCurrent();
			WindowsPrincipal pr = new WindowsPrincipal(id);
			return pr.IsInRole(WindowsBuiltInRole.Administrator);
		}
	}
}
