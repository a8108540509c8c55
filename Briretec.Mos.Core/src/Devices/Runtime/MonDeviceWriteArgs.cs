/*
 * Carries one write request to a driver. The cancellation token, driver bundle, device, address
 * and value are fixed at construction. Status, UtcTime and Error have public setters, so the code
 * performing the write can record its outcome on the same object the request arrived in.
 */
using System.Threading;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public sealed class MonDeviceWriteArgs<TDriverBundle, TDevice, TAddress>
        where TDriverBundle : IMonDriverBundle<MonScanBufferItem>
        where TDevice : IMonDevicePrototype
        where TAddress : IMonDataAddressPrototype
    {
        public MonDeviceWriteArgs(CancellationToken cancellationToken, TDriverBundle bundle, TDevice device, TAddress dataAddress, object value)
        {
            CancellationToken = cancellationToken;
            Bundle = bundle;
            Device = device;
            DataAddress = dataAddress;
            Value = value;
        }

        public CancellationToken CancellationToken { get; private set; }
        public TDriverBundle Bundle { get; private set; }
        public TDevice Device { get; private set; }
        public TAddress DataAddress { get; private set; }
        public object Value { get; private set; }

        /// <summary>
        /// Until something sets them, UtcTime holds default(DateTime) and Error holds null.
        /// </summary>
        public MonRuntimeValueStatus Status { get; set; }
        public System.DateTime UtcTime { get; set; }
        public System.Exception Error { get; set; }
    }
}
