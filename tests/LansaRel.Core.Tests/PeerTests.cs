using System;
using LansaRel.Core;
using Xunit;

namespace LansaRel.Core.Tests
{
	[Collection("Core")]
	public class PeerTests
	{
		readonly CoreFixture fx;
		public PeerTests(CoreFixture fx) { this.fx = fx; }

		[Fact]
		public void OpensTheLocalPeer()
		{
			// The fixture's peer is local, named after CoreFixture.InstanceName, and has the EDMS
			// schema loaded.
			Peer peer = fx.Peer;
			Assert.False(peer.IsRemote);
			Assert.Equal(CoreFixture.InstanceName, peer.Name);
			Assert.True(peer.Actor.CheckPrivilege(ePrivilege.NormalUser));
			Assert.NotNull(peer.Schemas.Get("EDMS"));
		}
	}
}
