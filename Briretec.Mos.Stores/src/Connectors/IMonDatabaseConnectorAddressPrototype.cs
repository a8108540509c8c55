using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Runtime.History;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// The prototype of a database connector address.
    /// </summary>
    public interface IMonDatabaseConnectorAddressPrototype : IMonDataAddressPrototype, IMonCommonDatabaseConnectorAddress, IMonHistoryAddressPrototype
    {
    }
}
