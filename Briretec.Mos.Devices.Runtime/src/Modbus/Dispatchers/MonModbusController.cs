/*
 * Shared base for the Modbus area controllers. Each derived class supplies its block size through
 * GetActualMaxBlockSize. Device inspection caches that size and turns on the prepare flag whenever
 * it changes, and MaxBlockSize reports the cached value.
 */
using System;

using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;

namespace Briretec.Mos.Devices.Runtime.Modbus.Dispatchers
{
    public abstract class MonModbusController
                        <TDriverBundle, TDriver> : MonByteBlockController
                                                    <TDriverBundle, TDriver, MonModbusDataAddressPrototype>
                                                                    where TDriverBundle : IMonModbusDriverBundle
                                                                    where TDriver : IMonModbusDevicePrototype
    {
        protected MonModbusController( uint updateRate, IMonRuntimeBlockDevice owner ) : base( updateRate, owner ) { }

        /// <summary>
        /// Throws NotSupportedException on every call.
        /// </summary>
        protected override MonRawStateBundle[] ScanValues (MonScanInfo<TDriverBundle, TDriver> info)
        {
            throw new NotSupportedException();
        }

        protected abstract uint GetActualMaxBlockSize (IMonModbusDevicePrototype devicePrototype);

        /// <summary>
        /// Starts at 0, so MaxBlockSize reports 0 until an inspection reads a size from the device.
        /// </summary>
        uint _maxBlockSize;
        
        /// <summary>
        /// Sealed, so derived controllers only supply the size. Example: cached 0 and device
        /// reports 125, so the cache becomes 125 and Prepare is turned on. A later report of 125
        /// changes nothing, while a report of 0 at the start never triggers preparation.
        /// </summary>
        protected sealed override void InspectDeviceCore(MonInspectDeviceArgs<TDriver> args)
        {
            var newMaxBlockSize = this.GetActualMaxBlockSize(args.Device);

            if (this._maxBlockSize != newMaxBlockSize)
            {
                this._maxBlockSize = newMaxBlockSize;
                args.Prepare.TurnOn();
            }
        }

        /// <summary>
        /// Returns null for every prepare request, so no validation delegate is supplied.
        /// </summary>
        protected override Func<MonModbusDataAddressPrototype, bool> CreateAddressValidationFunction
                                                                    (MonDispatcherPrepareArgs<TDriver> args)
        {
            return null;
        }

        public sealed override uint MaxBlockSize { get { return this._maxBlockSize; } }
    }
}
