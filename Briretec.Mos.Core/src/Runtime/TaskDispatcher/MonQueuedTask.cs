/*
 * Base for a queued dispatcher task that runs one iteration object and then reports completion.
 * Run calls the subclass's DoIteration, swallows any exception from it, and then invokes the
 * completion callback in a finally block, clearing the callback after a call that returns
 * normally. Other tasks can register as awaiters, and ConfirmCompletion marks the task complete
 * and hands that awaiter list back to the caller. Each instance takes a fresh Id from
 * MonCounterHelper when it is constructed.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Runtime.TaskDispatcher
{
    public abstract class MonQueuedTask<TIteration> : IMonQueuedTask<TIteration> where TIteration : MonTaskIterationBase
    {
        /// <summary>
        /// Created lazily on the first AddAwaiter, so it stays null for tasks that nobody waits on.
        /// </summary>
        private List<IMonQueuedTaskBase> _awaiterList;
        [CanBeNull] private Action<MonQueuedCompleteCallbackArgs<TIteration>> _completeCallback;
        [NotNull] private readonly TIteration _iteration;

        protected abstract void DoIteration(TIteration iteration);
        public abstract string GetDisplayDetails();

        protected MonQueuedTask(
            [NotNull] IMonTaskProducer producer,
            [NotNull] TIteration iteration,
            [CanBeNull] Action<MonQueuedCompleteCallbackArgs<TIteration>> completeCallback)
        {
            _completeCallback = completeCallback;
            _iteration = iteration ?? throw new ArgumentNullException(nameof(iteration));
            Producer = producer ?? throw new ArgumentNullException(nameof(producer));
            Id = MonCounterHelper.GetNextTaskId();
        }

        public void InvokeCompleteCallback()
        {
            if (_completeCallback != null)
            {
                var completeArgs = new MonQueuedCompleteCallbackArgs<TIteration>(_iteration);
                _completeCallback(completeArgs);
                // Cleared after the call so that a later invocation, such as Run after a manual
                // call, does nothing; if the callback throws, the field is not cleared.
                _completeCallback = null;
            }
        }

        public void Run()
        {
            try
            {
                DoIteration(_iteration);
            }
            catch
            {
                //ignored
            }
            finally
            {
                InvokeCompleteCallback();
            }
        }

        protected TIteration Iteration => _iteration;

        public long Id { get; }

        public IMonTaskProducer Producer { get; }

        /// <summary>
        /// Returns a copy, or an empty array when no awaiter was ever added.
        /// </summary>
        public IMonQueuedTaskBase[] DebugAwaiterList =>
            _awaiterList?.ToArray() ?? Array.Empty<IMonQueuedTaskBase>();

        public void AddAwaiter([NotNull] IMonQueuedTaskBase awaiter)
        {
            if (awaiter == null)
            {
                throw new ArgumentNullException(nameof(awaiter));
            }

            if (_awaiterList == null)
            {
                _awaiterList = new List<IMonQueuedTaskBase>();
            }

            _awaiterList.Add(awaiter);
        }

        public void ConfirmCompletion(out IEnumerable<IMonQueuedTaskBase> awaiters)
        {
            IsCompleted = true;
            // Hands out the live list, which is null if AddAwaiter was never called.
            awaiters = _awaiterList;
        }

        public bool IsCompleted { get; private set; }
    }
}
