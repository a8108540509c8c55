using System;

namespace Briretec.Common.Errors
{
	/// <summary>
	///     The exception that is thrown when the checksum check of bytes in a message has failed.
	/// </summary>
	public class MonBadChecksumException : MonBadMessageException
	{
		/// <summary>
		/// A subclass of MonBadMessageException, so handlers catching the base type also catch
		/// checksum failures.
		/// </summary>
		public MonBadChecksumException()
		{
		}

		public MonBadChecksumException(string message) : base(message)
		{
		}

		public MonBadChecksumException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
