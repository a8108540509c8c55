/*
 * Final status record for a background task, holding either its response or the exception it
 * threw. It is stamped with uptime milliseconds at creation so IsExpired can compare against the
 * retention time, and the queue's sweep removes it once expired.
 */
using System;

using Briretec.Mos.Core;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Server.Services
{
    public class MonCompletedTask : IMonCompletionStatusProvider
    {
        private volatile bool _hasError;
        private readonly long _timestamp;

        private MonCompletedTask
            (Guid uuid, MonActionResponse response, Exception error)
        {
            _hasError = error != null;
            _timestamp = MonDateTimeUtils.UptimeMilliseconds;

            Uuid = uuid;
            Response = response;
            Error = error;
        }

        public MonCompletedTask(Guid uuid, MonActionResponse response)
            : this(uuid, response, null) { }

        /// <summary>
        /// The error variant demands a non-null exception, so State is always CompletedWithError
        /// for it.
        /// </summary>
        public MonCompletedTask(Guid uuid, Exception error)
            : this(uuid, null, error)
        {
            if (error == null)
            {
                throw new ArgumentNullException(nameof(error));
            }
        }

        #region IMonCompletionStatusProvider

        public bool IsCompleted => true;

        public bool IsExpired => _timestamp.IsTimeTo(MonBackgroundTaskQueue.COMPLETED_TASK_RETENTION_TIME);

        public MonBackgroundTaskState State => _hasError
                                                   ? MonBackgroundTaskState.CompletedWithError
                                                   : MonBackgroundTaskState.Completed;

        public Guid Uuid { get; }

        public Exception Error { get; }

        public MonActionResponse Response { get; }

        /// <summary>
        /// Reporter throws NotSupportedException; progress is only held by the running
        /// MonBackgroundTask.
        /// </summary>
        public MonProgressReporter Reporter => throw new NotSupportedException();

        #endregion
    }
}
