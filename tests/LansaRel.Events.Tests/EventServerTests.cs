using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using LansaRel.Events;
using Xunit;

namespace LansaRel.Tests
{
    /// <summary>Publishes an EventObject on a TcpChannel in its own domain, the way fshost's notification service does.</summary>
    public class EventHost : MarshalByRefObject
    {
        public void Start(int port)
        {
            Hashtable props = new Hashtable();
            props["name"] = "Notification";
            props["port"] = port;
            props["bindTo"] = "127.0.0.1";
            BinaryServerFormatterSinkProvider binServer = new BinaryServerFormatterSinkProvider();
            // Full is needed for clients to pass callback objects to the event object.
            binServer.TypeFilterLevel = TypeFilterLevel.Full;
            ChannelServices.RegisterChannel(new TcpChannel(props, null, binServer), false);
            // Published as a singleton under the URI LansaRelEvents.
            RemotingServices.Marshal(new EventObject(), "LansaRelEvents");
        }
    }

    public class EventServerTests
    {
        /// <summary>
        /// Asks the system for an unused loopback port; it is free only until something else binds
        /// it.
        /// </summary>
        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void RaisedEventReachesSubscriber()
        {
            int port = FreePort();
            // The server lives in its own AppDomain, so unloading it releases its channel and
            // port.
            AppDomain domain = AppDomain.CreateDomain("fshost", null, AppDomain.CurrentDomain.SetupInformation);
            ((EventHost)domain.CreateInstanceAndUnwrap(typeof(EventHost).Assembly.FullName, typeof(EventHost).FullName)).Start(port);

            // The clients' callback channel, as Core's Peers registers it.
            Hashtable props = new Hashtable();
            props["name"] = "LansaRelClients";
            // Port 0 lets the system pick the callback port.
            props["port"] = 0;
            props["machineName"] = "127.0.0.1";
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
            ChannelServices.RegisterChannel(new TcpChannel(props, null, serverProvider), false);
            try
            {
                // One handler is added before Connect, one after: each hears the event once.
                EventServer subscriber = new EventServer();
                int early = 0, late = 0;
                subscriber.DocumentAdded += (s, e) => Interlocked.Increment(ref early);
                Assert.True(subscriber.Connect("127.0.0.1", port));
                DocumentAddedEventArgs received = null;
                ManualResetEvent done = new ManualResetEvent(false);
                subscriber.DocumentAdded += (s, e) => { received = e; Interlocked.Increment(ref late); done.Set(); };

                EventServer raiser = new EventServer();
                Assert.True(raiser.Connect("127.0.0.1", port));
                raiser.OnDocumentAdded(42, "r");

                Assert.True(done.WaitOne(10000));
                Assert.Equal(42, received.DocId);
                // Waits a little longer so a duplicate delivery would be counted.
                Thread.Sleep(500);
                Assert.Equal(1, early);
                Assert.Equal(1, late);
            }
            finally
            {
                // Channels are process-wide; the client channel is removed by name so another test
                // can register it again.
                foreach (IChannel c in ChannelServices.RegisteredChannels)
                    if (c.ChannelName == "LansaRelClients") ChannelServices.UnregisterChannel(c);
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void ConnectFailsWithNoServer()
        {
            EventServer server = new EventServer();
            // Connect returns false rather than throwing when nothing listens.
            Assert.False(server.Connect("127.0.0.1", FreePort()));
        }
    }
}
