using System.Threading;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Process-wide counters for ids that only have to be unique while the server runs.
    /// </summary>
    public static class MonCounterHelper
    {
        private static long _taskId;

        /// <summary>
        /// The next id of a queued task; ids start at 1 and never repeat.
        /// </summary>
        public static long GetNextTaskId()
        {
            return Interlocked.Increment(ref _taskId);
        }
    }
}
