// Plain in-process stand-in for the OPC UA stack: a list of ExtensionObject values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class ExtensionObjectCollection : List<ExtensionObject>
    {
        public ExtensionObjectCollection()
        {
        }

        public ExtensionObjectCollection(int capacity) : base(capacity)
        {
        }

        public ExtensionObjectCollection(IEnumerable<ExtensionObject> collection) : base(collection)
        {
        }
    }
}
