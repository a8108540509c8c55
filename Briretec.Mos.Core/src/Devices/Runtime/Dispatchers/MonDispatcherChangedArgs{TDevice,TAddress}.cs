/*
 * Shared base for add and remove arguments, holding the device, address, tag and dispatcher info
 * of one change.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    public abstract class MonDispatcherChangedArgs<TDevice, TAddress> where TDevice: IMonDevicePrototype where TAddress: IMonDataAddressPrototype
    {
        protected MonDispatcherChangedArgs(TDevice device, TAddress address, IMonSomeTag tag, MonDispatcherAddressInfo info)
        {
            Device = device;
            Tag = tag;
            Address = address;
            Info = info;
        }

        public TDevice Device { get; }

        public IMonSomeTag Tag { get; }

        public TAddress Address { get; }

        public MonDispatcherAddressInfo Info { get; }

        /// <summary>
        /// Each args instance gets its own flag. MonAddressBlock.RemoveAddress turns it on when the
        /// address is not in the block, so the caller can check it after the call returns.
        /// </summary>
        private readonly MonImmutableTrue _initializationFlag = new MonImmutableTrue();
        public MonImmutableTrue InitializationFlag => _initializationFlag;
    }
}
