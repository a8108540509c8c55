/*
 * Holds the TCP connection settings carried by a Modbus TCP device prototype; the constructor in
 * the other part of the class copies each value from a device, and Fill writes each one back onto
 * a newly created device.
 */
using System;
using System.Xml.Serialization;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Devices.Properties;
#pragma warning disable 1591, 693 // Missing XML comment for publicly visible type or member; Type parameter has the same name as the type parameter from outer type

namespace Briretec.Mos.Devices.Modbus
{
    public sealed partial class MonModbusTcpDevicePrototype : IMonModbusTcpDevicePrototype
    {
        public bool CloseTcpSocket { get; set; }

        public string Host { get; set; }
        
        public int Port { get; set; }
        
        public MonNetworkTransportType Transport { get; set; }
        
        public int ConnectionTimeout { get; set; }
        
        public long MaxConnectionIdleInterval { get; set; }
        
        public int TransactionThreshold { get; set; }
    }
}
