// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in part 007 (Snmp).
using System;

namespace Lextm.SharpSnmpLib
{
    public class SnmpException : Exception
    {
        public SnmpException(string message)
            : base(message)
        {
        }
    }
}
