namespace Briretec.Mos.Stores.Common.Addresses
{
    /// <summary>
    /// A store address that names the series by a key of its own.
    /// </summary>
    public interface IMonTimeSeriesDbStoreCustomAddress : IMonTimeSeriesDbStoreAddress, IMonCommonTimeSeriesDbStoreCustomAddress
    {
    }
}
