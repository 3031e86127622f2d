/*
 * Holds the state of one document opened locally from a peer: the document, its open activity, how
 * it was opened, the process showing it, its status, and the local copy's path. The path is
 * derived from the open activity. GetOpenActId searches the active open activities to recover an
 * activity ID for a document and source peer.
 */
using System;
using LansaRel.Core;
using LansaRel.Rdf;
using static LansaRel.Core.Peers;


namespace LansaRel.Explorer
{
	public class OpenDocInfo
	{
		public Document Doc;
		public Activity OpenAct;

		public bool Auto;
		public bool ReadOnly;
		public bool ManualReturn;
		
		public int ProcessID;
		public string ProcessName;
		public bool ProcessHasMainWindow;

		public string LocalPath;

		public OpenDocInfo.OpenDocStatus Status;

		public enum OpenDocStatus
		{
			Opened = 0,
			UnLocking = 1,
			CheckingOut = 2,
			CheckedOut = 3,
			Retuning = 4,
			Returned = 5
		}
		public static string GetLocalPath( Activity openAct )
		{
			return GetLocalPath( openAct.DocID, openAct.ID, openAct.DocName );
		}

		/// <summary>
		/// For document 12, activity 7 and name a.txt, the result is LocalWorkspace followed by
		/// 12\7\a.txt. No separator is inserted before docID, so LocalWorkspace must end with one.
		/// </summary>
		public static string GetLocalPath( int docID, int openActID, string docName )
		{
			return LocalPeer.Actor.LocalWorkspace + docID + "\\" + openActID + "\\" + docName;
		}

		/// <summary>
		/// Returns the ID of the first active open activity for the document from the given peer
		/// (the one whose workspace folder holds the local copy), or 0 when none matches.
		/// </summary>
		public static int GetOpenActId( int docId, string peerName )
		{
			RDF dt = LocalPeer.Activities.Search( eAction.Open, eActivityType.ActiveOnly );
			foreach ( System.Data.DataRow row in dt.DataTable.Rows )
			{
				// Column 0 of the matching row is read as the activity ID and cast directly to
				// int.
				if ( docId == Convert.ToInt32( row[ "http://www.lansarel.com/schemas/Activity#DID" ] ) && peerName == ( string ) row[ "http://www.lansarel.com/schemas/Activity#SourcePeerName" ] )
				{
					return ( int ) row[0];
				}
			}
			return 0;
		}

		public OpenDocInfo( Document doc, 	Activity openAct, bool auto, int processID, string processName, bool processHasMainWindow, bool readOnly, bool manualReturn )
		{
			Doc = doc;
			OpenAct = openAct;
			Auto = auto;
			ProcessID = processID;
			ProcessName = processName;
			ProcessHasMainWindow = processHasMainWindow;
			ReadOnly = readOnly;
			ManualReturn = manualReturn;

			// The path is computed once here, so later changes to OpenAct do not alter LocalPath.
			LocalPath = GetLocalPath( OpenAct );

			Status = OpenDocStatus.Opened;
		}
	}
}
