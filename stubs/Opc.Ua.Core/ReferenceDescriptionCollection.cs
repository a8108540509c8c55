// Plain in-process stand-in for the OPC UA stack: a list of ReferenceDescription values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class ReferenceDescriptionCollection : List<ReferenceDescription>
    {
        public ReferenceDescriptionCollection()
        {
        }

        public ReferenceDescriptionCollection(int capacity) : base(capacity)
        {
        }

        public ReferenceDescriptionCollection(IEnumerable<ReferenceDescription> collection) : base(collection)
        {
        }
    }
}
