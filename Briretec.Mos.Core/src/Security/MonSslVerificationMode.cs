namespace Briretec.Mos.Core.Security
{
    /// <summary>
    /// Members have explicit values and the type is backed by long, so the stored numbers stay the
    /// same if members are reordered.
    /// </summary>
    public enum MonSslVerificationMode : long
    {
        /// <summary>
        /// Αποδέχετε ως ασφαλείς οποιαδήποτε server certificates
        /// </summary>
        AcceptAny = 0,

        /// <summary>
        /// Αποδέχεται server certificates, που έχουν εγκριθεί από τον OS
        /// </summary>
        VerifyByOs = 1,

        /// <summary>
        /// Αποδέχεται server certificates, που είναι signed από τοπικές, αξιόπιστες
        /// CAs
        /// </summary>
        CustomCa = 2,

        CertificateThumbprint = 3,

        // The names Briretec.Mos.Stores.Runtime (stores runtime) uses: no check, the system's roots, a custom CA,
        // the server's own certificate without its chain.
        NoVerification = AcceptAny,
        Encrypted = AcceptAny,
        MonAllowUnverified = AcceptAny,
        Full = VerifyByOs,
        MonUseOSRoot = VerifyByOs,
        MonUseCustomRoot = CustomCa,
        Custom = CustomCa,
        ServerOnlyWithoutChainVerification = CertificateThumbprint
    }
}
