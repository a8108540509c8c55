/*
 * Maps one CSV row of a tag import to properties: where the tag sits, which device and address
 * feed it, and its rate, access, converter, change-trigger and history settings. An Optional
 * column may be missing from the header, and the property then keeps its initial value.
 */
using CsvHelper.Configuration.Attributes;
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using System;

namespace Briretec.Mos.Core.CsvAction
{
    /// <summary>
    /// Import tags in CSV format
    /// </summary>
    public class MonCsvTag : IMonCsvHistoryObjectRecord
    {
        [Name("Tag Group")]
        public string TagGroup { get; set; }

        [Name("Tag")]
        public string Tag { get; set; }

        [Name("Device Group")]
        public string DeviceGroup { get; set; }

        [Name("Device")]
        public string Device { get; set; }

        [Name("Address")]
        public string Address { get; set; }

        [Optional]
        [Name("Permissions")]
        public string Permissions { get; set; }

        /// <summary>
        /// Unsigned, so a negative or fractional rate in the file fails conversion instead of
        /// wrapping.
        /// </summary>
        [Name("Update Rate")]
        public uint UpdateRate { get; set; }

        [Name("Access")]
        public MonTagAccessRights Access { get; set; }

        [Name("Converter")]
        public string Converter { get; set; }

        [Name("Comment")]
        public string Comment { get; set; }

        [Optional]
        [Name("ChangeTrigger")]
        public MonChangeTrigger ChangeTrigger { get; set; }

        [Optional]
        [Name("History Access")]
        public MonHistoryAccessRights HistoryAccessRights { get; set; }

        [Optional]
        [Name("DataType")]
        public string DataType { get; set; }

        /// <summary>
        /// Defaults to true when the Strict column is missing, the same as for expression records.
        /// </summary>
        [Optional]
        [Name("Strict")]
        public bool IsStrict { get; set; } = true;
    }
}
