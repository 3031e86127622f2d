using System;
using LansaRel.Core;
using Xunit;

namespace LansaRel.Core.Tests
{
	// No product key is installed here: the install runs unregistered.
	public class LicenceTests
	{
		[Fact]
		public void RunsUnregisteredWithoutAKey()
		{
			string regID;
			int expiration, remainedDays;
			// With no key installed, registration fails, regID stays null and the Security feature
			// is unavailable.
			Assert.False(Edition.IsRegistered(out regID, out expiration, out remainedDays));
			Assert.Null(regID);
			Assert.False(Edition.Support(eFeature.Security));
			Assert.Equal("", Edition.ProductIDHash);
		}

		[Fact]
		public void RefusesAProductKeyThatFailsVerification()
		{
			Assert.Throws<LansaRelException>(() => Edition.SetProductID("ABCDE-FGHIJ-KLMNO-PQRST-UVWXY".Replace("-", "")));
		}
	}
}
