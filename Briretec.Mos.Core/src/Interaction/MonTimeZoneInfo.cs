/*
 * Time zone identified by an IANA id plus a description; a null, empty or whitespace id throws
 * ArgumentException, while Description may be null.
 */
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonTimeZoneInfo
	{
		public MonTimeZoneInfo(string ianaId, string description)
		{
			if (string.IsNullOrWhiteSpace(ianaId))
				throw new ArgumentException(nameof(ianaId));

			IANAId = ianaId;
			Description = description;
		}

		public string IANAId { get; private set; }
		public string Description { get; private set; }
	}
}
