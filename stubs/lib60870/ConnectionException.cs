// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver
{
    /// <summary>
    /// The link is not there or not usable (not connected, STARTDT not confirmed, closed by a timeout).
    /// </summary>
    public class ConnectionException : Exception
    {
        public ConnectionException(string message)
            : base(message)
        {
        }

        public ConnectionException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
