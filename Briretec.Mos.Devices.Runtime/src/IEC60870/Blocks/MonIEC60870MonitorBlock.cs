/*
 * A concrete block for IEC 60870 monitor addresses that adds nothing to its base and hands the
 * address map and key function straight through.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.Runtime.IEC60870.Connections;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Blocks
{
    public sealed class MonIEC60870MonitorBlock<TDriverBundle, TDevice>
            : MonIEC60870Block<TDriverBundle, TDevice>
        where TDriverBundle : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870DevicePrototype
    {
        /// <summary>
        /// The monitor controller passes its GetKeyByAddress here, so block keys and controller
        /// keys are built the same way.
        /// </summary>
        public MonIEC60870MonitorBlock(IDictionary<IMonIOADataAddressPrototype, MonBlockAddressInfo> addresses,
                Func<IMonIOADataAddressPrototype, MonIEC60870BlockKey> getKeyFunc)
            : base(addresses, getKeyFunc) { }
    }
}
