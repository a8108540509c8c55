/*
 * A queued task with an id, a producer and a completion state, which other tasks can be added to
 * as awaiters.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Runtime.TaskDispatcher
{
    public interface IMonQueuedTaskBase
    {
        void Run();
        string GetDisplayDetails();
        long Id { get; }
        IMonTaskProducer Producer { get; }
        bool IsCompleted { get; }
        void AddAwaiter(IMonQueuedTaskBase awaiter);
        /// <summary>
        /// awaiters is annotated CanBeNull, so callers must handle a null sequence.
        /// </summary>
        void ConfirmCompletion([CanBeNull] out IEnumerable<IMonQueuedTaskBase> awaiters);
    }
}
