using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Influx.Addresses
{
    /// <summary>
    /// The prototype of a store address of an InfluxDB store.
    /// </summary>
    public interface IMonInfluxStoreAddressPrototype : IMonTimeSeriesDbStoreAddressPrototype
    {
    }
}
