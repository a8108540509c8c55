using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a namespace item.
    /// </summary>
    public interface IMonNsTableItemPrototype : IMonObjectPrototype, IMonCommonNsTableItem
    {
    }
}
