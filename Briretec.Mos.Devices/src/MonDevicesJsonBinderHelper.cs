/*
 * Builds one static lookup table that pairs short string names with concrete device, sub-device
 * and address types for the Modbus, S7, SNMP request, IEC 104 and OPC UA client families. Every
 * family is registered as four entries under one naming scheme: the base name maps to the element
 * type, base name plus "[]" to its array type, base name plus "Prot" to its prototype type, and
 * base name plus "Prot[]" to the prototype array type. The string constants only supply the keys.
 * The static constructor fills TypeMapping with them the first time the class is used.
 */
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Modbus.SubDevices;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Addresses;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;
using System;
namespace Briretec.Mos.Devices
{
    /// <summary>
    /// Reading one of the public const names from other code does not run the static constructor,
    /// because C# copies const values into the calling code. Only touching TypeMapping, or another
    /// static non-const member, guarantees the table has been filled.
    /// </summary>
    public static class MonDevicesJsonBinderHelper {

        /// <summary>
        /// The single shared table. Across all the Add calls below, each key appears once and each
        /// type appears once, so a name stands for one type and a type for one name. The readonly
        /// modifier only stops the field from being pointed at another dictionary. It does not stop
        /// further Add calls on the existing one after the static constructor has run.
        /// </summary>
        public static readonly MonTwoWayDictionary<string, Type> TypeMapping = new MonTwoWayDictionary<string, Type>();

        /// <summary>
        /// Appended to a base name to form a prototype key, e.g. "iec104" + "Prot" gives
        /// "iec104Prot". The Modbus, S7 and SNMP prototype names are spelled out as their own
        /// constants ending in the same text. Changing this value would therefore change only the
        /// IEC 104 and OPC UA prototype keys and split the shared scheme.
        /// </summary>
        public const string PROTOTYPE_POSTFIX = "Prot";

        /// <summary>
        /// Appended last to form array keys, after the prototype postfix when both apply: "iec104"
        /// + "Prot" + "[]" gives "iec104Prot[]". The S7, SNMP, IEC 104 and OPC UA array keys are
        /// built with it. The Modbus array keys are literal constants, so a change here would leave
        /// Modbus on the old suffix.
        /// </summary>
        public const string ARRAY_POSTFIX = "[]";

        /// <summary>
        /// The Modbus names are private and written out in full for all four variants. Each group
        /// still follows base, base + "[]", base + "Prot", base + "Prot[]", the same strings the
        /// postfix constants would produce. These keys are mixed case, unlike the lowercase IEC 104
        /// and OPC UA bases further down.
        /// </summary>
        private const string INTERNAL_REGISTER_TYPE_SHORT_NAME = "IntrReg";
        private const string INTERNAL_REGISTER_ARRAY_TYPE_SHORT_NAME = "IntrReg[]";
        private const string INTERNAL_REGISTER_PROTOTYPE_TYPE_SHORT_NAME = "IntrRegProt";
        private const string INTERNAL_REGISTER_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "IntrRegProt[]";

        private const string HOLDING_REGISTER_TYPE_SHORT_NAME = "HoldReg";
        private const string HOLDING_REGISTER_ARRAY_TYPE_SHORT_NAME = "HoldReg[]";
        private const string HOLDING_REGISTER_PROTOTYPE_TYPE_SHORT_NAME = "HoldRegProt";
        private const string HOLDING_REGISTER_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "HoldRegProt[]";

        private const string INPUT_COIL_TYPE_SHORT_NAME = "InputCoil";
        private const string INPUT_COIL_ARRAY_TYPE_SHORT_NAME = "InputCoil[]";
        private const string INPUT_COIL_PROTOTYPE_TYPE_SHORT_NAME = "InputCoilProt";
        private const string INPUT_COIL_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "InputCoilProt[]";

        private const string OUTPUT_COIL_TYPE_SHORT_NAME = "OutCoil";
        private const string OUTPUT_COIL_ARRAY_TYPE_SHORT_NAME = "OutCoil[]";
        private const string OUTPUT_COIL_PROTOTYPE_TYPE_SHORT_NAME = "OutCoilProt";
        private const string OUTPUT_COIL_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "OutCoilProt[]";

