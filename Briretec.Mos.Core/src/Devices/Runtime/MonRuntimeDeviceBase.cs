/*
 * Runs a device runtime in which a channel device owns one background loop and its sub-devices are
 * linked to it, while registered services supply the device's behaviour. Start and stop go through
 * WaitForRerun and WaitForStop: the old loop is cancelled through one of two linked token sources,
 * the caller blocks on a semaphore that the loop releases on exit, and a new loop task is started
 * with a chosen stage. Each loop iteration begins a cycle on the services of the channel and its
 * linked devices, applies changes, does the work of the current stage (Connect, Reconnect,
 * Operate, Disconnect or Idle) and ends the cycle to compute how long Idle waits. Snapshot
 * updates, tag changes and child attach, detach or prototype changes record an activity or the
 * RerunWhenDisabled flag. FinalActionCore turns these into a loop restart, and
 * AfterFinalActionCore clears them.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Collections;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.License.Errors;
using MoreLinq;
using Newtonsoft.Json;
using Opc.Ua;
using Opc.Ua.Server;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// Base for runtime devices. An instance that implements IMonRuntimePrimaryDevice (a channel)
    /// runs the background loop. An instance that implements IMonRuntimeSubDevice (a child) has no
    /// loop, and its stage is set from outside through SetStage.
    /// </summary>
    public abstract class MonRuntimeDeviceBase<TDTObject, TDevice, TAddress, TController, TDriver>
        : MonRuntimeObject<TDTObject, TDevice, MonRuntimeInfo>,
        IMonRuntimeDevice<TDevice>,
        IMonRuntimeDeviceBase,
        IMonServiceAccessObject,
        IMonRuntimeOpcUaOrganize,
        IMonRuntimeBlockDevice,
        IMonRuntimeHistorian
        where TDTObject : IMonDeviceBase
        where TDevice : IMonDevicePrototype
        where TAddress : IMonDataAddressPrototype
        where TController : IMonAddressObtainer<TAddress>
        where TDriver : IMonDriverBundle<MonScanBufferItem>
    {
        /// <summary>
        /// Pause between connection attempts while the loop stays in Connect. It is also the
        /// default ReconnectWaitInterval.
        /// </summary>
        private const int DEFAULT_OPEN_CONNECTION_WAIT_INTERVAL = 2000;
        /// <summary>
        /// Set after WaitForRerun launches a loop task and cleared by WaitForStop. WaitForStop
        /// cancels and waits only when this is true, so it never blocks on a semaphore that no loop
        /// will release.
        /// </summary>
        private volatile bool _started;
        /// <summary>
        /// Uptime in milliseconds of the last BadLicenseExpired broadcast to the obtain services.
        /// It limits that broadcast to about once per 10000 ms while the demo period stays expired.
        /// </summary>
        private long _badLicenseTimestamp;
        /// <summary>
        /// Lets a run of identical connection failures log one warning instead of one per
        /// iteration. It is set back to true on loop start, on a successful connect or reconnect,
        /// and on every snapshot update, so the next failure is reported again.
        /// </summary>
        private volatile bool _printCommunicationError;
        /// <summary>
        /// Written only under StageLock. It is volatile because the loop also reads it without the
        /// lock, for example in the stage checks and the final switch.
        /// </summary>
        private volatile MonMainLoopStage _currentStage;
        /// <summary>
        /// Set in UpdateSnapshotCore when a channel's Enabled flag flips, acted on in
        /// FinalActionCore and reset to None in AfterFinalActionCore.
        /// </summary>
        private MonLoopActivity _activity;
        /// <summary>
        /// Created with a count of 0 for each loop. The loop releases it once when it ends, and
        /// WaitForStop blocks on it.
        /// </summary>
        private SemaphoreSlim _taskCompletionSignal;
        /// <summary>
        /// Parent of _interruptCts. Cancelling it also cancels the interrupt token, so the loop
        /// stops and sees that a disconnect was requested.
        /// </summary>
        private CancellationTokenSource _disconnectCts;
        /// <summary>
        /// Linked to _disconnectCts and passed to the loop as its cancellation token. Cancelling
        /// only this source stops the loop while the disconnect token stays uncancelled.
        /// </summary>
        private CancellationTokenSource _interruptCts;
        /// <summary>
        /// The five design-property projections are added to the runtime properties in
        /// FillProperties and refreshed from the current prototype in UpdateSnapshotCore.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _writesPerOneLoop;
        private readonly MonRuntimeSimpleDesignProperty _interRequestDelay;
        private readonly MonRuntimeSimpleDesignProperty _actionAfterCommLost;
        private readonly MonRuntimeSimpleDesignProperty _enabled;
        protected readonly MonRuntimeSimpleDesignProperty RequestTimeout;
        /// <summary>
        /// Filled lazily by GetGenericService, keyed by the open generic service type and its type
        /// arguments. Only successful lookups are stored.
        /// </summary>
        private readonly ConcurrentDictionary<MonServiceGenericType, object> _serviceCache = new ConcurrentDictionary<MonServiceGenericType, object>();

        /// <summary>
        /// Cache key for _serviceCache. Whether two keys built from equal argument arrays match
        /// depends on how MonValueCollection&lt;Type&gt; implements Equals and GetHashCode, because
        /// both members delegate to it.
        /// </summary>
        private class MonServiceGenericType : IEquatable<MonServiceGenericType>
        {
            public MonServiceGenericType(Type serviceType, MonValueCollection<Type> typeArguments)
            {
                ServiceType = serviceType ?? throw new ArgumentNullException(nameof(serviceType));
                TypeArguments = typeArguments ?? throw new ArgumentNullException(nameof(typeArguments));
            }

            public Type ServiceType { get; }
            public MonValueCollection<Type> TypeArguments { get; }

            public bool Equals(MonServiceGenericType other)
            {
                if (other is null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // The two-argument Equals here is the static object.Equals, which calls the
                // collection's own Equals. The constructor guarantees that both properties are
                // non-null.
                return ServiceType == other.ServiceType && Equals(TypeArguments, other.TypeArguments);
            }

            public override bool Equals(object obj)
            {
                if (obj is null)
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                // The exact type check keeps a derived instance from ever equalling a base
                // instance, so equality stays symmetric.
                if (obj.GetType() != GetType())
                {
                    return false;
                }

                return Equals((MonServiceGenericType)obj);
            }

            public override int GetHashCode()
            {
                // Combines the same two members that Equals compares, so equal keys produce equal
                // hashes whenever the collection's hash agrees with its Equals.
                return HashCode.Combine(ServiceType, TypeArguments);
            }

            public static bool operator ==(MonServiceGenericType left, MonServiceGenericType right)
            {
                // Goes through static object.Equals, so two nulls compare equal and a single null
                // compares unequal, without a NullReferenceException.
                return Equals(left, right);
            }

            public static bool operator !=(MonServiceGenericType left, MonServiceGenericType right)
            {
                return !Equals(left, right);
            }
        }

        private enum MonLoopActivity
        {
            None = 0,
            Start = 1,
            Stop = 2,
        }

        /// <summary>
        /// Receives errors from special actions and from non-communication failures in the
        /// Reconnect stage. These errors are handed to it instead of ending the loop.
        /// </summary>
        public abstract void PollReadWriteErrorInterceptor(Exception x);

        /// <summary>
        /// LoopStarting and LoopStopping are raised on the thread that calls WaitForRerun or
        /// WaitForStop, before the loop starts or is cancelled. LoopStarted and LoopStopped are
        /// raised from inside the loop task.
        /// </summary>
        public event EventHandler<MonLoopStartEventArgs> LoopStarting;

        public event EventHandler<MonLoopStopEventArgs> LoopStopping;

        public event EventHandler<MonLoopStartEventArgs> LoopStarted;

        public event EventHandler<MonLoopStopEventArgs> LoopStopped;

        public event EventHandler<MonCycleActionEventArgs> BeginLoopIteration;

        protected internal MonRuntimeDeviceBase(TDTObject creator)
            : base(creator)
        {
            // A new device starts in Stop. A channel leaves that stage only once RunCore or
            // FinalActionCore starts a loop.
            _currentStage = MonMainLoopStage.Stop;
            StageLock = new object();
            // Services are only created here. They are registered and initialized later, in
            // InitializeInstanceCore.
            Services = new MonServiceAccessObject<IMonDeviceServiceBase>(MonServiceComparer.Instance);
            var writesPerOneLoopProperty = MonLambdaUtils.GetPropertyInfo<IMonDeviceBase>(creator, x => x.WritesPerOneLoop);
            _writesPerOneLoop = MonMosUtils.CreateDesignPropertyProjection(this, writesPerOneLoopProperty); 
            var interRequestDelayProperty = MonLambdaUtils.GetPropertyInfo<IMonDeviceBase>(creator, x => x.InterRequestDelay);
            _interRequestDelay = MonMosUtils.CreateDesignPropertyProjection(this, interRequestDelayProperty);
            var requestTimeoutProperty = MonLambdaUtils.GetPropertyInfo<TDTObject>(creator, x => ((IMonCommonDevice)x).RequestTimeout);
            RequestTimeout = MonMosUtils.CreateDesignPropertyProjection(this, requestTimeoutProperty);
            var actionAfterCommLostProperty = MonLambdaUtils.GetPropertyInfo<TDTObject>(creator, x => ((IMonCommonDevice)x).ActionAfterCommLost);
            _actionAfterCommLost = MonMosUtils.CreateDesignPropertyProjection(this, actionAfterCommLostProperty);
            var enabledProperty = MonLambdaUtils.GetPropertyInfo<IMonDeviceBase>(creator, x => x.Enabled);
            _enabled = MonMosUtils.CreateDesignPropertyProjection(this, enabledProperty);
        }

        protected override void InitializeInstanceCore()
        {
            // Order matters: the base initializes first, then RegisterServices (which subclasses
            // extend) fills Services, and only then is each registered service initialized.
            base.InitializeInstanceCore();
            RegisterServices(Services);
            Services.ForEach(s => s.InitializeInstance());
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);

            properties.Add(_writesPerOneLoop);
            properties.Add(_interRequestDelay);
            properties.Add(RequestTimeout);
            properties.Add(_actionAfterCommLost);
            properties.Add(_enabled);
        }

        protected override void FillProperties2(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties2(properties);

            // This runs two passes, so every FixPropertyCollection call sees the properties added
            // by all producers, not only by the producers that came before it.
            Services.Iterate<IMonPropertyProducer>(s => s.FillProperties(properties));
            Services.Iterate<IMonPropertyProducer>(s => s.FixPropertyCollection(properties));
        }

        protected override void UpdateSnapshotCore(TDTObject creator, TDevice prevPrototype, TDevice curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            _writesPerOneLoop.UpdateValue(curPrototype.WritesPerOneLoop);
            _interRequestDelay.UpdateValue(curPrototype.InterRequestDelay);
            RequestTimeout.UpdateValue(curPrototype.RequestTimeout);
            _actionAfterCommLost.UpdateValue(curPrototype.ActionAfterCommLost);
            _enabled.UpdateValue(curPrototype.Enabled);
            // A configuration change may fix or move the connection, so the next communication
            // error is logged again.
            _printCommunicationError = true;

            var serverContext = (IMonServerContext)creator.Context;
            Services.Iterate<IMonPrototypedService<TDevice>>(s => s.PrototypeChanged(serverContext, prevPrototype, curPrototype));

            // Applies only to channels, and only when a previous prototype exists and Enabled
            // actually changed. For example, Enabled going from false to true records Start, and
            // FinalActionCore then restarts the loop in Connect.
            if (IsChannel && prevPrototype != null && prevPrototype.Enabled != curPrototype.Enabled)
            {
                _activity = curPrototype.Enabled ? MonLoopActivity.Start : MonLoopActivity.Stop;
            }
        }

        /// <summary>
        /// On start, an enabled channel begins in Connect and a disabled channel begins in Idle.
        /// WaitForStop inside WaitForRerun does nothing here unless a loop is already running.
        /// </summary>
        protected override void RunCore(bool isStarting)
        {
            if (IsChannel)
            {
                GetKnownState(MonRuntimeStateType.Current, out TDevice curPrototype);
                var nextStage = curPrototype.Enabled ? MonMainLoopStage.Connect : MonMainLoopStage.Idle;
                WaitForRerun(nextStage, false);
            }
        }

        /// <summary>
        /// Passes Enabled as cancelWithDisconnect. An enabled channel's loop then classifies the
        /// cancellation as FromRunToDead and closes the connection, while a disabled channel's loop
        /// ends as FromStopToDead.
        /// </summary>
        protected override void DeadCore(bool isStopping)
        {
            if (IsChannel)
            {
                GetKnownState(MonRuntimeStateType.Current, out TDevice curPrototype);
                WaitForStop(curPrototype.Enabled);
            }
        }

        protected override void FinalActionCore()
        {
            base.FinalActionCore();
            if (IsChannel)
            {
                // Активация/Деактивация устройсятв
                if (_activity == MonLoopActivity.Start)
                {
                    // линкованных тоже включаем
                    foreach (var linkedDevice in ChildNodes<IMonRuntimeSubDevice>())
                    {
                        linkedDevice.GetState<IMonSubDevicePrototype>(MonRuntimeStateType.Current, out var curPrototype);
                        LinkedDevices.Modify(linkedDevice, curPrototype.Enabled, null);
                    }
                    WaitForRerun(MonMainLoopStage.Connect, false);
                    return;
                }

                // Stop disables every linked sub-device and restarts in Idle through the
                // disconnect token. The running loop therefore closes the connection and
                // terminates execution with the disabled status before the idle loop begins.
                if (_activity == MonLoopActivity.Stop)
                {
                    // линкованных тоже выключаем
                    foreach (var linkedDevice in ChildNodes<IMonRuntimeSubDevice>())
                    {
                        linkedDevice.GetState<IMonSubDevicePrototype>(MonRuntimeStateType.Current, out var curPrototype);
                        LinkedDevices.Modify(linkedDevice, false, null);
                    }
                    WaitForRerun(MonMainLoopStage.Idle, true);
                    return;
                }

                // When nothing flipped, a disabled channel gets a fresh Idle loop only if it or
                // any child flagged RerunWhenDisabled. Tag or child changes are then picked up
                // even though the channel is not communicating.
                if (_activity == MonLoopActivity.None)
                {
                    GetKnownState(MonRuntimeStateType.Current, out TDevice curPrototype);
                    if (!curPrototype.Enabled)
                    {
                        if (RerunWhenDisabled)
                        {
                            // * Активность устройства изменена
                            // * При запуске устройство было не активно
                            WaitForRerun(MonMainLoopStage.Idle, false);
                        }
                        else if (ChildNodes<IMonRuntimeSubDevice>().Any(ld => ld.RerunWhenDisabled))
                        {
                            WaitForRerun(MonMainLoopStage.Idle, false);
                        }
                    }
                }
            }  
        }

        protected override void AfterFinalActionCore()
        {
            base.AfterFinalActionCore();
            // Clearing these flags after the final action keeps one change from triggering a
            // restart again in the next round.
            RerunWhenDisabled = false;
            _activity = MonLoopActivity.None;
        }

        public sealed override MonClientAccessCategory Category => MonClientAccessCategory.Devices;

        public override MonRuntimeActionPriority FinalActionPriority => MonRuntimeActionPriority.PostAction;

        /// <summary>
        /// Reflects the live loop stage, not the configured Enabled flag. A channel that is enabled
        /// but still connecting reports false.
        /// </summary>
        public bool IsEnabled => CurrentStage == MonMainLoopStage.Operate;

        /// <summary>
        /// The default throws, so BeginHistoryRead fails with NotSupportedException unless a
        /// subclass overrides this. This matches the default HistorianCapabilities of Unsupported.
        /// </summary>
        protected virtual IMonHistoryReaderBase GetHistoryReader()
        {
            throw new NotSupportedException();
        }

        public IEnumerable<MonReadHistoryGroupBase> BeginHistoryRead(MonReadHistoryParameters @params, IEnumerable<(int key, IMonHistoryItemInfoProvider info, IAggregateCalculator c, MonHistoryContinuePoint continuePoint)> itemsToRead)
        {
            return GetHistoryReader().BeginHistoryRead(FeatureBase, @params, itemsToRead);
        }

        public virtual MonHistorianCapabilities HistorianCapabilities => MonHistorianCapabilities.Unsupported;

        /// <summary>
        /// These members forward service access to Services so that other code can reach the
        /// device's services through IMonServiceAccessObject.
        /// </summary>
        public void Iterate<T>(Action<T> action)
        {
            Services.Iterate(action);
        }

        public T GetService<T>()
        {
            return Services.GetService<T>();
        }

        public IEnumerable<T> GetServices<T>()
        {
            return Services.GetServices<T>();
        }

        public Task IterateAsync<T>(Func<T, object, CancellationToken, Task> action, object state, CancellationToken cancellationToken)
        {
            return Services.IterateAsync(action, state, cancellationToken);
        }

        /// <summary>
        /// Обход дерева устройств без ограничения вглубь
        /// </summary>
        public void TraversalFull<TService>(Action<TService> action, MonTreeTraversalOrder order = MonTreeTraversalOrder.PreOrder)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            // Passing null as the activity filter means the device and all linked devices are
            // visited whatever their enabled state.
            TraversalInDepth(dev => dev.GetServices<TService>().ForEach(action), null, order);
        }

        /// <summary>
        /// Обход активного дерева устройств без ограничения вглубь
        /// </summary>
        public void TraversalActive<TService>(Action<TService> action, MonTreeTraversalOrder order = MonTreeTraversalOrder.PreOrder)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            TraversalInDepth(dev => dev.GetServices<TService>().ForEach(action), true, order);
        }

        /// <summary>
        /// Обход неактивного дерева устройств без ограничения вглубь
        /// </summary>
        public void TraversalInactive<TService>(Action<TService> action, MonTreeTraversalOrder order = MonTreeTraversalOrder.PreOrder)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            TraversalInDepth(dev => dev.GetServices<TService>().ForEach(action), false, order);
        }

        public async Task ActionAsync(CancellationToken cancellationToken)
        {
            // The steps run in order: special actions, then common actions, then the linked
            // devices' own actions. Passing this as state lets the static handlers recover the
            // device without a capturing closure.
            await Services.IterateAsync<IMonSpecialActionProducer>((ser, state, c) => DoSpecialAction(ser, state, c), this, cancellationToken).ConfigureAwait(false);
            await Services.IterateAsync<IMonCommonActionProducer>((ser, state, c) => DoCommonAction(ser, state, c), this, cancellationToken).ConfigureAwait(false);
            await LinkedDevices.ForeachAsync((ld, s, c) => ld.ActionAsync(c), true, this, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        ///     Транслирует исключение в статус. Например, потеря подключения -> BadNoCommunication
        /// </summary>
        public virtual MonRuntimeValueStatus TranslateExceptionToStatus(Exception error)
        {
            // The default ignores the error and returns DefaultBadCommStatus. The loop uses this
            // status for failed connects and for communication exceptions.
            return DefaultBadCommStatus;
        }

        /// <summary>
        ///     Регистрация сервисов
        /// </summary>
        protected virtual void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            services.Register(new MonGetChannelService((IMonRuntimeDevice<IMonDevicePrototype>)this));
            services.Register(new MonLinkedDeviceService((IMonRuntimeDevice<IMonDevicePrototype>)this));
            services.Register(new MonLinkedDeviceActionService((IMonRuntimeDevice<IMonDevicePrototype>)this));
            services.Register(CreateAsyncOperationService());
            services.Register(new MonConfigurationService<TDevice>(this));
        }

        /// <summary>
        /// Channel and child roles come only from the marker interfaces. A device that has neither
        /// role makes WaitForRerun and WaitForStop throw.
        /// </summary>
        public bool IsChannel => this is IMonRuntimePrimaryDevice;

        public bool IsChild => this is IMonRuntimeSubDevice;

        public abstract string FeatureBase { get; }

        public MonOpcUaOrganizeType OrganizeType => MonOpcUaOrganizeType.Structure;

        public IEnumerable<IMonBaseObtainer> Obtainers => this.Services.GetService<IMonObtainServiceBase>().Obtainers;

        IMonObtainServiceBase IMonRuntimeDeviceBase.ObtainService => this.Services.GetService<IMonObtainServiceBase>();

        

        public IMonDiagnosticService DiagnosticService => this.Services.GetService<IMonDiagnosticService>();

        /// <summary>
        ///     Статус качества, который должен возвращаться в случае отсутствия связи с устройством
        /// </summary>
        public virtual MonRuntimeValueStatus DefaultBadCommStatus => MonValueStatus.BadNoCommunication;

        public MonGetChannelService Gcs => this.Services.GetService<MonGetChannelService>();

        public MonRuntimeStatisticProperty<long> MaxPollingDurationRSP => DiagnosticService.MaxPollingDurationRSP;

        public void IncreaseGoodResponses()
        {
            // The null-conditional call makes the counter update a no-op when no diagnostic
            // service is registered.
            DiagnosticService?.UpdateGoodResponses();
        }

        public void IncreaseBadResponses()
        {
            DiagnosticService?.UpdateBadResponses();
        }

        public void Log(object source, string message, MonLogEventType type)
        {
            Context.Log(source, message, type);
        }

        /// <summary>
        ///     Создает сервис асинхронных операций
        /// </summary>
        protected virtual IMonAsyncOperationService CreateAsyncOperationService()
        {
            return new MonDefaultAsyncOperationService<TDevice>(this);
        }

        /// <summary>
        ///     Обход с указанной глубиной дерева
        /// </summary>
        private void TraversalInDepth(Action<IMonRuntimeDeviceBase> action, bool? activity, MonTreeTraversalOrder order)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            // The device acts on itself only when there is no filter, or when it is a channel
            // whose ChannelEnabled equals the filter, so a sub-device never acts on itself under a
            // filter. With PreOrder and activity true on an enabled channel, the channel comes
            // first and the enabled linked devices follow.
            if (order == MonTreeTraversalOrder.PreOrder && (activity == null || (IsChannel && Gcs.ChannelEnabled == activity)))
            {
                action(this);
            }
            // Each linked device is handed straight to action with the same activity filter. The
            // device itself is visited before the linked devices in PreOrder and after them in
            // PostOrder.
            LinkedDevices.Foreach(ld => action(ld), activity);
            if (order == MonTreeTraversalOrder.PostOrder && (activity == null || (IsChannel && Gcs.ChannelEnabled == activity)))
            {
                action(this);
            }
        }

        /// <summary>
        /// A cancellation is rethrown only when this token was cancelled. Any other failure,
        /// including a cancellation from another source, goes to PollReadWriteErrorInterceptor
        /// instead of escaping from ActionAsync.
        /// </summary>
        private static async Task DoSpecialAction(IMonSpecialActionProducer service, object state, CancellationToken cancellationToken)
        {
            var thisObject = (MonRuntimeDeviceBase<TDTObject, TDevice, TAddress, TController, TDriver>)state;
            try
            {
                var parameters = new MonSpecialActionParameters(cancellationToken);
                await service.SpecialActionAsync(parameters).ConfigureAwait(false);
                // Asynchronous states returned by the service are queued for unsolicited handling
                // only when both the states and the service exist.
                if (parameters.AsyncStates != null && thisObject.UnsolicitedMessageService != null)
                {
                    thisObject.UnsolicitedMessageService.AddOperations(parameters.AsyncStates);
                }
            }
            catch (OperationCanceledException)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
            catch (Exception error)
            {
                thisObject.PollReadWriteErrorInterceptor(error);
            }
        }

        /// <summary>
        /// No exceptions are caught here. A MonCommunicationException raised by a common action
        /// reaches DeviceLoopAsync, which then chooses the next stage.
        /// </summary>
        private static async Task DoCommonAction(IMonCommonActionProducer service, object state, CancellationToken cancellationToken)
        {
            var thisObject = (MonRuntimeDeviceBase<TDTObject, TDevice, TAddress, TController, TDriver>)state;
            var actions = await service.CommonActionAsync(cancellationToken).ConfigureAwait(false);
            if (actions != null)
            {
                thisObject.UnsolicitedMessageService.AddOperations(actions);
            }
        }

        private void WaitForRerun(MonMainLoopStage nextStage, bool cancelWithDisconnect)
        {
            if (IsChild)
            {
                throw new NotSupportedException(nameof(IMonSubDevice));
            }
            if (!IsChannel)
            {
                throw new NotSupportedException(nameof(IMonPrimaryDevice));
            }
            // Any running loop is stopped and fully waited for first, so two loops never run at
            // once and the fields below can be replaced.
            WaitForStop(cancelWithDisconnect);

            _disconnectCts = new CancellationTokenSource();
            // The link means that cancelling the disconnect source stops the loop as well. The
            // loop receives both tokens so it can tell which kind of stop was requested.
            _interruptCts = CancellationTokenSource.CreateLinkedTokenSource(_disconnectCts.Token);
            _taskCompletionSignal = new SemaphoreSlim(0);
            LoopStarting?.Invoke(this, new MonLoopStartEventArgs(nextStage));

            // StartNew with an async lambda returns a task that completes at the lambda's first
            // await. The end of the loop is signalled by the semaphore, not by this task. The
            // state tuple carries the device, stage and tokens without a closure.
            Task.Factory.StartNew(async o =>
                {
                    var (thisObject, stageAfter, disConnToken, cancelToken) = (ValueTuple<MonRuntimeDeviceBase<TDTObject, TDevice, TAddress, TController, TDriver>, MonMainLoopStage, CancellationToken, CancellationToken>)o;
                    await DeviceLoopAsync(thisObject, stageAfter, disConnToken, cancelToken).ConfigureAwait(false);
                },
                (this, nextStage, _disconnectCts.Token, _interruptCts.Token),
                CancellationToken.None,
                TaskCreationOptions.DenyChildAttach,
                TaskScheduler.Default);
            _started = true;
        }

        /// <summary>
        /// Blocks the calling thread until the loop has run its cancellation handling, which
        /// includes any disconnect and TerminateExecution. Only then are the semaphore and token
        /// sources disposed and cleared.
        /// </summary>
        private void WaitForStop(bool cancelWithDisconnect)
        {
            if (IsChild)
            {
                throw new NotSupportedException(nameof(IMonSubDevice));
            }
            if (!IsChannel)
            {
                throw new NotSupportedException(nameof(IMonPrimaryDevice));
            }

            if (_started)
            {
                LoopStopping?.Invoke(this, new MonLoopStopEventArgs(cancelWithDisconnect));

                // Cancelling the disconnect source also cancels the linked interrupt token that
                // the loop observes, so both requests stop the loop and only this one reports a
                // disconnect.
                if (cancelWithDisconnect)
                {
                    _disconnectCts.Cancel();
                }
                else
                {
                    _interruptCts.Cancel();
                }
                // The semaphore is released when the loop ends, whether through cancellation or
                // through an error.
                _taskCompletionSignal.Wait();
                _taskCompletionSignal.SilentDispose();
                _interruptCts.SilentDispose();
                _interruptCts = null;
                _disconnectCts.SilentDispose();
                _disconnectCts = null;
                _started = false;
                Log("End of WaitForStop", MonLogEventType.Debug);
            }
        }

        /// <summary>
        ///     Установка  состояния у дочернего устройства
        /// </summary>
        /// <param name="stage">Состояние у дочернего устройства</param>
        public void SetStage(MonMainLoopStage stage)
        {
            // Children have no loop of their own. Their stage is set from outside and may only be
            // Stop or Operate; any other value throws ArgumentOutOfRangeException.
            if (!IsChild)
                throw new InvalidOperationException("The stage can only be set for a child device");
            if (stage != MonMainLoopStage.Stop && stage != MonMainLoopStage.Operate)
                throw new ArgumentOutOfRangeException(nameof(stage));

            lock (StageLock)
            {
                _currentStage = stage;
            }
        }

        /// <summary>
        /// Set by tag attach, detach and replace and by child changes, and cleared in
        /// AfterFinalActionCore. When set, FinalActionCore restarts a disabled channel's Idle loop.
        /// </summary>
        public bool RerunWhenDisabled { get; private set; }

        /// <summary>
        /// Guards every write to _currentStage and the CurrentStage read.
        /// </summary>
        public object StageLock { get; }

        public MonMainLoopStage CurrentStage
        {
            get
            {
                lock (StageLock)
                {
                    return _currentStage;
                }
            }
        }

        public IMonAsyncOperationService UnsolicitedMessageService => Services.GetService<IMonAsyncOperationService>();

        protected MonServiceAccessObject<IMonDeviceServiceBase> Services { get; }

        public MonLinkedDeviceService LinkedDevices => Services.GetService<MonLinkedDeviceService>();

        public IMonObtainService<TAddress> ObtainService => Services.GetService<IMonObtainService<TAddress>>();

        public void AttachTag(MonRuntimeTag tag, uint updateRate, IMonDataAddressPrototype address)
        {
            ObtainService.Attach(tag, updateRate, address);
            RerunWhenDisabled = true;
        }

        public void DetachTag(MonRuntimeTag tag, uint updateRate, IMonDataAddressPrototype address)
        {
            // Once the device is dead, detaching does not touch the obtain service and does not
            // request a rerun.
            if (!IsDead)
            {
                ObtainService.Detach(tag, updateRate, address);
                RerunWhenDisabled = true;
            }
        }

        public void ReplaceTag(MonRuntimeTag tag, uint currentUpdateRate, IMonDataAddressPrototype currentAddress, uint previousUpdateRate, IMonDataAddressPrototype previousAddress)
        {
            ObtainService.Replace(tag, currentUpdateRate, currentAddress, previousUpdateRate, previousAddress);
            RerunWhenDisabled = true;
        }

        /// <summary>
        /// The default maps every address to TAddress. Subclasses that use several address kinds
        /// override this to pick a different write service.
        /// </summary>
        public virtual Type GetBaseAddress(IMonDataAddressPrototype address)
        {
            return typeof(TAddress);
        }

        public T GetGenericService<T>(Type serviceType, params Type[] typeArguments)
        {
            // For example, GetWriteService(typeof(TAddress)) builds the key (IMonWriteService<>,
            // [TAddress]). The closed type IMonWriteService<TAddress> is then matched against the
            // registered services.
            var key = new MonServiceGenericType(serviceType, new MonValueCollection<Type>(typeArguments));
            if(!_serviceCache.TryGetValue(key, out var value))
            {
                // MakeGenericType throws when serviceType is not a generic type definition or when
                // the number of arguments does not match.
                var concreteType = serviceType.MakeGenericType(typeArguments);
                foreach (var service in GetServices<T>())
                {
                    if (concreteType.IsInstanceOfType(service))
                    {
                        // The first matching service in GetServices<T> order is cached. If two
                        // threads race, TryAdd keeps the first entry, and each thread still
                        // returns the service it found.
                        _serviceCache.TryAdd(key, service);
                        return service;
                    }
                }

                // A failed lookup is not cached, so every later call for the same key searches
                // again and throws again.
                throw new InvalidOperationException($"Generic service {serviceType.Name} with type arguments ({string.Join(",", typeArguments.Select(x => x.Name))}) not found");
            }
            return (T)value;
        }

        public IMonWriteServiceBase GetWriteService(Type baseAddress)
        {
            return GetGenericService<IMonWriteServiceBase>(typeof(IMonWriteService<>), baseAddress);
        }

        public IMonWriteServiceBase GetWriteService<T>()
            where T : IMonDataAddressPrototype
        {
            return GetWriteService(typeof(T));
        }

        public MonFinalValueState WriteSingleTag(MonRuntimeTag tag, object value)
        {
            // The write service is chosen from the tag's current address. A single-element write
            // is then issued at the tag's update rate, and its only state is returned.
            var curAddr = tag.GetCurrentAddress();
            var baseAddress = GetBaseAddress(curAddr);
            var service = GetWriteService(baseAddress);
            var states = service.WriteMultipleTags(new[] { tag }, new [] { curAddr }, new [] { value }, tag.UpdateRate);
            return states[0];
        }

        private static async Task DeviceLoopAsync(
            MonRuntimeDeviceBase<TDTObject, TDevice, TAddress, TController, TDriver> thisObject,
            MonMainLoopStage nextStage,
            CancellationToken disconnectionToken,
            CancellationToken cancellationToken)
        {
            // Every loop begins by publishing its starting stage under the lock and resetting the
            // one-time error logging.
            lock (thisObject.StageLock) { thisObject._currentStage = nextStage; }
            thisObject._printCommunicationError = true;
            // Carries IsIntent from the last MonCommunicationException into the DisconnectAsync
            // call of the Disconnect stage.
            var intent = false;
            // Ensures the semaphore is released exactly once. After the release, WaitForStop may
            // dispose it, so the finally block must not touch it again.
            var signalReleased = false;
            thisObject.LoopStarted?.Invoke(thisObject, new MonLoopStartEventArgs(nextStage));
            thisObject.Log($"Main loop has been started: {thisObject._currentStage}", MonLogEventType.Debug);
            try
            {
                for (;;)
                {
                    // Becomes the smallest non-infinite value returned by EndCycle. For example,
                    // the values Infinity, 500 and 200 give 200, and if every value is infinite
                    // the Idle wait uses InfinityDelay.
                    var idleTime = MonDateTimeUtils.InfinityDelay;
                    try
                    {
                        // Each iteration starts a cycle on every service in the tree, applies
                        // pending changes and lets the services of inactive linked devices run,
                        // before any stage-specific work.
                        thisObject.TraversalFull<IMonCycleServiceBase>(service => service.BeginCycle((IMonRuntimePrimaryDevice)thisObject));
                        thisObject.TraversalFull<IMonChangesConsumer>(service => service.ApplyChanges(cancellationToken));
                        thisObject.TraversalInactive<IMonInactiveService>(service => service.InactiveAction());
                        if (thisObject._currentStage == MonMainLoopStage.Connect)
                        {
                            // Попытка соединения
                            try
                            {
                                // Active services are reset to the bad-communication status before
                                // each attempt. On success the stage moves to Operate; on failure
                                // it stays Connect and is retried after the default interval.
                                thisObject.TraversalActive<IMonDeviceServiceBase>(s => s.Restore(thisObject.DefaultBadCommStatus));
                                await thisObject.Gcs.ChannelService.ConnectAsync(cancellationToken).ConfigureAwait(false);
                                thisObject._printCommunicationError = true;
                                lock (thisObject.StageLock) { thisObject._currentStage = MonMainLoopStage.Operate; }
                            }
                            catch (Exception error)
                            {
                                // This also catches a cancellation raised by ConnectAsync. The
                                // loop still ends because the check after the wait sees the
                                // cancelled token.
                                var status = thisObject.TranslateExceptionToStatus(error);
                                thisObject.TraversalActive<IMonObtainServiceBase>(s => s.ChangeStates(status, error, MonUpdateStatusLevel.IgnorePolling));
                                if (thisObject._printCommunicationError)
                                {
                                    var errorText = string.Format(Resources.Error_MonDeviceBase_DeviceLoop_CannotConnectToDevice, error.Message);
                                    thisObject.Log(errorText, MonLogEventType.Warning);
                                    thisObject._printCommunicationError = false;
                                }
                            }
                        }
                        else if (thisObject._currentStage == MonMainLoopStage.Reconnect)
                        {
                            // Пытаемся вернуть, если разрывы кратковременные
                            try
                            {
                                thisObject.TraversalActive<IMonDeviceServiceBase>(s => s.Restore(thisObject.DefaultBadCommStatus));
                                // The reconnect is synchronous. A MonCommunicationException is
                                // rethrown so the outer handler picks the next stage, while any
                                // other failure goes to the interceptor and the stage stays
                                // Reconnect.
                                thisObject.Gcs.ChannelService.Reconnect(cancellationToken);
                                thisObject._printCommunicationError = true;
                                lock (thisObject.StageLock) { thisObject._currentStage = MonMainLoopStage.Operate; }
                            }
                            catch (OperationCanceledException)
                            {
                                cancellationToken.ThrowIfCancellationRequested();
                            }
                            catch (MonCommunicationException)
                            {
                                throw;
                            }
                            catch (Exception error)
                            {
                                thisObject.PollReadWriteErrorInterceptor(error);
                            }
                        }
                        else if (thisObject._currentStage == MonMainLoopStage.Operate)
                        {
                            // Проверяем, что лицензия все еще действительна
                            cancellationToken.ThrowIfCancellationRequested();
                            // Checked in every Operate iteration, so an expiry stops work by
                            // raising the license exception into the handler below.
                            thisObject.RuntimeContext.LicenseManager.ThrowWhenExpired(thisObject.FeatureBase);
                            // Основная работа
                            using (thisObject.Gcs.ChannelService.BeginAnalyzeUnsolicitedBuffer())
                            {
                                await thisObject.ActionAsync(cancellationToken).ConfigureAwait(false);
                            }
                        }
                        else if (thisObject._currentStage == MonMainLoopStage.Disconnect)
                        {
                            // Мы отключаемся по команде интернт останавливается.
                            try
                            {
                                // The disconnect ignores cancellation. The finally block moves the
                                // stage to Connect even when DisconnectAsync throws, and the
                                // exception then reaches the handlers below.
                                await thisObject.Gcs.ChannelService.DisconnectAsync(intent, CancellationToken.None).ConfigureAwait(false);
                            }
                            finally
                            {
                                lock (thisObject.StageLock) { thisObject._currentStage = MonMainLoopStage.Connect; }
                            }
                        }

                        // Пытаемся починить ошибочные настройки
                        thisObject.Gcs.ChannelService.ThrowOrValidateChannelSettings();
                    }
                    catch (MonDemoPeriodExpiredException error)
                    {
                        // Не запускаем устройство если истек демо период
                        thisObject.TraversalFull<IMonDiagnosticService>(ds => ds.DemoIsExpired.Value = true);
                        // The stage is left unchanged, so each iteration keeps restoring the
                        // license-expired status. The state broadcast happens only when IsTimeTo
                        // allows 10000 since the last timestamp, which is then reset to the
                        // current uptime.
                        thisObject.TraversalActive<IMonDeviceServiceBase>(s => s.Restore(MonValueStatus.BadLicenseExpired));
                        if (MonDateTimeUtils.IsTimeTo(thisObject._badLicenseTimestamp, 10000))
                        {
                            thisObject.TraversalActive<IMonObtainServiceBase>(s => s.ChangeStates(MonValueStatus.BadLicenseExpired, error, MonUpdateStatusLevel.Anyway));
                            thisObject._badLicenseTimestamp = MonDateTimeUtils.UptimeMilliseconds;
                        }
                    }
                    catch (MonCommunicationException ce)
                    {
                        // The next stage depends on the connection state. If still connected, a
                        // reconnecting error leads to Reconnect and any other error to Disconnect,
                        // which then falls back to Connect. If not connected, the stage goes
                        // straight to Connect.
                        intent = ce.IsIntent;
                        // При проблемах со связью не запускаем устройство на обработку
                        var status = thisObject.TranslateExceptionToStatus(ce);
                        thisObject.TraversalActive<IMonObtainServiceBase>(s => s.ChangeStates(status, ce, MonUpdateStatusLevel.IgnorePolling));
                        thisObject.TraversalActive<IMonDiagnosticService>(ds => ds.SetCommunicationState(false));

                        if (ce.ShowError && thisObject._printCommunicationError)
                        {
                            var msg = string.Format(Resources.Error_MonDeviceBase_DeviceConnectionWasLost, ce.Message + " " + ce.InnerException?.Message);
                            thisObject.Log(msg, MonLogEventType.Warning);
                            thisObject._printCommunicationError = false;
                        }
                        lock (thisObject.StageLock)
                        {
                            if (thisObject.Gcs.ChannelService.IsConnected)
                            {
                                thisObject._currentStage = ce.Reconnecting ? MonMainLoopStage.Reconnect : MonMainLoopStage.Disconnect;
                            }
                            else
                            {
                                thisObject._currentStage = MonMainLoopStage.Connect;
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        // Any other exception, including cancellation, leaves the for loop. Only
                        // exceptions that are not cancellations are logged here.
                        if (!(error is OperationCanceledException))
                        {
                            var msg = $"Something went wrong. Unexpected error: {error}";
                            thisObject.Log(msg, MonLogEventType.Error);
                        }
                        throw;
                    }
                    finally
                    {
                        // EndCycle runs even when the iteration threw, so every begun cycle is
                        // ended and the idle time is computed.
                        thisObject.TraversalFull<IMonCycleServiceBase>(s =>
                        {
                            var t = s.EndCycle();
                            if (t == MonDateTimeUtils.InfinityDelay) return;
                            if (idleTime == MonDateTimeUtils.InfinityDelay) idleTime = t;
                            else idleTime = Math.Min(t, idleTime);
                        });
                    }

                    // Disconnect and Cancelled have no case and do not wait, so a Disconnect stage
                    // is handled again immediately. Operate waits only 1 between action passes.
                    switch (thisObject._currentStage)
                    {
                        case MonMainLoopStage.Connect:
                            await BriretecUtils.SleepUtilsAsync(o => DEFAULT_OPEN_CONNECTION_WAIT_INTERVAL, null, cancellationToken).ConfigureAwait(false);
                            break;
                        case MonMainLoopStage.Reconnect:
                            await BriretecUtils.SleepUtilsAsync(s => ((MonRuntimeDeviceBase<TDTObject, TDevice, TAddress, TController, TDriver>)s).ReconnectWaitInterval, thisObject, cancellationToken).ConfigureAwait(false);
                            break;
                        case MonMainLoopStage.Operate:
                        {
                            await MonClock.WaitAsync(1, cancellationToken).ConfigureAwait(false);
                            break;
                        }
                        case MonMainLoopStage.Idle:
                        {
							await MonClock.WaitAsync(idleTime, cancellationToken).ConfigureAwait(false);
                            break;
                        }
                    }
                    // This check guarantees exit on cancellation even in stages without a wait.
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
            catch (OperationCanceledException)
            {
				// An Idle loop stopped through the disconnect token is logged as critical and then
				// handled like any other cancellation.
				if (thisObject._currentStage == MonMainLoopStage.Idle && disconnectionToken.IsCancellationRequested)
				{
					thisObject.Log("Inconsistent state (idle/disconnect)", MonLogEventType.Critical);
				}
				lock (thisObject.StageLock) { thisObject._currentStage = MonMainLoopStage.Cancelled; }
				// The cause comes from whether the device is dead and whether the disconnect token
				// was cancelled. Dead with disconnect gives FromRunToDead, dead without it gives
				// FromStopToDead, alive with disconnect gives Stop, and alive without it
				// gives FromDeadToRun.
				var causeOfCancellation = thisObject.IsDead
					? (disconnectionToken.IsCancellationRequested ? MonCauseOfCancellation.FromRunToDead : MonCauseOfCancellation.FromStopToDead)
					: (disconnectionToken.IsCancellationRequested ? MonCauseOfCancellation.Stop : MonCauseOfCancellation.FromDeadToRun);
                thisObject.Log($"Main loop: causeOfCancellation = {causeOfCancellation}", MonLogEventType.Debug);
                // Every cycle service in the tree learns why the loop ended before any disconnect
                // or termination happens.
                thisObject.TraversalFull<IMonCycleServiceBase>(service => service.CycleCanceled(causeOfCancellation));
				if (causeOfCancellation == MonCauseOfCancellation.FromRunToDead || causeOfCancellation == MonCauseOfCancellation.Stop)
				{
					// The connection is closed only when the device is going dead or is being
					// disabled, and this call ignores cancellation.
					await thisObject.Gcs.ChannelService.DisconnectAsync(true, CancellationToken.None).ConfigureAwait(false);
                    thisObject.Log("Main loop: disconnected", MonLogEventType.Debug);
				}
                // FromDeadToRun is a plain restart, so neither the connection nor the execution
                // state is touched and the next loop continues with them.
                if (causeOfCancellation == MonCauseOfCancellation.Stop) 
                {
                    MonMosUtils.TerminateExecution(thisObject, false, MonMosUtils.DisabledStatus, false);
                } 
                else if (causeOfCancellation == MonCauseOfCancellation.FromRunToDead || causeOfCancellation == MonCauseOfCancellation.FromStopToDead) 
                {
                    MonMosUtils.TerminateExecution(thisObject, true, MonMosUtils.InitialStatus, true);
                }  
                thisObject.Log("Main loop: signal try to release", MonLogEventType.Debug);
				// The release happens before LoopStopped, so WaitForStop can return while the
				// LoopStopped handlers are still running.
				thisObject._taskCompletionSignal.Release();
				signalReleased = true;
                thisObject.Log("Main loop: signal released", MonLogEventType.Debug);
                thisObject.LoopStopped?.Invoke(thisObject, new MonLoopStopEventArgs(disconnectionToken.IsCancellationRequested));
            }
            catch (Exception error)
            {
                // An unexpected failure is logged as critical and rethrown. The finally block
                // still releases the semaphore so that WaitForStop does not hang.
                thisObject.Log($"Something went wrong. Bad device cycle: {error}", MonLogEventType.Critical);
                throw;
            }
            finally
            {
                if (!signalReleased)
                {
                    thisObject._taskCompletionSignal.Release();
                }
            }
            // Reached only through the cancellation path, because the for loop never exits
            // normally and every other exception is rethrown.
            thisObject.Log($"Main loop: the cycle was stopped", MonLogEventType.Debug);
        }

        /// <summary>
        /// Subclasses can override this to change the wait between attempts in the Reconnect stage.
        /// </summary>
        protected virtual int ReconnectWaitInterval => DEFAULT_OPEN_CONNECTION_WAIT_INTERVAL;

        protected override void OnChildAttached(IMonRuntimeObject child)
        {
            base.OnChildAttached(child);
            if (child is IMonRuntimeSubDevice subDevice)
            {
                subDevice.GetState(MonRuntimeStateType.Current, out IMonObjectPrototype prototype);
                var subPrototype = (IMonSubDevicePrototype)prototype;
                GetKnownState(MonRuntimeStateType.Current, out TDevice curPrototype);
                // A sub-device is linked as enabled only when both it and the channel are enabled.
                // For example, a disabled sub-device under an enabled channel is added in the
                // disabled state.
                var enabled = curPrototype.Enabled && subPrototype.Enabled;
                // The priority pairs the sub-device's Priority with an expression built from the
                // text of its original id.
                var expression = MonAlphanumericExpression.GenerateFromString(((MonTextId)prototype.GetOriginalId()).Text);
                var priority = new MonChildDevicePriority(subPrototype.Priority, expression);
                LinkedDevices.Add(subDevice, enabled, priority);
                // The subscription lets later changes to the sub-device's Enabled, Priority or id
                // update its linked entry.
                child.SnapshotChanged += PrototypeChanged;
                RerunWhenDisabled = true;
            }
        }

        protected override void OnChildDetached(IMonRuntimeObject child)
        {
            base.OnChildDetached(child);
            if (child is IMonRuntimeSubDevice subDevice)
            {
                // The handler is always removed, but the linked entry is removed only while the
                // channel is alive. The cause records whether the sub-device died or was only
                // detached.
                child.SnapshotChanged -= PrototypeChanged;
                if (!IsDead)
                {
                    var cause = subDevice.IsDead ? MonReadyBusyRemoveCause.Dead : MonReadyBusyRemoveCause.Detached;
                    LinkedDevices.Remove(subDevice, cause);
                    RerunWhenDisabled = true;
                }
            }
        }

        private void PrototypeChanged(object sender, MonRuntimeObjectSnapshotChangedEventArgs e)
        {
            var prevPrototype = (IMonSubDevicePrototype)e.PreviousPrototype;
            var curPrototype = (IMonSubDevicePrototype)e.CurrentPrototype;
            // Only changes to Enabled, Priority or the original id matter. Any other prototype
            // change leaves the linked entry and the rerun flag untouched.
            if (prevPrototype.Enabled != curPrototype.Enabled || prevPrototype.Priority != curPrototype.Priority || prevPrototype.GetOriginalId() != curPrototype.GetOriginalId())
            {
                var subDevice = (IMonRuntimeSubDevice)sender;
                subDevice.GetState(MonRuntimeStateType.Current, out IMonObjectPrototype prototype);
                var subPrototype = (IMonSubDevicePrototype)prototype;
                GetKnownState(MonRuntimeStateType.Current, out TDevice devicePrototype);
                // Enabled and priority are recomputed from the sub-device's current state and the
                // channel's current state, in the same way as on attach.
                var enabled = devicePrototype.Enabled && subPrototype.Enabled;
                var expression = MonAlphanumericExpression.GenerateFromString(((MonTextId)curPrototype.GetOriginalId()).Text);
                var priority = new MonChildDevicePriority(subPrototype.Priority, expression);
                LinkedDevices.Modify(subDevice, enabled, priority);
                RerunWhenDisabled = true;
            }
        }
    }
}
