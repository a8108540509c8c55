using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.Influx
{
    /// <summary>
    /// The prototype of an InfluxDB store provider.
    /// </summary>
    public interface IMonInfluxStoreProviderPrototype : IMonTagsetStoreProviderPrototype, IMonCommonInfluxStoreProvider
    {
    }
}
