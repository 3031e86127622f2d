/*
 * Tracks the seats issued under one server key as registry values. The constructor hashes the
 * server key with KeyTools.GetHashPID and ensures a subkey of that name exists under a fixed
 * ProgId path in HKEY_CLASSES_ROOT. Each value under that subkey is a binary-serialized CKeyInfo
 * named by its key string. InsertKey adds a record as Inprogress, ApproveKey moves it to Approved,
 * RemoveKey marks it Removed, and GetNonExpiredKey and GetRemovedKey return remaining days and set
 * the record to Idle. The seat scans age records before counting them, and registry work after
 * construction runs under lock(this).
 */
using System;
using System.Collections;
using Microsoft.Win32;

namespace LansaRel.Init
{
	internal class CorporateKeyStorage
	{				
		/// <summary>
		/// Seat counter filled by the scan methods and returned by GetBusySeatCount.
		/// </summary>
		private int _iBusySeat = 0;
		/// <summary>
		/// Path relative to HKEY_CLASSES_ROOT; each server-key hash gets its own subkey beneath it.
		/// </summary>
		private string REG_PROGID = "CLSID\\{97F5B473-43AC-4E6C-8F53-FF6663CDE1CA}\\ProgId";
		private string sServerKeyHash;

		/// <summary>
		/// CreateSubKey opens the key if it already exists, so constructing again for the same
		/// server key reuses the stored records.
		/// </summary>
		public CorporateKeyStorage(string vsServerKey)
		{			
			//Server Key Hashkod
			sServerKeyHash = KeyTools.GetHashPID(vsServerKey);

			RegistryKey pRootKey = null;
			RegistryKey pSubKey = null;
			try
			{
				pRootKey = Registry.ClassesRoot.CreateSubKey(REG_PROGID);
				pSubKey = pRootKey.CreateSubKey(sServerKeyHash);
			}
			finally
			{
				if (pRootKey != null)
					pRootKey.Close();

				if (pSubKey != null)
					pSubKey.Close();
			}
		}

		/// <summary>
		/// Stores the record under a value named by its sKey, so inserting the same key string
		/// again overwrites that record. Any failure, including a missing subkey, returns false;
		/// InsertKey ignores this result.
		/// </summary>
		private bool WriteKeyInfo(CKeyInfo vcKeyInfo)
		{
			bool bResult = true;
			RegistryKey pSubKey = null;
			
			lock(this)
			{
				try
				{
					pSubKey = Registry.ClassesRoot.OpenSubKey(REG_PROGID + "\\" + sServerKeyHash, true);
				
					byte[] byKeyInfo = SetKeyInfoValue(vcKeyInfo);
				
					pSubKey.SetValue(vcKeyInfo.sKey, byKeyInfo);
				}
				catch
				{
					bResult = false;
				}
				finally
				{
					if (pSubKey != null)
						pSubKey.Close();
				}
			}

			return bResult;
		}
		

		/// <summary>
		/// The binder limits the types the stored bytes may name to CKeyInfo and eKeyStatus. Any
		/// other type raises SerializationException, which the scanning methods' catch blocks
		/// swallow, ending their loop.
		/// </summary>
		private CKeyInfo GetKeyInfoValue(byte[] byKeyInfo)
		{
			System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			formatter.Binder = new KeyInfoBinder();
			System.IO.MemoryStream memStr = new System.IO.MemoryStream(byKeyInfo);
			CKeyInfo ccKeyInfo = (CKeyInfo) formatter.Deserialize(memStr);
			return ccKeyInfo;
		}
		/// <summary>
		/// Inverse of GetKeyInfoValue; callers store the returned array as a binary registry value.
		/// </summary>
		private byte[] SetKeyInfoValue(CKeyInfo vcKeyInfo)
		{
			System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();			
			System.IO.MemoryStream memStr = new System.IO.MemoryStream();			
			formatter.Serialize(memStr,vcKeyInfo);
			byte[] byKeyInfo = memStr.GetBuffer();
			return byKeyInfo;
		}

