// Stand-in for IIS hosting the publishing web site, whose remoting service is 025's
// PublishingService: `PublishingHost.exe` runs the web.config beside it (the site's folder is
// this program's) as IIS does, in an application domain of its own whose configuration file it
// is, with the site's folder as the application's path and "/" as its virtual root: the remoting
// service and channel of its system.runtime.remoting section, its connection string, app settings
// and mail settings. It serves until the process is stopped.
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Threading;

namespace LansaRel.Stubs.PublishingHost
{
	public class Program
	{
		public static void Main()
		{
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			setup.ConfigurationFile = Path.Combine(setup.ApplicationBase, "web.config");
			AppDomain site = AppDomain.CreateDomain("Publishing", null, setup);
			// The site's folder and virtual root, as ASP.NET's hosting (ApplicationHost) gives them to
			// the application's domain: once the service uses System.Web (HttpUtility), Mono's web
			// configuration system takes over the domain's configuration and reads web.config as the
			// application's Web.config; without them it reads it back empty.
			site.SetData(".appPath", setup.ApplicationBase);
			site.SetData(".appVPath", "/");
			site.SetData(".:!MonoAspNetHostedApp!:.", "yes");
			site.DoCallBack(Start);
			Console.WriteLine("Publishing service: " + setup.ConfigurationFile);
			Thread.Sleep(Timeout.Infinite);
		}

		private static void Start()
		{
			RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
		}
	}
}
