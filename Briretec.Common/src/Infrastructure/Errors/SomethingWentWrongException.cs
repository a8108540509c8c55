using System;

namespace Briretec.Common.Infrastructure.Errors
{
	/// <summary>
	///     Exception, that should never occur in normal work process. Used to catalog all exceptions
	///     remained after development phase.
	/// </summary>
	public sealed class SomethingWentWrongException : Exception
	{
		/// <summary>
		/// It is sealed, so code that catches it sees only this exact type. The message is the only
		/// detail it carries.
		/// </summary>
		public SomethingWentWrongException()
		{
		}

		public SomethingWentWrongException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public SomethingWentWrongException(string message) : base(message)
		{
		}
	}
}
