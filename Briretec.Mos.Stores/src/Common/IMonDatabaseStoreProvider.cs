namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// A remote store provider that writes into a database on a host and port.
    /// </summary>
    public interface IMonDatabaseStoreProvider : IMonRemoteStoreProvider, IMonCommonDatabaseStoreProvider
    {
    }
}
