// Plain in-process stand-in for the OPC UA stack: a list of ConfiguredEndpoint values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class ConfiguredEndpointCollection : List<ConfiguredEndpoint>
    {
        public ConfiguredEndpointCollection()
        {
        }

        public ConfiguredEndpointCollection(int capacity) : base(capacity)
        {
        }

        public ConfiguredEndpointCollection(IEnumerable<ConfiguredEndpoint> collection) : base(collection)
        {
        }
    }
}
