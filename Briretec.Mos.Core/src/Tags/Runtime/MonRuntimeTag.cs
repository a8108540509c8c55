using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataSources.Runtime;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Tags.Runtime
{
    /// <summary>
    /// Runtime side of a tag. It attaches itself to the runtime device of its tag, takes the raw
    /// values the device reads through queued tasks, converts them to the tag's data type and
    /// publishes them through ValueChanged; writes go through the device's write service.
    /// </summary>
    public sealed class MonRuntimeTag : MonRuntimeLocalClientAccessObject<MonTag, MonTagPrototype, MonRuntimeInfo>,
        IMonSomeTag, IMonTaskProducer, IMonRuntimeReadyBusyObject, IMonHistoryItemInfoProvider, IMonHistoryItemInfo
    {
        /// <summary>
        /// Guards the ready/busy state of every tag while the obtain services move tags between
        /// obtainers.
        /// </summary>
        public static readonly object Lock = new object();

        private readonly object _stateLock = new object();
        private readonly ConcurrentDictionary<Type, MonQueuedTaskInfo> _queuedTaskInfos = new ConcurrentDictionary<Type, MonQueuedTaskInfo>();
        private MonFinalValueState _state;

        private MonObjectStamp _deviceStamp;
        private IMonRuntimeDeviceBase _attachedDevice;
        private IMonDataAddressPrototype _attachedAddress;
        private uint _attachedUpdateRate;

        internal MonRuntimeTag([NotNull] MonTag creator) : base(creator)
        {
            _state = new MonFinalValueState(null, null, MonMosUtils.InitialStatus, DateTime.UtcNow, null);
        }

        public event EventHandler<MonDataSourceValuesChanged> ValueChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        #region State of the design object

        private MonTagPrototype Current
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out var prototype);
                return prototype;
            }
        }

        /// <summary>
        /// The tag's own data type; without one, the type the converter gives for the address's
        /// type, or the address's type itself when there is no converter.
        /// </summary>
        public override MonDataType DataType => Current?.DataType ??
            (OriginType != null ? GetCurrentValueConverter()?.GetDataType(OriginType) ?? OriginType : MonDataType.Double);

        /// <summary>
        /// The data type of the values the device reads: the type of the tag's address.
        /// </summary>
        public MonDataType OriginType => Current?.DataAddressPrototype?.DataType;

        public uint UpdateRate => Current?.UpdateRate ?? 0;

        public MonTagAccessRights AccessRights => Current?.AccessRights ?? MonTagAccessRights.None;

        public MonReadyBusyState State { get; set; }

        public override MonClientAccessCategory Category => MonClientAccessCategory.Tags;

        [CanBeNull]
        public IMonDataAddressPrototype GetCurrentAddress()
        {
            return Current?.DataAddressPrototype;
        }

        /// <summary>
        /// The runtime converter of the tag, a child of this runtime object; null without one.
        /// </summary>
        [CanBeNull]
        public IMonRuntimeValueConverter GetCurrentValueConverter()
        {
            return ChildNodes<IMonRuntimeValueConverter>().FirstOrDefault();
        }

        #endregion

        #region History

        public IMonHistoryItemInfo Info => this;

        bool IMonHistoryItemInfo.ShouldUseConverter => true;

        public bool CanReadHistory =>
            Historian?.HistorianCapabilities.CanReadHistory == true && HistoryAccess.HasFlag(MonHistoryAccessRights.Read);

        IMonHistoryAddressPrototype IMonHistoryItemInfo.HistoryAddress => GetCurrentAddress() as IMonHistoryAddressPrototype;

        public IMonRuntimeHistorian Historian => _attachedDevice;

        public MonHistoryAccessRights HistoryAccess => Current?.HistoryAccessRights ?? MonHistoryAccessRights.None;

        MonDataType IMonHistoryItemInfo.TargetType => DataType;

        IMonRuntimeValueConverter IMonHistoryItemInfo.ValueConverter => GetCurrentValueConverter();

        #endregion

        #region Life cycle

        protected override void UpdateSnapshotCore(MonTag creator, MonTagPrototype prevPrototype, MonTagPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
            // The device is kept by stamp, so its runtime object is looked up when the tag acts.
            _deviceStamp = creator.Device?.Stamp;

            if (prevPrototype == null || !Equals(prevPrototype.DataType, curPrototype.DataType))
            {
                RaisePropertyChanged(nameof(DataType));
            }

            if (prevPrototype == null || prevPrototype.HistoryAccessRights != curPrototype.HistoryAccessRights)
            {
                RaisePropertyChanged(nameof(CanReadHistory));
            }
        }

        protected override void FinalActionCore()
        {
            base.FinalActionCore();
            if (IsRunning)
            {
                Bind();
            }
        }

        protected override void RunCore(bool isStarting)
        {
            Bind();
        }

        protected override void DeadCore(bool isStopping)
        {
            Unbind();
        }

        /// <summary>
        /// Brings the attachment to the device in line with the current device, address and update
        /// rate: nothing happens when none of them changed.
        /// </summary>
        private void Bind()
        {
            IMonRuntimeDeviceBase device = null;
            if (_deviceStamp != null)
            {
                RuntimeContext.TryGetObject(_deviceStamp, out device);
            }

            var address = device != null ? GetCurrentAddress() : null;
            var updateRate = UpdateRate;

            if (ReferenceEquals(device, _attachedDevice) && Equals(address, _attachedAddress) && updateRate == _attachedUpdateRate)
            {
                return;
            }

            if (_attachedDevice != null && ReferenceEquals(device, _attachedDevice) && address != null)
            {
                _attachedDevice.ReplaceTag(this, updateRate, address, _attachedUpdateRate, _attachedAddress);
            }
            else
            {
                Unbind();
                if (device != null && address != null)
                {
                    device.AttachTag(this, updateRate, address);
                }
                else
                {
                    SetState(new MonFinalValueState(null, DataType.GetDefaultValue(), MonValueStatus.Bad, DateTime.UtcNow,
                        new NotSupportedException(device == null
                            ? Resources.Error_MonRuntimeTag_WriteValue_DeviceIsNotSpecified
                            : Resources.Error_MonRuntimeTag_WriteValue_DataAddressIsNotSpecified)), true);
                }
            }

            _attachedDevice = address != null ? device : null;
            _attachedAddress = _attachedDevice != null ? address : null;
            _attachedUpdateRate = updateRate;
            RaisePropertyChanged(nameof(CanReadHistory));
        }

        private void Unbind()
        {
            if (_attachedDevice != null)
            {
                _attachedDevice.DetachTag(this, _attachedUpdateRate, _attachedAddress);
                _attachedDevice = null;
                _attachedAddress = null;
            }
        }

        #endregion

        #region Values

        public void GetValueState(out MonFinalValueState state)
        {
            lock (_stateLock)
            {
                state = _state;
            }
        }

        /// <summary>
        /// Queues the values the device read for this tag. The task runs after waitBeforeRun; when
        /// the queue of this tag is full the values are dropped and waitBeforeRun is returned.
        /// </summary>
        public MonTagValueChangedQueuedTask UpdateState(IMonRuntimeDeviceBase device, MonTagValueChangedArgs args,
            MonTagValueChangedQueuedTask waitBeforeRun)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            if (args == null) throw new ArgumentNullException(nameof(args));

            var dispatcher = RuntimeContext?.TaskDispatcher;
            if (dispatcher == null || !dispatcher.IsStarted)
            {
                OnDeviceValuesChanged(device, args);
                return waitBeforeRun;
            }

            var task = new MonTagValueChangedQueuedTask(this, device, args,
                new EventHandler<MonTagValueChangedArgs>[] { OnDeviceValuesChanged }, null);
            var result = dispatcher.EnqueueCheap<MonTagValueChangedQueuedTask, MonEventTaskIteration<MonTagValueChangedArgs>>(
                task, waitBeforeRun, dispatcher.CheapQueueSize);

            return result.TargetTask as MonTagValueChangedQueuedTask;
        }

        private void OnDeviceValuesChanged(object sender, MonTagValueChangedArgs args)
        {
            if (IsDead) return;

            IEnumerable<MonRawValueState> values = args.Values;
            if (args.SourceOrder == MonSourceValuesOrder.Descending)
            {
                values = values.Reverse();
            }

            var converter = GetCurrentValueConverter();
            var dataType = DataType;
            var strict = Strict;
            var changed = new List<MonFinalValueState>();

            foreach (var raw in values)
            {
                var state = ToTagState(raw, converter, dataType, strict);
                if (SetState(state, false))
                {
                    changed.Add(state);
                }
            }

            if (changed.Count > 0)
            {
                ValueChanged?.Invoke(this, new MonDataSourceValuesChanged(changed));
            }
        }

        /// <summary>
        /// Converts a raw device value into the tag's state: first through the converter, then to
        /// the tag's data type. A raw state asking to keep the value keeps the last one.
        /// </summary>
        private MonFinalValueState ToTagState(MonRawValueState raw, IMonRuntimeValueConverter converter, MonDataType dataType, bool strict)
        {
            if (raw.KeepActualValue)
            {
                GetValueState(out var last);
                return new MonFinalValueState(last.SourceValue, last.ActualValue, raw.Status, raw.UtcTime, raw.Error);
            }

            var final = raw.ToFinalState(converter);
            try
            {
                var actual = dataType.ConvertValueFrom(final.ActualValue, strict);
                return new MonFinalValueState(final.SourceValue, actual, final.Status, final.UtcTime, final.Error);
            }
            catch (OverflowException ex)
            {
                return new MonFinalValueState(final.SourceValue, dataType.GetDefaultValue(), MonValueStatus.BadNumericOverflow, final.UtcTime, ex);
            }
            catch (Exception ex)
            {
                return new MonFinalValueState(final.SourceValue, dataType.GetDefaultValue(), MonValueStatus.BadTypeMismatch, final.UtcTime, ex);
            }
        }

        /// <summary>
        /// Stores a new state; true when it counts as a change under the tag's change trigger.
        /// With raise set, ValueChanged is raised for a change here.
        /// </summary>
        private bool SetState(MonFinalValueState state, bool raise)
        {
            bool changed;
            lock (_stateLock)
            {
                var last = _state;
                changed = !Equals(last.Status, state.Status) || !MonMosUtils.IsEqualValues(last.ActualValue, state.ActualValue) ||
                          Current?.ChangeTrigger == MonChangeTrigger.StatusValueTimestamp && last.UtcTime != state.UtcTime;
                _state = state;
            }

            if (changed && raise)
            {
                ValueChanged?.Invoke(this, new MonDataSourceValuesChanged(new[] { state }));
            }

            return changed;
        }

        /// <summary>
        /// Called by the write service for each written value: a good write becomes the tag's
        /// state at once; a failed one leaves the state as it is and only reports the status.
        /// The change is raised through the dispatcher, as a polled one is: this runs on the
        /// device's loop, which a handler that writes to the device would wait for.
        /// </summary>
        public MonFinalValueState SetValueAndRaiseWhenGood(object writtenValue, object inputValue, DataSources.MonRuntimeValueStatus status, DateTime utcTime)
        {
            if (status.IsGood())
            {
                var state = new MonFinalValueState(writtenValue, DataType.ConvertValueFrom(inputValue, Strict), status, utcTime, null);
                var dispatcher = RuntimeContext?.TaskDispatcher;
                var device = _attachedDevice;
                var address = _attachedAddress;
                var queued = dispatcher != null && dispatcher.IsStarted && device != null && address != null;
                if (SetState(state, !queued) && queued)
                {
                    var args = new MonTagValueChangedArgs(address, address.GetHashCode(), new MonRawValueState[0], MonSourceValuesOrder.Ascending);
                    dispatcher.EnqueueCheap<MonTagValueChangedQueuedTask, MonEventTaskIteration<MonTagValueChangedArgs>>(new MonTagValueChangedQueuedTask(this, device, args,
                        new EventHandler<MonTagValueChangedArgs>[] { (s, e) => ValueChanged?.Invoke(this, new MonDataSourceValuesChanged(new[] { state })) }, null), null, dispatcher.CheapQueueSize);
                }
                return state;
            }

            GetValueState(out var current);
            return MonFinalValueState.From(current, status, status, utcTime, null);
        }

        /// <summary>
        /// Writes the value to the device of the tag and waits for the result.
        /// </summary>
        public MonFinalValueState WriteValue(object value)
        {
            GetValueState(out var current);

            var device = _attachedDevice;
            if (device == null)
            {
                var error = new NotSupportedException(_deviceStamp == null
                    ? Resources.Error_MonRuntimeTag_WriteValue_DeviceIsNotSpecified
                    : Resources.Error_MonRuntimeTag_WriteValue_DataAddressIsNotSpecified);
                return MonFinalValueState.From(current, MonValueStatus.Bad, MonValueStatus.Bad, DateTime.UtcNow, error);
            }

            if (!AccessRights.HasFlag(MonTagAccessRights.Write))
            {
                return MonFinalValueState.From(current, MonValueStatus.BadNotWritable, MonValueStatus.BadNotWritable);
            }

            return device.WriteSingleTag(this, value);
        }

        /// <summary>
        /// Same as WriteValue; error receives the failure of the write, null when it succeeded.
        /// </summary>
        public MonFinalValueState SyncWriteValue(object value, out Exception error)
        {
            var state = WriteValue(value);
            error = state.Error;
            return state;
        }

        #endregion

        #region IMonTaskProducer

        public MonQueuedTaskInfo GetQueuedTaskInfo<T>() where T : IMonQueuedTaskBase
        {
            return GetQueuedTaskInfo(typeof(T));
        }

        public MonQueuedTaskInfo GetQueuedTaskInfo(Type taskType)
        {
            return _queuedTaskInfos.GetOrAdd(taskType, _ => new MonQueuedTaskInfo());
        }

        #endregion

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