        /// <summary>
        /// Device-level Modbus names. The TCP, serial and sub-device types use the same
        /// four-variant pattern as the register and coil address types above.
        /// </summary>
        private const string MODBUS_TCP_TYPE_SHORT_NAME = "ModTcp";
        private const string MODBUS_TCP_ARRAY_TYPE_SHORT_NAME = "ModTcp[]";
        private const string MODBUS_TCP_PROTOTYPE_TYPE_SHORT_NAME = "ModTcpProt";
        private const string MODBUS_TCP_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "ModTcpProt[]";

        private const string MODBUS_SERIAL_TYPE_SHORT_NAME = "ModSer";
        private const string MODBUS_SERIAL_ARRAY_TYPE_SHORT_NAME = "ModSer[]";
        private const string MODBUS_SERIAL_PROTOTYPE_TYPE_SHORT_NAME = "ModSerProt";
        private const string MODBUS_SERIAL_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "ModSerProt[]";

        private const string MODBUS_SUB_TYPE_SHORT_NAME = "ModSub";
        private const string MODBUS_SUB_ARRAY_TYPE_SHORT_NAME = "ModSub[]";
        private const string MODBUS_SUB_PROTOTYPE_TYPE_SHORT_NAME = "ModSubProt";
        private const string MODBUS_SUB_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "ModSubProt[]";

        /// <summary>
        /// S7 keeps only the base and prototype names as constants. The static constructor derives
        /// the array keys by appending ARRAY_POSTFIX, so "S7Eth[]" and "S7EthProt[]" are in the
        /// table although no constant holds them.
        /// </summary>
        private const string S7_ETH_TYPE_SHORT_NAME = "S7Eth";

        private const string S7_ETH_PROTOTYPE_TYPE_SHORT_NAME = "S7EthProt";

        /// <summary>
        /// The data block, merker, input and output address names pair a base with a "Prot" form
        /// exactly as the device name does.
        /// </summary>
        private const string S7_DB_ADDRESS_SHORT_NAME = "S7Db";

        private const string S7_DB_ADDRESS_PROT_SHORT_NAME = "S7DbProt";

        private const string S7_M_ADDRESS_SHORT_NAME = "S7M";

        private const string S7_M_ADDRESS_PROT_SHORT_NAME = "S7MProt";

        private const string S7_I_ADDRESS_SHORT_NAME = "S7I";

        private const string S7_I_ADDRESS_PROT_SHORT_NAME = "S7IProt";

        private const string S7_Q_ADDRESS_SHORT_NAME = "S7Q";

        private const string S7_Q_ADDRESS_PROT_SHORT_NAME = "S7QProt";

        /// <summary>
        /// SNMP request device names. As with S7, the prototype form has its own constant and the
        /// array forms are derived by concatenation.
        /// </summary>
        private const string SNMP_REQUEST_TYPE_SHORT_NAME = "SnmpReq";

        private const string SNMP_REQUEST_PROTOTYPE_TYPE_SHORT_NAME = "SnmpReqProt";

        /// <summary>
        /// The address name starts with the device name's text, but "SnmpReqAdr" and "SnmpReq" are
        /// different strings. Their "Prot" and "[]" forms therefore never coincide either, and each
        /// becomes its own entry.
        /// </summary>
        private const string SNMP_REQUEST_ADDRESS_TYPE_SHORT_NAME = "SnmpReqAdr";

        private const string SNMP_REQUEST_ADDRESS_PROTOTYPE_TYPE_SHORT_NAME = "SnmpReqAdrProt";

        /// <summary>
        /// From here on the names are public and hold only the base form. Both the prototype and
        /// array keys are produced with the postfix constants, so outside code can rebuild any IEC
        /// 104 or OPC UA key the same way. For example, IEC_104_TYPE_SHORT_NAME + ARRAY_POSTFIX
        /// yields "iec104[]".
        /// </summary>
        public const string IEC_104_TYPE_SHORT_NAME = "iec104";

        /// <summary>
        /// Differs from the primary device name only by its trailing "s". The two strings are
        /// distinct, so they form separate entries, as do all their derived variants.
        /// </summary>
        public const string IEC_104_SUB_TYPE_SHORT_NAME = "iec104s";

