namespace Briretec.Mos.Core.Runtime.TaskDispatcher
{
    /// <summary>
    /// A queued task that runs one iteration of type TIteration and reports its completion to the
    /// callback it was given.
    /// </summary>
    public interface IMonQueuedTask<out TIteration> : IMonQueuedTaskBase
        where TIteration : MonTaskIterationBase
    {
        void InvokeCompleteCallback();
    }
}
