/*
 * Serves the holding-register area of a Modbus device. It reads the holding-register block size
 * from the device prototype and claims only holding-register addresses. It also builds
 * holding-register blocks from the grouped addresses. The MonModbusController base calls these
 * overrides, caches the size and asks for preparation when it changes.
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
    public class MonHoldingRegistersController
                        <TDriverBundle, TDevice> : MonModbusController
                        <TDriverBundle, TDevice>
                        where TDriverBundle : IMonModbusDriverBundle
                        where TDevice : IMonModbusDevicePrototype
    {
        public MonHoldingRegistersController( uint updateRate, IMonRuntimeBlockDevice owner ) : base( updateRate, owner ) { }
        
        /// <summary>
        /// Called on every device inspection. The base compares the result with its cached size, so
        /// a different value here causes the controller to be prepared again.
        /// </summary>
        protected override uint GetActualMaxBlockSize (IMonModbusDevicePrototype devicePrototype)
        {
            return devicePrototype.HoldingRegistersBlockSize;
        }

        /// <summary>
        /// stratAddress and endAddress are not passed on; the block gets only the address map and
        /// the array flag. Unlike the other Modbus controllers, isArrayByteBlock has no default
        /// here, so callers must always supply it.
        /// </summary>
        protected override MonByteBlock<TDriverBundle, TDevice, MonModbusDataAddressPrototype> CreateBlock (
                                                                                                    uint stratAddress, 
                                                                                                    uint endAddress, 
                                                                                                    IDictionary<
                                                                                                    MonModbusDataAddressPrototype, 
                                                                                                    MonBlockAddressInfo
                                                                                                    > addresses,
                                                                                                    bool isArrayByteBlock)
        {
            return new MonHoldingRegistersBlock<TDriverBundle, TDevice>(addresses, isArrayByteBlock);
        }

        /// <summary>
        /// The signal is turned on only for MonHoldingRegisterPrototype instances and stays off for
        /// every other address kind.
        /// </summary>
        protected override void CheckIsTokenCore (MonModbusDataAddressPrototype address, MonImmutableTrue signal)
        {
            signal.TurnOnIf (() => address is MonHoldingRegisterPrototype);
        }
    }
}
