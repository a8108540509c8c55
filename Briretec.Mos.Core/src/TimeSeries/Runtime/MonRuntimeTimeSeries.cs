using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataSources.Runtime;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.TimeSeries.Runtime
{
    /// <summary>
    /// Runtime side of a time series. It listens to the runtime object of its data source, turns
    /// the values into double samples under the deadband and sampling settings, and hands each
    /// sample to the controllers of its store through NewSample. It registers itself with the
    /// runtime store provider of its store under its store address.
    /// </summary>
    /// <remarks>
    /// Sampling modes: None stores every value the source publishes; Discrete samples the source
    /// every SamplingDeltaFactor update periods and stores a sample when value or status changed;
    /// Analog samples the source every SamplingDeltaFactor update periods and stores every sample.
    /// With RepeatLastSample the last sample is stored again, with the current time, once no sample
    /// was stored for RepeatLastSampleFactor update periods.
    /// </remarks>
    public sealed class MonRuntimeTimeSeries : MonRuntimeLocalClientAccessObject<MonTimeSeries, MonTimeSeriesPrototype, MonRuntimeInfo>,
        IMonRuntimeValueContainer, INotifyPropertyChanged, IMonHistoryItemInfoProvider, IMonHistoryItemInfo,
        IMonTimeSchedulerListener
    {
        /// <summary>
        /// Update period used for a data source that has none of its own (an expression).
        /// </summary>
        private const uint DEFAULT_UPDATE_RATE = 1000;

        private readonly object _sampleLock = new object();
        private readonly MonRuntimeStoreProviderProperty _storeProviderProperty;
        private readonly MonRuntimeStoreAddressProperty _storeAddressProperty;

        private MonObjectStamp _dataSourceStamp;
        private MonObjectStamp _storeStamp;
        private IMonRuntimeValueContainer _dataSource;
        private IMonRuntimeStoreProvider _store;
        private IMonStoreAddressPrototype _storeAddress;
        private uint _timerInterval;

        private MonFinalValueState _state;
        private MonSingleValueDataPoint _lastSample;
        private long _lastSampleUptime;

        internal MonRuntimeTimeSeries([NotNull] MonTimeSeries creator) : base(creator)
        {
            _storeProviderProperty = new MonRuntimeStoreProviderProperty(this);
            _storeAddressProperty = new MonRuntimeStoreAddressProperty(this);
            _state = new MonFinalValueState(null, double.NaN, MonMosUtils.InitialStatus, DateTime.UtcNow, null);
        }

        public event EventHandler<MonDataSourceValuesChanged> ValueChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised for every sample the series stores; the controllers of its store buffer them.
        /// </summary>
        public event EventHandler<MonSingleValueDataPoint> NewSample;

        private MonTimeSeriesPrototype Current
        {
            get
            {
                GetKnownState(MonRuntimeStateType.Current, out var prototype);
                return prototype;
            }
        }

        public MonTextId Id => (MonTextId)GetId(MonRuntimeStateType.Current);

        /// <summary>
        /// Samples are always doubles.
        /// </summary>
        public override MonDataType DataType => MonDataType.Double;

        public MonTagAccessRights AccessRights => MonTagAccessRights.Read;

        public override MonClientAccessCategory Category => MonClientAccessCategory.TimeSeries;

        /// <summary>
        /// The path under which stores register the series (Briretec.Mos.Stores.Runtime reads history by it).
        /// </summary>
        public string Path => MonPathUtils.GetTimeSeriesObviousPath((MonTimeSeries)GetCreator());

        /// <summary>
        /// The comment of the series in its current state.
        /// </summary>
        public string Comment => Current?.Comment;

        public void GetValueState(out MonFinalValueState state)
        {
            lock (_sampleLock)
            {
                state = _state;
            }
        }

        #region History

        public IMonHistoryItemInfo Info => this;

        /// <summary>
        /// The store keeps converted samples, so history is never converted again.
        /// </summary>
        public bool ShouldUseConverter => false;

        public bool CanReadHistory =>
            _store != null && _store.HistorianCapabilities.CanReadHistory && HistoryAccess.HasFlag(MonHistoryAccessRights.Read);

        IMonHistoryAddressPrototype IMonHistoryItemInfo.HistoryAddress => _storeAddress;

        public IMonRuntimeHistorian Historian => _store;

        public MonHistoryAccessRights HistoryAccess => Current?.HistoryAccessRights ?? MonHistoryAccessRights.None;

        public MonDataType OriginType => MonDataType.Double;

        public MonDataType TargetType => MonDataType.Double;

        IMonRuntimeValueConverter IMonHistoryItemInfo.ValueConverter => null;

        #endregion

        #region Life cycle

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);
            properties.Add(_storeProviderProperty);
            properties.Add(_storeAddressProperty);
        }

        protected override void UpdateSnapshotCore(MonTimeSeries creator, MonTimeSeriesPrototype prevPrototype, MonTimeSeriesPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            // Store and source are kept by stamp; their runtime objects are looked up when the
            // series acts.
            _storeStamp = creator.StoreProvider?.Stamp;
            _dataSourceStamp = creator.DataSource?.Stamp;

            _storeProviderProperty.UpdateValue(creator.StoreProvider == null ? null : MonPathUtils.GetObjectWeakPath(creator.StoreProvider));
            _storeAddressProperty.UpdateValue(curPrototype.ChildPrototypes?.OfType<IMonStoreAddressPrototype>().FirstOrDefault());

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
            RuntimeContext.TaskDispatcher?.RemoveListener(this);
            _timerInterval = 0;

            if (_dataSource != null)
            {
                _dataSource.ValueChanged -= DataSourceValueChanged;
                _dataSource = null;
            }

            if (_store != null && _storeAddress != null)
            {
                _store.RemoveController(this, _storeAddress);
            }

            _store = null;
            _storeAddress = null;
        }

        /// <summary>
        /// Brings data source, store registration and sampling timer in line with the current
        /// settings.
        /// </summary>
        private void Bind()
        {
            var prototype = Current;

            // data source
            IMonRuntimeValueContainer dataSource = null;
            if (_dataSourceStamp != null)
            {
                RuntimeContext.TryGetObject(_dataSourceStamp, out dataSource);
            }

            if (!ReferenceEquals(dataSource, _dataSource))
            {
                if (_dataSource != null)
                {
                    _dataSource.ValueChanged -= DataSourceValueChanged;
                }

                _dataSource = dataSource;
                if (_dataSource != null)
                {
                    _dataSource.ValueChanged += DataSourceValueChanged;
                }
            }

            // store
            IMonRuntimeStoreProvider store = null;
            if (_storeStamp != null)
            {
                RuntimeContext.TryGetObject(_storeStamp, out store);
            }

            var address = store != null ? prototype.ChildPrototypes?.OfType<IMonStoreAddressPrototype>().FirstOrDefault() : null;
            if (address == null)
            {
                store = null;
            }

            if (!ReferenceEquals(store, _store) || !Equals(address, _storeAddress))
            {
                if (store != null && ReferenceEquals(store, _store))
                {
                    store.ReplaceController(this, address, _storeAddress);
                }
                else
                {
                    if (_store != null)
                    {
                        _store.RemoveController(this, _storeAddress);
                    }

                    store?.AddController(this, address);
                }

                _store = store;
                _storeAddress = address;
                RaisePropertyChanged(nameof(CanReadHistory));
            }

            // sampling timer
            var interval = GetTimerInterval(prototype);
            if (interval != _timerInterval)
            {
                RuntimeContext.TaskDispatcher.RemoveListener(this);
                _timerInterval = interval;
                if (interval != 0)
                {
                    RuntimeContext.TaskDispatcher.AddListener(interval, this);
                }
            }
        }

        private uint GetSourceUpdateRate()
        {
            var updateRate = (_dataSource as IMonRuntimeDataSource)?.UpdateRate ?? 0;
            return updateRate == 0 ? DEFAULT_UPDATE_RATE : updateRate;
        }

        /// <summary>
        /// The timer serves periodic sampling and the repetition of the last sample; 0 means no
        /// timer is needed.
        /// </summary>
        private uint GetTimerInterval(MonTimeSeriesPrototype prototype)
        {
            if (_dataSource == null || _store == null)
            {
                return 0;
            }

            var updateRate = GetSourceUpdateRate();
            if (prototype.SamplingMode != MonTimeSeriesSamplingMode.None)
            {
                return Math.Max((uint)(updateRate * prototype.SamplingDeltaFactor), MonTaskDispatcher.MIN_TIMER_INTERVAL);
            }

            if (prototype.RepeatLastSample)
            {
                return Math.Max(updateRate, MonTaskDispatcher.MIN_TIMER_INTERVAL);
            }

            return 0;
        }

        #endregion

        #region Sampling

        private void DataSourceValueChanged(object sender, MonDataSourceValuesChanged e)
        {
            var prototype = Current;
            if (prototype == null || prototype.SamplingMode != MonTimeSeriesSamplingMode.None)
            {
                return;
            }

            foreach (var state in e.Values)
            {
                TakeSample(prototype, state, state.UtcTime, false);
            }
        }

        public bool RaiseAsync => false;

        public void TimeElapsed(MonTimeSchedulerElapsedArgs args)
        {
            var prototype = Current;
            var dataSource = _dataSource;
            if (prototype == null || dataSource == null || IsDead)
            {
                return;
            }

            if (prototype.SamplingMode != MonTimeSeriesSamplingMode.None)
            {
                dataSource.GetValueState(out var state);
                TakeSample(prototype, state, args.SignalTime, prototype.SamplingMode == MonTimeSeriesSamplingMode.Analog);
            }

            if (prototype.RepeatLastSample)
            {
                RepeatLastSample(prototype);
            }
        }

        /// <summary>
        /// Turns a value state into a sample and stores it unless the deadband or the sampling
        /// mode drops it.
        /// </summary>
        private void TakeSample(MonTimeSeriesPrototype prototype, MonFinalValueState state, DateTime utcTime, bool always)
        {
            if (state == null) return;

            var sample = ToSample(state, utcTime);

            lock (_sampleLock)
            {
                var last = _lastSample;
                if (last != null && !always)
                {
                    if (last.Status == sample.Status && IsWithinDeadband(prototype, last.Value, sample.Value))
                    {
                        return;
                    }
                }

                StoreSample(sample, state);
            }
        }

        private void RepeatLastSample(MonTimeSeriesPrototype prototype)
        {
            lock (_sampleLock)
            {
                var last = _lastSample;
                if (last == null) return;

                var period = (long)(GetSourceUpdateRate() * prototype.RepeatLastSampleFactor);
                if (MonDateTimeUtils.UptimeMilliseconds - _lastSampleUptime < period) return;

                var sample = new MonSingleValueDataPoint(DateTime.UtcNow, last.Value, last.Status);
                StoreSample(sample, new MonFinalValueState(_state.SourceValue, sample.Value, sample.Status, sample.UtcTime, null));
            }
        }

        private void StoreSample(MonSingleValueDataPoint sample, MonFinalValueState sourceState)
        {
            _lastSample = sample;
            _lastSampleUptime = MonDateTimeUtils.UptimeMilliseconds;
            _state = new MonFinalValueState(sourceState.SourceValue, sample.Value, sample.Status, sample.UtcTime, sourceState.Error);

            NewSample?.Invoke(this, sample);
            ValueChanged?.Invoke(this, new MonDataSourceValuesChanged(new[] { _state }));
        }

        /// <summary>
        /// The converter of the series, when set, is applied first; a value that is no number
        /// gives NaN with a type mismatch.
        /// </summary>
        private MonSingleValueDataPoint ToSample(MonFinalValueState state, DateTime utcTime)
        {
            var status = (MonValueStatus)state.Status;
            double value;
            try
            {
                var source = state.ActualValue;
                var converter = ChildNodes<IMonRuntimeValueConverter>().FirstOrDefault();
                if (converter != null)
                {
                    source = converter.Convert(source);
                }

                value = source == null ? double.NaN : Convert.ToDouble(source);
            }
            catch (Exception)
            {
                value = double.NaN;
                status = MonValueStatus.BadTypeMismatch;
            }

            if (utcTime.Kind != DateTimeKind.Utc)
            {
                utcTime = DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
            }

            return new MonSingleValueDataPoint(utcTime, value, status);
        }

        private static bool IsWithinDeadband(MonTimeSeriesPrototype prototype, double last, double value)
        {
            if (double.IsNaN(last) || double.IsNaN(value))
            {
                return double.IsNaN(last) && double.IsNaN(value);
            }

            var delta = Math.Abs(value - last);
            switch (prototype.DeadbandMode)
            {
                case MonDeadbandMode.Absolute:
                    return delta <= prototype.Deadband;
                case MonDeadbandMode.Percent:
                    return delta <= Math.Abs(last) * prototype.Deadband / 100.0;
                default:
                    return delta == 0 && prototype.SamplingMode == MonTimeSeriesSamplingMode.Discrete;
            }
        }

        #endregion

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
