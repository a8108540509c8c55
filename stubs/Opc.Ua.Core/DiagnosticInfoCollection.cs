// Plain in-process stand-in for the OPC UA stack: a list of DiagnosticInfo values.
using System.Collections.Generic;

namespace Opc.Ua
{
    public class DiagnosticInfoCollection : List<DiagnosticInfo>
    {
        public DiagnosticInfoCollection()
        {
        }

        public DiagnosticInfoCollection(int capacity) : base(capacity)
        {
        }

        public DiagnosticInfoCollection(IEnumerable<DiagnosticInfo> collection) : base(collection)
        {
        }
    }
}
