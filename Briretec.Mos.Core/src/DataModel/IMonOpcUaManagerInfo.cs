/*
 * OPC UA server settings as seen through the object tree: TCP endpoint, security policies and
 * certificates, session, subscription, message and history limits, browse options for tag, time
 * series and expression properties, and aliases. Most values have setters. The endpoint URL, the
 * four policies, the certificate members and the alias list are read-only here. The view also
 * carries a slot number like the other manager views.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.DataModel
{
    public interface IMonOpcUaManagerInfo : IMonObjectTreeManagerInfo, IMonSlotIndexHolder
    {
        bool IsTcpEnabled { get; set; }

        ushort TcpPort { get; set; }

        string TcpEndpointUrl { get; }

        int ChannelLifetime { get; set; }

        bool AllowAnonymousLogin { get; set; }

        int SecurityTokenLifetime { get; set; }

        /// <summary>
        /// One policy object per standard OPC UA security policy name; getters only, so they cannot
        /// be replaced through this interface.
        /// </summary>
        MonOpcUaSecurityPolicy NoneSecurityPolicy { get; }

        MonOpcUaSecurityPolicy Basic128Rsa15SecurityPolicy { get; }

        MonOpcUaSecurityPolicy Basic256SecurityPolicy { get; }

        MonOpcUaSecurityPolicy Basic256Sha256SecurityPolicy { get; }

        IEnumerable<MonX509Certificate> Certificates { get; }

        MonX509Bundle ServerCertificate { get; }

        bool AutoAddClientCertificate { get; set; }

        MonSslVerificationMode ClientCertificateVerificationMode { get; set; }

        int MaxNotificationQueueSize { get; set; }

        int MaxMessageQueueSize { get; set; }

        int MaxNotificationsPerPublish { get; set; }

        int MinSessionTimeout { get; set; }

        int MaxSessionTimeout { get; set; }

        int MaxSessionCount { get; set; }

        int MaxBrowseContinuationPoints { get; set; }

        int MinSubscriptionLifetime { get; set; }

        int MaxSubscriptionLifetime { get; set; }

        int MinPublishingInterval { get; set; }

        int MaxPublishingInterval { get; set; }

        int MinSamplingInterval { get; set; }

        int MaxSubscriptionCount { get; set; }

        int OperationTimeout { get; set; }

        int MaxStringLength { get; set; }

        int MaxByteStringLength { get; set; }

        int MaxArrayLength { get; set; }

        int MaxMessageSize { get; set; }

        int MaxBufferSize { get; set; }

        bool BrowseTagProperties { get; set; }

        bool BrowseTagGroupProperties { get; set; }

        MonServerObjectsAccessMode ServerObjectsAccessMode { get; set; }

        bool AllowAnonymousServerObjectsAccess { get; set; }

        bool BrowseTimeSeriesProperties { get; set; }

        bool BrowseTimeSeriesGroupProperties { get; set; }

        bool BrowseExpressionProperties { get; set; }

        bool BrowseExpressionGroupProperties { get; set; }

        /// <summary>
        /// Alias entries can only be enumerated here; AliasMode and AliasMaxExecutionTime below are
        /// the settable values that go with them.
        /// </summary>
        IEnumerable<MonOpcUaAlias> Aliases { get; }

        MonOpcUaAliasMode AliasMode { get; set; }

        int AliasMaxExecutionTime { get; set; }

        int MaxHistoryContinuationPoints { get; set; }

        /// <summary>
        /// The two history limits use long, unlike the int limits above, so they can hold larger
        /// values.
        /// </summary>
        long MinHistoryProcessingInterval { get; set; }

        long MaxHistoryTimeDomain { get; set; }
    }
}
