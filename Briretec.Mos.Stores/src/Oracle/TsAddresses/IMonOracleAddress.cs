using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Oracle.TsAddresses
{
    /// <summary>
    /// The store address of a time series in an Oracle store.
    /// </summary>
    public interface IMonOracleAddress : IMonTimeSeriesDbStoreAddress
    {
    }
}
