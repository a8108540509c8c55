using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.MsSql.TsAddresses
{
    /// <summary>
    /// The store address of a time series in an MS SQL Server store.
    /// </summary>
    public interface IMonMsSqlStoreAddress : IMonTimeSeriesDbStoreAddress
    {
    }
}
