/*
 * Describes a CSV row that names a converter and also carries permission and typed-value columns.
 */
using CsvHelper.Configuration.Attributes;

namespace Briretec.Mos.Core.CsvAction {
	public interface IMonCsvConverterRecord : IMonCsvPermissionRecord, IMonCsvTypedValueObjectRecord {
		[Name("Converter")]
		string Converter { get; set; }
	}
}
