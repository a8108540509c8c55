/*
 * Captures a Modbus TCP device as a prototype and later rebuilds a device from it. The internal
 * constructor lets the base class capture the shared state, then snapshots the TCP settings. The
 * JSON constructor restores only identity, children and settings, and Json.NET fills the public
 * properties afterwards. CreateObject asks the owning group for an empty device, and Fill then
 * copies the base state followed by the TCP settings onto it.
 */
using System;
// ReSharper disable once RedundantUsingDirective

using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
// ReSharper disable once RedundantUsingDirective

using Newtonsoft.Json;
#pragma warning disable 1591, 693 // Missing XML comment for publicly visible type or member; Type parameter has the same name as the type parameter from outer type

namespace Briretec.Mos.Devices.Modbus
{
    public sealed partial class MonModbusTcpDevicePrototype : MonPrimaryModbusDevicePrototype<MonModbusTcpDevice>
    {
        internal MonModbusTcpDevicePrototype([NotNull] MonModbusTcpDevice original, MonPrototypeSettings settings) : base(original, settings)
        {
            this.CloseTcpSocket = original.CloseTcpSocket;
            this.Host = original.Host;
            this.Port = original.Port;
            this.Transport = original.Transport;
            this.ConnectionTimeout = original.ConnectionTimeout;
            this.MaxConnectionIdleInterval = original.MaxConnectionIdleInterval;
            this.TransactionThreshold = original.TransactionThreshold;
        }

        [JsonConstructor]
        private MonModbusTcpDevicePrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base( originalId, childPrototypes, settings)
        {
        }

        /// <summary>
        /// The cast means owner must also implement IMonDeviceGroupInternal, otherwise an
        /// InvalidCastException is thrown.
        /// </summary>
        protected override MonModbusTcpDevice CreateObject(IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            return ((IMonDeviceGroupInternal) owner).CreateDeviceInternal<MonModbusTcpDevice>(newId, options);
        }

        protected override void Fill(MonModbusTcpDevice newObject)
        {
            // Base state is copied first, so the TCP-specific values assigned below are the last
            // ones written to the new device.
            base.Fill(newObject);
            newObject.CloseTcpSocket = this.CloseTcpSocket;
            newObject.Host = this.Host;
            newObject.Port = this.Port;
            newObject.Transport = this.Transport;
            newObject.ConnectionTimeout = this.ConnectionTimeout;
            newObject.MaxConnectionIdleInterval = this.MaxConnectionIdleInterval;
            newObject.TransactionThreshold = this.TransactionThreshold;
        }
    }
}
