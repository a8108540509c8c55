using System;

namespace Briretec.Common.Errors
{
	/// <summary>
	///     The exception that is thrown when a received message has a form that the receiver does not expect (too short,
	///     too long, a wrong header).
	/// </summary>
	public class MonUnexpectedMessageException : MonBadMessageException
	{
		public MonUnexpectedMessageException()
		{
		}

		public MonUnexpectedMessageException(string message) : base(message)
		{
		}

		public MonUnexpectedMessageException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
