/*
 * Describes a CSV row that holds free text from the "Comment" column.
 */
using CsvHelper.Configuration.Attributes;

namespace Briretec.Mos.Core.CsvAction {
	public interface IMonCsvRecord {
		[Name("Comment")]
		string Comment { get; set; }
	}
}
