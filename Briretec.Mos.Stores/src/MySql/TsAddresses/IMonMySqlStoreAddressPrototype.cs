using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.MySql.TsAddresses
{
    /// <summary>
    /// The prototype of a store address of a MySQL store.
    /// </summary>
    public interface IMonMySqlStoreAddressPrototype : IMonTimeSeriesDbStoreAddressPrototype
    {
    }
}
