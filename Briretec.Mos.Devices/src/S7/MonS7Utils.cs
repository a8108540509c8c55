/*
 * Static helpers shared by S7 addresses and their prototypes. GetDisplayText builds a readable
 * address from three parts: the memory area that GetS7PrototypeAddressAreaAlias derives from the
 * concrete class, the type alias from MonS7StringDataTypeMapper, and the address fields. It picks
 * a bit, array or plain form and adds the DB number for data block addresses. AddressGetHashCode
 * hashes the same fields, and GetMaxBlockSizeForPlc turns a PDU size into a byte limit.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Devices.S7.Addresses;
using System;
using System.Globalization;

namespace Briretec.Mos.Devices.S7 {
    public class MonS7Utils {
        #region Init
        public const string DB_NUMBER_PROPERTY_NAME = "DB Number";
        public const ushort DB_MIN_NUMBER = 1;

        /// <summary>
        /// Area display names; unlike the constants above these are writable static fields.
        /// </summary>
        public static string DB_AREA_DISPLAY_NAME = "DB";
        public static string MERKERS_AREA_DISPLAY_NAME = "Merkers";
        public static string INPUTS_AREA_DISPLAY_NAME = "Process Inputs";
        public static string OUTPUTS_AREA_DISPLAY_NAME = "Process Outputs";
        #endregion

        /// <summary>
        /// Unlike the prototype hash, BitIndex always goes in here, whatever the data type, and
        /// DbNumber is added only for data block addresses.
        /// </summary>
        public static int AddressGetHashCode(IMonS7DataAddress address) {
            if (address is null) {
                throw new ArgumentNullException(nameof(address));
            }

            if (address is IMonS7DataBlockAddress dbAddress) {
                return BriretecUtils.GetCustomHashCode(new object[] { address.StartAddress,
                    address.DataType, address.NumberOfElements, address.BitIndex, dbAddress.DbNumber});
            } else {
                return BriretecUtils.GetCustomHashCode(new object[] { address.StartAddress,
                    address.DataType, address.NumberOfElements, address.BitIndex});
            }
        }

        public static string GetDisplayText(IMonS7DataAddress prototype) {
            if (prototype is null) {
                throw new ArgumentNullException(nameof(prototype));
            }

            // For data block addresses the bit form is tested before the array form; outside data
            // blocks the order is reversed.
            if (prototype is IMonS7DataBlockAddress dbPrototype) {
                // The Boolean test compares runtime classes, so any DataType instance of the same
                // class as MonDataType.Boolean counts. Example: a DB address with DbNumber 1,
                // start 4 and bit 3 gives "DB1,DB", then the alias, then "4.3", since the area
                // enum is formatted by its name.
                if (prototype.DataType != null && prototype.DataType.GetType() == MonDataType.Boolean.GetType()) {
                    return string.Format(CultureInfo.InvariantCulture, @"{0}{1},DB{2}{3}.{4}",
                        GetS7PrototypeAddressAreaAlias(prototype), dbPrototype.DbNumber, MonS7StringDataTypeMapper.ThrowOrGetDataTypeAlias(prototype.DataType), prototype.StartAddress, prototype.BitIndex);
                } else if (prototype.DataType != null && (prototype.DataType.IsArray || prototype.DataType.HasVariableSize)) {
                    // Arrays or variable size: DB1,CHAR0[20]
                    return string.Format(CultureInfo.InvariantCulture, @"{0}{1},{2}{3}[{4}]",
                        GetS7PrototypeAddressAreaAlias(prototype), dbPrototype.DbNumber, MonS7StringDataTypeMapper.ThrowOrGetDataTypeAlias(prototype.DataType), prototype.StartAddress, prototype.NumberOfElements);
                } else {
                    // Non-Bit type or non array: DB1,INT0
                    return string.Format(CultureInfo.InvariantCulture, @"{0}{1},{2}{3}",
                        GetS7PrototypeAddressAreaAlias(prototype), dbPrototype.DbNumber, MonS7StringDataTypeMapper.ThrowOrGetDataTypeAlias(prototype.DataType), prototype.StartAddress);
                }
            } else {
                if (prototype.DataType != null && (prototype.DataType.IsArray || prototype.DataType.HasVariableSize)) {
                    // Arrays or variable size: M,CHAR0[20]
                    return string.Format(CultureInfo.InvariantCulture, @"{0},{1}{2}[{3}]",
                        GetS7PrototypeAddressAreaAlias(prototype), MonS7StringDataTypeMapper.ThrowOrGetDataTypeAlias(prototype.DataType), prototype.StartAddress, prototype.NumberOfElements);
                } else if (prototype.DataType != null && prototype.DataType.GetType() == MonDataType.Boolean.GetType()) {
                    // Bits: M,BOOL0.0
                    return string.Format(CultureInfo.InvariantCulture, @"{0},{1}{2}.{3}",
                        GetS7PrototypeAddressAreaAlias(prototype), MonS7StringDataTypeMapper.ThrowOrGetDataTypeAlias(prototype.DataType), prototype.StartAddress, prototype.BitIndex);
                } else {
                    // Non-Bit type or non array: M,INT0
                    return string.Format(CultureInfo.InvariantCulture, @"{0},{1}{2}",
                        GetS7PrototypeAddressAreaAlias(prototype), MonS7StringDataTypeMapper.ThrowOrGetDataTypeAlias(prototype.DataType), prototype.StartAddress);
                }
            }
        }


        /// <summary>
        /// Accepts both the prototype class and the finished address class of each area, and throws
        /// for any other IMonS7DataAddress implementation. The returned enum appears in display
        /// text by its name: DB, I, M or Q.
        /// </summary>
        public static MonS7MemoryType GetS7PrototypeAddressAreaAlias(IMonS7DataAddress prototype) {
            if (prototype is MonS7DataBlockAddressPrototype || prototype is MonS7DataBlockAddress) {
                return MonS7MemoryType.DB;
            } else if (prototype is MonS7InputAddressPrototype || prototype is MonS7InputAddress) {
                return MonS7MemoryType.I;
            } else if (prototype is MonS7MerkerAddressPrototype || prototype is MonS7MerkerAddress) {
                return MonS7MemoryType.M;
            } else if (prototype is MonS7OutputAddressPrototype || prototype is MonS7OutputAddress) {
                return MonS7MemoryType.Q;
            } else {
                throw new ArgumentException("Invalid prototype type");
            }
        }

        /// <summary>
        /// Subtracts 18 from the PDU size, so 240 gives 222, 480 gives 462 and 960 gives 942; any
        /// other enum value throws ArgumentOutOfRangeException.
        /// </summary>
        public static ushort GetMaxBlockSizeForPlc(MonS7PduSizes plc) {
            switch (plc) {
                case MonS7PduSizes.Pdu240:
                    return 240 - 18;
                case MonS7PduSizes.Pdu480:
                    return 480 - 18;
                case MonS7PduSizes.Pdu960:
                    return 960 - 18;
                default:
                    throw new ArgumentOutOfRangeException(nameof(plc), plc, null);
            }
        }
    }
}
