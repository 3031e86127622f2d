using System;
using System.Collections;

namespace LansaRel.Core
{
	/// <summary>
	/// This class contains static methods to retrieve enum constant string value.
	/// </summary>
	/// <example>
	/// eEnums.Get(eAction.AddBinary)
	/// </example>
	public class eEnums
	{
		#region eDocumentStatus

		/// <summary>
		/// Retrieves enum constant string value based on 'status' parameter from specified resource assembly.
		/// </summary>
		public static string Get(eDocumentStatus status)
		{
			return RC.eEnums.Get(status);
		}

		#endregion

		#region eAction

		/// <summary>
		/// Retrieves enum constant string value based on 'action' parameter from specified resource assembly.
		/// </summary>
		public static string Get(eAction action) { return RC.eEnums.Get(action); }

		#endregion

		#region eAudit

		/// <summary>
		/// Retrieves enum constant string value based on 'audit' parameter from specified resource assembly.
		/// </summary>
		public static string Get(eAudit audit)
		{
			// All is looked up as one name so a full mask shows its own text rather than every
			// flag listed separately.
			if (audit == eAudit.All) return RC.eEnums.Get(audit);

			System.Collections.ArrayList hold = new System.Collections.ArrayList();
			// Tests one bit at a time, x = 1, 2, 4 … 512; bits above 512 are never listed.
			for (int x = 1; x < 1023; x *= 2)
			{
				// A bit with no named member turns into digits (for example "1024"), so the letter
				// test drops it and it never reaches the resource lookup.
				if (((int)audit & x) == x && Char.IsLetter(((eAudit)x).ToString(), 0))
					hold.Add(RC.eEnums.Get((eAudit)x));
			}
			// Sorting is on the localized text, so the order follows the display language, not the
			// flag values.
			hold.Sort();

			string r = "";
			foreach (string s in hold)
				r += s + ", ";

			// Drops the trailing ", " after the last name; a value with no listed bits, such as 0,
			// gives an empty string.
			return r.TrimEnd(',', ' ');
		}
		#endregion

		#region ePermission

		/// <summary>
		/// Retrieves enum constant string value based on 'prms' parameter from specified resource assembly.
		/// </summary>
		public static string Get(ePermission prms)
		{
			// Same rules as the eAudit overload: All as one name, single bits 1 to 512, unnamed
			// bits skipped, names sorted.
			if (prms == ePermission.All) return RC.eEnums.Get(prms);

			System.Collections.ArrayList hold = new System.Collections.ArrayList();
			for (int x = 1; x < 1023; x *= 2)
			{
				if (((int)prms & x) == x && Char.IsLetter(((ePermission)x).ToString(), 0))
					hold.Add(RC.eEnums.Get((ePermission)x));
			}
			hold.Sort();

			string r = "";
			foreach (string s in hold)
				r += s + ", ";

			return r.TrimEnd(',', ' ');
		}

		#endregion		

		#region eGeneralPermission

		/// <summary>
		/// Retrieves enum constant string value based on 'prms' parameter from specified resource assembly.
		/// </summary>
		public static string Get(eGeneralPermission prms) { return RC.eEnums.Get(prms); }

		#endregion

		#region ePrivilege

		/// <summary>
		/// Retrieves enum constant string value based on 'prvg' parameter from specified resource assembly.
		/// </summary>
		public static string Get(ePrivilege prvg)
		{			
			if (prvg == ePrivilege.All) return RC.eEnums.Get(prvg);

			System.Collections.ArrayList hold = new System.Collections.ArrayList();
			// Bits 1 up to 2097152 (bit 21) are tested; the next step, 4194304, passes the bound
			// and ends the loop.
			for (int x = 1; x < 4063231; x *= 2)
			{
				if (((int)prvg & x) == x && Char.IsLetter(((ePrivilege)x).ToString(), 0))
					hold.Add(RC.eEnums.Get((ePrivilege)x));
			}
			hold.Sort();

			string r = "";
			foreach (string s in hold)
				r += s + ", ";

			return r.TrimEnd(',', ' ');
		}

		/// <summary>
		/// Retrieves enum constant long description based on 'prvg' parameter from specified resource assembly.
		/// </summary>
		public static string GetDescription(ePrivilege prvg) { return RC.eEnums.GetDescription(prvg); }

		#endregion		

		#region eSchemaType

		/// <summary>
		/// Retrieves enum constant string value based on 'type' parameter from specified resource assembly.
		/// </summary>
		public static string Get(eSchemaType type) { return RC.eEnums.Get(type); }

		#endregion

		#region eSchemaPropSpecType

		/// <summary>
		/// Retrieves enum constant string value based on 'type' parameter from specified resource assembly.
		/// </summary>
		public static string Get(eSchemaPropSpecType type) { return RC.eEnums.Get(type); }

		#endregion

		#region eLogType

		/// <summary>
		/// Retrieves enum constant string value based on 'logType' parameter from specified resource assembly.
		/// </summary>
		public static string Get(eLogType logType) { return RC.eEnums.Get(logType); }

		#endregion

		#region eDatabaseType

		/// <summary>
		/// Retrieves enum constant string value based on 'databaseType' parameter from specified resource assembly.
		/// </summary>
		public static string Get(eDatabaseType databaseType) { return RC.eEnums.Get(databaseType); }

		#endregion
	}
}
