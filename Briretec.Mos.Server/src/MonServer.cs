/*
 * Hosts the monitoring server. It loads stored configuration into itself, builds a runtime context
 * over that data, and serves client calls through an HTTPS Kestrel host. Start checks the base
 * directory and INI file, takes a machine-wide mutex, and prepares the certificate, culture and
 * paths before StartCore loads the data and runs the runtime. StopCore and RestartCore undo or
 * repeat the loading part. Client operations arrive through the explicit IMonServerProxy members,
 * several of which lock SyncRoot. Committed changes reach ThrowOrSaveData, which persists them,
 * and then AfterCommitAction, which rebuilds the runtime pipeline.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Briretec.Common;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataModel.Composer;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.OpcUa;
using Briretec.Mos.Core.Runtime.OpcUa.System;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices;
using Briretec.Mos.Devices.Runtime.Modbus;
using Briretec.Mos.License;
using Briretec.Mos.Server.Data;
using Briretec.Mos.Server.Files;
using Briretec.Mos.Server.Properties;
using Briretec.Mos.Server.Utils;
using Briretec.Mos.Stores;
using Briretec.Mos.Stores.Runtime.Mongo;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MoreLinq;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Server
{
    /// <summary>
    /// Serves as the data context, through MonContext, and as the proxy that client requests call.
    /// The static _mutex and the Global mutex name let only one started server exist per machine at
    /// a time.
    /// </summary>
    public class MonServer: MonContext, IMonServerContext, IMonServerProxy, IDisposable
    {
        #region Singleton
        /// <summary>
        /// Holds the culture of the thread that first touched this type, captured before Start
        /// replaces the thread and default cultures. The local server-culture setting, and any
        /// invalid culture name, fall back to this value.
        /// </summary>
        private static readonly System.Globalization.CultureInfo _localCulture;

        static MonServer()
        {
            _localCulture = Thread.CurrentThread.CurrentCulture;
            
            // Reading these type names references types from the device, OPC UA and Mongo store
            // assemblies, so those assemblies are loaded before MonRuntimeFactory.Initialize and
            // the binder set-up run. The results are discarded.
            _ = typeof(MonRuntimeModbusTcpDevice).FullName;
            _ = typeof(MonRuntimeOpcUaManager).FullName;
            _ = typeof(MonRuntimeMongoStoreProvider).FullName;
            MonRuntimeFactory.Initialize();

            // Passes the device and store type mappings to the JSON type binder. Because this runs
            // in the static constructor, it happens once per process, before any instance exists.
            MonJsonTypeBinder.CreateOrNothing(MonDevicesJsonBinderHelper.TypeMapping,
            MonStoresJsonBinderHelper.TypeMapping);

            // ReSharper disable once AccessToStaticMemberViaDerivedType
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
        }

        /// <summary>
        /// Writes every unhandled exception in the process to the log as Critical, using the
        /// exception object's ToString text under the server-runtime source label.
        /// </summary>
        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MonLogUtils.AddEventToLog(Resources.Text_MonServer_Log_ServerRuntime, e.ExceptionObject.ToString(), MonLogEventType.Critical);
        }
        #endregion

        /// <summary>
        /// Becomes true only at the end of a successful Start and is cleared in StopInternal.
        /// ThrowOrSaveData and RestartCore refuse to run while it is false.
        /// </summary>
        private volatile bool _started;
        /// <summary>
        /// Root folder given to Start. The data folder, changelog, legacy data file and SQLite
        /// store are all located relative to it, and StopInternal clears it.
        /// </summary>
        private string _baseDirectory;
        /// <summary>
        /// The Global prefix makes this named mutex visible across all sessions on the machine, so
        /// a second server process fails at WaitOne in Start.
        /// </summary>
        public const string MUTEX_NAME = @"Global\{542B45C4-465A-4F23-B796-347B7BBF5D25}";
        public const string SERVER_URL_FORMAT = @"https://{0}:{1}";
        private bool _compressionEnabled;
        private string _serverUrl;
        /// <summary>
        /// Built once in the constructor and kept across restarts. Its commit callbacks lead into
        /// ThrowOrSaveData and AfterCommitAction.
        /// </summary>
        private readonly MonChangeTracker _changeTracker;
        /// <summary>
        /// Static, so it is shared by every instance in the process. While it is non-null, Start
        /// rejects any further start, including one from another instance.
        /// </summary>
        private static Mutex _mutex;
        private IWebHost _host;
        /// <summary>
        /// Null until Start reads the server UID from the INI file. GetUid throws while it is
        /// unset.
        /// </summary>
        private Guid? _uid;
        private MonIniFile _config;
        /// <summary>
        /// Loaded from the PFX file during Start and handed to Kestrel through GetOwnCertificate.
        /// </summary>
        private X509Certificate2 _serverCertificate;
        /// <summary>
        /// Replaced on each StartCore and disposed by StopCore. All reads and writes of the
        /// persisted configuration during a run go through this instance.
        /// </summary>
        private MonSQLiteMiddleware _sqliteMiddleware;
        /// <summary>
        /// Set by OpenSession and cleared by CloseSession. ThrowOrSaveData records this user's name
        /// with each commit, or "_server" when no session is open.
        /// </summary>
        private MonRuntimeUser _currentUser;
        private MonServerStartupOptions _startupOptions;
        private MonRuntimeOptions _runtimeOptions;

        public const string DATA_FOLDER_NAME = "data";
        public const string BACKLOG_FOLDER_NAME = "Backlog";
        public const string DEFAULT_NUMBER_DECIMAL_SEPARATOR = ".";
        /// <summary>
        /// Number of milliseconds OpenSession waits to acquire SyncRoot before it returns false.
        /// </summary>
        public const int OPEN_SESSION_TIMEOUT = 3000;

        #region Events

        public event EventHandler<EventArgs> ServerStarted;
        public event EventHandler<EventArgs> ServerStopped;
        public event EventHandler<EventArgs> RestartCompleted;
        public event EventHandler<MonDecomposeCompletedArgs<IMonTrackingObject, Stream>> DecomposeCompleted;

        /// <summary>
        /// Payload of DecomposeCompleted. It replaces null lists with empty arrays, so handlers can
        /// enumerate both lists without checking for null.
        /// </summary>
        public class MonDecomposeCompletedArgs<TSubject, TData> : EventArgs
            where TSubject: IMonSlotIndexHolder
        {
            public MonDecomposeCompletedArgs(IList<MonSlotItem<TSubject, TData >> objects, IList<TSubject> deadObjects)
            {
                Objects = objects ?? Array.Empty<MonSlotItem<TSubject, TData>>();
                DeadObjects = deadObjects ?? Array.Empty<TSubject>();
                
            }

            public IList<MonSlotItem<TSubject, TData>> Objects { get; }
            public IList<TSubject> DeadObjects { get; }
        }
        #endregion

        /// <summary>
        /// Only the change tracker is created here. The UID, configuration, store and runtime
        /// context are set by Start, so most members need a prior Start.
        /// </summary>
        public MonServer()
        {
            _changeTracker = new MonChangeTracker(this,
                p => ThrowOrSaveData(p),
                null,
                p => AfterCommitAction(p),
                null);
        }

        #region > State <

        /// <summary>
        /// Recent log events that pass the filter in OnEventLogged, kept only while the server is
        /// started. Start clears it and subscribes the handler again.
        /// </summary>
        private readonly ConcurrentQueue<EventLogItem> _eventLog = new ConcurrentQueue<EventLogItem>();

        #endregion

        #region > IMonContext <

        public override MonChangeTracker ChangeTracker
        {
            get => _changeTracker;
        }

        /// <summary>
        /// Throws until Start has assigned the UID from the INI file. GetServerUid returns the same
        /// value.
        /// </summary>
        public override Guid GetUid()
        {
            if (!_uid.HasValue)
            {
                throw new InvalidOperationException(Resources.MonServer_ServerUIDisNotDefined);
            }
            return _uid.Value;
        }

        public override Guid GetServerUid()
        {
            return GetUid();
        }

        /// <summary>
        /// Chooses a source label from the runtime type of the source and passes it to MonLogUtils.
        /// The first matching check wins. Any other source, including this server, keeps the
        /// server-runtime label.
        /// </summary>
        public override void Log(object source, string message, MonLogEventType type)
        {
            var sourceInfo = Resources.Text_MonServer_Log_ServerRuntime;

            #region Log source info

            if (source is MonLicenseManager)
            {
                sourceInfo = "License Manager";
            }
            else
            {
                if (source is IMonRuntimeDeviceBase runtimeDevice)
                {
                    var id = runtimeDevice.GetId();
                    sourceInfo = string.Format(Resources.Text_MonServer_Log_Device, id);
                }
                else if (source is IMonRuntimeStoreProvider runtimeStoreProvider)
                {
                    var id = runtimeStoreProvider.GetId();
                    sourceInfo = string.Format(Resources.Text_MonServer_Log_Store_Provider___0__, id.Text);
                }
                else if (source is MonRuntimeTag runtimeTag)
                {
                    var id = runtimeTag.GetId();
                    sourceInfo = $"Tag ({id})";
                }
                else if (source is IMonRuntimeExpression expression)
                {
                    var id = expression.GetId();
                    sourceInfo = string.Format(Resources.MonServer_Log_Expression___0__, id);
                }
                else if (source is MonOpcUaCertificateValidator || source is MonRuntimeOpcUaManager)
                {
                    sourceInfo = Resources.Text_MonServer_Log_OpcUa;
                }
                else if (source is IMonRuntimeModule runtimeModule)
                {
                    var name = runtimeModule.Name;
                    sourceInfo = string.Format(Resources.Text_MonServer_Log_Script_Module___0__, name);
                }
                else if (source is MonRuntimeObjectProperty runtimeObjectProperty)
                {
                    sourceInfo = $"Object Property ({runtimeObjectProperty.Owner.GetId()}.{runtimeObjectProperty.Name})";
                }
            }
            #endregion

            MonLogUtils.AddEventToLog(sourceInfo, message, type);
        }

        /// <summary>
        /// Returns false without logging when there is no runtime context or no user is found at
        /// the user's weak path. If a user is found but is null, disabled or fails the password
        /// check, the same bad-credentials fault is logged at Verbose level and false is returned.
        /// </summary>
        public bool IsAuthorized(string username, string password, out MonRuntimeUser user)
        {
            user = null;
            if (RuntimeContext?.TryFindObject(MonPathUtils.GetUserWeakPath(username),
                out user) ?? false)
            {
                if(user == null)
                {
                    var fault = MonMajorErrorUtils.GetBadCredentialsFault(username);
                    Log(this, fault.Message, MonLogEventType.Verbose);
                    return false;
                }

                if (!user.IsEnabled)
                {
                    var fault = MonMajorErrorUtils.GetBadCredentialsFault(username);
                    Log(this, fault.Message, MonLogEventType.Verbose);
                    return false;
                }
                
                if(!user.IsValidPassword(password))
                {
                    var fault = MonMajorErrorUtils.GetBadCredentialsFault(username);
                    Log(this, fault.Message, MonLogEventType.Verbose);
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true while no runtime context exists. Otherwise it returns true only if no
        /// runtime object is registered under the stamp.
        /// </summary>
        public bool IsUniqueStamp(MonObjectStamp stamp)
        {
            if (stamp == null)
            {
                throw new ArgumentNullException(nameof(stamp));
            }

            return RuntimeContext == null ||
                   !RuntimeContext.TryGetObject<IMonRuntimeObject>(stamp, out _);
        }
        
        /// <summary>
        /// Takes the SyncRoot monitor for up to 3000 ms and keeps holding it after returning true.
        /// Other threads that lock SyncRoot then wait until CloseSession runs on this same thread.
        /// On timeout it returns false and leaves the current user unchanged.
        /// </summary>
        public bool OpenSession(MonRuntimeUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            if (!Monitor.TryEnter(SyncRoot, OPEN_SESSION_TIMEOUT))
            {
                return false;
            }
            
            _currentUser = user;
            return true;
        }

        public MonRuntimeUser GetCurrentUser()
        {
            return _currentUser;
        }

        /// <summary>
        /// Monitor ownership is per thread, so this releases only on the thread that opened the
        /// session and does nothing elsewhere. Each call exits once, which matches a single
        /// OpenSession.
        /// </summary>
        public void CloseSession()
        {
            if (!Monitor.IsEntered(SyncRoot))
            {
                return;
            }
            _currentUser = null;
            Monitor.Exit(SyncRoot);
        }

        /// <summary>
        /// Fails before StartCore has created the runtime context. After that, registration is
        /// delegated to the context.
        /// </summary>
        public void RegisterObject(IMonTrackingObject creator)
        {
            if (RuntimeContext == null)
            {
                throw new SomethingWentWrongException("The runtime context was not initialized");
            }
            
            RuntimeContext.RegisterObject(creator);
        }

        #endregion

        /// <summary>
        /// Assigned in Start from the remote-connection setting and the configured port.
        /// </summary>
        public string ServerUrl
        {
            get => _serverUrl;
            private set => _serverUrl = value;
        }

        public bool CompressionEnabled
        {
            get => _compressionEnabled;
            private set => _compressionEnabled = value;
        }

        /// <summary>
        /// Either the INI value or, when that is blank, a Backlog folder under the common
        /// application-data folder. Start only logs a failure when it test-writes this folder.
        /// </summary>
        public string BacklogPath { get; private set; }
        /// <summary>
        /// Set to the INI configuration object itself, so dispatcher settings reflect whatever the
        /// INI file held at start.
        /// </summary>
        public IMonDispatcherSettings DispatcherSettings { get; private set; }

        #region IMosWcfService

        /// <summary>
        /// Returns the zipped configuration, with each object passed through
        /// ClientConfigReserializer, along with the last changelog record id and the server UID.
        /// That id is the starting point that GetChangeLog accepts.
        /// </summary>
        MonGetDataResponse IMonServerProxy.GetData()
        {
            lock (SyncRoot)
            {
                Log(this, "GetData", MonLogEventType.Detail);
                return new MonGetDataResponse(
                    MonFileUtils.Zip(_sqliteMiddleware.GetConfiguration(ClientConfigReserializer)).ToArray(), Changelog.LastRecordId,
                    GetUid());
            }
        }

        /// <summary>
        /// The asynchronous proxy members throw NotSupportedException, so only the synchronous
        /// forms are served.
        /// </summary>
        Task<MonGetDataResponse> IMonServerProxy.GetDataAsync(CancellationToken cancellation)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Applies a batch of transaction descriptors, skips those already in the changelog, and
        /// commits once at the end if at least one was applied. For example, with three descriptors
        /// where the first is already logged, the second throws and the third applies, the result
        /// is Bad with count 3 and error indices [1], and the commit still runs.
        /// </summary>
        private MonUpdateDataResponse UpdateDataCore(MonUpdateDataRequest args, MonProgressReporter reporter)
        {
            var transactionNumber = 0;
            var anyApplied = false;
            reporter?.SetCurrentStage(MonProgressReportStage.PROJCONFIG_UPDATE);
            foreach (var transaction in args.Descriptors)
            {
                // Any descriptor carrying this server's own UID aborts the whole batch before
                // anything is applied. UpdateData then turns the fault into a Fail response.
                if (transaction.ContextUid == GetServerUid())
                {
                    throw MonMajorErrorUtils.GetInternalErrorFault(Resources.Error_MonServer_UpdateDataCore_BadDescriptorUid);
                }
            }

            var errorIndices = new List<int>();
            var errorMessages = new List<string>();
            foreach (var descriptor in args.Descriptors)
            {
                // Already-logged descriptors are counted but are neither applied nor reported as
                // errors. Re-sending the same transaction is therefore harmless.
                if (Changelog.IsLogged(descriptor))
                {
                    transactionNumber++;
                    continue;
                }
                
                try
                {
                    MonMosUtils.ExecuteTransaction(this, descriptor, reporter);
                    anyApplied = true;
                }
                catch (TargetInvocationException e)
                {
                    // Errors from reflection-invoked transactions arrive wrapped, so the inner
                    // message is used when there is one. This branch returns the bare text to the
                    // client, while the general branch below returns the full formatted message.
                    var errorText = e.InnerException?.Message ?? e.Message;
                    errorMessages.Add(errorText);
                    errorIndices.Add(transactionNumber);
                    
                    var message = string.Format(Resources.Error_MonServer_ModifyData_ErrorFormat,
                        descriptor.CallerInfo.GetErrorIntro(), 
                        errorText, transactionNumber, args.Descriptors.Length);
                    Log(this, message, MonLogEventType.Error);
                }
                catch (Exception e)
                {
                    // A failed descriptor does not stop the batch. Later descriptors are still
                    // tried, and changes made by earlier ones remain pending for the commit.
                    var errorText = e.Message;

                    var message = string.Format(Resources.Error_MonServer_ModifyData_ErrorFormat,
                        descriptor.CallerInfo.GetErrorIntro(), 
                        errorText,
                        transactionNumber, args.Descriptors.Length);
                    
                    errorMessages.Add(message);
                    errorIndices.Add(transactionNumber);

                    Log(this, message, MonLogEventType.Error);
                }

                transactionNumber++;
            }

            // Commits only when at least one descriptor applied. A batch that is all skipped or
            // all failed leaves the tracker untouched.
            if (anyApplied)
            {
                var parameters = new MonCommitChangesParameters(reporter);
                ChangeTracker.CommitChanges(parameters);
            }

            // The count returned is every descriptor visited, including skipped and failed ones,
            // so it always equals the number of descriptors on normal completion.
            return new MonUpdateDataResponse(
                errorIndices.Count <= 0 ? MonUpdateDataResult.Ok : MonUpdateDataResult.Bad,
                transactionNumber,
                errorIndices.ToArray(),
                errorMessages.ToArray());
        }

        /// <summary>
        /// Runs the whole batch under SyncRoot. Any exception that escapes UpdateDataCore, such as
        /// the bad-UID check or a commit failure, ends in UndoAllInternal.
        /// </summary>
        MonUpdateDataResponse IMonServerProxy.UpdateData(MonUpdateDataRequest request, IMonProgressReporter reporter)
        {
            lock (SyncRoot)
            {
                try
                {
                    return UpdateDataCore(request, reporter as MonProgressReporter);
                }
                catch (Exception e)
                {
                    // Rolls back every pending change and records the rollback in the changelog.
                    // The response then reports Fail for the full descriptor count, with index 0
                    // and the exception message.
                    ChangeTracker.UndoAllInternal(writeToChangelog: true);
                    return new MonUpdateDataResponse(MonUpdateDataResult.Fail, request.Descriptors.Length, new [] {0}, new [] {e.Message});
                }
            }
        }

        Task<MonUpdateDataResponse> IMonServerProxy.UpdateDataAsync(MonUpdateDataRequest request, IMonProgressReporter reporter, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns changelog records after the client's last known id, together with the current
        /// last id, so the client can ask again from there next time.
        /// </summary>
        MonGetChangeLogActionResponse IMonServerProxy.GetChangeLog(MonGetChangeLogActionRequest request)
        {
            lock (SyncRoot)
            {
                try
                {
                    // Records are fetched once and then shaped by the requested mode.
                    var data = Changelog.GetNextRecords(request.LastRecordId);

                    switch (request.Mode)
                    {
                        case MonChangeLogRequestMode.Full:
                            return new MonGetChangeLogActionResponse(Changelog.LastRecordId, 
                                data.Select(x => x.Descriptor).ToArray());
                        case MonChangeLogRequestMode.Lightweight:
                            return new MonGetChangeLogActionResponse(Changelog.LastRecordId,
                                data.Select(x =>
                                {
                                    // Only descriptors that came from the requesting context and
                                    // whose transaction id the client listed are shortened with
                                    // CreateLightweight. A null LightweightIds makes the
                                    // comparison false, so every descriptor is sent in full.
                                    if (x.Descriptor.ContextUid == request.ContextUid && 
                                        request.LightweightIds?.Contains(x.Descriptor.TransactionId) == true)
                                    {
                                        return x.Descriptor.CreateLightweight();
                                    }

                                    return x.Descriptor;
                                }).ToArray());
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    
                }
                catch (ArgumentException)
                {
                    // An ArgumentException from the changelog, for example when the given record
                    // id is not present, is reported as a transaction-not-found fault for that id.
                    // ArgumentOutOfRangeException derives from ArgumentException, so an unknown
                    // mode reaches this catch as well.
                    throw MonMajorErrorUtils.GetTransactionUidNotFound(request.LastRecordId);
                }
            }
        }
        Task<MonGetChangeLogActionResponse> IMonServerProxy.GetChangeLogAsync(MonGetChangeLogActionRequest request, CancellationToken cancellation)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Runs without taking SyncRoot. The response has exactly one entry per requested stamp, in
        /// request order.
        /// </summary>
        MonGetRuntimeInfoResponse IMonServerProxy.GetRuntimeInfo(MonGetRuntimeInfoRequest request)
        {
            var response = new List<MonRuntimeInfo>();
            foreach (var objectStamp in request.RequestedObjects)
            {
                IMonRuntimeObject monRuntimeObject = null;
                if (RuntimeContext?.TryGetObject<IMonRuntimeObject>(objectStamp, out monRuntimeObject) ?? false)
                {
                    response.Add(monRuntimeObject.GetInfo());
                }
                else
                {
                    // Both a missing object and a missing runtime context produce NotFound for
                    // that position.
                    response.Add(MonRuntimeInfo.NotFound);
                }
            }

            return new MonGetRuntimeInfoResponse(response.ToArray());
        }

        Task<MonGetRuntimeInfoResponse> IMonServerProxy.GetRuntimeInfoAsync(MonGetRuntimeInfoRequest request, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        void IMonServerProxy.Test()
        {
        }

        /// <summary>
        /// Unlike GetData, this returns the stored configuration without per-object reserializing,
        /// and it includes no record id or UID.
        /// </summary>
        MonDownloadConfigResponse IMonServerProxy.GetConfig(MonDownloadConfigRequest request)
        {
            lock (SyncRoot)
            {
                using (var configuration = _sqliteMiddleware.GetConfiguration())
                {
                    using (var compressed = MonFileUtils.Zip(configuration))
                    {
                        return new MonDownloadConfigResponse(compressed.ToArray());
                    }
                }
            }
        }

        Task<MonDownloadConfigResponse> IMonServerProxy.GetConfigAsync(MonDownloadConfigRequest request, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Objects that implement IMonContainsJsonMemberSettings are decomposed again with the
        /// client composer, and its serialized form replaces the stored stream. All other slots
        /// pass their stored stream through unchanged.
        /// </summary>
        private Stream ClientConfigReserializer([NotNull] MonSlotItem<IMonTrackingObject, Stream> slot)
        {
            if (slot == null)
            {
                throw new ArgumentNullException(nameof(slot));
            }

            if (slot.Subject is IMonContainsJsonMemberSettings)
            {
                // Decomposing a single-element array yields one object, so index 0 is that
                // subject's client form.
                var decomposed = MonJsonDataComposer.Client.DecomposeAll(this, new [] { slot.Subject });
                return decomposed.Objects[0].Serialized;
            }

            return slot.Serialized;
        }

        /// <summary>
        /// Replaces the whole configuration with uploaded data in these stages: back up the store,
        /// unzip, migrate, save, vacuum and restart. Each stage prefixes its error with the stage
        /// name. On failure the backup is restored, backup files are removed, the server restarts
        /// with the old data, and an InvalidOperationException is thrown.
        /// </summary>
        MonUploadConfigResponse IMonServerProxy.UploadConfig(MonUploadConfigRequest request, IMonProgressReporter reporter)
        {
            lock (SyncRoot)
            {
                // in case of any errors, we are trying to recover from the backup of configuration file
                var backupFileName = string.Join('.', MonSQLiteMiddleware.DatabaseFileName, 
                    Path.GetRandomFileName(), "bak");
                // A random part keeps each backup name distinct. The name has the form database
                // name, then a random name, then "bak", joined by dots.
                var dataFolder = Path.Combine(_baseDirectory, DATA_FOLDER_NAME);
                var backupFilePath = Path.Combine(dataFolder, backupFileName);

                var progressReporter = reporter as MonProgressReporter;
                var backupCreated = false;

                try
                {
                    try
                    {
                        // Without a backup nothing can be restored later, so a failure here aborts
                        // the upload before the store is touched.
                        _sqliteMiddleware.CreateDataBackup(backupFileName);
                        backupCreated = true;
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Couldn't create backup for the current configuration. " + e.Message);
                    }

                    MemoryStream decompressed;
                    try
                    {
                        // Request.Data is expected to be a zip archive. The decompressed stream
                        // feeds the migrator.
                        decompressed = MonFileUtils.Unzip(new MemoryStream(request.Data));
                    }
                    catch (Exception e)
                    {
                        throw new Exception("The received file could not be unzipped. " + e.Message);
                    }

                    MonMigrationResult migrationResult;
                    try
                    {
                        using (var migrator = new MonDataMigrator(progressReporter))
                        {
                            // Returns the root JSON and the version the data came from. That
                            // version selects the save path below.
                            migrationResult = migrator.UpdateJsonOrNothing(GetUid(), 
                                decompressed);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Error when migrating data from old version to the current version. " + 
                                            e.Message);
                    }

                    // The branches handle two cases. Data older than 2.0 is rebuilt through the
                    // legacy path, and any newer data, now migrated to the last version, is saved
                    // directly.
                    if (migrationResult.FromVersion < MonDataMigrator.Version2dot0)
                    {
                        try
                        {
                            // Old data is rebuilt through a fresh store in MigrateFromLegacyUtils
                            // rather than saved as JSON directly.
                            MigrateFromLegacyUtils(migrationResult.Root);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Error when migrating data from old version to the current version. " + 
                                                e.Message);
                        }
                    } 
                    else
                    {
                        try
                        {
                            // Data that is already current, or was migrated to the latest version,
                            // overwrites the stored configuration for this server UID.
                            _sqliteMiddleware.SaveConfiguration(GetUid(), migrationResult.Root);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Error when writing data to disk. " + e.Message);
                        }
                    }

                    try
                    {
                        // A failed VACUUM is only logged as Critical. The uploaded data is already
                        // saved, so the upload continues.
                        _sqliteMiddleware.Vacuum();
                    }
                    catch (Exception e)
                    {
                        Log(this, "Failed to perform VACUUM on the data file. " +
                                          e.Message, MonLogEventType.Critical);
                    }

                    try
                    {
                        // Passes false so the changelog is not saved to disk. StartCore then loads
                        // the uploaded data and builds a fresh runtime context and changelog.
                        RestartCore(false, progressReporter);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Couldn't restart the server with the uploaded configuration. " +
                                            e.Message);
                    }
                }
                catch (Exception e)
                {
                    Log(this, "An error occurred while uploading the configuration file. " + e.Message,
                        MonLogEventType.Critical);

                    try
                    {
                        if (backupCreated)
                        {
                            // Called with the backup name and the database file name as the
                            // restore step, but only when the backup was actually created.
                            _sqliteMiddleware.CreateDataBackup(backupFileName, MonSQLiteMiddleware.DatabaseFileName);
                        }
                    }
                    catch (Exception e2)
                    {
                        Log(this, "Failed to restore data from backup. " + e2,
                            MonLogEventType.Critical);
                        // If the restore itself fails, the restore exception is rethrown and the
                        // cleanup and restart below are skipped.
                        throw;
                    }

                    try
                    {
                        if (File.Exists(backupFilePath))
                        {
                            // Removes the backup file together with any file whose name starts
                            // with the backup name.
                            var files = Directory.GetFiles(dataFolder, backupFileName + "*");
                            files?.ForEach(x =>
                            {
                                File.Delete(x);
                            });
                        }
                    }
                    catch (Exception e2)
                    {
                        Log(this, "Failed to delete data backup: " + e2.Message,
                            MonLogEventType.Warning);
                    }

                    // Restarts with whatever data is now in the store, which is the restored
                    // backup when the restore succeeded. The caller still receives an error
                    // containing the original message.
                    RestartCore(false, progressReporter);
                    throw new InvalidOperationException(string.Format(
                        Resources.Error_MonServer_UploadConfig_Unable_to_start_server, e.Message));
                }

                try
                {
                    // On success the backup is no longer needed. A failed delete is only logged as
                    // a warning.
                    if (File.Exists(backupFilePath))
                    {
                        var files = Directory.GetFiles(dataFolder, backupFileName + "*");
                        files?.ForEach(x =>
                        {
                            File.Delete(x);
                        });
                    }
                }
                catch (Exception e2)
                {
                    Log(this, "Failed to delete data backup: " + e2.Message,
                        MonLogEventType.Warning);
                }

                // The response carries the configuration as now stored and the new last record id,
                // in the same client form that GetData uses.
                var responseBytes =
                    MonFileUtils.Zip(_sqliteMiddleware.GetConfiguration(ClientConfigReserializer))
                        .ToArray();

                return new MonUploadConfigResponse(Changelog.LastRecordId, responseBytes);
            }
        }

        Task<MonUploadConfigResponse> IMonServerProxy.UploadConfigAsync(MonUploadConfigRequest request, IMonProgressReporter reporter, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds each license XML on its own, so one failure does not block the others. Runs without
        /// taking SyncRoot and needs a runtime context.
        /// </summary>
        MonUploadLicenseResponse IMonServerProxy.UploadLicense(MonUploadLicenseRequest request)
        {
            var applied = new List<bool>();
            var details = new List<string>();
            
            foreach (var x in request.Xmls)
            {
                try
                {
                    RuntimeContext.LicenseManager.AddToStore(x);
                    applied.Add(true);
                    details.Add(string.Empty);
                }
                catch (Exception e)
                {
                    applied.Add(false);
                    details.Add(e.Message);
                }
            }
            
            // When everything succeeded, including an empty request, per-item arrays are omitted
            // and nulls are sent. Otherwise both arrays are aligned with the input order.
            if (applied.All(x => x))
            {
                return new MonUploadLicenseResponse(true, 
                    null, null);
            }
            
            return new MonUploadLicenseResponse(false, applied.ToArray(), details.ToArray());
        }

        Task<MonUploadLicenseResponse> IMonServerProxy.UploadLicenseAsync(MonUploadLicenseRequest request,
            CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
        #endregion

        /// <summary>
        /// Persists a commit: it decomposes only changed objects, notifies subscribers, applies
        /// rows and dead objects to the store, saves with the session user's name, and then pulls
        /// the changes into the changelog.
        /// </summary>
        private void ThrowOrSaveData(MonCommitChangesParameters @params)
        {
            lock (SyncRoot)
            {
                // Commits are refused once the server has stopped, and also during Start's
                // StartCore, because _started becomes true only after the host starts.
                if (!_started)
                {
                    throw new InvalidOperationException(Resources.Error_MonServer_NoOperationsAllowedAfterServerStopped);
                }

                // The stopwatch exists only when detail logging is on. The timing logs below are
                // skipped when it is null.
                var timer = MonLogUtils.ShowDetails ? Stopwatch.StartNew() : null;

                @params.Reporter?.SetCurrentStage(MonProgressReportStage.DATAFILE_SAVE);
                // Only objects the tracker marked as affected are decomposed. The result splits
                // them into altered objects to write and dead objects to remove.
                var decomposed = MonJsonDataComposer.Server.DecomposeOnlyWithChanges(
                    this,
                    ChangeTracker.AffectedObjects.Cast<IMonTrackingObject>(),
                    @params.Reporter
                );

                // Subscribers see the decomposed data before it is written to the store.
                if (DecomposeCompleted != null)
                {
                    var decomposeCompletedArgs = new MonDecomposeCompletedArgs<IMonTrackingObject, Stream>(decomposed.Objects, decomposed.DeadObjects);
                    DecomposeCompleted?.Invoke(this, decomposeCompletedArgs);
                }

                // Applies the rows first. SaveData below then finalizes the commit with the user
                // name and server UID.
                _sqliteMiddleware.ApplyChanges(decomposed.Objects, decomposed.DeadObjects, @params.Reporter);

                if (timer != null)
                {
                    var message = $"Changes are decomposed and applied in {timer.ElapsedMilliseconds}ms " +
                                  $"(altered objects = {decomposed.Objects.Count}, dead objects = {decomposed.DeadObjects.Count})";
                    Log(this, message, MonLogEventType.Detail);
                    timer.Restart();
                }

                // Commits made without an open session are attributed to "_server".
                var userName = GetCurrentUser()?.UserName ?? "_server";
                var options = MonSaveDataOptions.Commit(userName, GetUid());
                _sqliteMiddleware.SaveData(options);

                if (timer != null)
                {
                    Log(this, $"Changes saved in {timer.ElapsedMilliseconds}ms", MonLogEventType.Detail);
                }

                // Runs after the save, so the changelog picks up changes that are already stored.
                Changelog.PullChanges();
            }
        }

        /// <summary>
        /// Rebuilds the runtime after a commit by running the pipeline stages in order: previous
        /// states, garbage collection, detach, current states, then attach. The final-action stages
        /// follow unless safe mode is on.
        /// </summary>
        private void AfterCommitAction(MonCommitChangesParameters commitParams)
        {
            // The startup options may supply an interceptor, which runs before the pipeline and
            // outside its try block.
            _startupOptions.AfterCommitInterceptor?.Invoke(this);
            try
            {
                var timer = Stopwatch.StartNew();
                var pipelineParameters = new MonPipelineParameters(commitParams.Reporter);
                // Each stage returns the context, so the stages chain in a fixed order. Detach is
                // resolved before the current-state pass and attach after it.
                RuntimeContext
                    .PreviousStatesPass(pipelineParameters)
                    .CollectGarbage(false, pipelineParameters)
                    .ResolveDetach(pipelineParameters)
                    .CurrentStatesPass(pipelineParameters)
                    .ResolveAttach(pipelineParameters);

                // do not spawn any data processing tasks in the safe mode
                if (!_runtimeOptions.SafeMode)
                {
                    RuntimeContext.BeforeFinalAction(pipelineParameters)
                        .FinalActions(false, pipelineParameters)
                        .AfterFinalAction(pipelineParameters);
                    
                    // Also part of the non-safe-mode block, so dead timers are left in place in
                    // safe mode.
                    RuntimeContext.TaskDispatcher.RemoveDeadTimers();
                }

                timer.Stop();
                Log(this, $"Runtime objects has been prepared: {timer.ElapsedMilliseconds.ToString()}ms", MonLogEventType.Detail);
            }
            catch (Exception e)
            {
                Log(this, "Failed to reinitialize runtime pipeline. " + e,
                    MonLogEventType.Critical);
                // The failure is logged as Critical with the full exception text and then rethrown
                // to the commit caller.
                throw;
            }
        }

        public bool IsSupportedClientVersion(Version version)
        {
            #region Allowed versions

            var serverVersion = typeof(MonServer).Assembly.GetName().Version;
            var server = new Version(serverVersion.Major, serverVersion.Minor);
            var client = new Version(version.Major, version.Minor);

            return server == client;
            #endregion
        }

        /// <summary>
        /// Creates a self-signed certificate for the host name, stores it as a password-protected
        /// PFX and as DER in the own PKI folder, and returns its thumbprint. TryLoadOwnCertificate
        /// later reads the PFX.
        /// </summary>
        private static void ReissueOwnCertificate(string hostName, out string thumbprint)
        {
            if (hostName == null)
            {
                throw new ArgumentNullException(nameof(hostName));
            }

            var subjectName = string.Format(MonCertificateUtils.SERVER_CERT_SUBJECT_NAME_FORMAT, hostName);
            var urn = string.Format(MonCertificateUtils.SERVER_CERT_URN_FROMAT, hostName);

            // The host name is used in the subject, the URN and as the only alternative name. The
            // signature algorithm and key size are passed as given.
            var cert = MonCertificateUtils.CreateSelfSignedCertificate(subjectName, urn, new[] {hostName},
                out var privateKey,
                "SHA256WithRSA", 2048, 40);

            var pfx = MonCertificateUtils.ConvertToPfx(privateKey, cert, MonServerUtils.DEFAULT_OWN_CERTIFICATE_PASSWORD);

            if (!Directory.Exists(MonServerUtils.OwnPkiFolderPath))
            {
                Directory.CreateDirectory(MonServerUtils.OwnPkiFolderPath);
            }

            // Overwrites any existing PFX, using the same default password that
            // TryLoadOwnCertificate uses when reading it.
            var data = pfx.Export(X509ContentType.Pfx, MonServerUtils.DEFAULT_OWN_CERTIFICATE_PASSWORD);
            File.WriteAllBytes(MonServerUtils.OwnPfxFileName, data);
            
            MonCertificateUtils.SaveAsDer(MonServerUtils.OwnDerFileName, cert);

            thumbprint = MonCertificateUtils.GetCertificateThumbprint(cert);
        }

        /// <summary>
        /// Deserializes old-format JSON into a standalone prototyping context, decomposes every
        /// object, and builds a new store from them. A separate store instance is used and disposed
        /// here, so the running store is not involved.
        /// </summary>
        private void MigrateFromLegacyUtils(JObject root)
        {
            // 1. We're trying to deserialize without an error
            var context = MonPrototypingContext.CreateFrom(GetUid(), 
                ctx => MonDataMigrator.Legacy_Deserialize(root, ctx));

            // 2. We decompose all of them
            var decomposed = MonJsonDataComposer.Server.DecomposeAll(context);

            // 3. Build sqlite database and save all of them
            using (var sqliteMiddleware = new MonSQLiteMiddleware(_baseDirectory, _startupOptions.SqliteOptions))
            {
                // The Migration save options tag this save as a migration for this server UID.
                var options = MonSaveDataOptions.Migration(GetUid());
                
                sqliteMiddleware.Build(decomposed.Objects);
                sqliteMiddleware.SaveData(options);
            }
        }

        /// <summary>
        /// Loads data and brings up the runtime. It migrates a legacy data file first if one
        /// exists, requires a built schema at the latest version, deserializes into this context,
        /// re-syncs the store, loads the changelog and runs a new runtime context. Start and
        /// RestartCore both call it.
        /// </summary>
        private void StartCore(MonProgressReporter reporter)
        {
            var changeLogPath = Path.Combine(_baseDirectory, 
                DATA_FOLDER_NAME, MonChangelog.FILE_NAME);
            
            var oldDataFilePath = Path.Combine(_baseDirectory, 
                DATA_FOLDER_NAME, MonDataMigrator.LEGACY_FILE_NAME);
            
            _sqliteMiddleware = new MonSQLiteMiddleware(_baseDirectory, _startupOptions.SqliteOptions);

            #region Check for old version of data file

            // A legacy data file is converted once. It is then moved into data/backup under a
            // random name so it is not found again, and the changelog is deleted.
            if (File.Exists(oldDataFilePath))
            {
                MonMigrationResult migrationResult;
                using (var fs = new FileStream(oldDataFilePath, FileMode.Open))
                {
                    using (var migrator = new MonDataMigrator(reporter))
                    {
                        migrationResult = migrator.UpdateJsonOrNothing(GetUid(), fs);
                    }
                }

                // Builds the store from the legacy data before the schema check below, which lets
                // the check pass on first run after an upgrade.
                MigrateFromLegacyUtils(migrationResult.Root);
                
                var backupFolder = Path.Combine(_baseDirectory, DATA_FOLDER_NAME, "backup");
                
                if (!Directory.Exists(backupFolder))
                {
                    Directory.CreateDirectory(backupFolder);
                }

                var backupFileName = string.Format("{0}.migration.{1}.bak", MonDataMigrator.LEGACY_FILE_NAME, Path.GetRandomFileName());
                var backupFilePath = Path.Combine(backupFolder, backupFileName);
                
                // Move, not copy, so the next start skips this branch.
                File.Move(oldDataFilePath, backupFilePath);
                File.Delete(changeLogPath);
            }
            #endregion

            // Stops here if Start never built a store and no legacy file was migrated.
            if (!_sqliteMiddleware.IsSchemaExist())
            {
                throw new InvalidOperationException("The database file was not found or was not built");
            }
            var data = _sqliteMiddleware.LoadData();
            // Only the exact latest data version is accepted. Older versions must have gone
            // through the migrator during UploadConfig or the legacy path.
            if (data.Version != MonDataMigrator.LastVersion)
            {
                throw new NotSupportedException($"Not supported version of the data " +
                                                $"(actual = {data.Version}, expected = {MonDataMigrator.LastVersion})");
            }
            // Deserializing into this server means the loaded objects belong to the server
            // context. FillManagers then takes them over.
            var deserialized = MonJsonDataComposer.Server.Deserialize(this, data.Data);
            FillManagers(deserialized);
            MonMosUtils.SetActiveState(this, true);

            // Decomposes everything just loaded and passes it to Restore, so the store is in step
            // with what is in memory.
            var decomposed = MonJsonDataComposer.Server.DecomposeAll(this);
            _sqliteMiddleware.Restore(decomposed.Objects);
            // When the store was written with different SQLite options than the current startup
            // options, the data is saved once more with NewOptions.
            if (data.Options != _startupOptions.SqliteOptions)
            {
                _sqliteMiddleware.SaveData(MonSaveDataOptions.NewOptions(GetUid()));
            }

            // The changelog file is read and then deleted, so it exists on disk only between a
            // stop that saved it and the next start. The in-memory log keeps at most the
            // configured size.
            Changelog = MonChangelog.LoadOrCreate(this, changeLogPath, _config.ChangeLogMaxSize);
            if (File.Exists(changeLogPath))
            {
                File.Delete(changeLogPath);
            }
            
            // A fresh runtime context is created on every start and restart, using the options
            // Start derived from the INI file.
            RuntimeContext = new MonRuntimeContext(this, _runtimeOptions);
            RuntimeContext.Run(this, reporter);
        }

        /// <summary>
        /// Starts the server under SyncRoot. It takes the machine-wide mutex, reads or initializes
        /// the INI file and the data store, prepares the certificate, culture, URL and backlog
        /// path, runs StartCore and then starts the HTTPS host. Any exception inside releases the
        /// mutex and is rethrown, and _started stays false.
        /// </summary>
        public void Start(string baseDirectory, [NotNull] MonServerStartupOptions startupOptions)
        {
            if (baseDirectory == null)
            {
                throw new ArgumentNullException(nameof(baseDirectory));
            }
            if (startupOptions == null)
            {
                throw new ArgumentNullException(nameof(startupOptions));
            }
            
            lock (SyncRoot)
            {
                // Rejects a second start of the same instance.
                if (_started)
                {
                    throw new InvalidOperationException(Resources.Error_MonServert_ServerAlreadyRunning);
                }
                // The static mutex field is still set by this or another instance in the process,
                // so only one start is allowed per process.
                if (_mutex != null)
                {
                    throw new InvalidOperationException(Resources.Error_MonServer_OnlyOneRunningServerAtTime);
                }

                Log(this, Resources.Text_MonServer_ServerStarting, MonLogEventType.Information);
                // Created without initial ownership, so ownership is taken only by the WaitOne
                // below.
                _mutex = new Mutex(false, MUTEX_NAME);

                // A zero timeout makes this a non-blocking check. If another process holds the
                // mutex, Start fails at once with the one-server error.
                if (_mutex.WaitOne(TimeSpan.Zero))
                {
                    try
                    {
                        #region Initialize

                        if (!Directory.Exists(baseDirectory))
                        {
                            throw new ArgumentException(string.Format(Resources.Error_MonServer_DirectoryDoesNotExist, baseDirectory));
                        }
                        var configPath = Path.Combine(baseDirectory, MonIniFile.FILE_NAME);
                        if (!File.Exists(configPath))
                        {
                            throw new InvalidOperationException(string.Format(Resources.Error_MonServer_FileDoesNotExist, configPath));
                        }

                        _baseDirectory = baseDirectory;
                        _startupOptions = startupOptions;
                        // Gets configuration and creates server (without loading data)

                        var iniDeserializationResult = MonIniSerializer.Deserialize<MonIniFile>(configPath);
                        // The deserializer reports when the file differs from the model. In that
                        // case the file is written back in normalized form.
                        _config = iniDeserializationResult.Instance;

                        if (iniDeserializationResult.HasDifferences)
                        {
                            MonIniSerializer.Serialize(_config, configPath);
                        }

                        var hasBeenInitialized = false;
                        // When the INI holds no server UID, a new one is generated. The data store
                        // is then built from default data below, and the UID is written back to
                        // the file.
                        if (_config.ServerUid == Guid.Empty)
                        {
                            _config.ServerUid = Guid.NewGuid();
                            
                            hasBeenInitialized = true;
                        }

                        _uid = _config.ServerUid;

                        // If we created a new data, we must save all and clear changelog file
                        if (hasBeenInitialized)
                        {
                            // Clear changelog
                            var dataFolder = Path.Combine(_baseDirectory, DATA_FOLDER_NAME);
                            
                            if (!Directory.Exists(dataFolder))
                            {
                                Directory.CreateDirectory(dataFolder);
                            }
                            
                            var changelogFilePath = Path.Combine(dataFolder, MonChangelog.FILE_NAME);
                            if (File.Exists(changelogFilePath))
                            {
                                File.Delete(changelogFilePath);
                            }

                            // Default prototype data is decomposed and written into a new store
                            // with Initiation options. StartCore later finds a built schema.
                            var initialData = MonPrototypingContext.CreateDefault(GetUid());
                            var decomposedInitialData = MonJsonDataComposer.Server.DecomposeAll(initialData);
                            
                            using (var sqliteMiddleware = new MonSQLiteMiddleware(_baseDirectory, _startupOptions.SqliteOptions))
                            {
                                var options = MonSaveDataOptions.Initiation(GetUid());
                                sqliteMiddleware.Build(decomposedInitialData.Objects);
                                sqliteMiddleware.SaveData(options);
                            }

                            // Saves the new UID. Without this, the next start would generate
                            // another UID and rebuild the data.
                            MonIniSerializer.Serialize(_config, configPath);
                        }

                        // Cache hostname
                        var hostName = Dns.GetHostName();
                        

                        // Events from a previous run are dropped, then new log events flow into
                        // _eventLog through OnEventLogged.
                        _eventLog.Clear();
                        MonLogUtils.EventLogged += OnEventLogged;

                        // Certificate
                        // (Create a new one if we have any problems of any kind on loadings)
                        var loadCertificateSucceed = TryLoadOwnCertificate(out var certificate, out var certificateException);

                        // We always create a new certificate if 'reissue cert' flag was set
                        if (_config.ReissueServerCert || !loadCertificateSucceed)
                        {
                            // A load failure without the reissue flag is logged as a warning
                            // before the certificate is replaced. A requested reissue is not
                            // logged as a problem.
                            if (!_config.ReissueServerCert && !loadCertificateSucceed)
                            {
                                var certError = string.Format(Resources.Error_MonServer_UnableToLoadSpecifiedServerSecurityCertificate, certificateException.Message);
                                Log(this, certError, MonLogEventType.Warning);
                            }
                            
                            // Skip the certificate creation for test runs
                            if (!startupOptions.IsTest)
                            {
                                // Test runs skip creation, so they proceed with whatever
                                // certificate loads, possibly none.
                                ReissueOwnCertificate(hostName, out var thumbprint);

                                // Clears the reissue flag and saves the INI, so the next start
                                // loads the new certificate instead of creating another.
                                _config.ReissueServerCert = false;
                                MonIniSerializer.Serialize(_config, configPath);

                                var message = string.Format(
                                    Resources.Text_MonServer_ServerSecurityCertificateWasCreated,
                                    MonServerUtils.OwnPkiFolderPath, thumbprint);
                                Log(this, message, MonLogEventType.Information);
                            }
                        }

                        // Logging
                        MonLogUtils.ShowDetails = _config.DetailLog;

                        CultureInfo cultureInfo;
                        string cultureName;

                        // Matching against the two special setting values ignores case. Any other
                        // value is taken as a culture name, and an invalid name falls back to the
                        // local culture with an error logged.
                        if (string.Equals(_config.ServerCulture, MonIniFile.INVARIANT_SERVER_CULTURE, 
                                StringComparison.OrdinalIgnoreCase))
                        {
                            cultureInfo = CultureInfo.InvariantCulture;
                            cultureName = "Invariant";
                        }
                        else if (string.Equals(_config.ServerCulture, MonIniFile.LOCAL_SERVER_CULTURE, StringComparison.OrdinalIgnoreCase))
                        {
                            cultureInfo = _localCulture;
                            cultureName = $"Local ({_localCulture.Name})";
                        }
                        else
                        {
                            try
                            {
                                cultureInfo = new CultureInfo(_config.ServerCulture);
                                cultureName = cultureInfo.Name;
                            }
                            catch (Exception e)
                            {
                                cultureInfo = _localCulture;
                                cultureName = $"Local ({_localCulture.Name})";

                                Log(this, string.Format(Resources.Error_MonServer_Start_Unable_to_set_server_culture_and_regional_settings___0_, e.Message), MonLogEventType.Error);
                            }
                        }

                        // Rebuilding the culture by name gives a writable instance.
                        // CultureInfo.InvariantCulture is read-only and would reject the separator
                        // change.
                        cultureInfo = new CultureInfo(cultureInfo.Name);
                        // Forces a dot as the decimal separator in every server culture. For
                        // example, de-DE normally uses a comma and ends up with a dot here.
                        if (cultureInfo.NumberFormat.NumberDecimalSeparator != DEFAULT_NUMBER_DECIMAL_SEPARATOR)
                        {
                            cultureInfo.NumberFormat.NumberDecimalSeparator = DEFAULT_NUMBER_DECIMAL_SEPARATOR;
                        }
                        
                        // Applies
                        Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = cultureInfo;
                        // Sets the culture on this thread and as the process default, so threads
                        // created afterwards use it as well.
                        CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.DefaultThreadCurrentCulture = cultureInfo;

                        // Logging Culture + regional settings info
                        Log(this, Resources.Text_MonServer_Start_Server_culture_and_regional_settings__ + cultureName, 
                            MonLogEventType.Information);

                        // Safe mode and script limits
                        _runtimeOptions = new MonRuntimeOptions(_config.SafeMode, _config.JintMaxStatements, _config.JintMaxRecursionDepth, _config.ScribanLoopLimit, _config.ScribanRecursiveLimit);

                        // We need to read the certificate again if we have created it
                        TryLoadOwnCertificate(out certificate, out _);
                        // This second load picks up a certificate that was created above. If
                        // loading fails, the field is null.
                        _serverCertificate = certificate;

                        // Create address depending on network access settings
                        IPAddress address;
                        string hostNameOrAddress;
                        // Remote access listens on all interfaces and advertises the machine name.
                        // Otherwise the host listens on loopback only and the URL uses localhost.
                        if(_config.EnableRemoteConnection)
                        {
                            address = IPAddress.Any;
                            hostNameOrAddress = Dns.GetHostName();
                        }
                        else
                        {
                            address = IPAddress.Loopback;
                            hostNameOrAddress = "localhost";
                        }

                        ServerUrl = string.Format(SERVER_URL_FORMAT, hostNameOrAddress, _config.Port);
                        CompressionEnabled = _config.EnableCompression;
                        // A blank INI path selects a Backlog folder under the common
                        // application-data folder, in company and product subfolders.
                        if (string.IsNullOrWhiteSpace(_config.BacklogPath))
                        {
                            var programData = MonFileUtils.GetFolderPathEx(Environment.SpecialFolder.CommonApplicationData);
                            var backlogPath =
                                Path.Combine(MonBranding.Current.Company, MonBranding.Current.ShortProductName,
                                    BACKLOG_FOLDER_NAME);
                            BacklogPath = Path.Combine(programData, backlogPath);
                        }
                        else
                        {
                            BacklogPath = _config.BacklogPath;
                        }

                        // The INI object also serves as the dispatcher settings.
                        DispatcherSettings = _config;

                        try
                        {
                            #region Test backlog directory availability
                            // Validation code. Attempt to create, write and remove file in the directory
                            var path = Path.Combine(BacklogPath, "testdirectory");
                            // Creates, writes, appends, deletes and removes a throwaway folder to
                            // prove the backlog path is writable. A failure only logs an error,
                            // and start-up continues.
                            if (Directory.Exists(path))
                            {
                                Directory.Delete(path, true);
                            }
                            Directory.CreateDirectory(path);
                            var file = Path.Combine(path, "testfile");
                            File.WriteAllText(file, "test1");
                            File.AppendAllText(file, "test2");
                            File.Delete(file);
                            Directory.Delete(path);
                            #endregion
                        }
                        catch (Exception e)
                        {
                            Log(this, "Failed to test backlog directory. " + e.Message, MonLogEventType.Error);
                        }

                        // Called without a progress reporter. Data and runtime are up before the
                        // web host starts accepting requests.
                        StartCore(null);

                        // These strings are given to the default builder as command-line arguments
                        // in key=value form, which puts the two INI settings into the host
                        // configuration. For example, one entry is
                        // MonIniFile.EnableCompression=True.
                        _host = WebHost.CreateDefaultBuilder(new[]
                                {
                                    $"{nameof(MonIniFile)}.{nameof(MonIniFile.EnableCompression)}=" +
                                    $"{_config.EnableCompression}",
                                    $"{nameof(MonIniFile)}.{nameof(MonIniFile.BackgroundTaskQueueMaxSize)}=" +
                                    $"{_config.BackgroundTaskQueueMaxSize}"
                                })
                                .UseKestrel(o =>
                                {
                                    // Kestrel listens only on the chosen address and INI port,
                                    // over HTTPS, using the certificate loaded above.
                                    o.Listen(address, _config.Port, lo => lo.UseHttps(GetOwnCertificate()));
                                })
                                .ConfigureLogging((c, l) =>
                                {
                                    // Get rid of all built-in logging
                                    l.ClearProviders();
                                    // Built-in providers are removed. Console and debug logging
                                    // are added back only in the Development hosting environment.
                                    if (c.HostingEnvironment.IsDevelopment())
                                    {
                                        l.AddConsole();
                                        l.AddDebug();
                                    }
                                })
                                .UseStartup<MonAspCoreStartup>()
                                .ConfigureServices(s => s.AddSingleton(this))
                                .Build();
                        // _started becomes true only after the host has started, so commits made
                        // during StartCore are refused by ThrowOrSaveData.
                        _host.Start();
                        _started = true;
                        Log(this, Resources.Log_MonServerStartedSuccessfully, MonLogEventType.Information);
                        
                        #endregion
                        
                        ServerStarted?.Invoke(this, EventArgs.Empty);
                    }
                    catch
                    {
                        // On failure the mutex is released and cleared before rethrowing, so a
                        // later Start can try again.
                        _mutex.ReleaseMutex();
                        _mutex.Dispose();
                        _mutex = null;
                        throw;
                    }
                }
                else
                    throw new InvalidOperationException(Resources.Error_MonServer_OnlyOneRunningServerAtTime);
            }
        }

        public void Start(string baseDirectory)
        {
            Start(baseDirectory, MonServerStartupOptions.Default);
        }

        /// <summary>
        /// Loads the own PFX with an exportable, persisted key. Any failure, including a
        /// certificate without a private key, is returned as an error instead of being thrown.
        /// </summary>
        private bool TryLoadOwnCertificate(out X509Certificate2 certificate, out Exception error)
        {
            certificate = null;
            error = null;

            try
            {
                certificate = new X509Certificate2(MonServerUtils.OwnPfxFileName, MonServerUtils.DEFAULT_OWN_CERTIFICATE_PASSWORD, 
                    X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

                // A certificate without a private key cannot serve HTTPS, so it counts as a load
                // failure and leads Start to reissue.
                if (!certificate.HasPrivateKey)
                {
                    throw new InvalidOperationException(Resources.Error_MonServer_TryLoadOwnCertificate_Unable_to_load_certificate__No_private_key_found);
                }
                return true;
            }
            catch (Exception e)
            {
                error = e;
                return false;
            }
        }

        public X509Certificate2 GetOwnCertificate()
        {
            return _serverCertificate;
        }

        /// <summary>
        /// Tears down in this order: stop the runtime, optionally save the changelog, dispose the
        /// store, terminate the tracker, reset the changelog, deactivate the context. Every error
        /// is logged and none is thrown, so callers continue either way.
        /// </summary>
        private void StopCore(bool saveLogToDisk, MonProgressReporter reporter)
        {
            try
            {
                RuntimeContext.Stop(reporter);
                
                if (saveLogToDisk)
                {
                    try
                    {
                        var changeLogPath = Path.Combine(_baseDirectory, DATA_FOLDER_NAME, 
                            MonChangelog.FILE_NAME);
                        // The saved file is what StartCore loads, and deletes, on the next start.
                        Changelog.Save(changeLogPath);
                    }
                    catch (Exception e)
                    {
                        Log(this, $"Failed to save changelog. {e.Message}", MonLogEventType.Error);
                    }
                }

                // Disposal errors are absorbed here. StartCore creates a new store.
                _sqliteMiddleware?.SilentDispose();
                Log(this, "End of MonSQLiteMiddleware.Dispose.", MonLogEventType.Detail);

                // Ends change tracking for this data set. The tracker instance itself is kept and
                // reused after the next StartCore.
                ChangeTracker.TerminateInternal();
                Changelog.Reset();

                MonMosUtils.SetActiveState(this, false);
                
                Log(this, "End of MonServer.StopCore.", MonLogEventType.Detail);
            }
            catch (Exception e)
            {
                // The error is logged with the full exception text and not rethrown.
                Log(this, "Failed to shut down the server correctly. " + e,
                    MonLogEventType.Error);
            }
        }
        
        /// <summary>
        /// Under SyncRoot, it stops the runtime and the web host, clears the run state and raises
        /// ServerStopped. The outer finally releases the mutex even when the server was not
        /// started.
        /// </summary>
        private void StopInternal(bool saveChangeLogToDisk)
        {
            lock (SyncRoot)
            {
                try
                {
                    // Returns early when not running, but the finally block below still releases
                    // and clears the mutex.
                    if (!_started)
                    {
                        return;
                    }

                    StopCore(saveChangeLogToDisk, null);

                    try
                    {
                        // Host disposal errors are logged as Critical. The finally block still
                        // resets the fields and unsubscribes from the log.
                        _host.Dispose();
                        Log(this, Resources.Log_MonServerWasStoppedSuccessfully, MonLogEventType.Information);
                    }
                    catch (Exception e)
                    {
                        Log(this, "Failed to shut down the HTTP server correctly. " + e,
                            MonLogEventType.Critical);
                    }
                    finally
                    {
                        _host = null;
                        _baseDirectory = null;
                        _started = false;

                        // Stops feeding _eventLog. Start subscribes again after clearing it.
                        MonLogUtils.EventLogged -= OnEventLogged;
                    }
                    
                    ServerStopped?.Invoke(this, EventArgs.Empty);
                }
                finally
                {
                    // The Silent helpers are used so that release or dispose failures do not
                    // escape from Stop.
                    _mutex.SilentRelease();
                    _mutex.SilentDispose();
                    _mutex = null;
                }
            }
        }

        public void Stop()
        {
            StopInternal(true);
        }

        /// <summary>
        /// Reloads data and the runtime without touching the web host or the mutex. It requires a
        /// running server, and its callers choose whether the changelog is saved before StopCore.
        /// </summary>
        private void RestartCore(bool saveLogToDisk, MonProgressReporter reporter)
        {
            lock (SyncRoot)
            {
                if (!_started)
                {
                    throw new InvalidOperationException(Resources.Error_MonServer_Restart_Can_t_restart_the_server_because_server_not_running);
                }

                StopCore(saveLogToDisk, reporter);
                StartCore(reporter);
                
                RestartCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A client-requested restart saves the changelog first, unlike the restart inside
        /// UploadConfig.
        /// </summary>
        void IMonServerProxy.Restart(IMonProgressReporter reporter)
        {
            RestartCore(true, reporter as MonProgressReporter);
        }

        Task IMonServerProxy.RestartAsync(IMonProgressReporter reporter, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// Disposing stops the server and saves the changelog, the same as Stop.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        #region Logging

        /// <summary>
        /// Verbose and Detail events are dropped. Other events are appended, and the oldest are
        /// removed while the count is at or above 1000, so at most 999 remain after each add.
        /// </summary>
        private void OnEventLogged(EventLogItem args)
        {
            // detailed and verbose notifications are not kept in the event log
            if (args.EventType == MonLogEventType.Verbose || args.EventType == MonLogEventType.Detail)
            {
                return;
            }
                
            _eventLog.Enqueue(args);
            // Counting and dequeuing are separate steps on a concurrent queue, so the trim is
            // approximate when several threads log at once.
            while (_eventLog.Count >= MAX_EVENT_LOG_COUNT)
            {
                _eventLog.TryDequeue(out _);
            }
        }

        public const int MAX_EVENT_LOG_COUNT = 1000;
        public const int MAX_EVENT_LOG_COUNT_IN_RESPONSE = 100;

        /// <summary>
        /// Returns up to 100 stored events: the newest or oldest overall, or the newest before or
        /// oldest after a given UTC time. The queue enumerates in insertion order, so the arrays
        /// are oldest first.
        /// </summary>
        MonEventLogResponse IMonServerProxy.GetEventLog(MonEventLogRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Verbose and Detail are filtered again, matching what OnEventLogged already drops,
            // and the result is a snapshot array.
            var log = _eventLog.Where(x =>
                    x.EventType != MonLogEventType.Verbose && x.EventType != MonLogEventType.Detail)
                .ToArray();
            
            // With no stored events, every mode returns an empty array, including an unknown mode.
            if (log.Length == 0)
            {
                return new MonEventLogResponse(Array.Empty<EventLogItem>());
            }

            int count;
            EventLogItem[] arrayToCopy;
            switch (request.Mode)
            {
                case MonEventLogRequestMode.Last:
                    count = Math.Min(MAX_EVENT_LOG_COUNT_IN_RESPONSE, log.Length);
                    arrayToCopy = new EventLogItem[count];
                    // Last takes the newest entries. With 250 logged items and a cap of 100,
                    // it copies items 150 to 249.
                    Array.Copy(log, log.Length - count, arrayToCopy, 0, count);
                    return new MonEventLogResponse(arrayToCopy);
                case MonEventLogRequestMode.First:
                    count = Math.Min(MAX_EVENT_LOG_COUNT_IN_RESPONSE, log.Length);
                    arrayToCopy = new EventLogItem[count];
                    // First takes the oldest entries, up to the cap, starting at the front of the
                    // queue.
                    Array.Copy(log, arrayToCopy, count);
                    return new MonEventLogResponse(arrayToCopy);
                case MonEventLogRequestMode.EarlyThan:
                    // The comparisons are strict, so an item stamped exactly at
                    // request.UtcDateTime is in neither the EarlyThan result nor the LaterThan result.
                    var logHistory = log.Where(x => x.UtcDateTime < request.UtcDateTime).ToArray();
                    count = Math.Min(MAX_EVENT_LOG_COUNT_IN_RESPONSE, logHistory.Length);
                    arrayToCopy = new EventLogItem[count];
                    // Like Last, this keeps the newest entries before the time. For example, 300
                    // earlier items yield items 200 to 299 of that subset.
                    Array.Copy(logHistory, logHistory.Length - count, arrayToCopy, 0, count);
                    return new MonEventLogResponse(arrayToCopy);
                case MonEventLogRequestMode.LaterThan:
                    var logAfter = log.Where(x => x.UtcDateTime > request.UtcDateTime).ToArray();
                    count = Math.Min(MAX_EVENT_LOG_COUNT_IN_RESPONSE, logAfter.Length);
                    arrayToCopy = new EventLogItem[count];
                    // Like First, this keeps the oldest entries after the time, up to 100.
                    Array.Copy(logAfter, arrayToCopy, count);
                    return new MonEventLogResponse(arrayToCopy);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        Task<MonEventLogResponse> IMonServerProxy.GetEventLogAsync(MonEventLogRequest request,
            CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
        #endregion

        /// <summary>
        /// Set by StartCore through LoadOrCreate and reset in StopCore. Several proxy calls read
        /// it, so they need a started server.
        /// </summary>
        internal MonChangelog Changelog { get; private set; }
        /// <summary>
        /// A new context is created by each StartCore. It stays null before the first start, which
        /// several members check for.
        /// </summary>
        public MonRuntimeContext RuntimeContext { get; private set; }
        /// <summary>
        /// Restarts through the proxy path with no reporter, which saves the changelog before
        /// reloading.
        /// </summary>
        public void Restart()
        {
            ((IMonServerProxy) this).Restart(null);
        }
    }
}
