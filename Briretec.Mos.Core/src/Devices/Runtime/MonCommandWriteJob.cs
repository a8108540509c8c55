/*
 * Write job for one command property. On completion it builds command-specific completion args
 * and, after the base completion step, unlocks the command.
 */
using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonCommandWriteJob : MonWriteJob<MonCommandWriteJobCompletedArgs>
    {
        #region ctor

        public MonCommandWriteJob(
            MonWriteJobCompletedCallback<MonCommandWriteJobCompletedArgs>? callback,
            [NotNull] MonRuntimeCommandProperty command,
            [NotNull] object[] values
        )
            : base(callback, values)
        {
            // The base constructor runs first, so a null or empty values array throws before the
            // command is checked.
            _command = command ?? throw new ArgumentNullException(nameof(command));
        }

        #endregion

        #region Overrides

        protected override MonCommandWriteJobCompletedArgs CreateCallbackArgs(
            IMonRuntimeDeviceBase device,
            MonRuntimeValueStatus[] results,
            DateTime[] timestamps,
            object[] actualValues
        )
        {
            return new MonCommandWriteJobCompletedArgs(device, results, timestamps, actualValues);
        }

        /// <summary>
        /// This runs from the finally block of MonWriteJob.InvokeCallback, so Unlock happens on
        /// each call that gets past the zero-count check, even when the callback throws.
        /// </summary>
        protected override void AfterCompletion()
        {
            base.AfterCompletion();
            Command.Unlock();
        }

        #endregion

        #region Properties

        private readonly MonRuntimeCommandProperty _command;

        public MonRuntimeCommandProperty Command => _command;

        #endregion
    }
}
