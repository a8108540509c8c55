/*
 * An exception that keeps a message and an inner exception, and also records a runtime value
 * status and a UTC time, both set only by its constructor.
 */
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime.Exceptions
{
    public class MonInterrogatorLevelException : System.Exception
    {
        public MonInterrogatorLevelException(string message, System.Exception innerException, MonRuntimeValueStatus status, System.DateTime utcTime) : base(message, innerException)
        {
            Status = status;
            UtcTime = utcTime;
        }

        public MonRuntimeValueStatus Status { get; private set; }

        public System.DateTime UtcTime { get; private set; }
    }
}
