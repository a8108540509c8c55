namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Ascending is zero and is therefore the default order.
    /// </summary>
    public enum MonCompareMode
    {
        Ascending,

        Descending,

        // The name another part uses for the default, ascending order.
        Normal = Ascending
    }
}
