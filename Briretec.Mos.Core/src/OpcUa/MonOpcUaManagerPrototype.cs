/*
 * Holds editable snapshots of OPC UA server state. The manager prototype reads each server setting
 * from the live manager once, in its constructor. The alias prototype captures an alias's
 * namespace index, pattern, replacement and type. It builds a new alias through the owning
 * manager's CreateAliasInternal, and its Fill override then writes the captured values back.
 * Aliases live in a hashed collection keyed by numeric id, which can also propose the next free
 * id. The partial manager declaration adds the node and certificate-owner interfaces.
 */
using System.Collections.Generic;
using Briretec.Common;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.OpcUa
{
    public sealed partial class MonOpcUaManager :
        MonManagerBase<Runtime.IMonRuntimeOpcUaManager, MonOpcUaManagerPrototype>,

        IMonHierarchicalNodeInternal<MonThumbprintId, MonX509Certificate>,
        IMonX509CertificateOwnerInternal
    {
    }

    /// <summary>
    /// The settings are plain auto-properties with no validation or change logic. Setting one
    /// changes only the prototype, not the manager it was read from.
    /// </summary>
    public sealed class MonOpcUaManagerPrototype :
        MonManagerPrototype<MonOpcUaManager>
    {
        /// <summary>
        /// The manager and mode go to the base first. Each setting is then read from the manager
        /// once. Each property is independent, so the order of these assignments has no effect on
        /// the result.
        /// </summary>
        internal MonOpcUaManagerPrototype(MonOpcUaManager manager, MonPrototypeMode mode) : base(manager, mode)
        {
            IsTcpEnabled = manager.IsTcpEnabled;
            AllowAnonymousLogin = manager.AllowAnonymousLogin;
            TcpPort = manager.TcpPort;
            MaxNotificationQueueSize = manager.MaxNotificationQueueSize;
            MaxMessageQueueSize = manager.MaxMessageQueueSize;
            MaxNotificationsPerPublish = manager.MaxNotificationsPerPublish;
            MinSessionTimeout = manager.MinSessionTimeout;
            MaxSessionTimeout = manager.MaxSessionTimeout;
            MaxSessionCount = manager.MaxSessionCount;
            ChannelLifetime = manager.ChannelLifetime;
            ServerCertificate = manager.ServerCertificate;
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

        public bool IsTcpEnabled { get; set; }
        public bool AllowAnonymousLogin { get; set; }
        /// <summary>
        /// The port is a ushort, so any value set here falls in 0 to 65535.
        /// </summary>
        public ushort TcpPort { get; set; }
        public int MaxNotificationQueueSize { get; set; }
        public int MaxMessageQueueSize { get; set; }
        public int MaxNotificationsPerPublish { get; set; }
        public int MinSessionTimeout { get; set; }
        public int MaxSessionTimeout { get; set; }
        public int MaxSessionCount { get; set; }
        public int ChannelLifetime { get; set; }
        public int OperationTimeout { get; set; }
        public int MaxStringLength { get; set; }
        public int MaxByteStringLength { get; set; }
        public int MaxArrayLength { get; set; }
        public int MaxMessageSize { get; set; }
        public int MaxBufferSize { get; set; }
        public int SecurityTokenLifetime { get; set; }
        public MonX509Bundle ServerCertificate { get; set; }
        public MonServerObjectsAccessMode ServerObjectsAccessMode { get; set; }
        public bool AllowAnonymousServerObjectsAccess { get; set; }
        public bool BrowseTagProperties { get; set; }
        public bool BrowseTagGroupProperties { get; set; }
        public bool BrowseTimeSeriesProperties { get; set; }
        public bool BrowseTimeSeriesGroupProperties { get; set; }
        public bool BrowseExpressionProperties { get; set; }
        public bool BrowseExpressionGroupProperties { get; set; }
        public int MaxBrowseContinuationPoints { get; set; }
        public int MinSubscriptionLifetime { get; set; }
        public int MaxSubscriptionLifetime { get; set; }
        public int MinPublishingInterval { get; set; }
        public int MaxPublishingInterval { get; set; }
        public int MinSamplingInterval { get; set; }
        public bool AutoAddClientCertificate { get; set; }
        public MonSslVerificationMode ClientCertificateVerificationMode { get; set; }
        public MonOpcUaAliasMode AliasMode { get; set; }
        public int AliasMaxExecutionTime { get; set; }
        public int MaxSubscriptionCount { get; set; }
        public int MaxHistoryContinuationPoints { get; set; }

        /// <summary>
        /// Unlike the other numeric settings, the two history values are longs. They copy the
        /// manager's values unchanged.
        /// </summary>
        public long MinHistoryProcessingInterval { get; set; }

        public long MaxHistoryTimeDomain { get; set; }
    }

    /// <summary>
    /// This prototype holds one alias's four values. It can recreate the alias through the manager
    /// named as its owner.
    /// </summary>
    public sealed class MonOpcUaAliasPrototype :
        MonObjectPrototype<MonOpcUaManager, MonOpcUaAlias, MonNumericId>,
        IMonOpcUaAliasPrototype,
        IMonCommonOpcUaAlias
    {
        private int namespaceIndex;

        /// <summary>
        /// The setter only stores the value, with no check or notification. The same holds for
        /// Pattern, Replacement and Type.
        /// </summary>
        public int NamespaceIndex { get { return namespaceIndex; } set { { } namespaceIndex = value; } }

        private string pattern;

        public string Pattern { get { return pattern; } set { { } pattern = value; } }

        private string replacement;

        public string Replacement { get { return replacement; } set { { } replacement = value; } }

        private MonOpcUaAliasType type;

        public MonOpcUaAliasType Type { get { return type; } set { { } type = value; } }

        /// <summary>
        /// Reads the four alias values from an existing alias, after the base constructor has
        /// handled the shared prototype state.
        /// </summary>
        internal MonOpcUaAliasPrototype(MonOpcUaAlias original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            NamespaceIndex = original.NamespaceIndex;
            Pattern = original.Pattern;
            Replacement = original.Replacement;
            Type = original.Type;
        }


        /// <summary>
        /// Json.NET uses this constructor during deserialization. It passes only the original id,
        /// child prototypes and settings to the base. Json.NET can then set the four alias values
        /// through their public setters, since they are not constructor parameters.
        /// </summary>
        [JsonConstructor]
        private MonOpcUaAliasPrototype(MonNumericId originalId, IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }


        /// <summary>
        /// Creation goes through the owner's CreateAliasInternal, which gets the new id and
        /// options, rather than through a constructor call here.
        /// </summary>
        protected override MonOpcUaAlias CreateObject(MonOpcUaManager owner, MonNumericId newId,
            MonInstanceOptions options)
        {
            return owner.CreateAliasInternal(newId, options);
        }

        protected override void Fill(MonOpcUaAlias newObject)
        {
            // The base fill runs first, and then the alias-specific values are written onto the
            // new object.
            base.Fill(newObject);

            newObject.NamespaceIndex = NamespaceIndex;
            newObject.Pattern = Pattern;
            newObject.Replacement = Replacement;
            newObject.Type = Type;
        }
    }


    /// <summary>
    /// An alias collection for one manager, built with the hashed internal kind. Ids come from the
    /// numeric-id base, so GetNextId gives 1 for an empty collection.
    /// </summary>
    public sealed class MonOpcUaAliasCollection :
        MonNumericIdObjectCollection<MonOpcUaAlias, MonOpcUaManager>
    {
        public MonOpcUaAliasCollection(MonOpcUaManager owner, IEnumerable<MonOpcUaAlias> items)
            : base(owner, items, MonInternalCollectionKind.HashedCollection)
        {
        }
    }
}
