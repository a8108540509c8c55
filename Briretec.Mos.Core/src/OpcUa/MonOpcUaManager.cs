/*
 * Holds a context's OPC UA server settings as one tracked object and owns three child collections:
 * security policies, X.509 certificates and aliases. FillCore copies every setting from the object
 * tree's OpcUa section and then builds all three collections. Until FillCore runs, the collection
 * fields are null; FillChildItems and DeleteCertificates check for that.
 * ChildItemsChangedCoreHandler routes changes from the certificate and alias collections to the
 * typed ChildItemsChanged events of the two hierarchical-node interfaces. The public certificate
 * methods convert their input and pass it to the private, permission-attributed batch methods.
 */
using PostSharp.Aspects;
using PostSharp.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.OpcUa
{
    [MonObjectMetadata(typeof(MonObjectMetadata), "OpcUaProperties", "OpcUaPropertiesOrder")]
    public sealed partial class MonOpcUaManager : MonManagerBase<IMonRuntimeOpcUaManager, MonOpcUaManagerPrototype>,
        IMonHierarchicalNodeInternal<MonThumbprintId, MonX509Certificate>,
        IMonHierarchicalNode<MonX509Certificate>,
        IMonX509CertificateOwnerInternal,
        IMonHierarchicalNodeInternal<MonNumericId, MonOpcUaAlias>,
        IMonHierarchicalNode<MonOpcUaAlias>,
        IMonContainsJsonMemberSettings,
        IMonProvideFastSearch
    {
        #region Fields

        /// <summary>
        /// Passed as the ID to the base constructor, so every instance of this manager carries the
        /// same ID "0".
        /// </summary>
        public static readonly MonTextId OpcUaManagerId = new MonTextId("0");

        public const string NODE_ID_SEPARATOR = ".";
        public const string TAGS_ROOT_NODE_NAME = "Tags";
        public const string DEVICE_ROOT_NODE_NAME = "Devices";
        public const string USER_ROOT_NODE_NAME = "Users";
        public const string ROLE_ROOT_NODE_NAME = "Roles";
        public const string TIME_SERIES_ROOT_NODE_NAME = "Time Series";
        public const string STORES_ROOT_NODE_NAME = "Stores";
        public const string UA_PROPERTY_PREFIX = "_";
        public const string EXPRESSIONS_ROOT_NODE_NAME = "Expressions";
        public const ushort DEFAULT_TCP_UA_PORT = 43043;
        public static readonly string ENDPOINT_URL_FORMAT = "opc.tcp://{0}:{1}";
        public const int DEFAULT_MAX_NOTIFICATION_QUEUE_SIZE = 100;
        public const int DEFAULT_MAX_MESSAGE_QUEUE_SIZE = 100;
        public const int DEFAULT_MAX_NOTIFICATIONS_PER_PUBLISH = 65535;
        public const int DEFAULT_MIN_SESSION_TIMEOUT = 12000;
        public const int DEFAULT_MAX_SESSION_TIMEOUT = 1800000;
        public const int DEFAULT_MAX_SESSION_COUNT = 128;
        public const int DEFAULT_CHANNEL_LIFETIME = 600000;
        public const int DEFAULT_OPERATION_TIMEOUT = 120000;
        /// <summary>
        /// ushort.MaxValue makes this and the next two limits, and the buffer size below, 65535,
        /// the same number as DEFAULT_MAX_NOTIFICATIONS_PER_PUBLISH.
        /// </summary>
        public const int DEFAULT_MAX_STRING_LENGTH = ushort.MaxValue;
        public const int DEFAULT_MAX_BYTE_STRING_LENGTH = ushort.MaxValue;
        public const int DEFAULT_MAX_ARRAY_LENGTH = ushort.MaxValue;
        /// <summary>
        /// 1024 * 1024 evaluates to 1,048,576.
        /// </summary>
        public const int DEFAULT_MAX_MESSAGE_SIZE = 1024 * 1024;
        public const int DEFAULT_MAX_BUFFER_SIZE = ushort.MaxValue;
        public const int DEFAULT_SECURITY_TOKEN_LIFETIME = 3600000;
        public const bool DEFAULT_TCP_ENABLED = true;
        public const bool DEFAULT_ALLOW_ANONYMOUS_LOGIN = true;
        public const MonServerObjectsAccessMode DEFAULT_UA_SERVER_OBJECTS_ACCESS_MODE = MonServerObjectsAccessMode.ReadOnly;
        public const bool DEFAULT_ALLOW_ANONYMOUS_SERVER_OBJECTS_ACCESS = true;
        public const bool DEFAULT_BROWSE_TAG_PROPERTIES = false;
        public const MonConfigurationMethodsAccessMode DEFAULT_CONFIGURATION_METHODS_ACCESS_MODE = MonConfigurationMethodsAccessMode.NotAllowed;


        /// <summary>
        /// Created by FillCore together with the alias collection below; each is null before that
        /// call.
        /// </summary>
        private MonX509CertificateCollection _certificateCollection;
        private MonOpcUaSecurityPolicyCollection _securityPolicyCollection;
        private Guid _restartTokenValue;

        private MonOpcUaAliasCollection _aliasCollection;

        private bool _suspendRestart;
        public const bool DEFAULT_BROWSE_TAG_GROUP_PROPERTIES = false;
        public const bool DEFAULT_BROWSE_TIME_SERIES_PROPERTIES = false;
        public const bool DEFAULT_BROWSE_TIME_SERIES_GROUP_PROPERTIES = false;
        public const bool DEFAULT_BROWSE_EXPRESSION_PROPERTIES = false;
        public const bool DEFAULT_BROWSE_EXPRESSION_GROUP_PROPERTIES = false;
        public const int DEFAULT_MAX_BROWSE_CONTINUATION_POINTS = 10;
        public const int DEFAULT_MIN_SUBSCRIPTION_LIFETIME = 10000;
        public const int DEFAULT_MAX_SUBSCRIPTION_LIFETIME = 3600000;
        public const int DEFAULT_MIN_PUBLISHING_INTERVAL = 100;
        public const int DEFAULT_MAX_PUBLISHING_INTERVAL = 3600000;
        /// <summary>
        /// A zero default equals MIN_MIN_SAMPLING_INTERVAL, the lowest value in that range.
        /// </summary>
        public const int DEFAULT_MIN_SAMPLING_INTERVAL = 0;
        public const bool DEFAULT_AUTO_ADD_CLIENT_CERTIFICATE = true;
        public const MonSslVerificationMode DEFAULT_CLIENT_CERTIFICATE_VERIFICATION_MODE = MonSslVerificationMode.CertificateThumbprint;
        public const MonOpcUaAliasMode DEFAULT_ALIAS_MODE = MonOpcUaAliasMode.IfNodeIdDoesntExist;
        public const int DEFAULT_ALIAS_MAX_EXECUTION_TIME = 1000;
        public const int DEFAULT_MAX_SUBSCRIPTION_COUNT = 100;
        public const int DEFAULT_MAX_HISTORY_CONTINUATION_POINTS = 10;
        public const long DEFAULT_MIN_HISTORY_PROCESSING_INTERVAL = 0L;
        public const int DEFAULT_MAX_HISTORY_TIME_DOMAIN = 0;

        /// <summary>
        /// The display name pairs with the two bounds below for MaxBrowseContinuationPoints; the
        /// default of 10 lies inside 0 to 1,000,000.
        /// </summary>
        public const string MAX_BROWSE_CONTINUATION_POINTS_DISPLAY_NAME = "Max. Browse Continuation Points";
        public const int MIN_MAX_BROWSE_CONTINUATION_POINTS = 0;
        public const int MAX_MAX_BROWSE_CONTINUATION_POINTS = 1000000;
        /// <summary>
        /// The range for the minimum subscription lifetime is 1,000 to 1,000,000,000 ms; the
        /// default of 10,000 lies within it.
        /// </summary>
        public const string MIN_SUBSCRIPTION_LIFETIME_DISPLAY_NAME = "Min. Subscription Lifetime (ms)";
        public const int MIN_MIN_SUBSCRIPTION_LIFETIME = 1000;
        public const int MAX_MIN_SUBSCRIPTION_LIFETIME = 1000000000;
        public const string MAX_SUBSCRIPTION_LIFETIME_DISPLAY_NAME = "Max. Subscription Lifetime (ms)";

        /// <summary>
        /// The minimum publishing interval spans 100 to 10,000,000 ms, so the default of 100 sits
        /// exactly on the lower bound.
        /// </summary>
        public const string MIN_PUBLISHING_INTERVAL_DISPLAY_NAME = "Min. Publishing Interval (ms)";
        public const int MIN_MIN_PUBLISHING_INTERVAL = 100;
        public const int MAX_MIN_PUBLISHING_INTERVAL = 10000000;
        public const string MAX_PUBLISHING_INTERVAL_DISPLAY_NAME = "Max. Publishing Interval (ms)";

        public const string MIN_SAMPLING_INTERVAL_DISPLAY_NAME = "Min. Sampling Interval (ms)";
        public const int MIN_MIN_SAMPLING_INTERVAL = 0;
        public const int MAX_MIN_SAMPLING_INTERVAL = 10000000;

        public const string AUTO_ADD_CLIENT_CERTIFICATE_DISPLAY_NAME = "Add Certificate as \"Untrusted\"";
        public const string CLIENT_CERTIFICATE_VERIFICATION_MODE_DISPLAY_NAME = "Certificate Verification Mode";
        public const string ALIAS_MODE_DISPLAY_NAME = "Alias Usage Mode";
        /// <summary>
        /// The regex time limit for aliases spans 1 to 10,000 ms; the default
        /// DEFAULT_ALIAS_MAX_EXECUTION_TIME of 1,000 lies inside.
        /// </summary>
        public const string ALIAS_MAX_EXECUTION_TIME_DISPLAY_NAME = "Max. Regex Execution Time (ms)";
        public const int MIN_ALIAS_MAX_EXECUTION_TIME = 1;
        public const int MAX_ALIAS_MAX_EXECUTION_TIME = 10000;
        public const string MAX_SUBSCRIPTION_COUNT_DISPLAY_NAME = "Max. Subscription Count";
        /// <summary>
        /// Only a lower bound is given here; the default of 100 subscriptions is above it.
        /// </summary>
        public const int MIN_MAX_SUBSCRIPTION_COUNT = 1;
        public const string MAX_HISTORY_CONTINUATION_POINTS_DISPLAY_NAME = "Max. History Continuation Points";
        public const int MIN_MAX_HISTORY_CONTINUATION_POINTS = 1;
        public const string MIN_HISTORY_PROCESSING_INTERVAL_DISPLAY_NAME = "Min. History Processing Interval (ms)";
        public const int MIN_MIN_HISTORY_PROCESSING_INTERVAL = 0;
        /// <summary>
        /// Measured in minutes according to its display name; 0 is both the default and the lowest
        /// value.
        /// </summary>
        public const string MAX_HISTORY_TIME_DOMAIN_DISPLAY_NAME = "Max. History Time Domain (min)";
        public const int MIN_MAX_HISTORY_TIME_DOMAIN = 0;
        #endregion

        #region Events

        /// <summary>
        /// The explicit interface event forwards add and remove to the private CertificatesChanged
        /// event. Handlers attached through IMonHierarchicalNode therefore receive whatever
        /// RaiseCertificatesChanged raises.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<MonX509Certificate>> IMonHierarchicalNode<MonX509Certificate>.ChildItemsChanged
        {
            add { CertificatesChanged += value; }
            remove { CertificatesChanged -= value; }
        }

        event EventHandler<IMonCollectionChangedArgs<MonX509Certificate>> CertificatesChanged;
        private void RaiseCertificatesChanged(IMonCollectionChangedArgs<MonX509Certificate> e)
        {
            // Copying the delegate into a local first means a handler removed between the null
            // check and the call cannot turn the invoke into a null dereference.
            var callback = CertificatesChanged;
            callback?.Invoke(this, e);
        }

        /// <summary>
        /// Exposes the certificates to hierarchical-node code, keyed by thumbprint; it returns null
        /// until FillCore has run.
        /// </summary>
        IMonObjectCollection<MonThumbprintId, MonX509Certificate> IMonHierarchicalNodeInternal<MonThumbprintId, MonX509Certificate>.Collection => _certificateCollection;

        /// <summary>
        /// Same forwarding as for certificates, here to the private AliasesChanged event.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<MonOpcUaAlias>> IMonHierarchicalNode<MonOpcUaAlias>.ChildItemsChanged
        {
            add { AliasesChanged += value; }
            remove { AliasesChanged -= value; }
        }

        event EventHandler<IMonCollectionChangedArgs<MonOpcUaAlias>> AliasesChanged;
        private void RaiseAliasesChanged(IMonCollectionChangedArgs<MonOpcUaAlias> e)
        {
            var callback = AliasesChanged;
            callback?.Invoke(this, e);
        }

        /// <summary>
        /// Exposes the aliases keyed by numeric ID; it returns null until FillCore has run.
        /// </summary>
        IMonObjectCollection<MonNumericId, MonOpcUaAlias> IMonHierarchicalNodeInternal<MonNumericId, MonOpcUaAlias>.Collection => _aliasCollection;
        #endregion

        #region Constructors

        /// <summary>
        /// The context holds one OPC UA manager, always under OpcUaManagerId; its settings and
        /// child collections come from FillCore.
        /// </summary>
        internal MonOpcUaManager([NotNull] IMonContext context, MonInstanceOptions options)
            : base(context, OpcUaManagerId, options)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Receives changes from any child collection and picks the target event by reference
        /// equality with sender. Changes from the security policy collection match neither branch
        /// and are not raised again here.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(
            object sender, IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            // The cast expects the args from the certificate collection to be typed for
            // MonX509Certificate; args of another type throw InvalidCastException.
            if (_certificateCollection == sender)
                RaiseCertificatesChanged((IMonCollectionChangedArgs<MonX509Certificate>)e);
            else if (_aliasCollection == sender)
                RaiseAliasesChanged((IMonCollectionChangedArgs<MonOpcUaAlias>)e);
        }

        public override MonOpcUaManagerPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Only the mode is taken from settings; the prototype is built from this manager.
            return new MonOpcUaManagerPrototype(this, settings.Mode);
        }

        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            // Base items come first, followed by policies, then certificates, then aliases.
            base.FillChildItems(items);

            // These null checks let the method run before FillCore has created the collections.
            if (_securityPolicyCollection != null)
                items.AddRange(_securityPolicyCollection);
            if (_certificateCollection != null)
                items.AddRange(_certificateCollection);
            if (_aliasCollection != null)
                items.AddRange(_aliasCollection);
        }

        /// <summary>
        /// Assigns a fresh GUID to _restartToken; StateChangingCore calls it for the state changes
        /// that qualify.
        /// </summary>
        internal void GenerateRestartToken()
        {
            try
            {
                if (_suspendRestart)
                    return;

                _suspendRestart = true;
                _restartToken = Guid.NewGuid();
            }
            finally
            {
                _suspendRestart = false;
            }
        }

        /// <summary>
        /// Runs the base handling first. A new restart token is issued only for a transition into
        /// Modified whose source is New or Forced. Any other source or target state leaves the
        /// token unchanged.
        /// </summary>
        protected override void StateChangingCore(MonStateChangedEventArgs e)
        {
            base.StateChangingCore(e);

            // Modified states caused by a proper update or a forced change mark the server for restart.
            if (e.Next.State == MonObjectState.Modified &&
                   (e.Source == MonStateChangedSource.New ||
                    e.Source == MonStateChangedSource.Forced))
            {
                GenerateRestartToken();
            }
        }

        /// <summary>
        /// Copies every scalar setting and the server certificate from objectTree.OpcUa, then
        /// replaces the three child collections with new ones built from the same tree.
        /// </summary>
        protected override void FillCore(IMonObjectTreeInfo objectTree)
        {
            SlotNumber = objectTree.OpcUa.SlotNumber;
            IsTcpEnabled = objectTree.OpcUa.IsTcpEnabled;
            AllowAnonymousLogin = objectTree.OpcUa.AllowAnonymousLogin;
            MaxMessageQueueSize = objectTree.OpcUa.MaxMessageQueueSize;
            MaxNotificationQueueSize = objectTree.OpcUa.MaxNotificationQueueSize;
            MaxNotificationsPerPublish = objectTree.OpcUa.MaxNotificationsPerPublish;
            MaxSessionCount = objectTree.OpcUa.MaxSessionCount;
            MaxSessionTimeout = objectTree.OpcUa.MaxSessionTimeout;
            MinSessionTimeout = objectTree.OpcUa.MinSessionTimeout;
            TcpPort = objectTree.OpcUa.TcpPort;
            TcpEndpointUrl = objectTree.OpcUa.TcpEndpointUrl;
            ServerObjectsAccessMode = objectTree.OpcUa.ServerObjectsAccessMode;
            AllowAnonymousServerObjectsAccess = objectTree.OpcUa.AllowAnonymousServerObjectsAccess;
            BrowseTagProperties = objectTree.OpcUa.BrowseTagProperties;
            BrowseTagGroupProperties = objectTree.OpcUa.BrowseTagGroupProperties;
            BrowseTimeSeriesProperties = objectTree.OpcUa.BrowseTimeSeriesProperties;
            BrowseTimeSeriesGroupProperties = objectTree.OpcUa.BrowseTimeSeriesGroupProperties;
            BrowseExpressionProperties = objectTree.OpcUa.BrowseExpressionProperties;
            BrowseExpressionGroupProperties = objectTree.OpcUa.BrowseExpressionGroupProperties;
            MaxBrowseContinuationPoints = objectTree.OpcUa.MaxBrowseContinuationPoints;
            MinSubscriptionLifetime = objectTree.OpcUa.MinSubscriptionLifetime;
            MaxSubscriptionLifetime = objectTree.OpcUa.MaxSubscriptionLifetime;
            MinPublishingInterval = objectTree.OpcUa.MinPublishingInterval;
            MaxPublishingInterval = objectTree.OpcUa.MaxPublishingInterval;
            MinSamplingInterval = objectTree.OpcUa.MinSamplingInterval;
            AutoAddClientCertificate = objectTree.OpcUa.AutoAddClientCertificate;
            ClientCertificateVerificationMode = objectTree.OpcUa.ClientCertificateVerificationMode;
            AliasMode = objectTree.OpcUa.AliasMode;
            AliasMaxExecutionTime = objectTree.OpcUa.AliasMaxExecutionTime;
            ChannelLifetime = objectTree.OpcUa.ChannelLifetime;
            OperationTimeout = objectTree.OpcUa.OperationTimeout;
            MaxStringLength = objectTree.OpcUa.MaxStringLength;
            MaxByteStringLength = objectTree.OpcUa.MaxByteStringLength;
            MaxArrayLength = objectTree.OpcUa.MaxArrayLength;
            MaxMessageSize = objectTree.OpcUa.MaxMessageSize;
            MaxBufferSize = objectTree.OpcUa.MaxBufferSize;
            SecurityTokenLifetime = objectTree.OpcUa.SecurityTokenLifetime;
            MaxSubscriptionCount = objectTree.OpcUa.MaxSubscriptionCount;
            MaxHistoryContinuationPoints = objectTree.OpcUa.MaxHistoryContinuationPoints;
            MinHistoryProcessingInterval = objectTree.OpcUa.MinHistoryProcessingInterval;
            MaxHistoryTimeDomain = objectTree.OpcUa.MaxHistoryTimeDomain;
            ServerCertificate = objectTree.OpcUa.ServerCertificate;

            // The four policies are gathered in a fixed order: None, Basic128Rsa15, Basic256,
            // Basic256Sha256. GetSecurityPolicies returns them in the same order.
            var policies = new List<MonOpcUaSecurityPolicy>
            {
                objectTree.OpcUa.NoneSecurityPolicy,
                objectTree.OpcUa.Basic128Rsa15SecurityPolicy,
                objectTree.OpcUa.Basic256SecurityPolicy,
                objectTree.OpcUa.Basic256Sha256SecurityPolicy
            };

            // A missing policy throws after the settings above have been assigned but before any
            // collection is replaced. The previous collections, or null on a first fill, therefore
            // stay in place.
            if (policies.Any(p => p == null))
                throw new ArgumentException("objectTree");

            // Each call builds new collections owned by this manager, replacing whatever an
            // earlier FillCore created.
            _certificateCollection = new MonX509CertificateCollection(this, objectTree.OpcUa.Certificates);
            _securityPolicyCollection = new MonOpcUaSecurityPolicyCollection(this, policies);
            // After this line all three collections exist; the notifications that follow announce
            // the four policy names once the new policy collection is set.
            _aliasCollection = new MonOpcUaAliasCollection(this, objectTree.OpcUa.Aliases);

            ((IMonTrackingHelper)this).RaiseNotifyPropertyChanged(new PropertyChangedEventArgs("NoneSecurityPolicy"));
            ((IMonTrackingHelper)this).RaiseNotifyPropertyChanged(new PropertyChangedEventArgs("Basic128Rsa15SecurityPolicy"));
            ((IMonTrackingHelper)this).RaiseNotifyPropertyChanged(new PropertyChangedEventArgs("Basic256SecurityPolicy"));
            ((IMonTrackingHelper)this).RaiseNotifyPropertyChanged(new PropertyChangedEventArgs("Basic256Sha256SecurityPolicy"));
        }

        /// <summary>
        /// Only security policy points are resolved: the point's ID is cast to MonUidId and looked
        /// up in the policy collection. Every other type throws an ArgumentException that names the
        /// type.
        /// </summary>
        IMonTrackingObject IMonProvideFastSearch.FastSearch(MonWeakPathPoint point)
        {
            if (point.Type == MonObjectType.OpcUaSecurityPolicy)
                return _securityPolicyCollection.GetItemById((MonUidId)point.Id);

            throw new ArgumentException(string.Format("Unexpected type of weak point ({0})", point.Type), "point");
        }

        /// <summary>
        /// Builds a new array on each call, in the order FillCore uses. Callers can reorder or
        /// overwrite its slots without affecting the manager.
        /// </summary>
        internal MonOpcUaSecurityPolicy[] GetSecurityPolicies()
        {
            return new MonOpcUaSecurityPolicy[]
            {
                NoneSecurityPolicy,
                Basic128Rsa15SecurityPolicy,
                Basic256SecurityPolicy,
                Basic256Sha256SecurityPolicy
            };
        }

        /// <summary>
        /// Parses rawBytes into an X509Certificate2, wraps it with the trust state and options, and
        /// adds it to the certificate collection. Bytes that X509Certificate2 cannot parse throw
        /// before anything is added.
        /// </summary>
        MonX509Certificate IMonX509CertificateOwnerInternal.AddCertificateInternal(byte[] rawBytes, bool trustState, MonInstanceOptions options)
        {
            var certificate = new MonX509Certificate(Context, new X509Certificate2(rawBytes), trustState, options);
            _certificateCollection.AddItem(certificate);

            return certificate;
        }

        /// <summary>
        /// Batch entry point carrying the permission attributes. The two arrays are parallel, so
        /// trustStates[i] applies to rawCertificates[i].
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonOpcUaPermissions.AddCertificate)]
        [DisplayName("Add certificate(s)")]
        private MonX509Certificate[] AddCertificates([NotNull] byte[][] rawCertificates, [NotNull] bool[] trustStates)
        {
            if (rawCertificates == null)
                throw new ArgumentNullException("rawCertificates");
            if (trustStates == null)
                throw new ArgumentNullException("trustStates");

            // Unequal lengths are rejected before any certificate is added; for example, two
            // certificates with one trust state throw ArgumentException.
            if (rawCertificates.Length != trustStates.Length)
                throw new ArgumentException(Resources.Error_Common_InvalidArrayLength);

            var result = new MonX509Certificate[rawCertificates.Length];
            // foreach gives no index, so i tracks the position; it selects both the matching trust
            // state and the result slot.
            int i = 0;

            foreach (var rawBytes in rawCertificates)
            {
                // Each certificate is created with MonInstanceOptions.AsNew(). If a later one
                // fails, the earlier ones stay in the collection and the exception propagates with
                // no result returned.
                var certificate = ((IMonX509CertificateOwnerInternal)this).AddCertificateInternal(
                    rawBytes, trustStates[i], MonInstanceOptions.AsNew());

                result[i] = certificate;
                i++;
            }

            // The result keeps input order, so result[0] belongs to rawCertificates[0].
            return result;
        }

        /// <summary>
        /// Wraps the single certificate and its trust flag in one-element arrays and returns the
        /// only element of the batch result.
        /// </summary>
        public MonX509Certificate AddCertificate([NotNull] X509Certificate2 cert, bool trusted)
        {
            if (cert == null)
                throw new ArgumentNullException("cert");

            return AddCertificates(new byte[][] { cert.RawData }, new bool[] { trusted }).First();
        }

        /// <summary>
        /// Converts each certificate to its RawData and calls the byte-array overload, which checks
        /// that the lengths of the two arrays match.
        /// </summary>
        public MonX509Certificate[] AddCertificates([NotNull] X509Certificate2[] certs, [NotNull] bool[] trustStates)
        {
            if (certs == null)
                throw new ArgumentNullException("certs");
            if (trustStates == null)
                throw new ArgumentNullException("trustStates");

            var rawCerts = certs.Select(x => x.RawData).ToArray();

            // ToArray returns a copy of the array from the batch call.
            return AddCertificates(rawCerts, trustStates).ToArray();
        }

        /// <summary>
        /// Builds a MonThumbprintId from the certificate's thumbprint and passes it with the
        /// certificate's stamp to the batch delete as one-element lists.
        /// </summary>
        public void DeleteCertificate(MonX509Certificate cert)
        {
            var id = new MonThumbprintId(cert.Thumbprint);
            DeleteCertificates(new MonThumbprintId[] { id }, new MonObjectStamp[] { cert.Stamp });
        }

        [MonCallerAccess]
        [MonPermission(MonOpcUaPermissions.DeleteCertificate)]
        [DisplayName("Delete certificate(s)")]
        private void DeleteCertificates(IList<MonThumbprintId> ids, IList<MonObjectStamp> stamps)
        {
            // Before FillCore creates the collection, the null-conditional turns this into a
            // no-op. Otherwise ids and stamps go to RemoveItems as parallel lists.
            _certificateCollection?.RemoveItems(ids, stamps);
        }

        /// <summary>
        /// Uses each certificate's ID, whereas DeleteCertificate builds the ID from Thumbprint;
        /// both paths end in the same private batch method.
        /// </summary>
        public void DeleteCertificates(IList<MonX509Certificate> certs)
        {
            // Both projections walk certs in the same order, so ids[i] and stamps[i] come from the
            // same certificate.
            var ids = certs.Select(x => x.ID).ToArray();
            var stamps = certs.Select(x => x.Stamp).ToArray();

            DeleteCertificates(ids, stamps);
        }
        #endregion
    }
}
