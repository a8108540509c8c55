namespace Briretec.Mos.Stores.Common.Addresses
{
    /// <summary>
    /// The prototype of a hash store address.
    /// </summary>
    public interface IMonTimeSeriesDbStoreHashAddressPrototype : IMonTimeSeriesDbStoreAddressPrototype
    {
    }
}
