/*
 * A disposable controller for a running time series. It is activated with a key and deactivated,
 * hands out in-memory samples up to a limit and takes samples back. It also starts a backlog for a
 * given mode, then reads from it, flushes it or removes it asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries.Runtime;

namespace Briretec.Mos.Core.Stores.Runtime
{
    /// <summary>
    /// TKey is contravariant (in), so a controller for a base key type can be used where one for a
    /// derived key type is expected.
    /// </summary>
    public interface IMonTSSController<in TKey> :
        IDisposable
        where TKey : MonTSSControllerKey
    {
        void Activate(TKey metaInfo, CancellationToken cancellationToken);

        void Deactivate(bool stopListening, CancellationToken cancellationToken);

        IList<MonSingleValueDataPoint> GetMemoryData(int limit, CancellationToken cancellationToken);

        void PutPointsBack(IList<MonSingleValueDataPoint> samples, CancellationToken cancellationToken);

        void InitializeBacklog(MonBacklogMode backlogMode);

        Task<MonTimeSeriesBacklogReadResult> ReadAsync(int desiredLines, CancellationToken cancellationToken);

        Task RemoveAsync(CancellationToken cancellationToken);

        Task FlushAsync(CancellationToken cancellationToken);

        IMonStoreAddressPrototype FrozenUnknownAddress { get; }

        bool IsActive { get; }

        MonRuntimeTimeSeries TimeSeries { get; }

        string FrozenSeriesPath { get; }

        string FrozenComment { get; }
    }
}
