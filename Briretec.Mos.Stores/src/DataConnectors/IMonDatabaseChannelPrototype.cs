namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a database channel.
    /// </summary>
    public interface IMonDatabaseChannelPrototype : IMonTcpConnectorChannelPrototype, IMonCommonDatabaseChannel
    {
    }
}
