
/*
 * Read-only dispatcher tuning: task limits, batch sizes and queue sizes for expensive and cheap
 * work, a timer batch size, an initial interval and a revise flag.
 */
namespace Briretec.Mos.Core.DataModel
{
    public interface IMonDispatcherSettings
    {
        int ExpensiveTaskLimit { get; }

        int ExpensiveBatchSize { get; }

        int ExpensiveQueueSize { get; }

        int CheapTaskLimit { get; }

        int CheapBatchSize { get; }

        int CheapQueueSize { get; }

        int TimerBatchSize { get; }

        uint DispatcherInitInterval { get; }

        bool RevisePerfSettings { get; }
    }
}
