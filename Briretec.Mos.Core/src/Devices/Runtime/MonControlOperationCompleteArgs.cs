/*
 * Immutable result of a control operation, handed to completion callbacks: the device, the status,
 * the value, the operation time and an optional error. Only the device is checked for null; value
 * and error may be null.
 */
using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonControlOperationCompleteArgs
    {
        public MonControlOperationCompleteArgs(
            [Briretec.Mos.Core.Annotations.NotNull] IMonRuntimeDeviceBase device, MonRuntimeValueStatus operationStatus,
            object value, DateTime operationTimeUtc, Exception error = null)
        {
            Device = device ?? throw new ArgumentNullException(nameof(device));
            OperationStatus = operationStatus;
            OperationTimeUtc = operationTimeUtc;
            Value = value;
            Error = error;
        }

        public IMonRuntimeDeviceBase Device { get; }

        public MonRuntimeValueStatus OperationStatus { get; }

        public DateTime OperationTimeUtc { get; }

        public object Value { get; }

        public Exception Error { get; }
    }
}
