/*
 * Contract of an obtainer, which takes tag attachments by data address and works with a device
 * prototype and a driver. The setup calls Initialize, Inspect and ApplyChanges take the prototype,
 * as do PollAsync, RefreshAsync and the unsolicited and async-result checks, while Start takes the
 * driver and a token. It reports update rate, tag count and busy, ready, empty, pollable and
 * changed flags, and raises PollCompleted and ValueSetUpdated.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    public interface IMonBaseObtainer : IMonEdgeComparable
    {
        event EventHandler PollCompleted;

        event EventHandler<MonValueSetUpdatedEventArgs> ValueSetUpdated;
        
        uint UpdateRate { get; }

        int TagsCount { get; }

        bool HasChanges { get; }
        
        bool IsBusy { get; }

        bool IsReady { get; }

        bool IsEmpty { get; }

        bool CanBePolled { get; }

        IMonRuntimeDeviceBase Owner { get; }

        /// <summary>
        /// ChangeStates takes a status, an error, a MonUpdateStatusLevel (100, 500, 1000 or 10000
        /// in that enum) and a keepLastValue flag.
        /// </summary>
        void ChangeStates(MonRuntimeValueStatus newStatus, Exception error, MonUpdateStatusLevel level, bool keepLastValue);

        IEnumerable<IMonPollingGroupBase> PollingGroups { get; }
        
        MonObtainCapabilities GetCapabilities(IMonDevicePrototype device);

        IEnumerable<IMonPollingGroupBase> GetPollingGroups();

        IEnumerable<IMonDataAddressPrototype> GetAddresses();

        void Attach(IMonDataAddressPrototype address, IMonSomeTag tag);

        void Detach(IMonDataAddressPrototype address, IMonSomeTag tag);

        /// <summary>
        /// CanBeAttached takes an update rate beside the address, while Attach and Detach take the
        /// tag instead.
        /// </summary>
        bool CanBeAttached(IMonDataAddressPrototype address, uint updateRate);

        bool TryGetInfo(IMonDataAddressPrototype address, out MonObtainerAddressInfo info);

        void Initialize(IMonDevicePrototype device);

        void Inspect(IMonDevicePrototype device);

        void ApplyChanges(IMonDevicePrototype device, CancellationToken cancellationToken);

        void Restore(MonRuntimeValueStatus causeOfRestore);
        
        void Start(IMonDeviceDriver driver, CancellationToken cancellationToken);

        void CheckUnsolicitedMessages(IMonDeviceDriver driver, IMonDevicePrototype device);
        
        void CheckAsyncOperations(IMonDevicePrototype prototype, IList<MonAwaitExecutionItem> readyList);
        
        Task RefreshAsync(IMonDevicePrototype device, IMonDeviceDriver driver, CancellationToken cancellationToken);
        
        /// <summary>
        /// PollAsync returns Task of bool, whereas RefreshAsync, with the same inputs, returns a
        /// plain Task.
        /// </summary>
        Task<bool> PollAsync(IMonDevicePrototype device, IMonDeviceDriver driver, CancellationToken cancellationToken);
    }
}
