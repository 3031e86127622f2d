/*
 * Exception whose Type tells RenameFile which kind of rename failure occurred.
 */
using System;

namespace LansaRel.Record
{
	class FileFactException : Exception
	{
		public Type type = Type.Duplicated;

		public enum Type
		{
			Duplicated,
			InvalidChar,
			Cancel
		}

		public FileFactException(Type type)
		{
			this.type = type;
		}
	}
}
