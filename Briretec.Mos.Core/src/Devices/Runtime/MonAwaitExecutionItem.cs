/*
 * Tracks one write block that is waiting for confirmation: it holds the block, a timeout and a
 * start timestamp, and reports expiry through MonDateTimeUtils.IsTimeTo. SetResult records the
 * status, marks the item done and pushes the status, with the current UTC time, to the block.
 */
using System;
using System.Threading;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonAwaitExecutionItem
    {
        /// <summary>
        /// Timestamp value meaning the wait has not started; IsExpired stays false while Timestamp
        /// equals it.
        /// </summary>
        public const long NOT_RUNNING_YET = -1;

        public MonAwaitExecutionItem([NotNull] IMonWriteBlock origin,
            bool showErrorMessage,
            uint timeout,
            long timestamp)
        {
            Origin = origin ?? throw new ArgumentNullException(nameof(origin));
            ShowErrorMessage = showErrorMessage;
            Timeout = timeout;
            Timestamp = timestamp;
        }

        /// <summary>
        /// Result and IsDone are set before the block is updated, so both are already set even if
        /// Origin.SetResults throws.
        /// </summary>
        public void SetResult(MonValueStatus result)
        {
            Result = result;
            IsDone = true;
            Origin.SetResults(result, DateTime.UtcNow);
        }

        public IMonWriteBlock Origin { get; }

        public MonValueStatus? Result { get; private set; }

        /// <summary>
        /// if Client, time when last message was created,
        /// if Node, time when last message was received.
        /// </summary>
        public long Timestamp { get; set; }

        public uint Timeout { get; }

        public bool ShowErrorMessage { get; }

        public bool IsExpired => Timestamp != NOT_RUNNING_YET && MonDateTimeUtils.IsTimeTo(Timestamp, Timeout);

        public bool IsDone { get; private set; }

        /// <summary>
        /// Device specific parameter.
        /// </summary>
        public object? Parameter { get; set; }
    }
}
