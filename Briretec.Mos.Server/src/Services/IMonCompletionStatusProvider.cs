using System;

using Briretec.Mos.Core;
using Briretec.Mos.Core.Interaction;

namespace Briretec.Mos.Server.Services
{
    /// <summary>
    /// What the background queue keeps for each task, pending or completed, so that
    /// checktaskresult can answer with its state, its response or its error.
    /// </summary>
    public interface IMonCompletionStatusProvider
    {
        Guid Uuid { get; }

        bool IsCompleted { get; }

        /// <summary>
        /// A completed task that was kept long enough is removed from the queue.
        /// </summary>
        bool IsExpired { get; }

        MonBackgroundTaskState State { get; }

        Exception Error { get; }

        MonActionResponse Response { get; }

        MonProgressReporter Reporter { get; }
    }
}
