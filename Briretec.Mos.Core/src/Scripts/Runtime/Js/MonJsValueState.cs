/*
 * Plain triple of value, status and time handed to scripts, built from CLR value states with each
 * DateTime relabeled as Local kind.
 */
using System;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
    public sealed class MonJsValueState
    {
        public int Status { get; set; }

        /// <summary>
        /// A default-constructed state holds status 0, value 0.0 and the current UTC clock reading
        /// tagged as Local.
        /// </summary>
        public object Value { get; set; } = 0d;

        public DateTime Time { get; set; } = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Local);

        public MonJsValueState()
        {
        }

        private MonJsValueState(object value, int status, DateTime time)
        {
            Value = value;
            Status = status;
            Time = time;
        }

        public static MonJsValueState CreateFromClr(MonFinalValueState fs)
        {
            return CreateFromClr(fs.ActualValue, (int)fs.Status, fs.UtcTime);
        }

        public static MonJsValueState CreateFromClr(object value, int status, DateTime time)
        {
            // Only the Kind changes, so a value of 14:00 Utc becomes 14:00 Local with its ticks
            // unchanged.
            if (value is DateTime dt)
                value = DateTime.SpecifyKind(dt, DateTimeKind.Local);

            var localTime = DateTime.SpecifyKind(time, DateTimeKind.Local);

            return new(value, status, localTime);
        }
    }
}
