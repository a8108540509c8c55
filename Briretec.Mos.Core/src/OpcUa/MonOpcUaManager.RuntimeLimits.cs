/*
 * Holds part of the OPC-UA manager's configuration surface. Three private fields (TCP enablement,
 * TCP port, anonymous login) and the restart token and queue-size fields are stored on this object
 * with change- and transaction-tracking attributes. The public protection and history limits keep
 * no state of their own. Each one reads and writes the matching member of `_runtime` through
 * `IMonRuntimeOpcUaManager`. While `_runtime` is null, reads return the type's default and writes
 * are dropped. So `_runtime` has to be set before these limits are assigned if the values are to
 * be kept.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using CsvHelper;
using Briretec.Common;
using Briretec.Common.License;
using Briretec.Common.Reflection;
using Briretec.Mos.Core.Async;
using Briretec.Mos.Core.Data;
using Briretec.Mos.Core.Data.Buffer;
using Briretec.Mos.Core.Data.Relational;
using Briretec.Mos.Core.Data.Store;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Logging;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.OpcUa.Branding;
using Briretec.Mos.Core.OpcUa.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Presentation;
using Briretec.Mos.Core.Resources;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Security.AccessControl;
using Briretec.Mos.Core.Serialization;
using Briretec.Mos.Core.Services;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utility;
using Briretec.Uopc.Ua;
using Briretec.Uopc.Ua.Export;
using Newtonsoft.Json;
using NLog;
using NodaTime;
using NodaTime.TimeZones;
using Opc.Ua;
using Opc.Ua.Export;
using Opc.Ua.Server;
using PostSharp.Patterns.Diagnostics;
using MonOpcUaHelper = Briretec.Mos.Core.OpcUa.Utility.MonOpcUaHelper;


namespace Briretec.Mos.Core.OpcUa
{
    /// <summary>
    /// OPC-UA Manager
    /// </summary>
    [MonObjectMetadata(typeof(MonObjectMetadata), PropertiesResourceKey = nameof(MosObjectRes.OpcUaProperties), PropertyOrderResourceKey = nameof(MosObjectRes.OpcUaPropertiesOrder))]
    [NLogLogger]
    public sealed partial class MonOpcUaManager : MonManagerBase<IMonRuntimeOpcUaManager, MonOpcUaManagerPrototype>, IMonX509CertificateOwnerInternal
    {
        /// <summary>
        /// Marked with `AttributeExclude = true` so the PostSharp `Log` aspect is not applied to
        /// the logger field itself.
        /// </summary>
        [Log(AttributeExclude = true)] private Logger _logger;

        /// <summary>
        /// Flagged with the `ChildTrigger` behavior and readable under the `MonPublicUser` internal
        /// role. Unlike the runtime-backed limits below, the value lives in this field, so it
        /// survives while no runtime exists.
        /// </summary>
        [GrantAccessTermInternalRole("MonPublicUser")]
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryGeneral),
            DisplayNameKey = nameof(MosObjectRes.IsTcpEnabledDisplayName),
            DescriptionKey = nameof(MosObjectRes.IsTcpEnabledDescription),
            DisplayOrder = 1,
            Behaviors = new[] {"ChildTrigger"})]
        [ChangeTracking(NamingContainer = "Parent")]
        [GetSetMaintenanceInterceptor(AutoReset = true), TransactionTracking]
        private bool _isTcpEnabled;

        /// <summary>
        /// As a `ushort` the port is limited to 0–65535 by its type. Text input is converted
        /// through `TcpPortTypeConverter` rather than the default numeric converter.
        /// </summary>
        [GrantAccessTermInternalRole("MonPublicUser")]
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryGeneral),
            DisplayNameKey = nameof(MosObjectRes.TcpPortDisplayName),
            DescriptionKey = nameof(MosObjectRes.TcpPortDescription),
            DisplayOrder = 2,
            TypeConverterType = typeof(TcpPortTypeConverter))]
        [ChangeTracking(NamingContainer = "Parent")]
        [GetSetMaintenanceInterceptor(AutoReset = true), TransactionTracking]
        private ushort _tcpPort;

        /// <summary>
        /// Tracked like `_isTcpEnabled`: it uses the `ChildTrigger` behavior and an interceptor
        /// with `AutoReset = true`, and its value is stored here rather than on the runtime.
        /// </summary>
        [GrantAccessTermInternalRole("MonPublicUser")]
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryGeneral),
            DisplayNameKey = nameof(MosObjectRes.AllowAnonymousLoginDisplayName),
            DescriptionKey = nameof(MosObjectRes.AllowAnonymousLoginDescription),
            DisplayOrder = 3,
            Behaviors = new[] {"ChildTrigger"})]
        [ChangeTracking(NamingContainer = "Parent")]
        [GetSetMaintenanceInterceptor(AutoReset = true), TransactionTracking]
        private bool _allowAnonymousLogin;

        /// <summary>
        /// Each runtime-backed property follows one pattern. The getter casts `_runtime` to
        /// `IMonRuntimeOpcUaManager` and uses `?.` and `??` to fall back to the default. The setter
        /// checks for null before forwarding. Only the category and type differ between them.
        /// </summary>
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryProtection),
            DisplayNameKey = nameof(MosObjectRes.MaxSubscriptionLifetimeDisplayName),
            DescriptionKey = nameof(MosObjectRes.MaxSubscriptionLifetimeDescription))]
        [FireChanged, TransactionTracking]
        [NotifyParentProperty(true)]
        [JsonProperty]
        public int MaxSubscriptionLifetime
        {
            // Casting a null `_runtime` to the interface yields null without throwing, so `?.`
            // short-circuits and `??` returns 0. A non-null `_runtime` that does not implement the
            // interface would throw `InvalidCastException` here.
            get { return ((IMonRuntimeOpcUaManager) _runtime)?.MaxSubscriptionLifetime ?? default(int); }
            // With no runtime the assignment is discarded. For example, setting 3600 while
            // `_runtime` is null leaves the getter returning 0 afterwards.
            set { if (_runtime != null) ((IMonRuntimeOpcUaManager) _runtime).MaxSubscriptionLifetime = value; }
        }

        /// <summary>
        /// Forwarded to the runtime like `MaxSubscriptionLifetime`. Nothing here compares it with
        /// `MaxPublishingInterval`, so the two can be set in either order without validation.
        /// </summary>
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryProtection),
            DisplayNameKey = nameof(MosObjectRes.MinPublishingIntervalDisplayName),
            DescriptionKey = nameof(MosObjectRes.MinPublishingIntervalDescription))]
        [FireChanged, TransactionTracking]
        [NotifyParentProperty(true)]
        [JsonProperty]
        public int MinPublishingInterval
        {
            // Returns 0 when no runtime is present, the same value an explicit zero setting would
            // give.
            get { return ((IMonRuntimeOpcUaManager) _runtime)?.MinPublishingInterval ?? default(int); }
            set { if (_runtime != null) ((IMonRuntimeOpcUaManager) _runtime).MinPublishingInterval = value; }
        }

        /// <summary>
        /// Paired with `MinPublishingInterval`, but any ordering between the two is up to the
        /// runtime, since this wrapper passes values through unchanged.
        /// </summary>
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryProtection),
            DisplayNameKey = nameof(MosObjectRes.MaxPublishingIntervalDisplayName),
            DescriptionKey = nameof(MosObjectRes.MaxPublishingIntervalDescription))]
        [FireChanged, TransactionTracking]
        [NotifyParentProperty(true)]
        [JsonProperty]
        public int MaxPublishingInterval
        {
            get { return ((IMonRuntimeOpcUaManager) _runtime)?.MaxPublishingInterval ?? default(int); }
            // A value written while `_runtime` is null is not buffered, so it must be written
            // again after the runtime is set.
            set { if (_runtime != null) ((IMonRuntimeOpcUaManager) _runtime).MaxPublishingInterval = value; }
        }

        /// <summary>
        /// Stored only on the runtime. Its `[JsonProperty]` means serialization reads the getter,
        /// so a manager without a runtime serializes 0.
        /// </summary>
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryProtection),
            DisplayNameKey = nameof(MosObjectRes.MinSamplingIntervalDisplayName),
            DescriptionKey = nameof(MosObjectRes.MinSamplingIntervalDescription))]
        [FireChanged, TransactionTracking]
        [NotifyParentProperty(true)]
        [JsonProperty]
        public int MinSamplingInterval
        {
            get { return ((IMonRuntimeOpcUaManager) _runtime)?.MinSamplingInterval ?? default(int); }
            set { if (_runtime != null) ((IMonRuntimeOpcUaManager) _runtime).MinSamplingInterval = value; }
        }

        /// <summary>
        /// A boolean switch forwarded to the runtime. The getter's `default(bool)` fallback means
        /// it reads as false whenever `_runtime` is null.
        /// </summary>
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryProtection),
            DisplayNameKey = nameof(MosObjectRes.AutoAddClientCertificateDisplayName),
            DescriptionKey = nameof(MosObjectRes.AutoAddClientCertificateDescription))]
        [FireChanged, TransactionTracking]
        [NotifyParentProperty(true)]
        [JsonProperty]
        public bool AutoAddClientCertificate
        {
            get { return ((IMonRuntimeOpcUaManager) _runtime)?.AutoAddClientCertificate ?? default(bool); }
            set { if (_runtime != null) ((IMonRuntimeOpcUaManager) _runtime).AutoAddClientCertificate = value; }
        }

        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryProtection),
            DisplayNameKey = nameof(MosObjectRes.ClientCertificateVerificationModeDisplayName),
            DescriptionKey = nameof(MosObjectRes.ClientCertificateVerificationModeDescription))]
        [FireChanged, TransactionTracking]
        [NotifyParentProperty(true)]
        [JsonProperty]
        public MonSslVerificationMode ClientCertificateVerificationMode
        {
            // The fallback `default(MonSslVerificationMode)` is the enum member whose underlying
            // value is 0.
            get { return ((IMonRuntimeOpcUaManager) _runtime)?.ClientCertificateVerificationMode ?? default(MonSslVerificationMode); }
            set { if (_runtime != null) ((IMonRuntimeOpcUaManager) _runtime).ClientCertificateVerificationMode = value; }
        }

        /// <summary>
        /// Belongs to the history category, but the backing store and null handling are the same as
        /// for the protection limits.
        /// </summary>
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryHistory),
            DisplayNameKey = nameof(MosObjectRes.AliasModeDisplayName),
            DescriptionKey = nameof(MosObjectRes.AliasModeDescription))]
        [FireChanged, TransactionTracking]
        [NotifyParentProperty(true)]
        [JsonProperty]
        public MonOpcUaAliasMode AliasMode
        {
            // Without a runtime this yields the zero value of `MonOpcUaAliasMode`.
            get { return ((IMonRuntimeOpcUaManager) _runtime)?.AliasMode ?? default(MonOpcUaAliasMode); }
            set { if (_runtime != null) ((IMonRuntimeOpcUaManager) _runtime).AliasMode = value; }
        }

        /// <summary>
        /// An `int` forwarded without range checks, so negative values reach the runtime as given.
        /// </summary>
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryHistory),
            DisplayNameKey = nameof(MosObjectRes.AliasMaxExecutionTimeDisplayName),
            DescriptionKey = nameof(MosObjectRes.AliasMaxExecutionTimeDescription))]
        [FireChanged, TransactionTracking]
        [NotifyParentProperty(true)]
        [JsonProperty]
        public int AliasMaxExecutionTime
        {
            get { return ((IMonRuntimeOpcUaManager) _runtime)?.AliasMaxExecutionTime ?? default(int); }
            set { if (_runtime != null) ((IMonRuntimeOpcUaManager) _runtime).AliasMaxExecutionTime = value; }
        }

        /// <summary>
        /// Same pass-through as the other limits, and it reads 0 while no runtime is attached.
        /// </summary>
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryProtection),
            DisplayNameKey = nameof(MosObjectRes.MaxSubscriptionCountDisplayName),
            DescriptionKey = nameof(MosObjectRes.MaxSubscriptionCountDescription))]
        [FireChanged, TransactionTracking]
        [NotifyParentProperty(true)]
        [JsonProperty]
        public int MaxSubscriptionCount
        {
            get { return ((IMonRuntimeOpcUaManager) _runtime)?.MaxSubscriptionCount ?? default(int); }
            set { if (_runtime != null) ((IMonRuntimeOpcUaManager) _runtime).MaxSubscriptionCount = value; }
        }

        /// <summary>
        /// Forwarded to the runtime's `MaxHistoryContinuationPoints`. The setter is a no-op without
        /// a runtime.
        /// </summary>
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryHistory),
            DisplayNameKey = nameof(MosObjectRes.MaxHistoryContinuationPointsDisplayName),
            DescriptionKey = nameof(MosObjectRes.MaxHistoryContinuationPointsDescription))]
        [FireChanged, TransactionTracking]
        [NotifyParentProperty(true)]
        [JsonProperty]
        public int MaxHistoryContinuationPoints
        {
            get { return ((IMonRuntimeOpcUaManager) _runtime)?.MaxHistoryContinuationPoints ?? default(int); }
            set { if (_runtime != null) ((IMonRuntimeOpcUaManager) _runtime).MaxHistoryContinuationPoints = value; }
        }

        /// <summary>
        /// A `long` shown through `ClockTypeConverter` for display and entry. The stored value is
        /// the raw `long` passed to the runtime.
        /// </summary>
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryHistory),
            DisplayNameKey = nameof(MosObjectRes.MinHistoryProcessingIntervalDisplayName),
            DescriptionKey = nameof(MosObjectRes.MinHistoryProcessingIntervalDescription),
            TypeConverterType = typeof(ClockTypeConverter))]
        [FireChanged, TransactionTracking]
        [NotifyParentProperty(true)]
        [JsonProperty]
        public long MinHistoryProcessingInterval
        {
            // Uses `default(long)`, which is 0L, as the fallback so the nullable result of `?.`
            // collapses back to `long`.
            get { return ((IMonRuntimeOpcUaManager) _runtime)?.MinHistoryProcessingInterval ?? default(long); }
            set { if (_runtime != null) ((IMonRuntimeOpcUaManager) _runtime).MinHistoryProcessingInterval = value; }
        }

        /// <summary>
        /// Like `MinHistoryProcessingInterval`, it uses `ClockTypeConverter` and is typed `long` to
        /// match the runtime member.
        /// </summary>
        [MonPropertyMetadata(
            Category = nameof(MosObjectRes.CategoryHistory),
            DisplayNameKey = nameof(MosObjectRes.MaxHistoryTimeDomainDisplayName),
            DescriptionKey = nameof(MosObjectRes.MaxHistoryTimeDomainDescription),
            TypeConverterType = typeof(ClockTypeConverter))]
        [FireChanged, TransactionTracking]
        [NotifyParentProperty(true)]
        [JsonProperty]
        public long MaxHistoryTimeDomain
        {
            get { return ((IMonRuntimeOpcUaManager) _runtime)?.MaxHistoryTimeDomain ?? default(long); }
            // Write is dropped when `_runtime` is null, so a later read returns 0L.
            set { if (_runtime != null) ((IMonRuntimeOpcUaManager) _runtime).MaxHistoryTimeDomain = value; }
        }

        /// <summary>
        /// A private field opted into JSON through `[JsonProperty]`. It is change- and
        /// transaction-tracked but has no maintenance interceptor. Until assigned it holds
        /// `Guid.Empty`.
        /// </summary>
        [GrantAccessTermInternalRole("MonPublicUser")]
        [JsonProperty]
        [MonPropertyMetadata(Category = nameof(MosObjectRes.CategoryGeneral), DisplayNameKey = nameof(MosObjectRes.RestartTokenDisplayName), DescriptionKey = nameof(MosObjectRes.RestartTokenDescription), DisplayOrder = 1)]
        [ChangeTracking(NamingContainer = "Parent")]
        [TransactionTracking]
        private Guid _restartToken;

        /// <summary>
        /// Stored on this object rather than the runtime. It carries neither `[JsonProperty]` nor
        /// `MonPropertyMetadata`, so only change and transaction tracking apply to it.
        /// </summary>
        [ChangeTracking(NamingContainer = "Parent")]
        [TransactionTracking]
        private int _maxNotificationQueueSize;

        /// <summary>
        /// Declared like `_maxNotificationQueueSize`, with tracking attributes only. Its default is
        /// 0 until assigned.
        /// </summary>
        [ChangeTracking(NamingContainer = "Parent")]
        [TransactionTracking]
        private int _maxMessageQueueSize;

	}
}
