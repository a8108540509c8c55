// Plain in-process stand-in for the OPC UA stack: a list of TransportConfiguration values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class TransportConfigurationCollection : List<TransportConfiguration>
    {
        public TransportConfigurationCollection()
        {
        }

        public TransportConfigurationCollection(int capacity) : base(capacity)
        {
        }

        public TransportConfigurationCollection(IEnumerable<TransportConfiguration> collection) : base(collection)
        {
        }
    }
}
