namespace Briretec.Mos.Core.Stores
{
    /// <summary>
    /// None is zero, so backlog is off by default.
    /// </summary>
    public enum MonBacklogMode : long
    {
        None,

        Cyclic,
    }
}
