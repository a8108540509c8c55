// Plain in-process stand-in for the OPC UA client library: the outcome of a session keep-alive; Status
// is null when the server answered and holds the error when it did not.
using System;

namespace Opc.Ua.Client
{
    public class KeepAliveEventArgs : EventArgs
    {
        public KeepAliveEventArgs(ServiceResult status, ServerState currentState, DateTime currentTime)
        {
            Status = status;
            CurrentState = currentState;
            CurrentTime = currentTime;
        }

        public ServiceResult Status { get; }

        public ServerState CurrentState { get; }

        public DateTime CurrentTime { get; }
    }
}
