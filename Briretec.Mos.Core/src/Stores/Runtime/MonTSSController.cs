using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries.Runtime;

namespace Briretec.Mos.Core.Stores.Runtime
{
    /// <summary>
    /// Time series store controller: the part of a store runtime that serves one time series. It
    /// buffers the samples of the series in memory, up to the store's MaxBufferSize, and in the
    /// Cyclic backlog mode moves them to the series' backlog on disk when the store flushes. The
    /// store loop takes the samples from here once the controller is active, that is once the
    /// store prepared the series and gave its key.
    /// </summary>
    public abstract class MonTSSController<TStore, TAddress, TKey> : IMonTSSController<TKey>
        where TStore : IMonRuntimeStoreProvider
        where TAddress : IMonStoreAddressPrototype
        where TKey : MonTSSControllerKey
    {
        private readonly object _lock = new object();
        private readonly LinkedList<MonSingleValueDataPoint> _memory = new LinkedList<MonSingleValueDataPoint>();
        private IMonTimeSeriesBacklog _backlog;
        private MonBacklogMode _backlogMode;
        private volatile bool _listening;
        private volatile TKey _metaInfo;

        protected MonTSSController(TStore storeProvider, MonRuntimeTimeSeries timeSeries, TAddress frozenAddress)
        {
            if (storeProvider == null) throw new ArgumentNullException(nameof(storeProvider));
            if (frozenAddress == null) throw new ArgumentNullException(nameof(frozenAddress));

            StoreProvider = storeProvider;
            TimeSeries = timeSeries ?? throw new ArgumentNullException(nameof(timeSeries));
            FrozenAddress = frozenAddress;

            // Path and comment are taken once, as the store registers the series under them.
            FrozenSeriesPath = timeSeries.Path;
            FrozenComment = timeSeries.Comment;

            timeSeries.NewSample += TimeSeriesOnNewSample;
            _listening = true;
        }

        public TStore StoreProvider { get; }

        public TAddress FrozenAddress { get; }

        public IMonStoreAddressPrototype FrozenUnknownAddress => FrozenAddress;

        public MonRuntimeTimeSeries TimeSeries { get; }

        public string FrozenSeriesPath { get; }

        public string FrozenComment { get; }

        /// <summary>
        /// The key the store gave the series when it prepared it; null while inactive.
        /// </summary>
        public TKey MetaInfo => _metaInfo;

        public bool IsActive => _metaInfo != null;

        /// <summary>
        /// Decides whether the store can take a sample; others are dropped when they arrive.
        /// </summary>
        protected virtual bool IsValidPoint(MonSingleValueDataPoint point)
        {
            return true;
        }

        private int MaxBufferSize
        {
            get
            {
                StoreProvider.GetState(MonRuntimeStateType.Current, out IMonStoreProviderPrototype prototype);
                return Math.Max(1, prototype?.MaxBufferSize ?? 1);
            }
        }

        private void TimeSeriesOnNewSample(object sender, MonSingleValueDataPoint point)
        {
            if (!IsValidPoint(point)) return;

            var overflow = false;
            lock (_lock)
            {
                var max = MaxBufferSize;
                if (_memory.Count >= max)
                {
                    if (_backlogMode == MonBacklogMode.Cyclic && _backlog != null)
                    {
                        // A full memory buffer spills into the backlog instead of losing samples.
                        _backlog.Append(_memory.ToList(), CancellationToken.None);
                        _memory.Clear();
                    }
                    else
                    {
                        // The oldest samples give way to the new one.
                        while (_memory.Count >= max)
                        {
                            _memory.RemoveFirst();
                        }

                        overflow = true;
                    }
                }

                _memory.AddLast(point);
            }

            if (overflow)
            {
                StoreProvider.ShowValuesOverflowMessage(TimeSeries);
            }
        }

        public void Activate(TKey metaInfo, CancellationToken cancellationToken)
        {
            _metaInfo = metaInfo ?? throw new ArgumentNullException(nameof(metaInfo));
        }

        /// <summary>
        /// Makes the controller inactive until the store prepares the series again; with
        /// stopListening the controller also stops taking samples and keeps the ones it holds in
        /// its backlog, if it has one.
        /// </summary>
        public void Deactivate(bool stopListening, CancellationToken cancellationToken)
        {
            _metaInfo = null;

            if (stopListening && _listening)
            {
                TimeSeries.NewSample -= TimeSeriesOnNewSample;
                _listening = false;

                lock (_lock)
                {
                    if (_backlog != null)
                    {
                        _backlog.Append(_memory.ToList(), cancellationToken);
                        _memory.Clear();
                        _backlog.Dispose();
                        _backlog = null;
                    }
                }
            }
        }

        public IList<MonSingleValueDataPoint> GetMemoryData(int limit, CancellationToken cancellationToken)
        {
            lock (_lock)
            {
                var count = Math.Min(Math.Max(limit, 0), _memory.Count);
                var result = new List<MonSingleValueDataPoint>(count);
                for (var i = 0; i < count; i++)
                {
                    result.Add(_memory.First.Value);
                    _memory.RemoveFirst();
                }

                return result;
            }
        }

        /// <summary>
        /// Returns samples taken by GetMemoryData to the front of the buffer, in their order.
        /// </summary>
        public void PutPointsBack(IList<MonSingleValueDataPoint> samples, CancellationToken cancellationToken)
        {
            if (samples == null) throw new ArgumentNullException(nameof(samples));

            lock (_lock)
            {
                for (var i = samples.Count - 1; i >= 0; i--)
                {
                    _memory.AddFirst(samples[i]);
                }
            }
        }

        public void InitializeBacklog(MonBacklogMode backlogMode)
        {
            lock (_lock)
            {
                _backlog?.Dispose();
                _backlog = null;
                _backlogMode = backlogMode;

                if (backlogMode == MonBacklogMode.Cyclic)
                {
                    var folderName = TimeSeries.Stamp.ToBase64().Replace('/', '_').Replace('+', '-');
                    _backlog = new MonTimeSeriesBacklog(
                        Path.Combine(StoreProvider.BacklogFolder, folderName),
                        StoreProvider.BacklogFileSize * 1024L,
                        StoreProvider.BacklogFilesCount,
                        StoreProvider.BacklogBufferSize);
                }
            }
        }

        public Task<MonTimeSeriesBacklogReadResult> ReadAsync(int desiredLines, CancellationToken cancellationToken)
        {
            var backlog = _backlog;
            return backlog == null
                ? Task.FromResult(MonTimeSeriesBacklogReadResult.Empty)
                : backlog.ReadAsync(desiredLines, cancellationToken);
        }

        public Task RemoveAsync(CancellationToken cancellationToken)
        {
            var backlog = _backlog;
            return backlog == null ? Task.CompletedTask : backlog.RemoveAsync(cancellationToken);
        }

        /// <summary>
        /// In the Cyclic mode moves the samples held in memory to the backlog and writes it.
        /// </summary>
        public Task FlushAsync(CancellationToken cancellationToken)
        {
            IMonTimeSeriesBacklog backlog;
            lock (_lock)
            {
                backlog = _backlog;
                if (backlog == null) return Task.CompletedTask;

                backlog.Append(_memory.ToList(), cancellationToken);
                _memory.Clear();
            }

            return backlog.FlushAsync(cancellationToken);
        }

        public void Dispose()
        {
            Deactivate(true, CancellationToken.None);
        }

        public override string ToString()
        {
            return FrozenSeriesPath;
        }
    }
}
