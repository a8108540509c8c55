namespace Briretec.Mos.Core.Interaction
{
    /// <summary>
    /// Sets search mode of the event log
    /// </summary>
    public enum MonEventLogRequestMode
    {
        /// <summary>
        /// The last modified events will be searched
        /// </summary>
        Last,
        /// <summary>
        /// The last modified events will be searched;
        /// At least the specified minimum number of records will be returned
        /// </summary>
        First, 
        /// <summary>
        /// The last modified events before the specified time will be searched
        /// </summary>
        EarlyThan,
        /// <summary>
        /// The last modified events after the specified time will be searched
        /// </summary>
        LaterThan,
    }
}
