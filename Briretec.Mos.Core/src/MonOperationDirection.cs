namespace Briretec.Mos.Core {
    /// <summary>
    /// The operation type declares how operation makes
    /// this client or that it will be performed on the server
    /// </summary>
    public enum MonOperationDirection {
        /// <summary>
        /// The changes that are sent from client to serer during this operation
        /// </summary>
        ClientToServer,

        /// <summary>
        /// This operation is performed on client
        /// </summary>
        Client,

        /// <summary>
        /// The changes that are sent from server to client during this operation
        /// </summary>
        ServerToClient,

        /// <summary>
        /// This operation is performed on server
        /// </summary>
        Server,
    }
}
