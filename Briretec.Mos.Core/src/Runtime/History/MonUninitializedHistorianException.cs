using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Runtime.History
{
    /// <summary>
    /// Thrown by a historian asked to read history before it knows its history items (the OPC UA
    /// server answers BadInvalidState).
    /// </summary>
    public class MonUninitializedHistorianException : Exception
    {
        public MonUninitializedHistorianException()
            : base(Resources.Error_MonUninitializedHistorianException_Historical_operation_cannot_be_completed_because)
        {
        }
    }
}
