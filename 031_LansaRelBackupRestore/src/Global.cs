/*
 * Static fields shared across the program: a backup flag, package and unpack paths, an instance
 * name, a skip flag and counters, with the database and configuration counters starting at 1.
 */
namespace LansaRel.BackupRestore
{
  internal class Global
  {
    public static BackupRestore BR = new BackupRestore();
    public static bool bDoBackup;
    public static string sPackagedFile;
    public static string sUnPakagedPath;
    public static string sInstanceName;
	public static bool ignoreDbBackupFile;

    public static int iTotalDocStorage=0;
    public static int iTotalCatalogIndex=0;
    public static int iTotalDatabase = 1;
    public static int iTotalConfig = 1;
    public static int iTotalRestore=0;
  }
}
