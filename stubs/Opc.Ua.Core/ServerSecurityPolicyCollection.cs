// Plain in-process stand-in for the OPC UA stack: a list of ServerSecurityPolicy values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class ServerSecurityPolicyCollection : List<ServerSecurityPolicy>
    {
        public ServerSecurityPolicyCollection()
        {
        }

        public ServerSecurityPolicyCollection(int capacity) : base(capacity)
        {
        }

        public ServerSecurityPolicyCollection(IEnumerable<ServerSecurityPolicy> collection) : base(collection)
        {
        }
    }
}
