using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.MsSql.TsAddresses
{
    /// <summary>
    /// The prototype of a store address of an MS SQL Server store.
    /// </summary>
    public interface IMonMsSqlStoreAddressPrototype : IMonTimeSeriesDbStoreAddressPrototype
    {
    }
}
