/*
 * Rewrites a transaction descriptor's call parameters: the first, certificate bytes opened with
 * the second, a password, becomes a public-only export, and the password becomes null.
 */
using Briretec.Mos.Core.Transactions;
using System.Security.Cryptography.X509Certificates;

namespace Briretec.Mos.Core.OpcUa
{
    public sealed class MonSetServerCertificateInterceptor : MonDescriptorInterceptor
    {
        public override void Update(MonTransactionDescriptor srcDescriptor)
        {
            var caller = (MonMethodCallerInfo)srcDescriptor.CallerInfo;
            var rawData = (byte[])caller.Parameters[0];
            var certPassword = (string)caller.Parameters[1];
            var certChain = new X509Certificate2(rawData, certPassword);
            // Exporting as Cert keeps only the public certificate and drops any private key.
            caller.Parameters[0] = certChain.Export(X509ContentType.Cert, certPassword);
            caller.Parameters[1] = null;
        }
    }
}
