// Plain in-process stand-in for the OPC UA stack: an endpoint with the settings used to connect to it.
using System;

namespace Opc.Ua
{
    public class ConfiguredEndpoint
    {
        public ConfiguredEndpoint(ConfiguredEndpointCollection collection, EndpointDescription description,
            EndpointConfiguration configuration)
        {
            Description = description ?? throw new ArgumentNullException(nameof(description));
            Configuration = configuration ?? EndpointConfiguration.Create();
            collection?.Add(this);
        }

        public EndpointDescription Description { get; }

        public EndpointConfiguration Configuration { get; }
    }
}
