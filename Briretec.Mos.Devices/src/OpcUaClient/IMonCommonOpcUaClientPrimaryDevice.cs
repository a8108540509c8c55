/*
 * Adds connection and security settings for a primary OPC UA client: timeouts, watchdog and
 * reconnect intervals, an authentication mode with username and password, the endpoint URL, a
 * security policy and mode, and a certificate bundle with its verification mode. It inherits the
 * subscription settings and combines them with the common primary device contract.
 */
using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Misc;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.OpcUaClient
{
    [Contracts]
    [BindableObject]
    public interface IMonCommonOpcUaClientPrimaryDevice : IMonCommonOpcUaClientDevice, IMonCommonPrimaryDevice
    {
        /// <summary>
        /// All five timing settings are Range bounded, for example the session timeout at 10000 to
        /// 3600000 and the connection timeout at 5000 to 60000.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 1)]
        [Range(MinValue = 5000, MaxValue = 60000)]
        int ConnectionTimeout { get; set; }

        [VerboseName]
        [BindableProperty(Index = 2)]
        [Range(MinValue = 10000, MaxValue = 3600000)]
        int SessionTimeout { get; set; }

        [VerboseName]
        [BindableProperty(Index = 3)]
        [Range(MinValue = 5000, MaxValue = 600000)]
        int ChannelRenewalTimeout { get; set; }

        [VerboseName]
        [BindableProperty(Index = 4)]
        [Range(MinValue = 1000, MaxValue = 600000)]
        int WatchdogInterval { get; set; }

        [VerboseName]
        [BindableProperty(Index = 5)]
        [Range(MinValue = 5000, MaxValue = 3600000)]
        int ReconnectInterval { get; set; }

        [VerboseName]
        [BindableProperty(Index = 6)]
        MonOpcUaClientAuthMode AuthenticationMode { get; set; }

        /// <summary>
        /// Plain strings with no validation attribute, paired with AuthenticationMode, whose
        /// choices are Anonymous and Username.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 7)]
        string Username { get; set; }

        [VerboseName]
        [BindableProperty(Index = 8)]
        string Password { get; set; }

        [VerboseName]
        [BindableProperty(Index = 9)]
        string EndpointUrl { get; set; }

        /// <summary>
        /// Policy and mode are separate enums, each with None as 0.
        /// </summary>
        [VerboseName]
        [BindableProperty(Index = 10)]
        MonOpcUaClientSecurityPolicy SecurityPolicy { get; set; }

        [VerboseName]
        [BindableProperty(Index = 11)]
        MonOpcUaClientSecurityPolicyMode SecurityPolicyMode { get; set; }

        [VerboseName]
        [BindableProperty(Index = 12)]
        MonX509Bundle SecurityCertificate { get; set; }

        [VerboseName]
        [BindableProperty(Index = 13)]
        MonSslVerificationMode CertificateVerificationMode { get; set; }
    }
}
