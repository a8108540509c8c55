namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// A cause of cancellation of device jobs
    /// </summary>
    public enum MonCauseOfCancellation
    {
        /// <summary>
        /// Members carry implicit values by position, so inserting or reordering them shifts every
        /// later value.
        /// </summary>
        FromRunToDead,
        FromStopToDead,
        Stop,
        RunOrRerun,

        /// <summary>
        /// The loop of a live device is cancelled to run again: the same cause as RunOrRerun.
        /// </summary>
        FromDeadToRun = RunOrRerun
    }
}
