/*
 * Exception for a failed command that carries the value status of the operation. The two-argument
 * constructor passes a null inner exception.
 */
using System;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonCommandException : Exception
    {
        public MonCommandException(string message, MonValueStatus operationStatus)
            : this(message, operationStatus, null)
        {
        }

        public MonCommandException(string message, MonValueStatus operationStatus, Exception innerException)
            : base(message, innerException)
        {
            OperationStatus = operationStatus;
        }

        public MonValueStatus OperationStatus { get; }
    }
}
