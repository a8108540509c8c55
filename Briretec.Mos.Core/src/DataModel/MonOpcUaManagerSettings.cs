/*
 * Holds the OPC UA manager's settings in a form that can be serialized, with defaults taken from
 * MonOpcUaManager constants. An instance comes either from the internal manager constructor or
 * from Json.NET through the JsonConstructor. The manager constructor passes the policies,
 * certificates and aliases through the JSON constructor and then copies the other settings one by
 * one. Json.NET sets the remaining members through their setters, so members absent from the JSON
 * keep their initializer defaults. It holds the security policies as one array and answers the
 * interface's four policy properties by searching it by name. Configure throws, so the type is
 * never filled from a context.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Security;

using Newtonsoft.Json;

namespace Briretec.Mos.Core.DataModel
{
    public class MonOpcUaManagerSettings : MonObjectTreeManagerInfo, IMonOpcUaManagerInfo
    {
        #region Endpoints

        /// <summary>
        /// Property initializers run before either constructor body. A member missing from the JSON
        /// therefore keeps the default shown here, and the manager constructor then overwrites it.
        /// </summary>
        public bool IsTcpEnabled { get; set; } = true;
        public ushort TcpPort { get; set; } = MonOpcUaManager.DEFAULT_TCP_UA_PORT;

        #endregion

        #region Server security

        public bool AllowAnonymousLogin { get; set; } = true;

        /// <summary>
        /// Policies, certificates and aliases have private setters, so only a constructor sets
        /// them.
        /// </summary>
        public MonOpcUaSecurityPolicy[] SecurityPolicies { get; private set; }
		public IEnumerable<MonX509Certificate> Certificates { get; private set; }
		public string TcpEndpointUrl { get; set; }

        /// <summary>
        /// Each explicit implementation searches the array by policy name with First. The array
        /// must be non-null and contain an entry with each of the four names, or First throws. With
        /// duplicate names, the earliest entry wins.
        /// </summary>
        MonOpcUaSecurityPolicy IMonOpcUaManagerInfo.NoneSecurityPolicy => SecurityPolicies.First(x => x.Policy == "None");
        MonOpcUaSecurityPolicy IMonOpcUaManagerInfo.Basic128Rsa15SecurityPolicy => SecurityPolicies.First(x => x.Policy == "Basic128Rsa15");
        MonOpcUaSecurityPolicy IMonOpcUaManagerInfo.Basic256SecurityPolicy => SecurityPolicies.First(x => x.Policy == "Basic256");
        MonOpcUaSecurityPolicy IMonOpcUaManagerInfo.Basic256Sha256SecurityPolicy  => SecurityPolicies.First(x => x.Policy == "Basic256Sha256");

        /// <summary>
        /// Gives ServerCertificate a separate converter type through the ClientConverter setting of
        /// MonJsonMemberSettings.
        /// </summary>
        [MonJsonMemberSettings(ClientConverter = typeof(MonX509BundleHidePrivateKeyJsonConverter))]

        public MonX509Bundle ServerCertificate { get; set; }

		public bool AutoAddClientCertificate { get; set; } = true;

        public MonSslVerificationMode ClientCertificateVerificationMode { get; set; } = MonSslVerificationMode.CertificateThumbprint;

        #endregion

        #region QoS

        public int MaxNotificationQueueSize { get; set; } = MonOpcUaManager.DEFAULT_MAX_NOTIFICATION_QUEUE_SIZE;
        public int MaxMessageQueueSize { get; set; } = MonOpcUaManager.DEFAULT_MAX_MESSAGE_QUEUE_SIZE;

        public int MaxNotificationsPerPublish { get; set; } = MonOpcUaManager.DEFAULT_MAX_NOTIFICATIONS_PER_PUBLISH;
        public int MinSessionTimeout { get; set; } = MonOpcUaManager.DEFAULT_MIN_SESSION_TIMEOUT;
        public int MaxSessionTimeout { get; set; } = MonOpcUaManager.DEFAULT_MAX_SESSION_TIMEOUT;
        public int MaxSessionCount { get; set; } = MonOpcUaManager.DEFAULT_MAX_SESSION_COUNT;
        public int MaxBrowseContinuationPoints { get; set; } = MonOpcUaManager.DEFAULT_MAX_BROWSE_CONTINUATION_POINTS;

        public int MinSubscriptionLifetime { get; set; } = MonOpcUaManager.DEFAULT_MIN_SUBSCRIPTION_LIFETIME;
		public int MaxSubscriptionLifetime { get; set; } = MonOpcUaManager.DEFAULT_MAX_SUBSCRIPTION_LIFETIME;

        public int MinPublishingInterval { get; set; } = MonOpcUaManager.DEFAULT_MIN_PUBLISHING_INTERVAL;
        public int MaxPublishingInterval { get; set; } = MonOpcUaManager.DEFAULT_MAX_PUBLISHING_INTERVAL;
        /// <summary>
        /// Has no initializer, so it starts at 0 unless set. The same holds for
        /// MinHistoryProcessingInterval and MaxHistoryTimeDomain at the end.
        /// </summary>
        public int MinSamplingInterval { get; set; }

        public int OperationTimeout { get; set; } = MonOpcUaManager.DEFAULT_OPERATION_TIMEOUT;
        public int MaxStringLength { get; set; } = MonOpcUaManager.DEFAULT_MAX_STRING_LENGTH;
        public int MaxByteStringLength { get; set; } = MonOpcUaManager.DEFAULT_MAX_BYTE_STRING_LENGTH;
        public int MaxArrayLength { get; set; } = MonOpcUaManager.DEFAULT_MAX_ARRAY_LENGTH;
        public int MaxMessageSize { get; set; } = MonOpcUaManager.DEFAULT_MAX_MESSAGE_SIZE;
        public int MaxBufferSize { get; set; } = MonOpcUaManager.DEFAULT_MAX_BUFFER_SIZE;

		public int ChannelLifetime { get; set; } = MonOpcUaManager.DEFAULT_CHANNEL_LIFETIME;
		public int SecurityTokenLifetime { get; set; } = MonOpcUaManager.DEFAULT_SECURITY_TOKEN_LIFETIME;
        public int MaxSubscriptionCount { get; set; } = MonOpcUaManager.DEFAULT_MAX_SUBSCRIPTION_COUNT;

        #endregion

        #region Briretec Configuration

        /// <summary>
        /// Not among the values the manager constructor copies, so it keeps its default unless set
        /// directly or read from JSON.
        /// </summary>
        public MonConfigurationMethodsAccessMode ConfigurationMethodsAccessMode { get; set; }

        public bool BrowseTagProperties { get; set; } = false;
        public bool BrowseTagGroupProperties { get; set; } = false;
        
        /// <summary>
        /// Defaults to read-only server object access with anonymous access allowed, until a
        /// manager or JSON supplies other values.
        /// </summary>
        public MonServerObjectsAccessMode ServerObjectsAccessMode { get; set; } = MonServerObjectsAccessMode.ReadOnly;
        public bool AllowAnonymousServerObjectsAccess { get; set; } = true;
        
        public bool BrowseTimeSeriesProperties { get; set; } = false;
        public bool BrowseTimeSeriesGroupProperties { get; set; } = false;
        
        public bool BrowseExpressionProperties { get; set; } = false;
        public bool BrowseExpressionGroupProperties { get; set; } = false;
        
        public IEnumerable<MonOpcUaAlias> Aliases { get; private set; }
        public MonOpcUaAliasMode AliasMode { get; set; }
        /// <summary>
        /// AliasMode has no initializer and starts at its type's default, while the execution limit
        /// starts at the manager's constant.
        /// </summary>
        public int AliasMaxExecutionTime { get; set; } = MonOpcUaManager.DEFAULT_ALIAS_MAX_EXECUTION_TIME;

        public int MaxHistoryContinuationPoints { get; set; } = MonOpcUaManager.DEFAULT_MAX_HISTORY_CONTINUATION_POINTS;
        public long MinHistoryProcessingInterval { get; set; }
        public long MaxHistoryTimeDomain { get; set; }

        #endregion

        /// <summary>
        /// Json.NET calls this constructor because the three members have private setters, matching
        /// each parameter to a JSON property by name. The values are assigned as given, including
        /// null.
        /// </summary>
        [JsonConstructor]
        internal MonOpcUaManagerSettings(MonOpcUaSecurityPolicy[] securityPolicies, IEnumerable<MonX509Certificate> certificates, IEnumerable<MonOpcUaAlias> aliases)
        {
            SecurityPolicies = securityPolicies;
            Certificates = certificates;
            Aliases = aliases;
        }
        /// <summary>
        /// Reads GetSecurityPolicies, Certificates and Aliases from the live manager first, through
        /// the JSON constructor. It then copies each remaining setting, replacing the initializer
        /// defaults.
        /// </summary>
        internal MonOpcUaManagerSettings(MonOpcUaManager manager)
            : this(manager.GetSecurityPolicies(), manager.Certificates, manager.Aliases)
        {
            IsTcpEnabled = manager.IsTcpEnabled;
            AllowAnonymousLogin = manager.AllowAnonymousLogin;
            MaxMessageQueueSize = manager.MaxMessageQueueSize;
            MaxNotificationQueueSize = manager.MaxNotificationQueueSize;
            MaxNotificationsPerPublish = manager.MaxNotificationsPerPublish;
            MaxSessionCount = manager.MaxSessionCount;
            MaxSessionTimeout = manager.MaxSessionTimeout;
            MinSessionTimeout = manager.MinSessionTimeout;
            TcpPort = manager.TcpPort;
            TcpEndpointUrl = manager.TcpEndpointUrl;
            ServerObjectsAccessMode = manager.ServerObjectsAccessMode;
            AllowAnonymousServerObjectsAccess = manager.AllowAnonymousServerObjectsAccess;
            BrowseTagProperties = manager.BrowseTagProperties;
            BrowseTagGroupProperties = manager.BrowseTagGroupProperties;
            BrowseTimeSeriesProperties = manager.BrowseTimeSeriesProperties;
            BrowseTimeSeriesGroupProperties = manager.BrowseTimeSeriesGroupProperties;
            BrowseExpressionProperties = manager.BrowseExpressionProperties;
            BrowseExpressionGroupProperties = manager.BrowseExpressionGroupProperties;
            MaxBrowseContinuationPoints = manager.MaxBrowseContinuationPoints;
            MinSubscriptionLifetime = manager.MinSubscriptionLifetime;
            MaxSubscriptionLifetime = manager.MaxSubscriptionLifetime;
            MinPublishingInterval = manager.MinPublishingInterval;
            MaxPublishingInterval = manager.MaxPublishingInterval;
            MinSamplingInterval = manager.MinSamplingInterval;
            AutoAddClientCertificate = manager.AutoAddClientCertificate;
            ClientCertificateVerificationMode = manager.ClientCertificateVerificationMode;
            AliasMode = manager.AliasMode;
            AliasMaxExecutionTime = manager.AliasMaxExecutionTime;
            ServerCertificate = manager.ServerCertificate;
            ChannelLifetime = manager.ChannelLifetime;
            OperationTimeout = manager.OperationTimeout;
            MaxStringLength = manager.MaxStringLength;
            MaxByteStringLength = manager.MaxByteStringLength;
            MaxArrayLength = manager.MaxArrayLength;
            MaxMessageSize = manager.MaxMessageSize;
            MaxBufferSize = manager.MaxBufferSize;
            SecurityTokenLifetime = manager.SecurityTokenLifetime;
            MaxSubscriptionCount = manager.MaxSubscriptionCount; 
            MaxHistoryContinuationPoints = manager.MaxHistoryContinuationPoints;
            MinHistoryProcessingInterval = manager.MinHistoryProcessingInterval;
            MaxHistoryTimeDomain = manager.MaxHistoryTimeDomain;
        }

        /// <summary>
        /// Throws NotSupportedException; these settings come from a manager or from JSON, never
        /// from a context.
        /// </summary>
        public override void Configure(IMonContext context)
        {
            throw new NotSupportedException();
        }
    }
}