        /// <summary>
        /// Monitor address names share the "iecmon" stem and the control names below share
        /// "iecctrl". Every base here is lowercase, but the appended "Prot" is not, so a prototype
        /// key such as "iecmonsqaProt" is mixed case.
        /// </summary>
        public const string IEC_MON_COT_ADDRESS_TYPE_SHORT_NAME = "iecmoncota";

        public const string IEC_MON_QUALITY_ADDRESS_TYPE_SHORT_NAME = "iecmonqula";

        public const string IEC_MON_SQ_ADDRESS_TYPE_SHORT_NAME = "iecmonsqa";

        public const string IEC_MON_TIMESTAMP_ADDRESS_TYPE_SHORT_NAME = "iecmontsa";

        public const string IEC_MON_TRANSIENT_ADDRESS_TYPE_SHORT_NAME = "iecmontrana";

        public const string IEC_MON_BOOL_ADDRESS_TYPE_SHORT_NAME = "iecmonbool";

        public const string IEC_MON_DWORD_ADDRESS_TYPE_SHORT_NAME = "iecmondw";

        public const string IEC_MON_FLOAT_ADDRESS_TYPE_SHORT_NAME = "iecmonflt";

        public const string IEC_MON_LONG_ADDRESS_TYPE_SHORT_NAME = "iecmonlong";

        public const string IEC_MON_SHORT_ADDRESS_TYPE_SHORT_NAME = "iecmonshort";

        /// <summary>
        /// Control address names. There are four, against ten monitor address names above, and each
        /// is registered with the same four variants.
        /// </summary>
        public const string IEC_CTRL_BOOL_ADDRESS_TYPE_SHORT_NAME = "iecctrlbool";

        public const string IEC_CTRL_DWORD_ADDRESS_TYPE_SHORT_NAME = "iecctrldw";

        public const string IEC_CTRL_FLOAT_ADDRESS_TYPE_SHORT_NAME = "iecctrlflt";

        public const string IEC_CTRL_SHORT_ADDRESS_TYPE_SHORT_NAME = "iecctrlshort";

        /// <summary>
        /// OPC UA client device names use the same ending pair as IEC 104: "opcuaclip" for the
        /// primary device and "opcuaclis" for the sub-device.
        /// </summary>
        public const string OPC_UA_CLIENT_PRIMARY_TYPE_SHORT_NAME = "opcuaclip";

        public const string OPC_UA_CLIENT_SUB_TYPE_SHORT_NAME = "opcuaclis";

        /// <summary>
        /// Data address names, one per address kind, each registered with all four variants in the
        /// OPC UA region of the constructor.
        /// </summary>
        public const string OPC_UA_CLIENT_GUID_ADDRESS_TYPE_SHORT_NAME = "opcuacliguida";

        public const string OPC_UA_CLIENT_NUMERIC_ADDRESS_TYPE_SHORT_NAME = "opcuaclinuma";

        public const string OPC_UA_CLIENT_OPAQUE_ADDRESS_TYPE_SHORT_NAME = "opcuacliopaa";

        public const string OPC_UA_CLIENT_STRING_ADDRESS_TYPE_SHORT_NAME = "opcuaclistra";

