/*
 * Defines an internal exception type that carries a message and its underlying cause.
 */
using System;

namespace LansaRel.Explorer
{
	class PeerNotAccessibleException : Exception
	{
		/// <summary>
		/// Both arguments go unchanged to the base Exception constructor.
		/// </summary>
		public PeerNotAccessibleException(string msg, Exception innerExp)
			: base(msg, innerExp)
		{
		}// ctor
	}// PeerNotAccessibleException
}// LansaRel.Explorer
