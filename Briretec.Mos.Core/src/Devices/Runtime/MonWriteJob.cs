/*
 * Base of a write job. It holds the values to write alongside Results and Timestamps arrays of the
 * same length, and fills those in per index or all at once. It completes through InvokeCallback,
 * which uses a CountdownEvent starting at one to decide when to build the completion args and call
 * the callback. IncreaseCountdown adds a part that must report before completion, and GetSignal
 * hands out a waiter that blocks until the count reaches zero.
 */
using System;
using System.Threading;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public abstract class MonWriteJob<T> : IMonWriteJob
        where T : MonWriteJobCompletedArgs
    {
        #region ctor

        /// <summary>
        /// A null callback is allowed. A null or empty values array is rejected, and the result
        /// arrays are sized to match the values.
        /// </summary>
        protected MonWriteJob([CanBeNull] MonWriteJobCompletedCallback<T>? callback, [NotNull] object[] values)
        {
            _callback = callback;
            Values = values ?? throw new ArgumentNullException(nameof(values));

            if ( values.Length == 0 )
            {
                throw new ArgumentException(@"Value cannot be an empty collection.", nameof(values));
            }

            Results = new MonRuntimeValueStatus[values.Length];
            Timestamps = new DateTime[values.Length];
        }

        #endregion

        #region Methods

        protected virtual void AfterCompletion()
        {
        }

        /// <summary>
        /// Returns at once if the job has already finished, and resetCountdown forces the count to
        /// one so that this call completes the job. Example: after one IncreaseCountdown the count
        /// is 2. The first call skips the callback and signals to 1; the second sees 1, calls the
        /// callback, signals to 0 and releases waiters; a third returns immediately.
        /// </summary>
        public void InvokeCallback(IMonRuntimeDeviceBase device, bool resetCountdown)
        {
            if ( _signal.CurrentCount == 0 ) return;
            if ( resetCountdown )
            {
                _signal.Reset(1);
            }

            try
            {
                if ( _signal.CurrentCount == 1 )
                {
                    var args = CreateCallbackArgs(device, Results, Timestamps, Values);
                    _callback?.Invoke(args);
                }
            }
            finally
            {
                // A throwing callback still signals and runs AfterCompletion before the exception
                // propagates.
                _signal.Signal();

                AfterCompletion();
            }
        }

        public IMonWriteJobSignal GetSignal()
        {
            return new MonWriteJobSignalImpl(this);
        }

        /// <summary>
        /// Every entry gets the same status and time.
        /// </summary>
        public void SetResults(MonRuntimeValueStatus status, DateTime utcTime, Exception? error)
        {
            MonCollectionUtils.Fill(Results, status);
            MonCollectionUtils.Fill(Timestamps, utcTime);
        }

        public void SetCertainResult(int index, MonRuntimeValueStatus status, DateTime utcTime)
        {
            Results[index] = status;
            Timestamps[index] = utcTime;
        }

        /// <summary>
        /// CountdownEvent.AddCount throws InvalidOperationException once the count has reached
        /// zero, so parts must be added before completion.
        /// </summary>
        public void IncreaseCountdown()
        {
            _signal.AddCount();
        }

        #endregion

        #region Properties

        private readonly MonWriteJobCompletedCallback<T>? _callback;
        public object[] Values { get; }

        public MonRuntimeValueStatus[] Results { get; }

        public DateTime[] Timestamps { get; }

        #endregion

        #region Helpers

        protected abstract T CreateCallbackArgs(
            IMonRuntimeDeviceBase device,
            MonRuntimeValueStatus[] results,
            DateTime[] timestamps,
            object[] actualValues
        );

        private readonly CountdownEvent _signal = new CountdownEvent(1);

        /// <summary>
        /// Each GetSignal returns a new wrapper over the job's single CountdownEvent.
        /// </summary>
        private class MonWriteJobSignalImpl : IMonWriteJobSignal
        {
            private readonly MonWriteJob<T> _owner;

            public MonWriteJobSignalImpl(MonWriteJob<T> owner)
            {
                _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            }

            public void WaitForCompletion()
            {
                _owner._signal.Wait();
            }

            /// <summary>
            /// Passes the job's one shared event, not a per-signal copy, to SilentDispose.
            /// </summary>
            public void Dispose()
            {
                BriretecUtils.SilentDispose(_owner._signal);
            }
        }

        #endregion
    }
}
