/*
 * Runtime device that exposes the OPC UA client connection settings (timeouts, watchdog and
 * reconnect intervals, authentication, endpoint and security options) as runtime properties and
 * wires up the channel and diagnostic services for them. The constructor builds one property
 * object per setting. FillProperties publishes them after the base properties. UpdateSnapshotCore
 * copies the matching values from the current prototype into them after the base snapshot update.
 * ReconnectWaitInterval reads the reconnect interval from the current known state rather than from
 * these property objects.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Runtime;
using Briretec.Mos.Devices.Runtime.OpcUaClient.Services;
using Opc.Ua;
using Opc.Ua.Client;
using Briretec.Mos.Core.Annotations;
using Briretec.Common;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient
{
    public sealed class MonRuntimeOpcUaClientPrimaryDevice : MonRuntimeOpcUaClientDevice<MonOpcUaClientPrimaryDevice, MonOpcUaClientPrimaryDevicePrototype>,
        IMonRuntimeOpcUaClientPrimaryDevice
    {
        private readonly MonRuntimeSimpleDesignProperty _connectionTimeout;
        private readonly MonRuntimeSimpleDesignProperty _sessionTimeout;
        private readonly MonRuntimeSimpleDesignProperty _channelRenewalTimeout;
        private readonly MonRuntimeSimpleDesignProperty _watchdogInterval;
        private readonly MonRuntimeSimpleDesignProperty _reconnectInterval;
        private readonly MonRuntimeSimpleDesignProperty _authenticationMode;
        private readonly MonRuntimeSimpleDesignProperty _username;
        /// <summary>
        /// Unlike the other settings, the password is not a projection of a creator property; it is
        /// its own property type bound to this device.
        /// </summary>
        private readonly MonRuntimeOpcUaClientPasswordProperty _password;
        private readonly MonRuntimeSimpleDesignProperty _endpointUrl;
        private readonly MonRuntimeSimpleDesignProperty _securityPolicy;
        private readonly MonRuntimeSimpleDesignProperty _securityPolicyMode;
        private readonly MonRuntimeSimpleDesignProperty _certificateVerificationMode;

        public MonRuntimeOpcUaClientPrimaryDevice(MonOpcUaClientPrimaryDevice creator)
        : base(creator)
        {
            // Each projection is built from the creator's metadata for one property and holds no
            // value until UpdateSnapshotCore runs. A new setting needs a field here, an Add in
            // FillProperties and an UpdateValue in UpdateSnapshotCore, or it will be missing or
            // never refreshed.
            _connectionTimeout = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(x => x.ConnectionTimeout));
            _sessionTimeout = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(x => x.SessionTimeout));
            _channelRenewalTimeout = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(x => x.ChannelRenewalTimeout));
            _watchdogInterval = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(x => x.WatchdogInterval));
            _reconnectInterval = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(x => x.ReconnectInterval));
            _authenticationMode = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(x => x.AuthenticationMode));
            _username = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(x => x.Username));
            // The password property gets its value only through UpdateSnapshotCore, from
            // currentPrototype.Password.
            _password = new MonRuntimeOpcUaClientPasswordProperty(this);
            _endpointUrl = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(x => x.EndpointUrl));
            _securityPolicy = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(x => x.SecurityPolicy));
            _securityPolicyMode = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(x => x.SecurityPolicyMode));
            _certificateVerificationMode = this.CreateDesignPropertyProjection(creator.GetPropertyInfo(x => x.CertificateVerificationMode));
        }

        /// <summary>
        /// The value comes from the prototype of the current known state, not from the
        /// _reconnectInterval property object.
        /// </summary>
        protected override int ReconnectWaitInterval
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out MonOpcUaClientPrimaryDevicePrototype currentProp);
                // The configured interval is scaled by 1000, so a ReconnectInterval of 5 gives
                // 5000.
                return currentProp.ReconnectInterval * 1000;
            }
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // The base properties are added first, then each of the twelve fields is added exactly
            // once.
            base.FillProperties(properties);
            properties.Add(_connectionTimeout);
            properties.Add(_sessionTimeout);
            properties.Add(_channelRenewalTimeout);
            properties.Add(_watchdogInterval);
            properties.Add(_reconnectInterval);
            properties.Add(_authenticationMode);
            properties.Add(_username);
            properties.Add(_password);
            properties.Add(_endpointUrl);
            properties.Add(_securityPolicy);
            properties.Add(_securityPolicyMode);
            properties.Add(_certificateVerificationMode);
        }

        protected override void UpdateSnapshotCore(MonOpcUaClientPrimaryDevice creator, MonOpcUaClientPrimaryDevicePrototype prevPrototype, MonOpcUaClientPrimaryDevicePrototype currentPrototype)
        {
            // The base snapshot is updated before these values. Every value is taken from
            // currentPrototype, so each property reflects the newest prototype.
            base.UpdateSnapshotCore(creator, prevPrototype, currentPrototype);
            _connectionTimeout.UpdateValue(currentPrototype.ConnectionTimeout);
            _sessionTimeout.UpdateValue(currentPrototype.SessionTimeout);
            _channelRenewalTimeout.UpdateValue(currentPrototype.ChannelRenewalTimeout);
            _watchdogInterval.UpdateValue(currentPrototype.WatchdogInterval);
            _reconnectInterval.UpdateValue(currentPrototype.ReconnectInterval);
            _authenticationMode.UpdateValue(currentPrototype.AuthenticationMode);
            _username.UpdateValue(currentPrototype.Username);
            _password.UpdateValue(currentPrototype.Password);
            _endpointUrl.UpdateValue(currentPrototype.EndpointUrl);
            _securityPolicy.UpdateValue(currentPrototype.SecurityPolicy);
            _securityPolicyMode.UpdateValue(currentPrototype.SecurityPolicyMode);
            _certificateVerificationMode.UpdateValue(currentPrototype.CertificateVerificationMode);
        }

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            // Adds the channel service that opens, reconnects and closes the OPC UA session, plus
            // a channel diagnostic service, on top of the services the base class registers.
            base.RegisterServices(services);
            services.Register(new MonOpcUaChannelService(this));
            services.Register(new MonOpcUaChannelDiagnosticService(this));
        }
    }
}
