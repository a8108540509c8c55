using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Method
{
    /// <summary>
    /// The prototype of a method argument.
    /// </summary>
    public interface IMonMethodArgumentPrototype : IMonObjectPrototype, IMonCommonMethodArgument
    {
    }
}
