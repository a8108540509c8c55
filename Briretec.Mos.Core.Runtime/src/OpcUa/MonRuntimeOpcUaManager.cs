/*
 * Runs an OPC UA server as part of the runtime object lifecycle: RunCore starts it, DeadCore stops
 * it, and a restart token taken from the creator in UpdateSnapshotCore can stop it so that
 * FinalActionCore starts it again. GoActionCore then records the token as handled. The server
 * configuration is rebuilt from the snapshot prototype on every start, including endpoints,
 * limits, user token policies and one security policy entry per enabled mode of each child
 * security policy node. The manager also counts live sessions and adds client certificates to the
 * store under the context lock. It raises events when the server starts, when it stops and when a
 * certificate is added.
 */
using System;
using System.Net;
using System.Threading;
using Briretec.Common.Utils;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime.OpcUa.System;
using Briretec.Mos.Core.Utils;
using Opc.Ua;
using Opc.Ua.Configuration;
using ResourceUtils = Briretec.Mos.Core.Runtime.Properties.Resources;
using System.Security.Cryptography.X509Certificates;

namespace Briretec.Mos.Core.Runtime.OpcUa
{
    public sealed class MonRuntimeOpcUaManager : MonRuntimeManager<MonOpcUaManager, MonOpcUaManagerPrototype, MonRuntimeOpcUaManagerInfo>, IMonRuntimeOpcUaManager
    {
        #region Fields

        /// <summary>
        /// Start and stop both return early on this flag, so repeated calls do nothing; it becomes
        /// true only after a start succeeds and false at the very beginning of a stop.
        /// </summary>
        internal volatile bool _isStarted;
        /// <summary>
        /// Null whenever the server is not running, TCP is disabled or the last start failed; a
        /// non-null value is also what reports TCP as running.
        /// </summary>
        [CanBeNull] private string _tcpEndpoint;
        /// <summary>
        /// A restart is pending when _currentRestartToken is not empty and differs from this field;
        /// GoActionCore copies the current token here once the restart has been handled.
        /// </summary>
        private Guid _previousRestartToken;
        private Guid _currentRestartToken;
        internal ApplicationInstance _application;
        private readonly X509Certificate2 _ownCertificate;
        /// <summary>
        /// Changed only through Interlocked from session open and close callbacks.
        /// </summary>
        private int _actualSessionCount;
        /// <summary>
        /// This field and _maxHistoryTimeDomain are captured from the prototype each time
        /// GetUaConfig runs, so they reflect the configuration of the last server start.
        /// </summary>
        private long _minHistoryProcessingInterval;
        private long _maxHistoryTimeDomain;

        #endregion

        #region Constructors

        internal MonRuntimeOpcUaManager([NotNull] MonOpcUaManager creator)
            : base(creator)
        {
            // Fetched once, at construction; it is used when the snapshot prototype has no server
            // certificate of its own.
            _ownCertificate = ((IMonServerContext)creator.Context).GetOwnCertificate();
        }

        protected override MonRuntimeOpcUaManagerInfo GetKnownInfo()
        {
            return new MonRuntimeOpcUaManagerInfo(_tcpEndpoint, _tcpEndpoint != null);
        }

        protected override void GoActionCore()
        {
            base.GoActionCore();
            // After this copy the same token no longer passes the checks in UpdateSnapshotCore and
            // FinalActionCore. For example, previous = Empty and creator token = G triggers a stop
            // and a start; once previous = G, later snapshots that still carry G cause no restart.
            _previousRestartToken = _currentRestartToken;
        }

        protected override void UpdateSnapshotCore(
            MonOpcUaManager creator,
            MonOpcUaManagerPrototype prevPrototype,
            MonOpcUaManagerPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            // A stop called with isRestart true skips the "stopped" log message; FinalActionCore
            // performs the matching start for the same token.
            _currentRestartToken = creator._restartToken;
            if (_currentRestartToken != Guid.Empty && _currentRestartToken != _previousRestartToken)
            {
                StopUaServer(true);
            }
        }

        #endregion

        #region Methods

        public event EventHandler<MonOpcUaStartedEventArgs> ServerStarted;

        public event EventHandler<EventArgs> ServerStopped;

        public event EventHandler<MonCertificateChangedEventArgs> ClientCertificateAdded;   

