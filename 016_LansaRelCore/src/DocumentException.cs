using System;

using LansaRel.Events;
using LansaRel.Rdf;
using LansaRel;
using LansaRel.Multicast;

namespace LansaRel.Core
{
	/// <summary>
	/// Essa exceцгo indica a ocorrencia de alguma falha no processamento de um Document
	/// </summary>
	public class DocumentException : LansaRelException
	{
		/// <summary>
		/// Documento em que ocorreu a falha
		/// </summary>
		public Document Document;
		internal DocumentException(Document document,string message) : this(document,message,null) 
		{
		}

		/// <summary>
		/// innerException must not be null: its Message is read before the chain reaches the base
		/// constructor.
		/// </summary>
		internal DocumentException(Document document,Exception innerException) : this(document,innerException.Message,innerException) 
		{
		}

		internal DocumentException(Document document,string message,Exception innerException) : base(message, innerException)
		{
			Document = document;
			// Logging happens on construction, so an instance that is created but never thrown is
			// still logged. Document is assigned first, so it is already set when the log receives
			// the exception.
			Log.MakeLog(this);
		}
	}
}
