/*
 * Runs queued work on two bounded queues and drives interval timers. Cheap and expensive tasks
 * each go to their own MonProducerConsumerQueue, which is drained by a dedicated long-running loop
 * that wakes when something is enqueued; each queue's concurrency is bounded by a semaphore sized
 * from the settings. After every pass, the cheap loop also checks the registered timers and fires
 * due listeners in batches that borrow slots from the same cheap semaphore, so timer callbacks and
 * cheap tasks compete for CheapTaskLimit. UseSettings must run before Start, and Start can be
 * called again after Stop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Utils;
using MoreLinq;

namespace Briretec.Mos.Core.Runtime
{
    /// <summary>
    /// Диспетчер задач и таймеров
    /// </summary>
    public sealed class MonTaskDispatcher
    {
        /// <summary>
        /// When passed as taskLimit, the per-producer check in MonProducerConsumerQueue.Enqueue
        /// effectively never refuses, leaving only the queue size limit.
        /// </summary>
        public const int UNDEFINED_TASK_LIMIT = Int32.MaxValue;
        /// <summary>
        /// Reference processor count against which the configured task limits are scaled when
        /// RevisePerfSettings is set; it is also the fallback when the processor count cannot be
        /// read.
        /// </summary>
        private const int BASIC_PROCESSOR_COUNT = 12;


        public MonTaskDispatcher([NotNull] MonRuntimeContext runtimeContext)
        {
            RuntimeContext = runtimeContext ?? throw new ArgumentNullException(nameof(runtimeContext));
            _cheapQueue = new MonProducerConsumerQueue(@"cheap", this);
            _expensiveQueue = new MonProducerConsumerQueue(@"expensive", this);
        }


        /// <summary>
        /// Uptime in milliseconds recorded at the last Start.
        /// </summary>
        private long _startTime;
        /// <summary>
        /// Non-null from Start until Stop resets it; volatile so IsStarted on other threads sees
        /// that reset.
        /// </summary>
        private volatile CancellationTokenSource _currentTaskToken;
        /// <summary>
        /// Created in Start with CheapTaskLimit slots, shared by cheap queue workers and timer
        /// batches, and disposed in Stop; the expensive semaphore mirrors it for
        /// ExpensiveTaskLimit.
        /// </summary>
        private SemaphoreSlim _cheapSemaphore;
        private SemaphoreSlim _expensiveSemaphore;

        /// <summary>
        /// This and the other settings-derived values are zero until UseSettings runs and at least
        /// 1 afterwards.
        /// </summary>
        public int ExpensiveTaskLimit { get; private set; }

        public int ExpensiveBatchSize { get; private set; }

        public int ExpensiveQueueSize { get; private set; }


        public int CheapTaskLimit { get; private set; }

        public int CheapBatchSize { get; private set; }

        public int CheapQueueSize { get; private set; }


        public int TimerBatchSize { get; private set; }

        public uint InitInterval { get; private set; }


        public MonRuntimeContext RuntimeContext { get; }


        #region Timers

        /// <summary>
        /// The listeners registered for one timer interval, together with the uptime at which that
        /// interval last fired.
        /// </summary>
        public sealed class MonTimerTuple
        {
            /// <summary>
            /// Used as a concurrent set: the byte value is ignored, so adding the same listener
            /// twice keeps a single entry.
            /// </summary>
            private readonly ConcurrentDictionary<IMonTimeSchedulerListener, byte> _listeners =
                new ConcurrentDictionary<IMonTimeSchedulerListener, byte>();


            public MonTimerTuple()
            {
                // The first firing is measured from the moment the tuple is created, not from
                // dispatcher start.
                LastTime = MonDateTimeUtils.UptimeMilliseconds;
            }


            public void AddListener(IMonTimeSchedulerListener listener)
            {
                if (listener == null)
                {
                    throw new ArgumentNullException(@"listener");
                }

                _listeners.TryAdd(listener, 0);
            }

            public void RemoveListener(IMonTimeSchedulerListener listener)
            {
                if (listener == null)
                {
                    throw new ArgumentNullException(@"listener");
                }

                _listeners.TryRemove(listener, out _);
            }


            public bool IsEmpty => _listeners.IsEmpty;

            public long LastTime { get; set; }

            /// <summary>
            /// Returns a copied list, so listeners can be added or removed while a tick iterates
            /// over it.
            /// </summary>
            public IList<IMonTimeSchedulerListener> Listeners => _listeners.Keys.ToList();
        }


        /// <summary>
        /// Keyed by interval; CheapLoop never fires key 0.
        /// </summary>
        private readonly ConcurrentDictionary<uint, MonTimerTuple> _timers =
            new ConcurrentDictionary<uint, MonTimerTuple>();


        /// <summary>
        /// Signalled by EnqueueCheap to wake CheapLoop from its short wait; Start replaces it and
        /// Stop disposes it.
        /// </summary>
        private AutoResetEvent _cheapWaiter = new AutoResetEvent(false);


        public ConcurrentDictionary<uint, MonTimerTuple> Timers => _timers;

        #endregion

        #region Queues

        public const int MIN_TIMER_INTERVAL = 10;

        #endregion

        public long StartTime => _startTime;


        public bool IsStarted => _currentTaskToken != null;

        #region Cheap task queue

        private readonly MonProducerConsumerQueue _cheapQueue;

        public MonQueueOperationResult EnqueueCheap<TTask, TIteration>(
            [NotNull] TTask newTask, [NotNull] TTask waitBeforeRun,
            int taskLimit)
            where TTask : class, IMonQueuedTaskBase, IMonQueuedTask<TIteration>
            where TIteration : MonTaskIterationBase

        {
            // The task is enqueued before the loop is woken; once Stop has disposed the waiter,
            // Set throws ObjectDisposedException and the call reports Destroyed.
            var queueData = _cheapQueue.Enqueue<TTask, TIteration>(newTask, waitBeforeRun, taskLimit);
            try
            {
                _cheapWaiter.Set();
            }
            catch (ObjectDisposedException)
            {
                return MonQueueOperationResult.Destroyed;
            }

            return queueData;
        }

        /// <summary>
        /// Runs on its own long-running task for one Start/Stop cycle, alternating between starting
        /// cheap workers, firing due timers and waiting briefly.
        /// </summary>
        private void CheapLoop(CancellationToken cancellationToken)
        {
            while (true)
            {
                try
                {
                    // Starts workers for whatever is ready, and may block here until semaphore
                    // slots free up.
                    _cheapQueue.Consume(cancellationToken);
                    foreach (KeyValuePair<uint, MonTimerTuple> timer in _timers)
                    {
                        // Interval 0 is skipped; for other keys, MonDateTimeUtils.IsTimeTo decides
                        // from LastTime whether the interval has elapsed.
                        if (timer.Key != 0 && MonDateTimeUtils.IsTimeTo(timer.Value.LastTime, timer.Key))
                        {
                            ElapsedHandler(timer.Value.Listeners, cancellationToken, timer.Key);
                            // Set after ElapsedHandler has started the listener batches, not when
                            // they finish.
                            timer.Value.LastTime = MonDateTimeUtils.UptimeMilliseconds;
                        }
                    }

                    cancellationToken.ThrowIfCancellationRequested();
                    // Wakes early on an enqueue, otherwise after 3 ms, so an idle loop still polls
                    // the timers frequently.
                    _cheapWaiter.WaitOne(3);
                }
                catch (OperationCanceledException e)
                {
                    // NOTE: норма
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // Only a cancellation of this run's token ends the loop; any other
                        // OperationCanceledException is swallowed and the loop repeats.
                        break;
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Stop disposes the waiter and semaphore, so a disposed-object error also ends
                    // the loop.
                    break;
                }
            }
        }
        #endregion

        #region Expensive task queue

        private readonly MonProducerConsumerQueue _expensiveQueue;
        private AutoResetEvent _expensiveWaiter = new AutoResetEvent(false);

        /// <summary>
        /// Same contract as EnqueueCheap, but for the expensive queue and its waiter.
        /// </summary>
        public MonQueueOperationResult EnqueueExpensive<TTask, TIteration>(
            [NotNull] TTask newTask, [NotNull] TTask waitBeforeRun,
            int taskLimit)
            where TTask : class, IMonQueuedTaskBase, IMonQueuedTask<TIteration>
            where TIteration : MonTaskIterationBase
        {
            var queueData = _expensiveQueue.Enqueue<TTask, TIteration>(newTask, waitBeforeRun, taskLimit);
            try
            {
                _expensiveWaiter.Set();
            }
            catch (ObjectDisposedException)
            {
                return MonQueueOperationResult.Destroyed;
            }

            return queueData;
        }

        private void ExpensiveLoop(CancellationToken cancellationToken)
        {
            while (true)
            {
                try
                {
                    _expensiveQueue.Consume(cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    // No timeout: the expensive loop has no timer work and runs again only after
                    // EnqueueExpensive or Stop signals the waiter.
                    _expensiveWaiter.WaitOne();
                }
                catch (OperationCanceledException e)
                {
                    // NOTE: норма
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
            }
        }

        #endregion


        /// <summary>
        /// Derives every limit from the settings and a processor count, writing them directly onto
        /// the dispatcher.
        /// </summary>
        internal static void UseSettings([NotNull] MonTaskDispatcher dispatcher,
            int actualProcessorCount,
            [NotNull] IMonDispatcherSettings settings)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException(nameof(dispatcher));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (actualProcessorCount <= 0)
            {
                throw new ArgumentException(nameof(actualProcessorCount));
            }


            int expensiveTaskLimit = settings.ExpensiveTaskLimit;
            int cheapTaskLimit = settings.CheapTaskLimit;

            if (settings.RevisePerfSettings && actualProcessorCount != BASIC_PROCESSOR_COUNT)
            {
                // Example: 24 processors give a coefficient of 2, so an ExpensiveTaskLimit of 4
                // becomes 8; 6 processors give 0.5, so a CheapTaskLimit of 5 becomes Ceiling(2.5)
                // = 3.
                double coefficient = actualProcessorCount / (double)BASIC_PROCESSOR_COUNT;

                expensiveTaskLimit = (int)Math.Ceiling(settings.ExpensiveTaskLimit * coefficient);
                cheapTaskLimit = (int)Math.Ceiling(settings.CheapTaskLimit * coefficient);
            }


            // Every value is clamped to at least 1, so zero or negative settings still produce a
            // usable semaphore and batch size; InitInterval is raised to at least 1000.
            dispatcher.ExpensiveTaskLimit = Math.Max(1, expensiveTaskLimit);
            dispatcher.ExpensiveBatchSize = Math.Max(1, settings.ExpensiveBatchSize);
            dispatcher.ExpensiveQueueSize = Math.Max(1, settings.ExpensiveQueueSize);

            dispatcher.CheapTaskLimit = Math.Max(1, cheapTaskLimit);
            dispatcher.CheapBatchSize = Math.Max(1, settings.CheapBatchSize);
            dispatcher.CheapQueueSize = Math.Max(1, settings.CheapQueueSize);

            dispatcher.TimerBatchSize = Math.Max(1, settings.TimerBatchSize);

            dispatcher.InitInterval = Math.Max(1000u, settings.DispatcherInitInterval);
        }

        public void UseSettings([NotNull] IMonDispatcherSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            int processorCount;
            try
            {
                // A non-positive processor count, like a failure to read it, falls back to
                // BASIC_PROCESSOR_COUNT and logs a warning.
                if (Environment.ProcessorCount <= 0)
                {
                    processorCount = BASIC_PROCESSOR_COUNT;
                    RuntimeContext.Log(this, string.Format(@"The number of processors has been revised to {0} (the return value must be greater than zero)", BASIC_PROCESSOR_COUNT), MonLogEventType.Warning);
                }
                else
                {
                    processorCount = Environment.ProcessorCount;
                }
            }
            catch (Exception e)
            {
                processorCount = BASIC_PROCESSOR_COUNT;
                RuntimeContext.Log(this, string.Format(@"The number of processors has been revised to {0} (Error: {1})", BASIC_PROCESSOR_COUNT, e.Message), MonLogEventType.Warning);
            }

            UseSettings(this, processorCount, settings);
            RuntimeContext.Log(this, string.Format(@"The number of processors is defined as {0}", processorCount), MonLogEventType.Info);
            // Logs only when scaling or clamping changed the configured value.
            if (settings.ExpensiveTaskLimit != ExpensiveTaskLimit)
            {
                RuntimeContext.Log(this, string.Format(@"ExpensiveTaskLimit has been revised to {0}", ExpensiveTaskLimit), MonLogEventType.Info);
            }


            if (settings.CheapTaskLimit != CheapTaskLimit)
            {
                RuntimeContext.Log(this, string.Format("CheapTaskLimit has been revised to {0}", CheapTaskLimit), MonLogEventType.Info);
            }
        }


        /// <summary>
        /// UseSettings must have run first: with the default zero limits, SemaphoreSlim rejects a
        /// maximum count of zero.
        /// </summary>
        public void Start()
        {
            if (IsStarted)
            {
                throw new InvalidOperationException(@"Scheduler already started");
            }


            _startTime = MonDateTimeUtils.UptimeMilliseconds;

            _currentTaskToken = new CancellationTokenSource();
            // Captured by both loops, so each keeps this run's token even after Stop nulls the
            // field.
            CancellationTokenSource closureToken = _currentTaskToken;

            // Fresh wait handles replace the ones that Stop disposed, which makes a restart
            // possible.
            _cheapWaiter = new AutoResetEvent(false);
            _expensiveWaiter = new AutoResetEvent(false);


            // Initial and maximum count both equal CheapTaskLimit, so at most that many cheap
            // workers and timer batches hold a slot at once.
            _cheapSemaphore = new SemaphoreSlim(CheapTaskLimit, CheapTaskLimit);
            _cheapQueue.Start(_cheapSemaphore, CheapTaskLimit,
                CheapQueueSize, CheapBatchSize);

            // LongRunning hints the default scheduler to give the loop a dedicated thread instead
            // of tying up a pool thread.
            Task.Factory.StartNew(() => CheapLoop(closureToken.Token),
                closureToken.Token, TaskCreationOptions.LongRunning,
                TaskScheduler.Default);

            _expensiveSemaphore = new SemaphoreSlim(ExpensiveTaskLimit, ExpensiveTaskLimit);
            _expensiveQueue.Start(_expensiveSemaphore, ExpensiveTaskLimit,
                ExpensiveQueueSize, ExpensiveBatchSize);

            Task.Factory.StartNew(() => ExpensiveLoop(closureToken.Token),
                closureToken.Token, TaskCreationOptions.LongRunning,
                TaskScheduler.Default);
        }

        public void Stop()
        {
            if (!IsStarted)
            {
                return;
            }

            try
            {
                // Cancelling first makes loops and workers blocked in Wait(token) or checking the
                // token stop before their resources are disposed.
                _currentTaskToken?.Cancel();


                // After disposal, any later Wait or Release throws ObjectDisposedException, which
                // loops and workers catch; Destroy makes the queue answer new enqueues with
                // Destroyed.
                _cheapSemaphore?.SilentDispose();
                _cheapQueue?.Destroy();

                // Set before disposal wakes a loop blocked in WaitOne; its next WaitOne then
                // throws ObjectDisposedException, which ends the loop.
                _cheapWaiter?.Set();
                _cheapWaiter?.SilentDispose();


                _expensiveSemaphore?.SilentDispose();
                _expensiveQueue?.Destroy();

                _expensiveWaiter?.Set();
                _expensiveWaiter?.SilentDispose();
            }
            finally
            {
                // Runs even if a disposal threw, so IsStarted becomes false and Start may be
                // called again.
                _currentTaskToken.SilentDispose();
                _currentTaskToken = null;
            }
        }

        #region Timer and timer listeners

        /// <summary>
        /// Splits the listeners into batches of TimerBatchSize and runs each batch on its own task
        /// holding one cheap semaphore slot; for example, 25 listeners with TimerBatchSize 10 give
        /// batches of 10, 10 and 5, needing three slots.
        /// </summary>
        public void ElapsedHandler(IList<IMonTimeSchedulerListener> listeners, CancellationToken cancellationToken,
            uint interval)
        {
            // One args instance, with a single SignalTime, is shared by every listener of this
            // tick.
            MonTimeSchedulerElapsedArgs args =
                new MonTimeSchedulerElapsedArgs(cancellationToken, interval, DateTime.UtcNow);


            foreach (IEnumerable<IMonTimeSchedulerListener> batch in listeners.Batch(TimerBatchSize))
            {
                try
                {
                    // Waits on the calling thread, so a tick with many batches can stall CheapLoop
                    // until slots free up; cancellation surfaces to the caller as
                    // OperationCanceledException.
                    _cheapSemaphore.Wait(cancellationToken);
                }
                catch (ObjectDisposedException)
                {
                    break;
                }

                Task.Factory.StartNew(
                    obj =>
                    {
                        try
                        {
                            CancellationToken ct = (CancellationToken)obj;
                            foreach (IMonTimeSchedulerListener listener in batch)
                            {
                                // The remaining listeners of the batch are skipped once the run is
                                // cancelled.
                                if (ct.IsCancellationRequested)
                                {
                                    return;
                                }


                                try
                                {
                                    listener.TimeElapsed(args);
                                }
                                catch (OperationCanceledException)
                                {
                                    // A listener's own cancellation is ignored unless the
                                    // dispatcher token is cancelled, and any other listener
                                    // exception is swallowed, so one listener cannot stop its
                                    // batch.
                                    if (ct.IsCancellationRequested)
                                    {
                                        return;
                                    }

                                    // ignore
                                }
                                catch
                                {
                                }
                            }
                        }
                        finally
                        {
                            try
                            {
                                // Released in finally, so the slot taken for this batch is
                                // returned even when listeners throw; after Stop, the semaphore is
                                // disposed and the release is skipped.
                                _cheapSemaphore.Release();
                            }
                            catch (ObjectDisposedException)
                            {
                                // ignore
                            }
                        }
                    },
                    cancellationToken, cancellationToken);
            }
        }

        public void AddListener(uint interval, IMonTimeSchedulerListener listener)
        {
            if (listener == null)
            {
                throw new ArgumentNullException(nameof(listener));
            }

            MonTimerTuple tuple = new MonTimerTuple();
            // GetOrAdd keeps any existing tuple for the interval and discards the new one; the
            // same listener may be registered under several intervals.
            _timers.GetOrAdd(interval, tuple).AddListener(listener);
        }


        public void RemoveListener(IMonTimeSchedulerListener listener)
        {
            if (listener == null)
            {
                throw new ArgumentNullException(nameof(listener));
            }

            foreach (KeyValuePair<uint, MonTimerTuple> timer in _timers)
            {
                // Removes the listener from every interval; tuples left empty stay in the
                // dictionary until RemoveDeadTimers.
                timer.Value.RemoveListener(listener);
            }
        }

        public void RemoveDeadTimers()
        {
            foreach (KeyValuePair<uint, MonTimerTuple> timer in _timers)
            {
                uint key = timer.Key;
                MonTimerTuple tuple = timer.Value;
                if (tuple.IsEmpty)
                {
                    // ConcurrentDictionary allows removal while it is being enumerated.
                    _timers.TryRemove(key, out _);
                }
            }
        }

        #endregion
    }
}
