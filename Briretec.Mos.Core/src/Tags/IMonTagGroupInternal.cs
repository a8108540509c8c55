using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Tags
{
    /// <summary>
    /// A tag group or the tag manager as seen by the code that moves and copies tags: both child
    /// collections are reachable.
    /// </summary>
    internal interface IMonTagGroupInternal :
        IMonTagGroup, IMonContextDependent, IMonHierarchicalNodeInternal<MonTextId, IMonTagGroup>,
        IMonHierarchicalNodeInternal<MonTextId, MonTag>
    {
    }
}
