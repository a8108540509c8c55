namespace Briretec.Common.Utils
{
    /// <summary>
    /// An object that orders itself against objects of other types by <see cref="Order"/>.
    /// </summary>
    public interface IMonEdgeComparable
    {
        int Order { get; }
    }
}
