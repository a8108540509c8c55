namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A connector channel to a database.
    /// </summary>
    public interface IMonDatabaseChannel : IMonTcpConnectorChannel, IMonCommonDatabaseChannel
    {
    }
}
