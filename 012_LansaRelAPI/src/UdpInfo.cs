using System;
using System.Collections;
using System.IO;

namespace LansaRel.API
{
	/// <summary>
	/// One peer's reply to a multicast lookup: its service port and its endpoint properties, keyed
	/// by slot.
	/// </summary>
	internal class UdpInfo
	{
		private const string Key = "LansaRel";

		/// <summary>
		/// Slots of the endpoint properties, in the order the peers publish them.
		/// </summary>
		public enum EndPointPacket
		{
			Status			= 0,
			WSType			= 1,
			Port			= 2,
			Protocol		= 3,
			User			= 4,
			Sid				= 5,
			Machine			= 6,
			WebRoot			= 7,
			ProductIDHash	= 8,
			Description		= 9,
			Count			= 10,
			Version			= 11,
			LicenseRoot		= 12,
		}

		private int servicePort;
		private Hashtable properties = new Hashtable();

		/// <summary>
		/// Reads a reply without its service GUID: the service port, the count of properties, then
		/// each property's slot and text.
		/// </summary>
		public UdpInfo(byte[] data)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(data));
			servicePort = reader.ReadInt32();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				int key = reader.ReadInt32();
				properties[key] = reader.ReadString();
			}
		}

		/// <summary>
		/// The decrypted text of a slot (the product ID hash is sent as it is), or null when the
		/// peer did not send it.
		/// </summary>
		public string Get(EndPointPacket info)
		{
			string value = properties[(int)info] as string;
			if (value == null || info == EndPointPacket.ProductIDHash)
				return value;
			return Cryptography.Decrypt(value, Key);
		}

		public override bool Equals(object obj)
		{
			UdpInfo other = obj as UdpInfo;
			if (other == null || other.servicePort != servicePort || other.properties.Count != properties.Count)
				return false;
			foreach (DictionaryEntry de in properties)
			{
				if (!de.Value.Equals(other.properties[de.Key]))
					return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			return servicePort ^ properties.Count;
		}
	}
}
