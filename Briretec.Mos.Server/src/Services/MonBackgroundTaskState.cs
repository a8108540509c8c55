namespace Briretec.Mos.Server.Services
{
    /// <summary>
    /// The stage of a task of the background queue: queued, running, or ended with a response or
    /// an error.
    /// </summary>
    public enum MonBackgroundTaskState
    {
        Pending,
        InProgress,
        Completed,
        CompletedWithError
    }
}
