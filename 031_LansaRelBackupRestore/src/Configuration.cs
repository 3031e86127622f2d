/*
 * Carries the AuditEnabled setting and the machine name between an instance's config file and a
 * copy of Instance.config in the package folder. BeforeBackup writes that copy and AfterBackup
 * deletes it, returning false instead of throwing if the delete fails. AfterRestore reads the copy
 * from the unpacked folder, writes AuditEnabled back into the instance config, keeps MachineName
 * in a field and deletes the copy.
 */
using System;
using System.IO;

namespace LansaRel.BackupRestore
{
	public class Configuration
	{
		private string sPackagedPath;
		private string sUnPakagedPath;
		private string sInstanceName;
		private string sUnPackConfig;
		public string sConfigFile = "Instance.config";
		private string sMachineName = string.Empty;

		public Configuration( string vsPackagedPath, string vsUnPakagedPath, string vsInstanceName )
		{
			sPackagedPath = vsPackagedPath;
			sUnPakagedPath = vsUnPakagedPath;
			sInstanceName = vsInstanceName;
			// No separator is added between Config and the instance name: unpacked path C:\U with
			// instance Main gives C:\U\ConfigMain\Instance.config.
			sUnPackConfig = sUnPakagedPath + @"\Config" + sInstanceName + @"\" + sConfigFile;
		}

		public void BeforeBackup()
		{
			XMLUtility xmlUtility = new XMLUtility(sUnPackConfig);
			string auditEnabled = xmlUtility.GetDefinition("AuditEnabled");

			XMLUtility xmlUtility1 = new XMLUtility(sPackagedPath + @"\" + sConfigFile);
			xmlUtility1.SetDefinition("AuditEnabled", auditEnabled);
			xmlUtility1.SetDefinition("MachineName", System.Environment.MachineName );
		}

		public bool AfterBackup()
		{
			bool succeeded = true;
			try
			{
				File.Delete(sPackagedPath + @"\" + sConfigFile);
			}
			catch
			{
				succeeded = false;
			}

			return succeeded;
		}

		public void AfterRestore()
		{
			XMLUtility xmlUtility1 = new XMLUtility(sUnPakagedPath + @"\" + sConfigFile);
			string auditEnabled = xmlUtility1.GetDefinition("AuditEnabled");
			sMachineName = xmlUtility1.GetDefinition("MachineName");

			XMLUtility xmlUtility = new XMLUtility(sUnPackConfig);
			xmlUtility.SetDefinition("AuditEnabled", auditEnabled);

			File.Delete(sUnPakagedPath + @"\" + sConfigFile);
		}
	}
}
