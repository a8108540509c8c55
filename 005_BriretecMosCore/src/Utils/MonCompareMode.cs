namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Ascending is zero and is therefore the default order.
    /// </summary>
    public enum MonCompareMode
    {
        Ascending,

        Descending,

        // The names other parts use for the default, ascending order.
        Default = Ascending,
        Normal = Ascending
    }
}
