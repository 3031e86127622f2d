/*
 * Shared static state and helpers for the Office integration. It tracks opened documents and
 * versions and defines the ODMA path prefix. It reads an HKLM policy flag and writes exceptions to
 * the log tagged with the assembly's file version. It runs a shell context-menu verb over items
 * under a folder PIDL and copies the command's parameter string back to the caller. It finds
 * open-document records in LansaRel.Explorer.Global.OpenDocs by local or ODMA path, by document id
 * and peer address, or by open-activity id. It loads icon images from the icon folder, optionally
 * remapping one color.
 */
namespace LansaRel.MSOffice
{
	using System;
	using LansaRel.Core;
	using System.Reflection;
	using LansaRel.Win32.Shell;
	using System.Collections;
	using System.Drawing;
	using System.Diagnostics;
	using LansaRel.Explorer;
	using LansaRel.Win32;
	using System.Runtime.InteropServices;
	using Win32Shell = LansaRel.Win32.Shell;
	using Path = LansaRel.Core.Environment.Path;

	public class Global 
	{
		public static bool RemoveMenuItemsOnExit = false; 
		public static bool RemoveToolbarOnExit = true;

		public static int fsOpenedDocs = 0; //количество открытых документов
		public static ArrayList fsOpenedVersions = new ArrayList(); //номера открытых версий
		public static Hashtable fsOpenedDocuments = new Hashtable(); //имена открытых файлов как ключ, ид документов как значение

		/// <summary>
		/// Compared against upper-cased paths, so it must stay upper case. The rest of such a path
		/// is split on backslashes: segment 0 is a document id, segment 1 is read as a peer name by
		/// MelsaZoDocumentProvider, and segment 2 is matched as the file ending.
		/// </summary>
		public static string DMS_ID = @"::ODMA\FSPHERE\";

		public static bool ResetMenuEnabled = false;
		
		public static bool Enforced
		{
			get
			{
				// Read from the registry on every access, with no caching. A missing key or value
				// gives false, and any nonzero Enforce value gives true. The value is cast to int,
				// so anything other than a DWORD throws.
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Policies\LansaRel\Options");

				if(key != null)
				{
					object o = key.GetValue("Enforce");
					key.Close();

					if(o != null && (int)o != 0)
					{
						return true;
					}
				}

				return false;
			}
		}

		private static string asmFileVersion = null;

		/// <summary>
		/// Возвращает номер текущей версии программы
		/// </summary>
		internal static string AsmFileVersion
		{
			get
			{
				// Filled on first use and reused afterwards.
				if(asmFileVersion == null)
				{
					asmFileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
				}

				return asmFileVersion;
			}
		}

		public static void MakeLog(Exception exp)
		{
			AssemblyName name = System.Reflection.Assembly.GetExecutingAssembly().GetName();
			Log.Add(exp, name.Name, AsmFileVersion);
		}

		public static uint FSInvokeCommand(IntPtr pidlFQ, IntPtr[] pidls, int verb, ref string parameters, ProgressDialog prgs)
		{
			Win32Shell.CMINVOKECOMMANDINFO cmi = new Win32Shell.CMINVOKECOMMANDINFO();
			// cbSize must hold the marshalled size of the structure before InvokeCommand.
			cmi.cbSize = (uint)Marshal.SizeOf(cmi);

			cmi.verb = verb;

			cmi.parameters = parameters;

			ShellFolder psf = new ShellFolder(pidlFQ, PIDLManager.GetLastItem(pidlFQ));
			ContextMenu icm2 = new ContextMenu(psf, pidls, LansaRel.Explorer.ContextMenu.ContextOrigin.CTXOR_MENU);
			icm2.extPrgs = prgs;
			
			uint result = icm2.InvokeCommand(ref cmi);
			// The command may change the parameter string, so it is copied back through the ref
			// argument.
			parameters = cmi.parameters;
			return result;
		}

		public static OpenDocInfo GetLansaRelOdi(string path)
		{
			// The first entry in OpenDocs order that matches wins. Returns null when none matches.
			foreach(OpenDocInfo odi in LansaRel.Explorer.Global.OpenDocs)
			{
				if(odi.LocalPath == path)
				{
					return odi;
				}

				// Checked for each entry, only after that entry's exact-path test has failed.
				if(path.ToUpper().StartsWith(DMS_ID))
				{
					string odmaArgs = path.Substring(DMS_ID.Length, path.Length - DMS_ID.Length);
					char[] sep = {'\\'};
					string[] arrArgs = odmaArgs.Split(sep);

					string _odmDocId = arrArgs[0];					
					// Needs at least three segments after the prefix, or the indexing throws. For
					// example, prefix + "42\Srv\doc" gives id 42 and ending "doc", which matches a
					// local path such as "C:\w\42\a.doc".
					string _odmExt = arrArgs[2];
					if(odi.LocalPath.IndexOf("\\" + _odmDocId + "\\") != -1 && odi.LocalPath.EndsWith(_odmExt))
					{
						return odi;
					}
				}
			}

			return null;
		}

		public static OpenDocInfo GetLansaRelOdi(int docId, string peerIP)
		{
			foreach(OpenDocInfo odi in LansaRel.Explorer.Global.OpenDocs)
			{
				// Both the document id and the source peer address must match.
				if(odi.OpenAct.DocID == docId && odi.OpenAct.SourcePeerIP == peerIP)
				{
					return odi;
				}
			}

			return null;
		}

		public static OpenDocInfo GetLansaRelOdi(int openActId)
		{
			foreach(OpenDocInfo odi in LansaRel.Explorer.Global.OpenDocs)
			{
				if(odi.OpenAct.ID == openActId)
				{
					return odi;
				}
			}

			return null;
		}

		public static System.Drawing.Image GetResourceImage(string resourceName)
		{
			return System.Drawing.Image.FromFile(Path.Icon + resourceName);
		}


		public static System.Drawing.Image GetResourceImage(string resourceName, Color iFromColor, Color iToColor)
		{
			Image image = System.Drawing.Image.FromFile(Path.Icon + resourceName);

			System.Drawing.Imaging.ColorMap[] map = new System.Drawing.Imaging.ColorMap[1];
			map[0] = new System.Drawing.Imaging.ColorMap();
			map[0].OldColor = iFromColor;
			map[0].NewColor = iToColor;

			System.Drawing.Imaging.ImageAttributes attr = new System.Drawing.Imaging.ImageAttributes();
			attr.SetRemapTable(map);
			
			//draw image to itself to remap colors on it
			System.Drawing.Graphics gr = Graphics.FromImage(image);

			// Draws the image onto itself through the remap table, so every pixel of exactly
			// iFromColor becomes iToColor. The loaded image itself is changed and returned.
			gr.DrawImage(image, 
						new System.Drawing.Rectangle(0, 0, image.Width, image.Height),			
						0, 0, image.Width, image.Height,					
						GraphicsUnit.Pixel, 
						attr);

			return image;
		}
	}
}
