/*
 * Serves one S7 data block, fixed by the number passed to the constructor. It claims only
 * data-block addresses with that same number and builds blocks tagged with it.
 */
using System.Collections.Generic;

using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Blocks;

using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;

using Briretec.Mos.Devices.Runtime.S7.Block;

namespace Briretec.Mos.Devices.Runtime.S7.Dispatchers
{
    public class MonS7DataBlocksController : MonS7Controller
    {
        public MonS7DataBlocksController (uint updateRate, ushort dbNumber, IMonRuntimeBlockDevice owner) : base (updateRate, owner)
        {
            this.DbNumber = dbNumber;
        }

        protected override void CheckIsTokenCore (MonS7DataAddressPrototype address, MonImmutableTrue signal)
        {
            // Both the type and the number must match. Example: with DbNumber 5, an address for DB
            // 5 is claimed and one for DB 6 is not.
            signal.TurnOnIf (() => address is MonS7DataBlockAddressPrototype a && a.DbNumber == this.DbNumber);
        }

        public ushort DbNumber { get; }

        protected override MonByteBlock<MonS7EthernetDriverBundle, MonS7EthernetDevicePrototype, MonS7DataAddressPrototype> CreateBlock (uint stratAddress, uint endAddress, IDictionary<MonS7DataAddressPrototype, MonBlockAddressInfo> addresses, bool isArrayByteBlock = false)
        {
            // stratAddress and endAddress are unused; the block receives DbNumber, the address map
            // and the array flag.
            return new MonS7DbBlock (DbNumber, addresses, isArrayByteBlock);
        }
    }
}
