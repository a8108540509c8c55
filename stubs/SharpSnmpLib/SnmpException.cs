// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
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
