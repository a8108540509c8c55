/*
 * Carries the status and UTC time of a failed group poll, which PollAsync copies into the fallback
 * values.
 */
using System;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    public class MonPollingGroupException : Exception
    {
        public MonPollingGroupException(string message, Exception innerException, MonRuntimeValueStatus status, DateTime utcTime) : base(message, innerException)
        {
            Status = status;
            UtcTime = utcTime;
        }

        public DateTime UtcTime { get; }

        public MonRuntimeValueStatus Status { get; }
    }
}
