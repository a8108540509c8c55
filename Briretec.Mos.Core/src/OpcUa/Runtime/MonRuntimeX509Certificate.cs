/*
 * Runtime view of a certificate: the parsed X509Certificate2 is built once from the creator's raw
 * bytes, while IsTrusted is read from the current known state on each access. Starting and
 * stopping do nothing.
 */
using System.Security.Cryptography.X509Certificates;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Newtonsoft.Json;
using Org.BouncyCastle.X509;

namespace Briretec.Mos.Core.OpcUa.Runtime
{
    public sealed class MonRuntimeX509Certificate : MonRuntimeObject<MonX509Certificate, MonX509CertificatePrototype, MonRuntimeInfo>
    {
        public MonRuntimeX509Certificate([NotNull] MonX509Certificate creator) : base(creator)
        {
            this.Certificate = new X509Certificate2(creator.RawData);
        }

        protected override void RunCore(bool isStarting) { }
        protected override void DeadCore(bool isStopping) { }

        public X509Certificate2 Certificate { get; private set; }

        public bool IsTrusted
        {
            get
            {
                // Takes the flag from the current known state's prototype, not from the creator
                // object.
                this.GetKnownState(MonRuntimeStateType.Current, out var prototype);
                return prototype.IsTrusted;
            }
        }
    }
}
