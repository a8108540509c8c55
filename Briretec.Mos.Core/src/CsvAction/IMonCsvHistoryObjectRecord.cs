/*
 * Maps the "History Access" column of a CSV row to the variable's history access flags.
 */
using CsvHelper.Configuration.Attributes;
using Briretec.Mos.Core.Common.History;

namespace Briretec.Mos.Core.CsvAction {
	public interface IMonCsvHistoryObjectRecord {
		[Name("History Access")]
		MonHistoryAccessRights HistoryAccessRights { get; set; }
	}
}
