/*
 * Database channel on top of a TCP connector channel that adds a database name, a connection
 * string and a connection timeout.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
   public interface IMonCommonDatabaseChannel : IMonCommonTcpConnectorChannel
   {
      string Database { get; set; }
      string ConnectionString { get; set; }
      int ConnectionTimeout { get; set; }
   }
}
