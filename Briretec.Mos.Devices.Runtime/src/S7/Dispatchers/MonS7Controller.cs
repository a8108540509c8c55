/*
 * Shared base for the S7 area controllers. It tracks the PDU size of the device and derives the
 * largest block size from it. A change seen during inspection triggers preparation again.
 */
using System;

using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;

using Briretec.Mos.Devices.Runtime.S7.Block;

namespace Briretec.Mos.Devices.Runtime.S7.Dispatchers
{
    public abstract class MonS7Controller : MonByteBlockController< 
									MonS7EthernetDriverBundle, 
									MonS7EthernetDevicePrototype, 
									MonS7DataAddressPrototype>
    {
        /// <summary>
        /// Begins at Pdu240, so MaxBlockSize is based on that size until an inspection reports
        /// another one. Being internal, it can also be changed from elsewhere in the assembly.
        /// </summary>
        internal MonS7PduSizes currentMaxPduSize = MonS7PduSizes.Pdu240;

		protected MonS7Controller( uint updateRate, IMonRuntimeBlockDevice owner ) : base( updateRate, owner ) { }

		/// <summary>
		/// Throws NotSupportedException whenever it is called.
		/// </summary>
		protected override MonRawStateBundle[] ScanValues (MonScanInfo<MonS7EthernetDriverBundle, MonS7EthernetDevicePrototype> info)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Only a change turns on Prepare. A device that keeps reporting Pdu240 never triggers it
		/// from here.
		/// </summary>
		protected override void InspectDeviceCore (MonInspectDeviceArgs<MonS7EthernetDevicePrototype> args)
		{
			var device = args.Device;

			if( this.currentMaxPduSize != device.MaxPduSize )
            {
                this.currentMaxPduSize = device.MaxPduSize;
                args.Prepare.TurnOn();
            }
		}

        /// <summary>
        /// Returns null, so no address validation delegate is supplied.
        /// </summary>
        protected override Func<MonS7DataAddressPrototype, bool> CreateAddressValidationFunction(MonDispatcherPrepareArgs<MonS7EthernetDevicePrototype> args)
        {
            return null;
        }

        /// <summary>
        /// Recomputed from currentMaxPduSize on every read rather than cached.
        /// </summary>
        public override uint MaxBlockSize
        {
            get { return MonS7Utils.GetMaxBlockSizeForPlc(this.currentMaxPduSize); }
        }
	}
}
