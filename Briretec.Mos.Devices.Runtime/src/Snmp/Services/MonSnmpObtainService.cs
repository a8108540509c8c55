/*
 * Builds the poll obtainers for an SNMP request device, each sized by the prototype's
 * ItemsPerRequest, and orders them with the default address-space comparer.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.Runtime.Snmp.Dispatchers;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;
using System.Collections.Generic;

namespace Briretec.Mos.Devices.Runtime.Snmp.Services
{
    public class MonSnmpObtainService : MonObtainService<MonSnmpRequestBundle, MonSnmpRequestDevicePrototype, MonSnmpRequestObtainer, MonSnmpRequestDataAddressPrototype>
    {
        public MonSnmpObtainService([NotNull] IMonRuntimeDevice<MonSnmpRequestDevicePrototype> owner)
            : base(owner)
        {
        }

        protected override IMonBaseObtainer CreateObtainer(uint updateRate, MonSnmpRequestDataAddressPrototype address, MonSnmpRequestDevicePrototype prototype)
        {
            // Casting through object lets this compile for any Owner type; an owner that is not an
            // IMonRuntimeBlockDevice throws InvalidCastException here.
            return new MonSnmpRequestObtainer(updateRate, new MonAggregatedCount(prototype.ItemsPerRequest), (IMonRuntimeBlockDevice)(object)Owner);
        }

        protected override IComparer<IMonBaseObtainer> Comparer => MonDefaultAddressSpaceComparer.Instance;
    }
}
