using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Influx;
using Briretec.Mos.Stores.Runtime.Influx.Driver;

namespace Briretec.Mos.Stores.Runtime.Influx.Services
{
    /// <summary>
    /// Keeps the InfluxDB client of a connector: one client for as long as the connection
    /// settings stay the same, a new one when they change.
    /// </summary>
    public class MonInfluxClientService : MonCycleService<MonInfluxConnectorPrototype>
    {
        private readonly object _lock = new object();
        private MonInfluxDbDriver _driver;
        private (string Host, int Port, bool UseSsl, bool UseCredentials, string Username, string Password, int Timeout) _settings;

        public MonInfluxClientService([NotNull] IMonRuntimeDevice<MonInfluxConnectorPrototype> owner) : base(owner)
        {
        }

        /// <summary>
        /// The client for the connection settings of the prototype.
        /// </summary>
        public MonInfluxDbDriver Get(MonInfluxConnectorPrototype prototype)
        {
            var settings = (prototype.Host, prototype.Port, prototype.UseSsl, prototype.UseCredentials, prototype.Username, prototype.Password, prototype.RequestTimeout);
            lock (_lock)
            {
                if (_driver == null || !_settings.Equals(settings))
                {
                    // The old client may still serve a read in progress, so it is left to the
                    // collector instead of being disposed here.
                    _driver = new MonInfluxDbDriver(prototype.Host, prototype.Port, prototype.UseSsl, prototype.UseCredentials,
                        prototype.Username, prototype.Password, prototype.RequestTimeout, CertificateValidation, null);
                    _settings = settings;
                }

                return _driver;
            }
        }

        /// <summary>
        /// The certificate is checked by the verification mode and custom CA of the current cycle.
        /// </summary>
        private bool CertificateValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var prototype = CyclePrototype;
            return MonCertificateUtils.CertificateValidationCallback(prototype.SslVerificationMode, certificate, prototype.CustomCaCertificate);
        }
    }
}
