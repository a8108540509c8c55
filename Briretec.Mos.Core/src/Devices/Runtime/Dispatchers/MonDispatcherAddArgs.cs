/*
 * Arguments for adding one tag's address to a block. MonAddressBlock.AddAddress passes them to its
 * before-add and after-add interceptors.
 */
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    public sealed class MonDispatcherAddArgs<TDevice, TAddress> : MonDispatcherChangedArgs<TDevice, TAddress> where TDevice : IMonDevicePrototype where TAddress : IMonDataAddressPrototype
    {
        public MonDispatcherAddArgs(TDevice device, TAddress address, IMonSomeTag tag, MonDispatcherAddressInfo info, bool firstTag) : base(device, address, tag, info)
        {
            FirstTag = firstTag;
        }

        /// <summary>
        /// Stored as given by the creator; the block's AddAddress itself does not read it.
        /// </summary>
        public bool FirstTag { get; }
    }
}
