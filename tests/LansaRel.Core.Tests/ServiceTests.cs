using System;
using System.Threading;
using LansaRel.Core;
using LansaRel.Events;
using Xunit;

namespace LansaRel.Core.Tests
{
	[Collection("Core")]
	public class ServiceTests
	{
		readonly CoreFixture fx;
		public ServiceTests(CoreFixture fx) { this.fx = fx; }

		[Fact]
		public void StartsFshostForTheNotificationService()
		{
			ApplicationInstances instances = new ApplicationInstances();
			instances.Start(ApplicationInstances.eServiceType.Notification, CoreFixture.InstanceName);
			try
			{
				Assert.True(instances.IsRunning(ApplicationInstances.eServiceType.Notification, CoreFixture.InstanceName));
				EventServer events = new EventServer();
				bool connected = false;
				// The event port may not accept connections yet when Start returns, so it is
				// polled every 500 ms, up to 40 times (about 20 seconds).
				for (int i = 0; i < 40 && !connected; i++)
				{
					Thread.Sleep(500);
					connected = events.Connect("127.0.0.1", CoreFixture.EventPort);
				}
				Assert.True(connected);
			}
			finally
			{
				// Stop runs in finally so a failed assert leaves no fshost running for later
				// tests.
				instances.Stop(ApplicationInstances.eServiceType.Notification, CoreFixture.InstanceName);
			}
			Assert.False(instances.IsRunning(ApplicationInstances.eServiceType.Notification, CoreFixture.InstanceName));
		}
	}
}
