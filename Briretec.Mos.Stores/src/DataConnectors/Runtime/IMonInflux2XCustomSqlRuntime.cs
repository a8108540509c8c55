using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Stores.DataConnectors.Runtime
{
    /// <summary>
    /// The runtime of a InfluxDB 2.x custom query, made by the runtime factory.
    /// </summary>
    public interface IMonInflux2XCustomSqlRuntime : IMonRuntimeDeviceBase
    {
    }
}
