using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core
{
    /// <summary>
    /// A tracked object that represents a typed value
    /// </summary>
    public interface IMonTypedValueObject : IMonCommonTypedValueObject, IMonTrackingObject
    {
    }
}