        /// <summary>
        /// Builds a fresh ApplicationInstance from the snapshot and blocks until it has started.
        /// Any exception is logged rather than thrown, which leaves _isStarted false so a later
        /// call can retry the start.
        /// </summary>
        private void StartUaServer(bool isRestart)
        {
            try
            {
                if (_isStarted)
                {
                    return;
                }

                GetKnownState(MonRuntimeStateType.Snapshot, out MonOpcUaManagerPrototype prototype);
                // A certificate set on the prototype takes priority over the manager's own
                // certificate.
                var serverCertificate = prototype.ServerCertificate?.Certificate ?? _ownCertificate;
                _application = new ApplicationInstance
                {
                    ApplicationConfiguration = GetUaConfig(serverCertificate)
                };

                var server = new MonOpcUaServer(this);
                // Wait blocks the caller, and a failure inside Start surfaces here wrapped in an
                // AggregateException.
                _application.Start(server).Wait();

                // Restarts do not log the success message, which keeps a restart from looking like
                // a full stop and start in the log.
                if (!isRestart)
                {
                    Log(Resources.Text_MonOpcUaManager_OpcUaServerWasStartedSuccessfully, MonLogEventType.Information);
                }

                if (prototype.IsTcpEnabled)
                {
                    // Uses the same format, host name and port as the base address added in
                    // GetUaConfig.
                    _tcpEndpoint = string.Format(MonOpcUaManager.ENDPOINT_URL_FORMAT, Dns.GetHostName(), prototype.TcpPort);
                    Log(string.Format(Resources.Text_MonRuntimeOpcUaManager_StartUaServer_ListeningOnEndpoint, _tcpEndpoint), MonLogEventType.Information);
                }

                // Set only after every step above has succeeded, so ServerStarted handlers already
                // see the server as started.
                _isStarted = true;
                ServerStarted?.Invoke(this, new MonOpcUaStartedEventArgs(_application.ApplicationConfiguration, server));
            }
            catch (Exception ex)
            {
                // Cleared so that the info and UaTcpIsRunning report no TCP listener after a
                // failed start.
                _tcpEndpoint = null;
                // Wait wraps task failures in an AggregateException, so each inner exception is
                // logged as its own error to show the real cause.
                if (ex is AggregateException ae)
                {
                    foreach (var innerException in ae.InnerExceptions)
                    {
                        var errMsg = string.Format(Resources.Error_MonOpcUaManager_FailedToStartOpcUaServer, innerException.Message);
                        Context.Log(this, errMsg, MonLogEventType.Error);
                    }
                }
                else
                {
                    var errMsg = string.Format(Resources.Error_MonOpcUaManager_FailedToStartOpcUaServer, ex.Message);
                    Context.Log(this, errMsg, MonLogEventType.Error);
                }
            }
        }

        /// <summary>
        /// Clears the running state first and then disposes the server. Because of that order, the
        /// manager treats the server as stopped even if disposing it throws; such an exception is
        /// only logged.
        /// </summary>
        private void StopUaServer(bool isRestart)
        {
            try
            {
                if (!_isStarted)
                {
                    return;
                }
                _tcpEndpoint = null;
                _isStarted = false;

                ((MonOpcUaServer)_application.Server).OnServerStoppingWorkaround();
                // The _application field still refers to the disposed instance until the next
                // start replaces it.
                _application.Server.Dispose();
                // The prototype is read only to decide which messages to log.
                GetKnownState(MonRuntimeStateType.Snapshot, out MonOpcUaManagerPrototype prototype);

                // The "stop listening" message is skipped only for a restart while the current
                // snapshot still has TCP enabled; a restart with TCP disabled logs it, because no
                // listener will come back.
                if (!isRestart || !prototype.IsTcpEnabled)
                {
                    Log(Resources.Text_MonRuntimeOpcUaManager_StopUaServer_StopListeningUaTcpEndpoint, MonLogEventType.Information);
                }

                if (!isRestart)
                {
                    Log(Resources.Text_MonOpcUaManager_OpcUaServerWasStoppedSuccessfully, MonLogEventType.Information);
                }

                // Raised for restarts as well as for final stops.
                ServerStopped?.Invoke(this, EventArgs.Empty);                
            }
            catch (Exception ex)
            {
                Log(string.Format(Resources.Error_MonOpcUaManager_FailedToStopOpcUaServer, ex.Message), MonLogEventType.Error);
            }
        }

        protected override void RunCore(bool isStarting)
        {
            base.RunCore(isStarting);
            StartUaServer(false);
        }

        protected override void DeadCore(bool isStopping)
        {
            base.DeadCore(isStopping);
            StopUaServer(false);
        }

        /// <summary>
        /// FinalActionCore runs in the PostAction phase, which is where a pending restart starts
        /// the server again.
        /// </summary>
        public override MonRuntimeActionPriority FinalActionPriority => MonRuntimeActionPriority.PostAction;

        public override MonRuntimeActionPriority RunPriority => MonRuntimeActionPriority.DoesntMatter;

        /// <summary>
        /// Also starts the server when the stop in UpdateSnapshotCore found it not running. A
        /// second call with the same token returns early in StartUaServer.
        /// </summary>
        protected override void FinalActionCore()
        {
            base.FinalActionCore();
            if (_currentRestartToken != Guid.Empty && _currentRestartToken != _previousRestartToken)
            {
                StartUaServer(true);
            }
        }

