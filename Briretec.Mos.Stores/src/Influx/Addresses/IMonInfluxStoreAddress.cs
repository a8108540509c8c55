using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Influx.Addresses
{
    /// <summary>
    /// The store address of a time series in an InfluxDB store.
    /// </summary>
    public interface IMonInfluxStoreAddress : IMonTimeSeriesDbStoreAddress
    {
    }
}
