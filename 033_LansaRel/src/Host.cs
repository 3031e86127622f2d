/*
 * Starts one background service chosen by a numeric command-line code, reading its settings from
 * the configuration file path given as the second argument. File storage and notification each
 * register a TCP remoting channel and publish one object under a well-known name. The web server
 * and import cases run only outside the Free edition. Any case that sets nothing up returns at
 * once, and any exception ends the process quietly. Once setup succeeds, the main thread blocks
 * forever so the process stays alive.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Collections;
using LansaRel.Core;
using LansaRel.FileStorage;
using LansaRel.WebServer;
using LansaRel.Events;
using LansaRel.Util;

namespace LansaRel
{
	class Host
	{
		[STAThread]
		private static void Main(string[] args)
		{
			try {
				// args[0] must parse as a service type number and args[1] is the configuration
				// path; a missing or non-numeric argument throws, and the catch below ends the
				// process.
				ApplicationInstances.eServiceType eServiceType = (ApplicationInstances.eServiceType)Convert.ToUInt32(args[0]);
				Configuration setup = new Configuration(args[1]);

				switch (eServiceType)
				{
					case ApplicationInstances.eServiceType.FileStorage:

						Hashtable propsStorage = new Hashtable();
						propsStorage["name"] = "FileStorage";
						propsStorage["port"] = setup.FileStoragePort;
						BinaryServerFormatterSinkProvider binServer = new BinaryServerFormatterSinkProvider();
						// Low keeps deserialization to the basic remoting types, while the
						// notification channel below uses Full.
						binServer.TypeFilterLevel = TypeFilterLevel.Low;
						// The false argument registers the channel without security enabled.
						ChannelServices.RegisterChannel(new TcpChannel(propsStorage, null, binServer), false);
						RemotingServices.Marshal(new FileStorage.FileStorage(), "FileStorage");

						break;

					case ApplicationInstances.eServiceType.Notification:

						Hashtable propsNotification = new Hashtable();
						propsNotification["name"] = "Notification";
						propsNotification["port"] = setup.EventPort;
						binServer = new BinaryServerFormatterSinkProvider();
						binServer.TypeFilterLevel = TypeFilterLevel.Full;
						ChannelServices.RegisterChannel(new TcpChannel(propsNotification, null ,binServer), false);
						RemotingServices.Marshal(new EventObject(), "LansaRelEvents");

						break;

					case ApplicationInstances.eServiceType.WebServer:

						if(Edition.Get() == eEdition.Free)
							return;

						// Without its configuration file the web server is not started and the
						// process exits.
						if(!System.IO.File.Exists(setup.WebServerConfigFile))
							return;

						if(setup.WebServerType == eWebServerType.Lightweight) {

							Server server = new Server(
								setup.WebServerPort,
								setup.WebServerVirtualRoot,
								setup.WebServerPhysicalPath,
								setup.WebServerAuthenticationMethod,
								LansaRel.Core.Environment.DebugMode);

							server.Start();
						}
						else
							return;

						break;

					case ApplicationInstances.eServiceType.Import:

						if(Edition.Get() == eEdition.Free)
							return;

						// This flag stays false unless at least one folder is active, so with no
						// active folders the process exits.
						bool start = false;

						foreach(DictionaryEntry entry in setup.PickupFolders)
						{
							// Each folder receives the same configuration path along with its
							// entry's key and value.
							PickupFolder folder = new PickupFolder(args[1], entry.Key.ToString(), (string)entry.Value);

							if(folder.IsActive) {
								folder.PickUp();
								start = true;
							}
						}

						if(!start)
							return;

						break;

					default:
						return;
				}
			} catch {
				// Every failure during setup ends the process with no message.
				return;
			}

			// This loop is reached only when a case breaks, and it keeps the process from exiting.
			while(true)
				Thread.Sleep(5000);
		}
	}
}
