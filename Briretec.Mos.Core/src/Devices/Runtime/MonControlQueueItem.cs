/*
 * Base for queued control operations that finish by invoking a callback and waking any thread
 * waiting on the item. A caller takes a signal from GetSignal and blocks in WaitForCompletion. The
 * processing side calls InvokeCallback, which builds the subclass's completion arguments, calls
 * the callback, sets the shared event and runs AfterCompletion. Subclasses supply the argument
 * type, the error messages and the hint.
 */
using System;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public abstract class MonControlQueueItem<T> : IMonControlQueueItemBase, IMonAwaitingItemData where T : MonControlOperationCompleteArgs
    {
        private readonly MonControlOperationCompleteCallback<T> _callback;

        public abstract string GetErrorMessage(string error);

        /// <summary>
        /// Names what the item operates on, for messages about it.
        /// </summary>
        public abstract string GetHint();

        /// <summary>
        /// Manual-reset and initially unset. Once set it stays set, so a wait that starts after
        /// completion returns at once.
        /// </summary>
        private readonly System.Threading.ManualResetEvent _signal = new System.Threading.ManualResetEvent(false);
        public object Value { get; }

        protected MonControlQueueItem(
            [Briretec.Mos.Core.Annotations.NotNull] MonControlOperationCompleteCallback<T> callback, object value)
        {
            _callback = callback ?? throw new System.ArgumentNullException(nameof(callback));
            Value = value;
        }

        /// <summary>
        /// Hook for subclass cleanup. It runs inside the finally of InvokeCallback, after the
        /// signal is set.
        /// </summary>
        protected virtual void AfterCompletion()
        {
        }

        /// <summary>
        /// Order matters: callback first, then the signal wakes waiters, then the subclass cleanup.
        /// A throwing callback still sets the signal and runs the cleanup before the exception propagates.
        /// </summary>
        public void InvokeCallback(IMonRuntimeDeviceBase device,
            MonRuntimeValueStatus operationStatus, object actualValue, DateTime operationUtcTime, [CanBeNull]Exception error)
        {
            try
            {
                // If building the arguments throws, the callback is skipped but the signal and the
                // cleanup still run.
                T args =
                    CreateCallbackCompleteArgs(device, operationStatus, actualValue, operationUtcTime, error);

                _callback?.Invoke(args);
            }
            finally
            {
                _signal.Set();
                AfterCompletion();
            }
    }

        protected abstract T CreateCallbackCompleteArgs(IMonRuntimeDeviceBase device,
            MonRuntimeValueStatus operationStatus, object actualValue, DateTime operationTimeUtc, [Briretec.Mos.Core.Annotations.CanBeNull]Exception error);

        public IMonControlOperationSignal GetSignal()
        {
            // Each call returns a new wrapper, but every wrapper shares this item's single event.
            return new MonControlOperationSignal(this);
        }

        private class MonControlOperationSignal : IMonControlOperationSignal
        {
            private readonly MonControlQueueItem<T> _owner;

            public MonControlOperationSignal([Briretec.Mos.Core.Annotations.NotNull] MonControlQueueItem<T> owner)
            {
                _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            }

            public void WaitForCompletion()
            {
                // Blocks with no timeout until InvokeCallback sets the event.
                _owner._signal.WaitOne();
            }

            public void Dispose()
            {
                // Disposes the shared event, which affects every wrapper of this item, not only
                // this one.
                BriretecUtils.SilentDispose(_owner._signal);
            }
        }
    }

}
