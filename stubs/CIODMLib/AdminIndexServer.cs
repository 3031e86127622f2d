// Stand-in for the Indexing Service administration COM library (ciodm.dll, interop CIODMLib):
// AdminIndexServer and the catalog object that GetCatalogByName returns, with the members that
// LansaRel.FileStorage.Setting calls. There is no Indexing Service on Linux: catalogs, their scopes
// and the running state are kept in a small text file, one entry a line.
using System;
using System.Collections.Generic;
using System.IO;

namespace CIODMLib
{
	public class AdminIndexServer
	{
		internal static string StateFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CIODMLib", "catalogs.txt");

		// "running", "catalog\t<name>\t<location>", "scope\t<catalog>\t<path>"
		internal static List<string> Load()
		{
			return File.Exists(StateFile) ? new List<string>(File.ReadAllLines(StateFile)) : new List<string>();
		}

		internal static void Save(List<string> lines)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
			File.WriteAllLines(StateFile, lines.ToArray());
		}

		public bool IsRunning()
		{
			return Load().Contains("running");
		}

		public void Start()
		{
			List<string> lines = Load();
			if (!lines.Contains("running")) lines.Add("running");
			Save(lines);
		}

		public void Stop()
		{
			List<string> lines = Load();
			lines.Remove("running");
			Save(lines);
		}

		public CatAdm AddCatalog(string catName, string catLocation)
		{
			List<string> lines = Load();
			if (lines.Exists(l => l.StartsWith("catalog\t" + catName + "\t", StringComparison.OrdinalIgnoreCase)))
				throw new ArgumentException("Catalog already exists.", "catName");
			lines.Add("catalog\t" + catName + "\t" + catLocation);
			Save(lines);
			// The catalog's own files go in catalog.wci under its location, as the service keeps them
			Directory.CreateDirectory(Path.Combine(catLocation, "catalog.wci"));
			return new CatAdm(catName);
		}

		public CatAdm GetCatalogByName(string catName)
		{
			if (!Load().Exists(l => l.StartsWith("catalog\t" + catName + "\t", StringComparison.OrdinalIgnoreCase)))
				throw new ArgumentException("No such catalog.", "catName");
			return new CatAdm(catName);
		}

		public void RemoveCatalog(string catName, bool fDelDirectory)
		{
			List<string> lines = Load();
			int removed = lines.RemoveAll(l => l.StartsWith("catalog\t" + catName + "\t", StringComparison.OrdinalIgnoreCase)
				|| l.StartsWith("scope\t" + catName + "\t", StringComparison.OrdinalIgnoreCase));
			if (removed == 0)
				throw new ArgumentException("No such catalog.", "catName");
			Save(lines);
		}
	}

	public class CatAdm
	{
		private string catName;

		internal CatAdm(string catName)
		{
			this.catName = catName;
		}

		public bool ScopeExists(string path)
		{
			return AdminIndexServer.Load().Exists(l => string.Equals(l, "scope\t" + catName + "\t" + path, StringComparison.OrdinalIgnoreCase));
		}

		public void AddScope(string path, bool fExclude, object vtLogon, object vtPassword)
		{
			List<string> lines = AdminIndexServer.Load();
			lines.Add("scope\t" + catName + "\t" + path);
			AdminIndexServer.Save(lines);
		}

		public void RemoveScope(string path)
		{
			List<string> lines = AdminIndexServer.Load();
			lines.RemoveAll(l => string.Equals(l, "scope\t" + catName + "\t" + path, StringComparison.OrdinalIgnoreCase));
			AdminIndexServer.Save(lines);
		}
	}
}
