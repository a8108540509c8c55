namespace Briretec.Mos.Client
{
    /// <summary>
    /// Why the client loaded the whole data of the server.
    /// </summary>
    public enum MonClientDataLoadReason
    {
        /// <summary>
        /// The first connection of the client.
        /// </summary>
        Initial,
        /// <summary>
        /// The data held by the client could not be brought up to date by the change log (or was
        /// replaced by an uploaded configuration), so it was loaded again.
        /// </summary>
        Obsolete
    }
}