        /// <summary>
        /// Runs once, before the first access to TypeMapping. The runtime holds its
        /// type-initialization lock while this runs, so threads that use the class at the same
        /// moment all see the completed table. If any Add call throws, the type initializer fails,
        /// and every later use of the class raises TypeInitializationException instead of exposing
        /// a partial table.
        /// </summary>
        static MonDevicesJsonBinderHelper() {

            #region Modbus

            // Each family gets four Add calls in a fixed order: element type, its array, its
            // prototype type, then the prototype array. Array keys map to the CLR array type, e.g.
            // "IntrReg[]" to typeof(MonInternalRegister[]), not to the element type.
            TypeMapping.Add(INTERNAL_REGISTER_TYPE_SHORT_NAME, typeof(MonInternalRegister));

            TypeMapping.Add(INTERNAL_REGISTER_ARRAY_TYPE_SHORT_NAME, typeof(MonInternalRegister[]));

            TypeMapping.Add(INTERNAL_REGISTER_PROTOTYPE_TYPE_SHORT_NAME, typeof(MonInternalRegisterPrototype));

            TypeMapping.Add(INTERNAL_REGISTER_PROTOTYPE_ARRAY_TYPE_SHORT_NAME, typeof(MonInternalRegisterPrototype[]));

            TypeMapping.Add(HOLDING_REGISTER_TYPE_SHORT_NAME, typeof(MonHoldingRegister));

            TypeMapping.Add(HOLDING_REGISTER_ARRAY_TYPE_SHORT_NAME, typeof(MonHoldingRegister[]));

            TypeMapping.Add(HOLDING_REGISTER_PROTOTYPE_TYPE_SHORT_NAME, typeof(MonHoldingRegisterPrototype));

            TypeMapping.Add(HOLDING_REGISTER_PROTOTYPE_ARRAY_TYPE_SHORT_NAME, typeof(MonHoldingRegisterPrototype[]));

            TypeMapping.Add(INPUT_COIL_TYPE_SHORT_NAME, typeof(MonInputCoils));

            TypeMapping.Add(INPUT_COIL_ARRAY_TYPE_SHORT_NAME, typeof(MonInputCoils[]));

            TypeMapping.Add(INPUT_COIL_PROTOTYPE_TYPE_SHORT_NAME, typeof(MonInputCoilsPrototype));

            TypeMapping.Add(INPUT_COIL_PROTOTYPE_ARRAY_TYPE_SHORT_NAME, typeof(MonInputCoilsPrototype[]));

            TypeMapping.Add(OUTPUT_COIL_TYPE_SHORT_NAME, typeof(MonOutputCoils));

            TypeMapping.Add(OUTPUT_COIL_ARRAY_TYPE_SHORT_NAME, typeof(MonOutputCoils[]));

            TypeMapping.Add(OUTPUT_COIL_PROTOTYPE_TYPE_SHORT_NAME, typeof(MonOutputCoilsPrototype));

            TypeMapping.Add(OUTPUT_COIL_PROTOTYPE_ARRAY_TYPE_SHORT_NAME, typeof(MonOutputCoilsPrototype[]));

            // The device entries come after the address entries and use the same literal
            // constants. Renaming a constant changes the key under which its type is found.
            TypeMapping.Add(MODBUS_TCP_TYPE_SHORT_NAME, typeof(MonModbusTcpDevice));

            TypeMapping.Add(MODBUS_TCP_ARRAY_TYPE_SHORT_NAME, typeof(MonModbusTcpDevice[]));

            TypeMapping.Add(MODBUS_TCP_PROTOTYPE_TYPE_SHORT_NAME, typeof(MonModbusTcpDevicePrototype));

            TypeMapping.Add(MODBUS_TCP_PROTOTYPE_ARRAY_TYPE_SHORT_NAME, typeof(MonModbusTcpDevicePrototype[]));

            TypeMapping.Add(MODBUS_SERIAL_TYPE_SHORT_NAME, typeof(MonModbusSerialDevice));

            TypeMapping.Add(MODBUS_SERIAL_ARRAY_TYPE_SHORT_NAME, typeof(MonModbusSerialDevice[]));

            TypeMapping.Add(MODBUS_SERIAL_PROTOTYPE_TYPE_SHORT_NAME, typeof(MonModbusSerialDevicePrototype));

            TypeMapping.Add(MODBUS_SERIAL_PROTOTYPE_ARRAY_TYPE_SHORT_NAME, typeof(MonModbusSerialDevicePrototype[]));

            TypeMapping.Add(MODBUS_SUB_TYPE_SHORT_NAME, typeof(MonModbusSubDevice));

            TypeMapping.Add(MODBUS_SUB_ARRAY_TYPE_SHORT_NAME, typeof(MonModbusSubDevice[]));

            TypeMapping.Add(MODBUS_SUB_PROTOTYPE_TYPE_SHORT_NAME, typeof(MonModbusSubDevicePrototype));

            TypeMapping.Add(MODBUS_SUB_PROTOTYPE_ARRAY_TYPE_SHORT_NAME, typeof(MonModbusSubDevicePrototype[]));

            #endregion Modbus

            #region S7

            // From here the array keys are built by concatenation. "S7Eth" + ARRAY_POSTFIX
            // evaluates to "S7Eth[]", the same form the Modbus group writes out literally.
            TypeMapping.Add(S7_ETH_TYPE_SHORT_NAME, typeof(MonS7EthernetDevice));

            TypeMapping.Add(S7_ETH_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonS7EthernetDevice[]));

