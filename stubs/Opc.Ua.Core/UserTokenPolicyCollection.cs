// Plain in-process stand-in for the OPC UA stack: a list of UserTokenPolicy values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class UserTokenPolicyCollection : List<UserTokenPolicy>
    {
        public UserTokenPolicyCollection()
        {
        }

        public UserTokenPolicyCollection(int capacity) : base(capacity)
        {
        }

        public UserTokenPolicyCollection(IEnumerable<UserTokenPolicy> collection) : base(collection)
        {
        }
    }
}
