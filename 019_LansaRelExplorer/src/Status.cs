using LansaRel.Core;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Values of PIDLDATA.DocStatus. A document item carries its EDMS status (eDocumentStatus);
	/// a workspace item carries the state of its activity, and the other values below mark items
	/// that are no document status; they are negative so they never meet an eDocumentStatus.
	/// </summary>
	public class Status
	{
		/// <summary>
		/// Checked in: it can be finalized.
		/// </summary>
		public const int SCF = (int)eDocumentStatus.CheckedIn;
		/// <summary>
		/// Checked out: the check-out can be undone.
		/// </summary>
		public const int SCC = (int)eDocumentStatus.CheckedOut;
		/// <summary>
		/// Finalized: the finalizing can be cancelled.
		/// </summary>
		public const int SCT = (int)eDocumentStatus.Finalized;

		/// <summary>
		/// A sent (still active) collaboration of the workspace.
		/// </summary>
		public const int Send = -2;
		/// <summary>
		/// A received or finished collaboration of the workspace.
		/// </summary>
		public const int Received = -3;
		/// <summary>
		/// An entry of the history sub-view.
		/// </summary>
		public const int SHS = -4;
		public const int PublishApproval = -5;
		public const int PublishLocked = -6;
	}
}
