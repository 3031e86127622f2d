/*
 * Supplies user-facing strings: the static constructor loads LansaRel.BackupRestore.xml from the
 * Config folder into a DataSet and keeps the first row of eight tables, and each nested class
 * reads one of those rows, one property per column. Each getter catches any failure, whether the
 * file, table or column is absent, and returns a built-in English text instead. Consts holds a
 * version marker compared by DataBase.
 */
using System;
using System.IO;
using System.Data;
using System.Reflection;

namespace LansaRel.BackupRestore
{
	internal class RC
	{
		/// <summary>
		/// The DataSet holds every table; the row fields below point at row 0 of one table each.
		/// </summary>
		private static DataSet rcDataset;
		private static DataRow labels;
		private static DataRow messages;

		private static DataRow wizard;
		private static DataRow step1;
		private static DataRow step2;
		private static DataRow step3;
		private static DataRow step4;
		private static DataRow step5;

		/// <summary>
		/// Assigning this from outside first runs the static constructor, which has already read
		/// the XML through ConfigPath, so a new value only affects later ConfigPath reads.
		/// </summary>
		public static string configPath = null;
		public static string ConfigPath
		{
			get
			{
				if (configPath == null)
				{
					configPath = Path.GetDirectoryName(Path.GetDirectoryName(
						Assembly.GetExecutingAssembly().CodeBase.Replace("file:///", "")
						)) + @"\Config\";
				}
				return configPath;
			}
		}
		/// <summary>
		/// Any failure is swallowed, so rows read before it keep their values and later ones stay
		/// null; getters reading a null row then throw and fall back to their built-in text.
		/// </summary>
		static RC()
		{
			try
			{
				rcDataset = new DataSet();
				rcDataset.ReadXml( ConfigPath + @"LansaRel.BackupRestore.xml" );
				
				labels   = rcDataset.Tables["Labels"].Rows[0];
				messages = rcDataset.Tables["Messages"].Rows[0];

				wizard   = rcDataset.Tables["Wizard"].Rows[0];
				step1    = rcDataset.Tables["Step1"].Rows[0];
				step2    = rcDataset.Tables["Step2"].Rows[0];
				step3    = rcDataset.Tables["Step3"].Rows[0];
				step4    = rcDataset.Tables["Step4"].Rows[0];
				step5    = rcDataset.Tables["Step5"].Rows[0];
			}
			catch
			{
			}
		}

		public class Consts
		{
			/// <summary>
			/// DataBase.AfterRestore compares its version argument with this value to decide
			/// whether to trim DocumentsTypeDriver paths.
			/// </summary>
			public const string VersionBefore188 = "-2.2.188";
			public const string VersionUndefined = "Undefined";
		}

		/// <summary>
		/// Button captions from the Labels row; '&amp;' marks the next letter as the Windows Forms
		/// keyboard access key.
		/// </summary>
		public class Labels
		{
			public static string Next
			{
				get
				{
					try
					{
						// A column holding DBNull yields an empty string, not the fallback,
						// because only an exception selects the fallback.
						return(RC.labels["Next"].ToString());
					}
					catch
					{
						return("&Next >");
					}
				}
			}

			public static string Back
			{
				get
				{
					try
					{
						return(RC.labels["Back"].ToString());
					}
					catch
					{
						return("< &Back");
					}
				}
			}

			public static string OK
			{
				get
				{
					try
					{
						return(RC.labels["OK"].ToString());
					}
					catch
					{
						return("OK");
					}
				}
			}

			public static string Cancel
			{
				get
				{
					try
					{
						return(RC.labels["Cancel"].ToString());
					}
					catch
					{
						return("Cancel");
					}
				}
			}
		}

		/// <summary>
		/// Prompt and error texts from the Messages row.
		/// </summary>
		public class Messages
		{
			public static string QuitPrompt
			{
				get
				{
					try
					{
						return(RC.messages["QuitPrompt"].ToString());
					}
					catch
					{
						return("The Backup/Restore is not yet completed. Are you sure you want to stop it?");
					}
				}
			}

			public static string MustbeAdmin
			{
				get
				{
					try
					{
						return(RC.messages["MustbeAdmin"].ToString());
					}
					catch
					{
						return("You need to be logged on as an administrator or a member of the built-in Windows' administrators group.\r\n" +
							"If you do not have administrative privileges for your computer, please contact your system administrator.");
					}
				}
			}
			/// <summary>
			/// Starts with a space, so the text placed before it needs no trailing space of its
			/// own.
			/// </summary>
			public static string SuccessfulCopied
			{
				get
				{
					try
					{
						return(RC.messages["SuccessfulCopied"].ToString());
					}
					catch
					{
						return(" copied successfully");
					}
				}
			}

