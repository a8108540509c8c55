namespace Briretec.Mos.Core.Stores
{
    /// <summary>
    /// None is zero, so backlog is off by default.
    /// </summary>
    public enum MonBacklogMode : long
    {
        None,

        Cyclic,

        /// <summary>
        /// No backlog on disk: a full memory buffer drops its oldest samples and says so in the
        /// log.
        /// </summary>
        Overwrite,
    }
}
