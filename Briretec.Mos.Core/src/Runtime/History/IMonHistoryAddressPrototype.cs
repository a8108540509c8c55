using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Runtime.History
{
    /// <summary>
    /// The prototype of an address that history is read from.
    /// </summary>
    public interface IMonHistoryAddressPrototype : IMonObjectPrototype
    {
    }
}
