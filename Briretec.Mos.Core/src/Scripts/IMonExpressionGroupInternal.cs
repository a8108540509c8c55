using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Scripts
{
    /// <summary>
    /// An expression group or the script manager as seen by the code that moves groups and
    /// expressions: both child collections are reachable.
    /// </summary>
    internal interface IMonExpressionGroupInternal :
        IMonExpressionGroup, IMonContextDependent, IMonHierarchicalNodeInternal<MonTextId, IMonExpressionGroup>,
        IMonHierarchicalNodeInternal<MonTextId, MonExpression>
    {
    }
}
