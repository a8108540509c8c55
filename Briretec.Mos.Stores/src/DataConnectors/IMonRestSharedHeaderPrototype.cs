using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a shared header.
    /// </summary>
    public interface IMonRestSharedHeaderPrototype : IMonObjectPrototype, IMonCommonRestSharedHeader
    {
    }
}
