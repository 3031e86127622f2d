/*
 * Works out the product's install root and loads message texts from its XML configuration. The
 * static constructor runs before any member is first used. It builds DefaultCatalogPath from
 * LansaRelPath and caches the FileStorageSetting element from Config\LansaRel.Core.xml under that
 * root. Each message property reads one child element of that cached node. If anything along the
 * way fails, it returns a built-in English text.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using System.Reflection;

namespace LansaRel.FileStorage.Setting
{
	internal class GlobalDef
	{
		private static string lansaRelPath;
		internal static string DefaultCatalogPath;

		private static XmlNode fileStorageSetting;

		public static string LansaRelPath
		{
			get
			{
				// The result is cached. Both branches below leave a non-null string, so later
				// reads reuse it.
				if (lansaRelPath == null)
				{
					//get filespher install path
					try
					{
						RegistryKey regkey ; 
						regkey =Registry.LocalMachine.OpenSubKey("Software\\TORTEZA\\LansaRel\\InstallRoot") ;  
						lansaRelPath =regkey.GetValue("Path","").ToString() ;  
						regkey.Close() ;
						// This leaves exactly one trailing backslash, e.g. "C:\Prog\\" becomes
						// "C:\Prog\".
						lansaRelPath =lansaRelPath.TrimEnd(new char[]{'\\'})+'\\' ;
					}
					catch
					{
					}
					if(!File.Exists(lansaRelPath+"\\bin\\LansaRel.Core.dll"))
					{
						lansaRelPath=Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase.Replace("file:///",""))) + '\\';
					}
				}
				return lansaRelPath;
			}
		}

		static GlobalDef()
		{
			DefaultCatalogPath = LansaRelPath+"CatalogIndex\\";

			//load Lansarel configuration xml
			try
			{
				XmlDocument doc=new XmlDocument();
				doc.Load(LansaRelPath+"Config\\LansaRel.Core.xml");
				XmlNode root=doc["Root"];
				
				// On any failure fileStorageSetting stays null. The getters below then throw
				// inside their try and return their fallback text.
				fileStorageSetting=root["FileStorageSetting"];
			}
			catch
			{
			}	
		}

		public static string InvalidArg
		{
			get
			{
				try
				{
					return fileStorageSetting["InvalidArg"].InnerText;
				}
				catch
				{
					return "The logon and password values are included for local paths or the logon and password values are missing for UNC paths.";
				}
			}
		}

		public static string CatalogExist
		{
			get
			{
				try
				{
					return fileStorageSetting["CatalogExist"].InnerText;
				}
				catch
				{
					return "Catalog Already Exist.";
				}
			}
		}

		public static string InvalidPath
		{
			get
			{
				try
				{
					return fileStorageSetting["InvalidPath"].InnerText;
				}
				catch
				{
					return "Invalid path";
				}
			}
		}

		public static string IndexingInitialFailed
		{
			get
			{
				try
				{
					return fileStorageSetting["IndexingInitialFailed"].InnerText;
				}
				catch
				{
					return "Unable to create Indexing service.";
				}
			}
		}
	}
}
