using Briretec.Mos.Core.Stores.Runtime;

namespace Briretec.Mos.Stores.Influx.Runtime
{
    /// <summary>
    /// The runtime of an InfluxDB store provider, made by the runtime factory.
    /// </summary>
    public interface IMonRuntimeInfluxStoreProvider : IMonRuntimeStoreProvider
    {
    }
}
