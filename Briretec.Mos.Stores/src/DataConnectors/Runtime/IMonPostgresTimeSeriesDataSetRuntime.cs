using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Stores.DataConnectors.Runtime
{
    /// <summary>
    /// The runtime of a PostgreSQL timestamped query, made by the runtime factory.
    /// </summary>
    public interface IMonPostgresTimeSeriesDataSetRuntime : IMonRuntimeDeviceBase
    {
    }
}
