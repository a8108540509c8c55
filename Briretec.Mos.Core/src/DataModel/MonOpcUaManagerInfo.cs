/*
 * Holds a flat snapshot of the OPC UA manager's settings for the object tree. Configure first
 * checks the context for null, then copies each property of the class from the context's
 * OpcUaManager in one pass. Nothing here computes, clamps or validates a value, so each property
 * carries what the manager reported at that moment. The setters stay public, so a caller can also
 * fill or change the object without a context.
 */
using System;
using System.Collections.Generic;

using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.DataModel
{
    public class MonOpcUaManagerInfo : MonObjectTreeManagerInfo, IMonOpcUaManagerInfo

	{
        /// <summary>
        /// context.OpcUaManager is read again for every property, so the context must expose a
        /// manager or the first read fails. The order of the copies has no effect, because no
        /// property depends on another.
        /// </summary>
        public override void Configure([NotNull] IMonContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            IsTcpEnabled = context.OpcUaManager.IsTcpEnabled;
            TcpPort = context.OpcUaManager.TcpPort;
            TcpEndpointUrl = context.OpcUaManager.TcpEndpointUrl;
            ChannelLifetime = context.OpcUaManager.ChannelLifetime;
            AllowAnonymousLogin = context.OpcUaManager.AllowAnonymousLogin;
            SecurityTokenLifetime = context.OpcUaManager.SecurityTokenLifetime;
            NoneSecurityPolicy = context.OpcUaManager.NoneSecurityPolicy;
            Basic128Rsa15SecurityPolicy = context.OpcUaManager.Basic128Rsa15SecurityPolicy;
            Basic256SecurityPolicy = context.OpcUaManager.Basic256SecurityPolicy;
            Basic256Sha256SecurityPolicy = context.OpcUaManager.Basic256Sha256SecurityPolicy;
            // Certificates and Aliases receive the manager's sequences as returned; no list is
            // built or copied here.
            Certificates = context.OpcUaManager.Certificates;
            ServerCertificate = context.OpcUaManager.ServerCertificate;
            AutoAddClientCertificate = context.OpcUaManager.AutoAddClientCertificate;
            ClientCertificateVerificationMode = context.OpcUaManager.ClientCertificateVerificationMode;
            MaxNotificationQueueSize = context.OpcUaManager.MaxNotificationQueueSize;
            MaxMessageQueueSize = context.OpcUaManager.MaxMessageQueueSize;
            MaxNotificationsPerPublish = context.OpcUaManager.MaxNotificationsPerPublish;
            MinSessionTimeout = context.OpcUaManager.MinSessionTimeout;
            MaxSessionTimeout = context.OpcUaManager.MaxSessionTimeout;
            MaxSessionCount = context.OpcUaManager.MaxSessionCount;
            MaxBrowseContinuationPoints = context.OpcUaManager.MaxBrowseContinuationPoints;
            MinSubscriptionLifetime = context.OpcUaManager.MinSubscriptionLifetime;
            MaxSubscriptionLifetime = context.OpcUaManager.MaxSubscriptionLifetime;
            MinPublishingInterval = context.OpcUaManager.MinPublishingInterval;
            MaxPublishingInterval = context.OpcUaManager.MaxPublishingInterval;
            MinSamplingInterval = context.OpcUaManager.MinSamplingInterval;
            MaxSubscriptionCount = context.OpcUaManager.MaxSubscriptionCount;
            OperationTimeout = context.OpcUaManager.OperationTimeout;
            MaxStringLength = context.OpcUaManager.MaxStringLength;
            MaxByteStringLength = context.OpcUaManager.MaxByteStringLength;
            MaxArrayLength = context.OpcUaManager.MaxArrayLength;
            MaxMessageSize = context.OpcUaManager.MaxMessageSize;
            MaxBufferSize = context.OpcUaManager.MaxBufferSize;
            BrowseTagProperties = context.OpcUaManager.BrowseTagProperties;
            BrowseTagGroupProperties = context.OpcUaManager.BrowseTagGroupProperties;
            ServerObjectsAccessMode = context.OpcUaManager.ServerObjectsAccessMode;
            AllowAnonymousServerObjectsAccess = context.OpcUaManager.AllowAnonymousServerObjectsAccess;
            BrowseTimeSeriesProperties = context.OpcUaManager.BrowseTimeSeriesProperties;
            BrowseTimeSeriesGroupProperties =  context.OpcUaManager.BrowseTimeSeriesGroupProperties;
            BrowseExpressionProperties = context.OpcUaManager.BrowseExpressionProperties;
            BrowseExpressionGroupProperties = context.OpcUaManager.BrowseExpressionGroupProperties;
            Aliases = context.OpcUaManager.Aliases;
            AliasMode = context.OpcUaManager.AliasMode;
            AliasMaxExecutionTime = context.OpcUaManager.AliasMaxExecutionTime;
            MaxHistoryContinuationPoints = context.OpcUaManager.MaxHistoryContinuationPoints;
            MinHistoryProcessingInterval = context.OpcUaManager.MinHistoryProcessingInterval;
            MaxHistoryTimeDomain = context.OpcUaManager.MaxHistoryTimeDomain;
        }

        /// <summary>
        /// Endpoint settings. TcpPort is an unsigned 16-bit value, so it holds 0 to 65535 and
        /// cannot be negative.
        /// </summary>
        public bool IsTcpEnabled { get; set; }
        public ushort TcpPort { get; set; }
        public string TcpEndpointUrl { get; set; }

        /// <summary>
        /// The four security policies are held as separate properties here, one for each policy
        /// name, filled from the manager's matching properties.
        /// </summary>
        public int ChannelLifetime { get; set; }
        public bool AllowAnonymousLogin { get; set; }
        public int SecurityTokenLifetime { get; set; }
        public MonOpcUaSecurityPolicy NoneSecurityPolicy { get; set; }
        public MonOpcUaSecurityPolicy Basic128Rsa15SecurityPolicy { get; set; }
        public MonOpcUaSecurityPolicy Basic256SecurityPolicy { get; set; }
        public MonOpcUaSecurityPolicy Basic256Sha256SecurityPolicy { get; set; }
        public IEnumerable<MonX509Certificate> Certificates { get; set; }
        public MonX509Bundle ServerCertificate { get; set; }

        /// <summary>
        /// Client certificate settings are copied as given; how verification uses them is decided
        /// by the manager, not by this class.
        /// </summary>
        public bool AutoAddClientCertificate { get; set; }
        public MonSslVerificationMode ClientCertificateVerificationMode { get; set; }

        /// <summary>
        /// Quality-of-service limits are stored as plain integers. No ordering is enforced between
        /// pairs such as MinSessionTimeout and MaxSessionTimeout or MinPublishingInterval and
        /// MaxPublishingInterval, so they keep whatever the manager reported.
        /// </summary>
        public int MaxNotificationQueueSize { get; set; }
        public int MaxMessageQueueSize { get; set; }
        public int MaxNotificationsPerPublish { get; set; }
        public int MinSessionTimeout { get; set; }
        public int MaxSessionTimeout { get; set; }
        public int MaxSessionCount { get; set; }
        public int MaxBrowseContinuationPoints { get; set; }
        public int MinSubscriptionLifetime { get; set; }
        public int MaxSubscriptionLifetime { get; set; }
        public int MinPublishingInterval { get; set; }
        public int MaxPublishingInterval { get; set; }
        public int MinSamplingInterval { get; set; }
        public int MaxSubscriptionCount { get; set; }
        public int OperationTimeout { get; set; }
        public int MaxStringLength { get; set; }
        public int MaxByteStringLength { get; set; }
        public int MaxArrayLength { get; set; }
        public int MaxMessageSize { get; set; }
        public int MaxBufferSize { get; set; }

        /// <summary>
        /// Browse flags for tags and tag groups are taken from the manager unchanged.
        /// </summary>
        public bool BrowseTagProperties { get; set; }
        public bool BrowseTagGroupProperties { get; set; }

        /// <summary>
        /// Server object access mode and its anonymous-access flag are copied together in
        /// Configure.
        /// </summary>
        public MonServerObjectsAccessMode ServerObjectsAccessMode { get; set; }
        public bool AllowAnonymousServerObjectsAccess { get; set; }

        /// <summary>
        /// Browse flags for time series and expressions, both item and group level, mirror the
        /// manager's values.
        /// </summary>
        public bool BrowseTimeSeriesProperties { get; set; }
        public bool BrowseTimeSeriesGroupProperties { get; set; }

        public bool BrowseExpressionProperties { get; set; }
        public bool BrowseExpressionGroupProperties { get; set; }

        /// <summary>
        /// Alias list, alias mode and the alias execution limit; Aliases is the manager's sequence
        /// itself.
        /// </summary>
        public IEnumerable<MonOpcUaAlias> Aliases { get; set; }
        public MonOpcUaAliasMode AliasMode { get; set; }
        public int AliasMaxExecutionTime { get; set; }

        /// <summary>
        /// History limits; the two intervals are 64-bit values, unlike the 32-bit limits above.
        /// </summary>
        public int MaxHistoryContinuationPoints { get; set; }
        public long MinHistoryProcessingInterval { get; set; }
        public long MaxHistoryTimeDomain { get; set; }
    }
}
