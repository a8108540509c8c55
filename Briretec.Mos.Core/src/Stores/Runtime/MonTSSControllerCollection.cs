using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Core.Stores.Runtime
{
    /// <summary>
    /// The controllers of one store runtime. It pulls the samples to write from the active
    /// controllers (backlog first in the Cyclic mode, then memory) and remembers where each came
    /// from: after a failed write memory samples are put back, after a good one the samples read
    /// from a backlog are removed from it. Used by the store loop only, so it takes no locks.
    /// </summary>
    public sealed class MonTSSControllerCollection<TDispatcher, TMeta> : IEnumerable<TDispatcher>
        where TDispatcher : IMonTSSController<TMeta>
        where TMeta : MonTSSControllerKey
    {
        private readonly List<TDispatcher> _items = new List<TDispatcher>();
        private readonly List<(TDispatcher Dispatcher, IList<MonSingleValueDataPoint> Points, bool FromBacklog)> _pulled =
            new List<(TDispatcher, IList<MonSingleValueDataPoint>, bool)>();

        public void Add(TDispatcher dispatcher)
        {
            if (dispatcher == null) throw new ArgumentNullException(nameof(dispatcher));
            _items.Add(dispatcher);
        }

        public bool Remove(TDispatcher dispatcher)
        {
            _pulled.RemoveAll(x => ReferenceEquals(x.Dispatcher, dispatcher));
            return _items.Remove(dispatcher);
        }

        public void Clear()
        {
            _items.Clear();
            _pulled.Clear();
        }

        /// <summary>
        /// Takes up to samplesPerRequest samples from every active controller; controllers with
        /// nothing to write are left out of the result.
        /// </summary>
        public async Task<Tuple<TDispatcher, MonSingleValueDataPoint[]>[]> PullDataAsync(int samplesPerRequest,
            MonBacklogMode backlogMode, CancellationToken cancellationToken)
        {
            var result = new List<Tuple<TDispatcher, MonSingleValueDataPoint[]>>();

            foreach (var dispatcher in _items.Where(x => x.IsActive).ToArray())
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (backlogMode == MonBacklogMode.Cyclic)
                {
                    var read = await dispatcher.ReadAsync(samplesPerRequest, cancellationToken).ConfigureAwait(false);
                    if (read.ActualLines > 0)
                    {
                        _pulled.Add((dispatcher, read.Data, true));
                        if (read.Data.Count > 0)
                        {
                            result.Add(Tuple.Create(dispatcher, read.Data.ToArray()));
                        }

                        continue;
                    }
                }

                var points = dispatcher.GetMemoryData(samplesPerRequest, cancellationToken);
                if (points.Count > 0)
                {
                    _pulled.Add((dispatcher, points, false));
                    result.Add(Tuple.Create(dispatcher, points.ToArray()));
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns the samples pulled from memory to their controllers; samples read from a backlog
        /// stay there and are read again.
        /// </summary>
        public void PutDataBack(CancellationToken cancellationToken)
        {
            foreach (var pulled in _pulled.Where(x => !x.FromBacklog))
            {
                pulled.Dispatcher.PutPointsBack(pulled.Points, cancellationToken);
            }

            _pulled.Clear();
        }

        /// <summary>
        /// Ends a pass: when it had no error the samples read from backlogs are removed there.
        /// </summary>
        public async Task ResetDataAsync(bool error, CancellationToken cancellationToken)
        {
            var pulled = _pulled.ToArray();
            _pulled.Clear();

            if (error) return;

            foreach (var item in pulled.Where(x => x.FromBacklog))
            {
                await item.Dispatcher.RemoveAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        public IEnumerator<TDispatcher> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
