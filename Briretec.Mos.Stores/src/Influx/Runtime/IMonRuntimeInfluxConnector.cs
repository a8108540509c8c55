using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Stores.Influx.Runtime
{
    /// <summary>
    /// The runtime of an InfluxDB 1.x connector, made by the runtime factory.
    /// </summary>
    public interface IMonRuntimeInfluxConnector : IMonRuntimeDeviceBase
    {
    }
}
