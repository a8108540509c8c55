/*
 * Turns IEC 60870 runtime requests into outgoing commands for a device, and tracks how many
 * interrogation and read requests are still awaiting completion. MonIec60870WriteService owns
 * seven command properties and publishes them through FillProperties. While the link is started,
 * SpecialActionAsync queues the properties that are due through ExecuteCommand and then calls
 * SendReadCommandAsync. Queued commands come back through ExecuteCommandCoreAsync, which hands
 * them to the abstract Send methods, while WriteTagsCoreAsync encodes tag writes as set-point or
 * parameter information objects. _canSendReadCommand is raised on successful general or counter
 * interrogation sends, lowered in CheckCompletedAsyncJobs when they or
 * MonReadCommandAwaitExecution items complete, and zeroed in RestoreCore. MonInterrogationInfo is
 * a standalone timing helper that combines reconnect, periodic and start triggers into one due
 * check.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Devices;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.Runtime.IEC60870.Blocks;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver;

namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    /// <summary>
    /// Combines three triggers into one due check: a reconnect flag, a periodic timer against
    /// _lastTimestamp, and the Start flag; Passed marks a run as done, and Reset also replaces the
    /// reconnect flag.
    /// </summary>
    public sealed class MonInterrogationInfo
    {
        #region ==================== Методы ====================
        public MonInterrogationInfo()
        {
            // Periodic timing is measured from this uptime stamp until the first Passed call.
            _lastTimestamp = MonDateTimeUtils.UptimeMilliseconds;
            Start          = new Briretec.Common.Utils.MonImmutableTrue();
        }

        #endregion

        #region ==================== Свойства ====================
        public Briretec.Common.Utils.MonImmutableTrue Start { get; private set; }

        /// <summary>
        /// Read in IsTimeTo only when initialization is ConnectReconnect; Passed turns this
        /// instance off and Reset swaps in a new instance.
        /// </summary>
        private Briretec.Common.Utils.MonImmutableFalse _runAfterReconnect = new Briretec.Common.Utils.MonImmutableFalse();

        #endregion

        #region ==================== Методы ====================
        /// <summary>
        /// Every trigger is evaluated, not just the first that fires, and the result is true if any
        /// one fires. For example, ConnectReconnect with the reconnect flag off, Periodically with
        /// the interval elapsed, and Start off gives true. Any init or schedule value other than
        /// Disabled and the one handled case throws ArgumentOutOfRangeException, even when an
        /// earlier trigger has already set res.
        /// </summary>
        public bool IsTimeTo(
            MonIEC60870Initialization init,
            MonIEC60870Schedule schedule,
            UInt32 interval)
        {
            bool res = false;

            if (init != MonIEC60870Initialization.Disabled)
            {
                switch (init)
                {
                case MonIEC60870Initialization.ConnectReconnect:
                    if (_runAfterReconnect.Value) res = true;
                    break;

                default: throw new ArgumentOutOfRangeException();
                }
            }

            if (schedule != MonIEC60870Schedule.Disabled)
            {
                switch (schedule)
                {
                case MonIEC60870Schedule.Periodically:
                    if (MonDateTimeUtils.IsTimeTo(_lastTimestamp, interval)) res = true;
                    break;

                default: throw new ArgumentOutOfRangeException();
                }
            }

            // Start is checked independently of init and schedule, so it can make the result true
            // even when both are Disabled.
            if (Start.Value) res = true;

            return res;
        }

        /// <summary>
        /// Called after a run: restarts the periodic interval from the current uptime, turns off
        /// the reconnect flag and gives Start a fresh instance, as the constructor does.
        /// </summary>
        public void Passed()
        {
            _lastTimestamp = MonDateTimeUtils.UptimeMilliseconds;
            _runAfterReconnect.TurnOff();
            Start = new Briretec.Common.Utils.MonImmutableTrue();
        }

        /// <summary>
        /// Passed runs first, so the timer restarts; the new reconnect flag then replaces the
        /// instance that Passed turned off.
        /// </summary>
        public void Reset()
        {
            Passed();
            _runAfterReconnect = new Briretec.Common.Utils.MonImmutableFalse();
        }
        #endregion

        #region ==================== Поля класса ====================
        /// <summary>
        /// Uptime in milliseconds of construction or of the last Passed call; IsTimeTo passes it
        /// with the interval to MonDateTimeUtils.IsTimeTo.
        /// </summary>
        private long _lastTimestamp;
        #endregion
    }

    /// <summary>
    /// Marks a pending C_RD read command for one IOA as a write block of kind Command, with
    /// one-element value, status and timestamp arrays. Its completion is what
    /// CheckCompletedAsyncJobs counts to release a read slot.
    /// </summary>
    public class MonReadCommandAwaitExecution : MonWriteBlock
    {
        public MonReadCommandAwaitExecution(int informationAddress)
            : base(
                MonArrayMiddleman<object>.AsUnderlying(1),
                MonArrayMiddleman<MonRuntimeValueStatus>.AsUnderlying(1),
                MonArrayMiddleman<DateTime>.AsUnderlying(1))
        {
            InformationAddress = informationAddress;
        }

        public int InformationAddress { get; }

        public override string GetHint()
        {
            // Example: IOA 1001 gives the hint "C_RD, IOA = 1001".
            return $"C_RD, IOA = {InformationAddress}";
        }

        /// <summary>
        /// Nothing is done on completion here; the read slot is released in CheckCompletedAsyncJobs
        /// instead.
        /// </summary>
        public override void InvokeCallback(IMonRuntimeDeviceBase owner)
        {
        }

        public override MonWriteBlockKind Kind => MonWriteBlockKind.Command;
    }

    public abstract partial class MonIec60870WriteService<TDriver, TDevice>
        : MonWriteService<TDriver, TDevice, MonUnit, IMonIOADataAddressPrototype>
            , IMonPropertyProducer
            , IMonSpecialActionProducer
        where TDriver : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870DevicePrototype
    {
        #region ==================== Методы ====================
        protected MonIec60870WriteService(
            [NotNull] IMonRuntimeDevice<TDevice> owner)
            : base(owner)
        {
            // Each of the seven command properties is bound to the owner and one system command
            // type, and starts at value 0; the same seven are reset in RestoreCore and published
            // in FillProperties.
            _runGeneralInterrogationProperty = new MonRuntimeInterrogationProperty(
                Owner,
                MonCS101SystemCommandType.GeneralInterrogation);
            _runGeneralInterrogationProperty.UpdateValue(0);
            _runCounterInterrogationProperty = new MonRuntimeInterrogationProperty(
                Owner,
                MonCS101SystemCommandType.CounterInterrogation);
            _runCounterInterrogationProperty.UpdateValue(0);
            _runTimeSyncProperty = new MonRuntimeInterrogationProperty(
                Owner,
                MonCS101SystemCommandType.TimeSynchronization);
            _runTimeSyncProperty.UpdateValue(0);
            _runTestProcedureProperty = new MonRuntimeInterrogationProperty(
                Owner,
                MonCS101SystemCommandType.TestProcedure);
            _runTestProcedureProperty.UpdateValue(0);
            _runFreezeCountersProperty = new MonRuntimeInterrogationProperty(
                Owner,
                MonCS101SystemCommandType.FreezeCounters);
            _runFreezeCountersProperty.UpdateValue(0);
            _runFreezeResetCountersProperty = new MonRuntimeInterrogationProperty(
                Owner,
                MonCS101SystemCommandType.FreezeAndResetCounters);
            _runFreezeResetCountersProperty.UpdateValue(0);
            _runResetCountersProperty = new MonRuntimeInterrogationProperty(
                Owner,
                MonCS101SystemCommandType.ResetCounters);
            _runResetCountersProperty.UpdateValue(0);
        }

        /// <summary>
        /// The base restore runs first. The read-command bookkeeping is then zeroed, so counts
        /// taken before the restore are not carried over, and each command property is reset.
        /// </summary>
        protected override void RestoreCore(MonRuntimeValueStatus causeOfRestore)
        {
            base.RestoreCore(causeOfRestore);

            _readCommandNextIndex        = 0;
            _canSendReadCommand          = 0;
            _lastReadCommandOverflowTime = 0;

            _runTimeSyncProperty.Reset();
            _runGeneralInterrogationProperty.Reset();
            _runCounterInterrogationProperty.Reset();
            _runTestProcedureProperty.Reset();
            _runFreezeCountersProperty.Reset();
            _runFreezeResetCountersProperty.Reset();
            _runResetCountersProperty.Reset();
        }

        /// <summary>
        /// Lets the base handle the finished items first, then lowers _canSendReadCommand by one
        /// for each item that holds a slot. Example: two general interrogations sent with true
        /// results raise the count to 2; if one of them and one read command complete in the same
        /// list, it falls to 0. Items whose origin is neither type leave the count unchanged.
        /// </summary>
        public override void CheckCompletedAsyncJobs(
            [NotNull] System.Collections.Generic.IList<MonAwaitExecutionItem> readyList)
        {
            base.CheckCompletedAsyncJobs(readyList);

            foreach (var item in readyList)
            {
                switch (item.Origin)
                {
                case MonReadCommandAwaitExecution _:
                    _canSendReadCommand--;
                    break;
                case IMonCommandWriteBlock wcb:
                    switch (wcb.Command)
                    {
                    // Only general and counter interrogations release a slot here, as only they
                    // take one when sent; other completed command blocks leave the pending count
                    // unchanged.
                    case MonRuntimeInterrogationProperty irp:
                        // The general interrogation is recognised by its ASDU type and the counter
                        // one by its command type; a match on either test lowers the count once.
                        if (irp.ASDUType() == TypeID.C_IC_NA_1 || irp.CommandType == MonCS101SystemCommandType.CounterInterrogation)
                            _canSendReadCommand--;
                        break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Only the first address and the first value of the block are encoded. The address kind
        /// picks either a control set-point or a parameter, and both are sent through
        /// SendControlCommandAsync with cause of transmission Activation and the awaiting item
        /// passed along.
        /// </summary>
        [NotNull]
        protected override async Task WriteTagsCoreAsync(
            [NotNull] TDriver driver,
            [NotNull] MonTagWriteBlock<MonUnit, IMonIOADataAddressPrototype> block,
            [NotNull] MonAwaitExecutionItem awaitingItem,
            CancellationToken cancellationToken)
        {
            // Writes are dropped without error unless the link is running (STARTDT);
            // the awaiting item is then left to the caller.
            if (!driver.StartDT)
                return;

            // Addresses of any other kind send nothing and return normally.
            switch (block.Addresses[0])
            {
            case IMonControlDataAddressPrototype control:
            {
                switch (control.ASDUType)
                {
                // Control ASDU types other than these two send nothing.
                case MonControlASDUType.C_SC:
                case MonControlASDUType.C_SE_FV:
                {
                    // The block's info handle supplies the COI byte that ends the object.
                    var infoHandle = GetInfoHandle(block);
                    // A single-point control is sent as a short floating-point set-point
                    // (C_SE_NC_1), as a C_SE_FV set-point is: the IOA in the link's IOA size, four
                    // float bytes from BitConverter in host byte order, then the COI byte. True
                    // becomes 1.0f and false 0.0f.
                    await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Activation,
                        new InformationObject(
                            GetIOABytes(driver, block.Addresses[0]).Concat(
                                BitConverter.GetBytes(
                                    Convert.ToSingle(block.Values[0]))).Concat(
                                new byte[] {infoHandle.ControlInfo.COI()}).ToArray(), TypeID.C_SE_NC_1), awaitingItem,
                        cancellationToken).ConfigureAwait(false);
                    break;
                }
                }
                break;
            }
            case IMonMonitorDataAddressPrototype _:
            {
                // Supplies the QPM byte that ends each parameter object below.
                var infoHandle = GetInfoHandle(block);

                // Parameters go out as P_ME_NC_1 with the same layout, but closed by the
                // QPM byte. The branch follows the runtime type of the requested value, and each
                // branch unboxes to that exact type before widening to float.
                switch (Type.GetTypeCode(block.Values[0].GetType()))
                {
                // A null value throws at GetType, and runtime types with no case here, such as
                // Decimal, String or DateTime, send nothing.
                case TypeCode.SByte:
                    await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Activation,
                        new InformationObject(
                            GetIOABytes(driver, block.Addresses[0]).Concat(
                                BitConverter.GetBytes((float) (sbyte) block.Values[0])).Concat(
                                new byte[] {infoHandle.ControlInfo.QPM()}).ToArray(), TypeID.P_ME_NC_1), awaitingItem,
                        cancellationToken).ConfigureAwait(false);
                    break;

                case TypeCode.Byte:
                    await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Activation,
                        new InformationObject(
                            GetIOABytes(driver, block.Addresses[0]).Concat(
                                BitConverter.GetBytes((float) (byte) block.Values[0])).Concat(
                                new byte[] {infoHandle.ControlInfo.QPM()}).ToArray(), TypeID.P_ME_NC_1), awaitingItem,
                        cancellationToken).ConfigureAwait(false);
                    break;

                case TypeCode.Int16:
                    await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Activation,
                        new InformationObject(
                            GetIOABytes(driver, block.Addresses[0]).Concat(
                                BitConverter.GetBytes((float) (Int16) block.Values[0])).Concat(
                                new byte[] {infoHandle.ControlInfo.QPM()}).ToArray(), TypeID.P_ME_NC_1), awaitingItem,
                        cancellationToken).ConfigureAwait(false);
                    break;

                case TypeCode.UInt16:
                    await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Activation,
                        new InformationObject(
                            GetIOABytes(driver, block.Addresses[0]).Concat(
                                BitConverter.GetBytes((float) (UInt16) block.Values[0])).Concat(
                                new byte[] {infoHandle.ControlInfo.QPM()}).ToArray(), TypeID.P_ME_NC_1), awaitingItem,
                        cancellationToken).ConfigureAwait(false);
                    break;

                // Example: the Int32 value 5 becomes 5.0f, whose BitConverter bytes on a
                // little-endian host are 00 00 A0 40, placed after the IOA bytes and before QPM.
                case TypeCode.Int32:
                    await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Activation,
                        new InformationObject(
                            GetIOABytes(driver, block.Addresses[0]).Concat(
                                BitConverter.GetBytes((float) (Int32) block.Values[0])).Concat(
                                new byte[] {infoHandle.ControlInfo.QPM()}).ToArray(), TypeID.P_ME_NC_1), awaitingItem,
                        cancellationToken).ConfigureAwait(false);
                    break;

                case TypeCode.UInt32:
                    await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Activation,
                        new InformationObject(
                            GetIOABytes(driver, block.Addresses[0]).Concat(
                                BitConverter.GetBytes((float) (UInt32) block.Values[0])).Concat(
                                new byte[] {infoHandle.ControlInfo.QPM()}).ToArray(), TypeID.P_ME_NC_1), awaitingItem,
                        cancellationToken).ConfigureAwait(false);
                    break;

                // Large integers lose precision in the float: 16777217 becomes 16777216.0f. The
                // same rounding applies to Int32 and UInt32 above 2^24, and Double values also
                // round to the nearest float.
                case TypeCode.Int64:
                    await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Activation,
                        new InformationObject(
                            GetIOABytes(driver, block.Addresses[0]).Concat(
                                BitConverter.GetBytes((float) (Int64) block.Values[0])).Concat(
                                new byte[] {infoHandle.ControlInfo.QPM()}).ToArray(), TypeID.P_ME_NC_1), awaitingItem,
                        cancellationToken).ConfigureAwait(false);
                    break;

                case TypeCode.UInt64:
                    await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Activation,
                        new InformationObject(
                            GetIOABytes(driver, block.Addresses[0]).Concat(
                                BitConverter.GetBytes((float) (UInt64) block.Values[0])).Concat(
                                new byte[] {infoHandle.ControlInfo.QPM()}).ToArray(), TypeID.P_ME_NC_1), awaitingItem,
                        cancellationToken).ConfigureAwait(false);
                    break;

                // A Single value is unboxed directly, with no widening.
                case TypeCode.Single:
                    await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Activation,
                        new InformationObject(
                            GetIOABytes(driver, block.Addresses[0]).Concat(
                                BitConverter.GetBytes((float) block.Values[0])).Concat(
                                new byte[] {infoHandle.ControlInfo.QPM()}).ToArray(), TypeID.P_ME_NC_1), awaitingItem,
                        cancellationToken).ConfigureAwait(false);
                    break;

                case TypeCode.Double:
                    await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Activation,
                        new InformationObject(
                            GetIOABytes(driver, block.Addresses[0]).Concat(
                                BitConverter.GetBytes((float) (Double) block.Values[0])).Concat(
                                new byte[] {infoHandle.ControlInfo.QPM()}).ToArray(), TypeID.P_ME_NC_1), awaitingItem,
                        cancellationToken).ConfigureAwait(false);
                    break;

                // Booleans go out as 1.0f or 0.0f, like the single-point control path above.
                case TypeCode.Boolean:
                    await SendControlCommandAsync(driver, CyclePrototype, CauseOfTransmission.Activation,
                        new InformationObject(
                            GetIOABytes(driver, block.Addresses[0]).Concat(
                                BitConverter.GetBytes((float) ((bool) block.Values[0] ? 1 : 0))).Concat(
                                new byte[] {infoHandle.ControlInfo.QPM()}).ToArray(), TypeID.P_ME_NC_1), awaitingItem,
                        cancellationToken).ConfigureAwait(false);
                    break;
                }
                break;
            }
            }
        }

        /// <summary>
        /// Dispatches a queued command by the interrogation property's command type. General and
        /// counter interrogations raise _canSendReadCommand only when the send method returns true,
        /// pairing with the decrement in CheckCompletedAsyncJobs. Time synchronisation and test
        /// procedure results are not used, and commands that are not interrogation properties match
        /// no case and send nothing.
        /// </summary>
        [NotNull]
        protected override async Task ExecuteCommandCoreAsync(
            [NotNull] TDriver driver,
            [NotNull] MonCommandWriteBlock block,
            [NotNull] MonAwaitExecutionItem awaitingItem,
            CancellationToken cancellationToken)
        {
            switch (block.Command)
            {
            case MonRuntimeInterrogationProperty { CommandType: MonCS101SystemCommandType.GeneralInterrogation }:
            {
                // The qualifier comes from the driver bundle's GeneralInterrogation value and is
                // passed after the awaiting item, matching the abstract signature; the counter
                // case passes its qualifier before it.
                if (await SendGeneralInterrogationCommandAsync(driver, CyclePrototype, awaitingItem,
                        driver.GeneralInterrogation, cancellationToken).ConfigureAwait(false))
                    _canSendReadCommand++;
                break;
            }
            case MonRuntimeInterrogationProperty { CommandType: MonCS101SystemCommandType.CounterInterrogation }:
            {
                if (await SendCounterInterrogationCommandAsync(driver, CyclePrototype, driver.CounterInterrogation,
                        awaitingItem, cancellationToken).ConfigureAwait(false))
                    _canSendReadCommand++;
                break;
            }
            case MonRuntimeInterrogationProperty { CommandType: MonCS101SystemCommandType.TimeSynchronization }:
            {
                // The time sent is the UTC clock at the moment the command runs, not when it was
                // queued.
                await SendTimeSyncCommandAsync(driver, CyclePrototype, DateTime.UtcNow, awaitingItem,
                        cancellationToken)
                    .ConfigureAwait(false);
                break;
            }
            case MonRuntimeInterrogationProperty { CommandType: MonCS101SystemCommandType.TestProcedure }:
            {
                await SendTestCommandAsync(driver, CyclePrototype, awaitingItem, cancellationToken)
                    .ConfigureAwait(false);
                break;
            }
            case MonRuntimeInterrogationProperty { CommandType: MonCS101SystemCommandType.FreezeCounters }:
            {
                break;
            }
            case MonRuntimeInterrogationProperty { CommandType: MonCS101SystemCommandType.FreezeAndResetCounters }:
            {
                break;
            }
            case MonRuntimeInterrogationProperty { CommandType: MonCS101SystemCommandType.ResetCounters }:
            {
                break;
            }
            }
        }

        /// <summary>
        /// Publishes the seven command properties in the same order they are constructed.
        /// </summary>
        public void FillProperties([NotNull] MonRuntimeObjectPropertyCollection collection)
        {
            collection.Add(_runGeneralInterrogationProperty);
            collection.Add(_runCounterInterrogationProperty);
            collection.Add(_runTimeSyncProperty);
            collection.Add(_runTestProcedureProperty);
            collection.Add(_runFreezeCountersProperty);
            collection.Add(_runFreezeResetCountersProperty);
            collection.Add(_runResetCountersProperty);
        }

        public void FixPropertyCollection([NotNull] MonRuntimeObjectPropertyCollection collection)
        {
        }

        /// <summary>
        /// Nothing happens, read commands included, unless the channel's current driver reports
        /// StartDT. Of the seven properties, only general interrogation, counter interrogation,
        /// time synchronisation and test procedure are checked here, in that order. Each one that
        /// is due under CyclePrototype is saved and then queued with ExecuteCommand and an empty
        /// callback, and SendReadCommandAsync runs after all four checks.
        /// </summary>
        [NotNull]
        public async Task SpecialActionAsync([NotNull] MonSpecialActionParameters @params)
        {
            if (Owner.Gcs.GetChannelService<TDriver>().CurrentDriver().StartDT)
            {
                //General Interrogation
                if (_runGeneralInterrogationProperty.ShouldBeRun(CyclePrototype))
                {
                    _runGeneralInterrogationProperty.Save();
                    ExecuteCommand(arg => { }, true, _runGeneralInterrogationProperty);
                }

                //Counter Interrogation
                if (_runCounterInterrogationProperty.ShouldBeRun(CyclePrototype))
                {
                    _runCounterInterrogationProperty.Save();
                    ExecuteCommand(arg => { }, true, _runCounterInterrogationProperty);
                }

                //Time Synchronization
                if (_runTimeSyncProperty.ShouldBeRun(CyclePrototype))
                {
                    _runTimeSyncProperty.Save();
                    ExecuteCommand(arg => { }, true, _runTimeSyncProperty);
                }

                //Test Procedure
                if (_runTestProcedureProperty.ShouldBeRun(CyclePrototype))
                {
                    _runTestProcedureProperty.Save();
                    ExecuteCommand(arg => { }, true, _runTestProcedureProperty);
                }

                await SendReadCommandAsync(@params).ConfigureAwait(false);
            }
        }
        #endregion

        #region ==================== Константы ====================
        private const int MESSAGE_PERIOD = 10000;
        #endregion

        #region ==================== Поля класса ====================
        /// <summary>
        /// Pending general or counter interrogations and read commands: raised in
        /// ExecuteCommandCoreAsync on a successful send, lowered in CheckCompletedAsyncJobs, and
        /// zeroed in RestoreCore.
        /// </summary>
        private int _canSendReadCommand;
        /// <summary>
        /// Reset to 0 in RestoreCore together with _lastReadCommandOverflowTime and the pending
        /// count.
        /// </summary>
        private int _readCommandNextIndex;
        private long _lastReadCommandOverflowTime;

        private readonly MonRuntimeInterrogationProperty _runGeneralInterrogationProperty;
        private readonly MonRuntimeInterrogationProperty _runCounterInterrogationProperty;
        private readonly MonRuntimeInterrogationProperty _runTimeSyncProperty;

        private readonly MonRuntimeInterrogationProperty _runTestProcedureProperty;
        private readonly MonRuntimeInterrogationProperty _runFreezeCountersProperty;
        private readonly MonRuntimeInterrogationProperty _runFreezeResetCountersProperty;
        private readonly MonRuntimeInterrogationProperty _runResetCountersProperty;
        #endregion

        #region ==================== Команды ====================
        /// <summary>
        /// Sends a clock synchronisation with the given time; ExecuteCommandCoreAsync passes
        /// DateTime.UtcNow and ignores the result.
        /// </summary>
        [NotNull]
        protected abstract Task<bool> SendTimeSyncCommandAsync(
            [NotNull] TDriver bundle,
            [NotNull] TDevice prototype,
            DateTime time,
            [NotNull] MonAwaitExecutionItem awaitingItem,
            CancellationToken cancellationToken);

        /// <summary>
        /// A true result is taken as a sent general interrogation and raises the pending count; qoi
        /// is the qualifier byte taken from the driver bundle.
        /// </summary>
        [NotNull]
        protected abstract Task<bool> SendGeneralInterrogationCommandAsync(
            [NotNull] TDriver bundle,
            [NotNull] TDevice prototype,
            [NotNull] MonAwaitExecutionItem awaitingItem,
            byte qoi, CancellationToken cancellationToken);

        /// <summary>
        /// Same contract as the general interrogation: a true result raises the pending count by
        /// one.
        /// </summary>
        [NotNull]
        protected abstract Task<bool> SendCounterInterrogationCommandAsync(
            [NotNull] TDriver bundle,
            [NotNull] TDevice prototype,
            MonQualifierOfCounterInterrogation qualifier,
            [NotNull] MonAwaitExecutionItem awaitingItem,
            CancellationToken cancellationToken);

        /// <summary>
        /// ExecuteCommandCoreAsync does not use the result.
        /// </summary>
        [NotNull]
        protected abstract Task<bool> SendTestCommandAsync(
            [NotNull] TDriver bundle,
            [NotNull] TDevice prototype,
            [NotNull] MonAwaitExecutionItem awaitingItem,
            CancellationToken cancellationToken);

        /// <summary>
        /// Receives a fully encoded information object (IOA bytes, float value, qualifier byte)
        /// with its type ID, always with cause Activation from WriteTagsCoreAsync, which does not
        /// use the result.
        /// </summary>
        [NotNull]
        protected abstract Task<bool> SendControlCommandAsync(
            [NotNull] TDriver bundle,
            [NotNull] TDevice device,
            CauseOfTransmission cot, InformationObject io,
            [NotNull] MonAwaitExecutionItem awaitingItem,
            CancellationToken cancellationToken);
        #endregion
    }
}
