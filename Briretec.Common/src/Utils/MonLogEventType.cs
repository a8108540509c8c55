namespace Briretec.Common.Utils
{
    /// <summary>
    /// Kind of a logged event. The parts name some kinds in two ways; each such pair is one kind.
    /// </summary>
    public enum MonLogEventType
    {
        Info,
        Information = Info,
        Warn,
        Warning = Warn,
        Error,
        Fatal,
        Critical = Fatal,
        Debug,
        Details,
        Detail = Details,
        Verbose,
        Trace,
        Diagnostic,
        Time,
        Audit,
        Approve,
        Success
    }
}
