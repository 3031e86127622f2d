using System;

namespace LansaRel.Multicast
{
	/// <summary>
	/// Slots of the endpoint properties a service publishes; the number is the key of the
	/// property in the published table.
	/// </summary>
	public enum EndPointPacket
	{
		Status			= 0,
		WSType			= 1,
		Port			= 2,
		Protocol		= 3,
		User			= 4,
		Sid				= 5,
		InstanceName	= 6,
		WebRoot			= 7,
		ProductIDHash	= 8,
		Description		= 9,
		Count			= 10,
		Version			= 11,
		LicenseRoot		= 12,
	}
}