            // The prototype key comes from its own constant, and its array key appends
            // ARRAY_POSTFIX to it: "S7EthProt" + "[]" gives "S7EthProt[]".
            TypeMapping.Add(S7_ETH_PROTOTYPE_TYPE_SHORT_NAME, typeof(MonS7EthernetDevicePrototype));

            TypeMapping.Add(S7_ETH_PROTOTYPE_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonS7EthernetDevicePrototype[]));

            // The address entries repeat the four-step order for the data block, merker, input and
            // output types in turn.
            TypeMapping.Add(S7_DB_ADDRESS_SHORT_NAME, typeof(MonS7DataBlockAddress));

            TypeMapping.Add(S7_DB_ADDRESS_SHORT_NAME + ARRAY_POSTFIX, typeof(MonS7DataBlockAddress[]));

            TypeMapping.Add(S7_DB_ADDRESS_PROT_SHORT_NAME, typeof(MonS7DataBlockAddressPrototype));

            TypeMapping.Add(S7_DB_ADDRESS_PROT_SHORT_NAME + ARRAY_POSTFIX, typeof(MonS7DataBlockAddressPrototype[]));

            TypeMapping.Add(S7_M_ADDRESS_SHORT_NAME, typeof(MonS7MerkerAddress));

            TypeMapping.Add(S7_M_ADDRESS_SHORT_NAME + ARRAY_POSTFIX, typeof(MonS7MerkerAddress[]));

            TypeMapping.Add(S7_M_ADDRESS_PROT_SHORT_NAME, typeof(MonS7MerkerAddressPrototype));

            TypeMapping.Add(S7_M_ADDRESS_PROT_SHORT_NAME + ARRAY_POSTFIX, typeof(MonS7MerkerAddressPrototype[]));

            TypeMapping.Add(S7_I_ADDRESS_SHORT_NAME, typeof(MonS7InputAddress));

            TypeMapping.Add(S7_I_ADDRESS_SHORT_NAME + ARRAY_POSTFIX, typeof(MonS7InputAddress[]));

            TypeMapping.Add(S7_I_ADDRESS_PROT_SHORT_NAME, typeof(MonS7InputAddressPrototype));

            TypeMapping.Add(S7_I_ADDRESS_PROT_SHORT_NAME + ARRAY_POSTFIX, typeof(MonS7InputAddressPrototype[]));

            TypeMapping.Add(S7_Q_ADDRESS_SHORT_NAME, typeof(MonS7OutputAddress));

            TypeMapping.Add(S7_Q_ADDRESS_SHORT_NAME + ARRAY_POSTFIX, typeof(MonS7OutputAddress[]));

            TypeMapping.Add(S7_Q_ADDRESS_PROT_SHORT_NAME, typeof(MonS7OutputAddressPrototype));

            TypeMapping.Add(S7_Q_ADDRESS_PROT_SHORT_NAME + ARRAY_POSTFIX, typeof(MonS7OutputAddressPrototype[]));

            #endregion S7

            #region Snmp Request

            // The SNMP request device is registered the same way as the S7 entries: two literal
            // base names plus derived array keys.
            TypeMapping.Add(SNMP_REQUEST_TYPE_SHORT_NAME, typeof(MonSnmpRequestDevice));

