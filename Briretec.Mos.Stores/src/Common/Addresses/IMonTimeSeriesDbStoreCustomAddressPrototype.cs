namespace Briretec.Mos.Stores.Common.Addresses
{
    /// <summary>
    /// The prototype of a custom store address.
    /// </summary>
    public interface IMonTimeSeriesDbStoreCustomAddressPrototype : IMonTimeSeriesDbStoreAddressPrototype, IMonCommonTimeSeriesDbStoreCustomAddress
    {
    }
}
