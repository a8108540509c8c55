namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// The prototype of a database store provider.
    /// </summary>
    public interface IMonDatabaseStoreProviderPrototype : IMonRemoteStoreProviderPrototype, IMonCommonDatabaseStoreProvider
    {
    }
}
