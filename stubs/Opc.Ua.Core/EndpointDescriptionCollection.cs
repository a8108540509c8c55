// Plain in-process stand-in for the OPC UA stack: a list of EndpointDescription values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class EndpointDescriptionCollection : List<EndpointDescription>
    {
        public EndpointDescriptionCollection()
        {
        }

        public EndpointDescriptionCollection(int capacity) : base(capacity)
        {
        }

        public EndpointDescriptionCollection(IEnumerable<EndpointDescription> collection) : base(collection)
        {
        }
    }
}
