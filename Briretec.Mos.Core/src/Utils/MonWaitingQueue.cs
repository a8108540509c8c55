/*
 * Holds tasks until they may run. Enqueue queues a task at once when it has no prerequisite or the
 * prerequisite has completed. Otherwise the task is registered as an awaiter on the prerequisite
 * and counted. MoveItemsToRun later moves such tasks into the ready queue, and Dequeue hands out
 * ready tasks in FIFO order. The class takes no locks.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime.TaskDispatcher;

namespace Briretec.Mos.Core.Utils
{
    public class MonWaitingQueue
    {
        private readonly Queue<IMonQueuedTaskBase> _readyToRunQueue = new Queue<IMonQueuedTaskBase>();

        private int _awaiterCount;

        public void Enqueue([NotNull] IMonQueuedTaskBase newTask, [CanBeNull] IMonQueuedTaskBase waitBeforeRun)
        {
            if (waitBeforeRun == null || waitBeforeRun.IsCompleted)
            {
                _readyToRunQueue.Enqueue(newTask);
                return;
            }

            // Counts tasks parked on a prerequisite, so that TotalCount includes them while they
            // are outside the ready queue.
            _awaiterCount++;
            waitBeforeRun.AddAwaiter(newTask);
        }

        /// <summary>
        /// Выполняет удаление и возвращает элементы, готовые к выполнению.
        /// </summary>
        /// <param name="size">Количество выполняемых задач.</param>
        /// <returns></returns>
        public IMonQueuedTaskBase[] Dequeue(int size)
        {
            // With 3 ready tasks and size 5, qty is 3. An empty queue or a size of 0 returns the
            // shared empty array.
            var qty = Math.Min(_readyToRunQueue.Count, size);

            if (qty == 0)
            {
                return Array.Empty<IMonQueuedTaskBase>();
            }

            var returnItems = new IMonQueuedTaskBase[qty];

            for (var i = 0; i < qty; i++)
            {
                var item = _readyToRunQueue.Dequeue();
                
                returnItems[i] = item;
            }

            return returnItems;
        }

        public void MoveItemsToRun([NotNull] IEnumerable<IMonQueuedTaskBase> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            foreach (var item in items)
            {
                // The decrement matches the increment in Enqueue, so TotalCount stays the same
                // while a task moves from waiting to ready.
                _awaiterCount--;
                _readyToRunQueue.Enqueue(item);
            }
        }

        /// <summary>
        /// The sum of ready and waiting tasks.
        /// </summary>
        public long TotalCount => _readyToRunQueue.Count + _awaiterCount;

        public int ReadyToRunCount => _readyToRunQueue.Count;
    }
}
