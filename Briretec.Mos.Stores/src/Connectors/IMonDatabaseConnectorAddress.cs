using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// The data address of a tag on a database connector: a field and the tag pairs of its series.
    /// </summary>
    public interface IMonDatabaseConnectorAddress : IMonDataAddressBase, IMonCommonDatabaseConnectorAddress
    {
    }
}
