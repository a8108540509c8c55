namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a ODBC timestamped query.
    /// </summary>
    public interface IMonOdbcTimeStampedSqlPrototype : IMonTimeStampedSqlPrototype
    {
    }
}
