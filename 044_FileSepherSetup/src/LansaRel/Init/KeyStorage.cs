/*
 * Keeps a product ID and per-ID day counts in the registry under a fixed CLSID in
 * HKEY_CLASSES_ROOT, in subkeys and values laid out like a COM class registration. A plain copy of
 * the ID is also kept under a registration key in HKEY_LOCAL_MACHINE. The constructor calls
 * CreateInitialRegistryKey, which builds the CLSID subtree only when certain keys are already
 * present. GetRemainedDays compares now with the last visit time stored under TypeLib. It then
 * either computes and stores days left for the hashed ID, or reads the stored count back and moves
 * the expiration date held under Implemented Categories, and finally records the visit. Most
 * registry errors are swallowed.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;


namespace LansaRel.Init
{
	internal class KeyStorage
	{
		const string REG_CLSID = "CLSID";
		const string REG_IMP_CAT = "Implemented Categories";
		const string REG_TYPELIB = "TypeLib";
		const string REG_INPROCSERVER32 = "InprocServer32";
		/// <summary>
		/// Value name holding the Base64 product ID; CreateInitialRegistryKey first fills it with
		/// the key's previous default value.
		/// </summary>
		const string REG_INPROCSERVER32_DEFAULT = "Inproc Server32";

		const string DUMMY_ASSEMBLY = "mscoree.dll";
		
		internal const string REG_REGISTRATION = @"SOFTWARE\TORTEZA\LansaRel\1.0\Registration";
		internal const string REG_REGISTRATION_KEY = "Product ID";

		private string REG_GUID = "{97F5B473-43AC-4E6C-8F53-FF6663CDE1CA}";
		private byte[] bytKey;

		//Public Constructor
		public KeyStorage()
		{	
			// EncryptDays and DecryptDays use these same bytes as both DES key and IV, so stored
			// counts read back only while this array is unchanged.
			bytKey = new byte[]{0x01,0x02,0x03,0x04,0x05,0x06,0x07,0x08};

			CreateInitialRegistryKey();
		}


		//Public Functions
		public bool GetCurrentPID(ref string vsCurrentPID)
		{
			RegistryKey localKey = null;
			bool bRec = false;
			try
			{
				localKey = Registry.ClassesRoot.OpenSubKey(REG_CLSID + "\\" + REG_GUID + "\\" + REG_INPROCSERVER32);
				if (localKey != null)
				{
					vsCurrentPID = (string)localKey.GetValue(REG_INPROCSERVER32_DEFAULT);
					if (vsCurrentPID != null && !vsCurrentPID.Equals(string.Empty))
					{
						vsCurrentPID = KeyTools.Base64ToString(vsCurrentPID);
						bRec = true;
					}
				}
			}
			catch{}
			finally
			{
				if (localKey != null)
					localKey.Close();
			}

			if (bRec)
				return bRec;

			try
			{
				localKey = Registry.LocalMachine.OpenSubKey(REG_REGISTRATION);
				if (localKey != null)
				{
					vsCurrentPID = (string)localKey.GetValue(REG_REGISTRATION_KEY);
					if (vsCurrentPID == null || vsCurrentPID.Equals(string.Empty))
					{
						vsCurrentPID = " ";
					}
					bRec = true;
				}
			}
			catch{}
			finally
			{
				if (localKey != null)
					localKey.Close();
			}

			if (!bRec)
				vsCurrentPID = " ";

			return bRec;
		}		

		/// <summary>
		/// Writes both locations, the first Base64-encoded and the second as plain text. A failure
		/// at one does not stop the other, and the result is true if either write succeeded.
		/// </summary>
		public bool SetCurrentPID(string vsCurrentPID)
		{
			RegistryKey localKey = null;
			bool bRec = false;
			try
			{
				localKey = Registry.ClassesRoot.OpenSubKey(REG_CLSID + "\\" + REG_GUID + "\\" + REG_INPROCSERVER32, true);
				if (localKey != null)
				{
					string base64 = KeyTools.StringToBase64(vsCurrentPID);
					localKey.SetValue(REG_INPROCSERVER32_DEFAULT, base64);
					bRec = true;
				}
			}
			catch
			{
			}
			finally
			{
				if (localKey != null)
				{
					localKey.Close();
				}
			}

			try
			{
				localKey = Registry.LocalMachine.OpenSubKey(REG_REGISTRATION, true);

				if (localKey != null)
				{
					localKey.SetValue(REG_REGISTRATION_KEY, vsCurrentPID);
					bRec = true;
				}
			}
			catch
			{
			}
			finally
			{
				if (localKey != null)
				{
					localKey.Close();
				}
			}

			return bRec;
		}

		/// <summary>
		/// Returns 0 when there is no current ID, no stored entry, or the entry fails to decrypt.
		/// </summary>
		private int GetDays()
		{
			int days = 0;
			string strPID = string.Empty;
			if (GetCurrentPID(ref strPID))
			{
				string hash = KeyTools.GetHashPID(strPID);
				IsInPIDList(hash, ref days);
			}

			return days;
		}
		private void SetDays(int viDays)
		{
			string strPID = string.Empty;
			if (GetCurrentPID(ref strPID))
			{
				string hash = KeyTools.GetHashPID(strPID);
				InsertInPIDList(hash, viDays);
			}
		}		

		/// <summary>
		/// On a missing value or a conversion error the result is false and dt is left unchanged;
		/// GetRemainedDays passes MinValue, so a missing visit counts as earlier than now.
		/// </summary>
		private bool GetLastVisitDate(ref DateTime dt)
		{
			RegistryKey localKey = null;
			DateTime dtNow = DateTime.Now;
			bool bRec = false;

			try
			{
				localKey = Registry.ClassesRoot.OpenSubKey(REG_CLSID + "\\" + REG_GUID + "\\" + REG_TYPELIB);
				if (localKey != null)
				{
					string str = (string)localKey.GetValue(null);
					if (str != null)
					{
						dt = KeyTools.ConvertGUIDToDateTime(str);
						bRec = true;
					}
				}
			}
			catch{}
			finally
			{
				if (localKey != null)
					localKey.Close();
			}

			return bRec;
		}

		/// <summary>
		/// The plaintext is the decimal text of the count. For example, 45 becomes the two ASCII
		/// bytes "45", which pad to one 8-byte DES block and encode as 12 Base64 characters.
		/// </summary>
		private string EncryptDays(int viDays)
		{
			CryptoStream cryptoStream = null;
			MemoryStream memoryStream = null;
			try
			{
				byte[] rgbIV = System.Text.Encoding.ASCII.GetBytes(viDays.ToString());

				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				memoryStream = new MemoryStream();

				des.Key = bytKey;
				des.IV = bytKey;

				ICryptoTransform encryptor = des.CreateEncryptor();

				cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
				cryptoStream.Write(rgbIV, 0, rgbIV.Length);
				cryptoStream.FlushFinalBlock();

				byte[] cipherInByteArr = memoryStream.GetBuffer();
				int iStreamLength = (int) memoryStream.Length;

				return System.Convert.ToBase64String(cipherInByteArr, 0, iStreamLength);
			}
			finally
			{
				try
				{
					if (memoryStream != null)
					{
						memoryStream.Close();
					}
					if (cryptoStream != null)
					{
						cryptoStream.Clear();
						cryptoStream.Close();
					}
				}
				catch 
				{
				}
			}
		}

		/// <summary>
		/// Reverses EncryptDays: decodes the Base64, decrypts, then parses the text as an integer.
		/// Bad Base64, a padding error or non-numeric text throws to the caller; IsInPIDList
		/// catches this.
		/// </summary>
		private int DecryptDays(string vsDays)
		{
			int viDays = 0;
			CryptoStream cryptoStream = null;
			MemoryStream memStream = null;
			StreamReader pReader = null;
			try
			{
				byte[] btArr = Convert.FromBase64String(vsDays);

				memStream = new MemoryStream(btArr,0, btArr.Length);

				SymmetricAlgorithm des = new DESCryptoServiceProvider();
			
				des.Key = bytKey;
				des.IV = bytKey;

				ICryptoTransform decryptor = des.CreateDecryptor();					
				cryptoStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read);

				pReader = new StreamReader(cryptoStream);
				String b64Str = pReader.ReadToEnd();

				viDays = System.Convert.ToInt32(b64Str);
				return viDays;

			}
			finally
			{
				try
				{
					if (memStream != null)
					{
						memStream.Close();
					}

					if (cryptoStream != null)
					{
						cryptoStream.Clear();
						cryptoStream.Close();
					}

					if (pReader != null)
					{
						pReader.Close();
					}						
				}
				catch {}
			}			
		}


		//Protected Functions
		protected void SetLastVisitTime(DateTime dt)
		{
			RegistryKey localKey = null;
			try
			{
				localKey = Registry.ClassesRoot.OpenSubKey(REG_CLSID + "\\" + REG_GUID + "\\" + REG_TYPELIB, true);
				if (localKey != null)
				{
					string base64 = KeyTools.ConvertDateTimeToGUID(dt);
					localKey.SetValue(null, base64);
				}
			}
			catch {}
			finally
			{
				if (localKey != null)
					localKey.Close();
			}
		}

		/// <summary>
		/// The date is encoded as the name of the first subkey under Implemented Categories. With
		/// no subkeys it reports two months from now and still returns true; it returns false only
		/// when the key cannot be opened or the name cannot be converted.
		/// </summary>
		protected bool GetExpirationDate(ref DateTime dt)
		{			
			bool bRec = false;
			RegistryKey regKey = null;

			try
			{
				regKey = Registry.ClassesRoot.OpenSubKey(REG_CLSID + "\\" + REG_GUID + "\\" + REG_IMP_CAT, true);

				string[] aSubKeys = regKey.GetSubKeyNames();
				if (aSubKeys.Length != 0)
				{
					dt = KeyTools.ConvertGUIDToDateTime(aSubKeys[0]);
					bRec = true;
				}
				else
				{
					dt = DateTime.Now.AddMonths(2);
					bRec = true;
				}
			}
			catch{}
			finally
			{
				if (regKey != null)
				{
					regKey.Close();
				}
			}

			return bRec;
		}

		/// <summary>
		/// The old subkey is deleted only when exactly one exists; in every case a subkey named by
		/// the new date is then created.
		/// </summary>
		protected void SetExpirationDate(DateTime dt)
		{			
			RegistryKey regKey = null;
			try
			{
				regKey = Registry.ClassesRoot.OpenSubKey(REG_CLSID + "\\" + REG_GUID + "\\" + REG_IMP_CAT, true);

				string[] aSubKeys = regKey.GetSubKeyNames();
				string base64 = KeyTools.ConvertDateTimeToGUID(dt);
				if (aSubKeys.Length == 1)
				{
					regKey.DeleteSubKey(aSubKeys[0]);
				}
				regKey.CreateSubKey(base64);
			}
			catch{}
			finally
			{
				if (regKey != null)
				{
					regKey.Close();
				}
			}			
		}

		/// <summary>
		/// The count is stored in a value named by the hashed ID under InprocServer32. viDays is
		/// zeroed first, so it stays 0 on any miss or decrypt failure.
		/// </summary>
		protected bool IsInPIDList(string vsHashPID, ref int viDays)
		{			
			bool bResult = false;
			RegistryKey regKey = null;
			viDays = 0;

			try
			{
				regKey = Registry.ClassesRoot.OpenSubKey(REG_CLSID + "\\" + REG_GUID + "\\" + REG_INPROCSERVER32, true);

				if (regKey != null)
				{
					string base64 = (string)regKey.GetValue(vsHashPID);
					if (base64 != null && !base64.Equals(string.Empty))
					{
						viDays = DecryptDays(base64);
						bResult = true;
					}
				}
			}
			catch{}
			finally
			{
				if (regKey != null)
				{
					regKey.Close();
				}
			}

			return bResult;
		}

		/// <summary>
		/// Overwrites any earlier count stored for the same hash.
		/// </summary>
		protected void InsertInPIDList(string vsHashPID, int viDays)
		{			
			RegistryKey regKey = null;

			try
			{
				regKey = Registry.ClassesRoot.OpenSubKey(REG_CLSID + "\\" + REG_GUID + "\\" + REG_INPROCSERVER32, true);

				if (regKey != null)
				{
					string strEncriptedDays = EncryptDays(viDays);
					regKey.SetValue(vsHashPID, strEncriptedDays);
				}
			}
			catch
			{
			}
			finally
			{
				if (regKey != null)
				{
					regKey.Close();
				}
			}
		}

		/// <summary>
		/// Writes nothing unless the CLSID key already exists or the installer upgrade-code key has
		/// values. CreateSubKey opens existing keys. Only when the named value is absent is the
		/// current default value (empty if none) moved into it and the default replaced with
		/// DUMMY_ASSEMBLY, so later runs leave both values alone.
		/// </summary>
		internal void CreateInitialRegistryKey()
		{
			RegistryKey regRootKey = null;
			RegistryKey regTypeLib = null;
			RegistryKey regImplCat = null;
			RegistryKey regInProcSearv32 = null;
			RegistryKey regTest = null;
			RegistryKey regTestUpgrade = null;
			bool bIsCorrupted = false;

			try
			{				
				regTest = Registry.ClassesRoot.OpenSubKey(REG_CLSID + @"\" + REG_GUID);

				regTestUpgrade = Registry.ClassesRoot.OpenSubKey(@"Installer\UpgradeCodes\0A95CE9F474AD5946B3FAA2B775776A3");
				
				if ((regTestUpgrade != null) && (regTestUpgrade.GetValueNames().Length > 0))
				{
					bIsCorrupted = true;
					regTestUpgrade.Close();
				}				

				if (regTest != null)
				{
					bIsCorrupted = true;
					regTest.Close();					
				}

				if (bIsCorrupted == true)
				{					
					regRootKey = Registry.ClassesRoot.CreateSubKey(REG_CLSID + "\\" + REG_GUID);			
					regTypeLib = regRootKey.CreateSubKey(REG_TYPELIB);
					regImplCat = regRootKey.CreateSubKey(REG_IMP_CAT);
					regInProcSearv32 = regRootKey.CreateSubKey(REG_INPROCSERVER32);

					object objDefval = regInProcSearv32.GetValue(REG_INPROCSERVER32_DEFAULT);
					if (objDefval == null)
					{												
						regInProcSearv32.SetValue(REG_INPROCSERVER32_DEFAULT, regInProcSearv32.GetValue("", ""));
						regInProcSearv32.SetValue("", DUMMY_ASSEMBLY);
					}					
				}
			}
			catch 
			{
			}
			finally
			{
				if (regRootKey != null)
				{
					regRootKey.Close();
				}

				if (regTypeLib != null)
				{
					regTypeLib.Close();
				}

				if (regImplCat != null)
				{
					regImplCat.Close();
				}

				if (regInProcSearv32 != null)
				{
					regInProcSearv32.Close();
				}
			}
		}
		/// <summary>
		/// Forward branch, where the last visit is earlier than now or unreadable: days are the
		/// whole days to endDate plus one and are stored for the ID, e.g. endDate 9.5 days ahead
		/// gives 9 + 1 = 10. Backward branch, where the last visit is at or after now: the stored
		/// count is reused and the expiration date is reset to now plus that many days, falling
		/// back to MinValue or MaxValue if AddDays overflows. Either way, the visit time is then
		/// set to now.
		/// </summary>
		protected int GetRemainedDays(DateTime endDate)
		{
			int remainedDays = -1;
			DateTime dtLastVisit = DateTime.MinValue;
			int days = 0;

			GetLastVisitDate(ref dtLastVisit);	// get the last visit time saved in Registry

			DateTime dtNow = System.DateTime.Now;// get current time
			
			if (dtLastVisit < dtNow)
			{
				days = endDate.Subtract(dtNow).Days + 1;	// get remained days
				SetDays(days);
			}
			else
			{
				days = GetDays();

				DateTime newDT = DateTime.MinValue;
				
				try
				{
					newDT = dtNow.AddDays(days);
				}
				catch
				{
					if (days < 0)
					{
						newDT = DateTime.MinValue;
					}
					else
					{
						newDT = DateTime.MaxValue;
					}
				}

				SetExpirationDate(newDT);	// set the new Expiration Date
			}

			remainedDays = days;

			SetLastVisitTime(dtNow);
			
			return remainedDays;
		}

		/// <summary>
		/// Maps the CLSID key's default text to an edition from 0 to 3; a missing key or value,
		/// unknown text or a read error all give 0.
		/// </summary>
		internal int GetEvaluationEdition()
		{
			RegistryKey localKey = null;
			int viEdition = 0;

			try
			{
				localKey = Registry.ClassesRoot.OpenSubKey(REG_CLSID + "\\" + REG_GUID);
				if (localKey != null)
				{
					string value; 
					if ((value = (string) localKey.GetValue(null)) != null)
					{
						switch(value)
						{
							case "CLSID_COMP":
								viEdition = 0;
								break;
							case "CLSID_COMP01":
								viEdition = 1;
								break;
							case "CLSID_COMP10":
								viEdition = 2;
								break;
							case "CLSID_COMP11":
								viEdition = 3;
								break;
							default:
								viEdition = 0;
								break;
						}
					}
					else
					{
						viEdition = 0;
					}
				}
			}
			catch{}
			finally
			{
				if (localKey != null)
					localKey.Close();
			}

			return viEdition;
		}
	}
}
