/*
 * Looks up queued-task info by task type, either through a generic constrained to
 * IMonQueuedTaskBase or through an unconstrained Type.
 */
using System;
using Briretec.Mos.Core.Runtime.TaskDispatcher;

namespace Briretec.Mos.Core.Runtime
{
    public interface IMonTaskProducer
    {
        MonQueuedTaskInfo GetQueuedTaskInfo<T>() where T : IMonQueuedTaskBase;
        MonQueuedTaskInfo GetQueuedTaskInfo(Type taskType);
    }
}
