namespace Briretec.Mos.Core.StoreAddresses
{
    /// <summary>
    /// Settings that a store address shares with its prototype; each store adds its own.
    /// </summary>
    public interface IMonCommonStoreAddress
    {
    }
}
