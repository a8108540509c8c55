/*
 * Exception that pairs a message with an OPC UA ServiceResult, which is kept as given and exposed
 * read-only.
 */
using System;

using Opc.Ua;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Errors
{
    public sealed class MonKeepAliveException : Exception
    {
        public MonKeepAliveException(string message, ServiceResult serviceResult)
            : base(message)
        {
            ServiceResult = serviceResult;
        }

        public ServiceResult ServiceResult { get; }
    }
}
