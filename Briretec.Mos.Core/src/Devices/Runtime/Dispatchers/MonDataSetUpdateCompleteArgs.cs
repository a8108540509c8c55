using Briretec.Mos.Core.Annotations;

using Briretec.Mos.Core.Runtime.TaskDispatcher;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    /// <summary>
    /// Represents container for a data set following the end of updating operation.
    /// </summary>
    public class MonDataSetUpdateCompleteArgs : System.EventArgs
    {
        /// <summary>
        /// The wait-before-run task may be null when nothing has to finish before this data set is
        /// handled.
        /// </summary>
        public MonDataSetUpdateCompleteArgs(MonAddressDataSet dataSet, [CanBeNull] IMonQueuedTaskBase waitBeforeRun)
        {
            DataSet = dataSet;
            WaitBeforeRun = waitBeforeRun;
        }

        /// <summary>
        /// Gets a data set shot.
        /// </summary>
        public MonAddressDataSet DataSet { get; }

        /// <summary>
        /// Gets a task that waits this one
        /// to be finished.
        /// </summary>
        [CanBeNull]
        public IMonQueuedTaskBase WaitBeforeRun { get; }
    }
}
