namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// A database store provider that tags every series with the chosen identifiers.
    /// </summary>
    public interface IMonTagsetStoreProvider : IMonDatabaseStoreProvider, IMonCommonTagsetStoreProvider
    {
    }
}
