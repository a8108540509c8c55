using System;

namespace Briretec.Mos.Core.Stores.Runtime
{
    /// <summary>
    /// The arguments to the WriteData event.
    /// </summary>
    public class MonWriteDataEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the <see cref="MonWriteDataEventArgs"/> class.
        /// </summary>
        /// <param name="totalSamples">The total number of samples in all of the selected series.</param>
        public MonWriteDataEventArgs(int totalSamples)
        {
            // Stored as given with no range check; zero or negative values pass through unchanged.
            TotalSamples = totalSamples;
        }

        /// <summary>
        /// The total number of samples in all of the selected series.
        /// </summary>
        public int TotalSamples { get; }
    }
}
