// Plain in-process stand-in for the OPC UA stack: the base of a server application. Start builds the
// endpoint descriptions from the configuration and registers the base addresses in the process-wide
// endpoint registry; Stop (or Dispose) removes them.
using System;
using System.Linq;

namespace Opc.Ua
{
    public class ServerBase : IDisposable
    {
        private const string TcpTransportProfileUri = "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary";

        private readonly object _lock = new object();
        private EndpointDescriptionCollection _endpoints = new EndpointDescriptionCollection();
        private volatile bool _started;

        public ApplicationConfiguration Configuration { get; private set; }

        internal bool IsStarted => _started;

        public void Start(ApplicationConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            lock (_lock)
            {
                if (_started)
                {
                    throw new ServiceResultException(StatusCodes.BadConfigurationError, "The server is already started.");
                }

                Configuration = configuration;
                _endpoints = CreateEndpoints(configuration);

                StartApplication(configuration);

                try
                {
                    if (this is IInProcessSessionServer server)
                    {
                        foreach (var address in configuration.ServerConfiguration?.BaseAddresses ?? new StringCollection())
                        {
                            InProcessEndpointRegistry.Register(address, server);
                        }
                    }
                }
                catch
                {
                    UnregisterEndpoints();
                    StopApplication();
                    throw;
                }

                _started = true;
            }
        }

        public virtual void Stop()
        {
            lock (_lock)
            {
                if (!_started)
                {
                    return;
                }

                _started = false;
                UnregisterEndpoints();
            }

            StopApplication();
        }

        protected virtual void StartApplication(ApplicationConfiguration configuration)
        {
        }

        protected virtual void StopApplication()
        {
        }

        internal EndpointDescriptionCollection GetEndpointDescriptions()
        {
            lock (_lock)
            {
                return new EndpointDescriptionCollection(_endpoints);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
            }
        }

        private void UnregisterEndpoints()
        {
            if (this is IInProcessSessionServer server)
            {
                InProcessEndpointRegistry.Unregister(server);
            }
        }

        /// <summary>One endpoint per base address and offered security policy.</summary>
        private static EndpointDescriptionCollection CreateEndpoints(ApplicationConfiguration configuration)
        {
            var endpoints = new EndpointDescriptionCollection();
            var serverConfiguration = configuration.ServerConfiguration;

            if (serverConfiguration == null)
            {
                return endpoints;
            }

            var application = new ApplicationDescription
            {
                ApplicationUri = configuration.ApplicationUri,
                ProductUri = configuration.ProductUri,
                ApplicationName = configuration.ApplicationName,
                ApplicationType = configuration.ApplicationType,
                DiscoveryUrls = new StringCollection(serverConfiguration.BaseAddresses)
            };

            var certificate = configuration.SecurityConfiguration?.ApplicationCertificate?.Certificate?.RawData;

            foreach (var address in serverConfiguration.BaseAddresses)
            {
                foreach (var policy in serverConfiguration.SecurityPolicies)
                {
                    var endpoint = new EndpointDescription
                    {
                        EndpointUrl = address,
                        Server = application,
                        ServerCertificate = certificate,
                        SecurityMode = policy.SecurityMode,
                        SecurityPolicyUri = policy.SecurityPolicyUri,
                        TransportProfileUri = TcpTransportProfileUri,
                        SecurityLevel = (byte)(policy.SecurityMode == MessageSecurityMode.None ? 0 : (int)policy.SecurityMode)
                    };

                    foreach (var tokenPolicy in serverConfiguration.UserTokenPolicies)
                    {
                        endpoint.UserIdentityTokens.Add(new UserTokenPolicy
                        {
                            TokenType = tokenPolicy.TokenType,
                            PolicyId = string.IsNullOrEmpty(tokenPolicy.PolicyId) ? tokenPolicy.TokenType.ToString() : tokenPolicy.PolicyId,
                            SecurityPolicyUri = tokenPolicy.SecurityPolicyUri
                        });
                    }

                    endpoints.Add(endpoint);
                }
            }

            return endpoints;
        }
    }
}
