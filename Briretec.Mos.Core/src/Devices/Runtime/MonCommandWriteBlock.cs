/*
 * Write block for a runtime command property. The base keeps the values, results and timestamps.
 * This type reports Command as its kind and the command's display name as its hint, and it
 * forwards callback invocation to the write job it belongs to.
 */
using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public sealed class MonCommandWriteBlock : MonWriteBlock, IMonCommandWriteBlock
    {
        #region ctor

        public MonCommandWriteBlock(
            [NotNull] IMonWriteJob job,
            MonArrayMiddleman<object> values,
            MonArrayMiddleman<MonRuntimeValueStatus> results,
            MonArrayMiddleman<DateTime> timestamps,
            [NotNull] MonRuntimeCommandProperty command
        )
            : base(values, results, timestamps)
        {
            _job = job ?? throw new ArgumentNullException(nameof(job));
            Command = command ?? throw new ArgumentNullException(nameof(command));
        }

        #endregion

        #region IMonWriteBlock Members

        public override string GetHint()
        {
            return Command.DisplayName;
        }

        /// <summary>
        /// Passes false so the job's countdown is not reset. Each block's call decrements the count
        /// once, and the job's callback runs only on the call that finds the count at one.
        /// </summary>
        public override void InvokeCallback(IMonRuntimeDeviceBase owner)
        {
            _job.InvokeCallback(owner, false);
        }

        public override MonWriteBlockKind Kind => MonWriteBlockKind.Command;

        #endregion

        #region Properties

        private readonly IMonWriteJob _job;

        public MonRuntimeCommandProperty Command { get; }

        #endregion
    }
}