        /// <summary>
        /// Maps the snapshot prototype onto an OPC UA ApplicationConfiguration, validates it
        /// synchronously and only then attaches the custom certificate validator.
        /// </summary>
        private ApplicationConfiguration GetUaConfig(X509Certificate2 serverCertificate)
        {
            GetKnownState(MonRuntimeStateType.Snapshot, out MonOpcUaManagerPrototype prototype);

            // The application URI is built from the host name, so the same settings give a
            // different URI on each machine.
            var cfg = new ApplicationConfiguration
            {
                ApplicationName = MonBranding.Current.ProductName,
                ApplicationUri = string.Format(MonCertificateUtils.SERVER_CERT_URN_FROMAT, Dns.GetHostName()),
                ProductUri = MonBranding.Current.ProductUri,
                ApplicationType = ApplicationType.Server,
                ServerConfiguration = new ServerConfiguration()
            };

            // With TCP disabled, no base address is added at all.
            if (prototype.IsTcpEnabled)
            {
                cfg.ServerConfiguration.BaseAddresses.Add(
                    string.Format(MonOpcUaManager.ENDPOINT_URL_FORMAT, Dns.GetHostName(), prototype.TcpPort));
            }
                
            cfg.ServerConfiguration.MaxNotificationQueueSize = prototype.MaxNotificationQueueSize;
            cfg.ServerConfiguration.MaxNotificationsPerPublish = prototype.MaxNotificationsPerPublish;
            cfg.ServerConfiguration.MaxMessageQueueSize = prototype.MaxMessageQueueSize;
            cfg.ServerConfiguration.MinSessionTimeout = prototype.MinSessionTimeout;
            cfg.ServerConfiguration.MaxSessionTimeout = prototype.MaxSessionTimeout;
            cfg.ServerConfiguration.MaxSessionCount = prototype.MaxSessionCount;

            // Username login is always offered; anonymous login is added only when the prototype
            // allows it.
            cfg.ServerConfiguration.UserTokenPolicies = new UserTokenPolicyCollection();
            if (prototype.AllowAnonymousLogin)
            {
                cfg.ServerConfiguration.UserTokenPolicies.Add(new UserTokenPolicy {TokenType = UserTokenType.Anonymous});
            }

            cfg.ServerConfiguration.UserTokenPolicies.Add(new UserTokenPolicy {TokenType = UserTokenType.UserName});
                
            // The server certificate is not copied into the trusted store.
            cfg.SecurityConfiguration = new SecurityConfiguration
            {
                ApplicationCertificate = new CertificateIdentifier(serverCertificate),
                AddAppCertToTrustedStore = false
            };

            // Starts empty, so if no child policy is enabled the server offers no security
            // policies.
            cfg.ServerConfiguration.SecurityPolicies = new ServerSecurityPolicyCollection();
            cfg.ServerConfiguration.MaxBrowseContinuationPoints = prototype.MaxBrowseContinuationPoints;
            cfg.ServerConfiguration.MinSubscriptionLifetime = prototype.MinSubscriptionLifetime;
            cfg.ServerConfiguration.MaxSubscriptionLifetime = prototype.MaxSubscriptionLifetime;
            cfg.ServerConfiguration.MinPublishingInterval = prototype.MinPublishingInterval;
            cfg.ServerConfiguration.MaxPublishingInterval = prototype.MaxPublishingInterval;
            cfg.ServerConfiguration.PublishingResolution = 0;

            // Each enabled policy node adds entries by its mode: None adds one None entry, while
            // the Sign and SignAndEncrypt flags each add one entry whose URI ends with the policy
            // name. A mode with both flags set therefore adds two entries with the same URI.
            foreach (var securityPolicy in ChildNodes<MonRuntimeOpcUaSecurityPolicy>())
            {
                if (!securityPolicy.IsEnabled)
                {
                    continue;
                }

                if (securityPolicy.Mode == MonOpcUaSecurityPolicyMode.None)
                {
                    cfg.ServerConfiguration.SecurityPolicies.Add(new ServerSecurityPolicy
                    {
                        SecurityMode = MessageSecurityMode.None,
                        SecurityPolicyUri = "http://opcfoundation.org/UA/SecurityPolicy#None"
                    });
                }
                else
                {
                    if (securityPolicy.Mode.HasFlag(MonOpcUaSecurityPolicyMode.Sign))
                    {
                        cfg.ServerConfiguration.SecurityPolicies.Add(new ServerSecurityPolicy
                        {
                            SecurityMode = MessageSecurityMode.Sign,
                            SecurityPolicyUri = $"http://opcfoundation.org/UA/SecurityPolicy#{securityPolicy.Policy}"
                        });
                    }

                    if (securityPolicy.Mode.HasFlag(MonOpcUaSecurityPolicyMode.SignAndEncrypt))
                    {
                        cfg.ServerConfiguration.SecurityPolicies.Add(new ServerSecurityPolicy
                        {
                            SecurityMode = MessageSecurityMode.SignAndEncrypt,
                            SecurityPolicyUri = $"http://opcfoundation.org/UA/SecurityPolicy#{securityPolicy.Policy}"
                        });
                    }
                }
            }
                
            // All transport limits come directly from the prototype, with no range checks here.
            cfg.TransportQuotas = new TransportQuotas
            {
                OperationTimeout = prototype.OperationTimeout,
                MaxStringLength = prototype.MaxStringLength,
                MaxByteStringLength = prototype.MaxByteStringLength,
                MaxArrayLength = prototype.MaxArrayLength,
                MaxMessageSize = prototype.MaxMessageSize,
                MaxBufferSize = prototype.MaxBufferSize,
                ChannelLifetime = prototype.ChannelLifetime,
                SecurityTokenLifetime = prototype.SecurityTokenLifetime
            };

            cfg.ServerConfiguration.MaxSubscriptionCount = prototype.MaxSubscriptionCount;
            cfg.ServerConfiguration.MaxHistoryContinuationPoints = prototype.MaxHistoryContinuationPoints;
            // Kept for the MinHistoryProcessingInterval and MaxHistoryTimeDomain properties; they
            // do not belong to the OPC UA configuration.
            _minHistoryProcessingInterval = prototype.MinHistoryProcessingInterval;
            _maxHistoryTimeDomain = prototype.MaxHistoryTimeDomain;
            cfg.ServerConfiguration.PublishingResolution = 10;
            // Thread and queue limits are fixed values and do not come from the prototype.
            cfg.ServerConfiguration.MinRequestThreadCount = 5;
            cfg.ServerConfiguration.MaxRequestThreadCount = 100;
            cfg.ServerConfiguration.MaxQueuedRequestCount = 2000;           

            cfg.Validate(ApplicationType.Server).Wait();
            // The validator receives this manager, and it is assigned only after Validate has
            // completed.
            cfg.CertificateValidator = new MonOpcUaCertificateValidator(this);
            
            return cfg;
        }

