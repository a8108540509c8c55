/*
 * Abstract monitoring block for IEC 60870 data addresses, built on the capacity address block base
 * with a key of IOA and ASDU type for each address. Its direct read produces nothing. A key counts
 * as hit when the key function maps any of the block's addresses to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Blocks
{
    public abstract class MonIEC60870Block<TDriverBundle, TDevice> :
        MonCapacityAddressBlock<TDriverBundle, IMonIOADataAddressPrototype, TDevice, MonIEC60870BlockKey>
        where TDriverBundle : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870DevicePrototype
    {
        /// <summary>
        /// The fixed value 1 is passed to the base together with the address map and key function.
        /// </summary>
        protected MonIEC60870Block(
            IDictionary<IMonIOADataAddressPrototype, MonBlockAddressInfo> addresses,
            Func<IMonIOADataAddressPrototype, MonIEC60870BlockKey> getKeyFunc) :
            base(addresses, 1, getKeyFunc)
        {
        }

        public override IEnumerable<MonRawStateBundle> UnderlyingReadCore(
            MonBlockUnderlyingReadArgs<TDevice, TDriverBundle> args)
        {
            // Returns an empty array, so a read through this block yields no raw state bundles.
            return new MonRawStateBundle[0];
        }

        /// <summary>
        /// Maps each address through GetKeyFunc and compares with the overloaded ==, which matches
        /// on IOA and ASDU type; an empty address map gives false.
        /// </summary>
        protected override bool IsKeyHit(MonIEC60870BlockKey key)
        {
            // ReSharper disable once PossibleNullReferenceException
            return Addresses.Any(x => GetKeyFunc(x.Key) == key);
        }
    }
}
