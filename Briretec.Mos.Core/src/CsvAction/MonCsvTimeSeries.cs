/*
 * Maps one CSV row of a time-series import to properties: the series location and its store, the
 * object and address it samples, its converter, and its deadband, sampling and history-access
 * settings.
 */
using CsvHelper.Configuration.Attributes;
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.TimeSeries;
using System;

namespace Briretec.Mos.Core.CsvAction
{
    /// <summary>
    /// Import timeseries in CSV format
    /// </summary>
    public class MonCsvTimeSeries : IMonCsvHistoryObjectRecord
    {
        [Name("Series Group")]
        public string SeriesGroup { get; set; }

        [Name("Series")]
        public string Series { get; set; }

        [Name("Store")]
        public string Store { get; set; }

        [Name("Data Source Object Type")]
        public string DataSourceObjectType { get; set; }

        [Name("Data Source Group")]
        public string DataSourceGroup { get; set; }

        [Name("Data Source")]
        public string DataSource { get; set; }

        [Name("Address")]
        public string Address { get; set; }

        [Name("Converter")]
        public string Converter { get; set; }

        [Optional]
        [Name("Permissions")]
        public string Permissions { get; set; }

        /// <summary>
        /// Deadband and its mode are kept as raw text in the record, so CsvHelper does no numeric
        /// or enum conversion on them.
        /// </summary>
        [Name("Deadband")]
        public string DeadBand { get; set; }

        [Name("Deadband Mode")]
        public string DeadBandMode { get; set; }

        [Name("Sampling Mode")]
        public string SamplingMode { get; set; }

        /// <summary>
        /// These are required double columns, and an empty cell fails conversion because the
        /// property cannot hold null.
        /// </summary>
        [Name("Sampling Delta Factor")]
        public double SamplingDeltaFactor { get; set; }

        [Name("Repeat Last Sample")]
        public bool RepeatLastSample { get; set; }

        [Name("Repeat Last Sample Factor")]
        public double RepeatLastSampleFactor { get; set; }

        [Name("Comment")]
        public string Comment { get; set; }

        [Optional]
        [Name("History Access")]
        public MonHistoryAccessRights HistoryAccessRights { get; set; }

        /// <summary>
        /// Ignore stops CsvHelper from reading or writing this member, so the Optional and Name
        /// attributes have no effect and DataType stays null on every row read from a file.
        /// </summary>
        [Optional]
        [Ignore]
        [Name("DataType")]
        public string DataType { get; set; }

        /// <summary>
        /// Also ignored by CsvHelper, so IsStrict keeps its initializer and is true for every
        /// series read from a file.
        /// </summary>
        [Optional]
        [Ignore]
        [Name("Strict")]
        public bool IsStrict { get; set; } = true;
    }
}
