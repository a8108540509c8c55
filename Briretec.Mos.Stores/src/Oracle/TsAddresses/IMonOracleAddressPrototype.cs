using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Oracle.TsAddresses
{
    /// <summary>
    /// The prototype of a store address of an Oracle store.
    /// </summary>
    public interface IMonOracleAddressPrototype : IMonTimeSeriesDbStoreAddressPrototype
    {
    }
}
