/*
 * Serves the internal-register area of a Modbus device. It takes the internal-register block size
 * from the device prototype, accepts only internal-register addresses and creates
 * internal-register blocks for the grouped addresses. The MonModbusController base invokes these
 * members, keeps the cached size and requests preparation when it changes.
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
    public class MonInternalRegistersController
                        <TDriverBundle, TDriver> : MonModbusController
                        <TDriverBundle, TDriver>
                        where TDriverBundle : IMonModbusDriverBundle
                        where TDriver : IMonModbusDevicePrototype
    {
        public MonInternalRegistersController( uint updateRate, IMonRuntimeBlockDevice owner ) : base( updateRate, owner ) { }

        /// <summary>
        /// Read whenever the base inspects the device. A value that differs from the cached one
        /// makes the base turn on the prepare flag.
        /// </summary>
        protected override uint GetActualMaxBlockSize(IMonModbusDevicePrototype devicePrototype)
        {
            return devicePrototype.InternalRegistersBlockSize;
        }

        /// <summary>
        /// stratAddress and endAddress are not forwarded; the block is built from the address map
        /// and the array flag alone, and the flag defaults to false.
        /// </summary>
        protected override MonByteBlock<TDriverBundle, TDriver, MonModbusDataAddressPrototype> CreateBlock (
                                                                                                    uint stratAddress, 
                                                                                                    uint endAddress, 
                                                                                                    IDictionary<
                                                                                                        MonModbusDataAddressPrototype, 
                                                                                                        MonBlockAddressInfo
                                                                                                    > addresses, 
                                                                                                    bool isArrayByteBlock = false)
        {
            return new MonInternalRegistersBlock<TDriverBundle, TDriver>(addresses, isArrayByteBlock);
        }

        /// <summary>
        /// The signal is turned on only for MonInternalRegisterPrototype addresses, so this
        /// controller never claims coils or holding registers.
        /// </summary>
        protected override void CheckIsTokenCore (MonModbusDataAddressPrototype address, MonImmutableTrue signal)
        {
            signal.TurnOnIf (() => address is MonInternalRegisterPrototype);
        }
    }
}
