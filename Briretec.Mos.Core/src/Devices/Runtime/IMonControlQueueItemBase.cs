using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public interface IMonControlQueueItemBase : IMonAwaitingItemData
    {
        /// <summary>
        /// Invokes the callback for completed operation
        /// </summary>
        /// <param name="device">The device where the operation was executed</param>
        /// <param name="operationStatus">The status of completed operation</param>
        /// <param name="actualValue">The actual value reflecting the control value</param>
        /// <param name="operationUtcTime">The UTC time when the operation was executed</param>
        /// <param name="error">An error (if any)</param>
        void InvokeCallback(IMonRuntimeDeviceBase device, MonRuntimeValueStatus operationStatus, object actualValue, DateTime operationUtcTime, [CanBeNull]Exception error);

        /// <summary>
        /// The returned signal is IDisposable, so callers must dispose it after waiting.
        /// </summary>
        IMonControlOperationSignal GetSignal();

        /// <summary>
        /// The action value - in case of writing this is the value to be written (already converted), in the case of method call -  
        /// the method arguments
        /// </summary>
        object Value { get; }
    }
}
