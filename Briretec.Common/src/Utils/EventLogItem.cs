/*
 * Log entry holding a source, a message, an event type that defaults to Info, and a UTC time; the
 * properties are set only by the constructor, which rejects a null source or message.
 */
using System;

namespace Briretec.Common.Utils
{
    public class EventLogItem
    {
        public EventLogItem(string source, string message, DateTime utcDateTime, MonLogEventType eventType = MonLogEventType.Info)
        {
            Source = source ?? throw new ArgumentNullException(nameof(source));
            Message = message ?? throw new ArgumentNullException(nameof(message));
            EventType = eventType;
            UtcDateTime = utcDateTime;
        }

        public string Source { get; private set; }
        public string Message { get; private set; }
        public MonLogEventType EventType { get; private set; }
        public DateTime UtcDateTime { get; private set; }

        public override string ToString()
        {
            // ToLocalTime shifts by the machine's time zone unless the value's Kind is already
            // Local.
            return $@"{UtcDateTime.ToLocalTime()} : {Source} '{Message}'";
        }
    }
}
