using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a REST parameter.
    /// </summary>
    public interface IMonRestParameterPrototype : IMonObjectPrototype, IMonCommonRestParameter
    {
    }
}
