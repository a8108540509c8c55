/*
 * Runtime side of an SNMP trap device, built on the plain device base instead of the capacity
 * base, with an obtainer keyed by int over MonSnmpTrapBundle. Error interception is narrower than
 * in the request device, and trap-specific obtain and channel services are registered alongside
 * the shared SNMP diagnostic service.
 */
using System.ComponentModel;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Runtime.Snmp.Services;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;
using System.Net.Sockets;
using System;

namespace Briretec.Mos.Devices.Runtime.Snmp
{
    /// <summary>
    /// Runtime side of a device that receives SNMP traps rather than polling; it adds no properties
    /// beyond the base.
    /// </summary>
    [DisplayName("SNMP TRAP")]
    public class MonRuntimeSnmpTrapDevice
        : MonRuntimeDeviceBase<MonSnmpTrapDevice, MonSnmpTrapDevicePrototype, MonSnmpTrapDataAddressPrototype, MonDeviceObtainer<MonSnmpTrapBundle, MonSnmpTrapDevicePrototype, MonSnmpTrapDataAddressPrototype, IMonRuntimeDeviceBase, int, IMonPollingGroup<MonSnmpTrapBundle, MonSnmpTrapDevicePrototype, MonSnmpTrapDataAddressPrototype, MonPollingGroupOptions<MonSnmpTrapDataAddressPrototype>, int>, MonPollingGroupOptions<MonSnmpTrapDataAddressPrototype>>, MonSnmpTrapBundle
        >, IMonRuntimeSnmpTrapDevice
    {
        public MonRuntimeSnmpTrapDevice(MonSnmpTrapDevice creator) : base(creator)
        {
        }
        public override void PollReadWriteErrorInterceptor(Exception x)
        {
            // Only SocketException is converted, with the flag false where the request device
            // passes true. IOException and all other exceptions return without being rethrown
            // here.
            if (x is SocketException)
            {
                throw new MonCommunicationException(false);
            }
        }
        /// <summary>
        /// The request device reports the same feature base.
        /// </summary>
        public override string FeatureBase => "snmp";
        /// <summary>
        /// Obtaining, the channel and diagnostics are registered on top of the base services.
        /// </summary>
        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            base.RegisterServices(services);
            services.Register(new MonSnmpTrapObtainService(this));
            services.Register(new MonSnmpTrapChannel(this));
            services.Register(new MonSnmpDiagnosticService<MonSnmpTrapDevicePrototype>(this));
        }
    }
}
