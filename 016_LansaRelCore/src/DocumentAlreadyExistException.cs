namespace LansaRel.Core
{
	/// <summary>
	/// Essa exceцгo indica que um Document com o mesmo nome jс existe no sistema
	/// </summary>
	public class DocumentAlreadyExistException : DocumentException
	{
		/// <summary>
		/// Has no inner exception, and is logged once when constructed.
		/// </summary>
		internal DocumentAlreadyExistException(Document document,string message) : base(document,message) {}
	}
}
