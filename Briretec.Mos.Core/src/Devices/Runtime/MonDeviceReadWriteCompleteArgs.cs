using System;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// Result of one device read or write, passed to the completion callback.
    /// </summary>
    public class MonDeviceReadWriteCompleteArgs : EventArgs
    {
        public MonDeviceReadWriteCompleteArgs([NotNull]IMonRuntimeDeviceBase sender, IMonDataAddressPrototype dataAddress,
            MonRuntimeValueStatus status, [CanBeNull]object value, DateTime utcTime, Exception error = null)
        {
            // Only the sender is checked for null. The address, value and error may be null.
            Device = sender ?? throw new ArgumentNullException(nameof(sender));
            Status = status;
            Value = value;
            UtcTime = utcTime;
            // This is the address of the queued request, not one derived from the value.
            DataAddress = dataAddress;
            Error = error;
        }

        /// <summary>
        /// Gets the sender device
        /// </summary>
        public IMonRuntimeDeviceBase Device { get; private set; }

        /// <summary>
        /// Gets the address which was read
        /// </summary>
        public IMonDataAddressPrototype DataAddress { get; private set; }

        /// <summary>
        /// Gets the read status
        /// </summary>
        public MonRuntimeValueStatus Status { get; }

        /// <summary>
        /// Gets the value which was read
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// Gets the read time
        /// </summary>
        public DateTime UtcTime { get; }

        /// <summary>
        /// Gets the exception information on Bad status
        /// </summary>
        public Exception Error { get; }
    }
}
