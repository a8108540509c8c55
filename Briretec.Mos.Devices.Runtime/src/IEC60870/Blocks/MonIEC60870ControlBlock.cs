/*
 * Sealed IEC 60870 block for control addresses that adds no behavior of its own: the constructor
 * only forwards the address map and key function, so reading and key matching come unchanged from
 * the abstract base.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Blocks
{
    public sealed class MonIEC60870ControlBlock<TDriverBundle, TDevice> :
        MonIEC60870Block<TDriverBundle, TDevice>
        where TDriverBundle : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870DevicePrototype
    {
        public MonIEC60870ControlBlock(
            IDictionary<IMonIOADataAddressPrototype, MonBlockAddressInfo> addresses,
            Func<IMonIOADataAddressPrototype, MonIEC60870BlockKey> getKeyFunc) :
            base(addresses, getKeyFunc)
        {
        }
    }
}
