using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// The prototype of a tag pair of a database connector address.
    /// </summary>
    public interface IMonDatabaseConnectorTagAddressTuplePrototype : IMonObjectPrototype, IMonCommonDatabaseConnectorTagAddressTuple
    {
    }
}
