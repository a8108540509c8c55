namespace Briretec.Mos.Core.Errors
{
    /// <summary>
    /// The types of an error sent from the MOS
    /// </summary>
    public enum MonMajorErrorType
    {
        /// <summary>
        /// The client's version is not supported
        /// </summary>
        NotSupportedClientVersion,
        /// <summary>
        /// Internal MOS error
        /// </summary>
        InternalError,
        /// <summary>
        /// The transaction with received uid doesn't exist
        /// </summary>
        TransactionWithUidNotFound,
        /// <summary>
        /// Incorrect credentials
        /// </summary>
        BadCredentials,
        /// <summary>
        /// The transaction already has the uncommitted changes
        /// </summary>
        HasUncommittedChanges,
        /// <summary>
        /// Access denied
        /// </summary>
        AccessDenied,
        /// <summary>
        /// The task queue is full
        /// </summary>
        TaskQueueIsFull
    }
}
