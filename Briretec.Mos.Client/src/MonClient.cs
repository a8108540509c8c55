/*
 * Connects to a MonServer over HTTP and keeps a local copy of the server's object tree in step
 * with it. On the first connect the client downloads a zipped JSON snapshot and fills its managers
 * from it. Later connects and every commit ask instead for the change log since the stored record
 * id. Commits start in the change tracker, which calls back into BeforeCommitAction or
 * BeforeCommitActionAsync; these send the undo stack and then reconcile the local transactions
 * against the server's order. Server calls other than the two connection tests go through
 * ExecuteCommand or ExecuteCommandAsync, which enforce the connection state, raise the before and
 * after events and build a new proxy from the shared connection data and socket handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Client.Properties;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Certificates;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.DataModel.Composer;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices;
using Briretec.Mos.Stores;
using Boolean = System.Boolean;
using Exception = System.Exception;
using Object = System.Object;
using String = System.String;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;

namespace Briretec.Mos.Client
{
    /// <summary>
    /// <see cref="MonClient"/> è la classe principale di MOS che consente di gestire l’interazione con <see cref="MonServer"/>.
    /// </summary>
    [DisplayName("Client")]
    public class MonClient : MonContext, IMonClientInternal
    {
        #region Static representation
        /// <summary>
        /// Runs once, before the first MonClient is created or its statics are used, giving
        /// MonJsonTypeBinder the device and store type mappings before any snapshot is
        /// deserialized.
        /// </summary>
        static MonClient()
        {
            MonJsonTypeBinder.CreateOrNothing(MonDevicesJsonBinderHelper.TypeMapping, MonStoresJsonBinderHelper.TypeMapping);
        }

        #endregion

        #region Constants
        /// <summary>
        /// Indirizzo del server <see cref="MonServer"/> di default
        /// </summary>
        public const string DEFAULT_HOST = "localhost";

        /// <summary>
        /// Tempo massimo atteso in millisecondi per una risposta da <see cref="MonServer"/> di default
        /// </summary>
        public const int DEFAULT_TIMEOUT = 60 * 1000;

        /// <summary>
        /// Tempo di attesa minimo in millisecondi per una risposta da <see cref="MonServer"/>
        /// </summary>
        public const int MIN_TIMEOUT = 1000;

        /// <summary>
        /// Tempo di attesa massimo in millisecondi per una risposta da <see cref="MonServer"/>
        /// </summary>
        public const int MAX_TIMEOUT = MIN_TIMEOUT * 15 * 60;

        /// <summary>
        /// The pooled HTTP connection lifetime in milliseconds: 1000 * 15 * 60 = 900000, which is
        /// 15 minutes.
        /// </summary>
        public const int CONNECTION_LIFETIME_MILLIS = MIN_TIMEOUT * 15 * 60;
        /// <summary>
        /// The cap on simultaneous HTTP connections to one server, applied to the shared socket
        /// handler.
        /// </summary>
        public const int MAX_CONNECTION_PER_SERVER = 100;

        #endregion
        #region Fields

        /// <summary>
        /// Created in the constructor with the commit callbacks; its undo and redo stacks hold the
        /// local transactions that are sent to the server and reconciled with its change log.
        /// </summary>
        private readonly MonChangeTracker _changeTracker;
        /// <summary>
        /// A random id for each instance, returned by GetUid; it is sent with change-log requests
        /// and compared with a transaction's ContextUid to recognise this client's own
        /// transactions.
        /// </summary>
        private readonly Guid _clientUid = Guid.NewGuid();
        /// <summary>
        /// Host, port, credentials and timeout, passed to every new proxy, so a change to these
        /// properties applies from the next command on.
        /// </summary>
        private readonly MonConnectionData _connectionData = new MonConnectionData();
        /// <summary>
        /// The backing value of IsConnected, read and written only under SyncRoot.
        /// </summary>
        private bool _connected;
        private readonly string _displayName;
        /// <summary>
        /// The context uid and record id of the last server record this client is in step with;
        /// null until the first full load, and while it is non-null Connect takes the incremental
        /// change-log path.
        /// </summary>
        private (Guid contextUid, Guid recordId)? _lastSynchronizationId;
        /// <summary>
        /// Set by every full load from the GetData response; GetServerUid throws while it is still
        /// null.
        /// </summary>
        private Guid? _serverUid;
        /// <summary>
        /// Written by the commit callbacks and read back by Synchronize and SynchronizeAsync once
        /// the change tracker's commit returns.
        /// </summary>
        private MonUpdateDataResponse _lastUpdateDataResponse;

        /// <summary>
        /// Shared by every proxy this client creates, so pooled connections and TLS settings are
        /// reused; it is disposed in Dispose.
        /// </summary>
        private readonly SocketsHttpHandler _socketHandler;

        #endregion

        #region Events
        /// <summary>
        /// Generato quando è stata scaricata l’immagine del server specificato da <see cref="MonServer"/>.
        /// </summary>
        public event EventHandler<MonClientDataLoadedEventArgs> DataLoaded;

        /// <summary>
        /// Raised by MonHttpProgressReporterImpl.SetStatus during config upload, server restart and
        /// asynchronous commits.
        /// </summary>
        public event EventHandler<MonProgressReportArgs> ProgressReported;

        /// <summary>
        /// Generato prima dell’esecuzione di un comando
        /// </summary>
        public event EventHandler<MonClientBeforeExecuteCommandEventArgs> BeforeExecuteCommand;

        /// <summary>
        /// Generato dopo l’esecuzione di un comando
        /// </summary>
        public event EventHandler<MonClientAfterExecuteCommandEventArgs> AfterExecuteCommand;

        /// <summary>
        /// Generato durante la validazione del certificato del server
        /// </summary>
        public event EventHandler<MonCertificateValidationEventArgs> ServerCertificateValidating;

        /// <summary>
        /// Generato durante la validazione del certificato del server; ogni gestore viene atteso fino al segnale
        /// </summary>
        public event EventHandler<MonCertificateValidationEventArgs> ServerCertificateValidatingForAsync;
        #endregion

        #region Properties

        /// <summary>
        /// Ottiene o imposta un valore booleano che indica se il client deve eseguire le operazioni in un thread in
        /// modo asincrono.
        /// </summary>
        /// <value><c>true</c> se il client deve eseguire le operazioni in un thread in modo asincrono, <c>false</c> altrimenti.</value>
        public bool RunInBackground { get; set; } = true;

        #endregion

        /// <summary>
        /// Builds the change tracker and the HTTP handler once; both live as long as the client
        /// does.
        /// </summary>
        public MonClient()
        {
            // The display name becomes the first part of every log entry this client writes.
            _displayName = MonMosUtils.GetDisplayName(GetType(), true);

            // The assembly version is sent along by every proxy created later.
            ClientVersion = typeof(MonClient).Assembly.GetName().Version;
            // Passing both commit callbacks means every commit made through the change tracker
            // runs as a "CommitChanges" command with the usual state checks and events.
            _changeTracker = new MonChangeTracker(this, BeforeCommitAction, BeforeCommitActionAsync);

            // Pooled connections are replaced after 15 minutes, at most 100 run to a server at
            // once, every TLS handshake goes through ServerCertificateValidationCallback, and
            // responses are decompressed automatically.
            _socketHandler =
                new SocketsHttpHandler
                {
                    PooledConnectionLifetime = TimeSpan.FromMilliseconds(CONNECTION_LIFETIME_MILLIS),
                    MaxConnectionsPerServer = MAX_CONNECTION_PER_SERVER,
                    SslOptions =
                        new SslClientAuthenticationOptions { RemoteCertificateValidationCallback = ServerCertificateValidationCallback },
                    AutomaticDecompression = DecompressionMethods.All
                };
        }

        public override MonChangeTracker ChangeTracker => _changeTracker;

        public override Guid GetUid()
        {
            return _clientUid;
        }

        /// <summary>
        /// Throws InvalidOperationException until a full load has set the server uid, so it cannot
        /// be used before the first Connect succeeds.
        /// </summary>
        public override Guid GetServerUid()
        {
            if (_serverUid == null)
                throw new InvalidOperationException(Core.Properties.Resources.Error_MonClient_ServerUidIsNotDefined);

            return _serverUid.Value;
        }

        /// <summary>
        /// The log source text is built from the display name, user name and host, for example
        /// "&lt;display name&gt; (admin,localhost)" when UserName is "admin" and Host is
        /// "localhost".
        /// </summary>
        public override void Log(object source, string message,
            MonLogEventType type)
        {
            MonLogUtils.AddEventToLog(string.Format("{0} ({1},{2})", _displayName, UserName, Host),
                message, type);
        }

        /// <summary>
        /// The explicit interface version raises only the synchronous event, without the signalled
        /// handlers.
        /// </summary>
        void IMonClientInternal.RaiseServerCertificateValidating(MonCertificateValidationEventArgs e)
        {
            ServerCertificateValidating?.Invoke(this, e);
        }

        /// <summary>
        /// This is called by the socket handler during every TLS handshake. The synchronous event
        /// runs first, then the signalled one, and both see the same args. Accept starts true only
        /// when the certificate has no policy errors; otherwise Error names them and a handler may
        /// accept the certificate itself. The handshake succeeds only if the final Accept value is true.
        /// </summary>
        private Boolean ServerCertificateValidationCallback(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // The args get an X509Certificate2 built from the presented certificate and an
            // AutoResetEvent that starts unsignalled, which each signalled handler must set.
            var args = new MonCertificateValidationEventArgs(new X509Certificate2(certificate), new AutoResetEvent(false));
            args.Accept = sslPolicyErrors == SslPolicyErrors.None;
            if (sslPolicyErrors != SslPolicyErrors.None)
                args.Error = sslPolicyErrors.ToString();

            RaiseServerCertificateValidating(args);
            // This call blocks the handshake thread until every signalled handler has set the
            // event.
            RaiseServerCertificateValidatingForAsync(args);

            return args.Accept;
        }

        private void RaiseBeforeExecuteCommand(MonClientBeforeExecuteCommandEventArgs e)
        {
            BeforeExecuteCommand?.Invoke(this, e);
        }

        private void RaiseAfterExecuteCommand(MonClientAfterExecuteCommandEventArgs e)
        {
            AfterExecuteCommand?.Invoke(this, e);
        }

        public void RaiseServerCertificateValidating(MonCertificateValidationEventArgs e)
        {
            ServerCertificateValidating?.Invoke(this, e);
        }

        /// <summary>
        /// Handlers run one at a time in subscription order, and after each one the thread waits on
        /// e.Signal. Because it is an AutoResetEvent, each wait consumes one signal, so every
        /// handler has to signal on its own. WaitOne has no timeout, so the method returns only
        /// after every handler has signalled.
        /// </summary>
        public void RaiseServerCertificateValidatingForAsync(MonCertificateValidationEventArgs e)
        {
            if (ServerCertificateValidatingForAsync == null)
                return;

            var invocationList = ServerCertificateValidatingForAsync.GetInvocationList();

            foreach (var eventTarget in invocationList)
            {
                ((EventHandler<MonCertificateValidationEventArgs>)eventTarget)(this, e);
                e.Signal.WaitOne();
            }
        }

        /// <summary>
        /// Runs one server operation under SyncRoot and enforces the connection rules: Disconnect
        /// while disconnected returns silently, any other command while disconnected throws, and
        /// Connect while connected throws. A failure raises AfterExecuteCommand with the exception
        /// and is rethrown only when throwIfError is true.
        /// </summary>
        private void ExecuteCommand([NotNull] Action<IMonServerProxy> action, [NotNull] String commandName, Boolean throwIfError)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            if (commandName == null)
                throw new ArgumentNullException(nameof(commandName));

            // Holding SyncRoot makes the state checks and the action atomic with respect to other
            // synchronous commands; IsConnected locks the same object again, which Monitor allows
            // on the same thread.
            lock (SyncRoot)
            {
                if (!IsConnected && commandName == nameof(Disconnect))
                    return;

                if (!IsConnected && commandName != nameof(Connect))
                    throw new InvalidOperationException(Resources.Error_MonClient_OperationIsNotAllowedInDisconnectedState);

                if (IsConnected && commandName == nameof(Connect))
                    throw new InvalidOperationException(Resources.Error_MonClient_ClientAlreadyConnected);

                try
                {
                    var eventArgs = new MonClientBeforeExecuteCommandEventArgs(commandName);

                    RaiseBeforeExecuteCommand(eventArgs);

                    // Every command gets a new proxy, so the current connection data is read at
                    // call time.
                    action(new MonServerProxy(_connectionData, ClientVersion, _socketHandler));

                    RaiseAfterExecuteCommand(new MonClientAfterExecuteCommandEventArgs(commandName));
                }
                catch (Exception e)
                {
                    // The after event also reports failures, which is the only way a caller sees
                    // an error when throwIfError is false.
                    RaiseAfterExecuteCommand(new MonClientAfterExecuteCommandEventArgs(commandName, false, e));

                    if (throwIfError)
                        throw;
                }
            }
        }

        /// <summary>
        /// Collects this client's visible transactions (the undo stack in reversed enumeration
        /// order followed by the redo stack, hidden ones left out). It asks the server for a
        /// lightweight change log since recordId, passing their ids, and hands both lists to
        /// ThrowOrSyncDataCore, whose returned record id becomes the new sync point.
        /// </summary>
        private (Guid contextUid, Guid recordId) ThrowOrSyncData(IMonServerProxy proxy, (Guid contextUid, Guid recordId)? recordId)
        {
            // Callers pass _lastSynchronizationId, which is null only before the first full load.
            if (recordId == null)
                throw new ArgumentNullException(nameof(recordId));

            var ownTransactions = ChangeTracker.UndoStack.Reverse().Concat(ChangeTracker.RedoStack).Where(x => !x.Settings.Hide).ToArray();
            var req = new MonGetChangeLogActionRequest(recordId.Value, GetUid(), MonChangeLogRequestMode.Lightweight,
                ownTransactions.Select(x => x.Descriptor.TransactionId).ToArray());
            var resp = proxy.GetChangeLog(req);

            return ThrowOrSyncDataCore(ownTransactions, resp);
        }

        /// <summary>
        /// The tree is deactivated while the managers are refilled and reactivated afterwards. The
        /// sync id is stored before DataLoaded fires, so handlers already see the new sync point.
        /// </summary>
        private void FillDataCore(IMonObjectTreeInfo objectTree, (Guid contextUid, Guid recordId) lastRecordId, MonClientDataLoadReason reason)
        {
            this.SetActiveState(false);

            FillManagers(objectTree);

            this.SetActiveState(true);

            _lastSynchronizationId = lastRecordId;

            DataLoaded?.Invoke(this, new MonClientDataLoadedEventArgs(reason));
        }

        /// <summary>
        /// A full load: fetch the snapshot, remember the server uid, unzip the data, deserialize it
        /// into commands for this client and fill the managers.
        /// </summary>
        private void ThrowOrLoadData(IMonServerProxy proxy, MonClientDataLoadReason reason)
        {
            var monGetDataResponse = proxy.GetData();

            _serverUid = monGetDataResponse.ServerUid;

            var stream = MonFileUtils.Unzip(new MemoryStream(monGetDataResponse.Data));
            var commands = MonJsonDataComposer.Client.Deserialize(this, stream);

            FillDataCore(commands, monGetDataResponse.LastRecordId, reason);
        }

        /// <summary>
        /// With no stored sync id the client does a full load; otherwise it only applies the server
        /// changes made since that record.
        /// </summary>
        private void ConnectImplementation(IMonServerProxy proxy)
        {
            if (_lastSynchronizationId == null)
                ThrowOrLoadData(proxy, MonClientDataLoadReason.Initial);

            else
            {
                try
                {
                    try
                    {
                        // The existing tree is reactivated before the change log is applied. If
                        // the sync fails, it is deactivated again before the error reaches the
                        // outer handler.
                        this.SetActiveState(true);

                        _lastSynchronizationId = ThrowOrSyncData(proxy, _lastSynchronizationId);
                    }
                    catch
                    {
                        this.SetActiveState(false);

                        throw;
                    }
                }
                catch (Exception x)
                {
                    // TransactionWithUidNotFound means the server can no longer supply a difference
                    // from the stored record. The client logs a warning and falls back to a full reload.
                    // Any other error leaves the client disconnected.
                    if (x is MonMajorErrorException exception && exception.ErrorType == MonMajorErrorType.TransactionWithUidNotFound)
                    {
                        Log(this, x.Message, MonLogEventType.Warning);

                        ThrowOrLoadData(proxy, MonClientDataLoadReason.Obsolete);
                    }
                    else
                        throw;
                }
            }

            // Set only after the load or sync has succeeded; any exception leaves the client
            // disconnected.
            IsConnected = true;
        }

        public void Connect()
        {
            ExecuteCommand(ConnectImplementation, nameof(Connect), true);
        }

        /// <summary>
        /// Stops the change tracker and deactivates the tree but keeps _lastSynchronizationId, so
        /// the next Connect fetches only the changes made since then.
        /// </summary>
        private void DisconnectImplementation(IMonServerProxy proxy)
        {
            ChangeTracker.TerminateInternal();
            this.SetActiveState(false);

            IsConnected = false;
        }

        public void Disconnect()
        {
            // throwIfError is false, so a failed disconnect surfaces only through
            // AfterExecuteCommand.
            ExecuteCommand(DisconnectImplementation, nameof(Disconnect), false);
        }

        /// <summary>
        /// Disconnect runs first because ExecuteCommand builds a proxy around the socket handler
        /// that is disposed next.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
            _socketHandler.Dispose();
        }

        /// <summary>
        /// The response is captured from inside the command's closure; with throwIfError true a
        /// failure throws instead of returning null.
        /// </summary>
        public MonEventLogResponse GetEventLog(MonEventLogRequestMode mode, DateTime utcDateTime)
        {
            var request = new MonEventLogRequest(mode, utcDateTime);

            MonEventLogResponse resp = null;

            ExecuteCommand(proxy => { resp = proxy.GetEventLog(request); }, nameof(GetEventLog), true);
            return resp;
        }

        /// <summary>
        /// Only each object's Stamp is sent to the server.
        /// </summary>
        public MonGetRuntimeInfoResponse GetRuntimeInfos([NotNull] params IMonTrackingObject[] objects)
        {
            if (objects == null)
                throw new ArgumentNullException(nameof(objects));

            MonGetRuntimeInfoResponse resp = null;

            ExecuteCommand(
                proxy =>
                {
                    resp = proxy.GetRuntimeInfo(new MonGetRuntimeInfoRequest(objects.Select(x => x.Stamp).ToArray()));
                },
                nameof(GetRuntimeInfos), true);

            return resp;
        }

        public MonUploadLicenseResponse UploadLicense([NotNull] String[] licensesXml)
        {
            if (licensesXml == null)
                throw new ArgumentNullException(nameof(licensesXml));

            var request = new MonUploadLicenseRequest(licensesXml);

            MonUploadLicenseResponse resp = null;

            ExecuteCommand(proxy => { resp = proxy.UploadLicense(request); }, nameof(UploadLicense), true);

            return resp;
        }

        public MonDownloadConfigResponse DownloadConfig()
        {
            var request = new MonDownloadConfigRequest();

            MonDownloadConfigResponse resp = null;

            ExecuteCommand(proxy => { resp = proxy.GetConfig(request); }, nameof(DownloadConfig), true);

            return resp;
        }

        /// <summary>
        /// The response carries a new zipped snapshot, which is loaded inside the command with
        /// reason Obsolete, so the local tree is replaced while SyncRoot is still held.
        /// </summary>
        public void UploadConfig(Byte[] data)
        {
            MonUploadConfigResponse resp;

            var request = new MonUploadConfigRequest(data);

            var httpReporter = new MonHttpProgressReporterImpl(this);
            ExecuteCommand(proxy =>
            {
                resp = proxy.UploadConfig(request, httpReporter);

                var stream = MonFileUtils.Unzip(new MemoryStream(resp.Data));

                var commands = MonJsonDataComposer.Client.Deserialize(this, stream);

                FillDataCore(commands, resp.LastRecordId, MonClientDataLoadReason.Obsolete);
            }, nameof(UploadConfig), true);
        }

        public void RestartServer()
        {
            var httpReporter = new MonHttpProgressReporterImpl(this);
            ExecuteCommand(proxy => proxy.Restart(httpReporter), nameof(RestartServer), true);
        }

        /// <summary>
        /// Skips ExecuteCommand: there is no state check, lock or event, so this works while
        /// disconnected.
        /// </summary>
        public void TestConnection()
        {
            var proxy = new MonServerProxy(_connectionData, ClientVersion, _socketHandler);

            proxy.Test();
        }

        /// <summary>
        /// When the undo stack is empty the result is a default Ok response with empty arrays.
        /// Otherwise the transaction descriptors are sent in reversed undo-stack order with the
        /// client's RunInBackground setting, and no progress reporter is used.
        /// </summary>
        private void CommitChangesImplementation(IMonServerProxy proxy, out MonUpdateDataResponse response)
        {
            lock (SyncRoot)
            {
                response = new MonUpdateDataResponse(MonUpdateDataResult.Ok, 0, new int[0], new string[0]);

                if (ChangeTracker.UndoStack.Any())
                {
                    var reversed = ChangeTracker.UndoStack.Reverse();

                    var request = new MonUpdateDataRequest(reversed.Select(trans => trans.Descriptor).ToArray());

                    request.RunInBackground = RunInBackground;

                    response = proxy.UpdateData(request, null);
                }

                // This runs even when nothing was sent, so a commit also pulls in the changes made
                // by other contexts and moves the sync point forward.
                _lastSynchronizationId = ThrowOrSyncData(proxy, _lastSynchronizationId);
            }
        }

        /// <summary>
        /// Same steps as the synchronous commit but without taking SyncRoot, with a progress
        /// reporter for the upload and with awaited network calls.
        /// </summary>
        private async Task<MonUpdateDataResponse> CommitChangesImplementationAsync(IMonServerProxy proxy, CancellationToken cancellationToken)
        {
            var response = new MonUpdateDataResponse(MonUpdateDataResult.Ok, 0, new int[0], new string[0]);

            if (ChangeTracker.UndoStack.Any())
            {
                var reversed = ChangeTracker.UndoStack.Reverse();

                var requestDescriptors = reversed.Select(trans => trans.Descriptor).ToArray();

                var httpReporter = new MonHttpProgressReporterImpl(this);

                var request = new MonUpdateDataRequest(requestDescriptors);
                request.RunInBackground = RunInBackground;
                response = await proxy.UpdateDataAsync(request, httpReporter, cancellationToken);
            }

            _lastSynchronizationId = await ThrowOrSyncDataAsync(proxy, _lastSynchronizationId, cancellationToken);

            return response;
        }

        /// <summary>
        /// The change tracker calls BeforeCommitAction during its commit; the response stored there
        /// is what this returns.
        /// </summary>
        public MonUpdateDataResponse Synchronize()
        {
            ChangeTracker.CommitChanges();

            return _lastUpdateDataResponse;
        }
        
        public async Task<MonUpdateDataResponse> SynchronizeAsync()
        {
            await ChangeTracker.CommitChangesAsync();

            return _lastUpdateDataResponse;
        }

        public async Task TestConnectionAsync(CancellationToken cancellation)
        {
            var proxy = new MonServerProxy(_connectionData, ClientVersion, _socketHandler);

            await proxy.TestAsync(cancellation);
        }

        /// <summary>
        /// Applies the same connection rules and events as ExecuteCommand, but takes no lock,
        /// because C# does not allow await inside a lock block.
        /// </summary>
        private async Task ExecuteCommandAsync([NotNull] Func<IMonServerProxy, Task> action, [NotNull] String commandName, Boolean throwIfError)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            if (commandName == null)
                throw new ArgumentNullException(nameof(commandName));
            
            if (!IsConnected && commandName == nameof(Disconnect))
                return;

            if (!IsConnected && commandName != nameof(Connect))
                throw new InvalidOperationException(Resources.Error_MonClient_OperationIsNotAllowedInDisconnectedState);

            if (IsConnected && commandName == nameof(Connect))
                throw new InvalidOperationException(Resources.Error_MonClient_ClientAlreadyConnected);

            try
            {
                var eventArgs = new MonClientBeforeExecuteCommandEventArgs(commandName);

                RaiseBeforeExecuteCommand(eventArgs);

                var serverProxy = new MonServerProxy(_connectionData, ClientVersion, _socketHandler);
                await action(serverProxy);

                RaiseAfterExecuteCommand(new MonClientAfterExecuteCommandEventArgs(commandName));
            }
            catch (Exception e)
            {
                RaiseAfterExecuteCommand(new MonClientAfterExecuteCommandEventArgs(commandName, false, e));

                if (throwIfError)
                    throw;
            }
        }

        /// <summary>
        /// With throwIfError false a failed connect leaves the client disconnected and reports the
        /// error only through AfterExecuteCommand.
        /// </summary>
        public async Task ConnectAsync(CancellationToken cancellationToken, Boolean throwIfError)
        {
            await ExecuteCommandAsync(proxy => ConnectImplementationAsync(proxy, cancellationToken), nameof(Connect), throwIfError);
        }

        /// <summary>
        /// The asynchronous form of ConnectImplementation, with the same full-load fallback when
        /// the server reports TransactionWithUidNotFound.
        /// </summary>
        private async Task ConnectImplementationAsync(IMonServerProxy proxy, CancellationToken cancellation)
        {
            if (_lastSynchronizationId == null)
                await ThrowOrLoadDataAsync(proxy, MonClientDataLoadReason.Initial, cancellation);
            
            else
            {
                try
                {
                    try
                    {
                        this.SetActiveState(true);

                        _lastSynchronizationId = await ThrowOrSyncDataAsync(proxy, _lastSynchronizationId, cancellation);
                    }
                    catch
                    {
                        this.SetActiveState(false);

                        throw;
                    }
                }
                catch (Exception e)
                {
                    if (e is MonMajorErrorException exception && exception.ErrorType == MonMajorErrorType.TransactionWithUidNotFound)
                    {
                        Log(this, e.Message, MonLogEventType.Warning);

                        await ThrowOrLoadDataAsync(proxy, MonClientDataLoadReason.Obsolete, cancellation);
                    }
                    else
                        throw;
                }
            }

            IsConnected = true;
        }

        /// <summary>
        /// The asynchronous form of ThrowOrLoadData; only the download and the unzip are awaited,
        /// and deserialization and filling run on the continuation.
        /// </summary>
        private async Task ThrowOrLoadDataAsync(IMonServerProxy proxy, MonClientDataLoadReason reason, CancellationToken cancellation)
        {
            var result = await proxy.GetDataAsync(cancellation);

            _serverUid = result.ServerUid;

            var stream = await MonFileUtils.UnzipAsync(new MemoryStream(result.Data), cancellation);
            var commands = MonJsonDataComposer.Client.Deserialize(this, stream);

            FillDataCore(commands, result.LastRecordId, reason);
        }

        /// <summary>
        /// Checks whether the server's change log is exactly the client's own visible transactions
        /// in the same order. Example: local A, B and server A, B is consistent, so nothing is
        /// replayed. If the server returns X, A, B because another client committed X first, the
        /// counts differ (3 against 2), so everything is undone and X, A, B are replayed in server
        /// order.
        /// </summary>
        private (Guid contextUid, Guid recordId) ThrowOrSyncDataCore(IList<MonTransaction> ownTransactions, MonGetChangeLogActionResponse response)
        {
            var received = response.ChangeLog;

            var isConsistent = true;
            // The count is taken from the undo stack only, so visible transactions waiting on the
            // redo stack make the counts differ and force a replay.
            var countLocalTransactions = ChangeTracker.UndoStack.Count(x => !x.Settings.Hide);
            if (received.Length == countLocalTransactions)
                for (var i = 0; i < received.Length; i++)
                {
                    var tran = ownTransactions[i];
                    var desc = received[i];

                    if (tran.Descriptor.ContextUid != desc.ContextUid || tran.Descriptor.TransactionId != desc.TransactionId)
                    {
                        isConsistent = false;
                        break;
                    }
                }
            else
                isConsistent = false;

            if (!isConsistent)
            {
                // Local changes are undone first so that the server's order can be replayed from
                // the state both sides share.
                ChangeTracker.UndoAllInternal(false, false);

                var ownDic = new Dictionary<(Guid contextUid, Guid transactionId), MonTransaction>(ownTransactions.Count);
                foreach (var transaction in ownTransactions)
                {
                    var key = (transaction.Descriptor.ContextUid, transaction.Descriptor.TransactionId);

                    // Dictionary.Add throws ArgumentException if two own transactions share the
                    // same context uid and transaction id.
                    ownDic.Add(key, transaction);
                }

                foreach (var serverTransaction in received)
                {
                    var key = (serverTransaction.ContextUid, serverTransaction.TransactionId);
                    // A server entry from this client's own context that is found locally is
                    // replayed from the local descriptor; any other entry is replayed from the
                    // descriptor the server sent.
                    if (serverTransaction.ContextUid == GetUid() && ownDic.TryGetValue(key, out var transaction))
                        MonMosUtils.ExecuteTransaction(this, transaction.Descriptor, null);

                    else
                        MonMosUtils.ExecuteTransaction(this, serverTransaction, null);
                }
            }

            // Fixating runs on both paths, so the reconciled transactions become the new base
            // state.
            ChangeTracker.FixateInternal(true);

            return response.LastRecordId;
        }

        /// <summary>
        /// The asynchronous form of ThrowOrSyncData; only the change-log request is awaited.
        /// </summary>
        private async Task<(Guid contextUid, Guid recordId)>
            ThrowOrSyncDataAsync(IMonServerProxy proxy, (Guid contextUid, Guid recordId)? lastRecordId, CancellationToken cancellation)
        {
            if (lastRecordId == null)
                throw new ArgumentNullException(nameof(lastRecordId));

            var ownTransactions = ChangeTracker.UndoStack.Reverse().Concat(ChangeTracker.RedoStack).Where(x => !x.Settings.Hide).ToArray();
            var req = new MonGetChangeLogActionRequest(lastRecordId.Value, GetUid(), MonChangeLogRequestMode.Lightweight,
                ownTransactions.Select(x => x.Descriptor.TransactionId).ToArray());
            var resp = await proxy.GetChangeLogAsync(req, cancellation);

            return ThrowOrSyncDataCore(ownTransactions, resp);
        }


        /// <summary>
        /// resp stays null when the command fails and throwIfError is false.
        /// </summary>
        public async Task<MonDownloadConfigResponse> DownloadConfigAsync(CancellationToken cancellationToken, Boolean throwIfError)
        {
            var request = new MonDownloadConfigRequest();
            MonDownloadConfigResponse resp = null;

            await ExecuteCommandAsync(async p => resp = await p.GetConfigAsync(request, cancellationToken), nameof(DownloadConfig), throwIfError);

            return resp;
        }

        /// <summary>
        /// Unlike UploadConfig, the new snapshot is loaded after the command has finished.
        /// </summary>
        public async Task UploadConfigAsync(Byte[] data, CancellationToken cancellationToken, Boolean throwIfError)
        {
            MonUploadConfigResponse resp = null;

            var request = new MonUploadConfigRequest(data);

            var httpReporter = new MonHttpProgressReporterImpl(this);
            await ExecuteCommandAsync(async p => resp = await p.UploadConfigAsync(request, httpReporter, cancellationToken), nameof(UploadConfig), throwIfError);

            // A null response means the command failed with throwIfError false, so the local data
            // is left unchanged.
            if (resp == null)
                return;

            var stream = await MonFileUtils.UnzipAsync(new MemoryStream(resp.Data), cancellationToken);
            var commands = MonJsonDataComposer.Client.Deserialize(this, stream);

            FillDataCore(commands, resp.LastRecordId, MonClientDataLoadReason.Obsolete);
        }

        public async Task RestartAsync(CancellationToken cancellationToken, Boolean throwIfError)
        {
            var httpReporter = new MonHttpProgressReporterImpl(this);
            await ExecuteCommandAsync(async p => await p.RestartAsync(httpReporter, cancellationToken), nameof(RestartServer), throwIfError);
        }

        public async Task<MonEventLogResponse> GetEventLogAsync(MonEventLogRequestMode mode, DateTime utcDateTime, CancellationToken cancellationToken,
            Boolean throwIfError)
        {
            var request = new MonEventLogRequest(mode, utcDateTime);
            MonEventLogResponse resp = null;
            await ExecuteCommandAsync(async p => resp = await p.GetEventLogAsync(request, cancellationToken), nameof(GetEventLog), throwIfError);
            return resp;
        }

        public async Task<MonGetRuntimeInfoResponse> GetRuntimeInfoAsync(CancellationToken cancellationToken, Boolean throwIfError,
            [NotNull] params IMonTrackingObject[] objects)
        {
            if (objects == null)
                throw new ArgumentNullException(nameof(objects));

            MonGetRuntimeInfoResponse resp = null;
            var request = new MonGetRuntimeInfoRequest(objects.Select(x => x.Stamp).ToArray());
            await ExecuteCommandAsync(async p => { resp = await p.GetRuntimeInfoAsync(request, cancellationToken); }, nameof(GetRuntimeInfos),
                throwIfError);

            return resp;
        }

        public async Task<MonUploadLicenseResponse> UploadLicenseAsync([NotNull] String[] licensesXml, CancellationToken cancellationToken,
            Boolean throwIfError)
        {
            if (licensesXml == null)
                throw new ArgumentNullException(nameof(licensesXml));

            var request = new MonUploadLicenseRequest(licensesXml);
            MonUploadLicenseResponse resp = null;
            await ExecuteCommandAsync(async p => resp = await p.UploadLicenseAsync(request, cancellationToken), nameof(UploadLicense), throwIfError);

            return resp;
        }

        /// <summary>
        /// Assigning the current value returns at once even while connected; any real change while
        /// connected throws.
        /// </summary>
        public String Host
        {
            get => _connectionData.Host;
            set
            {
                if (_connectionData.Host == value)
                    return;

                lock (SyncRoot)
                {
                    if (IsConnected)
                        throw new InvalidOperationException(string.Format(Core.Properties.Resources.Error_Common_FailedToPerformAction,
                            Resources.Error_MonClient_ClientAlreadyConnected));

                    _connectionData.Host = value;

                    RaisePropertyChanged(nameof(Host));
                }
            }
        }

        /// <summary>
        /// Can change while connected; the new value is used by the next proxy.
        /// </summary>
        public String UserName
        {
            get => _connectionData.Username;
            set
            {
                lock (SyncRoot)
                {
                    _connectionData.Username = value;

                    RaisePropertyChanged(nameof(UserName));
                }
            }
        }

        public String Password
        {
            get => _connectionData.Password;
            set
            {
                lock (SyncRoot)
                {
                    _connectionData.Password = value;

                    RaisePropertyChanged(nameof(Password));
                }
            }
        }

        /// <summary>
        /// Follows the same rules as Host: the same value is a no-op, and a change while connected
        /// throws.
        /// </summary>
        public UInt16 Port
        {
            get => _connectionData.Port;
            set
            {
                if (_connectionData.Port == value)
                    return;

                lock (SyncRoot)
                {
                    if (IsConnected)
                        throw new InvalidOperationException(string.Format(Core.Properties.Resources.Error_Common_FailedToPerformAction,
                            Resources.Error_MonClient_ClientAlreadyConnected));

                    _connectionData.Port = value;
                    RaisePropertyChanged(nameof(Port));
                }
            }
        }

        /// <summary>
        /// The value is stored as given and applies to proxies created afterwards.
        /// </summary>
        public Int32 Timeout
        {
            get => _connectionData.Timeout;
            set
            {
                lock (SyncRoot)
                {
                    _connectionData.Timeout = value;
                    RaisePropertyChanged(nameof(Timeout));
                }
            }
        }

        /// <summary>
        /// Reads and writes go through SyncRoot, and every write raises PropertyChanged, even when
        /// the value is unchanged.
        /// </summary>
        public Boolean IsConnected
        {
            get
            {
                lock (SyncRoot)
                {
                    return _connected;
                }
            }
            private set
            {
                lock (SyncRoot)
                {
                    _connected = value;
                    RaisePropertyChanged(nameof(IsConnected));
                }
            }
        }

        public Version ClientVersion { get; internal set; }

        public SocketsHttpHandler SocketHandler => _socketHandler;

        public virtual Boolean ShouldGenerateAlphanumericId => false;


        /// <summary>
        /// One instance is created for each operation. It keeps the last status message for
        /// GetDisplayText and forwards every status to the owning client's ProgressReported event.
        /// </summary>
        private class MonHttpProgressReporterImpl : IMonHttpProgressReporter
        {
            private String _message;
            private readonly MonClient _client;

            public MonHttpProgressReporterImpl(MonClient client)
            {
                _client = client;
            }
            
            public String GetDisplayText()
            {
                return _message;
            }

            public void SetStatus(String message, Boolean isCompleted)
            {
                _message = message;

                var args = new MonProgressReportArgs(message, isCompleted);
                _client.ProgressReported?.Invoke(_client, args);
            }
        }

        /// <summary>
        /// The change tracker's synchronous commit hook. It runs as a "CommitChanges" command,
        /// which throws while disconnected, and stores the response for Synchronize.
        /// </summary>
        private void BeforeCommitAction(MonCommitChangesParameters @params)
        {
            ExecuteCommand(p =>
            {
                CommitChangesImplementation(p, out var response);

                _lastUpdateDataResponse = response;
            }, "CommitChanges", true);
        }
        
        /// <summary>
        /// The asynchronous commit hook. It passes CancellationToken.None, so a commit cannot be
        /// cancelled from here, and it always uses throwIfError true.
        /// </summary>
        private async Task BeforeCommitActionAsync(MonCommitChangesParameters @params)
        {
            await ExecuteCommandAsync(async p => { _lastUpdateDataResponse = await CommitChangesImplementationAsync(p, CancellationToken.None); },
                "CommitChanges", true);
        }
    }
}
