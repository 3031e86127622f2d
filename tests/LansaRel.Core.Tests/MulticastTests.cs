using System;
using System.Collections;
using LansaRel.Multicast;
using Xunit;

namespace LansaRel.Core.Tests
{
	public class MulticastTests
	{
		[Fact]
		public void LocatesAPublishedEndpointOnLoopback()
		{
			Guid service = Guid.NewGuid();
			ServicePublisher publisher = new ServicePublisher(service, "127.0.0.1", 21987, 1, 21000);
			Hashtable endpoint = new Hashtable();
			endpoint[(int)EndPointPacket.InstanceName] = "instance-a";
			publisher.AddServiceEndpoint(endpoint);
			publisher.PublishServiceEndpoint();
			try
			{
				ServiceLocator.HostResponse[] found = ServiceLocator.LocateService(service, 1000, "127.0.0.1", 21987);
				Assert.NotEmpty(found);
				Assert.Equal("instance-a", found[0].EndpointProperties[(int)EndPointPacket.InstanceName]);
				Assert.Equal(21000, found[0].ServicePort);
			}
			finally
			{
				publisher.StopThePresses();
			}
			// A Guid nobody publishes gives an empty array, not null.
			Assert.Empty(ServiceLocator.LocateService(Guid.NewGuid(), 300, "127.0.0.1", 21987));
		}
	}
}
