/*
 * Bounded work queue that admits tasks per producer and task type, then runs ready tasks in
 * batches on pool tasks limited by a shared semaphore. Enqueue, Consume and task completion all
 * touch one MonWaitingQueue under a single lock; a finished task can hand back queued tasks
 * through ConfirmCompletion, and these are moved into the ready set. Start must precede Consume,
 * since it supplies the semaphore and BatchSize, which Consume divides by. Destroy nulls the
 * queue, after which Enqueue reports Destroyed and Consume does nothing until Start recreates it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Runtime.TaskDispatcher
{
    public class MonProducerConsumerQueue
    {
        public MonProducerConsumerQueue(string queueName, [NotNull] MonTaskDispatcher dispatcher)
        {
            _queueName = queueName ?? throw new ArgumentNullException(nameof(queueName));
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        }


        private readonly string _queueName;
        /// <summary>
        /// Supplied by Start and also disposed by the dispatcher in Stop.
        /// </summary>
        private SemaphoreSlim _semaphore;
        private readonly MonTaskDispatcher _dispatcher;
        /// <summary>
        /// Guards _queue and every change made through it, including the producer counters updated
        /// on completion.
        /// </summary>
        private readonly object _lock = new object();

        public int MaxConcurrentTask { get; private set; }

        public int MaxQueueSize { get; private set; }

        public int BatchSize { get; private set; }


        /// <summary>
        /// Null only between Destroy and the next Start.
        /// </summary>
        [CanBeNull]
        private MonWaitingQueue _queue = new MonWaitingQueue();


        public void Start([NotNull] SemaphoreSlim semaphore, int maxConcurrentTask,
            int maxQueueSize, int batchSize)
        {
            _semaphore = semaphore ?? throw new ArgumentNullException(nameof(semaphore));

            MaxConcurrentTask = maxConcurrentTask;
            MaxQueueSize = maxQueueSize;
            BatchSize = batchSize;
            lock (_lock)
            {
                // Keeps an existing queue and recreates it only after Destroy.
                _queue = _queue ?? new MonWaitingQueue();
            }
        }


        public void Destroy()
        {
            _semaphore?.SilentDispose();
            lock (_lock)
            {
                _queue = null;
            }
        }


        public MonQueueOperationResult Enqueue<TTask, TIteration>([NotNull] TTask newTask,
            [NotNull] TTask waitBeforeRun, int taskLimit)
            where TTask : class, IMonQueuedTaskBase, IMonQueuedTask<TIteration>
            where TIteration : MonTaskIterationBase
        {
            lock (_lock)
            {
                if (_queue == null)
                {
                    return MonQueueOperationResult.Destroyed;
                }

                MonQueuedTaskInfo info = newTask.Producer.GetQueuedTaskInfo<TTask>();
                // Admits a task only while the producer's count for this task type is below
                // taskLimit and the whole queue is below MaxQueueSize; with MaxQueueSize 100 and
                // 100 items held, any new task overflows.
                if (info.QueuedTaskCount < taskLimit && _queue.TotalCount < MaxQueueSize)
                {
                    // Incremented under the lock here and decremented in Consume's finally once
                    // the task has run.
                    info.Increase();
                    _queue.Enqueue(newTask, waitBeforeRun);
                    return new MonQueueOperationResult(MonQueueOperationResultKind.Ok, newTask);
                }

                // ShowOverflowMessage decides whether this refusal is logged, so not every
                // overflow produces a warning.
                if (info.ShowOverflowMessage())
                {
                    _dispatcher.RuntimeContext.Log(newTask.Producer,
                        @"The operation queue (" + _queueName + @") is full",
                        MonLogEventType.Warning);
                }

                // An overflow result carries waitBeforeRun, not the refused task.
                return new MonQueueOperationResult(MonQueueOperationResultKind.Overflow, waitBeforeRun);
            }
        }


        public void Consume(CancellationToken cancellationToken)
        {
            bool readyToRunCount;
            long justEnqueued;
            lock (_lock)
            {
                if (_queue == null)
                {
                    return;
                }

                // True when nothing is ready, in which case no worker is started.
                readyToRunCount = _queue.ReadyToRunCount == 0;
                // Ready items divided by BatchSize, capped at MaxConcurrentTask and at least 1: 45
                // ready with BatchSize 10 and MaxConcurrentTask 3 gives Min(4, 3) = 3 workers, and
                // 5 ready gives 0, raised to 1.
                justEnqueued = Math.Max(Math.Min(_queue.ReadyToRunCount / BatchSize, MaxConcurrentTask), 1);
            }

            if (!readyToRunCount)
            {
                for (int i = 0; i < justEnqueued; ++i)
                {
                    try
                    {
                        // Blocks the consuming loop until a slot frees; cancellation throws out of
                        // Consume, and disposal stops further workers from starting.
                        _semaphore.Wait(cancellationToken);
                    }
                    catch (ObjectDisposedException)
                    {
                        break;
                    }

                    Task.Factory.StartNew(obj =>
                    {
                        try
                        {
                            // Each worker keeps draining batches, including tasks released
                            // meanwhile, until nothing is ready.
                            while (true)
                            {
                                IMonQueuedTaskBase[] batch;
                                lock (_lock)
                                {
                                    if (_queue == null || _queue.ReadyToRunCount <= 0)
                                    {
                                        break;
                                    }

                                    // Taken under the lock; the tasks themselves run outside it,
                                    // so a long task does not block Enqueue.
                                    batch = _queue.Dequeue(BatchSize);
                                }

                                foreach (IMonQueuedTaskBase task in batch)
                                {
                                    try
                                    {
                                        // A failing task is logged and the rest of the batch still
                                        // runs; cancellations are ignored silently.
                                        task.Run();
                                    }
                                    catch (OperationCanceledException)
                                    {
                                        // ignore                                        
                                    }
                                    catch (Exception e)
                                    {
                                        // Keep running the rest of the batch.
                                        _dispatcher.RuntimeContext.Log(task.Producer,
                                            @"A task in the operation queue (" + _queueName + @") failed: " + e.Message,
                                            MonLogEventType.Warning);
                                    }
                                    finally
                                    {
                                        lock (_lock)
                                        {
                                            // Runs for every dequeued task whether it succeeded or
                                            // threw: it frees the producer count, keyed by the
                                            // task's runtime type, then moves any tasks returned
                                            // by ConfirmCompletion into the ready set.
                                            task.Producer.GetQueuedTaskInfo(task.GetType()).Decrease();
                                            task.ConfirmCompletion(out var queuedTasks);
                                            if (_queue != null && queuedTasks != null)
                                            {
                                                _queue.MoveItemsToRun(queuedTasks);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            try
                            {
                                // Returns the slot taken before this worker started; skipped once
                                // the semaphore has been disposed.
                                _semaphore.Release();
                            }
                            catch (ObjectDisposedException)
                            {
                                // ignore
                            }
                        }
                    }, cancellationToken, cancellationToken);
                }
            }
        }
    }
}
