using System;

namespace Briretec.Common.Infrastructure.Errors
{
	/// <summary>
	///     Duplicate id exception
	/// </summary>
	public sealed class DuplicateIdException : Exception
	{
		/// <summary>
		///     Constructs the exception with a default message.
		/// </summary>
		public DuplicateIdException(object duplicateID)
			: this(
				string.Format(Properties.Resources.Error_DuplicateIdException_ObjectWithSameIdAlreadyExists,
					duplicateID ?? string.Empty), duplicateID)
		{
		}

		/// <summary>
		///     Constructs the exception with a given message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="duplicateID">The duplicated identifier</param>
		public DuplicateIdException(string message, object duplicateID) : base(message)
		{
			// The ID is kept as given, even when it is null. Only the formatted message replaces
			// null with an empty string.
			DuplicateID = duplicateID;
		}

		/// <summary>
		///     Gets the duplicated ID.
		/// </summary>
		/// <value>The duplicated ID.</value>
		public object DuplicateID { get; }
	}
}
