using System;
using System.Threading;

namespace Briretec.Mos.Core.Runtime.History
{
    /// <summary>
    /// One history read as a historian carries it out: the request's parameters, what the
    /// historian can do, and a cancellation source linked to the request's token.
    /// </summary>
    public sealed class MonReadHistoryOptions : IDisposable
    {
        public MonReadHistoryOptions(MonReadHistoryParameters parameters, MonHistorianCapabilities historianCapabilities)
        {
            Parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            HistorianCapabilities = historianCapabilities ?? throw new ArgumentNullException(nameof(historianCapabilities));
            CancellationSource = CancellationTokenSource.CreateLinkedTokenSource(parameters.CancellationToken);
        }

        public MonReadHistoryParameters Parameters { get; }

        public MonHistorianCapabilities HistorianCapabilities { get; }

        public CancellationTokenSource CancellationSource { get; }

        public bool IsForward => Parameters.IsForward;

        public bool CanBeContinued => Parameters.CanBeContinued;

        public bool ReturnBounds => Parameters.ReturnBounds;

        /// <summary>
        /// Most values returned per item; null means no limit.
        /// </summary>
        public long? ValuesLimit => Parameters.LimitPerNode;

        public DateTime? StartTime => Parameters.StartTime;

        public DateTime? EndTime => Parameters.EndTime;

        public DateTime LeftBoundTime => Parameters.LeftBoundTime;

        public DateTime? RightBoundTime => Parameters.RightBoundTime;

        public void Dispose()
        {
            CancellationSource.Dispose();
        }
    }
}
