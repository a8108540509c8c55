/*
 * Supplies a lookup from runtime device interface types to factory delegates, each of which turns
 * a tracked configuration object into its runtime device wrapper. The delegates cover Modbus, S7,
 * SNMP, IEC 104 and OPC UA client devices. Each delegate casts its argument before constructing,
 * so callers must pass an object of the matching configuration type.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.IEC60870.Runtime;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Runtime;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Runtime;
using Briretec.Mos.Devices.Runtime.IEC60870.CS104;
using Briretec.Mos.Devices.Runtime.Modbus;
using Briretec.Mos.Devices.Runtime.OpcUaClient;
using Briretec.Mos.Devices.Runtime.S7;
using Briretec.Mos.Devices.Runtime.Snmp;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.Snmp;

namespace Briretec.Mos.Devices.Runtime
{
    public sealed class MonRuntimeDeviceInstanceResolver : IMonRuntimeInstanceResolver
    {
        /// <summary>
        /// Expression-bodied, so every read builds a fresh dictionary of ten entries, and edits
        /// made to it by a caller are lost on the next read. The three Modbus entries cast to the
        /// shared IMonModbusDevice interface, while the others cast to concrete classes; a
        /// mismatched argument throws InvalidCastException.
        /// </summary>
        public Dictionary<Type, Func<IMonTrackingObject, IMonRuntimeObject>> Runtimes => new Dictionary<Type, Func<IMonTrackingObject, IMonRuntimeObject>>()
        {
            { typeof(IMonRuntimeModbusSubDevice), (x) => new MonRuntimeModbusSubDevice((IMonModbusDevice) x) },
            { typeof(IMonRuntimeModbusTcpDevice), (x) => new MonRuntimeModbusTcpDevice((IMonModbusDevice) x) },
            { typeof(IMonRuntimeModbusSerialDevice), (x) => new MonRuntimeModbusSerialDevice((IMonModbusDevice) x) },
            { typeof(IMonS7EthernetRuntimeDevice), (x) => new MonRuntimeS7EthernetDevice((MonS7EthernetDevice) x) },
            { typeof(IMonRuntimeSnmpRequestDevice), (x) => new MonRuntimeSnmpRequestDevice((MonSnmpRequestDevice) x) },
            { typeof(IMonRuntimeSnmpTrapDevice), (x) => new MonRuntimeSnmpTrapDevice((MonSnmpTrapDevice) x) },
            { typeof(IMonRuntimeIEC104PrimaryDevice), (x) => new MonRuntimeIEC104PrimaryDevice((MonIEC104PrimaryDevice) x) },
            { typeof(IMonRuntimeIEC104SubDevice), (x) => new MonRuntimeIEC104SubDevice((MonIEC104SubDevice) x) },
            { typeof(IMonRuntimeOpcUaClientPrimaryDevice), (x) => new MonRuntimeOpcUaClientPrimaryDevice((MonOpcUaClientPrimaryDevice) x) },
            { typeof(IMonRuntimeOpcUaClientSubscriptionDevice), (x) => new MonRuntimeOpcUaClientSubDevice((MonOpcUaClientSubDevice) x) }
        };
    }
}