        /// <summary>
        /// Runs under Context.SyncRoot. Adding the certificate, raising ClientCertificateAdded and
        /// committing form one unit: if any of them throws, including a handler, all tracked
        /// changes are undone and the thumbprint is logged.
        /// </summary>
        public void AddCertificateToStore(X509Certificate2 certificate, bool trusted)
        {
            lock(Context.SyncRoot)
            {
                try
                {
                    Context.OpcUaManager.AddCertificate(certificate, trusted);
                    ClientCertificateAdded?.Invoke(
                        this, new MonCertificateChangedEventArgs(certificate));
                    Context.ChangeTracker.CommitChanges();
                }
                catch(Exception ex)
                {
                    Context.ChangeTracker.UndoAllInternal(true, false);
                    var errMsg = string.Format(
                        ResourceUtils.Error_MonRuntimeOpcUaManager_AddCertificateToStore_Failed_to_append_security_certificate,
                        certificate.Thumbprint,
                        ex.Message);
                    Log(errMsg, MonLogEventType.Error);
                }
            }
        }

        /// <summary>
        /// Interlocked keeps the count correct when several sessions open or close at the same
        /// time.
        /// </summary>
        public void IncreaseSessions()
        {
            Interlocked.Increment(ref _actualSessionCount);
        }

        public void DecreaseSessions()
        {
            Interlocked.Decrement(ref _actualSessionCount);
        }

        #endregion

        #region Properties
            
        public string UaTcpEndpointUrl => _tcpEndpoint;
        /// <summary>
        /// TCP counts as running exactly when an endpoint URL is recorded.
        /// </summary>
        public bool UaTcpIsRunning => _tcpEndpoint != null;
        /// <summary>
        /// Read from the current snapshot on each access rather than cached.
        /// </summary>
        public MonOpcUaAliasMode AliasMode
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Snapshot, out MonOpcUaManagerPrototype prototype);
                return prototype.AliasMode;
            }
        }
        public int AliasMaxExecutionTime
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Snapshot, out MonOpcUaManagerPrototype prototype);
                return prototype.AliasMaxExecutionTime;
            }
        }
        public int ActualSessionCount => _actualSessionCount;
        public long MinHistoryProcessingInterval => _minHistoryProcessingInterval;
        public long MaxHistoryTimeDomain => _maxHistoryTimeDomain;

        #endregion
    }
}
