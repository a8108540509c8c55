/*
 * Declares the DataType and Strict columns that typed-value CSV records add to the common record
 * contract; both are optional, so a file may leave either column out.
 */
using CsvHelper.Configuration.Attributes;
using Briretec.Mos.Core.Common;

namespace Briretec.Mos.Core.CsvAction
{
    /// <summary>
    /// CsvHelper object properties
    /// </summary>
    public interface IMonCsvTypedValueObjectRecord : IMonCsvRecord
    {
        [Optional]
        [Name("DataType")]
        public string DataType { get; set; }

        [Optional]
        [Name("Strict")]
        public bool IsStrict { get; set; }

    }
}
