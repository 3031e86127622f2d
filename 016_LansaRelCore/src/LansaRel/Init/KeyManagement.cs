using System;

namespace LansaRel.Init
{
	/// <summary>
	/// Members shared by the server, stand-alone and corporate product keys.
	/// </summary>
	interface IProductKey
	{
		string sPID { get; set; }
		int iPeriod { get; }
		bool bIsValid { get; }
		byte byPName { get; }
		string sHashPID { get; }
		int GetDays();
		DateTime GetExpirationDate();
	}

	/// <summary>
	/// Licence type held in a product key.
	/// </summary>
	enum eLicenceType
	{
		Evaluation = 0,
		CompleteVersion = 1
	}

	/// <summary>
	/// State of a corporate seat key kept by CorporateKeyStorage.
	/// </summary>
	enum eKeyStatus
	{
		Idle,
		Inprogress,
		Approved,
		Expired,
		Removed
	}

	/// <summary>
	/// Applications whose support is a bit of the server key's Support field.
	/// </summary>
	enum eSupportedApplications
	{
		EmailCapture = 1
	}

	/// <summary>
	/// Product key management: reads the installed product ID (or takes one) and answers the
	/// licence questions from it. The single-space ID is the evaluation key that KeyStorage
	/// returns when no key is installed; it registers nothing.
	/// </summary>
	class KeyManagement : KeyStorage
	{
		protected IProductKey productKey;

		/// <summary>
		/// Uses the product ID installed on this machine.
		/// </summary>
		public KeyManagement()
		{
			string pid = " ";
			GetCurrentPID(ref pid);
			Load(pid);
		}

		/// <summary>
		/// Uses the given product ID.
		/// </summary>
		public KeyManagement(string pid)
		{
			Load(pid);
		}

		/// <summary>
		/// Stand-alone keys are 25 characters (30 with a prefix) or the single-space evaluation
		/// key; any other text is taken as a signed server key.
		/// </summary>
		private void Load(string pid)
		{
			if (pid == null || pid.Length == 0)
				pid = " ";
			if (pid == " " || pid.Length == 25 || pid.Length == 30)
				productKey = new StandalonePK(pid);
			else
				productKey = new ServerPK(pid);
		}

		/// <summary>
		/// True for the evaluation key and for a key that failed verification.
		/// </summary>
		public bool IsEvaluation
		{
			get
			{
				if (!productKey.bIsValid)
					return true;
				StandalonePK spk = productKey as StandalonePK;
				return spk != null && spk.bEvaluation;
			}
		}

		public bool IsValidPID()
		{
			return productKey.bIsValid;
		}

		/// <summary>
		/// A verified key other than the evaluation key.
		/// </summary>
		public bool IsRegistered
		{
			get { return !IsEvaluation; }
		}

		public int GetEdition()
		{
			if (IsEvaluation)
				return GetEvaluationEdition();
			return productKey.byPName;
		}

		public int GetPIDName()
		{
			return productKey.byPName;
		}

		public int GetPIDPeriod()
		{
			return productKey.iPeriod;
		}

		public string ProductIDHash
		{
			get { return productKey.sHashPID; }
		}

		public string ProductID
		{
			get { return productKey.sPID; }
		}

		public int LicenceType
		{
			get
			{
				if (IsEvaluation)
					return (int)eLicenceType.Evaluation;
				if (productKey is ServerPK)
					return ((ServerPK)productKey).byLicenceType;
				if (productKey is StandalonePK)
					return ((StandalonePK)productKey).byLicenceType;
				return (int)eLicenceType.Evaluation;
			}
		}

		public int iMaxTerminalConnection
		{
			get
			{
				if (IsEvaluation)
					return 0;
				if (productKey is ServerPK)
					return ((ServerPK)productKey).iMaxTerminalConnection;
				if (productKey is StandalonePK)
					return ((StandalonePK)productKey).iMaxTerminalConnection;
				return 0;
			}
		}

		/// <summary>
		/// A feature is supported when a registered server key has its bit in Support.
		/// </summary>
		public bool Supports(int featureBit)
		{
			ServerPK spk = productKey as ServerPK;
			if (IsEvaluation || spk == null || featureBit < 0 || featureBit > 31)
				return false;
			return (spk.iSupport & (1 << featureBit)) != 0;
		}

		public bool SupportApplication(eSupportedApplications application)
		{
			ServerPK spk = productKey as ServerPK;
			if (IsEvaluation || spk == null)
				return false;
			return (spk.iSupport & (int)application) != 0;
		}

		/// <summary>
		/// The key's expiration date; for the evaluation key, the date kept by KeyStorage
		/// (DateTime.MinValue when the install never recorded one).
		/// </summary>
		public DateTime GetExpirationDate()
		{
			if (!IsEvaluation)
				return productKey.GetExpirationDate();
			DateTime end = DateTime.MinValue;
			if (!GetExpirationDate(ref end))
				end = DateTime.MinValue;
			return end;
		}

		public int GetRemainedDays()
		{
			DateTime end = GetExpirationDate();
			if (end == DateTime.MinValue)
				return 0;
			if (end == DateTime.MaxValue)
				return productKey.GetDays();
			return GetRemainedDays(end);
		}

		public bool IsExpired()
		{
			return GetRemainedDays() <= 0;
		}

		/// <summary>
		/// The key's version must be the major.minor of the given version: a server key holds it as
		/// text ("2.2"), a stand-alone key as the number major * 100 + minor (202).
		/// </summary>
		public bool IsVersionCompatible(string version)
		{
			if (IsEvaluation || version == null)
				return false;
			string[] mine = version.Split('.');
			if (mine.Length < 2)
				return false;
			StandalonePK standalone = productKey as StandalonePK;
			if (standalone != null)
				return standalone.iVersion == Convert.ToInt32(mine[0]) * 100 + Convert.ToInt32(mine[1]);
			ServerPK server = productKey as ServerPK;
			if (server == null || server.sVersion == null)
				return false;
			string[] key = server.sVersion.Split('.');
			return key.Length >= 2 && key[0] == mine[0] && key[1] == mine[1];
		}
	}
}
