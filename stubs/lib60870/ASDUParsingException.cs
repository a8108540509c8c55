// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver
{
    /// <summary>
    /// An ASDU or one of its information objects could not be decoded.
    /// </summary>
    public class ASDUParsingException : Exception
    {
        public ASDUParsingException(string message)
            : base(message)
        {
        }
    }
}
