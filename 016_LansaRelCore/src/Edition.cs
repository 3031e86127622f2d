using System;
using System.Collections;
using Microsoft.Win32;
using LansaRel.Init;

namespace LansaRel.Core
{
	/// <summary>
	/// Product editions. The first five are the edition numbers a product key or the evaluation
	/// install holds.
	/// </summary>
	public enum eEdition
	{
		Professional		= 0,
		Home				= 1,
		Enterprise			= 2,
		SmallBusinessServer	= 3,
		Corporate			= 4,
		Free				= 5,
		Personal			= 6,
		Private				= 7,
		ePDE				= 8,
		LitePro				= 9,
		DataCenter			= 10,
	}

	/// <summary>
	/// Features a registered key may enable; the value is the bit number in the key's Support
	/// field.
	/// </summary>
	public enum eFeature
	{
		Security,
		Audit,
		Collaboration,
		Schema,
		AccessLevels,
		ActivityID,
		Administation,
		AlertsPage,
		CreateNewLocalSpace,
		CreateNewRemoteSpace,
		DocumentExpiryDate,
		ExpireWarnings,
		FSRecord,
		LocalMgr,
		MSN,
		MultiplePeers,
		NetworkPeer,
		PeerMgr,
		PeerSharing,
		RemoteExchange,
		RemotePeer,
		Remove,
		SecurityEnhancement,
		SendTo,
		Shredder,
		SignedPackage,
		Template,
		Tray,
		UserCategorizedAccessLevel,
		WorkFlowDocumentManagementEngine,
		Workgroup,
		Permissions			= Security,
		Audits				= Audit,
		ExpireDocument		= DocumentExpiryDate,
		AccessLevels2		= AccessLevels,
	}

	/// <summary>
	/// Web server kinds of an instance.
	/// </summary>
	public enum eWebServerType
	{
		LansaRel			= 0,
		Lightweight			= LansaRel,
		LansaRelInternal	= LansaRel,
		IIS					= 1,
		Default				= 2,
	}

	/// <summary>
	/// The licence of this install, read from the installed product key.
	/// </summary>
	public class Edition
	{
		private const string CorporateServerValue = "Corporate Server";

		public static eEdition Get()
		{
			return (eEdition)new KeyManagement().GetEdition();
		}

		public static bool Support(eFeature feature)
		{
			return new KeyManagement().Supports((int)feature);
		}

		/// <summary>
		/// Hash of the registered product ID; empty when no key is registered.
		/// </summary>
		public static string ProductIDHash
		{
			get
			{
				KeyManagement km = new KeyManagement();
				return km.IsRegistered ? km.ProductIDHash : "";
			}
		}

		/// <summary>
		/// Hash of the product ID an install holds when no key was entered.
		/// </summary>
		public static string DefaultCorporatePIDHash
		{
			get { return KeyTools.GetHashPID(" "); }
		}

		/// <summary>
		/// The corporate server this install is assigned to, from the registration key; empty when
		/// none is assigned.
		/// </summary>
		public static string CorporateServer
		{
			get
			{
				RegistryKey key = null;
				try
				{
					key = Registry.LocalMachine.OpenSubKey(KeyStorage.REG_REGISTRATION);
					if (key != null)
						return Convert.ToString(key.GetValue(CorporateServerValue, ""));
				}
				catch {}
				finally
				{
					if (key != null)
						key.Close();
				}
				return "";
			}
		}

		public static int MaxTerminalConnection
		{
			get { return new KeyManagement().iMaxTerminalConnection; }
		}

		/// <summary>
		/// Installs a product ID; a key that fails verification is refused.
		/// </summary>
		public static void SetProductID(string key)
		{
			KeyManagement km = new KeyManagement(key);
			if (key == null || key.Trim().Length == 0 || !km.IsRegistered)
				throw new LansaRelException(RC.Messages.InvalidProductKey, null);
			if (km.IsExpired())
				throw new LansaRelException(RC.Messages.LicenseExpired, null);
			km.SetCurrentPID(key);
		}

		/// <summary>
		/// Throws when the installed licence (or the evaluation period) has expired.
		/// </summary>
		public static void Verify()
		{
			KeyManagement km = new KeyManagement();
			if (km.IsExpired())
				throw new LansaRelException(RC.Messages.LicenseExpired, null);
		}

		/// <summary>
		/// regID is the registered product ID, expiration the key's period (0 for none) and
		/// remainedDays the days left; an install without a registered key returns false.
		/// </summary>
		public static bool IsRegistered(out string regID, out int expiration, out int remainedDays)
		{
			KeyManagement km = new KeyManagement();
			regID = null;
			expiration = 0;
			remainedDays = 0;
			if (!km.IsRegistered)
				return false;
			regID = km.ProductID;
			expiration = km.GetPIDPeriod();
			remainedDays = km.GetRemainedDays();
			return true;
		}

		/// <summary>
		/// Releases the corporate seat of a terminal; false when this install holds no server key
		/// or the seat is not found.
		/// </summary>
		public static bool RemoveKey(string key)
		{
			try
			{
				return new ServerKM().RemoveCorporateKey(key);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Terminals holding a corporate seat; null when this install holds no server key.
		/// </summary>
		public static ArrayList GetBusySeatList()
		{
			return new ServerKM().GetBusySeatList();
		}
	}
}
