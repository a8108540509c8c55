using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Stores.DataConnectors.Runtime
{
    /// <summary>
    /// The runtime of a InfluxDB 2.x timestamped query, made by the runtime factory.
    /// </summary>
    public interface IMonInflux2XTimeSeriesDataSetRuntime : IMonRuntimeDeviceBase
    {
    }
}
