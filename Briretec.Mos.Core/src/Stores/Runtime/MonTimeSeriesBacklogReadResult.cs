using System.Collections.Generic;

namespace Briretec.Mos.Core.Stores.Runtime
{
    /// <summary>
    /// The result of a backlog read operation.
    /// </summary>
    public class MonTimeSeriesBacklogReadResult
    {
        /// <summary>
        /// Creates a new instance of the <see cref="MonTimeSeriesBacklogReadResult"/> class.
        /// </summary>
        /// <param name="data">The time series read from the backlog.</param>
        /// <param name="actualLines">The number of actual lines read from the backlog.</param>
        public MonTimeSeriesBacklogReadResult(IList<MonSingleValueDataPoint> data, int actualLines)
        {
            // Data is stored as given, not copied, so later changes to the list show through this
            // result.
            Data = data;
            // ActualLines is kept separately from Data.Count, and the two are not required to
            // match.
            ActualLines = actualLines;
        }

        /// <summary>
        /// The time series read from the backlog.
        /// </summary>
        public IList<MonSingleValueDataPoint> Data { get; }

        /// <summary>
        /// The number of actual lines read from the backlog.
        /// </summary>
        public int ActualLines { get; }

        /// <summary>
        /// An empty backlog result.
        /// </summary>
        public static readonly MonTimeSeriesBacklogReadResult Empty = new MonTimeSeriesBacklogReadResult(System.Array.Empty<MonSingleValueDataPoint>(), 0);
    }
}
