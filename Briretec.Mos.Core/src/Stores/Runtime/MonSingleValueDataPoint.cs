using System;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Stores.Runtime
{
    /// <summary>
    /// One sample of a time series: a double value, its status and its time in UTC. A value that
    /// could not be taken is NaN.
    /// </summary>
    public sealed class MonSingleValueDataPoint
    {
        public MonSingleValueDataPoint(DateTime utcTime, double value, MonValueStatus status)
        {
            UtcTime = utcTime;
            Value = value;
            Status = status;
        }

        public DateTime UtcTime { get; }

        public double Value { get; }

        public MonValueStatus Status { get; }

        public override string ToString()
        {
            return $"{UtcTime:O} {Value} {Status}";
        }
    }
}
