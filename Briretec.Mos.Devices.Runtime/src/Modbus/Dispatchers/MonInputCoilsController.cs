/*
 * Serves the input-coil area of a Modbus device. It reports the input-coil block size from the
 * device prototype, claims only input-coil addresses and builds input-coil blocks from the grouped
 * addresses. The MonModbusController base calls these overrides, caches the size and triggers
 * preparation when it changes.
 */
using System.Collections.Generic;

using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Blocks;

using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;

using Briretec.Mos.Devices.Runtime.Modbus.Blocks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Dispatchers
{
    public class MonInputCoilsController
                        <TDriverBundle, TDevice> : MonModbusController
                        <TDriverBundle, TDevice>
                        where TDriverBundle : IMonModbusDriverBundle
                        where TDevice : IMonModbusDevicePrototype
    {
        public MonInputCoilsController( uint updateRate, IMonRuntimeBlockDevice owner ) : base( updateRate, owner ) { }

        /// <summary>
        /// Called on each device inspection. If this value differs from the size cached in the
        /// base, the controller is marked for preparation again.
        /// </summary>
        protected override uint GetActualMaxBlockSize (IMonModbusDevicePrototype devicePrototype)
        {
            return devicePrototype.InputCoilsBlockSize;
        }

        /// <summary>
        /// The start and end addresses are ignored; only the address map and the array flag reach
        /// the new block. isArrayByteBlock defaults to false when the caller leaves it out.
        /// </summary>
        protected override MonByteBlock<TDriverBundle, TDevice, MonModbusDataAddressPrototype> CreateBlock (
                                                                                                    uint stratAddress, 
                                                                                                    uint endAddress, 
                                                                                                    IDictionary<
                                                                                                        MonModbusDataAddressPrototype, 
                                                                                                        MonBlockAddressInfo
                                                                                                    > addresses, 
                                                                                                    bool isArrayByteBlock = false)
        {
            return new MonInputCoilsBlock<TDriverBundle, TDevice>(addresses, isArrayByteBlock);
        }

        /// <summary>
        /// The signal is turned on only when the address is a MonInputCoilsPrototype; any other
        /// address kind leaves it off.
        /// </summary>
        protected override void CheckIsTokenCore (MonModbusDataAddressPrototype address, MonImmutableTrue signal)
        {
            signal.TurnOnIf (() => address is MonInputCoilsPrototype);
        }
    }
}
