/*
 * Sets up SNMP request devices for aggregated-count polling; the base class gets the update rate,
 * count constraint and owner, and this class supplies the pieces it calls back for. Addresses are
 * sorted by their raw Oid arrays and keyed by an ObjectIdentifier built from that same array.
 * Every address is accepted, and each new group is a MonSnmpRequestBlock for the owner. The
 * capabilities say Writable rather than Unsolicited, and the unsolicited path throws.
 */
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.Runtime.Snmp.Block;
using System;
using System.Collections.Generic;

using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;

using Lextm.SharpSnmpLib;

namespace Briretec.Mos.Devices.Runtime.Snmp.Dispatchers
{
    public class MonSnmpRequestObtainer : MonAggregatedCountObtainer<MonSnmpRequestBundle, MonSnmpRequestDevicePrototype, MonSnmpRequestDataAddressPrototype,
        ObjectIdentifier, MonAggregatedCountGroup<MonSnmpRequestBundle, MonSnmpRequestDevicePrototype, MonSnmpRequestDataAddressPrototype, ObjectIdentifier>>
    {
        /// <summary>
        /// Static, so all instances share it; it compares addresses by their Oid arrays element by
        /// element.
        /// </summary>
        private static readonly MonKeyComparer<MonSnmpRequestDataAddressPrototype, UInt32[]> AddressComparerInstance =
            new MonKeyComparer<MonSnmpRequestDataAddressPrototype, UInt32[]>(x => x.Oid, new MonArrayComparer<UInt32[]>());

        public MonSnmpRequestObtainer(uint updateRate, MonAggregatedCount constraint, IMonRuntimeBlockDevice owner) : base(updateRate, constraint, owner) { }

        protected override MonSourceValuesOrder GetOriginValuesOrder(MonSnmpRequestDevicePrototype prototype) => MonSourceValuesOrder.Optional;


        protected override void GetUnsolicitedValues(MonSnmpRequestBundle driver, MonSnmpRequestDevicePrototype device,
            IList<MonAddressValueSetCollection> data)
        {
            // Capabilities here are Writable, not Unsolicited, so values come through the request
            // blocks; calling this throws.
            throw new System.NotSupportedException();
        }


        protected override IComparer<MonSnmpRequestDataAddressPrototype> Comparer => AddressComparerInstance;


        protected override ObjectIdentifier GetAddressKey(MonSnmpRequestDataAddressPrototype prototype) => new ObjectIdentifier(prototype.Oid);
        /// <summary>
        /// A new comparer instance is created on each read of this property.
        /// </summary>
        protected override IComparer<ObjectIdentifier> KeyComparer => new MonSnmpRuntimeUtils.MonSnmpOidComparer();

        protected override void CanBeAttachedCore(MonSnmpRequestDataAddressPrototype address, MonImmutableTrue signal)
        {
            // Every request address can attach: the signal is turned on without looking at the
            // address.
            signal.TurnOn();
        }

        protected override MonAggregatedCountGroup<MonSnmpRequestBundle, MonSnmpRequestDevicePrototype, MonSnmpRequestDataAddressPrototype, ObjectIdentifier> GetGroupInstance()
        {
            // Each call builds a fresh block tied to the owner device passed to the constructor.
            return new MonSnmpRequestBlock(Owner);
        }

        protected override MonObtainCapabilities GetObtainCapabilities(MonSnmpRequestDevicePrototype device) => MonObtainCapabilities.Writable;

        public override int Order => 0;
    }
}
