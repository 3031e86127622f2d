using System.Collections;
using LansaRel.Core;
using LansaRel.Explorer;

namespace LansaRel.DocumentRecovery
{
	/// <summary>
	/// What the command line and the wizard's steps share: the space and the documents to recover,
	/// and the peer that Step1 or Step2 opens for Step6 under lockVar.
	/// </summary>
	internal class GlobalDefinition
	{
		public static string PeerDisplayName;
		public static ArrayList docIDs = new ArrayList();
		public static string rdqlQuery = "";
		public static string source;
		public static eVersions eVersion = eVersions.All;
		public static bool callFormCmd;
		public static object lockVar = new object();
		public static EPeer ePeer;
		public static int recoverdDocsCount;
	}
}