		/// <summary>
		/// Only the full type name is compared and assemblyName is ignored, so records written by
		/// another build of the assembly still bind.
		/// </summary>
		private sealed class KeyInfoBinder : System.Runtime.Serialization.SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName == typeof(CKeyInfo).FullName)
					return typeof(CKeyInfo);
				if (typeName == typeof(eKeyStatus).FullName)
					return typeof(eKeyStatus);
				throw new System.Runtime.Serialization.SerializationException("Unexpected type in key info: " + typeName);
			}
		}

		/// <summary>
		/// Takes the first record for the SID that is before its expiry and not Expired or Idle, so
		/// Inprogress, Approved and Removed records all qualify. It returns whole days left plus
		/// one and sets the record to Idle so it is handed out only once. For example, an expiry
		/// 10.5 days away gives diff.Days 10 and a result of 11. Errors end the scan silently; -1
		/// from both this method and GetRemovedKey means nothing was found.
		/// </summary>
		public int GetNonExpiredKey(string vsSID)
		{
			DateTime dtNow = DateTime.Now;
			//lisans bitmemiţ ise geri kalan günü döndür.
			int remainedDays = -1;

			RegistryKey pSubKey = null;

			lock(this)
			{
				try
				{
					pSubKey = Registry.ClassesRoot.OpenSubKey(REG_PROGID + "\\" + sServerKeyHash, true);

					foreach(string sKeyName in pSubKey.GetValueNames())
					{
						byte[] byKeyInfo = (byte[])pSubKey.GetValue(sKeyName);
						CKeyInfo csKeyInfo = GetKeyInfoValue(byKeyInfo);

						if (csKeyInfo.sSid == vsSID && dtNow.CompareTo(csKeyInfo.dtExpiry) < 0 && csKeyInfo.status != eKeyStatus.Expired && csKeyInfo.status != eKeyStatus.Idle)
						{
							//kalan gün
							TimeSpan diff = csKeyInfo.dtExpiry.Subtract(System.DateTime.Now);
							remainedDays = diff.Days + 1;

							csKeyInfo.status = eKeyStatus.Idle;
							byte[] byNewKeyInfo = SetKeyInfoValue(csKeyInfo);							
							pSubKey.SetValue(sKeyName, byNewKeyInfo);
							break;
						}
					}
				}
				catch{}

				if (pSubKey != null)
					pSubKey.Close();
			}

			//boţ alan veya geçmiţ bir kaydýn serisi kullanýlsýn
			if (remainedDays == -1)
				remainedDays = GetRemovedKey();

			return remainedDays;
		}

		/// <summary>
		/// Reclaims the first Removed record of any SID: returns its days left plus one and sets it
		/// to Idle. Expiry is not checked, so a lapsed record yields zero or less.
		/// </summary>
		public int GetRemovedKey()
		{
			//lisans silinmiţ ise geri kalan günü döndür.
			int remainedDays = -1;
			RegistryKey pSubKey = null;

			lock(this)
			{
				try
				{
					pSubKey = Registry.ClassesRoot.OpenSubKey(REG_PROGID + "\\" + sServerKeyHash, true);

					foreach(string sKeyName in pSubKey.GetValueNames())
					{
						byte[] byKeyInfo = (byte[])pSubKey.GetValue(sKeyName);
						CKeyInfo csKeyInfo = GetKeyInfoValue(byKeyInfo);

						if (csKeyInfo.status == eKeyStatus.Removed)
						{
							System.TimeSpan diff = csKeyInfo.dtExpiry.Subtract(System.DateTime.Now);
							remainedDays = diff.Days + 1;

							csKeyInfo.status = eKeyStatus.Idle;							
							byte[] byNewKeyInfo = SetKeyInfoValue(csKeyInfo);
							pSubKey.SetValue(sKeyName, byNewKeyInfo);
							break;
						}
					}
				}
				catch{}

				if (pSubKey != null)
					pSubKey.Close();
			}

			return remainedDays;
		}

		/// <summary>
		/// The name comparison ignores case through ToUpper. Only the first live record (unexpired
		/// and not Expired, Idle or Removed) is marked, and true is returned only when one was.
		/// </summary>
		public bool RemoveKey(string vsName)
		{
			DateTime dtNow = DateTime.Now;
			//lisansýn ismi bulunmuţsa
			bool result = false;
			RegistryKey pSubKey = null;

			lock(this)
			{
				try
				{
					pSubKey = Registry.ClassesRoot.OpenSubKey(REG_PROGID + "\\" + sServerKeyHash, true);

					foreach(string sKeyName in pSubKey.GetValueNames())
					{
						byte[] byKeyInfo = (byte[])pSubKey.GetValue(sKeyName);
						CKeyInfo csKeyInfo = GetKeyInfoValue(byKeyInfo);
							
						if (csKeyInfo.sName.ToUpper() == vsName.ToUpper() && dtNow.CompareTo(csKeyInfo.dtExpiry) < 0 && 
							csKeyInfo.status != eKeyStatus.Expired && csKeyInfo.status != eKeyStatus.Idle && csKeyInfo.status != eKeyStatus.Removed)
						{
							csKeyInfo.status = eKeyStatus.Removed;

							byte[] byNewKeyInfo = SetKeyInfoValue(csKeyInfo);
							pSubKey.SetValue(sKeyName, byNewKeyInfo);
							result = true;
							break;
						}
					}
				}
				catch{}

				if (pSubKey != null)
					pSubKey.Close();
			}
			return result;
		}

		/// <summary>
		/// Promotes the first Inprogress record of the SID to Approved. The result is true even
		/// when nothing matched, and false only after an exception.
		/// </summary>
		public bool ApproveKey(string vsSID)
		{
			bool result = true;
			RegistryKey pSubKey = null;

			lock(this)
			{
				try
				{
					pSubKey = Registry.ClassesRoot.OpenSubKey(REG_PROGID + "\\" + sServerKeyHash, true);

					foreach(string sKeyName in pSubKey.GetValueNames())
					{
						byte[] byKeyInfo = (byte[])pSubKey.GetValue(sKeyName);
						CKeyInfo csKeyInfo = GetKeyInfoValue(byKeyInfo);
							
						if (csKeyInfo.sSid == vsSID && csKeyInfo.status == eKeyStatus.Inprogress)
						{
							csKeyInfo.status = eKeyStatus.Approved;

							byte[] byNewKeyInfo = SetKeyInfoValue(csKeyInfo);							
							pSubKey.SetValue(sKeyName, byNewKeyInfo);
							break;
						}
					}
				}
				catch
				{
					result = false;
				}

				if (pSubKey != null)
					pSubKey.Close();
			}

			return result;
		}			

		/// <summary>
		/// viPeriod is in days, so 30 sets the expiry 30 days ahead. The record stays Inprogress
		/// until ApproveKey is called or a scan times it out.
		/// </summary>
		public void InsertKey(string vsSid, string vsName, string vsKey, int viPeriod)
		{
			CKeyInfo csKeyInfo = new CKeyInfo();
			csKeyInfo.sSid = vsSid;
			csKeyInfo.sName = vsName;
			csKeyInfo.sKey = vsKey;
			csKeyInfo.status = eKeyStatus.Inprogress;
			csKeyInfo.dtIssue = DateTime.Now;
			csKeyInfo.dtExpiry = DateTime.Now.AddDays(viPeriod);

			WriteKeyInfo(csKeyInfo);
		}

		/// <summary>
		/// Minutes an Inprogress record may wait for approval: issued at 10:00 and scanned at
		/// 10:16, it becomes Idle.
		/// </summary>
		private static int INPROGRESS_MIN = 15;

		/// <summary>
		/// First rewrites every record that has aged: stale Inprogress records become Idle, and
		/// Approved records past expiry become Expired and are logged. It then counts every record
		/// not Idle or Removed, so Expired records still count as busy.
		/// </summary>
		public int GetBusySeatCount()
		{
			DateTime dtNow = DateTime.Now;
			_iBusySeat = 0;
			RegistryKey pSubKey = null;

			lock(this)
			{
				try
				{
					pSubKey = Registry.ClassesRoot.OpenSubKey(REG_PROGID + "\\" + sServerKeyHash, true);				

					foreach(string sKeyName in pSubKey.GetValueNames())
					{
						byte[] byKeyInfo = (byte[])pSubKey.GetValue(sKeyName);
						CKeyInfo csKeyInfo = GetKeyInfoValue(byKeyInfo);
						if (csKeyInfo.status == eKeyStatus.Inprogress)
						{							
							if (csKeyInfo.dtIssue.AddMinutes(INPROGRESS_MIN).CompareTo(dtNow) < 0)
							{
								csKeyInfo.status = eKeyStatus.Idle;							

								byte[] byNewKeyInfo = SetKeyInfoValue(csKeyInfo);
								pSubKey.SetValue(sKeyName, byNewKeyInfo);
							}							
						}
						else if (csKeyInfo.status == eKeyStatus.Approved)
						{
							if (csKeyInfo.dtExpiry.CompareTo(dtNow) < 0)
							{
								csKeyInfo.status = eKeyStatus.Expired;															

								byte[] byNewKeyInfo = SetKeyInfoValue(csKeyInfo);
								pSubKey.SetValue(sKeyName, byNewKeyInfo);

								Log.MakeLog(System.String.Format("\"{0}\" for \"{1}\" SID was expired.",csKeyInfo.sKey,csKeyInfo.sSid));
							}							
						}

						//Geçerli bir kullanýcý ise
						if (csKeyInfo.status != eKeyStatus.Idle && csKeyInfo.status != eKeyStatus.Removed)
						{
							_iBusySeat++;
						}
					}
				}
				catch{}

				if (pSubKey != null)
					pSubKey.Close();
			}

			return _iBusySeat;
		}		

		/// <summary>
		/// Runs the same aging pass as GetBusySeatCount but returns the sName of each busy record
		/// instead of a count.
		/// </summary>
		public ArrayList GetBusySeatList()
		{
			ArrayList pArrayList = new ArrayList();
			
			DateTime dtNow = DateTime.Now;
			RegistryKey pSubKey = null;			

			lock(this)
			{
				try
				{
					pSubKey = Registry.ClassesRoot.OpenSubKey(REG_PROGID + "\\" + sServerKeyHash, true);				

					foreach(string sKeyName in pSubKey.GetValueNames())
					{
						byte[] byKeyInfo = (byte[])pSubKey.GetValue(sKeyName);
						CKeyInfo csKeyInfo = GetKeyInfoValue(byKeyInfo);
						if (csKeyInfo.status == eKeyStatus.Inprogress)
						{							
							if (csKeyInfo.dtIssue.AddMinutes(INPROGRESS_MIN).CompareTo(dtNow) < 0)
							{
								csKeyInfo.status = eKeyStatus.Idle;							

								byte[] byNewKeyInfo = SetKeyInfoValue(csKeyInfo);
								pSubKey.SetValue(sKeyName, byNewKeyInfo);
							}							
						}
						else if (csKeyInfo.status == eKeyStatus.Approved)
						{
							if (csKeyInfo.dtExpiry.CompareTo(dtNow) < 0)
							{
								csKeyInfo.status = eKeyStatus.Expired;															

								byte[] byNewKeyInfo = SetKeyInfoValue(csKeyInfo);
								pSubKey.SetValue(sKeyName, byNewKeyInfo);

								Log.MakeLog(System.String.Format("\"{0}\" for \"{1}\" SID was expired.",csKeyInfo.sKey,csKeyInfo.sSid));
							}							
						}

						//Geçerli bir kullanýcý ise
						if (csKeyInfo.status != eKeyStatus.Idle && csKeyInfo.status != eKeyStatus.Removed)
						{
							_iBusySeat++;
							pArrayList.Add(csKeyInfo.sName);
						}
					}
				}
				catch{}

				if (pSubKey != null)
					pSubKey.Close();
			}

			return pArrayList;
		}
	}

	/// <summary>
	/// BinaryFormatter writes this class field by field, so renaming or retyping a field can stop
	/// existing registry records from deserializing.
	/// </summary>
	[Serializable]
	internal class CKeyInfo
	{
		public string sSid;
		public string sName;
		/// <summary>
		/// Also used as the registry value name that holds the record.
		/// </summary>
		public string sKey;
		public DateTime dtExpiry;
		/// <summary>
		/// Used only for the Inprogress timeout; dtExpiry drives remaining days and expiry.
		/// </summary>
		public DateTime dtIssue;
		public eKeyStatus status;
	}
}
