// Stand-in for the Microsoft Management Console (mmc.exe): opens a console file and hosts the
// snap-in it names in a console window.
using System;
using System.IO;
using System.Windows.Forms;

using LansaRel.Win32.MMC;

namespace Mmc
{
	static class Program
	{
		/// <summary>
		/// mmc.exe &lt;console file&gt;: the console file names its snap-in on a "# SnapIn: type,
		/// assembly" line, as a saved console names the snap-ins it holds.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.Error.WriteLine("usage: mmc <console file>");
				return 1;
			}
			string snapinType = null;
			foreach (string line in File.ReadAllLines(args[0]))
				if (line.StartsWith("# SnapIn:"))
					snapinType = line.Substring("# SnapIn:".Length).Trim();
			if (snapinType == null)
			{
				Console.Error.WriteLine(args[0] + ": names no snap-in");
				return 1;
			}

			IComponentData snapin = (IComponentData)Activator.CreateInstance(Type.GetType(snapinType, true));
			Application.Run(new ConsoleWindow(snapin, Path.GetFileNameWithoutExtension(args[0])));
			return 0;
		}
	}
}
