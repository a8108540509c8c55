using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core
{
    /// <summary>
    /// A prototype of an object that represents a typed value
    /// </summary>
    public interface IMonTypedValueObjectPrototype : IMonCommonTypedValueObject, IMonObjectPrototype
    {
    }
}
