using System;

namespace LansaRel.Init
{
	internal class CorporatePK : IProductKey
	{
		const int MAX_SIZE = 25;

		public byte[] bySerialKey;

		public string _sPID;
		private int _iPeriod;
		private bool _bIsValid;
		private string _sHashPID;
		public byte byLicenceType;
		public int iMaxTerminalConnection;

		public CorporatePK()
		{
		}

		/// <summary>
		/// Initialisation of the ProductKey object
		/// sPID i the Product Key, 25 characters length
		/// hashPID is a CS2 encoded PID, that may be used to limit disclosure of the PID in case we need to communicate it
		/// </summary>
		public CorporatePK(string vsPID)
		{
			_sPID=vsPID;
			_sHashPID = KeyTools.GetHashPID(_sPID);
			_bIsValid = Verify();
		}

		//verify that the PID is valid by decypting it :
		// 1. if we can decypher, it's valid
		// the period is set to -1 if the control bytes do not match
		private bool Verify()
		{
			bool bReturn = true;

			try
			{
				byte[] abyDatas = new byte[16];
				byte bySum = 0;
				byte byMul = 0;
				bySerialKey = new byte[13];
				// Invalid Base64, or fewer than 32 decoded bytes, throws and is caught below as an
				// invalid key.
				byte[] abyDatasIn = Convert.FromBase64String(_sPID);						

				//buiding the character crc
				int iNow = 0;
				for (int i=0; i<15; i++)
				{
					abyDatas[i] = abyDatasIn[iNow++];
					bySum ^= abyDatas[i];
					// Bytes alternate between payload and random filler, so each pass reads two;
					// 15 pairs consume 30 bytes before the two check bytes.
					byMul ^= abyDatasIn[iNow++];
				}	
				//and reading the informations
				if (bySum != abyDatasIn[iNow++] || byMul != abyDatasIn[iNow++])
				{
					bReturn = false;
					_iPeriod = -1;
				}
				else
				{
					Array.Copy(abyDatas, 2, bySerialKey, 0, 13); 
					// The period is little-endian, matching GenerateKey: bytes 0x2C, 0x01 give 300
					// days.
					_iPeriod = (abyDatas[1]<<8) | abyDatas[0];
				}
			}
			catch 
			{
				bReturn = false;
			}
			return bReturn;
		}
		/// <summary>
		/// Return the number of days left for the PID, the days up to DateTime.MaxValue if no expiration date
		/// </summary>
		public int GetDays()
		{
			// A period of 0 means no expiry, so the days left run to DateTime.MaxValue.
			if (_iPeriod==0)
			{
				DateTime Now = DateTime.Now;
				DateTime End = DateTime.MaxValue;
				return End.Subtract(Now).Days;
			}
			else
				return _iPeriod;
		}
		/// <summary>
		/// Return the date of PID expiration, DateTime.MaxValue in case of no expiration date
		/// </summary>
		public DateTime GetExpirationDate()
		{
			return(DateTime.MaxValue); //PID valid for ever
		}
		/// <summary>
		/// generates a PID
		/// </summary>
		/// <param name="viMaxDays"></param>
		/// <param name="bySerial"></param>
		/// <returns>A valid PID (to be stored on the client side)</returns>
		public string GenerateKey(int viMaxDays, byte[] bySerial)
		{
			//lowpart of Int goes first
			byte[] bt = new byte[2] ;
			bt[0] = (byte)(viMaxDays & 0xff);
			// Only the low 16 bits of viMaxDays are kept, so values above 65535 wrap.
			bt[1] = (byte)(viMaxDays >> 8);

			byte[] abyDatas = new byte[16] ;
			bt.CopyTo(abyDatas, 0);			//Nb of days for this Key
			// bySerial must be at most 14 bytes, but only the first 13 reach the key.
			bySerial.CopyTo(abyDatas, 2);	//Serial number of this copy of Lansarel

			//complete the 16 bytes with random digits
			Random random = new Random();
			byte[] rk = new byte[16]; 
			random.NextBytes(rk);
	
			// create key with your values and the random ones
			// Format: 30 bytes and 2 control bytes
			int iNow=0;
			byte byCrc1 = 0;
			byte byCrc2 = 0;
			byte[] output = new byte[32]; 

			for (int i=0; i<15; i++)
			{
				output[iNow++] = abyDatas[i];
				output[iNow++] = rk[i];
				byCrc1 ^= abyDatas[i];
				byCrc2 ^= rk[i];
			}
			output[iNow++] = byCrc1;
			output[iNow++] = byCrc2;


			// 32 bytes encode to a 44-character string.
			return Convert.ToBase64String(output);
		}

		#region Properties

		public string sPID
		{
			get
			{
				return _sPID;
			}

			set
			{
				_sPID = value;
				_sHashPID = KeyTools.GetHashPID(_sPID);
				_bIsValid = Verify();
			}
		}

		
		public int iPeriod
		{
			get
			{
				return _iPeriod;
			}
		}

		public bool bIsValid
		{
			get
			{
				return _bIsValid;
			}
		}


	
	public byte byPName
	{
		get
		{
			return(0);
		}
	}

		public string sHashPID
		{
			get
			{
				return _sHashPID;
			}
		}
		#endregion
	}
}
