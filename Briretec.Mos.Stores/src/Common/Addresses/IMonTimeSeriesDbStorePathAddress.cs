namespace Briretec.Mos.Stores.Common.Addresses
{
    /// <summary>
    /// A store address that names the series by its path.
    /// </summary>
    public interface IMonTimeSeriesDbStorePathAddress : IMonTimeSeriesDbStoreAddress
    {
    }
}
