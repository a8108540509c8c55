using System;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// Thrown when one write block fails; the write service gives Status to the values of that
    /// block and goes on with the next block of the job.
    /// </summary>
    public class MonWriteBlockFailedException : Exception
    {
        public MonWriteBlockFailedException(string message, Exception innerException, MonRuntimeValueStatus status)
            : base(message, innerException)
        {
            Status = status;
        }

        public MonRuntimeValueStatus Status { get; }
    }
}