			public static string FailedToCopy
			{
				get
				{
					try
					{
						return(RC.messages["FailedToCopy"].ToString());
					}
					catch
					{
						return(" has been failed to copy");
					}
				}
			}


			/// <summary>
			/// This and UnableToRestoreOracleDatabase are thrown by DataBase before any SQL runs
			/// when GetDatabaseType returns Oracle.
			/// </summary>
			public static string UnableToBackupOracleDatabase
			{
				get
				{
					try
					{
						return(RC.messages["UnableToBackupOracleDatabase"].ToString());
					}
					catch
					{
						return("Unable to backup an oracle database.");
					}
				}
			}

			public static string UnableToRestoreOracleDatabase
			{
				get
				{
					try
					{
						return(RC.messages["UnableToRestoreOracleDatabase"].ToString());
					}
					catch
					{
						return("Unable to restore the back up file to an oracle database.");
					}
				}
			}


			/// <summary>
			/// Thrown by RestoreDatabase when the backup file name is null or empty.
			/// </summary>
			public static string DatabaseBackupFileNotExist
			{
				get
				{
					try
					{
						return(RC.messages["DatabaseBackupFileNotExist"].ToString());
					}
					catch
					{
						return("There is not any database back up file to restore.");
					}
				}
			}
		}

		/// <summary>
		/// Wizard-wide title and the command-line error text from the Wizard row.
		/// </summary>
		public class Wizard
		{
			public static string Title
			{
				get
				{
					try
					{
						return(RC.wizard["Title"].ToString());
					}
					catch
					{
						return("LansaRel Backup and Restore Wizard");
					}
				}
			}

			public static string ParameterError
			{
				get
				{
					try
					{
						return(RC.wizard["ParameterError"].ToString());
					}
					catch
					{
						return("Error: unrecongnized or incomplete command line.");
					}
				}
			}
		}

		/// <summary>
		/// Welcome page texts from the Step1 row; the Step1 page reads all three.
		/// </summary>
		public class Step1
		{
			public static string Title
			{
				get
				{
					try
					{
						return(RC.step1["Title"].ToString());
					}
					catch
					{
						return("Welcome to the LansaRel Backup and Restore Wizard");
					}
				}
			}

			public static string Description
			{
				get
				{
					try
					{
						return(RC.step1["Description"].ToString());
					}
					catch
					{
						return("This wizard guides you through the steps to backup or restore LansaRel data.");
					}
				}
			}

			public static string Continue
			{
				get
				{
					try
					{
						return(RC.step1["Continue"].ToString());
					}
					catch
					{
						return("To continue, click Next.");
					}
				}
			}
		}

		/// <summary>
		/// Source and destination page texts from the Step2 row, with separate backup and restore
		/// wordings for the server and path descriptions and the skip-database option.
		/// </summary>
		public class Step2
		{
			public static string TitleSource
			{
				get
				{
					try
					{
						return(RC.step2["TitleSource"].ToString());
					}
					catch
					{
						return("Choose a Data Source");
					}
				}
			}

			/// <summary>
			/// Field captions here carry '&amp;' access keys, as in &amp;Data Source:, while the
			/// title texts do not.
			/// </summary>
			public static string DataSource
			{
				get
				{
					try
					{
						return(RC.step2["DataSource"].ToString());
					}
					catch
					{
						return("&Data Source:");
					}
				}
			}

			public static string TitleDestination
			{
				get
				{
					try
					{
						return(RC.step2["TitleDestination"].ToString());
					}
					catch
					{
						return("Choose a Destination");
					}
				}
			}

			public static string DataDestination
			{
				get
				{
					try
					{
						return(RC.step2["DataDestination"].ToString());
					}
					catch
					{
						return("Des&tination:");
					}
				}
			}

			public static string LansaRelServer
			{
				get
				{
					try
					{
						return(RC.step2["LansaRelServer"].ToString());
					}
					catch
					{
						return("LansaRel Server");
					}
				}
			}

			public static string FileSystemPath
			{
				get
				{
					try
					{
						return(RC.step2["FileSystemPath"].ToString());
					}
					catch
					{
						return("File System Path");
					}
				}
			}
		
			public static string ServerDescriptionBackup
			{
				get
				{
					try
					{
						return(RC.step2["ServerDescriptionBackup"].ToString());
					}
					catch
					{
						return("Specify server and document space to backup.");
					}
				}
			}

