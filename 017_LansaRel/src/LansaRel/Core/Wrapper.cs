/*
 * Loads the product's libraries by file path at run time and calls their members through
 * reflection, so this class needs no compile-time reference to them. The constructor fixes the
 * folder that every later call loads from. That folder is either the given one or, for an upgrade,
 * a fresh temporary folder holding copies of the listed libraries. Each public method then loads
 * one assembly from that folder and invokes one static member, or one method on a newly created
 * InstanceManager. Every method rethrows the caught exception's InnerException, so an error thrown
 * inside the invoked member surfaces as itself rather than wrapped in TargetInvocationException.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace LansaRel.Core   
{

	#region Wrapper class
    internal class Wrapper
	{
		/// <summary>
		/// Without IsUpgrade the given folder is used as is. With it, the later loads happen from
		/// copies, so the files in fsPath are not the ones loaded.
		/// </summary>
		public Wrapper( string fsPath , bool IsUpgrade)
		{
			string tmpdir = fsPath;
			if (IsUpgrade) 
			{
				// A registry version yields the same folder name on every run, so the delete below
				// clears copies left by an earlier run. A random name normally gives a new folder.
				tmpdir = System.IO.Path.GetTempPath() + GetTmpName();

				try
				{
					// Failures are ignored, for example when the folder does not exist yet.
					Directory.Delete(tmpdir, true);
				}
				catch{}

				try
				{
					Directory.CreateDirectory(tmpdir);			
				}
				catch{}
				// Only these files are copied. SetProductId falls back to the rule library only
				// when the core copy is missing, and in that case the constructor has already
				// returned to fsPath.
				string[] names = new string[]{	"LansaRel.Core.dll", 
												  "LansaRel.FileStorage.dll",
												  "LansaRel.Rdf.dll", 
												  "LansaRel.MAPI.dll",
												  "LansaRel.Win32.dll",
												  "Interop.MessengerAPI.dll",
												  "LansaRel.Multicast.dll",
												  "LansaRel.Events.dll",
												  "LansaRel.Packaging.dll",
												  "LansaRel.FileStorage.Setting.dll",
												  "LansaRel.Util.dll",
												  "Interop.CIODMLib.dll",
											      "Interop.MessengerUA.dll"
											  };
				// Each copy is tried on its own and a failure is skipped. File.Copy without
				// overwrite fails on an existing target, which the earlier delete normally
				// prevents.
				for (int i = 0; i<names.Length; i++)
				{
					try
					{
						File.Copy(fsPath+"\\"+names[i], tmpdir+"\\"+names[i]);
					}
					catch {}
				}
				// Without a copied LansaRel.Core.dll the copy cannot serve most calls, so the
				// original folder is used instead.
				if (!File.Exists(tmpdir+"\\LansaRel.Core.dll"))
					tmpdir = fsPath;
			}
			// With the system's separator at the end, the folder of Path + "\\X.dll" stays this folder
			// also where '\\' is no separator (Mono), so the libraries' dependencies are found beside them.
			this.Path = tmpdir + System.IO.Path.DirectorySeparatorChar;
		}
	
		/// <summary>
		/// Passes the key to the static SetProductID of whichever Edition type is found. Verify, by
		/// contrast, has no fallback library.
		/// </summary>
		public void SetProductId(string key)
		{
			try	
			{
				Assembly Assembly = null;
                Type tType = null;

                // When LansaRel.Core.dll is absent, the Edition type is taken from the rule
                // library instead.
                if (File.Exists(Path + "\\LansaRel.Core.dll"))
                {
                    Assembly = Assembly.LoadFrom(Path + "\\LansaRel.Core.dll");
                    tType = Assembly.GetType("LansaRel.Core.Edition");
                }

                else
                {
                    Assembly = Assembly.LoadFrom(Path + "\\LansaRel.EmailCapture.Rule.dll");
                    tType = Assembly.GetType("LansaRel.EmailCapture.Rule.Edition");
                }

				// The target argument is null because the member is static.
				tType.InvokeMember
				(
					"SetProductID",
					BindingFlags.InvokeMethod,
					null,
					null,
					new object[]{key}
				);
			}
			catch(Exception ex)
			{
				throw ex.InnerException;
			}
		}

		/// <summary>
		/// Calls the static Verify with no arguments, always from the core library.
		/// </summary>
		public void Verify()
		{
			try	
			{
				Assembly assembly = Assembly.LoadFrom(Path+"\\LansaRel.Core.dll");
				Type type = assembly.GetType("LansaRel.Core.Edition");
				type.InvokeMember
				(
					"Verify",	
					BindingFlags.InvokeMethod,
					null,
					null,
					new object[]{}
				);
			}
			catch(Exception ex)
			{
				throw ex.InnerException;
			}
		}

		public ArrayList EnumApplicationInstances()
		{
			try	
			{
				Assembly Assembly = Assembly.LoadFrom(Path+"\\LansaRel.Core.dll");
				Type Type = Assembly.GetType("LansaRel.Core.ApplicationInstances");
				// The cast throws if Enum returns anything other than an ArrayList.
				return (ArrayList) Type.InvokeMember
				(
					"Enum",	
					BindingFlags.InvokeMethod,
					null,
					null,
					new object[]{}
				);
			}
			catch(Exception ex)
			{
				throw ex.InnerException;
			}
		}

		public int[] ClientChanelPortRange()
		{
			try	
			{
				Assembly Assembly = Assembly.LoadFrom(Path+"\\LansaRel.Core.dll");
				Type Type = Assembly.GetType("LansaRel.Core.Environment");
				// Reads a static property, so BindingFlags.GetProperty is used instead of
				// InvokeMethod.
				return (int[]) Type.InvokeMember
				(
					"ClientChannelPortRange",	
					BindingFlags.GetProperty,
					null,
					null,
					new object[]{}
				);
			}
			catch(Exception ex)
			{
				throw ex.InnerException;
			}
		}

		public void SetClientChanelPortRange(int[] range)
		{
			try	
			{
				Assembly Assembly = Assembly.LoadFrom(Path+"\\LansaRel.Core.dll");
				Type Type = Assembly.GetType("LansaRel.Core.Environment");
		
				Type.InvokeMember
				(
					"ClientChannelPortRange",
					BindingFlags.SetProperty,
					null,
					null,
					new object[]{range}
				);
			}
			catch(Exception ex)
			{
				throw ex.InnerException;
			}
		}

		public void AddInstance(string name, string description, string connectionString, string fileStorageFolder,
			string fileStorageUser, string fileStoragePassword, string catalogFolder, eWebServerType webServerType)
		{
			try	
			{
				Assembly Assembly = Assembly.LoadFrom(Path+"\\LansaRel.Util.dll");

				// A new InstanceManager is created through its parameterless constructor on each
				// call, so no state is kept between calls here.
				object InstanceManager = Assembly.CreateInstance("LansaRel.Util.InstanceManager");

				InstanceManager.GetType().InvokeMember
				(
					"Add",
					BindingFlags.InvokeMethod,
					null,
					InstanceManager,
					new object[]{name,description,connectionString,fileStorageFolder,fileStorageUser,
									fileStoragePassword,catalogFolder,(int)webServerType}
				);
			}
			catch(Exception ex)
			{
				throw ex.InnerException;
			}
		}

		public void RemoveInstance(string name, bool deleteStorageFiles)
		{
			try	
			{
				Assembly Assembly = Assembly.LoadFrom(Path+"\\LansaRel.Util.dll");

				object InstanceManager = Assembly.CreateInstance("LansaRel.Util.InstanceManager");

				InstanceManager.GetType().InvokeMember
				(
					"Remove",
					BindingFlags.InvokeMethod,
					null,
					InstanceManager,
					new object[]{name,deleteStorageFiles}
				);
			}
			catch(Exception ex)
			{
				throw ex.InnerException;
			}
		}

        /// <summary>
        /// Both UpgradeInstance overloads invoke a member named Upgrade. Reflection picks the
        /// target overload that matches the argument count and types, here two strings.
        /// </summary>
        public void UpgradeInstance(string name, string OldVersion)
        {
            try
            {
                Assembly Assembly = Assembly.LoadFrom(Path + "\\LansaRel.Util.dll");

                object InstanceManager = Assembly.CreateInstance("LansaRel.Util.InstanceManager");

                InstanceManager.GetType().InvokeMember
                (
                    "Upgrade",
                    BindingFlags.InvokeMethod,
                    null,
                    InstanceManager,
                    new object[]{name,OldVersion}
                );
            }
            catch (Exception ex)
            {
                throw ex.InnerException;
            }
        }

		public void UpgradeInstance(string name, string description, string connectionString, string fileStorageFolder,
									string fileStorageUser, string fileStoragePassword, string catalogFolder, eWebServerType webServerType)
		{
			try	
			{
				Assembly Assembly = Assembly.LoadFrom(Path+"\\LansaRel.Util.dll");

				object InstanceManager = Assembly.CreateInstance("LansaRel.Util.InstanceManager");

				InstanceManager.GetType().InvokeMember
					(
					"Upgrade",
					BindingFlags.InvokeMethod,
					null,
					InstanceManager,
					new object[]{name,description,connectionString,fileStorageFolder,fileStorageUser,
									fileStoragePassword,catalogFolder,(int)webServerType}
					);
			}
			catch(Exception ex)
			{
				throw ex.InnerException;
			}
		}

		#region Privates

		/// <summary>
		/// Set once in the constructor and ends with a separator. Every method appends a file name
		/// to it.
		/// </summary>
		private string Path;

		/// <summary>
		/// Returns the registry Version value when it can be read and is not empty. Otherwise it
		/// returns a number string built from the clock.
		/// </summary>
		private string GetTmpName() {

			Microsoft.Win32.RegistryKey rdKey = null;

			try
			{
				rdKey	= Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORTEZA\\LansaRel");
				if (rdKey != null)
				{
					// If Version is absent, GetValue returns null and ToString throws. The empty
					// catch then lets the code fall through to the random name.
					string ver = rdKey.GetValue("Version").ToString();
					if (ver != "")
					{
						return ver;
					}
				}
			}
			catch {}
			finally
			{
				// Runs on every path, including the early return, so the key is always closed once
				// opened.
				if (rdKey != null)
				{
					rdKey.Close();
				}
			}
			DateTime now = DateTime.Now;
			Random rnd = new Random();

            // Random.Next(100, 999) gives 100 to 998. For example, month 3 with 500 gives "1500",
            // day 12 with 250 gives "3000", and hour 0 and millisecond 0 each give "0", so the
            // result is "1500300000".
            return ((now.Month * (rnd.Next(100, 999))).ToString() +
                    (now.Day * (rnd.Next(100, 999))).ToString() +
                    (now.Hour * (rnd.Next(100, 999))).ToString() +
                    (now.Millisecond * (rnd.Next(100, 999))).ToString());

        }

		#endregion
	}

	#endregion
}
