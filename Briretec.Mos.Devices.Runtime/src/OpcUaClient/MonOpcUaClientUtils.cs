/*
 * Helpers for an OPC UA client built on the OPC UA .NET stack (Opc.Ua and Opc.Ua.Client). They
 * discover a server's endpoints, blocking or asynchronous, keeping only those that share the
 * discovery URL's scheme. They turn the program's own enum settings into stack enums and
 * security-policy URIs, and build an in-memory ApplicationConfiguration from timeouts and a
 * certificate. They sort status codes into TCP or channel failures and convert address prototypes
 * to NodeId and back. They also assemble a MonitoredItem with a DataChangeFilter from device
 * settings. The class keeps no mutable state, so each method can be called on its own and in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Opc.Ua;
using Opc.Ua.Client;
using DataChangeTrigger = Opc.Ua.DataChangeTrigger;
using MonitoredItem = Opc.Ua.Client.MonitoredItem;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Addresses;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Common.Utils;
using System.Runtime.CompilerServices;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient
{
    /// <summary>
    /// Утилиты для OPC UA клиента
    /// </summary>
    public static class MonOpcUaClientUtils
    {
        /// <summary>
        /// Наименование приложения OPC UA Клиента
        /// </summary>
        public static readonly string OPC_UA_CLIENT_APPLICATION_NAME = MonBranding.Current.Company + " OPC UA Client";

        /// <summary>
        /// Дельта для сравнения double чисел
        /// </summary>
        public const double DELTA = 0.0001;

        public static EndpointDescription[] DiscoverEndpoints(string discoveryUrl, int operationTimeout)
        {
            if (discoveryUrl.StartsWith("https") && !discoveryUrl.EndsWith("/discovery"))
            {
                discoveryUrl += "/discovery";
            }

            // parse the selected URL.
            var uri = new Uri(discoveryUrl);
            // Starts from the stack's default endpoint settings; only the operation timeout may be
            // overridden below.
            var configuration = EndpointConfiguration.Create();
            // Zero or a negative timeout keeps the default from EndpointConfiguration.Create
            // instead of setting an unusable value.
            if (operationTimeout > 0)
            {
                configuration.OperationTimeout = operationTimeout;
            }

            var result = new List<EndpointDescription>();

            // Connect to the server's discovery endpoint and find the available configuration.  
            using (var client = DiscoveryClient.Create(uri, configuration))
            {
                // Passing null asks the server for its endpoints without narrowing them by
                // transport profile; the scheme filter below does that narrowing instead.
                foreach (var endpoint in client.GetEndpoints(null))
                {
                    if (endpoint.EndpointUrl.StartsWith(uri.Scheme))
                        result.Add(endpoint);
                }
            }

            // Returns an empty array when the server reports no endpoint with a matching scheme.
            return result.ToArray();
        }

        /// <summary>
        /// MonOpcUaClientSecurityPolicyMode в SecurityPolicyUri
        /// </summary>
        /// <param name="securityPolicy"></param>
        /// <returns></returns>
        public static string GetSecurityPolicyUri(MonOpcUaClientSecurityPolicy securityPolicy)
        {
            // Maps each of the four supported policies to the stack's policy URI string. Any other
            // value, such as an integer cast to the enum, throws ArgumentOutOfRangeException.
            switch (securityPolicy)
            {
                case MonOpcUaClientSecurityPolicy.None:
                    return SecurityPolicies.None;
                case MonOpcUaClientSecurityPolicy.Basic128Rsa15:
                    return SecurityPolicies.Basic128Rsa15;
                case MonOpcUaClientSecurityPolicy.Basic256:
                    return SecurityPolicies.Basic256;
                case MonOpcUaClientSecurityPolicy.Basic256Sha256:
                    return SecurityPolicies.Basic256Sha256;
                default:
                    throw new ArgumentOutOfRangeException(nameof(securityPolicy), securityPolicy, null);
            }
        }

        /// <summary>
        /// MonOpcUaClientSecurityPolicyMode в MessageSecurityMode
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static MessageSecurityMode ConvertSecurityPolicyMode(MonOpcUaClientSecurityPolicyMode mode)
        {
            // Maps the program's mode one-to-one onto the stack's MessageSecurityMode; an unknown
            // value throws ArgumentOutOfRangeException.
            switch (mode)
            {
                case MonOpcUaClientSecurityPolicyMode.SignAndEncrypt:
                    return MessageSecurityMode.SignAndEncrypt;
                case MonOpcUaClientSecurityPolicyMode.Sign:
                    return MessageSecurityMode.Sign;
                case MonOpcUaClientSecurityPolicyMode.None:
                    return MessageSecurityMode.None;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }

        /// <summary>
        /// Получить конфигурацию OPC
        /// </summary>
        /// <param name="operationTimeout"></param>
        /// <param name="sessionTimeout"></param>
        /// <param name="clientCertificate"></param>
        /// <param name="certificateValidator"></param>
        /// <param name="securityTokenLifetime"></param>
        /// <returns></returns>
        public static ApplicationConfiguration GetConfiguration(int operationTimeout, int sessionTimeout, System.Security.Cryptography.X509Certificates.X509Certificate2 clientCertificate, CertificateValidator certificateValidator, int securityTokenLifetime)
        {
            // Builds the configuration in memory rather than loading it from a file. The
            // ApplicationUri is formed from MonCertificateUtils.SERVER_CERT_URN_FROMAT and the
            // local host name. Untrusted server certificates are not auto-accepted, so acceptance
            // is left to the supplied certificateValidator. The client certificate is not added to
            // the trusted store. OperationTimeout and SecurityTokenLifetime go into
            // TransportQuotas unchanged, so they must already be in milliseconds; the device
            // overload multiplies its second-based values by 1000 before calling here.
            return new ApplicationConfiguration
            {
                ApplicationName = OPC_UA_CLIENT_APPLICATION_NAME,
                ApplicationUri = string.Format(MonCertificateUtils.SERVER_CERT_URN_FROMAT, Dns.GetHostName()),
                ApplicationType = ApplicationType.Client,
                SecurityConfiguration = new SecurityConfiguration
                {
                    ApplicationCertificate = new CertificateIdentifier(clientCertificate),
                    AutoAcceptUntrustedCertificates = false,
                    AddAppCertToTrustedStore = false
                },
                TransportConfigurations = new TransportConfigurationCollection(),
                TransportQuotas = new TransportQuotas { OperationTimeout = operationTimeout, SecurityTokenLifetime = securityTokenLifetime },
                ClientConfiguration = new ClientConfiguration
                {
                    DefaultSessionTimeout = sessionTimeout
                },
                CertificateValidator = certificateValidator
            };
        }

        /// <summary>
        /// Получить конфигурацию OPC
        /// </summary>
        /// <param name="client"></param>
        /// <param name="defaultCertificate"></param>
        /// <param name="certificateValidator"></param>
        /// <returns></returns>
        public static ApplicationConfiguration GetConfiguration(IMonCommonOpcUaClientPrimaryDevice client, System.Security.Cryptography.X509Certificates.X509Certificate2 defaultCertificate, CertificateValidator certificateValidator)
        {
            // сертификат
            var clientCertificate = client.SecurityCertificate?.Certificate ?? defaultCertificate;

            // получить конфиг
            return GetConfiguration(client.RequestTimeout, client.SessionTimeout * 1000,
                clientCertificate, certificateValidator, client.ChannelRenewalTimeout * 1000);
        }

        /// <summary>
        /// Проверка StatusCode на TCP ошибку
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static bool IsTcpError(this ServiceResultException exception)
        {
            // Classifies the exception by its StatusCode through the StatusCode overload, so both
            // overloads always agree.
            return IsTcpError(exception.StatusCode);
        }

        /// <summary>
        /// Проверка StatusCode на TCP ошибку
        /// </summary>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        public static bool IsTcpError(this StatusCode statusCode)
        {
            // Only these four codes count as TCP errors. Each of them also appears in the
            // IsChannelError list, so every TCP error is a channel error as well, but not the
            // reverse: BadTimeout, for example, is a channel error only.
            return statusCode == StatusCodes.BadTcpInternalError
                   || statusCode == StatusCodes.BadCommunicationError
                   || statusCode == StatusCodes.BadNotConnected
                   || statusCode == StatusCodes.BadRequestTimeout;
        }

        /// <summary>
        /// Проверка на ошибку, связанную с каналом
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static bool IsChannelError(this ServiceResultException exception)
        {
            // Delegates to the StatusCode overload so exception and raw status-code checks give
            // the same answer.
            return IsChannelError(exception.StatusCode);
        }

        /// <summary>
        /// Проверка на ошибку, связанную с каналом
        /// </summary>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        public static bool IsChannelError(this StatusCode statusCode)
        {
            // Returns true for a broad set of connection-level failures. These cover transport and
            // TCP faults, timeouts, secure channel and session loss, rejected security modes or
            // policies, certificate validation problems, and rejected user identities. A
            // node-level code such as BadNodeIdUnknown is not in the list and yields false. One
            // entry is written as a raw numeric code and is compared the same way as the named
            // ones.
            return statusCode == StatusCodes.BadTcpInternalError
                   || statusCode == StatusCodes.BadCommunicationError
                   || statusCode == StatusCodes.BadNotConnected
                   || statusCode == StatusCodes.BadTcpInternalError
                   || statusCode == StatusCodes.BadCommunicationError
                   || statusCode == StatusCodes.BadTimeout
                   || statusCode == StatusCodes.BadShutdown
                   || statusCode == StatusCodes.BadServerNotConnected
                   || statusCode == StatusCodes.BadCertificateInvalid
                   || statusCode == StatusCodes.BadSecurityChecksFailed
                   || statusCode == StatusCodes.BadCertificateTimeInvalid
                   || statusCode == StatusCodes.BadCertificateIssuerTimeInvalid
                   || statusCode == StatusCodes.BadCertificateHostNameInvalid
                   || statusCode == StatusCodes.BadCertificateUriInvalid
                   || statusCode == StatusCodes.BadCertificateUseNotAllowed
                   || statusCode == StatusCodes.BadCertificateIssuerUseNotAllowed
                   || statusCode == StatusCodes.BadCertificateUntrusted
                   || statusCode == StatusCodes.BadCertificateRevocationUnknown
                   || statusCode == StatusCodes.BadCertificateIssuerRevocationUnknown
                   || statusCode == StatusCodes.BadCertificateRevoked
                   || statusCode == StatusCodes.BadCertificateIssuerRevoked
                   || statusCode == StatusCodes.BadSecureChannelIdInvalid
                   || statusCode == StatusCodes.BadSessionIdInvalid
                   || statusCode == StatusCodes.BadSessionClosed
                   || statusCode == StatusCodes.BadSessionNotActivated
                   || statusCode == StatusCodes.BadServerUriInvalid
                   || statusCode == StatusCodes.BadServerNameMissing
                   || statusCode == StatusCodes.BadSecurityModeRejected
                   || statusCode == StatusCodes.BadSecurityPolicyRejected
                   || statusCode == StatusCodes.BadTooManySessions
                   || statusCode == StatusCodes.BadUserSignatureInvalid
                   || statusCode == StatusCodes.BadApplicationSignatureInvalid
                   || statusCode == StatusCodes.BadNoValidCertificates
                   || statusCode == StatusCodes.BadIdentityChangeNotSupported
                   || statusCode == 0x806A0000
                   || statusCode == StatusCodes.BadTcpSecureChannelUnknown
                   || statusCode == StatusCodes.BadTcpInternalError
                   || statusCode == StatusCodes.BadTcpEndpointUrlInvalid
                   || statusCode == StatusCodes.BadRequestTimeout
                   || statusCode == StatusCodes.BadSecureChannelClosed
                   || statusCode == StatusCodes.BadSecureChannelTokenUnknown
                   || statusCode == StatusCodes.BadConnectionRejected
                   || statusCode == StatusCodes.BadDisconnect
                   || statusCode == StatusCodes.BadConnectionClosed
                   || statusCode == StatusCodes.BadMaxConnectionsReached
                   || statusCode == StatusCodes.BadTcpMessageTypeInvalid
                   || statusCode == StatusCodes.BadTcpMessageTooLarge
                   || statusCode == StatusCodes.BadTcpNotEnoughResources
                   || statusCode == StatusCodes.BadCertificateIssuerRevoked
                   || statusCode == StatusCodes.BadCertificateUseNotAllowed
                   || statusCode == StatusCodes.BadCertificateChainIncomplete
                   || statusCode == StatusCodes.BadCertificateIssuerUseNotAllowed
                   || statusCode == StatusCodes.BadUserAccessDenied
                   || statusCode == StatusCodes.BadIdentityTokenInvalid
                   || statusCode == StatusCodes.BadIdentityTokenRejected;
        }

        /// <summary>
        /// Создать NodeId из адреса данных
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static NodeId CreateNodeId(IMonOpcUaClientDataAddressPrototype address)
        {
            // Picks the NodeId constructor by the address's concrete prototype type, passing its
            // typed Address (Guid, uint, byte array or string) with the shared NamespaceIndex. A
            // null address or any other implementation of the interface matches no case and falls
            // to the default.
            switch (address)
            {
                case MonOpcUaClientGuidDataAddressPrototype guidAddress:
                    return new NodeId(guidAddress.Address, address.NamespaceIndex);
                case MonOpcUaClientNumericDataAddressPrototype numericAddress:
                    return new NodeId(numericAddress.Address, address.NamespaceIndex);
                case MonOpcUaClientOpaqueDataAddressPrototype opaqueAddress:
                    return new NodeId(opaqueAddress.Address, address.NamespaceIndex);
                case MonOpcUaClientStringDataAddressPrototype stringAddress:
                    return new NodeId(stringAddress.Address, address.NamespaceIndex);
                default:
                    // Thrown without a parameter name or message, unlike the enum converters
                    // above.
                    throw new ArgumentOutOfRangeException();
            }
            
        }

        /// <summary>
        /// Создать адрес данных на основе NodeId
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public static IMonOpcUaClientDataAddressPrototype CreateAddressByNodeId(NodeId nodeId)
        {
            // Inverse of CreateNodeId: IdType decides which prototype to create and how Identifier
            // is cast. For example, a numeric NodeId in namespace 2 with identifier 1001 becomes a
            // numeric prototype with Address 1001 and NamespaceIndex 2. A null nodeId fails here
            // on member access, before any branch is taken.
            if (nodeId.IdType == IdType.Guid)
            {
                return new MonOpcUaClientGuidDataAddressPrototype(MonPrototypeSettings.Deep)
                {
                    Address = (Guid)nodeId.Identifier,
                    NamespaceIndex = nodeId.NamespaceIndex
                };
            }
            else if (nodeId.IdType == IdType.Numeric)
            {
                return new MonOpcUaClientNumericDataAddressPrototype(MonPrototypeSettings.Deep)
                {
                    Address = (uint)nodeId.Identifier,
                    NamespaceIndex = nodeId.NamespaceIndex
                };
            }
            else if (nodeId.IdType == IdType.Opaque)
            {
                return new MonOpcUaClientOpaqueDataAddressPrototype(MonPrototypeSettings.Deep)
                {
                    Address = (byte[])nodeId.Identifier,
                    NamespaceIndex = nodeId.NamespaceIndex
                };
            }
            else if (nodeId.IdType == IdType.String)
            {
                return new MonOpcUaClientStringDataAddressPrototype(MonPrototypeSettings.Deep)
                {
                    Address = (string)nodeId.Identifier,
                    NamespaceIndex = nodeId.NamespaceIndex
                };
            }
            
            // Reached only when IdType is none of Guid, Numeric, Opaque or String.
            throw new ArgumentException("nodeId");
        }

        /// <summary>
        /// Создать элемент монитора
        /// </summary>
        /// <param name="device"></param>
        /// <param name="address"></param>
        /// <param name="info"></param>
        public static MonitoredItem CreateMonitoredItemBy(IMonOpcUaClientDevicePrototype device, IMonOpcUaClientDataAddressPrototype address, MonObtainerAddressInfo info)
        {
            // создать NodeId
            var startNodeId = CreateNodeId(address);

            // Фильтр
            var trigger = ConvertToDataChangeTrigger(device.DataChangeTrigger);
            // The stack's DataChangeFilter stores the deadband type as a uint, so the converted
            // enum is cast before being assigned below.
            var deadbandType = ConvertToDeadbandType(device.DeadbandType);
            // Trigger chooses which changes raise a notification: status only, status or value, or
            // also timestamp. DeadbandValue is read according to the deadband type. With Absolute
            // and a value of 0.5, a reading moving from 10.0 to 10.3 is suppressed, while one
            // moving to 10.6 is reported. With Percent, the value is a share of the item's
            // engineering range. With None, the value has no effect.
            var filter = new DataChangeFilter
            {
                DeadbandType = (uint)deadbandType,
                DeadbandValue = device.DeadbandValue,
                Trigger = trigger
            };

            // Элемент опроса
            var monitoredItem = new MonitoredItem
            {
                StartNodeId = startNodeId,
                Filter = filter,
                QueueSize = (uint)device.QueueSize,
                SamplingInterval = device.SampleInterval,
                Handle = new MonMonitoringItemHandle(address, info)
            };

            // The item is only built here and is not attached to any subscription in this method.
            // Its Handle carries a MonMonitoringItemHandle holding the original address and info,
            // so a received notification can be traced back to the address it was created for.
            return monitoredItem;
        }

        /// <summary>
        /// Конвертация режима сохранения истории в триггер
        /// </summary>
        /// <param name="trigger"></param>
        /// <returns></returns>
        public static DataChangeTrigger ConvertToDataChangeTrigger(MonOpcUaClientDataChangeTrigger trigger)
        {
            // One-to-one mapping to the stack's trigger; an unknown value throws
            // ArgumentOutOfRangeException with the parameter name.
            switch (trigger)
            {
                case MonOpcUaClientDataChangeTrigger.Status:
                    return DataChangeTrigger.Status;
                case MonOpcUaClientDataChangeTrigger.StatusValue:
                    return DataChangeTrigger.StatusValue;
                case MonOpcUaClientDataChangeTrigger.StatusValueTimestamp:
                    return DataChangeTrigger.StatusValueTimestamp;
                default:
                    throw new ArgumentOutOfRangeException(nameof(trigger), trigger, null);
            }
        }

        /// <summary>
        /// Конвертация режима порогового значения в DeadbandType
        /// </summary>
        /// <param name="deadbandType"></param>
        /// <returns></returns>
        public static DeadbandType ConvertToDeadbandType(MonOpcUaClientDeadbandType deadbandType)
        {
            // One-to-one mapping to the stack's DeadbandType; any other value throws.
            switch (deadbandType)
            {
                case MonOpcUaClientDeadbandType.None:
                    return DeadbandType.None;
                case MonOpcUaClientDeadbandType.Percent:
                    return DeadbandType.Percent;
                case MonOpcUaClientDeadbandType.Absolute:
                    return DeadbandType.Absolute;
                default:
                    // Thrown without a parameter name, unlike ConvertToDataChangeTrigger.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Выдать используемые выгрузочные метки 
        /// </summary>
        /// <returns></returns>
        public static TimestampsToReturn ConvertToTimestampToReturn(MonOpcUaClientTimestampSettings usedTimestamp)
        {
            // Only Source and Server are mapped; any other value of the settings enum reaches the
            // default branch.
            switch (usedTimestamp)
            {
                case MonOpcUaClientTimestampSettings.Source:
                    return TimestampsToReturn.Source;
                case MonOpcUaClientTimestampSettings.Server:
                    return TimestampsToReturn.Server;

                default:
                    // Thrown without a parameter name or message.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Discovers the endpoints asynchronous.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <returns></returns>
        public static async Task<IList<EndpointDescription>> DiscoverEndpointsAsync(string discoveryUrl, int operationTimeout, CancellationToken cancellationToken)
        {
            // Asynchronous twin of DiscoverEndpoints, with the same https suffix rule, timeout
            // override and scheme filter.
            if (discoveryUrl.StartsWith("https") && !discoveryUrl.EndsWith("/discovery"))
            {
                discoveryUrl += "/discovery";
            }

            // parse the selected URL.
            var uri = new Uri(discoveryUrl);
            var configuration = EndpointConfiguration.Create();
            if (operationTimeout > 0)
            {
                configuration.OperationTimeout = operationTimeout;
            }

            var result = new List<EndpointDescription>();

            // Connect to the server's discovery endpoint and find the available configuration.  
            using (var client = DiscoveryClient.Create(uri, configuration))
            {
                // ConfigureAwait(false) lets the rest of the method, the filtering and disposal of
                // the client, resume without returning to the caller's synchronization context.
                var endpoints = await client.GetEndpointsAsync(null).ConfigureAwait(false);

                foreach (var endpoint in endpoints)
                {
                    if (endpoint.EndpointUrl.StartsWith(uri.Scheme))
                        result.Add(endpoint);
                }
            }

            // Returns the List itself as an IList, whereas the blocking version copies the results
            // into an array.
            return result;
        }
    }
}
