using Briretec.Mos.Core;

namespace Briretec.Mos.Client
{
    /// <summary>
    /// A progress reporter that the proxy feeds while the server answers a long action with 202: each poll
    /// passes the server's status message, and the final answer marks the action completed.
    /// </summary>
    public interface IMonHttpProgressReporter : IMonProgressReporter
    {
        void SetStatus(string message, bool isCompleted);
    }
}
