/*
 * Base for one timestamped line-protocol value: subclasses supply AsString and call the protected
 * epoch helper for the trailing timestamp.
 */
using System;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    public abstract class MonInfluxLpPoint
    {
        
        /// <summary>
        /// Serialized ms epoch relative to UTC
        /// </summary>
        /// <returns></returns>
        protected string GetEpochAsString()
        {
            // SpecifyKind relabels the stored time as UTC without converting it, so a local-kind
            // value is treated as already UTC; 1970-01-01 00:00:01 yields 1000.
            var utcTime = DateTime.SpecifyKind(UtcTime, DateTimeKind.Utc);
            return JsonConvert.SerializeObject(((DateTimeOffset) utcTime).ToUnixTimeMilliseconds());
        }

        protected MonInfluxLpPoint(DateTime utcTime, IMonInfluxLpValue value)
        {
            UtcTime = utcTime;
            Value = value;
        }

        public DateTime UtcTime { get; }

        public IMonInfluxLpValue Value { get; }
        
        public abstract string AsString();
    }
}
