// Plain in-process stand-in for the OPC UA stack: a list of strings.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class StringCollection : List<string>
    {
        public StringCollection()
        {
        }

        public StringCollection(IEnumerable<string> collection) : base(collection)
        {
        }
    }
}
