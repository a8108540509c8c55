/*
 * A separate exception type for an ASDU queue overflow; it adds nothing to MonCommandException and
 * passes the message, value status and optional inner exception straight through.
 */
using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    public class MonASDUQueueOverflowException : MonCommandException
    {
        public MonASDUQueueOverflowException(string message, MonValueStatus operationStatus) : base(message, operationStatus)
        { }

        public MonASDUQueueOverflowException(string message, MonValueStatus operationStatus, Exception innerException) : base(message, operationStatus, innerException)
        { }
    }
}
