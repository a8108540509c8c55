using Briretec.Mos.Core.Common.History;

namespace Briretec.Mos.Core.Tags
{
    /// <summary>
    /// The prototype of a tag: its settings and, as child prototypes, its address and converter.
    /// </summary>
    public interface IMonTagPrototype : IMonHistoryObjectPrototype, IMonCommonTag
    {
    }
}
