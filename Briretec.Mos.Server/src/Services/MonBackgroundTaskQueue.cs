/*
 * A bounded queue of background tasks plus a status dictionary keyed by task Uuid. Enqueue records
 * a task, queues it and releases the semaphore. WaitOrExecuteAsync, called repeatedly by a worker,
 * waits for that signal and runs one task. It then replaces the task's entry with a
 * MonCompletedTask carrying the response or exception, and drops completed entries that report
 * expiry. TryGetStatus lets callers poll any task still in the dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Server.Services
{
    public class MonBackgroundTaskQueue : IDisposable
    {
        /// <summary>
        /// Starts at zero and counts queued tasks: each Enqueue releases one permit and each
        /// successful wait consumes one.
        /// </summary>
        private readonly SemaphoreSlim _signal = new SemaphoreSlim(0);

        // полная очередь задач
        private readonly ConcurrentQueue<MonBackgroundTask> _queue = new ConcurrentQueue<MonBackgroundTask>();

        // все задачи: ожидающие, выполняемые и завершенные
        private readonly ConcurrentDictionary<Guid, IMonCompletionStatusProvider> _dictionary = new ConcurrentDictionary<Guid, IMonCompletionStatusProvider>();

        /// <summary>
        ///     максимальный размер очереди
        /// </summary>
        private readonly int _maxSize;

        /// <summary>
        ///     количество задач, которые находятся в выполнении или ожидают выполнения
        /// </summary>
        private int _uncompletedTaskCount;

        /// <summary>
        /// Wait timeout, so the expiry sweep also runs when no task arrives within ten seconds.
        /// </summary>
        private const int MAX_TIME_BEFORE_VACUUM_MILLIS = 10000;

        /// <summary>
        /// 300000 ms, that is five minutes; MonCompletedTask.IsExpired measures against it.
        /// </summary>
        public const uint COMPLETED_TASK_RETENTION_TIME = 300000; // milliseonds

        public MonBackgroundTaskQueue(int maxSize)
        {
            if (maxSize <= 0) throw new ArgumentException(nameof(maxSize));

            _maxSize = maxSize;
        }

        public void Dispose()
            => _signal?.Dispose();

        public bool Enqueue(MonBackgroundTask newTask)
        {
            if (newTask == null)
            {
                throw new ArgumentNullException(nameof(newTask));
            }

            // Returns false once the count of pending and running tasks has reached the limit.
            // With maxSize 2 and two unfinished tasks, a third Enqueue is refused.
            if (_uncompletedTaskCount >= _maxSize)
            {
                return false;
            }

            // Added to the dictionary before the queue, so TryGetStatus sees the task as Pending
            // before a worker can dequeue it.
            if (!_dictionary.TryAdd(newTask.Uuid, newTask))
            {
                throw new InvalidOperationException("Task with same uid already exists");
            }

            Interlocked.Increment(ref _uncompletedTaskCount);

            _queue.Enqueue(newTask);
            _signal.Release();

            return true;
        }

        /// <summary>
        ///     Ожидать задачу для выполнения. Исполнить, когда появится
        /// </summary>
        /// <param name="cancellationToken">
        ///     Токен для отмены выполнятия задачи 
        /// </param>
        public async Task WaitOrExecuteAsync(CancellationToken cancellationToken)
        {
            MonBackgroundTask task = null;

            try
            {
                // A timeout or an empty queue skips execution but still falls through to the
                // sweep. Cancellation throws, and the catch absorbs it when no task was taken.
                if (await _signal.WaitAsync(MAX_TIME_BEFORE_VACUUM_MILLIS, cancellationToken) && _queue.TryDequeue(out task))
                {
                    MonActionResponse response;

                    if (task.IsAsync)
                    {
                        response = await task.ExecuteAsync
                        (
                            cancellationToken
                        );
                    }
                    else
                    {
                        response = task.Execute(cancellationToken);
                    }

                    _dictionary[task.Uuid] = new MonCompletedTask(task.Uuid, response);
                }
            }
            catch (Exception error)
            {
                // A failing delegate is recorded as a MonCompletedTask holding the exception, so
                // pollers see CompletedWithError.
                if (task != null)
                {
                    _dictionary[task.Uuid] = new MonCompletedTask(task.Uuid, error);
                }
            }
            finally
            {
                if (task != null)
                {
                    // The counter drops only when a task was dequeued, whether it succeeded or
                    // failed.
                    Interlocked.Decrement(ref _uncompletedTaskCount);
                }
            }

            // 
            //   Проверяем все ЗАКОНЧЕННЫЕ задачи. Выбираем задачи, которые уже давно были
            //   законченны. Удаляем их из очереди.
            //

            foreach (var pair in _dictionary)
            {
                var taskId = pair.Key;
                var status = pair.Value;

                if (status.IsCompleted && status.IsExpired)
                {
                    _dictionary.TryRemove(taskId, out _);
                }
            }
        }

        public bool TryGetStatus
        (
            Guid taskUid,
            out IMonCompletionStatusProvider completion
        ) => _dictionary.TryGetValue(taskUid, out completion);
    }
}
