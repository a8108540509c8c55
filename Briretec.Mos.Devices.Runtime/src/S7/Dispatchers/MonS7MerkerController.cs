/*
 * Serves the S7 merker area. It claims only merker addresses and builds merker blocks, while
 * MonS7Controller supplies PDU tracking and the block size.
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
    public class MonS7MerkerController : MonS7Controller
    {
        public MonS7MerkerController (uint updateRate, IMonRuntimeBlockDevice owner) : base (updateRate, owner)
        {
        }

        protected override void CheckIsTokenCore (MonS7DataAddressPrototype address, MonImmutableTrue signal)
        {
            // Turned on only for MonS7MerkerAddressPrototype addresses; every other kind leaves
            // the signal off.
            signal.TurnOnIf (() => address is MonS7MerkerAddressPrototype);
        }

        protected override MonByteBlock<MonS7EthernetDriverBundle, MonS7EthernetDevicePrototype, MonS7DataAddressPrototype> CreateBlock (uint stratAddress, uint endAddress, IDictionary<MonS7DataAddressPrototype, MonBlockAddressInfo> addresses, bool isArrayByteBlock = false)
        {
            // stratAddress and endAddress are ignored; the block is built from the address map and
            // array flag.
            return new MonS7MerkerBlock (addresses, isArrayByteBlock);
        }
    }
}
