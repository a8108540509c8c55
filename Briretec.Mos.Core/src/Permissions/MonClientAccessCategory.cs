namespace Briretec.Mos.Core.Permissions
{
    /// <summary>
    /// A group of client's access permissions in context of a unique system component
    /// </summary>
    public enum MonClientAccessCategory
    {
        /// <summary>
        /// Responsible for client's access to system's security
        /// </summary>
        Security,
        /// <summary>
        /// Responsible for client's access to system's devices
        /// </summary>
        Devices,
        /// <summary>
        /// Responsible for client's access to system's tags
        /// </summary>
        Tags,
        /// <summary>
        /// Responsible for client's access to system's time series
        /// </summary>
        TimeSeries,
        /// <summary>
        /// Responsible for client's access to system's stores
        /// </summary>
        Stores,
        /// <summary>
        /// Responsible for client's access to system's scripts
        /// </summary>
        Scripts,
        /// <summary>
        /// Access to all other system's functionality
        /// </summary>
        Other
    }
}
