using Briretec.Mos.Core.Runtime.History;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a columnar address.
    /// </summary>
    public interface IMonColumnarAddressPrototype : IMonAbstractSetAddressPrototype, IMonCommonColumnarAddress, IMonHistoryAddressPrototype
    {
    }
}
