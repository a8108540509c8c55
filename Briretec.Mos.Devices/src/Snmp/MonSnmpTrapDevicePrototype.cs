/*
 * Holds a copy of an SNMP trap device's Host, Community and Port, on top of the common device data
 * handled by the base prototype. It is either built from a live device or restored from JSON, in
 * which case these three values come from their JSON properties. When a device is created from it,
 * the owning group builds the instance and Fill copies the settings back.
 */
using System;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.Snmp
{
// ReSharper disable once ClassTooBig
    [Serializable]
    [XmlElementTag(PropertyNames.TrapDeviceElementName)]
    [MonJsonTypeName(JsonPropertyNames.TrapDeviceElementName)]
    public class MonSnmpTrapDevicePrototype
        : MonDevicePrototype<IMonDeviceGroup, MonSnmpTrapDevice>, IMonCommonSnmpTrapDevice, IMonPrimaryDevicePrototype
    {
        // JSON constructor
        [JsonConstructor]
        // ReSharper disable once UnusedMember.Local
        private MonSnmpTrapDevicePrototype(MonTextId originalId, MonPrototypeSettings settings, IMonObjectPrototype[] childPrototypes) : base(originalId, childPrototypes, settings)
        {
        }

        /// <summary>
        /// The base constructor captures the common device state first; only the three SNMP
        /// settings are copied here.
        /// </summary>
        internal MonSnmpTrapDevicePrototype(MonSnmpTrapDevice original, MonPrototypeSettings settings) : base(original, settings)
        {
            Host = original.Host;
            Community = original.Community;
            Port = original.Port;
        }

        protected override MonSnmpTrapDevice CreateObject(IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            // The owner must also implement IMonDeviceGroupInternal, otherwise the cast throws
            // InvalidCastException.
            return ((IMonDeviceGroupInternal)owner).CreateDeviceInternal<MonSnmpTrapDevice>(newId, options);
        }

        protected override void Fill(MonSnmpTrapDevice newObject)
        {
            // The base fill runs first, so the common device state is set before the SNMP settings
            // are applied.
            base.Fill(newObject);

            newObject.Community = Community;
            newObject.Port = Port;
            // Values are copied as held, so a Host or Community left null stays null on the new
            // device.
            newObject.Host = Host;
        }

        /// <summary>Host.</summary>
        // ReSharper disable once MemberCanBePrivate.Global, HeapView.BoxingAllocation
        [XmlPropertyTag(nameof(Host))]
        [JsonProperty(PropertyName = JsonPropertyNames.HostPropertyName)]
        [MonPermission(MonTagPermissions.UpdateTag)]
        public string Host { get; set; }

        /// <summary>SNMP port.</summary>
        // ReSharper disable once MemberCanBePrivate.Global
        [XmlPropertyTag(nameof(Port))]
        [JsonProperty(PropertyName = JsonPropertyNames.PortPropertyName)]
        [MonPermission(MonTagPermissions.UpdateTag)]
        public int Port { get; set; }

        /// <summary>SNMP notification community ID.</summary>
        // ReSharper disable once MemberCanBePrivate.Global
        [XmlPropertyTag(nameof(Community))]
        [JsonProperty(PropertyName = JsonPropertyNames.CommunityPropertyName)]
        [MonPermission(MonTagPermissions.UpdateTag)]
        public string Community { get; set; }
    }
}
