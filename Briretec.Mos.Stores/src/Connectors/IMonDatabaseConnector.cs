using Briretec.Mos.Core.Devices;
using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// A legacy device that reads and writes the tags of a database by a query template.
    /// </summary>
    public interface IMonDatabaseConnector : IMonSecurityDevice, IMonPrimaryDevice, IMonCommonDatabaseConnector
    {
    }
}
