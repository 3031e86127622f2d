// Stand-in for the Windows service "LansaRel Service" that setup (017) installs, starts and stops,
// and that no part of this repository holds. Like that service it publishes Core's service
// controller (ApplicationInstances) and the web services' NameValueCache over remoting on the
// ApplicationInstancesPort of LansaRel.config, starts the services of every instance
// (fshost.exe per type), and stops them when it is stopped (SIGINT or SIGTERM).
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using LansaRel.Core;
using Mono.Unix;
using Mono.Unix.Native;

class ServiceHost
{
	static void Main()
	{
		Hashtable props = new Hashtable();
		props["name"] = "ApplicationInstances";
		props["port"] = LansaRel.Core.Environment.ApplicationInstancesPort;
		BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
		provider.TypeFilterLevel = TypeFilterLevel.Full;
		ChannelServices.RegisterChannel(new TcpChannel(props, null, provider), false);
		ApplicationInstances instances = new ApplicationInstances();
		RemotingServices.Marshal(instances, "ApplicationInstances");
		RemotingServices.Marshal(new NameValueCache(), "NameValueCache");
		instances.Start();
		Console.WriteLine("LansaRel Service on port " + LansaRel.Core.Environment.ApplicationInstancesPort);

		UnixSignal.WaitAny(new UnixSignal[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
		instances.Stop();
	}
}
