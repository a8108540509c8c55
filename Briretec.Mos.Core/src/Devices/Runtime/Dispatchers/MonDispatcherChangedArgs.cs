using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    /// <summary>
    /// Base type for notices that an address was added to or removed from a dispatcher.
    /// </summary>
    public abstract class MonDispatcherChangedArgs
    {
        /// <summary>
        /// Every instance gets its own flag, so raising it for one change never affects another.
        /// </summary>
        private readonly MonImmutableTrue _initializationFlag = new MonImmutableTrue();

        protected MonDispatcherChangedArgs(IMonDataAddressPrototype address)
        {
            Address = address;
        }

        /// <summary>
        /// Changed address
        /// </summary>
        public IMonDataAddressPrototype Address { get; private set; }

        /// <summary>
        /// If inspection device has occured and as a result some special addresses were added, then this flag must be set
        /// </summary>
        public MonImmutableTrue InitializationFlag { get { return _initializationFlag; } }
    }

    /// <summary>
    /// An add notice also carries the tags and update rate of the address.
    /// </summary>
    public sealed class MonDispatcherAddArgs : MonDispatcherChangedArgs
    {
        private readonly MonDispatcherAddressInfo _info;

        public MonDispatcherAddArgs(IMonDataAddressPrototype address, MonDispatcherAddressInfo info)
            : base(address)
        {
            _info = info;
        }

        public MonDispatcherAddressInfo Info { get { return _info; } }
    }

    /// <summary>
    /// A remove notice needs only the address.
    /// </summary>
    public sealed class MonDispatcherRemoveArgs : MonDispatcherChangedArgs
    {
        public MonDispatcherRemoveArgs(IMonDataAddressPrototype address)
            : base(address)
        {
        }
    }
}
