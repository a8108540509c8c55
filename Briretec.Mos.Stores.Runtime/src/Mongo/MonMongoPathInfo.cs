using System;

namespace Briretec.Mos.Stores.Runtime.Mongo
{
    /// <summary>
    /// The layout of a series in its data documents: one document per period of
    /// SamplesPerDocument slots of one second each, the period starting at a multiple of its
    /// length since 0001-01-01 UTC.
    /// </summary>
    public sealed class MonMongoPathInfo
    {
        public MonMongoPathInfo(int samplesPerDocument)
        {
            if (samplesPerDocument <= 0) throw new ArgumentOutOfRangeException(nameof(samplesPerDocument));
            SamplesPerDocument = samplesPerDocument;
        }

        public int SamplesPerDocument { get; }

        /// <summary>
        /// The length of one slot in ticks.
        /// </summary>
        public decimal SampleDivisionStep => TimeSpan.TicksPerSecond;

        /// <summary>
        /// The start of the period that holds the time.
        /// </summary>
        public DateTime GetZeroTime(DateTime utcTime)
        {
            var period = TimeSpan.TicksPerSecond * SamplesPerDocument;
            return new DateTime(utcTime.Ticks - utcTime.Ticks % period, DateTimeKind.Utc);
        }
    }
}
