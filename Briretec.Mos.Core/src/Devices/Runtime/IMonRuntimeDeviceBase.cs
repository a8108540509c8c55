/*
 * Contract of a runtime device that joins OPC UA organization, hierarchy, history and service
 * access with a main loop. It raises events around loop start and stop and at each iteration,
 * keeps a main-loop stage beside a stage lock, and takes tag attach, detach and replace calls
 * keyed by update rate and address. Services are reached by type, through tree traversal or direct
 * lookup, besides response counting and exception-to-status translation.
 */
using Briretec.Common.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public interface IMonRuntimeDeviceBase :
        IMonRuntimeOpcUaOrganize,
        IMonRuntimeObject,
        IMonRuntimeHierarchy,
        IMonRuntimeHistorian,
        IMonServiceAccessObject
    {
        /// <summary>
        /// Start and stop each have a before and an after event; start events carry
        /// MonLoopStartEventArgs, stop events MonLoopStopEventArgs.
        /// </summary>
        event EventHandler<MonLoopStartEventArgs> LoopStarting;

        event EventHandler<MonLoopStopEventArgs> LoopStopping;

        event EventHandler<MonLoopStartEventArgs> LoopStarted;

        event EventHandler<MonLoopStopEventArgs> LoopStopped;

        event EventHandler<MonCycleActionEventArgs> BeginLoopIteration;

        void PollReadWriteErrorInterceptor(Exception exception);

        /// <summary>
        /// Both traversals default to pre-order when no order is given.
        /// </summary>
        void TraversalFull<TService>(Action<TService> action, MonTreeTraversalOrder order = MonTreeTraversalOrder.PreOrder);

        void TraversalActive<TService>(Action<TService> action, MonTreeTraversalOrder order = MonTreeTraversalOrder.PreOrder);

        void AttachTag(MonRuntimeTag tag, uint updateRate, IMonDataAddressPrototype address);

        void DetachTag(MonRuntimeTag tag, uint updateRate, IMonDataAddressPrototype address);

        /// <summary>
        /// ReplaceTag names both the current and the previous update-rate and address pair of the
        /// tag, while AttachTag and DetachTag take one pair.
        /// </summary>
        void ReplaceTag(
            MonRuntimeTag tag,
            uint currentUpdateRate,
            IMonDataAddressPrototype currentAddress,
            uint previousUpdateRate,
            IMonDataAddressPrototype previousAddress);

        /// <summary>
        /// SetStage, CurrentStage and StageLock together expose the main-loop stage and an object
        /// for synchronizing on it.
        /// </summary>
        void SetStage(MonMainLoopStage stage);

        /// <summary>
        /// GetGenericService takes a service type plus any number of type arguments, zero included;
        /// GetWriteService finds a write service by base-address type, given as a Type or as T.
        /// </summary>
        T GetGenericService<T>(Type serviceType, params Type[] typeArguments);

        IMonWriteServiceBase GetWriteService(Type baseAddress);

        IMonWriteServiceBase GetWriteService<T>() where T : IMonDataAddressPrototype;

        Task ActionAsync(CancellationToken token);

        Type GetBaseAddress(IMonDataAddressPrototype address);

        MonRuntimeValueStatus TranslateExceptionToStatus(Exception exception);

        MonFinalValueState WriteSingleTag(MonRuntimeTag tag, object value);

        /// <summary>
        /// Counts a good or a bad response of the device in its diagnostics.
        /// </summary>
        void IncreaseGoodResponses();

        void IncreaseBadResponses();

        /// <summary>
        /// Logs a message on behalf of source.
        /// </summary>
        void Log(object source, string message, MonLogEventType type);

        bool IsChannel { get; }

        bool IsChild { get; }

        bool RerunWhenDisabled { get; }

        string FeatureBase { get; }

        object StageLock { get; }

        MonMainLoopStage CurrentStage { get; }

        IEnumerable<IMonBaseObtainer> Obtainers { get; }

        IMonObtainServiceBase ObtainService { get; }

        IMonDiagnosticService DiagnosticService { get; }

        MonRuntimeValueStatus DefaultBadCommStatus { get; }

        MonGetChannelService Gcs { get; }
    }
}
