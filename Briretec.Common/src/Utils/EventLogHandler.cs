namespace Briretec.Common.Utils
{
    /// <summary>
    /// Handles an event written through <see cref="MonLogUtils.AddEventToLog"/>.
    /// </summary>
    public delegate void EventLogHandler(EventLogItem e);
}
