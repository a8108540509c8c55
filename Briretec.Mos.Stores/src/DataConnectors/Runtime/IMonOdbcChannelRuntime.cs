using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Stores.DataConnectors.Runtime
{
    /// <summary>
    /// The runtime of a ODBC channel, made by the runtime factory.
    /// </summary>
    public interface IMonOdbcChannelRuntime : IMonRuntimeDeviceBase
    {
    }
}
