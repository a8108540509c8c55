// Plain in-process stand-in for the OPC UA stack: asks the server of this process that listens at a
// discovery URL for its endpoints.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Opc.Ua
{
    public class DiscoveryClient : IDisposable
    {
        private readonly Uri _discoveryUrl;

        private DiscoveryClient(Uri discoveryUrl)
        {
            _discoveryUrl = discoveryUrl ?? throw new ArgumentNullException(nameof(discoveryUrl));
        }

        public static DiscoveryClient Create(Uri discoveryUrl, EndpointConfiguration configuration)
        {
            return new DiscoveryClient(discoveryUrl);
        }

        /// <summary>The server's endpoints, limited to the transport profiles given (all when none are).</summary>
        public EndpointDescriptionCollection GetEndpoints(StringCollection profileUris)
        {
            var server = InProcessEndpointRegistry.Connect(_discoveryUrl.ToString());
            var endpoints = server.GetEndpoints();

            if (profileUris != null && profileUris.Count > 0)
            {
                endpoints = new EndpointDescriptionCollection(endpoints.Where(x => profileUris.Contains(x.TransportProfileUri)));
            }

            return endpoints;
        }

        public Task<EndpointDescriptionCollection> GetEndpointsAsync(StringCollection profileUris,
            CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(GetEndpoints(profileUris));
        }

        public void Dispose()
        {
        }
    }
}
