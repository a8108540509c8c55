/*
 * Runtime side of an SNMP polling device. The constructor turns five design properties of the
 * creator (host, port, community, version and retries) into runtime property projections.
 * UpdateSnapshotCore pushes each new prototype's values into those projections, and FillProperties
 * publishes the same instances, so the exposed properties follow the latest snapshot. Socket-level
 * failures are rethrown as communication exceptions. Obtain, write, channel and diagnostic
 * services are registered on top of the base services.
 */
using System.ComponentModel;
using System.IO;
using Briretec.Mos.Core.Devices.Runtime;
using System.Net.Sockets;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Runtime.Snmp.Services;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;
using System.Security;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.Runtime.Snmp.Dispatchers;
using System;


namespace Briretec.Mos.Devices.Runtime.Snmp
{
    [DisplayName("SNMP")]
    public sealed class MonRuntimeSnmpRequestDevice
        : MonRuntimeCapacityDevice<MonSnmpRequestDevice, MonSnmpRequestDevicePrototype, MonSnmpRequestDataAddressPrototype, MonSnmpRequestObtainer, MonSnmpRequestBundle
        >, IMonRuntimeSnmpRequestDevice
    {
        /// <summary>
        /// Projections are created once in the constructor and reused for the device's lifetime;
        /// UpdateSnapshotCore refreshes them in place rather than replacing them.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _hostProperty;
        private readonly MonRuntimeSimpleDesignProperty _portProperty;
        private readonly MonRuntimeSimpleDesignProperty _community;
        private readonly MonRuntimeSimpleDesignProperty _version;
        private readonly MonRuntimeSimpleDesignProperty _retries;
        public MonRuntimeSnmpRequestDevice(MonSnmpRequestDevice creator)
            : base(creator)
        {
            // Each property info is resolved from a member expression on the creator, so the
            // projection is bound to that design property.
            var hostPropertyInfo = creator.GetPropertyInfo(x => x.Host);
            _hostProperty = this.CreateDesignPropertyProjection(hostPropertyInfo);
            var portPropertyInfo = creator.GetPropertyInfo(x => x.Port);
            _portProperty = this.CreateDesignPropertyProjection(portPropertyInfo);
            var communityPropertyInfo = creator.GetPropertyInfo(x => x.Community);
            _community = this.CreateDesignPropertyProjection(communityPropertyInfo);
            var versionPropertyInfo = creator.GetPropertyInfo(x => x.Version);
            _version = this.CreateDesignPropertyProjection(versionPropertyInfo);
            var retriesPropertyInfo = creator.GetPropertyInfo(x => x.Retries);
            _retries = this.CreateDesignPropertyProjection(retriesPropertyInfo);
        }
        protected override void UpdateSnapshotCore(MonSnmpRequestDevice creator, MonSnmpRequestDevicePrototype prevPrototype, MonSnmpRequestDevicePrototype curPrototype)
        {
            // The base snapshot update runs first so base state is current before the
            // SNMP-specific values are pushed.
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
            _hostProperty.UpdateValue(curPrototype.Host);
            _portProperty.UpdateValue(curPrototype.Port);
            _community.UpdateValue(curPrototype.Community);
            _version.UpdateValue(curPrototype.Version);
            _retries.UpdateValue(curPrototype.Retries);
        }
        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // The base properties are added before the five SNMP projections, which fixes their
            // position in the collection.
            base.FillProperties(properties);
            properties.Add(_hostProperty);
            properties.Add(_portProperty);
            properties.Add(_community);
            properties.Add(_version);
            properties.Add(_retries);
        }
        public override void PollReadWriteErrorInterceptor(Exception x)
        {
            // Only an InnerException one level deep is checked for SocketException. Any exception
            // that matches none of these types returns without a throw, so the caller's own
            // handling applies.
            if (x is IOException || x is SocketException || x is InvalidOperationException || x.InnerException is SocketException || x is SecurityException)
            {
                throw new MonCommunicationException("An error occurred at the socket level.", x, true);
            }
        }
        /// <summary>
        /// This is the same feature base the trap device reports.
        /// </summary>
        public override string FeatureBase => "snmp";
        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            base.RegisterServices(services);
            // These services are registered after the base registrations, on the same service
            // access object.
            services.Register(new MonSnmpObtainService(this));
            services.Register(new MonSnmpWriteService(this));
            services.Register(new MonSnmpChannel(this));
            services.Register(new MonSnmpDiagnosticService<MonSnmpRequestDevicePrototype>(this));
        }

    }
}
