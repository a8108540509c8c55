using System;

namespace Briretec.Common.Errors
{
	/// <summary>
	///     The base class for exceptions thrown when errors were found during Kos communication.
	/// </summary>
	public abstract class MonBadMessageException : Exception
	{
		/// <summary>
		/// The constructors are protected and the class is abstract. Callers throw a concrete
		/// subclass and catch this base type.
		/// </summary>
		protected MonBadMessageException()
		{
		}

		protected MonBadMessageException(string message) : base(message)
		{
		}

		protected MonBadMessageException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
