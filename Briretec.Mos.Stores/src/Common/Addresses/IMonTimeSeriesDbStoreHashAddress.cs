namespace Briretec.Mos.Stores.Common.Addresses
{
    /// <summary>
    /// A store address that names the series by the hash of its unique identifier.
    /// </summary>
    public interface IMonTimeSeriesDbStoreHashAddress : IMonTimeSeriesDbStoreAddress
    {
    }
}
