/*
 * Pairs a data address and an optional value with a completion callback. The constructor rejects a
 * null address or callback. DoCallback later wraps the outcome and the stored address in
 * MonDeviceReadWriteCompleteArgs and hands it to that callback.
 */
using System;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonDeviceReadWriteQueueItem
    {
        private readonly MonDeviceReadWriteCompleteCallback _callback;

        internal MonDeviceReadWriteQueueItem([NotNull] IMonDataAddressPrototype dataAddress, object value, 
            [NotNull] MonDeviceReadWriteCompleteCallback callback)
        {
            // Static object.Equals returns true here only when dataAddress is a null reference, so
            // no overloaded == on the address type is consulted.
            if (Equals(dataAddress, null))
                throw new ArgumentNullException(nameof(dataAddress));

            DataAddress = dataAddress;
            Value = value;
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
        }

        public void DoCallback(IMonRuntimeDeviceBase device, MonRuntimeValueStatus status, object value,
            DateTime utcTime, [CanBeNull]Exception error)
        {
            _callback?.Invoke(new MonDeviceReadWriteCompleteArgs(device, DataAddress, status, value, utcTime, error));
        }

        public IMonDataAddressPrototype DataAddress { get; private set; }
        public object Value { get; private set; }
    }
}
