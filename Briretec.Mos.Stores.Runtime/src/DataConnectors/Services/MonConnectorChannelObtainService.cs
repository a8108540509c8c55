/*
 * Obtain service for connector channels, typed by the connector driver base. It cannot build
 * obtainers: CreateObtainer throws NotSupportedException for any input. The comparer it exposes is
 * the shared default address-space comparer.
 */
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using System.Collections.Generic;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonConnectorChannelObtainService<TDevice, TAddress> :
        MonObtainService<MonDbConnectorDriverBase, TDevice, IMonConnectorChannelObtainer<TAddress>, TAddress>
        where TDevice : IMonDevicePrototype
        where TAddress : IMonDataAddressPrototype
    {
        public MonConnectorChannelObtainService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        /// <summary>
        /// Ignores the update rate, address and prototype and always throws.
        /// </summary>
        protected override IMonBaseObtainer CreateObtainer(uint updateRate, TAddress address, TDevice prototype)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Returns the shared default address-space comparer instance as this service's obtainer
        /// comparer.
        /// </summary>
        protected override IComparer<IMonBaseObtainer> Comparer => MonDefaultAddressSpaceComparer.Instance;
    }
}
