using Briretec.Mos.Core.Devices;
using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// The prototype of a database connector.
    /// </summary>
    public interface IMonDataBaseConnectorPrototype : IMonSecurityDevicePrototype, IMonCommonDatabaseConnector, IMonPrimaryDevicePrototype
    {
    }
}
