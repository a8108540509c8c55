/*
 * Server status snapshot built from thirteen constructor arguments. They cover the start and
 * current UTC times, the server version, the tag, device, time series, store and expression
 * counts, the UaTcp URL and running flag, the server Guid, the local time zone and the session
 * count. None of them is validated.
 */
using Newtonsoft.Json;
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonGetStatusResponse : MonActionResponse
	{
		public MonGetStatusResponse
		(
			DateTime startTimeUtc, DateTime currentTimeUtc, Version serverVersion, int numberOfTags, int numberOfDevices, int numberOfTimeSeries, int numberOfStores, string uaTcpUrl, bool uaTcpIsRunning, Guid serverUid, MonTimeZoneInfo localTimeZone, int numberOfExpressions, int actualSessionCount
		)
		{
			// Assignments do not follow the parameter order, so when adding a value, check that
			// each parameter still reaches its own property.
			StartTimeUtc = startTimeUtc;
			CurrentTimeUtc = currentTimeUtc;
			ServerVersion = serverVersion;
			NumberOfTags = numberOfTags;
			NumberOfDevices = numberOfDevices;
			UaTcpUrl = uaTcpUrl;
			UaTcpIsRunning = uaTcpIsRunning;
			ServerUid = serverUid;
			LocalTimeZone = localTimeZone;
			NumberOfTimeSeries = numberOfTimeSeries;
			NumberOfStores = numberOfStores;
			NumberOfExpressions = numberOfExpressions;
			ActualSessionCount = actualSessionCount;
		}

		public DateTime StartTimeUtc { get; private set; }
		public DateTime CurrentTimeUtc { get; private set; }

		[JsonConverter(typeof(Newtonsoft.Json.Converters.VersionConverter))]
		public Version ServerVersion { get; private set; }

		public int NumberOfTags { get; private set; }

		public int NumberOfDevices { get; private set; }

		public int NumberOfTimeSeries { get; private set; }

		public int NumberOfStores { get; private set; }

		public string UaTcpUrl { get; private set; }

		public bool		UaTcpIsRunning { get; private set; }
		public Guid		ServerUid { get; private set; }
		public MonTimeZoneInfo		LocalTimeZone { get; private set; }
		public int		NumberOfExpressions { get; private set; }
		public int		ActualSessionCount { get; private set; }
	}
}
