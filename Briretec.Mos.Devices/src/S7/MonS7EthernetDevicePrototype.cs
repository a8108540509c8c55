/*
 * Copies the connection settings of an existing S7 Ethernet device and reproduces them on new
 * devices. The internal constructor reads host, connection type, PDU size, slot, rack, port,
 * timeout and code page from the source device. When the base prototype creates an instance,
 * CreateObject has the owning group build the device, and Fill writes the same eight values onto
 * it. A prototype loaded from JSON gets these values through the public setters instead.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;
using PostSharp.Patterns.Model;

namespace Briretec.Mos.Devices.S7
{
    [PostSharp.Patterns.Model.NotifyPropertyChanged]
    public class MonS7EthernetDevicePrototype : MonDevicePrototype<IMonDeviceGroup, MonS7EthernetDevice>,
        IMonCommonS7Device, IMonPrimaryDevicePrototype
    {
        internal MonS7EthernetDevicePrototype(
            MonS7EthernetDevice original,
            MonPrototypeSettings settings)
            : base(original, settings)
        {
            Host = original.Host;
            ConnectionType = original.ConnectionType;
            MaxPduSize = original.MaxPduSize;
            Slot = original.Slot;
            Rack = original.Rack;
            Port = original.Port;
            ConnectionTimeout = original.ConnectionTimeout;
            CodePage = original.CodePage;
        }

        /// <summary>
        /// Json.NET uses this constructor to restore identity, child prototypes and settings only;
        /// the eight connection values come from serialized properties assigned after construction.
        /// </summary>
        [JsonConstructor]
        private MonS7EthernetDevicePrototype(
            MonTextId originalId,
            IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        protected override MonS7EthernetDevice CreateObject(
            IMonDeviceGroup owner,
            MonTextId newId,
            MonInstanceOptions options)
        {
            // The cast throws InvalidCastException when the owner does not implement
            // IMonDeviceGroupInternal.
            return ((IMonDeviceGroupInternal)owner).CreateDeviceInternal<MonS7EthernetDevice>(
                newId,
                options);
        }

        protected override void Fill(MonS7EthernetDevice newObject)
        {
            // The base fill runs first, so the S7 values below are set after it.
            base.Fill(newObject);

            newObject.Host = Host;
            newObject.ConnectionType = ConnectionType;
            newObject.MaxPduSize = MaxPduSize;
            newObject.Slot = Slot;
            newObject.Rack = Rack;
            newObject.Port = Port;
            newObject.ConnectionTimeout = ConnectionTimeout;
            newObject.CodePage = CodePage;
        }

        public string Host { set; get; }
        public MonS7ConnectionType ConnectionType { set; get; }
        public MonS7PduSizes MaxPduSize { set; get; }
        public int Slot { set; get; }
        public int Rack { set; get; }
        public int ConnectionTimeout { set; get; }
        public int Port { set; get; }
        public int CodePage { set; get; }
    }
}