			public static string ServerDescriptionRestore
			{
				get
				{
					try
					{
						return( RC.step2["ServerDescriptionRestore"].ToString() );
					}
					catch
					{
						return("Specify the server and document space where you want to restore to.");
					}
				}
			}

			public static string Default
			{
				get
				{
					try
					{
						return( RC.step2["Default"].ToString() );
					}
					catch
					{
						return("(Local)");
					}
				}
			}

			public static string Server
			{
				get
				{
					try
					{
						return(RC.step2["Server"].ToString());
					}
					catch
					{
						return("&Server:");
					}
				}
			}

			public static string DocumentSpace
			{
				get
				{
					try
					{
						return(RC.step2["DocumentSpace"].ToString());
					}
					catch
					{
						return("D&ocument Space:");
					}
				}
			}

			public static string WindowsAuthentication
			{
				get
				{
					try
					{
						return(RC.step2["WindowsAuthentication"].ToString());
					}
					catch
					{
						return("Connect using the &current log on user");
					}
				}
			}

			public static string PathDescriptionBackup
			{
				get
				{
					try
					{
						return(RC.step2["PathDescriptionBackup"].ToString());
					}
					catch
					{
						return("Enter path and filename for the backup file.");
					}
				}
			}

			public static string PathDescriptionRestore
			{
				get
				{
					try
					{
						return(RC.step2["PathDescriptionRestore"].ToString());
					}
					catch
					{
						return("Enter path of the LansaRel backup you want to restore.");
					}
				}
			}

			/// <summary>
			/// Inside Step2 the simple name Path means this property, so System.IO.Path members
			/// there need the full name.
			/// </summary>
			public static string Path
			{
				get
				{
					try
					{
						return(RC.step2["Path"].ToString());
					}
					catch
					{
						return("&Path:");
					}
				}
			}

			public static string Browse
			{
				get
				{
					try
					{
						return(RC.step2["Browse"].ToString());
					}
					catch
					{
						return("&...");
					}
				}
			}
			public static string SelectFolderLabel
			{
				get
				{
					try
					{
						return(RC.step2["SelectFolderLabel"].ToString());
					}
					catch
					{
						return("Select the folder that data located in:");
					}
				}
			}

			/// <summary>
			/// IgnoreDbBackup and IgnoreDbRestore are the backup and restore wordings of the same
			/// option.
			/// </summary>
			public static string IgnoreDbBackup
			{
				get
				{
					try
					{
						return( RC.step2["IgnoreDbBackup"].ToString() );
					}
					catch
					{
						return("Do not backup LansaRel database.");
					}
				}
			}

			public static string IgnoreDbRestore
			{
				get
				{
					try
					{
						return( RC.step2["IgnoreDbRestore"].ToString() );
					}
					catch
					{
						return("Do not restore LansaRel database.");
					}
				}
			}



		}

		/// <summary>
		/// Summary page texts from the Step3 row.
		/// </summary>
		public class Step3
		{
			public static string Title
			{
				get
				{
					try
					{
						return(RC.step3["Title"].ToString());
					}
					catch
					{
						return("Start Backup and Restore");
					}
				}
			}
		
			public static string Description
			{
				get
				{
					try
					{
						return(RC.step3["Description"].ToString());
					}
					catch
					{
						return("You have successfully specified the information required to backup or restore data. Review the selections below and click on Next.");
					}
				}
			}

			public static string Summary
			{
				get
				{
					try
					{
						return(RC.step3["Summary"].ToString());
					}
					catch
					{
						return("&Summary:");
					}
				}
			}
		}

		/// <summary>
		/// Progress texts from the Step4 row: one for each of file storage, catalog index, database
		/// and configuration, plus a restore line.
		/// </summary>
		public class Step4
		{
			public static string Title
			{
				get
				{
					try
					{
						return(RC.step4["Title"].ToString());
					}
					catch
					{
						return("Performing Backup/Restore");
					}
				}
			}
			public static string FileStorage
			{
				get
				{
					try
					{
						return(RC.step4["FileStorage"].ToString());
					}
					catch
					{
						return("Performing Backup/Restore on File Storage.");
					}
				}
			}

			public static string CatalogIndex
			{
				get
				{
					try
					{
						return(RC.step4["CatalogIndex"].ToString());
					}
					catch
					{
						return("Performing Backup/Restore on Catalog Index.");
					}
				}
			}

			public static string Database
			{
				get
				{
					try
					{
						return(RC.step4["Database"].ToString());
					}
					catch
					{
						return("Performing Backup/Restore on Database.");
					}
				}
			}