            TypeMapping.Add(SNMP_REQUEST_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonSnmpRequestDevice[]));

            TypeMapping.Add(SNMP_REQUEST_PROTOTYPE_TYPE_SHORT_NAME, typeof(MonSnmpRequestDevicePrototype));

            TypeMapping.Add(SNMP_REQUEST_PROTOTYPE_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonSnmpRequestDevicePrototype[]));

            // The address type gets its own four entries under the "SnmpReqAdr" names, separate
            // from the device entries above.
            TypeMapping.Add(SNMP_REQUEST_ADDRESS_TYPE_SHORT_NAME, typeof(MonSnmpRequestDataAddress));

            TypeMapping.Add(SNMP_REQUEST_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonSnmpRequestDataAddress[]));

            TypeMapping.Add(SNMP_REQUEST_ADDRESS_PROTOTYPE_TYPE_SHORT_NAME, typeof(MonSnmpRequestDataAddressPrototype));

            TypeMapping.Add(SNMP_REQUEST_ADDRESS_PROTOTYPE_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonSnmpRequestDataAddressPrototype[]));

            #endregion Snmp Request

            #region IEC104

            // IEC 104 derives both the prototype and array keys from one base constant. The
            // primary device's four keys are therefore "iec104", "iec104[]", "iec104Prot" and
            // "iec104Prot[]".
            TypeMapping.Add(IEC_104_TYPE_SHORT_NAME, typeof(MonIEC104PrimaryDevice));

            TypeMapping.Add(IEC_104_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonIEC104PrimaryDevice[]));

            // PROTOTYPE_POSTFIX is appended before ARRAY_POSTFIX. The reverse order would give
            // "iec104[]Prot", which matches no key built anywhere in this table.
            TypeMapping.Add(IEC_104_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonIEC104PrimaryDevicePrototype));

            TypeMapping.Add(IEC_104_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonIEC104PrimaryDevicePrototype[]));

            // The sub-device entries mirror the primary device, giving "iec104s", "iec104s[]",
            // "iec104sProt" and "iec104sProt[]".
            TypeMapping.Add(IEC_104_SUB_TYPE_SHORT_NAME, typeof(MonIEC104SubDevice));

            TypeMapping.Add(IEC_104_SUB_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonIEC104SubDevice[]));

            TypeMapping.Add(IEC_104_SUB_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonIEC104SubDevicePrototype));

            TypeMapping.Add(IEC_104_SUB_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonIEC104SubDevicePrototype[]));

            // The monitor address entries follow, four per address type, in the order the
            // constants are declared.
            TypeMapping.Add(IEC_MON_COT_ADDRESS_TYPE_SHORT_NAME, typeof(MonCOTMonitorAddress));

            TypeMapping.Add(IEC_MON_COT_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonCOTMonitorAddress[]));

            TypeMapping.Add(IEC_MON_COT_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonCOTMonitorAddressPrototype));

            TypeMapping.Add(IEC_MON_COT_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonCOTMonitorAddressPrototype[]));

            TypeMapping.Add(IEC_MON_QUALITY_ADDRESS_TYPE_SHORT_NAME, typeof(MonQualityMonitorAddress));

            TypeMapping.Add(IEC_MON_QUALITY_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonQualityMonitorAddress[]));

            TypeMapping.Add(IEC_MON_QUALITY_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonQualityMonitorAddressPrototype));

            TypeMapping.Add(IEC_MON_QUALITY_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonQualityMonitorAddressPrototype[]));

            TypeMapping.Add(IEC_MON_SQ_ADDRESS_TYPE_SHORT_NAME, typeof(MonSQMonitorAddress));

            TypeMapping.Add(IEC_MON_SQ_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonSQMonitorAddress[]));

            TypeMapping.Add(IEC_MON_SQ_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonSQMonitorAddressPrototype));

            TypeMapping.Add(IEC_MON_SQ_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonSQMonitorAddressPrototype[]));

            TypeMapping.Add(IEC_MON_TIMESTAMP_ADDRESS_TYPE_SHORT_NAME, typeof(MonTimestampMonitorAddress));

            TypeMapping.Add(IEC_MON_TIMESTAMP_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonTimestampMonitorAddress[]));

            TypeMapping.Add(IEC_MON_TIMESTAMP_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonTimestampMonitorAddressPrototype));

            TypeMapping.Add(IEC_MON_TIMESTAMP_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonTimestampMonitorAddressPrototype[]));

            TypeMapping.Add(IEC_MON_TRANSIENT_ADDRESS_TYPE_SHORT_NAME, typeof(MonTransientMonitorAddress));

            TypeMapping.Add(IEC_MON_TRANSIENT_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonTransientMonitorAddress[]));

            TypeMapping.Add(IEC_MON_TRANSIENT_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonTransientMonitorAddressPrototype));

            TypeMapping.Add(IEC_MON_TRANSIENT_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonTransientMonitorAddressPrototype[]));

            // The value-carrying monitor addresses (bool, dword, float, long, short) use the same
            // construction as the addresses above them.
            TypeMapping.Add(IEC_MON_BOOL_ADDRESS_TYPE_SHORT_NAME, typeof(MonBooleanValueMonitorAddress));

            TypeMapping.Add(IEC_MON_BOOL_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonBooleanValueMonitorAddress[]));

            TypeMapping.Add(IEC_MON_BOOL_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonBooleanValueMonitorAddressPrototype));

            TypeMapping.Add(IEC_MON_BOOL_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonBooleanValueMonitorAddressPrototype[]));

            TypeMapping.Add(IEC_MON_DWORD_ADDRESS_TYPE_SHORT_NAME, typeof(MonDWordValueMonitorAddress));

            TypeMapping.Add(IEC_MON_DWORD_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonDWordValueMonitorAddress[]));

            TypeMapping.Add(IEC_MON_DWORD_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonDWordValueMonitorAddressPrototype));

            TypeMapping.Add(IEC_MON_DWORD_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonDWordValueMonitorAddressPrototype[]));

            TypeMapping.Add(IEC_MON_FLOAT_ADDRESS_TYPE_SHORT_NAME, typeof(MonFloatValueMonitorAddress));

            TypeMapping.Add(IEC_MON_FLOAT_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonFloatValueMonitorAddress[]));

            TypeMapping.Add(IEC_MON_FLOAT_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonFloatValueMonitorAddressPrototype));

            TypeMapping.Add(IEC_MON_FLOAT_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonFloatValueMonitorAddressPrototype[]));

            TypeMapping.Add(IEC_MON_LONG_ADDRESS_TYPE_SHORT_NAME, typeof(MonLongValueMonitorAddress));

            TypeMapping.Add(IEC_MON_LONG_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonLongValueMonitorAddress[]));

            TypeMapping.Add(IEC_MON_LONG_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonLongValueMonitorAddressPrototype));

            TypeMapping.Add(IEC_MON_LONG_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonLongValueMonitorAddressPrototype[]));

            TypeMapping.Add(IEC_MON_SHORT_ADDRESS_TYPE_SHORT_NAME, typeof(MonShortValueMonitorAddress));

            TypeMapping.Add(IEC_MON_SHORT_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonShortValueMonitorAddress[]));

            TypeMapping.Add(IEC_MON_SHORT_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonShortValueMonitorAddressPrototype));

            TypeMapping.Add(IEC_MON_SHORT_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonShortValueMonitorAddressPrototype[]));

            // The control address entries use the same pattern. MonBooleanControlAddress and
            // MonBooleanValueMonitorAddress get the distinct keys "iecctrlbool" and "iecmonbool",
            // so a bool monitor address and a bool control address never share a name.
            TypeMapping.Add(IEC_CTRL_BOOL_ADDRESS_TYPE_SHORT_NAME, typeof(MonBooleanControlAddress));

            TypeMapping.Add(IEC_CTRL_BOOL_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonBooleanControlAddress[]));

            TypeMapping.Add(IEC_CTRL_BOOL_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonBooleanControlAddressPrototype));

            TypeMapping.Add(IEC_CTRL_BOOL_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonBooleanControlAddressPrototype[]));

            TypeMapping.Add(IEC_CTRL_DWORD_ADDRESS_TYPE_SHORT_NAME, typeof(MonDWordControlAddress));

            TypeMapping.Add(IEC_CTRL_DWORD_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonDWordControlAddress[]));

            TypeMapping.Add(IEC_CTRL_DWORD_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonDWordControlAddressPrototype));

            TypeMapping.Add(IEC_CTRL_DWORD_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonDWordControlAddressPrototype[]));

            TypeMapping.Add(IEC_CTRL_FLOAT_ADDRESS_TYPE_SHORT_NAME, typeof(MonFloatControlAddress));

            TypeMapping.Add(IEC_CTRL_FLOAT_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonFloatControlAddress[]));

            TypeMapping.Add(IEC_CTRL_FLOAT_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonFloatControlAddressPrototype));

            TypeMapping.Add(IEC_CTRL_FLOAT_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonFloatControlAddressPrototype[]));

            TypeMapping.Add(IEC_CTRL_SHORT_ADDRESS_TYPE_SHORT_NAME, typeof(MonShortControlAddress));

            TypeMapping.Add(IEC_CTRL_SHORT_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonShortControlAddress[]));

            TypeMapping.Add(IEC_CTRL_SHORT_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonShortControlAddressPrototype));

            TypeMapping.Add(IEC_CTRL_SHORT_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonShortControlAddressPrototype[]));

            #endregion IEC104

            #region OPC UA Client

            // The OPC UA client entries repeat the IEC 104 construction with both postfixes. For
            // example, the sub-device prototype array key is "opcuaclis" + "Prot" + "[]" =
            // "opcuaclisProt[]".
            TypeMapping.Add(OPC_UA_CLIENT_PRIMARY_TYPE_SHORT_NAME, typeof(MonOpcUaClientPrimaryDevice));

            TypeMapping.Add(OPC_UA_CLIENT_PRIMARY_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonOpcUaClientPrimaryDevice[]));

            TypeMapping.Add(OPC_UA_CLIENT_PRIMARY_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonOpcUaClientPrimaryDevicePrototype));

            TypeMapping.Add(OPC_UA_CLIENT_PRIMARY_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonOpcUaClientPrimaryDevicePrototype[]));

            TypeMapping.Add(OPC_UA_CLIENT_SUB_TYPE_SHORT_NAME, typeof(MonOpcUaClientSubDevice));

            TypeMapping.Add(OPC_UA_CLIENT_SUB_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonOpcUaClientSubDevice[]));

            TypeMapping.Add(OPC_UA_CLIENT_SUB_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonOpcUaClientSubDevicePrototype));

            TypeMapping.Add(OPC_UA_CLIENT_SUB_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonOpcUaClientSubDevicePrototype[]));

            // The data address entries come next: guid, numeric, opaque and string, four entries
            // each.
            TypeMapping.Add(OPC_UA_CLIENT_GUID_ADDRESS_TYPE_SHORT_NAME, typeof(MonOpcUaClientGuidDataAddress));

            TypeMapping.Add(OPC_UA_CLIENT_GUID_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonOpcUaClientGuidDataAddress[]));

            TypeMapping.Add(OPC_UA_CLIENT_GUID_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonOpcUaClientGuidDataAddressPrototype));

            TypeMapping.Add(OPC_UA_CLIENT_GUID_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonOpcUaClientGuidDataAddressPrototype[]));

            TypeMapping.Add(OPC_UA_CLIENT_NUMERIC_ADDRESS_TYPE_SHORT_NAME, typeof(MonOpcUaClientNumericDataAddress));

            TypeMapping.Add(OPC_UA_CLIENT_NUMERIC_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonOpcUaClientNumericDataAddress[]));

            TypeMapping.Add(OPC_UA_CLIENT_NUMERIC_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonOpcUaClientNumericDataAddressPrototype));

            TypeMapping.Add(OPC_UA_CLIENT_NUMERIC_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonOpcUaClientNumericDataAddressPrototype[]));

            TypeMapping.Add(OPC_UA_CLIENT_OPAQUE_ADDRESS_TYPE_SHORT_NAME, typeof(MonOpcUaClientOpaqueDataAddress));

            TypeMapping.Add(OPC_UA_CLIENT_OPAQUE_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonOpcUaClientOpaqueDataAddress[]));

            TypeMapping.Add(OPC_UA_CLIENT_OPAQUE_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonOpcUaClientOpaqueDataAddressPrototype));

            TypeMapping.Add(OPC_UA_CLIENT_OPAQUE_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonOpcUaClientOpaqueDataAddressPrototype[]));

            TypeMapping.Add(OPC_UA_CLIENT_STRING_ADDRESS_TYPE_SHORT_NAME, typeof(MonOpcUaClientStringDataAddress));

            TypeMapping.Add(OPC_UA_CLIENT_STRING_ADDRESS_TYPE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonOpcUaClientStringDataAddress[]));

            TypeMapping.Add(OPC_UA_CLIENT_STRING_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonOpcUaClientStringDataAddressPrototype));

            // Last entry of the table. Every family above registers its element, array, prototype
            // and prototype-array types. A family added after this line keeps that rule only if it
            // supplies all four.
            TypeMapping.Add(OPC_UA_CLIENT_STRING_ADDRESS_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonOpcUaClientStringDataAddressPrototype[]));

            #endregion OPC UA Client
        }
    }
}
