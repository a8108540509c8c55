/*
 * Copies an SNMP request device's connection settings (host, port, community, version, retries)
 * into a prototype and later onto a new device. The copying constructor reads them from an
 * existing device. CreateObject has the owning group build the device, and Fill writes the
 * settings onto it after base.Fill. The JSON constructor takes only id, child prototypes and
 * settings, so Newtonsoft.Json fills the five settings through their public setters.
 */
using System;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Network;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Core;
using Newtonsoft.Json;



namespace Briretec.Mos.Devices.Snmp
{
    public class MonSnmpRequestDevicePrototype : MonCapacityDevicePrototype<IMonDeviceGroup, MonSnmpRequestDevice>, IMonPrimaryDevicePrototype, IMonCommonSnmpRequestDevice, IMonCommonCapacityDevice
    {
        internal MonSnmpRequestDevicePrototype(MonSnmpRequestDevice original, MonPrototypeSettings settings) : base(original, settings)
        {
            this.Host = original.Host;
            this.Port = original.Port;
            this.Community = original.Community;
            this.Version = original.Version;
            this.Retries = original.Retries;
        }

        [JsonConstructor]
        private MonSnmpRequestDevicePrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        protected override MonSnmpRequestDevice CreateObject(IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            // The cast throws InvalidCastException if the owner does not implement
            // IMonDeviceGroupInternal.
            return ((IMonDeviceGroupInternal)owner).CreateDeviceInternal<MonSnmpRequestDevice>(newId, options);
        }

        protected override void Fill(MonSnmpRequestDevice newObject)
        {
            base.Fill(newObject);

            newObject.Host = this.Host;
            newObject.Port = this.Port;
            newObject.Community = this.Community;
            newObject.Version = this.Version;
            newObject.Retries = this.Retries;
        }

        [MonHostValidation]
        public string Host { get; set; }

        public int Port { get; set; }

        [MonBlankValidation]
        public string Community { get; set; }

        public MonSnmpVersion Version { get; set; }

        /// <summary>
        /// As a ushort, the retry count stays within 0 to 65535 and cannot be negative.
        /// </summary>
        public ushort Retries { get; set; }
    }
}
