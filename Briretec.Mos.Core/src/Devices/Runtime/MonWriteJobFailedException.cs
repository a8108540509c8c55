using System;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// Thrown while writing a block when the whole job cannot go on; the write service fails the
    /// remaining blocks of the job with Status.
    /// </summary>
    public class MonWriteJobFailedException : Exception
    {
        public MonWriteJobFailedException(string message, MonRuntimeValueStatus status)
            : base(message)
        {
            Status = status;
        }

        public MonWriteJobFailedException(string message, Exception innerException, MonRuntimeValueStatus status)
            : base(message, innerException)
        {
            Status = status;
        }

        public MonRuntimeValueStatus Status { get; }
    }
}
