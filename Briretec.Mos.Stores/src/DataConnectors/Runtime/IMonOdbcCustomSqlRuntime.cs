using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Stores.DataConnectors.Runtime
{
    /// <summary>
    /// The runtime of a ODBC custom query, made by the runtime factory.
    /// </summary>
    public interface IMonOdbcCustomSqlRuntime : IMonRuntimeDeviceBase
    {
    }
}
