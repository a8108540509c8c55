using System;

namespace Briretec.Common.Errors
{
	/// <summary>
	///     The exception that is thrown when content of a message has invalid format or value, that makes impossible to use
	///     this message.
	/// </summary>
	public class MonInvalidContentException : MonBadMessageException
	{
		/// <summary>
		/// Also caught by handlers of MonBadMessageException. This is the content counterpart of
		/// the checksum failure.
		/// </summary>
		public MonInvalidContentException()
		{
		}

		public MonInvalidContentException(string message) : base(message)
		{
		}

		public MonInvalidContentException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
