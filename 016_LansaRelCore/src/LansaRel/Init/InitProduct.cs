using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace LansaRel.Init
{
	/// <summary>
	/// Contain the tool to do HEX/BASE64 manipulation.
	/// </summary>
	class KeyTools
	{
		#region Method
		/// <summary>
		/// Denerate the hash key of PID.
		/// </summary>
		/// <param name="strPID">Hard disk drive serial number.</param>
		/// <returns>Hash key of PID, in other words the Hardware ID.</returns>
		public static string GetHashPID(string strPID)
		{
			// The result is a 24-character Base64 string of the 16-byte MD5 digest. Non-ASCII
			// characters become '?' before hashing, so they do not change the hash.
			MD5 md5Hash = MD5.Create();
			return Convert.ToBase64String(md5Hash.ComputeHash(Encoding.ASCII.GetBytes(strPID)));
		}

		/// <summary>
		/// Convert base N number to decimal.
		/// </summary>
		/// <param name="dValue">Number to convert.</param>
		/// <param name="byBase">Convert base number.</param>
		/// <returns>Decimal number.</returns>
		public static long ConvertBaseNToDec(string dValue, int byBase)
		{
			// Digits are read from the rightmost character, which has weight base^0. For example,
			// "1Z" in base 36 is 1*36 + 35 = 71. Only upper-case digits are in the table, and a
			// character outside it adds -1 times its weight.
			long dReturnValue = 0;
			if (byBase >= 2 && byBase <= 36)
			{
				for (int i = 0; i != dValue.Length; i++)
					dReturnValue = Convert.ToInt64((("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ").IndexOf((dValue.Substring(dValue.Length - i - 1, 1))) * System.Math.Pow(byBase, i))) + dReturnValue;
				return dReturnValue;
			}
			else
				throw (new System.ArgumentOutOfRangeException("byBase", byBase, "Base should be between 2 and 36."));
		}

		/// <summary>
		/// Convert decimal number to base N.
		/// </summary>
		/// <param name="dValue">Number to convert.</param>
		/// <param name="byBase">Covernt base number.</param>
		/// <returns>Base N number.</returns>
		public static string ConvertDecToBaseN(long dValue, int byBase)
		{
			string returnValue = "";
			if (byBase >= 2 && byBase <= 36)
			{
				// The sign is dropped, so -71 and 71 both give "1Z" in base 36. Math.Abs throws
				// OverflowException for long.MinValue.
				dValue = System.Math.Abs(dValue);
				// Zero needs its own case because the loop below never runs for it.
				if (dValue == 0) returnValue = "0";
				while (dValue > 0)
				{
					// This is dValue % byBase, so the index is always between 0 and byBase-1.
					long i = dValue - byBase * (dValue / byBase);
					returnValue = ("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ").Substring((int)i, 1) + returnValue;
					dValue = (long)(dValue / byBase);
				}
				return returnValue;
			}
			else
				throw (new System.ArgumentOutOfRangeException("byBase", byBase, "Base should be between 2 and 36."));
		}

		/// <summary>
		/// Convert GUID string to datetime.
		/// </summary>
		/// <param name="strGuid">GUID string.</param>
		/// <returns>Datetime.</returns>
		public static DateTime ConvertGUIDToDateTime(string strGuid)
		{
			// An empty string means "no date" and maps to DateTime.MinValue. Any other input must
			// parse as a Guid.
			if (strGuid.Equals(String.Empty))
				return DateTime.MinValue;

			strGuid.Remove(strGuid.Length - 1, 1);
			strGuid.Remove(0, 1);
			Guid g = new Guid(strGuid);

			byte[] bytes = g.ToByteArray();
			long timeValue = 0;

			// This reads back the layout written by ConvertDateTimeToGUID. Tick bytes sit at the
			// even positions 0, 2, ..., 14, least significant first, and the odd bytes are
			// ignored.
			for (int i = 0; i < 8; i++)
				timeValue += ((long)bytes[i * 2] << (i * 8));

			DateTime dtReturn = new DateTime(timeValue);

			return dtReturn;
		}

		/// <summary>
		/// Convert datetime to Guid string.
		/// </summary>
		/// <param name="dt">Datetime which passed to this function.</param>
		/// <returns>Guid string.</returns>
		public static string ConvertDateTimeToGUID(DateTime dt)
		{
			// Each of the 8 tick bytes goes to an even index, and the odd bytes stay zero. The
			// matching reader depends on that layout.
			long timeValue = dt.Ticks;
			
			byte[] bytes = new byte[16];
			for (int i = 0; i < 8; i++)
				bytes[i * 2] = (byte) ((timeValue >> (i * 8)) & 0xFF);
				
			Guid g = new Guid(bytes);
			// Braces are added around the Guid, which gives 38 characters in total.
			return ("{" + g.ToString() + "}");
		}

		/// <summary>
		/// Convert plane text to base64 string.
		/// </summary>
		/// <param name="vsPlain">Plain text string.</param>
		/// <returns>Base64 string.</returns>
		public static string StringToBase64(string vsPlain)
		{
			return (Convert.ToBase64String(Encoding.ASCII.GetBytes(vsPlain)));
		}

		/// <summary>
		/// Convert base64 string to plane text.
		/// </summary>
		/// <param name="vsBase64">Base64 string.</param>
		/// <returns>Plain text.</returns>
		public static string Base64ToString(string vsBase64)
		{
			string strReturn = null;

			try
			{
				// Invalid Base64 is swallowed and yields null. Callers test for null to detect an
				// unreadable value.
				byte[] bytes = Convert.FromBase64String(vsBase64);
				strReturn = Encoding.ASCII.GetString(bytes);
			}
			catch {}

			return (strReturn);
		}
		#endregion
	}

	class Log
	{
		#region Field

		private static string root = null;
		private static bool loaded = false;

		public static bool DebugMode = false;

		#endregion

		#region Property

		/// <summary>
		/// The install root is resolved once and then cached for the process. It always ends with a
		/// backslash when it is set from the registry or from the assembly path.
		/// </summary>
		public static string Root
		{
			get
			{
				if (root == null)
				{
					try
					{
						RegistryKey hKeyLocalMach = Registry.LocalMachine;
						RegistryKey hSubKey = hKeyLocalMach.OpenSubKey("Software\\TORTEZA\\LansaRel\\InstallRoot");
						root = (string) hSubKey.GetValue("Path", "");
						hSubKey.Close();
						root = root.TrimEnd('\\') + '\\';
					}
					catch {}

					// If the registry path is missing or does not hold the core assembly, the code
					// falls back to the parent of the directory containing this assembly.
					if (!File.Exists(root + @"\bin\LansaRel.Core.dll"))
						root = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase.Replace("file:///", ""))) + @"\";
				}
				return root;
			}
		}

		#endregion

		#region Method

		private static void load()
		{
			// The configuration is read only once, so later edits to DebugMode need a process
			// restart.
			if (loaded) return;

			XmlDocument xdConfig = new XmlDocument();

			try
			{
				xdConfig.Load(Log.Root + @"Config\LansaRel.Config");

				XmlNode xnConfig = xdConfig["configuration"];
				Log.DebugMode = Convert.ToBoolean(xnConfig["DebugMode"].InnerText);
			}
			catch
			{
				// An unreadable or incomplete config turns registration logging on rather than
				// off.
				Log.DebugMode = true;
			}

			loaded = true;
		}

		/// <summary>
		/// Write a log to the log file.
		/// </summary>
		/// <param name="log">Log to be written in the log file.</param>
		public static void MakeLog(string log)
		{
			load();

			// Registration entries are written only in debug mode. Any I/O failure is discarded so
			// that logging never breaks licensing.
			if (DebugMode)
			{
				try
				{
					String strLogPath = Root + @"\Log\Registration.log";

					FileInfo fiLog = new FileInfo(strLogPath);
					if (!Directory.Exists(fiLog.DirectoryName)) 
						Directory.CreateDirectory(fiLog.DirectoryName);

					TextWriter tw = File.AppendText(strLogPath);
					tw.WriteLine("Ver: {0}", Assembly.GetExecutingAssembly().GetName().Version.ToString());
					tw.WriteLine("Date: {0}", DateTime.Now.ToString());
					tw.WriteLine("\r\n{0}\r\n", log);
					tw.WriteLine("-------------------------------------------------------------");
					tw.Close();
				}
				catch {}
			}
		}

		#endregion
	}

	/// <summary>
	/// Server Product key properties class.
	/// </summary>
	class ServerKM : KeyManagement
	{
		#region Member

		public byte byLicenceType
		{
			// Every member here casts productKey to ServerPK and throws InvalidCastException for
			// any other key type.
			get {return ((ServerPK)productKey).byLicenceType;}
		}
		
		public string sVersion
		{
			get {return ((ServerPK)productKey).sVersion;}
		}

		public int iMaxDocumentSpaces
		{
			get {return ((ServerPK)productKey).iMaxDocumentSpaces;}
		}

		public int iMaxClientLicense
		{
			get {return ((ServerPK)productKey).iMaxClientLicense;}
		}

		public int iMaxConcurrentConnection
		{
			get {return ((ServerPK)productKey).iMaxConcurrentConnection;}
		}
		public int iMaxCpu
		{
			get {return ((ServerPK)productKey).iMaxCpu;}
		}
		public string sCustomParam
		{
			get {return ((ServerPK)productKey).sCustomParam;}
		}

		public int iSupport
		{
			get {return ((ServerPK)productKey).iSupport;}
		}

		public string[] arrayIP
		{
			get {return ((ServerPK)productKey).arrayIP;}
		}

		#endregion
		
		#region Field
		
		public int iMaxDays = 7;
		public byte[] bySerialKey = new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

		#endregion
		
	
		#region Constructor
		#endregion

		#region Method

		/// <summary>
		/// Get the number of used seats.
		/// </summary>
		public int iPerSeat
		{
			// A storage failure is reported as zero used seats.
			get
			{
				int iPerSeatCount = 0;

				lock (this)
				{
					try {					
						CorporateKeyStorage ckStorage = new CorporateKeyStorage(((ServerPK)productKey)._sPID);
						iPerSeatCount = ckStorage.GetBusySeatCount();
					}
					catch {}
				}

				return iPerSeatCount;
			}
		}

		/// <summary>
		/// When iMaxClientLicense is -1 (unlimited), this value is negative.
		/// </summary>
		public int iRemainedSeatCount
		{
			get {return (iMaxClientLicense - iPerSeat);}
		}
		
		/// <summary>
		/// Generate a corporate key for a terminal.
		/// </summary>
		/// <param name="vsSID">Terminal serial number.</param>
		/// <param name="vsName">Terminal Name.</param>
		/// <returns>Corporate key if success, otherwise returns null.</returns>
		public string GenerateCorporateKey(string vsSID, string vsName)
		{
			int iExistDays = -1;
			string strRetKey = null;

			// iPerSeat locks the same object again. Monitor locks are re-entrant, so this does not
			// deadlock.
			lock (this)
			{
				CorporateKeyStorage ckStorage = new CorporateKeyStorage(((ServerPK)productKey)._sPID);
				// The result is -1 when the terminal has no live key. Otherwise it is the number
				// of days left on its current key.
				iExistDays = ckStorage.GetNonExpiredKey(vsSID);
			
				// -1 means unlimited seats. A terminal that already holds a live key is reissued
				// one even when all seats are taken, because it does not occupy a new seat.
				if (iMaxClientLicense == -1 || iPerSeat < iMaxClientLicense || iExistDays != -1)
				{
					try {
						// A new seat gets iMaxDays (7 by default). A reissue keeps only the days
						// remaining on the existing key.
						if (iExistDays == -1)
							iExistDays = iMaxDays;
						
						CorporatePK cpk = new CorporatePK();
						strRetKey = cpk.GenerateKey(iExistDays, bySerialKey);
						ckStorage.InsertKey(vsSID, vsName, strRetKey, iExistDays);
					}
					catch {}
				}
			}
			// The result is null when no seat is free or when generation or storage fails.
			return (strRetKey);
		}

		/// <summary>
		/// Remove corporate key in storage.
		/// </summary>
		/// <param name="vsSID">Environment serial number.</param>
		/// <returns>True if success, otherwise return false.</returns>
		public bool RemoveCorporateKey(string vsSID)
		{
			bool bRetStatus = false;
			CorporateKeyStorage ckStorage = new CorporateKeyStorage(((ServerPK)productKey)._sPID);

			// Storage errors are reported as false instead of being thrown.
			try {
				bRetStatus = ckStorage.RemoveKey(vsSID);
			}
			catch {}

			return (bRetStatus);
		}

		/// <summary>
		/// Remove the expired flag of the corporate key, since we can only remove the key in the sum of 
		/// uses of key and 1 week. This method provied the admin to remove the expired flag, thus allows
		/// terminal connecting to server back and toke more seats.
		/// </summary>
		/// <param name="vsSID">Environment serial number.</param>
		/// <returns>True if success, otherwise returns false.</returns>
		public bool ApproveCorporateKey(string vsSID)
		{
			bool bRetStatus = false;

			// Storage errors are reported as false instead of being thrown.
			try {
				CorporateKeyStorage ckStorage = new CorporateKeyStorage(((ServerPK)productKey)._sPID);
				bRetStatus = ckStorage.ApproveKey(vsSID);
			}
			catch {}

			return (bRetStatus);
		}

		/// <summary>
		/// Get a busy seat list.
		/// </summary>
		/// <returns>Busy seat list.</returns>
		public ArrayList GetBusySeatList()
		{
			// The result is null, not an empty list, when storage fails.
			ArrayList arrayBusySeatList = null;

			try {
				CorporateKeyStorage ckStorage = new CorporateKeyStorage(((ServerPK)productKey)._sPID);
				arrayBusySeatList = ckStorage.GetBusySeatList();
			}
			catch {}

			return (arrayBusySeatList);
		}

		#endregion
	}
	

	/// <summary>
	/// Server Product Key properties class.
	/// </summary>
	class ServerPK : IProductKey
	{
		#region Property

		#endregion
		
		#region Field

		/// <summary>
		/// One provider instance is shared by all ServerPK objects. Verify reloads the public key
		/// into it each time.
		/// </summary>
		static RSACryptoServiceProvider rsaPublic = null;
		private static readonly string sRsaPublic = "<RSAKeyValue><Modulus>vi/f4vYaEBio8rDpUk053YrFGkh+pSk8voj834pqc8qtAzVSGK29SK0HutYnll88yHtQJOTOGc6acZAE0Pp/oeAWt3bOl60WlkuxxZEnVIsJY+LLpl34aN0zc5Bp13vhhZzsgpXIbiQaZo6la5zNZAcR/0+WkvPlz8Bs95Q3jo8=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";


		public string _sPID;
		private int _iPeriod;
		private bool _bIsValid;
		private string _sHashPID = null;
		private byte _byPName = 0;

		public byte byLicenceType;		//Licence type: Eval or Commercial.
		public string sVersion;			//Version.
		public string sSerial;			//Product Serial
		public int iMaxTerminalConnection;
		public int iMaxDocumentSpaces = 0;
		public int iMaxClientLicense = 0;
		public int iMaxConcurrentConnection;
		public int iMaxCpu;
		public string sCustomParam;
		public int iSupport;
		public string[] arrayIP;
		public DateTime dtExpirationDate;	//The Expiration date of the key.
		
		#endregion
		
		#region Constructor
		
		/// <summary>
		/// Construct a server ProductKey object.
		/// </summary>
		public ServerPK()
		{
		}

		/// <summary>
		/// Contruct a server ProductKey object with a Base64 encrypted PID passed.
		/// </summary>
		/// <param name="vsPID">Base64 encrypted PID.</param>
		public ServerPK(string vsPID)
		{
			// The hash is taken over the whole Base64 PID, before any decoding.
			this._sPID = vsPID;
			this._sHashPID = KeyTools.GetHashPID(this._sPID);
			_bIsValid = Verify();
		}

		#endregion

		#region Method

		/// <summary>
		/// Extract constraints out of PID.
		/// </summary>
		private void ExtractKey()
		{
			string strTemp;
			string strMasterConstraint = KeyTools.Base64ToString(_sPID);
			// ExtractKey runs only after Verify succeeds, so this decode is expected to succeed.
			if (strMasterConstraint == null) return;

			XmlDocument xmlAttachment = new XmlDocument();
			// With no resolver, external entities and DTDs in the licence XML are not fetched.
			xmlAttachment.XmlResolver = null;
			xmlAttachment.LoadXml(strMasterConstraint);

			// Each field is Base64 text inside the signed XML. A missing element makes Item(0)
			// null and throws. Support is the only field with a default.
			_iPeriod = int.Parse(KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("LicensePeriod").Item(0).InnerText));
			byLicenceType = byte.Parse(KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("LicenseType").Item(0).InnerText));
			_byPName = byte.Parse(KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("ProductName").Item(0).InnerText));
			sVersion = KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("Version").Item(0).InnerText);
			strTemp = KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("ExpirationDate").Item(0).InnerText);
			iMaxTerminalConnection = int.Parse(KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("MaxTerminalConnection").Item(0).InnerText));
			iMaxDocumentSpaces = int.Parse(KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("MaximumDocumentSpaces").Item(0).InnerText));
			iMaxClientLicense = int.Parse(KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("MaximumClientLicense").Item(0).InnerText));
			iMaxConcurrentConnection = int.Parse(KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("MaximumConcurrentConnections").Item(0).InnerText));
			iMaxCpu = int.Parse(KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("MaximumNumberOfCPU").Item(0).InnerText));

			sSerial = KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("Serial").Item(0).InnerText);
			sCustomParam = KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("CustomParam").Item(0).InnerText);
			
			//For compatible...
			try
			{
				iSupport = int.Parse(KeyTools.Base64ToString(xmlAttachment.GetElementsByTagName("Support").Item(0).InnerText));
			}
			catch
			{
				iSupport = 0;
			}
			XmlNodeList nlIP = xmlAttachment.GetElementsByTagName("IPAddresses").Item(0).ChildNodes;
			arrayIP = new string[nlIP.Count];
			for (int i = 0; i < nlIP.Count; i++)
				arrayIP[i] = KeyTools.Base64ToString(nlIP.Item(i).InnerText);

			// The expected format is "MM/YY". For example, "07/25" becomes the 1st of July 2025.
			// Any other length means the licence never expires.
			if (strTemp != null && strTemp.Length == 5)
			{
				string[] dt = strTemp.Split('/');
				dtExpirationDate = new DateTime(2000 + Convert.ToInt32(dt[1]), Convert.ToInt32(dt[0]), 1);
			}
			else
				dtExpirationDate = DateTime.MaxValue;
		}

		/// <summary>
		/// Verify the PID.
		/// If sucessful, the product constraints will be extracted.
		/// </summary>
		/// <returns>True if verification succeeded, otherwise return false.</returns>
		private bool Verify()
		{
			string strMasterConstraints = KeyTools.Base64ToString(_sPID);
			if (strMasterConstraints == null) return (false);

			if (rsaPublic == null)
			{
				// Convert the BASE64 encode public key into RSAParameters structure.
				CspParameters cspParam = new CspParameters();
				// The machine key store lets the provider work under service accounts that have no
				// loaded user profile.
				cspParam.Flags = CspProviderFlags.UseMachineKeyStore;
				rsaPublic = new RSACryptoServiceProvider(cspParam);
			}

			rsaPublic.FromXmlString(sRsaPublic);

			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.InnerXml = strMasterConstraints;

			// Verify that the signature is valid.
			SignedXml signedXml = new SignedXml(document);
			XmlNode node;
		
			try
			{
				// Only the first xmldsig Signature element is checked.
				node = document.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0];
				// Load the first <signature> node.  
				signedXml.LoadXml((XmlElement) node);
			}
			catch
			{
				Console.Error.WriteLine("Error: no signature found.");
			}

			bool bVerified = signedXml.CheckSignature(rsaPublic);

			// Constraints are filled in only from a document whose signature matched the embedded
			// public key.
			if (bVerified)
				ExtractKey();
		
			return (bVerified);
		}

		/// <summary>
		/// Get the valid period of the protuct constraints.
		/// </summary>
		/// <returns>The days that this key can be used for.</returns>
		public int GetDays()
		{
			// A period of 0 means unlimited. The day count runs up to DateTime.MaxValue.
			if (_iPeriod == 0)
			{
				DateTime dToday = DateTime.Now;
				DateTime dExpire = DateTime.MaxValue;
				return (dExpire.Subtract(dToday).Days);		//By default, the expire date is 12/31/9999
			}
			else
				return (_iPeriod);
		}

		/// <summary>
		/// Get the expiration date of the product PID.
		/// </summary>
		/// <returns>Return the expiretion date.</returns>
		public DateTime GetExpirationDate()
		{
			return (dtExpirationDate);
		}

		#endregion

		#region Public

		/// <summary>
		/// Product key property.
		/// </summary>
		public string sPID
		{
			get {return _sPID;}
			set
			{
				this._sPID = value;
				this._sHashPID = KeyTools.GetHashPID(this._sPID);
				_bIsValid = Verify();
			}
		}

		/// <summary>
		/// Valid period of this product key.
		/// </summary>
		public int iPeriod {get {return _iPeriod;}}

		/// <summary>
		/// Whether valid of invalid.
		/// </summary>
		public bool bIsValid {get {return _bIsValid;}}

		/// <summary>
		/// Product name.
		/// </summary>
		public byte byPName {get {return _byPName;}}

		/// <summary>
		/// Hashed product key.
		/// </summary>
		public string sHashPID {get {return _sHashPID;}}
		#endregion
	}

	/// <summary>
	/// Stand alone product key management class.
	/// </summary>
	class StandaloneKM : KeyManagement
	{		
		#region Constructor
		#endregion

		#region Property
		
		public byte byLicenceType
		{
			get {return ((StandalonePK)productKey).byLicenceType;}
		}
		public int iVersion
		{
			get {return ((StandalonePK)productKey).iVersion;}
		}
		#endregion
	}
	

	/// <summary>
	/// Standalone Product Key properties class.
	/// </summary>
	class StandalonePK : IProductKey
	{
		/// <summary>
		/// The key body is 5 groups of 5 characters. An optional 5-character prefix makes 30
		/// characters in total.
		/// </summary>
		const int MAX_SIZE = 25;

		public byte byLicenceType;			//Licence type: Eval or Commercial.
		public int iVersion;				//Version.
		public bool bEvaluation;			//Evaluation
		public int iMaxTerminalConnection;	//Maximum TS connection.
		public DateTime dtExpirationDate;	//Expiration Date of the Licence.

		public string _sPID;
		private byte _iPeriod;
		private bool _bIsValid;
		private string _sHashPID = null;
		private byte _byPName = 0;
		private string _sPrefix = string.Empty;

		/// <summary>
		/// Construct a StandaloneProductKey object.
		/// </summary>
		public StandalonePK()
		{}

		/// <summary>
		/// Contruct a StandaloneProductKey object with a Base64 encrypted PID passed.
		/// </summary>
		/// <param name="vsPID">Base64 encrypted PID.</param>
		public StandalonePK(string vsPID)
		{
			this._sPID = vsPID;
			this._sHashPID = KeyTools.GetHashPID(this._sPID);
			// The prefix must be stripped before Verify, which accepts exactly 25 characters.
			GetPrefix();
			
			// A single space is the evaluation key. It is accepted without a checksum and gets a
			// period of 2.
			if (vsPID != " ")
			{
				_bIsValid = Verify();
				bEvaluation = false;
			}
			else
			{
				_iPeriod = 2;
				_bIsValid = true;
				bEvaluation = true;
			}
		}

		private void GetPrefix()
		{
			if (_sPID.Length == 30)
			{
				_sPrefix = _sPID.Substring(0, 5);
				_sPID = _sPID.Remove(0, 5);
			}
		}

		/// <summary>
		/// Verify the PID.
		/// If sucessful, the product constraints will be extracted.
		/// </summary>
		/// <returns>True if verification succeeded, otherwise return false.</returns>
		private bool Verify()
		{
			bool bRetStatus = true;

			if (_sPID != null && _sPID.Length == MAX_SIZE)
			{
				// Upper-casing is required because the base-36 digit table has only upper-case
				// letters.
				_sPID = _sPID.ToUpper();
				int[] a = new int[MAX_SIZE];

				int i;
				for (i = 0; i < MAX_SIZE; i++)
					a[i] = _sPID[i];

				// Fields are decoded before the checksum is tested, so they are set even on a key
				// that fails verification.
				GetBitsInfo(a);
				
				int j, k, ctl, dif;
				for (j = 0; j < 5; j++)
				{
					ctl = 0;
					for (k = 0; k < 5; k++)
					{
						dif = j * 5 + k;

						// k == 2 is left out because the middle character of each group holds a
						// check value, not data.
						switch (k)
						{
							case 0:
								ctl = ctl + a[dif] * iArrMask[dif];
								break;
							case 1:
								ctl = ctl + (a[dif] | iArrMask[dif]);
								break;
							case 3:
								ctl = ctl + (a[dif] + iArrMask[dif]);
								break;
							case 4:
								ctl = ctl + (a[dif] ^ iArrMask[dif]);
								break;
						}
					}

					// The check for group j is stored in the middle of group 4-j. ctl % 25 + 65 is
					// a letter from 'A' to 'Y'. For example, a ctl of 100 requires 'A'.
					if (a[(4 - j) * 5 + 2] != ctl % MAX_SIZE + 65)
					{
						bRetStatus = false;
						break;
					}
				}

				if (bRetStatus && _sPrefix.Length > 0)
				{
					string s;
 					// This builds product, type and two-digit period. For example, 1, 0 and period
 					// 6 give "1006". The prefix's characters 1 to 4 must equal it exactly.
 					s = (_byPName.ToString() + byLicenceType.ToString() + _iPeriod.ToString("00"));

					// An 'H' prefix is accepted only for product name 1.
					if (_sPrefix.Substring(1, 4).CompareTo(s) != 0 || (_sPrefix.ToUpper()[0] == 'H' && _byPName != 1))
						bRetStatus = false;
				}
			}
			else
				bRetStatus = false;

			return bRetStatus;
		}

		/// <summary>
		/// Extract constraints out of PID.
		/// </summary>
		/// <param name="input">PID string to extract.</param>
		private void GetBitsInfo(int[] input)
		{
			byte[] arrayTemp = new byte[bitPos.GetLength(0)];
			byte[] arrayRadix = new byte[MAX_SIZE * 2];
			int iRadixIndex = 0;
			
			// Each base-36 character (0 to 35) becomes two decimal digits. For example, 'Z' (35)
			// becomes 3 and 5. This gives 50 digits in arrayRadix.
			for (int i = 0; i < MAX_SIZE; i++)
			{
				byte byTemp = (byte) KeyTools.ConvertBaseNToDec(((char) input[i]).ToString(), 36);
				arrayRadix[iRadixIndex++] = (byte) (byTemp / 10);
				arrayRadix[iRadixIndex++] = (byte) (byTemp % 10);
			}
			
			//Calculate constraint.
			for (int i = 0; i < bitPos.GetLength(0); i++)
				arrayTemp[i] = arrayRadix[bitPos[i]];

			_iPeriod = (byte) (arrayTemp[0] * 10 + arrayTemp[1]);
			byLicenceType = arrayTemp[2];
			_byPName = arrayTemp[3];

			iVersion = arrayTemp[4] * 1000 + arrayTemp[5] * 100 + arrayTemp[6] * 10 + arrayTemp[7];
			int iYear = arrayTemp[8] * 10 + arrayTemp[9];
			int iMonth = arrayTemp[10] * 10 + arrayTemp[11];

			try
			{
				// A month outside 1 to 12 throws here. The key is then treated as never expiring,
				// with no terminal connections.
				dtExpirationDate = new DateTime(2000 + iYear, iMonth, 1);
				iMaxTerminalConnection = arrayTemp[12] * 100 + arrayTemp[13] * 10 + arrayTemp[14];
			}
			catch
			{
				dtExpirationDate = DateTime.MaxValue;
				iMaxTerminalConnection = 0;
			}
		}

		/// <summary>
		/// Get the valid period of the protuct constraints.
		/// </summary>
		/// <returns>The days that this key can be used for.</returns>
		public int GetDays()
		{
			// The evaluation key is a single space and always reports 60 days.
			if (_sPID.CompareTo(" ") == 0)	//Special values to trace instance.
				return (60);
			
			if (_iPeriod == 0)
			{
				DateTime dToday = DateTime.Now;
				DateTime dExpire = DateTime.MaxValue;
				return (dExpire.Subtract(dToday).Days);		//By default, the expire date is 12/31/9999
			}
			else
			{
				int iDays;
				
				// The period is counted in months. Whole years count 365 days each, so 24 gives
				// 730. Anything else counts 30 days per month, so 6 gives 180.
				if (_iPeriod % 12 == 0)
					iDays = (_iPeriod / 12) * 365;
				else
					iDays = _iPeriod * 30;

				return (iDays);
			}
		}

		/// <summary>
		/// Get the expiration date of the product PID.
		/// </summary>
		/// <returns>Return the expiretion date.</returns>
		public DateTime GetExpirationDate()
		{
			return (dtExpirationDate);
		}

		#region Public
		/// <summary>
		/// Product key property.
		/// </summary>
		public string sPID
		{
			// The stripped prefix is put back, so the getter returns the key as it was entered.
			get {return (_sPrefix + _sPID);}
			set
			{
				this._sPID = value;
				this._sHashPID = KeyTools.GetHashPID(this._sPID);
				GetPrefix();
				
				if (value != " ")
				{
					_bIsValid = Verify();
					bEvaluation = false;
				}
				else
				{
					_iPeriod = 2;
					_bIsValid = true;
					bEvaluation = true;
				}
			}
		}

		/// <summary>
		/// Valid period of this product key.
		/// </summary>
		public int iPeriod {get {return _iPeriod;}}

		/// <summary>
		/// Whether valid of invalid.
		/// </summary>
		public bool bIsValid {get {return _bIsValid;}}

		/// <summary>
		/// Product name.
		/// </summary>
		public byte byPName {get {return _byPName;}}

		/// <summary>
		/// Hashed product key.
		/// </summary>
		public string sHashPID {get {return _sHashPID;}}
		#endregion
		
		int[] iArrMask = new int[] {3, 5, 7, 8, 13, 4, 1, 4, 5, 15, 3, 7, 1, 3, 37, 2, 2, 3, 5, 19, 9, 2, 4, 6, 31};
		static int[] bitPos = new int[] {33, 31, 27, 17, 41, 21, 37, 49, 3, 9, 11, 19, 23, 29, 47};
	}
}
