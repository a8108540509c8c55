using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Keeps the operations that were sent to the device and await their execution (commands
    /// confirmed later, demand polls). On every action of the device it collects the operations
    /// that are done or whose timeout has run out, and hands them to the async job consumers (the
    /// obtain and write services), which report the results.
    /// </summary>
    public abstract class MonAsyncOperationService<TDevice> : MonDeviceService<TDevice>, IMonAsyncOperationService, IMonCommonActionProducer
        where TDevice : IMonDevicePrototype
    {
        private readonly object _sync = new object();
        private readonly List<MonAwaitExecutionItem> _awaitingItems = new List<MonAwaitExecutionItem>();

        protected MonAsyncOperationService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        public event EventHandler<MonAwaitingListChangedArgs> AwaitingListChanged;

        public void AddOperations(IEnumerable<MonAwaitExecutionItem> asyncStates)
        {
            if (asyncStates == null)
            {
                throw new ArgumentNullException(nameof(asyncStates));
            }

            bool changed;
            lock (_sync)
            {
                var count = _awaitingItems.Count;
                _awaitingItems.AddRange(asyncStates.Where(x => x != null));
                changed = count != _awaitingItems.Count;
            }

            if (changed)
            {
                RaiseAwaitingListChanged();
            }
        }

        /// <summary>
        /// Completes the operations that are ready. Nothing is produced for the device loop.
        /// </summary>
        public Task<IEnumerable<MonAwaitExecutionItem>> CommonActionAsync(CancellationToken cancellationToken)
        {
            CompleteReadyOperations();
            return Task.FromResult<IEnumerable<MonAwaitExecutionItem>>(null);
        }

        /// <summary>
        /// The operations still awaiting execution.
        /// </summary>
        public IReadOnlyList<MonAwaitExecutionItem> AwaitingItems
        {
            get
            {
                lock (_sync)
                {
                    return _awaitingItems.ToArray();
                }
            }
        }

        /// <summary>
        /// An operation that awaits the next poll of an on-demand device is done when that poll has
        /// completed or failed.
        /// </summary>
        protected virtual void CheckOperation(MonAwaitExecutionItem item)
        {
            if (item.IsDone)
            {
                return;
            }

            if (item.Origin is IMonCommandWriteBlock commandBlock && commandBlock.Command is MonRuntimeDemandPollProperty)
            {
                var pollingStage = Owner.GetService<IMonObtainServiceBase>()?.PollingStage;
                if (pollingStage == MonPollingStage.Completed)
                {
                    item.SetResult(MonValueStatus.Good);
                }
                else if (pollingStage == MonPollingStage.Failed)
                {
                    item.SetResult(MonValueStatus.Bad);
                }
            }
        }

        /// <summary>
        /// A connection lost or a stop ends every awaiting operation with the cause, so nobody
        /// waits for an answer that will not come.
        /// </summary>
        protected override void RestoreCore(MonRuntimeValueStatus causeOfRestore)
        {
            base.RestoreCore(causeOfRestore);

            MonAwaitExecutionItem[] items;
            lock (_sync)
            {
                items = _awaitingItems.ToArray();
                _awaitingItems.Clear();
            }

            if (items.Length == 0)
            {
                return;
            }

            foreach (var item in items.Where(x => !x.IsDone))
            {
                item.SetResult(causeOfRestore?.Meaning ?? MonValueStatus.Bad);
            }

            Deliver(items);
            RaiseAwaitingListChanged();
        }

        private void CompleteReadyOperations()
        {
            var ready = new List<MonAwaitExecutionItem>();
            lock (_sync)
            {
                foreach (var item in _awaitingItems)
                {
                    CheckOperation(item);
                    if (item.IsDone)
                    {
                        ready.Add(item);
                    }
                    else if (item.IsExpired)
                    {
                        item.SetResult(MonValueStatus.BadTimeout);
                        ready.Add(item);
                    }
                }

                _awaitingItems.RemoveAll(ready.Contains);
            }

            if (ready.Count == 0)
            {
                return;
            }

            foreach (var item in ready.Where(x => x.IsExpired && x.ShowErrorMessage))
            {
                Owner.Log($"The operation was not executed in time: {item.Origin.GetHint()}", MonLogEventType.Error);
            }

            Deliver(ready);
            RaiseAwaitingListChanged();
        }

        private void Deliver(IList<MonAwaitExecutionItem> ready)
        {
            Owner.Iterate<IMonAsyncJobConsumer>(s => s.CheckCompletedAsyncJobs(ready));
        }

        private void RaiseAwaitingListChanged()
        {
            AwaitingListChanged?.Invoke(this, new MonAwaitingListChangedArgs(AwaitingItems));
        }
    }
}
