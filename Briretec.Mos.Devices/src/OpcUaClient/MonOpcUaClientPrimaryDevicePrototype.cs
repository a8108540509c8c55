/*
 * Holds a snapshot of an OPC UA client primary device's timing, authentication, endpoint and
 * security settings, so that an equivalent device can be created later. The internal constructor
 * reads these values from a live device, while the JSON constructor rebuilds only identity,
 * settings and children; Newtonsoft then sets the public properties from the remaining JSON
 * members. To instantiate, the base type calls CreateObject to get a new device from the owning
 * group, then Fill writes base state followed by these values onto it. The certificate is the only
 * value passed through its Copy method, both when capturing and when filling.
 */
using Briretec.Common;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.OpcUaClient
{
    public sealed class MonOpcUaClientPrimaryDevicePrototype : MonOpcUaClientPrototype<IMonDeviceGroup, MonOpcUaClientPrimaryDevice>, IMonOpcUaClientPrimaryDevicePrototype
    {
        /// <summary>
        /// Captures every device-specific attribute from the original, while the base constructor
        /// receives the original and settings. A null certificate stays null because of the
        /// null-conditional call.
        /// </summary>
        internal MonOpcUaClientPrimaryDevicePrototype(MonOpcUaClientPrimaryDevice original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            ConnectionTimeout            = original.ConnectionTimeout;
            SessionTimeout               = original.SessionTimeout;
            ChannelRenewalTimeout        = original.ChannelRenewalTimeout;
            WatchdogInterval             = original.WatchdogInterval;
            ReconnectInterval            = original.ReconnectInterval;
            AuthenticationMode           = original.AuthenticationMode;
            Username                     = original.Username;
            Password                     = original.Password;
            EndpointUrl                  = original.EndpointUrl;
            SecurityPolicyMode           = original.SecurityPolicyMode;
            SecurityPolicy               = original.SecurityPolicy;
            SecurityCertificate          = original.SecurityCertificate?.Copy();
            CertificateVerificationMode  = original.CertificateVerificationMode;
        }

        /// <summary>
        /// Leaves all attributes at their defaults here. Newtonsoft assigns the writable properties
        /// from the JSON afterwards, so a property missing from the JSON keeps its default value.
        /// </summary>
        [JsonConstructor]
        private MonOpcUaClientPrimaryDevicePrototype(MonTextId originalId, MonPrototypeSettings settings, IMonObjectPrototype[] childPrototypes)
            : base(originalId, childPrototypes, settings)
        {
        }

        /// <summary>
        /// The owner must implement IMonDeviceGroupInternal; otherwise the cast throws
        /// InvalidCastException before any device is created.
        /// </summary>
        protected override MonOpcUaClientPrimaryDevice CreateObject(IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            return ((IMonDeviceGroupInternal)owner).CreateDeviceInternal<MonOpcUaClientPrimaryDevice>(newId, options);
        }

        protected override void Fill(MonOpcUaClientPrimaryDevice newObject)
        {
            // Runs the base fill first, so the device-specific values below are applied
            // afterwards.
            base.Fill(newObject);
            
            newObject.ConnectionTimeout           = ConnectionTimeout;
            newObject.SessionTimeout              = SessionTimeout;
            newObject.ChannelRenewalTimeout       = ChannelRenewalTimeout;
            newObject.WatchdogInterval            = WatchdogInterval;
            newObject.ReconnectInterval           = ReconnectInterval;
            newObject.AuthenticationMode          = AuthenticationMode;
            newObject.Username                    = Username;
            newObject.Password                    = Password;
            newObject.EndpointUrl                 = EndpointUrl;
            newObject.SecurityPolicyMode          = SecurityPolicyMode;
            newObject.SecurityPolicy              = SecurityPolicy;
            // A null certificate is assigned as null, and a present one goes through Copy rather
            // than being assigned directly.
            newObject.SecurityCertificate         = SecurityCertificate?.Copy();
            newObject.CertificateVerificationMode = CertificateVerificationMode;
        }

        #region Attributes

        /// <summary>
        /// The integer timing values are stored exactly as given, and no range is checked in this
        /// class, so zero or negative values pass through to the device unchanged.
        /// </summary>
        private int _connectionTimeout;
        public int ConnectionTimeout { get => _connectionTimeout; set => _connectionTimeout = value; }

        private int _sessionTimeout;
        public int SessionTimeout { get => _sessionTimeout; set => _sessionTimeout = value; }

        private int _channelRenewalTimeout;
        public int ChannelRenewalTimeout { get => _channelRenewalTimeout; set => _channelRenewalTimeout = value; }

        private int _watchdogInterval;
        public int WatchdogInterval { get => _watchdogInterval; set => _watchdogInterval = value; }

        private int _reconnectInterval;
        public int ReconnectInterval { get => _reconnectInterval; set => _reconnectInterval = value; }

        private MonOpcUaClientAuthMode _authenticationMode;
        public MonOpcUaClientAuthMode AuthenticationMode { get => _authenticationMode; set => _authenticationMode = value; }

        private string _username;
        public string Username { get => _username; set => _username = value;}

        private string _password;
        /// <summary>
        /// This converter handles the value when it is written to or read from JSON. The in-memory
        /// string and the value handed to the device in Fill are left unaltered.
        /// </summary>
        [JsonConverter(typeof(MonXorEncryptJsonConverter))]
        public string Password { get => _password; set => _password = value; }

        private string _endpointUrl;
        public string EndpointUrl { get => _endpointUrl; set => _endpointUrl = value; }

        /// <summary>
        /// Message security policy
        /// </summary>
        private MonOpcUaClientSecurityPolicy _securityPolicy;
        public MonOpcUaClientSecurityPolicy SecurityPolicy { get => _securityPolicy; set => _securityPolicy = value; }

        private MonOpcUaClientSecurityPolicyMode _securityPolicyMode;
        public MonOpcUaClientSecurityPolicyMode SecurityPolicyMode { get => _securityPolicyMode; set => _securityPolicyMode = value; }


        /// <summary>
        /// Both the constructor and Fill use Copy on this bundle. The property setter itself stores
        /// whatever reference it is given.
        /// </summary>
        private MonX509Bundle _securityCertificate;
        public MonX509Bundle SecurityCertificate { get => _securityCertificate; set => _securityCertificate = value; }

        /// <summary>
        /// Certificate validation verification mode
        /// </summary>
        private MonSslVerificationMode _certificateVerificationMode;
        /// <summary>
        /// Copied to the device unchanged along with the security policy and its mode. This class
        /// does not check any combination of these values.
        /// </summary>
        public MonSslVerificationMode CertificateVerificationMode { get => _certificateVerificationMode; set => _certificateVerificationMode = value; }

        #endregion
    }
}
