namespace Briretec.Mos.Core.Network
{
    /// <summary>
    /// An SSL protocol configuration used for network interaction
    /// </summary>
    public enum MonSslProtocol : long
    {
        /// <summary>
        /// The encryption is not used
        /// </summary>
        None    = 0b0000,
        /// <summary>
        /// TLS (Transport Layer Security)
        /// </summary>
        Tls     = 0b0001,
        /// <summary>
        /// TLS 1.1
        /// </summary>
        Tls11   = 0b0010,
        /// <summary>
        /// TLS 1.2
        /// </summary>
        Tls12   = 0b0011
    }
}
