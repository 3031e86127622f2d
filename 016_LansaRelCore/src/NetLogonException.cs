using System;
using System.DirectoryServices;

namespace LansaRel.Core
{
	/// <summary>
	/// Essa exceцгo indica a ocorrencia de alguma falha no processamento de uma operaзгo NetLogon
	/// </summary>
	public class NetLogonException : LansaRelException
	{
		/// <summary>
		/// Carries no Document and does not call Log.MakeLog here, unlike DocumentException.
		/// </summary>
		internal NetLogonException(string msg,Exception innerException) : base(msg, innerException) 
		{
		}

		internal NetLogonException(string msg) : this(msg, null)
		{
		}
	}
}
