using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonGetSystemInfoResponse : MonActionResponse
	{
		public MonGetSystemInfoResponse(MonTimeZoneInfo[] systemTimeZones)
		{
			// Null is rejected. An empty list of zones is accepted.
			SystemTimeZones = systemTimeZones ?? throw new ArgumentNullException(nameof(systemTimeZones));
		}

		public MonTimeZoneInfo[] SystemTimeZones { get; private set; }
	}
}
