/*
 * Defines the abstract base for Modbus data addresses on top of the byte-block data address, typed
 * with the Modbus prototype. Constants fix the address ranges per area, the per-type address
 * limits, bit counts and block sizes. The start address, element count and data type overrides
 * keep their values in the base class and add caller access, update permission and Modbus-specific
 * validation. Sorting compares start-address prefixes first, then defers to the base comparison.
 * An end-of-block flag is the one piece of state this class adds.
 */
using System;
using Briretec.Mos.Core;

#region

using System.ComponentModel;
using Briretec.Mos.Core.Infrastructure;
using Newtonsoft.Json;

using Briretec.Mos.Devices.Modbus.Validation;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;

#endregion

namespace Briretec.Mos.Devices.Modbus.Addresses
{
    public abstract class MonModbusDataAddress : MonByteBlockDataAddress<MonModbusDataAddressPrototype>, IMonCommonModbusAddress
    {
        public const bool DEFAULT_END_OF_BLOCK = false;

        #region Fields

        /// <summary>
        /// The aspect attribute links this field to EndOfBlock, whose getter and setter read and
        /// write it directly.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(EndOfBlock) })]
        private bool _endOfBlock;

        /// <summary>
        /// Each start range spans 65535 above its minimum, e.g. input coils run from 100000 to
        /// 165535 and holding registers from 400000 to 465535.
        /// </summary>
        public const uint MIN_START_OUTPUT_COILS = 0;
        public const uint MIN_START_INPUT_COILS = 100000;
        public const uint MIN_START_INTERNAL_REGISTERS = 300000;
        public const uint MIN_START_HOLDING_REGISTERS = 400000;

        public const ushort MAX_MODBUS_ADDRESS = 65535;
        public const ushort MIN_MODBUS_ADDRESS = 0;
        public const string MODBUS_DATA_ADDRESS_FORMAT = "00000";
        public const ushort MODBUS_DATA_ADDRESS_HOLDINGS_PREFFIX = 4;
        public const ushort MODBUS_DATA_ADDRESS_INTERNALS_PREFFIX = 3;
        public const ushort MODBUS_DATA_ADDRESS_INPUTS_PREFFIX = 1;
        public const ushort MODBUS_DATA_ADDRESS_OUTPUTS_PREFFIX = 0;

        public const uint MAX_START_OUTPUT_COILS = 65535;
        public const uint MAX_START_INPUT_COILS = 165535;
        public const uint MAX_START_INTERNAL_REGISTERS = 365535;
        public const uint MAX_START_HOLDING_REGISTERS = 465535;
        public const uint MAX_BYTE_ADDRESS = 65535; // 8-bit unsigned integer, one Modbus location
        public const uint MAX_COILS_ADDRESS = 65535;
        public const uint MAX_SHORT_ADDRESS = 65535; // 16-bit signed integer, one Modbus location
        public const uint MAX_WORD_ADDRESS = 65535; // 16-bit unsigned integer, one Modbus location
        /// <summary>
        /// 65535 minus 2 gives 65533 as the last start address for a float.
        /// </summary>
        public const uint MAX_FLOAT_ADDRESS = MAX_WORD_ADDRESS - 2; // 32-bit floating point number, two Modbus locations, IEEE 754 format

        public const uint BITS_IN_BYTES = 8;
        public const uint MAX_BITS_NUMBER_IN_WORD = 15;
        public const uint MAX_BITS_NUMBER_IN_DWORD = 31;

        public const uint MAX_BLOCK_SIZE = 120;
        /// <summary>
        /// 120 blocks times 16 gives 1920 coils as the largest coil block.
        /// </summary>
        public const uint MAX_BLOCK_COILS_SIZE = MAX_BLOCK_SIZE * 16;

        #endregion

        protected MonModbusDataAddress([NotNull] IMonContext context, MonDataType dataType, MonInstanceOptions options) : base(context, dataType, options)
        {
        }

        [JsonConstructor]
        protected MonModbusDataAddress(MonObjectStamp stamp, MonDataType dataType) : base(stamp, dataType)
        {
        }

        /// <summary>
        /// Any change notification from child items ends in NotSupportedException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sorts by start-address prefix first; the base comparison decides when the prefixes are
        /// equal or when the other address is not a Modbus address.
        /// </summary>
        public override int CompareTo(IMonDataAddressBase other)
        {
            if (other is MonModbusDataAddress otherModbusAddress)
            {
                var addressPreffix = MonModbusUtils.GetStartAddressPreffix(otherModbusAddress);
                var thisAddressPreffix = MonModbusUtils.GetStartAddressPreffix(this);
                // The comparison runs this prefix against the other's, so a negative result puts
                // this address first.
                var addressPreffixCompare = thisAddressPreffix.CompareTo(addressPreffix);

                if (addressPreffixCompare != 0)
                {
                    return addressPreffixCompare;
                }
            }

            return base.CompareTo(other);
        }

        public override MonDataAddressSortOrder SortOrder => MonDataAddressSortOrder.ByStartAddress;

        #region Implementation of protocol-specific properties

        /// <summary>
        /// The value stays in the base property; this override adds caller access, update
        /// permission, the short JSON name "SA" and Modbus start-address validation.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Start address")]
        [JsonProperty("SA")]
        [MonModbusStartAddressValidation]
        public override uint StartAddress { get => base.StartAddress; set => base.StartAddress = value; }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Number of elements")]
        [MonModbusNumberOfElementsValidation]
        public override uint NumberOfElements { get => base.NumberOfElements; set => base.NumberOfElements = value; }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonModbusDataTypeValidation]
        public override MonDataType DataType { get => base.DataType; set => base.DataType = value; }

        /// <summary>
        /// Modbus addresses report that they do not support history reads.
        /// </summary>
        public override bool SupportedHistoryRead => false;

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("End of block")]
        public bool EndOfBlock { get { return _endOfBlock; } set { _endOfBlock = value; } }

        #endregion
    } // CLASS END
} // NAMESPACE END
