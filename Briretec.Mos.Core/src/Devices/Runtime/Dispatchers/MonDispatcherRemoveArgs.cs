/*
 * Arguments for removing one tag's address from a block. If the address is absent, RemoveAddress
 * turns on InitializationFlag instead of calling the interceptors.
 */
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    public sealed class MonDispatcherRemoveArgs<TDevice, TAddress> : MonDispatcherChangedArgs<TDevice, TAddress> where TDevice : IMonDevicePrototype where TAddress : IMonDataAddressPrototype
    {
        public MonDispatcherRemoveArgs(TDevice device, TAddress address, IMonSomeTag tag, MonDispatcherAddressInfo info, bool lastTag) : base(device, address, tag, info)
        {
            LastTag = lastTag;
        }

        public bool LastTag { get; }
    }
}
