// Small working replacement for Sharp7 (no registry serves it), written for this project from its
// callers in Briretec.Mos.Devices.Runtime (S7).
using System;

namespace Sharp7
{
    /// <summary>
    /// A failed S7 exchange; ErrorCode is one of S7Client's error codes and the message its text.
    /// </summary>
    public class S7Exception : Exception
    {
        public S7Exception(int errorCode)
            : base(S7Client.ErrorText(errorCode))
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
