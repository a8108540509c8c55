namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// The prototype of a tagset store provider.
    /// </summary>
    public interface IMonTagsetStoreProviderPrototype : IMonDatabaseStoreProviderPrototype, IMonCommonTagsetStoreProvider
    {
    }
}
