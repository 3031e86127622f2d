namespace LansaRel.Core
{
	/// <summary>
	/// Essa exceцгo indica que um documento jс foi aberto (por um outro processo ou por alguma outra execuзao do mesmo processo)
	/// </summary>
	public class DocumentAlreadyOpenException : DocumentException
	{
		/// <summary>
		/// Goes through the two-argument base, so there is no inner exception.
		/// </summary>
		internal DocumentAlreadyOpenException(Document document,string message) : base(document,message) {}
	}


}
