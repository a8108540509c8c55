namespace Briretec.Mos.Core.CsvAction
{
    /// <summary>
    /// Marks the options class a CSV import takes (the TArgs of a CSV action).
    /// </summary>
    public interface IMonCsvArgs
    {
    }
}
