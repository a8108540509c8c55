using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.Runtime.Snmp.Dispatchers;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;
using System;
using System.Collections.Generic;

namespace Briretec.Mos.Devices.Runtime.Snmp.Services
{
    public class MonSnmpTrapObtainService : MonObtainService<MonSnmpTrapBundle, MonSnmpTrapDevicePrototype, IMonBaseObtainer, MonSnmpTrapDataAddressPrototype>
    {
        public MonSnmpTrapObtainService([NotNull] IMonRuntimeDevice<MonSnmpTrapDevicePrototype> owner)
            : base(owner)
        {
        }

        /// <summary>
        /// One obtainer for each trap version; any other version throws.
        /// </summary>
        protected override IMonBaseObtainer CreateObtainer(uint updateRate, MonSnmpTrapDataAddressPrototype address, MonSnmpTrapDevicePrototype prototype)
        {
            switch (address.Version)
            {
                case MonSnmpTrapVersion.TrapV1:
                    return new MonSnmpTrapV1Obtainer(updateRate, Owner);
                case MonSnmpTrapVersion.TrapV2:
                    return new MonSnmpTrapV2Obtainer(updateRate, Owner);
            }

            throw new ArgumentOutOfRangeException();
        }

        protected override IComparer<IMonBaseObtainer> Comparer => MonDefaultAddressSpaceComparer.Instance;
    }
}
