// Plain in-process stand-in for the OPC UA client library: a client session with a server of this
// process, found by its endpoint URL. Service calls go straight to the server (on the thread pool,
// bounded by the operation timeout); a publish loop takes the subscriptions' notification messages
// and a keep-alive timer reads the server state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Opc.Ua.Client
{
    public class Session : IDisposable
    {
        private const int KeepAliveGuardBand = 1000;

        private readonly object _lock = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();
        private readonly CancellationTokenSource _shutdown = new CancellationTokenSource();
        private IInProcessSessionServer _server;
        private NodeId _authenticationToken;
        private Timer _keepAliveTimer;
        private int _keepAliveInterval = 5000;
        private int _keepAliveRunning;
        private long _lastKeepAliveTicks;
        private long _requestHandle;
        private volatile bool _disposed;

        private Session(ApplicationConfiguration configuration, ConfiguredEndpoint endpoint, string sessionName, IUserIdentity identity)
        {
            Configuration = configuration;
            ConfiguredEndpoint = endpoint;
            SessionName = sessionName;
            Identity = identity;
            OperationTimeout = endpoint.Configuration?.OperationTimeout ?? configuration?.TransportQuotas?.OperationTimeout ?? 120000;
        }

        public event NotificationEventHandler Notification;

        public event KeepAliveEventHandler KeepAlive;

        public ApplicationConfiguration Configuration { get; }

        public ConfiguredEndpoint ConfiguredEndpoint { get; }

        public string SessionName { get; }

        public IUserIdentity Identity { get; }

        /// <summary>Milliseconds, as revised by the server.</summary>
        public double SessionTimeout { get; private set; }

        /// <summary>Milliseconds a service call may take.</summary>
        public int OperationTimeout { get; set; }

        /// <summary>Milliseconds between keep-alive reads of the server state.</summary>
        public int KeepAliveInterval
        {
            get => _keepAliveInterval;
            set
            {
                _keepAliveInterval = value;

                lock (_lock)
                {
                    if (!_disposed)
                    {
                        _keepAliveTimer?.Change(value, value);
                    }
                }
            }
        }

        public DateTime LastKeepAliveTime => new DateTime(Interlocked.Read(ref _lastKeepAliveTicks), DateTimeKind.Utc);

        /// <summary>True when no keep-alive succeeded within the keep-alive interval (plus a guard band).</summary>
        public bool KeepAliveStopped => (DateTime.UtcNow - LastKeepAliveTime).TotalMilliseconds > _keepAliveInterval + KeepAliveGuardBand;

        public bool Disposed => _disposed;

        #region Create, reconnect, close

        /// <summary>
        /// Connects to the server of this process that listens at the endpoint URL, creates and activates
        /// a session there and starts the keep-alive and publish loops.
        /// </summary>
        public static Task<Session> Create(ApplicationConfiguration configuration, ConfiguredEndpoint endpoint,
            bool updateBeforeConnect, string sessionName, uint sessionTimeout, IUserIdentity identity,
            IList<string> preferredLocales)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException(nameof(endpoint));
            }

            return Task.Run(() =>
            {
                var session = new Session(configuration, endpoint, sessionName, identity);

                try
                {
                    session.Open(sessionTimeout);
                }
                catch
                {
                    session.Dispose();
                    throw;
                }

                return session;
            });
        }

        private void Open(uint requestedSessionTimeout)
        {
            var description = ConfiguredEndpoint.Description;
            var server = InProcessEndpointRegistry.Connect(description.EndpointUrl);

            if (description.SecurityMode != MessageSecurityMode.None)
            {
                ValidateServerCertificate(server, description);
            }

            var clientCertificate = Configuration?.SecurityConfiguration?.ApplicationCertificate?.Certificate;

            var token = RunWithTimeout(() =>
            {
                var authenticationToken = server.CreateSession(description, SessionName, clientCertificate, requestedSessionTimeout,
                    out var revisedSessionTimeout);
                SessionTimeout = revisedSessionTimeout;

                try
                {
                    server.ActivateSession(authenticationToken, Identity?.GetIdentityToken());
                }
                catch
                {
                    // A session that cannot be activated is closed again on the server.
                    try
                    {
                        server.CloseSession(authenticationToken, true);
                    }
                    catch (ServiceResultException)
                    {
                    }

                    throw;
                }

                return authenticationToken;
            });

            _server = server;
            _authenticationToken = token;
            Interlocked.Exchange(ref _lastKeepAliveTicks, DateTime.UtcNow.Ticks);

            _keepAliveTimer = new Timer(OnKeepAlive, null, _keepAliveInterval, _keepAliveInterval);
            _ = Task.Run(() => PublishLoopAsync(_shutdown.Token));
        }

        /// <summary>
        /// Connects again to the server at the endpoint URL and reactivates the session there; a server
        /// that no longer knows the session (it was restarted) answers BadSessionIdInvalid.
        /// </summary>
        public void Reconnect()
        {
            ThrowIfDisposed();

            var server = InProcessEndpointRegistry.Connect(ConfiguredEndpoint.Description.EndpointUrl);
            var token = _authenticationToken;

            RunWithTimeout(() =>
            {
                server.ActivateSession(token, Identity?.GetIdentityToken());
                return true;
            });

            _server = server;
            Interlocked.Exchange(ref _lastKeepAliveTicks, DateTime.UtcNow.Ticks);
        }

        public async Task<CloseSessionResponse> CloseSessionAsync(RequestHeader requestHeader, bool deleteSubscriptions,
            CancellationToken cancellationToken)
        {
            ThrowIfDisposed();

            var server = _server;
            var token = _authenticationToken;

            StopLoops();

            if (server == null || !server.IsRunning)
            {
                throw new ServiceResultException(StatusCodes.BadNotConnected);
            }

            await RunWithTimeoutAsync(() =>
            {
                server.CloseSession(token, deleteSubscriptions);
                return true;
            }, cancellationToken).ConfigureAwait(false);

            return new CloseSessionResponse { ResponseHeader = new ResponseHeader { RequestHandle = requestHeader?.RequestHandle ?? 0 } };
        }

        #endregion

        #region Subscriptions

        public bool AddSubscription(Subscription subscription)
        {
            if (subscription == null)
            {
                throw new ArgumentNullException(nameof(subscription));
            }

            lock (_lock)
            {
                if (_subscriptions.Contains(subscription))
                {
                    return false;
                }

                _subscriptions.Add(subscription);
                subscription.Session = this;
                return true;
            }
        }

        internal bool DetachSubscription(Subscription subscription)
        {
            lock (_lock)
            {
                return _subscriptions.Remove(subscription);
            }
        }

        #endregion

        #region Services

        /// <summary>Reads the values of the variables; a bad status leaves a null value and the error.</summary>
        public void ReadValues(IList<NodeId> variableIds, IList<Type> expectedTypes, out List<object> values,
            out List<ServiceResult> errors)
        {
            var nodesToRead = variableIds.Select(x => new ReadValueId { NodeId = x, AttributeId = Attributes.Value }).ToList();

            var results = Invoke((server, header) =>
            {
                server.Read(header, 0, TimestampsToReturn.Both, nodesToRead, out var read);
                return read;
            });

            values = new List<object>(results.Count);
            errors = new List<ServiceResult>(results.Count);

            for (var i = 0; i < results.Count; i++)
            {
                var result = results[i];

                if (StatusCode.IsBad(result.StatusCode))
                {
                    values.Add(null);
                    errors.Add(new ServiceResult(result.StatusCode));
                    continue;
                }

                var value = result.Value;
                var expectedType = expectedTypes != null && i < expectedTypes.Count ? expectedTypes[i] : null;

                if (expectedType != null && value != null && !expectedType.IsInstanceOfType(value))
                {
                    values.Add(null);
                    errors.Add(new ServiceResult(StatusCodes.BadTypeMismatch));
                    continue;
                }

                values.Add(value);
                errors.Add(ServiceResult.Good);
            }
        }

        public Task<WriteResponse> WriteAsync(RequestHeader requestHeader, WriteValueCollection nodesToWrite,
            CancellationToken cancellationToken)
        {
            // The server gets its own copies, as it would after the values went over the wire.
            var request = nodesToWrite.Select(x => new WriteValue
            {
                NodeId = x.NodeId,
                AttributeId = x.AttributeId,
                IndexRange = x.IndexRange,
                Value = x.Value == null
                    ? null
                    : new DataValue(x.Value.WrappedValue, x.Value.StatusCode, x.Value.SourceTimestamp, x.Value.ServerTimestamp)
            }).ToList();

            return InvokeAsync((server, header) =>
            {
                var responseHeader = server.Write(header, request, out var results);
                return new WriteResponse
                {
                    ResponseHeader = responseHeader,
                    Results = results,
                    DiagnosticInfos = new DiagnosticInfoCollection()
                };
            }, cancellationToken, requestHeader);
        }

        /// <summary>Browses the references of one node.</summary>
        public ResponseHeader Browse(RequestHeader requestHeader, ViewDescription view, NodeId nodeToBrowse,
            uint maxResultsToReturn, BrowseDirection browseDirection, NodeId referenceTypeId, bool includeSubtypes,
            uint nodeClassMask, out byte[] continuationPoint, out ReferenceDescriptionCollection references)
        {
            var description = new BrowseDescription
            {
                NodeId = nodeToBrowse,
                BrowseDirection = browseDirection,
                ReferenceTypeId = referenceTypeId,
                IncludeSubtypes = includeSubtypes,
                NodeClassMask = nodeClassMask
            };

            var result = Invoke((server, header) =>
            {
                var responseHeader = server.Browse(header, view, new[] { description }, out var statusCodes, out var found);
                return (responseHeader, statusCodes[0], found[0]);
            }, requestHeader);

            if (StatusCode.IsBad(result.Item2))
            {
                throw new ServiceResultException(result.Item2.Code);
            }

            continuationPoint = null;
            references = result.Item3;
            return result.responseHeader;
        }

        /// <summary>Calls a method of an object and returns its output arguments.</summary>
        public IList<object> Call(NodeId objectId, NodeId methodId, params object[] args)
        {
            var request = new CallMethodRequest { ObjectId = objectId, MethodId = methodId };

            foreach (var arg in args ?? Array.Empty<object>())
            {
                request.InputArguments.Add(new Variant(arg));
            }

            var result = Invoke((server, header) =>
            {
                server.Call(header, new[] { request }, out var results);
                return results[0];
            });

            if (StatusCode.IsBad(result.StatusCode))
            {
                throw new ServiceResultException(result.StatusCode.Code);
            }

            return result.OutputArguments.Select(x => x.Value).ToList();
        }

        public ResponseHeader HistoryRead(RequestHeader requestHeader, ExtensionObject historyReadDetails,
            TimestampsToReturn timestampsToReturn, bool releaseContinuationPoints, HistoryReadValueIdCollection nodesToRead,
            out HistoryReadResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var request = nodesToRead.Select(x => new HistoryReadValueId
            {
                NodeId = x.NodeId,
                IndexRange = x.IndexRange,
                DataEncoding = x.DataEncoding,
                ContinuationPoint = x.ContinuationPoint
            }).ToList();

            var response = Invoke((server, header) =>
            {
                var responseHeader = server.HistoryRead(header, historyReadDetails, timestampsToReturn, releaseContinuationPoints,
                    request, out var read);
                return (responseHeader, read);
            }, requestHeader);

            results = response.read;
            diagnosticInfos = new DiagnosticInfoCollection();
            return response.responseHeader;
        }

        #endregion

        #region Calls into the server

        internal T Invoke<T>(Func<IInProcessSessionServer, RequestHeader, T> call, RequestHeader requestHeader = null)
        {
            var server = GetServer();
            var header = CreateRequestHeader(requestHeader);

            return RunWithTimeout(() => call(server, header));
        }

        internal Task<T> InvokeAsync<T>(Func<IInProcessSessionServer, RequestHeader, T> call, CancellationToken cancellationToken,
            RequestHeader requestHeader = null)
        {
            var server = GetServer();
            var header = CreateRequestHeader(requestHeader);

            return RunWithTimeoutAsync(() => call(server, header), cancellationToken);
        }

        private IInProcessSessionServer GetServer()
        {
            ThrowIfDisposed();

            var server = _server;

            if (server == null || !server.IsRunning)
            {
                throw new ServiceResultException(StatusCodes.BadNotConnected);
            }

            return server;
        }

        private RequestHeader CreateRequestHeader(RequestHeader requestHeader)
        {
            return new RequestHeader
            {
                AuthenticationToken = _authenticationToken,
                Timestamp = DateTime.UtcNow,
                RequestHandle = requestHeader?.RequestHandle > 0
                    ? requestHeader.RequestHandle
                    : (uint)(Interlocked.Increment(ref _requestHandle) & 0x7FFFFFFF),
                TimeoutHint = requestHeader?.TimeoutHint > 0 ? requestHeader.TimeoutHint : (uint)Math.Max(0, OperationTimeout)
            };
        }

        private T RunWithTimeout<T>(Func<T> call)
        {
            try
            {
                return RunWithTimeoutAsync(call, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (AggregateException e) when (e.InnerExceptions.Count == 1)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Runs the server call on the thread pool; BadRequestTimeout when it outlasts the operation timeout.</summary>
        private async Task<T> RunWithTimeoutAsync<T>(Func<T> call, CancellationToken cancellationToken)
        {
            var task = Task.Run(call);
            var timeout = OperationTimeout > 0 ? OperationTimeout : Timeout.Infinite;

            using (var delayCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                var finished = await Task.WhenAny(task, Task.Delay(timeout, delayCancellation.Token)).ConfigureAwait(false);
                delayCancellation.Cancel();

                if (finished != task)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    throw new ServiceResultException(StatusCodes.BadRequestTimeout);
                }
            }

            try
            {
                return await task.ConfigureAwait(false);
            }
            catch (ServiceResultException)
            {
                throw;
            }
            catch (Exception e) when (!(e is ObjectDisposedException))
            {
                throw new ServiceResultException(StatusCodes.BadUnexpectedError, e);
            }
        }

        #endregion

        #region Keep-alive and publish

        private void OnKeepAlive(object state)
        {
            if (_disposed || Interlocked.Exchange(ref _keepAliveRunning, 1) == 1)
            {
                return;
            }

            try
            {
                KeepAliveEventArgs args;

                try
                {
                    var nodesToRead = new List<ReadValueId>
                    {
                        new ReadValueId { NodeId = VariableIds.Server_ServerStatus_State, AttributeId = Attributes.Value },
                        new ReadValueId { NodeId = VariableIds.Server_ServerStatus_CurrentTime, AttributeId = Attributes.Value }
                    };

                    var values = Invoke((server, header) =>
                    {
                        server.Read(header, 0, TimestampsToReturn.Neither, nodesToRead, out var read);
                        return read;
                    });

                    if (StatusCode.IsBad(values[0].StatusCode))
                    {
                        throw new ServiceResultException(values[0].StatusCode.Code);
                    }

                    Interlocked.Exchange(ref _lastKeepAliveTicks, DateTime.UtcNow.Ticks);

                    args = new KeepAliveEventArgs(null, (ServerState)Convert.ToInt32(values[0].Value),
                        values[1].Value is DateTime time ? time : DateTime.UtcNow);
                }
                catch (ServiceResultException e)
                {
                    args = new KeepAliveEventArgs(e.Result, ServerState.Unknown, DateTime.UtcNow);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                KeepAlive?.Invoke(this, args);
            }
            finally
            {
                Interlocked.Exchange(ref _keepAliveRunning, 0);
            }
        }

        private async Task PublishLoopAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                PublishResult result;

                try
                {
                    var server = _server;

                    if (server == null || !server.IsRunning)
                    {
                        await Task.Delay(1000, cancellationToken).ConfigureAwait(false);
                        continue;
                    }

                    result = await server.PublishAsync(CreateRequestHeader(null), cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception)
                {
                    // The session is gone on the server or the server stopped: a reconnect may bring it back.
                    try
                    {
                        await Task.Delay(1000, cancellationToken).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }

                    continue;
                }

                if (result != null)
                {
                    Interlocked.Exchange(ref _lastKeepAliveTicks, DateTime.UtcNow.Ticks);
                    Dispatch(result);
                }
            }
        }

        private void Dispatch(PublishResult result)
        {
            Subscription subscription;

            lock (_lock)
            {
                subscription = _subscriptions.FirstOrDefault(x => x.Id == result.SubscriptionId);
            }

            if (subscription == null)
            {
                // The subscription was released here: its messages have no taker, so it is deleted on the server.
                _ = InvokeAsync((server, header) =>
                {
                    server.DeleteSubscriptions(header, new[] { result.SubscriptionId }, out var statusCodes);
                    return statusCodes;
                }, CancellationToken.None).ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);

                return;
            }

            subscription.SaveMessage(result.Message);

            try
            {
                Notification?.Invoke(this, new NotificationEventArgs(subscription, result.Message, null));
            }
            catch (Exception)
            {
                // A failing handler must not stop the delivery of later messages.
            }
        }

        #endregion

        private void StopLoops()
        {
            lock (_lock)
            {
                _keepAliveTimer?.Dispose();
                _keepAliveTimer = null;
            }

            if (!_shutdown.IsCancellationRequested)
            {
                _shutdown.Cancel();
            }
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(Session));
            }
        }

        /// <summary>Stops the loops; the server's session stays until it is closed or times out.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            if (disposing)
            {
                StopLoops();
            }
        }

        private void ValidateServerCertificate(IInProcessSessionServer server, EndpointDescription description)
        {
            var endpoint = server.GetEndpoints().FirstOrDefault(x =>
                x.SecurityMode == description.SecurityMode && x.SecurityPolicyUri == description.SecurityPolicyUri);

            var rawCertificate = endpoint?.ServerCertificate ?? description.ServerCertificate;

            if (rawCertificate == null || rawCertificate.Length == 0)
            {
                throw new ServiceResultException(StatusCodes.BadCertificateInvalid, "The server has no certificate.");
            }

            var certificate = System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadCertificate(rawCertificate);

            try
            {
                (Configuration?.CertificateValidator ?? new CertificateValidator()).Validate(certificate);
            }
            catch (ServiceResultException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ServiceResultException(StatusCodes.BadCertificateInvalid, e);
            }
        }
    }
}
