namespace Briretec.Mos.Stores.Common.Addresses
{
    /// <summary>
    /// The prototype of a path store address.
    /// </summary>
    public interface IMonTimeSeriesDbStorePathAddressPrototype : IMonTimeSeriesDbStoreAddressPrototype
    {
    }
}
