/*
 * Request for event log entries by a mode and a time; the DateTime's Kind is not checked to be
 * UTC.
 */
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonEventLogRequest : MonActionRequest
	{
		public MonEventLogRequest(MonEventLogRequestMode mode, DateTime utcDateTime)
		{
			Mode = mode;
			UtcDateTime = utcDateTime;
		}

		public MonEventLogRequestMode Mode { get; private set; }
		public DateTime UtcDateTime { get; private set; }
	}
}
