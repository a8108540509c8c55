// Plain in-process stand-in for the OPC UA stack: the namespace URIs of a server by index
// (0 is the OPC UA namespace).
using System.Collections.Generic;

namespace Opc.Ua
{
    public class NamespaceTable
    {
        public const string OpcUaNamespaceUri = "http://opcfoundation.org/UA/";

        private readonly List<string> _uris = new List<string> { OpcUaNamespaceUri };
        private readonly object _sync = new object();

        public ushort GetIndexOrAppend(string uri)
        {
            lock (_sync)
            {
                var index = _uris.IndexOf(uri);

                if (index < 0)
                {
                    _uris.Add(uri);
                    index = _uris.Count - 1;
                }

                return (ushort)index;
            }
        }
    }
}
