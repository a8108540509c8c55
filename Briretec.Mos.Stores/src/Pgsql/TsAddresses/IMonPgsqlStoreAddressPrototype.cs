using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Pgsql.TsAddresses
{
    /// <summary>
    /// The prototype of a store address of a PostgreSQL store.
    /// </summary>
    public interface IMonPgsqlStoreAddressPrototype : IMonTimeSeriesDbStoreAddressPrototype
    {
    }
}
