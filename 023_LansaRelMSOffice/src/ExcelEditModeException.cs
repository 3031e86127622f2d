/*
 * Exception whose Message is always OfficeRC.Messages.CommandFailEditMode, whatever the cause.
 */
namespace LansaRel.MSOffice 
{
	using System;

	internal class ExcelEditModeException : Exception
	{
		public override string Message
		{
			get
			{
				return OfficeRC.Messages.CommandFailEditMode;
			}
		}
	}
}
