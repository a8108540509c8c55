using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Security
{
    /// <summary>
    /// The prototype of a role's client permissions; the role is kept as a path.
    /// </summary>
    public interface IMonLocalClientAccessInfoPrototype : IMonObjectPrototype, IMonCommonLocalClientAccessInfo
    {
        MonWeakPath RolePath { get; }
    }
}
