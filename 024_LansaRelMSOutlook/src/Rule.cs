/*
 * Bundles a message-space list, an attachment-space list and a delete flag into one value type set
 * through its constructor.
 */
using System.Collections;
using System.Windows.Forms;
using System.Data;
using LansaRel;
using LansaRel.Rdf;
using Outlook = Microsoft.Office.Interop.Outlook;
using Redemption;

namespace LansaRel.MSOutlook
{
	#region Structures / Enums

	struct Rule
	{
		public ArrayList MsgSpaces;
		public ArrayList AttSpaces;
		public bool DeleteOption;

		public Rule(ArrayList msglist, ArrayList attlist, bool deleteoption)
		{
			MsgSpaces = msglist;
			AttSpaces = attlist;
			DeleteOption = deleteoption;
		}
	}

	#endregion
}
