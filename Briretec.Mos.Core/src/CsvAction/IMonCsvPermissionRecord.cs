using CsvHelper.Configuration.Attributes;

namespace Briretec.Mos.Core.CsvAction {
	public interface IMonCsvPermissionRecord {
		/// <summary>
		/// Marked optional, so CsvHelper reads files that have no such column.
		/// </summary>
		[Name("Permissions")]
		[Optional]
		string Permissions { get; set; }
	}
}
