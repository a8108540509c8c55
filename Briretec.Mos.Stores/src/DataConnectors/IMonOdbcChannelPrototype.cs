namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of an ODBC channel.
    /// </summary>
    public interface IMonOdbcChannelPrototype : IMonDatabaseChannelPrototype, IMonCommonOdbcChannel
    {
    }
}
