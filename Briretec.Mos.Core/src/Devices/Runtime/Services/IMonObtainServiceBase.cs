/*
 * Obtain service contract: a device service that also enumerates its obtainers and consumes
 * completed async jobs. It takes tag attach, detach and replace calls and state changes, polls
 * next or on demand, and raises events for queued add, remove and replace, tag attach and detach,
 * applied changes and obtainer removal.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonObtainServiceBase :
        IMonAsyncJobConsumer,
        IMonDeviceServiceBase,
        IEnumerable<IMonBaseObtainer>
    {
        event EventHandler AddEnqueued;

        event EventHandler RemoveEnqueued;

        event EventHandler ReplaceEnqueued;

        event EventHandler TagAttached;

        event EventHandler TagDetached;

        event EventHandler ApplyChangesCompleted;

        event EventHandler ObtainerRemoved;

        /// <summary>
        /// The three-argument ChangeStates leaves out keepLast, which the four-argument overload
        /// and IMonBaseObtainer.ChangeStates take.
        /// </summary>
        void ChangeStates(MonRuntimeValueStatus status, Exception exception, MonUpdateStatusLevel level);

        void ChangeStates(
            MonRuntimeValueStatus status,
            Exception exception,
            MonUpdateStatusLevel level,
            bool keepLast);

        void Attach(MonRuntimeTag tag, uint updateRate, IMonDataAddressPrototype address);

        void Detach(MonRuntimeTag tag, uint updateRate, IMonDataAddressPrototype address);

        void Replace(
            MonRuntimeTag tag,
            uint currentUpdateRate,
            IMonDataAddressPrototype currentAddress,
            uint previousUpdateRate,
            IMonDataAddressPrototype previousAddress);

        /// <summary>
        /// PollNext returns nothing, while DemandPoll returns a runtime value status.
        /// </summary>
        void PollNext();

        MonRuntimeValueStatus DemandPoll();

        int Count { get; }

        int TagCount { get; }

        MonPollingStage PollingStage { get; }

        IEnumerable<IMonBaseObtainer> Obtainers { get; }
    }
}
