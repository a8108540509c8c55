/*
 * Holds the typed-value CSV columns: the data type as text and the strictness flag.
 */
namespace Briretec.Mos.Core.CsvAction {
	public interface IMonCsvTypedValueObjectRecord {
		string DataType { get; set; }

		bool IsStrict { get; set; }
	}
}