			public static string Configuration
			{
				get
				{
					try
					{
						return(RC.step4["Configuration"].ToString());
					}
					catch
					{
						return("Performing Backup/Restore on Configuration.");
					}
				}
			}

			public static string Restore
			{
				get
				{
					try
					{
						return(RC.step4["Restore"].ToString());
					}
					catch
					{
						return("Performing Restore.");
					}
				}
			}
		}

		/// <summary>
		/// Completion page texts from the Step5 row: copied and failed texts for each part, the
		/// no-files text and the closing prompt.
		/// </summary>
		public class Step5
		{
			public static string Title
			{
				get
				{
					try
					{
						return(RC.step5["Title"].ToString());
					}
					catch
					{
						return("Backup/Restore Complete");
					}
				}
			}
			
			public static string Description
			{
				get
				{
					try
					{
						return(RC.step5["Description"].ToString());
					}
					catch
					{
						return("You have successfully completed the LansaRel Backup and Restore Wizard.");
					}
				}
			}

			/// <summary>
			/// Like the other copied and failed texts, this begins with a space so it can directly
			/// follow preceding text.
			/// </summary>
			public static string FileStorageCopied
			{
				get
				{
					try
					{
						return(RC.step5["FileStorageCopied"].ToString());
					}
					catch
					{
						return(" File Storage files have been copied.");
					}
				}
			}

			public static string CatalogIndexCopied
			{
				get
				{
					try
					{
						return(RC.step5["CatalogIndexCopied"].ToString());
					}
					catch
					{
						return(" Catalog Index files have been copied.");
					}
				}
			}

			public static string DatabaseCopied
			{
				get
				{
					try
					{
						return(RC.step5["DatabaseCopied"].ToString());
					}
					catch
					{
						return(" Database file has been copied.");
					}
				}
			}

			public static string ConfigurationCopied
			{
				get
				{
					try
					{
						return(RC.step5["ConfigurationCopied"].ToString());
					}
					catch
					{
						return(" Configuration file has been copied.");
					}
				}
			}

			/// <summary>
			/// Extracting has copied and failed texts here but no matching Step4 progress text.
			/// </summary>
			public static string ExtractingCopied
			{
				get
				{
					try
					{
						return(RC.step5["ExtractingCopied"].ToString());
					}
					catch
					{
						return(" Extracting files have been copied.");
					}
				}
			}

			public static string FileStorageFailed
			{
				get
				{
					try
					{
						return(RC.step5["FileStorageFailed"].ToString());
					}
					catch
					{
						return(" File Storage files have been failed.");
					}
				}
			}

			public static string CatalogIndexFailed
			{
				get
				{
					try
					{
						return(RC.step5["CatalogIndexFailed"].ToString());
					}
					catch
					{
						return(" Catalog Index files have been failed.");
					}
				}
			}

			public static string DatabaseFailed
			{
				get
				{
					try
					{
						return(RC.step5["DatabaseFailed"].ToString());
					}
					catch
					{
						return(" Database file has been failed.");
					}
				}
			}

			public static string ConfigurationFailed
			{
				get
				{
					try
					{
						return(RC.step5["ConfigurationFailed"].ToString());
					}
					catch
					{
						return(" Configuration file has been failed.");
					}
				}
			}

			public static string ExtractingFailed
			{
				get
				{
					try
					{
						return(RC.step5["ExtractingFailed"].ToString());
					}
					catch
					{
						return(" Extracting files have been failed.");
					}
				}
			}

			/// <summary>
			/// Unlike the per-part texts, this one has no leading space and stands on its own.
			/// </summary>
			public static string NoFileCopied
			{
				get
				{
					try
					{
						return(RC.step5["NoFileCopied"].ToString());
					}
					catch
					{
						return("No any files have been copied.");
					}
				}
			}
			/// <summary>
			/// Step3.Summary and this property share the fallback "&amp;Summary:" but read
			/// different rows, so each can be changed separately.
			/// </summary>
			public static string Summary
			{
				get
				{
					try
					{
						return(RC.step5["Summary"].ToString());
					}
					catch
					{
						return("&Summary:");
					}
				}
			}

			/// <summary>
			/// Last property of the Step5 row; a new string needs a matching column in that table,
			/// or it always shows its fallback.
			/// </summary>
			public static string ClickFinish
			{
				get
				{
					try
					{
						return(RC.step5["ClickFinish"].ToString());
					}
					catch
					{
						return("Click Finish to exit.");
					}
				}
			}

		}
	}
}
