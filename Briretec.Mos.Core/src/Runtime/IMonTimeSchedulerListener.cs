/*
 * Receives TimeElapsed calls and exposes a RaiseAsync flag.
 */
namespace Briretec.Mos.Core.Runtime
{
    public interface IMonTimeSchedulerListener
    {
        void TimeElapsed(MonTimeSchedulerElapsedArgs args);
        bool RaiseAsync { get; }
    }
}
