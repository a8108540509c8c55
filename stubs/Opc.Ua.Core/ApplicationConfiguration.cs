// Plain in-process stand-in for the OPC UA stack: the configuration of an OPC UA application.
using System.Threading.Tasks;

namespace Opc.Ua
{
    public class ApplicationConfiguration
    {
        public string ApplicationName { get; set; }

        public string ApplicationUri { get; set; }

        public string ProductUri { get; set; }

        public ApplicationType ApplicationType { get; set; }

        public SecurityConfiguration SecurityConfiguration { get; set; }

        public TransportConfigurationCollection TransportConfigurations { get; set; } = new TransportConfigurationCollection();

        public TransportQuotas TransportQuotas { get; set; }

        public ServerConfiguration ServerConfiguration { get; set; }

        public ClientConfiguration ClientConfiguration { get; set; }

        public CertificateValidator CertificateValidator { get; set; }

        /// <summary>
        /// Checks that the parts the application type needs are there, fills defaults for the optional
        /// ones and hands the security settings to the certificate validator.
        /// </summary>
        public Task Validate(ApplicationType applicationType)
        {
            if (string.IsNullOrEmpty(ApplicationName))
            {
                throw new ServiceResultException(StatusCodes.BadConfigurationError, "ApplicationName must be specified.");
            }

            if (SecurityConfiguration == null)
            {
                throw new ServiceResultException(StatusCodes.BadConfigurationError, "SecurityConfiguration must be specified.");
            }

            if ((applicationType == ApplicationType.Server || applicationType == ApplicationType.ClientAndServer) &&
                ServerConfiguration == null)
            {
                throw new ServiceResultException(StatusCodes.BadConfigurationError, "ServerConfiguration must be specified.");
            }

            if ((applicationType == ApplicationType.Client || applicationType == ApplicationType.ClientAndServer) &&
                ClientConfiguration == null)
            {
                ClientConfiguration = new ClientConfiguration();
            }

            if (string.IsNullOrEmpty(ApplicationUri))
            {
                ApplicationUri = "urn:" + System.Net.Dns.GetHostName() + ":" + ApplicationName;
            }

            TransportQuotas ??= new TransportQuotas();
            CertificateValidator ??= new CertificateValidator();
            CertificateValidator.Update(SecurityConfiguration);

            return Task.CompletedTask;
        }
    }
}
