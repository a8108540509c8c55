using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Stores.Pgsql.Runtime
{
    /// <summary>
    /// The runtime of a PostgreSQL connector, made by the runtime factory.
    /// </summary>
    public interface IMonRuntimePgsqlConnector : IMonRuntimeDeviceBase
    {
    }
}
