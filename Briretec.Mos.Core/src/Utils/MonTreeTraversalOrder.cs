namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// PreOrder visits a node before its children; PostOrder visits it after them.
    /// </summary>
    public enum MonTreeTraversalOrder
    {
        PreOrder,

        PostOrder,

        /// <summary>
        /// Children before their parents, as PostOrder.
        /// </summary>
        BottomUp = PostOrder
    }
}
