using System;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;

namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    /// <summary>
    /// Runtime interrogation property.
    /// </summary>
    public sealed class MonRuntimeInterrogationProperty : MonRuntimeCommandProperty
    {
        /// <summary>
        /// Sets GI as property name.
        /// </summary>
        private const string RUN_GENERAL_INTERROGATION = "RunGeneralInterrogation";

        /// <summary>
        /// Sets CI as property name.
        /// </summary>
        private const string RUN_COUNTER_INTERROGATION = "RunCounterInterrogation";

        /// <summary>
        /// Sets TS as property name.
        /// </summary>
        private const string RUN_TIME_SYNC = "RunTimeSync";

        /// <summary>
        /// Sets TP as property name.
        /// </summary>
        private const string RUN_TEST_PROCEDURE = "RunTestProcedure";

        /// <summary>
        /// Sets FC as property name.
        /// </summary>
        private const string RUN_FREEZE_COUNTERS = "RunFreezeCounters";

        /// <summary>
        /// Sets FRC as property name.
        /// </summary>
        private const string RUN_FREEZE_RESET_COUNTERS = "RunFreezeResetCounters";

        /// <summary>
        /// Sets RC as property name.
        /// </summary>
        private const string RUN_RESET_COUNTERS = "RunResetCounters";

        /// <summary>
        /// Gets the QOI.
        /// </summary>
        /// <value>
        /// The QOI.
        /// </value>
        public byte QOI { get; private set; } = QualifierOfInterrogation.STATION;

        /// <summary>
        /// Gets or sets the starting time.
        /// </summary>
        /// <value>The starting time.</value>
        public long StartingTime { get; set; } = MonDateTimeUtils.UptimeMilliseconds;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonRuntimeInterrogationProperty"/> class.
        /// </summary>
        /// <param name="owner">The property owner.</param>
        /// <param name="commandType">The command type.</param>
        public MonRuntimeInterrogationProperty(IMonRuntimeDeviceBase owner, MonCS101SystemCommandType commandType)
            : base(owner)
        {
            CommandType = commandType;
        }

        /// <summary>
        /// CS system properties could not require a global access
        /// </summary>
        public override bool CheckGlobalAccess => false;

        /// <summary>
        /// Sets the value core.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override MonRuntimeValueStatus SetValueCore(object value)
        {
            // Owner is cast without a check, so this property must only be created for an owner
            // that implements IMonRuntimeDeviceBase.
            var device = (IMonRuntimeDeviceBase) Owner;

            // Filled in by the completion callback below. If the write service returns no signal
            // and never calls back, it stays null and the return line throws.
            MonRuntimeValueStatus closureStatus = null;

            // QOI is only refreshed for general interrogation. Other command types keep whatever
            // QOI was last set, which defaults to the station qualifier.
            if (CommandType == MonCS101SystemCommandType.GeneralInterrogation)
            {
                // Numeric input from GROUP_1 to GROUP_16 selects that group. Anything else,
                // including non-numeric input, out-of-range numbers and failed conversions, falls
                // back to a station interrogation.
                if (value.IsNumeric())
                {
                    try
                    {
                        // Convert.ToInt32 rounds fractional values and throws on overflow. For
                        // example, a value of 1e12 ends up in the catch below and becomes STATION.
                        var qoi = Convert.ToInt32(value);
                        if (qoi >= QualifierOfInterrogation.GROUP_1 && qoi <= QualifierOfInterrogation.GROUP_16)
                        {
                            QOI = (byte) qoi;
                        }
                        else
                        {
                            QOI = QualifierOfInterrogation.STATION;
                        }
                    }
                    catch
                    {
                        QOI = QualifierOfInterrogation.STATION;
                    }
                }
                else
                {
                    QOI = QualifierOfInterrogation.STATION;
                }
            }

            // Local callback that captures closureStatus. Only the first result is used, because
            // this command writes a single value.
            void CommandRuntimeWriteJobCompleted(MonCommandWriteJobCompletedArgs e)
            {
                closureStatus = e.Results[0];
            }
            // Blocks the caller until the write job completes, so SetValueCore is synchronous. A
            // null signal skips the wait entirely.
            using (var signal = device.GetWriteService<IMonDataAddressPrototype>().ExecuteCommand(CommandRuntimeWriteJobCompleted, value, this))
            {
                signal?.WaitForCompletion();
            }
            return closureStatus.Meaning;
        }

        /// <summary>
        /// Gets run command name.
        /// </summary>
        /// <value>The name.</value>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public override string Name
        {
            get
            {
                // These names are the property keys exposed to clients. Changing a string changes
                // the public name of the command, and any command type missing here throws.
                switch (CommandType)
                {
                    case MonCS101SystemCommandType.GeneralInterrogation:
                        return RUN_GENERAL_INTERROGATION;
                    case MonCS101SystemCommandType.CounterInterrogation:
                        return RUN_COUNTER_INTERROGATION;
                    case MonCS101SystemCommandType.FreezeCounters:
                        return RUN_FREEZE_COUNTERS;
                    case MonCS101SystemCommandType.FreezeAndResetCounters:
                        return RUN_FREEZE_RESET_COUNTERS;
                    case MonCS101SystemCommandType.ResetCounters:
                        return RUN_RESET_COUNTERS;
                    case MonCS101SystemCommandType.TestProcedure:
                        return RUN_TEST_PROCEDURE;
                    case MonCS101SystemCommandType.TimeSynchronization:
                        return RUN_TIME_SYNC;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// CS system properties could not be read only
        /// </summary>
        public override bool IsReadOnly => false;

        /// <summary>
        /// Gets the type of the property value
        /// </summary>
        /// <value>The type of the object.</value>
        public override Type ObjectType => typeof(int);

        /// <summary>
        /// CS system properties does not require to call a commit method
        /// </summary>
        public override bool CommitIsRequired => false;

        /// <summary>
        /// Gets the display property name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public override string DisplayName
        {
            get
            {
                // Must list the same command types as Name and ASDUType. A new enum member has to
                // be added to all three, or the getter throws.
                switch (CommandType)
                {
                    case MonCS101SystemCommandType.GeneralInterrogation:
                        return "General Interrogation";
                    case MonCS101SystemCommandType.CounterInterrogation:
                        return "Counter Interrogation";
                    case MonCS101SystemCommandType.FreezeCounters:
                        return "Freeze Counters";
                    case MonCS101SystemCommandType.FreezeAndResetCounters:
                        return "Freeze and Reset Counters";
                    case MonCS101SystemCommandType.ResetCounters:
                        return "Reset Counters";
                    case MonCS101SystemCommandType.TestProcedure:
                        return "Test Procedure";
                    case MonCS101SystemCommandType.TimeSynchronization:
                        return "Time Synchronization";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Checks whether command is executed exclusively.
        /// </summary>
        /// <value>
        ///   <c>true</c> if command is executed exclusively; <c>false</c> otherwise.
        /// </value>
        public override bool Exclusive => true;

        /// <summary>
        /// ASDU type ID.
        /// </summary>
        /// <returns>The type ID.</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public TypeID ASDUType()
        {
            // All four counter commands share one ASDU type. QCC then tells them apart, so QCC
            // must stay in step with this mapping.
            switch (CommandType)
            {
                case MonCS101SystemCommandType.GeneralInterrogation:
                    return TypeID.C_IC_NA_1;
                case MonCS101SystemCommandType.CounterInterrogation:
                case MonCS101SystemCommandType.FreezeCounters:
                case MonCS101SystemCommandType.FreezeAndResetCounters:
                case MonCS101SystemCommandType.ResetCounters:
                    return TypeID.C_CI_NA_1;
                case MonCS101SystemCommandType.TestProcedure:
                    return TypeID.C_TS_NA_1;
                case MonCS101SystemCommandType.TimeSynchronization:
                    return TypeID.C_CS_NA_1;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Due once after each connect when the device asks for it on connect, and then every
        /// interval (seconds) of the device's schedule for this command.
        /// </summary>
        public bool ShouldBeRun(IMonIEC60870DevicePrototype device)
        {
            MonIEC60870Initialization initialization;
            MonIEC60870Schedule schedule;
            int interval;
            switch (CommandType)
            {
                case MonCS101SystemCommandType.GeneralInterrogation:
                    (initialization, schedule, interval) = (device.GIInitialization, device.GIMode, device.GIInterval);
                    break;
                case MonCS101SystemCommandType.CounterInterrogation:
                    (initialization, schedule, interval) = (device.CIInitialization, device.CIMode, device.CIInterval);
                    break;
                case MonCS101SystemCommandType.TimeSynchronization:
                    (initialization, schedule, interval) = (device.TimeSyncInitialization, device.TimeSyncMode, device.TimeSyncInterval);
                    break;
                case MonCS101SystemCommandType.TestProcedure:
                    (initialization, schedule, interval) = (MonIEC60870Initialization.Disabled, device.TestMode, device.TestInterval);
                    break;
                default:
                    return false;
            }

            if (!IsInitialized && initialization == MonIEC60870Initialization.ConnectReconnect)
                return true;

            return schedule == MonIEC60870Schedule.Periodically && MonDateTimeUtils.IsTimeTo(StartingTime, (uint) interval * 1000);
        }

        /// <summary>
        /// Executed when [save].
        /// </summary>
        public void Save()
        {
            // Marks the property as set and restarts the time reference. StartingTime is reset on
            // both Save and Reset, so it always measures time since the last state change.
            IsInitialized = true;
            StartingTime = MonDateTimeUtils.UptimeMilliseconds;
        }

        /// <summary>
        /// Executed when [reset].
        /// </summary>
        public void Reset()
        {
            IsInitialized = false;
            StartingTime = MonDateTimeUtils.UptimeMilliseconds;
        }

        /// <summary>
        /// Converts to core method
        /// </summary>
        /// <param name="originValue">The origin value.</param>
        /// <returns></returns>
        protected override object ConvertTo(object originValue)
        {
            return originValue;
        }

        /// <summary>
        /// Converts back method
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        protected override object ConvertBack(object value)
        {
            return value;
        }

        /// <summary>
        /// Gets the command type.
        /// </summary>
        /// <value>
        /// The command type.
        /// </value>
        public MonCS101SystemCommandType CommandType { get; }

        /// <summary>
        /// Gets the type of the qualifier of counter interrogation.
        /// </summary>
        /// <value>
        /// The type of the qualifier of counter interrogation.
        /// </value>
        /// <exception cref="ArgumentOutOfRangeException">
        /// </exception>
        public MonQualifierOfCounterInterrogation QCC
        {
            get
            {
                // Only valid for the four counter command types. Reading QCC for general
                // interrogation, test or time sync throws.
                switch (CommandType)
                {
                    case MonCS101SystemCommandType.CounterInterrogation:
                        return MonQualifierOfCounterInterrogation.GeneralGroup;
                    case MonCS101SystemCommandType.FreezeCounters:
                        return MonQualifierOfCounterInterrogation.GeneralGroupWithFreeze;
                    case MonCS101SystemCommandType.FreezeAndResetCounters:
                        return MonQualifierOfCounterInterrogation.GeneralGroupWithFreezeAndReset;
                    case MonCS101SystemCommandType.ResetCounters:
                        return MonQualifierOfCounterInterrogation.GeneralGroupWithReset;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is initialized.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is information object have been set by device]; otherwise, <c>false</c>.
        /// </value>
        public bool IsInitialized { get; set; }
    }
}
