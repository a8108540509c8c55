/*
 * Queue item for a command write. It builds command-specific completion arguments, phrases error
 * messages around the command's display name and unlocks the command once the operation completes.
 * AfterCompletion runs in the base class's finally block, so the unlock happens even when the
 * completion callback throws.
 */
using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonCommandAckQueueItem : MonControlQueueItem<MonCommandCompleteArgs>
    {
        private readonly MonRuntimeCommandProperty _command;

        public MonRuntimeCommandProperty Command => _command;
        
        public MonCommandAckQueueItem(MonControlOperationCompleteCallback<MonCommandCompleteArgs> callback, object value, MonRuntimeCommandProperty command) : base(callback, value)
        {
            _command = command ?? throw new ArgumentNullException(nameof(command));
        }

        protected override MonCommandCompleteArgs CreateCallbackCompleteArgs(IMonRuntimeDeviceBase device,
            MonRuntimeValueStatus operationStatus, object actualValue, DateTime operationTimeUtc, Exception error)
        {
            return new MonCommandCompleteArgs(device, operationStatus, actualValue, operationTimeUtc, error);
        }

        public override string GetErrorMessage(string error)
        {
            // The resource format receives the display name as its first argument and the error
            // text as its second.
            return string.Format(Properties.Resources.Error_MonCommandWritingQueueItem_FailedToExecuteCommand, _command.DisplayName, error);
        }

        public override string GetHint() => _command.DisplayName;

        protected override void AfterCompletion()
        {
            // Base cleanup runs before the command is unlocked.
            base.AfterCompletion();
            Command.Unlock();
        }
    }
}
