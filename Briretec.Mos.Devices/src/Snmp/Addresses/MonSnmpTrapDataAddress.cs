/*
 * Describes one SNMP trap value: a trap version, which starts as TrapV2, and a variable index, on
 * top of the common SNMP address data. Both are saved through the XML and JSON attributes on their
 * public properties. The public properties read and write private auto-properties, whose aspect
 * settings name the public property they belong to. GetKnownPrototype captures the address in a
 * prototype. CompareTo orders trap addresses by version, then base order, then variable index.
 */
using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.Snmp.Addresses
{
// ReSharper disable once ClassTooBig
    [XmlElementTag(XmlPropertyNames.TrapElementName)]
    [MonJsonTypeName(JsonPropertyNames.TrapAddressElementName)]
    [Serializable]
    public class MonSnmpTrapDataAddress : MonSnmpDataAddress<MonSnmpTrapDataAddressPrototype>,
        IMonCommonSnmpTrapDataAddress
    {
        /// <summary>Default data type of the address.</summary>
        public static readonly MonDataType DefaultDataType = MonDataType.DWord;

        /// <summary>Name of address property which represents the SNMP version used to define the address.</summary>
        public const string VERSION_PROPERTY_NAME = "Trap version";

        /// <summary>Name of address property which represents the variable index.</summary>
        public const string VARIABLE_INDEX_PROPERTY_NAME = "Variable index";

        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            // Child-collection change notifications are not accepted; any raised for this address
            // throws.
            throw new NotSupportedException();
        }

        public override MonSnmpTrapDataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // The prototype is built from this address's current state, including Version and
            // VariableIndex.
            return new MonSnmpTrapDataAddressPrototype(this, settings);
        }

        public override int CompareTo(IMonDataAddressBase other)
        {
            var compare = base.CompareTo(other);
            // Against an address of another kind, only the base comparison decides.
            if (!(other is MonSnmpTrapDataAddress adr))
                return compare;

            // Version is checked before the base result, so a V1 and a V2 trap address are ordered
            // by version even when the base comparison already differs.
            var version = Version.CompareTo(adr.Version);
            if (version != 0)
                return version;

            if (compare != 0)
                return compare;

            // At this point compare is 0, so the result is simply the index comparison; for
            // example, equal version and base with indices 3 and 5 gives a negative value.
            var variableCompare = VariableIndex.CompareTo(adr.VariableIndex);
            return variableCompare != 0 ? variableCompare : compare;
        }

        /// <summary>
        /// Creates the address with DefaultDataType; the prototype then sets the type and the values
        /// it carries.
        /// </summary>
        internal MonSnmpTrapDataAddress(IMonContext context, MonInstanceOptions options) : this(context, DefaultDataType, options)
        {
        }

        /// <summary>SNMP trap data address constructor.</summary>
        protected MonSnmpTrapDataAddress([NotNull] IMonContext context, MonDataType dataType, MonInstanceOptions options)
            : base(context, dataType, options)
        {
        }

        protected MonSnmpTrapDataAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        {
        }

        [XmlPropertyTag(XmlPropertyNames.TrapVersionName)]
        [JsonProperty(PropertyName = JsonPropertyNames.TrapVersionPropertyName)]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName(VERSION_PROPERTY_NAME)]
        // ReSharper disable once MemberCanBePrivate.Global
        public MonSnmpTrapVersion Version
        {
            // The value lives in the private _version auto-property, whose initializer supplies
            // the TrapV2 default.
            get => _version;
            set => _version = value;
        }

        [XmlPropertyTag(XmlPropertyNames.TrapVariableIndexName)]
        [JsonProperty(PropertyName = JsonPropertyNames.TrapVariableIndexPropertyName)]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName(VARIABLE_INDEX_PROPERTY_NAME)]
        public int VariableIndex
        {
            get => _variableIndex;
            // Any int is stored unchecked; a new address starts at 0.
            set => _variableIndex = value;
        }

        public override bool IsReadOnly => false;

        /// <summary>SNMP version, used by the data address.</summary>
        [JsonIgnore]
        [MonAspectSettings(RelatedProperties = new[] { nameof(Version) })]
        private MonSnmpTrapVersion _version { get; set; } = MonSnmpTrapVersion.TrapV2;

        /// <summary>
        /// Marked JsonIgnore, like _version, so JSON carries the value only under the public
        /// VariableIndex name.
        /// </summary>
        [JsonIgnore]
        [MonAspectSettings(RelatedProperties = new[] { nameof(VariableIndex) })]
        private int _variableIndex { get; set; }
    }
}
