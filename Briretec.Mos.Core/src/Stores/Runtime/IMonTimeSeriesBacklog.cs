/*
 * A disposable backlog of data points: Append runs synchronously, while reading a requested number
 * of lines, flushing and removal return tasks that accept cancellation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Core.Stores.Runtime
{
    public interface IMonTimeSeriesBacklog :
        IDisposable
    {
        void Append(IList<MonSingleValueDataPoint> samples, CancellationToken cancellationToken);

        Task<MonTimeSeriesBacklogReadResult> ReadAsync(int desiredLines, CancellationToken cancellationToken);

        Task FlushAsync(CancellationToken cancellationToken);

        Task RemoveAsync(CancellationToken cancellationToken);
    }
}
